/*
 * Decoration building whose constructor fixes its type to DecorationFlagThailand; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagThailand : BuildingBase
	{
		private DecorationFlagThailand () {}

		public DecorationFlagThailand (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagThailand, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagThailand (DecorationFlagThailand previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagThailand).Name;
		}
	}
}
