/*
 * A Nuke battle card: BattleCardBase with CardType.Nuke, reporting its class name as NukeCard.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class NukeCard : BattleCardBase
	{
		public NukeCard() : base(CardType.Nuke)
		{
		}

		public NukeCard(NukeCard previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(NukeCard).Name;
		}
	}
}
