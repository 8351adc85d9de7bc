/*
 * Decoration building whose constructor fixes its type to DecorationFlagFinland; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagFinland : BuildingBase
	{
		private DecorationFlagFinland () {}

		public DecorationFlagFinland (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagFinland, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagFinland (DecorationFlagFinland previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagFinland).Name;
		}
	}
}
