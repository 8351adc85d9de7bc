/*
 * Decoration building whose constructor fixes its type to DecorationChickenFlag; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationChickenFlag : BuildingBase
	{
		private DecorationChickenFlag () {}

		public DecorationChickenFlag (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationChickenFlag, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationChickenFlag (DecorationChickenFlag previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationChickenFlag).Name;
		}
	}
}
