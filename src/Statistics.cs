/*
 * Reports analytics events to PaySDK.onEvent and TalkingDataGA. The static strings are the main
 * and sub event IDs used as the first two arguments. sendSuc and sendFail pass an empty Param1 and
 * a "0" or "1" result code through sendMessage. sendStateEveryday reports the user's level and the
 * levels of each building type, sorting the shared building list by type and level. It also raises
 * the persisted login count and clears the per-day pay count and free battle count. getTdAccount
 * creates a single account on first use and returns that cached instance on later calls.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public static class Statistics {
	
		public static bool isInited;
	    /// <summary>
	    /// Null until the first getTdAccount call and then reused for every later call.
	    /// </summary>
	    private static TDGAAccount mTD;
	    public static string Null = string.Empty;
	    public static readonly string MainID_Guard = "MainID_Guard";
	    public static readonly string MainID_GuardBack = "MainID_GuardBack";
	    public static readonly string MainID_UseRes = "MainID_UseRes";
	    public static readonly string MainID_GetRes = "MainID_GetRes";
	    public static readonly string MainID_Pay = "MainID_Pay";
	    public static readonly string MainID_PayCancel = "MainID_PayCancel";
	    public static readonly string MainID_Level = "MainID_Level";
	    public static readonly string MainID_LevelUp = "MainID_LevelUp";
	    public static readonly string MainID_BuildingState = "MainID_BuildingState";
	    public static readonly string MainID_LoginTime = "MainID_LoginTime";
	    public static readonly string MainID_LoginCount = "MainID_LoginCount";
	    public static readonly string MainID_BuildingUpCom = "MainID_BuildingUpCom";
	    public static readonly string MainID_Battle = "MainID_Battle";
	    public static readonly string MainID_UseItem = "MainID_UseItem";
		
	    public static readonly string MainID_PayInfo = "MianID_PayInfo";
	
		
		
		public static readonly  string SubID_NewBuilding = "SubID_NewBuilding";
		
		public static readonly  string SubID_CancelBuild = "SubID_CancelBuild";
		
		public static readonly  string SubID_BuildingUpgrade = "SubID_BuildingUpgrade";
		
		public static readonly  string SubID_CancelUpgrade = "SubID_CancelUpgrade";
		
		public static readonly  string SubID_BuildingUpgradeNow = "SubID_BuildingUpgradeNow";
		
		public static readonly  string SubID_BuildingBoost = "SubID_BuildingBoost";
		
		public static readonly  string SubID_BuildingArmourUpgrade = "SubID_BuildingArmourUpgrade";
		
		public static readonly  string SubID_RearmMine = "SubID_RearmMine";
		
		public static readonly  string SubID_ReloadTesla = "SubID_ReloadTesla";
		
		public static readonly  string SubID_Destruct = "SubID_Destruct";
		
		public static readonly  string SubID_CancelDestruct = "SubID_CancelDestruct";
		
		public static readonly  string SubID_DestructFinishNow = "SubID_DestructFinishNow";
		
		public static readonly  string SubID_InstantDesctruction = "SubID_InstantDesctruction";
		
		public static readonly  string SubID_FinishTrainingNow = "SubID_FinishTrainingNow";
		
		public static readonly  string SubID_UpgradeUnitDamage = "SubID_UpgradeUnitDamage";
		
		public static readonly  string SubID_UpgradeUnitHealth = "SubID_UpgradeUnitHealth";
		
		public static readonly  string SubID_UpgradeUnitSize = "SubID_UpgradeUnitSize";
		
		public static readonly  string SubID_UpgradeBattleCard = "SubID_UpgradeBattleCard";
		
		public static readonly  string SubID_FinishDevelopments = "SubID_FinishDevelopments";
		
		public static readonly  string SubID_UnlockTerrain = "SubID_UnlockTerrain";
		
		public static readonly  string SubID_BuyShield = "SubID_BuyShield";
		
		public static readonly  string SubID_UpgradeBlueprintBoost = "SubID_UpgradeBlueprintBoost";
		
		public static readonly  string SubID_BuyWithMedals = "SubID_BuyWithMedals";
		
		public static readonly  string SubID_CreateAlliance = "SubID_CreateAlliance";
		
		public static readonly  string SubID_AttackCost = "SubID_AttackCost";
		
		public static readonly  string SubID_GetBattleCard = "SubID_GetBattleCard";
		
		public static readonly  string SubID_RequestReset = "SubID_RequestReset";
		
		public static readonly  string SubID_TrainingCost = "SubID_TrainingCost";
		
		public static readonly  string SubID_Battle = "SubID_Battle";
		
		public static readonly  string SubID_BattleEnd = "SubID_BattleEnd";
		
		public static readonly  string SubID_CancelTraining = "SubID_CancelTraining";
		
		public static readonly  string SubID_Guard_Troop = "SubID_Guard_Troop";
		
		public static readonly  string SubID_Guard_CoinVault = "SubID_Guard_CoinVault";
		
		public static readonly  string SubID_Guard_SteelYard = "SubID_Guard_SteelYard";
		
		public static readonly  string SubID_ClaimWarRewards = "SubID_ClaimWarRewards";
		
		public static readonly  string SubID_ReceiveAllianceJoinBonus = "SubID_ReceiveAllianceJoinBonus";
		
		public static readonly  string SubID_Announcement = "SubID_Announcement";
		
		public static readonly  string SubID_ChatMenu = "SubID_ChatMenu";
		
		public static readonly  string SubID_SellDecoration = "SubID_SellDecoration";
		
		public static readonly  string SubID_ClaimAchievement = "SubID_ClaimAchievement";
		
		public static readonly  string SubID_ClaimDailyMission = "SubID_ClaimDailyMission";
		
		public static readonly  string SubID_AdditionalReward = "SubID_AdditionalReward";
		
		public static readonly  string SubID_Pay = "SubID_Pay";
		
	    public static readonly  string SubID_CollectRes="SubID_CollectRes";
	
	    public static readonly  string SubID_Mission="SubID_Mission";
	    
		public static readonly string SubID_FreeBattle = "SubID_FreeBattle";
		
		/// <summary>
		/// Sent as Param2 by sendSuc and sendFail to mark the event's result.
		/// </summary>
		public static readonly  string Success = "0";
	    public static readonly  string Failed = "1";
	
	
	    public static void sendSuc(string MainID, string SubID,string Param3)
	    {
	       sendMessage(MainID, SubID, string.Empty, Success, Param3);
	
	    }
	
	    public static void sendFail(string MainID, string SubID,string Param3)
	    {
	        sendMessage(MainID, SubID, string.Empty, Failed, Param3);
	    }
	
	    /// <summary>
	    /// Every event goes out through PaySDK.onEvent with five string parameters in this order.
	    /// </summary>
	    public static void sendMessage(string MainID, string SubID, string Param1, string Param2, string Param3)
	    {
	        // Any exception from the SDK is logged and swallowed, so callers never see a failed
	        // send.
	        try
	        {
	            PaySDK.onEvent(MainID, SubID, Param1, Param2, Param3);
	        }
	        catch (Exception ex)
	        {
				Debug.Log(ex.ToString());
	        }
	    }
	
	
	    public  static void sendStateEveryday()
	    {
	
	        // Stored as year-month-day with no time part, so values from the same day compare
	        // equal as strings.
	        PlayerPrefs.SetString(PlayerPrefsKeys.LastLoginDate, DateTime.Now.Date.ToString("yyyy-MM-dd"));
	
	        // Here the level is sent in the SubID slot, converted to text by concatenation.
	        sendSuc(MainID_Level, string.Empty + GVar.Instance.user.level, string.Empty);
	
	         Dictionary<string,object> level = new  Dictionary<string,object>();
	         level.Add(MainID_Level,GVar.Instance.user.level.ToString());
	        TalkingDataGA.OnEvent(MainID_Level, level);
	        // Sorts GVar's own list in place, so other readers of baseBuildings see the new order.
	        // Equal types end up adjacent, which the run-grouping loop below depends on.
	        GVar.Instance.playerBase.baseBuildings.Sort(com_Builing);
	        Base.BuildingType t = Base.BuildingType.NONE;
	        int count = GVar.Instance.playerBase.baseBuildings.Count;
	        string strState = string.Empty;
	        Dictionary<string,object> state = new  Dictionary<string, object>();
	        // Walks runs of equal type. Example: levels A1, A3, B2 give strState "1|3" for A,
	        // which is sent when B starts. B's "2" is left for the step after the loop.
	        for (int i = 0;i<count ;i++ )
	        {
	            if (t == GVar.Instance.playerBase.baseBuildings[i].buildingType)
	            {
	                strState = strState + "|" + GVar.Instance.playerBase.baseBuildings[i].level;
	            }
	            else
	            {
	                // t starts as NONE, so the first building only opens a run and nothing is sent
	                // for it.
	                if (t!= Base.BuildingType.NONE)
	                {
	                    sendSuc(MainID_BuildingState, t.ToString(), strState);
	                    // Keyed by the type of the run that just ended, with that run's lowest and
	                    // highest levels, e.g. "1-4". A type appearing twice would make Add throw.
	                    state.Add(t.ToString(),strState.Split('|')[0]+ "-" +GVar.Instance.playerBase.baseBuildings[i - 1].level);
	                }
	                t = GVar.Instance.playerBase.baseBuildings[i].buildingType;
	                strState = string.Empty + GVar.Instance.playerBase.baseBuildings[i].level;
	            }
	        }
	        
	        
	        // Sends the final run, which the loop never closes. With an empty list, t stays NONE,
	        // nothing is sent here, and TalkingData still receives an empty dictionary.
	        if (t != Base.BuildingType.NONE)
	        {
	            sendSuc(MainID_BuildingState, t.ToString(), strState);
	            state.Add(t.ToString(),strState.Split('|')[0]+ "-" +GVar.Instance.playerBase.baseBuildings[count - 1].level);
	        }
	        TalkingDataGA.OnEvent(MainID_BuildingState, state);
	
	
	        // Read with a default of 0 and raised by one on each call, so it counts the calls to
	        // this method.
	        int LoginCount = PlayerPrefs.GetInt(PlayerPrefsKeys.LoginCount, 0);
	        LoginCount++;
	        PlayerPrefs.SetInt(PlayerPrefsKeys.LoginCount, LoginCount);
	
	        sendSuc(MainID_LoginCount, string.Empty + LoginCount, string.Empty);
	
	        // Resets the daily counters once the day's state has been reported.
	        PaySDK.resetPayCount();
	
	        PlayerPrefs.SetInt(PlayerPrefsKeys.FreeBattleCount, 0);
	    }
	
	    /// <summary>
	    /// Sort comparer ordering by building type, then by level, both ascending. The enum
	    /// comparison uses the underlying values. It returns 0 only when both type and level are
	    /// equal.
	    /// </summary>
	    private static int com_Builing(BuildingBase t1,BuildingBase t2)
	    {
	        if (t1.buildingType == t2.buildingType)
	        {
	            if (t1.level != t2.level)
	            {
	            return t1.level > t2.level ? 1 : -1;
	            }
	        }
	        else
	        {
	            return t1.buildingType > t2.buildingType ? 1 : -1;
	        }
	                      return 0;
	    }
	
	
	
	    /// <summary>
	    /// Sends the current hour (0–23) as SubID and the stored login count as Param3. A count of
	    /// 0 is reported as 1, so a first launch before sendStateEveryday has run still reports one
	    /// login.
	    /// </summary>
	    public static void sendLoginTime()
	    {
	        int LoginCount = PlayerPrefs.GetInt(PlayerPrefsKeys.LoginCount, 0);
	        if (LoginCount == 0)
	        {
	            LoginCount = 1;
	        }
	        sendSuc(MainID_LoginTime, string.Empty + DateTime.Now.Hour, string.Empty + LoginCount);
	    }
		
		/// <summary>
		/// id is used only on the first call, which creates the account. Later calls return the
		/// cached account and ignore whatever id they pass.
		/// </summary>
		public static TDGAAccount getTdAccount( string id = "")
		{
			if (mTD == null)
			{
				mTD = TDGAAccount.SetAccount(id);
			}

			return mTD;
		}
}
