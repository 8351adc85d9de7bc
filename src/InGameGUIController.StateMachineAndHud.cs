/*
 * Keeps the in-game HUD in step with the game through one screen state and a per-frame upkeep
 * loop. Update waits until the user exists and the player data has arrived, then starts
 * DelayedStart once; it readies the screens, fills the HUD and picks the first state from the kind
 * of scene loaded. After that, Update consumes flags set by the server listeners, the purchase
 * agent and the idle timer, refreshes resources, timers and health bars every frame, refreshes
 * bubbles and harvest buttons four times a second, and offers waiting screens while in Basic.
 * ChangeStateTo is the single path between screens. Actions that need a popup's confirmation keep
 * their target in a lastX field until the popup's callback reads it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The HUD controller's state machine, notices, context menu actions and the HUD's upkeep: the
/// screens are SubMenuBase components on this object, one per state; the chat, the message dialog
/// and the finish-with-medals popup are overlays shown beside the state.
/// </summary>
public partial class InGameGUIController : MonoBehaviour
{
	/// <summary>
	/// Idle time after which the no-action tips look for something to suggest.
	/// </summary>
	private const double noActionTimeoutMilliseconds = 60000d;
	/// <summary>
	/// Seconds a notice rises before it is destroyed. The harvest amount label uses half of it, one
	/// second with the value 2.
	/// </summary>
	private const float notificationShowTime = 2f;
	/// <summary>
	/// Local units a notice rises. For example, a notice created at y 0 ends at y 120 after two
	/// seconds, and a harvest amount label rises 60 in one second.
	/// </summary>
	private const float notificationRise = 120f;
	/// <summary>
	/// World widgets (bubbles, harvest buttons, timers) are checked this often, not every frame.
	/// </summary>
	private const float worldWidgetsUpdateInterval = 0.25f;

	/// <summary>
	/// Found once in Awake and may stay null. The fade helpers then do nothing, and
	/// GetSceneChangeFadeInTime falls back to blackCloudFadeDuration.
	/// </summary>
	private SceneChangeCircleAnimation sceneChangeCircleAnimation;
	/// <summary>
	/// Set as DelayedStart begins, so Update starts the coroutine only once even though its start
	/// condition stays true on later frames.
	/// </summary>
	private bool delayedStartStarted = false;
	/// <summary>
	/// One of the two triggers Update checks before it starts DelayedStart; the other is
	/// GVar.Instance.netLoaded.
	/// </summary>
	private bool playerInfoReceived = false;
	/// <summary>
	/// Only the latest war event is kept. If a start and then an end arrive before the panel is
	/// shown, the panel shows the end.
	/// </summary>
	private bool lastWarMessageWasStart = false;
	/// <summary>
	/// Written by the timer's Elapsed handler and read and cleared in Update, so the flag is
	/// volatile.
	/// </summary>
	private volatile bool noActionTimerElapsed = false;
	/// <summary>
	/// True while the tutorial's button hidings are in force. Update then re-runs
	/// DoTutorialHUDHidings once the tutorial is no longer Started, which brings the buttons back,
	/// and UpdateAllianceInfo leaves the war button alone meanwhile.
	/// </summary>
	private bool areTutorialHudHidingsOn = false;
	/// <summary>
	/// Time.time values in seconds; Update acts when Time.time reaches them and then moves them
	/// forward by the interval.
	/// </summary>
	private float nextWorldWidgetsUpdateTime = 0f;
	private float nextShieldUpdateTime = 0f;
	/// <summary>
	/// Timers of obstacles being cleared, keyed by destroyable id. They are kept apart from the
	/// building timers, so a destroyable id and a building id never share one dictionary.
	/// </summary>
	private Dictionary<int, GameObject> destroyableTimerGameObjects = new Dictionary<int, GameObject>();
	/// <summary>
	/// Each timer object maps to the world transform it follows. RemoveTimer drops the entry
	/// together with the timer. A target that has been destroyed compares equal to null, and
	/// ShowTimer then stops moving that timer.
	/// </summary>
	private Dictionary<GameObject, Transform> timerTargets = new Dictionary<GameObject, Transform>();
	/// <summary>
	/// The health a building had when its bar was removed: the bar comes back only on new damage.
	/// </summary>
	private Dictionary<int, float> removedBarHealth = new Dictionary<int, float>();

	void Awake()
	{
		// The scene's layout gives the shown positions; the hide pass moves things away from them.
		if (topMid != null) topMidShowPosition = topMid.transform.localPosition;
		if (topLeftCorner != null) topLeftCornerShowPosition = topLeftCorner.transform.localPosition;
		if (topRightCorner != null) topRightCornerShowPosition = topRightCorner.transform.localPosition;
		if (botLeftCorner != null) botLeftCornerShowPosition = botLeftCorner.transform.localPosition;
		if (botRightCorner != null) botRightCornerShowPosition = botRightCorner.transform.localPosition;
		if (contextMenuParent != null) contextMenuShowPosition = contextMenuParent.transform.localPosition;
		// FindObjectOfType gives null when the scene has no such object; every use checks for
		// that.
		sceneChangeCircleAnimation = FindObjectOfType<SceneChangeCircleAnimation>();
	}

	void OnDestroy()
	{
		// Each listener removed here is a handler in the Server listeners region.
		// PlayerAllianceInfoUpdated is removed from two events, alliance data received and
		// alliance changed.
		ServerGUIBridge.RemoveListenerFromPlayerAndAllianceInfoReceived(PlayerAndAllianceInfoReceived);
		ServerGUIBridge.RemoveListenerFromWarStarted(WarStarted);
		ServerGUIBridge.RemoveListenerFromWarEnded(WarEnded);
		ServerGUIBridge.RemoveListenerFromPlayerAllianceDataReceived(PlayerAllianceInfoUpdated);
		ServerGUIBridge.RemoveListenerFromPlayerAllianceChanged(PlayerAllianceInfoUpdated);
		ServerGUIBridge.RemoveListenerFromDailyMissionsReceived(NewDailyMissionsReceived);
		// Disposing the timer stops further Elapsed calls. Setting it to null lets a later
		// startNoActionTimer build a fresh one.
		if (NoActionTimer != null)
		{
			NoActionTimer.Dispose();
			NoActionTimer = null;
		}
	}

	#region Start
	/// <summary>
	/// Runs once the scene's base is loaded: every screen is initialised and hidden, the HUD is
	/// filled and the scene's first state is entered.
	/// </summary>
	private IEnumerator DelayedStart()
	{
		// Set before the first yield, so the Update of the next frame already sees it and does not
		// start a second coroutine.
		delayedStartStarted = true;
		// Every screen's Start runs first (Init needs the templates they find), and the world
		// loads the scene's base.
		yield return null;
		// Waits while the resource GUI exists but has not run its own delayed start, or while the
		// user or the player base is still missing. A null resourceGUI does not hold the wait.
		while ((ControllerHelper.resourceGUI != null && !ControllerHelper.resourceGUI.isDelayedStartRun()) || GVar.Instance.user == null || GVar.Instance.playerBase == null)
		{
			yield return null;
		}

		IAPAgent.InitIfNeeded();
		// The scene change animation is told about a network load only when the base came from the
		// net.
		if (sceneChangeCircleAnimation != null && GVar.Instance.loadFromNet)
		{
			sceneChangeCircleAnimation.netLoaded = true;
		}

		// The templates stay in the scene inactive. Every clone made from them with
		// NGUITools.AddChild is switched on explicitly.
		foreach (GameObject template in new GameObject[] { redNotificationText, whiteNotificationText, timerCloneable, harvestButtonCloneable, buildingBubbleCloneable })
		{
			if (template != null)
			{
				template.SetActive(false);
			}
		}
		if (harvestAmountLabelCloneable != null)
		{
			harvestAmountLabelCloneable.gameObject.SetActive(false);
		}
		if (okCancelParent != null)
		{
			WireButton(okCancelParent.transform.Find("Button - OK").gameObject, "OkButtonClicked");
			WireButton(okCancelParent.transform.Find("Button - Cancel").gameObject, "CancelButtonClicked");
			okCancelParent.SetActive(false);
			// UpdateOkCancel toggles the OK/Cancel parent only when the placing state differs from
			// this flag, so the flag has to match the hidden parent from the start.
			okCancelVisible = false;
		}
		if (showVideoParent != null)
		{
			showVideoParent.SetActive(false);
			showVideoVisible = false;
		}
		WireHudButtons();

		// The finish-with-medals popup gets no Init here and is hidden by its own method below.
		// The chat and the message dialog are left to HideChatMenu and HideMessageDialog, which
		// act only when their visibility flags are set.
		foreach (SubMenuBase menu in GetAllSubMenus())
		{
			if (menu == finishWithMedalsPopup)
			{
				continue;
			}
			menu.Init();
			if (menu != chatSubMenu && menu != messageDialog)
			{
				menu.HideSubMenu(false);
			}
		}
		// HideFinishWithMedalsPopup acts only while finishWithMedalsVisible is true, as do
		// HideChatMenu and HideMessageDialog with their own flags.
		HideFinishWithMedalsPopup(false);
		HideChatMenu(false);
		HideMessageDialog();
		HideBlackVeil(false);
		HideCinematicBars(false);
		RestBuildingText();
		HideNetLoadingIndicator();

		// During the tutorial the tutorial screen shows without animation, and the HUD buttons are
		// cut down for the current step.
		if (GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started)
		{
			ShowTutorial(false);
			DoTutorialHUDHidings(GVar.Instance.user.tutorial.currentStep);
		}
		else if (tutorialSubMenu != null)
		{
			HideTutorial(false);
		}

		// These calls fill the HUD from the current user and base before the first state change.
		UpdatePlayerName();
		UpdateAllianceInfo();
		ShieldTimeUpdated();
		updateVipIcon();
		SetNewBuildingsBadge(GVar.Instance.user.GetTotalNewBuildingsAvailable());
		SetEditorBadgeNumber(GVar.Instance.user.CountEditorBadgeNumber());
		// The battle log keeps the latest attacks and defences.
		GVar.Instance.user.ForceCleanBattleLogAttackMessagesIfNeeded();
		GVar.Instance.user.ForceCleanBattleLogDefenceMessagesIfNeeded();
		SetBadge(logBadge, logBadgeNumber, CountUncheckedDefences());
		// A stored level of zero or less counts as never stored and is set to the current level.
		// Otherwise a first start at experience level 7 would make ShowWaitingScreens count levels
		// 1 to 7 as new and show a level-up screen.
		if (GVar.Instance.user.lastLevelUpLevel <= 0)
		{
			GVar.Instance.user.lastLevelUpLevel = GVar.Instance.GetExperienceLevel(GVar.Instance.user.xp);
		}
		// The same holds for the HQ level, when the base has an HQ.
		if (GVar.Instance.user.lastHqLevelUpLevel <= 0 && GVar.Instance.playerBase.GetHQ() != null)
		{
			GVar.Instance.user.lastHqLevelUpLevel = GVar.Instance.playerBase.GetHQ().level;
		}

		// The scene's kind decides the first state: a visit, a battle, a replay or the own base.
		currentState = InGameGUIState.Nothing;
		// A visit is told by the scene's name. A battle and a replay are told by the player map's
		// mode. Anything else, including a missing player map, starts the own base.
		if (Application.loadedLevelName == SceneHelper.visitScene)
		{
			ChangeStateTo(InGameGUIState.VisitOtherBase);
		}
		else if (GVar.Instance.playerMap != null && GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq)
		{
			ChangeStateTo(InGameGUIState.Battle);
		}
		else if (GVar.Instance.playerMap != null && GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.ReplayHq)
		{
			ChangeStateTo(InGameGUIState.Replay);
		}
		else
		{
			ChangeStateTo(InGameGUIState.Basic);
			// DoStartAtHome may change the state again, for instance back to the screen open
			// before a visit.
			DoStartAtHome();
		}
		// Update does its per-frame upkeep only once this is true, that is after the first state
		// has been entered.
		isDelayedStartDone = true;
	}

	/// <summary>
	/// Back at the own base: reopen what a visit left, show the day's in-game tip, tell about
	/// attacks while away, remind of the month card and of an expired one.
	/// </summary>
	private void DoStartAtHome()
	{
		// The first start at home of a day sends the daily state report, which stamps the day.
		if (PlayerPrefs.GetString(PlayerPrefsKeys.LastLoginDate, string.Empty) != DateTime.Now.Date.ToString("yyyy-MM-dd"))
		{
			// The stamp is compared as a yyyy-MM-dd string of the local date, so a second start on
			// the same day skips the report.
			Statistics.sendStateEveryday();
		}
		// Coming back from a visit reopens the screen and the chat left behind and skips the rest,
		// including the tips and the month card checks.
		if (GVar.Instance.shouldOpenMenuAfterVisit)
		{
			GVar.Instance.shouldOpenMenuAfterVisit = false;
			ChangeStateTo(GVar.Instance.backFromVisitInGameGUIState);
			ShowChatMenu();
			return;
		}
		// During the tutorial no tips, dialogs or reminders are shown.
		if (GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started)
		{
			return;
		}
		GVar.Instance.user.CheckAdditionalIngameTipsAndShowIfNeeded();
		// The message dialog opens only when some defence is still unchecked.
		if (CountUncheckedDefences() > 0)
		{
			ShowMessageDialog();
		}
		// Holding a VIP construction yard without an active VIP leads to the removal prompt; only
		// otherwise does the daily start run, so the two never happen together.
		if (!GVar.Instance.user.avalableVip() && GVar.Instance.playerBase.CountBuildingsOfType(BuildingType.ConstructionYard_VIP) > 0)
		{
			showRemoveVipYard();
		}
		else
		{
			doStartEveryday();
		}
	}

	private SubMenuBase[] GetAllSubMenus()
	{
		// Listed in a fixed order, and DelayedStart initialises the screens in that order. The
		// finish-with-medals popup, the chat and the message dialog are included and treated apart
		// there.
		SubMenuBase[] all = new SubMenuBase[]
		{
			shopSubMenu, trainSubMenu, battleSubMenu, messageDialog, infoBuildingSubMenu, buildingUpgradeSubmenu,
			findMatchSubMenu, selectDefenceUnitSubMenu, techCenterSubMenu, allianceSubMenu, allianceWarSubMenu,
			achievementsSubMenu, tutorialSubMenu, finishWithMedalsPopup, chatSubMenu, topListSubmenu,
			attackDefenceLogSubMenu, warStartedEndedSubMenu, settingsSubMenu, replaySubMenu, creditsSubMenu,
			rankTimerSubMenu, allianceInfoSubMenu, levelUpSubMenu, discountSubMenu, announcementSubMenu,
			buildingReinforcementSubMenu, researchCenterSubMenu, dailyTasksSubMenu, NoActionTips, BagMenu,
			SpItemMenu, EventMenu, VipTimeoutMenu, missionsCombineMenu, dlgMonthCard
		};
		// Screens not assigned in the scene are dropped, so callers never see a null entry.
		return Array.FindAll(all, menu => menu != null);
	}

	private void WireHudButtons()
	{
		// WireButton skips null buttons, so a button the scene does not have is left out here
		// without an error.
		WireButton(bagButton, "BagButtonClicked");
		WireButton(chatButton, "ChatButtonClicked");
		WireButton(settingsButton, "SettingsButtonClicked");
		WireButton(logsButton, "LogsButtonClicked");
		WireButton(leaderBoardButton, "LeaderBoardButtonClicked");
		WireButton(dailyTasksButton, "DailyTasksButtonClicked");
		WireButton(eventButton, "EventButtonClicked");
		WireButton(vipButton, "VipButtonClicked");
		WireButton(warButton, "WarButtonClicked");
		WireButton(editorButton, "EditorButtonClicked");
		WireButton(allianceParent, "AllianceButtonClicked");
		WireButton(battleRankParent, "RankButtonClicked");
		// The find-match screen opens itself; it is a component on this object too.
		WireButton(battleButton, "FindMatchMenuOpenClicked");
		if (visitOtherHud != null)
		{
			// The Home button is looked up by name under the visit HUD.
			WireButton(visitOtherHud.transform.Find("Button - Home").gameObject, "VisitHomeButtonClicked");
		}
		if (messageDialog != null && messageDialog.topicTextLabel != null)
		{
			// The dialog's OK button is found as a sibling of the topic label's parent.
			WireButton(messageDialog.topicTextLabel.transform.parent.Find("Button - OK").gameObject, "MessageDialogOkClicked");
		}
		if (contextButtons != null)
		{
			// All context buttons share one handler, which tells them apart by their place in
			// contextButtons.
			foreach (GameObject button in contextButtons)
			{
				WireButton(button, "ContextMenuButtonClicked");
			}
		}
	}

	/// <summary>
	/// Points the button's message at this object, as the scene's buttons are wired.
	/// </summary>
	private void WireButton(GameObject button, string functionName)
	{
		// A null button is ignored, which lets the HUD wiring pass optional buttons.
		if (button == null)
		{
			return;
		}
		UIButtonMessage message = button.GetComponent<UIButtonMessage>();
		// NGUI's UIButtonMessage sends functionName to the target by name and passes the button
		// object along. The name must therefore match a public method here, and
		// ContextMenuButtonClicked and HarvestButtonClicked use the passed object.
		message.target = gameObject;
		message.functionName = functionName;
	}
	#endregion

	#region State machine
	public InGameGUIState GetCurrentState()
	{
		return currentState;
	}

	/// <summary>
	/// Hides the old state's screen and shows the new one's. The basic HUD shows only in Basic
	/// (and under the idle tips); other screens cover it with the black veil.
	/// </summary>
	public void ChangeStateTo(InGameGUIState newState)
	{
		// oldState is kept so the Basic branch below can tell whether the player came back from
		// the shop.
		oldState = currentState;
		SubMenuBase oldMenu = GetSubMenuOfState(oldState);
		SubMenuBase newMenu = GetSubMenuOfState(newState);
		currentState = newState;

		// When both states map to the same screen, or when the state does not change, the screen
		// is neither hidden nor shown again; the corners and the veil are still set.
		if (oldMenu != null && oldMenu != newMenu)
		{
			oldMenu.HideSubMenu(true);
		}

		// Opening the shop while the context menu shows is remembered, so that coming back to
		// Basic straight from the shop can reopen the menu.
		if (newState == InGameGUIState.Shop && contextMenuVisible)
		{
			didShopHideContextMenu = true;
		}
		// Any state other than Basic closes the context menu and the building name over the
		// selection.
		if (newState != InGameGUIState.Basic)
		{
			HideContextMenu(true);
			HideBuildingText();
		}

		// The HUD corners show in Basic, NoActionTips and Editor and move away in every other
		// state.
		bool hud = IsHudState(newState);
		DoTopCorners(hud);
		DoBottomCorners(hud);
		if (visitOtherHud != null)
		{
			visitOtherHud.SetActive(newState == InGameGUIState.VisitOtherBase);
		}
		// The veil covers the world under every state that IsModalState marks as modal, which
		// includes any state not listed there.
		if (IsModalState(newState))
		{
			ShowBlackVeil(true);
		}
		else
		{
			HideBlackVeil(true);
		}

		// Example: menu open, then Shop, then Basic reopens the menu. Menu open, then Shop, then
		// TrainInfantry, then Basic does not, because the old state is TrainInfantry. In both
		// cases the flag is cleared on entering Basic.
		if (newState == InGameGUIState.Basic)
		{
			lastBasicUiStateTimeStamp = Time.time;
			if (oldState == InGameGUIState.Shop && didShopHideContextMenu)
			{
				ShowContextMenu(true);
			}
			didShopHideContextMenu = false;
		}
		else if (newState == InGameGUIState.BagMenu && BagMenu != null)
		{
			// The bag's contents are refreshed before its screen is shown below.
			BagMenu.UpdateItemInfo();
		}
		else if (newState == InGameGUIState.VisitOtherBase && visitPlayerName != null)
		{
			// The visited player's name comes from GVar.Instance.enemyName.
			visitPlayerName.text = GVar.Instance.enemyName;
		}

		// The new screen opens last, after the old one is hidden and the corners and veil are set.
		if (newMenu != null && newMenu != oldMenu)
		{
			newMenu.ShowSubMenu(true);
		}
	}

	private SubMenuBase GetSubMenuOfState(InGameGUIState state)
	{
		// States without a case, such as Nothing, Basic, Editor, VisitOtherBase and
		// TutorialFakeBattle, have no screen and yield null. ChangeStateTo then only hides the old
		// screen.
		switch (state)
		{
			case InGameGUIState.Shop: return shopSubMenu;
			case InGameGUIState.TrainInfantry: return trainSubMenu;
			case InGameGUIState.Battle: return battleSubMenu;
			case InGameGUIState.BuildingInfo: return infoBuildingSubMenu;
			case InGameGUIState.BuildingUpgrade: return buildingUpgradeSubmenu;
			case InGameGUIState.FindMatch: return findMatchSubMenu;
			case InGameGUIState.SelectDefenceUnit: return selectDefenceUnitSubMenu;
			case InGameGUIState.Develop: return techCenterSubMenu;
			case InGameGUIState.Alliance: return allianceSubMenu;
			case InGameGUIState.AllianceWar: return allianceWarSubMenu;
			case InGameGUIState.Achievements: return achievementsSubMenu;
			case InGameGUIState.BattleLog: return attackDefenceLogSubMenu;
			case InGameGUIState.TopList: return topListSubmenu;
			case InGameGUIState.WarStartedEnded: return warStartedEndedSubMenu;
			case InGameGUIState.Settings: return settingsSubMenu;
			case InGameGUIState.Replay: return replaySubMenu;
			case InGameGUIState.Credits: return creditsSubMenu;
			case InGameGUIState.RankTimer: return rankTimerSubMenu;
			case InGameGUIState.AllianceInfo: return allianceInfoSubMenu;
			case InGameGUIState.Reinforce: return buildingReinforcementSubMenu;
			case InGameGUIState.LevelUp: return levelUpSubMenu;
			case InGameGUIState.DiscountInfo: return discountSubMenu;
			case InGameGUIState.Announcement: return announcementSubMenu;
			case InGameGUIState.DailyTasks: return dailyTasksSubMenu;
			case InGameGUIState.Research: return researchCenterSubMenu;
			case InGameGUIState.MothCardSell: return dlgMonthCard;
			case InGameGUIState.NoActionTips: return NoActionTips;
			case InGameGUIState.BagMenu: return BagMenu;
			case InGameGUIState.SpItemUse: return SpItemMenu;
			case InGameGUIState.EventMenu: return EventMenu;
			case InGameGUIState.VipTimeout: return VipTimeoutMenu;
			case InGameGUIState.MissionsCombine: return missionsCombineMenu;
			default: return null;
		}
	}

	private static bool IsHudState(InGameGUIState state)
	{
		// The same three states are used by ChangeStateTo and again by DoBottomCorners.
		return state == InGameGUIState.Basic || state == InGameGUIState.NoActionTips || state == InGameGUIState.Editor;
	}

	private static bool IsModalState(InGameGUIState state)
	{
		// Only the listed states leave the world uncovered. Every other state, including states
		// added to the enum later, counts as modal and gets the black veil.
		switch (state)
		{
			case InGameGUIState.Nothing:
			case InGameGUIState.Basic:
			case InGameGUIState.NoActionTips:
			case InGameGUIState.Editor:
			case InGameGUIState.Battle:
			case InGameGUIState.VisitOtherBase:
			case InGameGUIState.Replay:
			case InGameGUIState.TutorialFakeBattle:
				return false;
			default:
				return true;
		}
	}

	private static bool IsAtHome()
	{
		// A missing player map counts as home, unless the loaded scene is the visit scene.
		return Application.loadedLevelName != SceneHelper.visitScene && (GVar.Instance.playerMap == null || GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Home);
	}
	#endregion

	#region HUD buttons
	private bool IsGoodHudClick()
	{
		// The && means the click-time check, which takes mainHudLastClickTime by reference, runs
		// only in Basic. All HUD buttons share that one timestamp.
		return currentState == InGameGUIState.Basic && GUIHelper.IsGoodClickTimeFor(ref mainHudLastClickTime);
	}

	/// <summary>
	/// Opens a screen from the HUD: a building being dragged goes back and an open OK/Cancel is
	/// cancelled first.
	/// </summary>
	private void OpenFromHud(InGameGUIState state)
	{
		if (ControllerHelper.touchClicker != null)
		{
			// A building being dragged returns to its place before another screen opens.
			ControllerHelper.touchClicker.ResetBuildingPositionIfBuildingIsSelected();
		}
		// An unfinished placement is dropped, as its Cancel button would do.
		PressCancelIfOkAndCancelIsOpen();
		ChangeStateTo(state);
	}

	public void BagButtonClicked()
	{
		if (IsGoodHudClick())
		{
			OpenFromHud(InGameGUIState.BagMenu);
		}
	}

	public void SettingsButtonClicked()
	{
		if (IsGoodHudClick())
		{
			OpenFromHud(InGameGUIState.Settings);
		}
	}

	public void LogsButtonClicked()
	{
		if (IsGoodHudClick())
		{
			// Opening the log clears its badge; MessageDialogOkClicked clears it too.
			SetBadge(logBadge, logBadgeNumber, 0);
			OpenFromHud(InGameGUIState.BattleLog);
		}
	}

	public void LeaderBoardButtonClicked()
	{
		if (IsGoodHudClick())
		{
			OpenFromHud(InGameGUIState.TopList);
		}
	}

	public void DailyTasksButtonClicked()
	{
		if (IsGoodHudClick())
		{
			// The flag is cleared as well as the badge, or Update would show the badge again on
			// the next frame while the badge is hidden and the flag is set.
			newDailyMissionsReceived = false;
			SetBadge(dailyMissionsBadge, dailyMissionsBadgeNumber, 0);
			OpenFromHud(InGameGUIState.MissionsCombine);
		}
	}

	public void EventButtonClicked()
	{
		if (IsGoodHudClick())
		{
			OpenFromHud(InGameGUIState.EventMenu);
		}
	}

	public void WarButtonClicked()
	{
		if (IsGoodHudClick())
		{
			OpenFromHud(InGameGUIState.AllianceWar);
		}
	}

	public void AllianceButtonClicked()
	{
		if (IsGoodHudClick())
		{
			// The alliance screen is told it came from the HUD before ChangeStateTo shows it; the
			// context menu's Alliance action does the same.
			allianceSubMenu.OpenedFromHudButton();
			OpenFromHud(InGameGUIState.Alliance);
		}
	}

	public void RankButtonClicked()
	{
		if (IsGoodHudClick())
		{
			OpenFromHud(InGameGUIState.RankTimer);
		}
	}

	/// <summary>
	/// The editor button opens the map editor and, pressed again, closes it.
	/// </summary>
	public void EditorButtonClicked()
	{
		// Unlike the other HUD buttons, this one works outside Basic, because it also has to close
		// the editor from the Editor state.
		if (!GUIHelper.IsGoodClickTimeFor(ref mainHudLastClickTime))
		{
			return;
		}
		// The editor is found by its tag. Without it only the state changes.
		GameObject editorObject = GameObject.FindGameObjectWithTag("MapEditor");
		EditorController editor = editorObject != null ? editorObject.GetComponent<EditorController>() : null;
		// In any state other than Editor and Basic, the click passes the time check and then does
		// nothing.
		if (currentState == InGameGUIState.Editor)
		{
			if (editor != null)
			{
				editor.CloseEditor();
			}
			ChangeStateTo(InGameGUIState.Basic);
		}
		else if (currentState == InGameGUIState.Basic)
		{
			PressCancelIfOkAndCancelIsOpen();
			if (editor != null)
			{
				editor.OpenEditor();
			}
			ChangeStateTo(InGameGUIState.Editor);
		}
	}

	public void ChatButtonClicked()
	{
		if (IsGoodHudClick())
		{
			ShowChatMenu();
		}
	}

	private void ShowChatMenu()
	{
		// The chat is an overlay beside the state: opening it leaves currentState as it is and
		// only closes the context menu.
		if (chatSubMenu == null || chatMenuVisible)
		{
			return;
		}
		chatMenuVisible = true;
		HideContextMenu(true);
		chatSubMenu.ShowSubMenu(true);
	}

	public void HideChatMenu(bool withAnimation)
	{
		// The flag keeps repeated hides from hiding the chat screen again.
		if (!chatMenuVisible)
		{
			return;
		}
		chatMenuVisible = false;
		if (chatSubMenu != null)
		{
			chatSubMenu.HideSubMenu(withAnimation);
		}
	}

	/// <summary>
	/// Leaves a visited base: back home behind the black clouds.
	/// </summary>
	public void VisitHomeButtonClicked()
	{
		if (currentState != InGameGUIState.VisitOtherBase || !GUIHelper.IsGoodClickTimeFor(ref mainHudLastClickTime))
		{
			return;
		}
		// The flag is set before the fade, so it is already in place when the next scene loads.
		GVar.Instance.returningToOwnBase = true;
		FadeInBlackClouds(true);
		// The scene loads only after the fade-in has run its length.
		StartCoroutine(LoadLevelAfterDelay(GetSceneChangeFadeInTime()));
	}

	public IEnumerator LoadVisitLevelAfterDelay(float delay, long playerId)
	{
		yield return new WaitForSeconds(delay);
		// The visited player's id is stored only after the delay, right before the scene that
		// reads it is loaded.
		NetClient.visitPlayerId = playerId;
		Application.LoadLevel(SceneHelper.GetNameOfNextSceneToLoad());
	}

	private IEnumerator LoadLevelAfterDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		Application.LoadLevel(SceneHelper.GetNameOfNextSceneToLoad());
	}

	public void FadeInBlackClouds(bool fadeAudio)
	{
		if (sceneChangeCircleAnimation != null)
		{
			sceneChangeCircleAnimation.StartFadeIn(fadeAudio);
		}
	}

	public float GetSceneChangeFadeInTime()
	{
		// Without the animation, the fade time falls back to blackCloudFadeDuration.
		return sceneChangeCircleAnimation != null ? sceneChangeCircleAnimation.GetFadeInTime() : blackCloudFadeDuration;
	}
	#endregion

	#region Back key and exit
	/// <summary>
	/// The back key: the tutorial's tip, the popup, the chat, the shop, the bag and the idle tip go back or close as their own
	/// handlers do, another screen as its close button does; the basic HUD opens or closes the exit confirmation.
	/// </summary>
	private void BackButtonPressed()
	{
		// The checks run in priority order and only the first match acts: the tutorial's tip, then
		// the popup, then the chat, then the states.
		if (tutorialSubMenu != null && tutorialSubMenu.targetParent.activeSelf)
		{
			tutorialSubMenu.HandleAndroidBackButton();
		}
		else if (finishWithMedalsVisible)
		{
			finishWithMedalsPopup.FinishWithMedalsCloseButtonClicked();
		}
		else if (chatMenuVisible)
		{
			chatSubMenu.CloseChatSubMenu();
		}
		else if (currentState == InGameGUIState.Shop)
		{
			shopSubMenu.HandleAndroidBackButton();
		}
		else if (currentState == InGameGUIState.BagMenu)
		{
			BagMenu.BackButton();
		}
		else if (currentState == InGameGUIState.NoActionTips)
		{
			NoActionTips.closeNoActionTips();
		}
		else if (currentState == InGameGUIState.Basic)
		{
			// In Basic the back key toggles the exit confirmation; bShowSpExit records whether it
			// is open.
			if (bShowSpExit)
			{
				HideExit();
			}
			else
			{
				ShowExit();
			}
		}
		else if (IsModalState(currentState) && GetSubMenuOfState(currentState) != null)
		{
			foreach (Transform child in GetSubMenuOfState(currentState).targetParent.transform)
			{
				if (child.name == "Button - Close" || child.name == "Button - X" || child.name == "Button - OK")
				{
					child.SendMessage("OnClick");
					return;
				}
			}
		}
	}

	/// <summary>
	/// The exit confirmation, its texts set the first time; the channel SDK's own exit dialog, when it has one,
	/// stands in for it.
	/// </summary>
	private void ShowExit()
	{
		// The flag is set even when the SDK shows its own dialog, so the next back press in Basic
		// calls HideExit.
		bShowSpExit = true;
		// Our own dialog is used only when PaySDK.showExit returns false and the scene has a
		// dialog.
		if (!PaySDK.showExit() && androidExitDialog != null)
		{
			if (!isQuitDialogSetupDone)
			{
				// Pairs of child path and text. The loop steps by two: i = 0 is the topic, i = 2
				// the body, i = 4 the button label.
				string[] texts = { "Label - Topic", TextManager.GetText("CONFIRM_EXIT_TOPIC").ToUpper(), "Label - Body", TextManager.GetText("CONFIRM_EXIT_DESCRIPTION"),
					"Button - Claim/Label", TextManager.GetText("BUTTON_EXIT") };
				for (int i = 0; i < texts.Length; i += 2)
				{
					UILabel label = androidExitDialog.transform.Find(texts[i]).GetComponent<UILabel>();
					GUIHelper.ChangeToAsianFontIfNeeded(label, asianFontLoader.LoadCorrectAsianFont());
					label.text = texts[i + 1];
				}
				// The texts are set only the first time; later opens reuse them.
				isQuitDialogSetupDone = true;
			}
			androidExitDialog.SetActive(true);
		}
	}

	public void HideExit()
	{
		bShowSpExit = false;
		if (androidExitDialog != null)
		{
			androidExitDialog.SetActive(false);
		}
	}

	/// <summary>
	/// Exit on the confirmation: the analytics session ends before the game quits.
	/// </summary>
	public void onExit()
	{
		TalkingDataGA.OnEnd();
		Application.Quit();
	}
	#endregion

	#region Popups and notices
	public void ShowFinishWithMedalsPopup(bool withAnimation)
	{
		// Showing has no guard, while hiding acts only when the flag is set.
		finishWithMedalsVisible = true;
		finishWithMedalsPopup.ShowSubMenu(withAnimation);
	}

	public void HideFinishWithMedalsPopup(bool withAnimation)
	{
		if (!finishWithMedalsVisible)
		{
			return;
		}
		finishWithMedalsVisible = false;
		finishWithMedalsPopup.HideSubMenu(withAnimation);
	}

	/// <summary>
	/// The defences the player has not looked at yet, newest first, in the message dialog.
	/// </summary>
	private void ShowMessageDialog()
	{
		if (messageDialog == null)
		{
			return;
		}
		messageDialogVisible = true;
		// The dialog gathers its entries from the battle log before it is shown.
		messageDialog.RequestMessageLogUpdateInfoFromBattleLogs();
		messageDialog.ShowSubMenu(true);
	}

	private void HideMessageDialog()
	{
		if (messageDialog == null || !messageDialogVisible)
		{
			return;
		}
		messageDialogVisible = false;
		messageDialog.HideSubMenu(false);
	}

	/// <summary>
	/// OK on the message dialog: the listed defences count as seen.
	/// </summary>
	public void MessageDialogOkClicked()
	{
		if (!GUIHelper.IsGoodClickTimeFor(ref messageDialogLastClickTime))
		{
			return;
		}
		// Every entry where the player was the defender is marked checked, so
		// CountUncheckedDefences returns 0 afterwards and the badge set to zero agrees with it.
		foreach (BattleLogEntry entry in GVar.Instance.user.battleLog)
		{
			if (entry.defenderId == GVar.Instance.user.userID)
			{
				entry.isCheckedInMessageLog = true;
			}
		}
		SetBadge(logBadge, logBadgeNumber, 0);
		messageDialogVisible = false;
		messageDialog.HideSubMenu(true);
	}

	private int CountUncheckedDefences()
	{
		int count = 0;
		// Counts the entries where the player was the defender and that have not been checked in
		// the message dialog.
		foreach (BattleLogEntry entry in GVar.Instance.user.battleLog)
		{
			if (entry.defenderId == GVar.Instance.user.userID && !entry.isCheckedInMessageLog)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// A red notice that rises and fades; a new notice from the same source replaces the old one.
	/// </summary>
	public void ShowRedNotificationText(string text, string source)
	{
		ShowNotification(redNotificationText, text, source, null);
	}

	public void ShowRedNotificationText(ActionResult result)
	{
		// Every action result notice uses the source "ActionResult", so a new one replaces the one
		// still rising.
		ShowRedNotificationText(LocalizationHelper.GetActionResultText(result), typeof(ActionResult).Name);
	}

	public void ShowPositiveNotificationText(string text, string source, Color color)
	{
		ShowNotification(whiteNotificationText, text, source, color);
	}

	public void ShowAllianceJoinBonusNotification()
	{
		// The alliance token amount is put into the localised text with string.Format.
		ShowPositiveNotificationText(string.Format(TextManager.GetText("YOU_RECEIVED_ALLIANCE_TOKENS"), GVar.Instance.joinAllianceRewardAllianceMoney), typeof(InGameGUIController).Name, ColorHelper.AlliancePopupText);
	}

	private void ShowNotification(GameObject template, string text, string source, Color? color)
	{
		if (template == null || notificationParent == null)
		{
			return;
		}
		// A notice's name comes from its source; the name is what lets a new notice find the old
		// one.
		string noticeName = "Notification " + source;
		foreach (Transform child in notificationParent.transform)
		{
			if (child.name == noticeName)
			{
				// Unity's Destroy takes effect at the end of the frame, so removing children here
				// does not disturb the loop over them.
				Destroy(child.gameObject);
			}
		}
		// The clone of the inactive template is switched on explicitly.
		GameObject notice = NGUITools.AddChild(notificationParent, template);
		notice.name = noticeName;
		notice.SetActive(true);
		UILabel label = notice.GetComponent<UILabel>();
		GUIHelper.ChangeToAsianFontIfNeeded(label, asianFontLoader.LoadCorrectAsianFont());
		label.text = text;
		// The red notice keeps the template's colour; only the positive notices pass one.
		if (color.HasValue)
		{
			label.color = color.Value;
		}
		// The tween and the Destroy share one duration, so the notice disappears as it reaches the
		// top of its rise.
		TweenPosition.Begin(notice, notificationShowTime, notice.transform.localPosition + new Vector3(0f, notificationRise, 0f));
		Destroy(notice, notificationShowTime);
	}

	public void HideNetLoadingIndicator()
	{
		if (netContentLoadAnimation != null)
		{
			netContentLoadAnimation.HideIfVisible();
		}
	}

	public void ShowBlackVeil(bool withAnimation)
	{
		// The flag keeps the parent from being activated again while it is already shown.
		if (blackVeilParent == null || blackVeilVisible)
		{
			return;
		}
		blackVeilVisible = true;
		blackVeilParent.SetActive(true);
	}

	public void HideBlackVeil(bool withAnimation)
	{
		if (blackVeilParent == null || !blackVeilVisible)
		{
			return;
		}
		blackVeilVisible = false;
		blackVeilParent.SetActive(false);
	}

	public void ShowCinematicBars(bool withAnimation)
	{
		if (cinematicBarsParent != null)
		{
			cinematicBarsParent.SetActive(true);
		}
	}

	public void HideCinematicBars(bool withAnimation)
	{
		if (cinematicBarsParent != null)
		{
			cinematicBarsParent.SetActive(false);
		}
	}
	#endregion

	#region HUD
	void Update()
	{
		// Nothing runs until the user is loaded.
		if (GVar.Instance.user == null)
		{
			return;
		}
		// The delayed start is begun here only for a net load, and only once the player info has
		// arrived or the net load is done.
		if (!delayedStartStarted && GVar.Instance.loadFromNet && (playerInfoReceived || GVar.Instance.netLoaded))
		{
			StartCoroutine(DelayedStart());
		}
		if (!isDelayedStartDone)
		{
			return;
		}
		// Unity reports the Android back key as KeyCode.Escape, and the click-time check keeps one
		// press from acting more than once.
		if (Input.GetKeyDown(KeyCode.Escape) && GUIHelper.IsGoodClickTimeFor(ref lastBackButtonClickTime))
		{
			BackButtonPressed();
		}

		UpdateHudResources();
		// The listeners only set flags; the labels are rewritten here, once per flag.
		if (updatePlayerAndAlliance)
		{
			updatePlayerAndAlliance = false;
			UpdatePlayerName();
			UpdateAllianceInfo();
		}
		// The purchase agent's flag is consumed here, and the month card screen is refreshed when
		// it is open.
		if (IAPAgent.shouldWeUpdateVip)
		{
			IAPAgent.shouldWeUpdateVip = false;
			updateVipIcon();
			if (currentState == InGameGUIState.MothCardSell)
			{
				dlgMonthCard.updateUI();
			}
		}
		// The badge is set to 1 only while it is hidden, so an open badge is not rewritten every
		// frame.
		if (newDailyMissionsReceived && dailyMissionsBadge != null && !dailyMissionsBadge.gameObject.activeSelf)
		{
			SetBadge(dailyMissionsBadge, dailyMissionsBadgeNumber, 1);
		}
		// Once per second the shield time is refreshed, and the end of the tutorial is checked so
		// the hidden buttons come back.
		if (Time.time >= nextShieldUpdateTime)
		{
			nextShieldUpdateTime = Time.time + 1f;
			ShieldTimeUpdated();
			if (areTutorialHudHidingsOn && GVar.Instance.user.tutorial.tutorialStatus != TutorialStatus.Started)
			{
				DoTutorialHUDHidings(GVar.Instance.user.tutorial.currentStep);
			}
		}
		// A timed refresh of the context menu's harvest button, due when the game timestamp
		// reaches nextHarvestButtonUpdate.
		if (doesHarvestButtonNeedTimedUpdate && GVar.Instance.timestamp >= nextHarvestButtonUpdate)
		{
			doesHarvestButtonNeedTimedUpdate = false;
			UpdateHarvestButtonInContextMenu();
		}
		if (noActionTimerElapsed)
		{
			noActionTimerElapsed = false;
			// The tips only interrupt the basic HUD; elsewhere the idle time starts again.
			if (currentState == InGameGUIState.Basic && NoActionTips != null)
			{
				NoActionTips.setToShow = true;
			}
			else
			{
				// The countdown restarts, so the tips can come up later once the player is back in
				// Basic.
				startNoActionTimer();
			}
		}

		// These run every frame, because they follow moving targets or count down time.
		UpdateOkCancel();
		UpdateBuildingText();
		UpdateTimers();
		UpdateHealthBars();
		// With an interval of 0.25 seconds, bubbles and harvest buttons are checked four times a
		// second.
		if (Time.time >= nextWorldWidgetsUpdateTime)
		{
			nextWorldWidgetsUpdateTime = Time.time + worldWidgetsUpdateInterval;
			UpdateBuildingBubbles();
			UpdateHarvestButtons();
		}
		// An idle tip about to open goes first; the waiting screens follow once it is closed.
		if (currentState == InGameGUIState.Basic && !finishWithMedalsVisible && !messageDialogVisible && !chatMenuVisible && (NoActionTips == null || !NoActionTips.setToShow))
		{
			ShowWaitingScreens();
		}
	}

	/// <summary>
	/// Screens that wait for the basic HUD: war news, level ups, the special offer and the
	/// announcement, one at a time.
	/// </summary>
	private void ShowWaitingScreens()
	{
		User user = GVar.Instance.user;
		// Waiting screens come up only at the own base and outside the tutorial.
		if (user.tutorial.tutorialStatus == TutorialStatus.Started || !IsAtHome())
		{
			return;
		}
		// The news of a war's end that came while its start was shown waits until that panel has faded out.
		if (warSituationChanged && warStartedEndedSubMenu != null && !warStartedEndedSubMenu.targetParent.activeSelf)
		{
			warSituationChanged = false;
			warStartedEndedSubMenu.SetWarStarted(lastWarMessageWasStart);
			ChangeStateTo(InGameGUIState.WarStartedEnded);
		}
		else if (levelUpSubMenu != null && GVar.Instance.playerBase.GetHQ() != null && GVar.Instance.playerBase.GetHQ().level > user.lastHqLevelUpLevel)
		{
			AddNewBuildingsAvailable(user.lastHqLevelUpLevel, GVar.Instance.playerBase.GetHQ().level, true);
			user.lastHqLevelUpLevel = GVar.Instance.playerBase.GetHQ().level;
			levelUpSubMenu.SetLevelUp(user.lastHqLevelUpLevel, true);
			ChangeStateTo(InGameGUIState.LevelUp);
		}
		else if (levelUpSubMenu != null && GVar.Instance.GetExperienceLevel(user.xp) > user.lastLevelUpLevel)
		{
			AddNewBuildingsAvailable(user.lastLevelUpLevel, GVar.Instance.GetExperienceLevel(user.xp), false);
			user.lastLevelUpLevel = GVar.Instance.GetExperienceLevel(user.xp);
			levelUpSubMenu.SetLevelUp(user.lastLevelUpLevel, false);
			ChangeStateTo(InGameGUIState.LevelUp);
		}
		else if (ServerGUIBridge.showDiscountPopup && discountSubMenu != null)
		{
			// The flag is consumed even when the one-time offer is no longer on, so the check does
			// not repeat.
			ServerGUIBridge.showDiscountPopup = false;
			if (user.IsOneTimeOfferOn(GVar.Instance.timestamp))
			{
				ChangeStateTo(InGameGUIState.DiscountInfo);
			}
		}
		else if (ServerGUIBridge.announcementsMessage != null && announcementSubMenu != null)
		{
			ChangeStateTo(InGameGUIState.Announcement);
		}
	}

	private void UpdateHudResources()
	{
		User user = GVar.Instance.user;
		var playerBase = GVar.Instance.playerBase;
		// Each resource is rewritten only when its amount or storage changed since the last frame.
		UpdateResourceHud(ref coinAmount, ref maxCoinAmount, user.coins, playerBase.maxCoinsStorage, coinLabel, coinMaxLabel, coinSliderParent);
		UpdateResourceHud(ref supplyAmount, ref maxSupplyAmount, user.supplies, playerBase.maxSupplyStorage, supplyLabel, supplyMaxLabel, supplySliderParent);
		UpdateResourceHud(ref allianceMoneyAmount, ref maxAllianceMoneyAmount, user.allianceMoney, playerBase.maxAllianceMoneyStorage, allianceMoneyLabel, allianceMoneyMaxLabel, allianceMoneySliderParent);
		if (medalAmount != user.medals)
		{
			medalAmount = user.medals;
			if (medalLabel != null)
			{
				medalLabel.text = StringHelper.GetSpaceToResourceAmount(medalAmount);
			}
		}
		int engineers = playerBase.GetFreeEngineers();
		int maxEngineers = playerBase.CountConstructionYards();
		if (engineers != engineerAmount || maxEngineers != maxEngineerAmount)
		{
			engineerAmount = engineers;
			maxEngineerAmount = maxEngineers;
			if (engineersLabel != null)
			{
				// A negative free engineer count shows as zero. Example: -1 free engineers with 3
				// yards shows "0/3".
				engineersLabel.text = Math.Max(0, engineers) + "/" + maxEngineers;
			}
		}
		if (experienceAmount != user.xp)
		{
			experienceAmount = user.xp;
			UpdateExperience();
		}
		int level = GVar.Instance.GetExperienceLevel(user.xp);
		if (levelNumberAmount != level)
		{
			// levelNumberAmount of -1 means nothing has been shown yet, so the first fill is not a
			// level up. Example: shown 4 and now 5 gives a level up.
			bool levelUp = levelNumberAmount != -1 && level > levelNumberAmount;
			levelNumberAmount = level;
			UpdateExperienceLevel(levelUp);
		}
		if (rankLabel != null)
		{
			// The rank label is rewritten every frame, without a change check.
			rankLabel.text = user.battleRank.ToString();
		}
	}

	/// <summary>
	/// Amount, storage and fill bar of one resource; only a change rewrites them.
	/// </summary>
	private void UpdateResourceHud(ref int shownAmount, ref int shownMax, int amount, int max, UILabel amountLabel, UILabel maxLabel, Transform sliderParent)
	{
		// Both cached values have to match to skip the update, so a change of storage alone also
		// rewrites the labels.
		if (shownAmount == amount && shownMax == max)
		{
			return;
		}
		shownAmount = amount;
		shownMax = max;
		if (amountLabel != null)
		{
			amountLabel.text = StringHelper.GetSpaceToResourceAmount(amount);
		}
		if (maxLabel != null)
		{
			maxLabel.text = TextManager.GetText("MAX_COLON") + StringHelper.GetSpaceToResourceAmount(max);
		}
		if (sliderParent != null)
		{
			// The bar shows amount over storage, clamped. Example: 750 of 1000 gives 0.75, 1200 of
			// 1000 gives 1, and a storage of 0 gives 0 instead of a division by zero.
			GUIHelper.SetValueForThreePartBar(GetUISpritesOfThreePartBarOfXpBar(sliderParent), max > 0 ? Mathf.Clamp01((float)amount / max) : 0f);
		}
	}

	public UISprite[] GetUISpritesOfThreePartBarOfXpBar(Transform barParent)
	{
		return GUIHelper.GetUISpritesOfThreePartBar(barParent);
	}

	public void UpdatePlayerName()
	{
		if (playerName != null)
		{
			playerName.text = GVar.Instance.user.name;
		}
	}

	private void UpdateAllianceInfo()
	{
		User user = GVar.Instance.user;
		if (allianceName != null)
		{
			// An alliance id above zero means the player belongs to an alliance; otherwise the
			// name is blank and the banner and frame are hidden.
			allianceName.text = user.allianceId > 0 ? user.allianceName : string.Empty;
		}
		if (allianceBanner != null && allianceFrame != null)
		{
			allianceBanner.gameObject.SetActive(user.allianceId > 0);
			allianceFrame.gameObject.SetActive(user.allianceId > 0);
			if (user.allianceId > 0)
			{
				GUIHelper.SetBannerAndFrame(allianceBanner, allianceFrame, user.allianceBannerNumber, user.allianceFrameNumber);
			}
		}
		// While the tutorial's hidings are on, the war button is left to DoTutorialHUDHidings.
		if (warButton != null && !areTutorialHudHidingsOn)
		{
			warButton.SetActive(user.allianceId > 0 && user.allianceWarId > 0);
		}
	}

	/// <summary>
	/// The shield's remaining time on the HUD; no shield hides the icon.
	/// </summary>
	public void ShieldTimeUpdated()
	{
		// The remaining time is the shield's end minus the game timestamp; zero or less counts as
		// no shield.
		TimeSpan left = GVar.Instance.user.shieldEndTime - GVar.Instance.timestamp;
		bool shielded = left > TimeSpan.Zero;
		if (shieldIcon != null)
		{
			shieldIcon.gameObject.SetActive(shielded);
		}
		if (shieldDuration != null)
		{
			shieldDuration.text = shielded ? TimerHandler.GetStringFromTimeSpan(left, 2) : string.Empty;
		}
	}

	/// <summary>
	/// The month card button's badge: a daily reward of either card waits to be claimed.
	/// </summary>
	public void updateVipIcon()
	{
		if (vipButton == null)
		{
			return;
		}
		User user = GVar.Instance.user;
		// The badge shows when either the VIP card or the medal card is active and has an
		// unclaimed reward.
		bool rewardWaiting = (user.avalableVip() && user.avalableReward()) || (user.avalableVipMedal() && user.avalableRewardMedal());
		vipButton.transform.Find("Badge").gameObject.SetActive(rewardWaiting);
	}

	public void SetChatBadgeNumber(int number)
	{
		SetBadge(chatBadge, chatBadgeNumber, number);
	}

	public void SetEditorBadgeNumber(int number)
	{
		SetBadge(editorBadge, editorBadgeNumber, number);
	}

	public void SetNewBuildingsBadge(int number)
	{
		SetBadge(newBuildingsBadge, newBuildingsBadgeNumber, number);
	}

	/// <summary>
	/// What the levels after fromLevel up to toLevel open in the shop goes on its new-buildings badge: for the HQ
	/// each type's higher cap, for experience the decorations of each decoration unlock level.
	/// </summary>
	private void AddNewBuildingsAvailable(int fromLevel, int toLevel, bool hqLevel)
	{
		GVar gVar = GVar.Instance;
		// The levels counted are fromLevel + 1 up to toLevel; when toLevel is not above fromLevel
		// the loop adds nothing.
		for (int level = fromLevel + 1; level <= toLevel; level++)
		{
			if (!hqLevel && gVar.IsDecorationUnlockLevel(level))
			{
				gVar.user.AddNewBuildingsAvailable(gVar.GetDecorationsThatExperienceLevelOpens(level));
			}
			else if (hqLevel && level > 1)
			{
				Dictionary<BuildingType, byte> opened = new Dictionary<BuildingType, byte>(BuildingTypeComparer.Instance);
				foreach (KeyValuePair<BuildingType, byte[]> caps in gVar.buildingMaximumAmount)
				{
					if (caps.Value[level - 1] > caps.Value[level - 2])
					{
						// The byte difference is computed as an int and is positive here, so the
						// cast back to byte keeps it.
						opened[caps.Key] = (byte)(caps.Value[level - 1] - caps.Value[level - 2]);
					}
				}
				gVar.user.AddNewBuildingsAvailable(opened);
			}
		}
		// The badge shows the user's total after the additions.
		SetNewBuildingsBadge(gVar.user.GetTotalNewBuildingsAvailable());
	}

	/// <summary>
	/// A badge shows only for a positive number.
	/// </summary>
	private static void SetBadge(UISprite badge, UILabel badgeNumber, int number)
	{
		// Zero or a negative number hides the badge and blanks its label.
		if (badge != null)
		{
			badge.gameObject.SetActive(number > 0);
		}
		if (badgeNumber != null)
		{
			badgeNumber.text = number > 0 ? number.ToString() : string.Empty;
		}
	}

	/// <summary>
	/// While the tutorial runs, only the HUD buttons its steps need are shown: the battle button
	/// from the first attack on, the others once it has finished.
	/// </summary>
	public void DoTutorialHUDHidings(TutorialStep step)
	{
		bool started = GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started;
		// Outside the tutorial the flag turns false and every listed button is shown again.
		areTutorialHudHidingsOn = started;
		foreach (GameObject button in new GameObject[] { editorButton, leaderBoardButton, chatButton, bagButton, logsButton, settingsButton, friendsButton, communityButton, dailyTasksButton, eventButton, vipButton, allianceParent, battleRankParent })
		{
			if (button != null)
			{
				button.SetActive(!started);
			}
		}
		if (battleButton != null)
		{
			// The check compares the enum's underlying values, so every step declared after
			// Attack1 also shows the battle button.
			battleButton.SetActive(!started || step >= TutorialStep.Attack1);
		}
		if (warButton != null)
		{
			// Outside the tutorial the war button shows only for a member of an alliance that is
			// at war.
			warButton.SetActive(!started && GVar.Instance.user.allianceId > 0 && GVar.Instance.user.allianceWarId > 0);
		}
	}

	private void DoTopCorners(bool show)
	{
		// Each part moves to either its show position, taken in Awake, or its hide position.
		MoveHudPart(topMid, show ? topMidShowPosition : topMidHidePosition);
		MoveHudPart(topLeftCorner, show ? topLeftCornerShowPosition : topLeftCornerHidePosition);
		MoveHudPart(topRightCorner, show ? topRightCornerShowPosition : topRightCornerHidePosition);
	}

	/// <summary>
	/// The bottom corners come back only where the basic HUD shows.
	/// </summary>
	public void DoBottomCorners(bool show)
	{
		show = show && IsHudState(currentState);
		MoveHudPart(botLeftCorner, show ? botLeftCornerShowPosition : botLeftCornerHidePosition);
		MoveHudPart(botRightCorner, show ? botRightCornerShowPosition : botRightCornerHidePosition);
	}

	private void MoveHudPart(GameObject part, Vector3 position)
	{
		// The tween starts only when the part is not already in place, so repeated calls do not
		// restart it; it lasts half of tweenDuration.
		if (part != null && part.transform.localPosition != position)
		{
			TweenPosition.Begin(part, tweenDuration / 2f, position);
		}
	}
	#endregion

	#region Server listeners
	private void PlayerAndAllianceInfoReceived()
	{
		// Besides asking for a HUD refresh, this is one of the triggers Update waits for before it
		// starts DelayedStart.
		playerInfoReceived = true;
		updatePlayerAndAlliance = true;
	}

	private void PlayerAllianceInfoUpdated()
	{
		updatePlayerAndAlliance = true;
	}

	private void WarStarted()
	{
		// The war panel itself comes later, through ShowWaitingScreens, once the player is in
		// Basic.
		lastWarMessageWasStart = true;
		warSituationChanged = true;
		updatePlayerAndAlliance = true;
	}

	private void WarEnded()
	{
		lastWarMessageWasStart = false;
		warSituationChanged = true;
		updatePlayerAndAlliance = true;
	}

	private void NewDailyMissionsReceived()
	{
		newDailyMissionsReceived = true;
	}
	#endregion

	#region No-action timer
	/// <summary>
	/// Starts the idle time again; when it runs out, the idle tips look for a suggestion. Not
	/// during the tutorial, nor after the player turned the tips off.
	/// </summary>
	public void startNoActionTimer()
	{
		// Stopping first also clears the flag, so an elapse from the previous countdown is not
		// acted on.
		stopNoActionTimer();
		// A stored ShowNoActionTip of 1 means the tips are turned off, and no countdown starts.
		if (GVar.Instance.user == null || GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started || PlayerPrefs.GetInt(PlayerPrefsKeys.ShowNoActionTip, 0) == 1)
		{
			return;
		}
		if (NoActionTimer == null)
		{
			// The timer is created once and reused. AutoReset false makes it fire once per Start.
			NoActionTimer = new System.Timers.Timer(noActionTimeoutMilliseconds);
			NoActionTimer.AutoReset = false;
			// Raised on a pool thread: only a flag is set, Update acts on it.
			NoActionTimer.Elapsed += (sender, e) => noActionTimerElapsed = true;
		}
		// Starting after a stop runs the full 60 seconds again.
		NoActionTimer.Start();
	}

	public void stopNoActionTimer()
	{
		if (NoActionTimer != null)
		{
			NoActionTimer.Stop();
		}
		// Clearing the flag drops an elapse that happened just before the stop.
		noActionTimerElapsed = false;
	}
	#endregion

	#region Context menu
	public int GetCurrentlySelectedBuildingId()
	{
		// -1 stands for no selection whenever the context menu is closed.
		if (ControllerHelper.touchClicker == null || !contextMenuVisible)
		{
			return -1;
		}
		return ControllerHelper.touchClicker.GetSelectedBuildingId();
	}

	/// <summary>
	/// Fills the context buttons with the actions of the selected building or obstacle, in the
	/// order the tutorial points at (the main action second). True when there is any.
	/// </summary>
	public bool UpdateContextMenuItems()
	{
		// Every slot is reset first, so stale actions from the last selection cannot remain.
		for (int i = 0; i < buttonActions.Length; i++)
		{
			buttonActions[i] = ContextMenuButtonAction.Nothing;
		}
		harvestButtonIndex = -1;
		harvestBuildingId = -1;

		TouchClicker touchClicker = ControllerHelper.touchClicker;
		BuildingBase building = touchClicker != null ? touchClicker.GetLastClickedBuilding() : null;
		// An obstacle is asked for only when no building is selected.
		DestroyableBase destroyable = building == null && touchClicker != null ? touchClicker.GetLastClickedDestroyable() : null;
		List<ContextMenuButtonAction> actions = new List<ContextMenuButtonAction>();
		// Away from home, such as on a visit or in a battle, no actions are offered and every
		// button hides.
		if (building != null && IsAtHome())
		{
			AddBuildingActions(building, actions);
			if (contextBuildingLabel != null)
			{
				contextBuildingLabel.text = LocalizationHelper.GetLocalizedBuildingType(building.buildingType) + " " + TextManager.GetText("LEVEL") + " " + building.level;
			}
			if (contextBuildingReinforcementLabel != null)
			{
				contextBuildingReinforcementLabel.text = building.armourLevel > 0 ? "+" + building.armourLevel : string.Empty;
			}
			// The name over the building shows only in Basic.
			if (currentState == InGameGUIState.Basic)
			{
				ShowBuildingText(false);
			}
		}
		else if (destroyable != null && IsAtHome())
		{
			if (destroyable.IsDestructionUnderWork())
			{
				actions.Add(ContextMenuButtonAction.FinishDestructNow);
				actions.Add(ContextMenuButtonAction.CancelDestruct);
			}
			else
			{
				actions.Add(ContextMenuButtonAction.Destruct);
			}
			if (contextBuildingLabel != null)
			{
				contextBuildingLabel.text = string.Empty;
			}
		}

		// Actions beyond the number of slots are dropped. Example: 9 actions with 8 slots leave
		// the ninth without a button, though the return value still counts it.
		for (int i = 0; i < actions.Count && i < buttonActions.Length; i++)
		{
			buttonActions[i] = actions[i];
			if (actions[i] == ContextMenuButtonAction.Harvest)
			{
				harvestButtonIndex = i;
				// The harvest slot and its building are remembered so a harvest elsewhere can
				// refresh this button.
				harvestBuildingId = building.id;
			}
		}
		for (int i = 0; i < contextButtons.Length; i++)
		{
			// Buttons past the end of buttonActions, and slots holding Nothing, are hidden.
			bool used = i < buttonActions.Length && buttonActions[i] != ContextMenuButtonAction.Nothing;
			contextButtons[i].SetActive(used);
			if (used)
			{
				UILabel label = contextButtons[i].transform.Find("Label").GetComponent<UILabel>();
				GUIHelper.ChangeToAsianFontIfNeeded(label, asianFontLoader.LoadCorrectAsianFont());
				label.text = GetContextActionText(buttonActions[i]);
				GUIHelper.UpdateBasicButtonState(contextButtons[i], true);
			}
		}
		if (harvestButtonIndex >= 0 && harvestButtonIndex < contextButtons.Length)
		{
			UpdateHarvestButtonInContextMenu();
		}
		// True when any action was found, even if some were dropped for lack of slots.
		return actions.Count > 0;
	}

	private void AddBuildingActions(BuildingBase building, List<ContextMenuButtonAction> actions)
	{
		// Info always comes first. Under construction or upgrade the Finish action follows in
		// second place and the method stops there.
		actions.Add(ContextMenuButtonAction.Info);
		if (building.IsBuildingUnderWork())
		{
			actions.Add(ContextMenuButtonAction.FinishBuildNow);
			actions.Add(ContextMenuButtonAction.CancelBuild);
			return;
		}
		if (building.IsUpgradeUnderWork())
		{
			actions.Add(ContextMenuButtonAction.FinishUpgradeNow);
			actions.Add(ContextMenuButtonAction.CancelUpgrade);
			return;
		}
		// A decoration offers only Info and Sell.
		if (building.isDecoration)
		{
			actions.Add(ContextMenuButtonAction.SellDecoration);
			return;
		}
		// The order added below is the order of the buttons. Example: a level 2 harvest building
		// not under work gets Info, Harvest, Upgrade, Boost and Reinforce, so Harvest is at index
		// 1.
		if (building.DoesSupport(BuildingBase.BuildingActions.Train))
		{
			actions.Add(ContextMenuButtonAction.Train);
		}
		if (building.DoesSupport(BuildingBase.BuildingActions.Develop))
		{
			actions.Add(ContextMenuButtonAction.Develop);
		}
		if (building.IsHarvestBuilding())
		{
			actions.Add(ContextMenuButtonAction.Harvest);
		}
		switch (building.buildingType)
		{
			case BuildingType.ResearchCenter:
				actions.Add(ContextMenuButtonAction.Research);
				break;
			case BuildingType.Reserve:
				actions.Add(ContextMenuButtonAction.SelectDefence);
				break;
			case BuildingType.AllianceBuilding:
				actions.Add(ContextMenuButtonAction.Alliance);
				break;
		}
		if (building.needRearming)
		{
			actions.Add(ContextMenuButtonAction.Rearm);
			actions.Add(ContextMenuButtonAction.RearmAll);
		}
		// The cast is safe only because the type is checked first; a Tesla below its full load
		// offers Reload and ReloadAll.
		if (building.buildingType == BuildingType.Tesla && ((Tesla)building).loadedAmount < GVar.Instance.teslaLoadedAmountMax)
		{
			actions.Add(ContextMenuButtonAction.Reload);
			actions.Add(ContextMenuButtonAction.ReloadAll);
		}
		if (building.buildingType != BuildingType.ConstructionYard_VIP)
		{
			actions.Add(ContextMenuButtonAction.Upgrade);
		}
		if (building.IsHarvestBuilding() || building.DoesSupport(BuildingBase.BuildingActions.Train) || building.DoesSupport(BuildingBase.BuildingActions.Develop))
		{
			actions.Add(ContextMenuButtonAction.Boost);
		}
		// Buildings above level 1 can be reinforced, except the HQ.
		if (building.level > 1 && !building.isDecoration && building.buildingType != BuildingType.HQ)
		{
			actions.Add(ContextMenuButtonAction.Reinforce);
		}
	}

	private static string GetContextActionText(ContextMenuButtonAction action)
	{
		switch (action)
		{
			case ContextMenuButtonAction.CancelBuild:
			case ContextMenuButtonAction.CancelUpgrade:
			case ContextMenuButtonAction.CancelDestruct:
				return TextManager.GetText("CONTEXT_CANCEL");
			default:
				// The text key is CONTEXT_ plus the enum name in capitals. Example: SellDecoration
				// gives "CONTEXT_SELLDECORATION". ToUpperInvariant keeps the key the same under
				// any culture.
				return TextManager.GetText("CONTEXT_" + action.ToString().ToUpperInvariant());
		}
	}

	/// <summary>
	/// A context button was pressed: its action is the one UpdateContextMenuItems gave it.
	/// </summary>
	public void ContextMenuButtonClicked(GameObject caller)
	{
		// A caller not in contextButtons gives -1 and is ignored. The index checks come before the
		// click-time check, so they do not use up the shared click time.
		int index = Array.IndexOf(contextButtons, caller);
		if (index < 0 || index >= buttonActions.Length || !GUIHelper.IsGoodClickTimeFor(ref mainHudLastClickTime))
		{
			return;
		}
		DoContextMenuButtonAction(buttonActions[index]);
	}

	private void DoContextMenuButtonAction(ContextMenuButtonAction action)
	{
		BuildingBase building = ControllerHelper.touchClicker.GetLastClickedBuilding();
		DestroyableBase destroyable = ControllerHelper.touchClicker.GetLastClickedDestroyable();
		switch (action)
		{
			case ContextMenuButtonAction.Info:
				ChangeStateTo(InGameGUIState.BuildingInfo);
				break;
			case ContextMenuButtonAction.Upgrade:
				ChangeStateTo(InGameGUIState.BuildingUpgrade);
				break;
			case ContextMenuButtonAction.Harvest:
				HarvestBuilding(building);
				break;
			case ContextMenuButtonAction.Train:
				GotoTrain();
				break;
			case ContextMenuButtonAction.Develop:
				ChangeStateTo(InGameGUIState.Develop);
				break;
			case ContextMenuButtonAction.Research:
				ChangeStateTo(InGameGUIState.Research);
				break;
			case ContextMenuButtonAction.Reinforce:
				ChangeStateTo(InGameGUIState.Reinforce);
				break;
			case ContextMenuButtonAction.Alliance:
				allianceSubMenu.OpenedFromHudButton();
				ChangeStateTo(InGameGUIState.Alliance);
				break;
			case ContextMenuButtonAction.AllianceWar:
				ChangeStateTo(InGameGUIState.AllianceWar);
				break;
			case ContextMenuButtonAction.SelectDefence:
				ChangeStateTo(InGameGUIState.SelectDefenceUnit);
				// The state changes first, so the screen is shown before it is given the building.
				selectDefenceUnitSubMenu.DoSelectDefenceUnitAction(building);
				break;
			case ContextMenuButtonAction.FinishBuildNow:
				OpenSpeedUp(SpItemSubMenu.SpItemType.BuildTime);
				break;
			case ContextMenuButtonAction.FinishUpgradeNow:
				OpenSpeedUp(SpItemSubMenu.SpItemType.UpgradeTime);
				break;
			case ContextMenuButtonAction.FinishDestructNow:
				OpenSpeedUp(SpItemSubMenu.SpItemType.DestructTime);
				break;
			case ContextMenuButtonAction.Boost:
				if (building.IsHarvestBuilding())
				{
					// A harvest building's boost is the speed-up screen, gold for an oil well and
					// steel for any other harvest building; other buildings use the alliance money
					// boost.
					OpenSpeedUp(building.buildingType == BuildingType.OilWell ? SpItemSubMenu.SpItemType.GoldUp : SpItemSubMenu.SpItemType.SteelUp);
				}
				else
				{
					BoostLastClickedBuilding();
				}
				break;
			case ContextMenuButtonAction.Rearm:
				// The lambdas capture the building: one runs now when the price is covered, the
				// other gives the popup the action to run after buying.
				PayOrOffer(GVar.Instance.GetBuildingRearmCost(building.buildingType, building.level), () => building.RearmMine(), missing => finishWithMedalsPopup.SetRearmMineAction(building, missing));
				break;
			case ContextMenuButtonAction.RearmAll:
				PayOrOffer(GVar.Instance.playerBase.GetAllMinesRearmingPrice(), () => GVar.Instance.playerBase.RearmAllMines(), missing => finishWithMedalsPopup.SetRearmAllMinesAction(missing));
				break;
			case ContextMenuButtonAction.Reload:
				PayOrOffer(GVar.Instance.GetBuildingReloadCost(building), () => building.ReloadTesla(), missing => finishWithMedalsPopup.SetReloadTeslaAction(building, missing));
				break;
			case ContextMenuButtonAction.ReloadAll:
				PayOrOffer(GVar.Instance.playerBase.GetAllTeslasReloadPrice(), () => GVar.Instance.playerBase.ReloadAllTeslas(), missing => finishWithMedalsPopup.SetReloadAllTeslasAction(missing));
				break;
			case ContextMenuButtonAction.CancelBuild:
				// The target is kept in a field until CancelCurrentBuild reads it; the popup is
				// shown first and then given the action.
				lastCancelBuildBuilding = building;
				ShowFinishWithMedalsPopup(true);
				finishWithMedalsPopup.SetCancelBuildingAction(building);
				break;
			case ContextMenuButtonAction.CancelUpgrade:
				lastCancelUpgradeBuilding = building;
				ShowFinishWithMedalsPopup(true);
				finishWithMedalsPopup.SetCancelBuildingUpgradeAction(building);
				break;
			case ContextMenuButtonAction.SellDecoration:
				lastSellTargetBuilding = building;
				ShowFinishWithMedalsPopup(true);
				finishWithMedalsPopup.SetSellDecoration(building);
				break;
			case ContextMenuButtonAction.CancelDestruct:
				lastCancelDestroyable = destroyable;
				ShowFinishWithMedalsPopup(true);
				finishWithMedalsPopup.SetCancelDestroyable(destroyable);
				break;
			case ContextMenuButtonAction.Destruct:
				DestructDestroyable(destroyable);
				break;
		}
	}

	/// <summary>
	/// The speed-up screen: bag items or, in its first slot, paying at once.
	/// </summary>
	private void OpenSpeedUp(SpItemSubMenu.SpItemType type)
	{
		SpItemMenu.setItemType(type);
		SpItemMenu.Popup();
	}

	/// <summary>
	/// Pays price and runs act when the player has enough; otherwise the popup offers the missing
	/// part for medals and setAction gives it what OK runs after buying.
	/// </summary>
	private void PayOrOffer(GameResource price, Func<ActionResult> act, Action<GameResource> setAction)
	{
		// When the price is covered the action runs now, and the menu is refilled because the
		// action can change what it offers.
		if (GVar.Instance.user.CanAfford(price))
		{
			act();
			UpdateContextMenuItems();
			return;
		}
		GameResource missing = GVar.Instance.user.HowMuchMoreIsNeededFor(price);
		// A shortfall in medals gets only the go-to-shop action, and setAction is not called.
		if (missing.type == GameResource.ResourceType.Medals)
		{
			finishWithMedalsPopup.SetGoToShopAction(missing.amount);
			return;
		}
		// Any other shortfall shows the popup with the missing part and gives it the action.
		ShowFinishWithMedalsPopup(true);
		finishWithMedalsPopup.SetNotEnoughResources(missing);
		setAction(missing);
	}

	private void DestructDestroyable(DestroyableBase destroyable)
	{
		// A free engineer is checked before the price, so lacking both shows the engineer notice.
		if (GVar.Instance.GetCurrentBase().GetFreeEngineers() < 1)
		{
			ShowRedNotificationText(ActionResult.NotEnoughEngineers);
			return;
		}
		GameResource price = destroyable.GetDestructCost();
		if (!GVar.Instance.user.CanAfford(price))
		{
			GameResource missing = GVar.Instance.user.HowMuchMoreIsNeededFor(price);
			ShowFinishWithMedalsPopup(true);
			finishWithMedalsPopup.SetNotEnoughResources(missing);
			finishWithMedalsPopup.SetDestroyableAction(destroyable, missing);
			return;
		}
		// The sound and the timer follow only a successful start.
		if (destroyable.Destruct() != ActionResult.Ok)
		{
			return;
		}
		if (ControllerHelper.soundManager != null)
		{
			ControllerHelper.soundManager.PlaySFX(SoundManager.SoundType.DestroyableStartDestruct);
		}
		SetupTimerToDestroyable(ControllerHelper.touchClicker.GetDestroyableGuiTargetWithId(destroyable.id), destroyable);
		UpdateContextMenuItems();
	}

	/// <summary>
	/// The last clicked building opens its training screen.
	/// </summary>
	public void GotoTrain()
	{
		BuildingBase building = ControllerHelper.touchClicker.GetLastClickedBuilding();
		if (building == null || !building.DoesSupport(BuildingBase.BuildingActions.Train))
		{
			return;
		}
		ChangeStateTo(InGameGUIState.TrainInfantry);
	}

	/// <summary>
	/// The building's upgrade screen, with the building selected.
	/// </summary>
	public void UpgradeBuilding(BuildingBase building)
	{
		if (building == null)
		{
			return;
		}
		// The building becomes the last clicked one, so the upgrade screen works on it.
		ControllerHelper.touchClicker.SetLastClickedBuilding(building);
		ChangeStateTo(InGameGUIState.BuildingUpgrade);
	}

	public void SetNewBuildingType(BuildingType buildingType)
	{
		// OkButtonClicked reads this type to price a failed placement.
		newBuildingType = buildingType;
	}

	public void ForceDidShopHideContextMenu(bool didHide)
	{
		didShopHideContextMenu = didHide;
	}
	#endregion

	#region Finish now, boost and cancel
	/// <summary>
	/// Finishing the selected construction for medals, after the popup's confirmation.
	/// </summary>
	public void FinishBuildNow()
	{
		BuildingBase building = ControllerHelper.touchClicker.GetLastClickedBuilding();
		if (building == null || !building.IsBuildingUnderWork())
		{
			return;
		}
		// The building is kept so the callback works on it after the popup's confirmation.
		lastFinishBuildBuilding = building;
		finishWithMedalsPopup.ShowFinishBuildConfirmationPopup(building.buildingType, building.GetFinishBuildingNowMedalsNeed(), new CallAfterPositiveButton(DoFinishBuildNow));
	}

	private bool DoFinishBuildNow()
	{
		// The building is checked again at confirmation, because the work may have finished in the
		// meantime.
		if (lastFinishBuildBuilding == null || !lastFinishBuildBuilding.IsBuildingUnderWork())
		{
			return false;
		}
		if (lastFinishBuildBuilding.FinishBuildingNow() == ActionResult.NotEnoughMedals)
		{
			// The shortfall is the need minus the medals held. Example: 50 needed and 20 held
			// gives 30. The method returns true after handing that on and false otherwise.
			finishWithMedalsPopup.SetGoToShopAction(lastFinishBuildBuilding.GetFinishBuildingNowMedalsNeed() - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
			return true;
		}
		UpdateContextMenuItems();
		return false;
	}

	public void FinishUpgradeNow()
	{
		BuildingBase building = ControllerHelper.touchClicker.GetLastClickedBuilding();
		if (building == null || !building.IsUpgradeUnderWork())
		{
			return;
		}
		lastFinishUpgradeBuilding = building;
		finishWithMedalsPopup.ShowFinishUpgradeConfirmationPopup(building.buildingType, building.GetUpgradeNowMedalsNeed(), new CallAfterPositiveButton(DoFinishUpgradeNow));
	}

	private bool DoFinishUpgradeNow()
	{
		// The same check at confirmation as for a construction.
		if (lastFinishUpgradeBuilding == null || !lastFinishUpgradeBuilding.IsUpgradeUnderWork())
		{
			return false;
		}
		if (lastFinishUpgradeBuilding.FinishUpgradeNow() == ActionResult.NotEnoughMedals)
		{
			// The same shortfall as for a construction, based on the upgrade's need.
			finishWithMedalsPopup.SetGoToShopAction(lastFinishUpgradeBuilding.GetUpgradeNowMedalsNeed() - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
			return true;
		}
		UpdateContextMenuItems();
		return false;
	}

	/// <summary>
	/// Clearing the selected obstacle at once for medals: the popup finishes it on OK and offers
	/// medals when they fall short.
	/// </summary>
	public void FinishDestructNow()
	{
		DestroyableBase destroyable = ControllerHelper.touchClicker.GetLastClickedDestroyable();
		if (destroyable == null || !destroyable.IsDestructionUnderWork())
		{
			return;
		}
		int medals = destroyable.GetFinishDestructNowMedalsNeed();
		ShowFinishWithMedalsPopup(true);
		finishWithMedalsPopup.SetNewTopicText(TextManager.GetText("FINISH_NOW_TOPIC"));
		finishWithMedalsPopup.SetNewBodyText(string.Format(TextManager.GetText("FINISH_NOW_DESTRUCT_DESCRIPTION"), medals));
		// The button shows the medal price with the medals tag.
		finishWithMedalsPopup.SetNewButtonText(StringHelper.GetSpaceToResourceAmount(medals) + StringHelper.medalsTag);
		// The popup gets the obstacle itself to finish.
		finishWithMedalsPopup.SetCompletePreviousDestroyable(destroyable);
	}

	public void GoldBoost()
	{
		BoostLastClickedBuilding();
	}

	public void SteelBoost()
	{
		BoostLastClickedBuilding();
	}

	/// <summary>
	/// Boosting costs alliance money: the popup asks first; lacking money, it offers it for medals.
	/// </summary>
	private void BoostLastClickedBuilding()
	{
		BuildingBase building = ControllerHelper.touchClicker.GetLastClickedBuilding();
		if (building == null)
		{
			return;
		}
		lastBoostTargetBuilding = building;
		// The boost length comes from the building type, in seconds, and is shown in the popup
		// text.
		TimeSpan boostTime = TimeSpan.FromSeconds(GVar.Instance.GetBuildingBoostTimeInSeconds(building.buildingType));
		string text = LocalizationHelper.GetLocalizedBuildingType(building.buildingType) + ": " + TextManager.GetText("CONTEXT_BOOST") + TimerHandler.GetStringFromTimeSpan(boostTime, 1);
		finishWithMedalsPopup.ShowBoostConfirmationPopup(text, building.GetBoostCost().amount, new CallAfterPositiveButton(DoBoost));
	}

	private bool DoBoost()
	{
		if (lastBoostTargetBuilding == null)
		{
			return false;
		}
		GameResource cost = lastBoostTargetBuilding.GetBoostCost();
		// The price is checked again at confirmation. Lacking it, the popup shows the missing
		// part, is given the action, and true is returned.
		if (!GVar.Instance.user.CanAfford(cost))
		{
			GameResource missing = GVar.Instance.user.HowMuchMoreIsNeededFor(cost);
			finishWithMedalsPopup.SetNotEnoughResources(missing);
			finishWithMedalsPopup.SetBoostAction(lastBoostTargetBuilding, missing);
			return true;
		}
		if (lastBoostTargetBuilding.StartBoostNow() == ActionResult.Ok)
		{
			ActivateBoost(lastBoostTargetBuilding);
		}
		return false;
	}

	/// <summary>
	/// The HUD's side of a started boost: the context menu shows the boosted building.
	/// </summary>
	public void ActivateBoost(BuildingBase building)
	{
		if (building == null)
		{
			return;
		}
		// Also called with a building from outside the menu, so the target is set again here.
		lastBoostTargetBuilding = building;
		if (ControllerHelper.soundManager != null)
		{
			ControllerHelper.soundManager.PlaySFX(building.buildingType, SoundManager.SoundType.BuildBuilding);
		}
		UpdateContextMenuItems();
	}

	public void CancelCurrentBuild()
	{
		if (lastCancelBuildBuilding == null)
		{
			return;
		}
		// The id is read before the cancel, because the world objects are removed by id
		// afterwards.
		int id = lastCancelBuildBuilding.id;
		lastCancelBuildBuilding.CancelBuild();
		lastCancelBuildBuilding = null;
		RemoveBuildingFromWorld(id);
	}

	public void CancelCurrentUpgrade()
	{
		if (lastCancelUpgradeBuilding == null)
		{
			return;
		}
		// A cancelled upgrade leaves the building, so only its timer goes and the menu is
		// refilled.
		lastCancelUpgradeBuilding.CancelUpgrade();
		RemoveTimer(buildAndUpgradeTimerGameObjects, lastCancelUpgradeBuilding.id);
		lastCancelUpgradeBuilding = null;
		UpdateContextMenuItems();
	}

	public void SellCurrentDecoration()
	{
		if (lastSellTargetBuilding == null)
		{
			return;
		}
		int id = lastSellTargetBuilding.id;
		lastSellTargetBuilding.SellDecoration();
		lastSellTargetBuilding = null;
		RemoveBuildingFromWorld(id);
	}

	public void CancelCurrentDestroyable()
	{
		if (lastCancelDestroyable == null)
		{
			return;
		}
		lastCancelDestroyable.CancelDestruct();
		// The base is also told, by the obstacle's id, before the obstacle's timer is removed.
		GVar.Instance.GetCurrentBase().FinishConstructionWithWorkingDestroyableId(lastCancelDestroyable.id);
		RemoveTimer(destroyableTimerGameObjects, lastCancelDestroyable.id);
		lastCancelDestroyable = null;
		UpdateContextMenuItems();
	}

	/// <summary>
	/// A building that left the base: its object, widgets and selection go too.
	/// </summary>
	private void RemoveBuildingFromWorld(int id)
	{
		// Everything this controller keeps for the building id goes, then the building object, the
		// selection, the name and the menu.
		RemoveTimer(buildAndUpgradeTimerGameObjects, id);
		RemoveWidget(buildBubblesGameObjects, id);
		RemoveWidget(harvestButtonGameObjects, id);
		if (ControllerHelper.buildingController != null)
		{
			ControllerHelper.buildingController.RemoveBuildingObject(id);
		}
		ControllerHelper.touchClicker.SetLastToNull();
		RestBuildingText();
		HideContextMenu(true);
	}
	#endregion

	#region Placing a new building
	/// <summary>
	/// The OK and Cancel buttons follow the building being placed; OK greys out where it does
	/// not fit.
	/// </summary>
	private void UpdateOkCancel()
	{
		TouchClicker touchClicker = ControllerHelper.touchClicker;
		// Placing counts only in Basic while the touch clicker is in building place mode.
		bool placing = touchClicker != null && currentState == InGameGUIState.Basic && touchClicker.GetCurrentSelectMode() == TouchClicker.SelectMode.BuildingPlace;
		if (okCancelParent == null)
		{
			return;
		}
		// The parent is switched only when the placing state changes.
		if (placing != okCancelVisible)
		{
			okCancelVisible = placing;
			okCancelParent.SetActive(placing);
		}
		if (!placing)
		{
			return;
		}
		GameObject potential = touchClicker.GetPotentialBuilding();
		if (potential != null)
		{
			// The buttons are moved to the building being placed every frame.
			okCancelParent.transform.position = potential.transform.position;
		}
		bool grey = !touchClicker.IsSelectedBuildingInGreen();
		// The OK button's look changes only when the green state changes.
		if (grey != isOkButtonGrey)
		{
			isOkButtonGrey = grey;
			GUIHelper.UpdateBasicButtonState(okCancelParent.transform.Find("Button - OK").gameObject, !grey);
		}
	}

	/// <summary>
	/// Places the building chosen in the shop where it stands (the touch clicker checks room, a
	/// free engineer and the price, and pays); lacking the price, the popup offers the missing part
	/// for medals and places it after buying.
	/// </summary>
	public void OkButtonClicked()
	{
		TouchClicker touchClicker = ControllerHelper.touchClicker;
		if (touchClicker == null || touchClicker.GetCurrentSelectMode() != TouchClicker.SelectMode.BuildingPlace)
		{
			return;
		}
		ActionResult result = touchClicker.PlaceNewBuilding();
		switch (result)
		{
			case ActionResult.Ok:
				break;
			case ActionResult.NotEnoughEngineers:
				ShowRedNotificationText(result);
				return;
			case ActionResult.NotEnoughCoins:
			case ActionResult.NotEnoughSupplies:
			case ActionResult.NotEnoughAllianceMoney:
			case ActionResult.NotEnoughMedals:
				// The shortfall is priced from the type stored by SetNewBuildingType, not from the
				// placement result.
				GameResource missing = GVar.Instance.user.HowMuchMoreIsNeededFor(GVar.Instance.GetBuildingBuildCost(newBuildingType));
				if (missing.type == GameResource.ResourceType.Medals)
				{
					finishWithMedalsPopup.SetGoToShopAction(missing.amount);
					return;
				}
				ShowFinishWithMedalsPopup(true);
				finishWithMedalsPopup.SetNotEnoughResources(missing);
				finishWithMedalsPopup.SetNewBuildingAction(missing);
				return;
			// Any other result ends the click without a message.
			default:
				return;
		}

		// After a successful placement the new building is the last clicked one.
		BuildingBase building = touchClicker.GetLastClickedBuilding();
		// A building with build time gets its countdown; one finished at once gets none.
		if (building.IsBuildingUnderWork())
		{
			SetupTimerToBuilding(touchClicker.GetBuildingGuiTargetWithId(building.id), building, TimerHandler.TimerMode.Build);
		}
		if (ControllerHelper.soundManager != null)
		{
			ControllerHelper.soundManager.PlaySFX(building.buildingType, SoundManager.SoundType.BuildBuilding);
		}
		if (building.buildingType == BuildingType.Reserve)
		{
			// Its bubble asks once for the defence unit to pick.
			GVar.Instance.user.AddIdForOneTimeBubbleList(building.id);
		}
		// The placed type counts one less among the new buildings, and the badge shows the new
		// total.
		GVar.Instance.user.RemoveNewBuildingAmount(building.buildingType);
		SetNewBuildingsBadge(GVar.Instance.user.GetTotalNewBuildingsAvailable());
		// Placing counts as activity, so the idle countdown starts again.
		startNoActionTimer();
	}

	public void CancelButtonClicked()
	{
		if (ControllerHelper.touchClicker != null)
		{
			ControllerHelper.touchClicker.CancelNewBuilding();
		}
	}

	/// <summary>
	/// A building being placed is dropped, as if Cancel was pressed.
	/// </summary>
	public void PressCancelIfOkAndCancelIsOpen()
	{
		if (okCancelVisible)
		{
			CancelButtonClicked();
			// The buttons are hidden at once, not on the next UpdateOkCancel.
			okCancelVisible = false;
			if (okCancelParent != null)
			{
				okCancelParent.SetActive(false);
			}
		}
	}
	#endregion

	#region Building text
	/// <summary>
	/// Name and level of the selected building, over it.
	/// </summary>
	public void ShowBuildingText(bool withAnimation)
	{
		BuildingBase building = ControllerHelper.touchClicker != null ? ControllerHelper.touchClicker.GetLastClickedBuilding() : null;
		if (building == null || buildingTextLabel == null)
		{
			return;
		}
		buildingTextBuilding = building;
		buildingTextObjectId = building.id;
		// A level of -1 makes the next update rewrite both labels.
		buildingTextlastLevelNumber = -1;
		buildingTextVisible = true;
		buildingTextLabel.transform.parent.gameObject.SetActive(true);
		UpdateBuildingText();
	}

	private void HideBuildingText()
	{
		buildingTextVisible = false;
		if (buildingTextLabel != null)
		{
			buildingTextLabel.transform.parent.gameObject.SetActive(false);
		}
	}

	public void RestBuildingText()
	{
		HideBuildingText();
		buildingTextBuilding = null;
		buildingTextObjectId = -1;
		buildingTextlastLevelNumber = -1;
	}

	private void UpdateBuildingText()
	{
		if (!buildingTextVisible || buildingTextBuilding == null)
		{
			return;
		}
		// A changed selection clears the text instead of moving it.
		if (ControllerHelper.touchClicker.GetLastClickedBuilding() != buildingTextBuilding)
		{
			RestBuildingText();
			return;
		}
		// The labels are rewritten only when the level changes; the position follows the building
		// every frame.
		if (buildingTextlastLevelNumber != buildingTextBuilding.level)
		{
			buildingTextlastLevelNumber = buildingTextBuilding.level;
			GUIHelper.ChangeToAsianFontIfNeeded(buildingTextLabel, asianFontLoader.LoadCorrectAsianFont());
			buildingTextLabel.text = LocalizationHelper.GetLocalizedBuildingType(buildingTextBuilding.buildingType);
			buildingLevelLabel.text = TextManager.GetText("LEVEL") + " " + buildingTextBuilding.level;
		}
		Transform area = ControllerHelper.buildingController.GetBuildingArea(buildingTextObjectId);
		if (area != null)
		{
			buildingTextLabel.transform.parent.position = area.position;
		}
	}
	#endregion

	#region Timers, bubbles, harvest buttons and bars
	/// <summary>
	/// A countdown over the building while it is built or upgraded.
	/// </summary>
	public void SetupTimerToBuilding(Transform target, BuildingBase building, TimerHandler.TimerMode mode)
	{
		if (building == null)
		{
			return;
		}
		SetupTimer(buildAndUpgradeTimerGameObjects, building.id, target);
	}

	/// <summary>
	/// A countdown over the obstacle while it is cleared.
	/// </summary>
	public void SetupTimerToDestroyable(Transform target, DestroyableBase destroyable)
	{
		if (destroyable == null)
		{
			return;
		}
		SetupTimer(destroyableTimerGameObjects, destroyable.id, target);
	}

	private void SetupTimer(Dictionary<int, GameObject> timers, int id, Transform target)
	{
		// A second timer for the same id is not made, and without a template none is made at all.
		if (timerCloneable == null || timers.ContainsKey(id))
		{
			return;
		}
		// The clone is placed under the template's parent, beside it.
		GameObject timer = NGUITools.AddChild(timerCloneable.transform.parent.gameObject, timerCloneable);
		timer.name = "Timer " + id;
		timer.SetActive(true);
		timers[id] = timer;
		timerTargets[timer] = target;
	}

	private void RemoveTimer(Dictionary<int, GameObject> timers, int id)
	{
		GameObject timer;
		if (timers.TryGetValue(id, out timer))
		{
			timerTargets.Remove(timer);
			Destroy(timer);
			timers.Remove(id);
		}
	}

	private static void RemoveWidget(Dictionary<int, GameObject> widgets, int id)
	{
		GameObject widget;
		if (widgets.TryGetValue(id, out widget))
		{
			Destroy(widget);
			widgets.Remove(id);
		}
	}

	/// <summary>
	/// Each timer shows the time left and follows its target; finished work removes it. Work
	/// without a timer (loaded with the base, started on another screen) gets one.
	/// </summary>
	private void UpdateTimers()
	{
		var currentBase = GVar.Instance.GetCurrentBase();
		if (currentBase == null)
		{
			return;
		}
		// New timers are made only at home; elsewhere the existing ones are only updated or
		// removed.
		if (IsAtHome() && ControllerHelper.touchClicker != null)
		{
			foreach (BuildingBase building in currentBase.baseBuildings)
			{
				// This finds work with no timer yet, such as work loaded with the base.
				if ((building.IsBuildingUnderWork() || building.IsUpgradeUnderWork()) && !buildAndUpgradeTimerGameObjects.ContainsKey(building.id))
				{
					Transform target = ControllerHelper.touchClicker.GetBuildingGuiTargetWithId(building.id);
					if (target != null)
					{
						SetupTimerToBuilding(target, building, building.IsBuildingUnderWork() ? TimerHandler.TimerMode.Build : TimerHandler.TimerMode.Upgrade);
					}
				}
			}
		}
		// The keys are copied, because removing from a Dictionary while enumerating it throws
		// InvalidOperationException.
		foreach (int id in new List<int>(buildAndUpgradeTimerGameObjects.Keys))
		{
			BuildingBase building = currentBase.GetBuildingWithId(id);
			if (building == null || !(building.IsBuildingUnderWork() || building.IsUpgradeUnderWork()))
			{
				RemoveTimer(buildAndUpgradeTimerGameObjects, id);
				continue;
			}
			// The time shown is the build time while building, otherwise the upgrade time.
			ShowTimer(buildAndUpgradeTimerGameObjects[id], building.IsBuildingUnderWork() ? building.GetBuildTimeRemaining() : building.GetUpgradeTimeRemaining());
		}
		foreach (int id in new List<int>(destroyableTimerGameObjects.Keys))
		{
			DestroyableBase destroyable = currentBase.GetDestroyableWithId(id);
			if (destroyable == null || !destroyable.IsDestructionUnderWork())
			{
				RemoveTimer(destroyableTimerGameObjects, id);
				continue;
			}
			ShowTimer(destroyableTimerGameObjects[id], destroyable.GetDestructTimeRemaining());
		}
	}

	private void ShowTimer(GameObject timer, TimeSpan left)
	{
		// The label is rewritten every frame and the timer moves with its target.
		timer.transform.Find("Label").GetComponent<UILabel>().text = TimerHandler.GetStringFromTimeSpan(left, 2);
		Transform target;
		if (timerTargets.TryGetValue(timer, out target) && target != null)
		{
			timer.transform.position = target.position;
		}
	}

	/// <summary>
	/// Hint bubbles over the own buildings that can have one; the bubble hides itself while it
	/// has nothing to say.
	/// </summary>
	private void UpdateBuildingBubbles()
	{
		if (buildingBubbleCloneable == null || ControllerHelper.buildingController == null)
		{
			return;
		}
		bool show = IsAtHome();
		foreach (BuildingBase building in GVar.Instance.playerBase.baseBuildings)
		{
			// Away from home no bubbles are made, and the pass below removes the existing ones.
			if (!show || !CanHaveBubble(building))
			{
				continue;
			}
			Transform area = ControllerHelper.buildingController.GetBuildingArea(building.id);
			if (area == null)
			{
				continue;
			}
			GameObject bubble;
			if (!buildBubblesGameObjects.TryGetValue(building.id, out bubble))
			{
				bubble = NGUITools.AddChild(buildingBubbleCloneable.transform.parent.gameObject, buildingBubbleCloneable);
				bubble.name = "Building bubble " + building.id;
				bubble.SetActive(true);
				// A bubble is set up once with its building; each pass only gives it the
				// building's new position.
				bubble.GetComponent<BuildingBubbleHandler>().Init(building);
				buildBubblesGameObjects[building.id] = bubble;
			}
			bubble.GetComponent<BuildingBubbleHandler>().SetNewTarget(area.position);
		}
		foreach (int id in new List<int>(buildBubblesGameObjects.Keys))
		{
			// Bubbles go when the player is away from home or the building is gone.
			if (!show || GVar.Instance.playerBase.GetBuildingWithId(id) == null)
			{
				RemoveWidget(buildBubblesGameObjects, id);
			}
		}
	}

	private static bool CanHaveBubble(BuildingBase building)
	{
		// The four listed types always get a bubble; any other type gets one when it trains or
		// develops.
		switch (building.buildingType)
		{
			case BuildingType.AllianceBuilding:
			case BuildingType.Reserve:
			case BuildingType.Tesla:
			case BuildingType.ResearchCenter:
				return true;
			default:
				return building.DoesSupport(BuildingBase.BuildingActions.Train) || building.DoesSupport(BuildingBase.BuildingActions.Develop);
		}
	}

	/// <summary>
	/// A collect button over each oil well and supply factory that has something to give.
	/// </summary>
	private void UpdateHarvestButtons()
	{
		if (harvestButtonCloneable == null || ControllerHelper.buildingController == null)
		{
			return;
		}
		// Collect buttons show only in Basic at home. Otherwise every existing button is removed
		// as its building is passed.
		bool show = currentState == InGameGUIState.Basic && IsAtHome();
		foreach (BuildingBase building in GVar.Instance.playerBase.baseBuildings)
		{
			if (!building.IsHarvestBuilding())
			{
				continue;
			}
			bool canHarvest = show && building.CanHarvest();
			GameObject button;
			bool hasButton = harvestButtonGameObjects.TryGetValue(building.id, out button);
			if (canHarvest && !hasButton)
			{
				Transform area = ControllerHelper.buildingController.GetBuildingArea(building.id);
				if (area == null)
				{
					continue;
				}
				// A button is placed over its building once and does not follow it afterwards.
				button = NGUITools.AddChild(harvestButtonCloneable.transform.parent.gameObject, harvestButtonCloneable);
				button.name = "HarvestButton " + building.id;
				button.SetActive(true);
				// Wired to this object, the click arrives at HarvestButtonClicked with the button.
				WireButton(button, "HarvestButtonClicked");
				button.transform.position = area.position;
				harvestButtonGameObjects[building.id] = button;
			}
			else if (!canHarvest && hasButton)
			{
				RemoveWidget(harvestButtonGameObjects, building.id);
			}
		}
		foreach (int id in new List<int>(harvestButtonGameObjects.Keys))
		{
			// Buttons of buildings no longer in the base are removed.
			if (GVar.Instance.playerBase.GetBuildingWithId(id) == null)
			{
				RemoveWidget(harvestButtonGameObjects, id);
			}
		}
	}

	public void HarvestButtonClicked(GameObject caller)
	{
		int id;
		// The id follows the last space of the name. Example: "HarvestButton 42" gives 42; a name
		// that does not parse is ignored.
		if (!int.TryParse(caller.name.Substring(caller.name.LastIndexOf(' ') + 1), out id))
		{
			return;
		}
		HarvestBuilding(GVar.Instance.playerBase.GetBuildingWithId(id));
	}

	/// <summary>
	/// Collects what the building holds; the amount rises over it.
	/// </summary>
	private void HarvestBuilding(BuildingBase building)
	{
		if (building == null || !building.CanHarvest())
		{
			return;
		}
		int collected = building.Harvest();
		// The button goes right away; a later pass makes it again once CanHarvest is true.
		RemoveWidget(harvestButtonGameObjects, building.id);
		// Nothing rises when nothing was collected or there is no label template.
		if (collected > 0 && harvestAmountLabelCloneable != null)
		{
			GameObject amount = NGUITools.AddChild(harvestAmountLabelCloneable.transform.parent.gameObject, harvestAmountLabelCloneable.gameObject);
			amount.SetActive(true);
			amount.GetComponent<UILabel>().text = "+" + StringHelper.GetSpaceToResourceAmount(collected) + StringHelper.GetResourceTagFromType(building.GetHarvestResourceType());
			Transform area = ControllerHelper.buildingController.GetBuildingArea(building.id);
			if (area != null)
			{
				amount.transform.position = area.position;
			}
			// The amount rises half as far for half as long as a notice.
			TweenPosition.Begin(amount, notificationShowTime / 2f, amount.transform.localPosition + new Vector3(0f, notificationRise / 2f, 0f));
			Destroy(amount, notificationShowTime / 2f);
		}
		// The context menu's harvest button is refreshed when it belongs to this building.
		if (harvestBuildingId == building.id)
		{
			UpdateHarvestButtonInContextMenu();
		}
	}

	/// <summary>
	/// Health bars over damaged buildings while a battle (or the tutorial's attack) runs: enemy
	/// bars in an attack, the own ones in the own base.
	/// </summary>
	private void UpdateHealthBars()
	{
		// Bars are handled only in a battle or the tutorial's attack, and only when a shown base
		// exists.
		bool battle = currentState == InGameGUIState.Battle || currentState == InGameGUIState.TutorialFakeBattle;
		var shownBase = ControllerHelper.buildingController != null ? ControllerHelper.buildingController.GetShownBase() : null;
		if (!battle || shownBase == null)
		{
			return;
		}
		// Enemy or own is told by comparing the shown base with the player base, and the bars are
		// kept in separate dictionaries.
		bool enemy = shownBase != GVar.Instance.playerBase;
		Dictionary<int, BarHandler> bars = enemy ? healthBarEnemyBuildingsBarHandlers : healthBarFriendlyBarHandlers;
		GameObject template = enemy ? barEnemiesCloneable : barFriendliesCloneable;
		if (template == null)
		{
			return;
		}
		foreach (BuildingBase building in shownBase.baseBuildings)
		{
			float maxHealth = building.battleStats.maxHealth;
			float health = building.battleStats.health;
			float removedAt;
			// Skipped are buildings at full health, with no max health, or still at the health
			// their bar was removed at. Example: removed at 300 and still 300 stays hidden; at 250
			// the entry is cleared and the bar comes back.
			if (maxHealth <= 0f || health >= maxHealth || (removedBarHealth.TryGetValue(building.id, out removedAt) && removedAt == health))
			{
				continue;
			}
			removedBarHealth.Remove(building.id);
			BarHandler bar;
			if (!bars.TryGetValue(building.id, out bar))
			{
				Transform area = ControllerHelper.buildingController.GetBuildingArea(building.id);
				if (area == null)
				{
					continue;
				}
				// A new bar is made on first damage, cloned beside its template and tied to the
				// building's area and the world camera.
				GameObject barObject = NGUITools.AddChild(template.transform.parent.gameObject, template);
				barObject.name = "Bar " + building.id;
				barObject.SetActive(true);
				bar = barObject.GetComponent<BarHandler>();
				bar.Init(area, worldCam);
				bar.ChangeToBattleBar();
				bars[building.id] = bar;
			}
			// The bar shows health over max health. Example: 250 of 1000 gives 0.25.
			bar.SetBarNewValue(health / maxHealth, false);
		}
	}

	public void RemoveBarFromBuilding(int buildingId)
	{
		// The building's bar is removed from both dictionaries.
		foreach (Dictionary<int, BarHandler> bars in new Dictionary<int, BarHandler>[] { healthBarEnemyBuildingsBarHandlers, healthBarFriendlyBarHandlers })
		{
			BarHandler bar;
			if (bars.TryGetValue(buildingId, out bar))
			{
				// The bar object may already be destroyed, which compares equal to null in Unity,
				// so the entry is dropped either way.
				if (bar != null)
				{
					Destroy(bar.gameObject);
				}
				bars.Remove(buildingId);
			}
		}
		BuildingBase building = ControllerHelper.buildingController != null ? ControllerHelper.buildingController.GetBuildingBase(buildingId) : null;
		if (building != null)
		{
			// The health at removal is stored so UpdateHealthBars does not rebuild the bar until
			// the health changes.
			removedBarHealth[buildingId] = building.battleStats.health;
		}
	}
	#endregion
}
