using System;
using UnityEngine;

/// <summary>
/// The main menu's note on playing over the net: shown when switched on, closed with its button.
/// </summary>
public class MainMenuInfoPopup : MonoBehaviour
{
	void OnEnable()
	{
		UIFont font = GameObject.Find("AsianFontLoader").GetComponent<AsianFontLoader>().LoadCorrectAsianFont();
		SetText("Label - Topic", TextManager.GetText("NETGAME_WARNING_TOPIC").ToUpper(), font);
		SetText("Label - Body", TextManager.GetText("NETGAME_WARNING"), font);
		SetText("Button - OK/Label", TextManager.GetText("BUTTON_OK"), font);
		UIButtonMessage message = transform.Find("Button - OK").GetComponent<UIButtonMessage>();
		message.target = gameObject;
		message.functionName = "InfoPopupCloseButtonClicked";
	}

	private void SetText(string path, string text, UIFont font)
	{
		UILabel label = transform.Find(path).GetComponent<UILabel>();
		GUIHelper.ChangeToAsianFontIfNeeded(label, font);
		label.text = text;
	}

	public void InfoPopupCloseButtonClicked()
	{
		gameObject.SetActive(false);
	}
}
