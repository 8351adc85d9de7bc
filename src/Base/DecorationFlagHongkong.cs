/*
 * Decoration building whose constructor fixes its type to DecorationFlagHongkong; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagHongkong : BuildingBase
	{
		private DecorationFlagHongkong () {}

		public DecorationFlagHongkong (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagHongkong, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagHongkong (DecorationFlagHongkong previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagHongkong).Name;
		}
	}
}
