/*
 * Decoration building whose constructor fixes its type to DecorationObelisk; GetClassName returns
 * that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationObelisk : BuildingBase
	{
		private DecorationObelisk () {}

		public DecorationObelisk (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationObelisk, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationObelisk (DecorationObelisk previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationObelisk).Name;
		}
	}
}
