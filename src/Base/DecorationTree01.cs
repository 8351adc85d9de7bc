/*
 * Decoration building whose constructor fixes its type to DecorationTree01; GetClassName returns
 * that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationTree01 : BuildingBase
	{
		private DecorationTree01 () {}

		public DecorationTree01 (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationTree01, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationTree01 (DecorationTree01 previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationTree01).Name;
		}
	}
}
