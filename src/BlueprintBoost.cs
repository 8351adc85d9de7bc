using System;

[Serializable]
public class BlueprintBoost
{
}
