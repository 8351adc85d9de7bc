/*
 * Fills an announcement panel from the shared server message, then stacks its visible parts
 * vertically and sizes the backgrounds to fit them. PopulateSubMenu sets the texts and hides the
 * bonus text or gift block when there is nothing to show. It registers each shown element with its
 * height through AddItemToVisibleItems, and OrderVisibleElementsAndReposition reads those lists to
 * place elements and resize. CloseAndClaimIfNeeded later uses the medal count saved during
 * population to grant the gift and close the menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnnouncementSubMenu : SubMenuBase
{
    /// <summary>
    /// Passed by ref to the click-time check in CloseAndClaimIfNeeded, so that check can keep its
    /// last-click state here.
    /// </summary>
    private float announcementSubMenuLastClickTime;
    /// <summary>
    /// Elements in display order; the first is always the main text, whose position is left as is
    /// and anchors the rest.
    /// </summary>
    private List<GameObject> keepTheseVisible;
    /// <summary>
    /// Layout height of each element in keepTheseVisible; both collections are rebuilt on every
    /// population.
    /// </summary>
    private Dictionary<GameObject, int> elementHeights;
    private UISprite outerBG;
    private UISprite innerBG;
    /// <summary>
    /// Medal gift from the latest message; set to zero once claimed, so a repeated close grants
    /// nothing.
    /// </summary>
    private int medalsToGive = 0;
    private bool isLocalized = false;
    /// <summary>
    /// Scaled outer minus scaled inner background height, so the outer frame stays that much larger
    /// after resizing.
    /// </summary>
    int bgHeightDifference;
    /// <summary>
    /// Base gap between stacked elements, smaller on phone-height UI roots; the bonus gap is 0.7
    /// times this and the gift gap 1.7 times.
    /// </summary>
    private int spaceBetweenElements
    {
        get
        {
            if (AspectRatioHelper.IsUIRootIphoneHeight())
            {
                return 21;
            }
            return 40;
        }
    }

    /// <summary>
    /// Padding added on top of the summed element heights for the inner background.
    /// </summary>
    private int extraSpaceAddedToTotal
    {
        get
        {
            if (AspectRatioHelper.IsUIRootIphoneHeight())
            {
                return 60;
            }
            return 105;
        }
    }
    protected override void PopulateSubMenu()
    {
        // Fonts and the fixed gift prompt only need setting on the first population; the loader
        // returns null for non-Asian languages.
        if (!isLocalized)
        {
            GUIHelper.ChangeToAsianFontIfNeeded(targetParent.transform.Find("Topic").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
            GUIHelper.ChangeToAsianFontIfNeeded(targetParent.transform.Find("MainText").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
            GUIHelper.ChangeToAsianFontIfNeeded(targetParent.transform.Find("BonusText").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
            GUIHelper.ChangeToAsianFontIfNeeded(targetParent.transform.Find("GiftParent/GiftText").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
            targetParent.transform.Find("GiftParent/GiftText").GetComponent<UILabel>().text = TextManager.GetText("CLAIM_GIFT_SUGGESTION");
            isLocalized = true;
        }

        AnnouncementsMessage thisMessage = ServerGUIBridge.announcementsMessage;

        outerBG = targetParent.transform.Find("Sprite (HD_window_base)").GetComponent<UISprite>();
        innerBG = targetParent.transform.Find("Sprite (HD_window_inner)").GetComponent<UISprite>();

        // Measured before this call changes any heights, so it reflects the sizes currently set on
        // the two sprites.
        bgHeightDifference = Mathf.RoundToInt((outerBG.height*outerBG.transform.localScale.y-innerBG.height*innerBG.transform.localScale.y));

        keepTheseVisible = new List<GameObject>();
        elementHeights = new Dictionary<GameObject, int>();
        
        // Only the first topic and content entries of the message are shown.
        targetParent.transform.Find("Topic").GetComponent<UILabel>().text = thisMessage.mainTopics[0].ToUpper();
        
        GameObject mainText = targetParent.transform.Find("MainText").gameObject;
        mainText.GetComponent<UILabel>().text = thisMessage.mainContents[0];
        AddItemToVisibleItems(mainText,mainText.GetComponent<UILabel>().height);

        GameObject bonusText = targetParent.transform.Find("BonusText").gameObject;
        // Shown only for a non-null first entry longer than one character; otherwise it is hidden
        // and left out of the layout.
        if (thisMessage.secondaryContents != null && thisMessage.secondaryContents[0] != null && thisMessage.secondaryContents[0].Length > 1)
        {
            bonusText.GetComponent<UILabel>().text = thisMessage.secondaryContents[0];
            AddItemToVisibleItems(bonusText, bonusText.GetComponent<UILabel>().height);
        }
        else
        {
            bonusText.SetActive(false);
        }

        GameObject giftText = targetParent.transform.Find("GiftParent/GiftText").gameObject;
        GameObject giftParent = targetParent.transform.Find("GiftParent").gameObject;
        medalsToGive = thisMessage.giftMedalsForLatest;
        // With a gift, the close buttons are hidden, and the gift block joins the layout using its
        // background sprite's height; without one, the buttons are shown.
        if (medalsToGive > 0)
        {
            giftParent.transform.Find("Button - Claim/Label").GetComponent<UILabel>().text = medalsToGive + " " + StringHelper.medalsTag;
            AddItemToVisibleItems(giftParent, giftParent.transform.Find("Bg").GetComponent<UISprite>().height);
            targetParent.transform.Find("Button - X").gameObject.SetActive(false);
            targetParent.transform.Find("Outside - X").gameObject.SetActive(false);
        }
        else
        {
            giftParent.SetActive(false);
            targetParent.transform.Find("Button - X").gameObject.SetActive(true);
            targetParent.transform.Find("Outside - X").gameObject.SetActive(true);
        }


        // Must follow every AddItemToVisibleItems call, since it reads the lists they fill.
        OrderVisibleElementsAndReposition();

    }

    private void AddItemToVisibleItems(GameObject itemToAdd,int height)
    {
        itemToAdd.SetActive(true);
        keepTheseVisible.Add(itemToAdd); 
        elementHeights.Add(itemToAdd, height);
    }

    /// <summary>
    /// Example without a phone-height root: the main text has height 100 at y 200, the bonus 50 and
    /// the gift 80. The total starts at 105+100=205 and y at 100. The bonus gap of 28 puts the
    /// bonus at y 72, giving a total of 283 and y 22. The gift gap of 68 puts the gift at y -46,
    /// and the total ends at 431.
    /// </summary>
    private void OrderVisibleElementsAndReposition()
    {
        int totalHeight =extraSpaceAddedToTotal+elementHeights[keepTheseVisible[0]];
        // Starts at the main text's lower edge, its y minus its height.
        int previousY = (int)keepTheseVisible[0].transform.localPosition.y - elementHeights[keepTheseVisible[0]];
        if (keepTheseVisible.Count > 1)
        {
            for (int i = 1; i < keepTheseVisible.Count; i++)
            {
                // Only the name prefix selects a gap; elements with other names are stacked with
                // no gap.
                if(keepTheseVisible[i].name.StartsWith("BonusText"))
                {
                    int bonusExtraSpace = Mathf.RoundToInt(spaceBetweenElements*0.7f);
                    totalHeight += bonusExtraSpace;
                    previousY -= bonusExtraSpace;
                }

                else if(keepTheseVisible[i].name.StartsWith("GiftParent"))
                {
                    int giftExtraSpace = Mathf.RoundToInt(spaceBetweenElements*1.7f);
                    totalHeight += giftExtraSpace;
                    previousY -= giftExtraSpace;
                }

                Vector3 curPos = keepTheseVisible[i].transform.localPosition;
                curPos.y = previousY;
                keepTheseVisible[i].transform.localPosition = curPos;
                totalHeight += elementHeights[keepTheseVisible[i]];
                previousY -= elementHeights[keepTheseVisible[i]];
            }
        }

        innerBG.height = totalHeight;

        outerBG.height = totalHeight + bgHeightDifference;


        if (AspectRatioHelper.IsUIRootIphoneHeight())
        {
            // On phone-height roots both heights are divided by 0.416 after the frame difference
            // has been added.
            innerBG.height = Mathf.RoundToInt(innerBG.height / 0.416f);
            outerBG.height = Mathf.RoundToInt(outerBG.height / 0.416f);
        }

        Vector3 newPos = targetParent.transform.localPosition;
        // The parent's y is offset by the background's local y and half its height; on phone roots
        // that half height is scaled back down by 0.416.
        newPos.y = -outerBG.transform.localPosition.y + outerBG.height / 2;
        if (AspectRatioHelper.IsUIRootIphoneHeight())
        {
            newPos.y = -outerBG.transform.localPosition.y + 0.416f * outerBG.height / 2;
        }
        targetParent.transform.localPosition = newPos;
    }

    public void CloseAndClaimIfNeeded()
    {
        if (GUIHelper.IsGoodClickTimeFor(ref announcementSubMenuLastClickTime))
        {
            // Clearing the shared message first means the same announcement is not shown again
            // from it.
            ServerGUIBridge.announcementsMessage = null;
            if (medalsToGive > 0)
            {
                GVar.Instance.user.GiveResource(new GameResource(medalsToGive, GameResource.ResourceType.Medals));
                Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_Announcement, "|" + GameResource.ResourceType.Medals.ToString() + "|" + medalsToGive); 
                TDGAVirtualCurrency.OnReward(medalsToGive, GameResource.ResourceType.Medals.ToString());
                // Zeroed after granting so the gift cannot be paid twice.
                medalsToGive = 0;
            }
            NetClient.SendCommand("AnnouncementSeen", 0);
            parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Basic);
        }
    }

}
