/*
 * A Turret building: its constructors hand the id, BuildingType.Turret and build time, or a
 * previous Turret, to BuildingBase.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class Turret : BuildingBase
	{
		private Turret() {}

		public Turret(int id, DateTime buildTime) : base(id, BuildingType.Turret, buildTime)
		{
		}

		public Turret(Turret previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(Turret).Name;
		}
	}
}
