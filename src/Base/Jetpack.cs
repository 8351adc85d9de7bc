/*
 * A Jetpack unit record: UnitBase fields, with unitType fixed to Jetpack by the main constructor.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class Jetpack : UnitBase
	{
		/// <summary>
		/// Leaves unitType at NONE.
		/// </summary>
		private Jetpack() {}

		public Jetpack(int unitId, int buildingId, int slot) : base(unitId, UnitType.Jetpack, buildingId, slot)
		{
		}

		public Jetpack(Jetpack previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(Jetpack).Name;
		}
	}
}
