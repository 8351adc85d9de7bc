/*
 * Gift box obstacle: its id constructor tags it GiftBox01, which makes Destruct and
 * InstantDesctruction pay the fixed giftBoxRewardMedals instead of a gift-bag draw.
 */
using System;
using UnityEngine;
using ProtoBuf;
using Base;

namespace Base
{
	[Serializable]
	public class GiftBox01 : DestroyableBase
	{
		public GiftBox01 () 
		{}
		
		public GiftBox01 (int id) : base (id, DestroyableType.GiftBox01)
		{
		}
		
		public GiftBox01 (GiftBox01 previous) : base (previous)
		{
		}
		
		public override string GetDestroyableName ()
		{
			return "GiftBox01";
		}

		public override string GetClassName ()
		{
			return typeof (GiftBox01).Name;
		}
	}
}
