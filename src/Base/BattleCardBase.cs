using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class BattleCardBase
	{
		public enum CardType
		{
		}
	}
}
