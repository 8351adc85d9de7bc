/*
 * A Speed battle card: BattleCardBase with CardType.Speed, reporting its class name as SpeedCard.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class SpeedCard : BattleCardBase
	{
		public SpeedCard() : base(CardType.Speed)
		{
		}

		public SpeedCard(SpeedCard previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(SpeedCard).Name;
		}
	}
}
