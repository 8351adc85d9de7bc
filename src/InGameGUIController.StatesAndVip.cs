/*
 * Declares the GUI states and context menu actions for the in-game controller, plus handlers that
 * turn the VIP button, the VIP timeout and a daily check into state changes. Every handler that
 * passes its guards ends in a single ChangeStateTo call, so the enum value chosen decides which
 * menu opens.
 */
using UnityEngine;

public partial class InGameGUIController : MonoBehaviour
{
    public enum InGameGUIState
    {
        Nothing,
        Basic,
        Shop,
        TrainInfantry,
        Battle,
        BuildingInfo,
        VisitOtherBase,
        BuildingUpgrade,
        FindMatch,
        SelectDefenceUnit,
        Develop,
        Alliance,
        AllianceWar,
        Achievements,
        BattleLog,
        TopList,
        WarStartedEnded,
        Friends,
        Settings,
        TutorialFakeBattle,
        Replay,
        Credits,
        RankTimer,
        AllianceInfo,
        Reinforce,
        LevelUp,
        DiscountInfo,
        DebugButtons,
        WatchVideo,
        FacebookLike,
        Announcement,
        DailyTasks,
        Research,
        Editor,
        MothCardSell,
        NoActionTips,
        BagMenu,
        SpItemUse,
        EventMenu,
        VipTimeout,
        MissionsCombine
    }

    public enum ContextMenuButtonAction
    {
        Nothing,
        Info,
        Destruct,
        Upgrade,
        Harvest,
        Train,
        FinishUpgradeNow,
        FinishBuildNow,
        FinishDestructNow,
        Boost,
        SelectDefence,
        Develop,
        Alliance,
        AllianceWar,
        Rearm,
        RearmAll,
        CancelBuild,
        CancelUpgrade,
        CancelDestruct,
        SellDecoration,
        Reinforce,
        SelectShootMode,
        Reload,
        ReloadAll,
        Research
    }

    /// <summary>
    /// Ignores the press while the tutorial is started or when clicked too soon. Otherwise it
    /// resets a selected building's position and cancels an open OK/Cancel prompt, then opens the
    /// month card sale state.
    /// </summary>
    public void VipButtonClicked()
    {

        if (GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started)
        {
            // Cant press buttons while tutorial Started
            return;
        }
        // The last-click field is passed by ref so the helper can use the shared HUD click time,
        // and a rejected click returns without any state change.
        if (!GUIHelper.IsGoodClickTimeFor(ref mainHudLastClickTime))
        {
            return;
        }



        if (ControllerHelper.touchClicker != null)
        {
            ControllerHelper.touchClicker.ResetBuildingPositionIfBuildingIsSelected();
        }

        PressCancelIfOkAndCancelIsOpen();
        ChangeStateTo(InGameGUIState.MothCardSell);
    }

    private void showRemoveVipYard()
    {
        // With no VipTimeoutMenu assigned the call does nothing, so the state never switches to a
        // menu that is absent.
        if (VipTimeoutMenu != null)
        {
            ChangeStateTo(InGameGUIState.VipTimeout);
        }
    }

    public void doStartEveryday()
    {
        // Both conditions must hold. A returned count of 0 to 3 opens the sale menu, while 4 or
        // more leaves the state unchanged.
        if (GVar.Instance.user.avalableVip() && GVar.Instance.user.getDayCountMonthCardLast() < 4)
        {
            ChangeStateTo(InGameGUIState.MothCardSell);
        }
    }

}
