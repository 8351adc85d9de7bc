/*
 * A SupplyDepot building: its constructors hand the id, BuildingType.SupplyDepot and build time,
 * or a previous depot, to BuildingBase.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class SupplyDepot : BuildingBase
	{
		private SupplyDepot() {}

		public SupplyDepot(int id, DateTime buildTime) : base(id, BuildingType.SupplyDepot, buildTime)
		{
		}

		public SupplyDepot(SupplyDepot previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(SupplyDepot).Name;
		}
	}
}
