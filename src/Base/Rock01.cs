/*
 * Rock obstacle: its id constructor tags it Rock01 for price, time and XP lookups, and both name
 * overrides return "Rock01".
 */
using System;
using UnityEngine;
using ProtoBuf;
using Base;

namespace Base
{
	[Serializable]
	public class Rock01 : DestroyableBase
	{
		public Rock01 () 
		{}

		public Rock01 (int id) : base (id, DestroyableType.Rock01)
		{
		}
		
		public Rock01 (Rock01 previous) : base (previous)
		{
		}
		
		public override string GetDestroyableName ()
		{
			return "Rock01";
		}
	
		public override string GetClassName ()
		{
			return typeof (Rock01).Name;
		}
	}
}
