/*
 * Assault battle card, created with CardType.Assault and not activated, or copied with the
 * source's activation state.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class AssaultCard : BattleCardBase
	{
		public AssaultCard() : base(CardType.Assault)
		{
		}

		public AssaultCard(AssaultCard previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(AssaultCard).Name;
		}
	}
}
