/*
 * Decoration building whose constructor fixes its type to DecorationFlagNetherlands; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagNetherlands : BuildingBase
	{
		private DecorationFlagNetherlands () {}

		public DecorationFlagNetherlands (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagNetherlands, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagNetherlands (DecorationFlagNetherlands previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagNetherlands).Name;
		}
	}
}
