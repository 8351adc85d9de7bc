using System;
using UnityEngine;

namespace Base
{
	/// <summary>
	/// One building of a base: its type, level and place, and the timers of its construction,
	/// upgrade and boost. Times are compared with GVar.timestamp; DateTime.MinValue means "not
	/// running". Prices and durations come from GVar's tables. Like DestroyableBase, each paid
	/// action checks first, then pays, changes the building and tells the server.
	/// </summary>
	[Serializable]
	public class BuildingBase
	{
		public enum BuildingActions
		{
			Train,
			Develop,
			Store
		}

		public enum BuildingState
		{
			Idle,
			Destroyed,
			TutorialOwnBaseAttack
		}

		public int id;

		public BuildingType buildingType = BuildingType.NONE;

		public byte level = 1;

		public byte armourLevel;

		/// <summary>The bottom-left cell as y * HqMap.worldSideSize + x.</summary>
		public short pos;

		public DateTime buildingStartedTime = DateTime.MinValue;

		public DateTime buildingCompletedTime = DateTime.MinValue;

		public DateTime upgradeStartedTime = DateTime.MinValue;

		public DateTime upgradeCompletedTime = DateTime.MinValue;

		public DateTime boostStartedTime = DateTime.MinValue;

		public DateTime boostCompletedTime = DateTime.MinValue;

		/// <summary>When an oil well or supply factory was last emptied (MinValue for others).</summary>
		public DateTime lastTimeHarvested = DateTime.MinValue;

		/// <summary>What an oil well or supply factory held at lastTimeHarvested.</summary>
		public int harvestAmountAtLastHarvest;

		/// <summary>Coins for a Vault, Supplies for a SupplyDepot, AllianceMoney for the AllianceBuilding.</summary>
		public GameResource.ResourceType storeType = GameResource.ResourceType.None;

		/// <summary>Set on a mine that went off in a battle.</summary>
		public bool needRearming;

		public bool isDecoration;

		public BuildingBattleStats battleStats = new BuildingBattleStats();

		private BuildingState buildingState = BuildingState.Idle;

		protected BuildingBase()
		{
		}

		/// <summary>
		/// A new level 1 building whose construction starts at buildTime and takes the type's
		/// build time; with no build time it stands finished at once.
		/// </summary>
		public BuildingBase(int id, BuildingType type, DateTime buildTime)
		{
			this.id = id;
			buildingType = type;
			level = 1;

			switch (type)
			{
			case BuildingType.Vault:
				storeType = GameResource.ResourceType.Coins;
				break;
			case BuildingType.SupplyDepot:
				storeType = GameResource.ResourceType.Supplies;
				break;
			case BuildingType.AllianceBuilding:
				storeType = GameResource.ResourceType.AllianceMoney;
				break;
			}

			int buildSeconds = GVar.Instance.GetBuildingBuildTimeInSeconds(type);
			if (buildSeconds > 0)
			{
				buildingStartedTime = buildTime;
				buildingCompletedTime = buildTime.AddSeconds(buildSeconds);
			}
			else if (IsHarvestBuilding())
			{
				lastTimeHarvested = buildTime;
			}
		}

		public BuildingBase(BuildingBase previous)
		{
			id = previous.id;
			buildingType = previous.buildingType;
			level = previous.level;
			armourLevel = previous.armourLevel;
			pos = previous.pos;
			buildingStartedTime = previous.buildingStartedTime;
			buildingCompletedTime = previous.buildingCompletedTime;
			upgradeStartedTime = previous.upgradeStartedTime;
			upgradeCompletedTime = previous.upgradeCompletedTime;
			boostStartedTime = previous.boostStartedTime;
			boostCompletedTime = previous.boostCompletedTime;
			lastTimeHarvested = previous.lastTimeHarvested;
			harvestAmountAtLastHarvest = previous.harvestAmountAtLastHarvest;
			storeType = previous.storeType;
			needRearming = previous.needRearming;
			isDecoration = previous.isDecoration;
			battleStats = new BuildingBattleStats(previous.battleStats);
			buildingState = previous.buildingState;
		}

		public virtual string GetClassName()
		{
			return typeof(BuildingBase).Name;
		}

		public bool DoesSupport(BuildingActions action)
		{
			switch (action)
			{
			case BuildingActions.Train:
				return buildingType == BuildingType.Barracks || buildingType == BuildingType.VehicleFactory
					|| buildingType == BuildingType.Hangar || buildingType == BuildingType.EliteBarracks;
			case BuildingActions.Develop:
				return buildingType == BuildingType.TechnologyCenter;
			case BuildingActions.Store:
				return buildingType == BuildingType.Vault || buildingType == BuildingType.SupplyDepot;
			}
			return false;
		}

		/// <summary>The bottom-left cell stored in pos.</summary>
		public Vector2i GetPosition()
		{
			return HqMap.IndexToPosition(pos);
		}

		#region Construction
		public bool IsBuildingUnderWork()
		{
			return buildingCompletedTime != DateTime.MinValue;
		}

		/// <summary>Negative once the end has passed.</summary>
		public TimeSpan GetBuildTimeRemaining()
		{
			return buildingCompletedTime - GVar.Instance.timestamp;
		}

		/// <summary>The elapsed share of the construction, 0 to 1.</summary>
		public float GetBuildCompletionPercentage()
		{
			return GetCompletionPercentage(buildingStartedTime, buildingCompletedTime);
		}

		public int GetFinishBuildingNowMedalsNeed()
		{
			return GVar.Instance.ConvertTimeToMedals(GetBuildTimeRemaining());
		}

		/// <summary>
		/// Pays the remaining construction time in medals and completes the building.
		/// </summary>
		public ActionResult FinishBuildingNow()
		{
			if (!IsBuildingUnderWork())
			{
				return ActionResult.RequirementsNotMet;
			}

			int medals = GetFinishBuildingNowMedalsNeed();
			if (!PayMedalsToFinishNow(medals))
			{
				return ActionResult.NotEnoughMedals;
			}

			// Ends just before now, so the completion check below takes it.
			buildingCompletedTime = GVar.Instance.timestamp.AddTicks(-1);
			CheckIfBuildIsCompleted(true, GVar.Instance.GetCurrentBase());

			if (GVar.Instance.loadFromNet)
			{
				NetClient.SendCommand("FinishBuildNow", id);
			}
			return ActionResult.Ok;
		}

		/// <summary>
		/// Completes the construction at once without payment or events (a base being set up).
		/// </summary>
		public void ForceFinishBuildingNow()
		{
			buildingStartedTime = DateTime.MinValue;
			buildingCompletedTime = DateTime.MinValue;
			if (IsHarvestBuilding())
			{
				lastTimeHarvested = GVar.Instance.timestamp;
			}
		}

		/// <summary>
		/// Completes the construction once its end time has passed: frees the engineer, updates
		/// the base's storage and slots, gives experience when asked and raises BuildingBuild.
		/// </summary>
		public void CheckIfBuildIsCompleted(bool giveExperience, Core.Base thisBase)
		{
			if (buildingCompletedTime != DateTime.MinValue && GVar.Instance.timestamp > buildingCompletedTime)
			{
				if (IsHarvestBuilding())
				{
					lastTimeHarvested = buildingCompletedTime;
					harvestAmountAtLastHarvest = 0;
				}
				buildingStartedTime = DateTime.MinValue;
				buildingCompletedTime = DateTime.MinValue;

				thisBase.FinishConstructionWithWorkingBuildingId(id);
				OnWorkCompleted(thisBase, giveExperience);
				thisBase.gameEventSystem.DoInstantEvent(GameEventType.BuildingBuild, id);
			}
		}

		/// <summary>
		/// Stops a construction: half the build price comes back (as far as storage allows) and
		/// the building leaves the base and its map.
		/// </summary>
		public void CancelBuild()
		{
			if (!IsBuildingUnderWork())
			{
				return;
			}

			Core.Base thisBase = GVar.Instance.GetCurrentBase();
			buildingStartedTime = DateTime.MinValue;
			buildingCompletedTime = DateTime.MinValue;
			FreeConstructionYard(thisBase);
			GiveRefund(GVar.Instance.GetBuildingBuildCost(buildingType), 0.5f, Statistics.SubID_CancelBuild);
			RemoveFromBase(thisBase);

			if (GVar.Instance.loadFromNet)
			{
				NetClient.SendCommand("CancelBuild", id);
			}
		}
		#endregion

		#region Upgrade
		public bool IsUpgradeUnderWork()
		{
			return upgradeCompletedTime != DateTime.MinValue;
		}

		/// <summary>The price of the next level.</summary>
		public GameResource GetUpgradeCost()
		{
			return GVar.Instance.GetBuildingBuildCost(buildingType, (byte)(level + 1));
		}

		/// <summary>The duration of the upgrade to the next level.</summary>
		public int GetUpgradeTimeInSeconds()
		{
			return GVar.Instance.GetBuildingBuildTimeInSeconds(buildingType, (byte)(level + 1));
		}

		public TimeSpan GetUpgradeTimeRemaining()
		{
			return upgradeCompletedTime - GVar.Instance.timestamp;
		}

		public float GetUpgradeCompletionPercentage()
		{
			return GetCompletionPercentage(upgradeStartedTime, upgradeCompletedTime);
		}

		public ActionResult Upgrade()
		{
			return Upgrade(GVar.Instance.timestamp);
		}

		/// <summary>
		/// Starts the upgrade to the next level: needs a finished, idle building below its
		/// maximum level, the HQ level the next level asks for, a free engineer and the price.
		/// </summary>
		public ActionResult Upgrade(DateTime startTime)
		{
			Core.Base thisBase = GVar.Instance.GetCurrentBase();

			if (level >= GVar.Instance.GetBuildingMaxLevel(buildingType))
			{
				return ActionResult.AlreadyAtMaxLevel;
			}
			if (IsBuildingUnderWork() || IsUpgradeUnderWork()
				|| !thisBase.IsBuildingUpgradePrerequisiteMet(GVar.Instance.GetBuildingUpgradeMinimumHqLevel(buildingType, level + 1)))
			{
				return ActionResult.RequirementsNotMet;
			}
			if (thisBase.GetFreeEngineers() < 1)
			{
				return ActionResult.NotEnoughEngineers;
			}

			GameResource cost = GetUpgradeCost();
			if (!GVar.Instance.user.CanAfford(cost))
			{
				return EnumHelper.GetActionResultFromResourceType(cost.type);
			}

			GVar.Instance.user.UseResource(cost);
			Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_BuildingUpgrade,
				buildingType + "|" + cost.type + "|" + cost.amount);
			TDGAItem.OnUse(cost.type + "-" + Statistics.SubID_BuildingUpgrade, cost.amount);

			int upgradeSeconds = GetUpgradeTimeInSeconds();
			upgradeStartedTime = startTime;
			// An upgrade without duration ends just before the start and completes below.
			upgradeCompletedTime = upgradeSeconds > 0 ? startTime.AddSeconds(upgradeSeconds) : startTime.AddTicks(-1);

			ConstructionYard constructionYard = thisBase.GetFirstFreeConstructionYard();
			if (constructionYard != null)
			{
				constructionYard.SetIdOfWorkingBuilding(id);
			}

			if (GVar.Instance.loadFromNet)
			{
				NetClient.SendCommand("UpgradeBuilding", id);
			}

			CheckIfUpgradeIsCompleted(thisBase);
			return ActionResult.Ok;
		}

		private bool PayMedalsToFinishNow(int medals)
		{
			if (!GVar.Instance.user.CanAfford(new GameResource(medals, GameResource.ResourceType.Medals)))
			{
				return false;
			}

			GVar.Instance.user.UseResource(new GameResource(medals, GameResource.ResourceType.Medals));
			Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_BuildingUpgradeNow,
				buildingType + "|" + GameResource.ResourceType.Medals + "|" + medals);
			TDGAItem.OnPurchase(Statistics.SubID_BuildingUpgradeNow, (int)buildingType, medals);
			return true;
		}

		public int GetUpgradeNowMedalsNeed()
		{
			return GVar.Instance.ConvertTimeToMedals(GetUpgradeTimeRemaining());
		}

		/// <summary>
		/// Pays the remaining upgrade time in medals and completes the upgrade.
		/// </summary>
		public ActionResult FinishUpgradeNow()
		{
			if (!IsUpgradeUnderWork())
			{
				return ActionResult.RequirementsNotMet;
			}

			int medals = GetUpgradeNowMedalsNeed();
			if (!PayMedalsToFinishNow(medals))
			{
				return ActionResult.NotEnoughMedals;
			}

			upgradeCompletedTime = GVar.Instance.timestamp.AddTicks(-1);
			CheckIfUpgradeIsCompleted(GVar.Instance.GetCurrentBase());

			if (GVar.Instance.loadFromNet)
			{
				NetClient.SendCommand("FinishUpgradeNow", id);
			}
			return ActionResult.Ok;
		}

		/// <summary>
		/// Raises the level once the upgrade's end time has passed: frees the engineer, updates
		/// the base's storage and slots, gives experience and raises BuildingUpgrade.
		/// </summary>
		public void CheckIfUpgradeIsCompleted(Core.Base thisBase)
		{
			if (upgradeCompletedTime != DateTime.MinValue && GVar.Instance.timestamp > upgradeCompletedTime)
			{
				// What was produced so far counts at the old level's rate.
				if (IsHarvestBuilding())
				{
					harvestAmountAtLastHarvest = GetHarvestAmount(upgradeCompletedTime);
					lastTimeHarvested = upgradeCompletedTime;
				}
				upgradeStartedTime = DateTime.MinValue;
				upgradeCompletedTime = DateTime.MinValue;
				level++;

				thisBase.FinishConstructionWithWorkingBuildingId(id);
				OnWorkCompleted(thisBase, true);
				thisBase.gameEventSystem.DoInstantEvent(GameEventType.BuildingUpgrade, id);
			}
		}

		/// <summary>
		/// Stops an upgrade: half its price comes back (as far as storage allows).
		/// </summary>
		public void CancelUpgrade()
		{
			if (!IsUpgradeUnderWork())
			{
				return;
			}

			upgradeStartedTime = DateTime.MinValue;
			upgradeCompletedTime = DateTime.MinValue;
			FreeConstructionYard(GVar.Instance.GetCurrentBase());
			GiveRefund(GetUpgradeCost(), 0.5f, Statistics.SubID_CancelUpgrade);

			if (GVar.Instance.loadFromNet)
			{
				NetClient.SendCommand("CancelUpgrade", id);
			}
		}

		public GameResource GetArmourUpgradeCost()
		{
			return GVar.Instance.GetBuildingArmourUpgradeCost(buildingType, (byte)(armourLevel + 1));
		}

		/// <summary>
		/// Pays for and adds one armour level, which raises the building's health in battle.
		/// </summary>
		public ActionResult DoOneLevelArmourUpgrade()
		{
			GameResource cost = GetArmourUpgradeCost();
			if (!GVar.Instance.user.CanAfford(cost))
			{
				return EnumHelper.GetActionResultFromResourceType(cost.type);
			}

			GVar.Instance.user.UseResource(cost);
			Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_BuildingArmourUpgrade,
				buildingType + "|" + cost.type + "|" + cost.amount);
			TDGAItem.OnUse(cost.type + "-" + Statistics.SubID_BuildingArmourUpgrade, cost.amount);
			armourLevel++;

			if (GVar.Instance.loadFromNet)
			{
				NetClient.SendCommand("ArmourUpgrade", id);
			}
			return ActionResult.Ok;
		}
		#endregion

		#region Boost
		public bool IsBoostActive()
		{
			return boostCompletedTime > GVar.Instance.timestamp;
		}

		public TimeSpan GetBoostTimeRemaining()
		{
			return GetBoostTimeRemainingAfterCertainTimepoint(GVar.Instance.timestamp);
		}

		public TimeSpan GetBoostTimeRemainingAfterCertainTimepoint(DateTime timepoint)
		{
			return boostCompletedTime - timepoint;
		}

		/// <summary>The boost price, in alliance money.</summary>
		public GameResource GetBoostCost()
		{
			return GVar.Instance.GetBuildingBoostCost(buildingType, level);
		}

		/// <summary>
		/// Pays the boost price and boosts the building for the type's boost time.
		/// </summary>
		public ActionResult StartBoostNow()
		{
			GameResource cost = GetBoostCost();
			if (!GVar.Instance.user.CanAfford(cost))
			{
				return EnumHelper.GetActionResultFromResourceType(cost.type);
			}

			GVar.Instance.user.UseResource(cost);
			Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_BuildingBoost,
				buildingType + "|" + cost.type + "|" + cost.amount);
			TDGAItem.OnUse(cost.type + "-" + Statistics.SubID_BuildingBoost, cost.amount);

			ActivateBoost(GVar.Instance.GetBuildingBoostTimeInSeconds(buildingType));

			if (GVar.Instance.loadFromNet)
			{
				NetClient.SendCommand("BoostBuilding", id);
			}
			return ActionResult.Ok;
		}

		/// <summary>
		/// Boosts the building for this many seconds, or lengthens a running boost. A new boost
		/// speeds up the training or development queue of the building; an oil well or supply
		/// factory produces faster while boosted. BoostEnded fires at the end.
		/// </summary>
		public void ActivateBoost(int seconds)
		{
			Core.Base playerBase = GVar.Instance.GetPlayerBase();
			DateTime now = GVar.Instance.timestamp;

			if (IsBoostActive())
			{
				playerBase.gameEventSystem.RemoveEvent(GameEventType.BoostEnded, boostCompletedTime);
				boostCompletedTime = boostCompletedTime.AddSeconds(seconds);
			}
			else
			{
				// Production of an earlier boost is kept before the boost times are replaced.
				if (IsHarvestBuilding() && !IsBuildingUnderWork())
				{
					harvestAmountAtLastHarvest = GetHarvestAmount(now);
					lastTimeHarvested = now;
				}
				boostStartedTime = now;
				boostCompletedTime = now.AddSeconds(seconds);

				if (DoesSupport(BuildingActions.Train))
				{
					playerBase.ActivateTrainingBoostForBuildingQueue(id);
				}
				else if (DoesSupport(BuildingActions.Develop))
				{
					playerBase.ActivateDevelopBoost();
				}
			}

			playerBase.gameEventSystem.AddEvent(new GameEvent(GameEventType.BoostEnded, boostCompletedTime, id));
		}
		#endregion

		#region Resources
		/// <summary>
		/// Storage capacity (Vault, SupplyDepot), alliance money capacity (AllianceBuilding) or
		/// what an oil well or supply factory can hold before it must be harvested.
		/// </summary>
		public int GetStoreAmount()
		{
			return GVar.Instance.GetBuildingStoreAmount(buildingType, level);
		}

		public bool IsHarvestBuilding()
		{
			return buildingType == BuildingType.OilWell || buildingType == BuildingType.SupplyFactory;
		}

		/// <summary>Coins from an oil well, supplies from a supply factory.</summary>
		public GameResource.ResourceType GetHarvestResourceType()
		{
			if (buildingType == BuildingType.OilWell)
			{
				return GameResource.ResourceType.Coins;
			}
			if (buildingType == BuildingType.SupplyFactory)
			{
				return GameResource.ResourceType.Supplies;
			}
			return GameResource.ResourceType.None;
		}

		public int GetHarvestAmount()
		{
			return GetHarvestAmount(GVar.Instance.timestamp);
		}

		/// <summary>
		/// What the building holds at the given time: the amount at the last harvest plus the
		/// production since (per hour from GVar, faster while boosted), up to its capacity.
		/// </summary>
		public int GetHarvestAmount(DateTime time)
		{
			if (!IsHarvestBuilding() || IsBuildingUnderWork() || lastTimeHarvested == DateTime.MinValue)
			{
				return 0;
			}

			double seconds = Math.Max(0.0, (time - lastTimeHarvested).TotalSeconds);
			DateTime boostStart = boostStartedTime > lastTimeHarvested ? boostStartedTime : lastTimeHarvested;
			DateTime boostEnd = boostCompletedTime < time ? boostCompletedTime : time;
			if (boostEnd > boostStart)
			{
				seconds += (boostEnd - boostStart).TotalSeconds * (GVar.Instance.harvestBuildingBoostFactor - 1f);
			}

			long amount = harvestAmountAtLastHarvest + (long)(seconds * GVar.Instance.GetBuildingProductionPerHour(buildingType, level) / 3600.0);
			return (int)Math.Min(amount, (long)GetStoreAmount());
		}

		/// <summary>True when something can be collected and the player has room for it.</summary>
		public bool CanHarvest()
		{
			return GetHarvestAmount() >= 1 && GVar.Instance.user.HowMuchCanStillCollect(GetHarvestResourceType()) > 0;
		}

		/// <summary>
		/// Moves what the building holds to the player, as far as storage allows; the rest stays
		/// in the building. Returns the amount collected.
		/// </summary>
		public int Harvest()
		{
			int amount = GetHarvestAmount();
			GameResource.ResourceType type = GetHarvestResourceType();
			int collected = Math.Min(amount, GVar.Instance.user.HowMuchCanStillCollect(type));

			harvestAmountAtLastHarvest = amount - collected;
			lastTimeHarvested = GVar.Instance.timestamp;

			if (collected > 0)
			{
				GVar.Instance.user.GiveResource(new GameResource(collected, type));
				Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_CollectRes, buildingType + "|" + type + "|" + collected);
			}

			if (GVar.Instance.loadFromNet)
			{
				NetClient.SendCommand("Harvest", id);
			}
			return collected;
		}

		/// <summary>
		/// After a battle: a destroyed oil well or supply factory loses what the attacker took
		/// from it.
		/// </summary>
		public void ReduceStolenResources()
		{
			if (!IsHarvestBuilding() || buildingState != BuildingState.Destroyed || GVar.Instance.battleController == null)
			{
				return;
			}

			int stolen = buildingType == BuildingType.OilWell
				? GVar.Instance.battleController.GetOilWellStealMax(id)
				: GVar.Instance.battleController.GetSupplyFactoryStealMax(id);

			harvestAmountAtLastHarvest = Math.Max(0, GetHarvestAmount() - stolen);
			lastTimeHarvested = GVar.Instance.timestamp;
		}

		/// <summary>
		/// Pays the rearm price of a mine that went off and makes it ready again.
		/// </summary>
		public ActionResult RearmMine()
		{
			if (!needRearming)
			{
				return ActionResult.Ok;
			}

			GameResource cost = GVar.Instance.GetBuildingRearmCost(buildingType, level);
			if (!GVar.Instance.user.CanAfford(cost))
			{
				return EnumHelper.GetActionResultFromResourceType(cost.type);
			}

			GVar.Instance.user.UseResource(cost);
			Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_RearmMine, buildingType + "|" + cost.type + "|" + cost.amount);
			TDGAItem.OnUse(cost.type + "-" + Statistics.SubID_RearmMine, cost.amount);
			needRearming = false;

			if (GVar.Instance.loadFromNet)
			{
				NetClient.SendCommand("RearmMine", id);
			}
			return ActionResult.Ok;
		}

		/// <summary>Only a Tesla can be reloaded (see Tesla).</summary>
		public virtual ActionResult ReloadTesla()
		{
			return ActionResult.RequirementsNotMet;
		}

		/// <summary>
		/// Sells a decoration for a tenth of its price (as far as storage allows); it leaves the
		/// base and its map.
		/// </summary>
		public void SellDecoration()
		{
			if (!isDecoration)
			{
				return;
			}

			GiveRefund(GVar.Instance.GetBuildingBuildCost(buildingType), 0.1f, Statistics.SubID_SellDecoration);
			RemoveFromBase(GVar.Instance.GetCurrentBase());

			if (GVar.Instance.loadFromNet)
			{
				NetClient.SendCommand("SellDecoration", id);
			}
		}
		#endregion

		#region Battle
		public BuildingState GetBuildingState()
		{
			return buildingState;
		}

		public void SetBuildingState(BuildingState newState)
		{
			buildingState = newState;
		}

		/// <summary>
		/// Takes damage in a battle; returns true when this hit destroyed the building.
		/// </summary>
		public bool TakeDamage(float damage)
		{
			if (buildingState == BuildingState.Destroyed)
			{
				return false;
			}

			battleStats.health -= damage;
			if (battleStats.health <= 0f)
			{
				battleStats.health = 0f;
				buildingState = BuildingState.Destroyed;
				return true;
			}
			return false;
		}
		#endregion

		#region Helpers
		private float GetCompletionPercentage(DateTime start, DateTime end)
		{
			if (end <= start)
			{
				return 1f;
			}
			double done = (GVar.Instance.timestamp - start).TotalSeconds / (end - start).TotalSeconds;
			return (float)Math.Max(0.0, Math.Min(1.0, done));
		}

		/// <summary>
		/// What follows a finished construction or upgrade in the base: storage, unit and card
		/// slots follow the new level, and the owner gains experience.
		/// </summary>
		private void OnWorkCompleted(Core.Base thisBase, bool giveExperience)
		{
			thisBase.RecalculateStorage();
			if (buildingType == BuildingType.HQ && thisBase.unitSlots != null)
			{
				thisBase.AddEmptyUnitSlotsIfNeeded();
			}
			if (buildingType == BuildingType.TechnologyCenter && thisBase.cardSlots != null)
			{
				thisBase.AddEmptyBattleCardSlotsIfNeeded();
			}

			Statistics.sendSuc(Statistics.MainID_BuildingUpCom, buildingType.ToString(), level.ToString());

			if (giveExperience)
			{
				int experience = GVar.Instance.GetBuildingExperienceAmount(buildingType, level);
				if (thisBase == GVar.Instance.playerBase)
				{
					GVar.Instance.user.GiveXp(experience);
				}
				else if (thisBase == GVar.Instance.enemyBase && GVar.Instance.enemyUser != null)
				{
					GVar.Instance.enemyUser.GiveXp(experience);
				}
			}
		}

		private void FreeConstructionYard(Core.Base thisBase)
		{
			for (int i = 0; i < thisBase.baseBuildings.Count; i++)
			{
				ConstructionYard constructionYard = thisBase.baseBuildings[i] as ConstructionYard;
				if (constructionYard != null && constructionYard.GetIdOfWorkingBuilding() == id)
				{
					constructionYard.SetIdOfWorkingBuilding(0);
				}
			}
		}

		private void GiveRefund(GameResource price, float share, string statisticsId)
		{
			GameResource refund = new GameResource((int)(price.amount * share), price.type);
			refund.amount = Math.Min(refund.amount, GVar.Instance.user.HowMuchCanStillCollect(refund.type));
			GVar.Instance.user.GiveResource(refund);
			Statistics.sendSuc(Statistics.MainID_GetRes, statisticsId, buildingType + "|" + refund.type + "|" + refund.amount);
		}

		private void RemoveFromBase(Core.Base thisBase)
		{
			thisBase.RemoveBuilding(id);
			GVar.Instance.playerMap.GetCurrentMap().RemoveBuilding(id);
			thisBase.RecalculateStorage();
		}
		#endregion
	}
}
