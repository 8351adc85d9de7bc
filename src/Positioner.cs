using UnityEngine;

/// <summary>
/// The map grid in the world: cell (x, y) of the HqMap.worldSideSize square lies on the ground
/// (y = 0), cellSize wide, with the map's middle at the world's origin; x runs along the world's x
/// and y along its z.
/// </summary>
public static class Positioner
{
	public const float cellSize = 1f;

	/// <summary>The cell that holds the world point.</summary>
	public static Vector2i GetMapPositionFromWorldCoordinate(Vector3 worldPosition)
	{
		float half = HqMap.worldSideSize / 2f;
		return new Vector2i(Mathf.FloorToInt(worldPosition.x / cellSize + half), Mathf.FloorToInt(worldPosition.z / cellSize + half));
	}

	/// <summary>The middle of the cell, on the ground.</summary>
	public static Vector3 GetWorldCoordinateFromMapPosition(Vector2i mapPosition)
	{
		float half = HqMap.worldSideSize / 2f;
		return new Vector3((mapPosition.x - half + 0.5f) * cellSize, 0f, (mapPosition.y - half + 0.5f) * cellSize);
	}
}
