/*
 * Decoration building whose constructor fixes its type to DecorationSkull; GetClassName returns
 * that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationSkull : BuildingBase
	{
		private DecorationSkull () {}

		public DecorationSkull (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationSkull, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationSkull (DecorationSkull previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationSkull).Name;
		}
	}
}
