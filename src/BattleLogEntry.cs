using System;

[Serializable]
public class BattleLogEntry
{
}
