/*
 * ATMine building; a copy made by the second constructor gets its own BuildingBattleStats instead
 * of sharing the original's.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class ATMine : BuildingBase
	{
		private ATMine() {}

		public ATMine(int id, DateTime buildTime) : base(id, BuildingType.ATMine, buildTime)
		{
		}

		public ATMine(ATMine previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(ATMine).Name;
		}
	}
}
