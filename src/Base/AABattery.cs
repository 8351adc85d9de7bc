/*
 * AABattery building: the typed constructor starts a level 1 construction timed by GVar, and the
 * copy constructor copies all BuildingBase state.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class AABattery : BuildingBase
	{
		private AABattery() {}

		public AABattery(int id, DateTime buildTime) : base(id, BuildingType.AABattery, buildTime)
		{
		}

		public AABattery(AABattery previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(AABattery).Name;
		}
	}
}
