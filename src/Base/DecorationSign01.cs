/*
 * Decoration building whose constructor fixes its type to DecorationSign01; GetClassName returns
 * that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationSign01 : BuildingBase
	{
		private DecorationSign01 () {}

		public DecorationSign01 (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationSign01, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationSign01 (DecorationSign01 previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationSign01).Name;
		}
	}
}
