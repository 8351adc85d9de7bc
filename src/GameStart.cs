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
		Add<UIPanel>("BuildingSprites", root, "BuildingSpritesPanel");

		InGameGUIController gui = Add<InGameGUIController>("GUIController", root, "GUIController");
		gui.contextMenuParent = Child("ContextMenu", gui.transform).gameObject;
		gui.contextButtons = Children("Button - Context ", 7, gui.contextMenuParent.transform);
		foreach (GameObject button in gui.contextButtons)
		{
			Child("Label", button.transform);
			Child("Sprite", button.transform);
		}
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

		// What the screens point at outside their panels, and the lists the engine can't size.
		TutorialGUI tutorial = gui.GetComponent<TutorialGUI>();
		tutorial.shopButtonObject = Button("shopButton", gui.transform, gui.GetComponent<ShopSubMenu>(), "ShopButtonClicked");
		tutorial.contextMenuButton1Object = gui.contextButtons[0];
		tutorial.contextMenuButton2Object = gui.contextButtons[1];
		tutorial.contextMenuButton3Object = gui.contextButtons[2];
		tutorial.contextMenuButton4Object = gui.contextButtons[3];
		tutorial.contextMenuButton5Object = gui.contextButtons[4];
		BattleSubMenu battle = gui.GetComponent<BattleSubMenu>();
		Transform battlePanel = battle.targetParent.transform;
		battle.unitSlotPositions = Children("UnitSlotPosition ", 8, battlePanel);
		battle.cardSlotPositions = Children("CardSlotPosition ", 3, battlePanel);
		battle.bulletBgs = Children("BulletBg ", 3, battlePanel);
		battle.visibleBullets = Children("Bullet ", 3, battlePanel);
		battle.fullBullets = Children("FullBullet ", 3, battlePanel);
		battle.fullWarBullets = Children("FullWarBullet ", 3, battlePanel);
		foreach (GameObject bullet in battle.visibleBullets)
		{
			Child("ShowParticle", bullet.transform);
		}
		battle.endBattleButtonLabel = Add<UILabel>("Label", Button("Button - End battle", battlePanel, battle, "EndBattleButtonClicked").transform);
		ShopSubMenu shop = gui.GetComponent<ShopSubMenu>();
		// Not named after the fields: the shop clears its list of every object whose name holds "Shop".
		shop.tabletShopScroll = Child("Scroll - Tablet items", shop.targetParent.transform).gameObject;
		shop.phoneShopScroll = Child("Scroll - Phone items", shop.targetParent.transform).gameObject;
		SpItemSubMenu spItem = gui.GetComponent<SpItemSubMenu>();
		spItem.ItemObjList = Children("item_", 5, spItem.targetParent.transform, 0);
		BagSubMenu bag = gui.GetComponent<BagSubMenu>();
		bag.ItemList = Children("Item ", 8, bag.targetParent.transform);
		ChatSubMenu chat = gui.GetComponent<ChatSubMenu>();
		chat.unitSlotPositions = Array.ConvertAll(Children("UnitSlotPosition ", 7, chat.targetParent.transform), g => g.transform);
		SelectDefenceUnitSubMenu defence = gui.GetComponent<SelectDefenceUnitSubMenu>();
		defence.unitSelectionPositions = Array.ConvertAll(Children("UnitSelectionPosition ", 3, defence.targetParent.transform), g => g.transform);

		foreach (SubMenuBase menu in gui.GetComponents<SubMenuBase>())
		{
			WidgetsIn(menu, menu.targetParent.transform);
		}
		Wire(shop.targetParent.transform, "Button - X", shop, "ShopCloseButtonClicked");
		Wire(shop.backButton.gameObject, shop, "ShopBackButtonClicked");
		Wire(shop.tabletCategoriesScroll.transform, "UIGrid/Item 0/Top/Select", shop, "ShopCategoryClicked");
		Wire(shop.tabletCategoriesScroll.transform, "UIGrid/Item 0/Bot/Select", shop, "ShopCategoryClicked");
		foreach (string card in new[] { "Scroll - Tablet items/UIGrid/Item 0/Top/", "Scroll - Tablet items/UIGrid/Item 0/Bot/", "Scroll - Phone items/UIGrid/Item 0/" })
		{
			Wire(shop.targetParent.transform, card + "front/Buy", shop, "ShopSelectBuildingButtonClicked");
			Wire(shop.targetParent.transform, card + "front/InfoButton", shop, "BuildingInfoButtonClicked");
			Wire(shop.targetParent.transform, card + "back/BackButton", shop, "BuildingInfoBackButtonClicked");
		}
		Wire(battle.nextEnemyButton, battle, "BattleNextEnemyClicked");
		Wire(Child("Button - OK", battle.battleEndWindow.transform).gameObject, battle, "BattleEndOkClicked");
		Wire(battle.btnExpression, battle, "ExpressionBtnClicked");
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

	static GameObject Wire(Transform parent, string path, Component target, string functionName)
	{
		return Wire(parent.Find(path).gameObject, target, functionName);
	}

	static GameObject Wire(GameObject button, Component target, string functionName)
	{
		UIButtonMessage message = button.AddComponent<UIButtonMessage>();
		message.target = target.gameObject;
		message.functionName = functionName;
		return button;
	}

	/// <summary>
	/// A screen's widgets (its public object and UI fields) lie in its panel, as the scene holds them; the
	/// engine would make them beside the controller. Fields of the game's own components are left to it.
	/// </summary>
	static void WidgetsIn(Component menu, Transform panel)
	{
		foreach (FieldInfo field in menu.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type type = field.FieldType;
			if (field.GetValue(menu) != null || field.IsDefined(typeof(HideInInspector)) || type.Assembly == typeof(GameStart).Assembly
				|| !(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) || type.IsAbstract)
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

	/// <summary>The quit dialog of the menus: "Button - Claim" quits, "Button - Cancel" closes it.</summary>
	static GameObject ExitDialog(Transform parent, Component logic)
	{
		GameObject dialog = Child("Panel - Exit", parent).gameObject;
		Button("Button - Claim", dialog.transform, logic, "onExit");
		Button("Button - Cancel", dialog.transform, logic, "HideExit");
		return dialog;
	}
}
