/*
 * Decoration building whose constructor fixes its type to DecorationFlagSingapore; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagSingapore : BuildingBase
	{
		private DecorationFlagSingapore () {}

		public DecorationFlagSingapore (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagSingapore, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagSingapore (DecorationFlagSingapore previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagSingapore).Name;
		}
	}
}
