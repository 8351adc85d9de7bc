/*
 * Armour battle card; a new card starts not activated, and a copy keeps the original's isActivated
 * flag.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class ArmourCard : BattleCardBase
	{
		public ArmourCard() : base(CardType.Armour)
		{
		}

		public ArmourCard(ArmourCard previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(ArmourCard).Name;
		}
	}
}
