using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game scene's start (tag "ResourceGUI"). It caches the scene's controllers, decides which
/// base the scene shows (the player's, an attacked enemy's, a campaign level, a replay), loads it
/// (from the server's answer, the local save or a new game), builds its world objects and then runs
/// the game's timers every frame.
/// </summary>
public class ResourceGUI : MonoBehaviour
{
	/// <summary>The GUI camera; MainNew switches it and its UICamera on at the hand-over.</summary>
	public Camera guiCamera;

	public bool startIsRun = false;

	/// <summary>When the replayed base was taken; harvest times are shifted by the time since.</summary>
	public DateTime replayInitTimestamp = DateTime.MinValue;

	// Starting resources of a new game; the tutorial's harvest lesson expects under 900 coins.
	private const int startCoins = 750;
	private const int startSupplies = 750;
	private const int startMedals = 300;

	// A paused app that stays away longer than this is started again from the main menu.
	private static readonly TimeSpan maxPauseTime = TimeSpan.FromMinutes(5);

	private bool delayedStartRun = false;
	private bool isSceneLoaded = false;
	private DateTime pauseStartTime = DateTime.MinValue;
	private readonly List<int> blockIds = new List<int>();

	private bool isVisiting = false;

	void Awake()
	{
		ControllerHelper.Init();
		ControllerHelper.FindCivilianController();

		GVar gv = GVar.Instance;
		if (gv.playerMap == null)
		{
			gv.playerMap = new PlayerMap();
		}
		if (gv.saveSystem == null)
		{
			gv.saveSystem = new SaveSystem();
		}
		if (!gv.loadFromNet)
		{
			gv.timestamp = DateTime.UtcNow;
		}
		else
		{
			// The scene's base comes with the answer to the user info request the GUI sends now.
			gv.netLoaded = false;
		}

		ChooseMapMode();
	}

	void Start()
	{
		startIsRun = true;
		ControllerHelper.RecheckAfterGuiPrefabInit();

		if (!GVar.Instance.loadFromNet)
		{
			LoadScene();
		}
	}

	void Update()
	{
		GVar gv = GVar.Instance;
		if (!isSceneLoaded)
		{
			if (gv.loadFromNet && gv.netLoaded)
			{
				LoadScene();
			}
			return;
		}

		if (gv.noEnemiesFound && ControllerHelper.inGameGUIController != null && ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Battle)
		{
			ControllerHelper.inGameGUIController.finishWithMedalsPopup.SetNoEnemiesAction();
		}
		RunGameTimers();
	}

	public bool isDelayedStartRun()
	{
		return delayedStartRun;
	}

	#region scene and base loading
	/// <summary>
	/// The scene shows the enemy when going to a battle, the replayed base when a replay was asked
	/// for (SceneHelper.goingToReplay), a visited player's base on a visit (NetClient.visitPlayerId),
	/// else the player's own base. The going-to flags are used up here.
	/// </summary>
	private void ChooseMapMode()
	{
		GVar gv = GVar.Instance;
		PlayerMap.MapMode mode = PlayerMap.MapMode.Home;

		if (gv.goingToBattle || gv.goingToWarBattle)
		{
			mode = PlayerMap.MapMode.EnemyHq;
		}
		else if (SceneHelper.goingToReplay)
		{
			mode = PlayerMap.MapMode.ReplayHq;
		}
		else
		{
			// The server sends the visited player's base with the scene's data.
			isVisiting = gv.loadFromNet && NetClient.visitPlayerId > 0;
		}

		gv.goingToBattle = false;
		gv.goingToWarBattle = false;
		gv.returningToOwnBase = false;
		SceneHelper.goingToReplay = false;
		gv.playerMap.SetCurrentMapMode(mode);
	}

	private void LoadScene()
	{
		GVar gv = GVar.Instance;
		isSceneLoaded = true;

		if (!gv.loadFromNet && (gv.user == null || gv.playerBase == null || gv.doCleanStart || gv.doDevCleanStart))
		{
			LoadLocalPlayer();
		}
		else if (gv.loadFromNet && (gv.playerBase == null || gv.playerBase.GetHQ() == null))
		{
			// A new account: the server holds no base for it yet.
			CreateNewGame(false);
		}

		PreparePlayer();

		Base.Core.Base shownBase = gv.playerBase;
		switch (gv.playerMap.GetCurrentMapMode())
		{
		case PlayerMap.MapMode.EnemyHq:
			shownBase = LoadEnemy() ? gv.enemyBase : null;
			break;
		case PlayerMap.MapMode.Home:
			if (isVisiting)
			{
				isVisiting = gv.enemyBase != null;
				shownBase = isVisiting ? gv.enemyBase : gv.playerBase;
			}
			break;
		case PlayerMap.MapMode.ReplayHq:
			gv.enemyUser = gv.user;
			gv.enemyBase = SaveSystem.FromBytes<Base.Core.Base>(SaveSystem.ToBytes(gv.playerBase));
			replayInitTimestamp = gv.timestamp;
			shownBase = gv.enemyBase;
			break;
		}

		if (shownBase != null)
		{
			ShowBase(shownBase, shownBase == gv.playerBase ? gv.user : gv.enemyUser);
		}

		if (gv.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq && shownBase != null)
		{
			gv.enemyLoadedFromServer = true;
		}

		if (gv.loadFromNet)
		{
			SceneChangeCircleAnimation circle = FindObjectOfType<SceneChangeCircleAnimation>();
			if (circle != null)
			{
				circle.netLoaded = true;
			}
		}

		delayedStartRun = true;
	}

	/// <summary>
	/// The local save's game (slot 1), or a new game when asked for or when there is none.
	/// </summary>
	private void LoadLocalPlayer()
	{
		GVar gv = GVar.Instance;
		bool devStart = gv.doDevCleanStart;
		bool clean = gv.doCleanStart || devStart;
		gv.doCleanStart = false;
		gv.doDevCleanStart = false;

		int slot = gv.saveSystem.GetCurrentSaveSlotNumber();
		gv.saveSystem.SetCurrentSaveSlotNumber(1);
		bool loaded = !clean && gv.saveSystem.Load();
		if (!loaded)
		{
			CreateNewGame(devStart);
			gv.saveSystem.Save(false);
		}
		gv.saveSystem.SetCurrentSaveSlotNumber(slot);
	}

	/// <summary>
	/// The base the tutorial starts from: construction yard 100, HQ 101 and alliance building 102
	/// (so the shop's first building gets id 103), a few obstacles, and the starting resources. A
	/// developer start skips the tutorial. The server's id and name of the user are kept.
	/// </summary>
	private static void CreateNewGame(bool devStart)
	{
		GVar gv = GVar.Instance;
		User user = new User();
		if (gv.user != null)
		{
			user.userID = gv.user.userID;
			user.name = gv.user.name;
		}
		user.coins = startCoins;
		user.supplies = startSupplies;
		user.medals = startMedals;
		user.gameStartedTime = gv.timestamp;
		if (devStart)
		{
			user.tutorial.tutorialStatus = TutorialStatus.Finished;
		}
		gv.user = user;

		Base.Core.Base b = new Base.Core.Base();
		gv.playerBase = b;

		int middle = HqMap.worldSideSize / 2;
		int hqSize = gv.GetBuildingSize(BuildingType.HQ);
		int yardSize = gv.GetBuildingSize(BuildingType.ConstructionYard);
		int allianceSize = gv.GetBuildingSize(BuildingType.AllianceBuilding);
		int hqX = middle - hqSize / 2;
		AddStartBuilding(b, BuildingType.ConstructionYard, new Vector2i(hqX - yardSize - 2, middle - yardSize / 2));
		AddStartBuilding(b, BuildingType.HQ, new Vector2i(hqX, middle - hqSize / 2));
		AddStartBuilding(b, BuildingType.AllianceBuilding, new Vector2i(hqX + hqSize + 2, middle - allianceSize / 2));
		b.FirstTimeInit();

		int[,] obstacles = { { 8, 8 }, { 50, 10 }, { 10, 48 }, { 47, 47 }, { 22, 52 }, { 52, 30 }, { 5, 28 }, { 34, 6 } };
		DestroyableBase.DestroyableType[] obstacleTypes =
		{
			DestroyableBase.DestroyableType.Tree01, DestroyableBase.DestroyableType.Rock01, DestroyableBase.DestroyableType.Tree02,
			DestroyableBase.DestroyableType.Rock02, DestroyableBase.DestroyableType.TreeStump01, DestroyableBase.DestroyableType.Ruins01,
			DestroyableBase.DestroyableType.Tree03, DestroyableBase.DestroyableType.GiftBox01
		};
		for (int i = 0; i < obstacleTypes.Length; i++)
		{
			b.AddDestroyable(obstacleTypes[i], i + 1, new Vector2i(obstacles[i, 0], obstacles[i, 1]));
		}

		b.RecalculateStorage();
	}

	private static void AddStartBuilding(Base.Core.Base b, BuildingType type, Vector2i botLeft)
	{
		b.AddBuildingImmediately(type);
		b.SetLatestBuildingPos(botLeft);
	}

	/// <summary>
	/// Brings a loaded player up to this version of the game and starts its timers' first check.
	/// </summary>
	private void PreparePlayer()
	{
		GVar gv = GVar.Instance;
		gv.user.GenerateCampaigns();
		gv.playerBase.RecheckValuesThatMightChangeInGameUpdates();
		gv.playerBase.AddEmptyUnitSlotsIfNeeded();
		gv.playerBase.AddEmptyBattleCardSlotsIfNeeded();
		gv.playerBase.RecalculateStorage();
	}

	/// <summary>
	/// Puts the enemy into GVar: a campaign level from its layout file, the attacked base of the
	/// local save (slot 2) offline, or what the server sent. False, with the "no enemies" notice
	/// to come, when there is none.
	/// </summary>
	private bool LoadEnemy()
	{
		GVar gv = GVar.Instance;
		bool found;
		if (gv.singlePlayerBattle)
		{
			found = LoadCampaignLevel(gv.forceLoadEnemyName);
		}
		else if (!gv.loadFromNet)
		{
			gv.saveSystem.SetCurrentSaveSlotNumber(2);
			found = gv.saveSystem.Load();
		}
		else
		{
			found = gv.enemyBase != null && gv.enemyUser != null;
		}

		if (found && gv.enemyBase.GetHQ() != null)
		{
			// An opponent found (the find-match screen's or the next one) costs the price the screens show; a revenge costs nothing.
			if (!gv.singlePlayerBattle && !gv.revengeBattle)
			{
				gv.user.UseResource(new GameResource(gv.GetPriceOfFindNextEnemy(), GameResource.ResourceType.Coins));
			}
			return true;
		}

		// The notice shows once the battle's GUI has started (its start hides every popup): see Update.
		gv.noEnemiesFound = true;
		return false;
	}

	/// <summary>
	/// A campaign level ("campaign/level", as FindMatchSubMenu names it) from
	/// Resources/Levels/&lt;level&gt;.txt: one object a line, "Name x y [level]" where Name is a
	/// building type or a destroyable type and (x, y) its bottom-left cell; '#' starts a comment.
	/// </summary>
	private static bool LoadCampaignLevel(string levelName)
	{
		if (string.IsNullOrEmpty(levelName))
		{
			return false;
		}
		levelName = levelName.Substring(levelName.LastIndexOf('/') + 1);
		TextAsset level = Resources.Load("Levels/" + levelName) as TextAsset;
		if (level == null)
		{
			return false;
		}

		GVar gv = GVar.Instance;
		User enemy = new User();
		enemy.name = LocalizationHelper.GetShortCampaignName(gv.currentSinglePlayerCampaign);
		enemy.level = gv.currentSinglePlayerLevel + 1;
		Base.Core.Base b = new Base.Core.Base();
		int destroyableId = 1;

		foreach (string rawLine in level.text.Split('\n'))
		{
			string line = rawLine.Split('#')[0].Trim();
			string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < 3)
			{
				continue;
			}

			Vector2i pos = new Vector2i(int.Parse(parts[1]), int.Parse(parts[2]));
			BuildingType buildingType;
			DestroyableBase.DestroyableType destroyableType;
			if (Enum.TryParse(parts[0], out buildingType))
			{
				b.AddBuildingImmediately(buildingType);
				b.SetLatestBuildingPos(pos);
				if (parts.Length > 3)
				{
					b.GetLatestAddedBuilding().level = byte.Parse(parts[3]);
				}
			}
			else if (Enum.TryParse(parts[0], out destroyableType))
			{
				b.AddDestroyable(destroyableType, destroyableId++, pos);
			}
		}

		if (b.GetHQ() == null)
		{
			return false;
		}

		b.FirstTimeInit();
		b.RecalculateStorage();
		gv.enemyUser = enemy;
		gv.enemyBase = b;
		return true;
	}

	/// <summary>
	/// Builds the world of a base: the ground, its blocked cells, its buildings and obstacles.
	/// </summary>
	private void ShowBase(Base.Core.Base shownBase, User owner)
	{
		if (ControllerHelper.generateGround != null)
		{
			ControllerHelper.generateGround.Generate(shownBase.terrainType, HqMap.worldSideSize);
		}

		ReadBaseBlockMap(owner != null ? owner.currentLayout : GVar.Instance.user.currentLayout);

		if (ControllerHelper.buildingController != null)
		{
			ControllerHelper.buildingController.CreateBaseObjects(shownBase);
		}

		if (ControllerHelper.civilianController != null)
		{
			ControllerHelper.civilianController.CreateCivilians();
		}
	}

	/// <summary>
	/// Blocks the cells the base layout keeps free of buildings: Resources/Layouts/&lt;terrain&gt;_&lt;layout&gt;.txt
	/// (or &lt;layout&gt;.txt) lists "x y size" squares; with no file the whole map is open.
	/// </summary>
	public void ReadBaseBlockMap(string layoutName)
	{
		HqMap map = GVar.Instance.playerMap.GetCurrentMap();
		foreach (int id in blockIds)
		{
			map.RemoveBuilding(id);
		}
		blockIds.Clear();

		Base.Core.Base shownBase = GVar.Instance.GetCurrentBase();
		TerrainType terrain = shownBase != null ? shownBase.terrainType : TerrainType.Sand;
		TextAsset layout = (Resources.Load("Layouts/" + terrain + "_" + layoutName) as TextAsset) ?? (Resources.Load("Layouts/" + layoutName) as TextAsset);
		if (layout == null)
		{
			return;
		}

		foreach (string rawLine in layout.text.Split('\n'))
		{
			string[] parts = rawLine.Split('#')[0].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < 3)
			{
				continue;
			}
			int id = -1 - blockIds.Count;
			if (map.PlaceBuilding(id, new Vector2i(int.Parse(parts[0]), int.Parse(parts[1])), int.Parse(parts[2])))
			{
				blockIds.Add(id);
			}
		}
	}

	public void ChangeStuffWhenTerrainChange()
	{
		if (ControllerHelper.generateGround != null && GVar.Instance.GetCurrentBase() != null)
		{
			ControllerHelper.generateGround.ChangeTerrain(GVar.Instance.GetCurrentBase().terrainType);
		}
	}

	public GameObject GetPrefabByType(BuildingType buildingType)
	{
		return Resources.Load("Prefabs/Buildings/" + buildingType) as GameObject;
	}
	#endregion

	#region timers and pause
	/// <summary>
	/// Game time: offline the clock itself, online the server's time moved on by the time passed
	/// here. Then the events that came due and the builds, upgrades and clearings that finished.
	/// </summary>
	private void RunGameTimers()
	{
		GVar gv = GVar.Instance;
		DateTime now = DateTime.Now;
		if (!gv.loadFromNet)
		{
			gv.timestamp = DateTime.UtcNow;
		}
		else if (gv.lastTimestamp != DateTime.MinValue)
		{
			gv.timestamp = gv.timestamp.Add(now - gv.lastTimestamp);
		}
		gv.lastTimestamp = now;

		if (gv.playerBase == null)
		{
			return;
		}

		gv.playerBase.gameEventSystem.CheckListAndProcessHappenedEvents(gv.timestamp);
		gv.playerBase.CheckBuildingsBuilt();
		gv.playerBase.CheckBuildingsUpgrade();
		gv.playerBase.CheckDestroyables();
		gv.playerBase.RecalculateStorage();
	}

	/// <summary>
	/// Holds the world still (the tutorial pauses the battle while it talks).
	/// </summary>
	public void PauseGame()
	{
		Time.timeScale = 0f;
	}

	public void ResumeGame()
	{
		Time.timeScale = 1f;
	}

	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			pauseStartTime = DateTime.UtcNow;
			SaveLocalGame();
			return;
		}

		if (GVar.Instance.loadFromNet && pauseStartTime != DateTime.MinValue && DateTime.UtcNow - pauseStartTime > maxPauseTime)
		{
			GVar.Instance.LoadMainMenu();
		}
		pauseStartTime = DateTime.MinValue;
	}

	void OnApplicationQuit()
	{
		SaveLocalGame();
	}

	/// <summary>
	/// A local game keeps the player's base in save slot 1 when the game is left, for Main.cs's
	/// "Continue local game".
	/// </summary>
	private void SaveLocalGame()
	{
		GVar gv = GVar.Instance;
		if (!gv.loadFromNet && startIsRun && gv.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.PlayerBase)
		{
			int slot = gv.saveSystem.GetCurrentSaveSlotNumber();
			gv.saveSystem.SetCurrentSaveSlotNumber(1);
			gv.saveSystem.Save(false);
			gv.saveSystem.SetCurrentSaveSlotNumber(slot);
		}
	}

	/// <summary>
	/// Forgets the current pause (time spent in the store during a purchase is not time away).
	/// </summary>
	public void ResetPauseTime()
	{
		pauseStartTime = DateTime.MinValue;
	}
	#endregion
}
