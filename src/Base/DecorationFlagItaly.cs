/*
 * Decoration building whose constructor fixes its type to DecorationFlagItaly; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagItaly : BuildingBase
	{
		private DecorationFlagItaly () {}

		public DecorationFlagItaly (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagItaly, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagItaly (DecorationFlagItaly previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagItaly).Name;
		}
	}
}
