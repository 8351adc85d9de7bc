/*
 * A Drone unit record: UnitBase's id, building id and slot, with unitType set to Drone.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class Drone : UnitBase
	{
		/// <summary>
		/// Leaves unitType at UnitBase's default, NONE.
		/// </summary>
		private Drone() {}

		public Drone(int unitId, int buildingId, int slot) : base(unitId, UnitType.Drone, buildingId, slot)
		{
		}

		public Drone(Drone previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(Drone).Name;
		}
	}
}
