class GameServerMain { static void Main() { } }
