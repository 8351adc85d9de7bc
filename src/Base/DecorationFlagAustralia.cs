/*
 * Decoration building whose constructor fixes its type to DecorationFlagAustralia; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagAustralia : BuildingBase
	{
		private DecorationFlagAustralia () {}

		public DecorationFlagAustralia (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagAustralia, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagAustralia (DecorationFlagAustralia previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagAustralia).Name;
		}
	}
}
