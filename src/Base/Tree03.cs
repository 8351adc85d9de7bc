/*
 * Tree obstacle: its id constructor tags it Tree03 for price, time and XP lookups, and both name
 * overrides return "Tree03".
 */
using System;
using UnityEngine;
using ProtoBuf;
using Base;

namespace Base
{
	[Serializable]
	public class Tree03 : DestroyableBase
	{
		public Tree03 () 
		{}

		public Tree03 (int id) : base (id, DestroyableType.Tree03)
		{
		}
		
		public Tree03 (Tree03 previous) : base (previous)
		{
		}
		
		public override string GetDestroyableName ()
		{
			return "Tree03";
		}
	
		public override string GetClassName ()
		{
			return typeof (Tree03).Name;
		}
	}
}
