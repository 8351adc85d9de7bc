/*
 * AAMine building made through BuildingBase with its type fixed; GetClassName reports this class's
 * name instead of BuildingBase's.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class AAMine : BuildingBase
	{
		private AAMine() {}

		public AAMine(int id, DateTime buildTime) : base(id, BuildingType.AAMine, buildTime)
		{
		}

		public AAMine(AAMine previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(AAMine).Name;
		}
	}
}
