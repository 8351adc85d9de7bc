using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
	/// <summary>
	/// The square cell grid of a base. Buildings and destroyables take square areas given by their
	/// bottom-left cell and side length; each cell holds the id of what stands on it, 0 when free.
	/// Building and destroyable ids share one id space on the map.
	/// </summary>
	public class HqMap
	{
		/// <summary>
		/// Cells per side. A building's position is stored as y * worldSideSize + x in a short,
		/// so worldSideSize * worldSideSize must stay below 32768.
		/// </summary>
		public const int worldSideSize = 60;

		private struct Area
		{
			public int x;
			public int y;
			public int size;
		}

		private int[] cells = new int[worldSideSize * worldSideSize];

		private Dictionary<int, Area> areas = new Dictionary<int, Area>();

		/// <summary>
		/// The cell of a stored position index (y * worldSideSize + x).
		/// </summary>
		public static Vector2i IndexToPosition(int index)
		{
			return new Vector2i(index % worldSideSize, index / worldSideSize);
		}

		public static bool IsInside(Vector2i botLeft, int size)
		{
			return botLeft.x >= 0 && botLeft.y >= 0 && botLeft.x + size <= worldSideSize && botLeft.y + size <= worldSideSize;
		}

		/// <summary>
		/// True when the area lies on the map and each of its cells is free or already held by
		/// ignoreId (so an object can be moved onto cells it partly covers).
		/// </summary>
		public bool IsAreaFree(Vector2i botLeft, int size, int ignoreId)
		{
			if (!IsInside(botLeft, size))
			{
				return false;
			}
			for (int y = botLeft.y; y < botLeft.y + size; y++)
			{
				for (int x = botLeft.x; x < botLeft.x + size; x++)
				{
					int occupant = cells[y * worldSideSize + x];
					if (occupant != 0 && occupant != ignoreId)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Puts the object with this id on the area, moving it if it already stands elsewhere.
		/// Returns false and changes nothing when the area is outside the map or taken.
		/// </summary>
		public bool PlaceBuilding(int id, Vector2i botLeft, int size)
		{
			if (id == 0 || !IsAreaFree(botLeft, size, id))
			{
				return false;
			}
			RemoveBuilding(id);
			for (int y = botLeft.y; y < botLeft.y + size; y++)
			{
				for (int x = botLeft.x; x < botLeft.x + size; x++)
				{
					cells[y * worldSideSize + x] = id;
				}
			}
			areas[id] = new Area { x = botLeft.x, y = botLeft.y, size = size };
			return true;
		}

		/// <summary>
		/// Frees the cells of the object with this id; an unknown id does nothing.
		/// </summary>
		public void RemoveBuilding(int id)
		{
			Area area;
			if (!areas.TryGetValue(id, out area))
			{
				return;
			}
			for (int y = area.y; y < area.y + area.size; y++)
			{
				for (int x = area.x; x < area.x + area.size; x++)
				{
					cells[y * worldSideSize + x] = 0;
				}
			}
			areas.Remove(id);
		}

		public bool Contains(int id)
		{
			return areas.ContainsKey(id);
		}

		/// <summary>
		/// The bottom-left cell of the object, or (-1, -1) when it is not on the map.
		/// </summary>
		public Vector2i GetBotLeftCornerPosition(int id)
		{
			Area area;
			if (areas.TryGetValue(id, out area))
			{
				return new Vector2i(area.x, area.y);
			}
			return new Vector2i(-1, -1);
		}

		/// <summary>
		/// The side length of the object's area, 0 when it is not on the map.
		/// </summary>
		public int GetSize(int id)
		{
			Area area;
			return areas.TryGetValue(id, out area) ? area.size : 0;
		}

		/// <summary>
		/// The id standing on the cell: 0 when free, -1 outside the map.
		/// </summary>
		public int GetIdAt(Vector2i pos)
		{
			if (!IsInside(pos, 1))
			{
				return -1;
			}
			return cells[pos.y * worldSideSize + pos.x];
		}

		/// <summary>
		/// The free area of this size nearest to the middle of the map, for a new building.
		/// </summary>
		public bool FindFreePosition(int size, out Vector2i botLeft)
		{
			botLeft = new Vector2i(-1, -1);
			int bestDistance = int.MaxValue;
			int middle = (worldSideSize - size) / 2;
			for (int y = 0; y + size <= worldSideSize; y++)
			{
				for (int x = 0; x + size <= worldSideSize; x++)
				{
					int distance = (x - middle) * (x - middle) + (y - middle) * (y - middle);
					if (distance < bestDistance && IsAreaFree(new Vector2i(x, y), size, 0))
					{
						bestDistance = distance;
						botLeft = new Vector2i(x, y);
					}
				}
			}
			return bestDistance != int.MaxValue;
		}
	}
}
