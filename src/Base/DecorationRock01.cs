/*
 * Decoration building whose constructor fixes its type to DecorationRock01; GetClassName returns
 * that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationRock01 : BuildingBase
	{
		private DecorationRock01 () {}

		public DecorationRock01 (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationRock01, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationRock01 (DecorationRock01 previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationRock01).Name;
		}
	}
}
