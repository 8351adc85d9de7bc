using System;
using UnityEngine;

namespace Base
{
	/// <summary>
	/// A cell of the base map: x to the right, y upwards, both counted from the bottom-left corner.
	/// A struct, so copies never share a position.
	/// </summary>
	[Serializable]
	public struct Vector2i
	{
		public int x;
		public int y;

		public Vector2i(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}
}
