/*
 * Decoration building whose constructor fixes its type to DecorationFlagCanada; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagCanada : BuildingBase
	{
		private DecorationFlagCanada () {}

		public DecorationFlagCanada (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagCanada, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagCanada (DecorationFlagCanada previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagCanada).Name;
		}
	}
}
