/*
 * A MissileTrooper unit record: UnitBase's id, building id and slot, with unitType set to
 * MissileTrooper.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class MissileTrooper : UnitBase
	{
		private MissileTrooper() {}

		public MissileTrooper(int unitId, int buildingId, int slot) : base(unitId, UnitType.MissileTrooper, buildingId, slot)
		{
		}

		/// <summary>
		/// Copies all four UnitBase fields from previous.
		/// </summary>
		public MissileTrooper(MissileTrooper previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(MissileTrooper).Name;
		}
	}
}
