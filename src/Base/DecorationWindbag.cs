/*
 * Decorative building: the id constructor tags it DecorationWindbag and sets isDecoration, the
 * copy constructor defers to BuildingBase, and GetClassName returns "DecorationWindbag".
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationWindbag : BuildingBase
	{
		private DecorationWindbag () {}

		public DecorationWindbag (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationWindbag, buildTime)
		{
			this.isDecoration = true;
		}
		
		public DecorationWindbag (DecorationWindbag previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationWindbag).Name;
		}
	}
}
