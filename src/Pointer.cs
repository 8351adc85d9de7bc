using UnityEngine;

/// <summary>
/// Where the player points: the screen position of a touch, or of the mouse where there is no
/// such touch (editor and desktop).
/// </summary>
public static class Pointer
{
	public static Vector2 Position(int index)
	{
		if (index >= 0 && index < Input.touchCount)
		{
			return Input.GetTouch(index).position;
		}
		return new Vector2(Input.mousePosition.x, Input.mousePosition.y);
	}
}
