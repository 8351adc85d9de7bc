// Stands in for the age-gate (Terms) and offers-wall (Offers) SDK: records what it is given; the age gate reports itself met.
using System;
using UnityEngine;

public static class Terms
{
	public enum ComplianceLevel { StandardConsent }
	public enum AgeVerificationCallbackIdentifier { AgeVerificationCriteriaMet, AgeVerificationCriteriaNotMet, AgeVerificationpendingDialogDisplay }

	private static string metObject, metMethod;

	public static void initialiseTermsSession(bool debugMode, bool forceAgeConsent, ComplianceLevel level, string packageName)
	{
		PluginLog.Add("Terms.initialiseTermsSession", debugMode, forceAgeConsent, level, packageName);
		ReportCriteriaMet();
	}

	public static void registerForTermsNotification(AgeVerificationCallbackIdentifier id, string objectName, string method)
	{
		PluginLog.Add("Terms.registerForTermsNotification", id, objectName, method);
		if (id == AgeVerificationCallbackIdentifier.AgeVerificationCriteriaMet)
		{
			metObject = objectName;
			metMethod = method;
		}
	}

	public static void showTermsUI()
	{
		PluginLog.Add("Terms.showTermsUI");
		ReportCriteriaMet();
	}

	/// <summary>
	/// Like the native SDK, the answer reaches the registered object by message on a later frame.
	/// </summary>
	private static void ReportCriteriaMet()
	{
		if (metObject == null)
			return;
		string objectName = metObject, method = metMethod;
		SdkCallback.NextFrame(() => GameObject.Find(objectName).SendMessage(method, ""));
	}
}

public static class Offers
{
	public enum OffersCornerToDisplayFrom { TopRight }
	public enum OffersInterfaceOrientationMask { Landscape }
	public enum OffersAndroidStoreType { GooglePlay }
	public enum OffersCallbackIdentifier { OffersPauseDrawing, OffersRestartDrawing, OffersReleased, OffersClosed }

	public static void initialiseOffersSession(string appId, OffersInterfaceOrientationMask orientation, OffersAndroidStoreType store)
	{
		PluginLog.Add("Offers.initialiseOffersSession", appId, orientation, store);
	}

	public static void registerForOffersNotification(OffersCallbackIdentifier id, string objectName, string method)
	{
		PluginLog.Add("Offers.registerForOffersNotification", id, objectName, method);
	}

	public static void activateOffersUI(OffersCornerToDisplayFrom corner)
	{
		PluginLog.Add("Offers.activateOffersUI", corner);
	}

	public static void deactivateOffersUI()
	{
		PluginLog.Add("Offers.deactivateOffersUI");
	}

	public static void closeOffersSession()
	{
		PluginLog.Add("Offers.closeOffersSession");
	}
}

/// <summary>
/// Runs an SDK callback on the next frame, on an object that survives scene loads and then removes itself.
/// </summary>
internal class SdkCallback : MonoBehaviour
{
	private Action callback;

	internal static void NextFrame(Action callback)
	{
		GameObject go = new GameObject("SdkCallback");
		DontDestroyOnLoad(go);
		go.AddComponent<SdkCallback>().callback = callback;
	}

	void Update()
	{
		Destroy(gameObject);
		callback();
	}
}
