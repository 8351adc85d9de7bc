/*
 * Decoration building whose constructor fixes its type to DecorationFlagUK; GetClassName returns
 * that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagUK : BuildingBase
	{
		private DecorationFlagUK () {}

		public DecorationFlagUK (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagUK, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagUK (DecorationFlagUK previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagUK).Name;
		}
	}
}
