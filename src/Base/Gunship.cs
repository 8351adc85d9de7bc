/*
 * A Gunship unit record, holding its id, home building and training slot, with unitType Gunship.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class Gunship : UnitBase
	{
		/// <summary>
		/// Leaves unitType at NONE.
		/// </summary>
		private Gunship() {}

		public Gunship(int unitId, int buildingId, int slot) : base(unitId, UnitType.Gunship, buildingId, slot)
		{
		}

		public Gunship(Gunship previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(Gunship).Name;
		}
	}
}
