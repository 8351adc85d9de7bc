/*
 * Keeps one persistent ZalrizoAgent that starts the Terms and Offers sessions and receives their
 * callbacks. Awake destroys any later duplicate; the first instance runs Init and survives scene
 * loads. Init registers callbacks by GameObject name and method name, then starts both sessions.
 * The age-verification results are stored under AgeGateValue in PlayerPrefs, and the MainNew
 * component on "MainLogic" then resumes through DelayedStart. OnDestroy closes the offers session
 * once no instance is found.
 */
using UnityEngine;
using System.Collections;

public class ZalrizoAgent : MonoBehaviour 
{
	private bool isInited;
	
	void Awake()
	{
		// The count includes this object, so more than one means another instance already exists.
		// The return stops the copy from registering callbacks a second time.
		if (FindObjectsOfType(typeof (ZalrizoAgent)).Length > 1) 
		{
			Destroy (gameObject);
			return;
		}
		
		Init ();
		DontDestroyOnLoad (gameObject);
	}
	
	void Start () 
	{
	}
	
	public void Init()
	{
		// Init is public, and this guard makes a repeated call do nothing.
		if (isInited)
			return;
		
		RegisterCallBacks ();
		
		bool debugMode = false;
		bool forceAgeConsent = false;
		Terms.initialiseTermsSession (debugMode, forceAgeConsent, Terms.ComplianceLevel.StandardConsent, PaySDK.sendMsgToSvr(PaySDK.MSG_ID_GetPackageName,string.Empty));
		Offers.initialiseOffersSession ("universal", Offers.OffersInterfaceOrientationMask.Landscape, Offers.OffersAndroidStoreType.GooglePlay);
		
		isInited = true;
	}
	
	void SessionStarted ()
	{
		StartCoroutine(WaitAndCheckAd());
	}
	
	private IEnumerator WaitAndCheckAd()
	{
		yield return new WaitForSeconds(1);
	}
	
	void OnDestroy()
	{
		//logic for only one instance being in the world...can be controlled with a singleton in general
		if (FindObjectsOfType(typeof (ZalrizoAgent)).Length < 1)
		{
			Debug.Log("End zalrizo session");
			Offers.closeOffersSession();
		}
	}

	void RegisterCallBacks()
	{
		// The callbacks are sent by message to a GameObject named "ZalrizoAgent" and a method name,
		// so renaming the object or these methods breaks them.
		Offers.registerForOffersNotification(Offers.OffersCallbackIdentifier.OffersPauseDrawing, "ZalrizoAgent", "OnPauseDrawing");
		Offers.registerForOffersNotification(Offers.OffersCallbackIdentifier.OffersRestartDrawing, "ZalrizoAgent", "OnRestartDrawing");
		Offers.registerForOffersNotification(Offers.OffersCallbackIdentifier.OffersReleased, "ZalrizoAgent", "OnOffersReleased");
		Offers.registerForOffersNotification(Offers.OffersCallbackIdentifier.OffersClosed, "ZalrizoAgent", "OnOffersClosed");
		
		Terms.registerForTermsNotification(Terms.AgeVerificationCallbackIdentifier.AgeVerificationCriteriaMet, "ZalrizoAgent", "OnAgeVerificationCriteriaMet");
		Terms.registerForTermsNotification(Terms.AgeVerificationCallbackIdentifier.AgeVerificationCriteriaNotMet, "ZalrizoAgent", "OnAgeVerificationCriteriaNotMet");
		Terms.registerForTermsNotification(Terms.AgeVerificationCallbackIdentifier.AgeVerificationpendingDialogDisplay, "ZalrizoAgent", "OnAgeVerificationPendingDialogDisplay");
	}
	
	public  void OnPauseDrawing(string message)
	{
		Debug.Log("Zalrizo: OnPauseDrawing " + message);
	}
	
	public void OnRestartDrawing(string message)
	{
		Debug.Log("Zalrizo: OnRestartDrawing " + message);
	}
	
	public void OnOffersReleased(string message)
	{
		Debug.Log("Zalrizo: OnOffersReleased" + message);
	}
	
	public void OnOffersClosed(string message)
	{
		Debug.Log("Zalrizo: OnOffersClosed " + message);
	}
	
	public void OnAgeVerificationCriteriaMet(string message)
	{
		Debug.Log("Zalrizo: OnAgeVerificationCriteriaMet " + message);
		// 1 records that the criteria were met and 2 that they were not; Save writes the value to
		// storage at once.
		PlayerPrefs.SetInt("AgeGateValue", 1);
		PlayerPrefs.Save();

		// Resumes startup after the age result is stored. If no active object named "MainLogic"
		// exists, this call throws.
		GameObject.Find("MainLogic").GetComponent<MainNew>().DelayedStart();
	}
	
	public void OnAgeVerificationCriteriaNotMet(string message)
	{
		Debug.Log("Zalrizo: OnAgeVerificationCriteriaNotMet " + message);
		PlayerPrefs.SetInt("AgeGateValue", 2);
		PlayerPrefs.Save();
		
		GameObject.Find("MainLogic").GetComponent<MainNew>().DelayedStart();
	}
	
	public void OnAgeVerificationPendingDialogDisplay(string message)
	{
		Debug.Log("Zalrizo: OnAgeVerificationPendingDialogDisplay " + message);
		// Answers the pending-dialog callback by opening the Terms UI.
		Terms.showTermsUI();
	}
}
