/*
 * A LightArmouredCar unit record, storing its id, home building and training slot, with unitType
 * LightArmouredCar.
 */
using System;
using UnityEngine;

namespace Base
{
	[Serializable]
	public class LightArmouredCar : UnitBase
	{
		private LightArmouredCar() {}

		public LightArmouredCar(int unitId, int buildingId, int slot) : base(unitId, UnitType.LightArmouredCar, buildingId, slot)
		{
		}

		/// <summary>
		/// Copies the four UnitBase fields from previous.
		/// </summary>
		public LightArmouredCar(LightArmouredCar previous) : base(previous)
		{
		}

		public override string GetClassName()
		{
			return typeof(LightArmouredCar).Name;
		}
	}
}
