/*
 * Decoration building whose constructor fixes its type to DecorationFlagTaiwan; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagTaiwan : BuildingBase
	{
		private DecorationFlagTaiwan () {}

		public DecorationFlagTaiwan (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagTaiwan, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagTaiwan (DecorationFlagTaiwan previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagTaiwan).Name;
		}
	}
}
