/*
 * Decoration building whose constructor fixes its type to DecorationFlagUSA; GetClassName returns
 * that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagUSA : BuildingBase
	{
		private DecorationFlagUSA () {}

		public DecorationFlagUSA (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagUSA, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagUSA (DecorationFlagUSA previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagUSA).Name;
		}
	}
}
