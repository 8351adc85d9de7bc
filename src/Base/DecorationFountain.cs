/*
 * Decoration building whose constructor fixes its type to DecorationFountain; GetClassName returns
 * that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFountain : BuildingBase
	{
		private DecorationFountain () {}

		public DecorationFountain (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFountain, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFountain (DecorationFountain previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFountain).Name;
		}
	}
}
