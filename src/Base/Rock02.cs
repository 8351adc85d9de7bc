/*
 * Rock obstacle: its id constructor tags it Rock02 for price, time and XP lookups, and both name
 * overrides return "Rock02".
 */
using System;
using UnityEngine;
using ProtoBuf;
using Base;

namespace Base
{
	[Serializable]
	public class Rock02 : DestroyableBase
	{
		public Rock02 () 
		{}

		public Rock02 (int id) : base (id, DestroyableType.Rock02)
		{
		}
		
		public Rock02 (Rock02 previous) : base (previous)
		{
		}
		
		public override string GetDestroyableName ()
		{
			return "Rock02";
		}
	
		public override string GetClassName ()
		{
			return typeof (Rock02).Name;
		}
	}
}
