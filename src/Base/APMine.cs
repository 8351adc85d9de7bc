/*
 * APMine building: the private constructor leaves BuildingBase's defaults, and the others fix the
 * type or copy an existing APMine.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class APMine : BuildingBase
	{
		private APMine() {}

		public APMine(int id, DateTime buildTime) : base(id, BuildingType.APMine, buildTime)
		{
		}

		public APMine(APMine previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(APMine).Name;
		}
	}
}
