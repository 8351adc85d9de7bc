using System;

[Serializable]
public class NewBuildingsAvailableEntry
{
}
