/*
 * Decoration building whose constructor fixes its type to DecorationFlagSwitzerland; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagSwitzerland : BuildingBase
	{
		private DecorationFlagSwitzerland () {}

		public DecorationFlagSwitzerland (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagSwitzerland, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagSwitzerland (DecorationFlagSwitzerland previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagSwitzerland).Name;
		}
	}
}
