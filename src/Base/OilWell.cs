/*
 * An OilWell building: its constructors hand the id, BuildingType.OilWell and build time, or a
 * previous OilWell, to BuildingBase.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class OilWell : BuildingBase
	{
		private OilWell() {}

		public OilWell(int id, DateTime buildTime) : base(id, BuildingType.OilWell, buildTime)
		{
		}

		public OilWell(OilWell previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(OilWell).Name;
		}
	}
}
