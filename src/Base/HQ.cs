using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class HQ : BuildingBase
	{
		private HQ() {}

		public HQ(int id, DateTime buildTime) : base(id, BuildingType.HQ, buildTime)
		{
		}

		public HQ(HQ previous) : base(previous)
		{
		}

		/// <summary>The number of unit training slots the HQ's level gives.</summary>
		public int GetMaxUnitSlots()
		{
			return GVar.Instance.unitSlotsAmount[level - 1];
		}

		public override string GetClassName()
		{
			return typeof(HQ).Name;
		}
	}
}
