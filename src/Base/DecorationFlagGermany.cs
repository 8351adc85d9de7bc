/*
 * Decoration building whose constructor fixes its type to DecorationFlagGermany; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagGermany : BuildingBase
	{
		private DecorationFlagGermany () {}

		public DecorationFlagGermany (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagGermany, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagGermany (DecorationFlagGermany previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagGermany).Name;
		}
	}
}
