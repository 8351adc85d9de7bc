/*
 * A SinglePlayerBuildingSmallS building record: the id-and-time constructor tags it with its own
 * BuildingType, and the copy constructor passes previous to BuildingBase unchanged.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class SinglePlayerBuildingSmallS : BuildingBase
	{
		private SinglePlayerBuildingSmallS() {}

		public SinglePlayerBuildingSmallS(int id, DateTime buildTime) : base(id, BuildingType.SinglePlayerBuildingSmallS, buildTime)
		{
		}

		public SinglePlayerBuildingSmallS(SinglePlayerBuildingSmallS previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(SinglePlayerBuildingSmallS).Name;
		}
	}
}
