/*
 * A Rifleman unit record: UnitBase's id, building id and slot, with unitType set to Rifleman.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class Rifleman : UnitBase
	{
		private Rifleman() {}

		public Rifleman(int unitId, int buildingId, int slot) : base(unitId, UnitType.Rifleman, buildingId, slot)
		{
		}

		/// <summary>
		/// Copies all four UnitBase fields.
		/// </summary>
		public Rifleman(Rifleman previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(Rifleman).Name;
		}
	}
}
