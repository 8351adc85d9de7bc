/*
 * Runs the loading screen shown before the game scene starts. Awake clears shared static state in
 * GVar, NetClient, chat and purchase classes. Start fits the loading art to the screen and checks
 * the version. DelayedStart works out the user ids and, in release builds, starts StartLevelLoad.
 * It can be reached from Start when the AgeGateValue pref is above zero, from Update when
 * NetClient.bReciveUC is set, or from CloseVerUpdate. StartLevelLoad and Update drive
 * gameLoadingPercent, which OnGUI draws into a three-part bar. Once resourceGUI reports its
 * delayed start has run, Update destroys the menu camera's root and this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// new Main-Scene. Loads Level via AsyncOperation. Gets notified via GUI-Button.
/// </summary>
public class MainNew : MonoBehaviour {
	
	// ids for networking system
	private long 				userId = 0;
	private long				additionalId = 0;
	private string				userName = string.Empty;
	
	// scale of UI-elements that should fit the device-screen
	private float				menuScaleFactor = 1.0f;
	
	// controls whether or not level-loading already happened
	private bool				levelLoadStarted = false;
	
	// public elements that are relevant for the loading/main-screen
	public int 					gameLoadingPercent;
	/// <summary>
	/// Its transform must have children named "Foreground - 1" to "Foreground - 3".
	/// GetUISpritesOfThreePartBar looks them up again on every OnGUI pass.
	/// </summary>
	public UIProgressBar 		loadingProgress;
	public MainMenuInfoPopup	infoPopup;
	public UILabel 				tipText;
	public UITexture			loadingImage;
	public UISprite				ttaLogo;
	public UISprite				jalvovikLogo;
	public Transform			loadingSectionParent;
	public GameObject			warningTip;
	public GameObject			dlgExit;
	public VersionUpdateDialog	VersionUpdate;
	
	/// <summary>
	/// Set on the first accepted call and never reset, so DelayedStart's body runs at most once.
	/// </summary>
	private bool delayedStartStarted = false;
	private bool bExitShow = false;
	private bool isQuitDialogSetupDone = false;
	/// <summary>
	/// Set by CheckVersion when a version dialog opens. While it is true, DelayedStart returns at
	/// once. CloseVerUpdate clears it and calls DelayedStart again.
	/// </summary>
	private bool bShowUpdate = false;
	
	/// <summary>
	/// Cleans the GVar, resets the static network and chat state and clears tipText.
	/// </summary>
	private void Awake () {
		// GVar is cleaned and initialised first, so StartLevelLoad later writes its ids into a
		// fresh instance.
		GVar.Clean();
		GVar.Instance.Init();
		// Static fields survive scene loads. Message queues, backups, chat lists and the sync and
		// reconnect flags are replaced here, so a new session does not inherit them.
		NetClient.currentOrderNumber = 0;
		NetClient.containerNames = new List<string>();
		NetClient.containerDatas = new ArrayList();
		NetClient.containerOrderNumbers = new List<int>();
		NetClient.backupContainerNames = new List<string>();
		NetClient.backupContainerDatas = new ArrayList();
		NetClient.backupContainerOrderNumbers = new List<int>();
		NetClient.allianceChatMessagesList = new List<AllianceChatMessageItem>();
		NetClient.outOfSyncMessageReceived = false;
		NetClient.outOfSyncMessageText = string.Empty;
		NetClient.lastSyncTime = DateTime.UtcNow;
		NetClient.tryingToReconnect = false;
		NetClient.reconnectDns = null;
		NetClient.cheatCheckHasFailed = false;
		IAPAgent.isPurchaseHappening = false;
		ChatSubMenu.allianceChatMessageContents = new List<ChatMessageContents>();
		ChatSubMenu.chatMessageContents = new List<ChatMessageContents>();
		LocalNotificationHandler.areWeReadyForLocalNotifications = false;
		
		// The info popup starts hidden. Only its scale is prepared below.
		infoPopup.gameObject.SetActive(false);
		
		// A linear map from screen height: 640 px gives 0.5551 and 1536 px gives 1.0. For 1088 px:
		// 0.5551 + 448*0.4449/896 ≈ 0.7776. Heights under 640 give values below 0.5551, because
		// nothing clamps the result.
		menuScaleFactor = 0.5551f + ((Screen.height - 640)*0.4449f)/896f;
		
		// Ties the UIRoot's virtual height to the real screen height. The Adjust methods place
		// elements in pixel terms and depend on this.
		GameObject.FindGameObjectWithTag("MainMenuCamera").transform.parent.GetComponent<UIRoot>().manualHeight = Screen.height;
		infoPopup.transform.localScale = new Vector3 (menuScaleFactor, menuScaleFactor, 1f);
		
		tipText.text = string.Empty;
	}
	
	private void Start () {
		Application.targetFrameRate = 30;
		
		int deviceWidth = Screen.width;
		int deviceHeight = Screen.height;
		
		// deviceAR is always the long side over the short side, so it is at least 1. shortSide is
		// the smaller dimension. Both 1920x1080 and 1080x1920 give about 1.778 and 1080.
		float deviceAR = (float)deviceWidth/deviceHeight;
		int shortSide = deviceHeight;
		if(deviceHeight > deviceWidth) {
			deviceAR = (float)deviceHeight/deviceWidth;
			shortSide = deviceWidth;
		}
		
		AdjustLoadingImage(deviceAR, shortSide);
		AdjustLogos(deviceAR, shortSide);
		AdjustTipAndLoadingBar(deviceAR, shortSide);
		
		//  show silk bar as empty
		gameLoadingPercent = 0;
 		// Empties the bar right away rather than waiting for the first OnGUI pass.
 		GUIHelper.SetValueForThreePartBar(GetUISpritesOfThreePartBar(loadingProgress.transform), 0f);
		
		// MAT tracking init & session measurement
		MATSDK.MATBinding.Init("YOUR_MAT_ADVERTISER_ID", "YOUR_MAT_CONVERSION_KEY");
		MATSDK.MATBinding.MeasureSession();
		
		Debug.Log(TextManager.GetText("GAME_NAME"));
		
		GUIHelper.ChangeToAsianFontIfNeeded(tipText, GameObject.Find("AsianFontLoader").GetComponent<AsianFontLoader>().LoadCorrectAsianFont());
		GUIHelper.ChangeToAsianFontIfNeeded(loadingSectionParent.Find("LoadingText").GetComponent<UILabel>(), GameObject.Find("AsianFontLoader").GetComponent<AsianFontLoader>().LoadCorrectAsianFont());

		// Runs before the age-gate check, so bShowUpdate is already set if a dialog opened. The
		// DelayedStart call below then does nothing.
		CheckVersion();
		
		// If the pref is zero or missing, Start does not call DelayedStart. It waits for Update's
		// bReciveUC signal or for CloseVerUpdate.
		int shoudShowAGE = PlayerPrefs.GetInt("AgeGateValue", 0);
		if(shoudShowAGE > 0)
		{
			DelayedStart();
		}
	}
	
	public void DelayedStart()
	{
		// Single-entry guard. A second call, or any call while the version dialog is open, returns
		// without effect.
		if(delayedStartStarted == false && bShowUpdate == false)
			delayedStartStarted = true;
		else
			return;
		
		// Stored ids are read as strings. Missing keys default to "0".
		userId = long.Parse(PlayerPrefs.GetString(PlayerPrefsKeys.userId, "0"));
		additionalId = long.Parse(PlayerPrefs.GetString(PlayerPrefsKeys.additionalId, "0"));
		userName = PlayerPrefs.GetString(PlayerPrefsKeys.userName, string.Empty);
		
		// Only when both stored ids are zero does it ask PaySDK for a channel id. For channels
		// other than the two listed, it reads "first#second" from getUserIDFromAutoThink. Any
		// other number of '#'-separated parts leaves both ids at zero.
		if(userId == 0 && additionalId == 0)
		{
			string 	channelid = PaySDK.sendMsgToSvr(PaySDK.MSG_ID_GetChannelID, "");
			if(!channelid.Equals("9287") && !channelid.Equals("9360"))
			{
				String[] loginIDs = PaySDK.getUserIDFromAutoThink().Split('#');
				if(loginIDs.Length == 2)
				{
					userId = System.Convert.ToInt64(loginIDs[0]);
					additionalId = System.Convert.ToInt64(loginIDs[1]);
				}
			}
		}
		
		Debug.Log("-------------------------------------------->_____________00000000000000");
		// A PaySDK.userID of -1 means nothing is pending. Otherwise the PaySDK ids replace the
		// current ones and are stored. The field is reset to -1, so each value is used only once.
		if(PaySDK.userID != -1)
		{
			userId = PaySDK.userID;
			additionalId = PaySDK.addtionalID;
			PlayerPrefs.SetString(PlayerPrefsKeys.userId, userId.ToString());
			PlayerPrefs.SetString(PlayerPrefsKeys.additionalId, additionalId.ToString());
			PaySDK.userID = -1;
		}
		
		if(userId != 0)
		{
			Statistics.getTdAccount(Convert.ToString(userId));
		}
		Statistics.sendLoginTime();
		
		Debug.Log("-------------------------------------------->_____________1111111111111111");
		
		// Only release builds start loading from here. Other builds wait for the "Play on server"
		// button in OnGUI.
		if (BuildHelper.isReleaseMode)
		{
			GVar.Instance.comingFromMainMenu = true;
			StartCoroutine(StartLevelLoad());
		}
		
		// The tip and loading label are filled after loading starts. The coroutine only runs to
		// its first yield before these lines execute.
		tipText.text = StringHelper.TutorialAndLoadingTipColorReplace(
			LocalizationHelper.GetRandomTip(),
			ColorHelper.ColorToNguiHex(ColorHelper.tutorialTextBasic),
			ColorHelper.ColorToNguiHex(ColorHelper.tutorialTextHighlight)
		);
		loadingSectionParent.Find("LoadingText").GetComponent<UILabel>().text = TextManager.GetText("LOADING_TEXT");
	}
	
	private void Update () {
		// check if components are ready to load the actual scene - or connected to the server in the background
		if ( ControllerHelper.resourceGUI != null  ) {
			// Raises the percentage to at least 50 once resourceGUI's start has run. It never
			// lowers a higher value.
			if ( ControllerHelper.resourceGUI.startIsRun && gameLoadingPercent < 50 ) {
				gameLoadingPercent = 50;
			}
			
			// if all progress is done, destroy the objects used
			if ( ControllerHelper.resourceGUI.isDelayedStartRun() ) {
				// Tears down the loading UI. The menu camera's parent root and this object are
				// destroyed, the game GUI camera and its input are enabled, and the context menu
				// is reset.
				GameObject mainMenuCam = GameObject.FindGameObjectWithTag("MainMenuCamera");
				Destroy(mainMenuCam.transform.parent.gameObject);
				ControllerHelper.resourceGUI.guiCamera.transform.GetComponent<UICamera>().enabled = true;
				ControllerHelper.resourceGUI.guiCamera.enabled = true;
				GVar.Instance.comingFromMainMenu = false;
				ControllerHelper.inGameGUIController.ShowContextMenu(false);
				ControllerHelper.inGameGUIController.HideContextMenu(false);
				Destroy(this.gameObject);
			}
		}
		
		// NetClient raises this flag when new ids are in GVar. They are copied and stored, then
		// the flag is cleared so they are saved once per signal.
		if(NetClient.saveUserId)
		{
			userId =  GVar.Instance.userId;
			additionalId = GVar.Instance.additionalId;
			PlayerPrefs.SetString(PlayerPrefsKeys.userId, userId.ToString());
			PlayerPrefs.SetString(PlayerPrefsKeys.additionalId, additionalId.ToString());
			NetClient.saveUserId = false;
		}
		
		if(NetClient.bReciveUC)
		{
			// The flag is cleared before DelayedStart. The call still does nothing if DelayedStart
			// already ran or a version dialog is open.
			NetClient.bReciveUC = false;
			DelayedStart();
		}
		
		
		// Escape toggles between ShowExit and HideExit, based on bExitShow.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(bExitShow)
				HideExit();
			else
				ShowExit();
		}
		
	}
	
	/// <summary>
	/// The bar is redrawn on every GUI pass, including after loading starts. Only the debug buttons
	/// below stop once levelLoadStarted is true.
	/// </summary>
	private void OnGUI () {
		// update the progress bar
		GUIHelper.SetValueForThreePartBar(GetUISpritesOfThreePartBar(loadingProgress.transform), ((float)gameLoadingPercent / 100f));
		
		// check if the loading has already been started
		if (levelLoadStarted) {
			return;
		}
		
		// check if we are in release mode or not
		if (!BuildHelper.isReleaseMode)
		{

			// add the button to press to connect to the server
			if (GUI.Button(new Rect(Screen.width * 0.375f, Screen.height * 0.4f, Screen.width * 0.25f, Screen.height * 0.25f), "Play on server")) {
                GVar.Instance.comingFromMainMenu = true;
                StartCoroutine(StartLevelLoad());
			}
			
			// Deletes the stored user id, user name and login keys. The additionalId key is not
			// touched.
			if (GUI.Button(new Rect(5,5, 100, 50), "Clear Playerprefs")) {
				PlayerPrefs.DeleteKey(PlayerPrefsKeys.userId);
				PlayerPrefs.DeleteKey(PlayerPrefsKeys.userName);
				PlayerPrefs.DeleteKey(PlayerPrefsKeys.googlePlayLogin);
				PlayerPrefs.Save();
			}
			
		}
	}
	
	/// <summary>
	/// Actual sceneloading: Async for smoother loading-screen-animations
	/// </summary>
	/// <returns>coroutine enumerator that ticks once per frame until the scene is loaded</returns>
	private IEnumerator StartLevelLoad()  {
		// reset timing for login-process
		UserActiveCheck.lastActivityTime = DateTime.MinValue;
		
		// reset connection-relevant vars in NetClient
		NetClient.Reset();
		
		// set internal values for used IDs
		GVar.Instance.userId = userId;
		GVar.Instance.additionalId = additionalId;
		
		// log on to server
		NetClient.waitingForGameCenterAuthenticate = false;
        NetClient.waitingForInAppPurchase = false;
		GVar.Instance.loadFromNet = true;
		GVar.Instance.useNewUserIdLoading = true;
		// With no known user id, NetClient is told to use a new user id.
		if ( userId == 0 ) {
			NetClient.useNewUserId = true;
		}
		
		// Set before the first yield, so OnGUI stops showing the button at once. A second click
		// cannot start another load.
		levelLoadStarted = true;
		
		// load level async
		AsyncOperation async = Application.LoadLevelAdditiveAsync(SceneHelper.GetNameOfNextSceneToLoad());
		// do not load scene automatically as soon as the next GUI-pass is rendered
        async.allowSceneActivation = false;
        
		// tick as long is done
		while (!async.isDone) {
			// Loading fills at most 40 percent here. Unity holds progress at 0.9 while activation
			// is off, which shows 36. Update's jump to 50 takes over after that.
			gameLoadingPercent = (int)((async.progress * 0.4f) * 100f);
            // Since progress stalls at 0.9 while activation is off, this 0.8 threshold is always
            // reached. One extra frame passes before activation is allowed.
            if (async.progress >= 0.8f) {
            	yield return null;
				// the loading is mostly used to put objects in non-active mode at the beginning.
				// The Scene activation allows the complete wakeup of those objects
				// Because of this, this expensive procedure (~2 secs) should be done in a gap
				// Thus, have one more GUI pass completing and then do the activation
            	async.allowSceneActivation = true;
            }

            yield return null;
		}
	}
	
	private UISprite[] GetUISpritesOfThreePartBar(Transform barParent) {
		// The order matters: SetValueForThreePartBar receives the parts as first, second and
		// third.
		UISprite[] ret = new UISprite[3];
		ret[0] = barParent.Find("Foreground - 1").GetComponent<UISprite>();
		ret[1] = barParent.Find("Foreground - 2").GetComponent<UISprite>();
		ret[2] = barParent.Find("Foreground - 3").GetComponent<UISprite>();
		return ret;
	}
	
	private void AdjustLoadingImage(float deviceAR, int pixelHeight) {
		// Width is the aspect ratio times the short side, roughly the screen's long side. Height
		// is 3/4 of that width, and both get one more pixel. For 1920x1080 this is roughly 1921 by
		// 1441.
		int newLoadingImageWidth = Mathf.CeilToInt(deviceAR*pixelHeight);
		int newLoadingImageHeight = Mathf.CeilToInt(newLoadingImageWidth*3f/4f);
		loadingImage.width = newLoadingImageWidth+1;
		loadingImage.height = newLoadingImageHeight+1;
	}
	
	private void AdjustLogos(float deviceAR, int pixelHeight) {
		// Halved because positions below are measured from the centre, so the screen edges sit at
		// plus and minus this value.
		pixelHeight = pixelHeight/2;
		// Multiplies the dialog's current scale by 1.2 × half short side / base sprite height.
		// With scale 1, a 1080 short side and a 600 px sprite, the new scale is 1.2*540/600 =
		// 1.08.
		float exitScaleFactor = (dlgExit.transform.localScale.x*pixelHeight*1.2f)/dlgExit.transform.Find("Sprite (HD_window_base)").GetComponent<UISprite>().height;
		dlgExit.transform.localScale = new Vector3(exitScaleFactor, exitScaleFactor, 1f);
		//logo insertion needs to happen while being half of the pixel size
		
		int newTtaLogoPosX = Mathf.CeilToInt((-deviceAR*pixelHeight)+50);
		// Places the logo near the top-left corner. For 1920x1080 (half height 540), x ≈ -960+50 =
		// -910 and y = 510.
		int newTtaLogoPosY = pixelHeight-30;
		ttaLogo.transform.localPosition = new Vector3(newTtaLogoPosX, newTtaLogoPosY, 0f);
		// Scales the logo's current size. Start calls this method once.
		ttaLogo.width = Mathf.CeilToInt(menuScaleFactor*ttaLogo.width);
		ttaLogo.height = Mathf.CeilToInt(menuScaleFactor*ttaLogo.height);
		
		// Places the second logo near the bottom-right corner. For 1920x1080, x ≈ 920 and y =
		// -520.
		int newJalvovikLogoPosX = Mathf.CeilToInt((deviceAR*pixelHeight)-40);
		int newJalvovikLogoPosY = -pixelHeight+20;
		jalvovikLogo.transform.localPosition = new Vector3(newJalvovikLogoPosX, newJalvovikLogoPosY, 0f);

		// use the small logo when the half screen height is below 1080 pixels
		if(pixelHeight < 1080) {
			jalvovikLogo.spriteName = "HD_jalvovik_logo_small";
			jalvovikLogo.width = 113;
			jalvovikLogo.height = 94;
		}
	}
	
	private void AdjustTipAndLoadingBar(float deviceAR, int pixelHeight) {
		pixelHeight = pixelHeight/2;
		// The tip sits at 78 percent and the loading section at 57 percent of the half height
		// below the centre. Both are scaled by menuScaleFactor.
		tipText.transform.parent.localPosition = new Vector3(0f, -pixelHeight * 0.78f, 0f);
		tipText.transform.parent.localScale = new Vector3(menuScaleFactor, menuScaleFactor, 1f);
		
		loadingSectionParent.localPosition = new Vector3(0f, -pixelHeight*0.57f, 0f);
		loadingSectionParent.localScale = new Vector3(menuScaleFactor, menuScaleFactor, 1f);
		
		GUIHelper.ChangeToAsianFontIfNeeded(warningTip.transform.Find("WarningBoxBack1/Label - word - topic").GetComponent<UILabel>(), GameObject.Find("AsianFontLoader").GetComponent<AsianFontLoader>().LoadCorrectAsianFont());
		warningTip.transform.Find("WarningBoxBack1/Label - word - topic").GetComponent<UILabel>().text = TextManager.GetText("NETGAME_WARNING_TOPIC");
		
		GUIHelper.ChangeToAsianFontIfNeeded(warningTip.transform.Find("WarningBoxBack0/Label - word").GetComponent<UILabel>(), GameObject.Find("AsianFontLoader").GetComponent<AsianFontLoader>().LoadCorrectAsianFont());
		warningTip.transform.Find("WarningBoxBack0/Label - word").GetComponent<UILabel>().text = TextManager.GetText("NETGAME_WARNING");
		
		warningTip.transform.localScale = new Vector3(menuScaleFactor, menuScaleFactor, 1f);
		
		Vector2 newWarningLocalSize = warningTip.transform.Find("WarningBoxBack0").GetComponent<UISprite>().localSize;
		// Anchors the warning near the top-right corner. It is set in from the right edge by 60
		// percent of its scaled width and down from the top by 10 percent of its scaled height.
		warningTip.transform.localPosition = new Vector3(deviceAR*pixelHeight - newWarningLocalSize.x*menuScaleFactor*0.6f, pixelHeight - newWarningLocalSize.y*menuScaleFactor*0.1f, 0f);
	}
	
	private void ShowExit()
	{
		bExitShow = true;
		bool ret = false;
		// When PaySDK shows its own exit UI, the local dialog stays hidden. bExitShow is still
		// set, so the next Escape calls HideExit.
		if(PaySDK.showExit())
			ret = true;
		else
			ret = false;
		
		if(dlgExit != null && ret == false)
		{
			SetupQuitDialog();
			dlgExit.SetActive(true);
		}
	}
	
	public void HideExit()
	{
		bExitShow = false;
		if(dlgExit != null)
		    dlgExit.SetActive(false);
	}
	
	public void onExit()
	{
		RealGameExit();
	}
	
	private void SetupQuitDialog(){
		// The dialog's fonts and texts are filled only on the first show. Later shows reuse them.
		if(!isQuitDialogSetupDone) {
			UIFont curUIFont = GameObject.Find("AsianFontLoader").GetComponent<AsianFontLoader>().LoadCorrectAsianFont();
			UILabel dlgTopic = dlgExit.transform.Find("Label - Topic").GetComponent<UILabel>();
			GUIHelper.ChangeToAsianFontIfNeeded(dlgTopic, curUIFont);
			dlgTopic.text = TextManager.GetText("CONFIRM_EXIT_TOPIC").ToUpper();
			
			UILabel dlgBody = dlgExit.transform.Find("Label - Body").GetComponent<UILabel>();
			GUIHelper.ChangeToAsianFontIfNeeded(dlgBody, curUIFont);
			dlgBody.text = TextManager.GetText("CONFIRM_EXIT_DESCRIPTION");
			
			UILabel dlgExitBtn = dlgExit.transform.Find("Button - Claim/Label").GetComponent<UILabel>();
			GUIHelper.ChangeToAsianFontIfNeeded(dlgExitBtn, curUIFont);
			dlgExitBtn.text = TextManager.GetText("BUTTON_EXIT");
			
			isQuitDialogSetupDone = true;
		}
	}
	
	private void RealGameExit()
	{
		// Ends the TalkingDataGA session before the application quits.
		TalkingDataGA.OnEnd();
		Application.Quit();
	}
	
	private void CheckVersion()
	{
		// A result of "1" opens the dialog with true and "2" with false. Any other result leaves
		// bShowUpdate false, so DelayedStart is not blocked.
		string result = PaySDK.sendMsgToSvr(PaySDK.MSG_ID_CheckVersion, "");
		if(result.Equals("1"))
		{
			VersionUpdate.OpenDlg(true);
			bShowUpdate = true;
		}
		else if(result.Equals("2"))
		{
			VersionUpdate.OpenDlg(false);
			bShowUpdate = true;
		}
	}
	
	public void CloseVerUpdate()
	{
		// Clears the block and retries DelayedStart. Its own guard still limits it to one run.
		bShowUpdate = false;
		DelayedStart();
	}
}
