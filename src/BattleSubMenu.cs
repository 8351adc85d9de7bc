/*
 * Drives the battle HUD and the battle-end screen for one attack. PopulateSubMenu clones unit and
 * card slot templates under slotsParent, names them "BattleSlot n" and "CardSlot n", and fills
 * parallel per-slot lists (objects, tweens, amount labels, start amounts, hit timers, occupancy)
 * that are read by slot number minus one. Update polls the battle controller every frame. During
 * planning it runs the countdown and a tap-and-hold tutorial; while the battle runs it refreshes
 * damage, bullets, card timers, resource labels and slot animations; once the battle ends it
 * starts WaitToPopulateBattleEnd, which builds the result screen. Click handlers and public calls
 * from other controllers (SetDeployedIcon, MarkCardAsUsed, ShowTakingHitEffectInSlot) store the
 * selection in touchClicker and tween slots up or down. PopulateBattleEnd swaps the live slots for
 * static copies and drives its counters with InvokeRepeating until each reaches its final value.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

// Attached to SubMenuBattle
// Only populated when it's visible with NGUITools.SetActive

public class BattleSubMenu : SubMenuBase
{
	#region classes
	/// <summary>
	/// Holds the two local positions a unit slot moves between. AddBattleUnitSlot makes one per
	/// slot and appends it in call order, so slotInfos[k] belongs to the same slot as
	/// unitSlotsObjects[k].
	/// </summary>
	public class SlotInfo
	{
		/// <summary>
		/// Resting position raised by selectionTweenMovement on the y axis; MarkSlotSelected tweens
		/// to it.
		/// </summary>
		public Vector3 selectedPosition;
		/// <summary>
		/// Position the slot was placed at from unitSlotPositions; MarkSlotUnSelected and the death
		/// handling in Update tween back to it.
		/// </summary>
		public Vector3 unselectedPosition;
	}
	#endregion

	#region iTween movement
	/// <summary>
	/// Height in UI units that a selected slot rises. On phone-height UI roots 20 is scaled by
	/// phonePadHeightRatio and rounded up, so a ratio of 0.6 gives 12; otherwise it is 20.
	/// PopulateBattleEnd subtracts the same amount from the last selected slot, so both uses must
	/// read the same value.
	/// </summary>
	private int selectionTweenMovement {
		get {
			if (AspectRatioHelper.IsUIRootIphoneHeight())
				return Mathf.CeilToInt(20 * AspectRatioHelper.phonePadHeightRatio);
			else
				return 20;
		}
	}
	/// <summary>
	/// Distance that the war bullets and bonus sections shift left at battle end when a blueprint
	/// icon is also shown: 103 on phone-height UI roots, 230 otherwise.
	/// </summary>
	private int moveWarElementsToLeftAmount {
		get {
			if (AspectRatioHelper.IsUIRootIphoneHeight())
				return 103;
			else
                return 230;
		}
	}

	#endregion

    /// <summary>
    /// Filled by AddBattleUnitSlot in call order; MarkSlotSelected reads it at slot-1, so the call
    /// order in PopulateSubMenu has to follow slot numbering.
    /// </summary>
    private List<SlotInfo> slotInfos;

	/// <summary>
	/// Shows the planning countdown and then the battle countdown. Its parent is scaled for the
	/// last-seconds pulse.
	/// </summary>
	public UILabel topTimerLabel;
	/// <summary>
	/// Scale of the timer label's parent taken in Start, so every pulse and reset returns to it
	/// rather than compounding.
	/// </summary>
	private Vector3 topTimerLabelParentOriginalLocalScale;
	/// <summary>
	/// Seconds value seen on the previous timer update. 60 can never equal TimeSpan.Seconds (0 to
	/// 59), so after a reset the next tick always counts as a new second and pulses.
	/// </summary>
	private int topTimerLabelLastSeconds = 60;
	/// <summary>
	/// Set when the battle timer shows 0 seconds; afterwards UpdateBattleTimeLabel leaves the red
	/// color and scale alone instead of restoring white.
	/// </summary>
	private bool shouldStopTopTimerEndAnimation;
	/// <summary>
	/// Ensures the beep at zero plays once per countdown; cleared when the label first turns red.
	/// </summary>
	private bool isLastTopTimerAudioPlayed;
	/// <summary>
	/// Minute and second parts of the last TimeSpan handed to either timer method.
	/// </summary>
	private int topTimerLabelMinutes, topTimerLabelSeconds;
	
	/// <summary>
	/// Caption in front of the timer; its text switches between the start and end captions.
	/// </summary>
	public UILabel topTimerPreLabel;
	
	public GameObject topTimerClockSprite;
	
	/// <summary>
	/// Enemy header labels; OnEnemyLoaded fills them differently for single-player and online
	/// battles.
	/// </summary>
	public UILabel enemyNameLabel;
	public UILabel enemyAllianceLabel;
	public UILabel enemyLevelNumberLabel;
	public GameObject enemyLevelIcon;
	public GameObject enemyGeneralIcon;
	
	/// <summary>
	/// Deployment hint, hidden once the battle starts.
	/// </summary>
	public UILabel battleHintLabel;
	/// <summary>
	/// Shows the localized VICTORY or DEFEAT text on the result screen.
	/// </summary>
	public UILabel battleEndWindowLabel;

	/// <summary>
	/// Parent of every cloned unit and card slot. Later code finds slots under it by name, so the
	/// "BattleSlot n" and "CardSlot n" names must stay in this format.
	/// </summary>
	public GameObject slotsParent;
	
	// clonables
	public GameObject clonableBattleSlotItem;
	/// <summary>
	/// Template for a unit slot that is unlocked but has no ready units; clonableBattleSlotItem is
	/// used for a filled slot.
	/// </summary>
	public GameObject clonableBattleSlotEmptyItem;
	/// <summary>
	/// Template for a slot beyond the unlocked count, for the request slot when it has no ready
	/// units, and for empty places on the result screen.
	/// </summary>
	public GameObject clonableBattleSlotNullItem;
	
	/// <summary>
	/// Placeholders whose local positions place each unit slot, indexed by zero-based slot number.
	/// The y of element 0 is used as the resting height for every slot.
	/// </summary>
	public GameObject[] unitSlotPositions;

	// clonables
	public GameObject clonableCardSlotItem;
	/// <summary>
	/// Card counterparts of the unit slot templates: filled, unlocked-but-empty, and locked.
	/// </summary>
	public GameObject clonableCardSlotEmptyItem;
	public GameObject clonableCardSlotNullItem;
	
	/// <summary>
	/// Placeholder positions for the three card slots, indexed zero-based.
	/// </summary>
	public GameObject[] cardSlotPositions;
	
	// BATTLE SCREEN
	// coins and supply
	public UILabel coinLabel;
	/// <summary>
	/// Shows the storage limit text next to the coin amount.
	/// </summary>
	public UILabel coinMaxLabel;
	/// <summary>
	/// Parent of the three-part bar sprites that CurrencyUpdateAmount fills.
	/// </summary>
	public Transform coinSlider;
	
	public UILabel supplyLabel;
	/// <summary>
	/// Supply counterparts of the coin label, limit label and bar.
	/// </summary>
	public UILabel supplyMaxLabel;
	/// <summary>
	/// Parent of the supply bar's three sprites.
	/// </summary>
	public Transform supplySlider;
	
	/// <summary>
	/// Show what is still stealable from the enemy, not the player's own stock.
	/// </summary>
	public UILabel enemyCoinLabel;
	/// <summary>
	/// Updated from the supply total minus what the battle controller has already given the player.
	/// </summary>
	public UILabel enemySupplyLabel;
	
	// next enemy
	public GameObject nextEnemyButton;
	
	// battle end 
	public GameObject battleEndWindow;

	#region BattleEndWarAddition
	/// <summary>
	/// Result-screen block of alliance rows filled by UpdateBattleEndWarAllianceStats.
	/// </summary>
	public GameObject battleEndWarAddition;
	#endregion

    /// <summary>
    /// Preview of the rank the player gains on a full win or loses on a full defeat, filled in
    /// OnEnemyLoaded.
    /// </summary>
    public UILabel rankVictoryLabel;
    public UILabel rankDefeatLabel;

	/// <summary>
	/// Top-left panel with available loot and rank previews; hidden in war battles and partly
	/// hidden in single-player ones.
	/// </summary>
	public GameObject topLeftLootPart;

	/// <summary>
	/// Rank change, or war bullets earned in a war battle, shown on the result screen.
	/// </summary>
	public UILabel rankChangeLabel;
	/// <summary>
	/// Rolling loot counters on the result screen; both are blanked in war battles.
	/// </summary>
	public UILabel coinsStolenLabel;
	public UILabel suppliesStolenLabel;
	
	/// <summary>
	/// Shows total damage as a whole percent on the result screen; empty in war battles.
	/// </summary>
	public UILabel totalDamageLabel;
	public UILabel lootGainedLabel;
	
	// next target
	public UILabel nextTargetText;
	/// <summary>
	/// Parent of the next-target caption; hidden in single-player and revenge battles and when the
	/// battle starts.
	/// </summary>
	public GameObject nextTargetParent;
	
	// overall damage
	public UILabel overallDamageText;
	/// <summary>
	/// Live damage percent, redrawn by UpdateDamagePart.
	/// </summary>
	public UILabel overallDamageValue;
	public GameObject overallDamageParent;
	/// <summary>
	/// Bullet backgrounds; ShowOverallDamageSection and HideOverallDamageSection walk this array
	/// and visibleBullets with the same index, so visibleBullets needs at least as many entries.
	/// </summary>
	public GameObject[] bulletBgs;
	/// <summary>
	/// In-battle bullet icons, tinted by SetVisibleOverallDamageBulletsTo.
	/// </summary>
	public GameObject[] visibleBullets;
	
	// global stuff in battle
	public UILabel endBattleButtonLabel;
	
	// static bullets for battle end
	public GameObject[] fullBullets;
	/// <summary>
	/// Used instead of fullBullets when the battle was a war battle. SetAllBulletsToDisabled
	/// indexes it with fullBullets.Length, so it must be at least as long.
	/// </summary>
	public GameObject[] fullWarBullets;
	/// <summary>
	/// Seconds that a slot's hit flash stays on after each ShowTakingHitEffectInSlot call.
	/// </summary>
	private readonly float hitEffectShowTime = 1f;
	/// <summary>
	/// Total coins and supplies the enemy base can give up, read from the battle controller in
	/// OnEnemyLoaded and again in PopulateSubMenu.
	/// </summary>
	private int maxCoinsStealAmount, maxSuppliesStealAmount;

    /// <summary>
    /// Last given-to-player totals that were drawn, so the enemy labels are redrawn only on change.
    /// </summary>
    private int coinsGivenToPlayerTemp, suppliesGivenToPlayerTemp;
	
	#region war specific
	/// <summary>
	/// War-battle result labels; warSteelLabel rolls up like the loot counters.
	/// </summary>
	public UILabel warSteelLabel;
	public UILabel warBulletsLabel;
	#endregion
	
	// static black veil for battle end
	public GameObject blackVeilParent;
	
	/// <summary>
	/// Result pieces switched on by AnimateSlotsIn; only the set for the actual outcome is shown.
	/// </summary>
	public GameObject winSprite, winResultFrames;
	public GameObject winTopBar, winBottomBar;
	public GameObject loseSprite, loseResultFrames;
	public GameObject loseTopBar, loseBottomBar;
	/// <summary>
	/// Effects shown with the result; Init hides both.
	/// </summary>
	public GameObject battleEndEffectWin;
	public GameObject battleEndEffectLose;

    /// <summary>
    /// Picker filled with one clone of expressionClone per id when opened.
    /// </summary>
    public GameObject expressionDialog;
    /// <summary>
    /// Preview of the chosen expression on the result screen.
    /// </summary>
    public GameObject expressionShow;
    public GameObject expressionClone;
    /// <summary>
    /// Opens the picker; shown only through setExpressionShow at battle end.
    /// </summary>
    public GameObject btnExpression;
    /// <summary>
    /// Continue button; setExpressionShow places it next to the expression button or in the centre.
    /// </summary>
    public GameObject btnContinue;
    /// <summary>
    /// Expression id written to the battle log on continue. It starts at 257 and is replaced by an
    /// entry of Expression.expressionID when the player picks one; BattleEndOkClicked skips a value
    /// of 0.
    /// </summary>
    int m_selectExpression = 257;
	
	// extra stuff for the tween
	// for instance hitting a red blinking unit slot
	private GameObject previousSelectedSlot;
	/// <summary>
	/// Clone for each unit slot, in the order AddBattleUnitSlot was called.
	/// </summary>
	private List<GameObject> unitSlotsObjects;
	/// <summary>
	/// iTween running on each slot, or null. Update starts an idle tween only when this entry is
	/// null.
	/// </summary>
	private List<iTween> unitSlotsObjectsiTween;
	/// <summary>
	/// Amount label of each slot; null for empty and locked clones so that the index stays aligned.
	/// </summary>
	private List<UILabel> unitSlotsObjectsAmountUILabel;
	
	/// <summary>
	/// Declared for card slot objects.
	/// </summary>
	private List<GameObject> cardSlotsObjects;

	/// <summary>
	/// Unit count per slot when the battle began, used to rebuild the slots on the result screen.
	/// Values are cast to byte, so a count of 300 would be stored as 44.
	/// </summary>
	private List<byte> unitAmountsAtBattleStart;
	/// <summary>
	/// Card type per card slot at the start; MarkCardAsUsed and the result screen read it by
	/// zero-based slot.
	/// </summary>
	private List<BattleCardBase.CardType> cardTypesAtBattleStart;

	/// <summary>
	/// Count seen on the previous frame; a drop to zero greys the slot, and any change shakes its
	/// amount label.
	/// </summary>
	private List<int> previousUnitAmount;
	
	/// <summary>
	/// False for slots that were empty or locked at the start; Update skips those.
	/// </summary>
	private List<bool> wasOccupiedWhenBattleStarted;
	/// <summary>
	/// Seconds left in each slot's hit flash; negative means off.
	/// </summary>
	private List<float> hitEffectShowTimeLeft;
	/// <summary>
	/// Whether each slot's flash is currently on, so start and stop run once per change instead of
	/// every frame.
	/// </summary>
	private List<bool> isHitEffectShowing;
	
	/// <summary>
	/// One flag per card slot; MarkCardAsUsed returns false when the flag is already set.
	/// </summary>
	private List<bool> isCardUsed;
	
	/// <summary>
	/// Per-card countdown and total duration in seconds. Entries are pre-filled with -1 and only
	/// timers above zero are counted down.
	/// </summary>
	private List<float> cardEffectTimers, cardEffectDurations;
	
	/// <summary>
	/// Three time-bar foreground sprites per card, found when the card is used.
	/// </summary>
	private List<UISprite[]> cardEffectUiSprites;
	
	/// <summary>
	/// Update returns at once until PopulateSubMenu sets this, because the per-slot lists are still
	/// empty before then.
	/// </summary>
	private bool isPopulated; // populate can be called before instantiate is done 

	/// <summary>
	/// Scale of the unit slot template read in Init. The idle pulse shrinks slots to 95% of it, and
	/// StopUnitSlotMoveEffects restores it.
	/// </summary>
	private Vector3 battleUnitSlotLocalScale;
	
	//when battle end didn't wait war battle get slow
	public bool isBattleEndPopulated = false;

	#region battle end extra stuff
	/// <summary>
	/// Number of result-screen bullets revealed so far.
	/// </summary>
	int bulletCounter = 0;
	
	// 1.0 / x = time in seconds for hundred percent progress 
	readonly float bulletsDelayInBattleEnd = 0.8f;
	/// <summary>
	/// Seconds between UpdateBullets ticks.
	/// </summary>
	readonly float bulletsRateInBattleEnd = 0.375f;
	/// <summary>
	/// Computed in PopulateBattleEnd as the time the last bullet appears, plus 0.25 s on a win.
	/// </summary>
	float delayToShowRankChangeLabel;

	/// <summary>
	/// Seconds between the roll ticks that count loot labels up.
	/// </summary>
	float coinsAndSuppliesRateInBattleEnd = 0.04f;
	/// <summary>
	/// Fraction between 0 and 1 of the final coin total currently shown.
	/// </summary>
	float coinsPercentageInLabelNumbers;
	/// <summary>
	/// Shared by RollSuppliesLabelNumbers and RollWarSuppliesLabelNumbers; only one of them is
	/// started for a given result.
	/// </summary>
	float suppliesPercentageInLabelNumbers;
	/// <summary>
	/// Amount added to each fraction per roll tick, derived in PopulateBattleEnd.
	/// </summary>
	float coinsAndSuppliesPercentageAddInBattleEnd;
	#endregion
	/// <summary>
	/// Set by the first scene-change click so later clicks return early.
	/// </summary>
	private bool isSceneChangeStarted;
	/// <summary>
	/// Lets EndBattleButtonHelper act only once.
	/// </summary>
	private bool isBattleEndClicked;
	
    /// <summary>
    /// These start at -1 so the first Update sees a difference from any non-negative amount and
    /// draws the labels.
    /// </summary>
    private int playerCoinsTemp = -1;
    private int playerSuppliesTemp = -1;
    private int maxCoinsEnemyTemp = -1;
    private int maxSuppliesEnemyTemp = -1;

	/// <summary>
	/// The first flag makes DoBattleStartedActions run on one frame only; the second tells
	/// OnDestroy to remove the war info listener.
	/// </summary>
	private bool areBattleStartedActionsDone, wasWarInfoServerListernerAdded;

	/// <summary>
	/// Set by WarInfoGet and cleared by Update after the alliance rows are rebuilt there.
	/// </summary>
	private bool doWarGetUpdate;

	#region battle during battle stuff
	/// <summary>
	/// Both start at -1 so the first check during the battle always redraws.
	/// </summary>
	private int bulletCounterDuringBattle = -1;
	private float lastDamagePercent = -1f;
	#endregion

	/// <summary>
	/// Set once OnEnemyLoaded has filled the enemy labels and loot totals.
	/// </summary>
	private bool enemyLoaded;
	
	/// <summary>
	/// Set by SetDeployedIcon. Before any deploy, waiting slots pulse in scale; after it, slots
	/// whose leader idles bob up and down.
	/// </summary>
	private bool isAnyUnitDeployed;

	
	// board slots should exist at wake or start
	void Start()
	{
		// Lists are created here, before PopulateSubMenu appends to them; Update does not touch
		// them until isPopulated is set.
		unitSlotsObjects = new List<GameObject>();
		unitSlotsObjectsiTween = new List<iTween>();
		unitSlotsObjectsAmountUILabel = new List<UILabel>();
		unitAmountsAtBattleStart = new List<byte>();
		// Prepares touchClicker's list of unit types per slot; AddBattleUnitSlot appends to it,
		// and the result screen reads it by index.
		ControllerHelper.touchClicker.NewUnitTypesAtBattleStart();
	
		cardTypesAtBattleStart = new List<BattleCardBase.CardType>();

		previousUnitAmount = new List<int>();
	
		// do not place this var to Instantiate or Awake
		// because battle controller may not have setted itself to GVar at that point
		wasOccupiedWhenBattleStarted = new List<bool>();
		hitEffectShowTimeLeft = new List<float>();
		isHitEffectShowing = new List<bool>();
		isCardUsed = new List<bool>();
		// The card lists start with three entries because MarkCardAsUsed writes by index instead
		// of appending.
		cardEffectTimers = new List<float>() { -1f, -1f, -1f };
		cardEffectDurations = new List<float>() { -1f, -1f, -1f };
		cardEffectUiSprites = new List<UISprite[]>() { null, null, null };

		slotInfos = new List<SlotInfo>();

		// The original parent scale is kept so each timer pulse can return to it.
		if(topTimerLabel != null && topTimerLabel.transform.parent != null)
	        topTimerLabelParentOriginalLocalScale = topTimerLabel.transform.parent.localScale;

		// Closes the expression picker if it is open; nothing happens when it is already hidden.
		ShowExpression(false);
	}

	/// <summary>
	/// Runs the base setup, then, only when targetParent is set, localizes labels, records the slot
	/// scale and hides the bullets, damage section and end effects until they are needed.
	/// </summary>
	public override void Init()
	{
		base.Init();
		if(targetParent != null)
		{
			// dont forget to add 'white vs black veils'
			LocalizeNeededElements();
			 
			
			// Read from the template before any clone exists, so it is the unanimated scale.
			battleUnitSlotLocalScale = clonableBattleSlotItem.transform.localScale;
			
			SetAllBulletsToDisabled();
			HideOverallDamageSection();

			
			GUIHelper.ChangeToAsianFontIfNeeded(endBattleButtonLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
			// The button reads as an abort during planning; Update renames it once a battle end
			// time is known.
			endBattleButtonLabel.text = TextManager.GetText("ABORT_ATTACK");
			
			if(battleEndEffectWin != null)
				battleEndEffectWin.SetActive(false);

			if(battleEndEffectLose != null)
				battleEndEffectLose.SetActive(false);

			// During the started tutorial the button's parent is hidden, so the player cannot
			// leave the battle.
			if(GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started)
			{
				endBattleButtonLabel.transform.parent.gameObject.SetActive(false);
			}

            // Kept hidden here; setExpressionShow turns it on on the result screen.
            btnExpression.SetActive(false);
		}
	}

    /// <summary>
    /// Fills the enemy header, the loot totals, the rank previews and the attack boost badge once
    /// enemy data is ready. It can run before or after PopulateSubMenu, and both read the loot
    /// totals.
    /// </summary>
    public void OnEnemyLoaded()
    {
        #region set enemy name and alliance
		// Single-player battles show campaign and mission names instead of a player. The mission
		// index is zero-based, so level 0 shows "MISSION 1".
		if(GVar.Instance.singlePlayerBattle)
		{
			enemyNameLabel.text = LocalizationHelper.GetShortCampaignName(GVar.Instance.currentSinglePlayerCampaign);
			enemyAllianceLabel.text = TextManager.GetText("MISSION")+" "+(GVar.Instance.currentSinglePlayerLevel + 1);
			
			enemyLevelNumberLabel.text = string.Empty;
			enemyLevelIcon.SetActive(false);
		}
		else
		{
			enemyNameLabel.text = GVar.Instance.enemyUser.name;
			enemyAllianceLabel.text = GVar.Instance.enemyUser.allianceName;
			
			// When server info is present, its alliance name replaces the one from enemyUser, and
			// a war master's name gets an NGUI colour tag in front.
			if(ServerGUIBridge.enemyOrVisitPlayerInfo != null)
			{
				if(ServerGUIBridge.enemyOrVisitPlayerInfo.isWarMaster)
				{
					enemyNameLabel.text = ColorHelper.ColorToNguiHex(ColorHelper.warMasterForBlackBGColor)+ServerGUIBridge.enemyOrVisitPlayerInfo.name;
				}
				enemyAllianceLabel.text = ServerGUIBridge.enemyOrVisitPlayerInfo.allianceName;
			}
			enemyLevelNumberLabel.text = GVar.Instance.enemyUser.level.ToString();
			enemyGeneralIcon.SetActive(false);
		}
		
		// These totals are the denominators for the enemy coin and supply labels that Update
		// redraws.
		maxCoinsStealAmount = GVar.Instance.battleController.GetTotalPossibleCoinsAmount();
		maxSuppliesStealAmount = GVar.Instance.battleController.GetTotalPossibleSuppliesAmount();

		// Shows the rank difference after a full win against the player's current rank; for
		// example, a current rank of 1000 with a predicted 1012 shows "+12".
		rankVictoryLabel.text = "+" + (EloRanking.GetAttackerRankAfterMaxWin(GVar.Instance.user.battleRank, GVar.Instance.enemyUser.battleRank) - GVar.Instance.user.battleRank);
		// No "+" is added here, so a negative difference keeps its own minus sign.
		rankDefeatLabel.text = (EloRanking.GetAttackerRankAfterMaxLose(GVar.Instance.user.battleRank, GVar.Instance.enemyUser.battleRank) - GVar.Instance.user.battleRank).ToString();

		// War battles hide the whole loot panel; single-player battles hide only the rank rows,
		// keeping the loot amounts.
		if (GVar.Instance.warBattle)
			topLeftLootPart.SetActive(false);
		else if (GVar.Instance.singlePlayerBattle)
		{
			topLeftLootPart.transform.Find("Label - Defeat").gameObject.SetActive(false);
			topLeftLootPart.transform.Find("Label - DefeatRank").gameObject.SetActive(false);
			topLeftLootPart.transform.Find("Label - Victory").gameObject.SetActive(false);
			topLeftLootPart.transform.Find("Label - VictoryRank").gameObject.SetActive(false);

			topLeftLootPart.transform.Find("Label - Victory").gameObject.SetActive(false);
			topLeftLootPart.transform.Find("Sprite - Rank victory").gameObject.SetActive(false);
			topLeftLootPart.transform.Find("Sprite - Rank defeat").gameObject.SetActive(false);
		}


		// Show boosts
		Transform millButBoostTr = targetParent.transform.Find("TopLeft/AttackBoost");
		if (millButBoostTr != null)
		{
			if(GVar.Instance.user.IsBlueprintBoostActive(BlueprintBonusType.AttackBoost, GVar.Instance.timestamp))
			{
				millButBoostTr.gameObject.SetActive(true);
				int boostValue = GVar.Instance.blueprintBonusProperties[BlueprintBonusType.AttackBoost].GetIncreaseValue(
					 GVar.Instance.user.GetBlueprintBoostData(BlueprintBonusType.AttackBoost).currentLevel);
				Transform millButBoostValueTr = millButBoostTr.Find("Label - Value");
				UILabel millBoostValueLbl = millButBoostValueTr.GetComponent<UILabel>();
				millBoostValueLbl.text = "+" + boostValue + "%";
			}
			else
			{
				millButBoostTr.gameObject.SetActive(false);
			}
		}

		#endregion
		// Marks that enemy data has been applied.
		enemyLoaded = true;
	}

	/// <summary>
	/// Runs only after PopulateSubMenu. War info is processed here when flagged, state-specific
	/// work runs next, and once the battle has ended the resource and slot updates below are
	/// skipped.
	/// </summary>
	void Update()
	{
		// this was for finding better places for populate end (sprite & slot resize etc.)
		if(!isPopulated)
			return;

		// The server event only raises the flag, so the UI rows are rebuilt here during Update.
		if(doWarGetUpdate)
		{
			UpdateBattleEndWarAllianceStats();
			doWarGetUpdate = false;
		}

		#region state handling
		switch(GVar.Instance.battleController.currentBattleState)
		{
		case BattleController.BattleState.Planning:

			// The planning timer runs only when a thinking time is set (not MinValue) and still in
			// the future.
			DateTime ts = GVar.Instance.battleController.GetPreBattleThinkingTime();
			if(ts != DateTime.MinValue && ts > GVar.Instance.timestamp)
				UpdatePreBattleTimeLabel(ts - GVar.Instance.timestamp);

			// tutorial stuff
			// if always have troops then don't risk showing
			int highestUnlockedMissionIndex = GVar.Instance.user.singlePlayerCampaigns[GVar.Instance.currentSinglePlayerCampaign].FindHighestUnlockedMission();
			// The tap-and-hold tutorial runs only in an enemy-HQ single-player battle, once at
			// least one mission beyond the first is unlocked, and only until it is marked shown.
			if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq
			    && GVar.Instance.singlePlayerBattle
				&& !GVar.Instance.user.tutorial.isTapAndHoldShowed 
				 && highestUnlockedMissionIndex > 0 
			    && GVar.Instance.user.tutorial.tapAndHoldTutorial < 5)
	            {
	                // Each case waits for its condition and then advances by one step: 0 waits for
	                // two deployed slots and shows the selection-ring tip; 1 waits for a mouse
	                // release; 2 shows the hand until the multi-select step reports done; 3 hides
	                // the hand, marks the tutorial shown and reports it.
	                switch (GVar.Instance.user.tutorial.tapAndHoldTutorial)
	                {
	                case 0:
	                    // Counts deployed slots in the player base; two or more are needed before
	                    // a multi-select can be shown.
	                    int unitSlotCounter = 0;
	                    foreach (Base.UnitSlot unitSlot in GVar.Instance.playerBase.unitSlots)
	                    {
	                        if (unitSlot.isDeployed)
	                        {
	                            unitSlotCounter++;
	                        }
	                    }
	                    if (unitSlotCounter >= 2)
	                    {
	                        ControllerHelper.inGameGUIController.tutorialSubMenu.ShowAdditionalIngameTip(AdditionalInGameTip.SelectionRing, false, 0.5f);
	                        GVar.Instance.user.tutorial.tapAndHoldTutorial++;
	                    }
	                    break;
	                case 1:
	                    if (Input.GetMouseButtonUp(0))
	                    {
	                        GVar.Instance.user.tutorial.tapAndHoldTutorial++;
	                        ControllerHelper.inGameGUIController.tutorialSubMenu.multiSelectionDone = false;
	                        ControllerHelper.inGameGUIController.tutorialSubMenu.tutorialBlackVeil.SetActive(false);
	                    }
	                    break;
	                case 2:
	                    if (GVar.Instance.user.tutorial.tapAndHoldTutorial == 2 && !ControllerHelper.inGameGUIController.tutorialSubMenu.additionalinfoPopupVisible)
	                    {
	                        ControllerHelper.inGameGUIController.tutorialSubMenu.ShowHand();
	                        if (ControllerHelper.inGameGUIController.tutorialSubMenu.ShowMultiSelectTutorialUpdate())
	                        {
	                            GVar.Instance.user.tutorial.tapAndHoldTutorial++;
	                        }
	                    }
	                    break;
	                case 3:
	                    ControllerHelper.inGameGUIController.tutorialSubMenu.HideHand();
	                    GVar.Instance.user.tutorial.isTapAndHoldShowed = true;
	
	                    GVar.Instance.user.tutorial.tapAndHoldTutorial++;
	                    if (GVar.Instance.loadFromNet)
	                    {
	                        Debug.Log("Send TapAndHoldTutorialFinished");
	                        // Sends the new step value, which is 4 after the increment above.
	                        NetClient.SendCommand("TapAndHoldTutorialFinished", GVar.Instance.user.tutorial.tapAndHoldTutorial);
	                    }
	                    break;
	                }
	           }

			break;
		case BattleController.BattleState.Started:
			
			// The flag is set before DoBattleStartedActions runs, so it happens on the first
			// Started frame only.
			if(!areBattleStartedActionsDone)
			{
				areBattleStartedActionsDone = true;
				DoBattleStartedActions();
			}
			
			UpdateDamagePart();
			UpdateBulletsInBattle();
			// Used cards count down. The bar shows remaining over total; for example, a 30 s card
			// after 12 s shows 18/30 = 0.6.
			for(int i=0; i<cardEffectTimers.Count; i++)
			{
				if(cardEffectTimers[i] > 0f)
				{
					cardEffectTimers[i]-= Time.deltaTime;
					GUIHelper.SetValueForThreePartVerticalBar(cardEffectUiSprites[i], cardEffectTimers[i] / cardEffectDurations[i]);
				}
			}
			
			// Once an end time exists, the timer shows it and the abort button is relabelled as
			// end battle.
			DateTime temp = GVar.Instance.battleController.GetBattleEndTime();
			if(temp != DateTime.MinValue)
			{
				if(temp > GVar.Instance.timestamp)
					UpdateBattleTimeLabel(temp - GVar.Instance.timestamp);
	
				GUIHelper.ChangeToAsianFontIfNeeded(endBattleButtonLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
				endBattleButtonLabel.text = TextManager.GetText("BUTTON_END_BATTLE");
			}
			
			break;
		case BattleController.BattleState.Ended:
			
			if(!isBattleEndPopulated)
			{
				UpdateDamagePart(); // because buildings clonable exists until battle end and battleEnded causes weird bullet effect for a moment (let's not rely on death events here) 
				UpdateBulletsInBattle(); // because it ends if battleEnded causes weird bullet effect for a moment (let's not rely on death events here) 
				// StartCoroutine runs the body up to its first yield at once, and that part sets
				// isBattleEndPopulated. This branch therefore starts the coroutine only once.
				StartCoroutine(WaitToPopulateBattleEnd(GVar.Instance.battleEndDelay));
			}
			break;
		}
		#endregion
		
		
		// this stays in both states
		if(GVar.Instance.battleController.currentBattleState == BattleController.BattleState.Ended)
			return;


		#region supply and coin updates
		// Labels are redrawn only when the player's amount changes from the last drawn value.
		if(playerCoinsTemp != GVar.Instance.user.coins)
		{
			playerCoinsTemp = GVar.Instance.user.coins;
			UpdateCoins(GVar.Instance.user.coins, GVar.Instance.playerBase.maxCoinsStorage);
		}
		
		if(playerSuppliesTemp != GVar.Instance.user.supplies)
		{
			playerSuppliesTemp = GVar.Instance.user.supplies;
			UpdateSupply(GVar.Instance.user.supplies, GVar.Instance.playerBase.maxSupplyStorage);
		}
		
		// The enemy label shows what is left to steal; for example, a 5000 maximum with 1200 given
		// shows 4200. It is also redrawn when the maximum itself changes.
		if(coinsGivenToPlayerTemp != GVar.Instance.battleController.coinsGivenToPlayerPlusOverflow || maxCoinsEnemyTemp != maxCoinsStealAmount)
        {
			coinsGivenToPlayerTemp = GVar.Instance.battleController.coinsGivenToPlayerPlusOverflow;
			maxCoinsEnemyTemp = maxCoinsStealAmount;
			UpdateEnemyCoins(maxCoinsStealAmount - GVar.Instance.battleController.coinsGivenToPlayerPlusOverflow, maxCoinsStealAmount);
		}
		
		if(suppliesGivenToPlayerTemp != GVar.Instance.battleController.suppliesGivenToPlayerPlusOverflow || maxSuppliesEnemyTemp != maxSuppliesStealAmount)
		{
			suppliesGivenToPlayerTemp = GVar.Instance.battleController.suppliesGivenToPlayerPlusOverflow;
            maxSuppliesEnemyTemp = maxSuppliesStealAmount;
			UpdateEnemySupply(maxSuppliesStealAmount - GVar.Instance.battleController.suppliesGivenToPlayerPlusOverflow, maxSuppliesStealAmount);
		}
		#endregion

        #region slot animations
		// Advanced on every path through the loop, so it always equals i. It is used as the
		// zero-based slot index for the state lists and plus one as the slot number.
		int unitSlotIndexSlotNumber = 0;
		for(int i=0; i<unitSlotsObjects.Count; i++)
		{
			// Slots that were empty at the start have no unit to animate or count.
			if(!wasOccupiedWhenBattleStarted[unitSlotIndexSlotNumber])
			{
				unitSlotIndexSlotNumber++;
				// we dont want to go the forward logic if was not occupied slot
				continue;
			}

			// In multi-select or double-click mode, selected slots are left as they are and only
			// the others get idle animations.
			if(ControllerHelper.touchClicker.IsUnitSelectedByMultiSelecting() ||
			   ControllerHelper.touchClicker.IsUnitSlotSelectedByDoubleClick())
			{
				bool isMultiSelected = false;
				if(ControllerHelper.touchClicker.IsUnitSelectedByMultiSelecting())
				{
					// touchClicker stores one-based slot numbers, hence the comparison with index
					// plus one.
					for(int j=0; j<ControllerHelper.touchClicker.GetCurrentUnitSlotNumbers().Length; j++)
					{
						if(ControllerHelper.touchClicker.GetCurrentUnitSlotNumbers()[j] == (unitSlotIndexSlotNumber + 1))
						{
							isMultiSelected = true;
							break;
						}
					}
				}
				else if(ControllerHelper.touchClicker.IsUnitSlotSelectedByDoubleClick())
				{
					// After a double click, every slot holding the same unit type as the clicked
					// slot had at the start counts as selected.
					int[] unitSlotNumbersWithThisCorrectUnit = GVar.Instance.playerBase.GetUnitSlotsWithUnitType(
						ControllerHelper.touchClicker.GetUnitTypeAtBattleStart(ControllerHelper.touchClicker.GetCurrentUnitSlotNumber()));
					for(int j=0; j<unitSlotNumbersWithThisCorrectUnit.Length; j++)
					{
						if(unitSlotNumbersWithThisCorrectUnit[j] == (unitSlotIndexSlotNumber + 1))
						{
							isMultiSelected = true;
							break;
						}
					}
				}
				
				if(!isMultiSelected)
				{
					// lets determine if idling animation is needed
					if (!isAnyUnitDeployed)
					{
						if(unitSlotsObjectsiTween[i] == null)
						{
							iTween.ScaleTo(unitSlotsObjects[i], iTween.Hash("scale", 0.95f * battleUnitSlotLocalScale, "time", 0.75f,
					                                               "loopType", iTween.LoopType.pingPong, "easeType", "easeInOutQuad"));
							// The stored component marks that a tween runs, so the next frames do
							// not start another.
							unitSlotsObjectsiTween[i] = unitSlotsObjects[i].GetComponent<iTween>();
						}
					}
					else if(GVar.Instance.GetPlayerBase().IsUnitSlotDeployed(unitSlotIndexSlotNumber + 1) && 
						       GVar.Instance.playerBase.UnitAmountInSlot(unitSlotIndexSlotNumber + 1) > 0 && 
						       ControllerHelper.peopleController.IsLeaderIdlingDuringBattle(unitSlotIndexSlotNumber + 1))
					{
						if(unitSlotsObjectsiTween[i] == null)
						{
							// move it to it's upper position
							Vector3 upDisplacement = new Vector3(0f, 60f, 0f);
							if(AspectRatioHelper.IsUIRootIphoneHeight())
								upDisplacement *= AspectRatioHelper.phonePadHeightRatio;
							iTween.MoveTo(unitSlotsObjects[i], iTween.Hash("position", unitSlotsObjects[i].transform.localPosition + upDisplacement, "time", 1f,
							                                             "loopType", iTween.LoopType.pingPong, "islocal", true, "easeType", "easeInOutQuad"));
							unitSlotsObjectsiTween[i] = unitSlotsObjects[i].GetComponent<iTween>();
						}
					}
					else if(unitSlotsObjectsiTween[i] != null)
						StopUnitSlotMoveEffects(unitSlotsObjects[i]);
				}
			}
			else if(ControllerHelper.touchClicker.GetCurrentUnitSlotNumber() != unitSlotIndexSlotNumber + 1)
			{
				// lets determine if idling animation is needed
				if (!isAnyUnitDeployed)
				{
					if(unitSlotsObjectsiTween[i] == null)
					{
						iTween.ScaleTo(unitSlotsObjects[i], iTween.Hash("scale", 0.95f * battleUnitSlotLocalScale, "time", 0.75f,
				                                               "loopType", iTween.LoopType.pingPong, "easeType", "easeInOutQuad"));
						unitSlotsObjectsiTween[i] = unitSlotsObjects[i].GetComponent<iTween>();
					}
				}
				else if(GVar.Instance.GetPlayerBase().IsUnitSlotDeployed(unitSlotIndexSlotNumber + 1) && 
					       GVar.Instance.playerBase.UnitAmountInSlot(unitSlotIndexSlotNumber + 1) > 0 && 
					       ControllerHelper.peopleController.IsLeaderIdlingDuringBattle(unitSlotIndexSlotNumber + 1))
				{
					if(unitSlotsObjectsiTween[i] == null)
					{
						// move it to it's upper position
						Vector3 upDisplacement = new Vector3(0f, 60f, 0f);
						if(AspectRatioHelper.IsUIRootIphoneHeight())
							upDisplacement *= AspectRatioHelper.phonePadHeightRatio;
						iTween.MoveTo(unitSlotsObjects[i], iTween.Hash("position", unitSlotsObjects[i].transform.localPosition + upDisplacement, "time", 1f,
						                                             "loopType", iTween.LoopType.pingPong, "islocal", true, "easeType", "easeInOutQuad"));
						unitSlotsObjectsiTween[i] = unitSlotsObjects[i].GetComponent<iTween>();
					}
				}
				else if(unitSlotsObjectsiTween[i] != null)
					StopUnitSlotMoveEffects(unitSlotsObjects[i]);
			}
			
			// Live count from the player base; the result screen uses the start count instead.
			int tempAmount = GVar.Instance.playerBase.UnitAmountInSlot(unitSlotIndexSlotNumber + 1);
			
			#region checks if dead
			// something is checking if != when removing
			if(tempAmount < 1 && previousUnitAmount[unitSlotIndexSlotNumber] > tempAmount)
			{
				unitSlotsObjects[i].transform.FindChild("Sprite").GetComponent<UISprite>().color = Color.gray;
				unitSlotsObjects[i].transform.FindChild("Sprite (HD_small_unit_amount)").GetComponent<UISprite>().color = Color.gray;
				unitSlotsObjectsAmountUILabel[i].text = "0";
				unitSlotsObjectsAmountUILabel[i].color = Color.gray;
				
				UIButton slotButton = unitSlotsObjects[i].transform.FindChild("Button").GetComponent<UIButton>();
				slotButton.isEnabled = false;
				
				// if unit selection was carried out with this, deselect this and deselect carried on
				if(unitSlotsObjects[i].transform.FindChild("SelectionArrow").GetComponent<UISprite>().enabled)
				{
					// The death lowering uses the slot's own unselected position from slotInfos.
					TweenPosition.Begin(unitSlotsObjects[i], 0.2f, slotInfos[unitSlotIndexSlotNumber].unselectedPosition);
					unitSlotsObjects[i].transform.FindChild("SelectionArrow").GetComponent<UISprite>().enabled = false;
				}
				
				unitSlotsObjects[i].transform.FindChild("SelectedParent").gameObject.SetActive(false);
			}
			else
				unitSlotsObjectsAmountUILabel[i].text = tempAmount.ToString();
			#endregion
			
			#region hitting effect first update
			// ShowTakingHitEffectInSlot sets the timer to hitEffectShowTime; it counts down here,
			// and the flash is started and stopped only when the on/off state changes.
			if(hitEffectShowTimeLeft[unitSlotIndexSlotNumber] < 0f)
			{
				// we need to turn alpha off once
				if(isHitEffectShowing[unitSlotIndexSlotNumber])
				{
					isHitEffectShowing[unitSlotIndexSlotNumber] = false;
					StopTakingHitEffect(unitSlotsObjects[i]);
				}
			}
			else
			{
				hitEffectShowTimeLeft[unitSlotIndexSlotNumber]-= Time.deltaTime;
	
				// we need to turn alpha on once
				if(!isHitEffectShowing[unitSlotIndexSlotNumber])
				{
					isHitEffectShowing[unitSlotIndexSlotNumber] = true;
					StartTakingHitEffect(unitSlotsObjects[i]);
				}
			}
			#endregion
	    
			// do this only once
			if(previousUnitAmount[unitSlotIndexSlotNumber] != tempAmount)
			{
				Transform tempAmountLabel = unitSlotsObjects[i].transform.FindChild("Amount");
				if(tempAmountLabel.GetComponent<iTween>() == null)
					iTween.ShakePosition(tempAmountLabel.gameObject, iTween.Hash("amount", new Vector3(15f, 0f, 0f), "time", 1.15f, "islocal", true));
				previousUnitAmount[unitSlotIndexSlotNumber] = tempAmount;
			}
			
			unitSlotIndexSlotNumber++;
		}
		#endregion
	}
	
	/// <summary>
	/// Marks the end as populated before waiting, tells the building controller to end the battle,
	/// waits the configured delay and then builds the result screen.
	/// </summary>
	private IEnumerator WaitToPopulateBattleEnd(float seconds)
	{	
		isBattleEndPopulated = true;
		
		// when battle ends there will no longer be building controller to show whites and blacks
		if(ControllerHelper.buildingController != null)
			ControllerHelper.buildingController.EndBattle();
		yield return new WaitForSeconds(seconds);
		
		// didnt understand why this is here
		if(GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started)
			yield return null;
		
		// A tutorial whose step value is below 64 is sent back to Attack9_2 before the result
		// screen is built.
		if((int)GVar.Instance.user.tutorial.currentStep < 64)
			GVar.Instance.user.tutorial.JumpBackToStep(TutorialStep.Attack9_2);
		
		PopulateBattleEnd();
	}
	
	#region populate
	/// <summary>
	/// Sets isPopulated, hides the result window instantly, prepares the next-enemy button, then
	/// builds eight unit slots and three card slots from the player base.
	/// </summary>
	protected override void PopulateSubMenu()
	{
		isPopulated = true;
		
		// gon try to get animations from here when battle end
		battleEndWindow.GetComponent<UIFrameAnimator>().DoFastHide();

		// update text ( important for language change )
		nextEnemyButton.transform.Find("Label - Next target").GetComponent<UILabel>().text = 
			GVar.Instance.GetPriceOfFindNextEnemy() + StringHelper.coinsTag;
		// and if not enough disable button
		if(!GVar.Instance.user.CanAfford(new GameResource(GVar.Instance.GetPriceOfFindNextEnemy(),GameResource.ResourceType.Coins)))
		{
			UIButton temp = nextEnemyButton.GetComponent<UIButton>();
			temp.isEnabled = false;
			nextEnemyButton.transform.Find("Background").GetComponent<UISprite>().atlas =
				ControllerHelper.atlasHandler.GetGreyScaledAtlasWithNormal(nextEnemyButton.transform.Find("Background").GetComponent<UISprite>().atlas);
			nextEnemyButton.transform.Find("Label - Next target").GetComponent<UILabel>().text = 
				GVar.Instance.GetPriceOfFindNextEnemy() + StringHelper.coinsTagGrey;
		}
		
		// Single-player battles have no next enemy, timer or next-target row; revenge battles keep
		// the timer but drop the other two.
		if(GVar.Instance.singlePlayerBattle)
		{
			nextEnemyButton.SetActive(false);
			topTimerLabel.gameObject.SetActive(false);
			topTimerClockSprite.gameObject.SetActive(false);
			HideNextTargetSection();
		}
		else if(GVar.Instance.revengeBattle)
		{
			HideNextTargetSection();
			nextEnemyButton.SetActive(false);
		}
		else
			nextEnemyButton.SetActive(true);
		
		
		enemyNameLabel.text = GVar.Instance.enemyUser.name;
		
		maxCoinsStealAmount = GVar.Instance.battleController.GetTotalPossibleCoinsAmount();
		maxSuppliesStealAmount = GVar.Instance.battleController.GetTotalPossibleSuppliesAmount();
		
		#region unit slots
		// lets make it visible so we can instantiate
		clonableBattleSlotItem.SetActive(true);
		clonableBattleSlotEmptyItem.SetActive(true);
		clonableBattleSlotNullItem.SetActive(true);
		
		// Slots 1 to 7 come first, followed by the request slot, and the list order must match
		// this because later code reads the lists at slot-1.
		for(int i=0; i<7; i++)
		{
			int tempCurrentAmount = GVar.Instance.playerBase.UnitAmountInSlot(i+1);
			bool isTrainingCompleted = GVar.Instance.playerBase.GetIsTrainingCompletedOfSlot(i+1);
			
			AddBattleUnitSlot(i, tempCurrentAmount, isTrainingCompleted);
		}

		int tempRequestAmount = GVar.Instance.playerBase.UnitAmountInSlot(GVar.Instance.playerBase.GetRequestSlotNumber());
		
		// The request slot shows its units only once the request has been received; otherwise it
		// is added with 0 units, which selects a back-slot template.
		if (GVar.Instance.playerBase.requestUnitSlot.currentState == Base.RequestUnitSlot.RequestState.RequestReceived)
			AddBattleUnitSlot(GVar.Instance.playerBase.GetRequestSlotNumber()-1, tempRequestAmount, true);
		else
			AddBattleUnitSlot(GVar.Instance.playerBase.GetRequestSlotNumber()-1, 0, false);

		clonableBattleSlotItem.SetActive(false);
		clonableBattleSlotEmptyItem.SetActive(false);
		clonableBattleSlotNullItem.SetActive(false);
		#endregion
		
		#region card slots
		clonableCardSlotItem.SetActive(true);
		clonableCardSlotEmptyItem.SetActive(true);
		clonableCardSlotNullItem.SetActive(true);
		
		// Each card slot is filled when its card exists and is completed, empty when within the
		// unlocked count, and locked otherwise. Every slot appends a used flag and its start type.
		for(int i=0; i<3; i++)
		{
			GameObject go = null;

			// first decide if card slot is ready to use
			bool isCardCompleted = GVar.Instance.playerBase.IsBattleCardOfSlotCompleted(i+1);
			if(GVar.Instance.playerBase.GetBattleCardTypeInSlot(i+1) != BattleCardBase.CardType.NONE && isCardCompleted)
			{
				go = NGUITools.AddChild(clonableCardSlotItem.transform.parent.gameObject, clonableCardSlotItem);
				UpdateSpriteOfCard(go.transform.Find("Button"), GVar.Instance.playerBase.GetBattleCardTypeInSlot(i+1));
			}
			// if it's not completed but max battle card slots allows then show empity card slot
			else if(i < GVar.Instance.playerBase.GetMaxBattleCardSlots())
				go = NGUITools.AddChild(clonableCardSlotEmptyItem.transform.parent.gameObject, clonableCardSlotEmptyItem);
			// else it's a null card slot
			else
				go = NGUITools.AddChild(clonableCardSlotNullItem.transform.parent.gameObject, clonableCardSlotNullItem);

			// Assigning transform.parent keeps the world position, so localPosition is set after
			// it to be relative to slotsParent.
			go.transform.parent = slotsParent.transform;
			go.name = "CardSlot "+(i+1);
			go.transform.localPosition = cardSlotPositions[i].transform.localPosition; 
			
			isCardUsed.Add(false);
			cardTypesAtBattleStart.Add(GVar.Instance.playerBase.GetBattleCardTypeInSlot(i+1));
		}
		
		// let them be invisible after whole instantition turn visible again
		clonableCardSlotItem.SetActive(false);
		clonableCardSlotEmptyItem.SetActive(false);
		clonableCardSlotNullItem.SetActive(false);
		#endregion
	}
	
	/// <summary>
	/// number is the zero-based slot. A filled clone is made when there are units and training is
	/// done; otherwise an empty, request or locked clone. In every case one entry is appended to
	/// each per-slot list.
	/// </summary>
	private void AddBattleUnitSlot(int number, int unitAmount, bool isTrainingDone)
	{
		GameObject go = null;
		
		// back slot
		if(unitAmount < 1 || !isTrainingDone)
		{
			// The request slot gets the locked template with its background changed to the donated
			// sprite.
			if(number == GVar.Instance.playerBase.GetRequestSlotNumber()-1)
 			{
				go = NGUITools.AddChild(clonableBattleSlotNullItem.transform.parent.gameObject, clonableBattleSlotNullItem);
				go.transform.Find("Background").GetComponent<UISprite>().spriteName = "HD_hud_attack_emptyslot_donated";
			}
			else if (number < GVar.Instance.playerBase.GetMaxUnitSlots())
				go = NGUITools.AddChild(clonableBattleSlotEmptyItem.transform.parent.gameObject, clonableBattleSlotEmptyItem);
			else
				go = NGUITools.AddChild(clonableBattleSlotNullItem.transform.parent.gameObject, clonableBattleSlotNullItem);

			go.transform.parent = slotsParent.transform;
			
			// Back slots are marked unoccupied so Update never animates or counts them.
			wasOccupiedWhenBattleStarted.Add(false);
		}
		else
		{
			go = NGUITools.AddChild(clonableBattleSlotItem.transform.parent.gameObject, clonableBattleSlotItem);
			go.transform.parent = slotsParent.transform;
			
			SetupUnitBattleSlot(go.transform, unitAmount, GVar.Instance.playerBase.GetUnitTypeInSlot(number + 1));
			
			wasOccupiedWhenBattleStarted.Add(true);
		}
		
		go.name = "BattleSlot "+(number + 1);
		
		// unitSlotPositions is indexed by the zero-based number, so it needs an entry for the
		// request slot's index too.
		go.transform.localPosition = unitSlotPositions[number].transform.localPosition;
		
		// The raised position is the resting one plus selectionTweenMovement on y; a slot resting
		// at y 0 is raised to y 20 on non-phone roots.
		SlotInfo si = new SlotInfo();
		si.unselectedPosition = go.transform.localPosition;
		si.selectedPosition = go.transform.localPosition + new Vector3(0f, selectionTweenMovement, 0f);
		slotInfos.Add(si);

		// The first two slots are handed to the tutorial menu so it can point at them.
		if (number == 0)
			ControllerHelper.inGameGUIController.tutorialSubMenu.slot1Object = go;
		else if (number == 1)
			ControllerHelper.inGameGUIController.tutorialSubMenu.slot2Object = go;

		#region for cleaning
		// we store these for tweeing them in battle
		unitSlotsObjects.Add(go);
		unitSlotsObjectsiTween.Add(null);
		// Empty and locked clones may lack an Amount child; a null entry keeps this list aligned
		// with the others.
		if (go.transform.FindChild("Amount") == null)
			unitSlotsObjectsAmountUILabel.Add(null);
		else
			unitSlotsObjectsAmountUILabel.Add(go.transform.FindChild("Amount").GetComponent<UILabel>());
		
		// some variables for hitting effect		 
		hitEffectShowTimeLeft.Add(-1f);
		isHitEffectShowing.Add(false);
		
		// these are little bit more risky
		unitAmountsAtBattleStart.Add((byte)unitAmount);
		// add unit type from current slot
		ControllerHelper.touchClicker.AddUnitTypeToUnitTypesAtBattleStart(GVar.Instance.playerBase.GetUnitTypeInSlot(number + 1));
		
		// so we can check later that if it's a decreese in unit number
		// alpha section of unit slot has to be closed
		previousUnitAmount.Add(unitAmount);
		#endregion
	}

	/// <summary>
	/// slot is the card's Button transform; its Sprite child gets the small icon for the card type.
	/// </summary>
	private void UpdateSpriteOfCard(Transform slot, BattleCardBase.CardType ct)
	{
		slot.FindChild("Sprite").GetComponent<UISprite>().spriteName = SpriteNameHelper.GetSmallIconNameWithBattleCardType(ct);
	}
	
	/// <summary>
	/// Replaces a card slot with an empty clone carrying the same name and local position. The old
	/// object is destroyed at frame end, so for that frame both objects carry the name.
	/// </summary>
	private void TurnCardToEmptyOne(Transform slot)
	{
		// lets clone it with new position
		Vector3 temp = slot.localPosition;
		string slotName = slot.name;
		
		Destroy(slot.gameObject);
		clonableCardSlotEmptyItem.SetActive(true);
		
		GameObject go = NGUITools.AddChild(clonableCardSlotEmptyItem.transform.parent.gameObject, clonableCardSlotEmptyItem);
		go.name = slotName;
		go.transform.localPosition = temp;
		go.transform.parent = slotsParent.transform;
		
		clonableCardSlotEmptyItem.SetActive(false);
	}
	
	/// <summary>
	/// Single-player battles blank the timer. Otherwise it shows the time left, and during the last
	/// ten seconds turns red, beeps and pulses once per new second.
	/// </summary>
	private void UpdateBattleTimeLabel(TimeSpan ts)
	{
		if(GVar.Instance.singlePlayerBattle)
		{
			topTimerPreLabel.text = string.Empty;
			topTimerLabel.text = string.Empty;
		}
		else
		{
			GUIHelper.ChangeToAsianFontIfNeeded(topTimerPreLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
			topTimerPreLabel.text = TextManager.GetText("BATTLE_ENDS_COLON");
			
			GUIHelper.ChangeToAsianFontIfNeeded(topTimerLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
			topTimerLabel.text = TimerHandler.GetStringWithColonSeparationFromTimeSpan(ts);
			
			#region timer end animation
			if(GVar.Instance.battleController.currentBattleState == BattleController.BattleState.Started)
			{
				topTimerLabelMinutes = ts.Minutes;
				topTimerLabelSeconds = ts.Seconds;
				
				// For example, at 0:07 the label is red and each new second pulses to 1.5x in 0.07
				// s, then scales back after 0.17 s; at 0:00 the final beep plays once and the stop
				// flag is set.
				if(topTimerLabelMinutes == 0 && topTimerLabelSeconds <= 10)
				{
					// this is for animation and audio, only when we are coming near 10 seconds
					if(topTimerLabel.color != ColorHelper.negativeRed)
					{
						// Entering the red phase resets the beep guard and the last-second memory,
						// so the first red second always pulses.
						isLastTopTimerAudioPlayed = false;
						topTimerLabelLastSeconds = 60;
						topTimerLabel.color = ColorHelper.negativeRed;
					}
					
					if(topTimerLabelSeconds == 0)
					{
						shouldStopTopTimerEndAnimation = true;
						
						if(!isLastTopTimerAudioPlayed)
						{
							isLastTopTimerAudioPlayed = true;
							if(ControllerHelper.soundManager != null)
								ControllerHelper.soundManager.PlaySFX(SoundManager.SoundType.TimerBeep, -1);
						}
					}
					// so animate it once
					else if(topTimerLabelLastSeconds != topTimerLabelSeconds)
					{
						if(ControllerHelper.soundManager != null)
							ControllerHelper.soundManager.PlaySFX(SoundManager.SoundType.TimerBeep, -1);
					}
					
					if(topTimerLabelLastSeconds != topTimerLabelSeconds )
					{
						TweenScale.Begin(topTimerLabel.transform.parent.gameObject, 0.07f, topTimerLabelParentOriginalLocalScale * 1.5f);
						// Started by name so StopCoroutine with the same name can cancel it when
						// the label is reset.
						StartCoroutine("WaitToScaleTopTimerLabelBack", 0.17f);
					}
					topTimerLabelLastSeconds = topTimerLabelSeconds;
				}
				else
				{
					// black to white switch only once
					// and stop playing
					if(!shouldStopTopTimerEndAnimation)
					{
						if(topTimerLabel.color != ColorHelper.plainWhite)
						{
							topTimerLabel.color = ColorHelper.plainWhite;
							
							StopCoroutine("WaitToScaleTopTimerLabelBack");
							Destroy(topTimerLabel.transform.parent.gameObject.GetComponent<TweenScale>());
							topTimerLabel.transform.parent.localScale = topTimerLabelParentOriginalLocalScale;
						}
					}
				}
			}
			#endregion
		}
	}
	
	/// <summary>
	/// Same countdown as UpdateBattleTimeLabel for the planning phase, active only after planning
	/// is marked done. It uses a five-second window and a separate sound at zero, and it has no
	/// stop flag.
	/// </summary>
	private void UpdatePreBattleTimeLabel(TimeSpan ts)
	{
		if(GVar.Instance.singlePlayerBattle)
		{
			topTimerPreLabel.text = string.Empty;
			topTimerLabel.text = string.Empty;
		}
		else
		{
			GUIHelper.ChangeToAsianFontIfNeeded(topTimerPreLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
			topTimerPreLabel.text = TextManager.GetText("BATTLE_STARTS_COLON");
			
			GUIHelper.ChangeToAsianFontIfNeeded(topTimerLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
			topTimerLabel.text = TimerHandler.GetStringWithColonSeparationFromTimeSpan(ts);
			
			if(GVar.Instance.battleController.IsStartBattlePlanningDone())
			{
				topTimerLabelMinutes = ts.Minutes;
				topTimerLabelSeconds = ts.Seconds;
				
				if(topTimerLabelMinutes == 0 && topTimerLabelSeconds <= 5)
				{
					// this is for animation and audio, only when we are coming near 5 seconds
					if(topTimerLabel.color != ColorHelper.negativeRed)
					{
						isLastTopTimerAudioPlayed = false;

						topTimerLabelLastSeconds = 60;
						topTimerLabel.color = ColorHelper.negativeRed;
					}
					
					if(topTimerLabelSeconds == 0)
					{
						if(!isLastTopTimerAudioPlayed)
						{
							isLastTopTimerAudioPlayed = true;

							if(ControllerHelper.soundManager != null)
								ControllerHelper.soundManager.PlaySFX(SoundManager.SoundType.TimerBeepDeployEnd, -1);
						}
					}
					// so animate it once
					else if(topTimerLabelLastSeconds != topTimerLabelSeconds)
					{
						if(ControllerHelper.soundManager != null)
							ControllerHelper.soundManager.PlaySFX(SoundManager.SoundType.TimerBeep, -1);
					}
	
					if(topTimerLabelLastSeconds != topTimerLabelSeconds )
					{
						TweenScale.Begin(topTimerLabel.transform.parent.gameObject, 0.07f, topTimerLabelParentOriginalLocalScale * 1.5f);
						StartCoroutine("WaitToScaleTopTimerLabelBack", 0.17f);
					}
					topTimerLabelLastSeconds = topTimerLabelSeconds;
				}
				else
				{
					if(topTimerLabel.color != ColorHelper.plainWhite)
					{
						topTimerLabel.color = ColorHelper.plainWhite;
					
						StopCoroutine("WaitToScaleTopTimerLabelBack");
						Destroy(topTimerLabel.transform.parent.gameObject.GetComponent<TweenScale>());
						topTimerLabel.transform.parent.localScale = topTimerLabelParentOriginalLocalScale;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Shrinks the timer parent back to its original scale over 0.4 s after the pulse.
	/// </summary>
	private IEnumerator WaitToScaleTopTimerLabelBack(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		TweenScale.Begin(topTimerLabel.transform.parent.gameObject, 0.4f, topTimerLabelParentOriginalLocalScale);
	}
	#endregion

	#region tween slots
	/// <summary>
	/// Finds the clone named "BattleSlot n" for a newly deployed slot and makes it the only
	/// selection: the selection modes are cleared, the number is stored and the indicators are set.
	/// Paratroopers clear the indicators instead. The slot is raised, and other deployed slots,
	/// including the request slot, are lowered.
	/// </summary>
	public void SelectUnitByDeploying(int slotNumber, bool playSelectAudio)
	{
		if(unitSlotsObjects!=null)
		{
			for(int i=0; i<unitSlotsObjects.Count; i++)
			{
				if(unitSlotsObjects[i].name == "BattleSlot "+slotNumber)
				{
					if(unitSlotsObjects[i].transform.FindChild("Button") != null)
						previousSelectedSlot = unitSlotsObjects[i].transform.FindChild("Button").gameObject;

					ControllerHelper.touchClicker.SetIsUnitSlotSelectedByDoubleClick(false);
					ControllerHelper.touchClicker.SetIsUnitSlotSelectedByMultiSelecting(false);
					ControllerHelper.touchClicker.ResetCurrentUnitSlotNumbers();
					ControllerHelper.touchClicker.SetCurrentUnitSlotNumber(slotNumber);
					if(ControllerHelper.peopleController != null)
					{
						if(GVar.Instance.playerBase.GetUnitTypeInSlot(slotNumber) != UnitBase.UnitType.Paratrooper)
							ControllerHelper.peopleController.SetSelectionIndicators(playSelectAudio);
						else
							ControllerHelper.peopleController.UnsetSelectionIndicators();
					}
					
					if(unitSlotsObjectsiTween[i] != null)
						StopUnitSlotMoveEffects(unitSlotsObjects[i]);

					#region battle tween units
					MarkSlotSelected(ControllerHelper.touchClicker.GetCurrentUnitSlotNumber());
					for(int j=1; j<=GVar.Instance.playerBase.GetMaxUnitSlots(); j++)
					{
						if(j!=ControllerHelper.touchClicker.GetCurrentUnitSlotNumber() && 
						   GVar.Instance.playerBase.GetUnitTypeInSlot(j) != UnitBase.UnitType.NONE &&
						   GVar.Instance.playerBase.IsUnitSlotDeployed(j)
						  )
						{
							MarkSlotUnSelected(j);
							
						}						
					}

					int requestSlotNumber = GVar.Instance.playerBase.GetRequestSlotNumber();
					if(requestSlotNumber != ControllerHelper.touchClicker.GetCurrentUnitSlotNumber() &&
					   GVar.Instance.playerBase.GetUnitTypeInSlot(requestSlotNumber) != UnitBase.UnitType.NONE &&
					   GVar.Instance.playerBase.IsUnitSlotDeployed(requestSlotNumber))
					{
						MarkSlotUnSelected(requestSlotNumber);
					}
					#endregion
					
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Ignored once the result screen is built. Stores the set of slot numbers with the current
	/// single number at 0, stops idle tweens on those slots, raises the deployed ones and lowers
	/// every other deployed slot, including the request slot.
	/// </summary>
	public void MultiSelectUnitByTouch(int[] slotNumbers, bool playSelectAudio)
	{
		if(unitSlotsObjects!=null && !isBattleEndPopulated )
		{
			ControllerHelper.touchClicker.SetIsUnitSlotSelectedByMultiSelecting(true);
			ControllerHelper.touchClicker.SetIsUnitSlotSelectedByDoubleClick(false);
			ControllerHelper.touchClicker.SetCurrentUnitSlotNumbers(slotNumbers);
			ControllerHelper.touchClicker.SetCurrentUnitSlotNumber(0);
			
			if(ControllerHelper.peopleController != null)
				ControllerHelper.peopleController.SetSelectionIndicators(playSelectAudio);

			// this for only the idling ones
			for(int i=0; i<ControllerHelper.touchClicker.GetCurrentUnitSlotNumbers().Length; i++)
			{
				// Slot numbers are one-based and index the object lists at number minus one.
				if(unitSlotsObjectsiTween[ControllerHelper.touchClicker.GetCurrentUnitSlotNumbers()[i]-1] != null)
					StopUnitSlotMoveEffects(unitSlotsObjects[ControllerHelper.touchClicker.GetCurrentUnitSlotNumbers()[i]-1]);
			}

			#region battle tween unit slots
			// move the carried ones up
			for(int j=0; j<ControllerHelper.touchClicker.GetCurrentUnitSlotNumbers().Length; j++)
			{
				if(GVar.Instance.playerBase.GetUnitTypeInSlot(ControllerHelper.touchClicker.GetCurrentUnitSlotNumbers()[j]) != UnitBase.UnitType.NONE &&
				   GVar.Instance.playerBase.IsUnitSlotDeployed(ControllerHelper.touchClicker.GetCurrentUnitSlotNumbers()[j]))
					MarkSlotSelected(ControllerHelper.touchClicker.GetCurrentUnitSlotNumbers()[j]);
			}
			
			// and move back the others
			for(int i=1; i<=GVar.Instance.playerBase.GetMaxUnitSlots(); i++)
			{
				bool skip = false;
				for(int j=0; j<ControllerHelper.touchClicker.GetCurrentUnitSlotNumbers().Length; j++)
				{
					// if slot number that we want to be tweened to back belogs to the carry array then skip it
					if(ControllerHelper.touchClicker.GetCurrentUnitSlotNumbers()[j] == i)
					{
						skip = true;
						break;
					}
				}
				
				if(!skip && GVar.Instance.playerBase.GetUnitTypeInSlot(i) != UnitBase.UnitType.NONE &&	GVar.Instance.playerBase.IsUnitSlotDeployed(i))
					MarkSlotUnSelected(i);
			}

			// The request slot is outside the 1 to GetMaxUnitSlots loop, so it is lowered
			// separately when not part of the selection.
			int magicNumber = GVar.Instance.playerBase.GetRequestSlotNumber();
			if(!System.Array.Exists(ControllerHelper.touchClicker.GetCurrentUnitSlotNumbers(), t => t == magicNumber))
			{
				if(GVar.Instance.playerBase.GetUnitTypeInSlot(magicNumber) != UnitBase.UnitType.NONE &&
				   GVar.Instance.playerBase.IsUnitSlotDeployed(magicNumber))
					MarkSlotUnSelected(magicNumber);
			}
			#endregion
		}
	}
	
	/// <summary>
	/// slot is one-based. Tweens the slot to its raised position in 0.2 s and shows its arrow and
	/// selected parent. Callers first check that the slot holds a deployed unit type.
	/// </summary>
	public void MarkSlotSelected(int slot)
	{
		TweenPosition.Begin(unitSlotsObjects[slot-1], 0.2f, slotInfos[slot-1].selectedPosition);
		unitSlotsObjects[slot-1].transform.FindChild("SelectionArrow").GetComponent<UISprite>().enabled = true;
		unitSlotsObjects[slot-1].transform.FindChild("SelectedParent").gameObject.SetActive(true);		
	}
	
	/// <summary>
	/// Counterpart of MarkSlotSelected: tweens to the resting position and hides the arrow and
	/// selected parent.
	/// </summary>
	public void MarkSlotUnSelected(int slot)
	{
		TweenPosition.Begin(unitSlotsObjects[slot-1].gameObject, 0.2f, slotInfos[slot-1].unselectedPosition);
		unitSlotsObjects[slot-1].transform.FindChild("SelectionArrow").GetComponent<UISprite>().enabled = false;
		unitSlotsObjects[slot-1].transform.FindChild("SelectedParent").gameObject.SetActive(false);		
	}
	#endregion

	/// <summary>
	/// War info listener; it only raises doWarGetUpdate, and the rows are rebuilt in Update.
	/// </summary>
	private void WarInfoGet()
	{
		doWarGetUpdate = true;
	}
	
	/// <summary>
	/// Adds this battle's war bullets to the local score of every entry with the player's alliance
	/// id, sorts the alliances and writes names, scores and banners into rows "Position 1" onward.
	/// The player's own alliance name is coloured green, and the glow moves under it.
	/// </summary>
	private void UpdateBattleEndWarAllianceStats()
	{
		// at first fake the result
		for(int i=0; i<ServerGUIBridge.warInfo.allianceIds.Length; i++)
		{
			if(ServerGUIBridge.warInfo.allianceIds[i] == GVar.Instance.user.allianceId)
			{
				// no break here, this can belong to multiple players
				ServerGUIBridge.warInfo.allianceScores[i] += GVar.Instance.battleController.warBattleBullets;
			}
		}
		
		GVar.WarAllianceWithScoreAndLastAttackTime[] tl = GVar.Instance.GenerateWarAllianceWithScoreAndLastAttackTimeFromWarInfo(ServerGUIBridge.warInfo);
		GVar.Instance.SortWarAllianceWithScoreAndLastAttackTime(ref tl);
		
		for(int i=0; i<tl.Length; i++)
		{
			// Maps the sorted entry back to its index in the parallel warInfo arrays by alliance
			// id.
			int index = 0;
			for(; index<ServerGUIBridge.warInfo.allianceIds.Length; index++)
			{
				if(tl[i].id == ServerGUIBridge.warInfo.allianceIds[index])
					break;
			}
			
			GameObject positionObject = battleEndWarAddition.transform.Find("Position "+(i+1)).gameObject;
			positionObject.transform.Find("Label - AllianceName").GetComponent<UILabel>().text = 
				(GVar.Instance.user.allianceId == ServerGUIBridge.warInfo.allianceIds[index] ? 
				ColorHelper.ColorToNguiHex(ColorHelper.positiveGreen) : ColorHelper.ColorToNguiHex(ColorHelper.negativeRed))+ServerGUIBridge.warInfo.allianceNames[index];
			positionObject.transform.Find("Label - warscore").GetComponent<UILabel>().text = 
				ServerGUIBridge.warInfo.allianceScores[index].ToString();

			#region move Glow if it is my alliance
			if(GVar.Instance.user.allianceId == ServerGUIBridge.warInfo.allianceIds[index])
			{
				Transform glowTransform = battleEndWarAddition.transform.Find("Glow");
				if(glowTransform != null)
				{
					glowTransform.position = new Vector3(positionObject.transform.position.x, glowTransform.position.y, glowTransform.position.z);
					glowTransform.gameObject.SetActive(true);
				}
			}
			#endregion
			
			GUIHelper.SetBannerAndFrame(positionObject.transform.Find("Sprite - Banner").GetComponent<UISprite>(), positionObject.transform.Find("Sprite - AllianceFrame").GetComponent<UISprite>(),
				ServerGUIBridge.warInfo.allianceFlagBanners[index], ServerGUIBridge.warInfo.allianceFlagFrames[index], true);
		}
		
		// Hides rows past the alliance count; with three alliances, rows 5 and 4 are switched off.
		for(int i=5; i > tl.Length; i--)
			battleEndWarAddition.transform.Find("Position "+i).gameObject.SetActive(false);
	}

	#region button clicks
	/// <summary>
	/// Offline games save first, even on repeat clicks, then the guard allows a single scene change
	/// into battle using save slot 2.
	/// </summary>
	public void BattleButtonClicked()
	{
		if(!GVar.Instance.loadFromNet)
			GVar.Instance.saveSystem.Save(false);
		
		if(isSceneChangeStarted)
			return;
		
		isSceneChangeStarted = true;

		GVar.Instance.saveSystem.SetCurrentSaveSlotNumber(2);
		GVar.Instance.goingToBattle = true;
		StartLevelLoadAfterBlackClouds(0f);
	}
	
	/// <summary>
	/// Same as BattleButtonClicked for war battles; warBattle is set here too so this menu uses war
	/// mode before the scene changes.
	/// </summary>
	public void WarBattleButtonClicked()
	{
		if(!GVar.Instance.loadFromNet)
			GVar.Instance.saveSystem.Save(false);
		
		if(isSceneChangeStarted)
			return;
		
		isSceneChangeStarted = true;

		GVar.Instance.saveSystem.SetCurrentSaveSlotNumber(2);
		GVar.Instance.goingToWarBattle = true;
		// needed for this sub menu wasnt changed
		GVar.Instance.warBattle = true;
		StartLevelLoadAfterBlackClouds(0f);
	}
	
	/// <summary>
	/// Fades in black clouds and loads the next scene after fadeTime seconds.
	/// </summary>
	private void StartLevelLoadAfterBlackClouds(float fadeTime, bool fadeAudio = true)
	{
		parentScript.FadeInBlackClouds(fadeAudio);
		StartCoroutine(LoadLevelAfterDelay(SceneHelper.GetNameOfNextSceneToLoad(), fadeTime));
	}
	
	private IEnumerator LoadLevelAfterDelay(string sceneName, float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		// Cleared just before loading, so the new scene starts without an enemy loaded.
		GVar.Instance.enemyLoadedFromServer = false; // zet to false touch click ini and home ini will make it true
		Application.LoadLevel(sceneName);
	}

	/// <summary>
	/// Fades in black clouds, then after fadeTime asks the battle controller to return home.
	/// </summary>
	private void GoBackHomeAfterBlackCLouds(float fadeTime)
	{
		parentScript.FadeInBlackClouds(true);
		StartCoroutine(GoHomeAfterDelay(fadeTime));
	}
	
	private IEnumerator GoHomeAfterDelay(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		GVar.Instance.battleController.BackToHome();
	}


	/// <summary>
	/// During planning the battle ends at once; after it starts, the surrender popup is shown
	/// instead.
	/// </summary>
	public void EndBattleButtonClicked()
	{
		if(isBattleEndClicked)
			return;
		
		if (GVar.Instance.battleController.currentBattleState == BattleController.BattleState.EndedFromPlanning 
		    || GVar.Instance.battleController.currentBattleState == BattleController.BattleState.Planning)
		{
			EndBattleButtonHelper();
		}
		else
		{
			ControllerHelper.inGameGUIController.finishWithMedalsPopup.SetSurrenderAttackAction();
		}
	}
	
	/// <summary>
	/// Runs once: stops touchClicker's tween and ends the battle. If that leaves the state
	/// EndedFromPlanning, the war and revenge flags are cleared and the scene heads home. The
	/// tap-and-hold tutorial is reset when below step 4.
	/// </summary>
	public void EndBattleButtonHelper()
	{
		if(isBattleEndClicked)
			return;
		isBattleEndClicked = true;
		
		// for idling leader animation
		if(ControllerHelper.touchClicker != null)
			ControllerHelper.touchClicker.StopTween();

		if(GVar.Instance.battleController != null)
			GVar.Instance.battleController.EndBattle();
		
		if(GVar.Instance.battleController.currentBattleState == BattleController.BattleState.EndedFromPlanning)
		{	
			// back button will be enabled after the transition
			GVar.Instance.battleController.wasWarBattle = false; 
			GVar.Instance.battleController.wasRevengeBattle = false;
			GoBackHomeAfterBlackCLouds(parentScript.GetSceneChangeFadeInTime());
		}


		// tutorial
		if (GVar.Instance.user.tutorial.tapAndHoldTutorial < 4)
        {
            GVar.Instance.user.tutorial.tapAndHoldTutorial = 0;
            ControllerHelper.inGameGUIController.tutorialSubMenu.HideHand();
        }
	}
	#endregion
	
	#region battle in battle
	/// <summary>
	/// A press on a slot stops touchClicker from starting a multi-select drag; the release below
	/// allows it again.
	/// </summary>
	public void BattleUnitSlotPress(GameObject caller)
    {
        if (ControllerHelper.touchClicker != null)
        {
            ControllerHelper.touchClicker.SetDoNotStartMultiSelecting(true);
        }
    }

    public void BattleUnitSlotRelease(GameObject caller)
    {
        if (ControllerHelper.touchClicker != null)
        {
            ControllerHelper.touchClicker.SetDoNotStartMultiSelecting(false);
        }
    }

	/// <summary>
	/// caller is the slot's button, and its parent is named "BattleSlot n"; the number after the
	/// space is parsed, so "BattleSlot 3" gives 3. The click is ignored when a drag-drop component
	/// exists and the slot is deployed neither in the base nor on it. Otherwise it selects this
	/// slot alone, as SelectUnitByDeploying does, with audio.
	/// </summary>
	public void BattleUnitSlotClicked(GameObject caller)
	{
		string temp = caller.transform.parent.name;
		if(temp.Contains("BattleSlot"))
		{
            DragDropUnitSlot isSlotDeployedSuccessfully = caller.GetComponent<DragDropUnitSlot>();
            if (isSlotDeployedSuccessfully != null &&
                !GVar.Instance.playerBase.IsUnitSlotDeployed(int.Parse(temp.Split(new char[]{' '})[1])) && isSlotDeployedSuccessfully.isDeployed == false)
            {
                return;
            }

			previousSelectedSlot = caller;
			
			ControllerHelper.touchClicker.SetIsUnitSlotSelectedByDoubleClick(false);
			ControllerHelper.touchClicker.SetIsUnitSlotSelectedByMultiSelecting(false);
			ControllerHelper.touchClicker.ResetCurrentUnitSlotNumbers();
			ControllerHelper.touchClicker.SetCurrentUnitSlotNumber(int.Parse(temp.Split(new char[]{' '})[1]));
			if(ControllerHelper.peopleController != null)
				ControllerHelper.peopleController.SetSelectionIndicators(true); // so does audio

			if(caller.transform.parent.gameObject.GetComponent<iTween>() != null)
				StopUnitSlotMoveEffects(caller.transform.parent.gameObject);

			#region battle tween
			MarkSlotSelected(ControllerHelper.touchClicker.GetCurrentUnitSlotNumber());
			for(int i=1; i<=GVar.Instance.playerBase.GetMaxUnitSlots(); i++)
			{
				if(i!=ControllerHelper.touchClicker.GetCurrentUnitSlotNumber() && 
				   GVar.Instance.playerBase.GetUnitTypeInSlot(i) != UnitBase.UnitType.NONE &&
				   GVar.Instance.playerBase.IsUnitSlotDeployed(i)
				   )
				{
					MarkSlotUnSelected(i);
				}
			}
			
			int requestSlotNumber = GVar.Instance.playerBase.GetRequestSlotNumber();
			if(requestSlotNumber != ControllerHelper.touchClicker.GetCurrentUnitSlotNumber() &&
			   GVar.Instance.playerBase.GetUnitTypeInSlot(requestSlotNumber) != UnitBase.UnitType.NONE &&
			   GVar.Instance.playerBase.IsUnitSlotDeployed(requestSlotNumber))
			{
				MarkSlotUnSelected(requestSlotNumber);
			}
			#endregion
		}
	}

	/// <summary>
	/// Only a double click on the slot that is already the single selection counts. It selects
	/// every slot holding the same unit type, raises them and lowers all other deployed slots,
	/// including the request slot.
	/// </summary>
	public void BattleUnitSlotDoubleClicked(GameObject caller)
	{
		string temp = caller.transform.parent.name;
		if(temp.Contains("BattleSlot"))
		{
			// test if it's not multi selection, if it is then just return
			if(ControllerHelper.touchClicker.GetCurrentUnitSlotNumber() != int.Parse(temp.Split(new char[]{' '})[1]))
				return;
			
			ControllerHelper.touchClicker.SetIsUnitSlotSelectedByDoubleClick(true);
			ControllerHelper.touchClicker.SetIsUnitSlotSelectedByMultiSelecting(false);
			ControllerHelper.touchClicker.ResetCurrentUnitSlotNumbers();
			ControllerHelper.touchClicker.SetCurrentUnitSlotNumber(int.Parse(temp.Split(new char[]{' '})[1]));
			if(ControllerHelper.peopleController != null)
				ControllerHelper.peopleController.SetSelectionIndicators(true); // so does audio
			
			// this for only the idling ones
			int[] tempsl = GVar.Instance.playerBase.GetUnitSlotsWithUnitType(GVar.Instance.playerBase.GetUnitTypeInSlot(ControllerHelper.touchClicker.GetCurrentUnitSlotNumber()));
			
			for(int i=0; i<tempsl.Length; i++)
			{
				// stop it since it will show up as selected
				if(unitSlotsObjectsiTween[tempsl[i]-1] != null)
					StopUnitSlotMoveEffects(unitSlotsObjects[tempsl[i]-1]);
			}
			#region battle tween
			// move the carried ones up
			for(int i=0; i<tempsl.Length; i++)
			{
				if(GVar.Instance.playerBase.GetUnitTypeInSlot(tempsl[i]) != UnitBase.UnitType.NONE && 
				   GVar.Instance.playerBase.IsUnitSlotDeployed(tempsl[i]))
					MarkSlotSelected(tempsl[i]);
			}
			
			// and move back the others
			for(int i=1; i<=GVar.Instance.playerBase.GetMaxUnitSlots(); i++)
			{
				bool skip = false;
				for(int j=0; j<tempsl.Length; j++)
				{
					if(tempsl[j] == i)
					{
						skip = true;
						break;
					}
				}
				
				if(!skip && 
				   GVar.Instance.playerBase.GetUnitTypeInSlot(i) != UnitBase.UnitType.NONE &&
				   GVar.Instance.playerBase.IsUnitSlotDeployed(i))
					MarkSlotUnSelected(i);
			}
			
			int magicNumber = GVar.Instance.playerBase.GetRequestSlotNumber();
			if(!System.Array.Exists(tempsl, t => t == magicNumber))
			{
				if(GVar.Instance.playerBase.GetUnitTypeInSlot(magicNumber) != UnitBase.UnitType.NONE &&
				   GVar.Instance.playerBase.IsUnitSlotDeployed(magicNumber))
					MarkSlotUnSelected(magicNumber);
			}
			#endregion
		}
	}
	
	public void BattleCardSlotClicked(GameObject caller)
	{
		string temp = caller.transform.parent.name;
	}

	/// <summary>
	/// Runs once: marks the next battle or war battle as pending, resets the planning flag, stops
	/// the sound manager from silencing or resetting music during the switch, notifies the server
	/// when online, and loads without fading audio.
	/// </summary>
	public void BattleNextEnemyClicked(GameObject caller)
	{
        if (isSceneChangeStarted)
	        return;
	        
	    isSceneChangeStarted = true;

		if(!GVar.Instance.warBattle)
			GVar.Instance.goingToBattle = true;
		else
			GVar.Instance.goingToWarBattle = true;

		GVar.Instance.battleController.ResetIsStartBattlePlanningDone();

		// when switching scenes dont let SoundSlider force silence
        ControllerHelper.soundManager.doNotForceSilenceFlag = true;
        ControllerHelper.soundManager.doNotResetAmbientAndMusicFlag = true;

		if(GVar.Instance.loadFromNet)
			NetClient.SendCommand("NextEnemy", 0);
		
		StartLevelLoadAfterBlackClouds(parentScript.GetSceneChangeFadeInTime(), false);
	}
	
	/// <summary>
	/// The picked expression is stored only when its preview is shown and the id is not 0; the
	/// scene then heads home.
	/// </summary>
	public void BattleEndOkClicked(GameObject caller)
	{
        if (expressionShow.active && m_selectExpression != 0)
        {
            GVar.Instance.user.setBattleLogEntryExpression(m_selectExpression);
        }
		GoBackHomeAfterBlackCLouds(parentScript.GetSceneChangeFadeInTime());
	}
	#endregion

	/// <summary>
	/// Runs on the first Started frame: hides the pre-battle items, shows the damage bullets and,
	/// in war battles, registers the war info listener.
	/// </summary>
	private void DoBattleStartedActions()
	{
		nextEnemyButton.SetActive(false);
		battleHintLabel.gameObject.SetActive(false);
		HideNextTargetSection();
		ShowOverallDamageSection();
		
		if(GVar.Instance.warBattle)
		{
			ServerGUIBridge.AddListenerToGetWarInfoReceived(new EventHandler(WarInfoGet));
			wasWarInfoServerListernerAdded = true;
		}
	}

	#region tween unit slot in battle
	/// <summary>
	/// Called when a slot is deployed. Sets the deployed flag, switches the slot to the badge
	/// sprite at 184 by 265 and selects it. The current number is set to -1 first;
	/// SelectUnitByDeploying then stores this slot.
	/// </summary>
	public void SetDeployedIcon(int slot, bool playSelectAudio)
	{
		isAnyUnitDeployed = true;
		
		// enable current selectfed is looking for selected but all units are unselected because tapd happens before idling starts
		unitSlotsObjects[slot-1].transform.FindChild("UndeployedParent").gameObject.SetActive(false);
		
		unitSlotsObjects[slot-1].transform.FindChild("Button").GetComponent<UIButton>().normalSprite = "HD_small_unit_badge";
		unitSlotsObjects[slot-1].transform.FindChild("Button/Background").GetComponent<UISprite>().spriteName = "HD_small_unit_badge";
		
		int sizeX = 184;
		int sizeY = 265;
		unitSlotsObjects[slot-1].transform.FindChild("Button/Background").GetComponent<UISprite>().width = sizeX;
		unitSlotsObjects[slot-1].transform.FindChild("Button/Background").GetComponent<UISprite>().height = sizeY;
		
		ControllerHelper.touchClicker.SetCurrentUnitSlotNumber(-1);
		
		SelectUnitByDeploying(slot, playSelectAudio);
	}
	
	/// <summary>
	/// slot is one-based and values outside 1 to the slot count are ignored; each call restarts the
	/// one-second flash.
	/// </summary>
	public void ShowTakingHitEffectInSlot(int slot)
	{
		if(slot > 0 && slot <= hitEffectShowTimeLeft.Count) 
			hitEffectShowTimeLeft[slot-1] = hitEffectShowTime;
	}
	#endregion
	
	#region tween slots
	/// <summary>
	/// Makes the two hit sprites visible and adds alpha ping-pong tweens: 0.65 s towards 0.5 for
	/// the amount and 0.3 s for the unit. A tween is added only if none exists.
	/// </summary>
	private void StartTakingHitEffect(GameObject go)
	{
		Transform temp = go.transform.FindChild("Sprite - Taking hit Amount");
		
		temp.GetComponent<UISprite>().color = Color.white;
		if(temp.GetComponent<TweenAlpha>() == null)
		{
			TweenAlpha ta = TweenAlpha.Begin(temp.gameObject, 0.65f, 0.5f);
			ta.style = UITweener.Style.PingPong;
		}
		
		temp = go.transform.FindChild("Sprite - Taking hit Unit");

		
		temp.GetComponent<UISprite>().color = Color.white;
		if(temp.GetComponent<TweenAlpha>() == null)
		{
			TweenAlpha ta = TweenAlpha.Begin(temp.gameObject, 0.3f, 0.5f);
			ta.style = UITweener.Style.PingPong;
		}
	}
	
	/// <summary>
	/// Makes both hit sprites transparent and removes their alpha tweens.
	/// </summary>
	private void StopTakingHitEffect(GameObject go)
	{
		Transform temp = go.transform.FindChild("Sprite - Taking hit Amount");
		
		temp.GetComponent<UISprite>().color = Color.clear;
		
		if(temp.GetComponent<TweenAlpha>() != null)
			Destroy(temp.GetComponent<TweenAlpha>());
		
		temp = go.transform.FindChild("Sprite - Taking hit Unit");
		
		temp.GetComponent<UISprite>().color = Color.clear;
		
		if(temp.GetComponent<TweenAlpha>() != null)
			Destroy(temp.GetComponent<TweenAlpha>());
	}
	
	
	
	/// <summary>
	/// Removes the slot's iTween and returns the slot to the resting height of unitSlotPositions[0]
	/// and to the template scale. The entry in unitSlotsObjectsiTween is not cleared, but once
	/// Unity destroys the component it compares equal to null, so Update can start a new tween
	/// later.
	/// </summary>
	private void StopUnitSlotMoveEffects(GameObject go)
	{
		if(go.GetComponent<iTween>() != null)
			Destroy(go.GetComponent<iTween>());

		// lets bring it to it's original pos
		go.transform.localPosition = new Vector3(go.transform.localPosition.x, unitSlotPositions[0].transform.localPosition.y, go.transform.localPosition.z);

		go.transform.localScale = battleUnitSlotLocalScale;
	}
	#endregion

	#region battle end
	/// <summary>
	/// Switches off every sibling of the result window, matching by name.
	/// </summary>
	private void DisableAllButBattleEndWindow()
	{
		foreach(Transform child in battleEndWindow.gameObject.transform.parent)
        {
            if (child.name != battleEndWindow.name) 
                child.gameObject.SetActive(false);
        }
	}
	
	/// <summary>
	/// A number below 1 hides every bullet; otherwise the first number bullets are switched on, so
	/// 2 turns on entries 0 and 1 and leaves the rest as they are.
	/// </summary>
	private void ShowfullBullets(int number)
	{
		GameObject[] targetBullets = fullBullets;
		if(GVar.Instance.battleController.wasWarBattle)
			targetBullets = fullWarBullets;
		
		if(number < 1)
		{
			for(int i=0; i<targetBullets.Length; i++)
				targetBullets[i].SetActive(false);
		}
		else
		{
			for(int i=0; i<number; i++)
				targetBullets[i].SetActive(true);
		}	
	}
	
	/// <summary>
	/// Builds the result screen. The window and veil appear, bullets tick in, the live slots are
	/// replaced by static copies of the units deployed and the cards used, and the labels are
	/// filled for a war battle or a normal one. AnimateSlotsIn then shows the slots and the win or
	/// lose art.
	/// </summary>
	private void PopulateBattleEnd()
	{
		isBattleEndPopulated = true;
		DisableAllButBattleEndWindow();
		battleEndWindow.SetActive(true);

		// tween the veil
		blackVeilParent.SetActive(true); // sprite
		// The veil starts clear and fades over 0.3 s to the colour set on the sprite.
		blackVeilParent.transform.localPosition = Vector3.zero;
		UISprite bvs = blackVeilParent.transform.Find("Sprite").GetComponent<UISprite>();
		Color bvsc = bvs.color;
		bvs.color = Color.clear;
		TweenColor.Begin(bvs.gameObject, 0.3f, bvsc);
		
		// width and heights to fit
		int height = GameObject.FindGameObjectWithTag("SecondCamera").transform.parent.GetComponent<UIRoot>().manualHeight;
		int width = Mathf.CeilToInt( height * AspectRatioHelper.GetAr() / battleEndWindow.transform.Find("TopParent/Sprite - Top blue").localScale.x);
		battleEndWindow.transform.Find("TopParent/Sprite - Top blue").GetComponent<UISprite>().width = width;
		battleEndWindow.transform.Find("BottomParent/Sprite - Bot blue").GetComponent<UISprite>().width = width;
		
		battleEndWindow.transform.Find("TopParent/Sprite - Top red").GetComponent<UISprite>().width = width;
		battleEndWindow.transform.Find("BottomParent/Sprite - Bot red").GetComponent<UISprite>().width = width;
		
		// now it has battle end script
		battleEndWindow.GetComponent<UIFrameAnimator>().StartAnimation(true, 0.7f, 0f);
		
		// First bullet after 0.8 s, then one every 0.375 s until UpdateBullets cancels itself.
		InvokeRepeating("UpdateBullets", bulletsDelayInBattleEnd, bulletsRateInBattleEnd);
		
		// lets revert back slots scale, position so we wont mess in battle end
		// should revert back the selected one
		if(previousSelectedSlot != null)
		{
			// We should only revert it back to a normal position
			previousSelectedSlot.transform.parent.localPosition -= new Vector3(0f, selectionTweenMovement, 0f);
		}
		
		// move slots above a bit
		Vector3 slotsParentlocalScaleModifier = new Vector3(0f, 70f, 0f);
		if(AspectRatioHelper.IsUIRootIphoneHeight())
			slotsParentlocalScaleModifier = new Vector3(0f, 19f, 0f);
		slotsParent.transform.localPosition = slotsParentlocalScaleModifier;
		slotsParent.transform.localScale *= 0.8f;
		
		slotsParent.SetActive(false);
		
		// All win and lose art and the bullet holes start hidden; AnimateSlotsIn shows the set for
		// the outcome.
		if(winSprite != null)
			winSprite.SetActive(false);
		
		if(winResultFrames != null)
			winResultFrames.SetActive(false);
		
		if(winTopBar != null)
			winTopBar.SetActive(false);
		
		if(winBottomBar != null)
			winBottomBar.SetActive(false);

		if(loseSprite != null)
			loseSprite.SetActive(false);
		
		if(loseResultFrames != null)
			loseResultFrames.SetActive(false);
		
		if(loseTopBar != null)
			loseTopBar.SetActive(false);
		
		if(loseBottomBar != null)
			loseBottomBar.SetActive(false);

		if(winTopBar != null && winTopBar.transform.parent != null)
		{
			for(int i=0; i<winTopBar.transform.parent.childCount; i++)
			{
				if(winTopBar.transform.parent.GetChild(i).name.Contains("bullethole"))
					winTopBar.transform.parent.GetChild(i).gameObject.SetActive(false);
			}
		}
		
		if(winBottomBar != null && winBottomBar.transform.parent != null)
		{
			for(int i=0; i<winBottomBar.transform.parent.childCount; i++)
			{
				if(winBottomBar.transform.parent.GetChild(i).name.Contains("bullethole"))
					winBottomBar.transform.parent.GetChild(i).gameObject.SetActive(false);
			}
		}
		
		Invoke("AnimateSlotsIn", 0.4f); // this sprite has very small time so lets not wait
		
		bool[] tempUnitSlotsThatWereDeployed = GVar.Instance.battleController.GetUnitSlotsThatWereDeployedDuringBattle();

		// because start array is at bigger size
		int counter = 1;
		
		// move above the board
		clonableBattleSlotItem.SetActive(true);
		clonableBattleSlotNullItem.SetActive(true);
		Transform temps;
		int carryCounter=0, carryCounter2=0;

		#region unit slots
		if(tempUnitSlotsThatWereDeployed != null)
		{
			for(int i=0; i<tempUnitSlotsThatWereDeployed.Length; i++)
			{
				temps = slotsParent.transform.FindChild("BattleSlot "+counter);
				if(tempUnitSlotsThatWereDeployed[i])
				{
					GameObject go = NGUITools.AddChild(clonableBattleSlotItem.transform.parent.gameObject, clonableBattleSlotItem);
					go.name = "BattleSlotEnd "+(i+1);
					go.transform.parent = slotsParent.transform;
					Vector3 tempVector = new Vector3(temps.transform.localPosition.x, unitSlotPositions[0].transform.localPosition.y, temps.transform.localPosition.z);
					go.transform.localPosition = tempVector;
					go.transform.localScale = Vector3.one;
					// Copies show the unit count and type from the start of the battle, not what
					// is left.
					SetupUnitBattleSlot(go.transform, unitAmountsAtBattleStart[i], ControllerHelper.touchClicker.GetUnitTypeFromUnitTypesAtBattleStart(i));
					go.transform.FindChild("Button/Background").GetComponent<UISprite>().spriteName = "HD_small_unit_badge";
					
					// The background is moved out and the button destroyed, so the copy shows the
					// badge but cannot be clicked.
					go.transform.FindChild("Button/Background").parent = go.transform;
					Destroy(go.transform.FindChild("Button").gameObject);
					
					go.transform.FindChild("UndeployedParent").gameObject.SetActive(false);

					counter++;
					
					carryCounter++;
				}
			}
			
			// Remaining positions get locked-looking placeholders until a "BattleSlot" name is not
			// found.
			for(int i=counter-1; i<tempUnitSlotsThatWereDeployed.Length; i++)
			{
				temps = slotsParent.transform.FindChild("BattleSlot "+(i+1));
				if(temps == null)
					break;
				GameObject go = NGUITools.AddChild(clonableBattleSlotNullItem.transform.parent.gameObject, clonableBattleSlotNullItem);
				go.name = "BattleSlotEmptyEnd "+(i+1);
				go.transform.parent = slotsParent.transform;
				Vector3 tempVector = new Vector3(temps.transform.localPosition.x, unitSlotPositions[0].transform.localPosition.y, temps.transform.localPosition.z);
				go.transform.localPosition = tempVector;
				go.transform.localScale = Vector3.one;			
			}			
		}
		#endregion

		clonableBattleSlotItem.SetActive(false);
		clonableBattleSlotNullItem.SetActive(false);

		#region card slots
		clonableCardSlotItem.SetActive(true);
		clonableCardSlotNullItem.SetActive(true);
		
		counter = 1;
		// Used cards are packed left the same way, with their buttons disabled; positions up to
		// "CardSlot 3" are then filled with placeholders.
		for (int i=0; i<isCardUsed.Count; i++)
		{
			temps = slotsParent.transform.FindChild("CardSlot "+counter);
			
			if(isCardUsed[i])
			{
				GameObject go = NGUITools.AddChild(clonableCardSlotItem.transform.parent.gameObject, clonableCardSlotItem);
				UpdateSpriteOfCard(go.transform.Find("Button"), cardTypesAtBattleStart[i]);
					
				go.name = "BattleCardSlotEnd "+(i+1);
				go.transform.parent = slotsParent.transform;
				go.transform.localPosition = temps.transform.localPosition;
				go.transform.localScale = Vector3.one;
				go.transform.FindChild("Button").GetComponent<UIButton>().isEnabled = false;
				
				counter++;
				
				carryCounter2++;
			}
		}
		
		for(; counter<4; counter++)
		{
			temps = slotsParent.transform.FindChild("CardSlot "+counter);
			if(temps == null)
				break;
			GameObject go = NGUITools.AddChild(clonableCardSlotNullItem.transform.parent.gameObject, clonableCardSlotNullItem);
			go.name = "BattleCardSlotEmptyEnd "+counter;
			go.transform.parent = slotsParent.transform;
			go.transform.localPosition = temps.transform.localPosition;
			go.transform.localScale = Vector3.one;
		}
		
		clonableCardSlotItem.SetActive(false);
		clonableCardSlotNullItem.SetActive(false);
		#endregion

		// delete actual leveled slots
		for(int i=0; i<10; i++)
		{
			temps = slotsParent.transform.FindChild("BattleSlot "+(i+1));
			if(temps != null)
				temps.gameObject.SetActive(false);
			
			temps = slotsParent.transform.FindChild("CardSlot "+(i+1));
			if(temps != null)
				temps.gameObject.SetActive(false);
		}
		
		// put texts
		bool isDefeat = false;

		// A war battle counts as lost with no bullets; other battles count as lost when the rank
		// change is negative.
		if(GVar.Instance.battleController.wasWarBattle)
			isDefeat = GVar.Instance.battleController.GetBuildingsDestroyedAsBullets() < 1;
		else	
			isDefeat = GVar.Instance.battleController.GetRankChangeForAttacker() < 0;

		GUIHelper.ChangeToAsianFontIfNeeded(battleEndWindowLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
		if(isDefeat)
		{
			battleEndWindowLabel.text = TextManager.GetText("DEFEAT");
			if(ControllerHelper.soundManager != null)
				ControllerHelper.soundManager.LoseBattle();
		}
		else
		{
			battleEndWindowLabel.text = TextManager.GetText("VICTORY");
			if(ControllerHelper.soundManager != null)
				ControllerHelper.soundManager.WinBattle();
		}
		
		// Time the last bullet appears, plus 0.25 s on a win; two bullets on a win give 0.8 + 0.75
		// + 0.25 = 1.8 s.
		delayToShowRankChangeLabel = bulletsDelayInBattleEnd + bulletsRateInBattleEnd * GVar.Instance.battleController.GetBuildingsDestroyedAsBullets() +
			(isDefeat ? 0f : 0.25f);
		// Reduces to rate / (delay - 0.8 + 0.25). With 1.8 s that is 0.04 / 1.25 = 0.032 per tick,
		// so the counters fill in about 31 ticks (1.25 s); a loss with no bullets gives 0.16 per
		// tick.
		coinsAndSuppliesPercentageAddInBattleEnd = 100f / (((delayToShowRankChangeLabel - bulletsDelayInBattleEnd + 0.25f ) / coinsAndSuppliesRateInBattleEnd)) / 100f;

		// The war result shows bullets earned and rolling war steel, hides the coin and supply
		// loot, and shifts the war sections left when a blueprint icon is shown.
		if(GVar.Instance.battleController.wasWarBattle)
		{
			// if it's lost dont animate it
			rankChangeLabel.text = "+"+GVar.Instance.battleController.GetBuildingsDestroyedAsBullets();
			totalDamageLabel.text = string.Empty;

			// in war battle there are two different elements
			battleEndWindow.transform.Find("MidOrnament").gameObject.SetActive(false);
			SetBlingBulletsAndScoreToPlaceAndAnimateInWarBattle();
			lootGainedLabel.gameObject.SetActive(false);
	
			UILabel warBulletEarnedTextLabel = battleEndWindow.transform.Find("WarBattleAdditions/BulletsSection/Label - War bullets earned").GetComponent<UILabel>();
			GUIHelper.ChangeToAsianFontIfNeeded(warBulletEarnedTextLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
			warBulletEarnedTextLabel.text = TextManager.GetText("WAR_BULLETS_EARNED_COLON"); 
			
			int warBulletsGained = GVar.Instance.battleController.GetBuildingsDestroyedAsBullets();
			if( warBulletsGained > 0)
				warBulletsLabel.text = "+" + warBulletsGained.ToString();
			else
				warBulletsLabel.text = "0";

			UILabel warBonusEarnedTextLabel = battleEndWindow.transform.Find("WarBattleAdditions/BonusSection/Label - War Bonus earned").GetComponent<UILabel>();
			GUIHelper.ChangeToAsianFontIfNeeded(warBonusEarnedTextLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
			warBonusEarnedTextLabel.text = TextManager.GetText("WAR_BONUS_COLON");
			
			// for tweening
			warSteelLabel.text = 0.ToString();
			InvokeRepeating("RollWarSuppliesLabelNumbers", bulletsDelayInBattleEnd, coinsAndSuppliesRateInBattleEnd);
			
			// we need to move supply and lose labels to left of coins and lose
			suppliesStolenLabel.transform.localPosition = coinsStolenLabel.transform.localPosition;
			
			// and hide silver coins icons
			battleEndWindow.transform.Find("LootSection/Sprite (HD_hud_steel_icon)").gameObject.SetActive(false);
			battleEndWindow.transform.Find("LootSection/Sprite - Frame Steel").gameObject.SetActive(false);
			battleEndWindow.transform.Find("LootSection/Sprite (HD_hud_coins_icon)").gameObject.SetActive(false);
			battleEndWindow.transform.Find("LootSection/Sprite - Frame Coins").gameObject.SetActive(false);
			
			// we dont want it to appear in war battle end
			coinsStolenLabel.text = string.Empty;
			suppliesStolenLabel.text = string.Empty;
			
			// so we need to level up loot section a bit
			GameObject lootSection = battleEndWindow.transform.Find("LootSection").gameObject;
			lootSection.transform.Find("Sprite - Line 1").gameObject.SetActive(false);		// hard baked, because animation would make it hard to fit that line between if we moved it up
			
			bool showBluePrint = UpdateBluePrints(GVar.Instance.battleController.GetBlueprintsGotFromThisBattle(), true);
			if (showBluePrint)
			{
				Vector3 animToLeftDisplacement = new Vector3(moveWarElementsToLeftAmount, 0f, 0f);
				battleEndWindow.transform.Find("WarBattleAdditions/BulletsSection").localPosition -= animToLeftDisplacement;
				battleEndWindow.transform.Find("WarBattleAdditions/BonusSection").localPosition -= animToLeftDisplacement;
			}

            // War results never show the expression controls.
            setExpressionShow(false);
		}
		else
		{
			battleEndWindow.transform.Find("WarBattleAdditions").gameObject.SetActive(false);

			int rankChange = GVar.Instance.battleController.GetRankChangeForAttacker();
			// The rank shown is 0 when neither a deployed unit nor a used card was copied to the
			// result row.
			if(carryCounter < 1 && carryCounter2 < 1)
				rankChange = 0; // very strange bug is mostly good (the scene is not to exist right now but just in case)
		
            // Checking if we have active(s) boost(s)
            if (battleEndWindow.transform.Find("MidOrnament/DoubleBr") != null)
            {
                // A double battle rank boost doubles only positive changes and shows its badge;
                // otherwise the badge is hidden.
                if (rankChange > 0 && GVar.Instance.battleController.IsBluePrintBoostOn(BlueprintBonusType.DoubleBattleRank))
                {
                    rankChange *= 2;
                    battleEndWindow.transform.Find("MidOrnament/DoubleBr").gameObject.SetActive(true);
                }
                else
                {
                    battleEndWindow.transform.Find("MidOrnament/DoubleBr").gameObject.SetActive(false);
                }
            }

            if (battleEndWindow.transform.Find("MidOrnament/LootBonus") != null)
            {
                if (!GVar.Instance.battleController.IsBluePrintBoostOn(BlueprintBonusType.LootBonus))
                {
                    battleEndWindow.transform.Find("MidOrnament/LootBonus").gameObject.SetActive(false);
                }
            }

			// Zero and negatives print as they are, and positives get a plus, so 0, 5 and -3
			// become "0", "+5" and "-3".
			rankChangeLabel.text = rankChange < 1 ? rankChange.ToString() : "+"+rankChange;
			// fade in this label after the bullets
			StartCoroutine(WaitToAnimateLabel(delayToShowRankChangeLabel, rankChangeLabel, isDefeat));
			
			GUIHelper.ChangeToAsianFontIfNeeded(totalDamageLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
			// Damage is truncated to a whole percent, so 0.456 shows as 45%.
			totalDamageLabel.text = TextManager.GetText("TOTAL_DAMAGE_WHITESPACE")+
				(int)(GVar.Instance.battleController.buildingsDestroyedPercentage * 100f)+"%";
	
			// fade in mid section after bullets
			// these for war battle, not single player or campaign in single player
			battleEndWindow.transform.Find("MidOrnament/Sprite - Bullet").gameObject.SetActive(false);
			// Campaign battles hide the rank row and the expression controls; other non-war
			// battles show the expression controls.
			if(GVar.Instance.battleController.wasCampaignBattle)
			{
				battleEndWindow.transform.Find("MidOrnament/Label - Rank change").gameObject.SetActive(false);
				battleEndWindow.transform.Find("MidOrnament/Sprite - Rank").gameObject.SetActive(false);
                // Expression
                setExpressionShow(false);
			}
            else
            {
                // Expression
                setExpressionShow(true);
            }
			
			GUIHelper.ChangeToAsianFontIfNeeded(lootGainedLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
			lootGainedLabel.text = TextManager.GetText("LOOT_GAINED_COLON");
			
			// for tweening
			coinsStolenLabel.text = 0.ToString();
			// Both counters start at 0 and roll up on the same schedule as the bullets.
			InvokeRepeating("RollCoinsLabelNumbers", bulletsDelayInBattleEnd, coinsAndSuppliesRateInBattleEnd);
			
			suppliesStolenLabel.text = 0.ToString();
			InvokeRepeating("RollSuppliesLabelNumbers", bulletsDelayInBattleEnd, coinsAndSuppliesRateInBattleEnd);

			UpdateBluePrints(GVar.Instance.battleController.GetBlueprintsGotFromThisBattle(), false);
		}		
	}
	
	/// <summary>
	/// Hides the label by setting alpha to 0, in red when asked. After the delay it starts at 8x
	/// its scale, shrinks back in 0.25 s, fades in over 0.1 s and plays the bullet sound.
	/// </summary>
	private IEnumerator WaitToAnimateLabel(float seconds, UILabel label, bool useNegativeColor = false)
	{
		Color newColor = useNegativeColor ? ColorHelper.negativeRed : label.color;
		newColor.a = 0f;
		label.color = newColor;
		
		yield return new WaitForSeconds(seconds);
		
		Vector3 tempScale = label.transform.localScale;
		label.transform.localScale = tempScale * 8f;
		TweenScale.Begin(label.gameObject, 0.25f, tempScale);
		TweenAlpha.Begin(label.gameObject, 0.1f, 1f);
		StartCoroutine("PlayBulletSound");
	}
	
	/// <summary>
	/// Each tick shows the final coins times the current fraction and then adds the step. Once the
	/// fraction reaches 1, the exact total is shown and the repeat is cancelled; a 1000 total with
	/// a 0.16 step shows 0, 160, 320 and so on up to 960, then 1000.
	/// </summary>
	private void RollCoinsLabelNumbers()
	{
		if(coinsPercentageInLabelNumbers < 1f)
		{
			coinsStolenLabel.text = "+"+StringHelper.GetSpaceToResourceAmount(
				(int)((GVar.Instance.battleController.coinsGivenToPlayerPlusOverflow  + GVar.Instance.battleController.lootBonusCoinsForUI) * coinsPercentageInLabelNumbers));
			coinsPercentageInLabelNumbers += coinsAndSuppliesPercentageAddInBattleEnd;
		}
		else
		{
			coinsStolenLabel.text = "+"+StringHelper.GetSpaceToResourceAmount(GVar.Instance.battleController.coinsGivenToPlayerPlusOverflow + GVar.Instance.battleController.lootBonusCoinsForUI);
			CancelInvoke("RollCoinsLabelNumbers");
		}
	}
	
	/// <summary>
	/// Same rolling as the coin counter for supplies plus the loot bonus steel.
	/// </summary>
	private void RollSuppliesLabelNumbers()
	{
		if(suppliesPercentageInLabelNumbers < 1f)
		{
			suppliesStolenLabel.text = "+"+StringHelper.GetSpaceToResourceAmount((int)((GVar.Instance.battleController.suppliesGivenToPlayerPlusOverflow + GVar.Instance.battleController.lootBonusSteelForUI) * suppliesPercentageInLabelNumbers));
			suppliesPercentageInLabelNumbers += coinsAndSuppliesPercentageAddInBattleEnd;
		}
		else
		{
			suppliesStolenLabel.text = "+"+StringHelper.GetSpaceToResourceAmount(GVar.Instance.battleController.suppliesGivenToPlayerPlusOverflow + GVar.Instance.battleController.lootBonusSteelForUI);
			CancelInvoke("RollSuppliesLabelNumbers");
		}
	}
	
	/// <summary>
	/// Same rolling for war steel; it shares the supply fraction because only one of the two supply
	/// counters is started.
	/// </summary>
	private void RollWarSuppliesLabelNumbers()
	{
		if(suppliesPercentageInLabelNumbers < 1f)
		{
			warSteelLabel.text = "+"+(int)(GVar.Instance.battleController.warSteelLoot * suppliesPercentageInLabelNumbers);
			suppliesPercentageInLabelNumbers += coinsAndSuppliesPercentageAddInBattleEnd;
		}
		else
		{
			warSteelLabel.text = "+"+GVar.Instance.battleController.warSteelLoot;
			CancelInvoke("RollWarSuppliesLabelNumbers");
		}
	}
	
	/// <summary>
	/// Shows the slot row and plays the first animation clip of each child backwards from its end
	/// once. Every child must carry an Animation component. The win or lose art is then shown, with
	/// result frames left off in campaign battles.
	/// </summary>
	private void AnimateSlotsIn()
	{
		slotsParent.SetActive(true);
		for( int childNo = 0; childNo < slotsParent.transform.childCount; childNo++ )
 		{
 			Transform child = slotsParent.transform.GetChild( childNo );
 			foreach(AnimationState state in child.GetComponent<Animation>())
			{
				child.GetComponent<Animation>()[state.name].speed = -1f;
				child.GetComponent<Animation>()[state.name].time  = child.GetComponent<Animation>()[state.name].length;
				child.GetComponent<Animation>()[state.name].wrapMode = WrapMode.Once;
				child.GetComponent<Animation>().Play(state.name);
				break;
			}
		}

		// Recomputed here with the same rule as in PopulateBattleEnd.
		bool isDefeat = false;
		if(GVar.Instance.battleController.wasWarBattle)
			isDefeat = GVar.Instance.battleController.GetBuildingsDestroyedAsBullets() < 1;
		else
			isDefeat = GVar.Instance.battleController.GetRankChangeForAttacker() < 0;

		if(!isDefeat)
		{
			if(winSprite != null)
				winSprite.SetActive(true);
			if(winResultFrames != null && !GVar.Instance.battleController.wasCampaignBattle)
				winResultFrames.SetActive(true);
			if(winTopBar != null)
				winTopBar.SetActive(true);
			if(winBottomBar != null)
				winBottomBar.SetActive(true);
			if(battleEndEffectWin != null)
				battleEndEffectWin.SetActive(true);
		}
		else
		{
			if(loseSprite != null)
				loseSprite.SetActive(true);
			if(loseResultFrames != null && !GVar.Instance.battleController.wasCampaignBattle)
				loseResultFrames.SetActive(true);
			if(loseTopBar != null)
				loseTopBar.SetActive(true);
			if(loseBottomBar != null)
				loseBottomBar.SetActive(true);
			if(battleEndEffectLose != null)
				battleEndEffectLose.SetActive(true);
		}

		// The bullet holes under both win bars are shown in either case, with a different sprite
		// for a win and a loss.
		if(!isDefeat)
		{
			// do this here
			if(winTopBar != null && winTopBar.transform.parent != null)
			{
				for(int winTopBarChildCount = 0; winTopBarChildCount < winTopBar.transform.parent.childCount; winTopBarChildCount++)
				{
					if(winTopBar.transform.parent.GetChild(winTopBarChildCount).name.Contains("bullethole"))
					{
						winTopBar.transform.parent.GetChild(winTopBarChildCount).GetComponent<UISprite>().spriteName = "HD_bullethole";
						winTopBar.transform.parent.GetChild(winTopBarChildCount).gameObject.SetActive(true);
					}
				}
			}

			if(winBottomBar != null && winBottomBar.transform.parent != null)
			{
				for(int winBottomBarChildCount = 0; winBottomBarChildCount < winBottomBar.transform.parent.childCount; winBottomBarChildCount++)
				{
					if(winBottomBar.transform.parent.GetChild(winBottomBarChildCount).name.Contains("bullethole"))
					{
						winBottomBar.transform.parent.GetChild(winBottomBarChildCount).GetComponent<UISprite>().spriteName = "HD_bullethole";
						winBottomBar.transform.parent.GetChild(winBottomBarChildCount).gameObject.SetActive(true);
					}
				}
			}

		}
		else
		{
			if(winTopBar != null && winTopBar.transform.parent != null)
			{
				for(int winTopBarChildCount = 0; winTopBarChildCount < winTopBar.transform.parent.childCount; winTopBarChildCount++)
				{
					if(winTopBar.transform.parent.GetChild(winTopBarChildCount).name.Contains("bullethole"))
					{
						winTopBar.transform.parent.GetChild(winTopBarChildCount).GetComponent<UISprite>().spriteName = "HD_bullethole_red";
						winTopBar.transform.parent.GetChild(winTopBarChildCount).gameObject.SetActive(true);
					}
				}
			}
			
			if(winBottomBar != null && winBottomBar.transform.parent != null)
			{
				for(int winBottomBarChildCount = 0; winBottomBarChildCount < winBottomBar.transform.parent.childCount; winBottomBarChildCount++)
				{
					if(winBottomBar.transform.parent.GetChild(winBottomBarChildCount).name.Contains("bullethole"))
					{
						winBottomBar.transform.parent.GetChild(winBottomBarChildCount).GetComponent<UISprite>().spriteName = "HD_bullethole_red";
						winBottomBar.transform.parent.GetChild(winBottomBarChildCount).gameObject.SetActive(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts the bullet transparent and scaleFactor times larger, then tweens it back to its own
	/// scale and to full alpha. With 5, 0.4 and 0.2 it shrinks from 5x over 0.4 s and fades in over
	/// 0.2 s.
	/// </summary>
	private void TweenBullet(GameObject bullet, float scaleFactor, float scaleTweenTime, float alphaTweenTime)
	{
		if(bullet != null)
		{
			// revert back so it won't disappear
			Color c = Color.white;
			c.a = 0f;
			bullet.GetComponent<UISprite>().color = c;
			
			Vector3 temp = bullet.transform.localScale;
			bullet.transform.localScale = temp * scaleFactor;
			TweenScale.Begin(bullet, scaleTweenTime, temp);
			
			TweenAlpha.Begin(bullet, alphaTweenTime, 1f);
		}
	}

	/// <summary>
	/// On each tick, reveals the next result bullet and plays its particle and sound, until the
	/// count matches the bullets earned. With 0 bullets the first tick only cancels. Only the first
	/// three bullets are animated.
	/// </summary>
	private void UpdateBullets()
	{
		int tempBuildingsDestroyed = GVar.Instance.battleController.GetBuildingsDestroyedAsBullets();
		
		if(bulletCounter == tempBuildingsDestroyed)
		{
			CancelInvoke("UpdateBullets");
			return;
		}

		StartCoroutine("PlayBulletSound");
		
		GameObject[] targetBullets = fullBullets;
		if(GVar.Instance.battleController.wasWarBattle)
			targetBullets = fullWarBullets;
		
		#region animate bullets in with their own animations
		float scaleFactor = 5f;
		float scaleTweenTime = 0.4f;
		float alphaTweenTime = 0.2f;
		
		if(bulletCounter == 0)
		{	
			targetBullets[0].SetActive(true);
			TweenBullet(targetBullets[0], scaleFactor, scaleTweenTime, alphaTweenTime);
			targetBullets[0].transform.Find("ShowParticle").GetComponent<ParticleSystem>().Play();
		}
		else if(bulletCounter == 1)
		{
			targetBullets[1].SetActive(true);
			TweenBullet(targetBullets[1], scaleFactor, scaleTweenTime, alphaTweenTime);
			targetBullets[1].transform.Find("ShowParticle").GetComponent<ParticleSystem>().Play();
		}
		else if(bulletCounter == 2)
		{
			targetBullets[2].SetActive(true);
			TweenBullet(targetBullets[2], scaleFactor, scaleTweenTime, alphaTweenTime);
			targetBullets[2].transform.Find("ShowParticle").GetComponent<ParticleSystem>().Play();
		}
		#endregion
		
		bulletCounter++;
	}
	
	/// <summary>
	/// Hides both result bullet sets, index by index.
	/// </summary>
	private void SetAllBulletsToDisabled()
	{
		for(int i=0; i<fullBullets.Length; i++)
		{
			fullBullets[i].SetActive(false);
			fullWarBullets[i].SetActive(false); // came from somewhere else
		}
	}
	
	// as maxamum 3
	private IEnumerator PlayBulletSound()
	{
		yield return new WaitForSeconds(0f);
		if(ControllerHelper.soundManager != null)
			ControllerHelper.soundManager.PlaySFX(SoundManager.SoundType.BattleEndBullets, -1);
	}
	
	/// <summary>
	/// Returns whether any blueprint was earned. If so, the icon shows the blueprint type of the
	/// last key enumerated; if not, the section is hidden. Sections are looked up only when the war
	/// blueprint section exists.
	/// </summary>
	private bool UpdateBluePrints(Dictionary<BlueprintType, int> blueprintsAmount, bool wasWarBattle)
	{	
		bool haveBluePrintIcon = false;
		if(blueprintsAmount != null && blueprintsAmount.Count > 0)
			haveBluePrintIcon = true;
		
		UISprite tempUISprite = null;
		GameObject tempGameObject = null;
		
		if (targetParent.transform.Find("BattleEndWindow/WarBattleAdditions/BluePrintSection") != null)
		{
			if(wasWarBattle)
			{
				tempUISprite = targetParent.transform.Find("BattleEndWindow/WarBattleAdditions/BluePrintSection/Blueprint").GetComponent<UISprite>();
				tempGameObject = targetParent.transform.Find("BattleEndWindow/WarBattleAdditions/BluePrintSection").gameObject;
			}
			else
			{
				tempUISprite = targetParent.transform.Find("BattleEndWindow/MidOrnament/BlueprintSection/Blueprint").GetComponent<UISprite>();
				tempGameObject = targetParent.transform.Find("BattleEndWindow/MidOrnament/BlueprintSection").gameObject;
			}
		}
		
		if(haveBluePrintIcon)
		{
			foreach (KeyValuePair<BlueprintType, int> kvp in blueprintsAmount)
			{
				if(tempUISprite != null)
				tempUISprite.spriteName = SpriteNameHelper.GetBlueprintIconNameWithBlueprintType(kvp.Key);
			}
		}
		else if(tempGameObject != null)
			tempGameObject.SetActive(false);
		
		return haveBluePrintIcon;
	}
	#endregion

	#region battle stuff throughout the battle
	// used in Update
	private void UpdateDamagePart()
	{
		if(lastDamagePercent != GVar.Instance.battleController.buildingsDestroyedPercentage)
		{
			lastDamagePercent = GVar.Instance.battleController.buildingsDestroyedPercentage;
			overallDamageValue.text = (int)(GVar.Instance.battleController.buildingsDestroyedPercentage*100f)+"%";
		}
	}
	
	// used in Update
	private void UpdateBulletsInBattle()
	{
		if(bulletCounterDuringBattle != GVar.Instance.battleController.GetBuildingsDestroyedAsBullets())
		{
			bulletCounterDuringBattle = GVar.Instance.battleController.GetBuildingsDestroyedAsBullets();
			SetVisibleOverallDamageBulletsTo(bulletCounterDuringBattle);
		}
	}
	#endregion

	#region outgame label update functions
	/// <summary>
	/// Coins use the shared currency helper with the coin label, limit label and bar.
	/// </summary>
	private void UpdateCoins(int amount, int maxAmount)
	{
		CurrencyUpdateAmount(coinLabel, coinMaxLabel, coinSlider, amount, maxAmount);
	}
	
	private void UpdateSupply(int amount, int maxAmount)
	{
		CurrencyUpdateAmount(supplyLabel, supplyMaxLabel, supplySlider, amount, maxAmount);
	}
	
	/// <summary>
	/// Writes the amount and limit with spacing and fills the bar with amount over limit; 300 of
	/// 1200 fills 0.25. The division is done in floats, so a limit of 0 gives an infinite or NaN
	/// fraction rather than an exception.
	/// </summary>
	private void CurrencyUpdateAmount(UILabel normalAmountLabel, UILabel maxAmountLabel, Transform barParent, int amount, int maxAmount)
	{
		normalAmountLabel.text = StringHelper.GetSpaceToResourceAmount(amount.ToString());
		
		GUIHelper.ChangeToAsianFontIfNeeded(maxAmountLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
		maxAmountLabel.text = TextManager.GetText("MAX_COLON") + StringHelper.GetSpaceToResourceAmount(maxAmount.ToString());
		
		GUIHelper.SetValueForThreePartBar(GUIHelper.GetUISpritesOfThreePartBar(barParent), (float)amount/(float)maxAmount);
	}
	
	// this is to update labels with anything other than actual values (for previewing)
	private void UpdateEnemyCoins(int amount, int maxAmount)
	{	
		enemyCoinLabel.text = StringHelper.GetSpaceToResourceAmount(amount);
	}
	
	private void UpdateEnemySupply(int amount, int maxAmount)
	{	
		enemySupplyLabel.text = StringHelper.GetSpaceToResourceAmount(amount);
	}
	#endregion

	#region battle slot update functions
	/// <summary>
	/// Resets a filled slot's visuals for a fresh or copied slot: count text, white icons, no arrow
	/// or selected parent, and transparent hit sprites, since a slot can be reused after its units
	/// die.
	/// </summary>
	private void SetupUnitBattleSlot(Transform unit, int amount, UnitBase.UnitType ut)
	{
		unit.FindChild("Amount").GetComponent<UILabel>().text = amount.ToString();
		unit.FindChild("Sprite").GetComponent<UISprite>().color = Color.white;	// when dies it'll be turned into gray so lets revert
		
		// active unit type icon and texted
		unit.FindChild("Sprite").GetComponent<UISprite>().spriteName = SpriteNameHelper.GetSmallIconNameWithUnitType(ut);
		// revert back to white whenever unit dies this goes black
		unit.FindChild("Sprite (HD_small_unit_amount)").GetComponent<UISprite>().color = Color.white;
		unit.FindChild("Sprite").GetComponent<UISprite>().color = Color.white;
		
		unit.FindChild("SelectionArrow").GetComponent<UISprite>().enabled = false;
		unit.FindChild("SelectedParent").gameObject.SetActive(false);

		// 3rd and 6th sprites are white and 7th gray layer is back since it can die then be spawned
		// we need to hide white ones
		unit.FindChild("Sprite - Taking hit Amount").GetComponent<UISprite>().color = Color.clear;
		unit.FindChild("Sprite - Taking hit Unit").GetComponent<UISprite>().color = Color.clear;
	}
	
	// happens when battle slot slot card element is being used
	public bool MarkCardAsUsed(int cardSlotNumber)
	{
		if(isCardUsed[cardSlotNumber-1])
			return false;
		
		isCardUsed[cardSlotNumber-1] = true;
		
		BattleCardBase.CardType tempCardType = cardTypesAtBattleStart[cardSlotNumber-1];
		int tempDurationInSeconds = GVar.Instance.GetBattleCardDurationInSeconds(tempCardType, GVar.Instance.GetPlayerBase().GetBattleCardLevel(tempCardType));

		cardEffectDurations[cardSlotNumber-1] = tempDurationInSeconds;
		cardEffectTimers[cardSlotNumber-1] = tempDurationInSeconds;
		cardEffectUiSprites[cardSlotNumber-1] = FindUiTimerEffectSpritesOfCard(cardSlotNumber);
		
		if(GVar.Instance.battleController!=null)
			GVar.Instance.battleController.MarkCardAsUsed(tempCardType);

		return true;
	}

	/// <summary>
	/// Returns 0 for any index outside the list instead of throwing.
	/// </summary>
	public byte GetUnitAmountsAtBattleStart(int index)
	{
		if(0 <= index && index < unitAmountsAtBattleStart.Count)
			return unitAmountsAtBattleStart[index];
		else
			return 0;
	}
	#endregion

	// war battle region start ---------------------------------------
	private void HideNextTargetSection()
	{
		nextTargetParent.SetActive(false);
	}

	/// <summary>
	/// Shows every bullet background and icon and the damage parent.
	/// </summary>
	private void ShowOverallDamageSection()
	{
		for(int i=0; i<bulletBgs.Length; i++)
		{
			bulletBgs[i].SetActive(true);
			visibleBullets[i].SetActive(true);
		}
		overallDamageParent.SetActive(true);
	}

	private void HideOverallDamageSection()
	{
		for(int i=0; i<bulletBgs.Length; i++)
		{
			bulletBgs[i].SetActive(false);
			visibleBullets[i].SetActive(false);
		}
		overallDamageParent.SetActive(false);
	}

	/// <summary>
	/// Clears all icons, whitens the first bulletsAmount and animates only the newest; with 2,
	/// icons 0 and 1 are white and icon 1 tweens and plays its particle.
	/// </summary>
	private void SetVisibleOverallDamageBulletsTo(int bulletsAmount)
	{
		for(int i=0; i<visibleBullets.Length;i++)
		{
			visibleBullets[i].GetComponent<UISprite>().color = Color.clear;
		}
		
		for(int i=0; i<bulletsAmount; i++)
		{
			visibleBullets[i].GetComponent<UISprite>().color = Color.white;
			// do some tween
			if(i == bulletsAmount -1)
			{
				TweenBullet(visibleBullets[i], 5f, 0.4f, 0.2f);
				visibleBullets[i].transform.FindChild("ShowParticle").GetComponent<ParticleSystem>().Play();
				StartCoroutine("PlayBulletSound");
			}
		}
	}
	
	/// <summary>
	/// Moves the mid ornament from y 50 up to 175 (both scaled on phone roots) over 1 s while
	/// shrinking it to 0.6.
	/// </summary>
	private void SetBlingBulletsAndScoreToPlaceAndAnimateInWarBattle()
	{
		// we need to move mid section below
 		GameObject g = battleEndWindow.transform.Find("MidOrnament").gameObject;
		
		Vector3 startPos = new Vector3(0f, 50f, 0f);
		Vector3 endPos = new Vector3(0f, 175f, 0f);
		
		if(AspectRatioHelper.IsUIRootIphoneHeight())
		{
			startPos *= AspectRatioHelper.phonePadHeightRatio;
			endPos  *= AspectRatioHelper.phonePadHeightRatio;
		}

		g.transform.localPosition = startPos;
		
		iTween.MoveTo(g, iTween.Hash("position", endPos, "islocal", true, "time", 1f));
			
		iTween.ScaleTo(g, new Vector3(0.6f, 0.6f, 0.6f), 1f);
		
		
	}
	
	/// <summary>
	/// Returns the three foreground sprites of a card's time bar, found by the card's "CardSlot n"
	/// name.
	/// </summary>
	private UISprite[] FindUiTimerEffectSpritesOfCard(int slotNumber)
	{
		Transform card = slotsParent.transform.Find("CardSlot " + slotNumber);

		UISprite[] result = new UISprite[3];
		result[0] = card.Find("Time Bar/Foreground - 1").GetComponent<UISprite>();
		result[1] = card.Find("Time Bar/Foreground - 2").GetComponent<UISprite>();
		result[2] = card.Find("Time Bar/Foreground - 3").GetComponent<UISprite>();

		return result;
	}
	
	// war battle region end ---------------------------------------

	#region OnDestroy
	private void OnDestroy()
	{
		// A new delegate wrapping the same method on this instance compares equal to the one added
		// in DoBattleStartedActions.
		if( wasWarInfoServerListernerAdded)
		{
			ServerGUIBridge.RemoveListenerFromGetWarInfoReceived(new EventHandler(WarInfoGet));
		}
	}
	#endregion

	/// <summary>
	/// Sets localized text on HUD and result labels, switching each to the Asian font when needed
	/// before setting its text. Optional labels are skipped when missing.
	/// </summary>
	private void LocalizeNeededElements()
	{
		// begin of battle
		GUIHelper.ChangeToAsianFontIfNeeded(battleHintLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
		battleHintLabel.text = TextManager.GetText("SELECT_UNIT_AND_DEPLOY");

		GUIHelper.ChangeToAsianFontIfNeeded(nextTargetText, parentScript.asianFontLoader.LoadCorrectAsianFont());
		nextTargetText.text = TextManager.GetText("NEXT_TARGET_COLON");

		GUIHelper.ChangeToAsianFontIfNeeded(topLeftLootPart.transform.Find("Label - AvailableLoot").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		topLeftLootPart.transform.Find("Label - AvailableLoot").GetComponent<UILabel>().text = TextManager.GetText("AVAILABLE_LOOT_COLON");
		GUIHelper.ChangeToAsianFontIfNeeded(topLeftLootPart.transform.Find("Label - Victory").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		topLeftLootPart.transform.Find("Label - Victory").GetComponent<UILabel>().text = TextManager.GetText("VICTORY_COLON");
		GUIHelper.ChangeToAsianFontIfNeeded(topLeftLootPart.transform.Find("Label - Defeat").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		topLeftLootPart.transform.Find("Label - Defeat").GetComponent<UILabel>().text = TextManager.GetText("DEFEAT_COLON");

		// battle end
		GUIHelper.ChangeToAsianFontIfNeeded(battleEndWindow.transform.Find("BottomParent/Button - Continue/Label").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		battleEndWindow.transform.Find("BottomParent/Button - Continue/Label").GetComponent<UILabel>().text = TextManager.GetText("BUTTON_CONTINUE");
        GUIHelper.ChangeToAsianFontIfNeeded(battleEndWindow.transform.Find("BottomParent/Button - Expression/Label").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
        battleEndWindow.transform.Find("BottomParent/Button - Expression/Label").GetComponent<UILabel>().text = TextManager.GetText("BUTTON_EXPRESSION");

		GUIHelper.ChangeToAsianFontIfNeeded(battleEndWindow.transform.Find("LootSection/Label - Troops expended").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		battleEndWindow.transform.Find("LootSection/Label - Troops expended").GetComponent<UILabel>().text = TextManager.GetText("TROOPS_EXPENDED_COLON");

		// war battle
		GUIHelper.ChangeToAsianFontIfNeeded(overallDamageText, parentScript.asianFontLoader.LoadCorrectAsianFont());
		overallDamageText.text = TextManager.GetText("OVERALL_DAMAGE_COLON");
		
		Transform bpsectiontrboom = targetParent.transform.Find("BattleEndWindow/WarBattleAdditions/BluePrintSection/Label - Blueprints");
		if (bpsectiontrboom != null)
		{
			UILabel lbl = bpsectiontrboom.GetComponent<UILabel>();
			if (lbl != null)
			{
				GUIHelper.ChangeToAsianFontIfNeeded(lbl, parentScript.asianFontLoader.LoadCorrectAsianFont());
				lbl.text = TextManager.GetText("BLUEPRINTS_COLON");
			}
		}

		// Boosts
		Transform attackBoostTr = targetParent.transform.Find("TopLeft/AttackBoost/Label - Boosts");
		if (attackBoostTr != null)
		{
			UILabel lbl = attackBoostTr.GetComponent<UILabel>();
			if (lbl != null)
			{
				GUIHelper.ChangeToAsianFontIfNeeded(lbl, parentScript.asianFontLoader.LoadCorrectAsianFont());
				lbl.text = TextManager.GetText("BOOST_COLON");
			}
		}

	}
	
	/// <summary>
	/// When shown, places Continue at the mirrored x of the expression button (150 gives -150) and
	/// shows the chosen expression. When hidden, Continue is centred at x 0.
	/// </summary>
	private void setExpressionShow(bool bShow)
    {
        btnExpression.SetActive(bShow);
        expressionShow.SetActive(bShow);
        if (bShow)
        {
            btnContinue.transform.localPosition = new Vector3(-btnExpression.transform.localPosition.x, btnExpression.transform.localPosition.y, btnExpression.transform.localPosition.z);

            Expression.setExpression(expressionShow.transform, m_selectExpression);
        }
        else
        {
            btnContinue.transform.localPosition = new Vector3(0, btnExpression.transform.localPosition.y, btnExpression.transform.localPosition.z);
        }
    }

    public void ExpressionBtnClicked()
    {
        ShowExpression(true);
    }

    /// <summary>
    /// Acts only when the requested state differs. Opening adds one clone per id, named
    /// "expression-NN", at x = 200i - 250 and y 105, so the first three sit at -250, -50 and 150.
    /// Closing destroys every child whose name contains "-".
    /// </summary>
    private void ShowExpression(bool bShow)
    {
        if (expressionDialog != null && expressionDialog.active != bShow)
        {
            expressionDialog.SetActive(bShow);
            if (expressionClone != null)
            {
                if (bShow)
                {
                    int size = Expression.expressionID.Length;
                    for (int i = 0; i < size; i++)
                    {
                        GameObject temp = NGUITools.AddChild(expressionDialog, expressionClone);
                        Expression.setExpression(temp.transform, (int)(Expression.expressionID[i]));

                        temp.name = "expression-" + i.ToString("D2");
                        temp.transform.localPosition = new Vector3(200 * i - 250, 105, 0);
                        temp.transform.localScale = expressionClone.transform.localScale;
                        temp.SetActive(true);
                    }

                }
                else
                {
                    Transform[] trs = expressionDialog.GetComponentsInChildren<Transform>();
                    for (int i = 0; i < trs.Length; i++)
                    {
                        if (trs[i].name.Contains("-"))
                        {
                            Destroy(trs[i].gameObject);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parses the index after the dash, so "expression-03" gives 3. An index past the list falls
    /// back to the first id; the preview is then updated and the picker closed.
    /// </summary>
    public void onExpressionSelected(GameObject caller)
    {
        string[] tempName = caller.name.Split(new char[] { '-' });
        int index = int.Parse(tempName[1]);

        if (index < Expression.expressionID.Length)
            m_selectExpression = Expression.expressionID[index];
        else
            m_selectExpression = Expression.expressionID[0];

        Expression.setExpression(expressionShow.transform, m_selectExpression);
        ShowExpression(false);
    }
}
