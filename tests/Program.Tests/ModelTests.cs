using System;
using Base;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;
using Xunit.Abstractions;

public class ModelTests
{
	private readonly ITestOutputHelper log;

	public ModelTests(ITestOutputHelper log)
	{
		this.log = log;
	}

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

			mine.buildingStartedTime = mine.buildingStartedTime.AddSeconds(-10);
			mine.buildingCompletedTime = mine.buildingCompletedTime.AddSeconds(-10);
			game.Run("wait 0.1");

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
	public void BuildingIsRefusedWhenEngineersResourcesOrTheHqLevelAreShort()
	{
		using (Game game = DevGame())
		{
			User user = GVar.Instance.user;
			user.supplies = 100;
			log.WriteLine(Place(game, 3, "Shop 01/Top", 1, "20,20"));
			log.WriteLine(game.Screen());
			Assert.Equal(3, GVar.Instance.playerBase.baseBuildings.Count);
			game.Run("click " + Popup + "Button - Close");

			user.supplies = 750;
			Place(game, 3, "Shop 01/Top", 1, "20,20");
			Assert.Contains("No free engineers!", Place(game, 3, "Shop 01/Bot", 3, "30,20") + game.Screen());
			log.WriteLine(game.Screen());
			Assert.Equal(4, GVar.Instance.playerBase.baseBuildings.Count);

			log.WriteLine(Place(game, 3, "Shop 01/Top", 1, "40,20"));
			log.WriteLine(game.Screen());
			Assert.Equal(4, GVar.Instance.playerBase.baseBuildings.Count);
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
			log.WriteLine(game.Run("send TouchClicker TouchMapCell 22,22", "wait 0.5", "screen UIRoot/GUIController/ContextMenu", "click " + Context + "3", "wait 0.5",
				"screen UIRoot/Panel - BuildingUpgrade", "click UIRoot/Panel - BuildingUpgrade/Button - Upgrade", "wait 0.5"));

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
			log.WriteLine(game.Run("send TouchClicker TouchMapCell 22,22", "wait 0.5", "screen UIRoot/GUIController/ContextMenu", "click " + Context + "3", "wait 0.5", "screen " + Popup, "click " + Popup + "okCancelParent/Button - OK", "wait 0.5"));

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
			log.WriteLine(game.Run("send TouchClicker TouchMapCell 8,8", "wait 0.5", "screen UIRoot/GUIController/ContextMenu", "click " + Context + "1", "wait 0.5"));

			Assert.True(tree.IsDestructionUnderWork());
			Assert.Equal(650, user.coins);
			Assert.Equal(0, playerBase.GetFreeEngineers());

			log.WriteLine(game.Run("send TouchClicker TouchMapCell 8,8", "wait 0.5", "screen UIRoot/GUIController/ContextMenu", "click " + Context + "2", "wait 0.5", "screen " + Popup, "click " + Popup + "okCancelParent/Button - OK", "wait 0.5"));

			Assert.False(tree.IsDestructionUnderWork());
			Assert.Equal(700, user.coins);
			Assert.Equal(1, playerBase.GetFreeEngineers());

			user.firstGiftBag = new byte[] { 2 };
			game.Run("send TouchClicker TouchMapCell 8,8", "wait 0.5", "click " + Context + "1", "wait 0.5");
			log.WriteLine(game.Run("send TouchClicker TouchMapCell 8,8", "wait 0.5", "click " + Context + "1", "wait 0.5", "click UIRoot/Panel - SpItem/BtnUseItem", "wait 0.5", "screen " + Popup, "click " + Popup + "buttonTextLabel", "wait 0.5"));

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
		}
	}

	[Fact]
	public void TrainingQueuesSquadsInTheBarracksAndCancelRefundsAndFinishes()
	{
		using (Game game = DevGame())
		{
			BuildingBase barracks = Built(game, 2, "Shop 01/Top", 5, "20,20");
			Base.Core.Base playerBase = GVar.Instance.playerBase;
			User user = GVar.Instance.user;
			log.WriteLine(game.Run("send TouchClicker TouchMapCell 22,22", "wait 0.5", "screen UIRoot/GUIController/ContextMenu", "click " + Context + "2", "wait 0.5",
				"click " + Train + "Units/Unit 0/Button - Train", "wait 0.5", "click " + Train + "Units/Unit 0/Button - Train", "wait 0.5", "screen " + Train));

			Assert.Equal(UnitBase.UnitType.Rifleman, playerBase.GetUnitTypeInSlot(2));
			Assert.Equal(510, user.supplies);
			DateTime secondEnd = playerBase.GetCompletionTimeOfSlot(2);
			Assert.Equal(30, (secondEnd - playerBase.GetCompletionTimeOfSlot(1)).TotalSeconds, 3);

			log.WriteLine(game.Run("click " + Train + "Slots/Slot 0/Button - Remove", "wait 0.5", "screen " + Popup, "click " + Popup + "okCancelParent/Button - OK", "wait 0.5", "screen " + Train));

			Assert.Equal(630, user.supplies);
			Assert.Equal(UnitBase.UnitType.NONE, playerBase.GetUnitTypeInSlot(2));
			Assert.InRange((playerBase.GetCompletionTimeOfSlot(1) - GVar.Instance.timestamp).TotalSeconds, 29, 30);

			log.WriteLine(game.Run("click " + Train + "Button - FinishNow", "wait 0.5", "screen " + Train));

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

			log.WriteLine(game.Run("wait 0.5", "screen " + Train, "click " + Train + "Slots/Slot 0/Button - Remove", "wait 0.5", "click " + Popup + "okCancelParent/Button - OK", "wait 0.5"));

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
			log.WriteLine(game.Run("send TouchClicker TouchMapCell 22,22", "wait 0.5", "click " + Context + "2", "wait 0.5", "click " + Train + "Units/Unit 0/Button - Upgrade", "wait 0.5",
				"screen " + Train + "Upgrade", "click " + Train + "Upgrade/Research 0/Button - Upgrade", "wait 0.5", "click " + Train + "Upgrade/Research 1/Button - Upgrade", "wait 0.5", "screen " + Popup));

			Assert.Equal(2, playerBase.GetDamageLevelOfUnit(UnitBase.UnitType.Rifleman, 1));
			Assert.Equal(1, playerBase.GetHealthLevelOfUnit(UnitBase.UnitType.Rifleman, 1));
			Assert.Equal(50, user.coins);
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
			log.WriteLine(game.Run("send TouchClicker TouchMapCell 22,22", "wait 0.5", "screen UIRoot/GUIController/ContextMenu", "click " + Context + "2", "wait 0.5",
				"click " + Tech + "Cards/Card 0/Button - Develop", "wait 0.5", "screen " + Tech));

			Assert.Equal(BattleCardBase.CardType.ArtilleryStrike, playerBase.GetBattleCardTypeInSlot(1));
			Assert.False(playerBase.IsBattleCardOfSlotCompleted(1));
			Assert.Equal(450, user.supplies);

			log.WriteLine(game.Run("click " + Tech + "Button - FinishNow", "wait 0.5"));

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
