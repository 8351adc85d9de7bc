/*
 * Tree obstacle: its id constructor tags it Tree02 for price, time and XP lookups, and both name
 * overrides return "Tree02".
 */
using System;
using UnityEngine;
using ProtoBuf;
using Base;

namespace Base
{
	[Serializable]
	public class Tree02 : DestroyableBase
	{
		public Tree02 () 
		{}

		public Tree02 (int id) : base (id, DestroyableType.Tree02)
		{
		}
		
		public Tree02 (Tree02 previous) : base (previous)
		{
		}
		
		public override string GetDestroyableName ()
		{
			return "Tree02";
		}
	
		public override string GetClassName ()
		{
			return typeof (Tree02).Name;
		}
	}
}
