using UnityEngine;

/// <summary>
/// The screen over a replay of an attack on the player's base (map mode ReplayHq): who
/// attacked, when and with what result, and the way back to the player's own base.
/// </summary>
public class ReplaySubMenu : ScreenSubMenu
{
	private bool hasSceneLoadStarted;

	public override void Init()
	{
		base.Init();
		Wire("Button - Exit", "ReplayExitButtonClicked");
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		SetText("Label - Title", TextManager.GetText("REPLAY"));
		SetText("Button - Exit/Label", TextManager.GetText("BUTTON_RETURN_HOME"));
	}

	protected override void PopulateSubMenu()
	{
		BattleLogEntry entry = GVar.Instance.user.FindBattleLogEntryWithReplayId(GVar.Instance.playerBase.playReplayId);
		SetText("Label - Attacker", entry == null ? string.Empty : entry.attackerName + "  " + entry.attackerAllianceName);
		SetText("Label - Result", entry == null ? string.Empty : entry.victoryPercentage + "%  " + StringHelper.GetSpaceToResourceAmount(entry.coinsStolen) + StringHelper.coinsTag + " " + StringHelper.GetSpaceToResourceAmount(entry.suppliesStolen) + StringHelper.steelTag);
		SetText("Label - Time", entry == null ? string.Empty : TimerHandler.GetStringFromTimeSpan(GVar.Instance.timestamp - entry.attackTime, 1) + TextManager.GetText("WHITESPACE_AGO"));
	}

	/// <summary>
	/// Leaves the replay for the player's own base (save slot 1) behind the clouds.
	/// </summary>
	public void ReplayExitButtonClicked()
	{
		if (!IsGoodClick() || hasSceneLoadStarted)
		{
			return;
		}
		hasSceneLoadStarted = true;
		GVar.Instance.saveSystem.SetCurrentSaveSlotNumber(1);
		GVar.Instance.returningToOwnBase = true;
		parentScript.FadeInBlackClouds(true);
		Invoke("ReturnHome", parentScript.GetSceneChangeFadeInTime());
	}

	private void ReturnHome()
	{
		Application.LoadLevel(SceneHelper.GetNameOfNextSceneToLoad());
	}
}
