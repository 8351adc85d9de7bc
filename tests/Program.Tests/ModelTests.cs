using System;
using Base;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class ModelTests
{
	private const string Shop = "UIRoot/Panel - Shop/";
	private const string Popup = "UIRoot/Panel - FinishWithMedalsPopup/";
	private const string Train = "UIRoot/Panel - Train/";
	private const string Tech = "UIRoot/Panel - TechCenter/";
	private const string Context = "UIRoot/GUIController/ContextMenu/Button - Context ";

	[Fact]
	public void APlacedBuildingTakesAnEngineerAndFinishesWhenItsTimeIsOver()
	{
		using (Game game = DevGame())
		{
			Place(game, 3, "Shop 01/Top", 1, "20,20");

			Base.Core.Base playerBase = GVar.Instance.playerBase;
			BuildingBase mine = playerBase.GetLatestAddedBuilding();
			Assert.Equal(BuildingType.OilWell, mine.buildingType);
			Assert.True(mine.IsBuildingUnderWork());
			Assert.Equal(600, GVar.Instance.user.supplies);
			Assert.Equal(0, playerBase.GetFreeEngineers());

			TimeIsOver(game, mine);

			Assert.False(mine.IsBuildingUnderWork());
			Assert.Equal(1, mine.level);
			Assert.Equal(1, playerBase.GetFreeEngineers());
			Assert.True(GVar.Instance.user.xp > 0);
		}
	}

	[Fact]
	public void FinishingAConstructionNowCostsTheMedalsOfTheTimeLeft()
	{
		using (Game game = DevGame())
		{
			Place(game, 3, "Shop 01/Top", 1, "20,20");
			BuildingBase mine = GVar.Instance.playerBase.GetLatestAddedBuilding();
			GVar.Instance.user.medals = 0;
			FinishNow(game, "22,22");

			Assert.True(mine.IsBuildingUnderWork());
			Assert.Contains("NOT ENOUGH MEDALS", game.Screen(Popup));

			GVar.Instance.user.medals = 10;
			game.Run("click " + Popup + "Button - Close");
			FinishNow(game, "22,22");

			Assert.False(mine.IsBuildingUnderWork());
			Assert.Equal(9, GVar.Instance.user.medals);
			Assert.Equal(1, GVar.Instance.playerBase.GetFreeEngineers());
		}
	}

	[Fact]
	public void BuildingIsRefusedWhenResourcesEngineersOrTheHqLevelAreShort()
	{
		using (Game game = DevGame())
		{
			User user = GVar.Instance.user;
			Base.Core.Base playerBase = GVar.Instance.playerBase;
			user.supplies = 100;
			Place(game, 3, "Shop 01/Top", 1, "20,20");
			Assert.Contains("NOT ENOUGH STEEL", game.Screen(Popup));
			Assert.Equal(3, playerBase.baseBuildings.Count);
			Assert.Equal(100, user.supplies);

			user.supplies = 750;
			game.Run("click " + Popup + "Button - Close");
			Place(game, 3, "Shop 01/Top", 1, "20,20");
			Place(game, 3, "Shop 01/Bot", 3, "30,20");
			Assert.Contains("No free engineers!", game.Screen("UIRoot/GUIController/notificationParent"));
			Assert.Equal(4, playerBase.baseBuildings.Count);

			TimeIsOver(game, playerBase.GetLatestAddedBuilding());
			Place(game, 3, "Shop 01/Top", 1, "40,20");
			Assert.Contains("Upgrade your Headquarters first!", game.Screen("UIRoot/GUIController/notificationParent"));
			Assert.Equal(4, playerBase.baseBuildings.Count);
			Assert.Equal(600, user.supplies);
		}
	}

	[Fact]
	public void CancellingAConstructionRefundsHalfAndTakesTheBuildingAway()
	{
		using (Game game = DevGame())
		{
			Place(game, 3, "Shop 01/Top", 1, "20,20");
			Base.Core.Base playerBase = GVar.Instance.playerBase;
			int id = playerBase.GetLatestAddedBuilding().id;
			game.Run("send TouchClicker TouchMapCell 22,22", "wait 0.5", "click " + Context + "3", "wait 0.5", "click " + Popup + "okCancelParent/Button - OK", "wait 0.5");

			Assert.Null(playerBase.GetBuildingWithId(id));
			Assert.Equal(675, GVar.Instance.user.supplies);
			Assert.Equal(1, playerBase.GetFreeEngineers());
			Assert.True(GVar.Instance.playerMap.GetCurrentMap().IsAreaFree(new Vector2i(20, 20), 6, 0));
		}
	}

	[Fact]
	public void AnUpgradeRaisesTheLevelAndFinishesNowWithMedals()
	{
		using (Game game = DevGame())
		{
			BuildingBase mine = Built(game, 3, "Shop 01/Top", 1, "20,20");
			User user = GVar.Instance.user;
			user.supplies = 1000;
			game.Run("send TouchClicker TouchMapCell 22,22", "wait 0.5", "click " + Context + "3", "wait 0.5",
				"click UIRoot/Panel - BuildingUpgrade/Button - Upgrade", "wait 0.5");

			Assert.True(mine.IsUpgradeUnderWork());
			Assert.Equal(550, user.supplies);
			Assert.Equal(0, GVar.Instance.playerBase.GetFreeEngineers());

			FinishNow(game, "22,22");

			Assert.Equal(2, mine.level);
			Assert.False(mine.IsUpgradeUnderWork());
			Assert.Equal(299, user.medals);
		}
	}

	[Fact]
	public void CancellingAnUpgradeRefundsHalfItsPrice()
	{
		using (Game game = DevGame())
		{
			BuildingBase mine = Built(game, 3, "Shop 01/Top", 1, "20,20");
			User user = GVar.Instance.user;
			user.supplies = 1000;
			game.Run("send TouchClicker TouchMapCell 22,22", "wait 0.5", "click " + Context + "3", "wait 0.5", "click UIRoot/Panel - BuildingUpgrade/Button - Upgrade", "wait 0.5");
			game.Run("send TouchClicker TouchMapCell 22,22", "wait 0.5", "click " + Context + "3", "wait 0.5", "click " + Popup + "okCancelParent/Button - OK", "wait 0.5");

			Assert.False(mine.IsUpgradeUnderWork());
			Assert.Equal(1, mine.level);
			Assert.Equal(775, user.supplies);
			Assert.Equal(1, GVar.Instance.playerBase.GetFreeEngineers());
		}
	}

	[Fact]
	public void AnUpgradeIsRefusedWhenEngineersResourcesOrTheHqLevelAreShort()
	{
		using (Game game = DevGame())
		{
			BuildingBase mine = Built(game, 3, "Shop 01/Top", 1, "20,20");
			User user = GVar.Instance.user;
			user.supplies = 400;
			Assert.Equal(ActionResult.NotEnoughSupplies, mine.Upgrade());
			user.supplies = 1000;
			Place(game, 3, "Shop 01/Bot", 3, "30,20");
			Assert.Equal(ActionResult.NotEnoughEngineers, mine.Upgrade());
			TimeIsOver(game, GVar.Instance.playerBase.GetLatestAddedBuilding());
			Assert.Equal(ActionResult.Ok, mine.Upgrade());
			TimeIsOver(game, mine);
			Assert.Equal(ActionResult.RequirementsNotMet, mine.Upgrade());
			Assert.Equal(2, mine.level);
			Assert.Equal(550, user.supplies);
		}
	}

	[Fact]
	public void ClearingAnObstacleStartsCancelsWithHalfBackAndFinishesNow()
	{
		using (Game game = DevGame())
		{
			User user = GVar.Instance.user;
			Base.Core.Base playerBase = GVar.Instance.playerBase;
			DestroyableBase tree = playerBase.GetDestroyableWithId(1);
			game.Run("send TouchClicker TouchMapCell 8,8", "wait 0.5", "click " + Context + "1", "wait 0.5");

			Assert.True(tree.IsDestructionUnderWork());
			Assert.Equal(650, user.coins);
			Assert.Equal(0, playerBase.GetFreeEngineers());

			game.Run("send TouchClicker TouchMapCell 8,8", "wait 0.5", "click " + Context + "2", "wait 0.5", "click " + Popup + "okCancelParent/Button - OK", "wait 0.5");

			Assert.False(tree.IsDestructionUnderWork());
			Assert.Equal(700, user.coins);
			Assert.Equal(1, playerBase.GetFreeEngineers());

			user.firstGiftBag = new byte[] { 2 };
			game.Run("send TouchClicker TouchMapCell 8,8", "wait 0.5", "click " + Context + "1", "wait 0.5");
			game.Run("send TouchClicker TouchMapCell 8,8", "wait 0.5", "click " + Context + "1", "wait 0.5", "click UIRoot/Panel - SpItem/BtnUseItem", "wait 0.5", "click " + Popup + "buttonTextLabel", "wait 0.5");

			Assert.Null(playerBase.GetDestroyableWithId(1));
			Assert.Equal(600, user.coins);
			Assert.Equal(301, user.medals);
			Assert.Equal(3, user.xp);
			Assert.Equal(1, playerBase.GetFreeEngineers());
		}
	}

	[Fact]
	public void ClearingIsRefusedWhenEngineersCoinsOrMedalsAreShort()
	{
		using (Game game = DevGame())
		{
			User user = GVar.Instance.user;
			DestroyableBase tree = GVar.Instance.playerBase.GetDestroyableWithId(1);
			user.coins = 99;
			Assert.Equal(ActionResult.NotEnoughCoins, tree.Destruct());
			user.coins = 750;
			Place(game, 3, "Shop 01/Top", 1, "20,20");
			Assert.Equal(ActionResult.NotEnoughEngineers, tree.Destruct());
			Assert.False(tree.IsDestructionUnderWork());
			TimeIsOver(game, GVar.Instance.playerBase.GetLatestAddedBuilding());
			Assert.Equal(ActionResult.Ok, tree.Destruct());
			user.medals = 0;
			Assert.Equal(ActionResult.NotEnoughMedals, tree.FinishDestructNow());
			Assert.True(tree.IsDestructionUnderWork());
			Assert.Equal(650, user.coins);

			tree.destructEndTime = GVar.Instance.timestamp;
			game.Run("wait 0.1");
			Assert.Null(GVar.Instance.playerBase.GetDestroyableWithId(1));
			Assert.Equal(1, GVar.Instance.playerBase.GetFreeEngineers());
		}
	}

	[Fact]
	public void TrainingQueuesSquadsInTheBarracksAndCancelRefundsAndFinishes()
	{
		using (Game game = DevGame())
		{
			Built(game, 2, "Shop 01/Top", 5, "20,20");
			Base.Core.Base playerBase = GVar.Instance.playerBase;
			User user = GVar.Instance.user;
			game.Run("send TouchClicker TouchMapCell 22,22", "wait 0.5", "click " + Context + "2", "wait 0.5",
				"click " + Train + "Units/Unit 0/Button - Train", "wait 0.5", "click " + Train + "Units/Unit 0/Button - Train", "wait 0.5");

			Assert.Equal(UnitBase.UnitType.Rifleman, playerBase.GetUnitTypeInSlot(2));
			Assert.Equal(510, user.supplies);
			DateTime secondEnd = playerBase.GetCompletionTimeOfSlot(2);
			Assert.Equal(30, (secondEnd - playerBase.GetCompletionTimeOfSlot(1)).TotalSeconds, 3);

			game.Run("click " + Train + "Slots/Slot 0/Button - Remove", "wait 0.5", "click " + Popup + "okCancelParent/Button - OK", "wait 0.5");

			Assert.Equal(630, user.supplies);
			Assert.Equal(UnitBase.UnitType.NONE, playerBase.GetUnitTypeInSlot(2));
			Assert.InRange((playerBase.GetCompletionTimeOfSlot(1) - GVar.Instance.timestamp).TotalSeconds, 29, 30);

			game.Run("click " + Train + "Button - FinishNow", "wait 0.5");

			Assert.True(playerBase.GetIsTrainingCompletedOfSlot(1));
			Assert.Equal(6, playerBase.baseUnits.Count);
			Assert.Equal(299, user.medals);
		}
	}

	[Fact]
	public void ASquadJoinsTheBaseWhenItsTimeIsOverAndRemovingItRefundsHalf()
	{
		using (Game game = DevGame())
		{
			BuildingBase barracks = Built(game, 2, "Shop 01/Top", 5, "20,20");
			Base.Core.Base playerBase = GVar.Instance.playerBase;
			User user = GVar.Instance.user;
			game.Run("send TouchClicker TouchMapCell 22,22", "wait 0.5", "click " + Context + "2", "wait 0.5", "click " + Train + "Units/Unit 0/Button - Train", "wait 0.5");
			user.medals = 0;
			playerBase.FinishTrainingOfSlotsRelatedToBuilding(barracks.id);
			Assert.False(playerBase.GetIsTrainingCompletedOfSlot(1));

			playerBase.gameEventSystem.CheckListAndProcessHappenedEvents(GVar.Instance.timestamp.AddSeconds(31));

			Assert.True(playerBase.GetIsTrainingCompletedOfSlot(1));
			Assert.Equal(6, playerBase.baseUnits.Count);

			game.Run("wait 0.5", "click " + Train + "Slots/Slot 0/Button - Remove", "wait 0.5", "click " + Popup + "okCancelParent/Button - OK", "wait 0.5");

			Assert.Equal(690, user.supplies);
			Assert.Empty(playerBase.baseUnits);
			Assert.Equal(UnitBase.UnitType.NONE, playerBase.GetUnitTypeInSlot(1));
		}
	}

	[Fact]
	public void ResearchRaisesAUnitsLevelForCoins()
	{
		using (Game game = DevGame())
		{
			Built(game, 2, "Shop 01/Top", 5, "20,20");
			Base.Core.Base playerBase = GVar.Instance.playerBase;
			User user = GVar.Instance.user;
			game.Run("send TouchClicker TouchMapCell 22,22", "wait 0.5", "click " + Context + "2", "wait 0.5", "click " + Train + "Units/Unit 0/Button - Upgrade", "wait 0.5",
				"click " + Train + "Upgrade/Research 0/Button - Upgrade", "wait 0.5", "click " + Train + "Upgrade/Research 1/Button - Upgrade", "wait 0.5");

			Assert.Equal(2, playerBase.GetDamageLevelOfUnit(UnitBase.UnitType.Rifleman, 1));
			Assert.Equal(1, playerBase.GetHealthLevelOfUnit(UnitBase.UnitType.Rifleman, 1));
			Assert.Equal(50, user.coins);
			Assert.Contains("NOT ENOUGH COINS", game.Screen(Popup));
			Assert.Equal(ActionResult.NotEnoughCoins, playerBase.UpgradeUnitSize(UnitBase.UnitType.Rifleman));
			Assert.Equal(1, playerBase.GetUnitSizeLevelOfUnit(UnitBase.UnitType.Rifleman, 1));
			Assert.Equal(50, user.coins);
		}
	}

	[Fact]
	public void ABattleCardIsDevelopedFinishedNowAndUpgradedUpToTheHqLevel()
	{
		using (Game game = DevGame())
		{
			RaiseHq(game, 3);
			User user = GVar.Instance.user;
			Base.Core.Base playerBase = GVar.Instance.playerBase;
			user.coins = 1000;
			Built(game, 2, "Shop 01/Bot", 21, "20,20");
			game.Run("send TouchClicker TouchMapCell 22,22", "wait 0.5", "click " + Context + "2", "wait 0.5",
				"click " + Tech + "Cards/Card 0/Button - Develop", "wait 0.5");

			Assert.Equal(BattleCardBase.CardType.ArtilleryStrike, playerBase.GetBattleCardTypeInSlot(1));
			Assert.False(playerBase.IsBattleCardOfSlotCompleted(1));
			Assert.Equal(450, user.supplies);

			game.Run("click " + Tech + "Button - FinishNow", "wait 0.5");

			Assert.True(playerBase.IsBattleCardOfSlotCompleted(1));
			Assert.Equal(298, user.medals);

			user.coins = 6000;
			game.Run("click " + Tech + "Cards/Card 0/Button - Upgrade", "wait 0.5", "click " + Tech + "Cards/Card 0/Button - Upgrade", "wait 0.5",
				"click " + Tech + "Cards/Card 0/Button - Upgrade");

			Assert.Equal(3, playerBase.GetBattleCardLevel(BattleCardBase.CardType.ArtilleryStrike));
			Assert.Equal(1000, user.coins);
			Assert.Contains("Level 3/3", game.Screen(Tech + "Cards/Card 0"));
			user.coins = 799;
			Assert.Equal(ActionResult.NotEnoughCoins, playerBase.UpgradeBattleCard(BattleCardBase.CardType.Assault));
			Assert.Equal(1, playerBase.GetBattleCardLevel(BattleCardBase.CardType.Assault));
		}
	}

	[Fact]
	public void RearmAllPaysForEveryTriggeredMine()
	{
		using (Game game = DevGame())
		{
			RaiseHq(game, 2);
			User user = GVar.Instance.user;
			Base.Core.Base playerBase = GVar.Instance.playerBase;
			BuildingBase first = Built(game, 4, "Shop 03/Top", 11, "20,20");
			BuildingBase second = Built(game, 4, "Shop 03/Top", 11, "24,20");
			first.needRearming = true;
			second.needRearming = true;
			Assert.Equal(650, user.coins);
			user.coins = 49;
			game.Run("send TouchClicker TouchMapCell 20,20", "wait 0.5", "click " + Context + "3", "wait 0.5");

			Assert.True(first.needRearming);
			Assert.Equal(ActionResult.RequirementsNotMet, playerBase.RearmAllMines());
			Assert.Equal(49, user.coins);

			user.coins = 60;
			game.Run("click " + Popup + "Button - Close", "wait 0.5", "send TouchClicker TouchMapCell 20,20", "wait 0.5", "click " + Context + "3", "wait 0.5");

			Assert.False(first.needRearming);
			Assert.False(second.needRearming);
			Assert.Equal(10, user.coins);
		}
	}

	[Fact]
	public void ReloadAllFillsEveryTeslaForSupplies()
	{
		using (Game game = DevGame())
		{
			User user = GVar.Instance.user;
			Base.Core.Base playerBase = GVar.Instance.playerBase;
			playerBase.AddBuildingImmediately(BuildingType.Tesla);
			Tesla first = (Tesla)playerBase.GetLatestAddedBuilding();
			playerBase.AddBuildingImmediately(BuildingType.Tesla);
			Tesla second = (Tesla)playerBase.GetLatestAddedBuilding();
			first.loadedAmount = 40;
			second.loadedAmount = 90;
			Assert.Equal(350, playerBase.GetAllTeslasReloadPrice().amount);
			user.supplies = 349;

			Assert.Equal(ActionResult.NotEnoughSupplies, playerBase.ReloadAllTeslas());
			Assert.Equal(40, first.loadedAmount);

			user.supplies = 400;
			Assert.Equal(ActionResult.Ok, playerBase.ReloadAllTeslas());
			Assert.Equal(100, first.loadedAmount);
			Assert.Equal(100, second.loadedAmount);
			Assert.Equal(50, user.supplies);
		}
	}

	[Fact]
	public void ATerrainIsUnlockedForMedalsAndTheBaseChangesToIt()
	{
		using (Game game = DevGame())
		{
			User user = GVar.Instance.user;
			Base.Core.Base playerBase = GVar.Instance.playerBase;
			user.medals = 199;
			Assert.Equal(ActionResult.NotEnoughMedals, playerBase.UnlockTerrain(TerrainType.Grass));
			Assert.DoesNotContain(TerrainType.Grass, user.unlockedTerrains);

			user.medals = 300;
			Assert.Equal(ActionResult.Ok, playerBase.UnlockTerrain(TerrainType.Grass));
			Assert.Contains(TerrainType.Grass, user.unlockedTerrains);
			Assert.Equal(100, user.medals);

			playerBase.ChangeTerrain(TerrainType.Grass, true);
			Assert.Equal(TerrainType.Grass, playerBase.terrainType);
			game.Run("wait 0.1");
			Assert.NotNull(Player.Find("WorldGround/Ground_Grass"));
			Assert.Null(Player.Find("WorldGround/Ground_Sand"));
		}
	}

	[Fact]
	public void BagItemsAreAddedAndUsedForResourcesSpeedUpsUnitsAndCards()
	{
		using (Game game = DevGame())
		{
			User user = GVar.Instance.user;
			Base.Core.Base playerBase = GVar.Instance.playerBase;
			user.addBagItem(BagManager.BagItemType.Res_Coins_2k, 2);
			user.addBagItem(BagManager.BagItemType.Res_Coins_2k, 1);
			Assert.Equal(3, user.GetBagItemAmount(BagManager.BagItemType.Res_Coins_2k));

			user.userBagItem(BagManager.BagItemType.Res_Coins_2k, 2, 0);
			Assert.Equal(4750, user.coins);
			Assert.Equal(1, user.GetBagItemAmount(BagManager.BagItemType.Res_Coins_2k));
			user.userBagItem(BagManager.BagItemType.Res_Supplies_2k, 1, 0);
			Assert.Equal(750, user.supplies);

			BuildingBase barracks = Built(game, 2, "Shop 01/Top", 5, "20,20");
			user.addBagItem(BagManager.BagItemType.Unit_Grenadier, 1);
			user.userBagItem(BagManager.BagItemType.Unit_Grenadier, 1, 0);
			Assert.Equal(UnitBase.UnitType.Grenadier, playerBase.GetUnitTypeInSlot(1));
			Assert.True(playerBase.GetIsTrainingCompletedOfSlot(1));
			Assert.Equal(5, playerBase.UnitAmountInSlot(1));
			Assert.Equal(0, user.GetBagItemAmount(BagManager.BagItemType.Unit_Grenadier));

			user.addBagItem(BagManager.BagItemType.Card_Medic, 1);
			user.userBagItem(BagManager.BagItemType.Card_Medic, 1, 0);
			Assert.Equal(BattleCardBase.CardType.Medic, playerBase.GetBattleCardTypeInSlot(1));
			Assert.True(playerBase.IsBattleCardOfSlotCompleted(1));

			Place(game, 3, "Shop 01/Top", 1, "30,20");
			BuildingBase mine = playerBase.GetLatestAddedBuilding();
			DateTime end = mine.buildingCompletedTime;
			user.addBagItem(BagManager.BagItemType.BuildSpeed_5m, 1);
			user.userBagItem(BagManager.BagItemType.BuildSpeed_5m, 1, mine.id);
			Assert.Equal(end.AddMinutes(-5), mine.buildingCompletedTime);
			game.Run("wait 0.1");
			Assert.False(mine.IsBuildingUnderWork());

			user.addBagItem(BagManager.BagItemType.CoinsSpeed_1h_2, 1);
			user.userBagItem(BagManager.BagItemType.CoinsSpeed_1h_2, 1, mine.id);
			Assert.True(mine.IsBoostActive());
			Assert.InRange(mine.GetBoostTimeRemaining().TotalMinutes, 59, 60);
		}
	}

	[Fact]
	public void TheMonthCardGivesItsRewardOnceADay()
	{
		using (Game game = DevGame())
		{
			User user = GVar.Instance.user;
			game.Run("send UIRoot/GUIController getVipReward");
			Assert.Empty(user.BagItem);

			user.BuyVip();
			Assert.True(user.avalableVip());
			game.Run("send UIRoot/GUIController getVipReward", "send UIRoot/GUIController getVipReward");
			Assert.Equal(1, user.GetBagItemAmount(BagManager.BagItemType.Res_Coins_2k));
			Assert.Equal(1, user.GetBagItemAmount(BagManager.BagItemType.Res_Supplies_2k));
			Assert.Equal(12, user.GetBagItemAmount(BagManager.BagItemType.BuildSpeed_5m));
			Assert.Equal(1, user.GetBagItemAmount(BagManager.BagItemType.CoinsSpeed_1h_2));
			Assert.Equal(1, user.GetBagItemAmount(BagManager.BagItemType.SupplieSpeed_1h_2));

			user.timeMonthCardRecent = user.timeMonthCardRecent.AddDays(-1);
			game.Run("send UIRoot/GUIController getVipReward");
			Assert.Equal(2, user.GetBagItemAmount(BagManager.BagItemType.Res_Coins_2k));

			user.BuyMedalVip();
			game.Run("send UIRoot/GUIController getVip2Reward", "send UIRoot/GUIController getVip2Reward");
			Assert.Equal(400, user.medals);
			Assert.Equal(1, user.GetBagItemAmount(BagManager.BagItemType.Unit_MissileTank));
		}
	}

	[Fact]
	public void DailyMissionsMoveFromStartedThroughClaimingToCooldownAndBack()
	{
		using (Game game = DevGame())
		{
			User user = GVar.Instance.user;
			DateTime now = GVar.Instance.timestamp;
			GVar.Instance.dailyMissionAgent.CreateNewDailyMissions(user, now);
			Assert.Equal(DailyMissionsState.MissionsStarted, user.currentDailyMissionState);
			Assert.Equal(3, user.currentDailyMissionTasks.Count);
			Assert.Equal(now.AddHours(20), user.dailyMissionsCurrentStateEndTime);

			DailyMissionTask first = user.currentDailyMissionTasks[0];
			GVar.Instance.dailyMissionAgent.RemoveXCounterFromTask(first.missionType, first.targetAmount);
			Assert.True(first.IsTaskCompleted());
			Assert.False(user.TryToClaimAllDailyMissionsReward(now));

			user.CheckIfDailyMissionsTimeHasEndedAndSetNewMode(now.AddHours(21));
			Assert.Equal(DailyMissionsState.MissionsTimeEndedButClaimable, user.currentDailyMissionState);
			first.isClaimed = true;
			user.CheckIfWeShouldEndClaimableState(now.AddHours(21));
			Assert.Equal(DailyMissionsState.CooldownOn, user.currentDailyMissionState);
			Assert.Equal(now.AddHours(25), user.dailyMissionsCurrentStateEndTime);

			GVar.Instance.dailyMissionAgent.CreateNewDailyMissions(user, now.AddHours(26));
			foreach (DailyMissionTask task in user.currentDailyMissionTasks)
			{
				GVar.Instance.dailyMissionAgent.RemoveXCounterFromTask(task.missionType, task.targetAmount);
				task.isClaimed = true;
			}
			BlueprintType reward = user.allDailyMissionsCompletedBlueprintReward;
			Assert.True(user.TryToClaimAllDailyMissionsReward(now.AddHours(27)));
			Assert.Equal(1, user.GetAmountOfBlueprints(reward));
			Assert.Equal(DailyMissionsState.CooldownOn, user.currentDailyMissionState);
			Assert.Equal(now.AddHours(31), user.dailyMissionsCurrentStateEndTime);
			Assert.False(user.TryToClaimAllDailyMissionsReward(now.AddHours(27)));
		}
	}

	[Fact]
	public void ABlueprintBoostIsActivatedForBlueprintsWithinTheResearchCentersLevel()
	{
		using (Game game = DevGame())
		{
			User user = GVar.Instance.user;
			DateTime now = GVar.Instance.timestamp;
			user.AddBlueprint(BlueprintType.Red, 10, false);
			Assert.False(user.ActivateBlueprintBoost(BlueprintBonusType.AttackBoost, now));

			GVar.Instance.playerBase.AddBuildingImmediately(BuildingType.ResearchCenter);
			user.blueprints.Clear();
			Assert.False(user.ActivateBlueprintBoost(BlueprintBonusType.AttackBoost, now));
			user.AddBlueprint(BlueprintType.Red, 5, false);
			Assert.True(user.ActivateBlueprintBoost(BlueprintBonusType.AttackBoost, now));
			Assert.Equal(0, user.GetAmountOfBlueprints(BlueprintType.Red));
			Assert.True(user.IsBlueprintBoostActive(BlueprintBonusType.AttackBoost, now.AddHours(23)));
			Assert.False(user.IsBlueprintBoostActive(BlueprintBonusType.AttackBoost, now.AddHours(25)));
			Assert.Equal(10, user.GetBlueprintBoostData(BlueprintBonusType.AttackBoost).bonusFactor);

			user.AddBlueprint(BlueprintType.Red, 5, false);
			Assert.False(user.ActivateBlueprintBoost(BlueprintBonusType.AttackBoost, now));
			user.coins = 8000;
			Assert.Equal(ActionResult.Ok, user.UpgradeBlueprintBoost(BlueprintBonusType.AttackBoost));
			Assert.Equal(0, user.coins);
			Assert.Equal(2, user.GetBlueprintBoostData(BlueprintBonusType.AttackBoost).currentLevel);
			GVar.Instance.timestamp = now.AddHours(25);
			Assert.False(user.ActivateBlueprintBoost(BlueprintBonusType.AttackBoost, now.AddHours(25)));
			Assert.Equal(5, user.GetAmountOfBlueprints(BlueprintType.Red));

			user.AddBlueprint(BlueprintType.Gold, 2, false);
			Assert.True(user.ActivateBlueprintBoost(BlueprintBonusType.DoubleBattleRank, now));
			Assert.False(user.ActivateBlueprintBoost(BlueprintBonusType.DoubleBattleRank, now.AddHours(25)));
			Assert.Equal(1, user.GetAmountOfBlueprints(BlueprintType.Gold));
		}
	}

	[Fact]
	public void ResourcesAndShieldsAreBoughtWithMedals()
	{
		using (Game game = DevGame())
		{
			User user = GVar.Instance.user;
			DateTime now = GVar.Instance.timestamp;
			Assert.True(user.BuyWithMedals(new GameResource(150, GameResource.ResourceType.Coins)));
			Assert.Equal(900, user.coins);
			Assert.Equal(298, user.medals);
			Assert.True(user.BuyWithMedals(new GameResource(15, GameResource.ResourceType.AllianceMoney)));
			Assert.Equal(15, user.allianceMoney);
			Assert.Equal(296, user.medals);
			Assert.False(user.BuyWithMedals(new GameResource(29700, GameResource.ResourceType.Supplies)));
			Assert.False(user.BuyWithMedals(new GameResource(10, GameResource.ResourceType.Medals)));
			Assert.Equal(750, user.supplies);
			Assert.Equal(296, user.medals);

			Assert.True(user.BuyShield(0, now));
			Assert.Equal(196, user.medals);
			Assert.Equal(now.AddDays(1), user.shieldEndTime);
			Assert.False(user.BuyShield(0, now.AddDays(1)));
			Assert.False(user.BuyShield(1, now));
			Assert.Equal(196, user.medals);
			user.medals = 250;
			Assert.True(user.BuyShield(1, now));
			Assert.Equal(now.AddDays(3), user.shieldEndTime);
			user.medals = 100;
			Assert.True(user.BuyShield(0, now.AddDays(2)));
			Assert.Equal(now.AddDays(4), user.shieldEndTime);
		}
	}

	[Fact]
	public void ContinueLocalGameLoadsTheSavedBaseBack()
	{
		using (Game game = DevGame())
		{
			BuildingBase barracks = Built(game, 2, "Shop 01/Top", 5, "20,20");
			game.Run("send TouchClicker TouchMapCell 22,22", "wait 0.5", "click " + Context + "2", "wait 0.5", "click " + Train + "Units/Unit 0/Button - Train", "wait 0.5");
			Place(game, 3, "Shop 01/Top", 1, "30,20");
			int mine = GVar.Instance.playerBase.GetLatestAddedBuilding().id;
			GVar.Instance.user.AddBlueprint(BlueprintType.Blue, 3, false);
			GVar.Instance.saveSystem.Save(false);
			string user = Json(GVar.Instance.user);
			string playerBase = Json(GVar.Instance.playerBase);

			game.Start("Main");
			Assert.Null(GVar.Instance.playerBase);
			game.Run("gui Continue local game", "wait 2");

			Assert.Equal(SceneHelper.ownBaseScene, Application.loadedLevelName);
			Assert.Equal(playerBase, Json(GVar.Instance.playerBase));
			Assert.Equal(user, Json(GVar.Instance.user));
			Base.Core.Base loaded = GVar.Instance.playerBase;
			Assert.IsType<Barracks>(loaded.GetBuildingWithId(barracks.id));
			Assert.Equal(barracks.pos, loaded.GetBuildingWithId(barracks.id).pos);
			Assert.True(loaded.GetBuildingWithId(mine).IsBuildingUnderWork());
			Assert.Equal(3, GVar.Instance.user.GetAmountOfBlueprints(BlueprintType.Blue));
			loaded.gameEventSystem.CheckListAndProcessHappenedEvents(GVar.Instance.timestamp.AddSeconds(31));
			Assert.Equal(6, loaded.baseUnits.Count);
		}
	}

	[Fact]
	public void TheBagCatalogueGivesEachItemItsKindAndAmount()
	{
		foreach (BagManager.BagItemType type in Enum.GetValues(typeof(BagManager.BagItemType)))
		{
			BagManager.BagItemInfo info = BagManager.GetItemInfoByType(type);
			string[] name = type.ToString().Split('_');
			switch (name[0])
			{
			case "Unit":
				Assert.Equal(BagManager.ItemMainType.Unit, info.MainType);
				Assert.Equal(name[1], ((UnitBase.UnitType)info.SubType).ToString());
				break;
			case "Card":
				Assert.Equal(BagManager.ItemMainType.Card, info.MainType);
				Assert.Equal(name[1], ((BattleCardBase.CardType)info.SubType).ToString());
				break;
			case "Res":
				Assert.Equal(BagManager.ItemMainType.Resource, info.MainType);
				Assert.Equal(name[1], ((GameResource.ResourceType)info.SubType).ToString());
				Assert.Equal(name[2], info.Param / 1000 + "k");
				break;
			case "BuildSpeed":
			case "CoinsSpeed":
			case "SupplieSpeed":
				Assert.Equal(BagManager.ItemMainType.SpeedUp, info.MainType);
				Assert.Equal(Array.IndexOf(new[] { "BuildSpeed", "CoinsSpeed", "SupplieSpeed" }, name[0]), info.SubType);
				Assert.Equal(name[1], info.time.Days > 0 ? info.time.Days + "d" : info.time.Hours > 0 ? info.time.Hours + "h" : info.time.Minutes + "m");
				break;
			}
		}
	}

	private static string Json(object model)
	{
		return System.Text.Encoding.UTF8.GetString(SaveSystem.ToBytes(model));
	}

	private static Game DevGame()
	{
		Game game = new Game(withServer: false);
		game.Start("Main");
		game.Run("gui New local dev game", "wait 2");
		return game;
	}

	private static BuildingBase Built(Game game, int category, string card, int type, string cell)
	{
		Place(game, category, card, type, cell);
		BuildingBase building = GVar.Instance.playerBase.GetLatestAddedBuilding();
		TimeIsOver(game, building);
		return building;
	}

	private static void RaiseHq(Game game, int level)
	{
		BuildingBase hq = GVar.Instance.playerBase.GetHQ();
		while (hq.level < level)
		{
			GVar.Instance.user.coins += hq.GetUpgradeCost().amount;
			Assert.Equal(ActionResult.Ok, hq.Upgrade());
			TimeIsOver(game, hq);
			game.Run("click UIRoot/Panel - LevelUp/Button - OK", "wait 0.5");
		}
	}

	private static void TimeIsOver(Game game, BuildingBase building)
	{
		if (building.IsBuildingUnderWork())
		{
			building.buildingCompletedTime = GVar.Instance.timestamp;
		}
		if (building.IsUpgradeUnderWork())
		{
			building.upgradeCompletedTime = GVar.Instance.timestamp;
		}
		game.Run("wait 0.1");
	}

	private static void FinishNow(Game game, string cell)
	{
		game.Run("send TouchClicker TouchMapCell " + cell, "wait 0.5", "click " + Context + "2", "wait 0.5", "click UIRoot/Panel - SpItem/BtnUseItem", "wait 0.5",
			"click " + Popup + "buttonTextLabel", "wait 0.5");
	}

	private static string Place(Game game, int category, string card, int type, string cell)
	{
		string side = category % 2 == 1 ? "Top" : "Bot";
		return game.Run("click UIRoot/GUIController/shopButton", "wait 0.5",
			"click " + Shop + "tabletCategoriesScroll/UIGrid/Category " + (category + 1) / 2 + "/" + side + "/Select " + category, "wait 0.5",
			"click " + Shop + "Scroll - Tablet items/UIGrid/" + card + "/front/Buy " + type, "wait 0.5",
			"send TouchClicker TouchMapCell " + cell, "click UIRoot/BuildingSprites/OkAndCancel/Button - OK", "wait 0.5");
	}
}
