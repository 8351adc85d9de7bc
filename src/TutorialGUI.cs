/*
 * Runs the scripted first-session tutorial and the later in-game tip bubbles on top of the in-game
 * GUI. Each frame, Update compares the saved tutorial step with guiTutorialStep and calls
 * StartTutorialStep once per change to set up the speech bubble, arrow and hand. It then calls
 * UpdateTutorialStep to move the guides and advance the step when the player reaches the goal, and
 * CheckIfWeNeedToJumpBack to rewind when the player leaves the expected screen. Progress lives in
 * GVar.Instance.user.tutorial and changes only through GoToNextPhase and JumpBackToStep. Bubble
 * show and hide run as coroutines that share the transition and hiding flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core.Easing;
using UnityEngine;

/// <summary>
/// The parent script calls Init after creating this sub-menu, and Unity calls Start and then Update
/// every frame. Tutorial handling in Update waits until the user, the user's tutorial object and
/// the resource GUI's delayed start are all ready.
/// </summary>
public class TutorialGUI : SubMenuBase
{
	/// <summary>
	/// Camera rig component found on the main camera's parent in Start. Steps call its
	/// ForceCentralize methods to bring buildings or map spots into view (Resources2,
	/// OwnBaseAttack3, Attack6, Attack8 and HQ2).
	/// </summary>
	private IsometricCameraJalvovik isometricCameraJalvovik;
	/// <summary>
	/// The main and GUI cameras are found by tag in Start. ShowMultiSelectTutorialUpdate uses both
	/// to carry a unit's world position onto the GUI layer.
	/// </summary>
	private GameObject mainCamera;
	private GameObject guiCamera;
	
	/// <summary>
	/// Own-side bubble label, also reused by every in-game tip. A TypewriterEffect component on it
	/// means the text is still typing, and the tap handlers check for that component before they
	/// advance anything.
	/// </summary>
	public UILabel TutorialText;
	/// <summary>
	/// Enemy-side label, used only for steps whose TutorialStepInfo has isEnemy set.
	/// FinishTypeWriteOrJumpForward checks it for a running typewriter together with TutorialText.
	/// </summary>
	public UILabel TutorialTextEnemy;
	/// <summary>
	/// Root objects of the two bubbles. activeSelf tells StartTutorialStep whether a bubble is
	/// already on screen. The UIFrameAnimator on each root plays the show and hide animations.
	/// </summary>
	public GameObject tutorialStepInfoObject;
	public GameObject tutorialStepInfoObjectEnemy;
	/// <summary>
	/// Portrait sprites. StartTutorialStep renames them from the step's characterIndex, so index 0
	/// gives "...character01" and index 2 gives "...character03".
	/// </summary>
	public UISprite tutorialCharacter;
	public UISprite tutorialCharacterEnemy;
	
	/// <summary>
	/// Hand pointer used by the attack steps. Its child 0 carries both an Animation (click and
	/// double-click) and a TutorialHandSwipe, and the code indexes that child directly.
	/// </summary>
	public GameObject handObject;
	public UILabel handTipText;
	/// <summary>
	/// Screen-space arrow. UpdateTutorialStep moves it every frame to follow its GUI target. It is
	/// shown through Invoke so that HideArrow can cancel a pending delayed show.
	/// </summary>
	public GameObject arrowObject;
	/// <summary>
	/// World-space arrow, instantiated in Start from a Resources prefab and placed above buildings
	/// by the select-a-building steps. If the prefab does not load, this stays null and
	/// ShowArrowInWorld and HideArrowInWorld do nothing.
	/// </summary>
	private GameObject arrowObjectInWorld;
	
	/// <summary>
	/// Found under targetParent at "AndroidLogin" in Start. It stays null when that child is
	/// missing, and HideGooglePlayGamesCorner tolerates that.
	/// </summary>
	private GameObject googlePlayGamesCorner;
	
	/// <summary>
	/// Anchors for the first two shop steps of each building. The arrow sits above the shop button,
	/// then at a fixed offset from the category panel.
	/// </summary>
	public GameObject shopButtonObject;
	public GameObject shopCategoriesObject;
	/// <summary>
	/// The category step of each building advances as soon as its buy-button reference is non-null,
	/// and the following buy step jumps back while it is null. BackToCategories clears all seven
	/// references together.
	/// </summary>
	public GameObject goldMineBuyButtonObject;
	public GameObject steelMillBuyButtonObject;
	public GameObject mgTowerBuyButton;
	public GameObject barracksBuyButtonObject;
	public GameObject engineerBuyButtonObject;
	public GameObject vaultBuyButtonObject;
	public GameObject steelYardBuyButtonObject;
	public GameObject contextMenuButton1Object;
	/// <summary>
	/// Arrow anchor for the move steps (GoldMine8, Barracks7, HQ3 and the like) while the
	/// special-item menu is closed. The offset is 0.25 up, or 0.29 on iPhone-height UI roots.
	/// </summary>
	public GameObject contextMenuButton2Object;
	public GameObject contextMenuButton3Object;
	public GameObject contextMenuButton4Object;
	public GameObject contextMenuButton5Object;
	/// <summary>
	/// Arrow anchor in those same steps while SpItemMenu is showing. The offset is 0.05 up, or 0.09
	/// on iPhone-height UI roots.
	/// </summary>
	public GameObject SpItemUseButtonObject;
	/// <summary>
	/// Targets for the troop steps. The arrow sits right of the rifleman button in BuildTroops4 and
	/// left of the finish-now button in BuildTroops6.
	/// </summary>
	public GameObject trainRiflemanButtonObject;
	public GameObject finishTrainingNowButtonObject;
	public GameObject attackButtonObject;
	/// <summary>
	/// Campaign entries for Attack3 and Attack4. The UIScrollView that Attack3, Attack4 and
	/// Engineer1 toggle sits four parents above the level-1 object.
	/// </summary>
	public GameObject singlePlayerCampaignObject;
	public GameObject singlePlayerCampaignLevel1Object;
	/// <summary>
	/// Unit slot buttons. The Attack6 and Attack6_3_1 hand animations start 0.075 right of and 0.1
	/// below these slots.
	/// </summary>
	public GameObject slot1Object;
	public GameObject slot2Object;
	/// <summary>
	/// Upgrade button that the HQ4 arrow points at, offset (0.15, -0.05) and tilted -135 degrees.
	/// </summary>
	public GameObject upgradeButtonObject;
	
	/// <summary>
	/// Deactivated in Start when BuildHelper.isReleaseMode is set and the reference exists.
	/// </summary>
	public GameObject debugEndButton;
	
	/// <summary>
	/// Name popup. Start hides it, and StartTutorialStep shows it 0.5 s after Name2 begins.
	/// </summary>
	public GameObject nameInputPopup;
	public UIInput nameInput;
	private bool nameEntered;
	/// <summary>
	/// Set by NameConfirmClicked only after a non-empty name passes the profanity filter. While it
	/// is true, the Name2 case keeps calling FinishTypeWriteOrJumpForward until the step advances.
	/// </summary>
	private bool nameConfirmed;
	
	/// <summary>
	/// Dark overlay. It is turned on at BuildTroops5 and by tips with showBlackVeil, and turned off
	/// at BuildTroops6 and once multi-selection starts in ShowMultiSelectTutorialUpdate.
	/// </summary>
	public GameObject tutorialBlackVeil;
	
	/// <summary>
	/// Step-to-text table filled in Start, and in setFailText for Attack9_2. A step only gets a
	/// speech bubble if it has an entry here; any step without one hides both bubbles when it
	/// starts.
	/// </summary>
	private Dictionary<TutorialStep, TutorialStepInfo> tutorialTexts = new Dictionary<TutorialStep, TutorialStepInfo>();
	
	/// <summary>
	/// Set to true whenever a step that has text starts. EnableClicking clears it 0.3 s after a
	/// step without text starts.
	/// </summary>
	public bool infoPopupVisible;
	/// <summary>
	/// True while a tip from ShowAdditionalIngameTip, ShowJoinAnAllianceTipInAllianceWarSubmenu or
	/// ShowNoBoardMessagesInBoard is up. It is cleared when a hide finishes or by
	/// ForceHideAdditionalInfoPopup.
	/// </summary>
	public bool additionalinfoPopupVisible;
	/// <summary>
	/// These flags tell WaitToHideAnimationDone which bubble to collapse and deactivate once the
	/// hide animation ends. Showing a bubble clears its flag, so a hide that finishes late leaves a
	/// freshly reopened bubble alone.
	/// </summary>
	private bool hidingOwn;
	private bool hidingEnemy;
	/// <summary>
	/// Set by the in-game tip tap handler. When WaitToHideAnimationDone sees it set, it also calls
	/// parentScript.HideTutorial(false).
	/// </summary>
	private bool hidingTheWholeTutorial;
	/// <summary>
	/// The step whose setup ran last. Update compares it with the saved step to detect changes, and
	/// DoShowAnimationAfterDelay compares against it to drop text for a step that has already
	/// passed.
	/// </summary>
	private TutorialStep guiTutorialStep;

	/// <summary>
	/// Used twice: as the spot where OwnBaseAttack2 drops the fake attackers, and as the first
	/// camera target when OwnBaseAttack3 begins.
	/// </summary>
	private Vector2i ownBaseAttackUnitDeployPosition = new Vector2i (40, 10); //MAGIC NUMBER - its the right spot for the attack tutorial (40, 10)

	public bool multiSelectionDone;

	private InGameGUIController.InGameGUIState previousGUIState = InGameGUIController.InGameGUIState.Basic;
	
	/// <summary>
	/// The first bubble shown this session appears after 1.5 s. Every later bubble appears after
	/// 0.5 s.
	/// </summary>
	private bool firstPopupShowed = false;
	/// <summary>
	/// Set at Attack1 so the own bubble replays its show animation even though it is already
	/// active. It is cleared once that animation is started.
	/// </summary>
	private bool forceAnimate = false;
	/// <summary>
	/// Start copies the saved step into guiTutorialStep, so without this flag the first Update
	/// would see no change and the loaded step would never be set up.
	/// </summary>
	private bool firstStartDone = false;
		
	/// <summary>
	/// Join button inside the own bubble, found in Init. Its local position and the Bubble sprite's
	/// scale are stored so that the tip methods and the tip tap handler can put them back after
	/// moving or stretching them.
	/// </summary>
	private GameObject allianceJoinButton;
	private Vector3 allianceJoinButtonLocalPos;
	
	/// <summary>
	/// Guards against overlapping hides. While one hide runs, a second DoHideAnimationAfterDelay
	/// ends without animating its target. WaitToHideAnimationDone still collapses every bubble
	/// whose hiding flag is set.
	/// </summary>
	private bool isHideAnaimationOnGoing;
	
	/// <summary>
	/// Part_Engineer under ConstructionYard100, found when OwnBaseAttack3 starts. It is forced
	/// hidden every frame of that step and reactivated when Barracks1 starts.
	/// </summary>
	private Transform engineerPartInBuilding;
	
	/// <summary>
	/// Bubble scale read in Init. ShowNoBoardMessagesInBoard stretches the bubble through a local
	/// copy, and FinishTypeWriteOrJumpForwardIngameTip restores this stored value.
	/// </summary>
	private Vector3 originalBubbleLocalScale;
	
	/// <summary>
	/// Fixed pool of display names. getRandomName picks one to prefill the name popup, both when
	/// the popup opens and on each change click.
	/// </summary>
	private string[] NameStore = new string[] {
"莫欺少年穷","静听花开","我帅我骄傲","我骄傲我帅","我骄傲","大战300回合","一念痴心","风停了人散了","愿如初",
"心欲静而疯不止","挥不去的思念","24K纯贱","等風來","陪你去流浪","孤魄野鬼","承诺碎了一地","陌上芳菲","恋你朝朝暮暮",
"失我者永失","爺的本性孤傲","最佳歌手","孤独患者","风吹乱了发","百思不得你姐","一纸荒年","如梦初醒","屌丝范゜er","老酒挽旧友",
"该用户已成仙","苯疍莈人嫒","叽哩咕噜","相思入骨","看透却不说透","各自安好","嘴在笑泪在掉","柠栀的话",
"一个苹果","浅色棱","北巷孤猫","沉默的喧闹","哑剧耍大牌","娇而不傲","一人独醉","安颜*","(*ˉ︶ˉ*)",
"路还长，别太狂","听风说旧人","心梗","浅沫记忆こ","吃颗糖壮壮胆","攻心妓","小瓶盖","〆墨墨、",
"情殇","木槿","心劫","初の晴","葬魂","残唸","宿怨","残念i","模式陌离","久碍无感","心瘾旅店","蝦米一只","黛颜绝世","舞魅迎风",
"逗霸的心","囚心人","泡沫人生","魂殇九天","浅笑告白","余溫如梦","难忘眸明媚","久念故人归","噢耶思","浮熙惹我",
"心咒难解","若汐若曦","心瘾旅店","果冻歌手",
"姕孬如此","绝緣爱情","訫誶异地","冷妆热心","冷陌友情","摄影艺术","寻物启事",
"灰色头像","浮夸吧","南山男人","疯了啊","遗忘明天","初妆泪","贱人增","゛蓶一恋情","孤心故意",
"为我毒尊","淺顏无语","陌上桑","離殇泪","心祭殇","‘残念如影随形","仲夏夜如梦","蓝鸢飞飞","蓶曖你",
"冷瞳思思","入阵曲","凉梦一场","专业收水电费","陌颜搏命","命硬i","空巷发条","單調人生"
};
	
	/// <summary>
	/// Called from parentscript after the subscript is created.
	/// </summary>
	public override void Init()
	{
		base.Init();
		
		// Runs only when the tutorial is in progress and the parent has a medal container. It
		// hides the HUD parts for the saved step, then moves each medal child up by 57 units on
		// iPhone-height UI roots and by 115 units otherwise.
		if (parentScript != null && GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started && parentScript.medalsParent != null)
		{
			parentScript.DoTutorialHUDHidings(GVar.Instance.user.tutorial.currentStep);
			
			for (int i = 0; i < parentScript.medalsParent.transform.childCount; i++)
			{
				if (AspectRatioHelper.IsUIRootIphoneHeight())
				{
					parentScript.medalsParent.transform.GetChild(i).localPosition += new Vector3(0f, 57f, 0f);
				}
				else
				{
					parentScript.medalsParent.transform.GetChild(i).localPosition += new Vector3(0f, 115f, 0f);
				}
			}
		}
		
		// The JoinButton path is relative to the own bubble. Its start position and the sibling
		// Bubble scale are captured here, before any tip can change them, and then the button is
		// hidden until a tip asks for it.
		allianceJoinButton = tutorialStepInfoObject.transform.Find("TextWrapper/JoinButton").gameObject;
		allianceJoinButtonLocalPos = allianceJoinButton.transform.localPosition;
		originalBubbleLocalScale = allianceJoinButton.transform.parent.Find("Bubble").localScale;
		allianceJoinButton.SetActive(false);
		
		// When the AgeGateValue preference is 2, the name field's collider is switched off, so
		// tapping the field does nothing. NameChangeClicked can still fill the field with a random
		// name.
		if (PlayerPrefs.GetInt("AgeGateValue", 0) == 2)
		{
			nameInput.GetComponent<Collider>().enabled = false;
		}
		else
		{
			nameInput.GetComponent<Collider>().enabled = true;
		}
	}
	
	private void Start()
	{
		// The camera rig lookup expects the rig component on the tagged main camera's parent
		// transform.
		mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
		guiCamera = GameObject.FindGameObjectWithTag("SecondCamera");
		isometricCameraJalvovik = mainCamera.transform.parent.GetComponent<IsometricCameraJalvovik>();
		
		if (BuildHelper.isReleaseMode && debugEndButton != null)
		{
			debugEndButton.SetActive(false);
		}

		// Start hides both bubbles and both pointers. The setup for the loaded step, run by the
		// first qualifying Update, then shows only what that step needs.
		nameInputPopup.SetActive(false);
		
		tutorialStepInfoObject.SetActive(false);
		tutorialStepInfoObjectEnemy.SetActive(false);
		
		HideArrow();
		HideHand();

		// The world arrow is created once at the origin with the prefab's rotation and left
		// inactive. The steps that need it move it above a building each frame.
		GameObject arrowObjectInWorldObj = Resources.Load("Prefabs/Misc/ArrowParentInWorld") as GameObject;
		if (arrowObjectInWorldObj != null)
		{
			arrowObjectInWorld = Instantiate(arrowObjectInWorldObj, Vector3.zero, arrowObjectInWorldObj.transform.rotation) as GameObject;
			arrowObjectInWorld.SetActive(false);
		}
		
		Transform googlePlayGamesCornerTransform = targetParent.transform.Find("AndroidLogin");
		if (googlePlayGamesCornerTransform != null)
		{
			googlePlayGamesCorner = googlePlayGamesCornerTransform.gameObject;
		}
		
		// On iPhone-height UI roots, the hand and arrow drop to half scale and the inner arrow's
		// local position is doubled. For example, (0, 30, 0) becomes (0, 60, 0).
		if (AspectRatioHelper.IsUIRootIphoneHeight())
		{
			handObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			arrowObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			Vector3 finalArrowObjectPos = arrowObject.transform.Find("Arrow").Find("Arrow").localPosition; //For mini tutorial dialog position
			finalArrowObjectPos *= 2;
			arrowObject.transform.Find("Arrow").Find("Arrow").localPosition = finalArrowObjectPos;
		}
		
		// Each entry stores the localised text, whether the enemy bubble is used and a portrait
		// index. For example, PreOwnBaseAttack1_3 uses the own bubble with portrait 03, and
		// OwnBaseAttack4_0 uses the enemy bubble with evil portrait 02.
		tutorialTexts[TutorialStep.Step1] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.Step1), false, 0);
		tutorialTexts[TutorialStep.GoldMine1] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.GoldMine1), false, 0);
		tutorialTexts[TutorialStep.GoldMine6] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.GoldMine6), false, 0);
		tutorialTexts[TutorialStep.SteelMill1] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.SteelMill1), false, 0);
		tutorialTexts[TutorialStep.SteelMill6] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.SteelMill6), false, 0);
		tutorialTexts[TutorialStep.Resources1] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.Resources1), false, 0);
		tutorialTexts[TutorialStep.PreOwnBaseAttack1] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.PreOwnBaseAttack1), false, 0);
		tutorialTexts[TutorialStep.PreOwnBaseAttack1_2] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.PreOwnBaseAttack1_2), true, 0);
		tutorialTexts[TutorialStep.PreOwnBaseAttack1_3] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.PreOwnBaseAttack1_3), false, 2);
		tutorialTexts[TutorialStep.PreOwnBaseAttack1_4] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.PreOwnBaseAttack1_4), true, 1);
		tutorialTexts[TutorialStep.PreOwnBaseAttack2] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.PreOwnBaseAttack2), false, 0);
		tutorialTexts[TutorialStep.MgTower5] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.MgTower5), false, 0);
		tutorialTexts[TutorialStep.OwnBaseAttack1] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.OwnBaseAttack1), false, 2);
		tutorialTexts[TutorialStep.OwnBaseAttack4_0] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.OwnBaseAttack4_0), true, 1);
		tutorialTexts[TutorialStep.OwnBaseAttack4] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.OwnBaseAttack4), false, 1);
		tutorialTexts[TutorialStep.Barracks1] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.Barracks1), false, 0);
		tutorialTexts[TutorialStep.BuildTroops1] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.BuildTroops1), false, 0);
		tutorialTexts[TutorialStep.BuildTroops5] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.BuildTroops5), false, 0);
		tutorialTexts[TutorialStep.Attack1] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.Attack1), false, 0);
		tutorialTexts[TutorialStep.Attack5_0] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.Attack5_0), true, 0);
		tutorialTexts[TutorialStep.Attack5] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.Attack5), false, 0);
		tutorialTexts[TutorialStep.Attack6_3] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.Attack6_3), false, 0);
		tutorialTexts[TutorialStep.Attack7] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.Attack7), false, 0);
		tutorialTexts[TutorialStep.Attack8_2] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.Attack8_2), false, 0);
		tutorialTexts[TutorialStep.Attack9_2] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.Attack9_2), true, 2);
		tutorialTexts[TutorialStep.Engineer1] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.Engineer1), false, 0);
		tutorialTexts[TutorialStep.Vault1] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.Vault1), false, 0);
		tutorialTexts[TutorialStep.Name1] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.Name1), false, 0);
		tutorialTexts[TutorialStep.HQ1] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.HQ1), false, 0);
		tutorialTexts[TutorialStep.End] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.End), false, 0);
		
		string basicColor = ColorHelper.ColorToNguiHex(ColorHelper.tutorialTextBasic);
		string highlightColor = ColorHelper.ColorToNguiHex(ColorHelper.tutorialTextHighlight);
		 
		// Rewrites each text's colour markers into NGUI colour codes built from the basic and
		// highlight colours. Only the text field of each stored object changes, so the key
		// collection being walked is left untouched.
		foreach (TutorialStep key in tutorialTexts.Keys)
		{
			tutorialTexts[key].text = StringHelper.TutorialAndLoadingTipColorReplace(tutorialTexts[key].text, basicColor, highlightColor);
		}
		
		// The step is cached before the repairs below. When a repair advances the saved step,
		// guiTutorialStep still holds the old one, so the first Update sees a mismatch and sets up
		// the new step. For example, Attack8 loaded in base mode advances five times, and the
		// first Update then starts End.
		guiTutorialStep = GVar.Instance.user.tutorial.currentStep;
		
		// When Attack4 is loaded while the map is in EnemyHq mode, the tutorial advances one
		// phase.
		if (guiTutorialStep == TutorialStep.Attack4)
		{
			if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq) //When restarting the lvl 1 battle (after defeat) you cant cancel it, this is to get log out the battle at step attack4
			{
				GVar.Instance.user.tutorial.GoToNextPhase(); //Attack5
			}
		}
		
		if (guiTutorialStep == TutorialStep.Attack9_3)
		{
			if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Base) //scouting can bug TutorialState.Attack9_3, so fix that
			{
				GVar.Instance.user.tutorial.GoToNextPhase(); //Attack9_4
			}
		}
		
		// When battle steps are loaded while the map is already in base mode, they are pushed
		// forward past the battle instead of being replayed.
		if (guiTutorialStep == TutorialStep.Attack8)
		{
			if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Base) //scouting can bug TutorialState.Attack8, so fix that
			{
				GVar.Instance.user.tutorial.GoToNextPhase(); //Attack9
				GVar.Instance.user.tutorial.GoToNextPhase(); //Attack9_2				
				GVar.Instance.user.tutorial.GoToNextPhase(); //Attack10
				GVar.Instance.user.tutorial.GoToNextPhase(); //Attack10_2
				GVar.Instance.user.tutorial.GoToNextPhase(); //End
			}
		}
		
		if (guiTutorialStep == TutorialStep.OwnBaseAttack3)
		{
			if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Base) //scouting during OwnBaseAttack3 tutorial step can bug the tutorial. In order to avoid that, we must check at first step if we are back at the base after the scouting
			{
				GVar.Instance.user.tutorial.GoToNextPhase();  //OwnBaseAttack4_0
				GVar.Instance.user.tutorial.GoToNextPhase();  //OwnBaseAttack4
			}
		}
		
		if (guiTutorialStep == TutorialStep.OwnBaseAttack4)
		{
			if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Base) //scouting during OwnBaseAttack3 tutorial step can bug the tutorial. In order to avoid that, we must check at first step if we are back at the base after the scouting
			{
				GVar.Instance.user.tutorial.GoToNextPhase();  //Barracks1
			}
		}

		// Bubble children are scaled to zero, the same state WaitToHideAnimationDone leaves, so
		// that the first show animation starts from a collapsed bubble.
		for (int i = 0; i < tutorialStepInfoObject.transform.childCount; i++)
			tutorialStepInfoObject.transform.GetChild(i).localScale = Vector3.zero;
		tutorialStepInfoObject.SetActive(false);

		for (int i = 0; i < tutorialStepInfoObjectEnemy.transform.childCount; i++)
			tutorialStepInfoObjectEnemy.transform.GetChild(i).localScale = Vector3.zero;
		tutorialStepInfoObjectEnemy.SetActive(false);
	
	}
	
	/// <summary>
	/// Called by StartTutorialStep when the Attack9_2 round cost the attacker rank. It points the
	/// Attack9_2 entry at Attack9_3's text, still in the enemy bubble with portrait 03.
	/// </summary>
	public void setFailText()
	{
		tutorialTexts[TutorialStep.Attack9_2] = new TutorialStepInfo(LocalizationHelper.GetTutorialStepText(TutorialStep.Attack9_3), true, 2); 
	}
	
	private void Update()
	{
		if (GVar.Instance.user == null)
		{
			return; //Fix for FB.init() - Fetching app settings called before init. There are probably some parts in the code that gets run, and when fb::init is finished, we get some nullpointer exceptions. 
		}
		
		if (GVar.Instance.user.tutorial == null)
		{
			return;
		}
		
		// Step handling runs only while the tutorial is Started and the resource GUI has finished
		// its delayed start. Otherwise, if the own bubble is still open (an in-game tip), a
		// mouse-up is passed to the tip tap handler.
		if (GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started && ControllerHelper.resourceGUI.isDelayedStartRun())
		{
			// A changed saved step triggers its setup exactly once, because guiTutorialStep is
			// updated before StartTutorialStep runs.
			if (guiTutorialStep != GVar.Instance.user.tutorial.currentStep)
			{
				guiTutorialStep = GVar.Instance.user.tutorial.currentStep;
				StartTutorialStep(guiTutorialStep);
				firstStartDone = true;
			}
			else if (!firstStartDone) //Special case for first jump back to the same tutorial step, animation delay hack
			{
				StartTutorialStep(guiTutorialStep);
				firstStartDone = true;
			}
			
			// Attack9_3 has no case of its own in UpdateTutorialStep, so it is moved on here
			// whenever the map is back in base mode.
			if (guiTutorialStep == TutorialStep.Attack9_3)
			{
				if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Base) //scouting can bug TutorialState.Attack9_3, so fix that
				{
					GVar.Instance.user.tutorial.GoToNextPhase(); //Attack10
				}
			}
			
			// The order matters. Setup runs first, then the per-step logic that may advance the
			// step, then the jump-back check on the step as it is now. For example, GoldMine2
			// advances to GoldMine3 when the shop opens, and the check then sees the Shop state
			// rather than Basic, so it does not rewind.
			UpdateTutorialStep();
			
			CheckIfWeNeedToJumpBack();
		}
		else if (tutorialStepInfoObject.activeSelf) //scenario: tutWasOpen  -> pause -> close app -> relaunch app -> main menu (without iap store)
		{
			if (Input.GetMouseButtonUp(0))
			{
				FinishTypeWriteOrJumpForwardIngameTip();
			}
		}
	}
	
	/// <summary>
	/// Returns true only when it advanced the tutorial. Taps are ignored while a show transition
	/// runs. If either label still has a TypewriterEffect, the first tap removes both effects and
	/// returns false, and a later tap advances.
	/// </summary>
	private bool FinishTypeWriteOrJumpForward()
	{
		if (isTransitionAnimationOnGoing)
		{
			return false;
		}

		if (TutorialText.GetComponent<TypewriterEffect>() == null && TutorialTextEnemy.GetComponent<TypewriterEffect>() == null)
		{
			// Leaving Attack8_2 resumes the game that WaitToShowAnimationDone paused once this
			// step's bubble finished appearing.
			if (guiTutorialStep == TutorialStep.Attack8_2)
			{
				ControllerHelper.resourceGUI.ResumeGame();
			}

			// Tapping through these five steps advances two phases instead of one.
			switch (guiTutorialStep)
			{
			case TutorialStep.GoldMine6:
			case TutorialStep.SteelMill6:
			case TutorialStep.MgTower5:
			case TutorialStep.BuildTroops1:
			case TutorialStep.HQ1:
				GVar.Instance.user.tutorial.GoToNextPhase();
				GVar.Instance.user.tutorial.GoToNextPhase();
				break;
			default:
				GVar.Instance.user.tutorial.GoToNextPhase();
				break;
			}

			return true;
		}
		else
		{
			Destroy(TutorialText.GetComponent<TypewriterEffect>());
			Destroy(TutorialTextEnemy.GetComponent<TypewriterEffect>());
		}

		return false;
	}
	
	/// <summary>
	/// Active only after the tutorial has Finished. The back button then acts like a tap on the
	/// current in-game tip.
	/// </summary>
	public void HandleAndroidBackButton()
	{
		if (GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Finished)
		{
			FinishTypeWriteOrJumpForwardIngameTip();
		}
	}

	/// <summary>
	/// Closes an in-game tip. If the text is still typing, the first call only removes the
	/// typewriter. Otherwise it starts the own bubble's hide with the whole tutorial marked for
	/// hiding, clears the join text, restores the Init bubble scale and hides the join button.
	/// </summary>
	private void FinishTypeWriteOrJumpForwardIngameTip()
	{
		if (isTransitionAnimationOnGoing)
		{
			return;
		}

		if (TutorialText.GetComponent<TypewriterEffect>() == null)
		{
			hidingTheWholeTutorial = true;
			hidingOwn = true;
			StartCoroutine(DoHideAnimationAfterDelay(0.1f, tutorialStepInfoObject));
			
			if (allianceJoinButton.transform.parent.Find("JoinText") != null)
			{
				allianceJoinButton.transform.parent.Find("JoinText").GetComponent<UILabel>().text = string.Empty;
			}
			
			allianceJoinButton.transform.parent.Find("Bubble").localScale = originalBubbleLocalScale;
			allianceJoinButton.SetActive(false);
		}
		else
		{
			Destroy(TutorialText.GetComponent<TypewriterEffect>());
		}
	}

	 
	/// <summary>
	/// One case per step, run every frame. Text steps wait for a tap. Shop steps follow the shop,
	/// category and buy buttons. Place steps wait until a building of the right type exists. Select
	/// and move steps track one building id. Battle steps watch the map mode and units.
	/// </summary>
	private void UpdateTutorialStep()
	{
		switch (guiTutorialStep)
		{
			// Text-only steps advance through FinishTypeWriteOrJumpForward on mouse-up. The first
			// tap may only end the typing.
			case TutorialStep.Step1:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
				break;
			case TutorialStep.GoldMine1:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
				break;
			// The arrow sits above the shop button, 0.2 higher or 0.26 on iPhone-height roots. For
			// example, a button at (1.0, -0.8, 0) puts the arrow at (1.0, -0.6, 0). The step
			// advances when the GUI state becomes Shop.
			case TutorialStep.GoldMine2:
				if (AspectRatioHelper.IsUIRootIphoneHeight())
				{
					arrowObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.26f, 0f);
				}
				else
				{
					arrowObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.2f, 0f);
				}
				arrowObject.transform.eulerAngles = Vector3.zero;
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Shop)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			// Advances as soon as the shop has supplied goldMineBuyButtonObject. Meanwhile the
			// arrow is placed at (1.1, 0.14) from the category panel and tilted -135 degrees.
			case TutorialStep.GoldMine3:
				if (goldMineBuyButtonObject != null)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				arrowObject.transform.position = shopCategoriesObject.transform.position + new Vector3(1.1f, 0.14f, 0f);
				arrowObject.transform.eulerAngles = new Vector3(0f, 0f, -135f);
				break;
			// The arrow points at the buy button from (0.25, -0.25), or from (0.38, -0.6) on
			// iPhone-height roots. When the GUI returns to Basic, the step moves to GoldMine5, and
			// the jump-back check then sends the player to GoldMine2 unless an OilWell is being
			// placed.
			case TutorialStep.GoldMine4:
				if (goldMineBuyButtonObject != null)
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = goldMineBuyButtonObject.transform.position + new Vector3(0.38f, -0.6f, 0f);
					}
					else
					{
						arrowObject.transform.position = goldMineBuyButtonObject.transform.position + new Vector3(0.25f, -0.25f, 0f);
					}

					arrowObject.transform.eulerAngles = new Vector3(0f, 0f, -135f);
				}
				
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			// Advances once the base has at least one OilWell, meaning it has been placed.
			case TutorialStep.GoldMine5:
				if (GVar.Instance.playerBase.CountBuildingsOfType(Base.BuildingType.OilWell) > 0)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			// Building 103 is the oil well placed in this chapter. If it is no longer under work
			// (already finished), the select and move steps are skipped with three advances.
			case TutorialStep.GoldMine6:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
				
				if (!GVar.Instance.playerBase.GetBuildingWithId(103).IsBuildingUnderWork()) //skip to the end if the gold mine was built very quickly (before the player can pause the game)
				{
					GVar.Instance.user.tutorial.GoToNextPhase(); //GoldMine7
					GVar.Instance.user.tutorial.GoToNextPhase(); //GoldMine8
					GVar.Instance.user.tutorial.GoToNextPhase(); //SteelMill1
				}
				break;
			// The world arrow starts at OilWell103 and moves 10.2 units along its own up axis. The
			// step advances when building 103 is selected, or skips two phases if the building has
			// already finished.
			case TutorialStep.GoldMine7:
				GameObject oilWell103 = GameObject.Find("OilWell103");
				if (oilWell103 != null)
				{
					arrowObject.transform.eulerAngles = Vector3.zero;
					arrowObjectInWorld.transform.position = oilWell103.transform.position;
					arrowObjectInWorld.transform.Translate(arrowObjectInWorld.transform.up * 10.2f, Space.World);
				}
				if (ControllerHelper.touchClicker.GetSelectedBuildingId() == 103) //mocked a tap change on the oil well
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				else if (!GVar.Instance.playerBase.GetBuildingWithId(103).IsBuildingUnderWork()) //skip to the end if the gold mine was built very quickly (before the player can pause the game)
				{
					GVar.Instance.user.tutorial.GoToNextPhase(); //GoldMine8
					GVar.Instance.user.tutorial.GoToNextPhase(); //SteelMill1
				}

				break;
			// While the GUI is in SpItemUse with the item menu closed, the screen arrow is hidden.
			// Otherwise it points at the item use button or at context button 2. The step advances
			// once building 103 is no longer under work.
			case TutorialStep.GoldMine8:
				arrowObject.transform.eulerAngles = Vector3.zero;
				
				if (parentScript.GetCurrentState() == InGameGUIController.InGameGUIState.SpItemUse && !parentScript.SpItemMenu.isShow())
				{
					arrowObject.SetActive(false);
				}
				else
				{
					arrowObject.SetActive(true);
				}
				
				if (parentScript.SpItemMenu.isShow())
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = SpItemUseButtonObject.transform.position + new Vector3(0, 0.09f, 0);
					}
					else
					{
						arrowObject.transform.position = SpItemUseButtonObject.transform.position + new Vector3(0, 0.05f, 0);
					}
				}
				else
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = contextMenuButton2Object.transform.position + new Vector3(0f, 0.29f, 0f);
					}
					else
					{
						arrowObject.transform.position = contextMenuButton2Object.transform.position + new Vector3(0f, 0.25f, 0f);
					}
				}
				if (!GVar.Instance.playerBase.GetBuildingWithId(103).IsBuildingUnderWork()) //Gold mine actually moved
				{					
					HideArrow();
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			// The steel-mill chapter repeats the gold-mine pattern with SupplyFactory and building
			// id 104.
			case TutorialStep.SteelMill1:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
				break;
			case TutorialStep.SteelMill2:
				arrowObject.transform.eulerAngles = Vector3.zero;
				if (AspectRatioHelper.IsUIRootIphoneHeight())
				{
					arrowObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.26f, 0f);
				}
				else
				{
					arrowObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.2f, 0f);
				}
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Shop)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.SteelMill3:
				if (steelMillBuyButtonObject != null)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				arrowObject.transform.position = shopCategoriesObject.transform.position + new Vector3(1.1f, 0.14f, 0f);
				arrowObject.transform.eulerAngles = new Vector3(0f, 0f, -135f);
				break;
			// Same buy-step placement as GoldMine4. Closing the shop advances the step, and the
			// jump-back check then verifies that a SupplyFactory is being placed.
			case TutorialStep.SteelMill4:
				if (steelMillBuyButtonObject != null)
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = steelMillBuyButtonObject.transform.position + new Vector3(0.38f, -0.6f, 0f);
					}
					else
					{
						arrowObject.transform.position = steelMillBuyButtonObject.transform.position + new Vector3(0.25f, -0.25f, 0f);
					}
					arrowObject.transform.eulerAngles = new Vector3(0f, 0f, -135f);
				}
				
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.SteelMill5:
				if (GVar.Instance.playerBase.CountBuildingsOfType(Base.BuildingType.SupplyFactory) > 0)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.SteelMill6:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
				
				// Skips SteelMill7 and SteelMill8 when building 104 has already finished.
				if (!GVar.Instance.playerBase.GetBuildingWithId(104).IsBuildingUnderWork()) //skip to the end if the steel mill was built very quickly (before the player can pause the game)
				{
					GVar.Instance.user.tutorial.GoToNextPhase(); //SteelMill7
					GVar.Instance.user.tutorial.GoToNextPhase(); //SteelMill8
					GVar.Instance.user.tutorial.GoToNextPhase(); //Resources1
				}
				break;
			case TutorialStep.SteelMill7:
				// The world arrow is raised 10.2 units above SupplyFactory104. Selecting building
				// 104 advances the step.
				GameObject supplyFactory104 = GameObject.Find("SupplyFactory104");
				if (supplyFactory104 != null)
				{
					arrowObject.transform.eulerAngles = Vector3.zero;
					arrowObjectInWorld.transform.position = supplyFactory104.transform.position;
					arrowObjectInWorld.transform.Translate(arrowObjectInWorld.transform.up * 10.2f, Space.World);
				}

				if (ControllerHelper.touchClicker.GetSelectedBuildingId() == 104) //mocked a tap change on the steel mill
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				else if (!GVar.Instance.playerBase.GetBuildingWithId(104).IsBuildingUnderWork()) //skip to the end if the steel mill was built very quickly (before the player can pause the game)
				{
					GVar.Instance.user.tutorial.GoToNextPhase(); //SteelMill8
					GVar.Instance.user.tutorial.GoToNextPhase(); //Resources1
				}
				break;
			// Same arrow handling as GoldMine8, waiting for building 104 to leave its under-work
			// state.
			case TutorialStep.SteelMill8:
				arrowObject.transform.eulerAngles = Vector3.zero;
				
				if (parentScript.GetCurrentState() == InGameGUIController.InGameGUIState.SpItemUse && !parentScript.SpItemMenu.isShow())
				{
					arrowObject.SetActive(false);
				}
				else
				{
					arrowObject.SetActive(true);
				}
				
				if (parentScript.SpItemMenu.isShow())
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = SpItemUseButtonObject.transform.position + new Vector3(0, 0.09f, 0);
					}
					else
					{
						arrowObject.transform.position = SpItemUseButtonObject.transform.position + new Vector3(0, 0.05f, 0);
					}
				}
				else
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = contextMenuButton2Object.transform.position + new Vector3(0f, 0.29f, 0f);
					}
					else
					{
						arrowObject.transform.position = contextMenuButton2Object.transform.position + new Vector3(0f, 0.25f, 0f);
					}
				}
				if (!GVar.Instance.playerBase.GetBuildingWithId(104).IsBuildingUnderWork()) //Steel mill actually moved
				{					
					HideArrow();
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.Resources1:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
				break;
			case TutorialStep.Resources2:
				// The world arrow is raised 7.5 units above the harvest button of building 103.
				// The step advances when that building holds fewer than 5 to harvest or the player
				// has more than 900 coins. For example, a harvest that empties the well to 0 moves
				// the tutorial on.
				GameObject harvestBar103 = GameObject.Find("HarvestButton103"); 
				if (harvestBar103 != null)
				{
					arrowObjectInWorld.transform.position = harvestBar103.transform.position;
					arrowObjectInWorld.transform.Translate(arrowObjectInWorld.transform.up * 7.5f, Space.World);
				}
				if (GVar.Instance.playerBase.GetBuildingWithId(103).GetHarvestAmount() < 5 || GVar.Instance.user.coins > 900)
				{
					GVar.Instance.user.tutorial.GoToNextPhase(); //PreOwnBaseAttack1
				}
				break;
			case TutorialStep.PreOwnBaseAttack1:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
				break;
			case TutorialStep.PreOwnBaseAttack1_2:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
				break;
			case TutorialStep.PreOwnBaseAttack1_3:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
				break;
			case TutorialStep.PreOwnBaseAttack1_4:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
				break;
			case TutorialStep.PreOwnBaseAttack2:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
				break;
			// The machine-gun tower chapter uses the SniperTower type and building id 105. Its
			// category arrow sits lower, at (1.1, -0.64) from the category panel.
			case TutorialStep.MgTower1:
				arrowObject.transform.eulerAngles = Vector3.zero;
				if (AspectRatioHelper.IsUIRootIphoneHeight())
				{
					arrowObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.26f, 0f);
				}
				else
				{
					arrowObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.2f, 0f);
				}
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Shop)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.MgTower2:
				if (mgTowerBuyButton != null)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				arrowObject.transform.position = shopCategoriesObject.transform.position + new Vector3(1.1f, -0.64f, 0f);
				arrowObject.transform.eulerAngles = new Vector3(0f, 0f, -135f);
				break;
			case TutorialStep.MgTower3:
				if (mgTowerBuyButton != null)
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = mgTowerBuyButton.transform.position + new Vector3(0.38f, -0.6f, 0f);
					}
					else
					{
						arrowObject.transform.position = mgTowerBuyButton.transform.position + new Vector3(0.25f, -0.25f, 0f);
					}

					arrowObject.transform.eulerAngles = new Vector3(0f, 0f, -135f);
				}
				
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.MgTower4:
				if (GVar.Instance.playerBase.CountBuildingsOfType(Base.BuildingType.SniperTower) > 0)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.MgTower5:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
				

				// Skips MgTower6 and MgTower7 when tower 105 has already finished.
				if (!GVar.Instance.playerBase.GetBuildingWithId(105).IsBuildingUnderWork()) //skip to the end if the machine gun tower was built very quickly (before the player can pause the game)
				{
					GVar.Instance.user.tutorial.GoToNextPhase(); //MgTower6
					GVar.Instance.user.tutorial.GoToNextPhase(); //MgTower7
					GVar.Instance.user.tutorial.GoToNextPhase(); //OwnBaseAttack1
				}
				break;
			case TutorialStep.MgTower6:
				// The arrow is raised 11 units above SniperTower105. Selecting building 105
				// advances the step.
				GameObject sniperTower105 = GameObject.Find("SniperTower105");
				if (sniperTower105 != null)
				{
					arrowObject.transform.eulerAngles = Vector3.zero;
					arrowObjectInWorld.transform.position = sniperTower105.transform.position;
					arrowObjectInWorld.transform.Translate(arrowObjectInWorld.transform.up * 11, Space.World);
				}
				if (ControllerHelper.touchClicker.GetSelectedBuildingId() == 105) //mocked a tap change on the machine gun tower
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				else if (!GVar.Instance.playerBase.GetBuildingWithId(105).IsBuildingUnderWork()) //skip to the end if the machine gun tower was built very quickly (before the player can pause the game)
				{
					GVar.Instance.user.tutorial.GoToNextPhase(); //MgTower7
					GVar.Instance.user.tutorial.GoToNextPhase(); //OwnBaseAttack1
				}

				break;
			// Same arrow handling as GoldMine8, waiting for tower 105 to finish its work.
			case TutorialStep.MgTower7:
				arrowObject.transform.eulerAngles = Vector3.zero;

				if (parentScript.GetCurrentState() == InGameGUIController.InGameGUIState.SpItemUse && !parentScript.SpItemMenu.isShow())
				{
					arrowObject.SetActive(false);
				}
				else
				{
					arrowObject.SetActive(true);
				}
				
				if (parentScript.SpItemMenu.isShow())
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = SpItemUseButtonObject.transform.position + new Vector3(0, 0.09f, 0);
					}
					else
					{
						arrowObject.transform.position = SpItemUseButtonObject.transform.position + new Vector3(0, 0.05f, 0);
					}
				}
				else
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = contextMenuButton2Object.transform.position + new Vector3(0f, 0.29f, 0f);
					}
					else
					{
						arrowObject.transform.position = contextMenuButton2Object.transform.position + new Vector3(0f, 0.25f, 0f);
					}
				}
				if (!GVar.Instance.playerBase.GetBuildingWithId(105).IsBuildingUnderWork()) //Machine gun tower actually moved
				{					
					HideArrow();
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			// FinishTypeWriteOrJumpForward runs first in the condition. The cinematic bars (after
			// 0.4 s) and the hiding of civilians happen only on the tap that actually advanced.
			case TutorialStep.OwnBaseAttack1:
				if (Input.GetMouseButtonUp(0) && FinishTypeWriteOrJumpForward())
				{
					StartCoroutine(WaitToShowCinematicBars(0.4f));
					GameObject civilianControllerObject = GameObject.FindGameObjectWithTag("CivilianController");
					if (civilianControllerObject != null)
					{
						CivilianController civilianController = civilianControllerObject.GetComponent<CivilianController>();
						if (civilianController != null)
						{
							civilianController.HideCivilians();
						}
					}
				}
				break;
			// This case runs once, because it always advances at its end. It reseeds battle
			// randomness, gives tower 105 a shooting animation set, puts the tower into its
			// scripted state and deploys 5 attackers that target it.
			case TutorialStep.OwnBaseAttack2:
				ControllerHelper.peopleController.InitBattleRandom(BattleRandom.NewRandomSeed());
				ControllerHelper.projectileController.InitBattleRandom(BattleRandom.NewRandomSeed());
				
				GameObject sniperTower = GameObject.Find("SniperTower105"); 
				if (sniperTower != null)
				{
					Transform part02 = sniperTower.transform.FindChild("MovingPlane/Wrapper/Part_02");
					if (part02 != null)
					{
						Sprite3dAnimated part02Sprite3dAnimated = part02.GetComponent<Sprite3dAnimated>();
						if (part02Sprite3dAnimated != null)
						{
							// The 33-entry table holds entries 0-15 for idle in each of 16
							// directions, 16-31 for shoot in the same directions, and 32 for
							// inactive facing W. The four parallel arrays must stay index-aligned.
							part02Sprite3dAnimated.animationList = new string[33];
							for (int i = 0; i < 16; ++i)
							{
								part02Sprite3dAnimated.animationList[i] = GVar.Instance.animationIdleString + GVar.Instance.GetBuildingSpritePrefixStringPart02(Base.BuildingType.SniperTower, 1) + PeopleController.DirectionEnumToString((PeopleController.Direction)i) + "_";
							}
							for (int i = 0; i < 16; ++i)
							{
								part02Sprite3dAnimated.animationList[i + 16] = GVar.Instance.animationShootString + GVar.Instance.GetBuildingSpritePrefixStringPart02(Base.BuildingType.SniperTower, 1) + PeopleController.DirectionEnumToString((PeopleController.Direction)i) + "_";
							}
							part02Sprite3dAnimated.animationList[32] = GVar.Instance.animationInactiveString + GVar.Instance.GetBuildingSpritePrefixStringPart02(Base.BuildingType.SniperTower, 1) + "W_";
							
							part02Sprite3dAnimated.animationPrefixPartList = new Sprite3dAnimated.AnimationPrefixPart[33];
							for (int i = 0; i < 16; ++i)
							{
								part02Sprite3dAnimated.animationPrefixPartList[i] = Sprite3dAnimated.AnimationPrefixPart.Idle;
							}
							for (int i = 0; i < 16; ++i)
							{
								part02Sprite3dAnimated.animationPrefixPartList[i + 16] = Sprite3dAnimated.AnimationPrefixPart.Shoot;
							}
							part02Sprite3dAnimated.animationPrefixPartList[32] = Sprite3dAnimated.AnimationPrefixPart.Inactive;
							
							part02Sprite3dAnimated.animationLevelPartList = new Sprite3dAnimated.AnimationLevelPart[33];
							for (int i = 0; i < 16; ++i)
							{
								part02Sprite3dAnimated.animationLevelPartList[i] = Sprite3dAnimated.AnimationLevelPart.Level1;
							}
							for (int i = 0; i < 16; ++i)
							{
								part02Sprite3dAnimated.animationLevelPartList[i + 16] = Sprite3dAnimated.AnimationLevelPart.Level1;
							}
							part02Sprite3dAnimated.animationLevelPartList[32] = Sprite3dAnimated.AnimationLevelPart.Level1;
							
							part02Sprite3dAnimated.animationDirectionList = new PeopleController.Direction[33];
							for (int i = 0; i < 16; ++i)
							{
								part02Sprite3dAnimated.animationDirectionList[i] = (PeopleController.Direction)i;
							}
							for (int i = 0; i < 16; ++i)
							{
								part02Sprite3dAnimated.animationDirectionList[i + 16] = (PeopleController.Direction)i;
							}
							part02Sprite3dAnimated.animationDirectionList[32] = PeopleController.Direction.W;
							
							part02Sprite3dAnimated.ResetJson(1);
							
							// Turns the tower one direction back, wrapping 0 to 15. For example,
							// direction 5 plays idle in direction 4.
							int animationDirection = (int)part02Sprite3dAnimated.animationDirection;
							animationDirection = animationDirection - 1;
							if (animationDirection < 0)
							animationDirection = 15;
							part02Sprite3dAnimated.ChangeDictionaryIndex(Sprite3dAnimated.AnimationPrefixPart.Idle, Sprite3dAnimated.AnimationLevelPart.Level1, (PeopleController.Direction)animationDirection, part02Sprite3dAnimated.playbackFPS, true, animationDirection);
						}
					}
					
					// The building state is set before deployment so the tower is in its scripted
					// attack state when the 5 troops arrive. The battle stats must be initialised
					// before troops take it as a shooting target.
					if (ControllerHelper.buildingController != null)
					{
						ControllerHelper.buildingController.SetBuildingState(105, BuildingBase.BuildingState.TutorialOwnBaseAttack);
						
						if (ControllerHelper.peopleController != null)
						{
							ControllerHelper.peopleController.DeployTutorialOwnBaseAttackTroops(ownBaseAttackUnitDeployPosition, 5);
							
							BuildingBase buildingBase = ControllerHelper.buildingController.GetBuildingBase(105);
							if (buildingBase != null)
							{
								buildingBase.battleStats.InitializeForBattle(buildingBase);
								ControllerHelper.peopleController.SetNewShootingTargetTutorialOwnBaseAttack(sniperTower, buildingBase, Positioner.GetMapPositionFromWorldCoordinate(sniperTower.transform.position));
							}
						}
					}
				}
				
				ControllerHelper.soundManager.StartTutorialAttack();

				
				GVar.Instance.user.tutorial.GoToNextPhase();
				break;
			// Each frame re-hides the engineer part and checks the unit list. An empty list, or a
			// missing people controller, counts as all dead, so the step then ends on its first
			// frame.
			case TutorialStep.OwnBaseAttack3:
				if (engineerPartInBuilding != null && engineerPartInBuilding.gameObject.activeSelf)
				{
					engineerPartInBuilding.gameObject.SetActive(false);
				}
				
				bool allUnitsAreDead = true;
				if (ControllerHelper.peopleController != null)
				{
					for (int i = 0; i < ControllerHelper.peopleController.unitList.Count; ++i)
					{
						if (ControllerHelper.peopleController.unitList[i].GetUnitState() != PeopleController.UnitObject.UnitState.Dead)
						{
							allUnitsAreDead = false;
						}
					}
				}
				
				if (allUnitsAreDead)
				{
					GameObject ownSniperTower = GameObject.Find("SniperTower105");
					if (ownSniperTower != null)
					{
						Transform part02 = ownSniperTower.transform.FindChild("MovingPlane/Wrapper/Part_02");
						if (part02 != null)
						{
							Sprite3dAnimated part02Sprite3dAnimated = part02.GetComponent<Sprite3dAnimated>();
							if (part02Sprite3dAnimated != null)
							{
								// The table shrinks to 17 entries with no shoot animations: 0-15
								// for idle and 16 for inactive facing W.
								part02Sprite3dAnimated.animationList = new string[17];
								for (int i = 0; i < 16; ++i)
								{
									part02Sprite3dAnimated.animationList[i] = GVar.Instance.animationIdleString + GVar.Instance.GetBuildingSpritePrefixStringPart02(Base.BuildingType.SniperTower, 1) + PeopleController.DirectionEnumToString((PeopleController.Direction)i) + "_";
								}
								part02Sprite3dAnimated.animationList[16] = GVar.Instance.animationInactiveString + GVar.Instance.GetBuildingSpritePrefixStringPart02(Base.BuildingType.SniperTower, 1) + "W_";
								
								part02Sprite3dAnimated.animationPrefixPartList = new Sprite3dAnimated.AnimationPrefixPart[17];
								for (int i = 0; i < 16; ++i)
								{
									part02Sprite3dAnimated.animationPrefixPartList[i] = Sprite3dAnimated.AnimationPrefixPart.Idle;
								}
								part02Sprite3dAnimated.animationPrefixPartList[16] = Sprite3dAnimated.AnimationPrefixPart.Inactive;
								
								part02Sprite3dAnimated.animationLevelPartList = new Sprite3dAnimated.AnimationLevelPart[17];
								for (int i = 0; i < 16; ++i)
								{
									part02Sprite3dAnimated.animationLevelPartList[i] = Sprite3dAnimated.AnimationLevelPart.Level1;
								}
								part02Sprite3dAnimated.animationLevelPartList[16] = Sprite3dAnimated.AnimationLevelPart.Level1;
								
								part02Sprite3dAnimated.animationDirectionList = new PeopleController.Direction[17];
								for (int i = 0; i < 16; ++i)
								{
									part02Sprite3dAnimated.animationDirectionList[i] = (PeopleController.Direction)i;
								}
								part02Sprite3dAnimated.animationDirectionList[16] = PeopleController.Direction.W;
								
								part02Sprite3dAnimated.ResetJson(1);
								
								// Turns the tower one direction forward, wrapping 15 to 0. For
								// example, direction 15 becomes 0.
								int animationDirection = (int)part02Sprite3dAnimated.animationDirection;
								animationDirection = animationDirection + 1;
								if (animationDirection > 15)
								animationDirection = 0;
								part02Sprite3dAnimated.ChangeDictionaryIndex(Sprite3dAnimated.AnimationPrefixPart.Idle, Sprite3dAnimated.AnimationLevelPart.Level1, (PeopleController.Direction)animationDirection, part02Sprite3dAnimated.playbackFPS, true, animationDirection);
							}
						}
						// Once every attacker is dead, the tower returns to Idle with its muzzle
						// flames hidden, the attack sound ends and the building bar is removed
						// before the tutorial advances.
						if (ControllerHelper.buildingController != null)
						{
							ControllerHelper.buildingController.SetBuildingState(105, BuildingBase.BuildingState.Idle);
							ControllerHelper.buildingController.HideBuildingMuzzleFlames(105);
						}
					}
					ControllerHelper.soundManager.EndTutorialAttack();
					
					if (ControllerHelper.inGameGUIController != null)
					{
						ControllerHelper.inGameGUIController.RemoveBarFromBuilding(105);
					}
					
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.OwnBaseAttack4_0:
				if (Input.GetMouseButtonUp(0))
				{
					FinishTypeWriteOrJumpForward();
				}
				break;
			// On the tap that advances, the fake attackers' objects are destroyed, the GUI returns
			// to Basic without cinematic bars, the tower bar is removed and civilians are shown
			// again.
			case TutorialStep.OwnBaseAttack4:
				if (Input.GetMouseButtonUp(0) && FinishTypeWriteOrJumpForward())
				{
					if (ControllerHelper.peopleController != null)
					{
						for (int i = 0; i < ControllerHelper.peopleController.unitList.Count; ++i)
						{
							Destroy(ControllerHelper.peopleController.unitList[i].GetUnitGameObject());
						}
					}
					if (ControllerHelper.inGameGUIController != null)
					{
						ControllerHelper.inGameGUIController.ChangeStateTo(InGameGUIController.InGameGUIState.Basic);
						ControllerHelper.inGameGUIController.HideCinematicBars(true);
						ControllerHelper.inGameGUIController.RemoveBarFromBuilding(105);
					}
					GameObject civilianControllerObject = GameObject.FindGameObjectWithTag("CivilianController");
					if (civilianControllerObject != null)
					{
						CivilianController civilianController = civilianControllerObject.GetComponent<CivilianController>();
						if (civilianController != null)
						{
							civilianController.ShowCivilians();
						}
					}
				}
				break;
			case TutorialStep.Barracks1:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
				break;
			case TutorialStep.Barracks2:
				arrowObject.transform.eulerAngles = Vector3.zero;
				if (AspectRatioHelper.IsUIRootIphoneHeight())
				{
					arrowObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.26f, 0f);
				}
				else
				{
					arrowObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.2f, 0f);
				}
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Shop)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.Barracks3:
				if (barracksBuyButtonObject != null)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				arrowObject.transform.position = shopCategoriesObject.transform.position + new Vector3(0.27f, -0.64f, 0f);
				arrowObject.transform.eulerAngles = new Vector3(0f, 0f, -135f);
				break;
			// The barracks buy step uses the same offsets as the other buy steps. The barracks
			// category arrow sits at (0.27, -0.64).
			case TutorialStep.Barracks4:
				if (barracksBuyButtonObject != null)
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = barracksBuyButtonObject.transform.position + new Vector3(0.38f, -0.6f, 0f);
					}
					else
					{
						arrowObject.transform.position = barracksBuyButtonObject.transform.position + new Vector3(0.25f, -0.25f, 0f);
					}

					arrowObject.transform.eulerAngles = new Vector3(0f, 0f, -135f);
				}
				
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			// Once a barracks exists, the tutorial advances two phases at once.
			case TutorialStep.Barracks5:
				if (GVar.Instance.playerBase.CountBuildingsOfType(Base.BuildingType.Barracks) > 0)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.Barracks6:
				// The world arrow is raised 13.5 units above Barracks106. Selecting building 106
				// advances the step, and a barracks that has already finished skips two phases.
				GameObject barracks106 = GameObject.Find("Barracks106");
				if (barracks106 != null)
				{
					arrowObject.transform.eulerAngles = Vector3.zero;
					arrowObjectInWorld.transform.position = barracks106.transform.position;
					arrowObjectInWorld.transform.Translate(arrowObjectInWorld.transform.up * 13.5f, Space.World);
				}
				if (ControllerHelper.touchClicker.GetSelectedBuildingId() == 106) //mocked a tap change on the barracks
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				else if (!GVar.Instance.playerBase.GetBuildingWithId(106).IsBuildingUnderWork()) //skip to the end if the barracks was built very quickly (before the player can pause the game)
				{
					GVar.Instance.user.tutorial.GoToNextPhase(); //Barracks7
					GVar.Instance.user.tutorial.GoToNextPhase(); //BuildTroops1
				}

				break;
			case TutorialStep.Barracks7:
				arrowObject.transform.eulerAngles = Vector3.zero;
				
				if (parentScript.GetCurrentState() == InGameGUIController.InGameGUIState.SpItemUse && !parentScript.SpItemMenu.isShow())
				{
					arrowObject.SetActive(false);
				}
				else
				{
					arrowObject.SetActive(true);
				}
				
				if (parentScript.SpItemMenu.isShow())
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = SpItemUseButtonObject.transform.position + new Vector3(0, 0.09f, 0);
					}
					else
					{
						arrowObject.transform.position = SpItemUseButtonObject.transform.position + new Vector3(0, 0.05f, 0);
					}
				}
				else
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = contextMenuButton2Object.transform.position + new Vector3(0f, 0.29f, 0f);
					}
					else
					{
						arrowObject.transform.position = contextMenuButton2Object.transform.position + new Vector3(0f, 0.25f, 0f);
					}
				}
				if (!GVar.Instance.playerBase.GetBuildingWithId(106).IsBuildingUnderWork()) //barracks actually moved
				{					
					HideArrow();
					GVar.Instance.user.tutorial.GoToNextPhase();
				}

				break;
			case TutorialStep.BuildTroops1:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
		
				break;
			// Advances when barracks 106 is selected or when the last clicked building is any
			// barracks. The separate training check below can advance again in the same frame if
			// both unit slots have already finished training.
			case TutorialStep.BuildTroops2:
				GameObject barracks = GameObject.Find("Barracks106");
				if (barracks != null)
				{
					arrowObject.transform.eulerAngles = Vector3.zero;
					arrowObjectInWorld.transform.position = barracks.transform.position;
					arrowObjectInWorld.transform.Translate(arrowObjectInWorld.transform.up * 12, Space.World);
				}
				
				if (ControllerHelper.touchClicker.GetSelectedBuildingId() == 106) //mocked a tap change on the barracks
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				else if (ControllerHelper.touchClicker.GetLastClickedBuilding() != null && ControllerHelper.touchClicker.GetLastClickedBuilding().buildingType == Base.BuildingType.Barracks) //mocked a tap change on the random area (due to lost building touch target)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				
				if (GVar.Instance.playerBase.GetIsTrainingCompletedOfSlot(1) && GVar.Instance.playerBase.GetIsTrainingCompletedOfSlot(2))
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}

				break;
			case TutorialStep.BuildTroops3:
				arrowObject.transform.eulerAngles = Vector3.zero;
				
				if (parentScript.GetCurrentState() == InGameGUIController.InGameGUIState.SpItemUse && !parentScript.SpItemMenu.isShow())
				{
					arrowObject.SetActive(false);
				}
				else
				{
					arrowObject.SetActive(true);
				}
				
				if (parentScript.SpItemMenu.isShow())
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = SpItemUseButtonObject.transform.position + new Vector3(0, 0.09f, 0);
					}
					else
					{
						arrowObject.transform.position = SpItemUseButtonObject.transform.position + new Vector3(0, 0.05f, 0);
					}
				}
				else
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = contextMenuButton2Object.transform.position + new Vector3(0f, 0.29f, 0f);
					}
					else
					{
						arrowObject.transform.position = contextMenuButton2Object.transform.position + new Vector3(0f, 0.25f, 0f);
					}
				}
				// Advances when the train-infantry menu opens, or directly when both slots have
				// finished training. Both conditions can fire in one frame.
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.TrainInfantry)
				{
					HideArrow();
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				
				if (GVar.Instance.playerBase.GetIsTrainingCompletedOfSlot(1) && GVar.Instance.playerBase.GetIsTrainingCompletedOfSlot(2))
				{
					HideArrow();
					GVar.Instance.user.tutorial.GoToNextPhase();
				}

				break;
			case TutorialStep.BuildTroops4:
				// The arrow sits right of the rifleman button: (0.15, -0.02), or (0.2, -0.03) on
				// iPhone-height roots.
				if (trainRiflemanButtonObject != null)
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = trainRiflemanButtonObject.transform.position + new Vector3(0.2f, -0.03f, 0f);
					}
					else
					{
						arrowObject.transform.position = trainRiflemanButtonObject.transform.position + new Vector3(0.15f, -0.02f, 0f);
					}

					arrowObject.transform.eulerAngles = new Vector3(0f, 0f, -135f);
				}
				
				// This check reads unitSlots by index 0 and 1, while GetIsTrainingCompletedOfSlot
				// takes slot numbers 1 and 2.
				if (GVar.Instance.playerBase.unitSlots[0].unitType == UnitBase.UnitType.NONE && GVar.Instance.playerBase.unitSlots[1].unitType == UnitBase.UnitType.NONE) //only works when pressing close menu icon instead of clicking on the unit
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.BuildTroops5:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
		
				if (GVar.Instance.playerBase.GetIsTrainingCompletedOfSlot(1) && GVar.Instance.playerBase.GetIsTrainingCompletedOfSlot(2))
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}

				break;
			case TutorialStep.BuildTroops6:
				// The arrow sits left of the finish-now button and is tilted +135 degrees, the
				// opposite tilt to the other buy arrows.
				if (finishTrainingNowButtonObject != null)
				{
					arrowObject.transform.position = finishTrainingNowButtonObject.transform.position + new Vector3(-0.15f, -0.03f, 0f);
					arrowObject.transform.eulerAngles = new Vector3(0f, 0f, 135f);
				}

				if (GVar.Instance.playerBase.GetIsTrainingCompletedOfSlot(1) && GVar.Instance.playerBase.GetIsTrainingCompletedOfSlot(2)) //Hack because after an incorrect save load the slot can already been ready when we reach this point
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.Attack1:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
				
				break;
			case TutorialStep.Attack2:
				// The arrow is placed above the attack button with the shop-button offsets. The
				// step advances when the GUI state becomes FindMatch.
				if (attackButtonObject != null)
				{
					arrowObject.transform.eulerAngles = Vector3.zero;
					
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = attackButtonObject.transform.position + new Vector3(0f, 0.26f, 0f);
					}
					else
					{
						arrowObject.transform.position = attackButtonObject.transform.position + new Vector3(0f, 0.2f, 0f);
					}
				}
				
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.FindMatch)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.Attack3:
				// The arrow is 0.4 units above the campaign entry, or 0.5 on iPhone-height roots.
				// The step advances once the find-match menu reports SinglePlayerEnemy.
				if (singlePlayerCampaignObject != null)
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = singlePlayerCampaignObject.transform.position + new Vector3(0f, 0.5f, 0f);
					}
					else
					{
						arrowObject.transform.position = singlePlayerCampaignObject.transform.position + new Vector3(0f, 0.4f, 0f);
					}

					arrowObject.transform.eulerAngles = Vector3.zero;
				}
				if (ControllerHelper.inGameGUIController.findMatchSubMenu.GetFindMatchState() == FindMatchSubMenu.FindMatchState.SinglePlayerEnemy)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.Attack4:
				// This case only positions the arrow at the level-1 entry and never advances the
				// step itself.
				if (singlePlayerCampaignLevel1Object != null)
				{
					arrowObject.transform.position = singlePlayerCampaignLevel1Object.transform.position + new Vector3(0.15f, -0.05f, 0f);
					arrowObject.transform.eulerAngles = new Vector3(0f, 0f, -135f);
				}
				break;
			case TutorialStep.Attack5_0:
				// The arrow is forced off every frame while this text shows.
				arrowObject.SetActive(false);
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
				break;
			case TutorialStep.Attack5:
				// During battle steps, being back in base mode rewinds the tutorial. Attack5 and
				// Attack6 go back to Attack1, and every later battle step goes back to Engineer1.
				if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Base) //back to base based on battle simClient timeout
				{
				    GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Attack1);
				}
				else
				{
					if (Input.GetMouseButtonUp(0)) //mocked a tap forward
					{
						FinishTypeWriteOrJumpForward();
					}
				}
				break;
			case TutorialStep.Attack6:
				if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Base) //back to base. 
				{
				    GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Attack1);
				}
				else
				{
					// Advances once unit slot 1 has been deployed. Attack6_2 does the same for
					// slot 2.
					if (GVar.Instance.playerBase.IsUnitSlotDeployed(1))
					{
						GVar.Instance.user.tutorial.GoToNextPhase();
					}
				}
				break;
			case TutorialStep.Attack6_2:
				if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Base) //back to base
				{
				    GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Engineer1);
				}
				else
				{
					if (GVar.Instance.playerBase.IsUnitSlotDeployed(2))
					{
						GVar.Instance.user.tutorial.GoToNextPhase();
					}
				}
				break;
			case TutorialStep.Attack6_3:
				if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Base) //back to base
				{
				    GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Engineer1);
				}
				else
				{
					if (Input.GetMouseButtonUp(0)) //mocked a tap forward
					{
						FinishTypeWriteOrJumpForward();
					}
				}
				break;
			case TutorialStep.Attack6_3_1:
				if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Base) //back to base
				{
				    GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Engineer1);
				}
				else
				{
					// Advances once a unit slot has been selected with a double tap.
					if (ControllerHelper.touchClicker.IsUnitSlotSelectedByDoubleClick())
					{
						GVar.Instance.user.tutorial.GoToNextPhase();
					}
				}
				break;
			case TutorialStep.Attack7:
				if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Base) //back to base
				{
				    GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Engineer1);
				}
				else
				{
					if (Input.GetMouseButtonUp(0)) //mocked a tap forward
					{
						FinishTypeWriteOrJumpForward();
					}
				}
				break;
			case TutorialStep.Attack8:
				if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Base) //back to base
				{
				    GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Engineer1);
				}
				else
				{
					// Finds the enemy sniper tower's object. If there are several, the last one in
					// the array is used.
					GameObject mainSniperTower = null;
					BuildingBase[] enemyBuildings = GVar.Instance.enemyBase.GetBuildingsArray();
					for (int i = 0; i < enemyBuildings.Length; ++i)
					{
						if (enemyBuildings[i].buildingType == Base.BuildingType.SniperTower)
						{
							mainSniperTower = ControllerHelper.buildingController.GetBuildingGameObject(enemyBuildings[i].id);
						}
					}
					
					if (mainSniperTower != null)
					{
						arrowObject.transform.eulerAngles = Vector3.zero;
						arrowObjectInWorld.transform.position = mainSniperTower.transform.position;
						arrowObjectInWorld.transform.Translate(arrowObjectInWorld.transform.up * 10, Space.World);
					}
					
					// Advances when any unit from slot 1 or 2 is in Attack state with that tower
					// as its shoot target. The break stops the loop after the first match.
					for (int i = 0; i < ControllerHelper.peopleController.unitList.Count; ++i)
					{
						int slod = GVar.Instance.playerBase.GetUnitSlotIdFromUnitId(ControllerHelper.peopleController.unitList[i].unitUnitBase.id);
						if (slod == 1 || slod == 2)
						{
							if (ControllerHelper.peopleController.unitList[i].GetUnitState() == PeopleController.UnitObject.UnitState.Attack && ControllerHelper.peopleController.unitList[i].GetShootTarget() == mainSniperTower)
							{
								GVar.Instance.user.tutorial.GoToNextPhase();
								break;
							}
						}
					}
				}
				break;
			case TutorialStep.Attack8_2:
				if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Base) //back to base
				{
				    GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Engineer1);
				}
				else
				{
					if (Input.GetMouseButtonUp(0)) //mocked a tap forward
					{
						FinishTypeWriteOrJumpForward();
					}
				}
				break;
			case TutorialStep.Attack9:
				if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Base) //back to base
				{
				    GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Engineer1);
				}
				else
				{
					// Advances once the battle controller reports the battle as Ended.
					if (GVar.Instance.battleController.currentBattleState == BattleController.BattleState.Ended)
					{
						GVar.Instance.user.tutorial.GoToNextPhase();
					}
				}
				break;
			case TutorialStep.Attack9_2:
				if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Base) //back to base
				{
				    GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Engineer1);
				}
				else
				{
					if (Input.GetMouseButtonUp(0)) //mocked a tap forward
					{
						FinishTypeWriteOrJumpForward();
					}
				}
				break;
			case TutorialStep.Attack9_3:		   //Jump to scouting done by server if needed
				break;
			case TutorialStep.Engineer1:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
				break;
			case TutorialStep.Engineer2:
				if (AspectRatioHelper.IsUIRootIphoneHeight())
				{
					arrowObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.26f, 0f);
				}
				else
				{
					arrowObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.2f, 0f);
				}
				arrowObject.transform.eulerAngles = Vector3.zero;
				
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Shop)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.Engineer3:
				if (engineerBuyButtonObject != null)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				arrowObject.transform.position = shopCategoriesObject.transform.position + new Vector3(1.1f, 0.14f, 0f);
				arrowObject.transform.eulerAngles = new Vector3(0f, 0f, -135f);
				break;
			case TutorialStep.Engineer4:
				if (engineerBuyButtonObject != null)
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = engineerBuyButtonObject.transform.position + new Vector3(0.38f, -0.6f, 0f);
					}
					else
					{
						arrowObject.transform.position = engineerBuyButtonObject.transform.position + new Vector3(0.25f, -0.25f, 0f);
					}
					
					arrowObject.transform.eulerAngles = new Vector3(0f, 0f, -135f);
				}
				
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.Engineer5:
				// The threshold is more than one ConstructionYard, unlike the other place steps,
				// which need more than zero of their type.
				if (GVar.Instance.playerBase.CountBuildingsOfType(Base.BuildingType.ConstructionYard) > 1)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}

				break;
			case TutorialStep.Vault1:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
				break;
			case TutorialStep.Vault2:
				if (AspectRatioHelper.IsUIRootIphoneHeight())
				{
					arrowObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.26f, 0f);
				}
				else
				{
					arrowObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.2f, 0f);
				}
				arrowObject.transform.eulerAngles = Vector3.zero;
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Shop)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.Vault3:
				if (vaultBuyButtonObject != null)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				arrowObject.transform.position = shopCategoriesObject.transform.position + new Vector3(1.1f, 0.14f, 0f);
				arrowObject.transform.eulerAngles = new Vector3(0f, 0f, -135f);
				break;
			case TutorialStep.Vault4:
				if (vaultBuyButtonObject != null)
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = vaultBuyButtonObject.transform.position + new Vector3(0.38f, -0.6f, 0f);
					}
					else
					{
						arrowObject.transform.position = vaultBuyButtonObject.transform.position + new Vector3(0.25f, -0.25f, 0f);
					}

					arrowObject.transform.eulerAngles = new Vector3(0f, 0f, -135f);
				}
				
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.Vault5:
				// Once a vault exists, the tutorial advances two phases at once.
				if (GVar.Instance.playerBase.CountBuildingsOfType(Base.BuildingType.Vault) > 0)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.Vault6:
				// The world arrow is raised 12 units above Vault108. Selecting building 108
				// advances the step, and a vault that has already finished skips two phases.
				GameObject vaultGameObject = GameObject.Find("Vault108");
				if (vaultGameObject != null)
				{
					arrowObject.transform.eulerAngles = Vector3.zero;
					arrowObjectInWorld.transform.position = vaultGameObject.transform.position;
					arrowObjectInWorld.transform.Translate(arrowObjectInWorld.transform.up * 12, Space.World);
				}

				if (ControllerHelper.touchClicker.GetSelectedBuildingId() == 108) //mocked a tap change on the vault
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				else if (!GVar.Instance.playerBase.GetBuildingWithId(108).IsBuildingUnderWork()) //skip to the end if the vault was built very quickly (before the player can pause the game)
				{
					GVar.Instance.user.tutorial.GoToNextPhase(); //Vault7
					GVar.Instance.user.tutorial.GoToNextPhase(); //SteelYard1
				}

				break;
			case TutorialStep.Vault7:
				arrowObject.transform.eulerAngles = Vector3.zero;
				
				if (parentScript.GetCurrentState() == InGameGUIController.InGameGUIState.SpItemUse && !parentScript.SpItemMenu.isShow())
				{
					arrowObject.SetActive(false);
				}
				else
				{
					arrowObject.SetActive(true);
				}
				
				if (parentScript.SpItemMenu.isShow())
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = SpItemUseButtonObject.transform.position + new Vector3(0, 0.09f, 0);
					}
					else
					{
						arrowObject.transform.position = SpItemUseButtonObject.transform.position + new Vector3(0, 0.05f, 0);
					}
				}
				else
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = contextMenuButton2Object.transform.position + new Vector3(0f, 0.29f, 0f);
					}
					else
					{
						arrowObject.transform.position = contextMenuButton2Object.transform.position + new Vector3(0f, 0.25f, 0f);
					}
				}
				if (!GVar.Instance.playerBase.GetBuildingWithId(108).IsBuildingUnderWork()) //Vault actually moved
				{					
					HideArrow();
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.SteelYard1:
				if (AspectRatioHelper.IsUIRootIphoneHeight())
				{
					arrowObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.26f, 0f);
				}
				else
				{
					arrowObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.2f, 0f);
				}
				arrowObject.transform.eulerAngles = Vector3.zero;
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Shop)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.SteelYard2:
				if (steelYardBuyButtonObject != null)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				arrowObject.transform.position = shopCategoriesObject.transform.position + new Vector3(1.1f, 0.14f, 0f);
				arrowObject.transform.eulerAngles = new Vector3(0f, 0f, -135f);
				break;
			case TutorialStep.SteelYard3:
				if (steelYardBuyButtonObject != null)
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = steelYardBuyButtonObject.transform.position + new Vector3(0.38f, -0.6f, 0f);
					}
					else
					{
						arrowObject.transform.position = steelYardBuyButtonObject.transform.position + new Vector3(0.25f, -0.25f, 0f);
					}

					arrowObject.transform.eulerAngles = new Vector3(0f, 0f, -135f);
				}
				
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.SteelYard4:
				if (GVar.Instance.playerBase.CountBuildingsOfType(Base.BuildingType.SupplyDepot) > 0)
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.SteelYard5:
				// The world arrow is raised 12.3 units above SupplyDepot109. Selecting building
				// 109 advances the step, and a depot that has already finished skips two phases.
				GameObject steelYardGameObject = GameObject.Find("SupplyDepot109");
				if (steelYardGameObject != null)
				{
					arrowObject.transform.eulerAngles = Vector3.zero;
					arrowObjectInWorld.transform.position = steelYardGameObject.transform.position;
					arrowObjectInWorld.transform.Translate(arrowObjectInWorld.transform.up * 12.3f, Space.World);
				}
				if (ControllerHelper.touchClicker.GetSelectedBuildingId() == 109) //mocked a tap change on the steel yard
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				else if (!GVar.Instance.playerBase.GetBuildingWithId(109).IsBuildingUnderWork()) //skip to the end if the steel yard was built very quickly (before the player can pause the game)
				{
					GVar.Instance.user.tutorial.GoToNextPhase(); //SteelYard6
					GVar.Instance.user.tutorial.GoToNextPhase(); //Name1
				}
				
				break;
			case TutorialStep.SteelYard6:
				arrowObject.transform.eulerAngles = Vector3.zero;
				
				if (parentScript.GetCurrentState() == InGameGUIController.InGameGUIState.SpItemUse && !parentScript.SpItemMenu.isShow())
				{
					arrowObject.SetActive(false);
				}
				else
				{
					arrowObject.SetActive(true);
				}
				
				if (parentScript.SpItemMenu.isShow())
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = SpItemUseButtonObject.transform.position + new Vector3(0, 0.09f, 0);
					}
					else
					{
						arrowObject.transform.position = SpItemUseButtonObject.transform.position + new Vector3(0, 0.05f, 0);
					}
				}
				else
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = contextMenuButton2Object.transform.position + new Vector3(0f, 0.29f, 0f);
					}
					else
					{
						arrowObject.transform.position = contextMenuButton2Object.transform.position + new Vector3(0f, 0.25f, 0f);
					}
				}
				if (!GVar.Instance.playerBase.GetBuildingWithId(109).IsBuildingUnderWork()) //Steel yard actually moved
				{
					HideArrow();
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.Name1:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
				break;
			case TutorialStep.Name2:
				// nameConfirmed stays true, so this call repeats every frame. The first call may
				// only remove the typewriter, and the next frame advances.
				if (nameConfirmed)
				{
					FinishTypeWriteOrJumpForward();
				}
				break;
			case TutorialStep.HQ1:
				if (Input.GetMouseButtonUp(0)) //mocked a tap forward
				{
					FinishTypeWriteOrJumpForward();
				}
				break;
			case TutorialStep.HQ2:
				// The world arrow sits 12 units above HQ101, or 15 while its upgrade is under
				// work. Selecting building 101 advances the step. An HQ already at level 2 or
				// higher advances three phases at once.
				GameObject hqGameObject = GameObject.Find("HQ101");
				if (hqGameObject != null)
				{
					arrowObject.transform.eulerAngles = Vector3.zero;
					arrowObjectInWorld.transform.position = hqGameObject.transform.position;
					float zPos = 12; 
					if (!GVar.Instance.playerBase.GetBuildingWithId(101).IsUpgradeUnderWork())
					{
						zPos = 12;
					}
					else // When visualising underwork graphics, this needs to be bigger
					{
						zPos = 15;
					}

					arrowObjectInWorld.transform.Translate(arrowObjectInWorld.transform.up * zPos, Space.World);
				}
				if (ControllerHelper.touchClicker.GetSelectedBuildingId() == 101) //mocked a tap change on the headquarter
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}

				if (GVar.Instance.playerBase.GetHQ().level >= 2) //user upgraded
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
					GVar.Instance.user.tutorial.GoToNextPhase();
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.HQ3:
				// Advances and hides the arrow when the building-upgrade menu opens. It advances
				// again if the HQ upgrade is already under work, which can happen in the same
				// frame.
				if (parentScript.GetCurrentState() == InGameGUIController.InGameGUIState.SpItemUse && !parentScript.SpItemMenu.isShow())
				{
					arrowObject.SetActive(false);
				}
				else
				{
					arrowObject.SetActive(true);
				}
				
				if (parentScript.SpItemMenu.isShow())
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = SpItemUseButtonObject.transform.position + new Vector3(0, 0.09f, 0);
					}
					else
					{
						arrowObject.transform.position = SpItemUseButtonObject.transform.position + new Vector3(0, 0.05f, 0);
					}
				}
				else
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = contextMenuButton2Object.transform.position + new Vector3(0f, 0.29f, 0f);
					}
					else
					{
						arrowObject.transform.position = contextMenuButton2Object.transform.position + new Vector3(0f, 0.25f, 0f);
					}
				}
				
				arrowObject.transform.eulerAngles = Vector3.zero;
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.BuildingUpgrade)
				{
					HideArrow();
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				
				if (GVar.Instance.playerBase.GetHQ().IsUpgradeUnderWork())
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.HQ4:
				arrowObject.transform.position = upgradeButtonObject.transform.position + new Vector3(0.15f, -0.05f, 0f);
				arrowObject.transform.eulerAngles = new Vector3(0f, 0f, -135f);

				// Advances once the HQ reports an upgrade under work.
				if (GVar.Instance.playerBase.GetHQ().IsUpgradeUnderWork()) //user clicked upgrade
				{
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
			case TutorialStep.HQ5:
				if (parentScript.GetCurrentState() == InGameGUIController.InGameGUIState.SpItemUse && !parentScript.SpItemMenu.isShow())
				{
					arrowObject.SetActive(false);
				}
				else
				{
					arrowObject.SetActive(true);
				}
				
				if (parentScript.SpItemMenu.isShow())
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = SpItemUseButtonObject.transform.position + new Vector3(0, 0.09f, 0);
					}
					else
					{
						arrowObject.transform.position = SpItemUseButtonObject.transform.position + new Vector3(0, 0.05f, 0);
					}
				}
				else
				{
					if (AspectRatioHelper.IsUIRootIphoneHeight())
					{
						arrowObject.transform.position = contextMenuButton2Object.transform.position + new Vector3(0f, 0.29f, 0f);
					}
					else
					{
						arrowObject.transform.position = contextMenuButton2Object.transform.position + new Vector3(0f, 0.25f, 0f);
					}
				}
				    
				arrowObject.transform.eulerAngles = Vector3.zero;
				// Advances once the HQ reaches level 2, which means the upgrade has completed.
				if (GVar.Instance.playerBase.GetHQ().level >= 2) //user upgraded
				{
					HideArrow();
					GVar.Instance.user.tutorial.GoToNextPhase();
				}

				break;
			case TutorialStep.End:
				// On the tap that advances, the tutorial is hidden and advanced a second time, so
				// End passes two phases in that frame.
				if (Input.GetMouseButtonUp(0) && FinishTypeWriteOrJumpForward()) //mocked a tap forward, hack to get rid of tutorial if user has "tip-5" data
				{
					ControllerHelper.inGameGUIController.HideTutorial(true);
					GVar.Instance.user.tutorial.GoToNextPhase();
				}
				break;
		}
	}
	
	/// <summary>
	/// Shows the cinematic bars after the given delay, but only if the in-game GUI controller
	/// exists by then.
	/// </summary>
	private IEnumerator WaitToShowCinematicBars(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		if (ControllerHelper.inGameGUIController != null)
		{
			ControllerHelper.inGameGUIController.ShowCinematicBars(true);
		}
	}
	
	/// <summary>
	/// Switches on the saved step, which UpdateTutorialStep may already have changed this frame,
	/// not on guiTutorialStep. Some cases can call JumpBackToStep twice in a row. For example,
	/// GoldMine4 with the shop closed and the buy button cleared rewinds to GoldMine2 and then to
	/// GoldMine3.
	/// </summary>
	private void CheckIfWeNeedToJumpBack()
	{
		switch (GVar.Instance.user.tutorial.currentStep)
		{
			// Category and buy steps rewind to their shop step when the GUI falls back to Basic.
			// Buy steps also rewind to their category step when the buy-button reference has been
			// cleared.
			case TutorialStep.GoldMine3:
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.GoldMine2);
				}
				break;
			case TutorialStep.GoldMine4:
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.GoldMine2);
				}
				if (goldMineBuyButtonObject == null)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.GoldMine3);
				}
				break;
			// A place step is kept only while the player is in BuildingPlace mode with an OilWell
			// as the last clicked type. Otherwise it rewinds to GoldMine2, so cancelling placement
			// restarts the chapter from the shop.
			case TutorialStep.GoldMine5:
				if (ControllerHelper.touchClicker.GetLastClickedBuildingType() != Base.BuildingType.OilWell || ControllerHelper.touchClicker.GetCurrentSelectMode() != TouchClicker.SelectMode.BuildingPlace)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.GoldMine2);
				}
				break;
			// A move step requires BuildingMove mode with building 103 selected. Otherwise it
			// rewinds to the step that asks for selecting the building.
			case TutorialStep.GoldMine8:
				if (ControllerHelper.touchClicker.GetCurrentSelectMode() != TouchClicker.SelectMode.BuildingMove || ControllerHelper.touchClicker.GetSelectedBuildingId() != 103) //did not mocked a tap on the oil well
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.GoldMine7);
				}
				break;
			case TutorialStep.SteelMill3:
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.SteelMill2);
				}
				break;
			case TutorialStep.SteelMill4:
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.SteelMill2);
				}
				if (steelMillBuyButtonObject == null)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.SteelMill3);
				}
				break;
			case TutorialStep.SteelMill5:
				if (ControllerHelper.touchClicker.GetLastClickedBuildingType() != Base.BuildingType.SupplyFactory || ControllerHelper.touchClicker.GetCurrentSelectMode() != TouchClicker.SelectMode.BuildingPlace)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.SteelMill2);
				}
				break;
			case TutorialStep.SteelMill8:
				if (ControllerHelper.touchClicker.GetCurrentSelectMode() != TouchClicker.SelectMode.BuildingMove || ControllerHelper.touchClicker.GetSelectedBuildingId() != 104) //did not mocked a tap on the steel mill
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.SteelMill7);
				}
				break;
			case TutorialStep.MgTower2:
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.MgTower1);
				}
				break;
			case TutorialStep.MgTower3:
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.MgTower1);
				}
				if (mgTowerBuyButton == null)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.MgTower2);
				}
				break;
			case TutorialStep.MgTower4:
				if (ControllerHelper.touchClicker.GetLastClickedBuildingType() != Base.BuildingType.SniperTower || ControllerHelper.touchClicker.GetCurrentSelectMode() != TouchClicker.SelectMode.BuildingPlace)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.MgTower1);
				}
				break;
			case TutorialStep.MgTower7:
				if (ControllerHelper.touchClicker.GetCurrentSelectMode() != TouchClicker.SelectMode.BuildingMove || ControllerHelper.touchClicker.GetSelectedBuildingId() != 105) //did not mocked a tap on the machine gun tower
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.MgTower6);
				}
				break;
			case TutorialStep.Barracks3:
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Barracks2);
				}
				break;
			case TutorialStep.Barracks4:
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Barracks2);
				}
				if (barracksBuyButtonObject == null)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Barracks3);
				}
				break;
			case TutorialStep.Barracks5:
				if (ControllerHelper.touchClicker.GetLastClickedBuildingType() != Base.BuildingType.Barracks || ControllerHelper.touchClicker.GetCurrentSelectMode() != TouchClicker.SelectMode.BuildingPlace)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Barracks2);
				}
				break;
			case TutorialStep.Barracks7:
				if (ControllerHelper.touchClicker.GetCurrentSelectMode() != TouchClicker.SelectMode.BuildingMove || ControllerHelper.touchClicker.GetSelectedBuildingId() != 106) //did not mocked a tap on the barracks
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Barracks6);
				}
				break;
			// Only while training is not finished. Being in multi-planning mode with Barracks106
			// as the potential building after a building hit counts as valid. Otherwise, barracks
			// 106 must be selected in BuildingMove mode, or the step rewinds to BuildTroops2.
			case TutorialStep.BuildTroops3:

				if (!GVar.Instance.playerBase.GetIsTrainingCompletedOfSlot(1) || !GVar.Instance.playerBase.GetIsTrainingCompletedOfSlot(2))
				{
					if (ControllerHelper.touchClicker.GetCurrentSelectMode() == TouchClicker.SelectMode.UnitGroupMultiPlanning &&
						ControllerHelper.touchClicker.GetPotentialBuilding() != null &&
						ControllerHelper.touchClicker.GetPotentialBuilding().name == "Barracks106" &&
						ControllerHelper.touchClicker.GetLastHitType() == TouchClicker.SelectedType.Building) // Fix for when quick building barracks and click before the game is done uploading building
					{
						// Normal case
					}
					else if (ControllerHelper.touchClicker.GetCurrentSelectMode() != TouchClicker.SelectMode.BuildingMove || ControllerHelper.touchClicker.GetSelectedBuildingId() != 106) //did not mocked a tap on the barracks or dragged it
					{
						GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.BuildTroops2);
					}
				}
				break;
			// Returning to Basic during the training steps rewinds to BuildTroops2, unless both
			// slots have already finished training.
			case TutorialStep.BuildTroops4:
			case TutorialStep.BuildTroops5:
			case TutorialStep.BuildTroops6:
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					if (!GVar.Instance.playerBase.GetIsTrainingCompletedOfSlot(1) || !GVar.Instance.playerBase.GetIsTrainingCompletedOfSlot(2))
					{
						GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.BuildTroops2);
					}
				}
				break;
			case TutorialStep.Attack3:
				if (ControllerHelper.inGameGUIController.GetCurrentState() != InGameGUIController.InGameGUIState.FindMatch)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Attack2);
				}
				break;
			// The three checks run in order, and the last JumpBackToStep call wins. With
			// find-match closed entirely, the step ends at Attack2 even if the earlier checks
			// chose Attack3.
			case TutorialStep.Attack4:
				if (!ControllerHelper.inGameGUIController.findMatchSubMenu.singlePlayerWindow.activeSelf)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Attack3);
				}
				if (ControllerHelper.inGameGUIController.findMatchSubMenu.GetFindMatchState() != FindMatchSubMenu.FindMatchState.SinglePlayerEnemy)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Attack3);
				}
				if (ControllerHelper.inGameGUIController.GetCurrentState() != InGameGUIController.InGameGUIState.FindMatch)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Attack2);
				}
				break;
			case TutorialStep.Engineer3:
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Engineer2);
				}
				break;
			case TutorialStep.Engineer4:
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Engineer2);
				}
				if (engineerBuyButtonObject == null)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Engineer3);
				}
				break;
			case TutorialStep.Engineer5:
				if (ControllerHelper.touchClicker.GetLastClickedBuildingType() != Base.BuildingType.ConstructionYard || ControllerHelper.touchClicker.GetCurrentSelectMode() != TouchClicker.SelectMode.BuildingPlace)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Engineer2);
				}
				break;
			case TutorialStep.Vault3:
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Vault2);
				}
				break;
			case TutorialStep.Vault4:
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Vault2);
				}
				if (vaultBuyButtonObject == null)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Vault3);
				}
				break;
			case TutorialStep.Vault5:
				if (ControllerHelper.touchClicker.GetLastClickedBuildingType() != Base.BuildingType.Vault || ControllerHelper.touchClicker.GetCurrentSelectMode() != TouchClicker.SelectMode.BuildingPlace)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Vault2);
				}
				break;
			case TutorialStep.Vault7:
				if (ControllerHelper.touchClicker.GetCurrentSelectMode() != TouchClicker.SelectMode.BuildingMove || ControllerHelper.touchClicker.GetSelectedBuildingId() != 108) //did not mocked a tap on the vault
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Vault6);
				}
				break;
			case TutorialStep.SteelYard2:
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.SteelYard1);
				}
				break;
			case TutorialStep.SteelYard3:
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.SteelYard1);
				}
				if (steelYardBuyButtonObject == null)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.SteelYard2);
				}
				break;
			case TutorialStep.SteelYard4:
				if (ControllerHelper.touchClicker.GetLastClickedBuildingType() != Base.BuildingType.SupplyDepot || ControllerHelper.touchClicker.GetCurrentSelectMode() != TouchClicker.SelectMode.BuildingPlace)
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.SteelYard1);
				}
				break;
			case TutorialStep.SteelYard6:
				if (ControllerHelper.touchClicker.GetCurrentSelectMode() != TouchClicker.SelectMode.BuildingMove || ControllerHelper.touchClicker.GetSelectedBuildingId() != 109) //did not mocked a tap on the steel yard
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.SteelYard5);
				}
				break;
			// HQ3 and HQ5 need HQ101 selected in BuildingMove mode. HQ4 rewinds only when the GUI
			// is Basic and no upgrade has started.
			case TutorialStep.HQ3:
				if (ControllerHelper.touchClicker.GetSelectedBuildingId() != 101 || ControllerHelper.touchClicker.GetCurrentSelectMode() != TouchClicker.SelectMode.BuildingMove) //did not mocked a tap on the headquarter
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.HQ2);
				}
				break;
			case TutorialStep.HQ4:
				if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.Basic && !GVar.Instance.playerBase.GetHQ().IsUpgradeUnderWork())
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.HQ2);
				}
				break;
			case TutorialStep.HQ5:
				if (ControllerHelper.touchClicker.GetCurrentSelectMode() != TouchClicker.SelectMode.BuildingMove || ControllerHelper.touchClicker.GetSelectedBuildingId() != 101) //did not click on the headquarter
				{
					GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.HQ2);
				}
				break;
			default:
				break;
		}
	}
	 
	/// <summary>
	/// The first part shows, swaps or hides the bubbles based on tutorialTexts, and the switch
	/// after it sets up the pointers, camera and scene for the step. Text lookups use
	/// guiTutorialStep, which Update sets equal to step before calling.
	/// </summary>
	private void StartTutorialStep(TutorialStep step)
	{
		if (parentScript != null)
		{
			parentScript.DoTutorialHUDHidings(step);
		}
		
		// Attack1 forces the own bubble to animate again. Attack9_2 swaps in the failure text
		// before the bubble reads it when the attacker lost rank.
		if (step == TutorialStep.Attack1)
		{
			forceAnimate = true;
			hidingOwn = false;
		}
		else if (step == TutorialStep.Attack9_2)
		{
			bool roundLost = (GVar.Instance.battleController.GetRankChangeForAttacker() < 0);
			if (roundLost)
			{
				setFailText();
			}
		}
		
		if (tutorialTexts.ContainsKey(guiTutorialStep))
		{
			// For an enemy step, an open own bubble is hidden. A hidden enemy bubble is activated
			// and animated in after the show delay. An already open enemy bubble just gets new
			// text typed at 100 characters per second, with no animation.
			if (tutorialTexts[guiTutorialStep].isEnemy)
			{
				if (tutorialStepInfoObject.activeSelf)
				{
					hidingOwn = true;
					StartCoroutine(DoHideAnimationAfterDelay(0.1f, tutorialStepInfoObject));
				}
				if (!tutorialStepInfoObjectEnemy.activeSelf)
				{
					hidingEnemy = false;
					tutorialStepInfoObjectEnemy.SetActive(true);

					float showDelay = 0.5f;
					if (!firstPopupShowed)
					{
						showDelay = 1.5f;
						firstPopupShowed = true;
					}
					
					StartCoroutine(DoShowAnimationAfterDelay(showDelay, tutorialStepInfoObjectEnemy, TutorialTextEnemy, guiTutorialStep));
				}
				else
				{
					GUIHelper.ChangeToAsianFontIfNeeded(TutorialTextEnemy, parentScript.asianFontLoader.LoadCorrectAsianFont());
					TutorialTextEnemy.text = tutorialTexts[guiTutorialStep].text;
					TutorialTextEnemy.gameObject.AddComponent<TypewriterEffect>().charsPerSecond = 100;
				}
				// Portrait names are 1-based. Index 0 gives "HD_tutorial_evil_character01".
				tutorialCharacterEnemy.spriteName = "HD_tutorial_evil_character0" + (tutorialTexts[guiTutorialStep].characterIndex + 1);
			}
			else
			{
				// Own steps mirror the enemy path, with forceAnimate also able to replay the show
				// animation, and they hide an open enemy bubble afterwards.
				if (!tutorialStepInfoObject.activeSelf || forceAnimate)
				{
					hidingOwn = false;
					tutorialStepInfoObject.SetActive(true);

					float showDelay = 0.5f;
					if (!firstPopupShowed)
					{
						showDelay = 1.5f;
						firstPopupShowed = true;
					}
					
					StartCoroutine(DoShowAnimationAfterDelay(showDelay, tutorialStepInfoObject, TutorialText, guiTutorialStep));
					forceAnimate = false;
				}
				else
				{
					GUIHelper.ChangeToAsianFontIfNeeded(TutorialText, parentScript.asianFontLoader.LoadCorrectAsianFont());
					TutorialText.text = tutorialTexts[guiTutorialStep].text;
					TutorialText.gameObject.AddComponent<TypewriterEffect>().charsPerSecond = 100;
				}
				tutorialCharacter.spriteName = "HD_tutorial_character0" + (tutorialTexts[guiTutorialStep].characterIndex + 1);
				
				if (tutorialStepInfoObjectEnemy.activeSelf)
				{
					hidingEnemy = true;
					StartCoroutine(DoHideAnimationAfterDelay(0.1f, tutorialStepInfoObjectEnemy));
				}
			}
			infoPopupVisible = true;
		}
		else
		{
			// A step without text hides whichever bubbles are open. If a text step was showing,
			// infoPopupVisible is cleared 0.3 s later through EnableClicking.
			if (tutorialStepInfoObject.activeSelf)
			{
				hidingOwn = true;
				StartCoroutine(DoHideAnimationAfterDelay(0.1f, tutorialStepInfoObject));
			}
			if (tutorialStepInfoObjectEnemy.activeSelf)
			{
				hidingEnemy = true;
				StartCoroutine(DoHideAnimationAfterDelay(0.1f, tutorialStepInfoObjectEnemy));
			}
			
			if (infoPopupVisible)
			{
				Invoke("EnableClicking", 0.3f);
			}
		}
		
		switch (step)
		{
			case TutorialStep.Step1:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				
				// Besides hiding the pointers, posts a "main"/"install" record through PostData.
				// This happens each time Step1 starts, including a restart at this step.
				Nanigans.PostData("main", "install", string.Empty);
        
				ShowGooglePlayGamesCorner();
				break;
			case TutorialStep.GoldMine1:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				
				ShowGooglePlayGamesCorner();
				break;
			case TutorialStep.GoldMine2:
				// Shows the arrow with no delay. The hand position is set here, but the hand is
				// not activated in this step.
				ShowArrow(0, false);
				handObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.1f, 0f);
				
				ShowGooglePlayGamesCorner();
				break;
			case TutorialStep.GoldMine3:
				// A delay with hideFirst keeps the arrow off for 0.5 s while UpdateTutorialStep
				// already moves it to the category panel. It then reappears through the Invoke.
				ShowArrow(0.5f, true);
				handObject.transform.position = shopCategoriesObject.transform.position + new Vector3(0f, 0f, 0f);
				
				HideGooglePlayGamesCorner();
				break;
			case TutorialStep.GoldMine4:
				ShowArrow(0.2f, true);
				break;
			case TutorialStep.GoldMine5:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.GoldMine6:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.GoldMine7:
				HideArrow();
				ShowArrowInWorld();
				break;
			case TutorialStep.GoldMine8:
				HideArrowInWorld();
				ShowArrow();
				break;
			case TutorialStep.SteelMill1:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.SteelMill2:
				ShowArrow(0, false);
				handObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.1f, 0f);
				break;
			case TutorialStep.SteelMill3:
				ShowArrow(0.5f, true);
				handObject.transform.position = shopCategoriesObject.transform.position + new Vector3(0f, 0f, 0f);
				break;
			case TutorialStep.SteelMill4:
				ShowArrow(0.2f, true);
				break;
			case TutorialStep.SteelMill5:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.SteelMill6:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.SteelMill7:
				HideArrow();
				ShowArrowInWorld();
				break;
			case TutorialStep.SteelMill8:
				HideArrowInWorld();
				ShowArrow();
				break;
			case TutorialStep.Resources1:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.Resources2:
				ShowArrowInWorld();
				// Centres the camera on building 103 for the harvest step.
				isometricCameraJalvovik.ForceCentralizeToBuilding(103, 0f, false);
				break;
			case TutorialStep.PreOwnBaseAttack1:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.PreOwnBaseAttack1_2:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.PreOwnBaseAttack1_3:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.PreOwnBaseAttack1_4:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.PreOwnBaseAttack2:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.MgTower1:
				ShowArrow(0, false);
				arrowObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.1f, 0f);
				break;
			case TutorialStep.MgTower2:
				ShowArrow(0.5f, true);
				arrowObject.transform.position = shopCategoriesObject.transform.position + new Vector3(0f, 0f, 0f);
				break;
			case TutorialStep.MgTower3:
				ShowArrow(0.2f, false);
				break;
			case TutorialStep.MgTower4:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.MgTower5:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.MgTower6:
				HideArrow();
				// Calls DelayedShowArrowInWorld directly, so the world arrow appears at once
				// without an Invoke.
				DelayedShowArrowInWorld();
				break;
			case TutorialStep.MgTower7:
				HideArrowInWorld();
				ShowArrow();
				break;
			case TutorialStep.OwnBaseAttack1:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.OwnBaseAttack2:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.OwnBaseAttack3:
				// Hides the engineer's sprite part and shadow, and stores and hides Part_Engineer
				// in ConstructionYard100. Both the UpdateTutorialStep case and Barracks1 rely on
				// that stored reference.
				GameObject engineerGameObject = GameObject.FindGameObjectWithTag("Engineer");
				if (engineerGameObject != null)
				{
					Transform part01 = engineerGameObject.transform.FindChild("MovingPlane/Wrapper/Part_01");
					if (part01 != null)
					{
						part01.gameObject.SetActive(false);
					}
					
					Transform shadow = engineerGameObject.transform.FindChild("Shadow");
					if (shadow != null)
					{
						shadow.gameObject.SetActive(false);
					}
				}
				
				GameObject constructionYard = GameObject.Find("ConstructionYard100/MovingPlane/Wrapper");
				if (constructionYard != null)
				{
					engineerPartInBuilding = constructionYard.transform.Find("Part_Engineer");
					if (engineerPartInBuilding != null)
					{
						engineerPartInBuilding.gameObject.SetActive(false);
					}
				}
				
				HideHand();
				HideArrow();
				HideArrowInWorld();
				// First snaps the camera to the troop drop spot, then centres it on tower 105 with
				// a 1.5 value. A selected building is reset to its position before the GUI
				// switches to TutorialFakeBattle.
				isometricCameraJalvovik.ForceCentralizeToPosition(Positioner.GetWorldCoordinateFromMapPosition(ownBaseAttackUnitDeployPosition), 0.0f, false);
				isometricCameraJalvovik.ForceCentralizeToBuilding(105, 1.5f, true);
				
				if (ControllerHelper.touchClicker != null)
				{
					ControllerHelper.touchClicker.ResetBuildingPositionIfBuildingIsSelected();
				}
				
				if (ControllerHelper.inGameGUIController != null)
				{
					ControllerHelper.inGameGUIController.ChangeStateTo(InGameGUIController.InGameGUIState.TutorialFakeBattle);
				}
				break;
			case TutorialStep.OwnBaseAttack4_0:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.OwnBaseAttack4:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.Barracks1:
				if (engineerPartInBuilding != null)
				{
					engineerPartInBuilding.gameObject.SetActive(true);
				}
				
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.Barracks2:
				ShowArrow(0, false);
				arrowObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.1f, 0f);
				break;
			case TutorialStep.Barracks3:
				ShowArrow(0.5f, true);
				arrowObject.transform.position = shopCategoriesObject.transform.position + new Vector3(0f, 0f, 0f);
				break;
			case TutorialStep.Barracks4:
				ShowArrow(0.2f, false);
				break;
			case TutorialStep.Barracks5:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.Barracks6:
				HideArrow();
				ShowArrowInWorld();
				break;
			case TutorialStep.Barracks7:
				HideArrowInWorld();
				ShowArrow();
				break;
			case TutorialStep.BuildTroops1:
				// Clears the building selection so that BuildTroops2 starts from nothing selected.
				ControllerHelper.touchClicker.UnSelect();
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.BuildTroops2:
				HideArrow();
				ShowArrowInWorld();
				break;
			case TutorialStep.BuildTroops3:
				HideArrowInWorld();
				ShowArrow();
				break;
			case TutorialStep.BuildTroops4:
				ShowArrow(0.4f, true);
				break;
			case TutorialStep.BuildTroops5:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				// The veil appears for BuildTroops5 and is removed at BuildTroops6.
				tutorialBlackVeil.SetActive(true);
				break;
			case TutorialStep.BuildTroops6:
				ShowArrow();
				tutorialBlackVeil.SetActive(false);
				break;
			case TutorialStep.Attack1:
				// Returns the GUI to Basic and resets any selected building before the attack
				// chapter's text.
				ControllerHelper.inGameGUIController.ChangeStateTo(InGameGUIController.InGameGUIState.Basic);
				if (ControllerHelper.touchClicker != null)
				{
					ControllerHelper.touchClicker.ResetBuildingPositionIfBuildingIsSelected();
				}
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.Attack2:
                ShowArrow(0.8f, true);
                break;
			case TutorialStep.Attack3:
				// Re-enables the campaign scroll view, which sits four parents above the level-1
				// entry. Attack4 disables it.
				if (singlePlayerCampaignLevel1Object != null && singlePlayerCampaignLevel1Object.transform.parent != null && 
					singlePlayerCampaignLevel1Object.transform.parent.parent != null && singlePlayerCampaignLevel1Object.transform.parent.parent.parent != null &&
					singlePlayerCampaignLevel1Object.transform.parent.parent.parent.parent != null && singlePlayerCampaignLevel1Object.transform.parent.parent.parent.parent.GetComponent<UIScrollView>() != null)
				{
					singlePlayerCampaignLevel1Object.transform.parent.parent.parent.parent.GetComponent<UIScrollView>().enabled = true;
				}
                ShowArrow(0.4f, true);
				break;
			case TutorialStep.Attack4:
				// Only while find-match is open: shifts the list by 30 on iPhone-height roots,
				// then disables scrolling so the level-1 entry stays where the arrow points.
				if (singlePlayerCampaignLevel1Object != null && singlePlayerCampaignLevel1Object.transform.parent != null && 
					singlePlayerCampaignLevel1Object.transform.parent.parent != null && singlePlayerCampaignLevel1Object.transform.parent.parent.parent != null &&
					singlePlayerCampaignLevel1Object.transform.parent.parent.parent.parent != null && singlePlayerCampaignLevel1Object.transform.parent.parent.parent.parent.GetComponent<UIScrollView>() != null &&
					ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.FindMatch)
				{
					if(AspectRatioHelper.IsUIRootIphoneHeight())
					{
						singlePlayerCampaignLevel1Object.transform.parent.parent.parent.parent.GetComponent<UIScrollView>().MoveRelative(new Vector3(30f, 0f, 0f));
					}
					
					singlePlayerCampaignLevel1Object.transform.parent.parent.parent.parent.GetComponent<UIScrollView>().enabled = false;
				}
				ShowArrow(0.4f, true);

				break;
			case TutorialStep.Attack5_0:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.Attack5:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.Attack6:
				// The hand starts a swipe from slot 1. Its click animation is stopped first, the
				// camera snaps to (-8, 0, -35), and the tip text is hidden. Attack6_2 starts the
				// same swipe from slot 2.
				ShowHand();
				handObject.transform.GetChild(0).GetComponent<Animation>().Stop();
				handObject.transform.GetChild(0).GetComponent<TutorialHandSwipe>().StartAnimation(slot1Object.transform.position + new Vector3(0.075f, -0.1f, 0f));
				isometricCameraJalvovik.ForceCentralizeToPosition(new Vector3(-8f, 0f, -35f), 0.0f, false);
				handTipText.gameObject.SetActive(false);

				break;
			case TutorialStep.Attack6_2:
				handObject.transform.GetChild(0).GetComponent<TutorialHandSwipe>().StartAnimation(slot2Object.transform.position + new Vector3(0.075f, -0.1f, 0f));
				break;
			case TutorialStep.Attack6_3:
				HideHand();
				break;
			case TutorialStep.Attack6_3_1:
				// Puts the hand over slot 1 with its child reset to the origin, plays the
				// double-click animation and shows the localised double-tap tip.
				ShowHand();

				handObject.transform.position = slot1Object.transform.position + new Vector3(0.075f, -0.1f, 0f);
				handObject.transform.GetChild(0).transform.localPosition = Vector3.zero;
				handObject.transform.GetChild(0).GetComponent<Animation>().Play("handClick_double");
				handTipText.gameObject.SetActive(true);
		
				GUIHelper.ChangeToAsianFontIfNeeded(this.handTipText, this.parentScript.asianFontLoader.LoadCorrectAsianFont());
				handTipText.text = TextManager.GetText("TIP_DOUBLE_TAP");
				break;
			case TutorialStep.Attack7:
				// Stops the swipe and returns to the single-click animation before hiding the
				// hand, so the next ShowHand starts clean.
				handObject.transform.GetChild(0).GetComponent<TutorialHandSwipe>().StopAnimation();
				handObject.transform.GetChild(0).GetComponent<Animation>().Play("handClick");
				handTipText.gameObject.SetActive(false);
				HideHand();
				break;
			case TutorialStep.Attack8:
				HideArrow();
				ShowArrowInWorld();
				// Centres the camera on each enemy sniper tower in turn, so the last one in the
				// array ends up in view.
				BuildingBase[] enemyBuildings = GVar.Instance.enemyBase.GetBuildingsArray();
				for (int i = 0; i < enemyBuildings.Length; ++i)
				{
					if (enemyBuildings[i].buildingType == Base.BuildingType.SniperTower)
					{
						isometricCameraJalvovik.ForceCentralizeToBuilding(enemyBuildings[i].id, 0f, false);
					}
				}
				break;
			case TutorialStep.Attack8_2:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.Attack9:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.Engineer1:
				// Restores the campaign scroll view that Attack4 disabled.
				if (singlePlayerCampaignLevel1Object != null && singlePlayerCampaignLevel1Object.transform.parent != null && 
					singlePlayerCampaignLevel1Object.transform.parent.parent != null && singlePlayerCampaignLevel1Object.transform.parent.parent.parent != null &&
					singlePlayerCampaignLevel1Object.transform.parent.parent.parent.parent != null && singlePlayerCampaignLevel1Object.transform.parent.parent.parent.parent.GetComponent<UIScrollView>() != null)
				{
					singlePlayerCampaignLevel1Object.transform.parent.parent.parent.parent.GetComponent<UIScrollView>().enabled = true;
				}
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.Engineer2:
				ShowArrow(0, false);
				arrowObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.1f, 0f);
				break;
			case TutorialStep.Engineer3:
				ShowArrow(0.5f, true);
				arrowObject.transform.position = shopCategoriesObject.transform.position + new Vector3(0f, 0f, 0f);
				break;
			case TutorialStep.Engineer4:
				ShowArrow(0.2f, true);
				break;
			case TutorialStep.Engineer5:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.Vault1:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.Vault2:
				ShowArrow(0, false);
				arrowObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.1f, 0f);
				break;
			case TutorialStep.Vault3:
				ShowArrow(0.5f, true);
				arrowObject.transform.position = shopCategoriesObject.transform.position + new Vector3(0f, 0f, 0f);
				break;
			case TutorialStep.Vault4:
				ShowArrow(0.2f, true);
				break;
			case TutorialStep.Vault5:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.Vault6:
				HideArrow();
				ShowArrowInWorld();

				break;
			case TutorialStep.Vault7:
				HideArrowInWorld();
				ShowArrow();

				break;
			case TutorialStep.SteelYard1:
				ShowArrow(0, false);
				HideArrowInWorld();
				arrowObject.transform.position = shopButtonObject.transform.position + new Vector3(0f, 0.1f, 0f);
				break;
			case TutorialStep.SteelYard2:
				ShowArrow(0.5f, true);
				arrowObject.transform.position = shopCategoriesObject.transform.position + new Vector3(0f, 0f, 0f);
				break;
			case TutorialStep.SteelYard3:
				ShowArrow(0.2f, true);
				break;
			case TutorialStep.SteelYard4:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.SteelYard5:
				HideArrow();
				ShowArrowInWorld();
				break;
			case TutorialStep.SteelYard6:
				HideArrowInWorld();
				ShowArrow();
				break;
			case TutorialStep.Name1:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.Name2:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				// The popup opens 0.5 s after Name2 starts, through a string Invoke.
				Invoke("ShowNameInputPopup", 0.5f);
				break;
			case TutorialStep.HQ1:
				HideHand();
				HideArrow();
				HideArrowInWorld();
				break;
			case TutorialStep.HQ2:
				HideArrow();
				ShowArrowInWorld();
				isometricCameraJalvovik.ForceCentralizeToBuilding(101, 0f, false);
				break;
			case TutorialStep.HQ3:
				HideArrowInWorld();
				ShowArrow();

				break;
			case TutorialStep.HQ4:
				ShowArrow(0.5f, true);
				break;
			case TutorialStep.HQ5:
				ShowArrow(0.4f, true);
				break;
			case TutorialStep.End:
				// Posts a "user"/"tutorial" record through PostData and clears both arrows.
				Nanigans.PostData("user", "tutorial", string.Empty);

				HideArrow();
				HideArrowInWorld();
				break;
		}
	}
	 
	/// <summary>
	/// Called through Invoke by name, so renaming it silently stops infoPopupVisible from being
	/// cleared.
	/// </summary>
	public void EnableClicking()
	{
		infoPopupVisible = false;
	}
	
	/// <summary>
	/// Clearing these references makes the category steps wait again and the buy steps jump back,
	/// until the shop supplies the buttons once more.
	/// </summary>
	public void BackToCategories()
	{
		vaultBuyButtonObject = null;
		steelYardBuyButtonObject = null;
		steelMillBuyButtonObject = null;
		goldMineBuyButtonObject = null;
		engineerBuyButtonObject = null;
		mgTowerBuyButton = null;
		barracksBuyButtonObject = null;
	}
	
	public void OnNameEnter()
	{
		// Sets nameEntered only when the trimmed input is non-empty and differs from the localised
		// ENTER_NAME placeholder.
		string nameInputValue = nameInput.value.Trim();
		if (nameInputValue.Length > 0 && nameInputValue != TextManager.GetText("ENTER_NAME"))
		{
			nameEntered = true;
		}
	}

	public void NameConfirmClicked()
	{
		// Empty input, or input equal to the placeholder, is ignored. A name that fails
		// ProfanityFilter shows the invalid-name popup and leaves the name popup open.
		string nameInputValue = nameInput.value.Trim();
		if (nameInputValue.Length > 0 && nameInputValue != TextManager.GetText("ENTER_NAME"))
		{
			if (ProfanityFilter.IsStringValid(nameInputValue))
			{
				nameConfirmed = true;
				nameInputPopup.SetActive(false);
				// Only under useNewUserIdLoading is the name stored on the user, sent to the
				// server when loading from the net, shown in the GUI and passed to the statistics
				// account keyed by the user ID string. Without that flag, the popup still closes
				// and Name2 still advances.
				if (GVar.Instance.useNewUserIdLoading)
				{
					if (GVar.Instance.loadFromNet)
					{
						NetClient.SendEnterNameCommand(nameInputValue);
					}
					GVar.Instance.user.name = nameInputValue;
					ControllerHelper.inGameGUIController.UpdatePlayerName();
					Statistics.getTdAccount(Convert.ToString(GVar.Instance.user.userID)).SetAccountName(GVar.Instance.user.name);
				}
			}
			else
			{
				parentScript.finishWithMedalsPopup.ShowNotValidName();
			}
		}
	}
	
	#region Hand and arrow DisplayHelpers
	
	public void ShowHand()
	{
		if (handObject != null)
		{
			handObject.SetActive(true);
		}
	}
	
	public void HideHand()
	{
		if (handObject != null)
		{
			handObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Activates the arrow after delayTime through Invoke. With hideFirst set, the arrow is
	/// switched off first so it stays hidden during the delay.
	/// </summary>
	public void ShowArrow(float delayTime = 0f, bool hideFirst = false)
	{	
		if (arrowObject != null)
		{
			if (hideFirst)
			{
				arrowObject.SetActive(false);
			}
			Invoke("DelayedShowArrow", delayTime);
		}
	}
	
	/// <summary>
	/// Cancels any pending DelayedShowArrow before deactivating, so a hide always beats an earlier
	/// delayed show.
	/// </summary>
	public void HideArrow()
	{
		if(arrowObject != null)
		{
			CancelInvoke("DelayedShowArrow");
			arrowObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Same as ShowArrow, but for the world arrow. HideArrowInWorld does not cancel a pending show.
	/// </summary>
	public void ShowArrowInWorld(float delayTime = 0f, bool hideFirst = false)
	{	
		if (arrowObjectInWorld != null)
		{
			if (hideFirst)
			{
				arrowObjectInWorld.SetActive(false);
			}
			Invoke("DelayedShowArrowInWorld", delayTime);
		}
	}
	
	public void HideArrowInWorld()
	{
		if (arrowObjectInWorld != null)
		{
			arrowObjectInWorld.SetActive(false);
		}
	}
	
	/// <summary>
	/// Target of the string Invoke in ShowArrow, so its name must stay in sync with that string.
	/// </summary>
	private void DelayedShowArrow()
	{
		arrowObject.SetActive(true);
	}
	
	private void ShowGooglePlayGamesCorner()
	{
	}

	private IEnumerator WaitAndEnableAnchor()
	{
		yield return new WaitForSeconds(0.5f);
		googlePlayGamesCorner.GetComponent<UIAnchor>().enabled = true;
		googlePlayGamesCorner.GetComponent<UIAnchor>().runOnlyOnce = true;
	}
	
	private void HideGooglePlayGamesCorner()
	{
		if (googlePlayGamesCorner != null)
		{
			googlePlayGamesCorner.SetActive(false);
		}
	}
	
	/// <summary>
	/// A selected building is put back in place before the popup opens. The popup's labels are then
	/// localised and a random name is filled in.
	/// </summary>
	private void ShowNameInputPopup()
	{
		ControllerHelper.touchClicker.ResetBuildingPositionIfBuildingIsSelected();
		nameInputPopup.SetActive(true);
		LocalizeNameInputPopup();
	}
	
	private void DelayedShowArrowInWorld()
	{
		arrowObjectInWorld.SetActive(true);
	}
	
	#endregion
	
	#region Animations
	
	/// <summary>
	/// The transition flag is set before the delay, so taps are ignored during both the delay and
	/// the animation. After the delay, the text is written only if this step is still current and
	/// nothing is already typing. The first animation part triggers at 0 s and the second at 0.2 s.
	/// </summary>
	public IEnumerator DoShowAnimationAfterDelay(float showDelay, GameObject target, UILabel tutorialTextLabel, TutorialStep step)
	{
		isTransitionAnimationOnGoing = true;

		yield return new WaitForSeconds(showDelay);
		if (step == guiTutorialStep && tutorialTextLabel.gameObject.GetComponent<TypewriterEffect>() == null)
		{
			GUIHelper.ChangeToAsianFontIfNeeded(tutorialTextLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
			tutorialTextLabel.text = tutorialTexts[step].text;
			tutorialTextLabel.gameObject.AddComponent<TypewriterEffect>().charsPerSecond = 100;
		}
		
		UIFrameAnimator animator = target.GetComponent<UIFrameAnimator>();
		if (animator != null)
		{
			if (animator.animations.Length > 0 && animator.animations[0] != null) 
			{
				animator.animations[0].triggerTime = 0f;
			}
			if (animator.animations.Length > 1 && animator.animations[1] != null) 
			{
				animator.animations[1].triggerTime = 0.2f;
			}
			
			animator.StartAnimation(true, 1f, 0f);

			// The transition flag is cleared only after the animator's longest time has passed.
			StartCoroutine(WaitToShowAnimationDone(animator.GetMaxTimeToWait()));
		}
	}

	/// <summary>
	/// Converts square-bracket markup into colour codes before showing the tip. For example,
	/// "[Gold] mine" becomes highlight + "Gold" + basic + " mine". Any literal angle brackets in
	/// the text are replaced the same way.
	/// </summary>
	public IEnumerator DoShowAnimationAfterDelayInGameTip(float showDelay, GameObject target, UILabel tutorialTextLabel, string text)
	{
		string basicColor = ColorHelper.ColorToNguiHex(ColorHelper.tutorialTextBasic);
		string highlightColor = ColorHelper.ColorToNguiHex(ColorHelper.tutorialTextHighlight);

		text = text.Replace('[', '<');
		text = text.Replace(']', '>');
		text = text.Replace("<", highlightColor);
		text = text.Replace(">", basicColor);

		isTransitionAnimationOnGoing = true;

		yield return new WaitForSeconds(showDelay);
		if (tutorialTextLabel.gameObject.GetComponent<TypewriterEffect>() == null)
		{
			GUIHelper.ChangeToAsianFontIfNeeded(tutorialTextLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
			tutorialTextLabel.text = text;
			tutorialTextLabel.gameObject.AddComponent<TypewriterEffect>().charsPerSecond = 100;
		}

		UIFrameAnimator animator = target.GetComponent<UIFrameAnimator>();
		if (animator != null)
		{
			if (animator.animations.Length > 0 && animator.animations[0] != null)
			{
				animator.animations[0].triggerTime = 0f;
			}
			if (animator.animations.Length > 1 && animator.animations[1] != null)
			{
				animator.animations[1].triggerTime = 0.2f;
			}

			animator.StartAnimation(true, 1f, 0f);

			StartCoroutine(WaitToShowAnimationDone(animator.GetMaxTimeToWait()));
		}
	}
	
	/// <summary>
	/// Clears the transition flag. If the step is Attack8_2, it also pauses the game, which
	/// FinishTypeWriteOrJumpForward resumes when that step is left.
	/// </summary>
	public IEnumerator WaitToShowAnimationDone(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		isTransitionAnimationOnGoing = false;
		if (guiTutorialStep == TutorialStep.Attack8_2)
		{
			ControllerHelper.resourceGUI.PauseGame();
		}
	}
	
	/// <summary>
	/// Hiding reverses the show timing: the first animation part triggers at 0.2 s and the second
	/// at 0 s, and the animation is played with false. When a hide is already running, the request
	/// ends after one yield and does nothing.
	/// </summary>
	public IEnumerator DoHideAnimationAfterDelay(float hideDelay, GameObject target)
	{
		if (!isHideAnaimationOnGoing)
		{
			isHideAnaimationOnGoing = true;
			
			yield return new WaitForSeconds(hideDelay);
			
			UIFrameAnimator animator = target.GetComponent<UIFrameAnimator>();
			if (animator != null)
			{
				if (animator.animations.Length > 0 && animator.animations[0] != null) 
				{
					animator.animations[0].triggerTime = 0.2f;
				}
				if (animator.animations.Length > 1 && animator.animations[1] != null) 
				{
					animator.animations[1].triggerTime = 0f;
				}
				animator.StartAnimation(false, 1f, 0f);
				
				StartCoroutine(WaitToHideAnimationDone(animator.GetMaxTimeToWait()));
			}
		}
		else
		{
			yield return new WaitForSeconds(0.0f);
		}
	}
	
	/// <summary>
	/// After the hide animation, every bubble whose hiding flag is set is collapsed to zero scale
	/// and deactivated. The tutorial is hidden if requested, and the tip and hide-guard flags are
	/// cleared.
	/// </summary>
	public IEnumerator WaitToHideAnimationDone(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		if (hidingOwn)
		{
			for (int i = 0; i < tutorialStepInfoObject.transform.childCount; i++)
				tutorialStepInfoObject.transform.GetChild(i).localScale = Vector3.zero;
			tutorialStepInfoObject.SetActive(false);
			hidingOwn = false;
		}
		if (hidingEnemy)
		{
			for (int i = 0; i < tutorialStepInfoObjectEnemy.transform.childCount; i++)
				tutorialStepInfoObjectEnemy.transform.GetChild(i).localScale = Vector3.zero;
			tutorialStepInfoObjectEnemy.SetActive(false);
			hidingEnemy = false;
		}
		if (hidingTheWholeTutorial)
		{
			parentScript.HideTutorial(false);
		}
		additionalinfoPopupVisible = false;
		isHideAnaimationOnGoing = false;
	}
	
	/// <summary>
	/// Stops and hides the own bubble's animator at once, then deactivates the bubble after the
	/// next fixed update, with no hide animation.
	/// </summary>
	public void ForceHideAdditionalInfoPopup()
	{
		if (additionalinfoPopupVisible)
		{
			UIFrameAnimator animator = tutorialStepInfoObject.GetComponent<UIFrameAnimator>();
			if (animator != null)
			{
				animator.ForceStop();
				animator.ForceHide();
			}

			additionalinfoPopupVisible = false;
			StartCoroutine(WaitToForceHideAdditionalInfoPopup());
		}
	}
	
	/// <summary>
	/// Starts the own bubble's hide only when TutorialText has no TypewriterEffect, that is, when
	/// the text is no longer typing.
	/// </summary>
	public void HideAdditionalInfoPopupIfTypewriterIsOn()
	{
		if (TutorialText.GetComponent<TypewriterEffect>() == null)
		{
			hidingOwn = true;
			StartCoroutine(DoHideAnimationAfterDelay(0.1f, tutorialStepInfoObject));
		}
	}
	
	private IEnumerator WaitToForceHideAdditionalInfoPopup()
	{
		yield return new WaitForFixedUpdate();
		tutorialStepInfoObject.SetActive(false);
	}

	/// <summary>
	/// Every tip shows the own bubble and turns off the enemy bubble. The text comes from the
	/// localised tip and is shown after customDelay, which defaults to 1.5 s.
	/// </summary>
	public void ShowAdditionalIngameTip(AdditionalInGameTip tip, bool showBlackVeil = false, float customDelay = 1.5f)
	{
		ControllerHelper.inGameGUIController.ShowTutorial(false);
		hidingOwn = false;
		tutorialStepInfoObject.SetActive(true);
		tutorialStepInfoObjectEnemy.SetActive(false);
		float showDelay = customDelay;
		StartCoroutine(DoShowAnimationAfterDelayInGameTip(showDelay, tutorialStepInfoObject, TutorialText, LocalizationHelper.GetLocalizedInGameTip(tip)));
		additionalinfoPopupVisible = true;
		if (showBlackVeil)
		{
			tutorialBlackVeil.SetActive(true);
		}
	}

	/// <summary>
	/// The bubble text is a single space, so the message appears in JoinText instead. The join
	/// button is restored to its Init position, labelled for joining and wired through
	/// UIButtonMessage to JoinAllianceInWarSubMenuClicked.
	/// </summary>
	public void ShowJoinAnAllianceTipInAllianceWarSubmenu()
	{
		ControllerHelper.inGameGUIController.ShowTutorial(false);
		hidingOwn = false;
		tutorialStepInfoObject.SetActive(true);
		tutorialStepInfoObjectEnemy.SetActive(false);
		float showDelay = 1f;
		StartCoroutine(DoShowAnimationAfterDelayInGameTip(showDelay, tutorialStepInfoObject, TutorialText, " "));
		additionalinfoPopupVisible = true;
		tutorialBlackVeil.SetActive(true);

		GUIHelper.ChangeToAsianFontIfNeeded(allianceJoinButton.transform.parent.Find("JoinText").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		allianceJoinButton.transform.parent.Find("JoinText").GetComponent<UILabel>().text = LocalizationHelper.GetLocalizedInGameTip(AdditionalInGameTip.NotInAllianceWar);
		allianceJoinButton.SetActive(true);
		allianceJoinButton.transform.localPosition = allianceJoinButtonLocalPos;
		GUIHelper.ChangeToAsianFontIfNeeded(allianceJoinButton.transform.Find("Label").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		allianceJoinButton.transform.Find("Label").GetComponent<UILabel>().text = TextManager.GetText("BUTTON_JOIN");
		allianceJoinButton.GetComponent<UIButtonMessage>().functionName = "JoinAllianceInWarSubMenuClicked";
	}

	/// <summary>
	/// Shows the no-messages text in JoinText. Only a non-regular member also gets the write-new
	/// button, a question line, a taller bubble and a button moved below the text.
	/// </summary>
	public void ShowNoBoardMessagesInBoard(bool isRegularMember)
	{
		ControllerHelper.inGameGUIController.ShowTutorial(false);
		hidingOwn = false;
		tutorialStepInfoObject.SetActive(true);
		tutorialStepInfoObjectEnemy.SetActive(false);
		float showDelay = 1f;
		StartCoroutine(DoShowAnimationAfterDelayInGameTip(showDelay, tutorialStepInfoObject, TutorialText, " "));
		additionalinfoPopupVisible = true;
		tutorialBlackVeil.SetActive(true);

		GUIHelper.ChangeToAsianFontIfNeeded(allianceJoinButton.transform.parent.Find("JoinText").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		allianceJoinButton.transform.parent.Find("JoinText").GetComponent<UILabel>().text = TextManager.GetText("BOARD_DEFAULT_NO_MESSAGES_TEXT");
		if (!isRegularMember)
		{
			allianceJoinButton.SetActive(true);
			allianceJoinButton.transform.localPosition = allianceJoinButtonLocalPos;
			GUIHelper.ChangeToAsianFontIfNeeded(allianceJoinButton.transform.Find("Label").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
			allianceJoinButton.transform.Find("Label").GetComponent<UILabel>().text = TextManager.GetText("BUTTON_WRITE_NEW");
			UILabel joinText = allianceJoinButton.transform.parent.Find("JoinText").GetComponent<UILabel>();
			joinText.text = joinText.text + "\n\n" + TextManager.GetText("BOARD_LEAVE_MESSAGE_QUESTION");
			// This local copy hides the field of the same name, so the stored Init scale is
			// unchanged and can be restored later. The height grows by 17%, for example from 100
			// to 117.
			Vector3 originalBubbleLocalScale = allianceJoinButton.transform.parent.Find("Bubble").localScale;
			originalBubbleLocalScale.y *= 1.17f;
			allianceJoinButton.transform.parent.Find("Bubble").localScale = originalBubbleLocalScale;
			// Places the button 15 units below the bottom of JoinText. For example, text at y 40
			// with height 60, and a background with scale 1 and height 50, gives 40 - 30 - 25 - 15
			// = -30.
			float calculatedY = allianceJoinButton.transform.parent.Find("JoinText").localPosition.y - allianceJoinButton.transform.parent.Find("JoinText").GetComponent<UILabel>().height * 0.5f - allianceJoinButton.transform.Find("Background").transform.localScale.y * allianceJoinButton.transform.Find("Background").GetComponent<UISprite>().height * 0.5f - 15f;
			allianceJoinButton.transform.localPosition = new Vector3(allianceJoinButton.transform.localPosition.x, calculatedY, allianceJoinButton.transform.localPosition.z);
			allianceJoinButton.GetComponent<UIButtonMessage>().functionName = "CreateNewBoardMessageButtonClicked";
		}
	}
	
	/// <summary>
	/// Intended to be called repeatedly. Each call puts the hand beside the last unit in the list
	/// by projecting its world position through the main camera's viewport into the GUI camera,
	/// then flattening z to 0 and offsetting by (0.2, -0.1). It returns true once multi-selection
	/// is in progress.
	/// </summary>
	public bool ShowMultiSelectTutorialUpdate()
	{
		parentScript.ShowTutorial(false);

		handTipText.gameObject.SetActive(true);
		
		GUIHelper.ChangeToAsianFontIfNeeded(this.handTipText, this.parentScript.asianFontLoader.LoadCorrectAsianFont());
		handTipText.text = TextManager.GetText("TIP_TAP_AND_HOLD");
		
		Vector3 viewportPoint = mainCamera.GetComponent<Camera>().WorldToViewportPoint(ControllerHelper.peopleController.unitList[ControllerHelper.peopleController.unitList.Count - 1].GetUnitGameObject().transform.position);
		viewportPoint = guiCamera.GetComponent<Camera>().ViewportToWorldPoint(viewportPoint);
		viewportPoint.z = 0f;
		viewportPoint += new Vector3(0.2f, -0.1f, 0f);
		handObject.transform.position = viewportPoint;
		
		if (ControllerHelper.touchClicker.IsMultiSelecting())
		{
			tutorialBlackVeil.SetActive(false);
			parentScript.HideTutorial(false);
			
			return true;
		}
		return false;
	}

	/// <summary>
	/// Localises the popup's labels, then fills both the visible input label and nameInput.value
	/// with the same random name.
	/// </summary>
	private void LocalizeNameInputPopup()
	{
		GUIHelper.ChangeToAsianFontIfNeeded(nameInputPopup.transform.Find("ConfirmButton/Text").GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
		nameInputPopup.transform.Find("ConfirmButton/Text").GetComponent<UILabel>().text = TextManager.GetText("BUTTON_CONFIRM");

		GUIHelper.ChangeToAsianFontIfNeeded(nameInputPopup.transform.Find("Label - Enter name").GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
		nameInputPopup.transform.Find("Label - Enter name").GetComponent<UILabel>().text = TextManager.GetText("MY_NAME_IS");

		GUIHelper.ChangeToAsianFontIfNeeded(nameInputPopup.transform.Find("Label - max characters").GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
		nameInputPopup.transform.Find("Label - max characters").GetComponent<UILabel>().text = TextManager.GetText("MAX_16_CHARS");

		nameInputPopup.transform.Find("Input/Label").GetComponent<UILabel>().text = getRandomName();
		nameInput.value = nameInputPopup.transform.Find("Input/Label").GetComponent<UILabel>().text;

		GUIHelper.ChangeToAsianFontIfNeeded(nameInputPopup.transform.Find("ChangeButton/Text").GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
		nameInputPopup.transform.Find("ChangeButton/Text").GetComponent<UILabel>().text =  TextManager.GetText("BUTTON_CHANGE");
	}

	public string getRandomName()
	{
		// Reseeds UnityEngine.Random from the current UTC time's binary form, truncated to int,
		// before picking. This also changes the sequence that later UnityEngine.Random calls
		// elsewhere return.
		UnityEngine.Random.seed = (int)DateTime.Now.ToUniversalTime().ToBinary();
		int idx = UnityEngine.Random.Range(0,NameStore.Length);
		return NameStore[idx];
	}

	/// <summary>
	/// Replaces the current input with another random name from the pool.
	/// </summary>
	public void NameChangeClicked()
	{
		GUIHelper.ChangeToAsianFontIfNeeded(nameInputPopup.transform.Find("Label - max characters").GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
		nameInputPopup.transform.Find("Input/Label").GetComponent<UILabel>().text = getRandomName();
		nameInput.value = nameInputPopup.transform.Find("Input/Label").GetComponent<UILabel>().text;
	}
	
	#endregion
	
	/// <summary>
	/// One tutorialTexts entry: the colour-rewritten text, whether the enemy bubble is used, and
	/// the 0-based portrait index, which becomes a 1-based digit in the sprite name.
	/// </summary>
	private class TutorialStepInfo
	{
		public string text;
		public bool isEnemy;
		public int characterIndex;
		
		public TutorialStepInfo(string text, bool isEnemy, int characterIndex)
		{
			this.text = text;
			this.isEnemy = isEnemy;
			this.characterIndex = characterIndex;
		}
	}
}
