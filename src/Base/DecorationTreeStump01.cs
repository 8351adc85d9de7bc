/*
 * Building record for the tree stump decoration; only the id-and-time constructor sets
 * isDecoration, and the copy constructor leaves it to BuildingBase.
 */
using System;
using UnityEngine;
using Base;

namespace Base
{
	[Serializable]
	public class DecorationTreeStump01 : BuildingBase
	{
		private DecorationTreeStump01 () {}

		public DecorationTreeStump01 (int id, DateTime buildTime) : base (id, Base.BuildingType.DecorationTreeStump01, buildTime)
		{
			this.isDecoration = true;
		}
		
		public DecorationTreeStump01 (DecorationTreeStump01 previous) : base (previous)
		{
		}

		public override string GetClassName ()
		{
			return typeof (DecorationTreeStump01).Name;
		}
	}
}
