/*
 * Plays the opening tutorial in a headless game and, after each scripted action, checks the
 * current step, the tutorial text and what the action produced. Step reads the step from
 * GVar.Instance on each use, so it shows what the last Run left; every action ends with a wait so
 * the game can react first. One test walks from the welcome texts through the gold mine and the
 * steel mill to the machine gun tower. The other jumps back to the name step on a signed-in
 * account to check the name filter and the server call.
 */
using UnityEngine.Headless;
using Xunit;

public class TutorialTests
{
	private const string Shop = "UIRoot/Panel - Shop/";
	private const string Text = "UIRoot/Panel - TutorialGUI/TutorialText";

	private static TutorialStep Step
	{
		get { return GVar.Instance.user.tutorial.currentStep; }
	}

	[Fact]
	public void TheFirstStepsLeadThroughTheGoldMineAndTheSteelMillToTheMachineGunTowerAndStepBackWhenTheShopCloses()
	{
		using (Game game = new Game(withServer: false))
		{
			game.Start("Main");
			game.Run("gui New local game", "wait 3");
			Assert.Equal(TutorialStep.Step1, Step);
			// Three taps on the screen move past the welcome texts to the gold mine step.
			game.Run("click UIRoot", "wait 1", "click UIRoot", "wait 1", "click UIRoot", "wait 1");
			Assert.Equal(TutorialStep.GoldMine2, Step);
			Assert.Contains("Let's build a [cc4c0d]Gold Mine", game.Screen(Text));

			game.Run("click UIRoot/GUIController/shopButton", "wait 1");
			Assert.Equal(TutorialStep.GoldMine3, Step);
			// Closing the shop moves the tutorial back one step, so it waits for the shop to open
			// again.
			game.Run("click \"" + Shop + "Button - X\"", "wait 1");
			Assert.Equal(TutorialStep.GoldMine2, Step);

			game.Run("click UIRoot/GUIController/shopButton", "wait 1", "click \"" + Shop + "tabletCategoriesScroll/UIGrid/Category 2/Bot/Select 4\"", "wait 1");
			Assert.Contains("shopTopic: Shop", game.Screen(Shop));
			game.Run("click \"" + Shop + "tabletCategoriesScroll/UIGrid/Category 2/Top/Select 3\"", "wait 1",
				"click \"" + Shop + "Scroll - Tablet items/UIGrid/Shop 01/Top/front/Buy 1\"", "wait 1", "send TouchClicker TouchMapCell 20,20",
				"click \"UIRoot/BuildingSprites/OkAndCancel/Button - OK\"", "wait 1");
			Assert.Equal(TutorialStep.GoldMine6, Step);
			Assert.Contains("Let's finish it [cc4c0d]now", game.Screen(Text));

			// Two taps dismiss the texts; then the placed mine is tapped and finished at once with
			// the first special item from the context menu.
			game.Run("click UIRoot", "wait 1", "click UIRoot", "wait 1", "send TouchClicker TouchMapCell 20,20", "wait 1",
				"click \"UIRoot/GUIController/ContextMenu/Button - Context 2\"", "wait 1", "click \"UIRoot/Panel - SpItem/item_0\"",
				"click \"UIRoot/Panel - SpItem/BtnUseItem\"", "wait 1", "click \"UIRoot/Panel - FinishWithMedalsPopup/buttonTextLabel\"", "wait 1");
			Assert.Equal(TutorialStep.SteelMill1, Step);
			// Finishing with the item leaves building 103 idle before the steel mill step begins.
			Assert.False(GVar.Instance.playerBase.GetBuildingWithId(103).IsBuildingUnderWork());
			game.Run("click UIRoot", "wait 1");
			Assert.Contains("Build a [cc4c0d]Steel Mill", game.Screen(Text));

			// The steel mill is built and finished as the gold mine was; then the enemy comes, and the machine gun tower is built at HQ level 1.
			game.Run("wait 1", "click UIRoot", "wait 2", "click UIRoot/GUIController/shopButton", "wait 1", "click \"" + Shop + "tabletCategoriesScroll/UIGrid/Category 2/Top/Select 3\"",
				"wait 1", "click \"" + Shop + "Scroll - Tablet items/UIGrid/Shop 01/Bot/front/Buy 3\"", "wait 1", "send TouchClicker TouchMapCell 20,40",
				"click \"UIRoot/BuildingSprites/OkAndCancel/Button - OK\"", "wait 2", "click UIRoot", "wait 2", "click UIRoot", "wait 1", "send TouchClicker TouchMapCell 20,40",
				"wait 1", "click \"UIRoot/GUIController/ContextMenu/Button - Context 2\"", "wait 1", "click \"UIRoot/Panel - SpItem/item_0\"",
				"click \"UIRoot/Panel - SpItem/BtnUseItem\"", "wait 1", "click \"UIRoot/Panel - FinishWithMedalsPopup/buttonTextLabel\"");
			// Six rounds of waiting and tapping go through the texts that follow, up to the
			// machine gun tower step.
			for (int i = 0; i < 6; i++)
			{
				game.Run("wait 2", "click UIRoot");
			}
			Assert.Equal(TutorialStep.MgTower1, Step);
			game.Run("wait 2", "click UIRoot/GUIController/shopButton", "wait 1", "click \"" + Shop + "tabletCategoriesScroll/UIGrid/Category 2/Bot/Select 4\"", "wait 1");
			// The tower entry shows how many of the allowed number are built: none of one here.
			Assert.Contains("Shop 01/Top/front/Amount: (0/1 built)", game.Screen(Shop));
			game.Run("click \"" + Shop + "Scroll - Tablet items/UIGrid/Shop 01/Top/front/Buy 18\"", "wait 1", "send TouchClicker TouchMapCell 32,18",
				"click \"UIRoot/BuildingSprites/OkAndCancel/Button - OK\"", "wait 1");
			Assert.Equal(TutorialStep.MgTower5, Step);
			Assert.Contains("Finish the [cc4c0d]Machine Gun Tower", game.Screen(Text));
		}
	}

	[Fact]
	public void TheNameEntryRefusesAnUnsuitableNameAndSendsTheChosenOneToTheServer()
	{
		using (Game game = new Game())
		{
			game.Start("Login");
			game.Run("wait 1", "click UIRoot/LoginLogic/Button - Login", "wait 5");
			// Jumping back on a signed-in account lets the name step run with the server present,
			// so the chosen name reaches the server log checked at the end.
			GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Name1);
			game.Run("wait 1", "click UIRoot", "wait 1");
			const string popup = "UIRoot/Panel - TutorialGUI/nameInputPopup/";
			Assert.Equal(TutorialStep.Name2, Step);
			Assert.True(Player.Find(popup).activeSelf);

			// The filtered name raises the not-suitable popup instead of moving on; its button has
			// to be clicked before a new name can be typed.
			game.Run("type \"" + popup + "Input\" shit", "click \"" + popup + "ConfirmButton\"", "wait 0.5");
			Assert.Contains("topicTextLabel: NAME NOT SUITABLE", game.Screen("UIRoot/Panel - FinishWithMedalsPopup"));
			Assert.Equal(TutorialStep.Name2, Step);
			Assert.NotEqual("shit", GVar.Instance.user.name);

			game.Run("click \"UIRoot/Panel - FinishWithMedalsPopup/buttonTextLabel\"", "wait 0.5", "type \"" + popup + "Input\" Commander Kim",
				"click \"" + popup + "ConfirmButton\"", "wait 1");
			Assert.Equal(TutorialStep.HQ1, Step);
			Assert.False(Player.Find(popup).activeSelf);
			Assert.Equal("Commander Kim", GVar.Instance.user.name);
			Assert.Contains("UIRoot/GUIController/playerName: Commander Kim", game.Screen());
			Assert.True(game.ServerLogged("EnterName Commander Kim"));
		}
	}
}
