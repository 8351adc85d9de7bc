using System;
using UnityEngine;

namespace Base
{
	/// <summary>
	/// Which base the loaded scene shows, and the cell map of that base.
	/// </summary>
	[Serializable]
	public class PlayerMap
	{
		/// <summary>
		/// The player's own base has one value; the code calls it by several names.
		/// </summary>
		public enum MapMode
		{
			PlayerBase = 0,
			MainVillage = PlayerBase,
			Base = PlayerBase,
			Home = PlayerBase,
			OwnBase = PlayerBase,
			EnemyHq = 1,
			ReplayHq = 2
		}

		private MapMode currentMapMode = MapMode.PlayerBase;

		private HqMap currentMap = new HqMap();

		public MapMode GetCurrentMapMode()
		{
			return currentMapMode;
		}

		/// <summary>
		/// Enters a mode as its scene loads: the map starts empty, and the world then places the
		/// shown base's buildings and destroyables on it.
		/// </summary>
		public void SetCurrentMapMode(MapMode newMapMode)
		{
			currentMapMode = newMapMode;
			currentMap = new HqMap();
		}

		public HqMap GetCurrentMap()
		{
			return currentMap;
		}
	}
}
