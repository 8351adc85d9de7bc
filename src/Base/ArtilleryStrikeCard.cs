/*
 * Artillery strike battle card: the parameterless constructor sets CardType.ArtilleryStrike, and
 * the other copies the type and activation state.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class ArtilleryStrikeCard : BattleCardBase
	{
		public ArtilleryStrikeCard() : base(CardType.ArtilleryStrike)
		{
		}

		public ArtilleryStrikeCard(ArtilleryStrikeCard previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(ArtilleryStrikeCard).Name;
		}
	}
}
