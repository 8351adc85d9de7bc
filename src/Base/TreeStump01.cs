/*
 * Stump obstacle: its id constructor tags it TreeStump01 for price, time and XP lookups, and both
 * name overrides return "TreeStump01".
 */
using System;
using UnityEngine;
using ProtoBuf;
using Base;

namespace Base
{
	[Serializable]
	public class TreeStump01 : DestroyableBase
	{
		public TreeStump01 () 
		{}

		public TreeStump01 (int id) : base (id, DestroyableType.TreeStump01)
		{
		}
		
		public TreeStump01 (TreeStump01 previous) : base (previous)
		{
		}
		
		public override string GetDestroyableName ()
		{
			return "TreeStump01";
		}
		
		public override string GetClassName ()
		{
			return typeof (TreeStump01).Name;
		}
	}
}
