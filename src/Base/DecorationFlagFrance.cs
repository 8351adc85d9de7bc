/*
 * Decoration building whose constructor fixes its type to DecorationFlagFrance; GetClassName
 * returns that same name.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationFlagFrance : BuildingBase
	{
		private DecorationFlagFrance () {}

		public DecorationFlagFrance (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationFlagFrance, buildTime)
		{
			// Set after the base constructor has run, so it overrides any value the base assigned.
			this.isDecoration = true;
		}
		
		public DecorationFlagFrance (DecorationFlagFrance previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationFlagFrance).Name;
		}
	}
}
