/*
 * Decorative building: the id constructor tags it DecorationTree04 and sets isDecoration, the copy
 * constructor defers to BuildingBase, and GetClassName returns "DecorationTree04".
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationTree04 : BuildingBase
	{
		private DecorationTree04 () {}
		
		public DecorationTree04 (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationTree04, buildTime)
		{
			this.isDecoration = true;
		}
		
		public DecorationTree04 (DecorationTree04 previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationTree04).Name;
		}
	}
}
