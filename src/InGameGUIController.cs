/*
 * Sets up the in-game HUD when Unity calls Start. It stores the main camera and registers
 * callbacks with ServerGUIBridge for player and alliance info, war start and end, alliance changes
 * and daily missions. It then looks up template objects under the object tagged
 * BuildingSpritesPanel: a timer, a harvest button, health bars and a building bubble. The class
 * holds serialized references to labels, submenus and HUD corners, plus private flags, cached
 * amounts and int-keyed dictionaries of per-object UI. Start ends by either running the
 * DelayedStart coroutine or sending a user info request, depending on GVar.Instance.loadFromNet.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Base;
using MergeShared;
using MergeShared.Simulation;
using com.torvoto.foe;
using Merge;

public partial class InGameGUIController : MonoBehaviour
{
    /// <summary>
    /// Like the other cached amounts and maxima in this class, this starts at -1 rather than 0, so
    /// a real amount of 0 differs from the starting value.
    /// </summary>
    private int coinAmount = -1;
    public Camera uiCam;
    public UILabel coinLabel;
    public UILabel coinMaxLabel;
    public Transform coinSliderParent;
    public Transform coinIcon;
    public GameObject coinParticleEffect;

    private int supplyAmount = -1;
    public UILabel supplyLabel;
    /// <summary>
    /// Set in Start from supplyLabel's local scale, and only when supplyLabel is assigned;
    /// otherwise it keeps its default of Vector3.zero.
    /// </summary>
    private Vector3 resourceLabelsOriginalScale;
    private int maxCoinAmount = -1;
    private int maxSupplyAmount = -1;
    public UILabel supplyMaxLabel;
    public Transform supplySliderParent;
    public Transform supplyIcon;
    public GameObject supplyParticleEffect;

    private int medalAmount = -1;
    public UILabel medalLabel;
    public Transform medalIcon;
    public GameObject medalParticleEffect;

    private int engineerAmount = -1;
    private int maxEngineerAmount = -1;

    private int allianceMoneyAmount = -1;
    private int maxAllianceMoneyAmount = -1;
    public UILabel allianceMoneyLabel;
    public UILabel allianceMoneyMaxLabel;
    public Transform allianceMoneySliderParent;
    public Transform allianceMoneyIcon;
    public GameObject allianceMoneyParticleEffect;

    private int levelNumberAmount = -1;
    private int experienceAmount = -1;
    public UILabel engineersLabel;
    public UILabel rankLabel;
    public UILabel playerName;
    public UILabel allianceName;
    public UILabel shieldDuration;
    public UISprite allianceBanner;
    public UISprite allianceFrame;

    public UILabel visitRank;
    public UILabel visitPlayerName;
    public UILabel visitAllianceName;
    public UILabel visitLevel;
    public Transform visitXpSliderParent;

    public GameObject uiRoot;

    public ShopSubMenu shopSubMenu;
    public TrainSubMenu trainSubMenu;
    public BattleSubMenu battleSubMenu;
    public MessageDialog messageDialog;
    public InfoBuildingSubMenu infoBuildingSubMenu;
    public BuildingUpgradeSubmenu buildingUpgradeSubmenu;
    public FindMatchSubMenu findMatchSubMenu;
    public SelectDefenceUnitSubMenu selectDefenceUnitSubMenu;
    public TechCenterSubMenu techCenterSubMenu;
    public AllianceSubMenu allianceSubMenu;
    public AllianceWarSubMenu allianceWarSubMenu;
    public AchievementsSubMenu achievementsSubMenu;
    public TutorialGUI tutorialSubMenu;
    public FinishWithMedalsPopup finishWithMedalsPopup;
    public ChatSubMenu chatSubMenu;
    public TopListSubMenu topListSubmenu;
    public AttackDefenceLogSubMenu attackDefenceLogSubMenu;
    public WarStartedEndedSubMenu warStartedEndedSubMenu;
    public SettingsSubMenu settingsSubMenu;
    public ReplaySubMenu replaySubMenu;
    public CreditsSubMenu creditsSubMenu;
    public RankTimerSubMenu rankTimerSubMenu;
    public AllianceInfoSubMenu allianceInfoSubMenu;
    public LevelUpSubMenu levelUpSubMenu;
    public DiscountSubmenu discountSubMenu;
    public AnnouncementSubMenu announcementSubMenu;
    public BuildingReinforcementSubMenu buildingReinforcementSubMenu;
    public ResearchCenterSubMenu researchCenterSubMenu;
    public DailyTasksSubMenu dailyTasksSubMenu;
    public NoActionTipsSubMenu NoActionTips;
    public BagSubMenu BagMenu;
    public SpItemSubMenu SpItemMenu;
    public EventSubMenu EventMenu;
    public VipTimeoutSubMenu VipTimeoutMenu;
    public MissionsCombineSubMenu missionsCombineMenu;

    public GameObject visitOtherHud;
    public GameObject topMid;
    public GameObject topRightCorner;
    public GameObject topLeftCorner;
    public GameObject botRightCorner;
    public GameObject botLeftCorner;

    public GameObject editorButton;
    public GameObject leaderBoardButton;
    public GameObject chatButton;
    public GameObject bagButton;

    public GameObject allianceParent;
    public GameObject battleRankParent;
    public GameObject nameLevelParent;
    public GameObject warParent;
    public GameObject medalsParent;
    public GameObject allianceMoneyParent;
    public GameObject logsButton;
    public GameObject settingsButton;
    public GameObject friendsButton;
    public GameObject communityButton;
    public GameObject dailyTasksButton;
    
    public GameObject battleButton;
    public GameObject eventButton;
    public GameObject vipButton;

    public GameObject contextMenuParent;
    public GameObject[] contextButtons;

    public UISprite levelBadge;
	public UILabel levelBadgeNumber;
    public UISprite editorBadge;
    public UILabel editorBadgeNumber;
    public UISprite newBuildingsBadge;
    public UILabel newBuildingsBadgeNumber;
    public UILabel levelNumber;
    public Transform experienceSliderParent;
    public GameObject levelUpParticleEffect;
    public UISprite chatBadge;
    public UILabel chatBadgeNumber;
    public UISprite logBadge;
    public UILabel logBadgeNumber;
    public UISprite rankBadge;
    public UILabel rankBadgeNumber;
    public UISprite settingsBadge;
    public UILabel settingsBadgeNumber;
    public UISprite dailyMissionsBadge;
    public UILabel dailyMissionsBadgeNumber;
    public UILabel contextBuildingLabel;

    public UILabel contextBuildingReinforcementLabel;
    
    public GameObject notificationParent;
    public GameObject redNotificationText;
    public GameObject whiteNotificationText;

    public GameObject warButton;


    public GameObject blackVeilParent;

    public GameObject cinematicBarsParent;
    public GameObject looneyToonsParent;
    public GameObject tutorialParent;

    //state variables
    private bool contextMenuVisible = true;
    private bool showParticleAfterContextMenuShow = false;
    private bool didShopHideContextMenu = false;
    private bool didContextMenuHideBottomCornerButtons = false;
    private bool doesHarvestButtonNeedTimedUpdate = false;
    /// <summary>
    /// Starts at DateTime.MinValue, which is earlier than any current time.
    /// </summary>
    private DateTime nextHarvestButtonUpdate = DateTime.MinValue;
    /// <summary>
    /// Both harvest fields start at -1, outside the non-negative range of indices.
    /// </summary>
    private int harvestButtonIndex = -1;
    private int harvestBuildingId = -1;

    public DlgMonthCard dlgMonthCard;

    private bool okCancelVisible = true;
    private bool showVideoVisible = true;
    private bool buildingTextVisible = true;
    /// <summary>
    /// Starts at -1, as does the last level number below, so neither matches a real id or level
    /// from the start.
    /// </summary>
    private int buildingTextObjectId = -1;
    private int buildingTextlastLevelNumber = -1;
    private Vector3 buildingTextOriginalPos = Vector3.zero;
    private UILabel buildingTextLabel = null;
    private UILabel buildingLevelLabel = null;
    private Transform okCancelTarget;
    private Transform showVideoTarget;
    private bool useAdditionalOkCancelOffset = false;
    private bool forceRefreshOkCancelPosition = false;
    private bool forceRefreshShowVideoPosition = false;
    private BuildingBase buildingTextBuilding;
    private bool messageDialogVisible = true;
    private bool finishWithMedalsVisible = true;
    private bool blackVeilVisible = true;
    public UISprite shieldIcon;

    private GameObject okCancelParent;
    private GameObject showVideoParent;
    private GameObject timerCloneable;
    private GameObject harvestButtonCloneable;
    private UILabel harvestAmountLabelCloneable;
    private GameObject barEnemiesCloneable;
    private GameObject barFriendliesCloneable;
    private GameObject buildingBubbleCloneable;
    public  GameObject vignette;

    private Camera worldCam;

    //animation
    private readonly Vector3 topMidHidePosition = new Vector3(0f, 1500f, 0f);
    /// <summary>
    /// Unlike the hide offsets, the show positions have no initializer and stay Vector3.zero until
    /// something assigns them.
    /// </summary>
    private Vector3 topMidShowPosition;

    /// <summary>
    /// The top corners hide 1500 units up on y and the bottom corners 2000 units down; x and z stay
    /// 0.
    /// </summary>
    private readonly Vector3 topRightCornerHidePosition = new Vector3(0f, 1500f, 0f);
    private readonly Vector3 topLeftCornerHidePosition = new Vector3(0f, 1500f, 0f);
    private readonly Vector3 botRightCornerHidePosition = new Vector3(0f, -2000f, 0f);
    private readonly Vector3 botLeftCornerHidePosition = new Vector3(0f, -2000f, 0f);
    private Vector3 topRightCornerShowPosition;
    private Vector3 topLeftCornerShowPosition;
    private Vector3 botRightCornerShowPosition;
    private Vector3 botLeftCornerShowPosition;

    /// <summary>
    /// The ok/cancel pair, the show-video button and the black veil all hide 1500 units below on y.
    /// </summary>
    private readonly Vector3 okCancelHidePosition = new Vector3(0f, -1500f, 0f);
    private readonly Vector3 showVideoHidePosition = new Vector3(0f, -1500f, 0f);
    private readonly Vector3 blackVeilHidePosition = new Vector3(0f, -1500f, 0f);

    /// <summary>
    /// Shared length of the HUD show and hide tweens, 0.5.
    /// </summary>
    private readonly float tweenDuration = 0.5f;

    public readonly float blackCloudFadeDuration = 0.55f;

    private UISprite blackVeilSprite;
    private Color blackVeilStartColor;
    private Color blackVeilStartColorOrg;
    private UISprite cinematicBarTopUISprite;
    private UISprite cinematicBarBottomUISprite;
    private Color cinematicBarsStartColor;
    public AsianFontLoader asianFontLoader;

    public NetContentLoadAnimation netContentLoadAnimation;

    /// <summary>
    /// The HUD starts in the Basic state.
    /// </summary>
    private InGameGUIState currentState = InGameGUIState.Basic;


    private GameObject highLightObject;
    private GameObject levelUpParticleHolder;
    private GameObject androidExitDialog;
    private GameObject googleSignOutDialog;

    private bool updatePlayerAndAlliance;
    private bool warSituationChanged;

    /// <summary>
    /// Each dictionary maps an int key to a spawned UI object, bar handler or healing duration, so
    /// there is at most one entry per key.
    /// </summary>
    private Dictionary<int, GameObject> harvestButtonGameObjects = new Dictionary<int, GameObject>();
    private Dictionary<int, GameObject> developAndTrainTimerGameObjects = new Dictionary<int, GameObject>();
    private Dictionary<int, GameObject> buildAndUpgradeTimerGameObjects = new Dictionary<int, GameObject>();
    private Dictionary<int, GameObject> buildBubblesGameObjects = new Dictionary<int, GameObject>();
    private Dictionary<int, BarHandler> healthBarEnemyBuildingsBarHandlers = new Dictionary<int, BarHandler>();
    private Dictionary<int, BarHandler> healthBarFriendlyBarHandlers = new Dictionary<int, BarHandler>();
    private Dictionary<int, float> healingEffectDuration = new Dictionary<int, float>();

    // managable old ui stuff
    private Vector3 contextMenuHidePosition
    {
        // Evaluated on every read, so the result follows whatever
        // AspectRatioHelper.IsUIRootIphoneHeight reports at that moment: -500 on y when it is
        // true, otherwise -1500.
        get
        {
            if (AspectRatioHelper.IsUIRootIphoneHeight())
            {
                return new Vector3(0f, -500f, 0f);
            }
            return new Vector3(0f, -1500f, 0f);
        }
    }

    // The sprite has to be moved a bit over to the side.
    private Vector3 contextMenuButtonSpriteOffset
    {
        // Picks a smaller shift (-5 on y) when IsUIRootIphoneHeight is true, and -16 otherwise; it
        // is recomputed on each access.
        get
        {
            if (AspectRatioHelper.IsUIRootIphoneHeight())
            {
                return new Vector3(0f, -5f, 0f);
            }
            return new Vector3(0f, -16f, 0f);
        }
    }

    /// <summary>
    /// Filled once in Start from the "Sprite" child of the first context button, and only if that
    /// button exists.
    /// </summary>
    private Vector3 contextMenuSpriteLocalPosition;
    private Vector3 contextMenuShowPosition;
    private Vector3 okCancelShowPosition;
    private Vector3 showVideoShowPosition;

    private BuildingType newBuildingType;

    private string OnGuiDebugText;
    private bool selectEnemy = false;
    private int selectedEnemy = 0;
    private BuildingBase lastBoostTargetBuilding;
    private BuildingBase lastSellTargetBuilding;
    private BuildingBase lastCancelUpgradeBuilding;
    private BuildingBase lastCancelBuildBuilding;
    private BuildingBase lastFinishUpgradeBuilding;
    private BuildingBase lastFinishBuildBuilding;
    private DestroyableBase lastCancelDestroyable;
    /// <summary>
    /// Fixed at seven slots, one per possible context menu action.
    /// </summary>
    private ContextMenuButtonAction[] buttonActions = new ContextMenuButtonAction[7];
    private string debugSaveAsEnemyName = "EnemyName";

    private IsometricCameraJalvovik isometricCameraJalvovik;

    private Quaternion worldCamRotation;

    /// <summary>
    /// Click timestamps start at 0.
    /// </summary>
    private float okAndCancelLastClickTime = 0f;
    private float messageDialogLastClickTime = 0f;
    /// <summary>
    /// HideInInspector keeps this public field out of the Inspector, while other scripts can still
    /// read and write it.
    /// </summary>
    [HideInInspector]
    public float mainHudLastClickTime = 0f;

    private bool wasAchievementCompletedHandlerAddedSuccesfully = false;

    private bool isDelayedStartDone = false;
	
    private bool showHqLevelUpSubMenu = false;
    private bool showLevelUpSubMenu = false;
    private bool showWarmasterSubMenu = false;
	private bool isOkButtonGrey;
    private bool hasWarMasterCornerBeenSet = false;
    private float lastBasicUiStateTimeStamp;

    private bool newDailyMissionsReceived = false;
    private float lastBackButtonClickTime = 0f;

    private bool isQuitDialogSetupDone = false;
    
    private bool iapShowStarted = false;
    private Transform iapShowrotateCircle;
    private bool bShowSpExit;

    private InGameGUIState oldState;

    public bool isPopupByEvent = false;

    /// <summary>
    /// System.Timers.Timer raises its Elapsed event on a thread-pool thread, not on Unity's main
    /// thread.
    /// </summary>
    private System.Timers.Timer NoActionTimer;
    private System.Timers.Timer IAPTimer;
    private System.Timers.Timer PayVerificationTimer;
    private bool isHandlerTimer;
    public bool chatMenuVisible = true;

    /// <summary>
    /// Returns the flag as stored; it is true until something changes it.
    /// </summary>
    public bool IsFinishWithMedalsVisible()
    {
        return finishWithMedalsVisible;
    }

    void Start()
    {
        // Needs an object tagged MainCamera: FindGameObjectWithTag returns null when none exists,
        // and the GetComponent call would then throw.
        worldCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        // The scale is cached only when the supply label is wired; with no label, the field keeps
        // its zero default.
        if(supplyLabel != null)
        {
            resourceLabelsOriginalScale = supplyLabel.transform.localScale;
        }
        // Callbacks are added on each Start call. PlayerAllianceInfoUpdated is registered for both
        // the alliance-data-received event and the alliance-changed event.
        ServerGUIBridge.AddListenerToPlayerAndAllianceInfoReceived(PlayerAndAllianceInfoReceived);
        ServerGUIBridge.AddListenerToWarStarted(WarStarted);
        ServerGUIBridge.AddListenerToWarEnded(WarEnded);
        ServerGUIBridge.AddListenerToPlayerAllianceDataReceived(PlayerAllianceInfoUpdated);
        ServerGUIBridge.AddListenerToPlayerAllianceChanged(PlayerAllianceInfoUpdated);

        ServerGUIBridge.AddListenerToDailyMissionsReceived(NewDailyMissionsReceived);

        // Every lookup below assumes this tagged panel and each named child exist. Transform.Find
        // returns null for a missing path, so the .gameObject or GetComponent access would throw.
        GameObject buildingSprites = GameObject.FindGameObjectWithTag("BuildingSpritesPanel");

        okCancelParent = buildingSprites.transform.Find("OkAndCancel").gameObject;
        showVideoParent = buildingSprites.transform.Find("ShowVideo").gameObject;
        timerCloneable = buildingSprites.transform.Find("TimerObject").gameObject;
        harvestButtonCloneable = buildingSprites.transform.Find("HarvestButton").gameObject;
        // The slash in these paths walks nested children: the "Label" child under
        // "HarvestAmountText".
        harvestAmountLabelCloneable = buildingSprites.transform.Find("HarvestAmountText/Label").GetComponent<UILabel>();
        barEnemiesCloneable = buildingSprites.transform.Find("HealthBarHolder/Bar_Enemies").gameObject;
        // The health bar templates are turned off at once, so the templates themselves never show
        // in the scene.
        barEnemiesCloneable.SetActive(false);
        barFriendliesCloneable = buildingSprites.transform.Find("HealthBarHolder/Bar_Friendlies").gameObject;
        barFriendliesCloneable.SetActive(false);
        buildingBubbleCloneable = buildingSprites.transform.Find("Building bubble").gameObject;
        buildingTextLabel = buildingSprites.transform.Find("BuildingTextParent/BuildingText").GetComponent<UILabel>();
        buildingLevelLabel = buildingSprites.transform.Find("BuildingTextParent/LevelText").GetComponent<UILabel>();

        // The world camera's rotation is cached, and the building text's parent is given that same
        // rotation so both share the camera's orientation.
        worldCamRotation = worldCam.transform.rotation;
        buildingTextLabel.transform.parent.rotation = worldCamRotation;
        
        // one time setup
        if (contextButtons != null && contextButtons.Length > 0 && contextButtons[0] != null)
        {
            // The guard above ensures the array is non-null, non-empty and has a first entry
            // before that button's "Sprite" child is read.
            contextMenuSpriteLocalPosition = contextButtons[0].transform.Find("Sprite").localPosition;
        }

        // When loadFromNet is false, the DelayedStart coroutine runs; otherwise a user info
        // request is sent through NetClient instead.
        if (!GVar.Instance.loadFromNet)
        {
            StartCoroutine(DelayedStart());
        }
        else
        {
            NetClient.SendRequestUserInfo();
        }

        // Init runs only when the popup reference is assigned in the Inspector.
        if (finishWithMedalsPopup != null)
        {
            finishWithMedalsPopup.Init();
        }

		// Android exit dialog

		Transform exitDialogTransform = vignette.transform.parent.parent.Find("Panel - Exit Confirmation");
		// The exit confirmation panel is searched two levels above the vignette; if it is not
		// found, androidExitDialog stays null.
		if (exitDialogTransform != null)
		{
			androidExitDialog = exitDialogTransform.gameObject;
            // The dialog starts hidden.
            androidExitDialog.SetActive(false);
		}

        // Google sign in dialog
        Transform googleSignInTransform = vignette.transform.parent.parent.Find("Sign In window");
        // The sign-in window is found the same way and stored as googleSignOutDialog, which also
        // starts hidden; a missing window leaves the field null.
        if (googleSignInTransform != null)
        {
            googleSignOutDialog = googleSignInTransform.gameObject;
            googleSignOutDialog.SetActive(false);
        }

        if (vignette != null)
        {
            // GUIHelper.AdjustVignette runs only when a vignette is assigned.
            GUIHelper.AdjustVignette(vignette);
        }

        if (looneyToonsParent != null)
        {
            // The "IAPblack" plane under this parent is switched off at startup, and only when
            // both the parent and the child exist.
            Transform blackPlane = looneyToonsParent.transform.Find("IAPblack");
            if (blackPlane != null)
            {
                blackPlane.gameObject.SetActive(false);
            }
        }
    }
}
