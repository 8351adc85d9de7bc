/*
 * Decoration building whose constructor fixes its type to DecorationFlagKorea; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagKorea : BuildingBase
	{
		private DecorationFlagKorea () {}

		public DecorationFlagKorea (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagKorea, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagKorea (DecorationFlagKorea previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagKorea).Name;
		}
	}
}
