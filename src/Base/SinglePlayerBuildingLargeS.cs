/*
 * A SinglePlayerBuildingLargeS building record: the id-and-time constructor tags it with its own
 * BuildingType, and the copy constructor passes previous to BuildingBase unchanged.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class SinglePlayerBuildingLargeS : BuildingBase
	{
		private SinglePlayerBuildingLargeS() {}

		public SinglePlayerBuildingLargeS(int id, DateTime buildTime) : base(id, BuildingType.SinglePlayerBuildingLargeS, buildTime)
		{
		}

		public SinglePlayerBuildingLargeS(SinglePlayerBuildingLargeS previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(SinglePlayerBuildingLargeS).Name;
		}
	}
}
