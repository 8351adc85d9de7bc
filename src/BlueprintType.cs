/// <summary>
/// Blueprint kinds; each name picks the particle prefab BuildingController plays for it.
/// </summary>
public enum BlueprintType
{
	Gold,
	Green,
	Red,
	Blue
}
