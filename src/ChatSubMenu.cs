/*
 * Drives the in-game chat panel, with a global tab and an alliance tab, and the troop-donation
 * window that opens from alliance requests. Both message stores are static lists, so history
 * survives new instances of this menu. Each frame Update drains NetClient's incoming queues into
 * those lists, polls the server for alliance chat, and reacts to donation results reported through
 * ServerGUIBridge. Messages are drawn by cloning a template into the scroll view and stacking the
 * clones upward. Each clone's name carries its index into the list it came from, and every button
 * handler parses that index back out of the name to reach the right entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ChatSubMenu : SubMenuBase
{
    /// <summary>
    /// Global history, oldest first; an entry's position here is the index written into its clone's
    /// name and stored in selectedMessage.
    /// </summary>
    public static List<ChatMessageContents> chatMessageContents = new List<ChatMessageContents>();	// public for NetClient
    /// <summary>
    /// Alliance history in the order batches arrived; each batch is sorted by timestamp before it
    /// is appended. Pages and button handlers index into this list.
    /// </summary>
    public static List<ChatMessageContents> allianceChatMessageContents = new List<ChatMessageContents>();	// public for NetClient
    private enum ChatMenuMode
    {
        Global,
        Alliance
    }

    /// <summary>
    /// Chooses which static list selectedMessage and the context-menu actions read from, so it must
    /// match what the scroll view is showing.
    /// </summary>
    private ChatMenuMode currentChatMenuMode = ChatMenuMode.Global;
    /// <summary>
    /// Running counter used only to build clone names; it is reset to 0 whenever the scroll view is
    /// rebuilt.
    /// </summary>
    private int currentMessageId = 0;

 	public GameObject clonableMessageItem;
    /// <summary>
    /// Last clone placed, which the next clone's position is measured from; null means the next
    /// clone goes at the template's position.
    /// </summary>
    private GameObject previousItem;

    private GameObject allianceTab, globalTab;
    public UIInput inputField;

    public GameObject playerContextMenu, clonablePlayerContextMenuButton;
    /// <summary>
    /// Index into the list of the current mode, not a clone counter; -1 until a player's info
    /// button is first clicked.
    /// </summary>
    public int selectedMessage = -1;
    /// <summary>
    /// Seconds since the last alliance chat request, added up in Update and reset to 0 after each
    /// request.
    /// </summary>
    private float requestAllianceChatMessagesCounter;

    public GameObject donateParent, clonableUnitSlotItem, clonableEmptyUnitSlotItem;
    public Transform[] unitSlotPositions;
    public GameObject donateSelection, actualDonateButton;
    /// <summary>
    /// Zero-based index into unitSlotPositions; -1 means no slot is chosen and the Donate button
    /// does nothing.
    /// </summary>
    private int currentlySelectDonateSlot = -1;
    private long currentlySelectDonatePlayerId = -1;
    /// <summary>
    /// Index of the alliance message whose Donate button opened the window, so that message's
    /// button can be hidden after a donation.
    /// </summary>
    private int donateMessageId = -1;

    public GameObject allianceInfoParent;
    public UISprite allianceFrame, allianceBanner;
    public UILabel allianceName, allianceMemberCount;

    public GameObject previousArrow;
    public GameObject nextArrow;
    private float chatSubMenuLastClickTime;

    /// <summary>
    /// Off-screen local position that the panel tweens or snaps to when hidden.
    /// </summary>
    private readonly Vector3 hidePos = new Vector3(-2500f, 0f, 0f);
    private readonly int messagesPerPage = 20;
    /// <summary>
    /// Alliance page being shown: 0 is the newest block of messagesPerPage entries, and higher
    /// numbers go further back. It stays -1 until the first page is drawn.
    /// </summary>
    private int currentAllianceChatPage = -1;

    private List<GameObject> chatMessageItems = new List<GameObject>();
    /// <summary>
    /// Prefix of every clone name, in the form "Message 00003 42": a space, the clone counter
    /// padded to five digits, a space, then the list index. Handlers check this prefix before
    /// parsing part 2.
    /// </summary>
    private readonly String messageGOName = "Message";

    private UIScrollView chatScroll;
    private bool isPlayerContexMenuVisible = false;
    /// <summary>
    /// Atlas of the window's Donate button as loaded, kept so UpdateActualDonateButton can restore
    /// it after swapping in a greyscale atlas.
    /// </summary>
    private UIAtlas donateButtonOriginal;
    /// <summary>
    /// Set when a donate command is sent and cleared when Update sees success or failure, so a
    /// second donation is refused while one is in flight.
    /// </summary>
    private bool isDonateHappening = false;
    /// <summary>
    /// True between ShowSubMenu and HideSubMenu, and cleared before a visit load. Update only draws
    /// incoming messages into the view while it is true.
    /// </summary>
    private bool isMenuOpen = false;

    void Start()
    {
        // The scroll view is the template's parent, and that is also where every clone is added.
        chatScroll = clonableMessageItem.transform.parent.GetComponent<UIScrollView>();

        // Because the list is static, the welcome entry is added only when the list is empty. Its
        // id of -1 hides its info button and makes a visit from it be rejected.
        if (chatMessageContents.Count <= 0)
        {
            ChatMessage initialMessage = new ChatMessage(TextManager.GetText("TT_TEAM"), -1, string.Empty, -1, TextManager.GetText("CHAT_WELCOME"));
            chatMessageContents.Add(new ChatMessageContents(initialMessage.id, initialMessage.allianceId, initialMessage, DateTime.UtcNow));
        }

        if (GVar.Instance.loadFromNet)
        {
            if (GVar.Instance.user.allianceId > 0)
                NetClient.RequestAllianceChatMessages(GVar.Instance.user.allianceId);
        }

        allianceTab = targetParent.transform.FindChild("AllianceTabButton/Tab - Alliance").gameObject;
        globalTab = targetParent.transform.FindChild("GlobalTabButton/Tab - Global").gameObject;

        donateButtonOriginal = actualDonateButton.transform.Find("Background").GetComponent<UISprite>().atlas;

        // Both page arrows start hidden; only ShowAllianceChatPage turns them on.
        CheckPreviousPageArrowInChatScrollTop(false, Vector3.zero);
        CheckNextPageArrowInChatScrollBottom(false, Vector3.zero);
    }

    public override void ShowSubMenu(bool withAnimation)
    {
        targetParent.SetActive(true);
        this.parentScript.stopNoActionTimer();
        if (withAnimation)
        {
        	TweenPosition tP = null;
			// UI roots at iPhone height take twice as long to tween in; HideSubMenu applies the
			// same rule.
			if(AspectRatioHelper.IsUIRootIphoneHeight())
			{
				tP = TweenPosition.Begin(targetParent, this.tweenDuration * 2, this.startPos);
			}
			else
			{
				tP = TweenPosition.Begin(targetParent, this.tweenDuration, this.startPos);
			}			
            // The final true argument registers the callback for a single run, so reopening the
            // menu does not pile up handlers.
            EventDelegate.Add(tP.onFinished, ShowAnimationDone, true);
        }
        else
        {
            targetParent.transform.localPosition = this.startPos;
        }

        // Resets transient state before the list is rebuilt: no open context menu, a zero chat
        // badge, and the donate window closed.
        HidePlayerContextMenu();
		parentScript.SetChatBadgeNumber(0);
        HideDonate();

        clonableMessageItem.SetActive(false);
        // Destroys every earlier clone. previousItem is cleared next so the first new clone is
        // placed at the template's position rather than stacked on a destroyed object.
        ClearChatScroll();
        previousItem = null;
        
        // After returning from a visit, the tab to reopen comes from backFromVisitTabFlag, which
        // StartVisitLoad set to false for the alliance tab and true for the global tab. The flag
        // is then cleared.
        if (GVar.Instance.shouldDoSomethingInMenuAfterBackFromVisit)
        {
            if (!GVar.Instance.backFromVisitTabFlag)
            {
                // Alliance is the default tab for players whose allianceId is above 0; everyone
                // else gets Global, since the alliance tab refuses players without an alliance.
                if (GVar.Instance.user.allianceId > 0)
                    ChatAllianceTabClicked(true);
                else
                    ChatGlobalTabClicked(true);
            }
            else
            {
                // forceLoad is passed so the list is rebuilt even when the mode already matches,
                // because ClearChatScroll has just emptied it.
                ChatGlobalTabClicked(true);
            }

            GVar.Instance.backFromVisitTabFlag = false;
        }
        else
        {
            if (GVar.Instance.user.allianceId > 0)
                ChatAllianceTabClicked(true);
            else
                ChatGlobalTabClicked(true);
        }

        LocalizeNeededElements();

        isMenuOpen = true;
    }

    public override void HideSubMenu(bool withAnimation)
    {
        if (withAnimation)
        {
            TweenPosition tP = null;
			if(AspectRatioHelper.IsUIRootIphoneHeight())
			{
				tP = TweenPosition.Begin(targetParent, this.tweenDuration*2, this.hidePos);
			}
			else
			{
				tP = TweenPosition.Begin(targetParent, this.tweenDuration, this.hidePos);
			}		
			// With animation, the panel is deactivated by DisableMenu once the tween ends; without
			// it, the panel is deactivated at once.
			EventDelegate.Add(tP.onFinished, DisableMenu, true);
        }
        else
        {
            targetParent.transform.localPosition = this.hidePos;
            targetParent.SetActive(false);
        }

        // Cleared at once even when animated, so Update stops drawing incoming messages into a
        // panel that is leaving.
        isMenuOpen = false;
    }

    void Update()
    {
        // Update can run before the global state or user exist, for example during loading.
        // Everything below reads GVar.Instance.user.
        if (GVar.Instance == null)
            return;

        if (GVar.Instance.user == null)
            return;

        if (isPlayerContexMenuVisible)
        {
            // Dragging the list moves the clone that the context menu is anchored to, so the menu
            // is closed rather than left behind.
            if (chatScroll != null && chatScroll.isDragging)
            {
                HidePlayerContextMenu();
            }

            if (Input.GetMouseButtonUp(0))
            {
                // A mouse-up over any object except the four context-menu buttons closes the menu,
                // so clicking those buttons is not cancelled by this check. When nothing is
                // hovered, the menu stays open.
                if (UICamera.hoveredObject != null &&
                    UICamera.hoveredObject.transform.name != "InfoButton" &&
                    UICamera.hoveredObject.transform.name != "VisitButton" &&
                    UICamera.hoveredObject.transform.name != "ViewAlliance" &&
                    UICamera.hoveredObject.transform.name != "ReportPlayer")
                {
                    HidePlayerContextMenu();
                }
            }
        }

        if(GVar.Instance.loadFromNet)
        {
            if(NetClient.newChatMessages.Count > 0)
            {
                // Captured once before the loop so every message in this batch is treated the same
                // way.
                bool isMenuOpenInGlobalChatMenu = (currentChatMenuMode == ChatMenuMode.Global && isMenuOpen);

                for(int i=0;i<NetClient.newChatMessages.Count; i++)
                {
                    // Each queued message is stamped with the current UTC time on arrival rather
                    // than a server time. Its index in the list is Count - 1 right after the Add,
                    // and that index goes into the clone name.
                    chatMessageContents.Add(new ChatMessageContents(NetClient.newChatMessages[i].id, NetClient.newChatMessages[i].allianceId, 
                                                                    NetClient.newChatMessages[i], DateTime.UtcNow));

                    if(isMenuOpenInGlobalChatMenu)
                    {
                        ShowChatMessage(NetClient.newChatMessages[i], DateTime.UtcNow, false, false, chatMessageContents.Count - 1);	// chatMessageContents.Count - 1) == message index
                    }
                }

                if(isMenuOpenInGlobalChatMenu)
                {
                    // Every global clone's "ago" label is refreshed here, so older labels only
                    // change when new global messages arrive.
                    UpdateGlobalChatTimeStamps();
                    // The next-to-last clone is checked because the last one was just added. If
                    // its name label is visible, the view was already at the newest messages, so
                    // it is reset to follow the new ones. Otherwise the user's scroll position is
                    // left alone.
                    if(chatMessageItems.Count > 1 && chatScroll.GetComponent<UIPanel>().IsVisible(chatMessageItems[chatMessageItems.Count - 2].transform.Find("Label - PlayerName").GetComponent<UILabel>()))
                    {
                        clonableMessageItem.transform.parent.GetComponent<UIScrollView>().ResetPosition();
                        clonableMessageItem.transform.parent.GetComponent<UIScrollView>().firstPress = true;
                        StartCoroutine(WaitToSetScrollListOriginalLocalPosition(this.chatScroll));
                    }
                }

                // The queue is cleared after it is drained, so each message is appended to the
                // static list only once.
                NetClient.newChatMessages.Clear();
            }

            if(GVar.Instance.user.allianceId > 0)
            {
                // Alliance chat is polled every 5 seconds, or every 1.5 seconds while the alliance
                // tab is showing. A request is sent on the first frame the counter passes the
                // interval, so with 60 frames per second and a 5 second interval, about 301 frames
                // pass between requests.
                float updateInterval = 5f;
                if (currentChatMenuMode == ChatMenuMode.Alliance && targetParent.activeSelf)
                {
                    updateInterval = 1.5f;
                }

                requestAllianceChatMessagesCounter += Time.deltaTime;
                if (requestAllianceChatMessagesCounter > updateInterval)
                {
                    NetClient.RequestAllianceChatMessages(GVar.Instance.user.allianceId);
                    requestAllianceChatMessagesCounter = 0.0f;
                }

                if(NetClient.allianceChatMessagesList != null && NetClient.allianceChatMessagesList.Count > 0)
                {
                    // While the panel is hidden the badge shows NetClient's count of new alliance
                    // messages; ShowSubMenu and the close path reset it to 0.
                    if(!targetParent.activeSelf)
                    {
                        parentScript.SetChatBadgeNumber(NetClient.newAllianceChatMessagesAmount);
                    }

                    // The batch is sorted oldest first, so items appended in the loop stack upward
                    // in time order and list indices follow timestamps within the batch.
                    NetClient.allianceChatMessagesList.Sort((AllianceChatMessageItem a, AllianceChatMessageItem b) => { return a.timeStamp.CompareTo(b.timeStamp); });

                    bool allianceChatMessageContentCountWas0 = (allianceChatMessageContents.Count == 0);   
                    // Live drawing happens only on page 0, because older pages do not include the
                    // newest messages.
                    bool isMenuOpenInAllianceChatMenuMode =   (currentChatMenuMode == ChatMenuMode.Alliance && currentAllianceChatPage == 0 && isMenuOpen);
                    
                    for(int i = 0; i < NetClient.allianceChatMessagesList.Count; i++)
                    {
                        allianceChatMessageContents.Add(new ChatMessageContents(NetClient.allianceChatMessagesList[i].message.id, NetClient.allianceChatMessagesList[i].message.allianceId, 
                                                        NetClient.allianceChatMessagesList[i].message, NetClient.allianceChatMessagesList[i].timeStamp));
                        if(isMenuOpenInAllianceChatMenuMode)
                        {
                            ShowChatMessage(NetClient.allianceChatMessagesList[i].message, NetClient.allianceChatMessagesList[i].timeStamp, true, false, allianceChatMessageContents.Count - 1); // allianceChatMessageContents.Count - 1) == message index
                        }
                    }

                    if(isMenuOpenInAllianceChatMenuMode)
                    {
                        if(chatMessageItems.Count > 1 && chatScroll.GetComponent<UIPanel>().IsVisible(chatMessageItems[chatMessageItems.Count - 2].transform.Find("Label - PlayerName").GetComponent<UILabel>()))
                        {
                            clonableMessageItem.transform.parent.GetComponent<UIScrollView>().ResetPosition();
                            clonableMessageItem.transform.parent.GetComponent<UIScrollView>().firstPress = true;
                            StartCoroutine(WaitToSetScrollListOriginalLocalPosition(this.chatScroll));
                        }
                    }

                    // Setting the list to null, rather than clearing it, marks the batch as used;
                    // the null check above skips the block until NetClient supplies a new list.
                    NetClient.allianceChatMessagesList = null;

                    // When the first batch lands in an empty store while the menu is open, page 0
                    // is rebuilt from scratch. This also places the page arrows, which the
                    // per-message drawing above does not do.
                    if(allianceChatMessageContentCountWas0 && isMenuOpen)
                    {
                        ShowAllianceChatPage(0);
                    }
                }
            }
        }

        if(ServerGUIBridge.donateSucceeded)
        {
            Debug.Log ("Donate success (ChatSubMenu). Remove slot: " + ServerGUIBridge.donateUnitSlot);
            ServerGUIBridge.donateSucceeded = false;

            // The unit type is read before RemoveUnitSlot below empties the slot; the two calls
            // cannot swap places.
            UnitBase.UnitType ut = GVar.Instance.playerBase.GetUnitTypeInSlot(ServerGUIBridge.donateUnitSlot);
            int donateTokenAmount = GVar.Instance.GetDonateAllianceMoneyAmount(ut);
            // The reward is capped by how much alliance money the user can still collect, so a
            // full wallet gets less than the full amount or nothing. The notification below still
            // shows the uncapped donateTokenAmount.
            int donateTokenAmountToGive = Math.Min(donateTokenAmount,GVar.Instance.user.HowMuchCanStillCollect(GameResource.ResourceType.AllianceMoney));

            GVar.Instance.user.GiveResource(new GameResource(donateTokenAmountToGive, GameResource.ResourceType.AllianceMoney));
            Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_ChatMenu, "|" + GameResource.ResourceType.AllianceMoney.ToString() + "|" + donateTokenAmountToGive);
			parentScript.ShowPositiveNotificationText(String.Format(TextManager.GetText("YOU_RECEIVED_ALLIANCE_TOKENS"), donateTokenAmount), typeof(InGameGUIController).Name, ColorHelper.AlliancePopupText);
            GVar.Instance.playerBase.RemoveUnitSlot(ServerGUIBridge.donateUnitSlot);
            // After a slot is removed, any PeopleController found by tag is told to reset its
            // troops' follow points. If none exists or it lacks the component, this step is
            // skipped.
            GameObject peopleController = GameObject.FindGameObjectWithTag("PeopleController");
            if(peopleController != null)
            {
                PeopleController pc = peopleController.GetComponent<PeopleController>();
                if(pc != null)
                {
                    pc.ResetTroopsFollowToPoints();
                }
            }

            isDonateHappening = false;
        }

        // On failure, a notification is shown and the in-flight flag is cleared; no slot or
        // resource changes are made.
        if(ServerGUIBridge.donationFailed)
        {
            parentScript.ShowRedNotificationText(TextManager.GetText("SOMEONE_ELSE_ALREADY_DONATED"), typeof(InGameGUIController).Name);
            ServerGUIBridge.donationFailed = false;
            isDonateHappening = false;
        }
    }

    /// <summary>
    /// Rebuilds the scroll view with one alliance page. Page 0 shows the newest messagesPerPage
    /// entries, and page n shows the block ending messagesPerPage × n entries before the end. It
    /// then places the previous-page arrow above the top clone and the next-page arrow below the
    /// bottom one.
    /// </summary>
    private void ShowAllianceChatPage(int pageNumber)
    {
        if(pageNumber < 0)
        {
            Debug.Log("Cannot show negative page");
            return;
        }
        // Integer division gives the highest page allowed. With 45 messages, 45 / 20 = 2, so pages
        // 0 to 2 pass and page 3 is refused.
        if(allianceChatMessageContents.Count / (messagesPerPage) < pageNumber)
        {
            Debug.Log("Cannot show page " + pageNumber + " since we only have " + (allianceChatMessageContents.Count / (messagesPerPage)) + " pages");
            return;
        }
        // An empty store passes the page check for page 0 (0 / 20 = 0), so this check stops a
        // redraw with nothing to show.
        if(allianceChatMessageContents.Count < 1)
        {
            Debug.Log("Don't do anything in ShowAllianceChatPage since we have no alliance chat messages");
            return;
        }

        clonableMessageItem.SetActive(false);
        ClearChatScroll();
        
        previousItem = null;
        currentMessageId = 0;

        currentAllianceChatPage = pageNumber;

        bool isStartPage = (pageNumber == 0);
        if(isStartPage)
        {
            // With 45 messages, page 0 spans indices 25 to 44. With 12 messages, startIndex stays
            // 0 and all 12 are shown.
            int startIndex = 0;

            int endIndex = allianceChatMessageContents.Count;
            if(endIndex > messagesPerPage)
            {
                startIndex = endIndex - messagesPerPage;
            }

            Debug.Log("Start index: " + startIndex + " end Index: " + endIndex);

            // Entries older than the newest block are scanned so pending requests stay reachable
            // on the first page. Unit requests from others that are still inside the visibility
            // window and not yet donated to are drawn, as are join requests when allianceStatus is
            // 1 or 2. They are drawn first, so they sit below the newest block.
            if(startIndex > 0)
            {
                for(int i = 0; i < startIndex; i++)
                {
                    if(allianceChatMessageContents[i].message.specialMessageType == 1 && allianceChatMessageContents[i].message.id != GVar.Instance.user.userID &&
                       allianceChatMessageContents[i].timeStamp.AddHours(GVar.Instance.requestUnitsVisibilityInChatInHours) > GVar.Instance.timestamp)
                    {
						// if not donated yet show
                        if (!allianceChatMessageContents[i].donateButtonDisabled)
						{
                            ShowChatMessage(allianceChatMessageContents[i].message, allianceChatMessageContents[i].timeStamp, true, allianceChatMessageContents[i].donateButtonDisabled, i); // i == message index
						}
                    }

                    if(GVar.Instance.user.allianceStatus == 1 || GVar.Instance.user.allianceStatus == 2)
                    {
                        if(allianceChatMessageContents[i].message.specialMessageType == 2)
                        {
                            ShowChatMessage(allianceChatMessageContents[i].message, allianceChatMessageContents[i].timeStamp, true, allianceChatMessageContents[i].donateButtonDisabled, i); // i == message index
                        }
                    }
                }
            }

            for(int i = startIndex; i < endIndex; i++)
            {
                ShowChatMessage(allianceChatMessageContents[i].message, allianceChatMessageContents[i].timeStamp, true, allianceChatMessageContents[i].donateButtonDisabled, i); // i == message index
            }

            CheckPreviousPageArrowInChatScrollTop(false, Vector3.zero);
            // The next-page arrow points to older messages. It is placed at the bottom clone,
            // chatMessageItems[0], lowered to that clone's separator line.
            Vector3 nextArrowVector = (chatMessageItems[0].transform.localPosition + new Vector3(0f, chatMessageItems[0].transform.Find("SeparateLine").localPosition.y, 0f));
            // On page 0 the next arrow appears only when there are more than messagesPerPage
            // messages, and the previous arrow is always hidden, since there is nothing newer.
            CheckNextPageArrowInChatScrollBottom((allianceChatMessageContents.Count > this.messagesPerPage), nextArrowVector);
        }
        else 
        {
            // With 45 messages and page 1, endIndex = 45 - 20 = 25 and startIndex = 5, so indices
            // 5 to 24 are shown. On page 2, endIndex = 5 and startIndex is clamped to 0.
            int endIndex = allianceChatMessageContents.Count - (messagesPerPage * pageNumber);
            int startIndex = Mathf.Max(endIndex - messagesPerPage, 0);

            for(int i = startIndex; i < endIndex; i++)
            {
                ShowChatMessage(allianceChatMessageContents[i].message, allianceChatMessageContents[i].timeStamp, true, allianceChatMessageContents[i].donateButtonDisabled, i); // i == message index
            }

            // The previous-page arrow points to newer messages and is placed at the top clone, the
            // last one added.
            CheckPreviousPageArrowInChatScrollTop(true, chatMessageItems[chatMessageItems.Count - 1].transform.localPosition);
            Vector3 nextArrowVector = (chatMessageItems[0].transform.localPosition + new Vector3(0f, chatMessageItems[0].transform.Find("SeparateLine").localPosition.y, 0f));
            // The next arrow shows only while older entries remain: with 45 messages it shows on
            // page 1 (40 < 45) and is hidden on page 2 (60 ≥ 45).
            CheckNextPageArrowInChatScrollBottom((messagesPerPage * (pageNumber + 1) < allianceChatMessageContents.Count), nextArrowVector);
        }

        clonableMessageItem.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        clonableMessageItem.transform.parent.GetComponent<UIScrollView>().firstPress = true;
    }

    /// <summary>
    /// Shows the older-page arrow at the given local position, shifted right and down by a fixed
    /// amount that depends on UI root height, or hides it when isVisible is false.
    /// </summary>
    private void CheckNextPageArrowInChatScrollBottom(bool isVisible, Vector3 newLocalPosition)
    {
        if(isVisible)
        {
            nextArrow.SetActive(true);
            nextArrow.transform.localPosition = newLocalPosition;
			if(AspectRatioHelper.IsUIRootIphoneHeight())
			{
				nextArrow.transform.localPosition += new Vector3(87f, -24f, 0f);
			}
			else
			{
				nextArrow.transform.localPosition += new Vector3(208f, -60f, 0f);
			}
        }
        else
        {
            nextArrow.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the newer-page arrow at the given position, shifted right and up by a fixed amount
    /// that depends on UI root height, or hides it when isVisible is false.
    /// </summary>
    private void CheckPreviousPageArrowInChatScrollTop(bool isVisible, Vector3 newLocalPosition)
    {
        if(isVisible)
        {
            previousArrow.SetActive(true);
            previousArrow.transform.localPosition = newLocalPosition;
			if(AspectRatioHelper.IsUIRootIphoneHeight())
			{
				previousArrow.transform.localPosition += new Vector3(87f, 50f, 0f);
			}
			else
			{
				previousArrow.transform.localPosition += new Vector3(208f, 100f, 0f);
			}
        }
        else
        {
            previousArrow.SetActive(false);
        }
    }

    /// <summary>
    /// Adds one clone for a message on top of the current stack. messageIndex must be the entry's
    /// index in the list of the current mode, because click handlers parse it back out of the clone
    /// name.
    /// </summary>
    public void ShowChatMessage(ChatMessage messageToShow, DateTime timeStamp, bool allianceMessage, bool hideDonate, int messageIndex)
    {
        // Muted senders are skipped before any clone is made, so they get no clone name and the
        // counter does not advance. DoReportPlayer adds reported ids to this set.
        if(GVar.Instance.user.mutedPlayers.Contains(messageToShow.id))
            return;

        // The template is switched on only while it is cloned, so the copy starts active, and it
        // is switched off again below so it never shows itself.
        clonableMessageItem.SetActive(true);

        GameObject newItem = null;
        newItem = NGUITools.AddChild(clonableMessageItem.transform.parent.gameObject, clonableMessageItem);
        // With currentMessageId 3 and messageIndex 42, the name becomes "Message 00003 42";
        // Split(' ')[2] then gives back 42.
        newItem.name = messageGOName + " " + currentMessageId.ToString("D5") + " " + messageIndex;
        chatMessageItems.Add (newItem);

        AdjustChatItemGameObject(newItem, messageToShow, timeStamp, hideDonate);

        previousItem = newItem;
        currentMessageId++;

        clonableMessageItem.SetActive(false);
        // Adding a clone can shift what is under an open context menu, so the menu is closed.
        HidePlayerContextMenu();
    }

    /// <summary>
    /// Fills a fresh clone with a message's text, buttons and position. specialMessageType chooses
    /// the layout: 0 plain, 1 unit request with Donate, 2 join request with Accept and Reject, 3
    /// request with donor text, 4 board post with Read. The clone is placed relative to
    /// previousItem, which the caller must not have moved on yet.
    /// </summary>
    private void AdjustChatItemGameObject(GameObject newItem, ChatMessage newMessage, DateTime timeStamp, bool hideDonate)
    {   
        string playerNameColor = ColorHelper.ColorToNguiHex(ColorHelper.upgradeOrange);
        // A name that already starts with the color tag "[FCD521]" gets a different prefix color;
        // the prefix is written before the tag.
        if(newMessage.name.StartsWith("[FCD521]"))
        {
            playerNameColor = ColorHelper.ColorToNguiHex(ColorHelper.warMasterForBlueBGColor);
        }

        newItem.transform.FindChild("Label - PlayerName").GetComponent<UILabel>().text = playerNameColor + newMessage.name;
        newItem.transform.FindChild("Label - Message").GetComponent<UILabel>().text = newMessage.message;

        if(newMessage.id != GVar.Instance.user.userID)
        {
            newItem.transform.FindChild("Label - PlayerStatus").GetComponent<UILabel>().text = string.Empty;
            newItem.transform.FindChild("Label - PlayerStatus").GetComponent<UILabel>().color = ColorHelper.chatTimeStamp;
        }

        // The clone's single button starts as a Donate button. Each check below turns it off:
        // plain messages, one's own unit requests, unit requests past the visibility window, type
        // 3 messages, or a caller-set hideDonate.
        if(newMessage.specialMessageType == 0)
        {
            newItem.transform.Find("SeparateLine/Button - Donate").gameObject.SetActive(false);
        }
        else if(newMessage.specialMessageType == 1 && newMessage.id == GVar.Instance.user.userID)
        {
            newItem.transform.Find("SeparateLine/Button - Donate").gameObject.SetActive(false);
        }
        
        // A unit request stays donatable for requestUnitsVisibilityInChatInHours after its
        // timestamp, measured against GVar.Instance.timestamp. With a window of 8 hours, a request
        // stamped 09:00 loses its button once that timestamp passes 17:00.
        if(newMessage.specialMessageType == 1 && ((timeStamp.AddHours (GVar.Instance.requestUnitsVisibilityInChatInHours)) < GVar.Instance.timestamp))
        {
            newItem.transform.Find("SeparateLine/Button - Donate").gameObject.SetActive(false);
        }
        else if(newMessage.specialMessageType == 3)
        {
            newItem.transform.Find("SeparateLine/Button - Donate").gameObject.SetActive(false);
        }

        if(hideDonate)
        {
            newItem.transform.Find("SeparateLine/Button - Donate").gameObject.SetActive(false);
        }


        if(newMessage.specialMessageType == 1)
        {
            UILabel labelButtonTitle = newItem.transform.Find("SeparateLine/Button - Donate/Label").GetComponent<UILabel>();
			GUIHelper.ChangeToAsianFontIfNeeded(labelButtonTitle, parentScript.asianFontLoader.LoadCorrectAsianFont());
            labelButtonTitle.text = TextManager.GetText("BUTTON_DONATE");
            // For type 1 the text is replaced by the localized request line, so the message field
            // is not shown. The trailing newline leaves room for the button.
            newItem.transform.FindChild("Label - Message").GetComponent<UILabel>().text = TextManager.GetText("WHITESPACE_HAS_REQUESTED_UNITS").Trim() + "\n";
        }
        else if(newMessage.specialMessageType == 2)
        {
            newItem.transform.FindChild("Label - Message").GetComponent<UILabel>().text = TextManager.GetText("WHITESPACE_HAS_REQUESTED_JOIN").Trim();

            // Only users whose allianceStatus is 1 or 2 get Accept and Reject; the accept and
            // reject handlers check the same rule again before sending.
            if(GVar.Instance.user.allianceStatus != 1 && GVar.Instance.user.allianceStatus != 2)
            {
                newItem.transform.Find("SeparateLine/Button - Donate").gameObject.SetActive(false);
            }
            else
            {
                // Three extra blank lines make the label taller, and so the clone taller, leaving
                // room for the two stacked buttons.
                newItem.transform.FindChild("Label - Message").GetComponent<UILabel>().text += "\n\n\n";

                // The Reject button is a copy of the Donate button made under the same
                // SeparateLine. It is renamed "Button - Reject" below, which is the name the
                // accept and reject handlers look for.
                GameObject newRejectGO = NGUITools.AddChild(newItem.transform.Find("SeparateLine").transform.gameObject, newItem.transform.Find("SeparateLine/Button - Donate").gameObject);

                UILabel labelButtonTitle = newItem.transform.Find("SeparateLine/Button - Donate/Label").GetComponent<UILabel>();
				GUIHelper.ChangeToAsianFontIfNeeded(labelButtonTitle, parentScript.asianFontLoader.LoadCorrectAsianFont());
                labelButtonTitle.text = TextManager.GetText("BUTTON_ACCEPT");
                newItem.transform.Find("SeparateLine/Button - Donate").GetComponent<UIButtonMessage>().functionName = "PositiveAnswerToJoinAllianceButtonClicked";
                GUIHelper.ChangeButtonSpritesTo(newItem.transform.Find("SeparateLine/Button - Donate").gameObject, "HD_buy_button");

                UILabel labelButtonTitle2 = newRejectGO.transform.Find("Label").GetComponent<UILabel>();
				GUIHelper.ChangeToAsianFontIfNeeded(labelButtonTitle2, parentScript.asianFontLoader.LoadCorrectAsianFont());
                labelButtonTitle2.text = TextManager.GetText("BUTTON_REJECT");
                GUIHelper.ChangeButtonSpritesTo(newRejectGO, "HD_button_red");

                // Reject is placed left of Accept by the background's scaled width plus 3 units.
                // For a 200-wide sprite at scale 1, it sits 203 units to the left.
                Vector3 difference2 = new Vector3(3 + newItem.transform.Find("SeparateLine/Button - Donate/Background").localScale.x * (newItem.transform.Find("SeparateLine/Button - Donate/Background").GetComponent<UISprite>().width), 0f, 0f);
                newRejectGO.transform.localPosition = newItem.transform.Find("SeparateLine/Button - Donate").localPosition - difference2;
                newRejectGO.GetComponent<UIButtonMessage>().functionName = "NegativeAnswerToJoinAllianceButtonClicked";
                newRejectGO.name = "Button - Reject";

                // Both buttons are raised by 55% of the background height times the item's y
                // scale, or 90% of that on iPhone-height roots. For a height of 80 and scale 1
                // that is 44 units, or 39.6 units on iPhone-height roots.
                Vector3 difference = new Vector3(0f, 0.55f * newItem.transform.localScale.y * (newItem.transform.Find("SeparateLine/Button - Donate/Background").GetComponent<UISprite>().height), 0f);
				if(AspectRatioHelper.IsUIRootIphoneHeight())
				{
					difference *= 0.9f;
				}
                newRejectGO.transform.localPosition += difference;
                newItem.transform.Find("SeparateLine/Button - Donate").localPosition += difference;
            }
        }
        else if(newMessage.specialMessageType == 3)
        {
            // For type 3, the message field holds what DONATE_RECEIVED_CHAT_INFO is formatted
            // with, and it is appended after the request line in the donor color.
            newItem.transform.FindChild("Label - Message").GetComponent<UILabel>().text = TextManager.GetText("WHITESPACE_HAS_REQUESTED_UNITS").Trim() + "\n" + ColorHelper.ColorToNguiHex(ColorHelper.donatedBy) + String.Format(TextManager.GetText("DONATE_RECEIVED_CHAT_INFO"), newMessage.message);
        }
        else if(newMessage.specialMessageType == 4)
        {
            newItem.transform.FindChild("Label - Message").GetComponent<UILabel>().text = TextManager.GetText("WHITESPACE_HAS_WRITTEN_TO_BOARD") + "\n";
            GUIHelper.ChangeButtonSpritesTo(newItem.transform.Find("SeparateLine/Button - Donate").gameObject, "HD_buy_button");
            newItem.transform.Find("SeparateLine/Button - Donate").GetComponent<UIButtonMessage>().functionName = "ReadBoardMessageFromChatButtonClicked";

            UILabel labelButtonTitle = newItem.transform.Find("SeparateLine/Button - Donate/Label").GetComponent<UILabel>();
			GUIHelper.ChangeToAsianFontIfNeeded(labelButtonTitle, parentScript.asianFontLoader.LoadCorrectAsianFont());
            labelButtonTitle.text = TextManager.GetText("BUTTON_READ");
        }

        // Negative ids, such as the welcome message's -1, and one's own messages get no info
        // button, so no context menu can open for them.
        if(newMessage.id < 0 || newMessage.id == GVar.Instance.user.userID)
        {
            newItem.transform.FindChild("InfoButton").gameObject.SetActive(false);
        }
        
        float newHeight = 0f;
        if (previousItem == null)
        {
            newItem.transform.localPosition = clonableMessageItem.transform.localPosition;
            // Each clone takes the height of its message label plus 180 units, or 90 on
            // iPhone-height roots. A 60-unit label gives 240, or 150.
            int differenceB = 180;
			if(AspectRatioHelper.IsUIRootIphoneHeight())
			{
				differenceB = 90;
			}
            newHeight = newItem.transform.FindChild("Label - Message").GetComponent<UILabel>().height + differenceB;
        }
        else
        {
            int differenceB = 180;
			if(AspectRatioHelper.IsUIRootIphoneHeight())
			{
				differenceB = 90;
			}
            newHeight = newItem.transform.FindChild("Label - Message").GetComponent<UILabel>().height + differenceB;
            
            // Each later clone sits newHeight above the previous one, measured with its own
            // height, so the stack grows upward and the newest message is at the top.
            Vector3 newPosition = previousItem.transform.localPosition;
            newPosition.y += newHeight - 0;
            newItem.transform.localPosition = newPosition;
        }
        
        Vector3 newSeparateLinePosition = newItem.transform.FindChild("SeparateLine").localPosition;
        int smallerDifference = 70;
		if(AspectRatioHelper.IsUIRootIphoneHeight())
		{
			smallerDifference = 85;
		}
        // The separator line, which carries the buttons and the timestamp, is placed below the
        // label by newHeight plus 70, or 85 on iPhone-height roots. The label's world y is
        // assigned into the local position here.
        newSeparateLinePosition.y = newItem.transform.FindChild("Label - Message").transform.position.y - newHeight - smallerDifference;
        newItem.transform.FindChild("SeparateLine").localPosition = newSeparateLinePosition;
        newItem.transform.FindChild("SeparateLine").localPosition = newSeparateLinePosition;
		newItem.transform.Find("SeparateLine/Label - TimeStamp").GetComponent<UILabel>().text = GetChatTimeStampString(timeStamp);
    }

    /// <summary>
    /// Opens the donate window with one clone per slot position: slots below GetMaxUnitSlots come
    /// from the unit template, and the rest come from the locked-slot template. Slot clones are
    /// named with 1-based numbers, which DonateSelectButtonClicked parses back. Any earlier
    /// selection is cleared and the Donate button is greyed until a slot is picked.
    /// </summary>
    private void ShowAndPopulateDonate()
    {
        donateParent.SetActive(true);
        clonableUnitSlotItem.SetActive(true);
        clonableEmptyUnitSlotItem.SetActive(true);
        
        currentlySelectDonateSlot = -1;
        SetDonateSelection(currentlySelectDonateSlot);

        UpdateActualDonateButton(false);

        RemoveGuiUnitSlots();

        // Seven positions are always filled, so unitSlotPositions needs at least 7 entries. With a
        // maximum of 4 slots, positions 0 to 3 get unit slots and 4 to 6 get locked placeholders.
        int slots = 7;
        int maxUnitSlots = GVar.Instance.playerBase.GetMaxUnitSlots();
        for(int i = 0; i < slots; i++)
        {
            GameObject newSlotGO = null;
            if(i < maxUnitSlots)
            {
                newSlotGO = NGUITools.AddChild(clonableUnitSlotItem.transform.parent.gameObject, clonableUnitSlotItem);
                newSlotGO.name = "UnitSlot " + (i+1);
                newSlotGO.transform.position = unitSlotPositions[i].position;

                // playerBase slot numbers are 1-based while positions are 0-based, hence i+1 here.
                if(GVar.Instance.playerBase.GetUnitTypeInSlot(i+1) != UnitBase.UnitType.NONE)
                {
                    SetUnitSlotGuiToUnit(newSlotGO.transform, GVar.Instance.playerBase.GetUnitTypeInSlot(i+1), GVar.Instance.playerBase.UnitAmountInSlot(i+1), GVar.Instance.playerBase.GetIsTrainingCompletedOfSlot(i+1));
                }
                else
                {
                    SetUnitSlotGuiToEmpty(newSlotGO.transform);
                }
            }
            else
            {
                newSlotGO = NGUITools.AddChild(clonableEmptyUnitSlotItem.transform.parent.gameObject, clonableEmptyUnitSlotItem);
                newSlotGO.name = "UnitSlotEmpty " + (i+1);
                newSlotGO.transform.position = unitSlotPositions[i].position;
            }
        }

        // The templates were switched on only so clones start active; they are switched off again
        // so only the clones show.
        clonableUnitSlotItem.SetActive(false);
        clonableEmptyUnitSlotItem.SetActive(false);
    }
    private void HideDonate()
    {
        donateParent.SetActive(false);
    }

    private void RemoveGuiUnitSlots()
    {
        // Removes every slot clone under the template's parent by name prefix, so rebuilding the
        // window does not stack new clones on old ones.
        Transform[] allChildren = clonableUnitSlotItem.transform.parent.GetComponentsInChildren<Transform>();
        foreach(Transform t in allChildren)
        {
            if(t.name.StartsWith("UnitSlotEmpty ") || t.name.StartsWith("UnitSlot "))
            {
                NGUITools.Destroy(t.gameObject);
            }
        }
    }

    /// <summary>
    /// Blanks a slot clone and disables its select button, so an empty slot cannot be chosen.
    /// </summary>
    private void SetUnitSlotGuiToEmpty(Transform unitSlotTransform)
    {
        unitSlotTransform.Find("Amount").GetComponent<UILabel>().text = string.Empty;
        unitSlotTransform.Find("Sprite").GetComponent<UISprite>().color = Color.clear;
        unitSlotTransform.Find("AmountBadge").GetComponent<UISprite>().color = Color.clear;
        unitSlotTransform.Find("Button - Select").GetComponent<UIButton>().isEnabled = false;
    }

    /// <summary>
    /// Shows the unit icon and count. Slots still training are greyed and their select button is
    /// disabled, so only finished units can be picked for donation.
    /// </summary>
    private void SetUnitSlotGuiToUnit(Transform unitSlotTransform, UnitBase.UnitType ut, int amount, bool isTrainingCompleted)
    {
        unitSlotTransform.Find("Amount").GetComponent<UILabel>().text = amount.ToString();
        unitSlotTransform.Find("Sprite").GetComponent<UISprite>().spriteName = SpriteNameHelper.GetSmallIconNameWithUnitType(ut);
        
        if(!isTrainingCompleted)
        {
            unitSlotTransform.Find("Sprite").GetComponent<UISprite>().color = Color.gray;
            unitSlotTransform.Find("AmountBadge").GetComponent<UISprite>().color = Color.gray;
            unitSlotTransform.Find("Amount").GetComponent<UILabel>().color = Color.gray;
            unitSlotTransform.Find("Button - Select").GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
            unitSlotTransform.Find("Sprite").GetComponent<UISprite>().color = Color.white;
            unitSlotTransform.Find("AmountBadge").GetComponent<UISprite>().color = Color.white;
            unitSlotTransform.Find("Amount").GetComponent<UILabel>().color = Color.white;
        }
    }

    /// <summary>
    /// A negative position hides the selection marker; otherwise the marker moves onto that slot's
    /// position.
    /// </summary>
    private void SetDonateSelection(int pos)
    {
        if(pos < 0)
        {
            donateSelection.SetActive(false);
        }
        else
        {
            donateSelection.SetActive(true);
            donateSelection.transform.position = unitSlotPositions[pos].position;
        }
    }

    /// <summary>
    /// true restores the atlas captured in Start and a white label. false swaps in a greyscale copy
    /// and greys the label, but only when the current atlas name lacks "grey", so repeated calls do
    /// not grey an already grey atlas.
    /// </summary>
    private void UpdateActualDonateButton(bool normalButton)
    {
        UISprite donateSprite = actualDonateButton.transform.Find("Background").GetComponent<UISprite>();
        UILabel donateLabel = actualDonateButton.transform.Find("Label").GetComponent<UILabel>();

        if(normalButton)
        {
            donateSprite.atlas = donateButtonOriginal;
            donateLabel.color = Color.white;
        }
        else
        {
            if(!donateSprite.atlas.name.Contains("grey"))
            {
                donateSprite.atlas = ControllerHelper.atlasHandler.GetGreyScaledAtlasWithNormal(donateSprite.atlas);
                donateLabel.color = Color.grey;
            }
        }
    }

    /// <summary>
    /// Destroys every clone listed in chatMessageItems and empties the list. The template itself is
    /// never in the list, so it survives.
    /// </summary>
    private void ClearChatScroll()
    {
        for (int i=0; i<chatMessageItems.Count; i++)
        {
            NGUITools.Destroy(chatMessageItems[i]);
        }
        chatMessageItems.Clear();
    }

    /// <summary>
    /// Close button handler. The shared click-time guard drops clicks that come too soon after
    /// another click on this menu.
    /// </summary>
    public void CloseChatSubMenu()
    {
        if(!GUIHelper.IsGoodClickTimeFor(ref chatSubMenuLastClickTime))
            return;

        this.parentScript.startNoActionTimer();
        ActualCloseChatSubMenu();
    }
    
    /// <summary>
    /// Shared close path, also used when leaving for the alliance board. It restarts the no-action
    /// timer that ShowSubMenu stopped and clears the badge.
    /// </summary>
    private void ActualCloseChatSubMenu()
    {
        HideDonate();
        parentScript.HideChatMenu(true);
		parentScript.SetChatBadgeNumber(0);
        this.parentScript.startNoActionTimer();
    }

    public void CloseDonate()
    {
        if(!GUIHelper.IsGoodClickTimeFor(ref chatSubMenuLastClickTime))
            return;

        HideDonate();
    }

    /// <summary>
    /// Online, global text must pass ChatStringCheck before it is filtered and sent, while alliance
    /// text is only filtered. The sent message is not added locally; it is expected back through
    /// the NetClient queues. Offline, the message is added to the global list and drawn at once.
    /// </summary>
    public void SubmitChatMessageClicked()
    {
        if(!GUIHelper.IsGoodClickTimeFor(ref chatSubMenuLastClickTime))
            return;

        if(GVar.Instance.loadFromNet)
        {
            if(inputField.value.Length > 0)
            {
                if(currentChatMenuMode == ChatMenuMode.Global)
                {
                    if (ChatStringCheck.CheckMsg(inputField.value))
                    {
						NetClient.SendChatMessage(ProfanityFilter.FilterString(inputField.value));
					}
                }
                else // Alliance
                {
                    NetClient.SendAllianceChatMessage(ProfanityFilter.FilterString(inputField.value));
                }
            }
        }
        else
        {
            if(inputField.value.Length > 0)
            {
                ChatMessage newMessage = new ChatMessage(GVar.Instance.user.name, GVar.Instance.user.userID, string.Empty, GVar.Instance.user.allianceId, ProfanityFilter.FilterString(inputField.value));
                chatMessageContents.Add(new ChatMessageContents(newMessage.id, newMessage.allianceId, newMessage, DateTime.UtcNow));
                ShowChatMessage(newMessage, DateTime.UtcNow, false, false, chatMessageContents.Count - 1); // chatMessageContents.Count - 1) == message index
                this.clonableMessageItem.transform.parent.GetComponent<UIScrollView>().ResetPosition();
                this.clonableMessageItem.transform.parent.GetComponent<UIScrollView>().firstPress = true;
            }
        }

        // The input is cleared after every click that passes the time guard, including text
        // refused by ChatStringCheck.
        inputField.value = string.Empty;
    }
    
    /// <summary>
    /// Toggles the player context menu for the clone that owns the clicked info button. A second
    /// click on the same entry closes the menu; a click on another entry moves it there.
    /// selectedMessage is set before the menu opens because ShowPlayerContextMenu reads it.
    /// </summary>
    public void ChatPlayerInfoClicked(GameObject caller)
    {
        if(!GUIHelper.IsGoodClickTimeFor(ref chatSubMenuLastClickTime))
            return;
        
        string callerParentName = caller.transform.parent.name;

        if(callerParentName.StartsWith(messageGOName))	// else it is optimistic scrolling after item has been scrolled out of visible area
        {
            string[] split = callerParentName.Split(' ');
            // Part 2 of the clone name is the list index, not the clone counter. "Message 00003
            // 42" selects entry 42.
            int targetMessageId = int.Parse(split[2]);

			if(targetMessageId < 0)
			{
				return;
			}

            if(isPlayerContexMenuVisible && targetMessageId == selectedMessage)
            {
                HidePlayerContextMenu();
            }
            else
            {
                GameObject targetItem = FindMessageGOParentWithMessageId(targetMessageId);
                selectedMessage = targetMessageId;

                if(targetItem != null)
                {
                    ShowPlayerContextMenu(targetItem.transform.FindChild("InfoButton").position);
                }
            }
        }
    }
    
    /// <summary>
    /// Visit handler from the context menu. The player id comes from selectedMessage in the list of
    /// the current mode, and the enemy name is stored in GVar before the id is checked.
    /// </summary>
    public void ChatVisitButtonClicked()
    {
        if(!GUIHelper.IsGoodClickTimeFor(ref chatSubMenuLastClickTime))
            return;
                
        long destPlayerId = -1;
        if(currentChatMenuMode == ChatMenuMode.Global)
        {
            destPlayerId = chatMessageContents[selectedMessage].playerId;
            GVar.Instance.enemyName = chatMessageContents[selectedMessage].message.name;
        }
        else
        {
            destPlayerId = allianceChatMessageContents[selectedMessage].playerId;
            GVar.Instance.enemyName = allianceChatMessageContents[selectedMessage].message.name;
        }

        // Ids of 0 or below, such as the welcome message's -1, cannot be visited.
        if (destPlayerId <= 0)
        {
            Debug.Log ("Not valid id!");
            return;
        }

        if (destPlayerId == GVar.Instance.user.userID)
        {
            Debug.Log ("Cannot visit own base!");
            return;
        }

        // Cleared so Update stops drawing messages into a panel that is about to leave for the
        // visit scene.
        isMenuOpen = false;

        StartVisitLoad(parentScript.GetSceneChangeFadeInTime(), destPlayerId);
    }

    /// <summary>
    /// Hands only the selected player's name to the shared popup via SetReportAction; nothing is
    /// sent from here.
    /// </summary>
    public void ChatReportButtonClicked()
    {
        if(!GUIHelper.IsGoodClickTimeFor(ref chatSubMenuLastClickTime))
            return;

        String playerName = "";
        if(currentChatMenuMode == ChatMenuMode.Global)
        {
            playerName = chatMessageContents[selectedMessage].message.name;
        }
        else
        {
            playerName = allianceChatMessageContents[selectedMessage].message.name;
        }

		ControllerHelper.inGameGUIController.finishWithMedalsPopup.SetReportAction(playerName);
    }

    /// <summary>
    /// Reports the selected entry's sender, message text and id when online. The id is added to the
    /// user's muted set in every case, so ShowChatMessage drops that sender from now on.
    /// </summary>
    public void DoReportPlayer()
    {
        String reporterName = GVar.Instance.user.name;
        long reporterId = GVar.Instance.user.userID;

        string reportedPlayerMessage = string.Empty;
        string reportedPlayerName = string.Empty;
        long reportedPlayerUserId = 0;
        if(currentChatMenuMode == ChatMenuMode.Global)
        {
            reportedPlayerMessage = chatMessageContents[selectedMessage].message.message;
            reportedPlayerName = chatMessageContents[selectedMessage].message.name;
            reportedPlayerUserId = chatMessageContents[selectedMessage].message.id;
        }
        else
        {
            reportedPlayerMessage = allianceChatMessageContents[selectedMessage].message.message;
            reportedPlayerName = allianceChatMessageContents[selectedMessage].message.name;
            reportedPlayerUserId = allianceChatMessageContents[selectedMessage].message.id;
        }

        if(GVar.Instance.loadFromNet)
        {
            NetClient.SendReportPlayer(reporterId, reporterName, reportedPlayerUserId, reportedPlayerName, reportedPlayerMessage);
        }
        GVar.Instance.user.mutedPlayers.Add(reportedPlayerUserId);
    }
    
    /// <summary>
    /// Returns the first clone in display order whose name ends with the decimal text of messageId,
    /// or null when none does. This happens when the entry is muted or lies outside the page shown.
    /// </summary>
    private GameObject FindMessageGOParentWithMessageId(int messageId)
    {
        GameObject result = null;
        string searchFor = messageId.ToString();
        for(int i = 0; i < chatMessageItems.Count; i++)
        {
            if(chatMessageItems[i].name.EndsWith(searchFor))
            {
                result = chatMessageItems[i];
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Recomputes the "ago" label of each clone in the global view from the list index in its name.
    /// Indices outside the global list are skipped.
    /// </summary>
    private void UpdateGlobalChatTimeStamps()
    {
        if(currentChatMenuMode == ChatMenuMode.Global)
        {
            for(int i = 0; i < chatMessageItems.Count; i++)
            {
                string[] split = chatMessageItems[i].name.Split(' ');
                int targetIndex = int.Parse(split[2]);
                if(-1 < targetIndex && targetIndex < chatMessageContents.Count)
                {
                    chatMessageItems[i].transform.Find("SeparateLine/Label - TimeStamp").GetComponent<UILabel>().text = GetChatTimeStampString(chatMessageContents[targetIndex].timeStamp);
                }
            }
        }
    }
    
    /// <summary>
    /// Elapsed time since the UTC timestamp, formatted by TimerHandler with 2 passed through, then
    /// followed by the localized "ago" text, all prefixed with the timestamp color tag.
    /// </summary>
    private string GetChatTimeStampString(DateTime timeStamp)
    {
        return ColorHelper.ColorToNguiHex(ColorHelper.chatTimeStamp) + TimerHandler.GetStringFromTimeSpan(DateTime.UtcNow - timeStamp, 2) + TextManager.GetText("WHITESPACE_AGO");
    }

    /// <summary>
    /// Saves what the menu needs on return before loading the visit: reopen the menu, the GUI
    /// state, which tab to restore, and how far the list was scrolled. It then fades out and starts
    /// the delayed level load.
    /// </summary>
    private void StartVisitLoad(float fadeTime, long playerId)
    {
        GVar.Instance.shouldOpenMenuAfterVisit = true;
        GVar.Instance.backFromVisitInGameGUIState = InGameGUIController.InGameGUIState.Basic;
		GVar.Instance.shouldDoSomethingInMenuAfterBackFromVisit = true;

        if(currentChatMenuMode == ChatMenuMode.Alliance)
            GVar.Instance.backFromVisitTabFlag = false;
        else
            GVar.Instance.backFromVisitTabFlag = true;
		
		// The distance is stored with its sign flipped. With the list at y = 340 and its original
		// position at y = 100, the stored value is -240.
		GVar.Instance.scrollListPositionDistance = (this.chatScroll.transform.localPosition.y - this.scrollListOriginalLocalPosition.y) * -1;

        parentScript.FadeInBlackClouds(true);
        StartCoroutine(parentScript.LoadVisitLevelAfterDelay(fadeTime, playerId));
    }

    /// <summary>
    /// Opens the alliance info screen for the selected entry's alliance. An allianceId of 0 means
    /// there is none and nothing happens.
    /// </summary>
    public void ChatAllianceInfoButtonClicked()
    {
        if(!GUIHelper.IsGoodClickTimeFor(ref chatSubMenuLastClickTime))
            return;

        long allianceIdToShow = 0;
        if(currentChatMenuMode == ChatMenuMode.Global)
        {
            allianceIdToShow = chatMessageContents[selectedMessage].allianceId;
        }
        else
        {
            allianceIdToShow = allianceChatMessageContents[selectedMessage].allianceId;
        }

        if(allianceIdToShow == 0)
            return;

        parentScript.allianceInfoSubMenu.SetAllianceIdToShow(allianceIdToShow);
        parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.AllianceInfo);
    }

	public void ChatDonateButtonClicked(GameObject caller)
	{
		if(!GUIHelper.IsGoodClickTimeFor(ref chatSubMenuLastClickTime))
			return;

		// The Donate button sits under SeparateLine inside the clone, so the clone name is two
		// parents up.
		string callerParentName = caller.transform.parent.parent.name;
		Debug.Log ("Donate button clicked");

		if(callerParentName.StartsWith(messageGOName))	// else it is optimistic scrolling after item has been scrolled out of visible area
		{
			HidePlayerContextMenu();
			string[] split = callerParentName.Split(' ');
			int targetMessageId = int.Parse(split[2]);
            // An index at or past the end of the alliance list is ignored. Only type 1 entries
            // open the donate window.
            if (targetMessageId >= allianceChatMessageContents.Count)
				return;

            if (allianceChatMessageContents[targetMessageId].message.specialMessageType == 1)
            {
                Debug.Log("Donate message id: " + targetMessageId);
                // The donation target is the request's sender, and the message index is saved so
                // its button can be hidden once the donation is sent.
                currentlySelectDonatePlayerId = allianceChatMessageContents[targetMessageId].playerId;
                donateMessageId = targetMessageId;

                Debug.Log ("Donate player id: " + currentlySelectDonatePlayerId);

				ShowAndPopulateDonate ();
			}
		}
	}

    /// <summary>
    /// Closes chat, then opens the alliance menu straight to its board. It has no click-time guard.
    /// </summary>
    public void ReadBoardMessageFromChatButtonClicked()
    {
        ActualCloseChatSubMenu();
        parentScript.allianceSubMenu.OpenedFromHudButton();
        parentScript.allianceSubMenu.OpenDirectlyToBoard();
        parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Alliance);
    }

	/// <summary>
	/// Accepts a join request. The clone is found two parents up from the button, the action is
	/// sent with code 3 and the request's timestamp, and both buttons on that clone are hidden.
	/// This happens only online and only for users with allianceStatus 1 or 2.
	/// </summary>
	public void PositiveAnswerToJoinAllianceButtonClicked(GameObject caller)
	{
		if(!GUIHelper.IsGoodClickTimeFor(ref chatSubMenuLastClickTime))
			return;
		
		string callerParentName = caller.transform.parent.parent.name;
		Debug.Log ("Accept to Alliance button clicked");

		if(callerParentName.StartsWith(messageGOName))	// else it is optimistic scrolling after item has been scrolled out of visible area
		{
			HidePlayerContextMenu();
			string[] split = callerParentName.Split(' ');
			int targetMessageId = int.Parse(split[2]);
            if (targetMessageId >= allianceChatMessageContents.Count)
				return;

            if (allianceChatMessageContents[targetMessageId].message.specialMessageType == 2)
            {
                if(GVar.Instance.user.allianceStatus == 1 || GVar.Instance.user.allianceStatus == 2)
                {
                    if (GVar.Instance.loadFromNet)
                    {
						NetClient.SendAllianceAction(allianceChatMessageContents[targetMessageId].playerId, (byte)3, allianceChatMessageContents[targetMessageId].timeStamp);

                        GameObject targetItem = FindMessageGOParentWithMessageId(targetMessageId);
                        if(targetItem != null)
                        {
                            targetItem.transform.Find("SeparateLine/Button - Donate").gameObject.SetActive(false);
                            targetItem.transform.Find("SeparateLine/Button - Reject").gameObject.SetActive(false);
                        }

                        // Recording the disabled state on the entry keeps the buttons hidden when
                        // the page is rebuilt. AdjustChatItemGameObject only hides the Donate
                        // button for it, and page-0 scanning of older entries skips it only for
                        // type 1.
                        allianceChatMessageContents[targetMessageId].donateButtonDisabled = true;
                    }
                }
                else
                {
                    Debug.Log ("Not allowed to accept request!");
                }
			}
		}
	}

	/// <summary>
	/// Rejects a join request the same way as the accept handler, but sends action code 5.
	/// </summary>
	public void NegativeAnswerToJoinAllianceButtonClicked(GameObject caller)
	{
		if(!GUIHelper.IsGoodClickTimeFor(ref chatSubMenuLastClickTime))
			return;
		
		string callerParentName = caller.transform.parent.parent.name;
		Debug.Log ("Reject to Alliance button clicked");
		
		if(callerParentName.StartsWith(messageGOName))	// else it is optimistic scrolling after item has been scrolled out of visible area
		{
			HidePlayerContextMenu();
			string[] split = callerParentName.Split(' ');
			int targetMessageId = int.Parse(split[2]);
            if (targetMessageId >= allianceChatMessageContents.Count)
				return;

            if (allianceChatMessageContents[targetMessageId].message.specialMessageType == 2)
            {
                if(GVar.Instance.user.allianceStatus == 1 || GVar.Instance.user.allianceStatus == 2)
                {
                    if (GVar.Instance.loadFromNet)
                    {
						// Sends the action with the request's stored timestamp alongside the
						// sender id.
						NetClient.SendAllianceAction(allianceChatMessageContents[targetMessageId].playerId, (byte)5, allianceChatMessageContents[targetMessageId].timeStamp);
                    
                        GameObject targetItem = FindMessageGOParentWithMessageId(targetMessageId);
                        if(targetItem != null)
                        {
                            targetItem.transform.Find("SeparateLine/Button - Donate").gameObject.SetActive(false);
                            targetItem.transform.Find("SeparateLine/Button - Reject").gameObject.SetActive(false);
                        }

                        allianceChatMessageContents[targetMessageId].donateButtonDisabled = true;
                    }
                }
                else
                {
                    Debug.Log ("Not allowed to reject request!");
                }
            }
        }
    }

	/// <summary>
	/// Sends the chosen slot to the server as a 1-based byte and marks a donation as in flight; the
	/// result arrives later through ServerGUIBridge and is handled in Update. Offline, or when the
	/// slot is empty, nothing is sent, but the window still closes and the request's button is
	/// still disabled.
	/// </summary>
	public void DonateWindowDonateButtonClicked()
    {
        if(!GUIHelper.IsGoodClickTimeFor(ref chatSubMenuLastClickTime))
            return;

        if(currentlySelectDonateSlot < 0)
            return;
        
        if(isDonateHappening)
        {
            parentScript.ShowRedNotificationText(TextManager.GetText("DONATE_STILL_HAPPENING"), typeof(TrainSubMenu).Name);
            return;
        }

        if(GVar.Instance.loadFromNet)
        {
            UnitBase.UnitType ut;
		    Debug.Log ("Donate Slot: " + currentlySelectDonateSlot);
		
		    ut = GVar.Instance.playerBase.GetUnitTypeInSlot(currentlySelectDonateSlot + 1);
		    if(ut != UnitBase.UnitType.NONE)
		    {
                // unitSlots is indexed 0-based here, while GetUnitTypeInSlot above and the command
                // below use currentlySelectDonateSlot + 1.
                NetClient.donatedTroopValue = GVar.Instance.playerBase.unitSlots[currentlySelectDonateSlot].trainPrice;
				NetClient.SendDonateTroopsCommand((Byte)(currentlySelectDonateSlot + 1), ut, GVar.Instance.user.userID, currentlySelectDonatePlayerId);
                isDonateHappening = true;
		    }
        }

		HideDonate();
        
        // donateMessageId keeps its last value between donations, so the request that last opened
        // the window is the one marked done.
        if(donateMessageId >= 0)
        {
            GameObject targetItem = FindMessageGOParentWithMessageId(donateMessageId);
            if(targetItem != null)
            {
                targetItem.transform.Find("SeparateLine/Button - Donate").gameObject.SetActive(false);
            }

            allianceChatMessageContents[donateMessageId].donateButtonDisabled = true;
        }
	}

	/// <summary>
	/// Parses the slot number from the clone name, "UnitSlot 3" giving 3, and stores it 0-based as
	/// 2. It then moves the marker and restores the Donate button's normal look.
	/// </summary>
	public void DonateSelectButtonClicked(GameObject caller)
	{
        if(!GUIHelper.IsGoodClickTimeFor(ref chatSubMenuLastClickTime))
            return;

		string[] split = caller.transform.parent.name.Split(' ');
		int slotNr = int.Parse(split[1]);
		currentlySelectDonateSlot = slotNr-1;
		
		SetDonateSelection(currentlySelectDonateSlot);
		UpdateActualDonateButton(true);
	}
    
    /// <summary>
    /// Tab click from the UI: applies the click-time guard, then switches without forcing a
    /// rebuild.
    /// </summary>
    public void ChatGlobalTabClicked()
    {
        if(!GUIHelper.IsGoodClickTimeFor(ref chatSubMenuLastClickTime))
            return;

        ChatGlobalTabClicked(false);
    }
    
    /// <summary>
    /// Switches to the global tab and rebuilds the view with the newest messagesPerPage global
    /// entries, unless global is already showing and forceLoad is false. With 45 entries, indices
    /// 25 to 44 are drawn.
    /// </summary>
    public void ChatGlobalTabClicked(bool forceLoad)
    {
        if(currentChatMenuMode != ChatMenuMode.Global || forceLoad)
        {
            CheckPreviousPageArrowInChatScrollTop(false, Vector3.zero);
            CheckNextPageArrowInChatScrollBottom(false, Vector3.zero);
            allianceInfoParent.SetActive(false);

            currentChatMenuMode = ChatMenuMode.Global;

            clonableMessageItem.SetActive(false);
            ClearChatScroll();
            previousItem = null;
            currentMessageId = 0;

            int startIndex = 0;
            int endIndex = chatMessageContents.Count;
            if (endIndex > this.messagesPerPage)
            {
                startIndex = endIndex - this.messagesPerPage;
            }

            for(int i = startIndex; i < endIndex; i++)
            {
                ShowChatMessage(chatMessageContents[i].message, chatMessageContents[i].timeStamp, false, false, i); // i == message index
            }

            clonableMessageItem.transform.parent.GetComponent<UIScrollView>().ResetPosition();
            clonableMessageItem.transform.parent.GetComponent<UIScrollView>().firstPress = true;
            
            // The tab in front gets depth 26 and the one behind gets 23, so the front tab draws
            // over the other.
            allianceTab.transform.parent.GetComponent<UIButton>().normalSprite = "HD_chat_tab_behind";
            allianceTab.GetComponent<UISprite>().spriteName = "HD_chat_tab_behind";
            allianceTab.GetComponent<UISprite>().depth = 23;

            globalTab.transform.parent.GetComponent<UIButton>().normalSprite = "HD_chat_tab_front";
            globalTab.GetComponent<UISprite>().spriteName = "HD_chat_tab_front";
            globalTab.GetComponent<UISprite>().depth = 26;
            
            // The first forced tab load after a visit uses up the return-from-visit flags, so
            // later tab switches do not repeat that handling.
            if(!this.isAutoScrollDoneAfterReturnFromVisit && GVar.Instance.shouldDoSomethingInMenuAfterBackFromVisit)
            {
                this.isAutoScrollDoneAfterReturnFromVisit = true;
                
                GVar.Instance.shouldDoSomethingInMenuAfterBackFromVisit = false;
                GVar.Instance.scrollListPositionDistance = 0;
            }
        }
    }

    public void ChatAllianceTabClicked()
    {
        if(!GUIHelper.IsGoodClickTimeFor(ref chatSubMenuLastClickTime))
            return;

        ChatAllianceTabClicked(false);
    }

    /// <summary>
    /// Players whose allianceId is 0 or below get a notice and stay on their current tab. Otherwise
    /// this fills the alliance header, requests a fresh batch when online, and draws page 0 from
    /// what is already stored.
    /// </summary>
    public void ChatAllianceTabClicked(bool forceLoad)
    {
        if(GVar.Instance.user.allianceId <= 0)
        {
            parentScript.ShowRedNotificationText(TextManager.GetText("REQUEST_NO_ALLIANCE"), typeof(TrainSubMenu).Name);
        }
        else if(currentChatMenuMode != ChatMenuMode.Alliance || forceLoad)
        {
            allianceInfoParent.SetActive(true);
            allianceName.text = GVar.Instance.user.allianceName;
            allianceMemberCount.text = TextManager.GetText("MEMBERS_COLON") + GVar.Instance.user.allianceMemberCount.ToString();
            GUIHelper.SetBannerAndFrame(allianceBanner, allianceFrame, GVar.Instance.user.allianceBannerNumber, GVar.Instance.user.allianceFrameNumber, false);
            currentChatMenuMode = ChatMenuMode.Alliance;

            if(GVar.Instance.loadFromNet)
            {
                // The request is sent before ShowAllianceChatPage, but its answer arrives later
                // through Update, so the page drawn now shows only messages received before.
                NetClient.RequestAllianceChatMessages(GVar.Instance.user.allianceId);
            }

            ShowAllianceChatPage(0);

            globalTab.transform.parent.GetComponent<UIButton>().normalSprite = "HD_chat_tab_behind";
            globalTab.GetComponent<UISprite>().spriteName = "HD_chat_tab_behind";
            globalTab.GetComponent<UISprite>().depth = 23;
            
            allianceTab.transform.parent.GetComponent<UIButton>().normalSprite = "HD_chat_tab_front";
            allianceTab.GetComponent<UISprite>().spriteName = "HD_chat_tab_front";
            allianceTab.GetComponent<UISprite>().depth = 26;

            if(!this.isAutoScrollDoneAfterReturnFromVisit && GVar.Instance.shouldDoSomethingInMenuAfterBackFromVisit)
            {
                this.isAutoScrollDoneAfterReturnFromVisit = true;
                
                GVar.Instance.shouldDoSomethingInMenuAfterBackFromVisit = false;
                GVar.Instance.scrollListPositionDistance = 0;
            }
        }
    }

    /// <summary>
    /// Opens the alliance menu from the header. Any building selected for moving is reset to its
    /// position first, and no click-time guard applies.
    /// </summary>
    public void ChatAllianceInfoClicked()
    {
        if(ControllerHelper.touchClicker != null)
        {
            ControllerHelper.touchClicker.ResetBuildingPositionIfBuildingIsSelected();
        }

        parentScript.allianceSubMenu.OpenedFromHudButton();
        ControllerHelper.inGameGUIController.ChangeStateTo(InGameGUIController.InGameGUIState.Alliance);
    }

    /// <summary>
    /// Steps toward newer messages. Page -1 is refused by ShowAllianceChatPage, so clicking this on
    /// page 0 does nothing.
    /// </summary>
    public void PreviousAllianceChatPage()
    {
        ShowAllianceChatPage(this.currentAllianceChatPage - 1);
    }

    /// <summary>
    /// Steps toward older messages. Pages beyond Count / messagesPerPage are refused by
    /// ShowAllianceChatPage.
    /// </summary>
    public void NextAllianceChatPage()
    {
        ShowAllianceChatPage(this.currentAllianceChatPage + 1);
    }

    /// <summary>
    /// Opens the context menu at the info button's world position, shifted by contextMenuOffset.
    /// Senders with an alliance get three buttons: Visit above, Alliance Info, and Report below,
    /// each two offsets out. Others get Visit and Report one offset out, and any Alliance Info
    /// button is destroyed. Buttons are created only when missing, so reopening reuses them.
    /// </summary>
    private void ShowPlayerContextMenu(Vector3 pos)
    {
        isPlayerContexMenuVisible = true;

        playerContextMenu.SetActive(true);
        playerContextMenu.transform.position = pos;
        playerContextMenu.transform.localPosition -= contextMenuOffset;

        long allianceId = 0;
        if(currentChatMenuMode == ChatMenuMode.Global)
        {
            allianceId = chatMessageContents[selectedMessage].allianceId;
        }
        else
        {
            allianceId = allianceChatMessageContents[selectedMessage].allianceId;
        }

        if(allianceId != 0)
        {
            if(playerContextMenu.transform.Find(GUIHelper.visitButtonName) == null)
            {
                GUIHelper.CreateButtonForContextMenu(clonablePlayerContextMenuButton, GUIHelper.visitButtonName, "ChatVisitButtonClicked", TextManager.GetText("BUTTON_VISIT"),
                                                     this.parentScript.asianFontLoader.LoadCorrectAsianFont());
            }
            playerContextMenu.transform.Find(GUIHelper.visitButtonName).localPosition = contextMenuButtonOffset * 2;
            if (playerContextMenu.transform.Find(GUIHelper.viewAllianceButtonName) == null) {
                GUIHelper.CreateButtonForContextMenu(clonablePlayerContextMenuButton, GUIHelper.viewAllianceButtonName, "ChatAllianceInfoButtonClicked",
                                                     TextManager.GetText("BUTTON_ALLIANCE_INFO"),
                                                     this.parentScript.asianFontLoader.LoadCorrectAsianFont());
            }
            if (playerContextMenu.transform.Find(GUIHelper.reportButtonName) == null) {
                GUIHelper.CreateButtonForContextMenu(clonablePlayerContextMenuButton, GUIHelper.reportButtonName, "ChatReportButtonClicked", TextManager.GetText("BUTTON_REPORT"),
                                                     this.parentScript.asianFontLoader.LoadCorrectAsianFont());
            }
            playerContextMenu.transform.Find(GUIHelper.reportButtonName).localPosition = -contextMenuButtonOffset * 2;
            
            // The background height follows the button count: contextMenuBGHeight3 for three
            // buttons, contextMenuBGHeight2 for two.
            playerContextMenu.transform.Find("BG").GetComponent<UISprite>().height = contextMenuBGHeight3;
        }
        else
        {            
            if (playerContextMenu.transform.Find(GUIHelper.visitButtonName) == null) {
                GUIHelper.CreateButtonForContextMenu(clonablePlayerContextMenuButton, GUIHelper.visitButtonName, "ChatVisitButtonClicked", TextManager.GetText("BUTTON_VISIT"),
                                                     this.parentScript.asianFontLoader.LoadCorrectAsianFont());
            }
            playerContextMenu.transform.Find(GUIHelper.visitButtonName).localPosition = contextMenuButtonOffset;
            
            if(playerContextMenu.transform.Find(GUIHelper.viewAllianceButtonName) != null)
            {
                Destroy(playerContextMenu.transform.Find(GUIHelper.viewAllianceButtonName).gameObject);
            }
            if (playerContextMenu.transform.Find(GUIHelper.reportButtonName) == null) {
                GUIHelper.CreateButtonForContextMenu(clonablePlayerContextMenuButton, GUIHelper.reportButtonName, "ChatReportButtonClicked", TextManager.GetText("BUTTON_REPORT"),
                                                     this.parentScript.asianFontLoader.LoadCorrectAsianFont());
            }
            playerContextMenu.transform.Find(GUIHelper.reportButtonName).localPosition = -contextMenuButtonOffset;
            
            playerContextMenu.transform.Find("BG").GetComponent<UISprite>().height = contextMenuBGHeight2;
        }
    }
    
    /// <summary>
    /// Hides the menu and clears the flag that Update checks before it looks at drags and clicks.
    /// </summary>
    public void HidePlayerContextMenu()
    {
        playerContextMenu.SetActive(false);
        isPlayerContexMenuVisible = false;
    }
    
    public bool IsPlayerContextMenuVisible()
    {
        return isPlayerContexMenuVisible;
    }

    /// <summary>
    /// Sets the localized text of tab labels, donate window labels and the input placeholder each
    /// time the menu opens, switching each label to the Asian font when the loader needs it.
    /// </summary>
    private void LocalizeNeededElements()
    {
        GUIHelper.ChangeToAsianFontIfNeeded(targetParent.transform.Find("Label - Alliance").GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
        targetParent.transform.Find("Label - Alliance").GetComponent<UILabel>().text = TextManager.GetText("TAB_ALLIANCE");

        GUIHelper.ChangeToAsianFontIfNeeded(targetParent.transform.Find("Label - Global").GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
        targetParent.transform.Find("Label - Global").GetComponent<UILabel>().text = TextManager.GetText("TAB_GLOBAL");

        GUIHelper.ChangeToAsianFontIfNeeded(actualDonateButton.transform.Find("Label").GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
        actualDonateButton.transform.Find("Label").GetComponent<UILabel>().text = TextManager.GetText("BUTTON_DONATE");

        GUIHelper.ChangeToAsianFontIfNeeded(donateParent.transform.Find("Label - DonateTopic").GetComponent<UILabel>(), this.parentScript.asianFontLoader.LoadCorrectAsianFont());
        donateParent.transform.Find("Label - DonateTopic").GetComponent<UILabel>().text = TextManager.GetText("SELECT_UNIT_TO_DONATE");
        
        targetParent.transform.Find("Chat Input/Label").GetComponent<UILabel>().text = TextManager.GetText("TAP_TO_WRITE");
    }
}
