/*
 * Decoration building whose constructor fixes its type to DecorationBlackFlag; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationBlackFlag : BuildingBase
	{
		private DecorationBlackFlag () {}

		public DecorationBlackFlag (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationBlackFlag, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationBlackFlag (DecorationBlackFlag previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationBlackFlag).Name;
		}
	}
}
