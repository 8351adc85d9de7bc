/*
 * Holds build-wide settings as static readonly fields fixed when the type loads; the terrain and
 * building lists are empty and the maximum building level is 10.
 */
using Base;
using UnityEngine;

public static class BuildHelper
{
	public static readonly bool isZalrizoBuildMode = true;
	public static readonly bool isReleaseMode = true;
	public static readonly TerrainType[] doNotShowTheseTerrainWithRelease = new TerrainType[]{};
	public static readonly BuildingType[] hideTheseBuildings = new BuildingType[]{};
	public static readonly byte maxBuildingLevel = 10;
	public static readonly bool useHitDamageDebug = false;
	public static readonly bool usingFuseBoxx = true;
	public static readonly string appId = "YOUR_APP_ID";
}
