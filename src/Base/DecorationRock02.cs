/*
 * Decoration building whose constructor fixes its type to DecorationRock02; GetClassName returns
 * that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationRock02 : BuildingBase
	{
		private DecorationRock02 () {}

		public DecorationRock02 (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationRock02, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationRock02 (DecorationRock02 previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationRock02).Name;
		}
	}
}
