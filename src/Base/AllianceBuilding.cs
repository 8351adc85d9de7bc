/*
 * AllianceBuilding: its type makes BuildingBase set storeType to AllianceMoney at construction,
 * and the copy constructor carries storeType over unchanged.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class AllianceBuilding : BuildingBase
	{
		private AllianceBuilding() {}

		public AllianceBuilding(int id, DateTime buildTime) : base(id, BuildingType.AllianceBuilding, buildTime)
		{
		}

		public AllianceBuilding(AllianceBuilding previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(AllianceBuilding).Name;
		}
	}
}
