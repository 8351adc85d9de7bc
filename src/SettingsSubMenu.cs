/*
 * Runs a two-tab settings panel. The Settings tab holds the music and sound toggles, the user ID
 * with a copy button, an exchange-code field, language choice and external links; the About tab
 * holds text labels that Start clones once. PopulateSubMenu opens on the Settings tab and its
 * default view, redraws both mute buttons and registers a news listener, which ActualCloseAction
 * removes before returning the parent to its Basic state. Tab state (currentState) and inner-view
 * state (currentView) are kept apart, and most button handlers share one click timestamp, so a
 * click on one throttled button also briefly blocks the others.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using MyProtoBuffer;
using P31RestKit;

/// <summary>
/// Controls display of various images for settings submenu.
/// </summary>
public class SettingsSubMenu : SubMenuBase
{
	public GameObject settingsSectionParent;
	public GameObject AboutSectionParent;

	public GameObject tabButton1;
	public GameObject tabButton2;

	public GameObject defaultView;

	public GameObject musicMuteButton;
	public GameObject soundsMuteButton;
	public GameObject returnToDefaultViewButton;

	public GameObject clonableLanguageItem;

	private List<GameObject> languageButtonsList = new List<GameObject>();
	
	public enum SettingsView
	{
		Default = 0,
		Languages = 1,
		Support = 2,
		About=3
	}
	
	private SettingsView currentView = SettingsView.Default;
	
	/// <summary>
	/// While false, GetLocalizationLanguages leaves the Gibberish value out of its result.
	/// </summary>
	private bool showGibberish = false;
	/// <summary>
	/// Passed by ref to GUIHelper.IsGoodClickTimeFor from most handlers, so all throttled buttons
	/// share one cooldown window.
	/// </summary>
	private float settingsSubMenuLastClickTime = 0;
	
	private bool isLanguageListPopulated = false;
	
	public enum SettingsMenuState
	{
		None,
		Settings,
		About
	}
	
	/// <summary>
	/// Starts as None, so the first SwapToState call is never skipped as a same-state change, and
	/// SetTabSelection has no old tab to reset on that call.
	/// </summary>
	private SettingsMenuState currentState = SettingsMenuState.None;	

	private bool isGameCenterButtonChangedForAndroid = false;
	
	#region MonoBehaviour overrides

	/// <summary>
	/// Each layout value has a small form for an iPhone-height UI root and a larger form otherwise;
	/// for example, the minimum news background height is 154 on iPhone height and 310 otherwise.
	/// </summary>
	private int distanceBetweenNewsItems
	{
		get {
			if (AspectRatioHelper.IsUIRootIphoneHeight())
			{
				return 5;
			}

			return 40;
		}
	}

	/// <summary>
	/// Floor applied by EditNewsItem to the content background height, whatever the text length.
	/// </summary>
	private int newsContentBGminHeight
	{
		get
		{
			if (AspectRatioHelper.IsUIRootIphoneHeight())
			{
				return 154;
			}

			return 310;
		}
	}

	/// <summary>
	/// Padding added to the measured label heights when EditNewsItem sizes the content background.
	/// </summary>
	private int newsContentBGSafetyZones
	{
		get
		{
			if (AspectRatioHelper.IsUIRootIphoneHeight())
			{
				return 30;
			}

			return 60;
		}
	}

	#endregion

	void Start ()
	{
		if (AboutSectionParent != null) {
			// The returned channel ID is only compared against fixed codes to choose which About
			// entries to leave out.
			string channelId = PaySDK.sendMsgToSvr(PaySDK.MSG_ID_GetChannelID, string.Empty);
			bool isphone = channelId.Equals ("9287") || channelId.Equals ("9409") || channelId.Equals ("9406") || channelId.Equals("9421") ;
			bool isvive = channelId.Equals ("9421");
		
			// Up to ten entries are read from keys ABOUT_LABEL0 to ABOUT_LABEL9. Kept entries are
			// packed at the front of the array and validCount counts them, so skipped indices
			// leave no gaps.
			string[] aboutstrings = new string[10] ;
			int validCount = 0;
			for (int i=0;i<aboutstrings.Length;i++){
				string abouttitle = TextManager.GetText ("ABOUT_LABEL" + i.ToString ());
				if (isphone && (i == 3 || i == 7)) { //hide items in title for these channels
					continue;
				}
				if (isvive && (i == 4 )) { //hide items in title for this channel
					continue;
				}
				// An entry whose text is empty is dropped and does not advance validCount.
				if (abouttitle.Length > 0){
					aboutstrings[validCount] = abouttitle;	
					
					// Tested against the source index i rather than validCount, so the version
					// string goes onto entry 6 even when earlier entries were skipped.
					if (i == 6) { //special for the version
						aboutstrings[validCount] += PaySDK.sendMsgToSvr(PaySDK.MSG_ID_GetVer, string.Empty) ;
					}
					validCount++;
				}
			}
			if (validCount > 0){
				UISprite _widnowInner = targetParent.transform.Find("Sprite (HD_window_inner)").GetComponent<UISprite>();
				float _widnowInnerHeight =  _widnowInner.height* _widnowInner.transform.localScale.y ;
				
				//label0 is invisible background label
				UILabel lb0 = AboutSectionParent.transform.Find("Label0").GetComponent<UILabel>();
				GUIHelper.ChangeToAsianFontIfNeeded(lb0, GetComponent<InGameGUIController>().asianFontLoader.LoadCorrectAsianFont());
				GameObject clonedLabel = null;		
				float cloneposx = lb0.transform.localPosition.x ;
				float cloneposz = lb0.transform.localPosition.z ;
				// Rows are spaced one tenth of the scaled inner window height apart. For example,
				// with an inner height of 600 and scale 1, the offset is 60, and clone k gets a y
				// offset of 300 - 60*(k+2): 180 for the first clone and 120 for the second.
				float labelposoffset = _widnowInnerHeight/10;
				for (int strcount=0;strcount<validCount;strcount++){
					clonedLabel = NGUITools.AddChild(AboutSectionParent.gameObject, lb0.gameObject) ;
					// D2 formatting gives names such as "Label 00" and "Label 01".
					clonedLabel.name = "Label "+strcount.ToString("D2") ;
					clonedLabel.GetComponent<UILabel>().text = aboutstrings[strcount] ;
					clonedLabel.transform.localPosition += new Vector3(cloneposx,_widnowInnerHeight/2-labelposoffset*(strcount+2),cloneposz) ;
					// Clones are activated explicitly because the template they copy is kept
					// invisible.
					clonedLabel.SetActive(true);
				}
			}

		}

		defaultView.transform.Find("Label - UserID").GetComponent<UILabel>().text = TextManager.GetText("USER_ID_COLON");
		// Shows an empty string when no user ID has been stored in PlayerPrefs.
		defaultView.transform.Find("Label - UserID_ID").GetComponent<UILabel>().text = PlayerPrefs.GetString (PlayerPrefsKeys.userId, string.Empty);
		defaultView.transform.Find("Button - CopyID/Label").GetComponent<UILabel>().text = TextManager.GetText("BUTTON_COPY");
		defaultView.transform.Find("Button - ChangeCode/Label").GetComponent<UILabel>().text = TextManager.GetText("BUTTON_EXCHAGNE");
		AboutSectionParent.transform.Find("Label - banshu").GetComponent<UILabel>().text = TextManager.GetText("ABOUT_TEXT_BANHAO");
	}

	#region SubMenuBase implementation

	/// <summary>
	/// Each time the menu opens, it is reset to the Settings tab and the default view, and both
	/// mute buttons are redrawn from the current volumes.
	/// </summary>
	protected override void PopulateSubMenu ()
	{
		SwapToState(SettingsMenuState.Settings);
		ChangeSettingsToView(SettingsView.Default);
		
		UpdateMusicMuteStatus();
		UpdateSoundMuteStatus();
		
		if(!isGameCenterButtonChangedForAndroid)
		{
			isGameCenterButtonChangedForAndroid = true;
		}
		
		// Paired with the removal in ActualCloseAction, so the listener is only attached while the
		// menu is open.
		ServerGUIBridge.AddListenerToNewsItemsReceived(NewsItemsReceived);
	}
	
	/// <summary>
	/// Only the Default view has its own object here. Leaving Default hides defaultView, entering
	/// Default shows it and hides the return button, and every other view only updates currentView.
	/// </summary>
	public void ChangeSettingsToView(SettingsView newView)
	{
		switch(currentView)
		{
			case SettingsView.Default:
				defaultView.SetActive(false);
				break;
		}
		
		switch(newView)
		{
			case SettingsView.Default:
			{
				defaultView.SetActive(true);
				HideReturnToDefaultViewButton();
				break;
			}
		}
		
		currentView = newView;
	}
	
	private void HideAllViews()
	{
		defaultView.SetActive(false);
    }
	
	void NewsItemsReceived()
	{
	}
	
	/// <summary>
	/// Routes on the caller's name: a name containing "1" opens the Settings tab and default view,
	/// and one containing "2" opens About. "1" is checked first, so a name containing both goes to
	/// Settings, and a name containing neither does nothing.
	/// </summary>
	public void SettingsTabButtonClicked(GameObject caller)
	{
		if(!GUIHelper.IsGoodClickTimeFor(ref settingsSubMenuLastClickTime))
			return;
		
		if(caller.name.Contains("1"))
		{
			SwapToState(SettingsMenuState.Settings);
			ChangeSettingsToView(SettingsView.Default);
		}
		else if(caller.name.Contains("2"))
		{
			SwapToState(SettingsMenuState.About);
		}
	}
	
	public void CloseFBInfoButtonClicked()
	{
		if(!GUIHelper.IsGoodClickTimeFor(ref settingsSubMenuLastClickTime))
			return;
		
		// Returns the parent controller to its Settings state.
		parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Settings);
	}
	
	public void CloseSettingsButtonClicked()
	{
		if(!GUIHelper.IsGoodClickTimeFor(ref settingsSubMenuLastClickTime))
			return;
		
		ActualCloseAction();
	}
	
	/// <summary>
	/// Skips the click throttle, so the close always runs, however recently a button was clicked.
	/// </summary>
	public void GooglePlaySignOutHappened()
	{
		ActualCloseAction();
	}
	
	/// <summary>
	/// The shared close path for the close button and Google Play sign-out. It removes the news
	/// listener registered in PopulateSubMenu before switching the parent to Basic.
	/// </summary>
	private void ActualCloseAction()
	{
		parentScript.HideNetLoadingIndicator();
		ServerGUIBridge.RemoveListenerFromNewsItemsReceived(NewsItemsReceived);
		parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Basic);
	}
	
	public void SoundMuteButtonClicked()
	{
		if(!GUIHelper.IsGoodClickTimeFor(ref settingsSubMenuLastClickTime))
			return;

		// Only volumes above 0.90 count as on and drop to 0; any other value, such as 0.5, goes to
		// 1. UpdateSoundMuteStatus uses the same threshold, so the button always matches the
		// stored value.
		if(GVar.Instance.sfxVolume > 0.90f)
		{
			PlayerPrefs.SetFloat(PlayerPrefsKeys.sfxVolume, 0f);
			GVar.Instance.sfxVolume = 0f;
		}
		else
		{
			PlayerPrefs.SetFloat(PlayerPrefsKeys.sfxVolume, 1f);
			GVar.Instance.sfxVolume = 1f;
		}
		
		// Flushes PlayerPrefs to disk, so the choice survives an abrupt exit.
		PlayerPrefs.Save();
		
		UpdateSoundMuteStatus();
	}
	
	public void MusicMuteButtonClicked()
	{
		if(!GUIHelper.IsGoodClickTimeFor(ref settingsSubMenuLastClickTime))
			return;

		
		
		// Uses the same 0.90 on/off rule as the sound toggle. The sound manager, when present, is
		// also told to reapply both the music and ambient volumes, so the change is heard
		// immediately.
		if(GVar.Instance.musicVolume > 0.90f)
		{
			PlayerPrefs.SetFloat(PlayerPrefsKeys.musicVolume, 0f);
			GVar.Instance.musicVolume = 0f;
			if (ControllerHelper.soundManager != null)
			{
				ControllerHelper.soundManager.UpdateMusicVolume();
			}

			if (ControllerHelper.soundManager != null)
			{
				ControllerHelper.soundManager.UpdateAmbientVolume();
			}
		}
		else
		{
			PlayerPrefs.SetFloat(PlayerPrefsKeys.musicVolume, 1f);
			GVar.Instance.musicVolume = 1f;
			if (ControllerHelper.soundManager != null)
			{
				ControllerHelper.soundManager.UpdateMusicVolume();
			}
			
			if (ControllerHelper.soundManager != null)
			{
				ControllerHelper.soundManager.UpdateAmbientVolume();
			}
		}
		
		PlayerPrefs.Save();
		
		UpdateMusicMuteStatus();
	}
	
	//copy the id to the clipboard
	public void CopyUserIDButtonClicked()
	{
		// OnFocus selects the whole text of the TextEditor, so Copy places the full user ID on the
		// system clipboard.
		TextEditor te = new TextEditor();
		te.text = defaultView.transform.Find("Label - UserID_ID").GetComponent<UILabel>().text;
		te.OnFocus();
		te.Copy();
		parentScript.ShowPositiveNotificationText(TextManager.GetText("USERID_COPIED"), typeof(SettingsSubMenu).ToString(), ColorHelper.positivePopupText);
	}
	
	public void ChangeCodeButtonClicked()
	{
		// The typed code is read from the input's label and sent to PaySDK as is, with no click
		// throttle.
		string exchangecode = defaultView.transform.Find("ChangeCodeBg/Input/Label").GetComponent<UILabel>().text;
		PaySDK.sendMsgToSvr(PaySDK.MSG_ID_Exchange, exchangecode);
	}
	
	public void SelectLanguageButtonClicked()
	{
		if(!GUIHelper.IsGoodClickTimeFor(ref settingsSubMenuLastClickTime))
			return;
		
		ChangeSettingsToView(SettingsView.Languages);
	}
	
	public void HelpSupportButtonClicked()
	{
		if(!GUIHelper.IsGoodClickTimeFor(ref settingsSubMenuLastClickTime))
			return;
		
		ChangeSettingsToView(SettingsView.Support);
	}
	
	public void PrivacyButtonClicked()
	{
		if(!GUIHelper.IsGoodClickTimeFor(ref settingsSubMenuLastClickTime))
			return;
		
		// Opens a warning popup first; PrivacyButtonAction is handed over as the popup's
		// positive-button callback. The Tos, Eula, Trust, Faq and Forums buttons follow the same
		// pattern.
		parentScript.finishWithMedalsPopup.ExternalLinkWarningPopup (new CallAfterPositiveButton(PrivacyButtonAction));
	}
	
	/// <summary>
	/// Called back by the popup; it opens the localized privacy policy URL and returns false.
	/// </summary>
	bool PrivacyButtonAction ()
	{
		Application.OpenURL(LocalizationHelper.GetPrivacyPolicyUrl());	
		return false;
	}
	
	public void TosButtonClicked()
	{
		if(!GUIHelper.IsGoodClickTimeFor(ref settingsSubMenuLastClickTime))
			return;
		
		parentScript.finishWithMedalsPopup.ExternalLinkWarningPopup (new CallAfterPositiveButton(TosButtonAction));
	}

	bool TosButtonAction()
	{
		Application.OpenURL(LocalizationHelper.GetTosUrl());			
		return false;
	}

	public void EulaButtonClicked()
	{
		if(!GUIHelper.IsGoodClickTimeFor(ref settingsSubMenuLastClickTime))
			return;
		
		parentScript.finishWithMedalsPopup.ExternalLinkWarningPopup (new CallAfterPositiveButton(EulaButtonAction));
	}

	bool EulaButtonAction()
	{
		Application.OpenURL(LocalizationHelper.GetEulaUrl());
		return false;
	}

	public void TrustButton()
	{		
		if(!GUIHelper.IsGoodClickTimeFor(ref settingsSubMenuLastClickTime))
			return;
		
		parentScript.finishWithMedalsPopup.ExternalLinkWarningPopup (new CallAfterPositiveButton(TrustButtonAction));		
	}

	bool TrustButtonAction()
	{
		Application.OpenURL(LocalizationHelper.GetTrustUrl());		
		return false;
	}

	/// <summary>
	/// Returns false on both paths, whether or not the click was throttled.
	/// </summary>
	public bool FaqButtonClicked()
	{
		if(!GUIHelper.IsGoodClickTimeFor(ref settingsSubMenuLastClickTime))
			return false;

		parentScript.finishWithMedalsPopup.ExternalLinkWarningPopup (new CallAfterPositiveButton(FaqButtonAction));
		return false;
	}

	bool FaqButtonAction()
	{
		Application.OpenURL("http://support.example/ttafaq_android.php");
		return false;
	}
	
	public void ForumsButtonClicked()
	{
		if(!GUIHelper.IsGoodClickTimeFor(ref settingsSubMenuLastClickTime))
			return;

		parentScript.finishWithMedalsPopup.ExternalLinkWarningPopup (new CallAfterPositiveButton(ForumsButtonAction));
	}
	
	bool ForumsButtonAction()
	{
		Application.OpenURL("http://support.example/ttaforum.php");
		return false;
	}
	
	public void ReportPlayerButtonClicked()
	{
		if(!GUIHelper.IsGoodClickTimeFor(ref settingsSubMenuLastClickTime))
			return;
	}
	
	public void ContactUsButtonClicked()
	{
		if(!GUIHelper.IsGoodClickTimeFor(ref settingsSubMenuLastClickTime))
			return;
	}
	
	/// <summary>
	/// Expects names of the form "Flag N", where N is the integer value of a LocalizationLanguages
	/// member; for example, "Flag 3" selects (LocalizationLanguages)3. int.Parse throws if the
	/// second token is not an integer. The confirmation popup is shown only when the chosen
	/// language differs from the current one, and it receives the language name and the
	/// "HD_language_" flag sprite.
	/// </summary>
	public void LanguageButtonClicked(GameObject caller)
	{
		if(caller.name.StartsWith("Flag "))
		{
			string[] splitCallerName = caller.name.Split(' ');
			int selectedLanguage = int.Parse(splitCallerName[1]);

			LocalizationLanguages newLang = (LocalizationLanguages)selectedLanguage;
			if (newLang != TextManager.currentLanguage)	{
				parentScript.finishWithMedalsPopup.ChangeLanguage(newLang, TextManager.GetLanguageName( newLang ), "HD_language_" + LocalizationHelper.GetFlagCode(newLang));
			}
		}
	}
	
	public void ChangeLanguage(LocalizationLanguages ll)
	{
		// Loads the given language's texts through TextManager.
		TextManager.LoadLanguage(ll);
	}
	
	public void CreditsButtonClicked()
	{
		parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Credits);
	}
	
	public void ReturnToDefaultViewButtonClicked()
	{
		if(!GUIHelper.IsGoodClickTimeFor(ref settingsSubMenuLastClickTime))
			return;
		
		ChangeSettingsToView(SettingsView.Default);
	}
	
	private void HideReturnToDefaultViewButton()
	{
		returnToDefaultViewButton.SetActive(false);
	}
	
	private void ShowReturnToDefaultViewButton()
	{
		returnToDefaultViewButton.SetActive(true);
	}
	
	
	/// <summary>
	/// Swaps in the Asian font when needed before setting the text. Above 0.90 the button shows
	/// SOUND_ON on a blue sprite, otherwise SOUND_MUTED on a red one; both the UIButton normal
	/// sprite and the background sprite are set, so hover and release states agree.
	/// </summary>
	private void UpdateMusicMuteStatus()
	{
		if(GVar.Instance.musicVolume > 0.90f)
		{
			GUIHelper.ChangeToAsianFontIfNeeded(musicMuteButton.transform.Find("Label").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
			musicMuteButton.transform.Find("Label").GetComponent<UILabel>().text = TextManager.GetText("SOUND_ON");
			musicMuteButton.GetComponent<UIButton>().normalSprite = SpriteNameHelper.blueButtonSpriteName;
			musicMuteButton.transform.Find("Background").GetComponent<UISprite>().spriteName = SpriteNameHelper.blueButtonSpriteName;
		}
		else
		{
			GUIHelper.ChangeToAsianFontIfNeeded(musicMuteButton.transform.Find("Label").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
			musicMuteButton.transform.Find("Label").GetComponent<UILabel>().text = TextManager.GetText("SOUND_MUTED");
			musicMuteButton.GetComponent<UIButton>().normalSprite = SpriteNameHelper.redButtonSpriteName;
			musicMuteButton.transform.Find("Background").GetComponent<UISprite>().spriteName = SpriteNameHelper.redButtonSpriteName;
		}
	}
	
	private void UpdateSoundMuteStatus()
	{
		if(GVar.Instance.sfxVolume > 0.90f)
		{
			GUIHelper.ChangeToAsianFontIfNeeded(soundsMuteButton.transform.Find("Label").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
			soundsMuteButton.transform.Find("Label").GetComponent<UILabel>().text = TextManager.GetText("SOUND_ON");
			soundsMuteButton.GetComponent<UIButton>().normalSprite = SpriteNameHelper.blueButtonSpriteName;
			soundsMuteButton.transform.Find("Background").GetComponent<UISprite>().spriteName = SpriteNameHelper.blueButtonSpriteName;
		}
		else
		{
			GUIHelper.ChangeToAsianFontIfNeeded(soundsMuteButton.transform.Find("Label").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
			soundsMuteButton.transform.Find("Label").GetComponent<UILabel>().text = TextManager.GetText("SOUND_MUTED");
			soundsMuteButton.GetComponent<UIButton>().normalSprite = SpriteNameHelper.redButtonSpriteName;
			soundsMuteButton.transform.Find("Background").GetComponent<UISprite>().spriteName = SpriteNameHelper.redButtonSpriteName;
		}
	}
	
	/// <summary>
	/// Lists every LocalizationLanguages value in declaration order, removing Gibberish unless
	/// showGibberish is true.
	/// </summary>
	private LocalizationLanguages[] GetLocalizationLanguages()
	{
		List<LocalizationLanguages> languagesList = new List<LocalizationLanguages>((LocalizationLanguages[])System.Enum.GetValues(typeof(LocalizationLanguages)));
		if(!showGibberish)
		{
			languagesList.Remove(LocalizationLanguages.Gibberish);
		}

		return languagesList.ToArray();
	}
	
	protected override void LocalizeNeededSubMenuElements ()
	{
		GUIHelper.ChangeToAsianFontIfNeeded(tabButton1.transform.Find("TabText").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		tabButton1.transform.Find("TabText").GetComponent<UILabel>().text = TextManager.GetText("SETTINGS");
		
		GUIHelper.ChangeToAsianFontIfNeeded(tabButton2.transform.Find("TabText").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		tabButton2.transform.Find("TabText").GetComponent<UILabel>().text = TextManager.GetText("ABOUT_TAB").ToUpper();
		
		GUIHelper.ChangeToAsianFontIfNeeded(defaultView.transform.Find("Label - Music").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		defaultView.transform.Find("Label - Music").GetComponent<UILabel>().text = TextManager.GetText("MUSIC_COLON");
		
		GUIHelper.ChangeToAsianFontIfNeeded(defaultView.transform.Find("Label - Sound Effects").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		defaultView.transform.Find("Label - Sound Effects").GetComponent<UILabel>().text = TextManager.GetText("SOUND_EFFECTS_COLON");
		
		// Leaves defaultView inactive until ChangeSettingsToView(Default) turns it back on.
		HideAllViews();
	}

	#endregion
	
	/// <summary>
	/// A request for the current state returns early without touching the tabs. SetTabSelection
	/// must run before currentState is overwritten, because it needs the old state to clear the old
	/// tab.
	/// </summary>
	private void SwapToState(SettingsMenuState newState)
	{
		if(newState == currentState)
		{
			Debug.Log("No state change since NEW is same as CURRENT");
			return;
		}
		else if(newState == SettingsMenuState.Settings)
		{
			settingsSectionParent.SetActive(true);
			AboutSectionParent.SetActive(false);
			// Entering the Settings tab also hides the parent's network loading indicator.
			parentScript.HideNetLoadingIndicator();
		}
		else if(newState == SettingsMenuState.About)
		{
			settingsSectionParent.SetActive(false);
			AboutSectionParent.SetActive(true);
		}
		
		// Set tab selection
		SetTabSelection(currentState, newState);
		
		currentState = newState;
	}
	
	/// <summary>
	/// The old tab gets the transparent sprite, the non-active height and depth 13, and the new tab
	/// gets the visible sprite, the active height and depth 14, so the selected tab draws above the
	/// other. An old state of None, as on the first swap, matches neither branch and clears
	/// nothing.
	/// </summary>
	private void SetTabSelection(SettingsMenuState oldState, SettingsMenuState newState)
	{
		if(oldState == newState)
			return;
		
		UISprite tabSprite = null;
		UIButton tabButton = null;
		
		int nonActiveTabImageDepth = 13;
		int activeTabImageDepth = 14;
		
		if(oldState == SettingsMenuState.Settings)
		{
			tabSprite = tabButton1.transform.Find("Background").GetComponent<UISprite>();
			tabButton = tabButton1.GetComponent<UIButton>();
		}
		else if(oldState == SettingsMenuState.About)
		{
			tabSprite = tabButton2.transform.Find("Background").GetComponent<UISprite>();
			tabButton = tabButton2.GetComponent<UIButton>();
		}
		
		if(tabSprite != null)
		{
			tabButton.normalSprite = GUIHelper.transparentTabSpriteName;
			tabSprite.spriteName = GUIHelper.transparentTabSpriteName;
			tabSprite.height = GUIHelper.nonActiveTabSpriteHeight;
			tabSprite.depth = nonActiveTabImageDepth;
		}
	
		if(newState == SettingsMenuState.Settings)
		{
			tabSprite = tabButton1.transform.Find("Background").GetComponent<UISprite>();
			tabButton = tabButton1.GetComponent<UIButton>();
		}
		else if(newState == SettingsMenuState.About)
		{
			tabSprite = tabButton2.transform.Find("Background").GetComponent<UISprite>();
			tabButton = tabButton2.GetComponent<UIButton>();
		}
		
		if(tabSprite != null)
		{
			tabButton.normalSprite = GUIHelper.visibleTabSpriteName;
			tabSprite.spriteName = GUIHelper.visibleTabSpriteName;
			tabSprite.height = GUIHelper.activeTabSpriteHeight;
			tabSprite.depth = activeTabImageDepth;
		}
	}
	
	/// <summary>
	/// Fills one news item, sizes its content background and returns the item's full on-screen
	/// height: the scaled content background plus the topic background height.
	/// </summary>
	private int EditNewsItem(Transform toEdit, string goName, string topic, string content, string additionalContent, string spriteName)
	{
		toEdit.Find("News Topic").GetComponent<UILabel>().text = topic;		
		
		UILabel contentLabel = toEdit.Find("News Content").GetComponent<UILabel>();
		contentLabel.text = content;
		// Text is processed right away so contentLabel.height reflects the new text before it is
		// used for sizing below.
		contentLabel.ProcessText();

		bool hideAdditionalContent = false;
		
		UILabel contentExtraLabel = toEdit.Find("News ContentExtra").GetComponent<UILabel>();
		// Extra content that is null or shorter than two characters counts as absent and is
		// blanked.
		if(additionalContent == null || additionalContent.Length < 2)
		{
			additionalContent = string.Empty;
			contentExtraLabel.text = string.Empty;
			
			hideAdditionalContent = true;
		}
		else
		{
			contentExtraLabel.text = additionalContent;
			contentExtraLabel.ProcessText();
			
			// place the additional content right below the main content
			contentExtraLabel.transform.localPosition = (contentLabel.transform.localPosition + new Vector3(4, (-(contentLabel.height + contentLabel.fontSize)), 0));
		}
		
		toEdit.Find("news image").GetComponent<UISprite>().spriteName = spriteName;

		UISprite contentBG = toEdit.Find("BG Content").GetComponent<UISprite>();
		// Example at the larger layout: a 200-high content label with 60 padding gives max(310,
		// 260) = 310. With extra content, font size 20 and an extra label 100 high, the height
		// becomes 200 + 20 + 60 + 100 = 380.
		if(hideAdditionalContent)
		{
			// this will look often
			contentBG.height = Mathf.Max(newsContentBGminHeight, contentLabel.height + newsContentBGSafetyZones);
		}
		else
		{
			// this won't per se look often
			int heightByContent = (contentLabel.height + contentLabel.fontSize) + newsContentBGSafetyZones + contentExtraLabel.height;
			
			contentBG.height = Mathf.Max(newsContentBGminHeight, heightByContent);
		}
		
		if(AspectRatioHelper.IsUIRootIphoneHeight())
		{
			// On iPhone height, the height is divided by the sprite's y scale; the return line
			// multiplies by the scale again. For example, a height of 154 at scale 0.5 is stored
			// as 308 and reported as 154 plus the topic height.
			contentBG.height = Mathf.RoundToInt(contentBG.height/contentBG.transform.localScale.y);
		}
		
		// The game object is renamed only after all children have been found by their fixed names.
		toEdit.name = goName;
		
		return Mathf.RoundToInt(contentBG.height * contentBG.transform.localScale.y) + toEdit.Find("BG Topic").GetComponent<UISprite>().height;
	}
}
