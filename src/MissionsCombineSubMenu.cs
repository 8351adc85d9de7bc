/*
 * Drives a three-tab missions panel in which the keys "1", "2" and "3" map to three panel
 * GameObjects through SetPanelActive, and LastState remembers which one is shown. PopulateSubMenu
 * hides all three and reshows LastState, so reopening the menu keeps the last tab, while
 * LocalizeNeededSubMenuElements sets the tab and title texts. Tab clicks pass a click-time check,
 * then go to SetTabSelection, which restyles the old and new tab buttons and swaps their panels.
 * Closing removes the daily-missions listener and returns the parent controller to its Basic
 * state.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionsCombineSubMenu : SubMenuBase
{
    public GameObject DailyMissionsParent;
    public GameObject MainMissionsParent;
    public GameObject AchievementMissionsParent;
	
	/// <summary>
	/// One click timestamp shared by tab clicks and the close button, passed by ref to
	/// GUIHelper.IsGoodClickTimeFor.
	/// </summary>
	private float missionsCombineSubMenuLastClickTime;
	
	private bool isThisMenuVisible = false;
	private bool menuNeedsUpdate = false;
	/// <summary>
	/// Key of the visible tab, one of "1", "2" or "3". It starts on the first tab and is kept after
	/// closing, since PopulateSubMenu reads it on the next open.
	/// </summary>
	private string LastState = "1";
	
	static Dictionary<string, int> ii;
	
	// Use this for initialization
	void Start () 
	{
	}

	protected override void PopulateSubMenu()
	{
        // Keys 1 to 3 cover all three panels; any other key would be ignored by the switch in
        // SetPanelActive.
        for (int i = 1; i < 4; i++)
		{
			SetPanelActive(i.ToString(), false);
		}
		
		this.SetPanelActive(LastState, true);
		
		UILabel titleLabel = targetParent.transform.Find("Label - Title").GetComponent<UILabel>();
		GUIHelper.ChangeToAsianFontIfNeeded(titleLabel, this.parentScript.asianFontLoader.LoadCorrectAsianFont());
		titleLabel.text = TextManager.GetText("MISSION");
	}

	void Update () 
	{
	}
	
	protected override void LocalizeNeededSubMenuElements()
	{
        UILabel dailymissionTabLabel = targetParent.transform.Find("Button - Tab1/TabText").GetComponent<UILabel>();
		GUIHelper.ChangeToAsianFontIfNeeded(dailymissionTabLabel, this.parentScript.asianFontLoader.LoadCorrectAsianFont());
		dailymissionTabLabel.text = TextManager.GetText("DAILY_MISSIONS");
	
        UILabel achievementsMissionTabLabel = targetParent.transform.Find("Button - Tab2/TabText").GetComponent<UILabel>();
		GUIHelper.ChangeToAsianFontIfNeeded(achievementsMissionTabLabel, this.parentScript.asianFontLoader.LoadCorrectAsianFont());
        achievementsMissionTabLabel.text = TextManager.GetText("MAINLINE_MISSIONS");
		
        UILabel statisticsTabLabel = targetParent.transform.Find("Button - Tab3/TabText").GetComponent<UILabel>();
		GUIHelper.ChangeToAsianFontIfNeeded(statisticsTabLabel, this.parentScript.asianFontLoader.LoadCorrectAsianFont());
        statisticsTabLabel.text = TextManager.GetText("ACHIEVEMENT_MISSIONS");
	}
	
	public void MissionsCombineTabButtonClicked(GameObject caller)
	{
		if (!GUIHelper.IsGoodClickTimeFor(ref this.missionsCombineSubMenuLastClickTime))
		{
			return;
		}
		
		// Checks digits in the order 1, 2, 3 and acts on the first one found, so a caller named
		// "Button - Tab2" selects tab "2". A name with none of these digits does nothing.
		if(caller.name.Contains("1"))
		{
			SetTabSelection(this.LastState,"1");
		}
		else if(caller.name.Contains("2"))
		{
			SetTabSelection(this.LastState,"2");
		}
		else if(caller.name.Contains("3"))
		{

			SetTabSelection(this.LastState, "3");
		}
	}
	
	private void SetTabSelection(string oldState, string newState){

		// Clicking the tab that is already active leaves styling and panels untouched.
		if(oldState==newState)
		{
			return;
		}
		
		UISprite tabButtonBackground = null;
		UIButton tabButton = null;
		// The new tab gets a depth one above the old one, so the active tab's background draws
		// over the inactive one.
		int oldStateInactiveDepth = 13;
		int newStateActiveDepth = 14;
		
		//Get the Tab button backgrond sprite aquivalent to the OLD STATE.
		tabButtonBackground = (targetParent.transform.Find("Button - Tab"+ oldState + "/Background"))
			.GetComponent<UISprite>();
		tabButton = targetParent.transform.Find("Button - Tab"+ oldState).GetComponent<UIButton>();
		
		if (tabButtonBackground != null)
		{
			tabButton.normalSprite = GUIHelper.transparentTabSpriteName;
			
			//Make the Tab backgrond texture sprite TRANSPARENT.
			tabButtonBackground.spriteName = GUIHelper.transparentTabSpriteName;
			
			//Also change the size to inactive - smaller
			tabButtonBackground.height = GUIHelper.nonActiveTabSpriteHeight;
			
			tabButtonBackground.depth = oldStateInactiveDepth;
		}
		
		//Deactivate the panel equivalent to the OLD STATE.
		SetPanelActive(oldState, false);
		
		//Get the Tab button backgrond sprite aquivalent to the NEW STATE.
		tabButtonBackground = (targetParent.transform.Find("Button - Tab"+ newState + "/Background"))
			.GetComponent<UISprite>();
		
		tabButton = targetParent.transform.Find("Button - Tab"+ newState).GetComponent<UIButton>();
		
		if (tabButtonBackground != null)
		{
			tabButton.normalSprite = GUIHelper.visibleTabSpriteName;
			
			//Make the Tabl backgrond texture sprite the texture that fits the VISIBLE TABS.
			tabButtonBackground.spriteName = GUIHelper.visibleTabSpriteName;
			
			tabButtonBackground.height = GUIHelper.activeTabSpriteHeight;
			
			tabButtonBackground.depth = newStateActiveDepth;
		}
		
		//Activate the panel equivalent to the NEW STATE.
		SetPanelActive(newState, true);

		// Recorded last so that the next click treats this tab as the one to deactivate.
		LastState = newState;
	}
	
	/// <summary>
	/// index is a tab key string, not a number; only "1", "2" and "3" are acted on.
	/// </summary>
	public void SetPanelActive(string index, bool state)
	{
		switch (index)
		{
			case "1":
				DailyMissionsParent.SetActive(state);
				break;
			case "2":
				MainMissionsParent.SetActive(state);
				break;
			case "3":
				AchievementMissionsParent.SetActive(state);
				break;
		}
	}

	public void CloseMissionsCombineButtonClicked()
	{
		if (!GUIHelper.IsGoodClickTimeFor(ref this.missionsCombineSubMenuLastClickTime))
		{
			return;
		}
		
		ActualCloseAction();
	}
	
	private void MenuNeedsRefresh()
	{
		menuNeedsUpdate = true;
	}
	
	private void ActualCloseAction()
	{
		isThisMenuVisible = false;
		
		// Delegates over the same instance method compare equal, so this new EventHandler can
		// remove one added earlier for this object.
		ServerGUIBridge.RemoveListenerFromDailyMissionsReceived(new EventHandler(this.MenuNeedsRefresh));
		
		this.parentScript
			.ChangeStateTo(InGameGUIController.InGameGUIState.Basic);
	}
}
