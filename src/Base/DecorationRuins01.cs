/*
 * Decoration building whose constructor fixes its type to DecorationRuins01; GetClassName returns
 * that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationRuins01 : BuildingBase
	{
		private DecorationRuins01 () {}

		public DecorationRuins01 (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationRuins01, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationRuins01 (DecorationRuins01 previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationRuins01).Name;
		}
	}
}
