/*
 * Decoration building whose constructor fixes its type to DecorationTorch; GetClassName returns
 * that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationTorch : BuildingBase
	{
		private DecorationTorch () {}

		public DecorationTorch (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationTorch, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationTorch (DecorationTorch previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationTorch).Name;
		}
	}
}
