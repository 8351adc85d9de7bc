/*
 * Checks text handling: localized lookups, NGUI colour tags, number and time formats, word and
 * chat filters, scene choice, and the screens, statistics events and tips a started game produces.
 * Game-based tests start Main without a server, mostly through StartDevGame, and use PlaceGoldMine
 * and IdleTimeRunsOut for repeated steps. Tests that change static state such as the language,
 * TaskManager.mCurStep or Console.Error restore it in a finally block. Event checks read
 * PluginLog.entries only from a count taken before the action.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

public class TextTests
{
	private const string shop = "UIRoot/Panel - Shop/";
	private const string taskGuide = "UIRoot/UICamera/Anchor/Panel - Lowest layer/BotLeft/Button - TaskGuide/guide/info";

	[Fact]
	public void TextManagerFindsAKeyFallsBackToEnglishAndShowsAMissingKeyAsItself()
	{
		using (Game game = new Game(withServer: false))
		{
			Assert.Equal("Gold Mine", TextManager.GetText("BUILDING_NAME_OilWell"));
			Assert.Equal("Max: ", TextManager.GetText("MAX_COLON"));
			// An unknown key comes back unchanged rather than empty, so a missing text shows on
			// screen as its own key.
			Assert.Equal("NO_SUCH_KEY", TextManager.GetText("NO_SUCH_KEY"));
			Assert.False(TextManager.HasText("NO_SUCH_KEY"));
			Assert.False(TextManager.IsAsianLanguage());
			try
			{
				TextManager.LoadLanguage(LocalizationLanguages.Japanese);
				Assert.Equal(LocalizationLanguages.Japanese, TextManager.currentLanguage);
				Assert.True(TextManager.IsAsianLanguage());
				// Loading a language also stores its name under the language preference key, which
				// is why the finally block has to load English again.
				Assert.Equal("Japanese", PlayerPrefs.GetString(PlayerPrefsKeys.language));
				Assert.Equal("Gold Mine", TextManager.GetText("BUILDING_NAME_OilWell"));
			}
			finally
			{
				TextManager.LoadLanguage(LocalizationLanguages.English);
			}
		}
	}

	[Fact]
	public void ColourTagsAreLowerCaseHexWithoutAlphaAndTipsSwitchColourAtBrackets()
	{
		// Each channel maps 0..1 to two lower-case hex digits, so 1 gives ff, 0.2 gives 33 (51)
		// and 0 gives 00; the 0.5 alpha is dropped, leaving six digits.
		Assert.Equal("[ff3300]", ColorHelper.ColorToNguiHex(new Color(1f, 0.2f, 0f, 0.5f)));
		Assert.Equal("[333333]", ColorHelper.ColorToNguiHex(ColorHelper.tutorialTextBasic));
		// Text outside brackets gets the first colour and text inside gets the second; the
		// brackets are removed, and the result opens with the first colour.
		Assert.Equal("[333333]Build a [cc4c0d]Gold Mine[333333]!", StringHelper.TutorialAndLoadingTipColorReplace("Build a [Gold Mine]!", "[333333]", "[cc4c0d]"));
		Assert.Equal("1 234 567", StringHelper.GetSpaceToResourceAmount(1234567));
		Assert.Equal("-1 000", StringHelper.GetSpaceToResourceAmount(-1000));
		Assert.Equal("999", StringHelper.GetSpaceToResourceAmount(999));
	}

	[Fact]
	public void TimesShowTheirLargestUnitsAndClocksTheirHours()
	{
		// By default two units are shown, largest first, so 1 day 2 h 3 min 4 s gives days and
		// hours; the count argument allows a third.
		Assert.Equal("1d 2h", TimerHandler.GetStringFromTimeSpan(new TimeSpan(1, 2, 3, 4)));
		Assert.Equal("1d 2h 3m", TimerHandler.GetStringFromTimeSpan(new TimeSpan(1, 2, 3, 4), 3));
		// The second unit is hours even when they are zero, and a zero unit is left out rather
		// than replaced by minutes, so 1 day 0 h 5 min gives only 1d.
		Assert.Equal("1d", TimerHandler.GetStringFromTimeSpan(new TimeSpan(1, 0, 5, 0)));
		Assert.Equal("2h 5m", TimerHandler.GetStringFromSecondsInt(7500, 2));
		Assert.Equal("59s", TimerHandler.GetStringFromTimeSpan(TimeSpan.FromSeconds(59)));
		Assert.Equal("0s", TimerHandler.GetStringFromTimeSpan(TimeSpan.Zero));
		Assert.Equal("0s", TimerHandler.GetStringFromTimeSpan(TimeSpan.FromMinutes(-3)));
		// The colon form pads to two digits and shows hours only when there are any; days fold
		// into hours, so 1 day 1 h 0 min 9 s gives 25:00:09.
		Assert.Equal("05:03", TimerHandler.GetStringWithColonSeparationFromTimeSpan(new TimeSpan(0, 5, 3)));
		Assert.Equal("25:00:09", TimerHandler.GetStringWithColonSeparationFromTimeSpan(new TimeSpan(1, 1, 0, 9)));
		Assert.Equal("00:00", TimerHandler.GetStringWithColonSeparationFromTimeSpan(TimeSpan.FromSeconds(-1)));
	}

	[Fact]
	public void RudeWordsAreMaskedInChatAndRefusedInNames()
	{
		Assert.Equal("what the **** man", ProfanityFilter.FilterString("what the Shit man"));
		// Only whole words are masked; a longer word that begins with a listed word stays as
		// written.
		Assert.Equal("shitake and ****!", ProfanityFilter.FilterString("shitake and shit!"));
		Assert.True(ProfanityFilter.IsStringValid("Commander"));
		// Names are stricter than chat: a listed word inside a longer word is enough to refuse the
		// name, and so is a leading colour tag.
		Assert.False(ProfanityFilter.IsStringValid("BigShitter"));
		Assert.False(ProfanityFilter.IsStringValid("[ff0000]Red"));
	}

	[Fact]
	public void ChatMessagesNeedTextAShortLengthNoAddressAndNoRepeat()
	{
		// A new GUID keeps the message unique across runs, because a repeat of an earlier message
		// is refused.
		string message = "hello " + Guid.NewGuid().ToString("N");
		Assert.True(ChatStringCheck.CheckMsg(message));
		// Repeat detection ignores case and surrounding spaces, so this padded upper-case copy
		// counts as the same message.
		Assert.False(ChatStringCheck.CheckMsg(" " + message.ToUpperInvariant() + " "));
		Assert.True(ChatStringCheck.CheckMsg("another " + message));
		Assert.False(ChatStringCheck.CheckMsg("   "));
		Assert.False(ChatStringCheck.CheckMsg(new string('a', ChatStringCheck.maxMessageLength + 1)));
		Assert.True(ChatStringCheck.CheckMsg(new string('b', ChatStringCheck.maxMessageLength)));
		// Web addresses are refused whether written with www in any case or with a scheme.
		Assert.False(ChatStringCheck.CheckMsg("see WWW.example.com " + message));
		Assert.False(ChatStringCheck.CheckMsg("https://example.com " + message));
	}

	[Fact]
	public void SceneHelperPicksTheSceneEachFlagAsksFor()
	{
		using (Game game = new Game(withServer: false))
		{
			game.Start("Main");
			GVar gVar = GVar.Instance;
			Assert.Equal(SceneHelper.ownBaseScene, SceneHelper.GetNameOfNextSceneToLoad());

			// The flags are set in rising priority: each newly set flag overrides those before it,
			// ending with the war battle.
			gVar.goingToBattle = true;
			Assert.Equal(SceneHelper.battleScene, SceneHelper.GetNameOfNextSceneToLoad());
			gVar.singlePlayerBattle = true;
			Assert.Equal(SceneHelper.campaignScene, SceneHelper.GetNameOfNextSceneToLoad());
			gVar.goingToWarBattle = true;
			Assert.Equal(SceneHelper.warBattleScene, SceneHelper.GetNameOfNextSceneToLoad());

			// Going home wins and clears the other requests.
			SceneHelper.goingToReplay = true;
			gVar.returningToOwnBase = true;
			Assert.Equal(SceneHelper.ownBaseScene, SceneHelper.GetNameOfNextSceneToLoad());
			Assert.False(gVar.goingToBattle || gVar.goingToWarBattle || SceneHelper.goingToReplay);

			gVar.returningToOwnBase = false;
			SceneHelper.goingToReplay = true;
			Assert.Equal(SceneHelper.replayScene, SceneHelper.GetNameOfNextSceneToLoad());
			NetClient.visitPlayerId = 7;
			Assert.Equal(SceneHelper.visitScene, SceneHelper.GetNameOfNextSceneToLoad());
			Assert.False(SceneHelper.goingToReplay);
		}
	}

	[Fact]
	public void TheGameSceneShowsTextsNotKeys()
	{
		// Console.Error is redirected into a buffer so TextManager's missing-key messages can be
		// checked after the game is disposed; the finally block puts the real writer back.
		StringWriter log = new StringWriter();
		TextWriter error = Console.Error;
		Console.SetError(log);
		try
		{
			using (Game game = new Game(withServer: false))
			{
				game.Start("Main");
				game.Run("gui New local game", "wait 3");
				string screens = game.Screen();
				game.Run("click UIRoot", "wait 1", "click UIRoot", "wait 1", "click UIRoot", "wait 1");
				screens += game.Screen();
				StartDevGame(game);
				screens += game.Screen();
				// Categories sit two to a grid column, odd ones on top: category 3 is column
				// (3+1)/2 = 2, Top, Select 3, and category 6 is column 3, Bot.
				for (int category = 1; category <= 6; category++)
				{
					screens += game.Run("click UIRoot/GUIController/shopButton", "wait 1",
						"click " + shop + "tabletCategoriesScroll/UIGrid/Category " + (category + 1) / 2 + (category % 2 == 1 ? "/Top" : "/Bot") + "/Select " + category, "wait 1",
						"screen", "click " + shop + "Button - X", "wait 1");
				}
				// Each entry is HUD button=panel name; the part after '=' builds the path of that
				// panel's close button.
				foreach (string button in new[] { "settingsButton=Settings", "bagButton=Bag", "dailyTasksButton=MissionsCombine", "logsButton=AttackDefenceLog" })
				{
					string[] openAndClose = button.Split('=');
					screens += game.Run("click UIRoot/GUIController/" + openAndClose[0], "wait 1", "screen", "click UIRoot/Panel - " + openAndClose[1] + "/Button - Close", "wait 1");
				}

				Assert.Contains("UIRoot/GUIController/coinMaxLabel: Max: 1 000", screens);
				// A screen line starting with "! " fails the test; the added newline lets the
				// first line be checked the same way.
				Assert.DoesNotContain("\n! ", "\n" + screens);
				// A displayed value holding an upper-case word with an underscore looks like a key
				// shown as itself, which is how TextManager shows missing keys.
				Assert.DoesNotMatch(new Regex(@": .*\b[A-Z][A-Z0-9]*_[A-Z0-9_]+\b"), screens);
			}
		}
		finally
		{
			Console.SetError(error);
		}
		Assert.DoesNotContain("TextManager: no text for key", log.ToString());
	}

	[Fact]
	public void TheTaskGuideShowsTheCurrentTask()
	{
		using (Game game = new Game(withServer: false))
		{
			StartDevGame(game);
			Assert.Contains(taskGuide + ": " + TaskManager.taskList[TaskManager.taskStep.BuildOilWell_2].taskInfo, game.Screen());
			try
			{
				// Setting the step directly and waiting a second lets the HUD refresh the guide;
				// the step is static, so the finally block sets it back to 0.
				TaskManager.mCurStep = (int)TaskManager.taskStep.LevelUpBase_3;
				game.Run("wait 1");
				Assert.Contains(taskGuide + ": " + TaskManager.taskList[TaskManager.taskStep.LevelUpBase_3].taskInfo, game.Screen());
				Assert.False(TaskManager.CheckTaskIsComplete());
			}
			finally
			{
				TaskManager.mCurStep = 0;
			}
		}
	}

	[Fact]
	public void PlacingAndCancellingABuildingSendsTheirStatisticsEvents()
	{
		using (Game game = new Game(withServer: false))
		{
			StartDevGame(game);
			int from = PluginLog.entries.Count;
			PlaceGoldMine(game);
			// Tapping the placed mine, the third context button and OK cancels it; the cancel
			// event gives back 75 of the 150 paid.
			game.Run("send TouchClicker TouchMapCell 20,20", "wait 1", "click UIRoot/GUIController/ContextMenu/Button - Context 3", "wait 1",
				"click UIRoot/Panel - FinishWithMedalsPopup/okCancelParent/Button - OK", "wait 1");

			string[] events = PluginLog.entries.Skip(from).ToArray();
			Assert.Contains("PaySDK.onEvent MainID_UseRes SubID_NewBuilding  0 OilWell|Supplies|150", events);
			Assert.Contains("TDGAItem.OnUse Supplies-SubID_NewBuilding 150", events);
			Assert.Contains("PaySDK.onEvent MainID_GetRes SubID_CancelBuild  0 OilWell|Supplies|75", events);
		}
	}

	[Fact]
	public void TheFirstStartAtHomeOfADaySendsTheDailyReportOnce()
	{
		using (Game game = new Game(withServer: false))
		{
			int from = PluginLog.entries.Count;
			StartDevGame(game);
			game.Start("Main");
			game.Run("gui Continue local game", "wait 3");

			string[] events = PluginLog.entries.Skip(from).ToArray();
			Assert.Single(events, entry => entry.StartsWith("PaySDK.onEvent MainID_LoginCount "));
			Assert.Contains("PaySDK.onEvent MainID_BuildingState HQ  0 1", events);
			// The date of the last report is kept in PlayerPrefs as yyyy-MM-dd, and the second
			// start on the same day sends no further login count.
			Assert.Equal(DateTime.Now.Date.ToString("yyyy-MM-dd"), PlayerPrefs.GetString(PlayerPrefsKeys.LastLoginDate));
		}
	}

	[Fact]
	public void TheDailyReportGivesTalkingDataEveryBuildingTypeWithItsLevels()
	{
		using (Game game = new Game(withServer: false))
		{
			StartDevGame(game);
			GVar.Instance.playerBase.GetHQ().level = 2;
			int from = PluginLog.entries.Count;
			// Each building type is followed by two level figures; with the single HQ raised to
			// level 2, both of its figures read 2.
			Statistics.sendStateEveryday();
			Assert.Contains("TalkingDataGA.OnEvent MainID_BuildingState {ConstructionYard=1-1,HQ=2-2,AllianceBuilding=1-1}", PluginLog.entries.Skip(from));
		}
	}

	[Fact]
	public void TheIdleTipSuggestsTheCheapestBuildingAndItsButtonStartsIt()
	{
		using (Game game = new Game(withServer: false))
		{
			StartDevGame(game);
			IdleTimeRunsOut(game);

			string tips = game.Screen("UIRoot/Panel - NoActionTips");
			Assert.Contains("TipText0: Your engineers are free to work on a [ffcc33]Gold Mine[ffffff].", tips);
			Assert.Contains("TipText1: It costs [steel][ffcc33]150[ffffff]. Tap Build Now to do it.", tips);
			game.Run("click UIRoot/Panel - NoActionTips/NoActionTips/Button - Close", "wait 1");
			Assert.DoesNotContain("TipText0", game.Screen("UIRoot/Panel - NoActionTips"));
			IdleTimeRunsOut(game);
			// Claim starts placing the suggested building, so only the map tap and OK are needed;
			// afterwards the tip stays hidden.
			game.Run("click UIRoot/Panel - NoActionTips/NoActionTips/Button - Claim", "wait 1", "send TouchClicker TouchMapCell 20,20",
				"click UIRoot/BuildingSprites/OkAndCancel/Button - OK", "wait 1");
			Assert.Equal(1, GVar.Instance.playerBase.CountBuildingsOfType(Base.BuildingType.OilWell));
			Assert.DoesNotContain("TipText0", game.Screen("UIRoot/Panel - NoActionTips"));
		}
	}

	[Fact]
	public void WithNothingAffordableOrNoFreeEngineerNoIdleTipShows()
	{
		using (Game game = new Game(withServer: false))
		{
			StartDevGame(game);
			GVar.Instance.user.coins = 0;
			GVar.Instance.user.supplies = 0;
			IdleTimeRunsOut(game);
			Assert.Equal(InGameGUIController.InGameGUIState.Basic, ControllerHelper.inGameGUIController.GetCurrentState());

			GVar.Instance.user.coins = 750;
			GVar.Instance.user.supplies = 750;
			PlaceGoldMine(game);
			IdleTimeRunsOut(game);
			Assert.Equal(InGameGUIController.InGameGUIState.Basic, ControllerHelper.inGameGUIController.GetCurrentState());
		}
	}

	[Fact]
	public void AnInGameTipShowsAtTheStartAtHomeFromHqLevelThreeOnceADay()
	{
		using (Game game = new Game(withServer: false))
		{
			StartDevGame(game);
			Assert.Empty(GVar.Instance.user.alreadyShownInGameTips);
			GVar.Instance.playerBase.GetHQ().level = 3;
			GVar.Instance.saveSystem.Save(false);
			game.Start("Main");
			game.Run("gui Continue local game", "wait 3");
			Assert.Equal(new[] { AdditionalInGameTip.NotInAlliance }, GVar.Instance.user.alreadyShownInGameTips);
			Assert.Contains("TutorialText: Join an [cc4c0d]alliance[333333] in the Alliance Center.", game.Screen("UIRoot/Panel - TutorialGUI"));

			GVar.Instance.saveSystem.Save(false);
			game.Start("Main");
			game.Run("gui Continue local game", "wait 3");
			Assert.Single(GVar.Instance.user.alreadyShownInGameTips);
		}
	}

	[Fact]
	public void FinishingABuildingGivesXpThatTheHudShowsAsBarAndLevel()
	{
		using (Game game = new Game(withServer: false))
		{
			StartDevGame(game);
			UISprite bar = GUIHelper.GetUISpritesOfThreePartBar(ControllerHelper.inGameGUIController.experienceSliderParent)[1];
			GVar.Instance.user.xp = 95;
			game.Run("wait 1");
			// The bar's middle is 100 wide when full: level 2 begins at 100 XP, level 3 at 300.
			Assert.Equal(95, bar.width);
			Assert.Contains("UIRoot/GUIController/levelNumber: 1", game.Screen());

			PlaceGoldMine(game);
			game.Run("send TouchClicker TouchMapCell 20,20", "wait 1", "click UIRoot/GUIController/ContextMenu/Button - Context 2", "wait 1",
				"click UIRoot/Panel - SpItem/item_0", "click UIRoot/Panel - SpItem/BtnUseItem", "wait 1",
				"click UIRoot/Panel - FinishWithMedalsPopup/buttonTextLabel");

			// Finishing the mine with the item gives 10 XP, from 95 to 105, which passes the 100
			// needed for level 2.
			Assert.Equal(105, GVar.Instance.user.xp);
			Assert.Contains("UIRoot/GUIController/levelNumber: 2", game.Screen());
			// Level 2 spans 100 to 300 XP, so 5 XP into it fills 5/200 of the 100-wide middle,
			// 2.5, which shows as 2.
			Assert.Equal(2, bar.width);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<XPFlasher>());
			game.Run("wait 1");
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<XPFlasher>());
		}
	}

	[Fact]
	public void DownloadingGameDataStoresEachTableAndRestarts()
	{
		using (Game game = new Game(withServer: false))
		{
			game.Start("Main");
			game.Run("gui Download Game data\\n\\n Press this before first game!");
			// The scene does not change within one step; the loop sleeps and steps the game up to
			// 100 times, 10 s of game waits plus 2 s of sleep, until Main is left.
			for (int i = 0; i < 100 && Application.loadedLevelName == "Main"; i++)
			{
				Thread.Sleep(20);
				game.Run("wait 0.1");
			}

			Assert.Equal("MainMenuNew", Application.loadedLevelName);
			Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "CSV", "Campaigns.csv")), File.ReadAllText(CSVReader.GetDownloadPath(CSVType.Campaigns)));
			Assert.False(File.Exists(CSVReader.GetDownloadPath(CSVType.Profanity)));
		}
	}

	private static void StartDevGame(Game game)
	{
		game.Start("Main");
		game.Run("gui New local dev game", "wait 3");
	}

	private static void PlaceGoldMine(Game game)
	{
		game.Run("click UIRoot/GUIController/shopButton", "wait 1", "click " + shop + "tabletCategoriesScroll/UIGrid/Category 2/Top/Select 3", "wait 1",
			"click " + shop + "Scroll - Tablet items/UIGrid/Shop 01/Top/front/Buy 1", "wait 1", "send TouchClicker TouchMapCell 20,20",
			"click UIRoot/BuildingSprites/OkAndCancel/Button - OK", "wait 1");
	}

	/// <summary>What the HUD's idle timer does when its minute without a touch is over.</summary>
	private static void IdleTimeRunsOut(Game game)
	{
		// Sets the private flag through reflection instead of waiting out a real minute; the
		// following wait lets the HUD act on it.
		typeof(InGameGUIController).GetField("noActionTimerElapsed", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ControllerHelper.inGameGUIController, true);
		game.Run("wait 1");
	}
}
