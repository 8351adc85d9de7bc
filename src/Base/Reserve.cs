using System;
using UnityEngine;

namespace Base
{
	/// <summary>
	/// Holds defending troops of the chosen type (Rifleman, Grenadier or MissileTrooper); how
	/// many come from GVar.GetAmountOfUnitsOfTypeInReserveBuilding by level.
	/// </summary>
	[Serializable]
	public class Reserve : BuildingBase
	{
		public UnitBase.UnitType unitType = UnitBase.UnitType.Rifleman;

		private Reserve() {}

		public Reserve(int id, DateTime buildTime) : base(id, BuildingType.Reserve, buildTime)
		{
		}

		public Reserve(Reserve previous) : base(previous)
		{
			unitType = previous.unitType;
		}

		public void SetUnitType(UnitBase.UnitType newUnitType)
		{
			unitType = newUnitType;
		}

		public override string GetClassName()
		{
			return typeof(Reserve).Name;
		}
	}
}
