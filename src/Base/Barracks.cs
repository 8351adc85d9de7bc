/*
 * Barracks building; BuildingBase.DoesSupport lets this type train units, and its construction
 * time comes from GVar's tables.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class Barracks : BuildingBase
	{
		private Barracks() {}

		public Barracks(int id, DateTime buildTime) : base(id, BuildingType.Barracks, buildTime)
		{
		}

		public Barracks(Barracks previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(Barracks).Name;
		}
	}
}
