/*
 * A Raider unit record: UnitBase's id, building id and slot, with unitType set to Raider.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class Raider : UnitBase
	{
		/// <summary>
		/// Leaves unitType at NONE.
		/// </summary>
		private Raider() {}

		public Raider(int unitId, int buildingId, int slot) : base(unitId, UnitType.Raider, buildingId, slot)
		{
		}

		public Raider(Raider previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(Raider).Name;
		}
	}
}
