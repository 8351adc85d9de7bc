/*
 * BombRobot unit whose constructors pass straight through to UnitBase; GetClassName returns this
 * class's name rather than the base class's.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class BombRobot : UnitBase
	{
		private BombRobot() {}

		public BombRobot(int unitId, int buildingId, int slot) : base(unitId, UnitType.BombRobot, buildingId, slot)
		{
		}

		public BombRobot(BombRobot previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(BombRobot).Name;
		}
	}
}
