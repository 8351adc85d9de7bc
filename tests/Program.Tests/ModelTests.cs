/*
 * Drives a local dev game with no server through scripted GUI clicks, map taps and direct model
 * calls, then checks the player's resources, buildings, units, cards, bag items, missions, boosts
 * and save data. Each test opens its own game with DevGame. The helpers build on one another: Tap
 * and Place script the screens through Clicks, while Built and RaiseHq finish work through
 * TimeIsOver. The Me and Home properties read the global game state again on every access, so the
 * asserts follow whatever user and base the running game holds, even after a reload.
 */
using System;
using Base;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class ModelTests
{
	/// <summary>
	/// Path prefix of the confirmation popup. Ok and Pay are clicked inside it, and tests read its
	/// text through game.Screen to see why an action was refused.
	/// </summary>
	private const string Popup = "UIRoot/Panel - FinishWithMedalsPopup/";
	private const string Ok = Popup + "okCancelParent/Button - OK";
	private const string Pay = Popup + "buttonTextLabel";
	/// <summary>
	/// Button of the special-item panel that a context menu opens; followed by Pay, it finishes the
	/// current work with medals.
	/// </summary>
	private const string UseItem = "UIRoot/Panel - SpItem/BtnUseItem";
	private const string Train = "UIRoot/Panel - Train/";
	private const string Tech = "UIRoot/Panel - TechCenter/";
	private const string Notices = "UIRoot/GUIController/notificationParent";

	// Shop cards: category, card, building type.
	private const string GoldMine = "3|Shop 01/Top|1";
	private const string BarracksCard = "2|Shop 01/Top|5";

	/// <summary>
	/// Read anew on each access rather than cached, because GVar.Clean and a restart replace the
	/// instance, which ContinueLocalGameLoadsTheSavedBaseBack relies on.
	/// </summary>
	private static User Me
	{
		get { return GVar.Instance.user; }
	}

	private static Base.Core.Base Home
	{
		get { return GVar.Instance.playerBase; }
	}

	[Fact]
	public void APlacedBuildingTakesAnEngineerAndFinishesWhenItsTimeIsOver()
	{
		// The dev game has one engineer: placing the mine takes it (0 free) and finishing the work
		// hands it back (1 free). Supplies fall from the starting 750 to 600, so the mine costs
		// 150.
		using (Game game = DevGame())
		{
			BuildingBase mine = Place(game, GoldMine, "20,20");
			Assert.Equal(BuildingType.OilWell, mine.buildingType);
			Assert.True(mine.IsBuildingUnderWork());
			Assert.Equal(600, Me.supplies);
			Assert.Equal(0, Home.GetFreeEngineers());

			TimeIsOver(game, mine);

			Assert.False(mine.IsBuildingUnderWork());
			Assert.Equal(1, Home.GetFreeEngineers());
			Assert.True(Me.xp > 0);
		}
	}

	[Fact]
	public void FinishingAConstructionNowCostsTheMedalsOfTheTimeLeft()
	{
		using (Game game = DevGame())
		{
			BuildingBase mine = Place(game, GoldMine, "20,20");
			// With no medals, the Pay click only opens the refusal popup, and the construction
			// carries on.
			Me.medals = 0;
			Tap(game, "22,22", 2, UseItem, Pay);
			Assert.True(mine.IsBuildingUnderWork());
			Assert.Contains("NOT ENOUGH MEDALS", game.Screen(Popup));

			// Ten medals are enough. Finishing leaves 9, so the time left costs one medal, and the
			// engineer becomes free again. The popup is closed first so that the next tap reaches
			// the map.
			Me.medals = 10;
			Clicks(game, Popup + "Button - Close");
			Tap(game, "22,22", 2, UseItem, Pay);
			Assert.False(mine.IsBuildingUnderWork());
			Assert.Equal(9, Me.medals);
			Assert.Equal(1, Home.GetFreeEngineers());
		}
	}

	[Fact]
	public void BuildingIsRefusedWhenResourcesEngineersOrTheHqLevelAreShort()
	{
		using (Game game = DevGame())
		{
			// 100 supplies are short of the mine's 150, so the popup refuses it and the base keeps
			// its 3 starting buildings.
			Me.supplies = 100;
			Place(game, GoldMine, "20,20");
			Assert.Contains("NOT ENOUGH STEEL", game.Screen(Popup));
			Assert.Equal(3, Home.baseBuildings.Count);

			Me.supplies = 750;
			game.Run("click " + Popup + "Button - Close");
			BuildingBase mine = Place(game, GoldMine, "20,20");
			// The new mine holds the only engineer, so the barracks is refused with a notice and
			// the count stays at 4.
			Place(game, BarracksCard, "30,20");
			Assert.Contains("No free engineers!", game.Screen(Notices));
			Assert.Equal(4, Home.baseBuildings.Count);

			TimeIsOver(game, mine);
			// Once the engineer is free, the refusal comes from the HQ level instead. Supplies
			// stay at 600 (750 less the mine's 150), so refused placements charge nothing.
			Place(game, "4|Shop 02/Bot|15", "40,20");
			Assert.Contains("Upgrade your Headquarters first!", game.Screen(Notices));
			Assert.Equal(4, Home.baseBuildings.Count);
			Assert.Equal(600, Me.supplies);
		}
	}

	[Fact]
	public void CancellingAConstructionRefundsHalfAndTakesTheBuildingAway()
	{
		using (Game game = DevGame())
		{
			// Context button 3 with OK cancels the construction: half of the 150 comes back (600 +
			// 75 = 675), the building is gone, the engineer is free and the map area is free
			// again.
			int id = Place(game, GoldMine, "20,20").id;
			Tap(game, "22,22", 3, Ok);

			Assert.Null(Home.GetBuildingWithId(id));
			Assert.Equal(675, Me.supplies);
			Assert.Equal(1, Home.GetFreeEngineers());
			Assert.True(GVar.Instance.playerMap.GetCurrentMap().IsAreaFree(new Vector2i(17, 17), 6, 0));
		}
	}

	[Fact]
	public void AnUpgradeRaisesTheLevelAndFinishesNowWithMedals()
	{
		using (Game game = DevGame())
		{
			// Built finishes the placement first, so the upgrade can take the engineer. The
			// upgrade costs 450 (1000 to 550), and finishing it with medals takes one of the 300.
			BuildingBase mine = Built(game, GoldMine, "20,20");
			Me.supplies = 1000;
			Tap(game, "22,22", 3, "UIRoot/Panel - BuildingUpgrade/Button - Upgrade");
			Assert.True(mine.IsUpgradeUnderWork());
			Assert.Equal(550, Me.supplies);
			Assert.Equal(0, Home.GetFreeEngineers());

			Tap(game, "22,22", 2, UseItem, Pay);
			Assert.Equal(2, mine.level);
			Assert.False(mine.IsUpgradeUnderWork());
			Assert.Equal(299, Me.medals);
		}
	}

	[Fact]
	public void CancellingAnUpgradeRefundsHalfItsPrice()
	{
		using (Game game = DevGame())
		{
			BuildingBase mine = Built(game, GoldMine, "20,20");
			Me.supplies = 1000;
			Tap(game, "22,22", 3, "UIRoot/Panel - BuildingUpgrade/Button - Upgrade");
			// Cancelling refunds half of the upgrade's 450 (550 + 225 = 775), and the level stays
			// 1.
			Tap(game, "22,22", 3, Ok);

			Assert.False(mine.IsUpgradeUnderWork());
			Assert.Equal(1, mine.level);
			Assert.Equal(775, Me.supplies);
			Assert.Equal(1, Home.GetFreeEngineers());
		}
	}

	[Fact]
	public void AnUpgradeIsRefusedWhenResourcesEngineersOrTheHqLevelAreShort()
	{
		using (Game game = DevGame())
		{
			// Refusals are read from Upgrade's return value. 400 supplies are short of 450, and
			// the barracks under construction holds the engineer. After one finished upgrade, the
			// level 2 mine needs a higher HQ. Supplies end at 550, so only the one accepted
			// upgrade was charged.
			BuildingBase mine = Built(game, GoldMine, "20,20");
			Me.supplies = 400;
			Assert.Equal(ActionResult.NotEnoughSupplies, mine.Upgrade());
			Me.supplies = 1000;
			BuildingBase barracks = Place(game, BarracksCard, "30,20");
			Assert.Equal(ActionResult.NotEnoughEngineers, mine.Upgrade());
			TimeIsOver(game, barracks);
			Assert.Equal(ActionResult.Ok, mine.Upgrade());
			TimeIsOver(game, mine);
			Assert.Equal(ActionResult.RequirementsNotMet, mine.Upgrade());
			Assert.Equal(2, mine.level);
			Assert.Equal(550, Me.supplies);
		}
	}

	[Fact]
	public void ClearingAnObstacleStartsCancelsWithHalfBackAndFinishesNow()
	{
		using (Game game = DevGame())
		{
			// Obstacle 1 stands at cell 8,8. Context button 1 starts clearing it for 100 coins
			// (750 to 650) and takes the engineer.
			DestroyableBase tree = Home.GetDestroyableWithId(1);
			Tap(game, "8,8", 1);
			Assert.True(tree.IsDestructionUnderWork());
			Assert.Equal(650, Me.coins);
			Assert.Equal(0, Home.GetFreeEngineers());

			// Button 2 with OK cancels the clearing and returns half of the 100 coins.
			Tap(game, "8,8", 2, Ok);
			Assert.False(tree.IsDestructionUnderWork());
			Assert.Equal(700, Me.coins);
			Assert.Equal(1, Home.GetFreeEngineers());

			Me.firstGiftBag = new byte[] { 2 };
			// The second clearing (700 to 600) is finished at once through the item panel, which
			// removes the obstacle. With firstGiftBag set as above, the asserts expect 301 medals
			// and 3 xp after it.
			Tap(game, "8,8", 1);
			Tap(game, "8,8", 1, UseItem, Pay);
			Assert.Null(Home.GetDestroyableWithId(1));
			Assert.Equal(600, Me.coins);
			Assert.Equal(301, Me.medals);
			Assert.Equal(3, Me.xp);
			Assert.Equal(1, Home.GetFreeEngineers());
		}
	}

	[Fact]
	public void ClearingIsRefusedWhenCoinsEngineersOrMedalsAreShortAndEndsWhenItsTimeIsOver()
	{
		using (Game game = DevGame())
		{
			DestroyableBase tree = Home.GetDestroyableWithId(1);
			// Refusal codes are checked directly on Destruct and FinishDestructNow. 99 coins are
			// under the 100 price, and a building under construction holds the engineer. Zero
			// medals leave the clearing running, with its coins already spent (750 to 650).
			Me.coins = 99;
			Assert.Equal(ActionResult.NotEnoughCoins, tree.Destruct());
			Me.coins = 750;
			BuildingBase mine = Place(game, GoldMine, "20,20");
			Assert.Equal(ActionResult.NotEnoughEngineers, tree.Destruct());
			Assert.False(tree.IsDestructionUnderWork());
			TimeIsOver(game, mine);
			Assert.Equal(ActionResult.Ok, tree.Destruct());
			Me.medals = 0;
			Assert.Equal(ActionResult.NotEnoughMedals, tree.FinishDestructNow());
			Assert.True(tree.IsDestructionUnderWork());
			Assert.Equal(650, Me.coins);

			// Setting the end time to now and waiting lets the game's own loop end the clearing,
			// which removes the obstacle and frees the engineer.
			tree.destructEndTime = GVar.Instance.timestamp;
			game.Run("wait 0.1");
			Assert.Null(Home.GetDestroyableWithId(1));
			Assert.Equal(1, Home.GetFreeEngineers());
		}
	}

	[Fact]
	public void TrainingQueuesSquadsAndCancellingOneMovesTheNextUpWithAFullRefund()
	{
		using (Game game = DevGame())
		{
			Built(game, BarracksCard, "20,20");
			// Two Train clicks fill slots 1 and 2 with riflemen at 120 supplies each (750 to 510).
			// The second squad is due 30 seconds after the first, within a tolerance of 3 decimal
			// places.
			Tap(game, "22,22", 2, Train + "Units/Unit 0/Button - Train", Train + "Units/Unit 0/Button - Train");
			Assert.Equal(UnitBase.UnitType.Rifleman, Home.GetUnitTypeInSlot(2));
			Assert.Equal(510, Me.supplies);
			Assert.Equal(30, (Home.GetCompletionTimeOfSlot(2) - Home.GetCompletionTimeOfSlot(1)).TotalSeconds, 3);

			// Removing the first squad before it completes refunds its full 120 (510 to 630). Slot
			// 2 empties and its squad moves into slot 1, now due 29 to 30 seconds from the
			// present.
			Clicks(game, Train + "Slots/Slot 0/Button - Remove", Ok);
			Assert.Equal(630, Me.supplies);
			Assert.Equal(UnitBase.UnitType.NONE, Home.GetUnitTypeInSlot(2));
			Assert.InRange((Home.GetCompletionTimeOfSlot(1) - GVar.Instance.timestamp).TotalSeconds, 29, 30);

			// Finishing now costs one medal (300 to 299) and puts the squad's units into the base,
			// bringing baseUnits to 6.
			Clicks(game, Train + "Button - FinishNow");
			Assert.True(Home.GetIsTrainingCompletedOfSlot(1));
			Assert.Equal(6, Home.baseUnits.Count);
			Assert.Equal(299, Me.medals);
		}
	}

	[Fact]
	public void ASquadJoinsTheBaseWhenItsTimeIsOverAndRemovingItRefundsHalf()
	{
		using (Game game = DevGame())
		{
			BuildingBase barracks = Built(game, BarracksCard, "20,20");
			Tap(game, "22,22", 2, Train + "Units/Unit 0/Button - Train");
			// With no medals, FinishTrainingOfSlotsRelatedToBuilding leaves the slot incomplete.
			// Processing events 31 seconds ahead, past the 30-second training, completes it
			// instead.
			Me.medals = 0;
			Home.FinishTrainingOfSlotsRelatedToBuilding(barracks.id);
			Assert.False(Home.GetIsTrainingCompletedOfSlot(1));

			Home.gameEventSystem.CheckListAndProcessHappenedEvents(GVar.Instance.timestamp.AddSeconds(31));
			Assert.True(Home.GetIsTrainingCompletedOfSlot(1));
			Assert.Equal(6, Home.baseUnits.Count);

			// Removing a completed squad refunds only half of its 120 (630 + 60 = 690), and its
			// units leave the base.
			Clicks(game, Train + "Slots/Slot 0/Button - Remove", Ok);
			Assert.Equal(690, Me.supplies);
			Assert.Empty(Home.baseUnits);
			Assert.Equal(UnitBase.UnitType.NONE, Home.GetUnitTypeInSlot(1));
		}
	}

	[Fact]
	public void ResearchRaisesAUnitsLevelForCoins()
	{
		using (Game game = DevGame())
		{
			Built(game, BarracksCard, "20,20");
			// The first research raises damage to level 2 and leaves 50 coins. That is too few for
			// the health research, which the popup refuses, and for the unit size research.
			Tap(game, "22,22", 2, Train + "Units/Unit 0/Button - Upgrade", Train + "Upgrade/Research 0/Button - Upgrade", Train + "Upgrade/Research 1/Button - Upgrade");

			Assert.Equal(2, Home.GetDamageLevelOfUnit(UnitBase.UnitType.Rifleman, 1));
			Assert.Equal(1, Home.GetHealthLevelOfUnit(UnitBase.UnitType.Rifleman, 1));
			Assert.Contains("NOT ENOUGH COINS", game.Screen(Popup));
			Assert.Equal(ActionResult.NotEnoughCoins, Home.UpgradeUnitSize(UnitBase.UnitType.Rifleman));
			Assert.Equal(1, Home.GetUnitSizeLevelOfUnit(UnitBase.UnitType.Rifleman, 1));
			Assert.Equal(50, Me.coins);
		}
	}

	[Fact]
	public void ABattleCardIsDevelopedFinishedNowAndUpgradedUpToTheHqLevel()
	{
		using (Game game = DevGame())
		{
			// The HQ is raised to level 3 first, because card upgrades stop at the HQ level.
			// Developing the card costs 300 supplies (750 to 450), and finishing it now costs 2
			// medals.
			RaiseHq(game, 3);
			Me.coins = 1000;
			Built(game, "2|Shop 01/Bot|21", "20,20");
			Tap(game, "22,22", 2, Tech + "Cards/Card 0/Button - Develop");
			Assert.Equal(BattleCardBase.CardType.ArtilleryStrike, Home.GetBattleCardTypeInSlot(1));
			Assert.False(Home.IsBattleCardOfSlotCompleted(1));
			Assert.Equal(450, Me.supplies);

			Clicks(game, Tech + "Button - FinishNow");
			Assert.True(Home.IsBattleCardOfSlotCompleted(1));
			Assert.Equal(298, Me.medals);

			Me.coins = 6000;
			// Three Upgrade clicks take the card from level 1 to 3. Two of them charge 5000 coins
			// in all (6000 to 1000), and the last one stops at the HQ's level 3. The Assault card
			// stays at level 1 because 799 coins are too few.
			Clicks(game, Tech + "Cards/Card 0/Button - Upgrade", Tech + "Cards/Card 0/Button - Upgrade", Tech + "Cards/Card 0/Button - Upgrade");
			Assert.Equal(3, Home.GetBattleCardLevel(BattleCardBase.CardType.ArtilleryStrike));
			Assert.Equal(1000, Me.coins);
			Me.coins = 799;
			Assert.Equal(ActionResult.NotEnoughCoins, Home.UpgradeBattleCard(BattleCardBase.CardType.Assault));
			Assert.Equal(1, Home.GetBattleCardLevel(BattleCardBase.CardType.Assault));
		}
	}

	[Fact]
	public void RearmAllPaysForEveryTriggeredMine()
	{
		using (Game game = DevGame())
		{
			RaiseHq(game, 2);
			BuildingBase first = Built(game, "4|Shop 03/Top|11", "20,20");
			BuildingBase second = Built(game, "4|Shop 03/Top|11", "24,20");
			// Both mines are marked as triggered, and context button 3 on the first one rearms all
			// of them or none. With 49 coins nothing is rearmed or charged; with 60 coins both are
			// rearmed for 50 in all.
			first.needRearming = true;
			second.needRearming = true;
			Me.coins = 49;
			Tap(game, "20,20", 3);
			Assert.True(first.needRearming);
			Assert.Equal(ActionResult.RequirementsNotMet, Home.RearmAllMines());
			Assert.Equal(49, Me.coins);

			Me.coins = 60;
			Clicks(game, Popup + "Button - Close");
			Tap(game, "20,20", 3);
			Assert.False(first.needRearming);
			Assert.False(second.needRearming);
			Assert.Equal(10, Me.coins);
		}
	}

	[Fact]
	public void ReloadAllFillsEveryTeslaForSupplies()
	{
		using (Game game = DevGame())
		{
			// AddBuildingImmediately skips the shop and construction, and GetLatestAddedBuilding
			// returns the building just added. Filling 40 and 90 up to 100 needs 70 units and
			// costs 350 supplies (400 to 50), so 349 is refused and nothing is loaded.
			Home.AddBuildingImmediately(BuildingType.Tesla);
			Tesla first = (Tesla)Home.GetLatestAddedBuilding();
			Home.AddBuildingImmediately(BuildingType.Tesla);
			Tesla second = (Tesla)Home.GetLatestAddedBuilding();
			first.loadedAmount = 40;
			second.loadedAmount = 90;
			Me.supplies = 349;
			Assert.Equal(ActionResult.NotEnoughSupplies, Home.ReloadAllTeslas());
			Assert.Equal(40, first.loadedAmount);

			Me.supplies = 400;
			Assert.Equal(ActionResult.Ok, Home.ReloadAllTeslas());
			Assert.Equal(100, first.loadedAmount);
			Assert.Equal(100, second.loadedAmount);
			Assert.Equal(50, Me.supplies);
		}
	}

	[Fact]
	public void TheMapEditorListsTheTerrainsAsViewedAndUnlocksTheChosenOneForMedals()
	{
		using (Game game = DevGame())
		{
			// Opening the editor clears the badge. Terrain 1 is priced at 200 medals, so 199 are
			// refused and 300 leave 100. The bought terrain becomes the base's ground, replacing
			// the sand ground object, and its price label disappears.
			Assert.Contains("editorBadgeNumber: 3", game.Screen("UIRoot/GUIController"));
			Me.medals = 199;
			Clicks(game, "UIRoot/GUIController/editorButton");
			Assert.DoesNotContain("editorBadgeNumber", game.Screen("UIRoot/GUIController"));
			Assert.Contains("Terrain 1/Label - Price: 200[medals]", game.Screen("MapEditor"));
			Clicks(game, "MapEditor/Terrains/Terrain 1");
			Assert.Contains("NOT ENOUGH MEDALS", game.Screen(Popup));
			Assert.DoesNotContain(TerrainType.Grass, Me.unlockedTerrains);

			Me.medals = 300;
			Clicks(game, Popup + "Button - Close", "MapEditor/Terrains/Terrain 1");
			Assert.Contains(TerrainType.Grass, Me.unlockedTerrains);
			Assert.Equal(100, Me.medals);
			Assert.Equal(TerrainType.Grass, Home.terrainType);
			Assert.NotNull(Player.Find("WorldGround/Ground_Grass"));
			Assert.Null(Player.Find("WorldGround/Ground_Sand"));
			Assert.DoesNotContain("Terrain 1/Label - Price", game.Screen("MapEditor"));
		}
	}

	[Fact]
	public void BagItemsGiveResourcesSpeedUpsUnitsAndCards()
	{
		using (Game game = DevGame())
		{
			// Three Res_Coins_2k are added in two calls and two are used: 750 + 2 × 2000 = 4750
			// coins, with one item left. Res_Supplies_2k was never added, so using it leaves
			// supplies at 750.
			Me.addBagItem(BagManager.BagItemType.Res_Coins_2k, 2);
			Me.addBagItem(BagManager.BagItemType.Res_Coins_2k, 1);
			Me.userBagItem(BagManager.BagItemType.Res_Coins_2k, 2, 0);
			Assert.Equal(4750, Me.coins);
			Assert.Equal(1, Me.GetBagItemAmount(BagManager.BagItemType.Res_Coins_2k));
			Me.userBagItem(BagManager.BagItemType.Res_Supplies_2k, 1, 0);
			Assert.Equal(750, Me.supplies);

			Built(game, BarracksCard, "20,20");
			// A unit item fills slot 1 at once with a completed squad of 5 grenadiers, and a card
			// item likewise fills card slot 1 as completed. Both bag amounts drop back to 0.
			Me.addBagItem(BagManager.BagItemType.Unit_Grenadier, 1);
			Me.userBagItem(BagManager.BagItemType.Unit_Grenadier, 1, 0);
			Assert.Equal(UnitBase.UnitType.Grenadier, Home.GetUnitTypeInSlot(1));
			Assert.True(Home.GetIsTrainingCompletedOfSlot(1));
			Assert.Equal(5, Home.UnitAmountInSlot(1));
			Assert.Equal(0, Me.GetBagItemAmount(BagManager.BagItemType.Unit_Grenadier));

			Me.addBagItem(BagManager.BagItemType.Card_Medic, 1);
			Me.userBagItem(BagManager.BagItemType.Card_Medic, 1, 0);
			Assert.Equal(BattleCardBase.CardType.Medic, Home.GetBattleCardTypeInSlot(1));
			Assert.True(Home.IsBattleCardOfSlotCompleted(1));

			BuildingBase mine = Place(game, GoldMine, "30,20");
			// A 5-minute build speed-up on a fresh mine moves its completion time back exactly 5
			// minutes, which is enough for it to finish on the next wait. The 1-hour coin speed-up
			// then gives the mine a boost of 59 to 60 minutes.
			DateTime end = mine.buildingCompletedTime;
			Me.addBagItem(BagManager.BagItemType.BuildSpeed_5m, 1);
			Me.userBagItem(BagManager.BagItemType.BuildSpeed_5m, 1, mine.id);
			Assert.Equal(end.AddMinutes(-5), mine.buildingCompletedTime);
			game.Run("wait 0.1");
			Assert.False(mine.IsBuildingUnderWork());

			Me.addBagItem(BagManager.BagItemType.CoinsSpeed_1h_2, 1);
			Me.userBagItem(BagManager.BagItemType.CoinsSpeed_1h_2, 1, mine.id);
			Assert.InRange(mine.GetBoostTimeRemaining().TotalMinutes, 59, 60);
		}
	}

	[Fact]
	public void TheMonthCardsGiveTheirRewardOnceADay()
	{
		using (Game game = DevGame())
		{
			// Without a month card the reward message gives nothing. With one, two sends on the
			// same day pay out once. Moving the last claim back a day lets the next send pay
			// again. The medal card's reward, also sent twice, takes medals to 400 and gives one
			// missile tank.
			game.Run("send UIRoot/GUIController getVipReward");
			Assert.Empty(Me.BagItem);

			Me.BuyVip();
			game.Run("send UIRoot/GUIController getVipReward", "send UIRoot/GUIController getVipReward");
			Assert.Equal(1, Me.GetBagItemAmount(BagManager.BagItemType.Res_Coins_2k));
			Assert.Equal(1, Me.GetBagItemAmount(BagManager.BagItemType.Res_Supplies_2k));
			Assert.Equal(12, Me.GetBagItemAmount(BagManager.BagItemType.BuildSpeed_5m));
			Assert.Equal(1, Me.GetBagItemAmount(BagManager.BagItemType.CoinsSpeed_1h_2));
			Assert.Equal(1, Me.GetBagItemAmount(BagManager.BagItemType.SupplieSpeed_1h_2));

			Me.timeMonthCardRecent = Me.timeMonthCardRecent.AddDays(-1);
			game.Run("send UIRoot/GUIController getVipReward");
			Assert.Equal(2, Me.GetBagItemAmount(BagManager.BagItemType.Res_Coins_2k));

			Me.BuyMedalVip();
			game.Run("send UIRoot/GUIController getVip2Reward", "send UIRoot/GUIController getVip2Reward");
			Assert.Equal(400, Me.medals);
			Assert.Equal(1, Me.GetBagItemAmount(BagManager.BagItemType.Unit_MissileTank));
		}
	}

	[Fact]
	public void DailyMissionsMoveFromStartedThroughClaimingToCooldownAndBack()
	{
		using (Game game = DevGame())
		{
			DailyMissionAgent agent = GVar.Instance.dailyMissionAgent;
			DateTime now = GVar.Instance.timestamp;
			// Missions run for 20 hours with 3 tasks, and completing one task is not enough to
			// claim the all-missions reward. Past the 20 hours the state becomes claimable. Once
			// the task is claimed it becomes a cooldown lasting 4 hours from the check (21 + 4 =
			// 25).
			agent.CreateNewDailyMissions(Me, now);
			Assert.Equal(DailyMissionsState.MissionsStarted, Me.currentDailyMissionState);
			Assert.Equal(3, Me.currentDailyMissionTasks.Count);
			Assert.Equal(now.AddHours(20), Me.dailyMissionsCurrentStateEndTime);

			DailyMissionTask first = Me.currentDailyMissionTasks[0];
			agent.RemoveXCounterFromTask(first.missionType, first.targetAmount);
			Assert.True(first.IsTaskCompleted());
			Assert.False(Me.TryToClaimAllDailyMissionsReward(now));

			Me.CheckIfDailyMissionsTimeHasEndedAndSetNewMode(now.AddHours(21));
			Assert.Equal(DailyMissionsState.MissionsTimeEndedButClaimable, Me.currentDailyMissionState);
			first.isClaimed = true;
			Me.CheckIfWeShouldEndClaimableState(now.AddHours(21));
			Assert.Equal(DailyMissionsState.CooldownOn, Me.currentDailyMissionState);
			Assert.Equal(now.AddHours(25), Me.dailyMissionsCurrentStateEndTime);

			// New missions after the cooldown, all completed and claimed, give one blueprint. They
			// also start a new cooldown from the claim time (27 + 4 = 31), and a second claim at
			// that time is refused.
			agent.CreateNewDailyMissions(Me, now.AddHours(26));
			foreach (DailyMissionTask task in Me.currentDailyMissionTasks)
			{
				agent.RemoveXCounterFromTask(task.missionType, task.targetAmount);
				task.isClaimed = true;
			}
			Assert.True(Me.TryToClaimAllDailyMissionsReward(now.AddHours(27)));
			Assert.Equal(1, Me.GetAmountOfBlueprints(Me.allDailyMissionsCompletedBlueprintReward));
			Assert.Equal(DailyMissionsState.CooldownOn, Me.currentDailyMissionState);
			Assert.Equal(now.AddHours(31), Me.dailyMissionsCurrentStateEndTime);
			Assert.False(Me.TryToClaimAllDailyMissionsReward(now.AddHours(27)));
		}
	}

	[Fact]
	public void ABlueprintBoostIsActivatedForBlueprintsWithinTheResearchCentersLevel()
	{
		using (Game game = DevGame())
		{
			DateTime now = GVar.Instance.timestamp;
			// Without a research center, 5 red blueprints still cannot activate the boost. With
			// one, the panel lists the bonuses. The attack boost then takes all 5 blueprints and
			// is active at 23 hours but over at 25, with a bonus factor of 10.
			Me.AddBlueprint(BlueprintType.Red, 5, false);
			Assert.False(Me.ActivateBlueprintBoost(BlueprintBonusType.AttackBoost, now));

			Home.AddBuildingImmediately(BuildingType.ResearchCenter);
			ControllerHelper.inGameGUIController.ChangeStateTo(InGameGUIController.InGameGUIState.Research);
			game.Run("wait 0.5");
			Assert.Contains("Boost 0/Label - Bonus: x2", game.Screen("UIRoot/Panel - ResearchCenter"));
			Assert.Contains("Boost 2/Label - Bonus: +30s", game.Screen("UIRoot/Panel - ResearchCenter"));
			Assert.True(Me.ActivateBlueprintBoost(BlueprintBonusType.AttackBoost, now));
			Assert.Equal(0, Me.GetAmountOfBlueprints(BlueprintType.Red));
			Assert.True(Me.IsBlueprintBoostActive(BlueprintBonusType.AttackBoost, now.AddHours(23)));
			Assert.False(Me.IsBlueprintBoostActive(BlueprintBonusType.AttackBoost, now.AddHours(25)));
			Assert.Equal(10, Me.GetBlueprintBoostData(BlueprintBonusType.AttackBoost).bonusFactor);

			// After the 8000-coin upgrade, a fresh 5 red blueprints no longer activate the
			// upgraded boost, even once the first boost has ended at 25 hours, and they stay in
			// stock.
			Me.AddBlueprint(BlueprintType.Red, 5, false);
			Assert.False(Me.ActivateBlueprintBoost(BlueprintBonusType.AttackBoost, now));
			Me.coins = 8000;
			Assert.Equal(ActionResult.Ok, Me.UpgradeBlueprintBoost(BlueprintBonusType.AttackBoost));
			Assert.Equal(0, Me.coins);
			GVar.Instance.timestamp = now.AddHours(25);
			Assert.False(Me.ActivateBlueprintBoost(BlueprintBonusType.AttackBoost, now.AddHours(25)));
			Assert.Equal(5, Me.GetAmountOfBlueprints(BlueprintType.Red));

			// The gold boost takes one of 2 blueprints, and a second activation at 25 hours is
			// refused, so one blueprint is left.
			Me.AddBlueprint(BlueprintType.Gold, 2, false);
			Assert.True(Me.ActivateBlueprintBoost(BlueprintBonusType.DoubleBattleRank, now));
			Assert.False(Me.ActivateBlueprintBoost(BlueprintBonusType.DoubleBattleRank, now.AddHours(25)));
			Assert.Equal(1, Me.GetAmountOfBlueprints(BlueprintType.Gold));
		}
	}

	[Fact]
	public void ResourcesAndShieldsAreBoughtWithMedals()
	{
		using (Game game = DevGame())
		{
			DateTime now = GVar.Instance.timestamp;
			// 150 coins and 15 alliance money together cost 4 medals (300 to 296). Buying 29700
			// supplies or medals themselves is refused and changes nothing.
			Assert.True(Me.BuyWithMedals(new GameResource(150, GameResource.ResourceType.Coins)));
			Assert.True(Me.BuyWithMedals(new GameResource(15, GameResource.ResourceType.AllianceMoney)));
			Assert.False(Me.BuyWithMedals(new GameResource(29700, GameResource.ResourceType.Supplies)));
			Assert.False(Me.BuyWithMedals(new GameResource(10, GameResource.ResourceType.Medals)));
			Assert.Equal(900, Me.coins);
			Assert.Equal(15, Me.allianceMoney);
			Assert.Equal(750, Me.supplies);
			Assert.Equal(296, Me.medals);

			// Shield 0 costs 100 medals and lasts one day from the given time, while 196 medals
			// are short of shield 1. With 350 medals, shield 1 and then shield 0 bought two days
			// on leave the shield ending at four days.
			Assert.True(Me.BuyShield(0, now));
			Assert.Equal(196, Me.medals);
			Assert.Equal(now.AddDays(1), Me.shieldEndTime);
			Assert.False(Me.BuyShield(0, now.AddDays(1)));
			Assert.False(Me.BuyShield(1, now));
			Assert.Equal(196, Me.medals);
			Me.medals = 350;
			Assert.True(Me.BuyShield(1, now));
			Assert.True(Me.BuyShield(0, now.AddDays(2)));
			Assert.Equal(now.AddDays(4), Me.shieldEndTime);
		}
	}

	[Fact]
	public void TheOneTimeOfferDoublesOnlyTheFirstMedalPack()
	{
		using (Game game = DevGame())
		{
			DateTime now = GVar.Instance.timestamp;
			// While the offer is active, the first Medal1 pack gives 120 medals (300 to 420) and
			// the second gives 60, so only the first is doubled.
			Me.currentSpecialOfferId = 1;
			Me.currentSpecialOfferStartTime = now;
			Me.currentSpecialOfferLengthHours = 24;
			GVar.Instance.AddMedalsToPlayer("Medal1", Me.IsOneTimeOfferOn(now));
			Assert.Equal(420, Me.medals);
			GVar.Instance.AddMedalsToPlayer("Medal1", Me.IsOneTimeOfferOn(now));
			Assert.Equal(480, Me.medals);
		}
	}

	[Fact]
	public void ContinueLocalGameLoadsTheSavedBaseBack()
	{
		using (Game game = DevGame())
		{
			// Leaves a finished barracks with a squad training, a mine under construction and 3
			// blue blueprints. The game then quits to save, and the serialized user and base are
			// kept for comparison.
			BuildingBase barracks = Built(game, BarracksCard, "20,20");
			Tap(game, "22,22", 2, Train + "Units/Unit 0/Button - Train");
			int mine = Place(game, GoldMine, "30,20").id;
			Me.AddBlueprint(BlueprintType.Blue, 3, false);
			game.Run("quit");
			string user = Json(Me);
			string playerBase = Json(Home);

			// Player.Reset and GVar.Clean drop the engine and the global state, so after
			// restarting Main there is no base until Continue local game loads one.
			Player.Reset();
			GVar.Clean();
			game.Start("Main");
			Assert.Null(Home);
			game.Run("gui Continue local game", "wait 2");

			Assert.Equal(SceneHelper.ownBaseScene, Application.loadedLevelName);
			Assert.Equal(playerBase, Json(Home));
			Assert.Equal(user, Json(Me));
			// Beyond equal JSON, the loaded base must rebuild a Barracks at the same place and
			// keep the mine under work with no free construction yard. It must also still fire the
			// saved training event 31 seconds later.
			Assert.IsType<Barracks>(Home.GetBuildingWithId(barracks.id));
			Assert.Equal(barracks.pos, Home.GetBuildingWithId(barracks.id).pos);
			Assert.True(Home.GetBuildingWithId(mine).IsBuildingUnderWork());
			Assert.Null(Home.GetFirstFreeConstructionYard());
			Assert.Equal(3, Me.GetAmountOfBlueprints(BlueprintType.Blue));
			Home.gameEventSystem.CheckListAndProcessHappenedEvents(GVar.Instance.timestamp.AddSeconds(31));
			Assert.Equal(6, Home.baseUnits.Count);
		}
	}

	[Fact]
	public void TheBagCatalogueGivesEachItemTheKindAndAmountOfItsName()
	{
		// Each item type's name, split at '_', must match its catalogue entry. For example,
		// Res_Coins_2k must be a Coins resource with Param 2000, and BuildSpeed_5m a speed-up with
		// sub type 0 (its index in speedUps) and a time of 5 minutes. Any prefix other than Unit,
		// Card, Res or None is checked as a speed-up.
		string[] speedUps = { "BuildSpeed", "CoinsSpeed", "SupplieSpeed" };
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
			case "None":
				break;
			default:
				Assert.Equal(BagManager.ItemMainType.SpeedUp, info.MainType);
				Assert.Equal(Array.IndexOf(speedUps, name[0]), info.SubType);
				// The time is written in its largest nonzero unit, checked in the order days,
				// hours, then minutes, as the name spells it.
				Assert.Equal(name[1], info.time.Days > 0 ? info.time.Days + "d" : info.time.Hours > 0 ? info.time.Hours + "h" : info.time.Minutes + "m");
				break;
			}
		}
	}

	/// <summary>
	/// Serializes a model with the save system and decodes it as UTF-8 text, so two saved states
	/// can be compared with Assert.Equal.
	/// </summary>
	private static string Json(object model)
	{
		return System.Text.Encoding.UTF8.GetString(SaveSystem.ToBytes(model));
	}

	/// <summary>
	/// Starts the Main scene with no server, picks a new local dev game and waits 2 seconds. The
	/// tests rely on its starting state: 750 coins and supplies, 300 medals, one engineer and 3
	/// buildings.
	/// </summary>
	private static Game DevGame()
	{
		Game game = new Game(withServer: false);
		game.Start("Main");
		game.Run("gui New local dev game", "wait 2");
		return game;
	}

	/// <summary>Clicks each button in turn, as fast as the screens take clicks.</summary>
	private static void Clicks(Game game, params string[] paths)
	{
		foreach (string path in paths)
		{
			// The half-second wait after each click gives the screen time to react before the next
			// click.
			game.Run("click " + path, "wait 0.5");
		}
	}

	/// <summary>Touches a map cell, then its context menu's button and the buttons that follow.</summary>
	private static void Tap(Game game, string cell, int contextButton, params string[] then)
	{
		// Context buttons are numbered, and the action behind each number depends on what stands
		// on the touched cell.
		game.Run("send TouchClicker TouchMapCell " + cell, "wait 0.5");
		Clicks(game, "UIRoot/GUIController/ContextMenu/Button - Context " + contextButton);
		Clicks(game, then);
	}

	/// <summary>Buys the card's building in the shop and places it on the cell; returns the latest building.</summary>
	private static BuildingBase Place(Game game, string card, string cell)
	{
		// For GoldMine, category 3 becomes Category (3 + 1) / 2 = 2 with /Top because 3 is odd,
		// then Select 3, card Shop 01/Top and Buy 1. Category 4 would give Category 2/Bot/Select
		// 4.
		string[] parts = card.Split('|');
		int category = int.Parse(parts[0]);
		string shop = "UIRoot/Panel - Shop/";
		Clicks(game, "UIRoot/GUIController/shopButton",
			shop + "tabletCategoriesScroll/UIGrid/Category " + (category + 1) / 2 + (category % 2 == 1 ? "/Top" : "/Bot") + "/Select " + category,
			shop + "Scroll - Tablet items/UIGrid/" + parts[1] + "/front/Buy " + parts[2]);
		// Placing takes a cell touch and the OK of the placement buttons. When the shop refuses,
		// no building is added and the building returned is whichever was added last.
		game.Run("send TouchClicker TouchMapCell " + cell);
		Clicks(game, "UIRoot/BuildingSprites/OkAndCancel/Button - OK");
		return Home.GetLatestAddedBuilding();
	}

	private static BuildingBase Built(Game game, string card, string cell)
	{
		BuildingBase building = Place(game, card, cell);
		TimeIsOver(game, building);
		return building;
	}

	private static void RaiseHq(Game game, int level)
	{
		BuildingBase hq = Home.GetHQ();
		// Each level's upgrade cost is added to the coins first, so raising the HQ leaves the
		// player's coins unchanged. The LevelUp panel shown after each level is dismissed before
		// the next one.
		while (hq.level < level)
		{
			Me.coins += hq.GetUpgradeCost().amount;
			Assert.Equal(ActionResult.Ok, hq.Upgrade());
			TimeIsOver(game, hq);
			Clicks(game, "UIRoot/Panel - LevelUp/Button - OK");
		}
	}

	/// <summary>The building's construction or upgrade ends now, as its time would run out.</summary>
	private static void TimeIsOver(Game game, BuildingBase building)
	{
		// Each completion time is pulled to the present only while that work is running, and the
		// short wait lets the game's loop notice it and complete the work.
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
}
