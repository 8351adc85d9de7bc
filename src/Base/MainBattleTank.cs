/*
 * A MainBattleTank unit record, storing its id, home building and training slot, with unitType
 * MainBattleTank.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class MainBattleTank : UnitBase
	{
		private MainBattleTank() {}

		public MainBattleTank(int unitId, int buildingId, int slot) : base(unitId, UnitType.MainBattleTank, buildingId, slot)
		{
		}

		/// <summary>
		/// Copies the four UnitBase fields from previous.
		/// </summary>
		public MainBattleTank(MainBattleTank previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(MainBattleTank).Name;
		}
	}
}
