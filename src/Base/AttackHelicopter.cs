/*
 * AttackHelicopter unit, built from a unit id, building id and slot with
 * UnitType.AttackHelicopter, or copied from another AttackHelicopter.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class AttackHelicopter : UnitBase
	{
		private AttackHelicopter() {}

		public AttackHelicopter(int unitId, int buildingId, int slot) : base(unitId, UnitType.AttackHelicopter, buildingId, slot)
		{
		}

		public AttackHelicopter(AttackHelicopter previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(AttackHelicopter).Name;
		}
	}
}
