/*
 * Runs the headless game against a local game server and checks sign-in, saved accounts, the
 * command queue, chat, alliances, donations, purchases and start-up dialogs through clicks and the
 * server's log. The game and the helpers connect to the port named by GAME_SERVER_PORT. Tests
 * point it at a free port with no listener to play a server that is down, or at a Link relay that
 * can cut the connection. OtherPlayer speaks the packet protocol directly as a second player.
 * Restarts save prefs and reset Player, NetClient and GVar before signing in again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Base;
using MyProtoBuffer;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class NetworkTests
{
	[Fact]
	public void SigningInAgainGetsBackTheBaseTheAccountLeft()
	{
		using (Game game = new Game())
		{
			SignIn(game);
			game.Run("click UIRoot", "wait 1", "click UIRoot", "wait 1", "click UIRoot", "wait 1", "click UIRoot/GUIController/shopButton", "wait 1",
				"click UIRoot/Panel - Shop/tabletCategoriesScroll/UIGrid/Category 2/Top/Select 3", "wait 1",
				"click UIRoot/Panel - Shop/Scroll - Tablet items/UIGrid/Shop 01/Top/front/Buy 1", "wait 1",
				"send TouchClicker TouchMapCell 20,20", "click UIRoot/BuildingSprites/OkAndCancel/Button - OK", "wait 6");
			// The base's buildings are kept as id, type and position strings, and the new oil well
			// must be among them.
			string[] left = Buildings();
			Assert.Contains(left, building => building.StartsWith("103 OilWell"));

			// The program ends (its prefs saved) and runs again with a fresh engine and SDK.
			PlayerPrefs.Save();
			Player.Reset();
			NetClient.Reset();
			// The server must log user 1 leaving before the second sign-in starts.
			Assert.True(game.ServerLogged("user 1 left"));
			GVar.Clean();
			PaySDK.canUcLogin = true;
			SignIn(game);

			// The second sign-in reuses the saved account: only one account is ever created, user
			// 1 logs in twice and the buildings come back at the same places.
			Assert.Single(game.ServerLog, line => line.Contains("new account"));
			Assert.Equal(2, game.ServerLog.Count(line => line.EndsWith("login of user 1")));
			Assert.Equal(left, Buildings());
		}
	}

	[Fact]
	public void AnAnnouncementGivenOnTheServersConsoleShowsAtTheNextStartAndItsGiftIsClaimedOnce()
	{
		using (Game game = new Game())
		{
			const string popup = "UIRoot/Panel - Announcement";
			// The announcement carries a 25-medal gift. It is shown at sign-in with its close
			// button hidden. Claiming it raises medals from 300 to 325 and tells the server that
			// it was seen.
			game.ServerConsole("announce 25 New season|The wars begin.");
			Assert.True(game.ServerLogged("announcement 1"));
			SignInPastTheTutorial(game);
			Assert.Contains(popup + "/Topic: NEW SEASON", game.Screen(popup));
			Assert.Contains(popup + "/MainText: The wars begin.", game.Screen(popup));
			Assert.Contains("GiftParent/Button - Claim/Label: 25 [medals]", game.Screen(popup));
			Assert.False(Player.Find(popup + "/Button - X").activeSelf);
			game.Run("click \"" + popup + "/GiftParent/Button - Claim\"", "wait 0.5");
			Assert.Equal(325, GVar.Instance.user.medals);
			Assert.True(game.ServerLogged("AnnouncementSeen"));

			// The next start shows it no more; the gift stays.
			NetClient.Disconnect();
			PlayerPrefs.Save();
			Player.Reset();
			NetClient.Reset();
			GVar.Clean();
			PaySDK.canUcLogin = true;
			SignIn(game);
			// After the restart the popup stays hidden and medals stay at 325, so the gift is
			// given once.
			game.Run("wait 1");
			Assert.False(Player.Find(popup).activeSelf);
			Assert.Equal(325, GVar.Instance.user.medals);
		}
	}

	[Fact]
	public void ALoginTapWhileTheServerIsDownCanBeTriedAgainOnceItIsUp()
	{
		using (Game game = new Game())
		{
			// The real port is kept to restore it later. Pointed at a port with no server, the
			// first login tap fails and the Login button stays available.
			string up = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			Environment.SetEnvironmentVariable("GAME_SERVER_PORT", PortWithNoServer());
			game.Start("Login");
			game.Run("wait 1", "click UIRoot/LoginLogic/Button - Login", "wait 1");
			Assert.True(Player.Find("UIRoot/LoginLogic/Button - Login").activeSelf);

			Environment.SetEnvironmentVariable("GAME_SERVER_PORT", up);
			// A second tap on the same screen logs in and runs the resource GUI's delayed start.
			game.Run("click UIRoot/LoginLogic/Button - Login", "wait 5");
			Assert.True(game.ServerLogged("login of user 1"));
			Assert.True(ControllerHelper.resourceGUI.isDelayedStartRun());
		}
	}

	[Fact]
	public void CommandsAreNumberedKeptUntilAcknowledgedAndSentAgainAfterTheConnectionDrops()
	{
		using (Game game = new Game())
		using (Link link = new Link())
		{
			SignIn(game);
			// Order numbers continue from the one last used, and each command stays in the backup
			// list until the server acknowledges it. The list emptying means both commands reached
			// the server in order.
			int first = NetClient.currentOrderNumber + 1;

			NetClient.SendCommand("InGameTipShowed", 1);
			NetClient.SendCommand("InGameTipShowed", 2);
			Assert.Equal(new[] { first, first + 1 }, NetClient.backupContainerOrderNumbers);
			game.Until(() => NetClient.backupContainerOrderNumbers.Count == 0);
			Assert.True(game.ServerLogged("#" + first + " InGameTipShowed 1"));
			Assert.True(game.ServerLogged("#" + (first + 1) + " InGameTipShowed 2"));

			// The third command is sent while the relay drops everything from the game, and then
			// the connections close. The command stays in the backup list, and after the game
			// reconnects through the relay it is sent again with the same number.
			link.Cut(() => NetClient.SendCommand("InGameTipShowed", 3));
			Assert.Equal(new[] { first + 2 }, NetClient.backupContainerOrderNumbers);
			string resent = "#" + (first + 2) + " InGameTipShowed 3";
			game.Until(() => game.ServerLog.Any(line => line.Contains(resent)) && NetClient.backupContainerOrderNumbers.Count == 0);

			List<string> log = game.ServerLog.ToList();
			// The reconnect login must be found at an index from 0 up to that of the resent
			// command, so it comes first in the log.
			Assert.InRange(log.FindIndex(line => line.EndsWith("login of user 1 (reconnect)")), 0, log.FindIndex(line => line.Contains(resent)));
			Assert.DoesNotContain(game.ServerLog, line => line.Contains("again"));
		}
	}

	[Fact]
	public void ChatLinesGoRoundTheServerToAnotherPlayerAndBackAndAReportedPlayerIsMuted()
	{
		using (Game game = new Game())
		{
			SignInPastTheTutorial(game);
			using (OtherPlayer bea = new OtherPlayer("Bea"))
			{
				// The typed line reaches Bea from the server with this player's id and text, and
				// then shows as message 1 on the game's own chat screen.
				game.Run("click UIRoot/GUIController/chatButton", "wait 1", "type \"UIRoot/Panel - Chat/Chat Input\" Hello Bea");

				ChatMessage line = bea.Next(PacketType.Chat).chat;
				Assert.Equal(GVar.Instance.userId, line.id);
				Assert.Equal("Hello Bea", line.message);
				game.Until(() => game.Screen("UIRoot/Panel - Chat").Contains("Message 00001 1/Label - Message: Hello Bea"));

				// Bea's line shows as message 2, with her name under the [ff991a] colour tag.
				bea.Send(new Packet { type = PacketType.Chat, chat = new ChatMessage("Bea", 0, string.Empty, 0, "Hi there") });
				game.Until(() => game.Screen("UIRoot/Panel - Chat").Contains("Message 00002 2/Label - Message: Hi there"));
				Assert.Contains("Message 00002 2/Label - PlayerName: [ff991a]Bea", game.Screen("UIRoot/Panel - Chat"));

				// Reporting from the message's info button asks for confirmation. The server then
				// logs the reporter's id, an empty field, Bea's id, her name and the reported
				// line.
				game.Run("wait 0.5", "click UIRoot/Panel - Chat/Message 00002 2/InfoButton", "wait 0.5", "click UIRoot/Panel - Chat/playerContextMenu/Button - Report", "wait 0.5");
				Assert.Contains("Report Bea for bad behaviour in the chat?", game.Screen("UIRoot/Panel - FinishWithMedalsPopup"));
				game.Run("click UIRoot/Panel - FinishWithMedalsPopup/okCancelParent/Button - OK", "wait 0.5");
				Assert.True(game.ServerLogged("ReportPlayer " + GVar.Instance.userId + ",," + bea.userId + ",Bea,Hi there"));

				// After the report, Bea's lines still reach the server but not the screen. The Bye
				// line is waited for so the screen has surely caught up before the check.
				bea.Send(new Packet { type = PacketType.Chat, chat = new ChatMessage("Bea", 0, string.Empty, 0, "Still here") });
				Assert.True(game.ServerLogged("Still here"));
				game.Run("type \"UIRoot/Panel - Chat/Chat Input\" Bye");
				game.Until(() => game.Screen("UIRoot/Panel - Chat").Contains("Label - Message: Bye"));
				Assert.DoesNotContain("Still here", game.Screen("UIRoot/Panel - Chat"));
			}
		}
	}

	[Fact]
	public void TheLeaderAnswersJoinRequestsAndDonatesUnitsInTheAllianceChat()
	{
		using (Game game = new Game())
		{
			SignInPastTheTutorial(game);
			// Creates the alliance with the game's own command and waits for its name in the HUD
			// before reading its id.
			NetClient.SendCreateAllianceCommand("Testers", 1, 1);
			game.Until(() => game.Screen("UIRoot/GUIController").Contains("allianceName: Testers"));
			long alliance = GVar.Instance.user.allianceId;
			using (OtherPlayer bea = new OtherPlayer("Bea"))
			using (OtherPlayer cid = new OtherPlayer("Cid"))
			{
				// Bea and Cid each send the same alliance action, which the leader's chat shows as
				// requests with Accept and Reject buttons.
				bea.Command("AllianceAction", alliance + ",1,0");
				cid.Command("AllianceAction", alliance + ",1,0");
				// Asked again before the first answer, as the timed poll and the tab do: each line shows once.
				NetClient.RequestAllianceChatMessages(alliance);
				NetClient.RequestAllianceChatMessages(alliance);
				game.Run("click UIRoot/GUIController/chatButton");
				game.Until(() => game.Screen("UIRoot/Panel - Chat").Contains("Message 00001 1/Label - PlayerName: [ff991a]Cid"));
				Assert.Contains("Message 00000 0/SeparateLine/Button - Donate/Label: Accept", game.Screen("UIRoot/Panel - Chat"));

				// Accepting message 0 brings Bea into the alliance, and rejecting message 1 leaves
				// Cid with alliance id 0. The member count then reaches 2.
				game.Run("click UIRoot/Panel - Chat/Message 00000 0/SeparateLine/Button - Donate", "wait 0.5",
					"click UIRoot/Panel - Chat/Message 00001 1/SeparateLine/Button - Reject", "wait 0.5");
				UserInfo joined = bea.Next(PacketType.AllianceChanged).info;
				Assert.Equal(alliance, joined.allianceId);
				Assert.Equal(0, cid.Next(PacketType.AllianceChanged).info.allianceId);
				game.Until(() => GVar.Instance.user.allianceMemberCount == 2);

				// The welcome line is kept by the server as alliance chat that Bea can request.
				game.Run("type \"UIRoot/Panel - Chat/Chat Input\" Welcome Bea");
				Assert.True(game.ServerLogged("Welcome Bea"));
				bea.Send(new Packet { type = PacketType.AllianceChatRequest, allianceId = alliance });
				Assert.Contains(bea.Next(PacketType.AllianceChatRequest).allianceChat, item => item.message.message == "Welcome Bea");

				// Gives the player a slot of 5 riflemen to donate. Bea's request, carrying a time
				// one hour ahead, shows as message 3 with a Donate button.
				GVar.Instance.playerBase.addUnitSlot(1, UnitBase.UnitType.Rifleman, 5, GVar.Instance.playerBase.GetHQ().id);
				bea.Command("RequestUnits", DateTime.UtcNow.AddHours(1).Ticks.ToString());
				game.Until(() => game.Screen("UIRoot/Panel - Chat").Contains("Message 00003 3/SeparateLine/Button - Donate/Label: Donate"));
				game.Run("click UIRoot/Panel - Chat/Message 00003 3/SeparateLine/Button - Donate", "wait 0.5",
					"click UIRoot/Panel - Chat/donateParent/UnitSlot 1/Button - Select", "wait 0.5", "click UIRoot/Panel - Chat/donateParent/actualDonateButton");

				// The server logs the finished donation and the slot empties. The player receives
				// the alliance money that a rifleman donation is worth.
				Assert.True(game.ServerLogged("donation of user " + GVar.Instance.userId + " (slot 1, unit " + (int)UnitBase.UnitType.Rifleman + ") to user " + bea.userId + ": done"));
				game.Until(() => GVar.Instance.playerBase.GetUnitTypeInSlot(1) == UnitBase.UnitType.NONE);
				Assert.Equal(GVar.Instance.GetDonateAllianceMoneyAmount(UnitBase.UnitType.Rifleman), GVar.Instance.user.allianceMoney);

				// The alliance panel then lists Bea as member 1 with a member count of 2.
				game.Run("click \"UIRoot/Panel - Chat/Button - Close\"", "wait 0.5", "click UIRoot/GUIController/allianceParent");
				game.Until(() => game.Screen("UIRoot/Panel - Alliance").Contains("Member 1/Label - Name: Bea"));
				Assert.Contains("InAlliance/Label - Members: Members: 2", game.Screen("UIRoot/Panel - Alliance"));
			}
		}
	}

	[Fact]
	public void AMemberAsksForUnitsOnTheTrainScreenAndDeploysTheDonatedTroopsInBattle()
	{
		using (Game game = new Game())
		{
			SignInPastTheTutorial(game);
			Base.Core.Base home = GVar.Instance.playerBase;
			ControllerHelper.inGameGUIController.ChangeStateTo(InGameGUIController.InGameGUIState.TrainInfantry);
			// Without an alliance, the Request button only shows a notice.
			game.Run("click UIRoot/Panel - Train/Button - Request");
			Assert.Contains("Join an alliance to request units!", game.Screen("UIRoot/GUIController/notificationParent"));
			using (OtherPlayer bea = new OtherPlayer("Bea"))
			{
				// Bea creates her alliance. The player asks to join, and Bea answers with her own
				// AllianceAction naming the player's id.
				bea.Send(new Packet { type = PacketType.CreateAlliance, text = "Bees", banner = 1, frame = 1 });
				long alliance = bea.Next(PacketType.AllianceChanged).info.allianceId;
				NetClient.SendAllianceAction(alliance, 1, GVar.Instance.timestamp);
				Assert.True(game.ServerLogged("AllianceAction " + alliance + ",1,"));
				bea.Command("AllianceAction", GVar.Instance.userId + ",3,0");
				game.Until(() => GVar.Instance.user.allianceId == alliance);

				// The request is posted to the alliance chat as a special message of type 1 from
				// this player, which Bea reads back.
				game.Run("wait 0.5", "click UIRoot/Panel - Train/Button - Request");
				Assert.True(game.ServerLogged("RequestUnits "));
				bea.Send(new Packet { type = PacketType.AllianceChatRequest, allianceId = alliance });
				ChatMessage request = bea.Next(PacketType.AllianceChatRequest).allianceChat.Last().message;
				Assert.Equal(1, request.specialMessageType);
				Assert.Equal(GVar.Instance.userId, request.id);
				// Bea donates 6 riflemen at damage level 2. They land in the request slot, belong
				// to the alliance building and keep Bea's damage level.
				bea.Send(new Packet { type = PacketType.DonateTroops, donation = new DonateTroopsAction { slot = 1, unitType = (int)UnitBase.UnitType.Rifleman,
					donorId = bea.userId, receiverId = GVar.Instance.userId, amount = 6, damageLevel = 2, healthLevel = 1, sizeLevel = 1 } });
				Assert.True(bea.Next(PacketType.DonateTroops).ok);
				game.Until(() => home.UnitAmountInSlot(home.GetRequestSlotNumber()) == 6);
				Assert.All(home.GetUnitIdsFromSlot(home.GetRequestSlotNumber()), id => Assert.Equal(home.GetAllianceBuilding().id, home.GetUnitWithId(id).buildingId));
				Assert.Equal(2, home.GetDamageLevelOfUnit(UnitBase.UnitType.Rifleman, home.GetRequestSlotNumber()));

				// In a campaign mission the request slot appears as battle slot 8 with 6 units,
				// and deploying it at a cell marks it as deployed.
				game.Run("click UIRoot/GUIController/battleButton", "wait 1", "click UIRoot/Panel - FindMatch/campaignMissionButton", "wait 1",
					"click UIRoot/Panel - FindMatch/singlePlayerMapItem/Mission 1/AttackButton", "wait 3");
				Assert.Contains("BattleSlot 8/Amount: 6", game.Screen("UIRoot/Panel - Battle"));
				game.Run("send TouchClicker DeployUnitSlotAtCell \"8 30,47\"", "wait 1");
				Assert.True(home.IsRequestUnitSlotDeployed());
			}
		}
	}

	[Fact]
	public void AJoinRequestTheLeaderAcceptsGivesTheAllianceJoinBonus()
	{
		using (Game game = new Game())
		{
			SignInPastTheTutorial(game);
			using (OtherPlayer bea = new OtherPlayer("Bea"))
			{
				// Bea's alliance is listed first. The Join click only sends a request, so alliance
				// money stays 0 until Bea accepts. Acceptance pays the join reward, shows a
				// notice, tells the server the bonus was claimed and lists Bea as a member.
				bea.Send(new Packet { type = PacketType.CreateAlliance, text = "Bees", banner = 1, frame = 1 });
				bea.Next(PacketType.AllianceChanged);
				game.Run("click UIRoot/GUIController/allianceParent");
				game.Until(() => game.Screen("UIRoot/Panel - Alliance").Contains("Alliance 0/Label - Name: Bees"));
				game.Run("click \"UIRoot/Panel - Alliance/NoAlliance/Alliances/Alliance 0/Button - Join\"", "wait 0.5");
				Assert.True(game.ServerLogged("AllianceAction "));
				Assert.Equal(0, GVar.Instance.user.allianceMoney);

				bea.Command("AllianceAction", GVar.Instance.userId + ",3,0");
				game.Until(() => GVar.Instance.user.allianceId > 0);
				Assert.Equal(GVar.Instance.joinAllianceRewardAllianceMoney, GVar.Instance.user.allianceMoney);
				Assert.Contains("You received " + GVar.Instance.joinAllianceRewardAllianceMoney + " alliance tokens!", game.Screen("UIRoot/GUIController/notificationParent"));
				Assert.True(game.ServerLogged("ClaimAllianceJoinBonus 0"));
				game.Until(() => game.Screen("UIRoot/Panel - Alliance").Contains("Member 0/Label - Name: Bea"));
			}
		}
	}

	[Fact]
	public void TheRankScreenShowsThePlayersTopListPositionFromItsFirstOpening()
	{
		using (Game game = new Game())
		{
			SignInPastTheTutorial(game);
			// Until waits for the server's answer, which must already give the position on the
			// first opening.
			game.Run("click UIRoot/GUIController/battleRankParent");
			game.Until(() => game.Screen("UIRoot/Panel - RankTimer").Contains("Label - Position: Position: 1"));
		}
	}

	[Fact]
	public void AfterAMedalPackTheServerRefusesTheGameKeepsSavingItsState()
	{
		using (Game game = new Game())
		{
			SignInPastTheTutorial(game);
			// Purchases succeed on the game's side while the server refuses to validate the Medal1
			// pack. The kept-state lines are counted, coins change and the game quits. A further
			// kept-state line must then appear, so saving goes on after the refusal.
			PaySDK.testPurchasesSucceed = true;
			game.Run("click UIRoot/GUIController/shopButton", "wait 0.5", "click \"UIRoot/Panel - Shop/tabletCategoriesScroll/UIGrid/Category 1/Top/Select 1\"", "wait 0.5",
				"click \"UIRoot/Panel - Shop/Scroll - Tablet items/UIGrid/Shop 03 04/Top/front/Buy 3\"");
			Assert.True(game.ServerLogged("(Medal1): not validated"));
			game.Run("wait 0.5");
			int saves = game.ServerLog.Count(line => line.Contains("state of user 1 kept"));
			GVar.Instance.user.coins -= 1;
			game.Run("quit");
			game.Until(() => game.ServerLog.Count(line => line.Contains("state of user 1 kept")) > saves);
		}
	}

	[Fact]
	public void TheMainMenuSignsInWithTheSavedIdsOnceTheServerIsUpAndSavesTheIdsItGives()
	{
		using (Game game = new Game())
		{
			// With no server, the ids 7 and 99 saved in prefs are loaded at start, no new user id
			// is asked for, the update dialog stays hidden and the delayed start waits.
			string up = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			Environment.SetEnvironmentVariable("GAME_SERVER_PORT", PortWithNoServer());
			PlayerPrefs.SetString(PlayerPrefsKeys.userId, "7");
			PlayerPrefs.SetString(PlayerPrefsKeys.additionalId, "99");
			game.Start("MainMenuNew");

			Assert.False(Player.Find("MenuRoot/MainLogic/VersionUpdate").activeSelf);
			Assert.Equal(7, GVar.Instance.userId);
			Assert.Equal(99, GVar.Instance.additionalId);
			Assert.False(NetClient.useNewUserId);
			game.Run("wait 3");
			Assert.False(ControllerHelper.resourceGUI.isDelayedStartRun());

			// Once the server is up the game signs in. The server creates account 1, and the game
			// stores both of its ids in prefs, replacing 7.
			Environment.SetEnvironmentVariable("GAME_SERVER_PORT", up);
			game.Until(() => ControllerHelper.resourceGUI.isDelayedStartRun());
			Assert.True(game.ServerLogged("new account 1"));
			Assert.Equal(1, GVar.Instance.userId);
			Assert.Equal("1", PlayerPrefs.GetString(PlayerPrefsKeys.userId));
			Assert.Equal(GVar.Instance.additionalId.ToString(), PlayerPrefs.GetString(PlayerPrefsKeys.additionalId));
		}
	}

	[Fact]
	public void AnOptionalUpdateCanBePutOffAndAForcedOneOnlyLeadsToTheUpdate()
	{
		using (Game game = new Game(withServer: false))
		{
			// The channel's latest version, given to the SDK stand-in, makes MainNew.CheckVersion open the dialog.
			Environment.SetEnvironmentVariable("GAME_LATEST_VERSION", "1.1");
			// An optional update offers Later, which hides the dialog. A forced one hides Later,
			// and its Update button quits the game.
			game.Start("MainMenuNew");
			VersionUpdateDialog dialog = Player.Find("MenuRoot/MainLogic/VersionUpdate").GetComponent<VersionUpdateDialog>();
			Assert.Contains("Label - Body: A new version of the game is out. Update now?", game.Screen("MenuRoot/MainLogic/VersionUpdate"));
			game.Run("click MenuRoot/MainLogic/VersionUpdate/Button - Later");
			Assert.False(dialog.gameObject.activeSelf);

			Environment.SetEnvironmentVariable("GAME_LATEST_VERSION", "1.1 forced");
			game.Start("MainMenuNew");
			Assert.False(Player.Find("MenuRoot/MainLogic/VersionUpdate/Button - Later").activeSelf);
			game.Run("click MenuRoot/MainLogic/VersionUpdate/Button - Update");
			Assert.True(Player.Quitting);
		}
	}

	[Fact]
	public void EscapeShowsTheExitDialogItsCancelHidesItAndItsExitQuits()
	{
		// Both start scenes get the same checks, each in a fresh game with no server.
		foreach (string scene in new[] { "Login", "MainMenuNew" })
		{
			using (Game game = new Game(withServer: false))
			{
				game.Start(scene);
				string exit = (scene == "Login" ? "UIRoot/LoginLogic" : "MenuRoot/MainLogic") + "/Panel - Exit";

				game.Run("key Escape");
				Assert.Contains("Label - Body: Do you really want to leave the game?", game.Screen(exit));
				game.Run("click " + exit + "/Button - Cancel");
				Assert.False(Player.Find(exit).activeSelf);
				// Escape toggles the dialog: the first press opens it again and the second hides
				// it.
				game.Run("key Escape", "key Escape");
				Assert.False(Player.Find(exit).activeSelf);

				// The dialog's Claim button is its exit and quits the game.
				game.Run("key Escape", "click " + exit + "/Button - Claim");
				Assert.True(Player.Quitting);
			}
		}
	}

	private static string PortWithNoServer()
	{
		// Binding to port 0 lets the system choose a free loopback port, and stopping the listener
		// at once leaves a port where no server listens.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		string port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
		listener.Stop();
		return port;
	}

	private static string[] Buildings()
	{
		// Each building becomes id, type and x,y, so two bases compare as string arrays in their
		// list order.
		return GVar.Instance.playerBase.baseBuildings.Select(b => b.id + " " + b.buildingType + " " + b.GetPosition().x + "," + b.GetPosition().y).ToArray();
	}

	private static void SignIn(Game game)
	{
		game.Start("Login");
		game.Run("wait 1", "click UIRoot/LoginLogic/Button - Login", "wait 5");
	}

	private static void SignInPastTheTutorial(Game game)
	{
		SignIn(game);
		// The tutorial is marked finished, then the game gets time to go on before the tests use
		// its screens.
		GVar.Instance.user.tutorial.tutorialStatus = TutorialStatus.Finished;
		game.Run("wait 1.5");
	}

	/// <summary>
	/// A second player on the game server: a raw client of the game's protocol, signed in by name.
	/// </summary>
	internal sealed class OtherPlayer : IDisposable
	{
		private readonly TcpClient client = new TcpClient();
		private readonly NetworkStream stream;
		/// <summary>
		/// seq numbers every packet sent and order numbers every command, each starting from 1.
		/// </summary>
		private int seq;
		private int order;
		public readonly long userId;

		public OtherPlayer(string name)
		{
			// Connects to the port the environment names at construction, so a Link created
			// earlier would sit in between. The 5-second read timeout makes Next throw instead of
			// hanging when the awaited packet never comes. Sign-in takes the user id from the
			// Login reply, then sets the name with an EnterName command.
			client.Connect(IPAddress.Loopback, int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT")));
			stream = client.GetStream();
			stream.ReadTimeout = 5000;
			Send(new Packet { type = PacketType.Login, loginName = name });
			userId = Next(PacketType.Login).userId;
			Command("EnterName", name);
		}

		public void Send(Packet packet)
		{
			packet.seq = ++seq;
			packet.WriteTo(stream);
		}

		public void Command(string name, string data)
		{
			Send(new Packet { type = PacketType.Commands, commands = { new GameCommand { orderNumber = ++order, name = name, data = data } } });
			// Waits for the next Ack, so the server has handled the command before the test goes
			// on.
			Next(PacketType.Ack);
		}

		/// <summary>The next packet of that type the server sends.</summary>
		public Packet Next(PacketType type)
		{
			// Packets of other types read before it are discarded, so a later Next for their type
			// will not see them.
			Packet packet;
			do
			{
				packet = Packet.ReadFrom(stream);
			}
			while (packet.type != type);
			return packet;
		}

		public void Dispose()
		{
			client.Dispose();
		}
	}

	/// <summary>
	/// The network between the game and the server (the game connects through it from now on), which the test can cut.
	/// </summary>
	private sealed class Link : IDisposable
	{
		private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		/// <summary>
		/// ends holds both sockets of every relayed connection so that Cut and Dispose can close
		/// them all. losing is volatile because relay tasks read it while the test thread sets it.
		/// </summary>
		private readonly List<TcpClient> ends = new List<TcpClient>();
		private volatile bool losing;

		public Link()
		{
			// Reads the server's port, then points GAME_SERVER_PORT at the relay's own port, so
			// game connections made afterwards go through it. Each accepted connection opens its
			// own connection to the server, and two tasks copy bytes in each direction. The accept
			// loop ends when the listener stops and throws one of the caught exceptions.
			int serverPort = int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"));
			listener.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER_PORT", ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
			Task.Run(() =>
			{
				try
				{
					while (true)
					{
						TcpClient game = listener.AcceptTcpClient();
						TcpClient server = new TcpClient();
						server.Connect(IPAddress.Loopback, serverPort);
						lock (ends)
						{
							ends.Add(game);
							ends.Add(server);
						}
						Task.Run(() => Carry(game, server, true));
						Task.Run(() => Carry(server, game, false));
					}
				}
				catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
				{
				}
			});
		}

		private void Carry(TcpClient from, TcpClient to, bool fromGame)
		{
			byte[] buffer = new byte[4096];
			int read;
			// Copies until the sender closes. While losing is set, bytes from the game are still
			// read but not forwarded, so they are lost, while traffic from the server keeps
			// flowing.
			while ((read = from.GetStream().Read(buffer, 0, buffer.Length)) > 0)
			{
				if (!(fromGame && losing))
				{
					to.GetStream().Write(buffer, 0, read);
				}
			}
		}

		/// <summary>Ends the connections; what the game sends meanwhile is lost on the way.</summary>
		public void Cut(Action meanwhile)
		{
			// The 100 ms pause gives whatever meanwhile sent time to pass through the relay and be
			// dropped before the connections close. losing is cleared afterwards, so the
			// reconnection carries traffic again.
			losing = true;
			meanwhile();
			Thread.Sleep(100);
			Close();
			losing = false;
		}

		private void Close()
		{
			// Closes under the same lock the accept loop adds under, and clears the list so later
			// connections start a new set.
			lock (ends)
			{
				ends.ForEach(end => end.Close());
				ends.Clear();
			}
		}

		public void Dispose()
		{
			// Stopping the listener ends the accept loop before the open connections are closed.
			listener.Stop();
			Close();
		}
	}
}
