/*
 * Decorative building: the id constructor tags it DecorationTree03 and sets isDecoration, the copy
 * constructor defers to BuildingBase, and GetClassName returns "DecorationTree03".
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationTree03 : BuildingBase
	{
		private DecorationTree03 () {}

		public DecorationTree03 (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationTree03, buildTime)
		{
			this.isDecoration = true;
		}
		
		public DecorationTree03 (DecorationTree03 previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationTree03).Name;
		}
	}
}
