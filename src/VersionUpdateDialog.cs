using System;
using UnityEngine;

/// <summary>
/// Tells of a new version on the main menu. A forced update only leads to the update (the game
/// cannot go on); otherwise the player may go on, and the main menu carries on starting.
/// </summary>
public class VersionUpdateDialog : MonoBehaviour
{
	private bool isOpen;
	private bool forced;

	void Awake()
	{
		// The dialog is hidden until the version check opens it.
		if (!isOpen)
		{
			gameObject.SetActive(false);
		}
	}

	public void OpenDlg(bool force)
	{
		isOpen = true;
		forced = force;
		gameObject.SetActive(true);
		UIFont font = GameObject.Find("AsianFontLoader").GetComponent<AsianFontLoader>().LoadCorrectAsianFont();
		SetText("Label - Topic", TextManager.GetText("NEW_VERSION").ToUpper(), font);
		SetText("Label - Body", TextManager.GetText(force ? "NEW_VERSION_DESCRIPTION" : "NEW_VERSION_OPTIONAL_DESCRIPTION"), font);
		SetText("Button - Update/Label", TextManager.GetText("BUTTON_UPDATE"), font);
		SetText("Button - Later/Label", TextManager.GetText("BUTTON_CONTINUE"), font);
		Wire("Button - Update", "VersionUpdateButtonClicked");
		Wire("Button - Later", "VersionLaterButtonClicked");
		transform.Find("Button - Later").gameObject.SetActive(!force);
	}

	private void SetText(string path, string text, UIFont font)
	{
		UILabel label = transform.Find(path).GetComponent<UILabel>();
		GUIHelper.ChangeToAsianFontIfNeeded(label, font);
		label.text = text;
	}

	private void Wire(string path, string functionName)
	{
		UIButtonMessage message = transform.Find(path).GetComponent<UIButtonMessage>();
		message.target = gameObject;
		message.functionName = functionName;
	}

	/// <summary>
	/// Opens the store page of the update; after a forced update the old game quits.
	/// </summary>
	public void VersionUpdateButtonClicked()
	{
		Application.OpenURL(TextManager.GetText("URL_UPDATE"));
		if (forced)
		{
			Application.Quit();
		}
	}

	public void VersionLaterButtonClicked()
	{
		if (forced)
		{
			return;
		}
		isOpen = false;
		gameObject.SetActive(false);
		FindObjectOfType<MainNew>().CloseVerUpdate();
	}
}
