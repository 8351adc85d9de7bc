/*
 * Fills a scrollable list with rows for recent attacks on the player's base that are not yet
 * marked checked, and shows the summed rank change of the regular battles among them.
 * RequestMessageLogUpdateInfoFromBattleLogs only raises a flag, and the next Update rebuilds the
 * list once. A rebuild first destroys earlier clones by their name prefix. It then clones a
 * template row for each entry from GetLogEntriesToShow and fills it as a war or a regular battle.
 * Last, it hides the template and lays out the grid and scroll view again.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

#pragma warning disable 618

public class MessageDialog : SubMenuBase {

	public UILabel topicTextLabel;
	public UILabel bodyTextLabel;
	public GameObject clonableAttackEventItem;
	public UILabel totalRankChangeLabel;

	/// <summary>
	/// Set by RequestMessageLogUpdateInfoFromBattleLogs and consumed by Update, so any number of
	/// requests before a frame produce a single rebuild.
	/// </summary>
	private bool uglyNguiRepositionHack = false;
	/// <summary>
	/// Upper bound on rows; with more matching entries only the newest this many are shown.
	/// </summary>
	private readonly int maxBattleEventsToShow = 50;
	/// <summary>
	/// Prefix of every cloned row's name; ClearEntries destroys the children whose names start with
	/// it.
	/// </summary>
	private readonly string cloneAttackEventItemBaseName = "AttackEventItem";

	void Start() {

	}

	void Update() {
		if(uglyNguiRepositionHack) {
			UpdateInfoFromBattleLogs();
			uglyNguiRepositionHack = false;
		}
	}

	private void UpdateInfoFromBattleLogs() {
		ClearEntries();

		short accRankChange = 0;
		BattleLogEntry[] battleLogEntriesToShow = GetLogEntriesToShow(maxBattleEventsToShow);
		// With no entries the method returns right after clearing the rows, leaving the total
		// label and the grid layout as they were.
		if(battleLogEntriesToShow == null || battleLogEntriesToShow.Length < 1) {
			return;
		}

		// The template is activated before cloning so each copy starts active; it is turned off
		// again at the end.
		clonableAttackEventItem.SetActive(true);
		bool odd = true;
		for(int i = 0; i < battleLogEntriesToShow.Length; i++) {
			GameObject newAttackActivity = NGUITools.AddChild(clonableAttackEventItem.transform.parent.gameObject, clonableAttackEventItem);
			// The suffix is MaxValue ticks minus the attack ticks, so newer attacks get smaller
			// numbers; an attack one tick later than another gets a suffix one lower.
			newAttackActivity.name = cloneAttackEventItemBaseName + " " + (DateTime.MaxValue.Ticks - battleLogEntriesToShow[i].attackTime.Ticks);

			// Attacker name
			string warMasterNameHexColor = string.Empty;
			if(battleLogEntriesToShow[i].wasAttackerWarMaster) {
				// The hex color tag is put in front of the name only for war masters; otherwise
				// the prefix is empty and the label's own color applies.
				warMasterNameHexColor = ColorHelper.ColorToNguiHex(ColorHelper.warMasterForBlueBGColor);
			}
			newAttackActivity.transform.Find("Label - Attacker").GetComponent<UILabel>().text = warMasterNameHexColor + battleLogEntriesToShow[i].attackerName;

			// Timestamp
			GUIHelper.ChangeToAsianFontIfNeeded(newAttackActivity.transform.Find("Label - Attack timestamp").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
			// Elapsed time is the game's current timestamp minus the attack time, formatted with 2
			// as the second argument and followed by the localized "ago" text.
			newAttackActivity.transform.Find("Label - Attack timestamp").GetComponent<UILabel>().text = TimerHandler.GetStringFromTimeSpan(GVar.Instance.timestamp - battleLogEntriesToShow[i].attackTime, 2) + TextManager.GetText("WHITESPACE_AGO");

			// Attacker alliance
			if(battleLogEntriesToShow[i].attackerAllianceId != 0) {
				newAttackActivity.transform.Find("Label - AttackerAlliance").GetComponent<UILabel>().text = battleLogEntriesToShow[i].attackerAllianceName;
				GUIHelper.SetBannerAndFrame(
					newAttackActivity.transform.Find("Sprite - Banner").GetComponent<UISprite>(),
					newAttackActivity.transform.Find("Sprite - AllianceFrame").GetComponent<UISprite>(),
					battleLogEntriesToShow[i].attackerAllianceBanner, battleLogEntriesToShow[i].attackerAllianceFrame);
				// A clear color hides the no-alliance sprite without deactivating it; the else
				// branch hides the banner and frame the same way.
				newAttackActivity.transform.Find("Sprite - NoAlliance").GetComponent<UISprite>().color = Color.clear;
			} else {
				newAttackActivity.transform.Find("Label - AttackerAlliance").GetComponent<UILabel>().text = string.Empty;
				newAttackActivity.transform.Find("Sprite - Banner").GetComponent<UISprite>().color = Color.clear;
				newAttackActivity.transform.Find("Sprite - AllianceFrame").GetComponent<UISprite>().color = Color.clear;
				var attackerLabelPosition = newAttackActivity.transform.Find("Label - Attacker").transform.localPosition;
				// With no alliance label the attacker name moves to y = 0 within its parent,
				// keeping x and z.
				newAttackActivity.transform.Find("Label - Attacker").transform.localPosition = new Vector3(attackerLabelPosition.x, 0, attackerLabelPosition.z);
			}


			// Trophy Rank change and Behemoths percentage
			short travelledRankPositions = (short)-battleLogEntriesToShow[i].rankDelta;
			// rankDelta is negated for display, so a delta of 12 shows as -12 in red; only regular
			// battles add to the total.
			if(!battleLogEntriesToShow[i].wasWarBattle) {
				accRankChange += travelledRankPositions;
			}
			if(battleLogEntriesToShow[i].wasWarBattle) {
				// BehemothBattle
				newAttackActivity.transform.Find("Sprite - BG Blue").gameObject.SetActive(false);
				// War rows hide both alternating backgrounds and the rank area, and show the
				// victory percentage with up to three bullets instead.
				newAttackActivity.transform.Find("Sprite - BG Dark").gameObject.SetActive(false);
				newAttackActivity.transform.Find("BattleRankParent").gameObject.SetActive(false);

				newAttackActivity.transform.Find("Label - Rank change").GetComponent<UILabel>().text = string.Empty;

				newAttackActivity.transform.Find("Label - Percent").GetComponent<UILabel>().text = battleLogEntriesToShow[i].victoryPercentage + "%";

				BulletEnable(newAttackActivity.transform.Find("BulletParent/Sprite - Bullet1").gameObject, battleLogEntriesToShow[i].victoryPercentage, GVar.Instance.oneBulletPercentage);
				BulletEnable(newAttackActivity.transform.Find("BulletParent/Sprite - Bullet2").gameObject, battleLogEntriesToShow[i].victoryPercentage, GVar.Instance.twoBulletsPercentage);
				BulletEnable(newAttackActivity.transform.Find("BulletParent/Sprite - Bullet3").gameObject, battleLogEntriesToShow[i].victoryPercentage, GVar.Instance.threeBulletsPercentage);

			} else {
				// RegularBattle
				newAttackActivity.transform.Find("Sprite - BG War").gameObject.SetActive(false);
				newAttackActivity.transform.Find("BulletParent").gameObject.SetActive(false); // "BulletParent" is parent of 3 bullet sprites
				newAttackActivity.transform.Find("WarBulletsBg").gameObject.SetActive(false);

				newAttackActivity.transform.Find("Label - Percent").GetComponent<UILabel>().text = string.Empty;

				// Rank change
				if (travelledRankPositions < 0) {
					newAttackActivity.transform.Find("Label - Rank change").GetComponent<UILabel>().color = ColorHelper.negativeRed;
					newAttackActivity.transform.Find("Label - Rank change").GetComponent<UILabel>().text = travelledRankPositions.ToString();
				} else {
					newAttackActivity.transform.Find("Label - Rank change").GetComponent<UILabel>().color = ColorHelper.positiveGreen;
					newAttackActivity.transform.Find("Label - Rank change").GetComponent<UILabel>().text = "+" + travelledRankPositions.ToString();
				}

				// Background
				if(odd) {
					// Regular rows alternate the Blue and Dark backgrounds; odd flips only on
					// regular rows, so war rows don't break the alternation.
					newAttackActivity.transform.Find("Sprite - BG Dark").gameObject.SetActive(false);
				} else {
					newAttackActivity.transform.Find("Sprite - BG Blue").gameObject.SetActive(false);
				}
				odd = !odd;
			}
		}


		// Total rank change
		if (accRankChange < 0) {
			totalRankChangeLabel.color = ColorHelper.negativeRed;
			totalRankChangeLabel.text = accRankChange.ToString();
		} else {
			totalRankChangeLabel.color = ColorHelper.positiveGreen;
			totalRankChangeLabel.text = "+" + accRankChange.ToString();
		}


		// Finalize
		clonableAttackEventItem.SetActive(false);
		// The layout is redone after the template is deactivated, and then the scroll view returns
		// to its start position.
		clonableAttackEventItem.transform.parent.GetComponent<UIGrid>().Reposition();
		clonableAttackEventItem.transform.parent.parent.GetComponent<UIScrollView>().ResetPosition();
	}

	public void RequestMessageLogUpdateInfoFromBattleLogs() {
		uglyNguiRepositionHack = true;
	}

	private void ClearEntries() {
		// Destroy gameobjects
		foreach(Transform child in clonableAttackEventItem.transform.parent) {
			if(child.name.StartsWith(cloneAttackEventItemBaseName)) {
				NGUITools.Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Collects the entries where the current user is the defender and isCheckedInMessageLog is
	/// false, sorts them newest first by attack time, and copies at most maxAmount of them; for
	/// example, 70 matches give the 50 newest. Returns null rather than an empty array when nothing
	/// matches. Entries are not marked checked here.
	/// </summary>
	private BattleLogEntry[] GetLogEntriesToShow(int maxAmount) {
		// Get all log entries that should be shown
		var uncheckedEntriesList = new List<BattleLogEntry>();
		for(int i = 0; i < GVar.Instance.user.battleLog.Count; i++) {
			if(GVar.Instance.user.battleLog[i].defenderId == GVar.Instance.user.userID && !GVar.Instance.user.battleLog[i].isCheckedInMessageLog) {
				uncheckedEntriesList.Add(GVar.Instance.user.battleLog[i]);
			}
		}

		// If no battle logs where defender is player, return null
		if(uncheckedEntriesList.Count == 0) {
			return null;
		}

		// Sort the battle logs
		uncheckedEntriesList.Sort((BattleLogEntry a, BattleLogEntry b) => { return b.attackTime.CompareTo(a.attackTime); });

		// Only return the amount of latest battle logs (if player has been attacked more than maxAmount)
		BattleLogEntry[] logEntries = null;
		if(uncheckedEntriesList.Count > maxAmount) {
			logEntries = new BattleLogEntry[maxAmount];
		} else {
			logEntries = new BattleLogEntry[uncheckedEntriesList.Count];
		}
		for(int i = 0; i < logEntries.Length; i++) {
			logEntries[i] = uncheckedEntriesList[i];
		}
		return logEntries;
	}

	private void BulletEnable(GameObject visibleBullet, byte percent, float limit) {
		// For example, a limit of 0.5 gives a threshold of 50, so 49 percent hides the bullet and
		// 50 keeps it; nothing here reactivates a bullet.
		if(percent >= limit*100f) {
		} else {
			visibleBullet.SetActive(false);
		}
	}

	/// <summary>
	/// Applies the Asian font where needed before setting each text, for the topic, body, score and
	/// OK button labels; the last two are found under the topic label's parent.
	/// </summary>
	protected override void LocalizeNeededSubMenuElements() {
		GUIHelper.ChangeToAsianFontIfNeeded(topicTextLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
		topicTextLabel.text = TextManager.GetText("YOUR_BASE_WAS_ATTACKED");
		GUIHelper.ChangeToAsianFontIfNeeded(bodyTextLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
		bodyTextLabel.text = TextManager.GetText("YOUR_BASE_WAS_ATTACKED_DESCRIPTION");
		GUIHelper.ChangeToAsianFontIfNeeded(topicTextLabel.transform.parent.Find("Label - Score text").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		topicTextLabel.transform.parent.Find("Label - Score text").GetComponent<UILabel>().text = TextManager.GetText("SCORE_COLON");
		GUIHelper.ChangeToAsianFontIfNeeded(topicTextLabel.transform.parent.Find("Button - OK/Label").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
		topicTextLabel.transform.parent.Find("Button - OK/Label").GetComponent<UILabel>().text = TextManager.GetText("BUTTON_OKAY");
	}



}
