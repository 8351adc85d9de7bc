using System;

[Serializable]
public class SinglePlayerMission
{
}
