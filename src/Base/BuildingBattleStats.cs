using System;
using UnityEngine;

namespace Base
{
	/// <summary>
	/// A building's health in a battle, and what it kept after the strongest attack on its base.
	/// </summary>
	[Serializable]
	public class BuildingBattleStats
	{
		public float maxHealth;

		public float health;

		/// <summary>The health left after the base's strongest attack; -1 when never damaged.</summary>
		public float healthAfterBattle = -1f;

		public bool isResurrectionStarted;

		public BuildingBattleStats()
		{
		}

		public BuildingBattleStats(BuildingBattleStats previous)
		{
			maxHealth = previous.maxHealth;
			health = previous.health;
			healthAfterBattle = previous.healthAfterBattle;
			isResurrectionStarted = previous.isResurrectionStarted;
		}

		/// <summary>
		/// Full health for the building's type, level and armour at the start of a battle; a
		/// building destroyed in an earlier battle stands again.
		/// </summary>
		public void InitializeForBattle(BuildingBase building)
		{
			maxHealth = GVar.Instance.GetBuildingHealth(building.buildingType, building.level, building.armourLevel);
			health = maxHealth;
			if (building.GetBuildingState() == BuildingBase.BuildingState.Destroyed)
			{
				building.SetBuildingState(BuildingBase.BuildingState.Idle);
			}
		}

		/// <summary>The health the building has now, kept as healthAfterBattle when the battle ends.</summary>
		public float GetTempHealthAfterBattle()
		{
			return health;
		}
	}
}
