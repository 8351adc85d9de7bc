/*
 * Runs the login scene. Start sizes the loading image and places the logos, warning tip, login
 * text and exit dialog from the screen's aspect ratio; it then resets GVar and NetClient static
 * state and tries to connect. Update polls flags set by PaySDK and NetClient. A logout restarts
 * login, canGotoLoading sends a channel-specific login message once connected, canUcLogin brings
 * back the login button, and NetClient.bReciveUC moves on to the MainMenuNew scene. Escape toggles
 * the exit dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;
using Prime31;

public class LoginLogic : MonoBehaviour
{
	public GameObject dlgExit;
	public AsianFontLoader asianFontLoader;
	public UITexture loadingImage;
	public UISprite ttaLogo;
	public UISprite jalvovikLogo;
	public UITexture LoginText;
	public GameObject warningTip;
	public Transform iapShowrotateCircle;
	
	public GameObject btnLogin;
	
	bool bExitShow;	
	bool connectionSuccess;
	bool isQuitDialogSetupDone;
	float menuScaleFactor = 1f;
	
	void Awake() 
	{
		// Scales menus linearly with screen height: 640 px gives 0.5551 and 1536 px gives 1.0, and
		// 1080 px gives about 0.7736. Heights outside that range extrapolate past those ends.
		menuScaleFactor = 0.5551f + ((Screen.height - 640) * 0.4449f / 896f);
		GameObject.FindGameObjectWithTag("MainMenuCamera").transform.parent.GetComponent<UIRoot>().manualHeight = Screen.height;
	}

	void Start()
	{
		LoginText.gameObject.SetActive (false);
		Application.targetFrameRate = 30;
		GameObject atlasHandlerGameObject = GameObject.FindGameObjectWithTag("AtlasHandler");
		if(atlasHandlerGameObject != null)
		{
			ControllerHelper.atlasHandler = atlasHandlerGameObject.GetComponent<AtlasHandler>();
		}

		int width = Screen.width;
		int height = Screen.height;
		// deviceAR is always the long side over the short side, and pixelHeight is the short side,
		// so 1920x1080 and 1080x1920 both give 1.778 and 1080.
		float deviceAR = (float) width / height;
		int pixelHeight = height;
		if(height > width)
		{
			deviceAR = (float) height / width;
			pixelHeight = width;
		}
		
		AdjustLoadingImage(deviceAR, pixelHeight);
		AdjustLogos(deviceAR, pixelHeight);
		HideExit();
		
		GVar.Clean();
		GVar.Instance.Init();
		
		// Nullify variables
		NetClient.Reset();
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
		connectionSuccess = false;
		
		// Trying connection
		connectionSuccess = NetClient.Connect(false);
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(bExitShow)
			{
				HideExit();
			}
			else
			{
				ShowExit();
			}
		}

		// onClickLogin must run before bLogout is cleared, because it checks bLogout to bypass the
		// login-text visibility test.
		if (PaySDK.bLogout)
		{
		    onClickLogin();
		    PaySDK.bLogout = false;
		}

        if (PaySDK.canGotoLoading)
        {
            PaySDK.canGotoLoading = false;
            // Login messages are sent only after a successful connection. A connection that failed
            // at the start is tried again here; if it fails again, the login button comes back.
            if (!connectionSuccess)//网络连接没有成功,继续连接,在没有连接成功之前不进行U9登录流程!
            { 
                connectionSuccess = NetClient.Connect(false);
            }
            if (connectionSuccess)
            {
                // The channel ID picks the login message. Channels other than the two matched here
                // send a generic third-party login only if PaySDK.showLogin returns true.
                String channelId = PaySDK.sendMsgToSvr(PaySDK.MSG_ID_GetChannelID, string.Empty);
                if (channelId.Equals("9287"))
                {
                    NetClient.sendUcSidToServer(0L, PaySDK.getUcLoginSid(), 0L);
                }
                else if (channelId.Equals("9360"))
                {
                    long accessId = 0L;
                    // An access ID that cannot be parsed is swallowed and sent as 0.
                    try
                    {
                        accessId = long.Parse(PaySDK.sendMsgToSvr(PaySDK.MSG_ID_GetAccessID, string.Empty));
                    }
                    catch
                    {
                    }
                    NetClient.sendDownjoySidToServer(0L, accessId, PaySDK.sendMsgToSvr(PaySDK.MSG_ID_GetAccessToken, string.Empty), 0L);
                }
                else if (PaySDK.showLogin())
                {
                    NetClient.sendProtoThirdLogin(0L, 0L, string.Empty, string.Empty, 0);
                }
			
                // Runs whether or not a message was sent, hiding the button and showing the
                // spinner.
                setLoginEnable(false);
            }
            else
            {
                setLoginEnable(true);
            }
        }


		if (NetClient.bReciveUC)
		{
			GotoNextScene();
			iapShowrotateCircle.gameObject.SetActive(false);
		}

		if (PaySDK.canUcLogin)
		{
		    setLoginEnable(true);
            PaySDK.canUcLogin = false;
		}

	}

	public void       setLoginEnable(bool enable)
	{
	    // The spinner is always the opposite of the login text and button, so only one of them
	    // shows.
	    iapShowrotateCircle.gameObject.SetActive(!enable);

        LoginText.gameObject.SetActive (enable);
        btnLogin.SetActive(enable);
    }

	public void     onClickLogin()
	{
        if (bExitShow)
            return;
        if (LoginText.isVisible || PaySDK.bLogout)
		{
		    PaySDK.UCLogin();
            setLoginEnable(false);
		}
	}

	public void GotoNextScene()
	{
		NetClient.Disconnect();
		Application.LoadLevel("MainMenuNew");
	}


	void ShowExit()
	{
		// bExitShow is set even when PaySDK shows its own exit prompt, so the next Escape calls
		// HideExit instead of opening another prompt.
		bExitShow = true;
		bool bSuccess = false;

		if (PaySDK.showExit())
        {
            bSuccess = true;
        }
		if(dlgExit != null && !bSuccess)
        {
            SetupQuitDialog();
            dlgExit.SetActive(true);
        }
        
	}

	public void HideExit()
	{
		bExitShow = false;
		if(dlgExit != null) dlgExit.SetActive(false);
	}

	public void onExit()
	{
		RealGameExit();	
	}

	private void SetupQuitDialog()
	{
		// Fonts and texts are filled in only the first time the dialog is shown; later calls reuse
		// the labels as set.
		if (!isQuitDialogSetupDone)
		{
			UILabel _tempLabel;

			_tempLabel = dlgExit.transform.Find("Label - Topic").GetComponent<UILabel>();
			GUIHelper.ChangeToAsianFontIfNeeded(_tempLabel, asianFontLoader.LoadCorrectAsianFont());
			_tempLabel.text = TextManager.GetText("CONFIRM_EXIT_TOPIC").ToUpper();
			
			_tempLabel = dlgExit.transform.Find("Label - Body").GetComponent<UILabel>();
			GUIHelper.ChangeToAsianFontIfNeeded(_tempLabel, asianFontLoader.LoadCorrectAsianFont());
			_tempLabel.text = TextManager.GetText("CONFIRM_EXIT_DESCRIPTION");
			
			_tempLabel = dlgExit.transform.Find("Button - Claim/Label").GetComponent<UILabel>();
			GUIHelper.ChangeToAsianFontIfNeeded(_tempLabel, asianFontLoader.LoadCorrectAsianFont());
			_tempLabel.text = TextManager.GetText("BUTTON_EXIT");
			
			isQuitDialogSetupDone = true;
		}
	}
	private void RealGameExit()
	{
		TalkingDataGA.OnEnd();
		Application.Quit();
	}

	private void AdjustLoadingImage(float deviceAR, int pixelHeight) 
	{
		int adjust_w = Mathf.CeilToInt(deviceAR * pixelHeight);
		// The image keeps a 4:3 shape sized to the long side, so 1920x1080 gives 1920x1440. One
		// pixel is then added to each side, giving 1921x1441.
		int adjust_h = Mathf.CeilToInt(adjust_w * 3 / 4f);
		loadingImage.width = adjust_w + 1;
		loadingImage.height = adjust_h + 1;
	}

	private void AdjustLogos(float deviceAR, int pixelHeight) 
	{
		// Halved so that positions are measured from the screen centre: for 1920x1080, pixelHeight
		// becomes 540 and deviceAR * pixelHeight is 960.
		pixelHeight = pixelHeight / 2;
		
		UILabel _tempLabel = warningTip.transform.Find("WarningBoxBack1/Label - word - topic").GetComponent<UILabel>();
		_tempLabel.text = TextManager.GetText("NETGAME_WARNING_TOPIC");
		_tempLabel = warningTip.transform.Find("WarningBoxBack0/Label - word").GetComponent<UILabel>();
		_tempLabel.text = TextManager.GetText("NETGAME_WARNING");
		
		warningTip.transform.localScale = new Vector3(menuScaleFactor, menuScaleFactor, 1.0f);
		Vector2 _tempVector = warningTip.transform.Find("WarningBoxBack0").GetComponent<UISprite>().localSize;
		warningTip.transform.localPosition = new Vector3(deviceAR * pixelHeight - (_tempVector.x * menuScaleFactor * 0.6f),
		                                                 pixelHeight - (_tempVector.y * menuScaleFactor * 0.1f), 0.0f);
		
		// For 1920x1080 this logo sits at (-910, 510), near the top-left, and the second logo at
		// (920, -520), near the bottom-right.
		int width	=  Mathf.CeilToInt(-deviceAR * pixelHeight) + 50;
		int height	= pixelHeight - 30;
		ttaLogo.transform.localPosition = new Vector3(width, height, 0.0f);
		ttaLogo.width	= Mathf.CeilToInt(menuScaleFactor * ttaLogo.width);
		ttaLogo.height	= Mathf.CeilToInt(menuScaleFactor * ttaLogo.height);
		
		width	= Mathf.CeilToInt(deviceAR * pixelHeight) - 40;
		height	= -pixelHeight + 20;
		jalvovikLogo.transform.localPosition = new Vector3(width, height, 0.0f);
		
		// The test uses the halved value, so any short side below 2160 pixels, 1080 included, gets
		// the small 113x94 sprite.
		if(pixelHeight < 1080) 
		{
			jalvovikLogo.spriteName = "HD_jalvovik_logo_small";
			jalvovikLogo.width 	= 113;
			jalvovikLogo.height 	= 94;
		}

		LoginText.transform.localPosition = new Vector3(0.0f, -pixelHeight * 0.5f, 0.0f);
		
		LoginText.transform.localScale = new Vector3(menuScaleFactor, menuScaleFactor, 1.0f);
		// Scales the exit dialog so its window sprite spans 1.2 times the halved short side. With
		// scale 1, pixelHeight 540 and a sprite 648 high, the factor stays 1.0, so the window is
		// 60% of the short side.
		float asetaLogoutScale	= (dlgExit.transform.localScale.x * pixelHeight * 1.2f)
			/ dlgExit.transform.Find("Sprite (HD_window_base)").GetComponent<UISprite>().height;
		dlgExit.transform.localScale = new Vector3(asetaLogoutScale, asetaLogoutScale, 1.0f);
	}
}
