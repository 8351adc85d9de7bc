/*
 * An EliteBarracks building record: the id-and-time constructor tags it
 * BuildingType.EliteBarracks, and the copy constructor defers to BuildingBase.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class EliteBarracks : BuildingBase
	{
		private EliteBarracks() {}

		public EliteBarracks(int id, DateTime buildTime) : base(id, BuildingType.EliteBarracks, buildTime)
		{
		}

		public EliteBarracks(EliteBarracks previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(EliteBarracks).Name;
		}
	}
}
