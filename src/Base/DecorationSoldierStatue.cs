/*
 * Decoration building whose constructor fixes its type to DecorationSoldierStatue; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationSoldierStatue : BuildingBase
	{
		private DecorationSoldierStatue () {}

		public DecorationSoldierStatue (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationSoldierStatue, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationSoldierStatue (DecorationSoldierStatue previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationSoldierStatue).Name;
		}
	}
}
