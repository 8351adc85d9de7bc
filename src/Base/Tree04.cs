/*
 * Tree obstacle: its id constructor tags it Tree04 for price, time and XP lookups, and both name
 * overrides return "Tree04".
 */
using System;
using UnityEngine;
using ProtoBuf;
using Base;

namespace Base
{
	[Serializable]
	public class Tree04 : DestroyableBase
	{
		public Tree04 () 
		{}

		public Tree04 (int id) : base (id, DestroyableType.Tree04)
		{
		}
		
		public Tree04 (Tree04 previous) : base (previous)
		{
		}
		
		public override string GetDestroyableName ()
		{
			return "Tree04";
		}
	
		public override string GetClassName ()
		{
			return typeof (Tree04).Name;
		}
	}
}
