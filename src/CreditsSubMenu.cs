using System;
using UnityEngine;

/// <summary>
/// The credits, opened from the settings; closing goes back to the settings.
/// </summary>
public class CreditsSubMenu : ScreenSubMenu
{
	public override void Init()
	{
		base.Init();
		Wire("Button - Close", "CreditsCloseButtonClicked");
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		SetText("Label - Title", TextManager.GetText("CREDITS").ToUpper());
		SetText("Label - Credits", TextManager.GetText("CREDITS_TEXT"));
	}

	public void CreditsCloseButtonClicked()
	{
		if (IsGoodClick())
		{
			parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Settings);
		}
	}
}
