using System;

/// <summary>
/// How many buildings of a type became available to build and are not yet seen in the shop.
/// </summary>
[Serializable]
public class NewBuildingsAvailableEntry
{
	public Base.BuildingType buildingType;
	public int amountAvailable;

	public NewBuildingsAvailableEntry()
	{
	}

	public NewBuildingsAvailableEntry(Base.BuildingType buildingType, byte amountAvailable)
	{
		this.buildingType = buildingType;
		this.amountAvailable = amountAvailable;
	}
}
