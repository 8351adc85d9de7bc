using System;
using UnityEngine;

namespace Base
{
	/// <summary>
	/// A battle card a base owns; isActivated marks a card taken into the current battle.
	/// </summary>
	[Serializable]
	public class BattleCardBase
	{
		/// <summary>
		/// The values 0-6 are fixed: the bag catalogue stores them as SubType numbers.
		/// </summary>
		public enum CardType
		{
			ArtilleryStrike = 0,
			Assault = 1,
			Medic = 2,
			Speed = 3,
			EMP = 4,
			Armour = 5,
			Nuke = 6,
			FirstStrike = 7,
			Rush = 8,
			NONE = 9
		}

		public CardType cardType = CardType.NONE;

		public bool isActivated;

		public BattleCardBase()
		{
		}

		public BattleCardBase(CardType type)
		{
			cardType = type;
		}

		public BattleCardBase(BattleCardBase previous)
		{
			cardType = previous.cardType;
			isActivated = previous.isActivated;
		}

		public virtual string GetClassName()
		{
			return typeof(BattleCardBase).Name;
		}
	}
}
