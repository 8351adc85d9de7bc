/*
 * Runs a two-tier monthly VIP card submenu. Init caches the first tier's button positions. Each
 * time the menu is populated, updateUI reads the user's VIP and medal-card state from
 * GVar.Instance.user and shows, hides, enables and moves the buy and reward buttons of each tier.
 * The handlers start purchases through IAPAgent, claim rewards and then refresh this UI and the
 * parent's VIP icon, or close the dialog. Both tiers are laid out from the same cached positions.
 */
using UnityEngine;

public class DlgMonthCard : SubMenuBase
{
    public UIButton Btn_Buy;
    public UIButton Btn_Reward_Right;
    public UIButton Btn_Buy_vip2;
    public UIButton Btn_Reward_Right_vip2;

    public GameObject ImageWarning;
    public UILabel labelVipTime;
    public GameObject ImageWarning_vip2;
    public UILabel labelVipTime_vip2;

    /// <summary>
    /// Editor-placed local positions of Btn_Buy and Btn_Reward_Right. They stay zero until Init
    /// runs, so calling updateUI before Init would place buttons near the origin.
    /// </summary>
    private Vector3 PosL_Org = Vector3.zero;
    private Vector3 PosR_Org = Vector3.zero;

    /// <summary>
    /// Passed by ref to GUIHelper.IsGoodClickTimeFor, which uses it to throttle repeated close
    /// clicks.
    /// </summary>
    private float closeDlgMonthCardSallLastClickTime = 0f;

    //========================================================================
    public override void Init()
    {
        StoreStartPosition();
        parentScript = GetComponent<InGameGUIController>();

        LocalizeNeededSubMenuElements();
        // Captured before any updateUI call moves these buttons, so they hold the original layout
        // that later layouts restore or centre from.
        PosL_Org = Btn_Buy.transform.localPosition;
        PosR_Org = Btn_Reward_Right.transform.localPosition;
    }

    //========================================================================
    protected override void PopulateSubMenu()
    {
        updateUI();
    }

    //========================================================================
    protected override void LocalizeNeededSubMenuElements()
    {
        targetParent.transform.Find("Label_Title").GetComponent<UILabel>().text = TextManager.GetText("VIP_TITLE");
        // The format text gets the store price of the VIP product id from PaySDK.
        Btn_Buy.transform.Find("Label").GetComponent<UILabel>().text = string.Format(TextManager.GetText("VIP_BTN_BUY"),PaySDK.GetProductPrice(PaySDK.GetVipID()));
        targetParent.transform.Find("VIP/Label_1").GetComponent<UILabel>().text = TextManager.GetText("VIP_LABEL1");
        targetParent.transform.Find("VIP/Label_2").GetComponent<UILabel>().text = TextManager.GetText("VIP_LABEL2");

        Btn_Buy_vip2.transform.Find("Label").GetComponent<UILabel>().text = string.Format(TextManager.GetText("VIP_BTN_BUY"), PaySDK.GetProductPrice(PaySDK.GetVip2ID()));
        targetParent.transform.Find("VIP2/Label_1").GetComponent<UILabel>().text = TextManager.GetText("VIP2_LABEL1");
        targetParent.transform.Find("VIP2/Label_2").GetComponent<UILabel>().text = TextManager.GetText("VIP2_LABEL2");
    }


    //========================================================================

    public void updateUI()
    {
        // With an active first-tier card, the label shows the days left. The reward button is
        // enabled only if a reward is available; otherwise it is disabled and labelled as already
        // collected.
        if (GVar.Instance.user.avalableVip())
        {
            int nDayCountLast = GVar.Instance.user.getDayCountMonthCardLast();
            labelVipTime.text = string.Format(TextManager.GetText("VIP_TIME_LEFT"), nDayCountLast);
            if (GVar.Instance.user.avalableReward())
            {
                Btn_Reward_Right.GetComponent<UIButton>().isEnabled = true;
                Btn_Reward_Right.transform.Find("Label").GetComponent<UILabel>().text = TextManager.GetText("VIP_BTN_REWARD");
            }
            else
            {
                Btn_Reward_Right.GetComponent<UIButton>().isEnabled = false;
                Btn_Reward_Right.transform.Find("Label").GetComponent<UILabel>().text = TextManager.GetText("VIP_BTN_ALREADY_GET");
            }
            // With 0 to 3 days left, the warning and the buy button appear beside the reward
            // button at their cached spots. For example, 3 days left shows both buttons, while 4
            // days left hides buy and centres the reward button at x = 0, keeping its cached y and
            // z.
            if(nDayCountLast < 4)
            {
                ImageWarning.SetActive(true);
                Btn_Buy.gameObject.SetActive(true);
                Btn_Reward_Right.gameObject.SetActive(true);
                Btn_Buy.transform.localPosition = PosL_Org;
                Btn_Reward_Right.transform.localPosition = PosR_Org;
            }
            else
            {
                ImageWarning.SetActive(false);
                Btn_Buy.gameObject.SetActive(false);
                Btn_Reward_Right.gameObject.SetActive(true);
                Btn_Reward_Right.transform.localPosition = new Vector3(0, PosR_Org.y, PosR_Org.z); 
            }
        }
        else
        {
            // With no active card, the label shows the total-days text, and only the buy button is
            // shown, centred at x = 0.
            labelVipTime.text = string.Format(TextManager.GetText("VIP_TIME"), GVar.Instance.user.MonthCardRewardTotalDay);
            ImageWarning.SetActive(false);
            Btn_Buy.gameObject.SetActive(true);
            Btn_Reward_Right.gameObject.SetActive(false);
            Btn_Buy.transform.localPosition = new Vector3(0, PosL_Org.y, PosL_Org.z);
        }


        // Applies the same layout rules to the second tier, driven by the medal-card availability,
        // day count and reward checks.
        if (GVar.Instance.user.avalableVipMedal())
        {
            int nDayCountLast = GVar.Instance.user.getDayCountMonthMedalCardLast();
            labelVipTime_vip2.text = string.Format(TextManager.GetText("VIP_TIME_LEFT"), nDayCountLast);
            if (GVar.Instance.user.avalableRewardMedal())
            {
                Btn_Reward_Right_vip2.GetComponent<UIButton>().isEnabled = true;
                Btn_Reward_Right_vip2.transform.Find("Label").GetComponent<UILabel>().text = TextManager.GetText("VIP_BTN_REWARD");
            }
            else
            {
                Btn_Reward_Right_vip2.GetComponent<UIButton>().isEnabled = false;
                Btn_Reward_Right_vip2.transform.Find("Label").GetComponent<UILabel>().text = TextManager.GetText("VIP_BTN_ALREADY_GET");
            }

            if (nDayCountLast < 4)
            {
                ImageWarning_vip2.SetActive(true);
                Btn_Buy_vip2.gameObject.SetActive(true);
                Btn_Reward_Right_vip2.gameObject.SetActive(true);
                // The second tier reuses the first tier's cached positions, since none are cached
                // for its own buttons.
                Btn_Buy_vip2.transform.localPosition = PosL_Org;
                Btn_Reward_Right_vip2.transform.localPosition = PosR_Org;
            }
            else
            {
                ImageWarning_vip2.SetActive(false);
                Btn_Buy_vip2.gameObject.SetActive(false);
                Btn_Reward_Right_vip2.gameObject.SetActive(true);
                Btn_Reward_Right_vip2.transform.localPosition = new Vector3(0, PosR_Org.y, PosR_Org.z); 
            }
        }
        else
        {
            labelVipTime_vip2.text = string.Format(TextManager.GetText("VIP_TIME"), GVar.Instance.user.MonthCardRewardTotalDay);
            ImageWarning_vip2.SetActive(false);
            Btn_Buy_vip2.gameObject.SetActive(true);
            Btn_Reward_Right_vip2.gameObject.SetActive(false);
            Btn_Buy_vip2.transform.localPosition = new Vector3(0, PosL_Org.y, PosL_Org.z);
        }
    }

    public void closeDlgMonthCardSall()
    {
        // A click that arrives too soon after the last accepted one is ignored.
        if (!GUIHelper.IsGoodClickTimeFor(ref closeDlgMonthCardSallLastClickTime))
        {
            return;
        }
        closeDlg();
    }

    public void closeDlg()
    {
        // If VIP is active but the player has no VIP construction yard, the yard tip is shown
        // instead of returning the GUI to the Basic state.
        if (GVar.Instance.user.avalableVip() && GVar.Instance.playerBase.CountBuildingsOfType(Base.BuildingType.ConstructionYard_VIP) == 0)
        {
            parentScript.NoActionTips.showVipYard();
        }
        else
        {
            parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Basic);
        }
    }

    public void buyVIP()
    {
        // Only starts the purchase; this method does not refresh the dialog.
        IAPAgent.PurchaseVip();
    }

    public void getVipReward()
    {
        // updateUI runs after the claim so that the reward button re-reads availability and can
        // switch to its disabled, already-collected state. The parent's VIP icon is then updated
        // as well.
        GVar.Instance.user.SendReward();
        updateUI();
        parentScript.updateVipIcon();
    }

    public void buyVIP2()
    {
        IAPAgent.PurchaseVip2();
    }

    public void getVip2Reward()
    {
        // Same claim-then-refresh order as the first tier, but it uses the medal reward.
        GVar.Instance.user.SendMedalReward();
        updateUI();
        parentScript.updateVipIcon();
    }

}
