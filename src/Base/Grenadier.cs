/*
 * A Grenadier unit record: UnitBase's id, building id and slot, with unitType set to Grenadier.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class Grenadier : UnitBase
	{
		private Grenadier() {}

		public Grenadier(int unitId, int buildingId, int slot) : base(unitId, UnitType.Grenadier, buildingId, slot)
		{
		}

		/// <summary>
		/// Copies all four UnitBase fields from previous.
		/// </summary>
		public Grenadier(Grenadier previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(Grenadier).Name;
		}
	}
}
