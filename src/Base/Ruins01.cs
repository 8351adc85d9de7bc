/*
 * Ruins obstacle: its id constructor tags it Ruins01 for price, time and XP lookups, and both name
 * overrides return "Ruins01".
 */
using System;
using UnityEngine;
using ProtoBuf;
using Base;

namespace Base
{
	[Serializable]
	public class Ruins01 : DestroyableBase
	{
		public Ruins01 () 
		{}

		public Ruins01 (int id) : base (id, DestroyableType.Ruins01)
		{
		}
		
		public Ruins01 (Ruins01 previous) : base (previous)
		{
		}
		
		public override string GetDestroyableName ()
		{
			return "Ruins01";
		}
		
		public override string GetClassName ()
		{
			return typeof (Ruins01).Name;
		}
	}
}
