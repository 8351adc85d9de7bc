/*
 * Decoration building whose constructor fixes its type to DecorationFlagSweden; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagSweden : BuildingBase
	{
		private DecorationFlagSweden () {}

		public DecorationFlagSweden (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagSweden, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagSweden (DecorationFlagSweden previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagSweden).Name;
		}
	}
}
