/*
 * Decoration building whose constructor fixes its type to DecorationFlagBrazil; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagBrazil : BuildingBase
	{
		private DecorationFlagBrazil () {}

		public DecorationFlagBrazil (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagBrazil, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagBrazil (DecorationFlagBrazil previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagBrazil).Name;
		}
	}
}
