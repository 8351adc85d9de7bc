/*
 * Tree obstacle: its id constructor tags it Tree01 for price, time and XP lookups, and both name
 * overrides return "Tree01".
 */
using System;
using UnityEngine;
using ProtoBuf;
using Base;

namespace Base
{
	[Serializable]
	public class Tree01 : DestroyableBase
	{
		public Tree01 () 
		{}

		public Tree01 (int id) : base (id, DestroyableType.Tree01)
		{
		}
		
		public Tree01 (Tree01 previous) : base (previous)
		{
		}

		public override string GetDestroyableName ()
		{
			return "Tree01";
		}
	
		public override string GetClassName ()
		{
			return typeof (Tree01).Name;
		}
	}
}
