/*
 * ArmouredFightingVehicle unit: the public constructor passes its unit id, building id and slot to
 * UnitBase along with UnitType.ArmouredFightingVehicle.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class ArmouredFightingVehicle : UnitBase
	{
		private ArmouredFightingVehicle() {}

		public ArmouredFightingVehicle(int unitId, int buildingId, int slot) : base(unitId, UnitType.ArmouredFightingVehicle, buildingId, slot)
		{
		}

		public ArmouredFightingVehicle(ArmouredFightingVehicle previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(ArmouredFightingVehicle).Name;
		}
	}
}
