/*
 * Decoration building whose constructor fixes its type to DecorationFlagJapan; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagJapan : BuildingBase
	{
		private DecorationFlagJapan () {}

		public DecorationFlagJapan (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagJapan, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagJapan (DecorationFlagJapan previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagJapan).Name;
		}
	}
}
