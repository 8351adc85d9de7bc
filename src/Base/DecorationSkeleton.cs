/*
 * Decoration building whose constructor fixes its type to DecorationSkeleton; GetClassName returns
 * that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationSkeleton : BuildingBase
	{
		private DecorationSkeleton () {}

		public DecorationSkeleton (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationSkeleton, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationSkeleton (DecorationSkeleton previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationSkeleton).Name;
		}
	}
}
