/*
 * Decoration building whose constructor fixes its type to DecorationLightpost; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationLightpost : BuildingBase
	{
		private DecorationLightpost () {}

		public DecorationLightpost (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationLightpost, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationLightpost (DecorationLightpost previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationLightpost).Name;
		}
	}
}
