/*
 * Lists the user's battle log in two tabs and starts revenge battles and replays. ShowEntries
 * filters user.battleLog into shownEntries for the open tab, last entries first, marks them
 * checked, and fills one row per entry. RefreshWhileShown then only updates each row's age,
 * relying on shownEntries and entryRows sharing indexes. Revenge and replay both set
 * hasSceneLoadStarted, fade in the clouds, and run the scene change by Invoke after the fade time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle log: the attacks on the player's base (defence tab) and his own attacks (attack
/// tab), newest first, with opponent, alliance, result and loot. A defence can be revenged
/// once (a battle against the attacker) and watched again when its replay is kept.
/// </summary>
public class AttackDefenceLogSubMenu : ScreenSubMenu
{
	private bool showDefences = true;

	/// <summary>
	/// Once set, revenge and replay clicks do nothing.
	/// </summary>
	private bool hasSceneLoadStarted;

	/// <summary>
	/// The entries in the order their rows are drawn; button clicks map back through this list.
	/// </summary>
	private readonly List<BattleLogEntry> shownEntries = new List<BattleLogEntry>();

	private readonly List<GameObject> entryRows = new List<GameObject>();

	public override void Init()
	{
		base.Init();
		Wire("Button - Close", "AttackLogCloseButtonClicked");
		Wire("Button - Tab1", "AttackLogDefenceTabClicked");
		Wire("Button - Tab2", "AttackLogAttackTabClicked");
		Wire("Entries/Entry/Button - Revenge", "AttackLogRevengeButtonClicked");
		Wire("Entries/Entry/Button - Replay", "AttackLogReplayButtonClicked");
		Find("Entries/Entry").gameObject.SetActive(false);
	}

	protected override void LocalizeNeededSubMenuElements()
	{
		SetText("Label - Title", TextManager.GetText("BATTLE_LOG"));
		SetText("Button - Tab1/TabText", TextManager.GetText("TAB_DEFENCE"));
		SetText("Button - Tab2/TabText", TextManager.GetText("TAB_ATTACK"));
	}

	protected override void PopulateSubMenu()
	{
		// Every opening starts on the defence tab.
		showDefences = true;
		ShowEntries();
	}

	protected override void RefreshWhileShown()
	{
		for (int i = 0; i < shownEntries.Count; i++)
		{
			// The indexes match because ShowEntries fills one row for each shown entry, in order.
			SetText(entryRows[i].transform, "Label - Time", TimerHandler.GetStringFromTimeSpan(GVar.Instance.timestamp - shownEntries[i].attackTime, 1) + TextManager.GetText("WHITESPACE_AGO"));
		}
	}

	/// <summary>
	/// Lists the entries of the open tab and marks them read in the battle log.
	/// </summary>
	private void ShowEntries()
	{
		User user = GVar.Instance.user;
		shownEntries.Clear();
		// Walking backwards puts the last entries of the log first.
		for (int i = user.battleLog.Count - 1; i >= 0; i--)
		{
			BattleLogEntry entry = user.battleLog[i];
			// The defence tab shows entries the user defended and the attack tab entries he
			// attacked in; an entry with neither id is in no tab.
			if ((showDefences ? entry.defenderId : entry.attackerId) == user.userID)
			{
				entry.isCheckedInBattleLog = true;
				shownEntries.Add(entry);
			}
		}
		for (int i = 0; i < shownEntries.Count; i++)
		{
			BattleLogEntry entry = shownEntries[i];
			Transform row = Row("Entries/Entry", entryRows, i);
			string name = showDefences ? entry.attackerName : entry.defenderName;
			if (showDefences && entry.wasAttackerWarMaster)
			{
				name = ColorHelper.ColorToNguiHex(ColorHelper.warMasterForBlueBGColor) + name;
			}
			SetText(row, "Label - Name", name);
			SetText(row, "Label - Alliance", showDefences ? entry.attackerAllianceName : entry.defenderAllianceName);
			GUIHelper.SetBannerAndFrame(row.Find("Banner").GetComponent<UISprite>(), row.Find("Frame").GetComponent<UISprite>(), showDefences ? entry.attackerAllianceBanner : entry.defenderAllianceBanner, showDefences ? entry.attackerAllianceFrame : entry.defenderAllianceFrame);
			// rankDelta is negated for defences. A rankDelta of 12 shows as -12 in red on the
			// defence tab and +12 in green on the attack tab; 0 shows as a green 0 without a plus.
			int rankChange = showDefences ? -entry.rankDelta : entry.rankDelta;
			// War battles show no rank change at all.
			string rank = entry.wasWarBattle ? string.Empty : "  " + ColorHelper.ColorToNguiHex(rankChange < 0 ? ColorHelper.negativeRed : ColorHelper.positiveGreen) + (rankChange > 0 ? "+" : string.Empty) + rankChange;
			SetText(row, "Label - Result", entry.victoryPercentage + "%" + rank);
			SetText(row, "Label - Loot", StringHelper.GetSpaceToResourceAmount(entry.coinsStolen) + StringHelper.coinsTag + " " + StringHelper.GetSpaceToResourceAmount(entry.suppliesStolen) + StringHelper.steelTag);
			row.Find("Button - Revenge").gameObject.SetActive(showDefences && !entry.wasWarBattle && !entry.hasBeenRevenged);
			// Replay shows only while the base still holds a replay object for the entry's
			// replayId.
			row.Find("Button - Replay").gameObject.SetActive(showDefences && GVar.Instance.playerBase.GetReplayObject(entry.replayId) != null);
		}
		HideRowsFrom(entryRows, shownEntries.Count);
		SetText("Label - Empty", shownEntries.Count == 0 ? TextManager.GetText("BATTLE_LOG_EMPTY") : string.Empty);
		RefreshWhileShown();
	}

	public void AttackLogDefenceTabClicked()
	{
		if (IsGoodClick())
		{
			showDefences = true;
			ShowEntries();
		}
	}

	public void AttackLogAttackTabClicked()
	{
		if (IsGoodClick())
		{
			showDefences = false;
			ShowEntries();
		}
	}

	private BattleLogEntry EntryOf(GameObject caller)
	{
		int index = IndexOf(caller);
		return index >= 0 && index < shownEntries.Count ? shownEntries[index] : null;
	}

	public void AttackLogRevengeButtonClicked(GameObject caller)
	{
		BattleLogEntry entry = EntryOf(caller);
		if (!IsGoodClick() || entry == null || hasSceneLoadStarted || entry.hasBeenRevenged)
		{
			return;
		}
		if (!GVar.Instance.playerBase.IsThereAtLeastOneTrainedUnitSlot())
		{
			parentScript.ShowRedNotificationText(ActionResult.YouCannotAttackWithoutUnits);
			return;
		}
		// The revenge target is stored before the shield check, so the warning popup's OK can
		// start the battle with it.
		GVar.Instance.revengeEnemyId = entry.attackerId;
		GVar.Instance.revengeEnemyAttackTicks = entry.attackTime.Ticks;
		// Attacking ends the player's shield, so he is asked first; OK there starts the revenge.
		if (GVar.Instance.user.shieldEndTime > GVar.Instance.timestamp)
		{
			parentScript.finishWithMedalsPopup.SetLosingShieldRevengeWarning();
			return;
		}
		// Marked before loading, so a later redraw keeps this entry's Revenge button hidden.
		entry.hasBeenRevenged = true;
		FadeInBlackCloudsAndWaitForRevengeBattleLoad();
	}

	/// <summary>
	/// Starts the revenge battle against GVar's revengeEnemyId once the clouds cover the screen.
	/// </summary>
	public void FadeInBlackCloudsAndWaitForRevengeBattleLoad()
	{
		if (hasSceneLoadStarted)
		{
			return;
		}
		hasSceneLoadStarted = true;
		GVar.Instance.revengeBattle = true;
		parentScript.FadeInBlackClouds(true);
		// Invoke calls by method name, so GoToRevengeBattle must keep that name; the delay lets
		// the clouds cover the screen first.
		Invoke("GoToRevengeBattle", parentScript.GetSceneChangeFadeInTime());
	}

	private void GoToRevengeBattle()
	{
		// The battle starts through the battle screen's own button handler, with revengeBattle and
		// the revenge ids already set in GVar.
		parentScript.battleSubMenu.BattleButtonClicked();
	}

	public void AttackLogReplayButtonClicked(GameObject caller)
	{
		BattleLogEntry entry = EntryOf(caller);
		if (!IsGoodClick() || entry == null || hasSceneLoadStarted)
		{
			return;
		}
		hasSceneLoadStarted = true;
		// The replay id and goingToReplay are set before GoToReplay asks SceneHelper for the next
		// scene's name.
		GVar.Instance.playerBase.playReplayId = entry.replayId;
		SceneHelper.goingToReplay = true;
		parentScript.FadeInBlackClouds(true);
		Invoke("GoToReplay", parentScript.GetSceneChangeFadeInTime());
	}

	private void GoToReplay()
	{
		if (!GVar.Instance.loadFromNet)
		{
			// Off the net the game is saved to the local save system before the scene changes.
			GVar.Instance.saveSystem.Save(false);
		}
		Application.LoadLevel(SceneHelper.GetNameOfNextSceneToLoad());
	}

	public void AttackLogCloseButtonClicked()
	{
		if (IsGoodClick())
		{
			CloseScreen(false);
		}
	}
}
