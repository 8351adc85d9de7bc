/// <summary>
/// The game's start: hands the engine's player the scene table and starts the first scene.
/// </summary>
public static class GameStart
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
