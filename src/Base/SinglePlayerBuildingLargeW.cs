/*
 * A SinglePlayerBuildingLargeW building record: the id-and-time constructor tags it with its own
 * BuildingType, and the copy constructor passes previous to BuildingBase unchanged.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class SinglePlayerBuildingLargeW : BuildingBase
	{
		private SinglePlayerBuildingLargeW() {}

		public SinglePlayerBuildingLargeW(int id, DateTime buildTime) : base(id, BuildingType.SinglePlayerBuildingLargeW, buildTime)
		{
		}

		public SinglePlayerBuildingLargeW(SinglePlayerBuildingLargeW previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(SinglePlayerBuildingLargeW).Name;
		}
	}
}
