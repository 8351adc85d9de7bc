/*
 * Drives the find-match screen, where the player starts a random attack, an alliance war attack or
 * a single-player campaign mission. Start caches the three buttons' home positions and the ten
 * mission nodes; PopulateSubMenu builds the campaign list once, then refreshes war info and labels
 * each time the menu opens. ChangeFindMatchStateTo tears down the current state before setting up
 * the new one, and the campaign window is filled by InitCurrentCampaign followed by
 * InitCurrentMission. Each attack path sets hasSceneLoadStarted, fades in black clouds and calls
 * the matching GoTo method by name once the fade time has passed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FindMatchSubMenu : SubMenuBase
{
	public GameObject campaignMissionButton;
	public GameObject randomOpponentButton;
	public GameObject allianceAttackButton;
	public UILabel warInfoText;
	public GameObject singlePlayerWindow;
	public GameObject BackButton;
	public UISprite allianceFrame;
	public UISprite allianceBanner;
	public GameObject allianceBotDark;
	public UISprite allianceBling;
	public UISprite allianceBlingF;
	public UILabel campaignsBulletsTotalLabel;
	/// <summary>
	/// Starts as MainScreen, the enum's first value, and is changed only through
	/// ChangeFindMatchStateTo, which reads the old value before overwriting it.
	/// </summary>
	private FindMatchSubMenu.FindMatchState ourFindMatchState;
	/// <summary>
	/// Home positions of the random, campaign and alliance buttons, captured by StoreDefaultValues
	/// in Start; every tween back to rest targets these.
	/// </summary>
	private Vector3 centerButtonDefaultLocalPosition;
	private Vector3 leftButtonDefaultLocalPosition;
	private Vector3 rightButtonDefaultLocalPosition;
	/// <summary>
	/// Length in seconds of every button position tween this class starts.
	/// </summary>
	private readonly float buttonToCenterTweenDuration = 0.15f;
	/// <summary>
	/// Index of the highlighted mission in the current campaign, used both for missionObjectsList
	/// and for the campaign's missions list.
	/// </summary>
	private int selectedMission;
	public UILabel steelLootLabel;
	public UILabel coinsLootLabel;
	public GameObject singlePlayerMapItem;
	/// <summary>
	/// Filled in Start with exactly ten entries, one per "Mission N" child of singlePlayerMapItem,
	/// in order.
	/// </summary>
	public List<FindMatchSubMenu.MissionObjects> missionObjectsList = new List<FindMatchSubMenu.MissionObjects>();
	public GameObject clonableCampaignListItem;
	/// <summary>
	/// Row of the campaign list that carries the highlight and the orange name; CampaignSelected
	/// compares against it to ignore repeat clicks.
	/// </summary>
	private GameObject currentlySelectedCampaignGO;
	/// <summary>
	/// Guards PopulateSubMenu so the campaign rows are cloned only once; a second run would add a
	/// duplicate set of rows.
	/// </summary>
	private bool isCampaignMenuPopulated;
	private float findMatchSubMenuLastClickTime;
	/// <summary>
	/// Set by each FadeIn method; once true, every click handler that checks it returns at once.
	/// </summary>
	private bool hasSceneLoadStarted;
	/// <summary>
	/// Offset added to the campaign button's home position when the campaign window opens; set in
	/// Start from the screen type.
	/// </summary>
	private Vector3 campaignMissionOffset;
	/// <summary>
	/// Rest position of warInfoText; InitWarInfo restores it before deciding whether to move the
	/// label.
	/// </summary>
	private Vector3 allianceAttackTimeOriginalPos;
	/// <summary>
	/// Lets ShowSinglePlayerWindow position the back button only the first time the window is
	/// shown.
	/// </summary>
	private bool needsBackReposition = true;

	private void LocalizeSinglePlayerWindow()
	{
		// The font is swapped before the text is set so the new string renders with the right font
		// for the current language.
		GUIHelper.ChangeToAsianFontIfNeeded(this.singlePlayerWindow.transform.Find("Panel/AvailableLoot").GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
		this.singlePlayerWindow.transform.Find("Panel/AvailableLoot").GetComponent<UILabel>().text = TextManager.GetText("AVAILABLE_LOOT_COLON");
	}

	private void LocalizeNeededElements()
	{
		// Each of the three button headers gets the same two steps: font swap, then localized
		// text.
		GUIHelper.ChangeToAsianFontIfNeeded(this.campaignMissionButton.transform.Find("Label - Header").GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
		this.campaignMissionButton.transform.Find("Label - Header").GetComponent<UILabel>().text = TextManager.GetText("HEADER_CAMPAIGN");
		GUIHelper.ChangeToAsianFontIfNeeded(this.randomOpponentButton.transform.Find("Label - Header").GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
		this.randomOpponentButton.transform.Find("Label - Header").GetComponent<UILabel>().text = TextManager.GetText("HEADER_RANDOM_ENEMY");
		GUIHelper.ChangeToAsianFontIfNeeded(this.allianceAttackButton.transform.Find("Label - Header").GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
		this.allianceAttackButton.transform.Find("Label - Header").GetComponent<UILabel>().text = TextManager.GetText("HEADER_WAR_ATTACK");
	}

	private void RepositionCloseButton()
	{
		// Only UI roots of phone height need the close button moved; all other layouts keep its
		// scene position.
		if (!AspectRatioHelper.IsUIRootIphoneHeight())
		{
			return;
		}
		Transform transform = this.targetParent.transform.Find("Button - X");
		if (transform == null)
		{
			return;
		}
		Vector3 localPosition = transform.localPosition;
		int manualHeight = GameObject.FindGameObjectWithTag("SecondCamera").transform.parent.GetComponent<UIRoot>().manualHeight;
		// Places the button at 93% of half the UI width. Example: manualHeight 640 and aspect
		// ratio 1.775 give 640 × 1.775 / 2 × 0.93 ≈ 528.2.
		localPosition.x = (float)manualHeight * AspectRatioHelper.GetAr() / 2f * 0.93f;
		transform.localPosition = localPosition;
	}

	private void ScaleBgImages()
	{
		// Both background halves must exist; if either is missing the method leaves both
		// untouched.
		if (this.targetParent.transform.Find("Texture - BG Left") == null || this.targetParent.transform.Find("Texture - BG Right") == null)
		{
			return;
		}
		UITexture leftTexture = this.targetParent.transform.Find("Texture - BG Left").GetComponent<UITexture>();
		UITexture rightTexture = this.targetParent.transform.Find("Texture - BG Right").GetComponent<UITexture>();
		// The two textures sit side by side, so they cover the screen without stretching only
		// while the aspect ratio stays at or below twice one texture's width-to-height ratio.
		float textureRatio = (float)leftTexture.width / (float)leftTexture.height;
		float ratioLimit = 2f * textureRatio;
		if (AspectRatioHelper.GetAr() > ratioLimit)
		{
			int manualHeight = GameObject.FindGameObjectWithTag("SecondCamera").transform.parent.GetComponent<UIRoot>().manualHeight;
			// Each half becomes half the UI width plus one unit, and its height follows the
			// texture ratio plus one. Example: a 1024×1024 texture (ratio 1, limit 2),
			// manualHeight 640 and aspect ratio 2.165 give width ceil(692.8)+1 = 694 and height
			// 695.
			int halfWidth = Mathf.CeilToInt(manualHeight * AspectRatioHelper.GetAr() / 2f) + 1;
			int textureHeight = Mathf.CeilToInt(halfWidth / textureRatio) + 1;
			leftTexture.width = halfWidth;
			leftTexture.height = textureHeight;
			rightTexture.width = halfWidth;
			rightTexture.height = textureHeight;
			// The colliders get the same size as the resized textures so the backgrounds still
			// catch touches across their full area.
			Vector3 colliderSize = new Vector3(halfWidth, textureHeight, 0f);
			this.targetParent.transform.Find("Texture - BG Left").GetComponent<BoxCollider>().size = colliderSize;
			this.targetParent.transform.Find("Texture - BG Right").GetComponent<BoxCollider>().size = colliderSize;
		}
	}

	private void CollectCampaignObjects()
	{
		// The count is fixed at ten, and the scene must hold children named "Mission 1" through
		// "Mission 10" with the sub-paths below, or Find returns null and the gameObject access
		// throws.
		for (int i = 0; i < 10; i++)
		{
			FindMatchSubMenu.MissionObjects missionObjects = new FindMatchSubMenu.MissionObjects();
			missionObjects.missionRoot = this.singlePlayerMapItem.transform.Find("Mission " + (i + 1)).gameObject;
			missionObjects.lockedSprite = missionObjects.missionRoot.transform.Find("Locked").gameObject;
			missionObjects.selectedSprite = missionObjects.missionRoot.transform.Find("Selected").gameObject;
			missionObjects.unlockedSprite = missionObjects.missionRoot.transform.Find("Unlocked/UnlockedSprite").gameObject;
			missionObjects.attackButton = missionObjects.missionRoot.transform.Find("AttackButton").gameObject;
			missionObjects.missionName = missionObjects.missionRoot.transform.Find("MissionNameLabel").gameObject;
			missionObjects.bullet1 = missionObjects.missionRoot.transform.Find("Bullets/Bullet1").gameObject;
			missionObjects.bullet2 = missionObjects.missionRoot.transform.Find("Bullets/Bullet2").gameObject;
			missionObjects.bullet3 = missionObjects.missionRoot.transform.Find("Bullets/Bullet3").gameObject;
			this.missionObjectsList.Add(missionObjects);
			// The first node's attack button is handed to the tutorial menu as its target for the
			// first campaign level.
			if (i == 0)
			{
				ControllerHelper.inGameGUIController.tutorialSubMenu.singlePlayerCampaignLevel1Object = missionObjects.attackButton;
			}
		}
	}

	private void InitCurrentCampaign()
	{
		// Reads the campaign picked by PopulateSubMenu or ChangeCampaign from the shared global
		// state.
		SinglePlayerCampaign singlePlayerCampaign = GVar.Instance.user.singlePlayerCampaigns[GVar.Instance.currentSinglePlayerCampaign];
		GUIHelper.ChangeToAsianFontIfNeeded(this.singlePlayerWindow.transform.Find("Label - Current Campaign").GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
		this.singlePlayerWindow.transform.Find("Label - Current Campaign").GetComponent<UILabel>().text = LocalizationHelper.GetCampaignName(GVar.Instance.currentSinglePlayerCampaign);
		// The map background sprite name is built from the one-based campaign number, so campaign
		// index 2 selects "HD_campaignMap_03_wide".
		this.singlePlayerWindow.transform.Find("SinglePlayerPanel/UIGrid/Item/BG").GetComponent<UISprite>().spriteName = "HD_campaignMap_0" + (GVar.Instance.currentSinglePlayerCampaign + 1).ToString() + "_wide";
		// Mission i is drawn on node i. A campaign with more than ten missions would index past
		// missionObjectsList.
		for (int i = 0; i < singlePlayerCampaign.missions.Count; i++)
		{
			FindMatchSubMenu.MissionObjects missionObjects = this.missionObjectsList[i];
			GUIHelper.ChangeToAsianFontIfNeeded(missionObjects.attackButton.transform.Find("Label").GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
			missionObjects.attackButton.transform.Find("Label").GetComponent<UILabel>().text = TextManager.GetText("BUTTON_ATTACK");
			// Every attack button is hidden first; only the selected unlocked mission has it
			// turned back on below.
			missionObjects.attackButton.SetActive(false);
			// Each node shows exactly one of three states: locked, unlocked, or selected (selected
			// needs the mission to be unlocked and to be the highlighted index).
			if (singlePlayerCampaign.missions[i].unlocked)
			{
				missionObjects.lockedSprite.SetActive(false);
				if (i == this.selectedMission)
				{
					missionObjects.unlockedSprite.SetActive(false);
					missionObjects.selectedSprite.SetActive(true);
					missionObjects.attackButton.SetActive(true);
				}
				else
				{
					missionObjects.selectedSprite.SetActive(false);
					missionObjects.unlockedSprite.SetActive(true);
				}
			}
			else
			{
				missionObjects.selectedSprite.SetActive(false);
				missionObjects.unlockedSprite.SetActive(false);
				missionObjects.lockedSprite.SetActive(true);
			}
			// Stars map to lit bullets from the left; any value other than 1, 2 or 3, including 0,
			// hides all three.
			if (singlePlayerCampaign.missions[i].stars == 3)
			{
				missionObjects.bullet1.SetActive(true);
				missionObjects.bullet2.SetActive(true);
				missionObjects.bullet3.SetActive(true);
			}
			else if (singlePlayerCampaign.missions[i].stars == 2)
			{
				missionObjects.bullet1.SetActive(true);
				missionObjects.bullet2.SetActive(true);
				missionObjects.bullet3.SetActive(false);
			}
			else if (singlePlayerCampaign.missions[i].stars == 1)
			{
				missionObjects.bullet1.SetActive(true);
				missionObjects.bullet2.SetActive(false);
				missionObjects.bullet3.SetActive(false);
			}
			else
			{
				missionObjects.bullet1.SetActive(false);
				missionObjects.bullet2.SetActive(false);
				missionObjects.bullet3.SetActive(false);
			}
			GUIHelper.ChangeToAsianFontIfNeeded(missionObjects.missionName.GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
			if (i == this.selectedMission)
			{
				missionObjects.missionName.GetComponent<UILabel>().color = ColorHelper.upgradeOrange;
			}
			else
			{
				missionObjects.missionName.GetComponent<UILabel>().color = Color.white;
			}
			missionObjects.missionName.GetComponent<UILabel>().text = TextManager.GetText("MISSION") + " " + (i + 1);
		}
		// Scrolls the map so the selected node comes into view: index 0 maps to 0 and index 9 to
		// 1, so mission index 4 gives a drag amount of about 0.444.
		this.singlePlayerMapItem.transform.parent.parent.GetComponent<UIScrollView>().SetDragAmount((float)this.selectedMission / 9f, 0f, false);
		// On phone-height layouts the first mission is also nudged 30 units to the right after the
		// scroll.
		if (this.selectedMission == 0 && AspectRatioHelper.IsUIRootIphoneHeight())
		{
			this.singlePlayerMapItem.transform.parent.parent.GetComponent<UIScrollView>().MoveRelative(new Vector3(30f, 0f, 0f));
		}
	}

	private void InitCurrentMission()
	{
		// Fills the loot labels and the attack button for selectedMission; call it after
		// InitCurrentCampaign, which hides every attack button first.
		SinglePlayerMission mission = GVar.Instance.user.singlePlayerCampaigns[GVar.Instance.currentSinglePlayerCampaign].GetMission(this.selectedMission);
		FindMatchSubMenu.MissionObjects missionObjects = this.missionObjectsList[this.selectedMission];
		if (mission != null && missionObjects != null)
		{
			if (mission.unlocked)
			{
				missionObjects.attackButton.SetActive(true);
			}
			// Remaining loot is the maximum minus what was already taken, clamped at zero.
			// Example: maxCoins 5000 and stolenCoins 1200 show 3800; 6000 stolen shows 0.
			this.coinsLootLabel.GetComponent<UILabel>().text = StringHelper.GetSpaceToResourceAmount(Mathf.Max(mission.maxCoins - mission.stolenCoins, 0)) + StringHelper.coinsTag;
			this.steelLootLabel.GetComponent<UILabel>().text = StringHelper.GetSpaceToResourceAmount(Mathf.Max(mission.maxSupplies - mission.stolenSupplies, 0)) + StringHelper.steelTag;
		}
	}

	public void PopulateCampaignList()
	{
		// The template is switched on so that each clone starts active, then switched off again
		// after the loop so only the clones show.
		this.clonableCampaignListItem.SetActive(true);
		for (int i = 0; i < GVar.Instance.user.singlePlayerCampaigns.Count; i++)
		{
			SinglePlayerCampaign singlePlayerCampaign = GVar.Instance.user.singlePlayerCampaigns[i];
			GameObject gameObject = NGUITools.AddChild(this.clonableCampaignListItem.transform.parent.gameObject, this.clonableCampaignListItem);
			// Rows are named "Campaign N" (one-based); CampaignSelected parses N back out of this
			// name, so the format must stay as it is.
			gameObject.name = "Campaign " + (i + 1);
			GUIHelper.ChangeToAsianFontIfNeeded(gameObject.transform.Find("CampaignNameLabel").GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
			gameObject.transform.Find("CampaignNameLabel").GetComponent<UILabel>().text = LocalizationHelper.GetCampaignName(i);
			// The total of 30 matches ten mission nodes with up to three bullets each.
			gameObject.transform.Find("BulletsLabel").GetComponent<UILabel>().text = singlePlayerCampaign.GetCollectedBullets() + "/30";
			// Odd rows get the dark background, so rows alternate between light and dark.
			if (i % 2 == 1)
			{
				gameObject.transform.Find("Button - Select").GetComponent<UIButton>().normalSprite = "HD_alliance_row_BG_dark";
				gameObject.transform.Find("Button - Select/BG").GetComponent<UISprite>().spriteName = "HD_alliance_row_BG_dark";
			}
			// The row for the current campaign is remembered and shown with an orange name; every
			// other row has its highlight made transparent.
			if (i == GVar.Instance.currentSinglePlayerCampaign)
			{
				this.currentlySelectedCampaignGO = gameObject;
				GUIHelper.ChangeToAsianFontIfNeeded(gameObject.transform.Find("CampaignNameLabel").GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
				gameObject.transform.Find("CampaignNameLabel").GetComponent<UILabel>().text = ColorHelper.ColorToNguiHex(ColorHelper.upgradeOrange) + LocalizationHelper.GetCampaignName(i);
			}
			else
			{
				gameObject.transform.Find("SelectedHighLight").GetComponent<UISprite>().color = Color.clear;
			}
		}
		this.clonableCampaignListItem.SetActive(false);
		// The grid is repositioned after the clones are added and the template is hidden, so the
		// hidden template takes no space in the layout.
		this.clonableCampaignListItem.transform.parent.GetComponent<UIGrid>().Reposition();
		this.clonableCampaignListItem.transform.parent.parent.GetComponent<UIScrollView>().ResetPosition();
	}

	private void InitWarInfo()
	{
		GUIHelper.ChangeToAsianFontIfNeeded(this.warInfoText, this.parentScript.asianFontLoader.LoadCorrectAsianFont());
		GameResource gameResource = new GameResource(GVar.Instance.GetPriceOfFindNextEnemy(), GameResource.ResourceType.Coins);
		// Holds an NGUI color prefix that turns the price red when the user cannot afford it;
		// otherwise it stays empty and adds nothing.
		string empty = string.Empty;
		if (!GVar.Instance.user.CanAfford(gameResource))
		{
			empty = ColorHelper.ColorToNguiHex(ColorHelper.negativeRed);
		}
		// Resets the label first, so a move made in the no-alliance case below does not carry over
		// to a later refresh.
		this.warInfoText.transform.localPosition = this.allianceAttackTimeOriginalPos;
		// An active war needs both a war id and an alliance id: the highlight is shown, the time
		// left is displayed and the attack price is shown in white, in red if unaffordable.
		if (GVar.Instance.user.allianceWarId > 0 && GVar.Instance.user.allianceId > 0L)
		{
			this.allianceBotDark.gameObject.SetActive(false);
			this.allianceBling.gameObject.SetActive(true);
			this.allianceBlingF.gameObject.SetActive(true);
			Debug.Log(string.Concat(new object[]
			{
				"End time: ",
				GVar.Instance.user.GetCurrentWarEndTime(),
				"current: ",
				GVar.Instance.timestamp
			}));
			TimeSpan timeSpan = GVar.Instance.user.GetCurrentWarEndTime() - GVar.Instance.timestamp;
			this.warInfoText.text = TextManager.GetText("WAR_ENDS_IN_COLON") + TimerHandler.GetStringFromTimeSpan(timeSpan, 2);
			this.allianceAttackButton.transform.Find("Label - Stats").GetComponent<UILabel>().color = Color.white;
			this.allianceAttackButton.transform.Find("Label - Stats").GetComponent<UILabel>().text = empty + gameResource;
		}
		else
		{
			this.allianceBotDark.gameObject.SetActive(true);
			this.allianceBling.gameObject.SetActive(false);
			this.allianceBlingF.gameObject.SetActive(false);
			if (GVar.Instance.user.allianceId > 0L)
			{
				TimeSpan timeSpan2 = GVar.Instance.user.nextWarStartTime - GVar.Instance.timestamp;
				// DateTime.MinValue means no war is scheduled, so no countdown is built from it.
				if (GVar.Instance.user.nextWarStartTime == DateTime.MinValue)
				{
					this.warInfoText.text = TextManager.GetText("NO_SCHEDULED_WARS");
				}
				else
				{
					this.warInfoText.text = TextManager.GetText("NEXT_WAR_STARTS_IN") + TimerHandler.GetStringFromTimeSpan(timeSpan2, 2);
				}
				// In an alliance without an active war the price is shown greyed out, with the
				// coin tag also swapped for its grey form.
				this.allianceAttackButton.transform.Find("Label - Stats").GetComponent<UILabel>().color = Color.gray;
				this.allianceAttackButton.transform.Find("Label - Stats").GetComponent<UILabel>().text = gameResource.ToString().Replace(StringHelper.coinsTag, StringHelper.coinsTagGrey);
			}
			else
			{
				// Without an alliance the info text takes the stats label's place and the stats
				// label is emptied.
				this.warInfoText.text = TextManager.GetText("BUBBLE_AllianceBuilding");
				this.warInfoText.transform.localPosition = this.allianceAttackButton.transform.Find("Label - Stats").localPosition;
				this.allianceAttackButton.transform.Find("Label - Stats").GetComponent<UILabel>().text = string.Empty;
			}
		}
		// The banner and frame are shown only for alliance members, drawn from the user's stored
		// banner and frame numbers.
		if (GVar.Instance.user.allianceId > 0L)
		{
			this.allianceBanner.gameObject.SetActive(true);
			this.allianceFrame.gameObject.SetActive(true);
			GUIHelper.SetBannerAndFrame(this.allianceBanner, this.allianceFrame, GVar.Instance.user.allianceBannerNumber, GVar.Instance.user.allianceFrameNumber, true);
		}
		else
		{
			this.allianceBanner.gameObject.SetActive(false);
			this.allianceFrame.gameObject.SetActive(false);
		}
	}

	private void Start()
	{
		// StoreDefaultValues must run before any tween moves the buttons, or the cached home
		// positions would be wrong.
		this.StoreDefaultValues();
		this.CollectCampaignObjects();
		this.ScaleBgImages();
		this.RepositionCloseButton();
		if (AspectRatioHelper.IsUIRootIphoneHeight())
		{
			// Phone layouts move the campaign button up and to the left, scaled by the
			// phone-to-pad height ratio; other layouts move it straight up by 100 units.
			this.campaignMissionOffset = new Vector3(-100f, 69f, 0f) * AspectRatioHelper.phonePadHeightRatio;
		}
		else
		{
			this.campaignMissionOffset = new Vector3(0f, 100f, 0f);
		}
		// Captured after layout setup, so InitWarInfo can always restore this position.
		this.allianceAttackTimeOriginalPos = this.warInfoText.transform.localPosition;
	}

	public FindMatchSubMenu.FindMatchState GetFindMatchState()
	{
		return this.ourFindMatchState;
	}

	private void Update()
	{
	}

	protected override void PopulateSubMenu()
	{
		// The first opening picks the campaign and mission and builds the list; later openings
		// only refresh the war info and the button labels.
		if (!this.isCampaignMenuPopulated)
		{
			// Picks the last campaign the player has opened and tells the server about it when
			// playing online.
			GVar.Instance.currentSinglePlayerCampaign = this.GetIndexOfHighestCampaignUnlock();
			if (GVar.Instance.loadFromNet)
			{
				NetClient.SendCommand("CurrentCampaignChanged", GVar.Instance.currentSinglePlayerCampaign);
			}
			// Opens on the highest unlocked mission of that campaign.
			this.selectedMission = GVar.Instance.user.singlePlayerCampaigns[GVar.Instance.currentSinglePlayerCampaign].FindHighestUnlockedMission();
			this.PopulateCampaignList();
			this.isCampaignMenuPopulated = true;
			this.BackButton.SetActive(false);
		}
		this.InitWarInfo();
		this.LocalizeNeededElements();
	}

	public override void HideSubMenu(bool withAnimation)
	{
		// The hide delay is reset to 0.7 seconds on every call, before the null check.
		this.hideDelay = 0.7f;
		if (this.targetParent == null)
		{
			return;
		}
		base.CancelInvoke("DelayActiveOffers");
		if (withAnimation)
		{
			this.isTransitionAnimationOnGoing = true;
			base.StartCoroutine(this.DoHideAnimationAfterDelay(this.hideDelay));
			// Animates the main frame on the main screen, and the campaign window's frame in any
			// other state.
			if (this.ourFindMatchState == FindMatchSubMenu.FindMatchState.MainScreen)
			{
				this.targetParent.GetComponent<UIFrameAnimator>().StartAnimation(false, 0.6f, 0f);
			}
			else
			{
				this.singlePlayerWindow.transform.parent.GetComponent<UIFrameAnimator>().StartAnimation(false, 0.6f, 0f);
			}
		}
		else
		{
			this.targetParent.GetComponent<UIPanel>().alpha = this.hiddenAlpha;
			this.targetParent.transform.localScale = this.hiddenScale;
			this.targetParent.SetActive(false);
		}
	}

	public override void ShowSubMenu(bool withAnimation)
	{
		if (this.targetParent == null)
		{
			return;
		}
		this.targetParent.SetActive(true);
		// The panel is reset to the hidden alpha and scale before either path, so the animated
		// path always starts from the hidden state.
		this.targetParent.GetComponent<UIPanel>().alpha = this.hiddenAlpha;
		this.targetParent.transform.localScale = this.hiddenScale;
		if (withAnimation)
		{
			this.isTransitionAnimationOnGoing = true;
			// The content is filled before the show animation starts, so the menu appears already
			// populated.
			this.PopulateSubMenu();
			base.StartCoroutine(this.DoShowAnimationAfterDelay(this.showDelay));
			if (this.ourFindMatchState == FindMatchSubMenu.FindMatchState.MainScreen)
			{
				this.targetParent.GetComponent<UIFrameAnimator>().StartAnimation(true, 0.6f, 0f);
			}
			else
			{
				this.singlePlayerWindow.transform.parent.GetComponent<UIFrameAnimator>().StartAnimation(true, 0.6f, -0.4f);
			}
		}
		else
		{
			this.targetParent.GetComponent<UIPanel>().alpha = this.visibleAlpha;
			this.targetParent.transform.localScale = this.visibleScale;
		}
	}

	private void StoreDefaultValues()
	{
		this.centerButtonDefaultLocalPosition = this.randomOpponentButton.transform.localPosition;
		this.leftButtonDefaultLocalPosition = this.campaignMissionButton.transform.localPosition;
		this.rightButtonDefaultLocalPosition = this.allianceAttackButton.transform.localPosition;
	}

	private void ChangeFindMatchStateTo(FindMatchSubMenu.FindMatchState newState)
	{
		// Asking for the current state does nothing, so no teardown or setup runs twice.
		if (newState == this.ourFindMatchState)
		{
			return;
		}
		switch (this.ourFindMatchState)
		{
		case FindMatchSubMenu.FindMatchState.RandomEnemy:
		case FindMatchSubMenu.FindMatchState.MainScreen:
			break;
		// Leaving the campaign view: the campaign button tweens home, the campaign window animates
		// out and the main frame animates back in.
		case FindMatchSubMenu.FindMatchState.SinglePlayerEnemy:
			this.TweenCenteredButtonBackToDefaultPlace(this.campaignMissionButton, true);
			this.singlePlayerWindow.transform.parent.GetComponent<UIFrameAnimator>().StartAnimation(false, 0.6f, 0f);
			this.ShowMainScreen();
			break;
		// Leaving the war view: the alliance button returns to its home on the right and the other
		// two buttons tween back to their home positions.
		case FindMatchSubMenu.FindMatchState.WarEnemy:
			this.TweenCenteredButtonBackToDefaultPlace(this.allianceAttackButton, false);
			this.TweenButtonToHiddenOrToShow(this.randomOpponentButton, this.centerButtonDefaultLocalPosition);
			this.TweenButtonToHiddenOrToShow(this.campaignMissionButton, this.leftButtonDefaultLocalPosition);
			break;
		}
		switch (newState)
		{
		case FindMatchSubMenu.FindMatchState.RandomEnemy:
		case FindMatchSubMenu.FindMatchState.MainScreen:
			break;
		case FindMatchSubMenu.FindMatchState.SinglePlayerEnemy:
			// Entering the campaign view: the main frame animates out, and the window is opened
			// half a second later by a call made by method name, so renaming
			// ShowSinglePlayerCampaigns breaks it.
			this.targetParent.GetComponent<UIFrameAnimator>().StartAnimation(false, 0.6f, 0.4f);
			base.Invoke("ShowSinglePlayerCampaigns", 0.5f);
			break;
		case FindMatchSubMenu.FindMatchState.WarEnemy:
			break;
		}
		// Assigned only after both switches, because the teardown switch above reads the old
		// state.
		this.ourFindMatchState = newState;
	}

	private void ShowSinglePlayerCampaigns()
	{
		this.singlePlayerWindow.SetActive(true);
		this.LocalizeSinglePlayerWindow();
		// Moves the campaign button from its home position by campaignMissionOffset while the
		// window opens.
		TweenPosition.Begin(this.campaignMissionButton, this.buttonToCenterTweenDuration, this.leftButtonDefaultLocalPosition + this.campaignMissionOffset);
		this.singlePlayerWindow.transform.parent.GetComponent<UIFrameAnimator>().StartAnimation(true, 0.6f, 0f);
		this.ShowSinglePlayerWindow();
		// InitCurrentCampaign resets every node and hides all attack buttons; InitCurrentMission
		// then fills the loot labels for the selected one, so this order matters.
		this.InitCurrentCampaign();
		this.InitCurrentMission();
		this.BackButton.SetActive(true);
	}

	private void ShowMainScreen()
	{
		this.targetParent.GetComponent<UIFrameAnimator>().StartAnimation(true, 0.6f, 0.1f);
	}

	private void TweenCenteredButtonBackToDefaultPlace(GameObject button, bool isLeftButton)
	{
		// Sends the button to the cached left or right home position; the centre button is handled
		// separately through TweenButtonToHiddenOrToShow.
		if (isLeftButton)
		{
			TweenPosition.Begin(button, this.buttonToCenterTweenDuration, this.leftButtonDefaultLocalPosition);
		}
		else
		{
			TweenPosition.Begin(button, this.buttonToCenterTweenDuration, this.rightButtonDefaultLocalPosition);
		}
	}

	private TweenPosition TweenButtonToHiddenOrToShow(GameObject button, Vector3 target)
	{
		return TweenPosition.Begin(button, this.buttonToCenterTweenDuration, target);
	}

	public void FindMatchMenuOpenClicked()
	{
		// During an active tutorial, clicks are ignored once the tutorial is past the Exit3 step.
		if (GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started && GVar.Instance.user.tutorial.currentStep > TutorialStep.Exit3)
		{
			return;
		}
		// Uses the parent HUD's click timer instead of this menu's, so it is throttled together
		// with the other main HUD buttons.
		if (!GUIHelper.IsGoodClickTimeFor(ref this.parentScript.mainHudLastClickTime))
		{
			return;
		}
		if (ControllerHelper.touchClicker != null)
		{
			ControllerHelper.touchClicker.ResetBuildingPositionIfBuildingIsSelected();
		}
		// With no trained unit slot, a popup that leads to training is shown and the menu does not
		// open.
		if (!GVar.Instance.playerBase.IsThereAtLeastOneTrainedUnitSlot())
		{
			this.parentScript.finishWithMedalsPopup.SetGoToTrainAction();
			return;
		}
		// If the menu was left in the campaign view, it is reset to the main screen before
		// opening.
		if (this.ourFindMatchState == FindMatchSubMenu.FindMatchState.SinglePlayerEnemy)
		{
			this.DoTransitionFromSinglePlayerWindowToSinglePlayerButton();
			this.ChangeFindMatchStateTo(FindMatchSubMenu.FindMatchState.MainScreen);
		}
		this.parentScript.PressCancelIfOkAndCancelIsOpen();
		this.parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.FindMatch);
		// The random-enemy price label is rebuilt on each opening, red when the user cannot afford
		// it.
		GameResource gameResource = new GameResource(GVar.Instance.GetPriceOfFindNextEnemy(), GameResource.ResourceType.Coins);
		string empty = string.Empty;
		if (!GVar.Instance.user.CanAfford(gameResource))
		{
			empty = ColorHelper.ColorToNguiHex(ColorHelper.negativeRed);
		}
		this.randomOpponentButton.transform.Find("Label - Stats").GetComponent<UILabel>().text = empty + gameResource.ToString();
		GUIHelper.ChangeToAsianFontIfNeeded(this.campaignsBulletsTotalLabel, this.parentScript.asianFontLoader.LoadCorrectAsianFont());
		this.campaignsBulletsTotalLabel.text = string.Concat(new object[]
		{
			GVar.Instance.user.GetTotalBullets(),
			"/",
			GVar.Instance.user.GetMaxBullets(),
			" ",
			TextManager.GetText("COLLECTED")
		});
	}

	public void RandomEnemyButtonClicked()
	{
		// Random attacks are blocked during the whole tutorial, not only in later steps.
		if (GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started)
		{
			return;
		}
		if (!GUIHelper.IsGoodClickTimeFor(ref this.findMatchSubMenuLastClickTime))
		{
			return;
		}
		if (this.hasSceneLoadStarted)
		{
			return;
		}
		if (!GVar.Instance.playerBase.IsThereAtLeastOneTrainedUnitSlot())
		{
			this.parentScript.ShowRedNotificationText(ActionResult.YouCannotAttackWithoutUnits);
			return;
		}
		Debug.Log(string.Concat(new object[]
		{
			"Shield end time: ",
			GVar.Instance.user.shieldEndTime,
			" timestamp: ",
			GVar.Instance.timestamp
		}));
		// While a shield is active the attack is not started directly: an affordable price shows
		// the shield-loss warning, otherwise the not-enough-coins popup.
		if (GVar.Instance.user.shieldEndTime > GVar.Instance.timestamp)
		{
			GameResource gameResource = new GameResource(GVar.Instance.GetPriceOfFindNextEnemy(), GameResource.ResourceType.Coins);
			if (GVar.Instance.user.CanAfford(gameResource))
			{
				this.parentScript.finishWithMedalsPopup.SetLosingShieldWarning();
			}
			else
			{
				// Shortfall is the price minus current coins. Example: a price of 300 with 120
				// coins gives 180, which is converted to a medal cost and offered for purchase.
				int coinsMissing = gameResource.amount - GVar.Instance.user.coins;
				int resources = Functions.CalculateResourcesToMedals(coinsMissing);
				this.parentScript.finishWithMedalsPopup.SetNotEnoughCoins(coinsMissing, resources);
				this.parentScript.finishWithMedalsPopup.SetNewBuyMedalsForRandomBattle(new GameResource(coinsMissing, GameResource.ResourceType.Coins));
			}
		}
		else
		{
			// Without a shield, FadeInBlackCloudsAndWaitForRandomBattleLoad checks the price again
			// before it starts loading.
			this.FadeInBlackCloudsAndWaitForRandomBattleLoad();
		}
	}

	public void WarEnenyButtonClicked()
	{
		// Players without an alliance are sent to the alliance menu instead, but only once the
		// tutorial is finished.
		if (GVar.Instance.user.allianceId <= 0L)
		{
			if (GVar.Instance.user.tutorial.tutorialStatus != TutorialStatus.Finished)
			{
				return;
			}
			Debug.Log("Join alliance");
			ControllerHelper.inGameGUIController.allianceSubMenu.OpenedFromHudButton();
			ControllerHelper.inGameGUIController.ChangeStateTo(InGameGUIController.InGameGUIState.Alliance);
		}
		else
		{
			if (GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started)
			{
				return;
			}
			// Without an alliance war id, or after the current war has ended, the click does
			// nothing.
			if (GVar.Instance.user.allianceWarId <= 0)
			{
				return;
			}
			if (GVar.Instance.user.GetCurrentWarEndTime() < GVar.Instance.timestamp)
			{
				return;
			}
			if (!GUIHelper.IsGoodClickTimeFor(ref this.findMatchSubMenuLastClickTime))
			{
				return;
			}
			if (this.hasSceneLoadStarted)
			{
				return;
			}
			if (!GVar.Instance.playerBase.IsThereAtLeastOneTrainedUnitSlot())
			{
				this.parentScript.ShowRedNotificationText(ActionResult.YouCannotAttackWithoutUnits);
			}
			else
			{
				this.FadeInBlackCloudsAndWaitForRandomWarBattleLoad();
			}
		}
	}

	public void SinglePlayerEnemyButtonClicked()
	{
		if (!GUIHelper.IsGoodClickTimeFor(ref this.findMatchSubMenuLastClickTime))
		{
			return;
		}
		if (this.hasSceneLoadStarted)
		{
			return;
		}
		// Only switches state; the window itself opens later through ChangeFindMatchStateTo's
		// delayed call.
		this.ChangeFindMatchStateTo(FindMatchSubMenu.FindMatchState.SinglePlayerEnemy);
	}

	public void FindMatchBackButtonClicked()
	{
		if (!GUIHelper.IsGoodClickTimeFor(ref this.findMatchSubMenuLastClickTime))
		{
			return;
		}
		if (this.hasSceneLoadStarted)
		{
			return;
		}
		// Reactivates the campaign button and hides the back button before the state change
		// animates the main screen back.
		this.DoTransitionFromSinglePlayerWindowToSinglePlayerButton();
		this.ChangeFindMatchStateTo(FindMatchSubMenu.FindMatchState.MainScreen);
	}

	public void FindMatchCloseButtonClicked()
	{
		if (!GUIHelper.IsGoodClickTimeFor(ref this.findMatchSubMenuLastClickTime))
		{
			return;
		}
		if (this.hasSceneLoadStarted)
		{
			return;
		}
		this.parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Basic);
	}

	public void SinglePlayerAttack(GameObject caller)
	{
		if (!GUIHelper.IsGoodClickTimeFor(ref this.findMatchSubMenuLastClickTime))
		{
			return;
		}
		if (this.hasSceneLoadStarted)
		{
			return;
		}
		// The clicked button's parent must be a node named "Mission N"; any other parent is
		// ignored.
		string buttonName = caller.transform.parent.gameObject.name;
		if (!buttonName.StartsWith("Mission"))
		{
			return;
		}
		if (!GVar.Instance.playerBase.IsThereAtLeastOneTrainedUnitSlot())
		{
			this.parentScript.ShowRedNotificationText(ActionResult.YouCannotAttackWithoutUnits);
			return;
		}
		// While the tutorial runs, its pointing hand and arrow are hidden before the battle loads.
		if (GVar.Instance.user.tutorial != null && GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started)
		{
			GameObject guiControllerObject = GameObject.FindGameObjectWithTag("GUIController");
			if (guiControllerObject != null)
			{
				TutorialGUI tutorialGUI = guiControllerObject.GetComponent<TutorialGUI>();
				if (tutorialGUI != null)
				{
					tutorialGUI.HideHand();
					tutorialGUI.HideArrow();
				}
			}
		}
		string[] nameParts = buttonName.Split(new char[]
		{
			' '
		});
		// The number is one-based. Example: parent "Mission 4" gives missionNumber 4, so
		// currentSinglePlayerLevel becomes 3 and the enemy name is the campaign's bucket name,
		// "/", and the level name of missions[3].
		int missionNumber = int.Parse(nameParts[1]);
		// Switches to save slot 2 and flags a single-player battle before the fade and scene load
		// start.
		GVar.Instance.saveSystem.SetCurrentSaveSlotNumber(2);
		GVar.Instance.goingToBattle = true;
		GVar.Instance.singlePlayerBattle = true;
		GVar.Instance.currentSinglePlayerLevel = missionNumber - 1;
		GVar.Instance.forceLoadEnemyName = GVar.Instance.user.singlePlayerCampaigns[GVar.Instance.currentSinglePlayerCampaign].bucketName + "/" + GVar.Instance.user.singlePlayerCampaigns[GVar.Instance.currentSinglePlayerCampaign].missions[missionNumber - 1].levelName;
		this.FadeInBlackCloudsAndWaitForCampaignBattleLoad();
	}

	public void CampaignSelected(GameObject caller)
	{
		if (!GUIHelper.IsGoodClickTimeFor(ref this.findMatchSubMenuLastClickTime))
		{
			return;
		}
		if (GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started)
		{
			return;
		}
		if (this.hasSceneLoadStarted)
		{
			return;
		}
		// Reacts only to rows named "Campaign N", built by PopulateCampaignList; clicking the
		// already selected row returns early.
		string rowName = caller.transform.parent.name;
		if (!rowName.Contains("Campaign"))
		{
			return;
		}
		if (this.currentlySelectedCampaignGO == caller.transform.parent.gameObject)
		{
			return;
		}
		// The old row's name is reset using currentSinglePlayerCampaign before ChangeCampaign
		// overwrites it, so this must stay ahead of the ChangeCampaign call.
		if (this.currentlySelectedCampaignGO != null)
		{
			this.currentlySelectedCampaignGO.transform.Find("SelectedHighLight").GetComponent<UISprite>().color = Color.clear;
			GUIHelper.ChangeToAsianFontIfNeeded(this.currentlySelectedCampaignGO.transform.Find("CampaignNameLabel").GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
			this.currentlySelectedCampaignGO.transform.Find("CampaignNameLabel").GetComponent<UILabel>().text = LocalizationHelper.GetCampaignName(GVar.Instance.currentSinglePlayerCampaign);
		}
		this.currentlySelectedCampaignGO = caller.transform.parent.gameObject;
		this.currentlySelectedCampaignGO.transform.Find("SelectedHighLight").GetComponent<UISprite>().color = Color.white;
		string[] nameParts = rowName.Split(new char[]
		{
			' '
		});
		// Converts the one-based row number to an index. Example: "Campaign 3" selects campaign
		// index 2.
		int campaignNumber = int.Parse(nameParts[1]) - 1;
		this.ChangeCampaign(campaignNumber);
		GUIHelper.ChangeToAsianFontIfNeeded(this.currentlySelectedCampaignGO.transform.Find("CampaignNameLabel").GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
		this.currentlySelectedCampaignGO.transform.Find("CampaignNameLabel").GetComponent<UILabel>().text = ColorHelper.ColorToNguiHex(ColorHelper.upgradeOrange) + LocalizationHelper.GetCampaignName(GVar.Instance.currentSinglePlayerCampaign);
	}

	private void ChangeCampaign(int campaignNumber)
	{
		// Switching campaign always jumps to its highest unlocked mission and redraws the whole
		// map.
		GVar.Instance.currentSinglePlayerCampaign = campaignNumber;
		this.selectedMission = GVar.Instance.user.singlePlayerCampaigns[GVar.Instance.currentSinglePlayerCampaign].FindHighestUnlockedMission();
		this.InitCurrentCampaign();
		this.InitCurrentMission();
		if (GVar.Instance.loadFromNet)
		{
			NetClient.SendCommand("CurrentCampaignChanged", GVar.Instance.currentSinglePlayerCampaign);
		}
	}

	public void MissionSelected(GameObject caller)
	{
		if (!GUIHelper.IsGoodClickTimeFor(ref this.findMatchSubMenuLastClickTime))
		{
			return;
		}
		if (this.hasSceneLoadStarted)
		{
			return;
		}
		string buttonName = caller.transform.parent.gameObject.name;
		if (!buttonName.StartsWith("Mission"))
		{
			return;
		}
		string[] nameParts = buttonName.Split(new char[]
		{
			' '
		});
		// Example: parent "Mission 7" gives index 6. Only unlocked missions within the ten nodes
		// can be selected.
		int missionIndex = int.Parse(nameParts[1]) - 1;
		if (missionIndex < this.missionObjectsList.Count && GVar.Instance.user.singlePlayerCampaigns[GVar.Instance.currentSinglePlayerCampaign].GetMission(missionIndex).unlocked)
		{
			// ChangeHighlightedMission needs the old index, so it runs before selectedMission is
			// overwritten.
			this.ChangeHighlightedMission(this.selectedMission, missionIndex);
			this.selectedMission = missionIndex;
			this.InitCurrentMission();
		}
	}

	/// <summary>
	/// Unlike MissionSelected, this lets a locked mission become the selection, which shows its
	/// loot labels, but it is blocked during the tutorial.
	/// </summary>
	public void LockedMissionSelected(GameObject caller)
	{
		if (GVar.Instance.user.tutorial != null && GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started)
		{
			return;
		}
		if (!GUIHelper.IsGoodClickTimeFor(ref this.findMatchSubMenuLastClickTime))
		{
			return;
		}
		if (this.hasSceneLoadStarted)
		{
			return;
		}
		string buttonName = caller.transform.parent.gameObject.name;
		if (!buttonName.StartsWith("Mission"))
		{
			return;
		}
		string[] nameParts = buttonName.Split(new char[]
		{
			' '
		});
		int missionIndex = int.Parse(nameParts[1]) - 1;
		if (missionIndex < this.missionObjectsList.Count)
		{
			this.ChangeHighlightedMission(this.selectedMission, missionIndex);
			this.selectedMission = missionIndex;
			this.InitCurrentMission();
		}
	}

	/// <summary>
	/// Clones a button for each unlocked mission only, named "Mission N" and labelled with the
	/// level name, at half scale.
	/// </summary>
	private void PopulateCampaignMissions(Transform parent, GameObject clonableButton, List<SinglePlayerMission> missions)
	{
		float halfButtonWidth = clonableButton.transform.Find("Background").GetComponent<UISprite>().width / 2f;
		for (int i = 0; i < missions.Count; i++)
		{
			if (missions[i].unlocked)
			{
				GameObject missionButton = NGUITools.AddChild(parent.gameObject, clonableButton);
				missionButton.name = "Mission " + (i + 1);
				missionButton.transform.Find("Label").GetComponent<UILabel>().text = missions[i].levelName;
				missionButton.transform.parent = parent;
				missionButton.transform.localScale /= 2f;
				// Buttons are spaced half a button width plus 20 apart, centred on integer
				// division. Example: 10 missions with half width 100 start at -5 × 120 = -600; 7
				// missions start at -3 because -7 / 2 truncates to -3.
				missionButton.transform.localPosition = new Vector3((-missions.Count / 2 + i) * (halfButtonWidth + 20f), 0f, 0f);
				if (i == 0)
				{
					ControllerHelper.inGameGUIController.tutorialSubMenu.singlePlayerCampaignLevel1Object = missionButton;
				}
			}
		}
		GUIHelper.DisableBasicButtonIfNeeded(parent.gameObject);
	}

	public void ShowFindMatchWithFade()
	{
		if (ControllerHelper.touchClicker != null)
		{
			ControllerHelper.touchClicker.StopTween();
		}
		this.HideSinglePlayerWindow();
	}

	private void FadeOutBlackCloud(GameObject go, bool isRightSide)
	{
		// Both cloud halves move to 2.5 times their local position, away from the parent's origin;
		// only the right half calls DisableBlack3DClouds on this object when it finishes.
		if (isRightSide)
		{
			iTween.MoveTo(go, iTween.Hash(new object[]
			{
				"position",
				2.5f * go.transform.localPosition,
				"time",
				this.parentScript.blackCloudFadeDuration,
				"islocal",
				true,
				"oncomplete",
				"DisableBlack3DClouds",
				"oncompletetarget",
				base.gameObject,
				"easeType",
				"easeInOutQuad"
			}));
		}
		else
		{
			iTween.MoveTo(go, iTween.Hash(new object[]
			{
				"position",
				2.5f * go.transform.localPosition,
				"time",
				this.parentScript.blackCloudFadeDuration,
				"islocal",
				true,
				"easeType",
				"easeInOutQuad"
			}));
		}
	}

	public void ReturnToInGameGui()
	{
		this.parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Basic);
	}

	public void FadeInBlackCloudsAndWaitForRandomBattleLoad()
	{
		GameResource gameResource = new GameResource(GVar.Instance.GetPriceOfFindNextEnemy(), GameResource.ResourceType.Coins);
		// Checks the price again here, since this method can also be called directly; when
		// unaffordable it shows the coin shortfall popup and nothing loads.
		if (!GVar.Instance.user.CanAfford(gameResource))
		{
			int coinsMissing = gameResource.amount - GVar.Instance.user.coins;
			int resources = Functions.CalculateResourcesToMedals(coinsMissing);
			this.parentScript.finishWithMedalsPopup.SetNotEnoughCoins(coinsMissing, resources);
			this.parentScript.finishWithMedalsPopup.SetNewBuyMedalsForRandomBattle(new GameResource(coinsMissing, GameResource.ResourceType.Coins));
			return;
		}
		// Setting this first blocks every other click handler during the fade; GoToRandomBattle is
		// then called by name after the parent's fade-in time.
		this.hasSceneLoadStarted = true;
		this.parentScript.FadeInBlackClouds(true);
		base.Invoke("GoToRandomBattle", this.parentScript.GetSceneChangeFadeInTime());
		// Cancels any pending offer display and switches off the offers UI before the scene
		// changes.
		base.CancelInvoke("DelayActiveOffers");
		Offers.deactivateOffersUI();
		TDGAMission.OnBegin("GoToRandomBattle");
	}

	private void FadeInBlackCloudsAndWaitForRandomWarBattleLoad()
	{
		GameResource gameResource = new GameResource(GVar.Instance.GetPriceOfFindNextEnemy(), GameResource.ResourceType.Coins);
		// The war path shows a red notification text instead of the medal purchase popup when
		// coins are short.
		if (!GVar.Instance.user.CanAfford(gameResource))
		{
			this.parentScript.ShowRedNotificationText(ActionResult.NotEnoughCoins);
			return;
		}
		this.hasSceneLoadStarted = true;
		this.parentScript.FadeInBlackClouds(true);
		base.Invoke("GoToRandomWarBattle", this.parentScript.GetSceneChangeFadeInTime());
		base.CancelInvoke("DelayActiveOffers");
		Offers.deactivateOffersUI();
		TDGAMission.OnBegin("GoToRandomWarBattle");
	}

	public void GoToRandomBattle()
	{
		// Checks affordability again when the delayed call fires, and returns without starting the
		// battle if the price can no longer be paid.
		GameResource gameResource = new GameResource(GVar.Instance.GetPriceOfFindNextEnemy(), GameResource.ResourceType.Coins);
		if (!GVar.Instance.user.CanAfford(gameResource))
		{
			return;
		}
		this.parentScript.battleSubMenu.BattleButtonClicked();
	}

	public void GoToRandomWarBattle()
	{
		GameResource gameResource = new GameResource(GVar.Instance.GetPriceOfFindNextEnemy(), GameResource.ResourceType.Coins);
		if (!GVar.Instance.user.CanAfford(gameResource))
		{
			return;
		}
		this.parentScript.battleSubMenu.WarBattleButtonClicked();
	}

	/// <summary>
	/// Campaign battles cost nothing here, so the fade starts without any coin check.
	/// </summary>
	private void FadeInBlackCloudsAndWaitForCampaignBattleLoad()
	{
		this.hasSceneLoadStarted = true;
		this.parentScript.FadeInBlackClouds(true);
		base.Invoke("GoToCampaignBattle", this.parentScript.GetSceneChangeFadeInTime());
		base.CancelInvoke("DelayActiveOffers");
		Offers.deactivateOffersUI();
		TDGAMission.OnBegin("GoToCampaignBattle");
	}

	public void GoToCampaignBattle()
	{
		// The scene name comes from SceneHelper, which reads the flags that SinglePlayerAttack
		// set.
		Application.LoadLevel(SceneHelper.GetNameOfNextSceneToLoad());
	}

	private void HideSinglePlayerWindow()
	{
		this.singlePlayerWindow.SetActive(false);
	}

	private void ShowSinglePlayerWindow()
	{
		this.singlePlayerWindow.SetActive(true);
		// The back button is placed once at 89% of half the UI width, on the left side, using the
		// same width formula as RepositionCloseButton.
		if (this.needsBackReposition)
		{
			Vector3 localPosition = this.BackButton.transform.localPosition;
			int manualHeight = GameObject.FindGameObjectWithTag("SecondCamera").transform.parent.GetComponent<UIRoot>().manualHeight;
			localPosition.x = -((float)manualHeight * AspectRatioHelper.GetAr() / 2f) * 0.89f;
			this.BackButton.transform.localPosition = localPosition;
			this.needsBackReposition = false;
		}
	}

	private void DoTransitionFromWarButtonToWarWindow()
	{
	}

	private void DoTransitionToSinglePlayerWindow()
	{
		this.ShowSinglePlayerWindow();
		this.InitCurrentCampaign();
		this.InitCurrentMission();
	}

	private void DoTransitionFromSinglePlayerWindowToSinglePlayerButton()
	{
		this.campaignMissionButton.SetActive(true);
		this.BackButton.SetActive(false);
	}

	/// <summary>
	/// Removes the highlight from currentSelection and adds it to newSelection; showing the new
	/// attack button is left to InitCurrentMission.
	/// </summary>
	private void ChangeHighlightedMission(int currentSelection, int newSelection)
	{
		SinglePlayerCampaign singlePlayerCampaign = GVar.Instance.user.singlePlayerCampaigns[GVar.Instance.currentSinglePlayerCampaign];
		FindMatchSubMenu.MissionObjects missionObjects = null;
		missionObjects = this.missionObjectsList[currentSelection];
		// A locked mission never showed the selected sprite, so its sprites are left as they are.
		if (singlePlayerCampaign.missions[currentSelection].unlocked)
		{
			missionObjects.selectedSprite.SetActive(false);
			missionObjects.unlockedSprite.SetActive(true);
		}
		missionObjects.missionName.GetComponent<UILabel>().color = Color.white;
		missionObjects.attackButton.SetActive(false);
		missionObjects = this.missionObjectsList[newSelection];
		missionObjects.missionName.GetComponent<UILabel>().color = ColorHelper.upgradeOrange;
		if (singlePlayerCampaign.missions[newSelection].unlocked)
		{
			missionObjects.selectedSprite.SetActive(true);
		}
	}

	private int GetIndexOfHighestCampaignUnlock()
	{
		// Returns the last campaign index that reports being opened, or 0 when none does.
		int result = 0;
		for (int i = 0; i < GVar.Instance.user.singlePlayerCampaigns.Count; i++)
		{
			if (GVar.Instance.user.singlePlayerCampaigns[i].HasPlayerOpenedCampaign())
			{
				result = i;
			}
		}
		return result;
	}

	/// <summary>
	/// Holds the child objects of one map node, gathered by CollectCampaignObjects and switched on
	/// or off by the Init and highlight methods.
	/// </summary>
	public class MissionObjects
	{
		public GameObject missionRoot;
		public GameObject attackButton;
		public GameObject lockedSprite;
		public GameObject selectedSprite;
		public GameObject unlockedSprite;
		public GameObject missionName;
		public GameObject bullet1;
		public GameObject bullet2;
		public GameObject bullet3;
	}

	/// <summary>
	/// MainScreen is the default value; ChangeFindMatchStateTo does setup and teardown work only
	/// for SinglePlayerEnemy, and teardown only for WarEnemy.
	/// </summary>
	public enum FindMatchState
	{
		MainScreen,
		RandomEnemy,
		WarEnemy,
		SinglePlayerEnemy
	}
}
