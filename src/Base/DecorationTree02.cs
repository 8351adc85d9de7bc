/*
 * Decorative building: the id constructor tags it DecorationTree02 and sets isDecoration, the copy
 * constructor defers to BuildingBase, and GetClassName returns "DecorationTree02".
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationTree02 : BuildingBase
	{
		private DecorationTree02 () {}

		public DecorationTree02 (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationTree02, buildTime)
		{
			this.isDecoration = true;
		}
		
		public DecorationTree02 (DecorationTree02 previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationTree02).Name;
		}
	}
}
