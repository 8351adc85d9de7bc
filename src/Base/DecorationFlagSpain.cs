/*
 * Decoration building whose constructor fixes its type to DecorationFlagSpain; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagSpain : BuildingBase
	{
		private DecorationFlagSpain () {}

		public DecorationFlagSpain (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagSpain, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagSpain (DecorationFlagSpain previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagSpain).Name;
		}
	}
}
