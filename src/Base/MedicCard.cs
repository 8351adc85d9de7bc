/*
 * A Medic battle card: BattleCardBase with CardType.Medic, reporting its class name as MedicCard.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class MedicCard : BattleCardBase
	{
		public MedicCard() : base(CardType.Medic)
		{
		}

		public MedicCard(MedicCard previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(MedicCard).Name;
		}
	}
}
