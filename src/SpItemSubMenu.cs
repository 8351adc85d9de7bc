/*
 * Lets the player either take a direct action on the last clicked building or destroyable (finish
 * a build, upgrade or demolition now, or start a gold or steel boost) or spend a chosen number of
 * bag items on it instead. setItemType picks the item list and fills the slots, setItemSelect sets
 * the allowed count range, and UpdateSliderText turns the count into labels, button states and a
 * remaining-time bar. Slot 0 of ItemObjList is the direct action and slots 1 to 4 show ItemList
 * entries 0 to 3, so curSelectIndex minus one indexes ItemList. Update polls the remaining time
 * every frame, lowers the allowed count as time runs out and closes the menu at zero.
 */
using System;
using UnityEngine;
public class SpItemSubMenu : SubMenuBase
{
    /// <summary>
    /// The first three types speed up a timer on the target and share TimeItemList; GoldUp and
    /// SteelUp start a production boost and use their own lists. None is only the value held before
    /// setItemType runs.
    /// </summary>
    public enum SpItemType
    {
        BuildTime,
        UpgradeTime,
        DestructTime,
        GoldUp,
        SteelUp,
        None
    }
    private SpItemSubMenu.SpItemType ItemType = SpItemSubMenu.SpItemType.None;
    public UILabel TabText;
    public UILabel Text0;
    public UISlider slider_Time;
    public UILabel TimeText;
    public GameObject BtnItenNormal;
    /// <summary>
    /// Slot widgets: index 0 is the direct-action slot and each later index i shows ItemList[i -
    /// 1], so setItemType needs at least ItemList.Length + 1 entries, each with a child named
    /// select and a UIButtonMessage.
    /// </summary>
    public GameObject[] ItemObjList;
    public UISlider slider_Item;
    public UILabel ItemText;
    public UIButton Item_plus;
    public UIButton Item_reduce;
    public UIButton BtnUseItem;
    /// <summary>
    /// 0 selects the direct action; any higher value selects ItemList[curSelectIndex - 1].
    /// </summary>
    private int curSelectIndex;
    private BagManager.BagItemType[] GoldItemList = new BagManager.BagItemType[]
    {
        BagManager.BagItemType.CoinsSpeed_1h_2,
        BagManager.BagItemType.CoinsSpeed_2h_2,
        BagManager.BagItemType.CoinsSpeed_6h_2,
        BagManager.BagItemType.CoinsSpeed_1d_2
    };
    private BagManager.BagItemType[] SteelItemList = new BagManager.BagItemType[]
    {
        BagManager.BagItemType.SupplieSpeed_1h_2,
        BagManager.BagItemType.SupplieSpeed_2h_2,
        BagManager.BagItemType.SupplieSpeed_6h_2,
        BagManager.BagItemType.SupplieSpeed_1d_2
    };
    private BagManager.BagItemType[] TimeItemList = new BagManager.BagItemType[]
    {
        BagManager.BagItemType.BuildSpeed_5m,
        BagManager.BagItemType.BuildSpeed_30m,
        BagManager.BagItemType.BuildSpeed_1h,
        BagManager.BagItemType.BuildSpeed_1d
    };
    /// <summary>
    /// Points at one of the three lists above once setItemType has run; until then it is empty.
    /// </summary>
    private BagManager.BagItemType[] ItemList = new BagManager.BagItemType[0];
    /// <summary>
    /// Upper bound for ItemToUse: the bag stock of the selected item, capped by how many items the
    /// remaining time can absorb.
    /// </summary>
    private int SelectItemAmountMax = 1;
    /// <summary>
    /// Number of items to spend; UpdateSliderText keeps it at least 1.
    /// </summary>
    private int ItemToUse = 1;
    private void Start()
    {
    }
    private void Update()
    {
        if (this.slider_Item.gameObject.active)
        {
            // Snaps the free slider to whole steps: with max 4 and value 0.6, sliderAmount = 2 and
            // the value is reset to 0.5.
            int sliderAmount = (int)(this.SelectItemAmountMax * this.slider_Item.value);
            if (sliderAmount != this.ItemToUse)
            {
                this.slider_Item.value = (float)sliderAmount / (float)this.SelectItemAmountMax;
                // Passing -1 makes UpdateSliderText read the count back from the snapped slider
                // value.
                this.UpdateSliderText(-1);
            }
        }
        // Only the three timer types show TimeText, so boosts skip this whole block.
        if (this.TimeText.gameObject.active)
        {
            TimeSpan timeSpan = default(TimeSpan);
            if (this.ItemType == SpItemSubMenu.SpItemType.BuildTime)
            {
                timeSpan = ControllerHelper.touchClicker.GetLastClickedBuilding().GetBuildTimeRemaining();
            }
            else if (this.ItemType == SpItemSubMenu.SpItemType.DestructTime)
            {
                timeSpan = ControllerHelper.touchClicker.GetLastClickedDestroyable().GetDestructTimeRemaining();
            }
            else if (this.ItemType == SpItemSubMenu.SpItemType.UpgradeTime)
            {
                timeSpan = ControllerHelper.touchClicker.GetLastClickedBuilding().GetUpgradeTimeRemaining();
            }
            this.TimeText.text = TimerHandler.GetStringFromTimeSpan(timeSpan);
            // Slot 0 shows the medal price of finishing right now, recomputed each frame as the
            // remaining time shrinks.
            this.ItemObjList[0].transform.Find("timenum").GetComponent<UILabel>().text = GVar.Instance.ConvertTimeToMedals(timeSpan) + StringHelper.medalsTag;
            // As time passes fewer items are needed, so the cap only moves down here: with
            // 30-minute items and 61 minutes left the cap is ceil(2.03) = 3, and once 60 minutes
            // or less remain it drops to 2, pulling ItemToUse and the slider with it.
            if (this.curSelectIndex > 0 && timeSpan.Ticks > 0L)
            {
                int itemCanUseMax = this.GetItemCanUseMax(this.ItemList[this.curSelectIndex - 1], timeSpan);
                if (itemCanUseMax < this.SelectItemAmountMax)
                {
                    this.SelectItemAmountMax = itemCanUseMax;
                    if (this.ItemToUse > itemCanUseMax)
                    {
                        this.ItemToUse = itemCanUseMax;
                    }
                    this.slider_Item.value = (float)this.ItemToUse / (float)itemCanUseMax;
                    this.UpdateSliderText(this.ItemToUse);
                }
            }
            else if (timeSpan.Ticks <= 0L)
            {
                this.SpItemCloseButtonClicked();
            }
        }
    }
    /// <summary>
    /// True only when the menu root is active and no show or hide tween is running.
    /// </summary>
    public bool isShow()
    {
        return this.targetParent.active && !this.isTransitionAnimationOnGoing;
    }
    /// <summary>
    /// Refreshes the count, the plus and minus buttons and the remaining-time bar. An itemNum of -1
    /// derives the count from the slider, e.g. value 0.5 with a maximum of 4 gives 2; any other
    /// value is taken as it is.
    /// </summary>
    public void UpdateSliderText(int itemNum = -1)
    {
        this.Item_reduce.isEnabled = true;
        this.Item_plus.isEnabled = true;
        if (itemNum == -1)
        {
            this.ItemToUse = (int)(this.slider_Item.value * this.SelectItemAmountMax);
        }
        else
        {
            this.ItemToUse = itemNum;
        }
        // Counts below 1 are raised to 1 and the slider is moved to match, so with a maximum of 5
        // it sits at 0.2.
        if (this.ItemToUse <= 1)
        {
            this.ItemToUse = 1;
            this.Item_reduce.isEnabled = false;
            this.slider_Item.value = (float)this.ItemToUse / (float)this.SelectItemAmountMax;
        }
        // Plus is disabled only when the count exactly equals the maximum.
        if (this.ItemToUse == this.SelectItemAmountMax)
        {
            this.Item_plus.isEnabled = false;
        }
        this.ItemText.text = this.ItemToUse.ToString();
        if (this.TimeText.gameObject.active)
        {
            TimeSpan timeSpan = default(TimeSpan);
            if (this.ItemType == SpItemSubMenu.SpItemType.BuildTime)
            {
                timeSpan = ControllerHelper.touchClicker.GetLastClickedBuilding().GetBuildTimeRemaining();
            }
            else if (this.ItemType == SpItemSubMenu.SpItemType.DestructTime)
            {
                timeSpan = ControllerHelper.touchClicker.GetLastClickedDestroyable().GetDestructTimeRemaining();
            }
            else if (this.ItemType == SpItemSubMenu.SpItemType.UpgradeTime)
            {
                timeSpan = ControllerHelper.touchClicker.GetLastClickedBuilding().GetUpgradeTimeRemaining();
            }
            // The direct action ends the timer outright, so the bar is emptied.
            if (this.curSelectIndex == 0)
            {
                this.slider_Time.value = 0f;
            }
            else
            {
                BagManager.BagItemInfo itemInfoByType = BagManager.GetItemInfoByType(this.ItemList[this.curSelectIndex - 1]);
                // Share of the remaining time the chosen items cover: two 30-minute items against
                // 120 minutes left give 0.5, so the bar shows 0.5 still remaining; above 1 the
                // items overshoot and the bar is empty.
                float coveredShare = (float)(this.ItemToUse * itemInfoByType.time.TotalMinutes) / (float)timeSpan.TotalMinutes;
                if (coveredShare > 1f)
                {
                    this.slider_Time.value = 0f;
                }
                else
                {
                    this.slider_Time.value = 1f - coveredShare;
                }
            }
            // An empty bar also hides its foreground widget.
            if (this.slider_Time.value == 0f)
            {
                this.slider_Time.foregroundWidget.gameObject.SetActive(false);
            }
            else
            {
                this.slider_Time.foregroundWidget.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// The menu root starts inactive until the menu is shown.
    /// </summary>
    public override void Init()
    {
        base.Init();
        this.targetParent.SetActive(false);
    }
    /// <summary>
    /// Acts only while the GUI is in the SpItemUse state, so calls made after the state has already
    /// changed leave it untouched; otherwise it returns to the Basic state and shows the context
    /// menu again.
    /// </summary>
    public void SpItemCloseButtonClicked()
    {
        if (this.parentScript != null && this.parentScript.GetCurrentState() == InGameGUIController.InGameGUIState.SpItemUse)
        {
            this.parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Basic);
            this.parentScript.ShowContextMenu(true);
        }
    }
    /// <summary>
    /// Must run before the menu is used, because it sets ItemList, which every later index into the
    /// list depends on.
    /// </summary>
    public void setItemType(SpItemSubMenu.SpItemType type)
    {
        this.ItemType = type;
        switch (type)
        {
            case SpItemSubMenu.SpItemType.BuildTime:
            case SpItemSubMenu.SpItemType.UpgradeTime:
            case SpItemSubMenu.SpItemType.DestructTime:
                // Timer types show the time widgets and label slot 0 as finishing now; the medal
                // price on that slot is written by Update.
                this.ItemList = this.TimeItemList;
                this.Text0.gameObject.SetActive(true);
                this.slider_Time.gameObject.SetActive(true);
                this.TimeText.gameObject.SetActive(true);
                this.ItemObjList[0].transform.Find("timeText").GetComponent<UILabel>().text = TextManager.GetText("SPITEM_FINISHNOW");
                break;
            case SpItemSubMenu.SpItemType.GoldUp:
                this.ItemList = this.GoldItemList;
                this.Text0.gameObject.SetActive(false);
                this.slider_Time.gameObject.SetActive(false);
                this.TimeText.gameObject.SetActive(false);
                {
                    // Boost types hide the time widgets and put the boost duration and its cost on
                    // slot 0, with a red colour tag in front of the cost when the user cannot
                    // afford it. SteelUp repeats the same block.
                    GameResource boostCost = ControllerHelper.touchClicker.GetLastClickedBuilding().GetBoostCost();
                    string costColour = string.Empty;
                    if (!GVar.Instance.user.CanAfford(boostCost))
                    {
                        costColour = ColorHelper.ColorToNguiHex(ColorHelper.negativeRed);
                    }
                    TimeSpan timeSpan = TimeSpan.FromSeconds(GVar.Instance.GetBuildingBoostTimeInSeconds(ControllerHelper.touchClicker.GetLastClickedBuilding().buildingType));
                    this.ItemObjList[0].transform.Find("timeText").GetComponent<UILabel>().text = TextManager.GetText("CONTEXT_BOOST") + TimerHandler.GetStringFromTimeSpan(timeSpan, 1);
                    this.ItemObjList[0].transform.Find("timenum").GetComponent<UILabel>().text = costColour + boostCost.amount + StringHelper.allianceTag;
                    break;
                }
            case SpItemSubMenu.SpItemType.SteelUp:
                this.ItemList = this.SteelItemList;
                this.Text0.gameObject.SetActive(false);
                this.slider_Time.gameObject.SetActive(false);
                this.TimeText.gameObject.SetActive(false);
                {
                    GameResource boostCost = ControllerHelper.touchClicker.GetLastClickedBuilding().GetBoostCost();
                    string costColour = string.Empty;
                    if (!GVar.Instance.user.CanAfford(boostCost))
                    {
                        costColour = ColorHelper.ColorToNguiHex(ColorHelper.negativeRed);
                    }
                    TimeSpan timeSpan = TimeSpan.FromSeconds(GVar.Instance.GetBuildingBoostTimeInSeconds(ControllerHelper.touchClicker.GetLastClickedBuilding().buildingType));
                    this.ItemObjList[0].transform.Find("timeText").GetComponent<UILabel>().text = TextManager.GetText("CONTEXT_BOOST") + TimerHandler.GetStringFromTimeSpan(timeSpan, 1);
                    this.ItemObjList[0].transform.Find("timenum").GetComponent<UILabel>().text = costColour + boostCost.amount + StringHelper.allianceTag;
                    break;
                }
        }
        // Each slot with stock becomes clickable, and index ends at the last such slot, so the
        // last list entry in stock is preselected; with no stock at all slot 0 is chosen.
        int index = 0;
        for (int i = 0; i < this.ItemList.Length; i++)
        {
            int bagItemAmount = GVar.Instance.user.GetBagItemAmount(this.ItemList[i]);
            BagSubMenu.setItemInfo(this.ItemObjList[i + 1].transform, this.ItemList[i], GVar.Instance.user.GetBagItemAmount(this.ItemList[i]));
            if (bagItemAmount != 0)
            {
                this.ItemObjList[i + 1].GetComponent<UIButtonMessage>().enabled = true;
                index = i + 1;
            }
            else
            {
                this.ItemObjList[i + 1].GetComponent<UIButtonMessage>().enabled = false;
            }
        }
        // The tab text key is built from the enum name, e.g. SPITEM_TAB_GoldUp.
        this.TabText.text = TextManager.GetText("SPITEM_TAB_" + type.ToString());
        this.setItemSelect(index);
    }
    /// <summary>
    /// Takes the slot number from the text after the first underscore in the clicked object's name,
    /// so a name like Item_2 selects slot 2 and ItemList[1]; names must carry a number in that
    /// place or the parse fails.
    /// </summary>
    public void onItemSelected(GameObject caller)
    {
        int index = int.Parse(caller.name.Split(new char[]
        {
            '_'
        })[1]);
        this.setItemSelect(index);
    }
    /// <summary>
    /// Moves the highlight and click handling from the previous slot to the new one, then sets the
    /// count range.
    /// </summary>
    private void setItemSelect(int index)
    {
        this.ItemObjList[this.curSelectIndex].transform.Find("select").gameObject.SetActive(false);
        this.ItemObjList[index].transform.Find("select").gameObject.SetActive(true);
        // The slot being left becomes clickable again: slot 0 always, an item slot only while the
        // bag still holds that item.
        if (this.curSelectIndex == 0)
        {
            this.ItemObjList[this.curSelectIndex].GetComponent<UIButtonMessage>().enabled = true;
        }
        else
        {
            this.ItemObjList[this.curSelectIndex].GetComponent<UIButtonMessage>().enabled = (GVar.Instance.user.GetBagItemAmount(this.ItemList[this.curSelectIndex - 1]) > 0);
        }
        // The newly selected slot is made unclickable, so tapping it again does nothing.
        this.ItemObjList[index].GetComponent<UIButtonMessage>().enabled = false;
        this.curSelectIndex = index;
        // The direct action is a single use, so the count is fixed at 1.
        if (index == 0)
        {
            this.SelectItemAmountMax = 1;
            this.ItemToUse = 1;
            this.UpdateSliderText(this.ItemToUse);
            this.BtnUseItem.isEnabled = true;
        }
        else
        {
            index--;
            // For GoldUp and SteelUp the time stays zero, so the stock alone sets the maximum.
            TimeSpan timeSpan = default(TimeSpan);
            if (this.ItemType == SpItemSubMenu.SpItemType.BuildTime)
            {
                timeSpan = ControllerHelper.touchClicker.GetLastClickedBuilding().GetBuildTimeRemaining();
            }
            else if (this.ItemType == SpItemSubMenu.SpItemType.DestructTime)
            {
                timeSpan = ControllerHelper.touchClicker.GetLastClickedDestroyable().GetDestructTimeRemaining();
            }
            else if (this.ItemType == SpItemSubMenu.SpItemType.UpgradeTime)
            {
                timeSpan = ControllerHelper.touchClicker.GetLastClickedBuilding().GetUpgradeTimeRemaining();
            }
            int bagItemAmount = GVar.Instance.user.GetBagItemAmount(this.ItemList[index]);
            // Items beyond what the remaining time needs are not offered: 100 minutes left with
            // 30-minute items allows ceil(3.33) = 4, so a stock of 10 is capped to 4.
            if (timeSpan.Ticks > 0L)
            {
                int itemCanUseMax = this.GetItemCanUseMax(this.ItemList[index], timeSpan);
                if (bagItemAmount > itemCanUseMax)
                {
                    bagItemAmount = itemCanUseMax;
                }
            }
            if (bagItemAmount > 0)
            {
                this.SelectItemAmountMax = bagItemAmount;
                // The slider starts at its end, so the full allowed count is preselected.
                this.slider_Item.value = 1f;
                this.UpdateSliderText(-1);
            }
            else
            {
                // With no usable stock all controls are disabled and the label shows 0; ItemToUse
                // itself is left as it was.
                this.Item_reduce.isEnabled = false;
                this.Item_plus.isEnabled = false;
                this.BtnUseItem.isEnabled = false;
                this.ItemText.text = "0";
            }
        }
    }
    /// <summary>
    /// Rounds up, so the last item may overshoot the timer instead of leaving a remainder; callers
    /// only use it while time remains.
    /// </summary>
    private int GetItemCanUseMax(BagManager.BagItemType type, TimeSpan time)
    {
        BagManager.BagItemInfo itemInfoByType = BagManager.GetItemInfoByType(type);
        return (int)Math.Ceiling(time.TotalMinutes / itemInfoByType.time.TotalMinutes);
    }
    /// <summary>
    /// Switches the parent GUI into the SpItemUse state, which SpItemCloseButtonClicked later
    /// checks, then refreshes the labels from the current slider position.
    /// </summary>
    public void Popup()
    {
        if (this.parentScript != null)
        {
            this.parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.SpItemUse);
        }
        this.UpdateSliderText(-1);
    }
    /// <summary>
    /// The slider is moved before the refresh so Update does not snap the count back to the old
    /// slider position; UpdateSliderText then disables plus once the count equals
    /// SelectItemAmountMax.
    /// </summary>
    public void ItemPlus()
    {
        this.ItemToUse++;
        this.slider_Item.value = (float)this.ItemToUse / (float)this.SelectItemAmountMax;
        this.UpdateSliderText(this.ItemToUse);
    }
    /// <summary>
    /// Mirrors ItemPlus in the other direction; UpdateSliderText disables minus once the count
    /// reaches 1.
    /// </summary>
    public void ItemReduce()
    {
        this.ItemToUse--;
        this.slider_Item.value = (float)this.ItemToUse / (float)this.SelectItemAmountMax;
        this.UpdateSliderText(this.ItemToUse);
    }
    /// <summary>
    /// Slot 0 hands the direct action for the current type to the parent controller; an item slot
    /// spends ItemToUse of the selected item on the target's id, taken from the last clicked
    /// destroyable for demolitions and from the last clicked building otherwise.
    /// </summary>
    public void onSpItemUseClicked()
    {
        if (this.curSelectIndex == 0)
        {
            switch (this.ItemType)
            {
                case SpItemSubMenu.SpItemType.BuildTime:
                    this.parentScript.FinishBuildNow();
                    break;
                case SpItemSubMenu.SpItemType.UpgradeTime:
                    this.parentScript.FinishUpgradeNow();
                    break;
                case SpItemSubMenu.SpItemType.DestructTime:
                    this.parentScript.FinishDestructNow();
                    break;
                case SpItemSubMenu.SpItemType.GoldUp:
                    this.parentScript.GoldBoost();
                    break;
                case SpItemSubMenu.SpItemType.SteelUp:
                    this.parentScript.SteelBoost();
                    break;
            }
        }
        else
        {
            if (this.ItemType == SpItemSubMenu.SpItemType.DestructTime)
            {
                GVar.Instance.user.userBagItem(this.ItemList[this.curSelectIndex - 1], this.ItemToUse, ControllerHelper.touchClicker.GetLastClickedDestroyable().id);
            }
            else
            {
                GVar.Instance.user.userBagItem(this.ItemList[this.curSelectIndex - 1], this.ItemToUse, ControllerHelper.touchClicker.GetLastClickedBuilding().id);
            }
            // Boost items also need the boost started on the building.
            if (this.ItemType == SpItemSubMenu.SpItemType.GoldUp || this.ItemType == SpItemSubMenu.SpItemType.SteelUp)
            {
                this.parentScript.ActivateBoost(ControllerHelper.touchClicker.GetLastClickedBuilding());
            }
        }
        // The menu closes after either path.
        this.SpItemCloseButtonClicked();
    }
}
