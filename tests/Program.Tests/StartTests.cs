/*
 * Drives the game headlessly from its login and developer start scenes and checks the scene, base,
 * server log lines and screen texts that result. Each test makes its own Game in a using block,
 * starts a named scene and feeds it scripted waits, clicks and gui presses. It then reads shared
 * static state such as GVar.Instance and PluginLog.entries.
 */
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class StartTests
{
	[Fact]
	public void SigningInOpensTheGameSceneWithThePlayersNewBase()
	{
		using (Game game = new Game())
		{
			// Taking the log's length first lets the last assertion look only at entries written
			// during this sign-in, not at entries already there.
			int from = PluginLog.entries.Count;
			game.Start("Login");
			game.Run("wait 1", "click UIRoot/LoginLogic/Button - Login", "wait 5");

			// The main menu loaded the game scene beside it and handed over once the base was shown.
			Assert.True(ControllerHelper.resourceGUI.isDelayedStartRun());
			Assert.Null(Player.Find("MenuRoot"));
			Assert.True(game.ServerLogged("new account"));
			Assert.True(game.ServerLogged("login of user " + GVar.Instance.user.userID));
			Assert.NotNull(GVar.Instance.playerBase.GetHQ());
			Assert.Contains("UIRoot/Panel - TutorialGUI/TutorialText: [333333]Welcome, commander!", game.Screen());
			Assert.Contains(PluginLog.entries.GetRange(from, PluginLog.entries.Count - from), entry => entry.StartsWith("PaySDK.onEvent MainID_LoginTime "));
		}
	}

	[Fact]
	public void TheDeveloperScenesNewLocalGameOpensTheGameSceneWithANewBase()
	{
		using (Game game = new Game(withServer: false))
		{
			game.Start("Main");
			Assert.Contains("[gui] Button: New local game", game.Screen());

			game.Run("gui New local game", "wait 3");

			Assert.Equal(SceneHelper.ownBaseScene, Application.loadedLevelName);
			Assert.Equal(3, GVar.Instance.playerBase.baseBuildings.Count);
			Assert.Contains("UIRoot/GUIController/coinLabel: 750", game.Screen());
			Assert.Contains("Welcome, commander!", game.Screen("UIRoot/Panel - TutorialGUI"));
		}
	}

	[Fact]
	public void TheDeveloperScenesNameEntryIsKeptAndPlayOnServerSignsInUnderThatName()
	{
		using (Game game = new Game())
		{
			game.Start("Main");
			game.Run("type Main/Name Bob", "wait 0.5");
			// Resetting the player and clearing GVar before starting Main again shows that the
			// typed name is restored from outside the in-memory state these calls clear.
			Player.Reset();
			GVar.Clean();
			game.Start("Main");
			Assert.Equal("Bob", GVar.Instance.userToLoadFromServer);

			game.Run("gui Play on server", "wait 3");

			Assert.True(game.ServerLogged("new account 1 for name:Bob"));
			Assert.Equal(SceneHelper.ownBaseScene, Application.loadedLevelName);
			Assert.NotNull(GVar.Instance.playerBase.GetHQ());
		}
	}
}
