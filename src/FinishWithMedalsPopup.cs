/*
 * Drives one reusable modal popup that asks the player to confirm an action, often paying the
 * missing coins, supplies or alliance money with medals. It also shows error, disconnect and
 * purchase-result notices. A Set… or Show… method stores the context the action needs in private
 * fields, fills the topic, body and button labels, and records an ActionType. When OK is clicked,
 * HandleAction dispatches on that type, and on an optional additionalAction, to spend medals and
 * call the building, training, tech-center, alliance or shop code; if medals run short, it
 * rewrites the same popup into a medal-purchase offer sized to the shortfall and keeps it open.
 * Update polls GVar.Instance flags every frame to raise purchase and redeem notices, and closes
 * pending popups whose subject was finished elsewhere.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FinishWithMedalsPopup : SubMenuBase
{
    /// <summary>
    /// Selects what OK does in HandleAction. Values with no branch there, such as NotSuitableName
    /// or MaxMessagesOnBoardComplain, make OK just hide the popup. TooLongInactive is reused by the
    /// inactivity, sync-error, connection, under-attack, locked, old-version, banned,
    /// personal-break and no-internet notices, so all of them share its disconnect-and-reload
    /// handling.
    /// </summary>
    public enum ActionType
    {
        NONE,
        UpgradeBuilding,
        FinishPreviousBuilding,
        Build,
        GoToShop,
        BuyTroops,
        BuyBattleCard,
        BuyDamageUpgrade,
        BuyUnitUpgrade,
        BuyCardUpgrade,
        RemoveDestroyable,
        FinishPreviousDestroyable,
        BoostBuilding,
        TooLongInactive,
        LosingShield,
        RemoveUnit,
        OldGameCenterGameFound,
        RearmMine,
        RearmAllMines,
        LosingShieldRevenge,
        RevengeEnemyNotAvailable,
        NotSuitableName,
        CancelBuilding,
        CancelUpgrade,
        SellDecoration,
        CancelDestroyable,
        NoEnemiesAvailable,
        LeaveAlliance,
        ReportPlayer,
        RemoveCard,
        ChangeLanguage,
        CreateAlliance,
        ResourceBuyConfirmation,
        ShieldBuyConfirmation,
        BoostConfirmation,
        FinishUpgradeConfirmation,
        FinishBuildConfirmation,
        RequestResetConfirmation,
        KickAllianceMemberConfirmation,
        CheckBeforeOpeningExternalLink,
        DeleteBoardMessageConfirmation,
        DiscardBoardMessageConfirmation,
        MaxMessagesOnBoardComplain,
        SurrenderAttack,
        ArmourLevelUp,
        ReloadTesla,
        ReloadAllTeslas,
        BuyBlueprintBoostUpgrade,
        SignOutGooglePlay,
        SignInGooglePlay,
        BuyMedals,
        GoToTrain,
        RandomBattle
    }

    public UILabel topicTextLabel;
    public UILabel bodyTextLabel;
    public UILabel buttonTextLabel;
    public GameObject flagSection;
    public GameObject okCancelParent;
    public UILabel okCancelOkTextLabel;
    public UILabel okCancelCancelTextLabel;
    /// <summary>
    /// The primary action. It is reset to NONE after an OK that needs no follow-up and after any
    /// close; while it is TooLongInactive, most notice setters refuse to replace it.
    /// </summary>
    public FinishWithMedalsPopup.ActionType actionType = FinishWithMedalsPopup.ActionType.NONE;
    private BattleCardBase.CardType cardTypeToBuy = BattleCardBase.CardType.NONE;
    private BattleCardBase.CardType cardTypeToUpgrade = BattleCardBase.CardType.NONE;
    /// <summary>
    /// Shared by the upgrade, armour, build, alliance-creation and random-battle actions, together
    /// with resourcesToBuy; ResetActionValues clears both after every OK.
    /// </summary>
    public BuildingBase actionBuilding;
    public GameResource resourcesToBuy;
    public int allianceMoneyToBuy;
    private UnitBase.UnitType unitToTrain = UnitBase.UnitType.NONE;
    
    /// <summary>
    /// Number of units ordered with unitToTrain; being a byte, it holds at most 255.
    /// </summary>
    private byte trainAmount = 0;

    private GameResource totalTrainingCost;
    private GameResource resourceToBuyForCard;
    private GameResource resourceToBuyForUnitUpgrade;
    private ResearchType unitUpgradeType;
    private UnitBase.UnitType unitTypeToUpgrade;
    private GameResource resourceToBuyForCardUpgrade;
    private TechCenterSubMenu.CardSlotContents techCenterCardSlotContents;
    private int cardLevel;
    private GameResource resourceToBuyForBlueprintUpgrade;
    /// <summary>
    /// Run at most once after a successful blueprint purchase, then cleared.
    /// </summary>
    private EventHandler callAfterPositiveBuy;
    private DestroyableBase destroyable;
    private GameResource neededResourcesForDestroyable;
    private BuildingBase buildingToBoost;
    private GameResource neededResourcesForBoost;
    private BuildingBase completePreviousActionBuilding;
    private DestroyableBase completePreviousActionDestroyable;
    private BuildingBase mineToRearm;
    private GameResource neededResourcesMineRearm;
    private BuildingBase teslaToReload;
    private GameResource neededResourcesTeslaReload;
    private LocalizationLanguages languageSelection;
    /// <summary>
    /// Callback for the confirmation popups. For most of them its bool result tells HandleAction to
    /// keep the popup open; it is cleared after each call.
    /// </summary>
    private CallAfterPositiveButton callAfterPositiveButton;
    /// <summary>
    /// Optional second action run after the primary one on OK. It is set through the
    /// additionalAction flag of SetUpgradeAction, SetNewBuildingAction,
    /// SetArmourLevelIncreaseAction and SetDestroyableAction, and ResetActionValues clears it after
    /// every OK.
    /// </summary>
    private FinishWithMedalsPopup.ActionType additionalAction;
    /// <summary>
    /// Slot index used by both RemoveUnit and RemoveCard; it stays -1 until a removal warning
    /// stores a slot.
    /// </summary>
    private int unitSlotToRemove = -1;

    /// <summary>
    /// Medal shortfall stored by SetGoToShopAction. getBuyId reads it to choose a bundle, and the
    /// BuyMedals branch zeroes it after requesting a purchase.
    /// </summary>
    private int MedalsNeed;

    /// <summary>
    /// Runs every frame. The first three checks close a popup whose question has become moot: the
    /// destroyable being finished is no longer in the player base, the building has no build or
    /// upgrade under work any more, or the battle-end screen was filled while surrender was being
    /// asked. Clearing actionType stops each check from firing again on the next frame.
    /// </summary>
    void Update()
    {
        if (actionType == FinishWithMedalsPopup.ActionType.FinishPreviousDestroyable && GVar.Instance.playerBase.GetDestroyableWithId(completePreviousActionDestroyable.id) == null)
        {
            parentScript.HideFinishWithMedalsPopup(true);
            actionType = FinishWithMedalsPopup.ActionType.NONE;
            additionalAction = FinishWithMedalsPopup.ActionType.NONE;
        }
        
        if (actionType == FinishWithMedalsPopup.ActionType.FinishPreviousBuilding && !completePreviousActionBuilding.IsUpgradeUnderWork() && !completePreviousActionBuilding.IsBuildingUnderWork())
        {
            parentScript.HideFinishWithMedalsPopup(true);
            actionType = FinishWithMedalsPopup.ActionType.NONE;
            additionalAction = FinishWithMedalsPopup.ActionType.NONE;
        }

        if (actionType == FinishWithMedalsPopup.ActionType.SurrenderAttack && ControllerHelper.battleSubMenu.isBattleEndPopulated)
        {
            parentScript.HideFinishWithMedalsPopup(true);
            actionType = FinishWithMedalsPopup.ActionType.NONE;
            additionalAction = FinishWithMedalsPopup.ActionType.NONE;
        }

        // These flags are raised elsewhere. Each setAction… method clears its flag first, so a
        // notice is shown once. If several flags are set in the same frame, each call overwrites
        // the labels and the last one stays. The notices leave actionType untouched, so OK on them
        // runs whatever action was already recorded.
        if (GVar.Instance.NeedToPopUpBuyFinish) {

            setActionAfterBuySuc(TextManager.GetText("BUY_TITLE"), TextManager.GetText("BUY_BODY"));
        }

        if (GVar.Instance.NeedShowRedeemSucs) {

            setActionRedeemSucs(TextManager.GetText("REDEEM_TITLE_SUCS"), PaySDK.redoomText);

        }

        if (GVar.Instance.NeedShowRedeemFail) {

            setActionRedeemFail(TextManager.GetText("REDEEM_TITLE_FAIL"), TextManager.GetText("REDEEM_BODY_FAIL"));

        }

        if (GVar.Instance.NeedToPopUpBuyRookieGift) {

            setActionRookieGift(TextManager.GetText("BUY_SUCCESS_GIFT_ELVEREL"), TextManager.GetText("ROOKIE_GIFT_ELVEREL"));
        }

        if (GVar.Instance.NeedToPopUpBuyChariotGift) {

            setActionChariotGift(TextManager.GetText("BUY_SUCCESS_GIFT_ELVEREL"), TextManager.GetText("CHARIOT_GIFT_ELVEREL"));
        }

    }

    /// <summary>
    /// The label's font is swapped before its text is set. The topic is shown upper-cased, so
    /// ToUpper's current-culture rules apply.
    /// </summary>
    public void SetNewTopicText(string newText)
    {
        GUIHelper.ChangeToAsianFontIfNeeded(topicTextLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
        topicTextLabel.text = newText.ToUpper();
    }

    public void SetNewBodyText(string newText)
    {
        GUIHelper.ChangeToAsianFontIfNeeded(bodyTextLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
        bodyTextLabel.text = newText;
    }

    /// <summary>
    /// Switches on the parent object of the single-button label, then sets its font and text.
    /// </summary>
    public void SetNewButtonText(string newText)
    {
        buttonTextLabel.transform.parent.gameObject.SetActive(true);
        GUIHelper.ChangeToAsianFontIfNeeded(buttonTextLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
        buttonTextLabel.text = newText;
    }

    /// <summary>
    /// Hides the single-button group and shows the OK/Cancel pair instead; the surrender prompt
    /// uses this layout.
    /// </summary>
    public void SetNewOKCancelText(string okText, string cancelText)
    {
        buttonTextLabel.transform.parent.gameObject.SetActive(false);
        okCancelParent.SetActive(true);
        GUIHelper.ChangeToAsianFontIfNeeded(okCancelOkTextLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
        GUIHelper.ChangeToAsianFontIfNeeded(okCancelCancelTextLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());

        okCancelOkTextLabel.text = okText;
        okCancelCancelTextLabel.text = cancelText;
    }

    /// <summary>
    /// Close or Cancel. The popup is hidden first, the type-specific steps then run against the
    /// actionType still in place, and both action types are cleared at the end. Stored resources
    /// and buildings are not cleared here, unlike after OK.
    /// </summary>
    public void FinishWithMedalsCloseButtonClicked()
    {
        parentScript.HideFinishWithMedalsPopup(true);

        // An inactivity-type notice disconnects and reloads the main menu even when it is
        // dismissed. IsInvoking stops a second click within the 1-second delay from disconnecting
        // and scheduling the load again.
        if (actionType == FinishWithMedalsPopup.ActionType.TooLongInactive && !IsInvoking("LoadMainMenuDelayed"))
        {
            NetClient.Disconnect();
            Invoke("LoadMainMenuDelayed",1.0f);
            GVar.lockedUserRetryCount = 0;
        }

        // Dismissing only drops the bridge flag. The other game's ids are written to PlayerPrefs
        // only by the OK branch.
        if (actionType == FinishWithMedalsPopup.ActionType.OldGameCenterGameFound)
        {
            ServerGUIBridge.differentGameCenterGameFound = false;
        }

        // Both the revenge-not-possible and the no-enemies notices lead back to the player's own
        // base. The flag is cleared, save slot 1 is selected and the returning and just-in-battle
        // flags are set before the next scene loads. The OK branches in HandleAction repeat these
        // steps, so either button leads home.
        if (actionType == FinishWithMedalsPopup.ActionType.RevengeEnemyNotAvailable)
        {
            GVar.Instance.revengeEnemyNotAvailable = false;
            GVar.Instance.saveSystem.SetCurrentSaveSlotNumber(1);
            GVar.Instance.returningToOwnBase = true;
            GVar.Instance.wasJustInBattle = true;
            Application.LoadLevel(SceneHelper.GetNameOfNextSceneToLoad());
        }
        else if (actionType == FinishWithMedalsPopup.ActionType.NoEnemiesAvailable)
        {
            GVar.Instance.noEnemiesFound = false;
            GVar.Instance.saveSystem.SetCurrentSaveSlotNumber(1);
            GVar.Instance.returningToOwnBase = true;
            GVar.Instance.wasJustInBattle = true;
            Application.LoadLevel(SceneHelper.GetNameOfNextSceneToLoad());
        }

        // flagSection is switched on only by ChangeLanguage and is hidden again when that prompt
        // is dismissed.
        if (actionType == FinishWithMedalsPopup.ActionType.ChangeLanguage)
        {
            flagSection.SetActive(false);
        }
        actionType = FinishWithMedalsPopup.ActionType.NONE;
        additionalAction = FinishWithMedalsPopup.ActionType.NONE;
    }
    
    /// <summary>
    /// OK button. HandleAction returns true when the popup must stay open, normally because it was
    /// turned into a medal offer; in that case actionType keeps its new value. ResetActionValues
    /// runs in both cases, so the resources and building of a failed purchase are dropped and the
    /// next OK acts on the medal offer alone.
    /// </summary>
    public void FinishWithMedalsOkClicked()
    {
        // Clicks during a scene load are ignored, since several actions start a load.
        if (Application.isLoadingLevel)
        {
            return;
        }

        bool anyError = false;

        if (HandleAction(actionType))
        {
            anyError = true;
        }

        // The additional action runs even when the primary one failed, unless the primary branch
        // cleared additionalAction, as the finish-previous branches do. Example: an upgrade queued
        // behind FinishPreviousBuilding is applied only once that building has finished.
        if (additionalAction != FinishWithMedalsPopup.ActionType.NONE && HandleAction(additionalAction))
        {
            anyError = true;
        }

        if (!anyError)
        {
            parentScript.HideFinishWithMedalsPopup(true);
            actionType = FinishWithMedalsPopup.ActionType.NONE;
        }
        ResetActionValues();
    }

    /// <summary>
    /// Performs one action and returns true to keep the popup open, false to let it close. Purchase
    /// branches call BuyWithMedals on the stored resources; if that fails, they pass the medal
    /// shortfall (medals needed minus medals held) to SetGoToShopAction. For example, 120 needed
    /// with 45 held gives an offer for 75. Types with no branch fall through to false.
    /// </summary>
    public bool HandleAction(FinishWithMedalsPopup.ActionType action)
    {
        if (action == FinishWithMedalsPopup.ActionType.UpgradeBuilding)
        {
            // Without a building or a price there is nothing to buy, and returning false lets the
            // popup close.
            if (resourcesToBuy == null || actionBuilding == null)
            {
                return false;
            }

            // Alliance money is converted at its own medal rate; any other resource type uses the
            // general resource rate.
            int medals = 0;
            if (resourcesToBuy.type == GameResource.ResourceType.AllianceMoney)
            {
                medals = Functions.CalculateAllianceMoneyToMedals(resourcesToBuy.amount);
            }
            else
            {
                medals = Functions.CalculateResourcesToMedals(resourcesToBuy.amount);
            }

            // Affordability is checked on the converted medal amount before buying. If
            // BuyWithMedals still fails, nothing happens and false is returned, so the popup
            // closes without an offer.
            if (GVar.Instance.user.CanAfford(new GameResource(medals, GameResource.ResourceType.Medals)))
            {
                bool boughtSuccessfully = GVar.Instance.user.BuyWithMedals(resourcesToBuy);
                if (boughtSuccessfully)
                {
                    actionBuilding.Upgrade();
                    // Sound is optional: a missing SoundManager object or component only skips the
                    // effect.
                    GameObject soundManagerObject = GameObject.FindGameObjectWithTag("SoundManager");
                    if (soundManagerObject != null)
                    {
                        SoundManager soundManager = soundManagerObject.GetComponent<SoundManager>();
                        if (soundManager != null)
                        {
                            soundManager.PlaySFX(actionBuilding.buildingType, SoundManager.SoundType.BuildBuilding);
                        }
                    }
                    // The upgrade timer is attached to the building's GUI target, looked up by the
                    // building id.
                    parentScript.SetupTimerToBuilding(ControllerHelper.touchClicker.GetBuildingGuiTargetWithId(actionBuilding.id),
                                                      actionBuilding, TimerHandler.TimerMode.Upgrade);
                }
            }
            else
            {
                SetGoToShopAction(medals - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
                return true;
            }
        }
        else if (action == FinishWithMedalsPopup.ActionType.FinishPreviousBuilding)
        {
            if (completePreviousActionBuilding == null)
            {
                return false;
            }

            // A construction in progress is finished in preference to an upgrade. A building with
            // neither falls through to false.
            if (completePreviousActionBuilding.IsBuildingUnderWork())
            {
                // FinishBuildingNow settles the medal cost itself. Only NotEnoughMedals is handled
                // here; any other result lets the popup close.
                ActionResult result = completePreviousActionBuilding.FinishBuildingNow();
                if (result == ActionResult.NotEnoughMedals)
                {
                    SetGoToShopAction(completePreviousActionBuilding.GetFinishBuildingNowMedalsNeed() - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
                    // Without this, FinishWithMedalsOkClicked would go on to run the queued
                    // follow-up on a building that is still under work.
                    additionalAction = FinishWithMedalsPopup.ActionType.NONE;
                    return true;
                }
            }
            else if (completePreviousActionBuilding.IsUpgradeUnderWork())
            {
                ActionResult result = completePreviousActionBuilding.FinishUpgradeNow();
                if (result == ActionResult.NotEnoughMedals)
                {
                    SetGoToShopAction(completePreviousActionBuilding.GetUpgradeNowMedalsNeed() - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
                    additionalAction = FinishWithMedalsPopup.ActionType.NONE;
                    return true;
                }
            }
        }
        else if (action == FinishWithMedalsPopup.ActionType.FinishPreviousDestroyable)
        {
            if (completePreviousActionDestroyable == null)
            {
                return false;
            }
            ActionResult result = completePreviousActionDestroyable.FinishDestructNow();
            if (result == ActionResult.NotEnoughMedals)
            {
                SetGoToShopAction(completePreviousActionDestroyable.GetFinishDestructNowMedalsNeed() - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
                // Drops the queued follow-up: the destroyable is still under work.
                additionalAction = FinishWithMedalsPopup.ActionType.NONE;
                return true;
            }
        }
        else if (action == FinishWithMedalsPopup.ActionType.Build)
        {
            // Build buys the stored resources with no separate affordability check. On success,
            // control passes back through the parent's OkButtonClicked.
            bool boughtSuccessfully = (GVar.Instance.user.BuyWithMedals(resourcesToBuy));
            if (boughtSuccessfully)
            {
                parentScript.OkButtonClicked();
            }
            else
            {
                // CalculateNeededMedalsForResourceBuy gives the medal price of the resources, so
                // the offer covers only the medals the player lacks.
                SetGoToShopAction(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(resourcesToBuy) - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
                return true;
            }
        }
        else if (action == FinishWithMedalsPopup.ActionType.GoToShop)
        {
            // Any open OK/Cancel menu is cancelled before the shop opens on its Treasure category.
            parentScript.PressCancelIfOkAndCancelIsOpen();
            parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Shop);
            parentScript.shopSubMenu.SwapToCategory(ShopSubMenu.ShopCategories.Treasure);
        }
        else if (action == FinishWithMedalsPopup.ActionType.BuyTroops)
        {
            // Only the part of the training cost the player lacks is bought, as computed by
            // HowMuchMoreIsNeededFor. The unit type and count stored by SetBuildTroopsAction are
            // then passed to the train menu.
            GameResource addionalResourceNeeded = GVar.Instance.user.HowMuchMoreIsNeededFor(totalTrainingCost);
            bool boughtSuccessfully = GVar.Instance.user.BuyWithMedals(addionalResourceNeeded);
            if (boughtSuccessfully)
            {
                parentScript.trainSubMenu.DoTrainingButtonAction(unitToTrain, trainAmount);
            }
            else
            {
                SetGoToShopAction(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(addionalResourceNeeded) - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
                return true;
            }
        }
        else if (action == FinishWithMedalsPopup.ActionType.BuyBattleCard)
        {
            bool boughtSuccessfully = GVar.Instance.user.BuyWithMedals(resourceToBuyForCard);
            if (boughtSuccessfully)
            {
                // Develops the card type stored by SetBuildCardAction.
                parentScript.techCenterSubMenu.DoDevelopmentButtonAction(cardTypeToBuy);
            }
            else
            {
                SetGoToShopAction(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(resourceToBuyForCard) - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
                return true;
            }
        }
        else if (action == FinishWithMedalsPopup.ActionType.BuyUnitUpgrade)
        {
            bool boughtSuccessfully = GVar.Instance.user.BuyWithMedals(resourceToBuyForUnitUpgrade);
            if (boughtSuccessfully)
            {
                // upgradeNumber is the level being reached, read before the upgrade: a unit at
                // damage level 3 gives 4. It is passed to GetFromListWhichHasNumberXInName_ByType
                // to place the particle effect. An upgrade type other than the three handled
                // leaves it at 0.
                int upgradeNumber = 0;
                if (unitUpgradeType == ResearchType.Attack)
                {
                    upgradeNumber = GVar.Instance.playerBase.GetDamageLevelOfUnit(unitTypeToUpgrade, 1) + 1;
                    GVar.Instance.playerBase.UpgradeUnitDamage(unitTypeToUpgrade);
                }
                else if (unitUpgradeType == ResearchType.Health)
                {
                    upgradeNumber = GVar.Instance.playerBase.GetHealthLevelOfUnit(unitTypeToUpgrade, 1) + 1;
                    GVar.Instance.playerBase.UpgradeUnitHealth(unitTypeToUpgrade);
                }
                else if (unitUpgradeType == ResearchType.UnitSize)
                {
                    upgradeNumber = GVar.Instance.playerBase.GetUnitSizeLevelOfUnit(unitTypeToUpgrade, 1) + 1;
                    GVar.Instance.playerBase.UpgradeUnitSize(unitTypeToUpgrade);
                }

                parentScript.trainSubMenu.UpdateUpgradeMenuItem();
                parentScript.trainSubMenu.ShowUpgradeParticle(parentScript.trainSubMenu.GetFromListWhichHasNumberXInName_ByType(unitUpgradeType, upgradeNumber).transform.position);
            }
            else
            {
                SetGoToShopAction(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(resourceToBuyForUnitUpgrade) - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
                return true;
            }
        }
        else if (action == FinishWithMedalsPopup.ActionType.BuyCardUpgrade)
        {
            bool boughtSuccessfully = GVar.Instance.user.BuyWithMedals(resourceToBuyForCardUpgrade);
            if (boughtSuccessfully)
            {
                GVar.Instance.playerBase.UpgradeBattleCard(cardTypeToUpgrade);
                // cardLevel was captured when the popup was set up, so cardLevel + 1 is the level
                // after this upgrade. The number of levels available is derived from the HQ level.
                parentScript.techCenterSubMenu.UpdateLevelsInfo(techCenterCardSlotContents,
                                                                cardLevel + 1,
                                                                GVar.Instance.GetBattleCardUpgradeLevelsAvailable(cardTypeToUpgrade, GVar.Instance.playerBase.GetHQ().level),
                                                                cardTypeToUpgrade);
            }
            else
            {
                SetGoToShopAction(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(resourceToBuyForCardUpgrade) - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
                return true;
            }
        }
        else if (action == FinishWithMedalsPopup.ActionType.BuyBlueprintBoostUpgrade)
        {
            bool boughtSuccessfully = GVar.Instance.user.BuyWithMedals(resourceToBuyForBlueprintUpgrade);
            if (boughtSuccessfully)
            {
                // The callback runs once and is then cleared, so a later OK cannot repeat it.
                if (callAfterPositiveBuy != null)
                {
                    callAfterPositiveBuy();
                    callAfterPositiveBuy = null;
                }
            }
            else
            {
                SetGoToShopAction(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(resourceToBuyForBlueprintUpgrade) - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
                return true;
            }
        }
        else if (action == FinishWithMedalsPopup.ActionType.RemoveDestroyable)
        {
            bool boughtSuccessfully = GVar.Instance.user.BuyWithMedals(neededResourcesForDestroyable);
            if (boughtSuccessfully)
            {
                // Destruction starts on the destroyable stored by SetDestroyableAction. The timer,
                // however, is attached to the touch clicker's last clicked destroyable, found by
                // its id; if no GUI target is found, no timer is set.
                destroyable.Destruct();
                if (ControllerHelper.soundManager != null)
                {
                    ControllerHelper.soundManager.PlaySFX(SoundManager.SoundType.DestroyableStartDestruct);
                }
                Transform destroyableGuiTarget = ControllerHelper.touchClicker.GetDestroyableGuiTargetWithId(ControllerHelper.touchClicker.GetLastClickedDestroyable().id);
                if (destroyableGuiTarget != null)
                {
                    parentScript.SetupTimerToDestroyable(destroyableGuiTarget, ControllerHelper.touchClicker.GetLastClickedDestroyable());
                }
            }
            else
            {
                SetGoToShopAction(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(neededResourcesForDestroyable) - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
                return true;
            }
        }
        else if (action == FinishWithMedalsPopup.ActionType.BoostBuilding)
        {
            bool boughtSuccessfully = GVar.Instance.user.BuyWithMedals(neededResourcesForBoost);
            if (boughtSuccessfully)
            {
                // The boost starts on the stored building, while the parent activates boost
                // display for the touch clicker's last clicked building.
                buildingToBoost.StartBoostNow();
                parentScript.ActivateBoost(ControllerHelper.touchClicker.GetLastClickedBuilding());
            }
            else
            {
                SetGoToShopAction(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(neededResourcesForBoost) - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
                return true;
            }
        }
        else if (actionType == FinishWithMedalsPopup.ActionType.TooLongInactive)
        {
            // The IsInvoking guard keeps a repeated OK within the 1-second delay from
            // disconnecting and scheduling the main-menu load twice.
            if (!IsInvoking("LoadMainMenuDelayed"))
            {
                NetClient.Disconnect();
                Invoke("LoadMainMenuDelayed", 1.0f);
                GVar.lockedUserRetryCount = 0;
            }
        }
        else if (actionType == FinishWithMedalsPopup.ActionType.LosingShield)
        {
            // Confirming the shield-loss warning starts a random battle load behind the
            // black-clouds fade.
            parentScript.findMatchSubMenu.FadeInBlackCloudsAndWaitForRandomBattleLoad();
        }
        else if (actionType == FinishWithMedalsPopup.ActionType.LosingShieldRevenge)
        {
            parentScript.attackDefenceLogSubMenu.FadeInBlackCloudsAndWaitForRevengeBattleLoad();

            // The battle log entry is found by the stored revenge enemy id and attack ticks and
            // marked as revenged. SetRevengeEnemyNotAvailable clears that mark again if the enemy
            // proves unavailable.
            BattleLogEntry entry = GVar.Instance.user.FindNonWarBattleLogEntryWithUserId(GVar.Instance.revengeEnemyId, GVar.Instance.revengeEnemyAttackTicks);
            entry.hasBeenRevenged = true;
        }
        else if (actionType == FinishWithMedalsPopup.ActionType.RevengeEnemyNotAvailable)
        {
            GVar.Instance.revengeEnemyNotAvailable = false;
            GVar.Instance.saveSystem.SetCurrentSaveSlotNumber(1);
            GVar.Instance.returningToOwnBase = true;
            GVar.Instance.wasJustInBattle = true;
            Application.LoadLevel(SceneHelper.GetNameOfNextSceneToLoad());
        }
        else if (actionType == FinishWithMedalsPopup.ActionType.RemoveUnit)
        {
            // After the slot's training is cancelled, the prices, slots and finish-now button are
            // refreshed. Troops reset their follow points if a PeopleController is present.
            GVar.Instance.playerBase.CancelTrainingOfSlot(unitSlotToRemove);
            parentScript.trainSubMenu.UpdateUnitPrices();
            parentScript.trainSubMenu.SetupUnitSlots();
            parentScript.trainSubMenu.ShowFinishNowButtonIfNeeded();

            GameObject peopleController = GameObject.FindGameObjectWithTag("PeopleController");
            if (peopleController != null)
            {
                PeopleController pc = peopleController.GetComponent<PeopleController>();
                if (pc != null)
                {
                    pc.ResetTroopsFollowToPoints();
                }
            }
        }
        else if (actionType == FinishWithMedalsPopup.ActionType.RemoveCard)
        {
            // The card slot index was stored in unitSlotToRemove by SetRemoveCardWarning.
            ControllerHelper.inGameGUIController.techCenterSubMenu.RemoveCardFromSlot(unitSlotToRemove);
        }
        else if (action == FinishWithMedalsPopup.ActionType.RearmMine)
        {
            // The stored mine is rearmed and the context menu items are refreshed. RearmAllMines
            // reads the same price field.
            bool boughtSuccessfully = GVar.Instance.user.BuyWithMedals(neededResourcesMineRearm);
            if (boughtSuccessfully)
            {
                mineToRearm.RearmMine();
                ControllerHelper.inGameGUIController.UpdateContextMenuItems();
            }
            else
            {
                SetGoToShopAction(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(neededResourcesMineRearm) - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
                return true;
            }
        }
        else if (action == FinishWithMedalsPopup.ActionType.RearmAllMines)
        {
            bool boughtSuccessfully = GVar.Instance.user.BuyWithMedals(neededResourcesMineRearm);
            if (boughtSuccessfully)
            {
                GVar.Instance.playerBase.RearmAllMines();
                ControllerHelper.inGameGUIController.UpdateContextMenuItems();
            }
            else
            {
                SetGoToShopAction(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(neededResourcesMineRearm) - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
                return true;
            }
        }
        else if (action == FinishWithMedalsPopup.ActionType.ReloadTesla)
        {
            // Same pattern as the mines: neededResourcesTeslaReload holds the price for both the
            // single and the all-teslas branch.
            bool boughtSuccessfully = GVar.Instance.user.BuyWithMedals(neededResourcesTeslaReload);
            if (boughtSuccessfully)
            {
                teslaToReload.ReloadTesla();
                ControllerHelper.inGameGUIController.UpdateContextMenuItems();
            }
            else
            {
                SetGoToShopAction(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(neededResourcesTeslaReload) - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
                return true;
            }
        }
        else if (action == FinishWithMedalsPopup.ActionType.ReloadAllTeslas)
        {
            bool boughtSuccessfully = GVar.Instance.user.BuyWithMedals(neededResourcesTeslaReload);
            if (boughtSuccessfully)
            {
                GVar.Instance.playerBase.ReloadAllTeslas();
                ControllerHelper.inGameGUIController.UpdateContextMenuItems();
            }
            else
            {
                SetGoToShopAction(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(neededResourcesTeslaReload) - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
                return true;
            }
        }
        else if (actionType == FinishWithMedalsPopup.ActionType.OldGameCenterGameFound)
        {
            // The other game's user id and additional id are written to PlayerPrefs and saved
            // before disconnecting, so they are stored by the time the main menu loads one second
            // later.
            if (!IsInvoking("LoadMainMenuDelayed"))
            {
                PlayerPrefs.SetString(PlayerPrefsKeys.userId, ServerGUIBridge.differentGameCenterGameUserId.ToString());
                PlayerPrefs.SetString(PlayerPrefsKeys.additionalId, ServerGUIBridge.differentGameCenterGameAdditionalId.ToString());
                PlayerPrefs.Save();
                NetClient.Disconnect();
                ServerGUIBridge.differentGameCenterGameFound = false;
                Invoke("LoadMainMenuDelayed", 1.0f);
                GVar.lockedUserRetryCount = 0;
            }
        }
        else if (actionType == FinishWithMedalsPopup.ActionType.CancelBuilding)
        {
            // The cancel and sell confirmations delegate to the GUI controller's Current… methods.
            ControllerHelper.inGameGUIController.CancelCurrentBuild();
        }
        else if (actionType == FinishWithMedalsPopup.ActionType.CancelUpgrade)
        {
            ControllerHelper.inGameGUIController.CancelCurrentUpgrade();
        }
        else if (actionType == FinishWithMedalsPopup.ActionType.SellDecoration)
        {
            ControllerHelper.inGameGUIController.SellCurrentDecoration();
        }
        else if (actionType == FinishWithMedalsPopup.ActionType.CancelDestroyable)
        {
            ControllerHelper.inGameGUIController.CancelCurrentDestroyable();
        }
        else if (actionType == FinishWithMedalsPopup.ActionType.NoEnemiesAvailable)
        {
            GVar.Instance.noEnemiesFound = false;
            GVar.Instance.saveSystem.SetCurrentSaveSlotNumber(1);
            GVar.Instance.returningToOwnBase = true;
            GVar.Instance.wasJustInBattle = true;
            Application.LoadLevel(SceneHelper.GetNameOfNextSceneToLoad());
        }
        else if (actionType == FinishWithMedalsPopup.ActionType.LeaveAlliance)
        {
            ControllerHelper.inGameGUIController.allianceSubMenu.DoLeaveAlliance();
        }
        else if (actionType == FinishWithMedalsPopup.ActionType.ReportPlayer)
        {
            ControllerHelper.inGameGUIController.chatSubMenu.DoReportPlayer();
        }
        else if (actionType == FinishWithMedalsPopup.ActionType.ChangeLanguage)
        {
            // The language is applied before disconnecting and reloading the main menu. The guard
            // keeps a repeated OK from doing this twice.
            if (!IsInvoking("LoadMainMenuDelayed"))
            {
                ControllerHelper.inGameGUIController.settingsSubMenu.ChangeLanguage(languageSelection);
                NetClient.Disconnect();
                Invoke("LoadMainMenuDelayed", 1.0f);
                GVar.lockedUserRetryCount = 0;
            }
        }
        else if (actionType == FinishWithMedalsPopup.ActionType.SurrenderAttack)
        {
            // The battle ends through the battle sub menu; Update closes this popup once the end
            // screen is populated.
            ControllerHelper.battleSubMenu.EndBattleButtonHelper();
        }
        else if (action == FinishWithMedalsPopup.ActionType.CreateAlliance)
        {
            // resourcesToBuy was set by SetNewBuyMedalsForCreatingAllianceAction. The alliance is
            // created only after the purchase succeeds.
            bool boughtSuccessfully = GVar.Instance.user.BuyWithMedals(resourcesToBuy);
            if (boughtSuccessfully)
            {
                parentScript.allianceSubMenu.DoCreateAlliance();
            }
            else
            {
                SetGoToShopAction(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(resourcesToBuy) - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
                return true;
            }
        }
        else if (action == FinishWithMedalsPopup.ActionType.ResourceBuyConfirmation)
        {
            // Shop confirmations hand control back to the shop sub menu's after-popup handlers.
            parentScript.shopSubMenu.TreasureBuyAfterPopupOk();
        }
        else if (action == FinishWithMedalsPopup.ActionType.ShieldBuyConfirmation)
        {
            parentScript.shopSubMenu.ShieldBuyAfterPopupOk();
        }
        else if (action == FinishWithMedalsPopup.ActionType.BoostConfirmation)
        {
            // The callback's return value is ignored here. The popup stays open only if actionType
            // is BoostBuilding after the callback has run.
            if (callAfterPositiveButton != null)
            {
                callAfterPositiveButton();
                callAfterPositiveButton = null;
                if(actionType == FinishWithMedalsPopup.ActionType.BoostBuilding) //Need to give hand back to boost handling. Nasty stuff.
                {
                    return true;
                }
            }
        }
        else if (   action == FinishWithMedalsPopup.ActionType.RequestResetConfirmation
                 || action == FinishWithMedalsPopup.ActionType.KickAllianceMemberConfirmation
                 || action == FinishWithMedalsPopup.ActionType.CheckBeforeOpeningExternalLink
                 || action == FinishWithMedalsPopup.ActionType.DeleteBoardMessageConfirmation
                 || action == FinishWithMedalsPopup.ActionType.DiscardBoardMessageConfirmation
                 || action == FinishWithMedalsPopup.ActionType.FinishBuildConfirmation
                 || action == FinishWithMedalsPopup.ActionType.FinishUpgradeConfirmation)
        {
            if (callAfterPositiveButton != null)
            {
                // A true result is passed on, so FinishWithMedalsOkClicked keeps the popup open.
                // The callback is cleared either way, and if there is no callback the popup just
                // closes.
                bool actionPrimative = callAfterPositiveButton();
                callAfterPositiveButton = null;
                if (actionPrimative)
                {
                    return true;
                }
            }
        }
        else if (action == FinishWithMedalsPopup.ActionType.ArmourLevelUp)
        {
            bool boughtSuccessfully = GVar.Instance.user.BuyWithMedals(resourcesToBuy);
            if (boughtSuccessfully)
            {
                // After the purchase, the building gains one armour level, the particle effect
                // plays at once, and the building controller updates the ground for the building's
                // id.
                actionBuilding.DoOneLevelArmourUpgrade();

                parentScript.ShowArmourUpgradeParticleEffectImmediately();

                ControllerHelper.buildingController.SetBuildingGroundRelatedToArmorLevel(actionBuilding.id);
            }
            else
            {
                SetGoToShopAction(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(resourcesToBuy) - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
                return true;
            }
        }
        else if (action == FinishWithMedalsPopup.ActionType.SignOutGooglePlay)
        {
            parentScript.settingsSubMenu.GooglePlaySignOutHappened();
        }
        else if (action == FinishWithMedalsPopup.ActionType.SignInGooglePlay)
        {

        }
        else if(action == FinishWithMedalsPopup.ActionType.BuyMedals)
        {
            int count=GVar.Instance.medalsInIAP.Length;
            // getBuyId maps MedalsNeed to the smallest bundle that covers it, and
            // IAPAgent.PuchaseMedals is given that index plus one. MedalsNeed is then zeroed, and
            // false is returned, so the popup closes.
            int buyId = getBuyId();

            if (buyId < PaySDK.MedalItemCount) {

                    IAPAgent.PuchaseMedals(buyId + 1);
            }

            MedalsNeed=0;

        }
        else if(action == FinishWithMedalsPopup.ActionType.GoToTrain)
        {
            // The last click is cleared and the building text reset. The barracks of the current
            // base is then made the last clicked building before GotoTrain runs.
            ControllerHelper.touchClicker.SetLastToNull();
            parentScript.RestBuildingText();
            parentScript.PressCancelIfOkAndCancelIsOpen();
            ControllerHelper.touchClicker.SetLastClickedBuilding(GVar.Instance.GetCurrentBase().GetBarracks());
            parentScript.GotoTrain();
        }
        else if(action == FinishWithMedalsPopup.ActionType.RandomBattle)
        {
            // resourcesToBuy comes from SetNewBuyMedalsForRandomBattle. The random enemy search
            // starts only after the purchase succeeds.
            bool boughtSuccessfully = GVar.Instance.user.BuyWithMedals(resourcesToBuy);
            if (boughtSuccessfully)
            {
                parentScript.findMatchSubMenu.RandomEnemyButtonClicked();
            }
            else
            {
                SetGoToShopAction(GVar.Instance.user.CalculateNeededMedalsForResourceBuy(resourcesToBuy) - GVar.Instance.user.GetResourceAmount(GameResource.ResourceType.Medals));
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Called by name through Invoke and checked with IsInvoking. The string literals must match
    /// this method's name, or the delayed load and its guard stop working.
    /// </summary>
    private void LoadMainMenuDelayed()
    {
        GVar.Instance.LoadMainMenu();
    }

    /// <summary>
    /// Stores a building upgrade as the primary action or, with additionalAction true, as the
    /// follow-up. The building and price go into the shared actionBuilding and resourcesToBuy
    /// fields in both cases, so a later setter that writes them replaces the values for both slots.
    /// </summary>
    public void SetUpgradeAction(BuildingBase building, GameResource resourcesToBuy, bool additionalAction = false)
    {
        if (!additionalAction)
        {
            actionType = FinishWithMedalsPopup.ActionType.UpgradeBuilding;
        }
        else
        {
            this.additionalAction = FinishWithMedalsPopup.ActionType.UpgradeBuilding;
        }
        actionBuilding = building;
        this.resourcesToBuy = resourcesToBuy;
    }

    /// <summary>
    /// Uses the same slot choice as SetUpgradeAction. Only the price is stored, because the Build
    /// branch buys resources and then calls the parent's OK handler.
    /// </summary>
    public void SetNewBuildingAction(GameResource resourcesNeededToBuy, bool additionalAction = false)
    {
        if (!additionalAction)
        {
            actionType = FinishWithMedalsPopup.ActionType.Build;
        }
        else
        {
            this.additionalAction = FinishWithMedalsPopup.ActionType.Build;
        }
        resourcesToBuy = resourcesNeededToBuy;
    }

    /// <summary>
    /// Shows nothing itself. Update closes the popup once the building has neither a build nor an
    /// upgrade under work.
    /// </summary>
    public void SetCompletePreviousAction(BuildingBase buildingToFinish)
    {
        actionType = FinishWithMedalsPopup.ActionType.FinishPreviousBuilding;
        completePreviousActionBuilding = buildingToFinish;
    }

    /// <summary>
    /// Update closes the popup once the destroyable's id is no longer found in the player base.
    /// </summary>
    public void SetCompletePreviousDestroyable(DestroyableBase destroyable)
    {
        actionType = FinishWithMedalsPopup.ActionType.FinishPreviousDestroyable;
        completePreviousActionDestroyable = destroyable;
    }

    /// <summary>
    /// Shares actionBuilding and resourcesToBuy with the upgrade and build setters.
    /// </summary>
    public void SetArmourLevelIncreaseAction(BuildingBase building, GameResource resourcesToBuy, bool additionalAction = false)
    {
        if (!additionalAction)
        {
            actionType = FinishWithMedalsPopup.ActionType.ArmourLevelUp;
        }
        else
        {
            this.additionalAction = FinishWithMedalsPopup.ActionType.ArmourLevelUp;
        }
        actionBuilding = building;
        this.resourcesToBuy = resourcesToBuy;
    }

    /// <summary>
    /// MedalsNeed must be set before getBuyTips runs, because getBuyTips reads it through getBuyId
    /// to pick the bundle named in the body. The action becomes BuyMedals, replacing whatever was
    /// pending.
    /// </summary>
    public void SetGoToShopAction(int medalsNeed)
    {
        parentScript.ShowFinishWithMedalsPopup(true);
        this.MedalsNeed=medalsNeed;
        SetNewTopicText(TextManager.GetText("NOT_ENOUGH_MEDALS"));
        SetNewBodyText(getBuyTips());
        SetNewButtonText(TextManager.GetText("BUTTON_BUY"));
        actionType = FinishWithMedalsPopup.ActionType.BuyMedals;
    }

    /// <summary>
    /// Builds the body from the chosen bundle: its price from IAPAgent and its medal count,
    /// formatted with StringHelper and the medals tag. The same index reads
    /// GVar.Instance.iapProducts here and GVar.Instance.medalsInIAP in getBuyId, so both arrays
    /// must list the bundles in the same order.
    /// </summary>
    private string getBuyTips() {

        int buyId = getBuyId();
        int medals = GVar.Instance.GetMedalsAmountWithIapBundleId(GVar.Instance.iapProducts[buyId]);


        return string.Format(TextManager.GetText("NOT_ENOUGH_MEDALS_BUYTIPS"),IAPAgent.GetFormattedPrice(GVar.Instance.iapProducts[buyId])," "+StringHelper.GetSpaceToResourceAmount(medals) + StringHelper.medalsTag);
    }

    /// <summary>
    /// Picks the smallest medal bundle that covers the shortfall. It returns the first index whose
    /// medal amount is at least MedalsNeed, and falls back to the largest bundle. With bundles of
    /// 100, 500 and 1200 medals, a need of 300 or of exactly 500 picks index 1.
    /// </summary>
    private int getBuyId() {

        int count=PaySDK.MedalItemCount;
        
        for(int i=0;i<count;i++) {
            
            if(MedalsNeed <= GVar.Instance.medalsInIAP[i]) {

                return i;
            }
        }

        return count - 1;
    }

    /// <summary>
    /// Shows the go-to-train prompt with an empty topic. OK selects the barracks and opens
    /// training.
    /// </summary>
    public void SetGoToTrainAction(){
        parentScript.ShowFinishWithMedalsPopup(true);
        SetNewTopicText("");
        SetNewBodyText(TextManager.GetText("GO_TO_TRAIN_DESCRIPTION"));
        SetNewButtonText(TextManager.GetText("BUTTON_GOTOTRAIN"));
        actionType=FinishWithMedalsPopup.ActionType.GoToTrain;
    }

    /// <summary>
    /// Skipped while any TooLongInactive-type notice is already up, so the event is logged only
    /// when the notice first appears. Panel depth 100 draws it above panels with lower depth.
    /// </summary>
    public void SetTooLongInactiveAction()
    {
        if (actionType != FinishWithMedalsPopup.ActionType.TooLongInactive)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            SetNewTopicText(TextManager.GetText("STILL_THERE"));
            SetNewBodyText(TextManager.GetText("STILL_THERE_DESCRIPTION"));
            SetNewButtonText(TextManager.GetText("BUTTON_OK"));
            actionType = FinishWithMedalsPopup.ActionType.TooLongInactive;


            FlurryAgent.LogEvent("InactiveLogout");

            if (BuildHelper.usingFuseBoxx)
            {
            }

            targetParent.GetComponent<UIPanel>().depth = 100;
        }

    }

    /// <summary>
    /// Formats GVar.Instance.personalBreakTimeoutInMinutes into the body. OK or close then
    /// disconnects and reloads the main menu, as for the other TooLongInactive notices.
    /// </summary>
    public void SetPersonalBreakJustActivatedAction()
    {
        if (actionType != FinishWithMedalsPopup.ActionType.TooLongInactive)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            SetNewTopicText(TextManager.GetText("TAKE_BREAK_TOPIC"));
            SetNewBodyText(string.Format(TextManager.GetText("TAKE_BREAK_DESCRIPTION"), GVar.Instance.personalBreakTimeoutInMinutes));
            SetNewButtonText(TextManager.GetText("BUTTON_OK"));
            actionType = FinishWithMedalsPopup.ActionType.TooLongInactive;

            targetParent.GetComponent<UIPanel>().depth = 100;
        }

    }

    /// <summary>
    /// Logs the out-of-sync message, and whether a cheat check failed earlier, as event parameters.
    /// The restart then goes through the TooLongInactive path.
    /// </summary>
    public void SetSyncErrorLogoutAction()
    {
        if (actionType != FinishWithMedalsPopup.ActionType.TooLongInactive)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            SetNewTopicText(TextManager.GetText("ERROR"));
            SetNewBodyText(TextManager.GetText("SERVER_CLIENT_SYNC_ERROR"));
            SetNewButtonText(TextManager.GetText("BUTTON_RESTART"));
            actionType = FinishWithMedalsPopup.ActionType.TooLongInactive;


            Dictionary<string, string> eventParams = new Dictionary<string, string>();
            eventParams.Add("message", NetClient.outOfSyncMessageText);
            eventParams.Add("cheatCheckFailedBefore", NetClient.cheatCheckHasFailed?"true":"false");
            FlurryAgent.LogEventWithParameters("SyncError", eventParams);

            if (BuildHelper.usingFuseBoxx)
            {
                Hashtable hash = new Hashtable();
                hash.Add("CheatCheckFailedBefore", NetClient.cheatCheckHasFailed ? "true" : "false");
            }

            targetParent.GetComponent<UIPanel>().depth = 100;
        }
    }

    /// <summary>
    /// Connection-lost notice. Restart goes through the TooLongInactive disconnect and main-menu
    /// reload.
    /// </summary>
    public void SetConnectionLostAction()
    {
        if (actionType != FinishWithMedalsPopup.ActionType.TooLongInactive)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            SetNewTopicText(TextManager.GetText("CONNECTION_LOST"));
            SetNewBodyText(TextManager.GetText("CONNECTION_LOST_DESCRIPTION"));
            SetNewButtonText(TextManager.GetText("BUTTON_RESTART"));
            actionType = FinishWithMedalsPopup.ActionType.TooLongInactive;
            targetParent.GetComponent<UIPanel>().depth = 100;
        }
    }

    /// <summary>
    /// Under-attack notice, also typed TooLongInactive, so Retry reloads the main menu.
    /// </summary>
    public void SetUnderAttackAction()
    {
        if (actionType != FinishWithMedalsPopup.ActionType.TooLongInactive)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            SetNewTopicText(TextManager.GetText("UNDER_ATTACK"));
            SetNewBodyText(TextManager.GetText("UNDER_ATTACK_DESCRIPTION"));
            SetNewButtonText(TextManager.GetText("BUTTON_RETRY"));
            actionType = FinishWithMedalsPopup.ActionType.TooLongInactive;
            targetParent.GetComponent<UIPanel>().depth = 100;
        }
    }

    /// <summary>
    /// Guarded by its own type. OK or close returns to the player's base, as described in
    /// FinishWithMedalsCloseButtonClicked.
    /// </summary>
    public void SetNoEnemiesAction()
    {
        if (actionType != FinishWithMedalsPopup.ActionType.NoEnemiesAvailable)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            SetNewTopicText(TextManager.GetText("NO_ENEMIES_FOUND"));
            SetNewBodyText(TextManager.GetText("NO_ENEMIES_FOUND_DESCRIPTION"));
            SetNewButtonText(TextManager.GetText("BUTTON_OK"));
            actionType = FinishWithMedalsPopup.ActionType.NoEnemiesAvailable;
            targetParent.GetComponent<UIPanel>().depth = 100;
        }
    }

    /// <summary>
    /// Locked notice. Retry also resets GVar.lockedUserRetryCount to 0 through the TooLongInactive
    /// path.
    /// </summary>
    public void SetLockedAction()
    {
        if (actionType != FinishWithMedalsPopup.ActionType.TooLongInactive)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            SetNewTopicText(TextManager.GetText("LOGGED_IN"));
            SetNewBodyText(TextManager.GetText("LOGGED_IN_DESCRIPTION"));
            SetNewButtonText(TextManager.GetText("BUTTON_RETRY"));
            actionType = FinishWithMedalsPopup.ActionType.TooLongInactive;
            targetParent.GetComponent<UIPanel>().depth = 100;
        }
    }

    /// <summary>
    /// Old-version notice, handled on the same TooLongInactive path.
    /// </summary>
    public void SetOldVersionAction()
    {
        if (actionType != FinishWithMedalsPopup.ActionType.TooLongInactive)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            SetNewTopicText(TextManager.GetText("NEW_VERSION"));
            SetNewBodyText(TextManager.GetText("NEW_VERSION_DESCRIPTION"));
            SetNewButtonText(TextManager.GetText("BUTTON_OK"));
            actionType = FinishWithMedalsPopup.ActionType.TooLongInactive;
            targetParent.GetComponent<UIPanel>().depth = 100;
        }
    }

    /// <summary>
    /// The body ends with the user id stored in PlayerPrefs, or "0" when none is stored.
    /// </summary>
    public void SetBannedAction()
    {
        if (actionType != FinishWithMedalsPopup.ActionType.TooLongInactive)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            SetNewTopicText(TextManager.GetText("BANNED"));
            SetNewBodyText(TextManager.GetText("BANNED_DESCRIPTION") + PlayerPrefs.GetString(PlayerPrefsKeys.userId, "0"));
            SetNewButtonText(TextManager.GetText("BUTTON_OK"));
            actionType = FinishWithMedalsPopup.ActionType.TooLongInactive;
            targetParent.GetComponent<UIPanel>().depth = 100;
        }
    }

    /// <summary>
    /// Activates this popup's GameObject directly, instead of going through
    /// parentScript.ShowFinishWithMedalsPopup. It does so even when the guard then skips the rest.
    /// </summary>
    public void SetPersonalBreakLoginAction()
    {
        gameObject.SetActive(true);
        if (actionType != FinishWithMedalsPopup.ActionType.TooLongInactive)
        {
            SetNewTopicText(TextManager.GetText("TAKE_BREAK_TOPIC"));
            SetNewBodyText(TextManager.GetText("TAKE_BREAK_DESCRIPTION2"));
            SetNewButtonText(TextManager.GetText("BUTTON_OK"));
            actionType = FinishWithMedalsPopup.ActionType.TooLongInactive;
            targetParent.GetComponent<UIPanel>().depth = 100;
        }
    }
    
    /// <summary>
    /// Confirming this warning starts a random battle. The guard stops repeated calls from
    /// rewriting the labels.
    /// </summary>
    public void SetLosingShieldWarning()
    {
        if (actionType != FinishWithMedalsPopup.ActionType.LosingShield)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            SetNewTopicText(TextManager.GetText("LOSING_SHIELD"));
            SetNewBodyText(TextManager.GetText("LOSING_SHIELD_DESCRIPTION"));
            SetNewButtonText(TextManager.GetText("BUTTON_ATTACK"));
            actionType = FinishWithMedalsPopup.ActionType.LosingShield;
        }
    }

    /// <summary>
    /// Revenge variant of the shield warning. Confirming it also marks the revenge log entry as
    /// revenged.
    /// </summary>
    public void SetLosingShieldRevengeWarning()
    {
        if (actionType != FinishWithMedalsPopup.ActionType.LosingShieldRevenge)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            SetNewTopicText(TextManager.GetText("LOSING_SHIELD"));
            SetNewBodyText(TextManager.GetText("LOSING_SHIELD_DESCRIPTION"));
            SetNewButtonText(TextManager.GetText("BUTTON_ATTACK"));
            actionType = FinishWithMedalsPopup.ActionType.LosingShieldRevenge;
        }
    }

    /// <summary>
    /// Besides the notice, it reverses the hasBeenRevenged mark that was set when the revenge
    /// attack was confirmed.
    /// </summary>
    public void SetRevengeEnemyNotAvailable()
    {
        if (actionType != FinishWithMedalsPopup.ActionType.RevengeEnemyNotAvailable)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            SetNewTopicText(TextManager.GetText("REVENGE_NOT_POSSIBLE"));
            SetNewBodyText(TextManager.GetText("REVENGE_NOT_POSSIBLE_DESCRIPTION"));
            SetNewButtonText(TextManager.GetText("BUTTON_OK"));
            actionType = FinishWithMedalsPopup.ActionType.RevengeEnemyNotAvailable;
            targetParent.GetComponent<UIPanel>().depth = 100;

            // after being already revenged -> re-enable it
            BattleLogEntry entry = GVar.Instance.user.FindNonWarBattleLogEntryWithUserId(GVar.Instance.revengeEnemyId, GVar.Instance.revengeEnemyAttackTicks);
            entry.hasBeenRevenged = false;
        }
    }
    /// <summary>
    /// The slot is stored only when this warning isn't already up, so a second call while it is
    /// open keeps the first slot.
    /// </summary>
    public void SetRemoveUnitWarning(int unitSlotToRemove)
    {
        if (actionType != FinishWithMedalsPopup.ActionType.RemoveUnit)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            SetNewTopicText(TextManager.GetText("POPUP_REMOVE"));
            SetNewBodyText(string.Format(TextManager.GetText("POPUP_REMOVE_UNIT_DESCRIPTION"), 50));
            SetNewButtonText(TextManager.GetText("BUTTON_REMOVE"));
            actionType = FinishWithMedalsPopup.ActionType.RemoveUnit;
            this.unitSlotToRemove = unitSlotToRemove;
        }
    }

    /// <summary>
    /// Card slots reuse unitSlotToRemove, with the same rule that the first call wins.
    /// </summary>
    public void SetRemoveCardWarning(int cardSlotToRemove)
    {
        if (actionType != FinishWithMedalsPopup.ActionType.RemoveCard)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            SetNewTopicText(TextManager.GetText("POPUP_REMOVE"));
            SetNewBodyText(string.Format(TextManager.GetText("POPUP_REMOVE_CARD_DESCRIPTION"), 50));
            SetNewButtonText(TextManager.GetText("BUTTON_REMOVE"));
            actionType = FinishWithMedalsPopup.ActionType.RemoveCard;
            this.unitSlotToRemove = cardSlotToRemove;
        }
    }

	/// <summary>
	/// Connection-error notice, typed TooLongInactive, so Try Again disconnects and reloads the
	/// main menu.
	/// </summary>
	public void ShowCouldNotConnect()
	{
	    if (actionType != FinishWithMedalsPopup.ActionType.TooLongInactive)
	    {
	        parentScript.ShowFinishWithMedalsPopup(true);
	        SetNewTopicText(TextManager.GetText("CONNECTION_ERROR"));
	        SetNewBodyText(TextManager.GetText("CONNECTION_ERROR_DESCRIPTION"));
	        SetNewButtonText(TextManager.GetText("BUTTON_TRY_AGAIN"));
	        actionType = FinishWithMedalsPopup.ActionType.TooLongInactive;
            targetParent.GetComponent<UIPanel>().depth = 100;
	    }
	}

	/// <summary>
	/// No-internet notice, on the same TooLongInactive path as the connection error.
	/// </summary>
	public void ShowNotConnectedToInternet()
	{
	    if (actionType != FinishWithMedalsPopup.ActionType.TooLongInactive)
	    {
	        parentScript.ShowFinishWithMedalsPopup(true);
	        SetNewTopicText(TextManager.GetText("NO_INTERNET_CONNECTION"));
	        SetNewBodyText(TextManager.GetText("NO_INTERNET_CONNECTION_DESCRIPTION"));
	        SetNewButtonText(TextManager.GetText("BUTTON_TRY_AGAIN"));
	        actionType = FinishWithMedalsPopup.ActionType.TooLongInactive;
            targetParent.GetComponent<UIPanel>().depth = 100;
	    }
	}

    /// <summary>
    /// Uses the OK/Cancel pair. Update closes it if the battle ends on its own while the question
    /// is open.
    /// </summary>
    public void SetSurrenderAttackAction()
    {
        if (actionType != FinishWithMedalsPopup.ActionType.SurrenderAttack)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            SetNewTopicText(TextManager.GetText("ABORT_TITLE"));
            SetNewBodyText(TextManager.GetText("ABORT_DESCRIPTION"));
            SetNewOKCancelText(TextManager.GetText("BUTTON_OK"), TextManager.GetText("CONTEXT_CANCEL"));
            actionType = FinishWithMedalsPopup.ActionType.SurrenderAttack;
            targetParent.GetComponent<UIPanel>().depth = 100;
        }
    }

    /// <summary>
    /// This and the setters below, through SetReloadAllTeslasAction, only store what HandleAction
    /// needs and set the type. They neither show the popup nor set its labels.
    /// </summary>
    public void SetBuildTroopsAction(UnitBase.UnitType unitToTrain, byte trainAmount, GameResource totalTrainingCost)
    {
        this.unitToTrain = unitToTrain;
        this.trainAmount = trainAmount;
        this.totalTrainingCost = totalTrainingCost;
        actionType = FinishWithMedalsPopup.ActionType.BuyTroops;
    }

    public void SetBuildCardAction(BattleCardBase.CardType cardType, GameResource battleCardResourceToBuy)
    {
        cardTypeToBuy = cardType;
        resourceToBuyForCard = battleCardResourceToBuy;
        actionType = FinishWithMedalsPopup.ActionType.BuyBattleCard;
    }

    /// <summary>
    /// unitUpgradeType chooses the damage, health or unit-size path in the BuyUnitUpgrade branch.
    /// </summary>
    public void SetUpgradeTroopsAction(UnitBase.UnitType unitType, GameResource neededResourceToUpgradeTroops, ResearchType unitUpgradeType)
    {
        unitTypeToUpgrade = unitType;
        resourceToBuyForUnitUpgrade = neededResourceToUpgradeTroops;
        this.unitUpgradeType = unitUpgradeType;
        actionType = FinishWithMedalsPopup.ActionType.BuyUnitUpgrade;
    }

    /// <summary>
    /// The slot contents and the current level are kept so that the tech center's level display can
    /// be updated after buying.
    /// </summary>
    public void SetUpgradeCardAction(BattleCardBase.CardType cardTypeToUpgrade, GameResource neededResourceToUpgradeCard, TechCenterSubMenu.CardSlotContents contents, int cardLevel)
    {
        this.cardTypeToUpgrade = cardTypeToUpgrade;
        resourceToBuyForCardUpgrade = neededResourceToUpgradeCard;
        techCenterCardSlotContents = contents;
        this.cardLevel = cardLevel;
        actionType = FinishWithMedalsPopup.ActionType.BuyCardUpgrade;
    }

    /// <summary>
    /// callAfterBuy runs once, after a successful purchase.
    /// </summary>
    public void SetUpgradeBlueprintAction(GameResource neededResourceToUpgradeCard, EventHandler callAfterBuy)
    {
        resourceToBuyForBlueprintUpgrade = neededResourceToUpgradeCard;
        callAfterPositiveBuy = callAfterBuy;
        actionType = FinishWithMedalsPopup.ActionType.BuyBlueprintBoostUpgrade;
    }

    /// <summary>
    /// Uses the same slot choice as SetUpgradeAction. The destroyable and its price are stored for
    /// either slot.
    /// </summary>
    public void SetDestroyableAction(DestroyableBase destroyable, GameResource neededResourcesForDestroyable, bool additionalAction = false)
    {
        this.destroyable = destroyable;
        this.neededResourcesForDestroyable = neededResourcesForDestroyable;
        if (!additionalAction)
        {
            actionType = FinishWithMedalsPopup.ActionType.RemoveDestroyable;
        }
        else
        {
            this.additionalAction = FinishWithMedalsPopup.ActionType.RemoveDestroyable;
        }
    }

    public void SetBoostAction(BuildingBase buildingToBoost, GameResource neededResourcesForBoost)
    {
        this.buildingToBoost = buildingToBoost;
        this.neededResourcesForBoost = neededResourcesForBoost;
        actionType = FinishWithMedalsPopup.ActionType.BoostBuilding;
    }

    public void SetRearmMineAction(BuildingBase mineToRearm, GameResource neededResource)
    {
        this.mineToRearm = mineToRearm;
        neededResourcesMineRearm = neededResource;
        actionType = FinishWithMedalsPopup.ActionType.RearmMine;
    }

    /// <summary>
    /// Reuses the single-mine price field, so this and SetRearmMineAction overwrite each other.
    /// </summary>
    public void SetRearmAllMinesAction(GameResource neededResource)
    {
        neededResourcesMineRearm = neededResource;
        actionType = FinishWithMedalsPopup.ActionType.RearmAllMines;
    }

    public void SetReloadTeslaAction(BuildingBase teslaToReload, GameResource neededResource)
    {
        this.teslaToReload = teslaToReload;
        neededResourcesTeslaReload = neededResource;
        actionType = FinishWithMedalsPopup.ActionType.ReloadTesla;
    }

    /// <summary>
    /// Reuses the single-tesla price field, so this and SetReloadTeslaAction overwrite each other.
    /// </summary>
    public void SetReloadAllTeslasAction(GameResource neededResource)
    {
        neededResourcesTeslaReload = neededResource;
        actionType = FinishWithMedalsPopup.ActionType.ReloadAllTeslas;
    }

    /// <summary>
    /// Sets the labels but does not show the popup. On OK, the controller's CancelCurrentBuild
    /// runs.
    /// </summary>
    public void SetCancelBuildingAction(BuildingBase building)
    {
        actionBuilding = building;
        actionType = FinishWithMedalsPopup.ActionType.CancelBuilding;
        SetNewTopicText(TextManager.GetText("CANCEL_BUILDING_CONSTRUCTION"));
        SetNewBodyText(string.Format(TextManager.GetText("CANCEL_BUILDING_CONSTRUCTION_DESCRIPTION"), 50));
        SetNewButtonText(TextManager.GetText("BUTTON_YES"));
    }

    /// <summary>
    /// Same as the build cancel; OK calls CancelCurrentUpgrade.
    /// </summary>
    public void SetCancelBuildingUpgradeAction(BuildingBase building)
    {
        actionBuilding = building;
        actionType = FinishWithMedalsPopup.ActionType.CancelUpgrade;
        SetNewTopicText(TextManager.GetText("CANCEL_BUILDING_UPGRADE"));
        SetNewBodyText(string.Format(TextManager.GetText("CANCEL_BUILDING_UPGRADE_DESCRIPTION"), 50));
        SetNewButtonText(TextManager.GetText("BUTTON_YES"));
    }

    /// <summary>
    /// OK calls the controller's SellCurrentDecoration.
    /// </summary>
    public void SetSellDecoration(BuildingBase decoration)
    {
        actionBuilding = decoration;
        actionType = FinishWithMedalsPopup.ActionType.SellDecoration;
        SetNewTopicText(TextManager.GetText("SELLING_DECORATION"));
        SetNewBodyText(string.Format(TextManager.GetText("SELLING_DECORATION_DESCRIPTION"), 10));
        SetNewButtonText(TextManager.GetText("BUTTON_YES"));
    }

    /// <summary>
    /// OK calls the controller's CancelCurrentDestroyable.
    /// </summary>
    public void SetCancelDestroyable(DestroyableBase destroyable)
    {
        this.destroyable = destroyable;
        actionType = FinishWithMedalsPopup.ActionType.CancelDestroyable;
        SetNewTopicText(TextManager.GetText("CANCEL_REMOVING_OBSTACLE"));
        SetNewBodyText(string.Format(TextManager.GetText("CANCEL_REMOVING_OBSTACLE_DESCRIPTION"), 50));
        SetNewButtonText(TextManager.GetText("BUTTON_YES"));
    }

    /// <summary>
    /// OK calls DoLeaveAlliance on the alliance sub menu; the popup is not shown here.
    /// </summary>
    public void SetLeaveAlliance()
    {
        actionType = FinishWithMedalsPopup.ActionType.LeaveAlliance;
        SetNewTopicText(TextManager.GetText("LEAVE"));
        SetNewBodyText(TextManager.GetText("LEAVE_ALLIANCE_DESCRIPTION"));
        SetNewButtonText(TextManager.GetText("BUTTON_YES"));
    }

    /// <summary>
    /// OK notifies the settings sub menu through GooglePlaySignOutHappened.
    /// </summary>
    public void SetSignOutGooglePlay()
    {
        actionType = FinishWithMedalsPopup.ActionType.SignOutGooglePlay;
        SetNewTopicText(TextManager.GetText("SIGN-OUT"));
        SetNewBodyText(TextManager.GetText("SIGN-OUT_DESCRIPTION"));
        SetNewButtonText(TextManager.GetText("SIGN-OUT"));
    }

    public void SetSignInGooglePlay()
    {
        actionType = FinishWithMedalsPopup.ActionType.SignInGooglePlay;
        SetNewTopicText(TextManager.GetText("BUTTON_CONNECT"));
        // The body joins the two legal texts with a blank line between them.
        string gamesLegalText = TextManager.GetText("GOOGLE_PLAY_GAMES_LEGAL_01") + "\n\n" + TextManager.GetText("GOOGLE_PLAY_GAMES_LEGAL_02");
        SetNewBodyText(gamesLegalText);
        SetNewButtonText(TextManager.GetText("BUTTON_CONNECT"));
    }

    /// <summary>
    /// OK stores the found game's ids and reloads; close only clears the bridge flag.
    /// </summary>
    public void ShowOldGameCenterGameFound()
    {
        if (actionType != FinishWithMedalsPopup.ActionType.OldGameCenterGameFound)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            SetNewTopicText(TextManager.GetText("GAME_FOUND_WITH_ID_ANDROID"));
            SetNewBodyText(TextManager.GetText("GAME_FOUND_WITH_ID_DESCRIPTION_ANDROID"));
            SetNewButtonText(TextManager.GetText("BUTTON_OK"));
            actionType = FinishWithMedalsPopup.ActionType.OldGameCenterGameFound;
        }
    }

    /// <summary>
    /// Depth 1000 places it above the depth-100 notices.
    /// </summary>
    public void ShowNotValidName()
    {
        if (actionType != FinishWithMedalsPopup.ActionType.NotSuitableName)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            SetNewTopicText(TextManager.GetText("NOT_SUITABLE"));
            SetNewBodyText(TextManager.GetText("NOT_SUITABLE_DESCRIPTION"));
            SetNewButtonText(TextManager.GetText("BUTTON_OK"));
            actionType = FinishWithMedalsPopup.ActionType.NotSuitableName;
            targetParent.GetComponent<UIPanel>().depth = 1000;
        }
    }

    /// <summary>
    /// The player name is formatted into the body. OK calls the chat sub menu's DoReportPlayer.
    /// </summary>
    public void SetReportAction(string name)
    {
        if (actionType != FinishWithMedalsPopup.ActionType.ReportPlayer)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            SetNewTopicText(TextManager.GetText("REPORT_PLAYER"));
            SetNewBodyText(string.Format(TextManager.GetText("REPORT_PLAYER_DESCRIPTION"), name));
            SetNewButtonText(TextManager.GetText("BUTTON_OK"));
            actionType = FinishWithMedalsPopup.ActionType.ReportPlayer;
            targetParent.GetComponent<UIPanel>().depth = 1000;
        }
    }

    /// <summary>
    /// Shows the popup but sets no text. The guard stops a second call from replacing
    /// resourcesToBuy while the prompt is open.
    /// </summary>
    public void SetNewBuyMedalsForCreatingAllianceAction(GameResource coinsToBuy)
    {
        if (actionType != FinishWithMedalsPopup.ActionType.CreateAlliance)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            actionType = FinishWithMedalsPopup.ActionType.CreateAlliance;
            resourcesToBuy = coinsToBuy;
        }
    }

    /// <summary>
    /// Converts the missing amount to medals at the matching rate and fills the labels. A resource
    /// type other than the three listed leaves the text unchanged, and the action type is never set
    /// here.
    /// </summary>
    public void SetNotEnoughResources(GameResource neededResources)
    {
        int medals = 0;
        switch (neededResources.type)
        {
            case GameResource.ResourceType.AllianceMoney:
                medals = Functions.CalculateAllianceMoneyToMedals(neededResources.amount);
                SetNotEnoughAllianceTokens(neededResources.amount, medals);
                break;
            case GameResource.ResourceType.Coins:
                medals = Functions.CalculateResourcesToMedals(neededResources.amount);
                SetNotEnoughCoins(neededResources.amount, medals);
                break;
            case GameResource.ResourceType.Supplies:
                medals = Functions.CalculateResourcesToMedals(neededResources.amount);
                SetNotEnoughSupplies(neededResources.amount, medals);
                break;
        }
    }

    /// <summary>
    /// Writes through parentScript.finishWithMedalsPopup rather than this instance directly. The
    /// button shows the medal price with the medals tag.
    /// </summary>
    public void SetNotEnoughCoins(int neededCoins, int neededMedals)
    {
        parentScript.finishWithMedalsPopup.SetNewTopicText(TextManager.GetText("NOT_ENOUGH_COINS"));
        parentScript.finishWithMedalsPopup.SetNewBodyText(string.Format(TextManager.GetText("NOT_ENOUGH_COINS_DESCRIPTION"), StringHelper.GetSpaceToResourceAmount(neededCoins)));
        parentScript.finishWithMedalsPopup.SetNewButtonText(StringHelper.GetSpaceToResourceAmount(neededMedals) + StringHelper.medalsTag);
    }

    public void SetNotEnoughSupplies(int neededSupplies, int neededMedals)
    {
        parentScript.finishWithMedalsPopup.SetNewTopicText(TextManager.GetText("NOT_ENOUGH_STEEL"));
        parentScript.finishWithMedalsPopup.SetNewBodyText(string.Format(TextManager.GetText("NOT_ENOUGH_STEEL_DESCRIPTION"), StringHelper.GetSpaceToResourceAmount(neededSupplies)));
        parentScript.finishWithMedalsPopup.SetNewButtonText(StringHelper.GetSpaceToResourceAmount(neededMedals) + StringHelper.medalsTag);
    }

    public void SetNotEnoughAllianceTokens(int neededAllianceMoney, int neededMedals)
    {
        parentScript.finishWithMedalsPopup.SetNewTopicText(TextManager.GetText("NOT_ENOUGH_ALLIANCE_TOKENS"));
        parentScript.finishWithMedalsPopup.SetNewBodyText(string.Format(TextManager.GetText("NOT_ENOUGH_ALLIANCE_TOKENS_DESCRIPTION"), StringHelper.GetSpaceToResourceAmount(neededAllianceMoney)));
        parentScript.finishWithMedalsPopup.SetNewButtonText(StringHelper.GetSpaceToResourceAmount(neededMedals) + StringHelper.medalsTag);
    }

    /// <summary>
    /// Generic overload for callers that already know both amounts.
    /// </summary>
    public void SetNotEnoughResources(int neededResources, int neededMedals)
    {
        parentScript.finishWithMedalsPopup.SetNewTopicText(TextManager.GetText("NOT_ENOUGH_RESOURCES"));
        parentScript.finishWithMedalsPopup.SetNewBodyText(string.Format(TextManager.GetText("NOT_ENOUGH_RESOURCES_DESCRIPTION"), StringHelper.GetSpaceToResourceAmount(neededResources)));
        parentScript.finishWithMedalsPopup.SetNewButtonText(StringHelper.GetSpaceToResourceAmount(neededMedals) + StringHelper.medalsTag);
    }

    /// <summary>
    /// Looks up child objects named Sprite and Label under flagSection, so renaming them breaks
    /// this. The language itself is applied only on OK.
    /// </summary>
    public void ChangeLanguage(LocalizationLanguages ll, string language, string flagSpriteName)
    {
        languageSelection = ll;
        parentScript.ShowFinishWithMedalsPopup(true);
        SetNewTopicText(TextManager.GetText("CHANGE_LANGUAGE_TITLE"));
        SetNewBodyText(string.Empty);
        flagSection.SetActive(true);
        flagSection.transform.Find("Sprite").GetComponent<UISprite>().spriteName = flagSpriteName;
        flagSection.transform.Find("Label").GetComponent<UILabel>().text = language;
        SetNewButtonText(TextManager.GetText("BUTTON_OK"));
        actionType = FinishWithMedalsPopup.ActionType.ChangeLanguage;
    }

    /// <summary>
    /// Topic and body come from LocalizationHelper for the packet's resource type. The body
    /// receives the medal price first, then the packet amount.
    /// </summary>
    public void ShowResourceBuyConfirmationPopup(int neededMedals, GameResource resourcePacket)
    {
        parentScript.ShowFinishWithMedalsPopup(true);
        SetNewTopicText(LocalizationHelper.GetFillQuestionTopic(resourcePacket.type));
        SetNewBodyText(string.Format(LocalizationHelper.GetFillQuestionBody(resourcePacket.type), StringHelper.GetSpaceToResourceAmount(neededMedals), StringHelper.GetSpaceToResourceAmount(resourcePacket.amount)));
        SetNewButtonText(StringHelper.GetSpaceToResourceAmount(neededMedals) + StringHelper.medalsTag);
        actionType = FinishWithMedalsPopup.ActionType.ResourceBuyConfirmation;
    }

    /// <summary>
    /// The body receives the medal price first, then the number of days.
    /// </summary>
    public void ShowShieldConfirmationPopup(int days, int neededMedals)
    {
        parentScript.ShowFinishWithMedalsPopup(true);
        SetNewTopicText(TextManager.GetText("SHIELD_BUY_CONFIRMATION_TITLE"));
        SetNewBodyText(string.Format(TextManager.GetText("SHIELD_BUY_CONFIRMATION_DESCRIPTION"), neededMedals, days));
        SetNewButtonText(StringHelper.GetSpaceToResourceAmount(neededMedals) + StringHelper.medalsTag);
        actionType = FinishWithMedalsPopup.ActionType.ShieldBuyConfirmation;
    }

    /// <summary>
    /// The button shows alliance money with the alliance tag, not medals.
    /// </summary>
    public void ShowBoostConfirmationPopup(string boostText, int neededAllianceMoney, CallAfterPositiveButton callThisAfterPositiveAction)
    {
        parentScript.ShowFinishWithMedalsPopup(true);
        SetNewTopicText(TextManager.GetText("BOOST_CONFIRMATION"));
        SetNewBodyText(boostText);
        SetNewButtonText(StringHelper.GetSpaceToResourceAmount(neededAllianceMoney) + StringHelper.allianceTag);
        callAfterPositiveButton = callThisAfterPositiveAction;
        actionType = FinishWithMedalsPopup.ActionType.BoostConfirmation;
    }

    /// <summary>
    /// The stored callback does the finishing on OK; a true result keeps the popup open.
    /// </summary>
    public void ShowFinishUpgradeConfirmationPopup(Base.BuildingType buildingType, int neededMedals, CallAfterPositiveButton callThisAfterPositiveAction)
    {
        parentScript.ShowFinishWithMedalsPopup(true);
        SetNewTopicText(TextManager.GetText("FINISH_NOW_TOPIC"));
        SetNewBodyText(string.Format(TextManager.GetText("FINISH_NOW_UPGRADE_DESCRIPTION"), LocalizationHelper.GetLocalizedBuildingType(buildingType), neededMedals));
        SetNewButtonText(StringHelper.GetSpaceToResourceAmount(neededMedals) + StringHelper.medalsTag);
        callAfterPositiveButton = callThisAfterPositiveAction;
        actionType = FinishWithMedalsPopup.ActionType.FinishUpgradeConfirmation;
    }
    
    /// <summary>
    /// Same flow as the upgrade version, using the build description.
    /// </summary>
    public void ShowFinishBuildConfirmationPopup(Base.BuildingType buildingType, int neededMedals, CallAfterPositiveButton callThisAfterPositiveAction)
    {
        parentScript.ShowFinishWithMedalsPopup(true);
        SetNewTopicText(TextManager.GetText("FINISH_NOW_TOPIC"));
        SetNewBodyText(string.Format(TextManager.GetText("FINISH_NOW_BUILD_DESCRIPTION"), LocalizationHelper.GetLocalizedBuildingType(buildingType), neededMedals));
        SetNewButtonText(StringHelper.GetSpaceToResourceAmount(neededMedals) + StringHelper.medalsTag);
        callAfterPositiveButton = callThisAfterPositiveAction;
        actionType = FinishWithMedalsPopup.ActionType.FinishBuildConfirmation;
    }

    /// <summary>
    /// The button shows the medal price. OK runs the callback.
    /// </summary>
    public void ShowRequestResetConfirmationPopup(int neededMedals, CallAfterPositiveButton callThisAfterPositiveAction)
    {
        parentScript.ShowFinishWithMedalsPopup(true);
        SetNewTopicText(TextManager.GetText("GENERIC_ARE_YOU_SURE_TOPIC"));
        SetNewBodyText(TextManager.GetText("REQUEST_SKIP"));
        SetNewButtonText(StringHelper.GetSpaceToResourceAmount(neededMedals) + StringHelper.medalsTag);
        callAfterPositiveButton = callThisAfterPositiveAction;
        actionType = FinishWithMedalsPopup.ActionType.RequestResetConfirmation;
    }

    /// <summary>
    /// The kicked player's name is formatted into the body. OK runs the callback.
    /// </summary>
    public void ShowKickAlliancePlayer(string kickTargetName, CallAfterPositiveButton callThisAfterPositiveAction)
    {
        parentScript.ShowFinishWithMedalsPopup(true);
        SetNewTopicText(TextManager.GetText("GENERIC_ARE_YOU_SURE_TOPIC"));
        SetNewBodyText(string.Format(TextManager.GetText("KICK_CONFIRMATION"), kickTargetName));
        SetNewButtonText(TextManager.GetText("BUTTON_KICK_OUT"));
        callAfterPositiveButton = callThisAfterPositiveAction;
        actionType = FinishWithMedalsPopup.ActionType.KickAllianceMemberConfirmation;
    }
    
    public void ShowDeleteBoardMessage(CallAfterPositiveButton callThisAfterPositiveAction)
    {
        parentScript.ShowFinishWithMedalsPopup(true);
        SetNewTopicText(TextManager.GetText("DELETE_BOARD_MESSAGE_TOPIC"));
        SetNewBodyText(TextManager.GetText("DELETE_BOARD_MESSAGE_DESCRIPTION"));
        SetNewButtonText(TextManager.GetText("BUTTON_YES"));
        callAfterPositiveButton = callThisAfterPositiveAction;
        actionType = FinishWithMedalsPopup.ActionType.DeleteBoardMessageConfirmation;
    }
    
    public void ShowDiscardBoardMessage(CallAfterPositiveButton callThisAfterPositiveAction)
    {
        parentScript.ShowFinishWithMedalsPopup(true);
        SetNewTopicText(TextManager.GetText("DISCARD_BOARD_MESSAGE_TOPIC"));
        SetNewBodyText(TextManager.GetText("DISCARD_BOARD_MESSAGE_DESCRIPTION"));
        SetNewButtonText(TextManager.GetText("BUTTON_YES"));
        callAfterPositiveButton = callThisAfterPositiveAction;
        actionType = FinishWithMedalsPopup.ActionType.DiscardBoardMessageConfirmation;
    }
    
    /// <summary>
    /// No OK branch exists for this type, so OK just closes the popup.
    /// </summary>
    public void ShowMaxBoardMessagesComplain()
    {
        parentScript.ShowFinishWithMedalsPopup(true);
        SetNewTopicText(TextManager.GetText("MAX_MESSAGES_BOARD_TOPIC"));
        SetNewBodyText(TextManager.GetText("MAX_MESSAGES_BOARD_DESCRIPTION"));
        SetNewButtonText(TextManager.GetText("BUTTON_OK"));
        actionType = FinishWithMedalsPopup.ActionType.MaxMessagesOnBoardComplain;
    }

    /// <summary>
    /// OK runs the stored callback; the popup closes unless the callback returns true.
    /// </summary>
    public void ExternalLinkWarningPopup(CallAfterPositiveButton callThisAfterPositiveAction)
    {
        parentScript.ShowFinishWithMedalsPopup(true);
        SetNewTopicText(TextManager.GetText("WARNING_TITLE"));
        SetNewBodyText(TextManager.GetText("WARNING_DESCRIPTION"));
        SetNewButtonText(TextManager.GetText("BUTTON_GO"));
        callAfterPositiveButton = callThisAfterPositiveAction;
        actionType = FinishWithMedalsPopup.ActionType.CheckBeforeOpeningExternalLink;
    }

    /// <summary>
    /// Clears the follow-up and the context of the upgrade, build and training actions after every
    /// OK. Other stored context (destroyable, boost, mine, tesla and card fields) persists until
    /// its setter overwrites it.
    /// </summary>
    private void ResetActionValues()
    {
        additionalAction = FinishWithMedalsPopup.ActionType.NONE;
        resourcesToBuy = null;
        actionBuilding = null;
        unitToTrain = UnitBase.UnitType.NONE;
        trainAmount = 0;
    }


    /// <summary>
    /// The flag is cleared before showing, so Update doesn't reopen the notice on the next frame.
    /// actionType is left as it is.
    /// </summary>
    public void setActionAfterBuySuc(string topic, string body) {

        GVar.Instance.NeedToPopUpBuyFinish = false;

        parentScript.ShowFinishWithMedalsPopup(true);
        SetNewTopicText(topic);
        SetNewBodyText(body);
        SetNewButtonText(TextManager.GetText("BUY_OK"));
    }

    /// <summary>
    /// Same one-shot pattern for a successful redeem; the body is passed in by Update.
    /// </summary>
    public void setActionRedeemSucs(string topic, string body) {
        GVar.Instance.NeedShowRedeemSucs = false;
        parentScript.ShowFinishWithMedalsPopup(true);
        SetNewTopicText(topic);
        SetNewBodyText(body);
        SetNewButtonText(TextManager.GetText("BUY_OK"));
        
    }

    /// <summary>
    /// One-shot notice for a failed redeem.
    /// </summary>
    public void setActionRedeemFail(string topic, string body) {
        GVar.Instance.NeedShowRedeemFail = false;
        parentScript.ShowFinishWithMedalsPopup(true);
        SetNewTopicText(topic);
        SetNewBodyText(body);
        SetNewButtonText(TextManager.GetText("BUY_OK"));
    }

    /// <summary>
    /// One-shot gift notice, cleared by its own flag.
    /// </summary>
    public void setActionRookieGift(string topic, string body) {

        GVar.Instance.NeedToPopUpBuyRookieGift = false;
        parentScript.ShowFinishWithMedalsPopup(true);
        SetNewTopicText(topic);
        SetNewBodyText(body);
        SetNewButtonText(TextManager.GetText("BUY_OK"));

    }

    /// <summary>
    /// One-shot gift notice, cleared by its own flag.
    /// </summary>
    public void setActionChariotGift(string topic, string body) {

        GVar.Instance.NeedToPopUpBuyChariotGift = false;
        parentScript.ShowFinishWithMedalsPopup(true);
        SetNewTopicText(topic);
        SetNewBodyText(body);
        SetNewButtonText(TextManager.GetText("BUY_OK"));

    }

    /// <summary>
    /// Mirrors SetNewBuyMedalsForCreatingAllianceAction for a paid random battle, with the same
    /// guard against replacing resourcesToBuy while open.
    /// </summary>
    public void SetNewBuyMedalsForRandomBattle(GameResource coinsToBuy)
    {
        if (actionType != FinishWithMedalsPopup.ActionType.RandomBattle)
        {
            parentScript.ShowFinishWithMedalsPopup(true);
            actionType = FinishWithMedalsPopup.ActionType.RandomBattle;
            resourcesToBuy = coinsToBuy;
        }
    }
}
