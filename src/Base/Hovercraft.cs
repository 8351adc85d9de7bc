/*
 * A Hovercraft unit record, holding id, home building and slot, with unitType Hovercraft.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class Hovercraft : UnitBase
	{
		private Hovercraft() {}

		public Hovercraft(int unitId, int buildingId, int slot) : base(unitId, UnitType.Hovercraft, buildingId, slot)
		{
		}

		/// <summary>
		/// Copies id, type, building id and slot.
		/// </summary>
		public Hovercraft(Hovercraft previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(Hovercraft).Name;
		}
	}
}
