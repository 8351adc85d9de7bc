/*
 * Compares BuildingType values by plain equality and hashes each by its integer value, exposing
 * one shared Instance for dictionaries and sets.
 */
using System.Collections;
using System.Collections.Generic;
using Base;

public class BuildingTypeComparer : IEqualityComparer<BuildingType>
{
    public static readonly BuildingTypeComparer Instance = new BuildingTypeComparer();
	
    //Equals method
    public bool Equals(BuildingType x, BuildingType y)
    {
		return x == y;
    }
	
    public int GetHashCode(BuildingType obj)
    {
		return (int)obj;
    }
}
