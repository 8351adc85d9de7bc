/*
 * Decoration building whose constructor fixes its type to DecorationToilet; GetClassName returns
 * that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationToilet : BuildingBase
	{
		private DecorationToilet () {}

		public DecorationToilet (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationToilet, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationToilet (DecorationToilet previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationToilet).Name;
		}
	}
}
