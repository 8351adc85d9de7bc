/*
 * Decoration building whose constructor fixes its type to DecorationBasketball; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationBasketball : BuildingBase
	{
		private DecorationBasketball () {}

		public DecorationBasketball (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationBasketball, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationBasketball (DecorationBasketball previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationBasketball).Name;
		}
	}
}
