/*
 * A Paratrooper unit record, holding its id, home building and training slot, with unitType
 * Paratrooper.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class Paratrooper : UnitBase
	{
		private Paratrooper() {}

		public Paratrooper(int unitId, int buildingId, int slot) : base(unitId, UnitType.Paratrooper, buildingId, slot)
		{
		}

		/// <summary>
		/// Copies id, type, building id and slot.
		/// </summary>
		public Paratrooper(Paratrooper previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(Paratrooper).Name;
		}
	}
}
