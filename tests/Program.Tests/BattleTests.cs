/*
 * Drives the game by scripted player commands ("click", "wait", "send", "gui") through the Game
 * harness, then checks the outcome in the global state (GVar.Instance, ControllerHelper) and in
 * the text the screen shows. Tests either start offline with LocalGame, or use a server-backed
 * Game where DefenderAndAttacker signs in two new accounts in turn so the second can attack the
 * first. The helpers fill troop slots directly, poll frames until a condition holds, and push the
 * game's timestamp forward so timed phases end. Every test builds its own Game in a using block,
 * and SignIn clears prefs, player, network and globals before each login.
 */
using System;
using System.Linq;
using Base;
using MyProtoBuffer;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class BattleTests
{
	/// <summary>
	/// UI hierarchy prefixes: a child's name is appended to form click targets and Screen filters.
	/// </summary>
	private const string Shop = "UIRoot/Panel - Shop/";
	/// <summary>
	/// A whole command rather than a path: it confirms a placement and is passed right after a map
	/// touch.
	/// </summary>
	private const string Ok = "click UIRoot/BuildingSprites/OkAndCancel/Button - OK";
	private const string FindMatch = "UIRoot/Panel - FindMatch/";
	private const string Battle = "UIRoot/Panel - Battle/";
	/// <summary>
	/// Nested under Battle, so End + "BottomParent/..." resolves inside the battle panel.
	/// </summary>
	private const string End = Battle + "BattleEndWindow/";
	private const string Popup = "UIRoot/Panel - FinishWithMedalsPopup/";
	private const string Defence = "UIRoot/Panel - SelectDefenceUnit/";
	private const string Continue = "click " + End + "BottomParent/Button - Continue";
	private const string WarNews = "UIRoot/Panel - WarStartedEnded";

	[Fact]
	public void TheShopPlacesADecorationAndABuildingWhereTheMapIsTouchedButNotOnAnOccupiedCell()
	{
		using (Game game = LocalGame())
		{
			Base.Core.Base playerBase = GVar.Instance.playerBase;
			HqMap map = GVar.Instance.playerMap.GetCurrentMap();
			// The windsock, the shop's first decoration, from XP level 4.
			GVar.Instance.user.GiveXp(GVar.Instance.GetExperienceLevelAmount(4));
			// 2000 coins is the windsock's price, so coins going from 2000 to 0 shows exactly one
			// purchase.
			GVar.Instance.user.coins = 2000;
			game.Run("wait 0.5", "click UIRoot/Panel - LevelUp/Button - OK", "wait 0.5", "click UIRoot/GUIController/shopButton", "wait 1",
				"click " + Shop + "tabletCategoriesScroll/UIGrid/Category 3/Top/Select 5", "wait 1",
				"click " + Shop + "Scroll - Tablet items/UIGrid/Shop 01/Top/front/Buy 65", "wait 1", "send TouchClicker TouchMapCell 30,30", Ok, "wait 1");
			// The first placement attempt at 30,30 lands on an occupied cell, so OK places
			// nothing: the base keeps its three buildings and no coins are charged.
			Assert.Equal(3, playerBase.baseBuildings.Count);
			Assert.Equal(2000, GVar.Instance.user.coins);

			game.Run("send TouchClicker TouchMapCell 45,15", Ok, "wait 1");
			BuildingBase windsock = playerBase.GetLatestAddedBuilding();
			Assert.Equal(BuildingType.DecorationWindbag, windsock.buildingType);
			Assert.True(windsock.isDecoration);
			// The touched cell falls inside the footprint, not at its stored corner: a touch at
			// 45,15 gives position 44,14, and the map reports the windsock's id at 45,15.
			Assert.Equal(new Vector2i(44, 14), windsock.GetPosition());
			Assert.Equal(windsock.id, map.GetIdAt(new Vector2i(45, 15)));
			Assert.Equal(0, GVar.Instance.user.coins);

			game.Run("click UIRoot/GUIController/shopButton", "wait 1", "click " + Shop + "tabletCategoriesScroll/UIGrid/Category 2/Top/Select 3", "wait 1",
				"click " + Shop + "Scroll - Tablet items/UIGrid/Shop 01/Top/front/Buy 1", "wait 1", "send TouchClicker TouchMapCell 15,15", Ok, "wait 1");
			BuildingBase well = playerBase.GetLatestAddedBuilding();
			Assert.Equal(BuildingType.OilWell, well.buildingType);
			// The well's corner lies three cells before the touch (15,15 gives 12,12), and its
			// footprint reaches at least 17,17.
			Assert.Equal(new Vector2i(12, 12), well.GetPosition());
			Assert.Equal(well.id, map.GetIdAt(new Vector2i(17, 17)));
			// The scene object is named by building type plus id, so this finds the well's
			// instance.
			Assert.NotNull(Player.Find("OilWell" + well.id));
			Assert.Equal(600, GVar.Instance.user.supplies);
		}
	}

	[Fact]
	public void ACampaignBattleFromTheFindMatchScreenEndsWithTheLootAndStarsOfWhatTheTroopsDestroyed()
	{
		using (Game game = LocalGame())
		{
			// Six riflemen in slot 1, set up as trained.
			Troops(1, 6);
			game.Run("click UIRoot/GUIController/battleButton", "wait 1", "click " + FindMatch + "campaignMissionButton", "wait 1",
				"click " + FindMatch + "singlePlayerMapItem/Mission 1/AttackButton", "wait 3");
			Assert.Equal(SceneHelper.campaignScene, Application.loadedLevelName);
			// The enemy coin label shows the mission's loot before anything is destroyed.
			Assert.Contains(Battle + "enemyCoinLabel: 500", game.Screen());

			// No troops land on a building; by the HQ, the nearest one, they land and fight on until they fall or nothing stands.
			game.Run("send TouchClicker TouchMapCell 30,30");
			// A touch on an occupied cell deploys nothing, so the battle stays in Planning and
			// slot 1 remains undeployed.
			Assert.Equal(BattleController.BattleState.Planning, GVar.Instance.battleController.currentBattleState);
			Assert.False(GVar.Instance.playerBase.IsUnitSlotDeployed(1));
			game.Run("send TouchClicker TouchMapCell 34,34");
			// A double tap on the landed squad's slot selects every squad of its kind.
			game.Run("click \"" + Battle + "slotsParent/BattleSlot 1/Button\"", "click \"" + Battle + "slotsParent/BattleSlot 1/Button\"");
			Assert.True(ControllerHelper.touchClicker.IsUnitSlotSelectedByDoubleClick());
			// Polls for up to 300 one-second waits; the asserts that follow do their own checking.
			Until(game, () => GVar.Instance.battleController.currentBattleState == BattleController.BattleState.Ended);
			// Gives the end window time to appear and fill its labels.
			game.Run("wait 6");

			// Of five buildings the HQ counts a quarter and the other four share the rest; the mission's loot lies in the HQ.
			Base.Core.Base enemy = GVar.Instance.enemyBase;
			bool hqDestroyed = enemy.GetHQ().GetBuildingState() == BuildingBase.BuildingState.Destroyed;
			int othersDestroyed = enemy.baseBuildings.Count(b => b.buildingType != BuildingType.HQ && b.GetBuildingState() == BuildingBase.BuildingState.Destroyed);
			// Worked example: HQ plus two other buildings destroyed gives (0.25 + 2 * 0.1875) *
			// 100 = 62.5, and the int cast truncates that to 62. Everything destroyed gives 100.
			int percent = (int)(((hqDestroyed ? 0.25f : 0f) + othersDestroyed * 0.75f / 4) * 100);
			// Thresholds 100, 70 and 40: 62 gives one star, 70 gives two.
			int stars = percent >= 100 ? 3 : percent >= 70 ? 2 : percent >= 40 ? 1 : 0;
			int coins = hqDestroyed ? 500 : 0;
			string end = game.Screen(End);
			Assert.Contains("totalDamageLabel: Total damage " + percent + "%", end);
			Assert.Contains("coinsStolenLabel: +" + coins, end);
			Assert.Contains("suppliesStolenLabel: +" + (hqDestroyed ? 400 : 0), end);
			for (int i = 1; i <= 3; i++)
			{
				// Each earned star is a FullBullet object that is active for every index up to the
				// star count.
				Assert.Equal(i <= stars, Player.Find(End + "FullBullet " + i).activeSelf);
			}

			game.Run(Continue, "wait 3");
			Assert.Equal(SceneHelper.ownBaseScene, Application.loadedLevelName);
			SinglePlayerCampaign campaign = GVar.Instance.user.singlePlayerCampaigns[0];
			Assert.Equal(stars, campaign.missions[0].stars);
			Assert.Equal(coins, campaign.missions[0].stolenCoins);
			// The second mission unlocks only when more than half was destroyed, so exactly 50
			// leaves it locked.
			Assert.Equal(percent > 50, campaign.missions[1].unlocked);
			// The home balance is 750 plus the loot, capped at 1000. With the HQ's 500 taken that
			// is 1000, not 1250.
			Assert.Equal(Math.Min(750 + coins, 1000), GVar.Instance.user.coins);
			// The deployed troops are spent, so slot 1 comes home empty.
			Assert.Equal(UnitBase.UnitType.NONE, GVar.Instance.playerBase.GetUnitTypeInSlot(1));
		}
	}

	[Fact]
	public void ABattleCardDroppedOnAMapCellLeavesItsSlotStrikesThereAndIsSpentAtHome()
	{
		using (Game game = LocalGame())
		{
			Troops(1, 6);
			// Adds a card slot holding an artillery strike; the drop command below names it by its
			// slot number 1.
			GVar.Instance.playerBase.addCardSlot(BattleCardBase.CardType.ArtilleryStrike);
			game.Run("click UIRoot/GUIController/battleButton", "wait 1", "click " + FindMatch + "campaignMissionButton", "wait 1",
				"click " + FindMatch + "singlePlayerMapItem/Mission 1/AttackButton", "wait 3");
			Assert.Contains(Battle + "enemyNameLabel: Dawn", game.Screen());
			BuildingBase tower = GVar.Instance.enemyBase.baseBuildings.First(b => b.buildingType == BuildingType.SniperTower);
			BuildingBase hq = GVar.Instance.enemyBase.GetHQ();

			// The artillery strike on the tower (cells 26..29, 16..19) harms it and not the HQ ten cells away.
			game.Run("send TouchClicker DropBattleCardAtCell \"1 27,17\"", "wait 1");
			// The dropped card's slot button is hidden for the rest of the battle.
			Assert.False(Player.Find(Battle + "slotsParent/CardSlot 1/Button").activeSelf);
			Assert.True(tower.battleStats.health < tower.battleStats.maxHealth);
			Assert.Equal(hq.battleStats.maxHealth, hq.battleStats.health);

			// Ending the battle by hand after the strike returns home with the card already used
			// up.
			game.Run("click \"" + Battle + "Button - End battle\"", "wait 3");
			Assert.Equal(SceneHelper.ownBaseScene, Application.loadedLevelName);
			Assert.Equal(BattleCardBase.CardType.NONE, GVar.Instance.playerBase.GetBattleCardTypeInSlot(1));
		}
	}

	[Fact]
	public void ABattleEndsWhenNoTroopsAreLeftWhenItsTimeRunsOutOrWhenEveryBuildingIsDestroyed()
	{
		// Needs the server, because the random opponent is another account's base.
		using (Game game = new Game())
		{
			DefenderAndAttacker(game);

			// The planning's 45 seconds (of the server's time) over, the battle starts by itself; a lone rifleman by the sniper tower falls to it.
			Troops(1, 1);
			// Slot 1 has one rifleman; 141 moves time forward by 45 seconds at a time until
			// Planning is over.
			BattleController battle = RandomBattle(game);
			TimePasses(game, TimeSpan.FromSeconds(45), () => battle.currentBattleState != BattleController.BattleState.Planning);
			Assert.Equal(BattleController.BattleState.Started, battle.currentBattleState);
			// Cell 30,15 is next to the sniper tower placed at 28,18 in DefenderAndAttacker.
			game.Run("send TouchClicker TouchMapCell 30,15");
			Until(game, () => battle.currentBattleState == BattleController.BattleState.Ended);
			game.Run("wait 3");
			Assert.Equal(BattleController.BattleState.Ended, battle.currentBattleState);
			Assert.Contains("battleEndWindowLabel: Defeat", game.Screen(End));
			game.Run(Continue, "wait 3");

			// Troops far from every building: the battle lasts until its three minutes (of the server's time) are over.
			Troops(1, 10);
			// The controller this call returns is ignored; the asserts keep using the one from the
			// first battle.
			RandomBattle(game);
			// Cell 3,3 is far from the vault at 26,40 and the tower at 28,18, so no building is
			// attacked.
			game.Run("send TouchClicker TouchMapCell 3,3", "wait 5");
			Assert.Equal(BattleController.BattleState.Started, battle.currentBattleState);
			TimePasses(game, TimeSpan.FromMinutes(3), () => battle.currentBattleState == BattleController.BattleState.Ended);
			Assert.Equal(BattleController.BattleState.Ended, battle.currentBattleState);
			// Nothing was destroyed before the time ran out.
			Assert.Equal(0f, battle.buildingsDestroyedPercentage);
			game.Run(Continue, "wait 3");

			Troops(1, 20);
			Troops(2, 20);
			RandomBattle(game);
			// DeployUnitSlotAtCell takes "slot x,y": slot 2 lands at 30,47 near the vault, while
			// slot 1 lands by the tower.
			game.Run("send TouchClicker TouchMapCell 30,15", "send TouchClicker DeployUnitSlotAtCell \"2 30,47\"");
			Until(game, () => battle.currentBattleState == BattleController.BattleState.Ended);
			Assert.Equal(BattleController.BattleState.Ended, battle.currentBattleState);
			// 1f is every building destroyed; 168 checks each building as well.
			Assert.Equal(1f, battle.buildingsDestroyedPercentage);
			// The end time is still after the current timestamp, so the battle ended on
			// destruction, not on its time limit.
			Assert.True(battle.GetBattleEndTime() > GVar.Instance.timestamp);
			Assert.True(GVar.Instance.enemyBase.baseBuildings.All(b => b.GetBuildingState() == BuildingBase.BuildingState.Destroyed));
		}
	}

	[Fact]
	public void TheRandomOpponentAndAVisitShowAnotherAccountsBaseWithTheNextEnemyAndTheWayHomeAtHand()
	{
		using (Game game = new Game())
		{
			string[] defender = DefenderAndAttacker(game);
			Troops(1, 10);
			BattleController battle = RandomBattle(game);
			// The server's log shows it matched the attacker (user 2) with the defender (user 1).
			Assert.True(game.ServerLogged("enemy for user 2: user 1"));
			// The defender's HQ gives up to 1 000 of its coins, the vault a fifth of the 1 000 it holds.
			Assert.Contains(Battle + "enemyCoinLabel: 1 200", game.Screen());
			Assert.Contains(Battle + "enemySupplyLabel: 750", game.Screen());
			// Each search costs 50 coins: 700 here and 650 after the next enemy. This fits the
			// last test, where 20 coins leave 30 missing.
			Assert.Equal(700, GVar.Instance.user.coins);

			game.Run("click " + Battle + "nextEnemyButton", "wait 3");
			Assert.True(game.ServerLogged("NextEnemy"));
			Assert.Equal(BattleController.BattleState.Planning, battle.currentBattleState);
			Assert.Equal(650, GVar.Instance.user.coins);

			game.Run("click " + Battle + "Button - End battle", "wait 3");
			Assert.Equal(SceneHelper.ownBaseScene, Application.loadedLevelName);
			// Ending during Planning deploys nothing, so all ten riflemen come back.
			Assert.Equal(10, GVar.Instance.playerBase.UnitAmountInSlot(1));

			// A visit (as the chat's player menu starts one) shows the visited player's base; its Home button leads back.
			InGameGUIController gui = ControllerHelper.inGameGUIController;
			// The defender's id string is parsed as the long the visit loader takes, and the delay
			// is zero.
			gui.StartCoroutine(gui.LoadVisitLevelAfterDelay(0f, long.Parse(defender[0])));
			game.Run("wait 2");
			Assert.Equal(SceneHelper.visitScene, Application.loadedLevelName);
			Assert.Same(GVar.Instance.enemyBase, ControllerHelper.buildingController.GetShownBase());
			// The defender's vault instance exists in the visited scene.
			Assert.NotNull(Player.Find("Vault103"));
			game.Run("click UIRoot/GUIController/visitOtherHud/Button - Home", "wait 3");
			Assert.Equal(SceneHelper.ownBaseScene, Application.loadedLevelName);
			Assert.Same(GVar.Instance.playerBase, ControllerHelper.buildingController.GetShownBase());
		}
	}

	[Fact]
	public void AWarStartedOnTheServersConsoleReachesBothAlliancesItsAttackScoresAndItsEndGivesTheRewards()
	{
		using (Game game = new Game())
		{
			string[] defender = DefenderAndAttacker(game);
			// Read after DefenderAndAttacker, so the prefs hold the attacker's ids.
			string[] attacker = { PlayerPrefs.GetString(PlayerPrefsKeys.userId), PlayerPrefs.GetString(PlayerPrefsKeys.additionalId) };
			Troops(1, 20);
			Troops(2, 20);
			game.Run("click UIRoot/GUIController/battleButton", "wait 1", "click " + FindMatch + "allianceAttackButton", "wait 1");
			Assert.Equal(InGameGUIController.InGameGUIState.Alliance, ControllerHelper.inGameGUIController.GetCurrentState());
			// The attacker founds Raiders; alliance id 1 is expected, since it is the first
			// alliance created on this server.
			NetClient.SendCreateAllianceCommand("Raiders", 1, 1);
			game.Until(() => GVar.Instance.user.allianceId == 1);
			// Disconnects so the defender can sign in on the same client.
			NetClient.Disconnect();

			// The defender asks to join Keepers and leaves; its leader accepts him while he is away, so his saved game predates his alliance.
			using (NetworkTests.OtherPlayer leader = new NetworkTests.OtherPlayer("Kim"))
			{
				leader.Send(new Packet { type = PacketType.CreateAlliance, text = "Keepers", banner = 2, frame = 2 });
				// The second alliance created gets id 2.
				Assert.Equal(2, leader.Next(PacketType.AllianceChanged).info.allianceId);
				SignIn(game, defender);
				// Sent while signed in as the defender; it is followed at once by a disconnect.
				NetClient.SendAllianceAction(2, 1, GVar.Instance.timestamp);
				NetClient.Disconnect();
				// The leader's command names the defender's id and runs while the defender is
				// offline.
				leader.Command("AllianceAction", defender[0] + ",3,0");

				// The Keepers' leader, online, hears of the war at once; the attacker at its next start.
				game.ServerConsole("war 1 2 0.25");
				leader.Next(PacketType.WarStarted);
			}
			// The attacker's new sign-in brings the war to its client, which then shows the war
			// screen.
			SignIn(game, attacker);
			User user = GVar.Instance.user;
			// Game.Until waits in real time (up to about three seconds), because the server's
			// answers arrive on their own timing.
			game.Until(() => user.allianceWarId == 1 && Player.Find(WarNews).activeSelf);
			Assert.Contains(WarNews + "/Label - Title: WAR HAS STARTED!", game.Screen(WarNews));
			Assert.Contains("Alliance 0/Label - Name: Raiders", game.Screen(WarNews));
			Assert.Contains("Alliance 1/Label - Name: Keepers", game.Screen(WarNews));
			// The game attacks until five minutes before the war's end, so its clock goes back five.
			game.Run("click \"" + WarNews + "/Button - OK\"", "wait 1", "click UIRoot/GUIController/battleButton", "wait 1");
			GVar.Instance.timestamp = GVar.Instance.timestamp.AddMinutes(-5);
			game.Run("click " + FindMatch + "allianceAttackButton", "wait 3");
			Assert.Equal(SceneHelper.warBattleScene, Application.loadedLevelName);
			Assert.True(game.ServerLogged("enemy for user 2: user 1"));
			// A war battle shows no coin loot.
			Assert.Contains(Battle + "enemyCoinLabel: 0", game.Screen());

			BattleController battle = GVar.Instance.battleController;
			// The same two-slot, two-side deployment as the destruction test, so every building
			// falls.
			game.Run("send TouchClicker TouchMapCell 30,15", "send TouchClicker DeployUnitSlotAtCell \"2 30,47\"");
			Until(game, () => battle.currentBattleState == BattleController.BattleState.Ended);
			game.Run("wait 6");
			// Three war bullets give back three quarters of the 800 supplies the troops cost, as far as the storage holds them.
			Assert.Contains("warBulletsLabel: +3", game.Screen(End));
			Assert.Contains("warSteelLabel: +250", game.Screen(End));
			Assert.Contains("Position 1/Label - warscore: 3", game.Screen(End));
			// Starting the war attack cost the same 50 coins as a random search.
			Assert.Equal(700, user.coins);
			Assert.True(game.ServerLogged("war 1: 3 bullets for user 2"));

			// The war's end: the league's first reward, all of it the attacker's share, claimed on the war screen.
			game.Run(Continue, "wait 3");
			// The server ends the war in real time, so this sleeps 100 ms per frame, for up to 300
			// rounds (about 30 s), until allianceWarId falls to zero.
			for (int i = 0; i < 300 && user.allianceWarId > 0; i++)
			{
				System.Threading.Thread.Sleep(100);
				game.Run("wait 0.1");
			}
			game.Run("wait 1");
			Assert.Contains(WarNews + "/Label - Title: WAR IS OVER!", game.Screen(WarNews));
			Assert.Contains("Alliance 0/Label - Score: 3", game.Screen(WarNews));
			Assert.Contains("Label - Info: War bonus: 300[medals] 3 000[alliance]", game.Screen(WarNews));
			// The reward is claimed from the alliance war panel, which is reached through the War
			// button on the news window.
			game.Run("click \"" + WarNews + "/Button - War\"", "wait 1", "click \"UIRoot/Panel - AllianceWar/Button - Claim\"", "wait 1");
			Assert.Equal(600, user.medals);
			Assert.True(game.ServerLogged("ClaimWarRewards"));
		}
	}

	[Fact]
	public void TheDefenderWatchesTheReplayOfTheAttackOnItsBase()
	{
		using (Game game = new Game())
		{
			string[] defender = DefenderAndAttacker(game);
			Troops(1, 4);
			BattleController battle = RandomBattle(game);
			// Four riflemen land next to the vault at 26,40.
			game.Run("send TouchClicker TouchMapCell 30,47");
			Until(game, () => battle.currentBattleState == BattleController.BattleState.Ended);
			// Read before Continue, so it can be compared with the log entry and the replay.
			float destroyed = battle.buildingsDestroyedPercentage;
			game.Run("wait 3", Continue, "wait 3");

			// The defender has lost what the attacker took and, past 40 % destroyed, has an eight-hour shield.
			SignIn(game, defender);
			User user = GVar.Instance.user;
			Assert.True(user.coins < 2000);
			// The defender's coins drop by exactly the coinsStolen of the newest battle log entry.
			Assert.Equal(2000 - user.battleLog.Last().coinsStolen, user.coins);
			// The 7.9 hour margin allows for time passing during the run while still proving an
			// eight-hour shield.
			Assert.True(user.shieldEndTime > GVar.Instance.timestamp.AddHours(7.9));
			game.Run("click UIRoot/GUIController/logsButton", "wait 1");
			string entry = "UIRoot/Panel - AttackDefenceLog/Entries/Entry 0/";
			// The log shows the percentage truncated to an int, as the cast does here.
			Assert.Contains(entry + "Label - Result: " + (int)(destroyed * 100) + "%", game.Screen());

			game.Run("click \"" + entry + "Button - Replay\"", "wait 3");
			Assert.Equal(SceneHelper.replayScene, Application.loadedLevelName);
			// The replay spawns the same four units that attacked.
			Assert.Equal(4, ControllerHelper.peopleController.unitList.Count);
			Assert.True(ControllerHelper.replay.IsPlayerActive());
			Until(game, () => !ControllerHelper.replay.IsPlayerActive());
			// Once playback stops, the replay reproduces the recorded destruction exactly.
			Assert.Equal(destroyed, GVar.Instance.battleController.buildingsDestroyedPercentage);

			game.Run("click \"UIRoot/Panel - Replay/Button - Exit\"", "wait 3");
			Assert.Equal(SceneHelper.ownBaseScene, Application.loadedLevelName);
		}
	}

	[Fact]
	public void TheReserveTakesTheDefenceUnitChosenForItWhenItsLevelHoldsThatUnit()
	{
		using (Game game = LocalGame())
		{
			// A reserve of level 2 (the shop sells it from HQ level 2 on): five riflemen or two grenadiers, missile troopers from level 3.
			Base.Core.Base playerBase = GVar.Instance.playerBase;
			// Placed and levelled directly, not bought; the touch at 13,13 falls on the reserve at
			// 12,12.
			playerBase.AddBuildingImmediately(BuildingType.Reserve);
			playerBase.SetLatestBuildingPos(new Vector2i(12, 12));
			Reserve reserve = (Reserve)playerBase.GetLatestAddedBuilding();
			reserve.level = 2;
			// The context menu's second button opens the defence unit selection.
			game.Run("wait 1", "send TouchClicker TouchMapCell 13,13", "wait 1", "click \"UIRoot/GUIController/ContextMenu/Button - Context 2\"", "wait 1");
			string screen = game.Screen(Defence);
			Assert.Contains("selectUnitLabel: Selected unit: [66e666]RIFLEMAN", screen);
			Assert.Contains("UnitSelection 1/ArrowClipper/Amount: 5", screen);
			Assert.Contains("UnitSelection 2/ArrowClipper/Amount: 2", screen);
			// At level 2 the third choice shows no amount, because the level does not hold it.
			Assert.DoesNotContain("UnitSelection 3/ArrowClipper/Amount", screen);

			game.Run("click \"" + Defence + "UnitSelection 3/Button\"", "wait 1");
			// Choosing the locked unit keeps Rifleman and raises a notification naming the level
			// needed.
			Assert.Equal(UnitBase.UnitType.Rifleman, reserve.unitType);
			Assert.Contains("Notification SelectDefence: Requires Reserve level 3", game.Screen("UIRoot/GUIController/notificationParent"));

			game.Run("click \"" + Defence + "UnitSelection 2/Button\"", "wait 1");
			Assert.Equal(UnitBase.UnitType.Grenadier, reserve.unitType);
			Assert.Contains("selectUnitLabel: Selected unit: [66e666]GRENADIER", game.Screen(Defence));
			Assert.True(Player.Find(Defence + "UnitSelection 2/ArrowClipper/SelectedArrow").activeSelf);
			Assert.False(Player.Find(Defence + "UnitSelection 1/ArrowClipper/SelectedArrow").activeSelf);
		}
	}

	[Fact]
	public void ABuiltReservesBubbleAsksForItsDefenceUnitUntilItsScreenIsOpened()
	{
		using (Game game = LocalGame())
		{
			// The HQ and the last level-up level are both set to 2, so the shop offers the
			// reserve.
			GVar.Instance.playerBase.GetHQ().level = 2;
			GVar.Instance.user.lastHqLevelUpLevel = 2;
			game.Run("click UIRoot/GUIController/shopButton", "wait 1", "click " + Shop + "tabletCategoriesScroll/UIGrid/Category 2/Bot/Select 4", "wait 1",
				"click " + Shop + "Scroll - Tablet items/UIGrid/Shop 02/Bot/front/Buy 15", "wait 1", "send TouchClicker TouchMapCell 14,14", Ok, "wait 1");
			BuildingBase reserve = GVar.Instance.playerBase.GetLatestAddedBuilding();
			Assert.Equal(BuildingType.Reserve, reserve.buildingType);
			string bubble = "UIRoot/BuildingSprites/Building bubble " + reserve.id;
			// Setting the completion time to now makes the reserve finish building on the next
			// frame, which shows its bubble.
			reserve.buildingCompletedTime = GVar.Instance.timestamp;
			game.Run("wait 1");
			Assert.Contains("BuildingText: Pick a defender!", game.Screen(bubble));

			game.Run("send TouchClicker TouchMapCell 13,13", "wait 1", "click \"UIRoot/GUIController/ContextMenu/Button - Context 2\"", "wait 1",
				"click \"" + Defence + "Button - Close\"", "wait 1", "send TouchClicker TouchMapCell 40,40", "wait 1");
			// An empty result means nothing is shown under the bubble's path.
			Assert.Equal(string.Empty, game.Screen(bubble));
		}
	}

	[Fact]
	public void TheRandomOpponentSearchWantsItsPriceAndWithNoOtherPlayerFindsNoneAndCostsNothing()
	{
		using (Game game = new Game())
		{
			// A single new account on the server, so no other player exists to be found.
			SignIn(game, null);
			GVar.Instance.user.tutorial.tutorialStatus = TutorialStatus.Finished;
			Application.LoadLevel(SceneHelper.ownBaseScene);
			Troops(1, 5);
			GVar.Instance.user.coins = 20;
			game.Run("wait 1", "click UIRoot/GUIController/battleButton", "wait 1", "click " + FindMatch + "randomOpponentButton", "wait 3");
			Assert.Equal(SceneHelper.ownBaseScene, Application.loadedLevelName);
			// 20 coins against a 50-coin search leaves 30 missing, so the scene stays home and a
			// popup offers medals.
			Assert.Contains("bodyTextLabel: You need 30 more coins. Buy them with medals?", game.Screen(Popup));

			GVar.Instance.user.coins = 750;
			game.Run("click " + Popup + "Button - Close", "wait 1", "click " + FindMatch + "randomOpponentButton", "wait 3");
			Assert.True(game.ServerLogged("enemy for user 1: none found"));
			Assert.Contains("topicTextLabel: NO ENEMIES FOUND", game.Screen(Popup));
			game.Run("click " + Popup + "buttonTextLabel", "wait 3");
			Assert.Equal(SceneHelper.ownBaseScene, Application.loadedLevelName);
			// With no opponent found, the 750 coins stay untouched.
			Assert.Equal(750, GVar.Instance.user.coins);
		}
	}

	/// <summary>The developer scene's new local game without the tutorial, at the player's base.</summary>
	private static Game LocalGame()
	{
		// Runs without a server; the "gui" command presses the developer scene's button for a new
		// local game.
		Game game = new Game(withServer: false);
		game.Start("Main");
		game.Run("gui New local dev game", "wait 3");
		return game;
	}

	/// <summary>A slot of trained riflemen, as the barracks leave them (the price paid).</summary>
	private static void Troops(int slot, int amount)
	{
		// Amount is cast to byte, so it must stay within 0..255.
		GVar.Instance.playerBase.addUnitSlot(slot, UnitBase.UnitType.Rifleman, (byte)amount, 100);
		// trainPrice is amount times the per-rifleman training cost; the war test's supply refund
		// is based on it.
		GVar.Instance.playerBase.unitSlots[slot - 1].trainPrice = amount * GVar.Instance.GetUnitTrainingCost(UnitBase.UnitType.Rifleman).amount;
	}

	/// <summary>
	/// Unlike Game.Until, this does not assert: after 300 one-second waits it just returns, and
	/// callers check the state themselves.
	/// </summary>
	private static void Until(Game game, Func<bool> condition)
	{
		for (int i = 0; i < 300 && !condition(); i++)
		{
			game.Run("wait 1");
		}
	}

	/// <summary>The server's time moves on (again, should an answer of the server have set it back) until the condition holds.</summary>
	private static void TimePasses(Game game, TimeSpan time, Func<bool> condition)
	{
		// Makes at most five jumps. A 45-second phase normally ends after one jump, and a second
		// jump covers a server answer that reset the timestamp.
		for (int i = 0; i < 5 && !condition(); i++)
		{
			GVar.Instance.timestamp = GVar.Instance.timestamp.Add(time);
			game.Run("wait 0.1");
		}
	}

	/// <summary>The find-match screen's random opponent: the battle scene in its planning.</summary>
	private static BattleController RandomBattle(Game game)
	{
		game.Run("click UIRoot/GUIController/battleButton", "wait 1", "click " + FindMatch + "randomOpponentButton", "wait 3");
		// Fails here if the search did not load the battle scene, for example when no opponent or
		// too few coins.
		Assert.Equal(SceneHelper.battleScene, Application.loadedLevelName);
		return GVar.Instance.battleController;
	}

	/// <summary>
	/// Two accounts on the test's server, both past the tutorial: the defender, whose base (a vault holding 1 000 of its
	/// 2 000 coins and a sniper tower beside the starting buildings) the server keeps, then the attacker, signed in at
	/// its base. Returns the defender's ids.
	/// </summary>
	private static string[] DefenderAndAttacker(Game game)
	{
		SignIn(game, null);
		Base.Core.Base defence = GVar.Instance.playerBase;
		// The vault at 26,40 and the tower at 28,18 are the targets the battle tests touch beside.
		defence.AddBuildingImmediately(BuildingType.Vault);
		defence.SetLatestBuildingPos(new Vector2i(26, 40));
		defence.AddBuildingImmediately(BuildingType.SniperTower);
		defence.SetLatestBuildingPos(new Vector2i(28, 18));
		GVar.Instance.user.coins = 2000;
		GVar.Instance.user.tutorial.tutorialStatus = TutorialStatus.Finished;
		// The defender's ids are captured before disconnecting, because the next SignIn deletes
		// all prefs.
		string[] defender = { PlayerPrefs.GetString(PlayerPrefsKeys.userId), PlayerPrefs.GetString(PlayerPrefsKeys.additionalId) };
		NetClient.Disconnect();
		// With null ids this creates a second, new account: the attacker.
		SignIn(game, null);
		GVar.Instance.user.tutorial.tutorialStatus = TutorialStatus.Finished;
		// Loads the base scene directly, without the tutorial.
		Application.LoadLevel(SceneHelper.ownBaseScene);
		game.Run("wait 1");
		return defender;
	}

	/// <summary>A new start of the game at the login scene, signed in as a new account or as the one with these ids.</summary>
	private static void SignIn(Game game, string[] ids)
	{
		// Clears every pref, so only the given ids (if any) remain for the login.
		PlayerPrefs.DeleteAll();
		if (ids != null)
		{
			PlayerPrefs.SetString(PlayerPrefsKeys.userId, ids[0]);
			PlayerPrefs.SetString(PlayerPrefsKeys.additionalId, ids[1]);
		}
		PlayerPrefs.Save();
		// Resets the player, network client and globals so the new login starts from scratch.
		Player.Reset();
		NetClient.Reset();
		GVar.Clean();
		PaySDK.canUcLogin = true;
		PaySDK.canGotoLoading = false;
		PaySDK.userID = -1;
		game.Start("Login");
		// Waits five seconds after the click for the login and loading to finish.
		game.Run("wait 1", "click UIRoot/LoginLogic/Button - Login", "wait 5");
	}
}
