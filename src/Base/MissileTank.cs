/*
 * A MissileTank unit record: UnitBase's id, building id and slot, with unitType MissileTank.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class MissileTank : UnitBase
	{
		/// <summary>
		/// Leaves unitType at UnitBase's default, NONE.
		/// </summary>
		private MissileTank() {}

		public MissileTank(int unitId, int buildingId, int slot) : base(unitId, UnitType.MissileTank, buildingId, slot)
		{
		}

		public MissileTank(MissileTank previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(MissileTank).Name;
		}
	}
}
