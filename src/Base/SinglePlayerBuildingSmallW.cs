/*
 * A SinglePlayerBuildingSmallW building record: the id-and-time constructor tags it with its own
 * BuildingType, and the copy constructor passes previous to BuildingBase unchanged.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class SinglePlayerBuildingSmallW : BuildingBase
	{
		private SinglePlayerBuildingSmallW() {}

		public SinglePlayerBuildingSmallW(int id, DateTime buildTime) : base(id, BuildingType.SinglePlayerBuildingSmallW, buildTime)
		{
		}

		public SinglePlayerBuildingSmallW(SinglePlayerBuildingSmallW previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(SinglePlayerBuildingSmallW).Name;
		}
	}
}
