using System;

[Serializable]
public class DailyMissionTask
{
}
