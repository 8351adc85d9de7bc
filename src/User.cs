/*
 * Holds one player's saved profile: the resource balances with their earned and used totals, XP
 * and level, the battle log, campaign progress, war rewards, shields, blueprint boosts, daily
 * missions, two month-card subscriptions and a bag of items. Most methods change these fields
 * locally and then, when GVar.Instance.loadFromNet is set, send a matching NetClient command. The
 * bag methods and sendRewardOnSever send their commands without that check. Spending and granting
 * go through UseResource and GiveResource, so the earned and used totals stay in step with the
 * balances. Much of the game state it reads, such as storage capacities, prices, the current time
 * and buildings, comes from the shared GVar.Instance.
 */
using System;
using System.Collections.Generic;
using Base;

/// <summary>
/// Represents the user. User holds all the information about the player, whether it's possible to save on the server's database or not.
/// User does not know about the current  game progress (base, attacks etc), c.f. PlayerBase.
/// </summary>
[Serializable]
public class User
{
	/// <summary>
	/// Own id. The battle-log helpers compare it with each entry's attacker and defender ids to
	/// tell attacks from defences, and CalculateMyWarRewards looks for it in the war score rows.
	/// </summary>
	public long userID;
	public string name;
	public long allianceId;	// 0 if not in alliance.
	public int allianceMemberCount = 0;
	public string allianceName;
	public byte allianceStatus;
	public short allianceBannerNumber;
	public short allianceFrameNumber;
	public int allianceWarId;
	public int previousAllianceWarId;
	public int currentWarLeague;
	/// <summary>
	/// Filled by AddAlreadyBeatenWarOpponent, which appends without checking for duplicates.
	/// </summary>
	public List<long> alreadyBeatenWarOpponents = new List<long>();
	
	public int currentScheduledWarId = -1;
	public int previousScheduledWarId = -1;
	/// <summary>
	/// DateTime.MinValue stands for no known war end; GetCurrentWarEndTime returns it unchanged
	/// instead of shifting it.
	/// </summary>
	public DateTime currentWarEndTime = DateTime.MinValue;
	public DateTime nextWarStartTime = DateTime.MinValue;
	
	/// <summary>
	/// Balances change through GiveResource and UseResource. For coins, supplies and medals those
	/// methods also update the matching total counters further down; allianceMoney has no totals.
	/// </summary>
	public int coins;
	public int supplies;
	public int medals;
	public int allianceMoney;
	
	public int battleRank;
	public int xp;
	/// <summary>
	/// Starts at 1 and is recomputed from the full xp total each time GiveXp runs, not stepped up
	/// one at a time.
	/// </summary>
	public int level = 1;
	public bool levelJustChanged;
	/// <summary>
	/// Entries are appended at the end, so the front of the list holds the oldest. The attack and
	/// defence cleanup methods rely on this and trim from the front.
	/// </summary>
	public List<BattleLogEntry> battleLog = new List<BattleLogEntry>();
	
	/// <summary>
	/// Filled and topped up to six campaigns by GenerateCampaigns; the list index is the campaign
	/// index used by GetLevelIndex and UnlockNextCampaign.
	/// </summary>
	public List<SinglePlayerCampaign> singlePlayerCampaigns = new List<SinglePlayerCampaign>();
	public Tutorial tutorial = new Tutorial();
	
	public bool shieldActivatedInLastBattle;
	public DateTime shieldEndTime;
	
	/// <summary>
	/// The achievement arrays each have 50 slots indexed by achievement id. GiveXp passes single
	/// slots by ref so the achievement agent updates them in place. Every level starts at 1 and
	/// every counter starts at 0.
	/// </summary>
	public int[] achievementCounter = new int[50];
	public byte[] achievementLevel = { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };
	public byte[] achievementLevelClaimed = new byte[50];
	public bool[] achievementSubmittedToGameCenterOrSimilar = new bool[50];
	
	public string currentLayout = "default_level";
	public byte[] firstGiftBag;
	public byte[] secondGiftBag;

	public int lastWarAllianceTokens = 0;
	public int lastWarMedals = 0;
	public int lastWarScore = 0;
	
	// -----
	public DateTime lastTreeGenerationTime = DateTime.MinValue;
	public int currentGeneratedTreeId = 1000;
	// -----
	
	public bool hasActiveAllianceJoinRequest = false;
	public long allianceJoinRequestAlliance = 0;
	public DateTime allianceJoinRequestTime = DateTime.MinValue;

	public List<int> baseLayoutRandomSeeds = new List<int>();
	public string countryCode = String.Empty;
	
	public bool waitingForWarClaim = false;
	public bool waitingForWarMasterClaim = false;
	
	public int receivedAllianceMessages = 0;
	
	/// <summary>
	/// One cooldown end time per buyable shield option, indexed as in BuyShield. DateTime.MinValue
	/// means that option can be bought now.
	/// </summary>
	public DateTime[] buyableShieldCooldowns = {DateTime.MinValue, DateTime.MinValue, DateTime.MinValue};
	
	public int newEditorLayoutsCount = 0;	// 0 = don't know.
	public List<NewBuildingsAvailableEntry> newBuildingsAvailable = new List<NewBuildingsAvailableEntry>();

	public bool getAllianceJoinBonus = false;
	public bool allianceJoinBonusGot = false;
	
	public List<int> oneTimeBubbleIds = new List<int>();
	
	public List<AdditionalInGameTip> alreadyShownInGameTips = new List<AdditionalInGameTip>();
	public DateTime lastIngameTipShowTime = DateTime.MinValue;
	public int lastSeenBattleRankViewRank = 100;
	
	public List<long> mutedPlayers = new List<long>();
	public bool pushNotificationIDSent = false;
	/// <summary>
	/// Both terrain sets start with Sand. The size of viewedTerrains is subtracted from the terrain
	/// count in CountEditorBadgeNumber.
	/// </summary>
	public HashSet<TerrainType> unlockedTerrains = new HashSet<TerrainType>() { TerrainType.Sand };
	public HashSet<TerrainType> viewedTerrains = new HashSet<TerrainType>() { TerrainType.Sand };
	/// <summary>
	/// Starts with one layout id, so both badge counters already treat one layout as seen.
	/// </summary>
	public HashSet<int> viewedLayouts = new HashSet<int>() { 1 };
	public int lastHqLevelUpLevel;
	public int lastLevelUpLevel;
	
	/// <summary>
	/// Trimmed by RemoveOldBoardReadTimeStamps to the ticks that still appear on the board.
	/// </summary>
	public List<long> readBoardMessageTicks = new List<long>();
	
	public bool alreadyUsedSpecialOffer = false;
	/// <summary>
	/// IsOneTimeOfferOn treats any id of 0 or less as no offer, so -1 keeps the offer off until a
	/// real id is set.
	/// </summary>
	public int currentSpecialOfferId = -1;
	public int currentSpecialOfferLengthHours;
	public DateTime currentSpecialOfferStartTime = DateTime.MinValue;
	
	public bool debugMedalBonusGiven;
	public int localizationLanguage = 1;	// Should be in sync with the pref.
	
	// rewarded video
	public DateTime lastDayVideoWatched  = DateTime.MinValue;
	public byte videosWatchedToday = 0;
	
	// facebook like us
	public bool facebookLikeBonusClaimed = false;
	public byte howManyTimesFacebookLikeHasBeenShown = 0;
	
	// announcements
	public int lastSeenAnnouncementID = -1;
	
	// missions
	public List<DailyMissionTask> currentDailyMissionTasks = new List<DailyMissionTask>();
	/// <summary>
	/// End time of whichever state currentDailyMissionState holds: the mission window while
	/// missions run, or the cooldown end once CooldownOn is set.
	/// </summary>
	public DateTime dailyMissionsCurrentStateEndTime = DateTime.MinValue;
	public DailyMissionsState currentDailyMissionState;
	public BlueprintType allDailyMissionsCompletedBlueprintReward;
	
	// blueprints
	public DeviceOS deviceOs;
	public List<BlueprintItem> blueprints = new List<BlueprintItem>();
	public List<BlueprintBoost> blueprintBoosts = new List<BlueprintBoost>();
	/// <summary>
	/// Earliest start time for another DoubleBattleRank boost. ActivateBlueprintBoost checks it and
	/// moves it forward.
	/// </summary>
	public DateTime nextPossibleBRBoostTime = DateTime.MinValue;
	
	public byte skipAfterBattleAds = 0;
	
	/// <summary>
	/// The earned totals start at 750, 750 and 300 rather than zero, while the used totals start at
	/// 0. GiveResource and UseResource add to them.
	/// </summary>
	public int totalSteelEarned = 750;
	public int totalSteelUsed = 0;
	public int totalGoldEarned = 750;
	public int totalGoldUsed = 0;
	public int totalMedalsEarned = 300;
	public int totalMedalsUsed = 0;
	public DateTime gameStartedTime = DateTime.MinValue;
	public TimeSpan totalTimeSpentIngame = new TimeSpan(0);
	public int totalSessionsPlayed = 0;
	public bool spender = false;
	
	#region Bag item
	
	/// <summary>
	/// 现有的物品
	/// </summary>
	public List<BagItem> BagItem = new List<BagItem>();
	
	/// <summary>
	/// 建筑加速，秒
	/// </summary>
	public float BuildSpeedUp = 1;
	
	/// <summary>
	/// 金币产量加速，秒
	/// </summary>
	public float GoldSpeedUp = 1;
	
	/// <summary>
	/// ？产量加速，秒
	/// </summary>
	public float SteelSpeedUp = 1;
	//月卡
	public System.DateTime timeMonthCardStart = System.DateTime.MinValue;
	//最近的一次领取时间
	public System.DateTime timeMonthCardRecent = System.DateTime.MinValue;
	//vip可以使用的天数
	public int dayMonthCardCount;
	/// <summary>
	/// Days added per purchase of the first month card. BuyVip also uses it as the starting length
	/// of a fresh card. The card's length in days is kept in dayMonthCardCount and counted from the
	/// date of timeMonthCardStart.
	/// </summary>
	public int MonthCardRewardTotalDay = 30;
	//medal月卡
	public DateTime MedalMonthCardStart = System.DateTime.MinValue;
	/// <summary>
	/// Time of the last daily claim on the medal card. avalableRewardMedal compares it at day
	/// granularity, and MinValue counts as never claimed.
	/// </summary>
	public DateTime MedalMonthCardRecent = System.DateTime.MinValue;
	public int MonthMedalCardRewardTotalDay = 30;
	/// <summary>
	/// Days of medal-card validity counted from MedalMonthCardStart's date; each BuyMedalVip adds
	/// MonthMedalCardRewardTotalDay to it or resets it.
	/// </summary>
	public int dayMonthMedalCardCount;
	
	/// <summary>
	/// Medals granted by each successful getMedalReward claim.
	/// </summary>
	private int MonthCardRewardOneDay = 100;
	
	//一次性奖励
	private int MonthCardRewardWhenBuy = 200;
	
	#endregion
	/// <summary>
	/// The name strings start empty rather than null, so code that concatenates or compares them
	/// gets a string.
	/// </summary>
	public User ()
	{
		name = String.Empty;
		allianceName = String.Empty;
	}
	
	/// <summary>
	/// Any resource type outside the four handled cases reads as 0.
	/// </summary>
	public int GetResourceAmount(GameResource.ResourceType resourceType)
	{
		switch (resourceType) {
			case GameResource.ResourceType.Coins:
				return coins;
				
			case GameResource.ResourceType.Supplies:
				return supplies;
				
			case GameResource.ResourceType.AllianceMoney:
				return allianceMoney;
			
			case GameResource.ResourceType.Medals:
				return medals;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Returns the shortfall as target minus balance, which goes negative when the player already
	/// has more. For example, a target of 300 coins with 120 owned gives 180, and with 500 owned
	/// gives -200. Unhandled types give 0.
	/// </summary>
	public GameResource HowMuchMoreIsNeededFor(GameResource target)
	{
		GameResource result = new GameResource(0, target.type);
		
		switch (target.type) {
			case GameResource.ResourceType.Coins:
				result.amount = target.amount - coins;
				break;
				
			case GameResource.ResourceType.Supplies:
				result.amount = target.amount - supplies;
				break;
				
			case GameResource.ResourceType.AllianceMoney:
				result.amount = target.amount - allianceMoney;
				break;
			
			case GameResource.ResourceType.Medals:
				result.amount = target.amount - medals;
				break;
		}
		
		return result;
	}

	/// <summary>
	/// A plain balance comparison. Unhandled resource types are never affordable.
	/// </summary>
	public bool CanAfford(GameResource package)
	{
		if (package.type == GameResource.ResourceType.Coins) {
			return (coins >= package.amount);
		} else if (package.type == GameResource.ResourceType.Supplies) {
			return (supplies >= package.amount);
		} else if (package.type == GameResource.ResourceType.Medals) {
			return (medals >= package.amount);
		} else if (package.type == GameResource.ResourceType.AllianceMoney) {
			return (allianceMoney >= package.amount);
		}
		else {
			return false;
		}
	}
	
	/// <summary>
	/// Subtracts without checking affordability, so callers are expected to call CanAfford first.
	/// It also raises the matching used total, except for allianceMoney. Every call, whatever the
	/// type, ends with startNoActionTimer on the in-game GUI controller.
	/// </summary>
	public void UseResource(GameResource usePackage)
	{
		if (usePackage.type == GameResource.ResourceType.Coins) {
			coins -= usePackage.amount;
			totalGoldUsed += usePackage.amount;
		} else if (usePackage.type == GameResource.ResourceType.Supplies) {
			supplies -= usePackage.amount;
			totalSteelUsed += usePackage.amount;
		} else if (usePackage.type == GameResource.ResourceType.Medals) {
			medals -= usePackage.amount;
			totalMedalsUsed += usePackage.amount;
		} else if (usePackage.type == GameResource.ResourceType.AllianceMoney) {
			allianceMoney -= usePackage.amount;
		}
		
		ControllerHelper.inGameGUIController.startNoActionTimer();
	}
	
	/// <summary>
	/// Adds without any storage cap and raises the matching earned total, except for allianceMoney.
	/// Callers that must respect capacity clamp the amount first with HowMuchCanStillCollect, as
	/// ClaimWarRewards and ReceiveAllianceJoinBonus do.
	/// </summary>
	public void GiveResource(GameResource givePackage)
	{
		if (givePackage.type == GameResource.ResourceType.Coins) {
			coins += givePackage.amount;
			totalGoldEarned += givePackage.amount;
		} else if (givePackage.type == GameResource.ResourceType.Supplies) {
			supplies += givePackage.amount;
			totalSteelEarned += givePackage.amount;
		} else if (givePackage.type == GameResource.ResourceType.Medals) {
			medals += givePackage.amount;
			totalMedalsEarned += givePackage.amount;
		} else if (givePackage.type == GameResource.ResourceType.AllianceMoney) {
			allianceMoney += givePackage.amount;
		}
	}
	
	/// <summary>
	/// While the tutorial is in the Started state the gain is halved and truncated, so 15 XP
	/// becomes 7. The level is then looked up from the new xp total.
	/// </summary>
	public void GiveXp(int amount)
	{
		if (tutorial.tutorialStatus == TutorialStatus.Started) {
			amount = (int)((float)amount * 0.5f);
		}
		
		xp += amount;
		
		int lastLevel = level;
		
		level = GVar.Instance.GetExperienceLevel(xp);
		
		// Only a rise in level updates the xp-level achievement slot and calls PaySDK.UcLevelUp.
		// An unchanged or lower level does neither.
		if (level > lastLevel) {
			int achId = (int)ScoreTypes.xp_level;
			GVar.Instance.achievementAgent.SetXpLevelAchievement(ref achievementCounter[achId], ref achievementLevel[achId], level);
			PaySDK.UcLevelUp("" + userID, name, level, 1, "游戏一服", gameStartedTime, true);
		}
	}
	
	/// <summary>
	/// Alliance money has its own medal conversion. Every other type, including the ones that make
	/// no sense to buy, uses the general resource-to-medal conversion.
	/// </summary>
	public int CalculateNeededMedalsForResourceBuy(GameResource buyPackage) {
		int neededMedals = 0;
		if (buyPackage.type == GameResource.ResourceType.AllianceMoney) {
			neededMedals = Functions.CalculateAllianceMoneyToMedals(buyPackage.amount);
		} else {
			neededMedals = Functions.CalculateResourcesToMedals(buyPackage.amount);
		}
		
		return neededMedals;
	}
	
	/// <summary>
	/// Medals can never be bought with medals. Otherwise the purchase is allowed when the converted
	/// medal price is at most the current medal balance.
	/// </summary>
	public bool CanBuyWithMedals(GameResource buyPackage)
	{
		if (buyPackage.type == GameResource.ResourceType.Medals) {
			return false;
		}
		
		int neededMedals = CalculateNeededMedalsForResourceBuy(buyPackage);
		
		if (neededMedals <= medals) {
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// Runs in this order: check, spend medals through UseResource (which raises totalMedalsUsed
	/// and restarts the no-action timer), send statistics, grant the bought resource through
	/// GiveResource, then notify the server. A false return means nothing changed.
	/// </summary>
	public bool BuyWithMedals(GameResource buyPackage)
	{
		if (!CanBuyWithMedals(buyPackage)) {
			return false;
		}
		
		int neededMedals = CalculateNeededMedalsForResourceBuy(buyPackage);
		UseResource(new GameResource(neededMedals, GameResource.ResourceType.Medals));
		
		// The statistics label is the type name followed by the purchase as an integer percentage
		// of that type's storage capacity. For example, 500 coins with 2000 capacity gives
		// "Coins25".
		String ItemName = string.Empty;
		
		// 购买金币
		
		
		if (buyPackage.type == GameResource.ResourceType.Coins)
		{
			ItemName = GameResource.ResourceType.Coins.ToString() + buyPackage.amount * 100 / GVar.Instance.playerBase.maxCoinsStorage ;
		}
		else if (buyPackage.type == GameResource.ResourceType.Supplies)
		{
			ItemName = GameResource.ResourceType.Supplies.ToString() + buyPackage.amount * 100 / GVar.Instance.playerBase.maxSupplyStorage;
		}
		else if (buyPackage.type == GameResource.ResourceType.AllianceMoney)
		{
			ItemName = GameResource.ResourceType.AllianceMoney.ToString() + buyPackage.amount * 100 / GVar.Instance.playerBase.maxAllianceMoneyStorage;
		}
		
		
		Statistics.sendSuc(Statistics.MainID_UseRes,Statistics.SubID_BuyWithMedals,ItemName + "|" + GameResource.ResourceType.Medals.ToString() + "|" + buyPackage.amount);
		TDGAItem.OnPurchase(GameResource.ResourceType.Medals.ToString(),buyPackage.amount,neededMedals);
		Statistics.sendSuc(Statistics.MainID_GetRes,Statistics.SubID_BuyWithMedals,"|" + buyPackage.type.ToString() + "|" + buyPackage.amount);
		GiveResource(buyPackage);
		
		// Only coins, supplies and alliance money have a server command. Those are the only types
		// besides medals that the label code handles.
		if (GVar.Instance.loadFromNet) {
			if (buyPackage.type == GameResource.ResourceType.Coins) {
				NetClient.SendCommand("BuyCoinsWithMedals", buyPackage.amount);
			} else if (buyPackage.type == GameResource.ResourceType.Supplies) {
				NetClient.SendCommand("BuySteelWithMedals", buyPackage.amount);
			} else if (buyPackage.type == GameResource.ResourceType.AllianceMoney) {
				NetClient.SendCommand("BuyAllianceMoneyWithMedals", buyPackage.amount);
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Free space left in storage, clamped at 0 when the balance already exceeds capacity. For
	/// example, a capacity of 1000 with 1200 held gives 0, not -200. Medals and other types always
	/// give 0.
	/// </summary>
	public int HowMuchCanStillCollect(GameResource.ResourceType resource)
	{
		int howMuch = 0;
		
		if (resource == GameResource.ResourceType.Coins) {
			howMuch = GVar.Instance.playerBase.maxCoinsStorage - coins;
		} else if (resource == GameResource.ResourceType.Supplies) {
			howMuch = GVar.Instance.playerBase.maxSupplyStorage - supplies;
		} else if (resource == GameResource.ResourceType.AllianceMoney) {
			howMuch = GVar.Instance.playerBase.maxAllianceMoneyStorage - allianceMoney;
		}
		
		howMuch = Math.Max(0, howMuch);
		return howMuch;
	}
	
	
	/// <summary>
	/// Appends without trimming; the ForceClean methods enforce the limits separately.
	/// </summary>
	public void AddBattleLogEntry(BattleLogEntry entry)
	{
		battleLog.Add(entry);
	}
	
	/// <summary>
	/// Returns the first entry with this replay id in which the global user is not the attacker,
	/// that is, a defence entry. Returns null when the log is empty or nothing matches.
	/// </summary>
	public BattleLogEntry FindBattleLogEntryWithReplayId(int seekReplayId)
	{
		BattleLogEntry foundEntry = null;
		
		if (battleLog != null && battleLog.Count > 0) {
			for (int i = 0; i < battleLog.Count; i++) {
				if (battleLog[i].attackerId != GVar.Instance.user.userID && battleLog[i].replayId == seekReplayId) {
					foundEntry = battleLog[i];
					break;
				}
			}
		}
		
		return foundEntry;
	}
	
	/// <summary>
	/// The server command goes out first and unconditionally. The local entry is only updated when
	/// playerBase.replayId is non-zero, and then only the first non-attacker entry with that replay
	/// id is changed.
	/// </summary>
	public void setBattleLogEntryExpression(int expressionID)
	{
		NetClient.SendCommand ("SetBattleExpression", expressionID);
		if (battleLog != null && battleLog.Count > 0 && GVar.Instance.playerBase.replayId != 0) {
			for (int i = 0; i < battleLog.Count; i++) {
				if (battleLog[i].attackerId != GVar.Instance.user.userID && battleLog[i].replayId == GVar.Instance.playerBase.replayId) {
					battleLog[i].ExpressionID = expressionID;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Matches on attacker, non-war battles and the exact attack time in ticks, so an id from a
	/// different battle by the same attacker does not match.
	/// </summary>
	public BattleLogEntry FindNonWarBattleLogEntryWithUserId(long userId, long ticks)
	{
		BattleLogEntry foundEntry = null;
		
		if (battleLog != null && battleLog.Count > 0) {
			for (int i = 0; i < battleLog.Count; i++) {
				if (battleLog[i].attackerId == userId && battleLog[i].wasWarBattle == false && battleLog[i].attackTime.Ticks == ticks) {
					foundEntry = battleLog[i];
					break;
				}
			}
		}
		
		return foundEntry;
	}
	
	/// <summary>
	/// If you want to subtract, use negative amount
	/// </summary>
	public void GiveBattleRank(int amount)
	{
		// A negative amount subtracts, and the result is clamped at 0. For example, 30 plus -50
		// leaves 0.
		battleRank += amount;
		if (battleRank < 0) {
			battleRank = 0;
		}
	}
	
	/// <summary>
	/// Safe to call repeatedly. Each block below only runs when the list is shorter than its
	/// position, so a profile with two campaigns gets campaigns three to six appended and keeps its
	/// first two. Afterwards, configured level names and resource maxima from GVar are laid over
	/// the stored missions.
	/// </summary>
	public void GenerateCampaigns()
	{
		SinglePlayerCampaign newBucket;
		
		if (singlePlayerCampaigns.Count < 1) {
			newBucket = new SinglePlayerCampaign("tutorialCampaign");
			
			newBucket.AddMission("level1", 1000, 1000);
			newBucket.AddMission("level2", 2000, 2000);
			newBucket.AddMission("level3", 3000, 3000);
			newBucket.AddMission("level4", 4000, 4000);
			newBucket.AddMission("level5", 5000, 5000);
			newBucket.AddMission("level5", 6000, 6000);
			newBucket.AddMission("level5", 7000, 7000);
			newBucket.AddMission("level5", 8000, 8000);
			newBucket.AddMission("level5", 8000, 9000);
			newBucket.AddMission("level5", 9000, 9000);
			
			// Only a newly created first campaign gets its first mission unlocked here. Later
			// campaigns start locked until UnlockNextCampaign runs.
			newBucket.GetMission(0).unlocked = true;
			
			singlePlayerCampaigns.Add(newBucket);
		}
		
		if (singlePlayerCampaigns.Count < 2) {
			newBucket = new SinglePlayerCampaign("ttaCampaign2");
			
			newBucket.AddMission("level1", 1000, 1000);
			newBucket.AddMission("level2", 2000, 2000);
			newBucket.AddMission("level3", 3000, 3000);
			newBucket.AddMission("level4", 4000, 4000);
			newBucket.AddMission("level5", 5000, 5000);
			newBucket.AddMission("level6", 6000, 6000);
			newBucket.AddMission("level7", 7000, 7000);
			newBucket.AddMission("level8", 8000, 8000);
			newBucket.AddMission("level9", 8000, 9000);
			newBucket.AddMission("level10", 9000, 9000);

			singlePlayerCampaigns.Add(newBucket);
		}
		
		
		if (singlePlayerCampaigns.Count < 3) {
			newBucket = new SinglePlayerCampaign("ttaCampaign3");
			
			newBucket.AddMission("level1", 1000, 1000);
			newBucket.AddMission("level2", 2000, 2000);
			newBucket.AddMission("level3", 3000, 3000);
			newBucket.AddMission("level4", 4000, 4000);
			newBucket.AddMission("level5", 5000, 5000);
			newBucket.AddMission("level6", 6000, 6000);
			newBucket.AddMission("level7", 7000, 7000);
			newBucket.AddMission("level8", 8000, 8000);
			newBucket.AddMission("level9", 8000, 9000);
			newBucket.AddMission("level10", 9000, 9000);

			singlePlayerCampaigns.Add(newBucket);
		}
		
		if (singlePlayerCampaigns.Count < 4) {
			newBucket = new SinglePlayerCampaign("ttaCampaign4");
			
			newBucket.AddMission("level1", 1000, 1000);
			newBucket.AddMission("level2", 2000, 2000);
			newBucket.AddMission("level3", 3000, 3000);
			newBucket.AddMission("level4", 4000, 4000);
			newBucket.AddMission("level5", 5000, 5000);
			newBucket.AddMission("level6", 6000, 6000);
			newBucket.AddMission("level7", 7000, 7000);
			newBucket.AddMission("level8", 8000, 8000);
			newBucket.AddMission("level9", 8000, 9000);
			newBucket.AddMission("level10", 9000, 9000);

			singlePlayerCampaigns.Add(newBucket);
		}
		
		if (singlePlayerCampaigns.Count < 5) {
			newBucket = new SinglePlayerCampaign("ttacampaign5");
			
			newBucket.AddMission("level1", 1000, 1000);
			newBucket.AddMission("level2", 2000, 2000);
			newBucket.AddMission("level3", 3000, 3000);
			newBucket.AddMission("level4", 4000, 4000);
			newBucket.AddMission("level5", 5000, 5000);
			newBucket.AddMission("level6", 6000, 6000);
			newBucket.AddMission("level7", 7000, 7000);
			newBucket.AddMission("level8", 8000, 8000);
			newBucket.AddMission("level9", 8000, 9000);
			newBucket.AddMission("level10", 9000, 9000);

			singlePlayerCampaigns.Add(newBucket);
		}
		
		if (singlePlayerCampaigns.Count < 6) {
			newBucket = new SinglePlayerCampaign("ttaCampaign6");
			
			newBucket.AddMission("level1", 1000, 1000);
			newBucket.AddMission("level2", 2000, 2000);
			newBucket.AddMission("level3", 3000, 3000);
			newBucket.AddMission("level4", 4000, 4000);
			newBucket.AddMission("level5", 5000, 5000);
			newBucket.AddMission("level6", 6000, 6000);
			newBucket.AddMission("level7", 7000, 7000);
			newBucket.AddMission("level8", 8000, 8000);
			newBucket.AddMission("level9", 8000, 9000);
			newBucket.AddMission("level10", 9000, 9000);

			singlePlayerCampaigns.Add(newBucket);
		}
		
		
		// A first campaign saved with exactly five missions is topped up to ten, matching the
		// layout a new profile gets above.
		if (singlePlayerCampaigns[0].missions.Count == 5) {
			singlePlayerCampaigns[0].AddMission("level5", 6000, 6000);
			singlePlayerCampaigns[0].AddMission("level5", 7000, 7000);
			singlePlayerCampaigns[0].AddMission("level5", 8000, 8000);
			singlePlayerCampaigns[0].AddMission("level5", 8000, 9000);
			singlePlayerCampaigns[0].AddMission("level5", 9000, 9000);
		}
		
		// The second campaign's bucket name is always overwritten with "ttaCampaign2", whatever
		// name it was saved with.
		if (singlePlayerCampaigns.Count > 1) {
			singlePlayerCampaigns[1].bucketName = "ttaCampaign2";
		}
		
		// campaignCounter and level advance together, so the loop visits each stored campaign
		// once. It stops early when GVar has no properties for an index, and the later campaigns
		// then keep their stored values.
		for (int campaignCounter = 0, level = 0; level < singlePlayerCampaigns.Count; campaignCounter++) {
			GVar.CampaignProperties campaignProps = GVar.Instance.GetCampaignProperties(campaignCounter);
			
			if (campaignProps == null) {
				break;
			}
			
			int missionCounter = 0;
			
			foreach (SinglePlayerMission mission in singlePlayerCampaigns[campaignCounter].missions)
			{
				// Missions beyond the configured list keep their stored name and maxima. The two
				// maxima go through Int32.Parse, which throws if a configured value is not an
				// integer.
				if (campaignProps.missions.Length > missionCounter) {
					mission.levelName = campaignProps.missions[missionCounter].GetWithId("Level name");
					mission.maxCoins = Int32.Parse(campaignProps.missions[missionCounter].GetWithId("Max coins"));
					mission.maxSupplies = Int32.Parse(campaignProps.missions[missionCounter].GetWithId("Max supplies"));
				}
				
				missionCounter++;
			}
			
			level++;
		}
		
	}
	
	/// <summary>
	/// Returns the index of the first mission with this level name. The result is 0 both for a
	/// match on the first mission and when the campaign index is out of range or nothing matches.
	/// </summary>
	public int GetLevelIndex(int campaignIndex, String levelName)
	{
		if (campaignIndex < singlePlayerCampaigns.Count) {
			for (int missionCounter = 0; missionCounter < singlePlayerCampaigns[campaignIndex].missions.Count; missionCounter++) {
				if (singlePlayerCampaigns[campaignIndex].missions[missionCounter].levelName == levelName) {
					return missionCounter;
				}
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Unlocks only mission 0 of the following campaign. It does nothing when previousCampaign is
	/// the last one.
	/// </summary>
	public void UnlockNextCampaign(int previousCampaign)
	{
		if (singlePlayerCampaigns.Count > (previousCampaign + 1)) {
			singlePlayerCampaigns[previousCampaign + 1].missions[0].unlocked = true;
		}
	}
	
	/// <summary>
	/// Adds up the stars of every mission in every campaign.
	/// </summary>
	public int GetTotalBullets()
	{
		int counter = 0;
		
		for (int bucketCounter = 0; bucketCounter < singlePlayerCampaigns.Count; bucketCounter++) {
			SinglePlayerCampaign currentBucket = singlePlayerCampaigns[bucketCounter];
			
			for (int missionCounter = 0; missionCounter < currentBucket.missions.Count; missionCounter++) {
				counter += currentBucket.missions[missionCounter].stars;
			}
		}
		
		return counter;
	}
	
	/// <summary>
	/// Each mission counts for three, so six campaigns of ten missions give 180.
	/// </summary>
	public int GetMaxBullets()
	{
		int counter = 0;
		
		for (int bucketCounter = 0; bucketCounter < singlePlayerCampaigns.Count; bucketCounter++) {
			SinglePlayerCampaign currentBucket = singlePlayerCampaigns[bucketCounter];
			counter += currentBucket.missions.Count * 3;
		}
		
		return counter;
	}

	/// <summary>
	/// True as soon as any entry has not been checked in the message log; an empty log gives false.
	/// </summary>
	public bool DoesBattleLogContainUnreadMessageLogMessages()
	{
		for (int counter = 0; counter < battleLog.Count; counter++) {
			if (battleLog[counter].isCheckedInMessageLog == false) {
				return true;
			}
		}
		return false;
	}
	
	public bool DoesBattleLogContainUnreadBattleLogMessages()
	{
		for (int counter = 0; counter < battleLog.Count; counter++) {
			if (battleLog[counter].isCheckedInBattleLog == false) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Counts entries not yet checked in the battle log view.
	/// </summary>
	public int CountUnreadBattleLogMessages()
	{
		int counter = 0;
		for (int i = 0; i < battleLog.Count; i++) {
			if (battleLog[i].isCheckedInBattleLog == false) {
				counter++;
			}
		}
		
		return counter;
	}
	
	/// <summary>
	/// Keeps at most 10 entries in which this user attacked. For example, 13 such entries lead to
	/// three removals, each taking the earliest remaining attack entry, so defence entries are
	/// untouched.
	/// </summary>
	public void ForceCleanBattleLogAttackMessagesIfNeeded()
	{
		int maxMessages = 10;
		int counter = CountBattleLogAttackMessages();
		if (counter > maxMessages) {
			int messagesToRemove = counter - maxMessages;
			for (int i = messagesToRemove; i > 0; i--) {
				RemoveFirstAttackMessageIfPossible();
			}
		}
	}
	
	/// <summary>
	/// Same trimming as for attacks, applied to entries in which this user defended.
	/// </summary>
	public void ForceCleanBattleLogDefenceMessagesIfNeeded()
	{
		int maxMessages = 10;
		int counter = CountBattleLogDefenceMessages();
		if (counter > maxMessages) {
			int messagesToRemove = counter - maxMessages;
			for (int i = messagesToRemove; i > 0; i--) {
				RemoveFirstDefenceMessageIfPossible();
			}
		}
	}
	
	/// <summary>
	/// Attack and defence are decided only by comparing this.userID with the entry's attacker or
	/// defender id.
	/// </summary>
	private int CountBattleLogAttackMessages()
	{
		int counter = 0;
		for (int i = 0; i < battleLog.Count; i++) {
			if (battleLog[i].attackerId == this.userID) {
				counter++;
			}
		}
		
		return counter;
	}
	
	private int CountBattleLogDefenceMessages()
	{
		int counter = 0;
		for (int i = 0; i < battleLog.Count; i++) {
			if (battleLog[i].defenderId == this.userID) {
				counter++;
			}
		}
		
		return counter;
	}
	
	/// <summary>
	/// Removes the first attack entry in list order, which is the oldest one because entries are
	/// appended. Does nothing when there is none.
	/// </summary>
	private void RemoveFirstAttackMessageIfPossible()
	{
		int indexToRemove = -1;
		for (int i = 0; i < battleLog.Count; i++) {
			if (battleLog[i].attackerId == this.userID) {
				indexToRemove = i;
				break;
			}
		}
		
		if (indexToRemove > -1) {
			battleLog.RemoveAt(indexToRemove);
		}
	}
	
	private void RemoveFirstDefenceMessageIfPossible()
	{
		int indexToRemove = -1;
		for (int i = 0; i < battleLog.Count; i++) {
			if (battleLog[i].defenderId == this.userID) {
				indexToRemove = i;
				break;
			}
		}
		
		if (indexToRemove > -1) {
			battleLog.RemoveAt(indexToRemove);
		}
	}
	
	public void AddAlreadyBeatenWarOpponent(long userID)
	{
		alreadyBeatenWarOpponents.Add(userID);
	}

	/// <summary>
	/// Ranks the alliances by score, finds this alliance's place, and for places 1 to 3 splits the
	/// league's reward for that place by this player's share of the alliance score. The result is
	/// stored in the lastWar fields for ClaimWarRewards. Missing alliance data returns at once and
	/// leaves the stored rewards unchanged.
	/// </summary>
	public void CalculateMyWarRewards(GetWarInfo warEndedInfo)
	{
		if (warEndedInfo.allianceIds == null || warEndedInfo.allianceScores == null) {
			GVar.Instance.DebugText("No alliance id's or scores!");
			return;
		}
		
		GVar.WarAllianceWithScoreAndLastAttackTime[] warAllianceScores = GVar.Instance.GenerateWarAllianceWithScoreAndLastAttackTimeFromWarInfo(warEndedInfo);
		GVar.Instance.SortWarAllianceWithScoreAndLastAttackTime(ref warAllianceScores);
		
		// Starts at 5, which lies outside the rewarded places, so an alliance missing from the
		// scores gets nothing.
		int myAllianceRank = 5;
		int myAllianceScore = 0;
		
		for (int i = 0; i < warAllianceScores.Length; i++) {
			if (warAllianceScores[i].id == this.allianceId) {
				myAllianceRank = i + 1;
				myAllianceScore = warAllianceScores[i].score;
			}
		}
		
		GVar.Instance.DebugText("my alliance rank: "+myAllianceRank + " score: "+myAllianceScore);
		
		// Places 1 to 3 are rewarded; rank 4 and above skip the whole block.
		if (myAllianceRank < 4) {
			if (warEndedInfo.playerScores != null) {
				
				for (int i = 0; i < warEndedInfo.playerScores.Length; i++) {
					String seekStr = warEndedInfo.playerScores[i];
					
					// Each row is "userId,hqLevel,lastAttackTicks,score,username". Four comma cuts
					// are made, and everything after the fourth comma becomes the username, so
					// names containing commas survive. For example, "42,7,123,50,Bob" gives id 42
					// and score 50.
					int nextCommaIndex = seekStr.IndexOf(',');
					long searchUserId = long.Parse(seekStr.Substring(0, nextCommaIndex));
					seekStr = seekStr.Substring(nextCommaIndex + 1);
					
					nextCommaIndex = seekStr.IndexOf(',');
					int hqLevel = int.Parse(seekStr.Substring(0, nextCommaIndex));
					seekStr = seekStr.Substring(nextCommaIndex + 1);
					
					nextCommaIndex = seekStr.IndexOf(',');
					long lastAttackTimeTicks = long.Parse(seekStr.Substring(0, nextCommaIndex));
					seekStr = seekStr.Substring(nextCommaIndex + 1);
					
					nextCommaIndex = seekStr.IndexOf(',');
					int searchScore = int.Parse(seekStr.Substring(0, nextCommaIndex));
					seekStr = seekStr.Substring(nextCommaIndex + 1);
					String username = seekStr;
					
					if (searchUserId == userID) {
						GVar.Instance.DebugText("Found my score: "+searchScore);
						// A score of 0 leaves the previous lastWar values as they are.
						if (searchScore > 0) {
							float percentage = (float)searchScore / (float)myAllianceScore;
							WarLeagueRewards rewards = GVar.Instance.GetWarLeagueRewards(warEndedInfo.league);
							// Reward arrays are indexed by place minus one, so first place reads
							// index 0.
							int medals = rewards.allianceMedals[myAllianceRank - 1];
							int tokens = rewards.allianceTokens[myAllianceRank - 1];
							
							int acquiredMedals = GVar.Instance.CalculatePlayerShareFromAllianceReward(searchScore, myAllianceScore, medals);
							int acquiredTokens = GVar.Instance.CalculatePlayerShareFromAllianceReward(searchScore, myAllianceScore, tokens);
							
							GVar.Instance.DebugText("My percentage: " + percentage + "medals: "+acquiredMedals + "/" + medals +". Tokens: "+acquiredTokens+"/"+tokens);
							
							lastWarMedals = acquiredMedals;
							lastWarAllianceTokens = acquiredTokens;
							lastWarScore = searchScore;
						}
					}
				}
				
			} else {
				GVar.Instance.DebugText("No user scores found!");
			}
		}
	}
	
	/// <summary>
	/// Medals are granted in full. Tokens are capped by free alliance-money storage and the rest is
	/// dropped; for example, 300 tokens with 120 free space grants 120. Both pending values and the
	/// score are then cleared, along with the waiting flag.
	/// </summary>
	public void ClaimWarRewards()
	{
		int medals = lastWarMedals;
		if (lastWarMedals > 0) {
			GiveResource(new GameResource(lastWarMedals, GameResource.ResourceType.Medals));
			lastWarMedals = 0;
		}
		
		int tokens = 0;
		if (lastWarAllianceTokens > 0) {
			tokens = Math.Min(lastWarAllianceTokens, HowMuchCanStillCollect(GameResource.ResourceType.AllianceMoney));
			GiveResource(new GameResource(tokens, GameResource.ResourceType.AllianceMoney));
			lastWarAllianceTokens = 0;
		}
		
		Statistics.sendSuc(Statistics.MainID_GetRes,Statistics.SubID_ClaimWarRewards,"|" + GameResource.ResourceType.Medals.ToString() + "|" + medals + 
								"|" + GameResource.ResourceType.AllianceMoney.ToString() + "|"  + tokens);
		TDGAVirtualCurrency.OnReward(tokens,GameResource.ResourceType.Medals.ToString() + Statistics.SubID_ClaimWarRewards);
		
		lastWarScore = 0;
		waitingForWarClaim = false;
	}
	
	/// <summary>
	/// Indexes outside the cooldown array read as MinValue, that is, no cooldown.
	/// </summary>
	public DateTime GetBuyableShieldCooldownEndTime(int index)
	{
		if (index < buyableShieldCooldowns.Length) {
			return buyableShieldCooldowns[index];
		} else {
			return DateTime.MinValue;
		}
	}
	
	/// <summary>
	/// Fails when the index is out of range, the option is still cooling down, or medals are short;
	/// in those cases nothing changes. On success the shield is extended, medals are spent, the
	/// cooldown starts, and the server and GUI are told.
	/// </summary>
	public bool BuyShield(int index, DateTime actionTime)
	{
		if (index < buyableShieldCooldowns.Length) {
			if (buyableShieldCooldowns[index] > actionTime) {
				return false;
			}
			
			int price = GVar.Instance.GetBuyableShieldPrice(index);
			int durationDays = GVar.Instance.GetBuyableShieldDuration(index);
			int cooldownDays = GVar.Instance.GetBuyableShieldCoolDown(index);
			
			GameResource package = new GameResource(price, GameResource.ResourceType.Medals);
			if (!CanAfford(package)) {
				return false;
			}
			
			// Extends from the later of the current shield end and the action time. For example, a
			// shield ending in 2 hours plus a 1-day option ends in 26 hours, while an expired
			// shield ends 24 hours after the action time.
			if (shieldEndTime < actionTime) {
				shieldEndTime = actionTime;
			}
			
			shieldEndTime = shieldEndTime.Add(new TimeSpan(durationDays * 24, 0, 0));
			UseResource(package);
			
			// The cooldown runs from the purchase time, not from the shield end.
			buyableShieldCooldowns[index] = actionTime.Add(new TimeSpan(cooldownDays * 24, 0, 0));
			
			if (GVar.Instance.loadFromNet) {
				NetClient.SendCommand("BuyShield", index);
			}
			
			ControllerHelper.inGameGUIController.ShieldTimeUpdated();
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Merges the counts by building type. Every existing entry of the matching type is increased,
	/// and a new entry is added only when none matched.
	/// </summary>
	public void AddNewBuildingsAvailable(Dictionary<Base.BuildingType, byte> newBuildings)
	{
		foreach (KeyValuePair<Base.BuildingType, byte> entry in newBuildings) {
			bool entryUpdated = false;
			for (int i = 0; i < newBuildingsAvailable.Count; i++) {
				if (newBuildingsAvailable[i].buildingType == entry.Key) {
					newBuildingsAvailable[i].amountAvailable += entry.Value;
					entryUpdated = true;
				}
			}
			
			if (!entryUpdated) {
				newBuildingsAvailable.Add(new NewBuildingsAvailableEntry(entry.Key, entry.Value));
			}
		}
	}
	
	/// <summary>
	/// Adds up the pending counts across all building types.
	/// </summary>
	public int GetTotalNewBuildingsAvailable()
	{
		int counter = 0;
		for (int i = 0; i < newBuildingsAvailable.Count; i++) {
			counter += newBuildingsAvailable[i].amountAvailable;
		}
		
		return counter;
	}
	
	/// <summary>
	/// Counts every entry once per matching filter element, so a type listed twice in filterList is
	/// counted twice.
	/// </summary>
	public int GetTotalNewBuildingsAvailable(Base.BuildingType[] filterList)
	{
		int counter = 0;
			
		for (int i = 0; i < newBuildingsAvailable.Count; i++) {
			for (int j = 0; j < filterList.Length; j++) {
				if (newBuildingsAvailable[i].buildingType == filterList[j]) {
					counter += newBuildingsAvailable[i].amountAvailable;
				}
			}
		}
		
		return counter;
	}
	
	/// <summary>
	/// Returns the first matching entry's count, or 0 when the type is absent.
	/// </summary>
	public int GetNewBuildingsAvailableOfType(Base.BuildingType buildingType)
	{
		for (int i = 0; i < newBuildingsAvailable.Count; i++) {
			if (newBuildingsAvailable[i].buildingType == buildingType) {
				return newBuildingsAvailable[i].amountAvailable;
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Zeroes the count but keeps the entry, so later AddNewBuildingsAvailable calls add to it
	/// again.
	/// </summary>
	public void RemoveNewBuildingAmount(Base.BuildingType buildingType)
	{
		for (int i = 0; i < newBuildingsAvailable.Count; i++) {
			if (newBuildingsAvailable[i].buildingType == buildingType) {
				newBuildingsAvailable[i].amountAvailable = 0;
			}
		}
	}
	
	/// <summary>
	/// Granted once per profile, guarded by allianceJoinBonusGot. The amount is capped by free
	/// alliance-money storage, so a full store grants 0 yet still marks the bonus as received.
	/// </summary>
	public void ReceiveAllianceJoinBonus()
	{
		if (!allianceJoinBonusGot) {
			int amountAllowedToButger = Math.Min(GVar.Instance.joinAllianceRewardAllianceMoney, HowMuchCanStillCollect(GameResource.ResourceType.AllianceMoney));
			GiveResource(new GameResource(amountAllowedToButger, GameResource.ResourceType.AllianceMoney));
			allianceJoinBonusGot = true;
			
			Statistics.sendSuc(Statistics.MainID_GetRes,Statistics.SubID_ReceiveAllianceJoinBonus,"|" + GameResource.ResourceType.AllianceMoney.ToString() + "|"  + amountAllowedToButger);
			
			if (GVar.Instance.loadFromNet) {
				NetClient.SendCommand("ClaimAllianceJoinBonus", 0);
			}
			
			ControllerHelper.inGameGUIController.ShowAllianceJoinBonusNotification();
		}
	}
	
	/// <summary>
	/// The list acts as a set: an id is only added when not already present.
	/// </summary>
	public void AddIdForOneTimeBubbleList(int buildingId)
	{
		if (!oneTimeBubbleIds.Contains(buildingId)) {
			oneTimeBubbleIds.Add(buildingId);
		}
	}
	
	public bool DoesOneTimeBubbleListContain(int buildingId)
	{
		return (oneTimeBubbleIds.Contains(buildingId));
	}
	
	/// <summary>
	/// The server is notified even when the id was not in the list.
	/// </summary>
	public void RemoveIdFromOneTimeBubbleList(int buildingId)
	{
		oneTimeBubbleIds.Remove(buildingId);
		
		if (GVar.Instance.loadFromNet) {
			NetClient.SendCommand("RemoveIdFromOneTimeBubble", buildingId);
		}
	}
	
	/// <summary>
	/// Reports the war as ending five minutes before the stored end time. MinValue is passed
	/// through as meaning no war.
	/// </summary>
	public DateTime GetCurrentWarEndTime()
	{
		if (currentWarEndTime == DateTime.MinValue) {
			return DateTime.MinValue;
		} else {
			return currentWarEndTime.Subtract(new TimeSpan(0, 5, 0));
		}
	}
	
	/// <summary>
	/// Keeps only the read marks whose ticks are still in the given board list and drops the rest.
	/// </summary>
	public void RemoveOldBoardReadTimeStamps(List<long> boardMessageTimeStamps)
	{
		readBoardMessageTicks.RemoveAll(item => boardMessageTimeStamps.Contains(item) == false);
	}
	
	/// <summary>
	/// On only when an offer id above 0 is set, the start time plus the length in hours is still in
	/// the future, and the offer has not been used.
	/// </summary>
	public bool IsOneTimeOfferOn(DateTime currentTime)
	{
		return (currentSpecialOfferId > 0 && currentTime < currentSpecialOfferStartTime.AddHours(currentSpecialOfferLengthHours) && !alreadyUsedSpecialOffer);
	}
	
	public DateTime GetOneTimeOfferEndTime()
	{
		return currentSpecialOfferStartTime.AddHours(currentSpecialOfferLengthHours);
	}
	
	/// <summary>
	/// Shows at most one extra tip per call, and at most once a day. Profiles whose HQ is below
	/// level 3 are skipped; a missing HQ does not block. Only the own-base map mode picks a tip.
	/// </summary>
	public void CheckAdditionalIngameTipsAndShowIfNeeded()
	{
		if (GVar.Instance.playerBase.GetHQ() != null && GVar.Instance.playerBase.GetHQ().level < 3) {
			return;
		}
		
		// Daily throttle measured from the last time this check got past the HQ test, not from the
		// last tip actually shown.
		if (GVar.Instance.timestamp < lastIngameTipShowTime.AddDays(1)) {
			return;
		}
		
		if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.OwnBase) {
			// The else-if chain stops at the first unshown tip. While the troop-upgrade tip is
			// unshown, the later tips are not reached even when its barracks-level test fails.
			if (!alreadyShownInGameTips.Contains(AdditionalInGameTip.NotInAlliance) && GVar.Instance.user.allianceId <= 0) {
				ShowTip(AdditionalInGameTip.NotInAlliance);
			}
			else if (!alreadyShownInGameTips.Contains(AdditionalInGameTip.UpgradeTroops)) {
				if (GVar.Instance.playerBase.GetBarracks() != null && GVar.Instance.playerBase.GetBarracks().level > 1) {
					ShowTip(AdditionalInGameTip.UpgradeTroops);
				}
			}
			else if (!alreadyShownInGameTips.Contains(AdditionalInGameTip.AttackEnemy) && !GVar.Instance.user.singlePlayerCampaigns[0].missions[4].unlocked) {
				ShowTip(AdditionalInGameTip.AttackEnemy);
			}
			else if (!alreadyShownInGameTips.Contains(AdditionalInGameTip.DevelopCards) && GVar.Instance.playerBase.GetTechnologyCenter() != null) {
				ShowTip(AdditionalInGameTip.DevelopCards);
			}
			else if (!alreadyShownInGameTips.Contains(AdditionalInGameTip.RearmMines) && GVar.Instance.playerBase.GetAllMinesRearmingPrice().amount > 0) {
				ShowTip(AdditionalInGameTip.RearmMines);
			}
			else if (!alreadyShownInGameTips.Contains(AdditionalInGameTip.AttackPlayer) && GVar.Instance.user.shieldEndTime < GVar.Instance.timestamp) {
				ShowTip(AdditionalInGameTip.AttackPlayer);
			}
			else if (!alreadyShownInGameTips.Contains(AdditionalInGameTip.WarAttack) && GVar.Instance.user.allianceWarId > 0) {
				ShowTip(AdditionalInGameTip.WarAttack);
			}
		} else if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq) {
			
		}
		
		// Set after every check that passes the early returns, including checks in other map modes
		// and checks where no tip qualified, so the next check waits a day in all these cases.
		lastIngameTipShowTime = GVar.Instance.timestamp;
	}
	
	/// <summary>
	/// The tip is recorded as shown locally, whatever the display outcome, so it is never offered
	/// again.
	/// </summary>
	public void ShowTip(AdditionalInGameTip tip)
	{
		ControllerHelper.inGameGUIController.tutorialSubMenu.ShowAdditionalIngameTip(tip, false, 1.5f);
		alreadyShownInGameTips.Add(tip);
		if (GVar.Instance.loadFromNet) {
			NetClient.SendCommand("InGameTipShowed", (int)tip);
		}
	}
	
	/// <summary>
	/// Layouts not yet viewed, clamped at 0. A count of 0 means unknown and so gives no badge.
	/// </summary>
	public int CountLayoutBadgeNumber()
	{
		int counter = Math.Max(0, newEditorLayoutsCount - viewedLayouts.Count);
		return counter;
	}
	
	/// <summary>
	/// Adds unseen layouts to unseen terrains. In release mode the hidden terrains are left out;
	/// for example, 6 terrain values, 1 hidden and 1 viewed give 4.
	/// </summary>
	public int CountEditorBadgeNumber()
	{
		int counterLayouts = Math.Max(0, newEditorLayoutsCount - viewedLayouts.Count);
		int counterTerrains = Math.Max(0, Enum.GetNames(typeof(TerrainType)).Length - viewedTerrains.Count);
		if (BuildHelper.isReleaseMode && BuildHelper.doNotShowTheseTerrainWithRelease.Length > 0) {
			counterTerrains = Math.Max(0, Enum.GetNames(typeof(TerrainType)).Length - BuildHelper.doNotShowTheseTerrainWithRelease.Length - viewedTerrains.Count);
		}
		return counterLayouts + counterTerrains;
	}
	
	/// <summary>
	/// Grants the configured medals once and returns true. Later calls return false and give
	/// nothing.
	/// </summary>
	public bool TryToClaimFacebookLikeBonus()
	{
		if (facebookLikeBonusClaimed == false) {
			GiveResource(new GameResource(GVar.Instance.likeUsInFacebookRewardMedals, GameResource.ResourceType.Medals));
			facebookLikeBonusClaimed = true;
			if (GVar.Instance.loadFromNet) {
				NetClient.SendCommand("ClaimFacebookLikeBonus", 0);
			}
			
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// Adds to the first non-null entry of that type, or appends a new entry. With addToAchievement
	/// set, the achievement counter goes up by one per call, whatever the amount.
	/// </summary>
	public void AddBlueprint(BlueprintType type, int amount, bool addToAchievement)
	{
		#region achievement
		if (addToAchievement) {
			GVar.Instance.achievementAgent.AddOneToAchievement(AchievementType.BlueprintHoarder);
		}
		#endregion
		for (int i = 0; i < blueprints.Count; i++) {
			if (blueprints[i] != null && blueprints[i].blueprintType == type) {
				GVar.Instance.DebugText("Add to existing blueprints");
				blueprints[i].amount += amount;
				return;
			}
		}
		
		
		blueprints.Add(new BlueprintItem(type, amount));
	}
	
	/// <summary>
	/// All or nothing on the first entry of the type: an entry with too few blueprints is left as
	/// it is and false is returned.
	/// </summary>
	public bool UseBlueprint(BlueprintType type, int amount)
	{
		for (int i = 0; i < blueprints.Count; i++) {
			if (blueprints[i] != null && blueprints[i].blueprintType == type) {
				if (blueprints[i].amount >= amount) {
					blueprints[i].amount -= amount;
					return true;
				} else {
					GVar.Instance.DebugText("Cannot afford!!");
					return false;
				}
			}
		}
		
		GVar.Instance.DebugText("Couldn't find blueprint of type " + type);
		return false;
	}
	
	/// <summary>
	/// Uses the same first-match lookup as UseBlueprint, so the two always agree.
	/// </summary>
	public bool CanAffordBlueprint(BlueprintType type, int amount)
	{
		for (int i = 0; i < blueprints.Count; i++) {
			if (blueprints[i] != null && blueprints[i].blueprintType == type) {
				if (blueprints[i].amount >= amount) {
					return true;
				} else {
					return false;
				}
			}
		}
		
		return false;
	}
	
	public int GetAmountOfBlueprints(BlueprintType type)
	{
		for (int i = 0; i < blueprints.Count; i++) {
			if (blueprints[i] != null && blueprints[i].blueprintType == type) {
				return blueprints[i].amount;
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Gold itself cannot be converted. Each call converts at most one batch per matching entry;
	/// for example, with 10 needed, 25 blueprints become 1 Gold and 15 remain. The Gold entry is
	/// added before the spend.
	/// </summary>
	public void ConvertBlueprintsToGold(BlueprintType type)
	{
		if (type == BlueprintType.Gold) {
			return;
		}
		
		for (int i = 0; i < blueprints.Count; i++) {
			if (blueprints[i] != null && blueprints[i].blueprintType == type && blueprints[i].amount >= GVar.Instance.blueprintsNeededForConvertingToGold) {
				AddBlueprint(BlueprintType.Gold, 1, false);
				UseBlueprint(type, GVar.Instance.blueprintsNeededForConvertingToGold);
				
				if (GVar.Instance.loadFromNet) {
					NetClient.SendCommand("ConvertBlueprintsToGold", (int)type);
				}
			}
		}
	}
	
	/// <summary>
	/// Uses the current timestamp and discards the success flag.
	/// </summary>
	public void ActivateBlueprintBoost(BlueprintBonusType bonusType)
	{
		ActivateBlueprintBoost(bonusType, GVar.Instance.timestamp);
	}
	
	/// <summary>
	/// The active check uses the current timestamp, while the cooldown test and the new boost use
	/// startTime. A false return leaves the blueprints untouched. On success the boost's price is
	/// paid in blueprints, and an existing boost entry is overwritten with the new timing and its
	/// own level's bonus.
	/// </summary>
	public bool ActivateBlueprintBoost(BlueprintBonusType boostType, DateTime startTime)
	{
		if (IsBlueprintBoostActive(boostType, GVar.Instance.timestamp)) {
			GVar.Instance.DebugText("This boost is already active, abort!");
			return false;
		}
		
		if (boostType == BlueprintBonusType.DoubleBattleRank && startTime < nextPossibleBRBoostTime) {
			GVar.Instance.DebugText("Cannot enable 2x BR boost since cooldown hasn't yet weared off!");
			return false;
		}
		
		BlueprintProperties props = GVar.Instance.blueprintBonusProperties[boostType];
		ResearchCenter rc = GVar.Instance.playerBase.GetResearchCenter();
		if (rc == null) {
			GVar.Instance.DebugText("Cannot find research center, abort!");
			return false;
		}
		
		int rcLevel = rc.level;
		
		// GetBlueprintBoostData creates a placeholder entry when none exists, so this level check
		// usually runs even on a first activation.
		BlueprintBoost possibleExistingBoost = GetBlueprintBoostData(boostType);
		if (possibleExistingBoost != null && props.GetResearchCenterLevelRequirement(possibleExistingBoost.currentLevel) > rcLevel) {
			GVar.Instance.DebugText("Research center level not high enough");
			return false;
		}
		
		if (props != null) {
			int price = props.GetPrice();
			BlueprintType costType = props.GetCostType();
			if (CanAffordBlueprint(costType, price)) {
				UseBlueprint(costType, price);
				
				BlueprintBoost existingBoost = blueprintBoosts.Find(item => item.bonusType == boostType);
				int length = props.GetDurationInHours();
				
				// The bonus value comes from the boost's stored upgrade level; a boost with no
				// entry counts as level 1.
				byte bonusLevel = 1;
				if (existingBoost != null) {
					bonusLevel = existingBoost.currentLevel;
				}
				
				int bonus = props.GetIncreaseValue(bonusLevel);
				if (existingBoost != null) {
					existingBoost.startTime = startTime;
					existingBoost.lengthHours = length;
					existingBoost.bonusFactor = bonus;
				} else {
					BlueprintBoost newBoost = new BlueprintBoost(boostType, costType, startTime, length, bonus);
					blueprintBoosts.Add(newBoost);
				}
				
				// Only the battle-rank boost starts a cooldown, counted from the boost start.
				if (boostType == BlueprintBonusType.DoubleBattleRank) {
					nextPossibleBRBoostTime = startTime.AddHours(GVar.Instance.cooldownBRBoostInHours);
				}
				
				if (GVar.Instance.loadFromNet) {
					NetClient.SendCommand("ActivateBlueprintBoost", startTime, ((int) boostType));
				}
				
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Only the first entry for the type is looked at. It is active while start plus length is
	/// later than checkTime.
	/// </summary>
	public bool IsBlueprintBoostActive(BlueprintBonusType boostType, DateTime checkTime)
	{
		for (int i = 0; i < blueprintBoosts.Count; i++) {
			if (blueprintBoosts[i].bonusType == boostType) {
				if (blueprintBoosts[i].startTime.AddHours(blueprintBoosts[i].lengthHours) > checkTime) {
					return true;
				} else {
					return false;
				}
			}
		}
		
		return false;
	}
	
	public DateTime GetBlueprintBoostEndTime(BlueprintBonusType boostType)
	{
		for (int i = 0; i < blueprintBoosts.Count; i++) {
			if (blueprintBoosts[i].bonusType == boostType) {
				return blueprintBoosts[i].startTime.AddHours(blueprintBoosts[i].lengthHours);
			}
		}
		
		return DateTime.MinValue;
	}
	
	/// <summary>
	/// True when any boost of any type is still running at the current timestamp.
	/// </summary>
	public bool IsAnyBlueprintBoostActive()
	{
		for (int i = 0; i < blueprintBoosts.Count; i++) {
			if (blueprintBoosts[i].startTime.AddHours(blueprintBoosts[i].lengthHours) > GVar.Instance.timestamp) {
				return true;
			}
		}
		
		return false;
	}
	
	public bool IsAnyBlueprintBoostOfBlueprintColorActive(BlueprintType color)
	{
		for (int i = 0; i < blueprintBoosts.Count; i++) {
			if (blueprintBoosts[i].startTime.AddHours(blueprintBoosts[i].lengthHours) > GVar.Instance.timestamp && blueprintBoosts[i].costType == color) {
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Side effect: a missing boost is created with start time MinValue, so it is never active, and
	/// stored. Later activation and upgrade code can then read its level.
	/// </summary>
	public BlueprintBoost GetBlueprintBoostData(BlueprintBonusType boostType)
	{
		for (int i = 0; i < blueprintBoosts.Count; i++) {
			if (blueprintBoosts[i].bonusType == boostType) {
				return blueprintBoosts[i];
			}
		}
		
		BlueprintProperties props = GVar.Instance.blueprintBonusProperties[boostType];
			
		// Parameters are irrelevant, they're changed in upgrading. Boost is needed for calculateTimeForBlueprintBoostInHours -function.
		if (props != null) {
			BlueprintBoost newBoost = new BlueprintBoost(boostType, props.GetCostType(), DateTime.MinValue, props.GetDurationInHours(), props.GetIncreaseValue(1));
			blueprintBoosts.Add(newBoost);
			return newBoost;
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// Refuses once the stored level reaches the maximum. Otherwise it charges the cost of the next
	/// level, raises the stored level by one and refreshes the bonus. When the player cannot pay,
	/// the failure result depends on the missing resource type.
	/// </summary>
	public ActionResult UpgradeBlueprintBoost(BlueprintBonusType boostType)
	{
		BlueprintProperties props = GVar.Instance.blueprintBonusProperties[boostType];
		BlueprintBoost existingBoost = GetBlueprintBoostData(boostType);
		
		if (props != null) {
			byte currentLevel = 1;
			if (existingBoost != null) {
				currentLevel = existingBoost.currentLevel;
			}
			
			// The next level is only used to price the upgrade; the stored level is raised
			// separately after payment.
			byte nextLevel = currentLevel;
			nextLevel++;
				
			byte maxLevel = props.GetMaxLevel();
			if (currentLevel >= maxLevel) {
				return ActionResult.AlreadyAtMaxLevel;
			} else {
				GameResource upgradeCost = props.GetUpgradeCost(nextLevel);
				if (CanAfford(upgradeCost)) {
					UseResource(upgradeCost);
					Statistics.sendSuc(Statistics.MainID_UseRes,Statistics.SubID_UpgradeBlueprintBoost, boostType.ToString() + currentLevel + "|" + upgradeCost.type.ToString() + "|" + upgradeCost.amount);
					TDGAItem.OnUse(upgradeCost.type.ToString()+"-" + Statistics.SubID_UpgradeBlueprintBoost, upgradeCost.amount);
					
					
					if (existingBoost != null) {
						existingBoost.currentLevel++;
						existingBoost.bonusFactor = props.GetIncreaseValue(existingBoost.currentLevel);
					} else {
						// Parameters are irrelevant, they're changed soon. Boost is needed due to the previous part (to get correct)
						BlueprintBoost newBoost = new BlueprintBoost(boostType, props.GetCostType(), DateTime.MinValue, props.GetDurationInHours(), props.GetIncreaseValue(2));
						newBoost.currentLevel++;
						newBoost.bonusFactor = props.GetIncreaseValue(newBoost.currentLevel);
						blueprintBoosts.Add(newBoost);
					}
					
					if (GVar.Instance.loadFromNet) {
						NetClient.SendCommand("UpgradeBlueprintBoost", ((int)boostType));
					}
					
					return ActionResult.Ok;
				} else {
					ActionResult result = EnumHelper.GetActionResultFromResourceType(upgradeCost.type);
					return result;
				}
			}
		} else {
			return ActionResult.ErrorBoostNotFound;
		}
	}
	
	/// <summary>
	/// Succeeds only while missions run or have ended but are still claimable, and only when every
	/// task is claimed; an empty task list passes that check. It then grants one reward blueprint,
	/// starts the cooldown from claimTime, and sends two server commands in order.
	/// </summary>
	public bool TryToClaimAllDailyMissionsReward(DateTime claimTime)
	{
		if (currentDailyMissionTasks != null) {
			if (currentDailyMissionState == DailyMissionsState.MissionsStarted || currentDailyMissionState == DailyMissionsState.MissionsTimeEndedButClaimable) {
				for (int i = 0; i < currentDailyMissionTasks.Count; i++) {
					if (!currentDailyMissionTasks[i].IsTaskClaimed()) {
						return false;
					}
				}
				
				AddBlueprint(allDailyMissionsCompletedBlueprintReward, 1, true);
				
				currentDailyMissionState = DailyMissionsState.CooldownOn;
				dailyMissionsCurrentStateEndTime = claimTime.AddHours(GVar.Instance.dailyMissionsCooldownHours);
				
				if (GVar.Instance.loadFromNet) {
					NetClient.SendCommand("ClaimAllDailyMissionsReward", 0);
				}
				
				if (GVar.Instance.loadFromNet) {
					NetClient.SendCommand("StartDailyMissionsCooldown", 0);
				}
				
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Runs only once the mission window has passed. When nothing is left to claim, the state moves
	/// to cooldown. When a completed task is unclaimed, or exactly three tasks are claimed, it
	/// moves to the claimable state instead.
	/// </summary>
	public void CheckIfDailyMissionsTimeHasEndedAndSetNewMode(DateTime currentTime)
	{
		if (currentDailyMissionState == DailyMissionsState.MissionsStarted) {
			if (currentTime > dailyMissionsCurrentStateEndTime) {
				bool needClaim = true;
				int amountOfTasksClaimed = 0;
				for (int i = 0; i < currentDailyMissionTasks.Count; i++) {
					if (currentDailyMissionTasks[i].IsTaskCompleted() && !currentDailyMissionTasks[i].isClaimed) {
						needClaim = false;
					}
					
					if (currentDailyMissionTasks[i].isClaimed) {
						amountOfTasksClaimed++;
					}
				}
				
				if (amountOfTasksClaimed == 3) {
					needClaim = false;
				}
				
				if (needClaim) {
					// Daily mission time may end and we may first refresh the page.
					// Because of this, make a time difference check that gives additional cooldown time if needed.
					
					TimeSpan difference = currentTime - dailyMissionsCurrentStateEndTime;
					// The cooldown is backdated by how late this check ran, so it ends at the old
					// end time plus the cooldown length. For example, a window ending at 10:00,
					// checked at 10:30 with a 4-hour cooldown, gives a cooldown ending at 14:00.
					currentDailyMissionState = DailyMissionsState.CooldownOn;
					dailyMissionsCurrentStateEndTime = currentTime.AddHours(GVar.Instance.dailyMissionsCooldownHours);
					dailyMissionsCurrentStateEndTime -= difference.Duration();
					
					if (GVar.Instance.loadFromNet) {
						NetClient.SendCommand("StartDailyMissionsCooldownWithTimeCheck", 0);
					}
				} else {
					currentDailyMissionState = DailyMissionsState.MissionsTimeEndedButClaimable;
					
					if (GVar.Instance.loadFromNet) {
						NetClient.SendCommand("DailyMissionsEndedButClaimable", 0);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Leaves the claimable state as soon as no completed task is unclaimed. The cooldown then
	/// counts from currentTime with no backdating.
	/// </summary>
	public void CheckIfWeShouldEndClaimableState(DateTime currentTime)
	{
		if (currentDailyMissionState == DailyMissionsState.MissionsTimeEndedButClaimable) {
			bool needClaim = true;
			for (int i = 0; i < currentDailyMissionTasks.Count; i++) {
				if (currentDailyMissionTasks[i].IsTaskCompleted() && !currentDailyMissionTasks[i].isClaimed) {
					needClaim = false;
				}
			}
			
			if (needClaim) {
				currentDailyMissionState = DailyMissionsState.CooldownOn;
				dailyMissionsCurrentStateEndTime = currentTime.AddHours(GVar.Instance.dailyMissionsCooldownHours);
				
				if (GVar.Instance.loadFromNet) {
					NetClient.SendCommand("StartDailyMissionsCooldown", 0);
				}
			}
		}
	}
	
	public void SetNewDailyMissionsStarted()
	{
		SetNewDailyMissionsStarted(GVar.Instance.timestamp);
	}
	
	/// <summary>
	/// Opens a new mission window from actionTime; the task list itself is not touched.
	/// </summary>
	public void SetNewDailyMissionsStarted(DateTime actionTime)
	{
		currentDailyMissionState = DailyMissionsState.MissionsStarted;
		dailyMissionsCurrentStateEndTime = actionTime.AddHours(GVar.Instance.dailyMissionsLengthHours);
		
		if (GVar.Instance.loadFromNet) {
			NetClient.SendCommand("NewDailyMissionsSeen", 0);
		}
	}
	//月卡赠送
	public void SendReward()
	{
		// The server is told only when a reward was actually granted locally.
		if (getVipReward() && GVar.Instance.loadFromNet) 
		{
				NetClient.SendCommand("MonthCardReward", 0);
		} 	
	}
	/// <summary>
	/// 购买vip
	/// </summary>
	public void BuyVip()
	{
		// An active card is extended by another MonthCardRewardTotalDay days from its original
		// start. A lapsed or never-bought card restarts today with that many days.
		IAPAgent.shouldWeUpdateVip = true;
				if (avalableVip()) 
				{
					dayMonthCardCount=dayMonthCardCount+MonthCardRewardTotalDay;
				} 
				else 
				{
					timeMonthCardStart=GVar.Instance.timestamp;       
					dayMonthCardCount=MonthCardRewardTotalDay;
				}
	}
	/// <summary>
	/// 判断月卡是否可用
	/// </summary>
	public bool avalableVip()
	{
		// Valid when now is not before the start and today's date is before the start date plus
		// the day count. For example, a 30-day card started on day D is valid through day D+29.
		if(GVar.Instance.timestamp.CompareTo(timeMonthCardStart)>=0)
		 {
				System.DateTime time=GVar.Instance.timestamp.Date;
				if(time.CompareTo(timeMonthCardStart.Date.AddDays(dayMonthCardCount))<0)
				{
					return true;
				}
		}
			   return false;
	}
	/// <summary>
	/// 获取月卡奖励
	/// </summary>
	public bool getVipReward()
	{
		// Grants the fixed item set at most once per calendar day while the card is valid, and
		// stamps the claim time first.
		if(!avalableVip())
			{
				return false;
			}
		if(avalableReward())
		{
		  timeMonthCardRecent=GVar.Instance.timestamp;
		    addBagItem(BagManager.BagItemType.Res_Coins_2k,1);
			addBagItem(BagManager.BagItemType.Res_Supplies_2k,1);
			addBagItem(BagManager.BagItemType.BuildSpeed_5m,12);
			addBagItem(BagManager.BagItemType.CoinsSpeed_1h_2,1);
		    addBagItem(BagManager.BagItemType.SupplieSpeed_1h_2,1);
			
			return true;
		}
		return false;
	}
	/// <summary>
	/// 是否可以领取奖励,一天只能领取一次
	/// </summary>
	public bool avalableReward()
	{
		if(!avalableVip())
			{
				return false;
			}
    	// The last claim is reduced to its date, so a new claim opens at midnight. For example, a
    	// claim at 23:00 and another at 01:00 the next day are 26 hours apart from that date,
    	// which counts as one full day.
    	if(GVar.Instance.timestamp.Subtract( timeMonthCardRecent.Date).Days>=1 || timeMonthCardRecent==System.DateTime.MinValue)
			{
				return true;
			}
			return false;
	}
	/// <summary>
	/// 获取个月卡大概还剩余多少天，甫窗体用
	/// </summary>

	public int getDayCountMonthCardLast()
	{

		if(!avalableVip())
			{
				return 0;
			}		
			// Days from today to the card's end date, rounded up. One more is subtracted when
			// today's reward is already claimed; for example, 10 days left with today claimed
			// gives 9.
			System.TimeSpan timecha=timeMonthCardStart.Date.AddDays(Convert.ToDouble(dayMonthCardCount)).Subtract(GVar.Instance.timestamp.Date);
			int dayCount=(int)Math.Ceiling(timecha.TotalDays);
			if(avalableReward())
			{
				return dayCount;
			}
			return dayCount-1;
	}
	public void SendMedalReward()
	{
		// Same pattern as SendReward for the medal card.
		if (getMedalReward() && GVar.Instance.loadFromNet) 
		{
				NetClient.SendCommand("MonthCardRewardMedal", 0);
		} 	
	}
	public void BuyMedalVip()
	{
		// Every purchase adds one bag item first, then extends or restarts the medal card, using
		// the same rules as BuyVip.
		IAPAgent.shouldWeUpdateVip = true;
				//赠送东西//
					addBagItem(BagManager.BagItemType.Unit_MissileTank,1);
					if (avalableVipMedal()) 
					{
						dayMonthMedalCardCount=dayMonthMedalCardCount+MonthMedalCardRewardTotalDay;
					} 
					else 
					{
						MedalMonthCardStart=GVar.Instance.timestamp;       
						dayMonthMedalCardCount=MonthMedalCardRewardTotalDay;
					}
	}
	/// <summary>
	/// 判断月卡是否可用
	/// </summary>
	public bool avalableVipMedal()
	{
		// Validity test identical in form to avalableVip, applied to the medal-card fields.
		if(GVar.Instance.timestamp.CompareTo(MedalMonthCardStart)>=0)
		 {
				System.DateTime time=GVar.Instance.timestamp.Date;
				if(time.CompareTo(MedalMonthCardStart.Date.AddDays(dayMonthMedalCardCount))<0)
				{
					return true;
				}
		}
			   return false;

	}
	/// <summary>
	/// 获取月卡奖励
	/// </summary>
	public bool getMedalReward()
	{
		if(!avalableVipMedal())
			{
				return false;
			}
		if(avalableRewardMedal())
		{
		  MedalMonthCardRecent=GVar.Instance.timestamp;
				// The daily medal card pays MonthCardRewardOneDay medals through GiveResource.
				GiveResource(new GameResource(MonthCardRewardOneDay, GameResource.ResourceType.Medals));
				return true;
		}
		return false;
	}
	/// <summary>
	/// 是否可以领取奖励,一天只能领取一次
	/// </summary>
	public bool avalableRewardMedal()
	{
		if(!avalableVipMedal())
			{
				return false;
			}
    	// Resets at midnight, the same way as avalableReward.
    	if(GVar.Instance.timestamp.Subtract(MedalMonthCardRecent.Date).Days>=1 || MedalMonthCardRecent==System.DateTime.MinValue)
			{
				return true;
			}
			return false;
	}
	/// <summary>
	/// 获取个月卡大概还剩余多少天，甫窗体用
	/// </summary>

	public int getDayCountMonthMedalCardLast()
	{

		if(!avalableVipMedal())
			{
				return 0;
			}		
			// Remaining-day count for the medal card, computed like getDayCountMonthCardLast.
			System.TimeSpan timecha=MedalMonthCardStart.Date.AddDays(Convert.ToDouble(dayMonthMedalCardCount)).Subtract(GVar.Instance.timestamp.Date);
			int dayCount=(int)Math.Ceiling(timecha.TotalDays);
			if(avalableRewardMedal())
			{
				return dayCount;
			}
			return dayCount-1;
	}
	/// <summary>
	/// 使用兑换码/amount={medal|10}
	/// </summary>
	public bool pauchaseRedeem(string redeem)
	{
		// Parses entries separated by '#'. Each entry splits on '|' into one part (a message code
		// 0 to 2), or into a type and amount, or into "BagItem", item type number and count; for
		// example, "Medals|10#BagItem|5|2". Grants are applied entry by entry, so an invalid later
		// entry returns false with the earlier grants already made.
		PaySDK.redoomText=string.Empty;
		string[] infos= redeem.Split('#');                                                        
		foreach (string info in infos)
		{
			string[] itemInfo= info.Split('|');
			// Entries with more than three parts, or an unknown type name, set the fail flag and
			// stop the parse.
			if(itemInfo.Length!=2&&itemInfo.Length!=3&&itemInfo.Length!=1)
			{
				GVar.Instance.NeedShowRedeemFail=true;
				return false;  
			}
			if(itemInfo.Length==1)
			{
				// Only codes 0 to 2 add text; other numbers are accepted silently. Convert.ToInt32
				// throws for non-numeric input.
				int situation= Convert.ToInt32(itemInfo[0]);
				switch(situation)
				{
				case 0:
					PaySDK.redoomText=PaySDK.redoomText+TextManager.GetText("GIFT_LEVEL_A")+"\n";
					break;
				case 1:
					PaySDK.redoomText=PaySDK.redoomText+TextManager.GetText("GIFT_LEVEL_B")+"\n";
					break;
				case 2:
					PaySDK.redoomText=PaySDK.redoomText+TextManager.GetText("GIFT_LEVEL_C")+"\n";
					break;
				}
			}
			else
			{
				// Only Medals and BagItem entries add a line to the result text; the other types
				// grant without text.
				string strType=itemInfo[0];
				BagManager.BagItemType BagType;
				switch (strType) 
				{
				case "Medals":
					PaySDK.redoomText =  PaySDK.redoomText +TextManager.GetText("SHOP_ITEM_NAME_MEDALS") + " X " + itemInfo[1] + "\n";
					this.commondGiveMedals(Convert.ToInt32(itemInfo[1]));
					break;
				case "Coins":
					commondGiveCoins(Convert.ToInt32(itemInfo[1]));
					break;
				case "Supplies":
					commondGiveSupplies(Convert.ToInt32(itemInfo[1]));
					break;
				case "AllianceMoney":
					commondGiveAllianceMoney(Convert.ToInt32(itemInfo[1]));
					break;
				case "vip":
					commondGiveOthers(0);
					break;
				case "BuildSpeedUp":
					commondGiveOthers(1);
					break;
				case "GoldSpeedUp":
					commondGiveOthers(2);
					break;
				case "SteelSpeedUp":
					commondGiveOthers(3);
					break;
				case "vipMedal":
					commondGiveOthers(4);
					break;
				case "BagItem":
					// An exception inside a BagItem entry is caught and the parse moves on to the
					// next entry.
					try
					{
						BagType=(BagManager.BagItemType)Convert.ToInt32(itemInfo[1]);
						addBagItem( BagType,Convert.ToInt32(itemInfo[2]));
						PaySDK.redoomText+= BagSubMenu.GetItemName(BagManager.GetItemInfoByType(BagType));
						PaySDK.redoomText =  PaySDK.redoomText +  " X " + itemInfo[2] + "\n";
					}
					catch(Exception)
					{

					}
					
					break;
				default:
					GVar.Instance.NeedShowRedeemFail=true;
					return false;  
				}
			}
		}
		// Reached only when every entry parsed, and then the success flag is set.
		PaySDK.redoomText+=TextManager.GetText("GIFT_END");
		GVar.Instance.NeedShowRedeemSucs=true;
		return true;
	}
	
	/// <summary>
	/// These grant helpers notify the server before granting locally, and they do so only when
	/// loading from the net.
	/// </summary>
	public void commondGiveMedals(int amount)
	{
		
		if(GVar.Instance.loadFromNet)
		{
			NetClient.SendCommand("commondGiveMedals",amount);	
		}
		GiveResource(new GameResource(amount, GameResource.ResourceType.Medals));
	}
	public void commondGiveCoins(int amount)
	{
		
		if(GVar.Instance.loadFromNet)
		{
			NetClient.SendCommand("commondGiveCoins",amount);	
		}
		GiveResource(new GameResource(amount, GameResource.ResourceType.Coins));
		
	}
	public void commondGiveSupplies(int amount)
	{
		
		if(GVar.Instance.loadFromNet)
		{
			NetClient.SendCommand("commondGiveSupplies",amount);	
		}
		GiveResource(new GameResource(amount, GameResource.ResourceType.Supplies));
		
	}
	public void commondGiveAllianceMoney(int amount)
	{
		
		if(GVar.Instance.loadFromNet)
		{
			NetClient.SendCommand("commondGiveAllianceMoney",amount);	
		}
		GiveResource(new GameResource(amount, GameResource.ResourceType.AllianceMoney));
		
	}
	/// <summary>
	/// The argument is a code, not an amount: 0 buys the month card, 1 to 3 add a 0.1 speed-up to
	/// build, gold or steel production, 4 buys the medal card, and other values do nothing.
	/// </summary>
	public void commondGiveOthers(int amount)
	{
		
		if(GVar.Instance.loadFromNet)
		{
			NetClient.SendCommand("commondGiveOthers",amount);	
		}
		switch(amount)
		{
			case 0:
				BuyVip();
				break;
			case 1:
				GVar.Instance.addSpeedUp(GVar.SpeedUp.BuildSpeed,0.1f);
				break;
			case 2:
				GVar.Instance.addSpeedUp(GVar.SpeedUp.GoldSpeed,0.1f);
				break;
			case 3:
				GVar.Instance.addSpeedUp(GVar.SpeedUp.SteelSpeed,0.1f);
				break;
			case 4:
				BuyMedalVip();
				break;
			default:	
				break;
		}
	}
	/// <summary>
	/// Grants locally and always reports to the server, without the loadFromNet check.
	/// </summary>
	public void sendRewardOnSever(int amount,GameResource.ResourceType type)
	{
		GiveResource(new GameResource(amount,type));
		NetClient.commonGiveResource(amount,type);

	}

	
	/// <summary>
	/// 设置道具的数量
	/// </summary>
	/// <param name="type"></param>
	/// <param name="Amount"></param>
	public void setBagItemAmount(BagManager.BagItemType type,int Amount)
	{

		// Sets an absolute count: negative values are ignored, 0 removes the first matching entry,
		// and a missing type is appended. The loop stops after the first match, so removing inside
		// it does not skip elements.
		if(Amount<0)
		{
			return;
		}
		int allAmount=BagItem.Count;
		//得到type的值
		bool found=false;
		for(int i=0;i<allAmount;i++)
		{
			if(BagItem[i].type==type)
			{
				if(Amount==0)
				{
					BagItem.RemoveAt(i);
				}
				else
				{
				  BagItem[i].amount=Amount;
				}
				found=true;
				break;
			}
		}
		//如果没有该type类型时叠加
		if(!found)
		{
			BagItem.Add(new BagItem(type,Amount));
		}
	}
	/// <summary>
	/// 得到道具的数量
	/// </summary>
	/// <param name="type"></param>
	public int GetBagItemAmount(BagManager.BagItemType type)
	{
	
		
		
			// Returns the first matching entry's count, or 0 when the type is absent.
			int All=BagItem.Count;
		for(int i=0;i<All;i++)
		{
			if(BagItem[i].type==type)
			{
				return BagItem[i].amount;
			}
		}
		return 0;
		
	}
	
	/// <summary>
	/// Always sends the change to the server first. A negative amount subtracts, and the entry is
	/// dropped once its count reaches 0 or less. A missing type is appended with the given amount.
	/// </summary>
	public void addBagItem(BagManager.BagItemType type,int amount)
	{
		NetClient.sendAddBagItem((int)type,amount);
		int allAmount=BagItem.Count;
		//得到type的值
		bool found=false;
		for(int i=0;i<allAmount;i++)
		{
			if(BagItem[i].type==type)
			{
				BagItem[i].amount+=amount;
				if(BagItem[i].amount<=0)
				{
					BagItem.RemoveAt(i);
				}
				found=true;
				break;
			}
		}
		//如果没有该type类型时叠加
		if(!found)
		{
			BagItem.Add(new BagItem(type,amount));
		}
		
	}
	/// <summary>
	/// 使用道具
	/// </summary>
	public void userBagItem(BagManager.BagItemType type,int amount,int buildingId)
	{
		// The server is notified before the local checks. A missing type ends the call with no
		// local effect, and an entry is dropped only when its count lands exactly on 0. The item's
		// effect then depends on its main type: resource, speed-up, unit or card.
		NetClient.sendUseBagItem((int)type,amount,buildingId);
		
		int allAmount=BagItem.Count;
		//得到type的值
		bool found=false;
		for(int i=0;i<allAmount;i++)
		{
			if(BagItem[i].type==type)
			{
				BagItem[i].amount-=amount;
				if(BagItem[i].amount==0)
				{
					BagItem.RemoveAt(i);
				}
				found=true;
				break;
			}
		}
		if(!found)
		{
			return;
		}
		//使用道具
		BagManager.BagItemInfo itemInfo=BagManager.GetItemInfoByType(type);
		//判断itemInfo是加速还是获取道具还是恢复部队
		if(itemInfo.MainType==BagManager.ItemMainType.Resource)
		{
			
			// The sub-type maps onto a resource type, and the grant is the item's Param times the
			// amount used; for example, Param 2000 with amount 3 gives 6000.
			GameResource.ResourceType restype=(GameResource.ResourceType)itemInfo.SubType;
			switch(restype)
			{
			case GameResource.ResourceType.Coins:
			case GameResource.ResourceType.Supplies:
			case GameResource.ResourceType.Medals:
			case GameResource.ResourceType.AllianceMoney:
					GiveResource(new GameResource(itemInfo.Param*amount,restype));
				break;
			}
		}
		else if(itemInfo.MainType==BagManager.ItemMainType.SpeedUp)
		{
			// The boost time is the item's time multiplied by the amount used. Gold and steel
			// boosts become a production boost in whole seconds on the building with that id.
			GVar.SpeedUp boostType=(GVar.SpeedUp)itemInfo.SubType;
			BuildingBase building=GVar.Instance.GetPlayerBase().GetBuildingWithId(buildingId);
			//加速时间
			TimeSpan boostTime=new TimeSpan(itemInfo.time.Ticks*amount);
			//如果是建筑物
			if(building!=null)
			{
				//金币加速
				if(boostType==GVar.SpeedUp.GoldSpeed)
				{
					building.ActivateBoost((int)boostTime.TotalSeconds);	
				}
				//钢材加速
				else if(boostType==GVar.SpeedUp.SteelSpeed)
				{
					building.ActivateBoost((int)boostTime.TotalSeconds);	
				}
				//建造加速
				else if(boostType==GVar.SpeedUp.BuildSpeed)
				{		
					//判断是否建造中
					if(building.IsBuildingUnderWork())
					{
						// Moving both start and completion back by the same span keeps the total
						// duration but shortens what is left. For example, a 5-minute item on a
						// job with 20 minutes left leaves 15.
						building.buildingCompletedTime=building.buildingCompletedTime.Subtract(boostTime);										
						building.buildingStartedTime=building.buildingStartedTime.Subtract(boostTime);										
					}
					else if(building.IsUpgradeUnderWork())
					{
						building.upgradeCompletedTime=building.upgradeCompletedTime.Subtract(boostTime);										
						building.upgradeStartedTime=building.upgradeStartedTime.Subtract(boostTime);										
					}
				}
				
			}
			else if(boostType==GVar.SpeedUp.BuildSpeed)
			{
				// When no building has that id, a build speed-up is applied to a destroyable with
				// that id, moving its destruction window back the same way.
				DestroyableBase destroyable=GVar.Instance.playerBase.GetDestroyableWithId(buildingId);
				if(destroyable.IsDestructionUnderWork())
				{
						destroyable.destructStartTime=destroyable.destructStartTime.Subtract(boostTime);
						destroyable.destructEndTime=destroyable.destructEndTime.Subtract(boostTime);
				}
			}		
		}
		
		
		else if(itemInfo.MainType==BagManager.ItemMainType.Unit)
		{
			#region 增加一个负责人slot//增加一个负责人slot
			// Adds one unit slot at the player's current size level for that unit type, placed in
			// the first empty slot.
			UnitBase.UnitType uType=(UnitBase.UnitType)itemInfo.SubType;
			byte uSize=GVar.Instance.GetUnitSizeAtLevel(
			uType,
			GVar.Instance.playerBase.GetUnitSizeLevelOfUnit(uType, 1)
			);
			int UnitSlot=GVar.Instance.playerBase.FindFirstEmptyUnitSlot();
			VehicleFactory vF=GVar.Instance.playerBase.GetVehicleFactory();
			Hangar   hangarBase=GVar.Instance.playerBase.GetHangar();
			EliteBarracks EBarracksBase=GVar.Instance.playerBase.GetEliteBarracks();
			int BuildingId=-1;
			// Picks the producing building for the unit family, falling back to the barracks when
			// the vehicle factory, hangar or elite barracks is missing; infantry always uses the
			// barracks. Unlisted types keep building id -1.
			switch(uType)
			{
				case UnitBase.UnitType.LightArmouredCar:
				case UnitBase.UnitType.MissileTank:
				case UnitBase.UnitType.ArmouredFightingVehicle:
				case UnitBase.UnitType.BombRobot:
					//如果车辆建筑不存在的话，创造坦克
					if(vF!=null)
					{
						BuildingId=vF.id;
					}
					else
					{
						BuildingId=GVar.Instance.playerBase.GetBarracks().id;
					}
					break;
				case UnitBase.UnitType.Grenadier:
				case UnitBase.UnitType.MissileTrooper:
				case UnitBase.UnitType.Rifleman:
				case UnitBase.UnitType.Paratrooper:
					BuildingId=GVar.Instance.playerBase.GetBarracks().id;
					break;
				case UnitBase.UnitType.AttackHelicopter:
					//如果飞机场不存在，则负责步兵
					if(hangarBase!=null)
					{
						BuildingId=hangarBase.id;
					}
					else
					{
						BuildingId=GVar.Instance.playerBase.GetBarracks().id;
					}				
					break;
				case UnitBase.UnitType.Drone:
				case UnitBase.UnitType.Gunship:
					//如果飞机场不存在，则负责步兵
					if(hangarBase!=null)
					{
						BuildingId=hangarBase.id;
					}
					else
					{
						BuildingId=GVar.Instance.playerBase.GetBarracks().id;
					}				
					break;
				case UnitBase.UnitType.Hovercraft:
				case UnitBase.UnitType.Jetpack:
					//如果精英坦克兵不存在，则负责步兵
					if(EBarracksBase!=null)
					{
						BuildingId=EBarracksBase.id;
					}
					else
					{
						BuildingId=GVar.Instance.playerBase.GetBarracks().id;
					}						
					break;
				default:
					break;
			}
			GVar.Instance.playerBase.addUnitSlot(UnitSlot,uType,uSize,BuildingId);
			#endregion
			
		}
		//恢复卡槽
		else if(itemInfo.MainType==BagManager.ItemMainType.Card)
		{
			// The item's sub-type is read as a card type, and one slot of that card is added back
			// to the player base.
			BattleCardBase.CardType ct=(BattleCardBase.CardType)itemInfo.SubType;
			GVar.Instance.playerBase.addCardSlot(ct);
			
		}

	}	
}
