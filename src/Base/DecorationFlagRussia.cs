/*
 * Decoration building whose constructor fixes its type to DecorationFlagRussia; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagRussia : BuildingBase
	{
		private DecorationFlagRussia () {}

		public DecorationFlagRussia (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagRussia, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagRussia (DecorationFlagRussia previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagRussia).Name;
		}
	}
}
