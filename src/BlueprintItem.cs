using System;

[Serializable]
public class BlueprintItem
{
}
