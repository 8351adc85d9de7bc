/*
 * A SniperTower building: its constructors hand the id, BuildingType.SniperTower and build time,
 * or a previous tower, to BuildingBase.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class SniperTower : BuildingBase
	{
		private SniperTower() {}

		public SniperTower(int id, DateTime buildTime) : base(id, BuildingType.SniperTower, buildTime)
		{
		}

		public SniperTower(SniperTower previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(SniperTower).Name;
		}
	}
}
