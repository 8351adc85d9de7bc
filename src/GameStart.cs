using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Headless;

/// <summary>
/// The game's start: hands the engine's player the scene table and starts the first scene.
/// </summary>
public static class GameStart
{
	public static int Main(string[] args)
	{
		AddScenes();
		return Player.Run(args.Length > 0 ? args[0] : "Login", Console.In);
	}

	/// <summary>
	/// The scene table: the login scene (first), the main menu, the developer scene and the game scene under
	/// every name SceneHelper gives. Each builder makes what the scene file would hold; the engine makes up
	/// the rest (objects found by name or tag, the children the fields point at).
	/// </summary>
	public static void AddScenes()
	{
		PaySDK.onPayFail = IAPAgent.PurchaseFail;
		PaySDK.onPaySuccess = IAPAgent.PurchaseAwaitingConfirmation;
		PaySDK.onExchange = redeem => GVar.Instance.user.pauchaseRedeem(redeem);
		Player.AddScene("Login", Login);
		Player.AddScene("MainMenuNew", MainMenu);
		Player.AddScene("Main", Developer);
		foreach (string scene in new[] { SceneHelper.ownBaseScene, SceneHelper.battleScene, SceneHelper.warBattleScene, SceneHelper.campaignScene, SceneHelper.visitScene, SceneHelper.replayScene })
		{
			Player.AddScene(scene, Game);
		}
	}

	static void Login()
	{
		Transform root = MenuRoot("UIRoot");
		Add<AtlasHandler>("AtlasHandler", null, "AtlasHandler");
		LoginLogic login = Add<LoginLogic>("LoginLogic", root);
		login.btnLogin = Button("Button - Login", login.transform, login, "onClickLogin");
		login.LoginText = Add<UITexture>("Login Text", login.transform);
		login.dlgExit = ExitDialog(login.transform, login);
	}

	static void MainMenu()
	{
		Transform root = MenuRoot("MenuRoot");
		Add<AsianFontLoader>("AsianFontLoader", null);
		Add<ZalrizoAgent>("ZalrizoAgent", null);
		MainNew main = Add<MainNew>("MainLogic", root);
		main.dlgExit = ExitDialog(main.transform, main);
	}

	static void Developer()
	{
		Main main = Add<Main>("Main", null);
		UIInput input = Add<UIInput>("Name", main.transform);
		input.eventReceiver = main.gameObject;
		input.functionName = "OnNameEnter";
		Add<UILabel>("Label", input.transform);
		main.nameInput = input.transform;
	}

	static void Game()
	{
		Transform rig = Add<IsometricCameraJalvovik>("CameraRig", null).transform;
		Add<Camera>("Main Camera", rig, "MainCamera");
		Add<TouchClicker>("TouchClicker", null, "TouchClicker");
		Add<BuildingController>("BuildingController", null, "BuildingController");
		Add<GenerateGround>("WorldGround", null, "WorldGround");
		Add<CivilianController>("CivilianController", null, "CivilianController");
		Add<SelectedBuilding>("SelectedBuilding", null, "SelectedBuilding");
		Add<EditorController>("MapEditor", null, "MapEditor");
		Add<PeopleController>("PeopleController", null, "PeopleController");
		Add<ProjectileController>("ProjectileController", null, "ProjectileController");
		Add<SoundManager>("SoundManager", null, "SoundManager");
		Add<ParticleManager>("ParticleManager", null, "ParticleManager");
		Add<Replay>("Replay", null, "Replay");
		Add<AtlasHandler>("AtlasHandler", null, "AtlasHandler");

		Transform root = Add<UIRoot>("UIRoot", null).transform;
		Camera guiCamera = Add<Camera>("Camera", root, "SecondCamera");
		guiCamera.orthographic = true;
		guiCamera.gameObject.AddComponent<UICamera>();
		Add<ResourceGUI>("ResourceGUI", null, "ResourceGUI").guiCamera = guiCamera;
		Add<SceneChangeCircleAnimation>("SceneChange", root).speed = 2f;
		// The hint bubbles' template holds its text: a bubble hides by hiding its children.
		Add<UILabel>("BuildingText", Child("Building bubble", Add<UIPanel>("BuildingSprites", root, "BuildingSpritesPanel").transform));
		// The task guide finds its label under its parent, the UI root.
		Add<ShowInfo>("TaskGuide", root);

		InGameGUIController gui = Add<InGameGUIController>("GUIController", root, "GUIController");
		gui.contextMenuParent = Child("ContextMenu", gui.transform).gameObject;
		gui.contextButtons = Children("Button - Context ", 7, gui.contextMenuParent.transform);
		foreach (GameObject button in gui.contextButtons)
		{
			Child("Label", button.transform);
			Child("Sprite", button.transform);
		}
		ScreensIn(gui, root);
		ExitDialog(root, gui).name = "Panel - Exit Confirmation";
	}

	/// <summary>
	/// Every screen is a component on the GUI controller's object with its own panel (hidden at the start) under
	/// the UI root; its widgets lie in the panel, and its buttons send to the controller's object.
	/// </summary>
	static void ScreensIn(InGameGUIController gui, Transform root)
	{
		foreach (Type type in new[] { typeof(ShopSubMenu), typeof(TrainSubMenu), typeof(BattleSubMenu), typeof(MessageDialog), typeof(InfoBuildingSubMenu),
			typeof(BuildingUpgradeSubmenu), typeof(FindMatchSubMenu), typeof(SelectDefenceUnitSubMenu), typeof(TechCenterSubMenu), typeof(AllianceSubMenu),
			typeof(AllianceWarSubMenu), typeof(AchievementsSubMenu), typeof(TutorialGUI), typeof(FinishWithMedalsPopup), typeof(ChatSubMenu),
			typeof(TopListSubMenu), typeof(AttackDefenceLogSubMenu), typeof(WarStartedEndedSubMenu), typeof(SettingsSubMenu), typeof(ReplaySubMenu),
			typeof(CreditsSubMenu), typeof(RankTimerSubMenu), typeof(AllianceInfoSubMenu), typeof(LevelUpSubMenu), typeof(DiscountSubmenu),
			typeof(AnnouncementSubMenu), typeof(BuildingReinforcementSubMenu), typeof(ResearchCenterSubMenu), typeof(DailyTasksSubMenu),
			typeof(NoActionTipsSubMenu), typeof(BagSubMenu), typeof(SpItemSubMenu), typeof(EventSubMenu), typeof(VipTimeoutSubMenu),
			typeof(MissionsCombineSubMenu), typeof(DlgMonthCard) })
		{
			SubMenuBase menu = (SubMenuBase)gui.gameObject.AddComponent(type);
			menu.targetParent = Add<UIPanel>("Panel - " + type.Name.Replace("SubMenu", string.Empty).Replace("Submenu", string.Empty), root).gameObject;
			menu.targetParent.SetActive(false);
		}

		// What the screens point at outside their panels, the lists the engine can't size, and the objects whose
		// name or place the code depends on.
		TutorialGUI tutorial = gui.GetComponent<TutorialGUI>();
		tutorial.shopButtonObject = Button("shopButton", gui.transform, gui, "ShopButtonClicked");
		tutorial.contextMenuButton1Object = gui.contextButtons[0];
		tutorial.contextMenuButton2Object = gui.contextButtons[1];
		tutorial.contextMenuButton3Object = gui.contextButtons[2];
		tutorial.contextMenuButton4Object = gui.contextButtons[3];
		tutorial.contextMenuButton5Object = gui.contextButtons[4];
		tutorial.nameInputPopup = Child("nameInputPopup", tutorial.targetParent.transform).gameObject;
		tutorial.nameInput = Add<UIInput>("Input", tutorial.nameInputPopup.transform);
		tutorial.nameInput.eventReceiver = gui.gameObject;
		tutorial.nameInput.functionName = "OnNameEnter";
		BattleSubMenu battle = gui.GetComponent<BattleSubMenu>();
		Transform battlePanel = battle.targetParent.transform;
		battle.unitSlotPositions = Children("UnitSlotPosition ", 8, battlePanel);
		battle.cardSlotPositions = Children("CardSlotPosition ", 3, battlePanel);
		battle.bulletBgs = Children("BulletBg ", 3, battlePanel);
		battle.visibleBullets = Children("Bullet ", 3, battlePanel);
		foreach (GameObject bullet in battle.visibleBullets)
		{
			Child("ShowParticle", bullet.transform);
		}
		battle.endBattleButtonLabel = Add<UILabel>("Label", Button("Button - End battle", battlePanel, battle, "EndBattleButtonClicked").transform);
		// The battle's end window (hidden until the end) holds the results; at the end the battle hides all beside it.
		Transform end = Child("BattleEndWindow", battlePanel);
		end.gameObject.SetActive(false);
		battle.battleEndWindow = end.gameObject;
		battle.btnContinue = Button("Button - Continue", Child("BottomParent", end), battle, "BattleEndOkClicked");
		battle.btnExpression = Button("Button - Expression", end.Find("BottomParent"), battle, "ExpressionBtnClicked");
		battle.winTopBar = Child("Sprite - Top blue", Child("TopParent", end)).gameObject;
		battle.loseTopBar = Child("Sprite - Top red", end.Find("TopParent")).gameObject;
		battle.winBottomBar = Child("Sprite - Bot blue", end.Find("BottomParent")).gameObject;
		battle.loseBottomBar = Child("Sprite - Bot red", end.Find("BottomParent")).gameObject;
		battle.fullBullets = Children("FullBullet ", 3, end);
		battle.fullWarBullets = Children("FullWarBullet ", 3, end);
		WidgetsIn(battle, end, "battleEndWindowLabel", "battleEndWarAddition", "rankChangeLabel", "coinsStolenLabel", "suppliesStolenLabel",
			"totalDamageLabel", "lootGainedLabel", "warSteelLabel", "warBulletsLabel", "winSprite", "winResultFrames", "loseSprite", "loseResultFrames",
			"battleEndEffectWin", "battleEndEffectLose", "expressionDialog", "expressionShow", "expressionClone");
		ShopSubMenu shop = gui.GetComponent<ShopSubMenu>();
		// Not named after the fields: the shop clears its list of every object whose name holds "Shop".
		shop.tabletShopScroll = Child("Scroll - Tablet items", shop.targetParent.transform).gameObject;
		shop.phoneShopScroll = Child("Scroll - Phone items", shop.targetParent.transform).gameObject;
		SpItemSubMenu spItem = gui.GetComponent<SpItemSubMenu>();
		spItem.ItemObjList = Children("item_", 5, spItem.targetParent.transform, 0);
		BagSubMenu bag = gui.GetComponent<BagSubMenu>();
		bag.ItemList = Children("Item_", 8, bag.targetParent.transform, 0);
		ChatSubMenu chat = gui.GetComponent<ChatSubMenu>();
		// The donate window holds the unit slots to choose from and its donate button.
		chat.donateParent = Child("donateParent", chat.targetParent.transform).gameObject;
		WidgetsIn(chat, chat.donateParent.transform, "clonableUnitSlotItem", "clonableEmptyUnitSlotItem", "donateSelection", "actualDonateButton");
		chat.unitSlotPositions = Array.ConvertAll(Children("UnitSlotPosition ", 7, chat.donateParent.transform), g => g.transform);
		chat.inputField = Add<UIInput>("Chat Input", chat.targetParent.transform);
		chat.inputField.eventReceiver = gui.gameObject;
		chat.inputField.functionName = "SubmitChatMessageClicked";
		// The popup's single button holds its label: the popup hides the label's parent to show its OK/Cancel pair.
		FinishWithMedalsPopup popup = gui.GetComponent<FinishWithMedalsPopup>();
		popup.buttonTextLabel = Add<UILabel>("Label", Child("buttonTextLabel", popup.targetParent.transform));
		SelectDefenceUnitSubMenu defence = gui.GetComponent<SelectDefenceUnitSubMenu>();
		defence.unitSelectionPositions = Array.ConvertAll(Children("UnitSelectionPosition ", 3, defence.targetParent.transform), g => g.transform);

		foreach (SubMenuBase menu in gui.GetComponents<SubMenuBase>())
		{
			WidgetsIn(menu, menu.targetParent.transform);
		}
		spItem.slider_Time.foregroundWidget = Add<UISprite>("Foreground", spItem.slider_Time.transform);
		// The bag's quantity dialog opens on its use button.
		bag.dlg_useItem.SetActive(false);
		ButtonsOfScreens(gui);
	}

	/// <summary>The buttons of the first commit's screens (the other screens wire their own).</summary>
	static void ButtonsOfScreens(InGameGUIController gui)
	{
		ShopSubMenu shop = gui.GetComponent<ShopSubMenu>();
		BattleSubMenu battle = gui.GetComponent<BattleSubMenu>();
		ChatSubMenu chat = gui.GetComponent<ChatSubMenu>();
		BagSubMenu bag = gui.GetComponent<BagSubMenu>();
		SpItemSubMenu spItem = gui.GetComponent<SpItemSubMenu>();
		Buttons(gui, shop.targetParent, "Button - X=ShopCloseButtonClicked", "backButton=ShopBackButtonClicked",
			"tabletCategoriesScroll/UIGrid/Item 0/Top/Select=ShopCategoryClicked", "tabletCategoriesScroll/UIGrid/Item 0/Bot/Select=ShopCategoryClicked");
		foreach (string card in new[] { "Scroll - Tablet items/UIGrid/Item 0/Top/", "Scroll - Tablet items/UIGrid/Item 0/Bot/", "Scroll - Phone items/UIGrid/Item 0/" })
		{
			Buttons(gui, shop.targetParent, card + "front/Buy=ShopSelectBuildingButtonClicked", card + "front/InfoButton=BuildingInfoButtonClicked",
				card + "back/BackButton=BuildingInfoBackButtonClicked");
		}
		Buttons(gui, battle.targetParent, "nextEnemyButton=BattleNextEnemyClicked", "clonableBattleSlotItem/Button=BattleUnitSlotClicked",
			"clonableCardSlotItem/Button=BattleCardSlotClicked");
		battle.clonableBattleSlotItem.transform.Find("Button").gameObject.AddComponent<DragDropUnitSlot>();
		Wire(battle.clonableBattleSlotItem.transform.Find("Button").gameObject, gui, "BattleUnitSlotDoubleClicked", UIButtonMessage.Trigger.OnDoubleClick);
		battle.clonableCardSlotItem.transform.Find("Button").gameObject.AddComponent<DragDropBattleCard>();
		FindMatchSubMenu findMatch = gui.GetComponent<FindMatchSubMenu>();
		Buttons(gui, findMatch.targetParent, "Button - X=FindMatchCloseButtonClicked", "BackButton=FindMatchBackButtonClicked",
			"campaignMissionButton=SinglePlayerEnemyButtonClicked", "randomOpponentButton=RandomEnemyButtonClicked",
			"allianceAttackButton=WarEnenyButtonClicked", "clonableCampaignListItem/Button - Select=CampaignSelected");
		for (int i = 1; i <= 10; i++)
		{
			Buttons(gui, findMatch.singlePlayerMapItem, "Mission " + i + "/AttackButton=SinglePlayerAttack", "Mission " + i + "/Unlocked=MissionSelected",
				"Mission " + i + "/Locked=LockedMissionSelected");
		}
		Buttons(gui, chat.targetParent, "Button - Close=CloseChatSubMenu", "Button - Send=SubmitChatMessageClicked",
			"GlobalTabButton=ChatGlobalTabClicked", "AllianceTabButton=ChatAllianceTabClicked", "previousArrow=PreviousAllianceChatPage",
			"nextArrow=NextAllianceChatPage", "allianceInfoParent=ChatAllianceInfoClicked", "clonableMessageItem/InfoButton=ChatPlayerInfoClicked",
			"clonableMessageItem/SeparateLine/Button - Donate=ChatDonateButtonClicked", "donateParent/Button - Close=CloseDonate",
			"donateParent/actualDonateButton=DonateWindowDonateButtonClicked", "donateParent/clonableUnitSlotItem/Button - Select=DonateSelectButtonClicked",
			// The player's menu: the engine's Find makes what is missing, so the buttons the chat would clone are there from the start.
			"playerContextMenu/" + GUIHelper.visitButtonName + "=ChatVisitButtonClicked", "playerContextMenu/" + GUIHelper.viewAllianceButtonName + "=ChatAllianceInfoButtonClicked",
			"playerContextMenu/" + GUIHelper.reportButtonName + "=ChatReportButtonClicked");
		// The donate button's atlas, and the grey copy the atlas handler gives while no unit is chosen.
		AtlasHandler atlases = GameObject.FindGameObjectWithTag("AtlasHandler").GetComponent<AtlasHandler>();
		UIAtlas atlas = Add<UIAtlas>("HD_GUI", atlases.transform);
		atlases.greyScales = new[] { Add<UIAtlas>(atlas.name + "_grey", atlases.transform) };
		chat.actualDonateButton.transform.Find("Background").GetComponent<UISprite>().atlas = atlas;
		SettingsSubMenu settings = gui.GetComponent<SettingsSubMenu>();
		Buttons(gui, settings.targetParent, "Button - Close=CloseSettingsButtonClicked", "tabButton1=SettingsTabButtonClicked",
			"tabButton2=SettingsTabButtonClicked", "musicMuteButton=MusicMuteButtonClicked", "soundsMuteButton=SoundMuteButtonClicked",
			"returnToDefaultViewButton=ReturnToDefaultViewButtonClicked", "defaultView/Button - CopyID=CopyUserIDButtonClicked",
			"defaultView/Button - ChangeCode=ChangeCodeButtonClicked", "Button - Language=SelectLanguageButtonClicked",
			"Button - Help=HelpSupportButtonClicked", "Button - Credits=CreditsButtonClicked");
		Add<UILabel>("Label", Add<UIInput>("Input", settings.defaultView.transform.Find("ChangeCodeBg")).transform);
		foreach (LocalizationLanguages language in Enum.GetValues(typeof(LocalizationLanguages)))
		{
			Buttons(gui, settings.targetParent, "Languages/Flag " + (int)language + "=LanguageButtonClicked");
		}
		Buttons(gui, bag.targetParent, "Button - Close=BagCloseButtonClicked", "btnPrePage=BagPrepageClicked", "btnNextpage=BagNextpageClicked",
			"btnUseItem=BagUseItemClicked", "dlg_useItem/Button - Use=UseItem", "dlg_useItem/Button - Close=CloseDlgUseItem");
		foreach (GameObject item in bag.ItemList)
		{
			Wire(item, gui, "onItemClick");
		}
		// The bag and the speed-up popup both have ItemPlus and ItemReduce: these buttons call their own menu's.
		EventDelegate.Add(bag.Item_plus.onClick, bag.ItemPlus);
		EventDelegate.Add(bag.Item_reduce.onClick, bag.ItemReduce);
		EventDelegate.Add(spItem.Item_plus.onClick, spItem.ItemPlus);
		EventDelegate.Add(spItem.Item_reduce.onClick, spItem.ItemReduce);
		Buttons(gui, spItem.targetParent, "Button - Close=SpItemCloseButtonClicked", "BtnUseItem=onSpItemUseClicked");
		foreach (GameObject item in spItem.ItemObjList)
		{
			Wire(item, gui, "onItemSelected");
		}
		Buttons(gui, gui.GetComponent<DlgMonthCard>().targetParent, "Button - Close=closeDlgMonthCardSall", "Btn_Buy=buyVIP", "Btn_Buy_vip2=buyVIP2",
			"Btn_Reward_Right=getVipReward", "Btn_Reward_Right_vip2=getVip2Reward");
		FinishWithMedalsPopup popup = gui.GetComponent<FinishWithMedalsPopup>();
		Buttons(gui, popup.targetParent, "Button - Close=FinishWithMedalsCloseButtonClicked", "buttonTextLabel=FinishWithMedalsOkClicked",
			"okCancelParent/Button - OK=FinishWithMedalsOkClicked", "okCancelParent/Button - Cancel=FinishWithMedalsCloseButtonClicked");
		GameObject defence = gui.GetComponent<SelectDefenceUnitSubMenu>().targetParent;
		Buttons(gui, defence, "Button - Close=SelectDefenceUnitCloseButtonClicked");
		// The reserve's unit selections: the engine's Find makes them where the screen would clone its template, so they are
		// wired here too; their icons are drawn from an atlas that has a grey copy.
		foreach (string selection in new[] { "clonableUnitSelectionObject", "UnitSelection 1", "UnitSelection 2", "UnitSelection 3" })
		{
			Buttons(gui, defence, selection + "/Button=SelectionButtonClicked");
			defence.transform.Find(selection + "/UnitIcon").GetComponent<UISprite>().atlas = atlas;
		}
		Buttons(gui, gui.GetComponent<MissionsCombineSubMenu>().targetParent, "Button - Close=CloseMissionsCombineButtonClicked",
			"Button - Tab1=MissionsCombineTabButtonClicked", "Button - Tab2=MissionsCombineTabButtonClicked", "Button - Tab3=MissionsCombineTabButtonClicked");
		// The missions' daily and achievement tabs lead to the daily missions and achievements screens.
		Buttons(gui, gui.GetComponent<MissionsCombineSubMenu>().DailyMissionsParent, "Button - Open=AchievementsDailyTasksButtonClicked");
		Buttons(gui, gui.GetComponent<MissionsCombineSubMenu>().AchievementMissionsParent, "Button - Open=DailyTasksAchievementsButtonClicked");
		Buttons(gui, gui.GetComponent<AnnouncementSubMenu>().targetParent, "Button - X=CloseAndClaimIfNeeded", "Outside - X=CloseAndClaimIfNeeded",
			"GiftParent/Button - Claim=CloseAndClaimIfNeeded");
		Buttons(gui, gui.GetComponent<NoActionTipsSubMenu>().targetParent, "NoActionTips/Button - Claim=BuildOnNoActionTips",
			"NoActionTips/Button - No more=NoMoreShowNoActionTips", "NoActionTips/Button - Close=closeNoActionTips");
		Buttons(gui, gui.GetComponent<TutorialGUI>().nameInputPopup, "ConfirmButton=NameConfirmClicked", "ChangeButton=NameChangeClicked");
	}

	// ---- small shapes ----

	static Transform Child(string name, Transform parent)
	{
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent, false);
		return g.transform;
	}

	static T Add<T>(string name, Transform parent, string tag = null) where T : Component
	{
		Transform t = Child(name, parent);
		if (tag != null)
		{
			t.gameObject.tag = tag;
		}
		return t.gameObject.AddComponent<T>();
	}

	static GameObject[] Children(string prefix, int count, Transform parent, int first = 1)
	{
		GameObject[] list = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			list[i] = Child(prefix + (i + first), parent).gameObject;
		}
		return list;
	}

	/// <summary>A button whose click sends functionName to the target's object, as the scene wires it.</summary>
	static GameObject Button(string name, Transform parent, Component target, string functionName)
	{
		return Wire(Child(name, parent).gameObject, target, functionName);
	}

	/// <summary>Buttons under an object, each "path=Handler": a click sends Handler to the target's object.</summary>
	static void Buttons(Component target, GameObject parent, params string[] wiring)
	{
		foreach (string button in wiring)
		{
			string[] pathAndHandler = button.Split('=');
			Wire(parent.transform.Find(pathAndHandler[0]).gameObject, target, pathAndHandler[1]);
		}
	}

	static GameObject Wire(GameObject button, Component target, string functionName, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick)
	{
		UIButtonMessage message = button.AddComponent<UIButtonMessage>();
		message.trigger = trigger;
		message.target = target.gameObject;
		message.functionName = functionName;
		return button;
	}

	/// <summary>
	/// A screen's widgets (its public object and UI fields, or only those named) lie in its panel, as the scene
	/// holds them; the engine would make them beside the controller. Fields of the game's own components are left to it.
	/// </summary>
	static void WidgetsIn(Component menu, Transform panel, params string[] only)
	{
		foreach (FieldInfo field in menu.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type type = field.FieldType;
			if (field.GetValue(menu) != null || (only.Length > 0 && Array.IndexOf(only, field.Name) < 0) || field.IsDefined(typeof(HideInInspector))
				|| type.Assembly == typeof(GameStart).Assembly || !(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) || type.IsAbstract)
			{
				continue;
			}
			Transform widget = Child(field.Name, panel);
			field.SetValue(menu, type == typeof(GameObject) ? widget.gameObject : type == typeof(Transform) ? widget : widget.gameObject.AddComponent(type));
		}
	}

	/// <summary>The menus' UI root with the menu camera that NGUI's clicks come through.</summary>
	static Transform MenuRoot(string name)
	{
		Transform root = Add<UIRoot>(name, null).transform;
		Add<Camera>("Camera", root, "MainMenuCamera").gameObject.AddComponent<UICamera>();
		return root;
	}

	/// <summary>The quit dialog of the menus and the game scene: "Button - Claim" quits, "Button - Cancel" closes it.</summary>
	static GameObject ExitDialog(Transform parent, Component logic)
	{
		GameObject dialog = Child("Panel - Exit", parent).gameObject;
		Button("Button - Claim", dialog.transform, logic, "onExit");
		Button("Button - Cancel", dialog.transform, logic, "HideExit");
		return dialog;
	}
}
