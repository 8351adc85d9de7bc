/*
 * An EMP battle card: BattleCardBase with CardType.EMP, reporting its class name as EMPCard.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class EMPCard : BattleCardBase
	{
		public EMPCard() : base(CardType.EMP)
		{
		}

		public EMPCard(EMPCard previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(EMPCard).Name;
		}
	}
}
