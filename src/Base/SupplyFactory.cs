/*
 * A SupplyFactory building record: the id-and-time constructor tags it BuildingType.SupplyFactory,
 * and the copy constructor defers to BuildingBase.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class SupplyFactory : BuildingBase
	{
		private SupplyFactory() {}

		public SupplyFactory(int id, DateTime buildTime) : base(id, BuildingType.SupplyFactory, buildTime)
		{
		}

		public SupplyFactory(SupplyFactory previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(SupplyFactory).Name;
		}
	}
}
