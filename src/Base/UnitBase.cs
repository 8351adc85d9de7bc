using System;
using UnityEngine;

namespace Base
{
	/// <summary>
	/// One trained unit of a base: its id, its type, the building it lives at and the training
	/// slot it came from (1-based; the request slot is 8).
	/// </summary>
	[Serializable]
	public class UnitBase
	{
		/// <summary>
		/// The values 0-14 are fixed: the bag catalogue stores them as SubType numbers.
		/// </summary>
		public enum UnitType
		{
			Rifleman = 0,
			Grenadier = 1,
			Raider = 2,
			MissileTrooper = 3,
			Paratrooper = 4,
			LightArmouredCar = 5,
			ArmouredFightingVehicle = 6,
			BombRobot = 7,
			MainBattleTank = 8,
			MissileTank = 9,
			AttackHelicopter = 10,
			Drone = 11,
			Gunship = 12,
			Jetpack = 13,
			Hovercraft = 14,
			NONE = 15
		}

		public int id;

		public UnitType unitType = UnitType.NONE;

		public int buildingId;

		public int slot;

		public UnitBase()
		{
		}

		public UnitBase(int unitId, UnitType type, int buildingId, int slot)
		{
			id = unitId;
			unitType = type;
			this.buildingId = buildingId;
			this.slot = slot;
		}

		public UnitBase(UnitBase previous)
		{
			id = previous.id;
			unitType = previous.unitType;
			buildingId = previous.buildingId;
			slot = previous.slot;
		}

		public virtual string GetClassName()
		{
			return typeof(UnitBase).Name;
		}
	}
}
