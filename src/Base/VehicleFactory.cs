/*
 * A VehicleFactory building record: the id-and-time constructor tags it
 * BuildingType.VehicleFactory, and the copy constructor defers to BuildingBase.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class VehicleFactory : BuildingBase
	{
		private VehicleFactory() {}

		public VehicleFactory(int id, DateTime buildTime) : base(id, BuildingType.VehicleFactory, buildTime)
		{
		}

		public VehicleFactory(VehicleFactory previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(VehicleFactory).Name;
		}
	}
}
