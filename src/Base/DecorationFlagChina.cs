/*
 * Decoration building whose constructor fixes its type to DecorationFlagChina; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagChina : BuildingBase
	{
		private DecorationFlagChina () {}

		public DecorationFlagChina (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagChina, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagChina (DecorationFlagChina previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagChina).Name;
		}
	}
}
