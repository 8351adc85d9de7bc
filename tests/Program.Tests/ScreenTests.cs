/*
 * Drives a headless run of the game through its own UI with scripted click, key, type, send and
 * wait commands, then checks the GUI controller's state, panel visibility, screen text, the
 * player's resources and the plugin log. Each test opens a Game, which the using block disposes,
 * and most start the developer scene's local game with no server. Flows reach a purchase popup or
 * a context menu and then confirm it with a shared popup click command. Some tests save the game
 * and start the Main scene again, so that what the load step does to the save can be checked.
 */
using Base;
using UnityEngine.Headless;
using Xunit;
using State = InGameGUIController.InGameGUIState;

public class ScreenTests
{
	/// <summary>The developer scene's new game without the tutorial: the base at the basic HUD.</summary>
	private static InGameGUIController StartDevGame(Game game)
	{
		// Loads the Main scene first, because the menu entry that the next command clicks exists
		// only there.
		game.Start("Main");
		// Selects the menu entry by its label. The three-second wait lets the base and the HUD
		// finish loading before the controller is read.
		game.Run("gui New local dev game", "wait 3");
		return ControllerHelper.inGameGUIController;
	}

	/// <summary>
	/// Checks the named panel under UIRoot and fails if the path does not resolve. It tests
	/// activeSelf, so it reports the panel's own switch and ignores whether its parents are active.
	/// </summary>
	private static bool Shown(string panel)
	{
		return Player.Find("UIRoot/Panel - " + panel).activeSelf;
	}

	[Fact]
	public void EachHudButtonOpensItsScreenAndItsCloseGoesBackToBasic()
	{
		using (Game game = new Game(withServer: false))
		{
			InGameGUIController gui = StartDevGame(game);
			// Each row holds four values: the HUD button under GUIController, the controller state
			// expected after the click, as a string, the panel suffix after "Panel - ", and that
			// panel's close button. The chat row expects Basic because its panel opens while the
			// controller stays in the basic state.
			string[][] buttons =
			{
				new[] { "shopButton", "Shop", "Shop", "Button - X" },
				new[] { "bagButton", "BagMenu", "Bag", "Button - Close" },
				new[] { "settingsButton", "Settings", "Settings", "Button - Close" },
				new[] { "logsButton", "BattleLog", "AttackDefenceLog", "Button - Close" },
				new[] { "leaderBoardButton", "TopList", "TopList", "Button - Close" },
				new[] { "dailyTasksButton", "MissionsCombine", "MissionsCombine", "Button - Close" },
				new[] { "eventButton", "EventMenu", "Event", "Button - Close" },
				new[] { "vipButton", "MothCardSell", "DlgMonthCard", "Button - Close" },
				new[] { "allianceParent", "Alliance", "Alliance", "Button - Close" },
				new[] { "battleRankParent", "RankTimer", "RankTimer", "Button - Close" },
				new[] { "chatButton", "Basic", "Chat", "Button - Close" },
			};
			// The walk starts from Basic, and each row returns to it, so one failing close also
			// breaks every row after it.
			Assert.Equal(State.Basic, gui.GetCurrentState());
			foreach (string[] button in buttons)
			{
				game.Run("click UIRoot/GUIController/" + button[0], "wait 0.5");
				Assert.Equal(button[1], gui.GetCurrentState().ToString());
				Assert.True(Shown(button[2]), button[2]);
				// A non-empty screen dump shows that the panel drew content, which an active but
				// empty panel would not.
				Assert.NotEmpty(game.Screen("UIRoot/Panel - " + button[2]));

				// The path is quoted because panel and button names contain spaces. A one-second
				// wait gives the close time to finish before the state is read.
				game.Run("click \"UIRoot/Panel - " + button[2] + "/" + button[3] + "\"", "wait 1");
				Assert.Equal(State.Basic, gui.GetCurrentState());
				Assert.False(Shown(button[2]), button[2]);
			}

			// The editor button toggles, so a second click on the same button has to bring the
			// state back to Basic.
			game.Run("click UIRoot/GUIController/editorButton", "wait 0.5");
			Assert.Equal(State.Editor, gui.GetCurrentState());
			game.Run("click UIRoot/GUIController/editorButton", "wait 0.5");
			Assert.Equal(State.Basic, gui.GetCurrentState());
		}
	}

	private const string Shop = "UIRoot/Panel - Shop/";
	/// <summary>
	/// Shop cards sit in this grid, and a card is reached as
	/// "&lt;card&gt;/&lt;Top|Bot&gt;/front/&lt;buy button&gt;".
	/// </summary>
	private const string Cards = Shop + "Scroll - Tablet items/UIGrid/";
	private const string Popup = "UIRoot/Panel - FinishWithMedalsPopup/";
	private const string Notices = "UIRoot/GUIController/notificationParent";
	/// <summary>
	/// Clicks the label of the shared popup's button. Every purchase and confirmation popup in
	/// these tests is accepted with this command.
	/// </summary>
	private const string PopupOk = "click \"" + Popup + "buttonTextLabel\"";

	private static void OpenShop(Game game, string category)
	{
		// Opens the shop, then the category cell named by the argument, for example "2/Top/Select
		// 3". The half-second waits let each panel open before the next click.
		game.Run("click UIRoot/GUIController/shopButton", "wait 0.5", "click \"" + Shop + "tabletCategoriesScroll/UIGrid/Category " + category + "\"", "wait 0.5");
	}

	[Fact]
	public void TheBackKeyGoesBackOrClosesTheOpenScreenAndInTheHudTogglesTheExitConfirmation()
	{
		using (Game game = new Game(withServer: false))
		{
			InGameGUIController gui = StartDevGame(game);
			const string exit = "UIRoot/Panel - Exit Confirmation";
			// Opens a category inside the shop, so the first Escape has a sub-screen to back out
			// of.
			OpenShop(game, "2/Top/Select 3");
			game.Run("key Escape", "wait 0.5");
			// The first Escape only backs up to the shop's top level, which the topic label shows.
			// The shop itself stays open.
			Assert.Contains("shopTopic: Shop", game.Screen(Shop));
			// The second Escape closes the shop. Settings is then opened and closed with Escape
			// alone.
			game.Run("key Escape", "wait 0.5", "click UIRoot/GUIController/settingsButton", "wait 0.5", "key Escape", "wait 0.5");
			Assert.Equal(State.Basic, gui.GetCurrentState());
			Assert.False(Shown("Shop") || Shown("Settings"));
			// Escape after the battle button must open neither the medals popup nor the exit
			// confirmation.
			game.Run("click UIRoot/GUIController/battleButton", "wait 0.5", "key Escape", "wait 0.5");
			Assert.False(gui.IsFinishWithMedalsVisible() || Player.Find(exit).activeSelf);

			// Only from the plain HUD does Escape open the exit confirmation.
			game.Run("key Escape", "wait 0.5");
			Assert.Contains("Label - Body: Do you really want to leave the game?", game.Screen(exit));
			// Cancel closes the dialog. Escape then opens it again and a second Escape closes it,
			// which shows that Escape toggles it.
			game.Run("click \"" + exit + "/Button - Cancel\"", "wait 0.5", "key Escape", "wait 0.5", "key Escape", "wait 0.5");
			Assert.False(Player.Find(exit).activeSelf);
			// The Claim button on the confirmation is the one that leaves the game.
			game.Run("key Escape", "wait 0.5", "click \"" + exit + "/Button - Claim\"");
			Assert.True(Player.Quitting);
			// Quitting ends with this analytics plugin call as the last entry in the log.
			Assert.Equal("TalkingDataGA.OnEnd", PluginLog.entries[PluginLog.entries.Count - 1]);
		}
	}

	[Fact]
	public void TheShopSellsADecorationFromItsXpLevelOnAndBuysTheMissingCoinsWithMedals()
	{
		using (Game game = new Game(withServer: false))
		{
			StartDevGame(game);
			User user = GVar.Instance.user;
			// Gives exactly the XP needed for level 2, and the LevelUp panel that appears must be
			// dismissed before the shop can take clicks.
			user.GiveXp(GVar.Instance.GetExperienceLevelAmount(2));
			game.Run("wait 0.5", "click \"UIRoot/Panel - LevelUp/Button - OK\"", "wait 0.5");
			OpenShop(game, "3/Top/Select 5");
			// This card needs a higher XP level, so the buy is refused with a notice and the
			// controller stays in Shop.
			game.Run("click \"" + Cards + "Shop 02/Top/front/Buy 55\"");
			Assert.Contains("Notification ShopSubMenu: Your XP level is too low for this.", game.Screen(Notices));
			Assert.Equal(State.Shop, ControllerHelper.inGameGUIController.GetCurrentState());

			// This card is affordable by XP but not by coins. It is placed at cell 20,20 and
			// confirmed, which brings up the medals popup in place of building it.
			game.Run("wait 0.5", "click \"" + Cards + "Shop 02/Bot/front/Buy 64\"", "wait 0.5", "send TouchClicker TouchMapCell 20,20",
				"click \"UIRoot/BuildingSprites/OkAndCancel/Button - OK\"", "wait 0.5");
			// Until the missing coins are paid, no torch exists.
			Assert.Equal(0, GVar.Instance.playerBase.CountBuildingsOfType(Base.BuildingType.DecorationTorch));
			Assert.Contains("You need 250 more coins.", game.Screen(Popup));
			Assert.Contains("buttonTextLabel/Label: 3[medals]", game.Screen(Popup));

			// Accepting pays the 250 missing coins with 3 medals. The torch is built, every coin
			// is spent, and medals go from 300 to 297.
			game.Run(PopupOk, "wait 0.5");
			Assert.Equal(1, GVar.Instance.playerBase.CountBuildingsOfType(Base.BuildingType.DecorationTorch));
			Assert.Equal(0, user.coins);
			Assert.Equal(297, user.medals);
		}
	}

	[Fact]
	public void AnHqUpgradeAndAnXpLevelPutWhatTheyOpenOnTheShopsNewBuildingsBadge()
	{
		using (Game game = new Game(withServer: false))
		{
			StartDevGame(game);
			User user = GVar.Instance.user;
			BuildingBase hq = GVar.Instance.playerBase.GetHQ();
			// Tops up the coins by exactly the upgrade cost, so Upgrade returns Ok with nothing
			// left over.
			user.coins += hq.GetUpgradeCost().amount;
			Assert.Equal(ActionResult.Ok, hq.Upgrade());
			// Sets the completion time to now, so the next update finishes the upgrade and shows
			// the LevelUp panel.
			hq.upgradeCompletedTime = GVar.Instance.timestamp;
			game.Run("wait 0.5");
			Assert.Contains("New buildings available: 5", game.Screen("UIRoot/Panel - LevelUp"));
			game.Run("click \"UIRoot/Panel - LevelUp/Button - OK\"", "wait 0.5");
			UILabel badge = Player.Find("UIRoot/GUIController/newBuildingsBadgeNumber").GetComponent<UILabel>();
			// The badge carries the five buildings that the HQ level opened.
			Assert.Equal("5", badge.text);

			// Reaching XP level 3 raises the badge from 5 to 31 rather than resetting it.
			user.GiveXp(GVar.Instance.GetExperienceLevelAmount(3));
			game.Run("wait 0.5");
			Assert.Equal("31", badge.text);
		}
	}

	[Fact]
	public void TheShopBuysCoinsAndAShieldWithMedalsAndRefusesPastTheStorageAndTheCooldown()
	{
		using (Game game = new Game(withServer: false))
		{
			StartDevGame(game);
			User user = GVar.Instance.user;
			OpenShop(game, "1/Top/Select 1");
			// Coins start at 750 and medals at 300. This card offers 100 coins for 1 medal, giving
			// 850 coins and 299 medals.
			game.Run("click \"" + Cards + "Shop 15 16/Top/front/Buy 15\"", "wait 0.5");
			Assert.Contains("bodyTextLabel: Spend 1 medals for 100 coins?", game.Screen(Popup));
			game.Run(PopupOk);
			Assert.Equal(850, user.coins);
			Assert.Equal(299, user.medals);
			Assert.Contains("Notification ShopSubMenu: You got 100 coins!", game.Screen(Notices));

			// Buys the bottom card and confirms it, which reaches 1000 coins for 2 more medals,
			// then tries the 100-coin card again.
			game.Run("wait 0.5", "click \"" + Cards + "Shop 15 16/Bot/front/Buy 17\"", "wait 0.5", PopupOk, "wait 0.5",
				"click \"" + Cards + "Shop 15 16/Top/front/Buy 15\"", "wait 0.5");
			// At 1000 coins the third purchase is refused, and neither coins nor medals change.
			Assert.Equal(1000, user.coins);
			Assert.Equal(297, user.medals);
			// The earlier success notice is gone by now, so only the storage refusal remains as a
			// shop notice line.
			Assert.Single(game.Screen(Notices).Split('\n'), line => line.Contains("Notification ShopSubMenu: "));
			Assert.Contains("Notification ShopSubMenu: Not enough storage space!", game.Screen(Notices));
			Assert.False(Shown("FinishWithMedalsPopup"));
			// Notices disappear after about two seconds.
			game.Run("wait 2");
			Assert.Empty(game.Screen(Notices));

			// The back button returns to the category list, from which the shield card in category
			// 3 is opened.
			game.Run("click \"" + Shop + "backButton\"", "wait 0.5", "click \"" + Shop + "tabletCategoriesScroll/UIGrid/Category 3/Bot/Select 6\"", "wait 0.5",
				"click \"" + Cards + "Shop 02 03/Bot/front/Buy 3\"", "wait 0.5");
			Assert.Contains("bodyTextLabel: Spend 100 medals for a shield that protects your base for 1 days?", game.Screen(Popup));
			game.Run(PopupOk, "wait 0.5");
			Assert.Equal(197, user.medals);
			// The shield ends a day after now. The lower bound of 23.9 hours leaves room for game
			// time that passes during the waits.
			Assert.InRange(user.shieldEndTime - GVar.Instance.timestamp, System.TimeSpan.FromHours(23.9), System.TimeSpan.FromDays(1));
			Assert.Contains("Notification ShopSubMenu: Your base is shielded for 1 days!", game.Screen(Notices));

			// A second shield purchase brings up no popup and spends no medals, which is the
			// cooldown named in the test.
			game.Run("click \"" + Cards + "Shop 02 03/Bot/front/Buy 3\"", "wait 0.5");
			Assert.False(Shown("FinishWithMedalsPopup"));
			Assert.Equal(197, user.medals);
		}
	}

	[Fact]
	public void TooFewMedalsOfferTheSmallestMedalPackThatCoversWhatIsMissing()
	{
		using (Game game = new Game(withServer: false))
		{
			StartDevGame(game);
			PluginLog.entries.Clear();
			// The shield costs 100 medals. With 39 medals, 61 are missing, more than the 60-medal
			// pack holds, so the 330-medal pack is offered.
			GVar.Instance.user.medals = 39;
			OpenShop(game, "3/Bot/Select 6");
			game.Run("click \"" + Cards + "Shop 02 03/Bot/front/Buy 3\"", "wait 0.5");
			Assert.Contains("bodyTextLabel: For 30.00 you get 330[medals]. Visit the shop?", game.Screen(Popup));

			// With 40 medals exactly 60 are missing, so the smallest pack, 60 medals for 6.00, is
			// enough.
			GVar.Instance.user.medals = 40;
			game.Run("click \"" + Cards + "Shop 02 03/Bot/front/Buy 3\"", "wait 0.5");
			Assert.Contains("bodyTextLabel: For 6.00 you get 60[medals]. Visit the shop?", game.Screen(Popup));
			// Accepting goes to the billing plugin with the Medal1 product, as the log shows.
			game.Run(PopupOk, "wait 0.5");
			Assert.Contains("PaySDK.Pay Medal1", PluginLog.entries);
		}
	}

	[Fact]
	public void AMedalPackTheBillingAnswersUnpaidAddsNoMedalsAndEndsTheWait()
	{
		using (Game game = new Game(withServer: false))
		{
			StartDevGame(game);
			PluginLog.entries.Clear();
			OpenShop(game, "1/Top/Select 1");
			game.Run("click \"" + Cards + "Shop 03 04/Top/front/Buy 3\"", "wait 0.5");

			// With no server, billing answers the Medal1 payment as unpaid. Medals stay at 300 and
			// neither the purchase flag nor the network wait is left set.
			Assert.Contains("PaySDK.Pay Medal1", PluginLog.entries);
			Assert.Equal(300, GVar.Instance.user.medals);
			Assert.False(IAPAgent.IsPurchaseHappening());
			Assert.False(NetClient.waitingForInAppPurchase);
			// The HUD medal label still reads 300 after the failed payment.
			Assert.Contains("UIRoot/GUIController/medalLabel: 300", game.Screen());
		}
	}

	[Fact]
	public void APaidMedalPackGoesToTheGameServerWhichHasNoStoreToValidateItWith()
	{
		using (Game game = new Game())
		{
			StartDevGame(game);
			// Makes the test billing report success, so the purchase goes on to the game server.
			PaySDK.testPurchasesSucceed = true;
			OpenShop(game, "1/Top/Select 1");
			game.Run("click \"" + Cards + "Shop 03 04/Top/front/Buy 3\"", "wait 0.5");

			Assert.True(game.ServerLogged("(Medal1): not validated"));
			// Waits until the purchase flag clears, because the server answers asynchronously.
			game.Until(() => !IAPAgent.IsPurchaseHappening());
			// The server could not validate the purchase, so no medals were added.
			Assert.Equal(300, GVar.Instance.user.medals);
		}
	}

	private const string MonthCard = "UIRoot/Panel - DlgMonthCard/";

	[Fact]
	public void TheMonthCardsPurchaseIsAnsweredUnpaidAndItsDailyRewardIsClaimedOncePerDay()
	{
		using (Game game = new Game(withServer: false))
		{
			StartDevGame(game);
			User user = GVar.Instance.user;
			PluginLog.entries.Clear();
			// Opens the VIP panel and presses buy. The unpaid answer leaves VIP inactive and no
			// purchase pending.
			game.Run("click UIRoot/GUIController/vipButton", "wait 0.5", "click \"" + MonthCard + "Btn_Buy\"", "wait 0.5");
			Assert.Contains("PaySDK.Pay vip", PluginLog.entries);
			Assert.False(user.avalableVip());
			Assert.False(IAPAgent.IsPurchaseHappening());
			Assert.Contains("labelVipTime: VIP for 30 days", game.Screen(MonthCard));
			Assert.Contains("VIP/Label_1: Coins, steel, build speed-ups and gold and steel boosts every day", game.Screen(MonthCard));

			// Grants VIP directly, so the reward button can be tested without billing.
			user.BuyVip();
			game.Run("wait 0.5");
			Assert.Contains("Btn_Reward_Right/Label: Claim today's reward", game.Screen(MonthCard));
			// Clicks claim twice, and only the first adds items: 12 five-minute build speed-ups
			// and one 2k-coin item.
			game.Run("click \"" + MonthCard + "Btn_Reward_Right\"", "wait 0.5", "click \"" + MonthCard + "Btn_Reward_Right\"", "wait 0.5");
			Assert.Equal(12, user.GetBagItemAmount(BagManager.BagItemType.BuildSpeed_5m));
			Assert.Equal(1, user.GetBagItemAmount(BagManager.BagItemType.Res_Coins_2k));
			Assert.Contains("Btn_Reward_Right/Label: Claimed today", game.Screen(MonthCard));

			// Moves the last claim back a day, so reopening the panel allows a new claim and the
			// speed-ups double to 24.
			user.timeMonthCardRecent = GVar.Instance.timestamp.AddDays(-1);
			game.Run("click \"" + MonthCard + "Button - Close\"", "wait 0.5", "click UIRoot/GUIController/vipButton", "wait 0.5",
				"click \"" + MonthCard + "Btn_Reward_Right\"", "wait 0.5");
			Assert.Equal(24, user.GetBagItemAmount(BagManager.BagItemType.BuildSpeed_5m));
		}
	}

	private const string Bag = "UIRoot/Panel - Bag/";
	private const string SpItem = "UIRoot/Panel - SpItem/";
	private const string Context = "UIRoot/GUIController/ContextMenu/Button - Context ";

	[Fact]
	public void TheBagUsesCoinItemsUpToWhatTheStorageHolds()
	{
		using (Game game = new Game(withServer: false))
		{
			StartDevGame(game);
			User user = GVar.Instance.user;
			user.addBagItem(BagManager.BagItemType.Res_Coins_2k, 3);
			// Selects the first slot, which holds the three 2k-coin items, and opens its use
			// dialog.
			game.Run("click UIRoot/GUIController/bagButton", "wait 0.5", "click \"" + Bag + "Item_0\"", "click \"" + Bag + "btnUseItem\"", "wait 0.5");
			Assert.Contains("Item_0/amount: x3", game.Screen(Bag));
			Assert.Contains("curItemName: 2000 Coins", game.Screen(Bag));
			// The dialog starts at 1 of the 3 items, and the warning object is shown for this use.
			Assert.Contains("ItemNumText: [ffd940]1 / 3", game.Screen(Bag));
			Assert.True(Player.Find(Bag + "warningObj").activeSelf);

			game.Run("click \"" + Bag + "dlg_useItem/Button - Use\"", "wait 0.5");
			// Using one item adds 2000 coins to the 750 held, giving 2750. Two items remain, and
			// the dialog closes.
			Assert.Equal(2750, user.coins);
			Assert.Equal(2, user.GetBagItemAmount(BagManager.BagItemType.Res_Coins_2k));
			Assert.Contains("curItemAmount: Owned: 2", game.Screen(Bag));
			Assert.Contains("Item_0/amount: x2", game.Screen(Bag));
			Assert.False(Player.Find(Bag + "dlg_useItem").activeSelf);

			// The only item of the second page used up, the bag goes back to the one page left.
			for (int type = 0; type < 7; type++)
			{
				// Adds one item each of types 0 to 6 and a supplies item, which together with the
				// coins make enough slots to need a second page.
				user.addBagItem((BagManager.BagItemType)type, 1);
			}
			user.addBagItem(BagManager.BagItemType.Res_Supplies_2k, 1);
			// The bag is closed and reopened so it builds its pages from the new items. The item
			// on page 2 is then used.
			game.Run("click \"" + Bag + "Button - Close\"", "wait 0.5", "click UIRoot/GUIController/bagButton", "wait 0.5", "click \"" + Bag + "btnNextpage\"", "click \"" + Bag + "Item_0\"",
				"click \"" + Bag + "btnUseItem\"", "wait 0.5", "click \"" + Bag + "dlg_useItem/Button - Use\"", "wait 0.5");
			// After the only item on page 2 is used, one page is left and the coin stack on it
			// still shows x2.
			Assert.Contains("PageText: 1 / 1", game.Screen(Bag));
			Assert.Contains("Item_0/amount: x2", game.Screen(Bag));
		}
	}

	/// <summary>Buys a gold mine in the shop and places it at 20,20; the touch then selects it.</summary>
	private static BuildingBase BuildGoldMine(Game game)
	{
		OpenShop(game, "2/Top/Select 3");
		// The first touch on 20,20 is the placement, which OK confirms. The second touch, after
		// the building exists, selects it and shows the context menu.
		game.Run("click \"" + Cards + "Shop 01/Top/front/Buy 1\"", "wait 0.5", "send TouchClicker TouchMapCell 20,20",
			"click \"UIRoot/BuildingSprites/OkAndCancel/Button - OK\"", "wait 0.5", "send TouchClicker TouchMapCell 20,20", "wait 0.5");
		// Returns the building that the touch clicker selected last, which the context-menu tests
		// act on.
		return ControllerHelper.touchClicker.GetLastClickedBuilding();
	}

	[Fact]
	public void TheSpeedUpPopupFinishesABuildingWithABagItem()
	{
		using (Game game = new Game(withServer: false))
		{
			StartDevGame(game);
			InGameGUIController gui = ControllerHelper.inGameGUIController;
			// A single build speed-up item is given, so after it is used the count can be checked
			// at zero.
			GVar.Instance.user.addBagItem(BagManager.BagItemType.BuildSpeed_5m, 1);
			BuildingBase mine = BuildGoldMine(game);
			Assert.True(mine.IsBuildingUnderWork());

			// Context button 2 on a building under construction opens the speed-up item screen in
			// the SpItemUse state.
			game.Run("click \"" + Context + "2\"", "wait 0.5");
			Assert.Equal(State.SpItemUse, gui.GetCurrentState());
			Assert.Contains("TabText: Speed up building", game.Screen(SpItem));
			Assert.Contains("item_1/amount: x1", game.Screen(SpItem));

			// Uses the bag item in slot item_1. The build finishes, no medals are spent and the
			// controller returns to Basic.
			game.Run("click \"" + SpItem + "item_1\"", "click \"" + SpItem + "BtnUseItem\"", "wait 0.5");
			Assert.False(mine.IsBuildingUnderWork());
			Assert.Equal(0, GVar.Instance.user.GetBagItemAmount(BagManager.BagItemType.BuildSpeed_5m));
			Assert.Equal(300, GVar.Instance.user.medals);
			Assert.Equal(State.Basic, gui.GetCurrentState());
		}
	}

	[Fact]
	public void TheContextMenusCancelFinishNowBoostAndUpgradeReachTheBaseThroughThePopup()
	{
		using (Game game = new Game(withServer: false))
		{
			StartDevGame(game);
			User user = GVar.Instance.user;
			BuildingBase mine = BuildGoldMine(game);
			// Supplies read 600 after the gold mine is bought.
			Assert.Equal(600, user.supplies);
			game.Run("click \"" + Context + "3\"", "wait 0.5");
			// Context button 3 cancels the build. The refund is half the cost, 600 + 75 = 675, so
			// the mine cost 150 supplies.
			Assert.Contains("Stop building it? You get back 50% of the cost.", game.Screen(Popup));
			game.Run(PopupOk, "wait 0.5");
			Assert.Equal(0, GVar.Instance.playerBase.CountBuildingsOfType(Base.BuildingType.OilWell));
			Assert.Equal(675, user.supplies);

			mine = BuildGoldMine(game);
			// A second mine costs another 150 supplies, leaving 525. Slot item_0 on the speed-up
			// screen is the medal option, and here finishing costs 1 medal.
			game.Run("click \"" + Context + "2\"", "wait 0.5", "click \"" + SpItem + "item_0\"", "click \"" + SpItem + "BtnUseItem\"", "wait 0.5");
			Assert.Contains("Finish building the Gold Mine now for 1 medals?", game.Screen(Popup));
			game.Run(PopupOk, "wait 0.5");
			Assert.False(mine.IsBuildingUnderWork());
			Assert.Equal(299, user.medals);

			// Context button 4 opens the boost screen. Paying with item_0 and accepting leads to a
			// second popup for the 50 alliance tokens that are missing.
			game.Run("click \"" + Context + "4\"", "wait 0.5", "click \"" + SpItem + "item_0\"", "click \"" + SpItem + "BtnUseItem\"", "wait 0.5",
				PopupOk, "wait 0.5");
			Assert.Contains("You need 50 more alliance tokens.", game.Screen(Popup));
			// Accepting the token popup starts the boost. Medals fall from 299 to 294 over these
			// two popups, and alliance money stays 0.
			game.Run(PopupOk, "wait 0.5");
			Assert.True(mine.boostCompletedTime > GVar.Instance.timestamp);
			Assert.Equal(294, user.medals);
			Assert.Equal(0, user.allianceMoney);

			// On a finished building, context button 3 opens the upgrade panel, which shows a
			// price of 450 steel.
			game.Run("click \"" + Context + "3\"", "wait 0.5");
			Assert.Contains("Label - Price: 450[steel]", game.Screen("UIRoot/Panel - BuildingUpgrade"));
			game.Run("click \"UIRoot/Panel - BuildingUpgrade/Button - Upgrade\"", "wait 0.5");
			Assert.True(mine.IsUpgradeUnderWork());
			// The upgrade spends 450 of the 525 supplies, leaving 75, so the steel price is taken
			// from user.supplies.
			Assert.Equal(75, user.supplies);
			// Finishing the upgrade with the medal option costs 1 more medal and brings the mine
			// to level 2.
			game.Run("click \"" + Context + "2\"", "wait 0.5", "click \"" + SpItem + "item_0\"", "click \"" + SpItem + "BtnUseItem\"", "wait 0.5",
				PopupOk, "wait 0.5");
			Assert.Equal(2, mine.level);
			Assert.Equal(293, user.medals);
		}
	}

	private const string Missions = "UIRoot/Panel - MissionsCombine/";

	[Fact]
	public void TheMissionsScreenFromTheHudSwitchesItsTabsKeepsTheLastAndItsTabsLeadToTheirScreens()
	{
		using (Game game = new Game(withServer: false))
		{
			InGameGUIController gui = StartDevGame(game);
			game.Run("click UIRoot/GUIController/dailyTasksButton", "wait 0.5");
			Assert.Equal(State.MissionsCombine, gui.GetCurrentState());
			Assert.Contains("Button - Tab1/TabText: Daily Missions", game.Screen(Missions));
			Assert.True(Player.Find(Missions + "DailyMissionsParent").activeSelf);
			Assert.False(Player.Find(Missions + "AchievementMissionsParent").activeSelf);

			// Tab 3 hides the daily section and shows the achievements section.
			game.Run("click \"" + Missions + "Button - Tab3\"", "wait 0.5");
			Assert.False(Player.Find(Missions + "DailyMissionsParent").activeSelf);
			Assert.True(Player.Find(Missions + "AchievementMissionsParent").activeSelf);
			game.Run("click \"" + Missions + "Button - Close\"", "wait 0.5");
			Assert.Equal(State.Basic, gui.GetCurrentState());

			// On reopening, the panel keeps the last tab, achievements, rather than going back to
			// daily.
			game.Run("click UIRoot/GUIController/dailyTasksButton", "wait 0.5");
			Assert.True(Player.Find(Missions + "AchievementMissionsParent").activeSelf);
			Assert.False(Player.Find(Missions + "DailyMissionsParent").activeSelf);
			// The Open button in a section leaves the combined panel for that section's own screen
			// and state.
			game.Run("click \"" + Missions + "AchievementMissionsParent/Button - Open\"", "wait 0.5");
			Assert.Equal(State.Achievements, gui.GetCurrentState());
			Assert.False(Shown("MissionsCombine"));
		}
	}

	[Fact]
	public void TheDailyMissionsScreenClaimsCompletedTasksThenTheRewardAndLeadsToTheAchievements()
	{
		using (Game game = new Game(withServer: false))
		{
			InGameGUIController gui = StartDevGame(game);
			User user = GVar.Instance.user;
			const string daily = "UIRoot/Panel - DailyTasks/";
			game.Run("click UIRoot/GUIController/dailyTasksButton", "wait 0.5", "click \"" + Missions + "DailyMissionsParent/Button - Open\"", "wait 0.5");
			Assert.Equal(State.DailyTasks, gui.GetCurrentState());
			Assert.Equal(3, user.currentDailyMissionTasks.Count);
			// A counter of 0 marks the task as done: after a wait its claim button shows, while
			// task 1's stays hidden.
			user.currentDailyMissionTasks[0].counter = 0;
			game.Run("wait 1");
			Assert.True(Player.Find(daily + "Tasks/Task 0/Button - Claim").activeSelf);
			Assert.False(Player.Find(daily + "Tasks/Task 1/Button - Claim").activeSelf);
			// ClaimAll stays hidden while any task is still open.
			Assert.False(Player.Find(daily + "Button - ClaimAll").activeSelf);

			game.Run("click \"" + daily + "Tasks/Task 0/Button - Claim\"", "wait 0.5");
			Assert.True(user.currentDailyMissionTasks[0].isClaimed);
			Assert.Contains("Task 0/Label - Claimed: Claimed", game.Screen(daily));
			Assert.False(Player.Find(daily + "Button - ClaimAll").activeSelf);
			// Task 1 is not done yet, so clicking its claim does nothing.
			game.Run("click \"" + daily + "Tasks/Task 1/Button - Claim\"", "wait 0.5");
			Assert.False(user.currentDailyMissionTasks[1].isClaimed);

			user.currentDailyMissionTasks[1].counter = 0;
			user.currentDailyMissionTasks[2].counter = 0;
			// Once all three are claimed, ClaimAll gives the reward, moves the missions into
			// CooldownOn and hides the tasks behind a countdown.
			game.Run("wait 1", "click \"" + daily + "Tasks/Task 1/Button - Claim\"", "wait 0.5", "click \"" + daily + "Tasks/Task 2/Button - Claim\"", "wait 0.5",
				"click \"" + daily + "Button - ClaimAll\"");
			Assert.Contains("Notification DailyTasksSubMenu: All daily missions done! Reward: ", game.Screen(Notices));
			Assert.Equal(DailyMissionsState.CooldownOn, user.currentDailyMissionState);
			game.Run("wait 0.5");
			Assert.Contains("Label - Time: Next missions in ", game.Screen(daily));
			Assert.False(Player.Find(daily + "Tasks/Task 0").activeSelf);

			// From daily tasks the Achievements button switches state, and the achievements screen
			// has its own button back.
			game.Run("click \"" + daily + "Button - Achievements\"", "wait 0.5");
			Assert.Equal(State.Achievements, gui.GetCurrentState());
			Assert.Contains("Achievements/Achievement 0/Label - Level: Level ", game.Screen("UIRoot/Panel - Achievements"));
			game.Run("click \"UIRoot/Panel - Achievements/Button - DailyTasks\"", "wait 0.5");
			Assert.Equal(State.DailyTasks, gui.GetCurrentState());
		}
	}

	private const string Settings = "UIRoot/Panel - Settings/";

	[Fact]
	public void TheSettingsSwitchSoundAndMusicRefuseAWrongRedeemCodeShowTheCreditsAndChangeTheLanguage()
	{
		using (Game game = new Game(withServer: false))
		{
			InGameGUIController gui = StartDevGame(game);
			PluginLog.entries.Clear();
			// Mutes sounds and then music. The stored music volume is read with a default of 1, so
			// a 0 proves that it was written.
			game.Run("click UIRoot/GUIController/settingsButton", "wait 0.5", "click \"" + Settings + "soundsMuteButton\"", "wait 0.5",
				"click \"" + Settings + "musicMuteButton\"", "wait 0.5");
			Assert.Equal(0f, GVar.Instance.sfxVolume);
			Assert.Equal(0f, GVar.Instance.musicVolume);
			Assert.Equal(0f, UnityEngine.PlayerPrefs.GetFloat(PlayerPrefsKeys.musicVolume, 1f));
			Assert.Contains("soundsMuteButton/Label: Muted", game.Screen(Settings));
			// A second press unmutes sounds, back to full volume.
			game.Run("click \"" + Settings + "soundsMuteButton\"", "wait 0.5");
			Assert.Equal(1f, GVar.Instance.sfxVolume);
			Assert.Contains("soundsMuteButton/Label: On", game.Screen(Settings));

			// A typed code is sent through the plugin with the number 7 and the code. With no
			// server it is rejected, and medals stay at 300.
			game.Run("type \"" + Settings + "defaultView/ChangeCodeBg/Input\" ABC123", "click \"" + Settings + "defaultView/Button - ChangeCode\"", "wait 0.5");
			Assert.Contains("PaySDK.sendMsgToSvr 7 ABC123", PluginLog.entries);
			Assert.Contains("topicTextLabel: CODE NOT VALID", game.Screen(Popup));
			Assert.Equal(300, GVar.Instance.user.medals);
			game.Run(PopupOk, "wait 0.5");

			// Credits opens from settings and closes back to the Settings state, not to Basic.
			game.Run("click \"" + Settings + "Button - Credits\"", "wait 0.5");
			Assert.Equal(State.Credits, gui.GetCurrentState());
			Assert.Contains("Label - Title: CREDITS", game.Screen("UIRoot/Panel - Credits"));
			game.Run("click \"UIRoot/Panel - Credits/Button - Close\"", "wait 0.5");
			Assert.Equal(State.Settings, gui.GetCurrentState());

			try
			{
				// Flag 1 asks for German. Accepting switches the language and reloads the main
				// menu scene.
				game.Run("click \"" + Settings + "Button - Language\"", "wait 0.5", "click \"" + Settings + "Languages/Flag 1\"", "wait 0.5");
				Assert.Contains("flagSection/Label: Deutsch", game.Screen(Popup));
				game.Run(PopupOk, "wait 2");
				Assert.Equal(LocalizationLanguages.German, TextManager.currentLanguage);
				Assert.Equal("MainMenuNew", UnityEngine.Application.loadedLevelName);
			}
			finally
			{
				// Loads English again even when an assert fails, because the current language is
				// static and would stay German.
				TextManager.LoadLanguage(LocalizationLanguages.English);
			}
		}
	}

	[Fact]
	public void TheAttackLogDialogListsTheUnseenDefencesAtTheStartAndItsOkMarksThemSeen()
	{
		using (Game game = new Game(withServer: false))
		{
			StartDevGame(game);
			User user = GVar.Instance.user;
			System.DateTime now = GVar.Instance.timestamp;
			// This defence is already marked seen, so the dialog must leave it out.
			user.battleLog.Add(new BattleLogEntry { attackTime = now.AddHours(-3), attackerName = "Old Raid", defenderId = user.userID, rankDelta = 5, isCheckedInMessageLog = true });
			user.battleLog.Add(new BattleLogEntry { attackTime = now.AddHours(-2), attackerName = "Rex", defenderId = user.userID, rankDelta = 12, coinsStolen = 300 });
			user.battleLog.Add(new BattleLogEntry { attackTime = now.AddHours(-1), attackerName = "Max", defenderId = user.userID, rankDelta = -4 });
			// Saves the three entries, so they are read back when the game loads.
			GVar.Instance.saveSystem.Save(false);

			game.Start("Main");
			game.Run("gui Continue local game", "wait 3");
			const string dialog = "UIRoot/Panel - MessageDialog";
			string screen = game.Screen(dialog);
			Assert.Contains("topicTextLabel: Your base was attacked!", screen);
			// Lists newest first and shows each rank change with its sign flipped: a delta of -4
			// reads +4 and 12 reads -12. Carriage returns are removed so the pattern can match
			// across lines.
			Assert.Matches("Label - Attacker: Max\\n.*Label - Attack timestamp: 1h ago\\n.*Label - Rank change: \\+4\\n.*Label - Attacker: Rex\\n.*2h ago\\n.*Label - Rank change: -12", screen.Replace("\r", string.Empty));
			Assert.DoesNotContain("Old Raid", screen);
			// The total covers only the unseen entries: -12 + 4 = -8. The badge counts those same
			// two.
			Assert.Contains("totalRankChangeLabel: -8", screen);
			Assert.Equal("2", Player.Find("UIRoot/GUIController/logBadgeNumber").GetComponent<UILabel>().text);

			// OK marks every entry as seen and clears the badge text.
			game.Run("click \"" + dialog + "/Button - OK\"", "wait 0.5");
			Assert.False(Shown("MessageDialog"));
			Assert.All(GVar.Instance.user.battleLog, entry => Assert.True(entry.isCheckedInMessageLog));
			Assert.Equal(string.Empty, Player.Find("UIRoot/GUIController/logBadgeNumber").GetComponent<UILabel>().text);

			game.Run("click UIRoot/GUIController/logsButton", "wait 0.5");
			// The log screen lists newest first, so Max comes before Rex and Rex's entry shows his
			// 300 stolen coins.
			Assert.Contains("Entries/Entry 0/Label - Name: Max", game.Screen("UIRoot/Panel - AttackDefenceLog"));
			Assert.Contains("Entries/Entry 1/Label - Loot: 300[coins]", game.Screen("UIRoot/Panel - AttackDefenceLog"));
		}
	}

	[Fact]
	public void TheBattleLogKeepsTheLatestTenAttacksAndTenDefencesWhenTheGameStarts()
	{
		using (Game game = new Game(withServer: false))
		{
			StartDevGame(game);
			User user = GVar.Instance.user;
			// Adds 12 defences and 12 attacks, alternating, so each kind goes over the ten that
			// are kept.
			for (int i = 0; i < 12; i++)
			{
				user.battleLog.Add(new BattleLogEntry { attackerName = "Raid " + i, defenderId = user.userID, attackerId = 50, isCheckedInMessageLog = true });
				user.battleLog.Add(new BattleLogEntry { defenderName = "Target " + i, attackerId = user.userID, defenderId = 50 });
			}
			GVar.Instance.saveSystem.Save(false);

			game.Start("Main");
			game.Run("gui Continue local game", "wait 3");
			// After loading, 20 entries remain: entries 0 and 1 of each kind are dropped, and the
			// rest keep their order, starting with Raid 2 and Target 2.
			Assert.Equal(20, GVar.Instance.user.battleLog.Count);
			Assert.Equal("Raid 2", GVar.Instance.user.battleLog[0].attackerName);
			Assert.Equal("Target 2", GVar.Instance.user.battleLog[1].defenderName);
		}
	}
}
