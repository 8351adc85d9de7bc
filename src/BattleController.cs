/*
 * Runs one attack on an enemy base, from a 45-second planning phase through the timed fight to the
 * settlement afterwards, and also drives playback of recorded attacks. StartBattlePlanning resets
 * the per-battle state and, when attacking, records random seeds into a replay. InitEnemy, reached
 * directly or through OnEnemyLoaded, works out how much each vault, supply depot, oil well, supply
 * factory and the HQ can yield, and takes the server's values when a networked attack's ceilings
 * differ from them. Update recomputes the destruction percentage, starts the battle when planning
 * times out and ends it on defeat, exhaustion or timeout. BuildingDestroyed and HQDestroyed add
 * loot as buildings fall, and EndBattle settles shields, rank, logs, war rewards, campaign
 * progress and spent units.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MyProtoBuffer;

/// <summary>
/// Holds mutable per-battle state across calls; ClearAll, run at the start of StartBattlePlanning,
/// is what separates one battle's totals from the next.
/// </summary>
public class BattleController
{
	/// <summary>
	/// Ranks are captured in InitEnemy, before EndBattle gives rank, so GetRankChangeForAttacker
	/// returns the same value whether it is called before or after ranks change.
	/// </summary>
	int originalAttackerRank;
	int originalDefenderRank;

	/// <summary>
	/// Amounts the HQ yields when destroyed; HQDestroyed adds them whole to the stolen totals, and
	/// they are also part of GetTotalPossibleCoinsAmount and GetTotalPossibleSuppliesAmount.
	/// </summary>
	public int maxCoinsInHQ;
	public int maxSuppliesInHQ;

	/// <summary>
	/// Running total of vault and HQ coins taken, kept as a float and clamped to
	/// GetTotalPossibleCoinsAmount on each payout; oil well coins are counted separately in
	/// oilWellCoinsStolen and are not clamped.
	/// </summary>
	public float coinsStolen;
	/// <summary>
	/// Coins actually credited, which lags the stolen amount when the player's storage is full; the
	/// PlusOverflow value is the full stolen amount whatever the storage, and is what the battle
	/// log, campaign progress and loot bonus use.
	/// </summary>
	public int coinsGivenToPlayer;
	public int coinsGivenToPlayerPlusOverflow;
	public int amountOfVaults;

	/// <summary>
	/// Supply counterparts of the coin totals above, with the same clamping and overflow rules;
	/// supply factory takes go into supplyFactorySuppliesStolen instead.
	/// </summary>
	public float suppliesStolen;
	public int SuppliesGivenToPlayer;
	public int suppliesGivenToPlayerPlusOverflow;
	public int amountOfSupplyDepots;

	public float supplyFactorySuppliesStolen;
	public float oilWellCoinsStolen;

	/// <summary>
	/// Per-building loot ceilings keyed by building id, filled in InitEnemy; a destroyed building
	/// whose id is absent from its dictionary yields nothing.
	/// </summary>
	Dictionary<int, int> oilWellStealMax;
	Dictionary<int, int> supplyFactoryStealMax;
	Dictionary<int, int> vaultStealMax;
	Dictionary<int, int> supplyDepotStealMax;

	/// <summary>
	/// Ranges from 0 to 1 and is recomputed by Update; it drives shields, rank change, bullets and
	/// the log's victory percentage.
	/// </summary>
	public float buildingsDestroyedPercentage;

	public bool isHqDestroyed;

	/// <summary>
	/// Sentinels until set: preBattleThinkingTime at MaxValue keeps the planning countdown from
	/// expiring before StartBattlePlanning sets it, and battleEndTime is set by StartBattle.
	/// </summary>
	DateTime battleEndTime = DateTime.MinValue;
	DateTime preBattleThinkingTime = DateTime.MaxValue;
	DateTime preBattleThinkingStartTime = DateTime.MinValue;
	DateTime battleStartTime = DateTime.MaxValue;

	/// <summary>
	/// War results, set only in EndBattle's war branch; ClearAll resets them, except
	/// warAttackResult and warAttackEnemyAllianceId, which keep the last war battle's values.
	/// </summary>
	public int warBattleBullets;
	public int warCoinsLoot;
	public int warSteelLoot;
	public int warAllianceTokensLoot;
	/// <summary>
	/// Set at the end of StartBattlePlanning and cleared only by ResetIsStartBattlePlanningDone,
	/// not by ClearAll; Update's planning timeout waits for it.
	/// </summary>
	private bool isStartBattlePlanningDone = false;

	public BattleState currentBattleState;
	/// <summary>
	/// Set to 8 by ClearAll; Update checks slot numbers 1 through this value.
	/// </summary>
	int playerUnitSlotAmount;
	/// <summary>
	/// Eight entries built by EndBattle, one per unit slot in order, with index 7 also set when the
	/// request slot was used.
	/// </summary>
	bool[] unitSlotsThatWereDeployedDuringBattle;
	/// <summary>
	/// Holds the battle open for 4 seconds after a Rush or Nuke card so Update does not end it
	/// while the card's effect plays out; MinValue never blocks.
	/// </summary>
	DateTime battleCardWaitTime = DateTime.MinValue;

	List<BattleCardBase.CardType> usedCards = new List<BattleCardBase.CardType>();

	public bool wasWarBattle = false;
	public bool wasRevengeBattle = false;
	public bool wasCampaignBattle = false;

	/// <summary>
	/// Set when an attack on an enemy base is recorded; EndBattle adds the end command and saves it
	/// in multiplayer.
	/// </summary>
	ReplayObject replayObject;

	public int lootBonusCoinsForUI = 0;
	public int lootBonusSteelForUI = 0;

	public WarAttackResult warAttackResult = WarAttackResult.Undefined;
	public long warAttackEnemyAllianceId = 0;

	/// <summary>
	/// Null until InitBlueprintRandom is called, and while null CheckForBlueprint grants nothing;
	/// ClearAll leaves it as it is.
	/// </summary>
	System.Random blueprintRandom;
	int blueprintsGotFromThisBattle;
	Dictionary<BlueprintType, int> blueprintsGotFromThisBattleForUI = new Dictionary<BlueprintType, int>();
	/// <summary>
	/// Snapshot of the boosts active when InitEnemy ran; IsBluePrintBoostOn reads only this list.
	/// </summary>
	List<BlueprintBonusType> blueprintBoostsActiveInThisBattle = new List<BlueprintBonusType>();

	/// <summary>
	/// Creates empty ceiling dictionaries so lookups and sums work before InitEnemy fills them.
	/// </summary>
	public BattleController ()
	{
		oilWellStealMax = new Dictionary<int, int> ();
		supplyFactoryStealMax = new Dictionary<int, int> ();
		vaultStealMax = new Dictionary<int, int> ();
		supplyDepotStealMax = new Dictionary<int, int> ();
	}

	public DateTime GetBattleEndTime ()
	{
		return battleEndTime;
	}

	public DateTime GetPreBattleThinkingTime ()
	{
		return preBattleThinkingTime;
	}

	public bool[] GetUnitSlotsThatWereDeployedDuringBattle ()
	{
		return unitSlotsThatWereDeployedDuringBattle;
	}

	public ReplayObject GetReplayObject ()
	{
		return replayObject;
	}

	/// <summary>
	/// Checks the snapshot taken in InitEnemy, not the user's live boost state, so a boost that
	/// expires mid-battle still counts for this battle.
	/// </summary>
	public bool IsBluePrintBoostOn(BlueprintBonusType boostType)
	{
		if( blueprintBoostsActiveInThisBattle.Contains(boostType) )
		{
			return true;
		}
		else
		{
			return false;
		}
	}
		
	/// <summary>
	/// The dictionaries and lists are replaced rather than cleared, so a reference handed out
	/// earlier, such as from GetBlueprintsGotFromThisBattle, keeps the previous battle's data. The
	/// state, the ranks, the replay object, the blueprint generator and the card wait time are not
	/// reset here.
	/// </summary>
	public void ClearAll ()
	{
		maxCoinsInHQ = 0;
		maxSuppliesInHQ = 0;
		coinsStolen = 0f;
		coinsGivenToPlayer = 0;
		coinsGivenToPlayerPlusOverflow = 0;
		amountOfVaults = 0;
		suppliesStolen = 0f;
		SuppliesGivenToPlayer = 0;
		suppliesGivenToPlayerPlusOverflow = 0;
		amountOfSupplyDepots = 0;
		supplyFactorySuppliesStolen = 0f;
		oilWellCoinsStolen = 0f;
		oilWellStealMax = new Dictionary<int, int> ();
		supplyFactoryStealMax = new Dictionary<int, int> ();
		vaultStealMax = new Dictionary<int, int> ();
		supplyDepotStealMax = new Dictionary<int, int> ();
		buildingsDestroyedPercentage = 0f;
		isHqDestroyed = false;
		battleEndTime = DateTime.MinValue;
		preBattleThinkingTime = DateTime.MaxValue;
		playerUnitSlotAmount = 8;
		usedCards.Clear();
		warBattleBullets = 0;
		warCoinsLoot = 0;
		warSteelLoot = 0;
		warAllianceTokensLoot = 0;
		wasWarBattle = false;
		wasRevengeBattle = false;
		wasCampaignBattle = false;
		blueprintsGotFromThisBattle = 0;
		blueprintBoostsActiveInThisBattle = new List<BlueprintBonusType> ();
		lootBonusCoinsForUI = 0;
		lootBonusSteelForUI = 0;
		blueprintsGotFromThisBattleForUI = new Dictionary<BlueprintType, int>();
	}

	/// <summary>
	/// Entry point for every battle; the order matters: ClearAll first, then network enemy init,
	/// then the Planning state and the countdown, then replay recording or playback, then offline
	/// or replay enemy init and the blueprint seed.
	/// </summary>
	public void StartBattlePlanning ()
	{
		GVar.Instance.DebugText ("Battlecontroller: Start battle (waiting for deployment)");
		ClearAll ();

		// With network loading the enemy is initialized here, before recording starts; offline
		// battles and replays initialize it further down instead.
		if (GVar.Instance.loadFromNet && GVar.Instance.playerMap.GetCurrentMapMode () != PlayerMap.MapMode.ReplayHq)
		{
			OnEnemyLoaded();
			ControllerHelper.inGameGUIController.battleSubMenu.OnEnemyLoaded();
		}

		currentBattleState = BattleState.Planning;

		// Update compares slot training completion times against this start time, so units
		// finished during planning do not count as deployable.
		preBattleThinkingStartTime = GVar.Instance.timestamp;
		// In multiplayer Update starts the battle on its own once this moment passes.
		preBattleThinkingTime = GVar.Instance.timestamp.AddSeconds(45.0);

		// Each seed is applied to its controller and also written as a replay command, so the
		// recording holds every seed used in the order they were set.
		if (GVar.Instance.playerMap.GetCurrentMapMode () == PlayerMap.MapMode.EnemyHq)
		{
			replayObject = new ReplayObject(true);

			ControllerHelper.replay.StartRecording(replayObject);

			ReplayObject.ReplayCommandParameters rCP;

			rCP = new ReplayObject.ReplayCommandParameters();
			ControllerHelper.replay.TakeCommand(ReplayObject.ReplayCommandType.NewUnitTypesAtBattleStart, rCP);

			int seed = BattleRandom.NewRandomSeed();
			ControllerHelper.buildingController.InitBattleRandom(seed);
			rCP = new ReplayObject.ReplayCommandParameters(seed);
			ControllerHelper.replay.TakeCommand(ReplayObject.ReplayCommandType.InitBuildingControllerRandomSeed, rCP);

			rCP = new ReplayObject.ReplayCommandParameters(0);
			ControllerHelper.replay.TakeCommand(ReplayObject.ReplayCommandType.InitBuildingControllerBuildingObjectsRandomSeed, rCP);
			ControllerHelper.buildingController.InitBuildingObjectsBattleRandom ();

			int seed2 = BattleRandom.NewRandomSeed();
			ControllerHelper.peopleController.InitBattleRandom(seed2);
			rCP = new ReplayObject.ReplayCommandParameters(seed2);
			ControllerHelper.replay.TakeCommand(ReplayObject.ReplayCommandType.InitPeopleControllerRandomSeed, rCP);

			int seed3 = BattleRandom.NewRandomSeed();
			PeopleController.InitEnemyUnitsBattleRandomForSeedRandom(seed3);
			rCP = new ReplayObject.ReplayCommandParameters(seed3);
			ControllerHelper.replay.TakeCommand(ReplayObject.ReplayCommandType.InitPeopleControllerEnemyUnitsBattleRandomForSeedRandom, rCP);

			int seed4 = BattleRandom.NewRandomSeed();
			ControllerHelper.projectileController.InitBattleRandom (seed4);
			rCP = new ReplayObject.ReplayCommandParameters (seed4);
			ControllerHelper.replay.TakeCommand (ReplayObject.ReplayCommandType.InitProjectileControllerRandomSeed, rCP);

			// Records the unit type in each slot, passing slot numbers 1 through
			// GetRequestSlotNumber().
			for (int i = 0; i < GVar.Instance.playerBase.GetRequestSlotNumber (); i++)
			{
				rCP = new ReplayObject.ReplayCommandParameters(GVar.Instance.playerBase.GetUnitTypeInSlot (i + 1));
				ControllerHelper.replay.TakeCommand(ReplayObject.ReplayCommandType.AddUnitTypeToUnitTypesAtBattleStart, rCP);
			}
		}
		else
			if (GVar.Instance.playerMap.GetCurrentMapMode () == PlayerMap.MapMode.ReplayHq)
		{
			// This local hides the field, so during playback the field keeps whatever it held
			// before.
			ReplayObject replayObject = GVar.Instance.playerBase.GetReplayObject(GVar.Instance.playerBase.playReplayId);

			ControllerHelper.replay.StartReplay(replayObject);

			// Enemy defensive buildings will have max fire timers at the battle start.
			// This will fix that problem.
			TimeSpan timestampDif = GVar.Instance.timestamp - ControllerHelper.resourceGUI.replayInitTimestamp;
			// Shifts each recorded harvest time forward by the time elapsed since
			// replayInitTimestamp; for example, a replay set up 30 seconds ago moves each time 30
			// seconds later. MinValue entries are left as they are.
			for (int i = 0; i < GVar.Instance.enemyBase.baseBuildings.Count; i++)
			{
				if (GVar.Instance.enemyBase.baseBuildings[i].lastTimeHarvested != DateTime.MinValue)
				{
					GVar.Instance.enemyBase.baseBuildings[i].lastTimeHarvested = GVar.Instance.enemyBase.baseBuildings[i].lastTimeHarvested.Add(timestampDif);
				}
			}
		}
		
		// Offline battles and replays initialize the enemy here with the current timestamp, after
		// replay playback has been set up.
		if (!GVar.Instance.loadFromNet || GVar.Instance.playerMap.GetCurrentMapMode () == PlayerMap.MapMode.ReplayHq)
		{
			InitEnemy(GVar.Instance.timestamp);
		}

		// Only offline battles seed here: the tick count is cast to int and masked to its low 16
		// bits, giving a seed from 0 to 65535.
		if (!GVar.Instance.loadFromNet)
		{
			InitBlueprintRandom ((int)DateTime.Now.Ticks & 0x0000FFFF);
		}

		isStartBattlePlanningDone = true;
	}

	public bool IsStartBattlePlanningDone()
	{
		return isStartBattlePlanningDone;
	}

	/// <summary>
	/// The same seed gives the same sequence of drop rolls and blueprint colours in
	/// CheckForBlueprint and GetRandomBlueprintType.
	/// </summary>
	public void InitBlueprintRandom( int seed)
	{
		blueprintRandom = new System.Random(seed);
	}

	/// <summary>
	/// Snapshots both ranks and the active boosts at initTime, then fills the HQ amounts and the
	/// four ceiling dictionaries by battle kind.
	/// </summary>
	public void InitEnemy( DateTime initTime)
	{
		originalAttackerRank = GVar.Instance.user.battleRank;
		originalDefenderRank = GVar.Instance.enemyUser.battleRank;

		blueprintBoostsActiveInThisBattle = GetBlueprintBoostsActiveInThisBattle( initTime );

		if( GVar.Instance.singlePlayerBattle )
		{
			InitEnemySinglePlayerCampaign(initTime);
		}
		else
		{
			InitEnemyMultiplayer(initTime);
		}
		
		if (GVar.Instance.loadFromNet && GVar.Instance.playerMap.GetCurrentMapMode () == PlayerMap.MapMode.EnemyHq) 
		{
			GVar.Instance.DebugText(NetClient.enemyBuildingResourcesServer);
			GVar.Instance.DebugText(GetBuildingResourceString());
			
			// Compares the locally computed ceilings with the server's values, when the server sent
			// any (none: the local ceilings stand). The string is
			// "id,value " entries in the order the dictionaries are enumerated, so it must be
			// built exactly as GetBuildingResourceString does, or a match will be reported as a
			// mismatch.
			if( NetClient.enemyBuildingResourcesServer != string.Empty && GetBuildingResourceString() != NetClient.enemyBuildingResourcesServer)
			{
				GVar.Instance.DebugText("NOT THE SAME RESOURCES ON SERVER!!!");
				Dictionary<int, int> serverDictionary = new Dictionary<int, int>();
				
				// Pieces without exactly one comma, such as the empty piece after the trailing
				// space, are skipped; int.Parse throws on a non-number and Add throws on a
				// repeated id.
				string[] split = NetClient.enemyBuildingResourcesServer.Split(' ');
				foreach( string s in split )
				{
					string[] split2 = s.Split(',');
					if( split2.Length == 2 )
					{
						serverDictionary.Add(int.Parse(split2[0]), int.Parse(split2[1]));
					}
				}
								
				// Enumerates a copy so that writing values into the live dictionary cannot disturb
				// the loop; ids the server did not list drop to 0, and server ids unknown locally
				// are ignored. The same rule is applied to all four dictionaries.
				Dictionary<int, int> dict = new Dictionary<int, int>( supplyFactoryStealMax );
				foreach( KeyValuePair<int, int> kvp in dict )
				{
					if( serverDictionary.ContainsKey( kvp.Key ) )
					{
						supplyFactoryStealMax[kvp.Key] = serverDictionary[kvp.Key];
					}
					else
					{
						supplyFactoryStealMax[kvp.Key] = 0;
					}
				}
				dict = new Dictionary<int, int>( oilWellStealMax );
				foreach( KeyValuePair<int, int> kvp in dict )
				{
					if( serverDictionary.ContainsKey( kvp.Key ) )
					{
						oilWellStealMax[kvp.Key] = serverDictionary[kvp.Key];
					}
					else
					{
						oilWellStealMax[kvp.Key] = 0;
					}
				}
				dict = new Dictionary<int, int>( vaultStealMax);
				foreach( KeyValuePair<int, int> kvp in dict )
				{
					if( serverDictionary.ContainsKey( kvp.Key ) )
					{
						vaultStealMax[kvp.Key] = serverDictionary[kvp.Key];
					}
					else
					{
						vaultStealMax[kvp.Key] = 0;
					}
				}
				dict = new Dictionary<int, int>( supplyDepotStealMax );
				foreach( KeyValuePair<int, int> kvp in dict )
				{
					if( serverDictionary.ContainsKey( kvp.Key ) )
					{
						supplyDepotStealMax[kvp.Key] = serverDictionary[kvp.Key];
					}
					else
					{
						supplyDepotStealMax[kvp.Key] = 0;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The HQ holds at most 1000 of each resource; each storage yields its stored amount times a
	/// steal percent for the enemy HQ level, and each producer yields half its current harvest.
	/// </summary>
	private void InitEnemyMultiplayer( DateTime initTime)
	{
		maxCoinsInHQ = Math.Min(GVar.Instance.enemyUser.coins, 1000);
		maxSuppliesInHQ = Math.Min(GVar.Instance.enemyUser.supplies, 1000);

		// Problem: Resources could go over the maximum capacity of the storages.
		// Smart solution: Lessen the percentages based on which one will be maxed first.
		float coinStealPercent = GVar.Instance.GetStorageStealPercentageOnHqLevel( GVar.Instance.enemyBase.GetHQ().level );
		float steelStealPercent = GVar.Instance.GetStorageStealPercentageOnHqLevel( GVar.Instance.enemyBase.GetHQ().level );
		
		int stealCap = GVar.Instance.GetStorageStealCapOnHqLevel( GVar.Instance.enemyBase.GetHQ().level );
		
		// The stock above the HQ's 1000 times the percent is the total the storages would yield.
		// Example: 21000 coins at 0.2 gives 4000, above a cap of 2000, so the percent becomes 2000
		// / 4000 × 0.2 = 0.1, and 20000 × 0.1 is exactly 2000. Stock below 1000 gives a negative
		// value and no reduction.
		int howMuchWillVaultMaxOut = (int)( ( GVar.Instance.enemyUser.coins - 1000 ) * coinStealPercent );
		
		if( howMuchWillVaultMaxOut > stealCap )
		{
			// Lessen the percetange so that the vault won't ever max out.
			coinStealPercent = ( (float)stealCap / (float)howMuchWillVaultMaxOut ) * coinStealPercent;
		}
		
		int howMuchWillDepotMaxOut = (int)( ( GVar.Instance.enemyUser.supplies - 1000 ) * steelStealPercent );
		
		if( howMuchWillDepotMaxOut > stealCap )
		{
			// Lessen the percetange so that the depot won't ever max out.
			steelStealPercent = ( (float)stealCap / (float)howMuchWillDepotMaxOut ) * steelStealPercent;
		}		

		for (int i = 0; i < GVar.Instance.enemyBase.baseBuildings.Count; i++)
		{
			if (GVar.Instance.enemyBase.baseBuildings[i].buildingType == Base.BuildingType.SupplyDepot)
			{
				// Scales the amount GetStorageUseInBuilding reports for this depot by the adjusted
				// percent and truncates it to int.
				float maxSteal = GVar.Instance.enemyBase.GetStorageUseInBuilding(GVar.Instance.enemyBase.baseBuildings[i].id, new GameResource(GVar.Instance.enemyUser.supplies, GameResource.ResourceType.Supplies));
				maxSteal *= steelStealPercent;
				supplyDepotStealMax[GVar.Instance.enemyBase.baseBuildings[i].id] = (int)maxSteal;
			}
			else if (GVar.Instance.enemyBase.baseBuildings[i].buildingType == Base.BuildingType.Vault)
			{
				float maxSteal = GVar.Instance.enemyBase.GetStorageUseInBuilding(GVar.Instance.enemyBase.baseBuildings[i].id, new GameResource(GVar.Instance.enemyUser.coins, GameResource.ResourceType.Coins));
				maxSteal *= coinStealPercent;
				vaultStealMax[GVar.Instance.enemyBase.baseBuildings[i].id] = (int)maxSteal;
			}
			else if (GVar.Instance.enemyBase.baseBuildings[i].buildingType == Base.BuildingType.OilWell)
			{
				// Producers yield half of what they would harvest at initTime, truncated by
				// integer division.
				oilWellStealMax[GVar.Instance.enemyBase.baseBuildings[i].id] = GVar.Instance.enemyBase.baseBuildings[i].GetHarvestAmount(initTime) / 2;
			}
			else if (GVar.Instance.enemyBase.baseBuildings[i].buildingType == Base.BuildingType.SupplyFactory)
			{
				supplyFactoryStealMax[GVar.Instance.enemyBase.baseBuildings[i].id] = GVar.Instance.enemyBase.baseBuildings[i].GetHarvestAmount(initTime) / 2;
			}
			// Runs for every building, including ones that yield no loot.
			GVar.Instance.enemyBase.baseBuildings[i].battleStats.InitializeForBattle( GVar.Instance.enemyBase.baseBuildings[i] );
		}
		
		// War battles still compute the ceilings and initialize the buildings, then zero all loot,
		// so destroying buildings in a war pays nothing.
		if( GVar.Instance.warBattle )
		{
			maxCoinsInHQ = 0;
			maxSuppliesInHQ = 0;
		
			oilWellStealMax = new Dictionary<int, int>();
			supplyFactoryStealMax = new Dictionary<int, int>();
			vaultStealMax = new Dictionary<int, int>();
			supplyDepotStealMax = new Dictionary<int, int>();
			wasWarBattle = true;
		}

		if (GVar.Instance.revengeBattle) {
						wasRevengeBattle = true;
				}
	}

	/// <summary>
	/// The enemy's stock is twice what remains of the mission's loot, and half of it can be taken:
	/// the HQ holds up to 1000 of each (all of it when there are no storages of that kind), and the
	/// rest is split evenly among the storages. Producers yield nothing.
	/// </summary>
	private void InitEnemySinglePlayerCampaign( DateTime initTime)
	{
		SinglePlayerMission mission = GVar.Instance.user.singlePlayerCampaigns [GVar.Instance.currentSinglePlayerCampaign].missions [GVar.Instance.currentSinglePlayerLevel];

		// Example: maxCoins 3000 with 500 already stolen gives 5000 coins; 2500 can be taken, the
		// HQ holds 1000 and 1500 is left for the vaults.
		GVar.Instance.enemyUser.coins = mission.maxCoins *2 - mission.stolenCoins *2;
		GVar.Instance.enemyUser.supplies = mission.maxSupplies *2 - mission.stolenSupplies*2;

		int vaults = 0;
		int depots = 0;

		for (int i = 0; i < GVar.Instance.enemyBase.baseBuildings.Count; i++)
		{
			if (GVar.Instance.enemyBase.baseBuildings[i].buildingType == Base.BuildingType.SupplyDepot)
			{
				depots += 1;
			}
			else if (GVar.Instance.enemyBase.baseBuildings[i].buildingType == Base.BuildingType.Vault)
			{
				vaults += 1;
			}
		}

		if( vaults == 0)
		{
			maxCoinsInHQ = GVar.Instance.enemyUser.coins /2;
		}
		else
		{
			maxCoinsInHQ = Math.Min(GVar.Instance.enemyUser.coins /2, 1000);
		}

		if( depots == 0)
		{
			maxSuppliesInHQ = GVar.Instance.enemyUser.supplies /2;
		}
		else
		{
			maxSuppliesInHQ = Math.Min(GVar.Instance.enemyUser.supplies /2, 1000);
		}

		// What remains for the storages; 0 when there are none of that kind, since the HQ then
		// holds it all.
		int coinsLeft = Math.Max(0, GVar.Instance.enemyUser.coins /2 - maxCoinsInHQ );
		int suppliesLeft = Math.Max(0, GVar.Instance.enemyUser.supplies /2 - maxSuppliesInHQ );

		int vaultCoinSum = 0;
		int depotSupplySum = 0;
		int currentDepot = 0;
		int currentVault = 0;

		for (int i = 0; i < GVar.Instance.enemyBase.baseBuildings.Count; i++)
		{
			if (GVar.Instance.enemyBase.baseBuildings[i].buildingType == Base.BuildingType.SupplyDepot)
			{
				// The last depot takes the remainder so the shares add up exactly: 1000 among 3
				// depots gives 333, 333 and 334. The division runs only when a depot exists, so
				// depots is at least 1 here.
				if( currentDepot == depots - 1 )
				{
					supplyDepotStealMax[GVar.Instance.enemyBase.baseBuildings[i].id] = suppliesLeft - depotSupplySum;
				}
				else
				{
					supplyDepotStealMax[GVar.Instance.enemyBase.baseBuildings[i].id] = suppliesLeft / depots;
				}
				currentDepot++;
				depotSupplySum += suppliesLeft / depots;
			}
			else if (GVar.Instance.enemyBase.baseBuildings[i].buildingType == Base.BuildingType.Vault)
			{
				// Same split for coins: 1500 among 2 vaults gives 750 and 750.
				if( currentVault == vaults - 1 )
				{
					vaultStealMax[GVar.Instance.enemyBase.baseBuildings[i].id] = coinsLeft - vaultCoinSum;
				}
				else
				{
					vaultStealMax[GVar.Instance.enemyBase.baseBuildings[i].id] = coinsLeft / vaults;
				}

				currentVault++;
				vaultCoinSum += coinsLeft / vaults;
			}
			else if (GVar.Instance.enemyBase.baseBuildings[i].buildingType == Base.BuildingType.OilWell)
			{
				oilWellStealMax[GVar.Instance.enemyBase.baseBuildings[i].id] = 0;
			}
			else if (GVar.Instance.enemyBase.baseBuildings[i].buildingType == Base.BuildingType.SupplyFactory)
			{
				supplyFactoryStealMax[GVar.Instance.enemyBase.baseBuildings[i].id] = 0;
			}
			GVar.Instance.enemyBase.baseBuildings[i].battleStats.InitializeForBattle( GVar.Instance.enemyBase.baseBuildings[i]);
		}

		wasCampaignBattle = true;
	}

	
	/// <summary>
	/// Passes GVar.Instance.initEnemyTime instead of the current timestamp, so producer harvests
	/// and boosts are evaluated at that time.
	/// </summary>
	private void OnEnemyLoaded()
	{
		InitEnemy(GVar.Instance.initEnemyTime);
	}

	/// <summary>
	/// In replays only the destruction percentage is tracked and nothing is ended. In a live battle
	/// Update also ends it when every destructible building and the HQ are down, when nothing is
	/// left to deploy and any card wait has passed, or when multiplayer time runs out. During
	/// multiplayer planning it starts the battle when the countdown runs out.
	/// </summary>
	public void Update ()
	{
		if (GVar.Instance.playerMap.GetCurrentMapMode () == PlayerMap.MapMode.ReplayHq) 
		{
			if( ControllerHelper.replay.IsPlayerActive() )
			{
				// Counts destructible buildings, leaving out the four mine types and decorations;
				// the HQ is included.
				int buildingCount = 0;
				for( int i = 0; i < GVar.Instance.enemyBase.baseBuildings.Count; i++)
			    {
					bool destructibleBuilding = GVar.Instance.enemyBase.baseBuildings[i].buildingType != Base.BuildingType.APMine
												&& GVar.Instance.enemyBase.baseBuildings[i].buildingType != Base.BuildingType.ATMine
												&& GVar.Instance.enemyBase.baseBuildings[i].buildingType != Base.BuildingType.AAMine
												&& GVar.Instance.enemyBase.baseBuildings[i].buildingType != Base.BuildingType.EMPMine
												&& !GVar.Instance.enemyBase.baseBuildings[i].isDecoration;
	
					if(destructibleBuilding)
					{
						buildingCount++;
					}
			   }
			
				int amountOfBuildings = 0;
				int amountOfDestroyedBuildings = 0;
				for (int i = 0; i < GVar.Instance.enemyBase.baseBuildings.Count; i++)
				{
					// With more than four destructible buildings the HQ is left out of the ratio
					// and is worth a flat 25% instead; with four or fewer it counts as one
					// building among the others.
					if (GVar.Instance.enemyBase.baseBuildings[i].buildingType == Base.BuildingType.HQ && buildingCount > 4)
					{
						continue;
					}
					
					bool destructibleBuilding = GVar.Instance.enemyBase.baseBuildings[i].buildingType != Base.BuildingType.APMine
												&& GVar.Instance.enemyBase.baseBuildings[i].buildingType != Base.BuildingType.ATMine
												&& GVar.Instance.enemyBase.baseBuildings[i].buildingType != Base.BuildingType.AAMine
												&& GVar.Instance.enemyBase.baseBuildings[i].buildingType != Base.BuildingType.EMPMine
												&& !GVar.Instance.enemyBase.baseBuildings[i].isDecoration;
					
					if(destructibleBuilding)
					{
						if(GVar.Instance.enemyBase.baseBuildings[i].GetBuildingState() != BuildingBase.BuildingState.Destroyed)
						{
						}
						else
						{
							amountOfDestroyedBuildings++;
							if(GVar.Instance.enemyBase.baseBuildings[i].buildingType == Base.BuildingType.HQ)
							{
								isHqDestroyed = true;
							}
						}
						amountOfBuildings++;
					}
					
				}
				
				// Same weighting as the live branch below: 8 of 10 other buildings plus the HQ
				// gives 0.8 × 0.75 + 0.25 = 0.85.
				float buildingDestroyedPercentage = (float)amountOfDestroyedBuildings / (float)amountOfBuildings;
				
				if (buildingCount > 4)
				{
					buildingsDestroyedPercentage = buildingDestroyedPercentage * 0.75f;
					if (GVar.Instance.enemyBase.GetHQ().GetBuildingState() == BuildingBase.BuildingState.Destroyed)
					{
						buildingsDestroyedPercentage += 0.25f;
					}
				}
				else
				{
					buildingsDestroyedPercentage = buildingDestroyedPercentage;
				}
			}
		}
		else
		if (currentBattleState == BattleState.Started)
		{
			 int buildingCount = 0;
			for( int i = 0; i < GVar.Instance.enemyBase.baseBuildings.Count; i++)
		    {
				bool destructibleBuilding = GVar.Instance.enemyBase.baseBuildings[i].buildingType != Base.BuildingType.APMine
											&& GVar.Instance.enemyBase.baseBuildings[i].buildingType != Base.BuildingType.ATMine
											&& GVar.Instance.enemyBase.baseBuildings[i].buildingType != Base.BuildingType.AAMine
											&& GVar.Instance.enemyBase.baseBuildings[i].buildingType != Base.BuildingType.EMPMine
											&& !GVar.Instance.enemyBase.baseBuildings[i].isDecoration;

				if(destructibleBuilding)
				{
					buildingCount++;
				}
		   }
		
			
			// When more than four destructible buildings exist the HQ is skipped in this loop, so
			// its state is checked separately before the battle ends.
			bool allEnemyBuildingsDestroyed = true;
			int amountOfBuildings = 0;
			int amountOfDestroyedBuildings = 0;
			for (int i = 0; i < GVar.Instance.enemyBase.baseBuildings.Count; i++)
			{
				if (GVar.Instance.enemyBase.baseBuildings[i].buildingType == Base.BuildingType.HQ && buildingCount > 4)
				{
					continue;
				}
				
				bool destructibleBuilding = GVar.Instance.enemyBase.baseBuildings[i].buildingType != Base.BuildingType.APMine
											&& GVar.Instance.enemyBase.baseBuildings[i].buildingType != Base.BuildingType.ATMine
											&& GVar.Instance.enemyBase.baseBuildings[i].buildingType != Base.BuildingType.AAMine
											&& GVar.Instance.enemyBase.baseBuildings[i].buildingType != Base.BuildingType.EMPMine
											&& !GVar.Instance.enemyBase.baseBuildings[i].isDecoration;
				
				if(destructibleBuilding)
				{
					if(GVar.Instance.enemyBase.baseBuildings[i].GetBuildingState() != BuildingBase.BuildingState.Destroyed)
					{
						allEnemyBuildingsDestroyed = false;
					}
					else
					{
						amountOfDestroyedBuildings++;
						if(GVar.Instance.enemyBase.baseBuildings[i].buildingType == Base.BuildingType.HQ)
						{
							isHqDestroyed = true;	
						}
					}
					amountOfBuildings++;
				}
				
			}
			
			float buildingDestroyedPercentage = (float)amountOfDestroyedBuildings / (float)amountOfBuildings;
			
			if (buildingCount > 4)
			{
				buildingsDestroyedPercentage = buildingDestroyedPercentage * 0.75f;
				if (GVar.Instance.enemyBase.GetHQ().GetBuildingState() == BuildingBase.BuildingState.Destroyed)
				{
					buildingsDestroyedPercentage += 0.25f;
				}
			}
			else
			{
				buildingsDestroyedPercentage = buildingDestroyedPercentage;
			}

			bool enemyHqDestroyed = false;
			if (GVar.Instance.enemyBase.GetHQ().GetBuildingState() == BuildingBase.BuildingState.Destroyed)
			{
				enemyHqDestroyed = true;
			}

			if (allEnemyBuildingsDestroyed && enemyHqDestroyed)
			{
				EndBattle();
			}

			// Stays true only if no slot still has units that finished training before planning
			// began, and no Rush or Nuke card is completed; those are the resources that could
			// still affect the fight.
			bool playerUnitSlots = true;
			
			for (int i = 1; i <= playerUnitSlotAmount; i++)
			{
				if (GVar.Instance.playerBase.UnitAmountInSlot(i) > 0 && preBattleThinkingStartTime > GVar.Instance.playerBase.GetCompletionTimeOfSlot(i) && GVar.Instance.playerBase.GetIsTrainingCompletedOfSlot(i) )
				{
					playerUnitSlots = false;
					break;
				}
			}
			
			for( int i = 0; i < GVar.Instance.playerBase.cardSlots.Count; i++)
			{
				Base.CardSlot cs = GVar.Instance.playerBase.cardSlots[i];
				
				if( cs.cardType == BattleCardBase.CardType.Rush || cs.cardType == BattleCardBase.CardType.Nuke )
				{
					if( cs.isCardCompleted )
					{
						playerUnitSlots = false;
					}
				}
			}
			
			// The wait time is 4 seconds after the last Rush or Nuke card, so an exhausted army
			// does not end the battle while such a card plays out.
			if(playerUnitSlots && battleCardWaitTime < GVar.Instance.timestamp)
			{				
				EndBattle();
			}
			
			// The time limit applies only in multiplayer; while the tutorial is started, the end
			// time is pulled up to now each tick instead of ending the battle.
			if (!GVar.Instance.singlePlayerBattle)
			{
				if( (battleEndTime - GVar.Instance.timestamp).TotalMilliseconds <= 0 )
				{
					if( GVar.Instance.user.tutorial.tutorialStatus == TutorialStatus.Started )
					{
						battleEndTime = GVar.Instance.timestamp;
					}
					else
					{
						EndBattle();
					}
				}
			}
		} 
		else 
		if (currentBattleState == BattleState.Planning && !GVar.Instance.singlePlayerBattle && isStartBattlePlanningDone )
		{
			if( (preBattleThinkingTime - GVar.Instance.timestamp).TotalMilliseconds <= 0 )
			{
				StartBattle();
			}
		}
	}
	
	public void StartBattleFromTouch()
	{
		StartBattleFromTouch(GVar.Instance.timestamp);
	}
	
	/// <summary>
	/// Acts only during Planning, so repeated touches cannot restart the clock; StartBattle itself
	/// does not check the state.
	/// </summary>
	public void StartBattleFromTouch( DateTime actionTime )
	{
		if( currentBattleState == BattleState.Planning)
		{
			StartBattle(actionTime);
		}
	}
	
	public void StartBattle()
	{
		StartBattle(GVar.Instance.timestamp);
	}
	
	/// <summary>
	/// The battle length comes from the attacker's rank and counts from actionTime, while
	/// battleStartTime takes the current timestamp. The AttackTimeIncrease boost adds bonusFactor
	/// seconds, so a rank time of 180 with a bonus of 30 ends 210 seconds after actionTime.
	/// </summary>
	public void StartBattle( DateTime actionTime)
	{
		battleStartTime = GVar.Instance.timestamp;
		
		currentBattleState = BattleState.Started;
		battleEndTime = actionTime.AddSeconds(GVar.Instance.GetBattleTimeOnRank(GVar.Instance.user.battleRank));

		if( IsBluePrintBoostOn(BlueprintBonusType.AttackTimeIncrease) )
		{
			BlueprintBoost bp = GVar.Instance.user.GetBlueprintBoostData(BlueprintBonusType.AttackTimeIncrease);
			GVar.Instance.DebugText("Battle time boost: " + bp.bonusFactor);
			battleEndTime = battleEndTime.AddSeconds(bp.bonusFactor);
		}

		if (ControllerHelper.soundManager != null)
		{
			ControllerHelper.soundManager.StartBattle();
		}

		if (GVar.Instance.loadFromNet)
		{
			NetClient.SendCommand("BattleStarted", 0);
		}

		if (ShouldWePreloadOrShowAds ()) {
		}
	}
	
	/// <summary>
	/// Does nothing if the battle has already Ended or during replays. From Started it settles
	/// everything and sets Ended; from any other state it only clears the deployed flags and sets
	/// EndedFromPlanning. In both cases networked battles report to the server and the battle-kind
	/// flags are reset.
	/// </summary>
	public void EndBattle()
	{
		if (currentBattleState == BattleState.Ended || GVar.Instance.playerMap.GetCurrentMapMode () == PlayerMap.MapMode.ReplayHq )
		{
			return;
		}

		// Counted before the deployed slots are emptied further down; the count decides below
		// whether the rank changes at all.
		int amountOfSlotsUsed = 0;
		for (int i = 0; i < GVar.Instance.playerBase.unitSlots.Count; i++)
		{
			if( GVar.Instance.playerBase.unitSlots[i].isDeployed)
			{
				amountOfSlotsUsed++;
			}
		}
		
		// Ending before the battle started consumes nothing; clearing the flags returns the slots
		// to the player untouched.
		if (currentBattleState != BattleState.Started)
		{
			for (int i = 0; i < GVar.Instance.playerBase.unitSlots.Count; i++)
			{
				if( GVar.Instance.playerBase.unitSlots[i].isDeployed)
				{
					GVar.Instance.playerBase.unitSlots[i].isDeployed = false;
				}
			}
		}
		
		if (currentBattleState == BattleState.Started)
		{
			// Shields apply only outside wars: 90% or more destroyed gives 12 hours, 40% or more
			// gives 8 hours, and less gives none; the time uses DateTime.UtcNow rather than the
			// game timestamp.
			if (!GVar.Instance.warBattle)
			{
				if (buildingsDestroyedPercentage >= 0.90f)
				{
					GVar.Instance.enemyUser.shieldEndTime = DateTime.UtcNow.AddHours ( 12.0 );
					GVar.Instance.enemyUser.shieldActivatedInLastBattle = true;
					GVar.Instance.DebugText("0.9f destroyed. Shield end time: " + GVar.Instance.enemyUser.shieldEndTime);
				} 
				else
					if (buildingsDestroyedPercentage >= 0.40f)
				{
					GVar.Instance.enemyUser.shieldEndTime = DateTime.UtcNow.AddHours ( 8.0 );
					GVar.Instance.enemyUser.shieldActivatedInLastBattle = true;
					GVar.Instance.DebugText("0.4f destroyed. Shield end time: " + GVar.Instance.enemyUser.shieldEndTime);
				}
			}
			else
			{
				GVar.Instance.DebugText("War battle -> no shield activation");
			}

			bool doLargestPercentageUpdate = false;
			
			// Building health and resurrection are updated only when this attack beats the base's
			// best destruction so far, so a weaker later attack leaves the buildings as the
			// stronger one did.
			if( GVar.Instance.enemyBase.largestBuildingsDestroyedPercentage < buildingsDestroyedPercentage )
			{
				doLargestPercentageUpdate = true;
				GVar.Instance.enemyBase.largestBuildingsDestroyedPercentage = buildingsDestroyedPercentage;
			}

			for (int i = 0; i < GVar.Instance.enemyBase.baseBuildings.Count; i++)
			{
				if (GVar.Instance.enemyBase.baseBuildings[i].buildingType == Base.BuildingType.OilWell || GVar.Instance.enemyBase.baseBuildings[i].buildingType == Base.BuildingType.SupplyFactory )
				{
					GVar.Instance.enemyBase.baseBuildings[i].ReduceStolenResources();
				}
				
				if( doLargestPercentageUpdate )
				{
					GVar.Instance.enemyBase.baseBuildings[i].battleStats.healthAfterBattle = GVar.Instance.enemyBase.baseBuildings[i].battleStats.GetTempHealthAfterBattle();
					GVar.Instance.enemyBase.baseBuildings[i].battleStats.isResurrectionStarted = false;
				}
			}
			
			// bonusFactor is a percent of the full stolen amounts, overflow included: 2000 coins
			// at 10 gives 200. The UI gets the uncapped value, while the credit is limited to the
			// space left.
			if( IsBluePrintBoostOn( BlueprintBonusType.LootBonus ) )
			{
				BlueprintBoost bp = GVar.Instance.user.GetBlueprintBoostData( BlueprintBonusType.LootBonus );
				
				if( bp != null )
				{
					int coins = (int)(coinsGivenToPlayerPlusOverflow * ( bp.bonusFactor * 0.01f ) );
					int supplies = (int)(suppliesGivenToPlayerPlusOverflow * ( bp.bonusFactor * 0.01f ) );
					
					lootBonusCoinsForUI = coins;
					lootBonusSteelForUI = supplies;
					
					if( coins > GVar.Instance.user.HowMuchCanStillCollect( GameResource.ResourceType.Coins ) )
					{
						coins = GVar.Instance.user.HowMuchCanStillCollect( GameResource.ResourceType.Coins );
					}
					
					if( supplies > GVar.Instance.user.HowMuchCanStillCollect( GameResource.ResourceType.Supplies ) )
					{
						supplies = GVar.Instance.user.HowMuchCanStillCollect( GameResource.ResourceType.Supplies );
					}
					
					GVar.Instance.user.GiveResource( new GameResource( coins, GameResource.ResourceType.Coins ) );
					GVar.Instance.user.GiveResource( new GameResource( supplies, GameResource.ResourceType.Supplies ) );
					Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_BattleEnd, "|" + GameResource.ResourceType.Coins.ToString() + "|" + coins + "|" + GameResource.ResourceType.Supplies.ToString() + "|" + supplies);
				}
			}

			// Zeroed below when no unit slot was deployed, no card was used and the request slot
			// was not deployed.
			int rankChange = GetRankChangeForAttacker();
			
			if( amountOfSlotsUsed <= 0 )
			{
				if( usedCards != null && usedCards.Count > 0 )
				{
					
				}
				else
				{
					if( ! GVar.Instance.playerBase.requestUnitSlot.isDeployed )
					{
						GVar.Instance.DebugText("No units or cards used, no rank change");
						rankChange = 0;
					}
				}
			}

			if (!GVar.Instance.singlePlayerBattle)
			{
				if (GVar.Instance.playerMap.GetCurrentMapMode () == PlayerMap.MapMode.EnemyHq)
				{
					ControllerHelper.replay.TakeCommand(ReplayObject.ReplayCommandType.EndReplay, new ReplayObject.ReplayCommandParameters());
				}
				
				// int.MaxValue means the replay has no end command; it is marked with the version
				// "non-valid" but still saved.
				if( replayObject.FindReplayBattleEndFrame() == int.MaxValue)
				{
					GVar.Instance.DebugText("No end tag, non-valid replay!");
					replayObject.versionNumber = "non-valid";
				}

				GVar.Instance.enemyBase.SaveReplayObject(replayObject);
			
				// A rank change of 0 or more counts as an attacker win for achievements.
				if( rankChange > -1 )
				{
					GVar.Instance.achievementAgent.AddOneToAchievement(AchievementType.Strategist );
				}
				else
				{
					GVar.Instance.achievementAgent.AddOneToEnemyDefenceWins();
				}
				
				GVar.Instance.achievementAgent.AddOneToAchievement(AchievementType.Veteran );

				if( wasWarBattle )
				{
					GVar.Instance.achievementAgent.AddOneToAchievement(AchievementType.TourOfDuty );
				}
				
				GVar.Instance.dailyMissionAgent.RemoveXCounterFromTask(DailyMissionType.GainBullets, GetBuildingsDestroyedAsBullets());
				
				BattleLogEntry ble = new BattleLogEntry();
				// Read after SaveReplayObject above, so this line must stay after that call.
				ble.replayId = GVar.Instance.enemyBase.replayId - 1;
				ble.attackerName = GVar.Instance.user.name;
				ble.attackerId = GVar.Instance.user.userID;
				ble.attackerXpLevel = GVar.Instance.user.level;
				if (GVar.Instance.user.allianceId == 0)
				{
					ble.attackerAllianceName = string.Empty;
					ble.attackerAllianceId = 0;
					ble.attackerAllianceBanner = 0;
					ble.attackerAllianceFrame = 0;
				}
				else
				{
					ble.attackerAllianceName = GVar.Instance.user.allianceName;
					ble.attackerAllianceId = GVar.Instance.user.allianceId;
					ble.attackerAllianceBanner = GVar.Instance.user.allianceBannerNumber;
					ble.attackerAllianceFrame = GVar.Instance.user.allianceFrameNumber;
				}

				ble.defenderName = GVar.Instance.enemyUser.name;
				ble.defenderId = GVar.Instance.enemyUser.userID;
				ble.defenderXpLevel = GVar.Instance.enemyUser.level;
				if (GVar.Instance.enemyUser.allianceId == 0)
				{
					ble.defenderAllianceName = string.Empty;
					ble.defenderAllianceId = 0;
					ble.defenderAllianceBanner = 0;
					ble.defenderAllianceFrame = 0;
				}
				else
				{
					ble.defenderAllianceName = GVar.Instance.enemyUser.allianceName;
					ble.defenderAllianceId = GVar.Instance.enemyUser.allianceId;
					ble.defenderAllianceBanner = GVar.Instance.enemyUser.allianceBannerNumber;
					ble.defenderAllianceFrame = GVar.Instance.enemyUser.allianceFrameNumber;
				}

				ble.coinsStolen = coinsGivenToPlayerPlusOverflow;
				ble.suppliesStolen = suppliesGivenToPlayerPlusOverflow;
				ble.attackTime = GVar.Instance.timestamp;
				ble.wasWarBattle = wasWarBattle;
				if( wasRevengeBattle)
				{
					ble.hasBeenRevenged = true;
				}

				// 0.85 becomes 85; the maximum of 1.0 gives 100, which fits a byte.
				ble.victoryPercentage = (byte)(buildingsDestroyedPercentage * 100f);
				ble.rankDelta = (short)rankChange;
				// Computed from the ranks before GiveBattleRank runs below and without the double
				// rank boost, so the logged attacker rank can differ from the rank actually given.
				ble.attackerRankAfterAttack = Math.Max(GVar.Instance.user.battleRank + rankChange, 0);
				ble.defenderRankAfterAttack = Math.Max(GVar.Instance.enemyUser.battleRank - rankChange, 0);
				
				if( IsBluePrintBoostOn( BlueprintBonusType.AttackBoost ) )
				{
					ble.attackBoostPercentage = (int)GVar.Instance.user.GetBlueprintBoostData( BlueprintBonusType.AttackBoost ).bonusFactor;
				}
				
				GVar.Instance.achievementAgent.SetXToAchievementIfHigherThanCurrent( AchievementType.BattleRank, ble.attackerRankAfterAttack );
				GVar.Instance.achievementAgent.SetXToAchievementIfHigherThanCurrentForEnemy( AchievementType.BattleRank, ble.defenderRankAfterAttack );
				
				List<UnitBase.UnitType> unitTypesThatWereInAction = new List<UnitBase.UnitType>();
				List<byte> unitAmounts = new List<byte>();
				// Unit slot i is looked up at index i of the types and amounts recorded at battle
				// start; the request slot uses GetRequestSlotNumber() - 1.
				for( int i = 0; i < GVar.Instance.playerBase.unitSlots.Count; i++)
				{
					if( GVar.Instance.playerBase.unitSlots[i].isDeployed )
					{
						unitTypesThatWereInAction.Add( ControllerHelper.touchClicker.GetUnitTypeFromUnitTypesAtBattleStart(i) );
						unitAmounts.Add( ControllerHelper.battleSubMenu.GetUnitAmountsAtBattleStart(i) );
					}
				}
				
				if( GVar.Instance.playerBase.requestUnitSlot.isDeployed )
				{
					unitTypesThatWereInAction.Add( ControllerHelper.touchClicker.GetUnitTypeFromUnitTypesAtBattleStart(GVar.Instance.playerBase.GetRequestSlotNumber()-1) );
					unitAmounts.Add( ControllerHelper.battleSubMenu.GetUnitAmountsAtBattleStart(GVar.Instance.playerBase.GetRequestSlotNumber()-1) );
				}

				ble.usedUnits = unitTypesThatWereInAction.ToArray();
				ble.usedUnitsAmounts = unitAmounts.ToArray();
				ble.usedCards = usedCards.ToArray();

				if( ble.usedCards != null && ble.usedCards.Length > 0 )
				{
					GVar.Instance.playerBase.ForceCardSlotsReorder();
				}

				// A zero rank change, including one zeroed because nothing was deployed, keeps the
				// battle out of both logs; the attacker's copy is marked as already read.
				if (ble.rankDelta == 0)
				{
					GVar.Instance.DebugText("Didn't really attack, don't add to logs");	
				}
				else
				{
					GVar.Instance.enemyUser.AddBattleLogEntry(ble);

					// A shallow copy, so both entries share the same unit and card arrays.
					BattleLogEntry ble2 = ble.ShallowCopy();
					ble2.isCheckedInBattleLog = true;
					ble2.isCheckedInMessageLog = true;
					GVar.Instance.user.AddBattleLogEntry( ble2 );
				}

				// Outside wars the enemy loses the storage and HQ takes, truncated, but not the
				// producer takes; a positive rank change is doubled by the DoubleBattleRank boost,
				// while the enemy loses only the unboosted amount.
				if (!GVar.Instance.warBattle)
				{
					GVar.Instance.enemyUser.coins -= (int)coinsStolen;
					GVar.Instance.enemyUser.supplies -= (int)suppliesStolen;

					int moreBattleRankMultiplier = 1;
					if( rankChange > 0 && IsBluePrintBoostOn( BlueprintBonusType.DoubleBattleRank ) )
					{
						GVar.Instance.DebugText("Double battle rank boost on");
						moreBattleRankMultiplier = 2;
					}
					
					GVar.Instance.user.GiveBattleRank(rankChange * moreBattleRankMultiplier);

					GVar.Instance.enemyUser.GiveBattleRank(-rankChange);
				}
				else
				{
					// Any bullets win a war attack. Steel comes back as a percent of the train
					// prices of the deployed slots, capped by storage space: 5000 spent at 20
					// gives 1000.
					warBattleBullets = GetBuildingsDestroyedAsBullets();
					
					if( warBattleBullets > 0 )
					{
						warAttackResult = WarAttackResult.Won;
						TDGAMission.OnCompleted( "GoToRandomWarBattle" );
					}
					else
					{
						warAttackResult = WarAttackResult.Lost;
						TDGAMission.OnFailed( "GoToRandomWarBattle", "--" );
					}
					
					warAttackEnemyAllianceId = GVar.Instance.enemyUser.allianceId;

					GVar.Instance.DebugText("Destroyed percentage: " + buildingsDestroyedPercentage + " WAR BATTLE BULLETS: " + warBattleBullets);
					
					if (GetBuildingsDestroyedAsBullets() > 0)
					{
						GVar.Instance.user.AddAlreadyBeatenWarOpponent(GVar.Instance.enemyUser.userID);
					}
					
					int percent = GVar.Instance.GetWarSteelReturnPercent( warBattleBullets );
					
					if( percent > 0 )
					{
						int steelSpent = 0;
						
						for (int i = 0; i < GVar.Instance.playerBase.unitSlots.Count; i++)
						{
							if( GVar.Instance.playerBase.unitSlots[i].isDeployed)
							{
								steelSpent += GVar.Instance.playerBase.unitSlots[i].trainPrice;
							}
						}
						
						GVar.Instance.DebugText("Steel spent to units: " + steelSpent + " return percentage: " + percent);
						
						warSteelLoot = steelSpent * percent / 100;
						warSteelLoot = Math.Min(warSteelLoot, GVar.Instance.user.HowMuchCanStillCollect(GameResource.ResourceType.Supplies));
						GVar.Instance.user.GiveResource( new GameResource(warSteelLoot, GameResource.ResourceType.Supplies));
						Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_BattleEnd, "|" + GameResource.ResourceType.Supplies.ToString() + "|" + warSteelLoot);
					}
				}

				// The counter persists in PlayerPrefs and rises by one for each multiplayer battle
				// that ends after starting.
				int battleCount = PlayerPrefs.GetInt(PlayerPrefsKeys.FreeBattleCount, 0) + 1;
				PlayerPrefs.SetInt(PlayerPrefsKeys.FreeBattleCount, battleCount);
				Statistics.sendSuc(Statistics.MainID_Battle, Statistics.SubID_FreeBattle, string.Empty + GetBuildingsDestroyedAsBullets() + "|" + battleCount);
			}
			else
			{
				// Each attempt adds a try; a positive rank change unlocks the next mission, or the
				// next campaign when UnlockNextMission reports none.
				SinglePlayerMission mission = GVar.Instance.user.singlePlayerCampaigns[GVar.Instance.currentSinglePlayerCampaign].missions[GVar.Instance.currentSinglePlayerLevel];
				bool firstTimeRankChange = false;
				
				if(mission != null)
				{
					mission.tries = mission.tries + 1;
				}
				
				if( rankChange > 0 )
				{
					if( mission != null && mission.stars == 0 )
					{
						firstTimeRankChange = true;
					}
					bool campaignUnlocked = GVar.Instance.user.singlePlayerCampaigns[ GVar.Instance.currentSinglePlayerCampaign ].UnlockNextMission( GVar.Instance.currentSinglePlayerLevel );
					
					if( ! campaignUnlocked )
					{
						GVar.Instance.user.UnlockNextCampaign( GVar.Instance.currentSinglePlayerCampaign );
					}
				}
				
				// These totals lower the stock for the next attempt: InitEnemySinglePlayerCampaign
				// removes two from the enemy's stock for each one stolen, which is one from the
				// half that can be taken.
				mission.stolenCoins += coinsGivenToPlayerPlusOverflow;
				mission.stolenSupplies += suppliesGivenToPlayerPlusOverflow;
				
				int bullets = GetBuildingsDestroyedAsBullets();
				
				// Stars only rise; the achievement gets only the increase, so replaying a mission
				// for the same score adds nothing.
				if (bullets > mission.stars)
				{
					GVar.Instance.achievementAgent.AddXToAchievement(AchievementType.MyCampaign, bullets - mission.stars);
					
					mission.stars = bullets;
				}
				
				Dictionary<string, string> missionInfo = new Dictionary<string, string>();
				
				// Recomputed from the snapshot ranks, so it ignores the zeroing applied to
				// rankChange above.
				if( GetRankChangeForAttacker() >= 0 )
				{
					missionInfo.Add("Won","1");
					missionInfo.Add("WinnerHQLevel", GVar.Instance.playerBase.GetHQ().level.ToString());
                    TDGAMission.OnCompleted(mission.levelName);
				}
				else
				{
					missionInfo.Add("Won","0");
					missionInfo.Add("LoserHQLevel", GVar.Instance.playerBase.GetHQ().level.ToString());
                    TDGAMission.OnFailed(mission.levelName, "---");
				}
				
				missionInfo.Add("Percentage",(buildingsDestroyedPercentage * 100f).ToString());
				missionInfo.Add("CoinsStolen", coinsStolen.ToString());
				missionInfo.Add("SteelStolen", suppliesStolen.ToString());
				missionInfo.Add("CoinsMax", GetTotalPossibleCoinsAmount().ToString());
				missionInfo.Add("SteelMax", GetTotalPossibleSuppliesAmount().ToString());
				Statistics.sendSuc(Statistics.MainID_Battle, mission.levelName, string.Empty + (bullets) + "|" + mission.tries);
			}
			
			// Indexed by slot position through counter; index 7 is also set for the request slot
			// below.
			bool[] doesUnitSlotContainDeployedUnits = new bool[8];
			
			int counter = 0;
			bool playerBaseChanged = false;

			string sourceName = string.Empty;
			if (GVar.Instance.singlePlayerBattle)
			{
				SinglePlayerMission mission = GVar.Instance.user.singlePlayerCampaigns[GVar.Instance.currentSinglePlayerCampaign].missions[GVar.Instance.currentSinglePlayerLevel];
				if (mission != null)
				{
					sourceName = mission.levelName;
				}
			}
			else
			{
				sourceName = string.Empty + GVar.Instance.user.battleRank;
			}

			// Units in deployed slots are removed from the player's base and the slot is emptied;
			// undeployed slots keep their units.
			for (int i = 0; i < GVar.Instance.playerBase.unitSlots.Count; i++)
			{
				if( GVar.Instance.playerBase.unitSlots[i].isDeployed)
				{
					doesUnitSlotContainDeployedUnits[counter] = true;
					
					for( int n = 0; n< GVar.Instance.playerBase.unitSlots[i].ids.Count; n++)
					{
						GVar.Instance.playerBase.RemoveUnit(GVar.Instance.playerBase.unitSlots[i].ids[n]);
					}

					playerBaseChanged = true;
					Statistics.sendSuc(Statistics.MainID_UseItem, sourceName, GVar.Instance.playerBase.unitSlots[i].unitType.ToString());
					Dictionary<string, object> param = new Dictionary<string, object>();
					param.Add(sourceName,GVar.Instance.playerBase.unitSlots[i].unitType.ToString());
					TalkingDataGA.OnEvent (Statistics.MainID_UseItem, param);
					GVar.Instance.playerBase.unitSlots[i].Empty();
				}
				else
				{
					doesUnitSlotContainDeployedUnits[counter] = false;
				}
				counter++;
			}
			
			// The request slot is consumed only once its request was received, and is then marked
			// as received and used so it is not reused.
			if( GVar.Instance.playerBase.requestUnitSlot.isDeployed && GVar.Instance.playerBase.requestUnitSlot.currentState == Base.RequestUnitSlot.RequestState.RequestReceived)
			{
				for( int n = 0; n< GVar.Instance.playerBase.requestUnitSlot.ids.Count; n++)
				{
					GVar.Instance.playerBase.RemoveUnit(GVar.Instance.playerBase.requestUnitSlot.ids[n]);
				}
				GVar.Instance.playerBase.requestUnitSlot.SetRequestState(Base.RequestUnitSlot.RequestState.RequestReceivedAndUsed);

				GVar.Instance.playerBase.requestUnitSlot.unitType = UnitBase.UnitType.NONE;
				GVar.Instance.playerBase.requestUnitSlot.isDeployed = false;
				GVar.Instance.playerBase.requestUnitSlot.ids.Clear();
				doesUnitSlotContainDeployedUnits[7] = true;
			}
			
			if( playerBaseChanged)
			{
				GVar.Instance.playerBase.ForceUnitSlotsReorder();
			}

			unitSlotsThatWereDeployedDuringBattle = doesUnitSlotContainDeployedUnits;
			
			// Offline battles save into slot 2 and switch back to slot 1, leaving the current slot
			// as it was.
			if (!GVar.Instance.loadFromNet )
			{
				GVar.Instance.DebugText("For replay test: Save battle end");
				GVar.Instance.saveSystem.SetCurrentSaveSlotNumber(2);
				GVar.Instance.saveSystem.Save( true );
				GVar.Instance.saveSystem.SetCurrentSaveSlotNumber(1);
			}
			
			GVar.Instance.enemyLoadedFromServer = false;
			currentBattleState = BattleState.Ended;
		}
		else
		{
			currentBattleState = BattleState.EndedFromPlanning;
		}
		
		// Runs whether the battle started or ended from planning: each Tesla reports its remaining
		// charge, then the end command is sent, and war battles also request war info.
		if (GVar.Instance.loadFromNet) 
		{
			for (int i = 0; i < GVar.Instance.enemyBase.baseBuildings.Count; i++)
			{
				if (GVar.Instance.enemyBase.baseBuildings[i].buildingType == Base.BuildingType.Tesla )
				{
					NetClient.SendTeslaChargeLeftMessage(GVar.Instance.enemyBase.baseBuildings[i].id, ((Tesla)GVar.Instance.enemyBase.baseBuildings[i]).loadedAmount);
				}
			}

			NetClient.SendBattleEndCommand();
			
			if( GVar.Instance.warBattle )
			{
				NetClient.SendGetWarInfoCommand( GVar.Instance.user.allianceWarId );
			}
		}
		
		// Cleared so the next battle defaults to a multiplayer non-war battle unless set again.
		GVar.Instance.singlePlayerBattle = false;
		GVar.Instance.warBattle = false;
		GVar.Instance.revengeBattle = false;

		// Zero bullets records a failed battle in two static fields.
		if (GetBuildingsDestroyedAsBullets() == 0)
		{
			PaySDK.Show_onStart_BattleFail=true;
			PaySDK.nBattleFailCount++;
		}
	}

	/// <summary>
	/// Clears the planning flag first so Update cannot start a battle on the way out, then selects
	/// save slot 1 and loads the next scene.
	/// </summary>
	public void BackToHome()
	{
		ResetIsStartBattlePlanningDone();

		currentBattleState = BattleState.BattleFinished;
		GVar.Instance.saveSystem.SetCurrentSaveSlotNumber(1);
		GVar.Instance.returningToOwnBase = true;
		GVar.Instance.wasJustInBattle = true;

		if( ShouldWePreloadOrShowAds() )
		{
		}
		
		GVar.Instance.LoadLevel(SceneHelper.GetNameOfNextSceneToLoad());
	}

	public void ResetIsStartBattlePlanningDone()
	{
		isStartBattlePlanningDone = false;
	}
	
	/// <summary>
	/// Only Rush and Nuke open the 4-second wait; other cards have no effect here, and recording
	/// cards for the log is done by MarkCardAsUsed.
	/// </summary>
	public void BattleCardUsed( BattleCardBase.CardType cardType )
	{
		if( cardType == BattleCardBase.CardType.Rush || cardType == BattleCardBase.CardType.Nuke )
		{
			battleCardWaitTime = GVar.Instance.timestamp + new TimeSpan( 0, 0, 4 );
		}
	}
	
	/// <summary>
	/// The blueprint roll happens first, only in live multiplayer; the return value is the loot
	/// ceiling for storage and producer types, and 0 for other types or ids without a ceiling.
	/// </summary>
	public float BuildingDestroyed(Base.BuildingType buildingType, int buildingId)
	{
		if( ! GVar.Instance.singlePlayerBattle && GVar.Instance.playerMap.GetCurrentMapMode () != PlayerMap.MapMode.ReplayHq)
		{
			CheckForBlueprint( buildingType, buildingId );
		}
		
		if (buildingType == Base.BuildingType.Vault)
		{
			return VaultDestroyed(buildingId);
		} 
		if (buildingType == Base.BuildingType.SupplyDepot)
		{
			return SupplyDepotDestroyed(buildingId);
		} 
		if (buildingType == Base.BuildingType.OilWell)
		{
			return OilWellDestroyed(buildingId);
		} 
		if (buildingType == Base.BuildingType.SupplyFactory)
		{
			return SupplyFactoryDestroyed(buildingId);
		}
		
		return 0f;
	}

	void CheckForBlueprint( Base.BuildingType buildingType, int buildingId )
	{
		if( blueprintRandom != null && blueprintsGotFromThisBattle < GVar.Instance.maxBlueprintsInBattle)
		{
			float multiplier = 1f;
			
			if( IsBluePrintBoostOn( BlueprintBonusType.BlueprintFind ) )
			{
				BlueprintBoost bp = GVar.Instance.user.GetBlueprintBoostData( BlueprintBonusType.BlueprintFind );
				
				if( bp != null )
				{
					multiplier = bp.bonusFactor;
				}
			}
			
			// The roll is drawn before the type check, so every destroyed building consumes one
			// draw and a drop consumes one more, which ties the sequence to the order of
			// destruction.
			int roll = blueprintRandom.Next(0, 100);
			
			if ( buildingType != Base.BuildingType.HQ)
			{
				// roll is 0 to 99, so the drop chance is the probability times the multiplier, in
				// percent. Example: 5 with a multiplier of 2 drops when roll is 90 or more, which
				// is 10%. Drops stop once maxBlueprintsInBattle is reached.
				if( roll >= 100f - GVar.Instance.normalBuildingBlueprintProbability * multiplier )
				{
					BlueprintType newBp = GetRandomBlueprintType(blueprintRandom);
					GVar.Instance.user.AddBlueprint( newBp, 1, true );
					blueprintsGotFromThisBattle++;
					
					if( blueprintsGotFromThisBattleForUI.ContainsKey( newBp ))
					{
						blueprintsGotFromThisBattleForUI[newBp] += 1;
					}
					else
					{
						blueprintsGotFromThisBattleForUI.Add(newBp, 1);
					}
					
					ControllerHelper.buildingController.DoBlueprintParticle( buildingId, newBp );
				}
			}
			else
			{
				// The same threshold rule as above, using the HQ probability.
				if( roll >= 100f - GVar.Instance.hqBlueprintProbability * multiplier )
				{
					BlueprintType newBp = GetRandomBlueprintType(blueprintRandom);
					GVar.Instance.user.AddBlueprint( newBp, 1, true );
					blueprintsGotFromThisBattle++;
					
					if( blueprintsGotFromThisBattleForUI.ContainsKey( newBp ))
					{
						blueprintsGotFromThisBattleForUI[newBp] += 1;
					}
					else
					{
						blueprintsGotFromThisBattleForUI.Add(newBp, 1);
					}
					
					ControllerHelper.buildingController.DoBlueprintParticle( buildingId, newBp );
				}
			}
		}
	}

	/// <summary>
	/// The non-gold share is split into three equal bands: gold 10 gives bands of 30, so 0–29 is
	/// Red, 30–59 Green, 60–89 Blue and 90–99 Gold. The integer-division remainder goes to Gold:
	/// gold 5 gives 31, and 93–99 is Gold.
	/// </summary>
	public BlueprintType GetRandomBlueprintType( System.Random rand)
	{
		int roll = rand.Next(0, 100);
		
		int amountOfTypes = ( 100 - GVar.Instance.goldBlueprintProbability ) / 3;
		
		if( roll >= 0 && roll < amountOfTypes )
		{
			return BlueprintType.Red;
		}
		
		if( roll >= amountOfTypes && roll < amountOfTypes*2 )
		{
			return BlueprintType.Green;
		}
		
		if( roll >= amountOfTypes*2 && roll < amountOfTypes*3 )
		{
			return BlueprintType.Blue;
		}

		return BlueprintType.Gold;
	}
	
	/// <summary>
	/// Returns the vault's full ceiling even when the payout clamp then lowers coinsStolen.
	/// </summary>
	float VaultDestroyed(int buildingId)
	{
		if (vaultStealMax.ContainsKey(buildingId))
		{
			float vaultCoinsToSteal = (float)vaultStealMax[buildingId];
			coinsStolen += vaultCoinsToSteal;
			
			GiveFullStolenResourcesToPlayer();
		
			return vaultCoinsToSteal;
		}
		
		return 0;
	}
	
	float SupplyDepotDestroyed(int buildingId)
	{
		if (supplyDepotStealMax.ContainsKey(buildingId))
		{
			float depotSuppliesToSteal = (float)supplyDepotStealMax[buildingId];
			suppliesStolen += depotSuppliesToSteal;
		
			GiveFullStolenResourcesToPlayer();
			
			return depotSuppliesToSteal;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Oil well coins go into their own total, which the overflow clamp does not touch.
	/// </summary>
	float OilWellDestroyed(int buildingId)
	{
		if (oilWellStealMax.ContainsKey(buildingId))
		{
			int oilWellCoinsToSteal = oilWellStealMax[buildingId];
			oilWellCoinsStolen += oilWellCoinsToSteal;
			
			GiveFullStolenResourcesToPlayer();
			
			return oilWellCoinsToSteal;
		}
		
		return 0;
	}
	
	float SupplyFactoryDestroyed(int buildingId)
	{
		if (supplyFactoryStealMax.ContainsKey(buildingId))
		{
			int supplyFactorySuppliesToSteal = supplyFactoryStealMax[buildingId];
			supplyFactorySuppliesStolen += supplyFactorySuppliesToSteal;
			
			GiveFullStolenResourcesToPlayer();
		
			return supplyFactorySuppliesToSteal;
		}
		
		return 0;
	}

	/// <summary>
	/// Adds the HQ's full amounts and reports them through the out parameters; the return value is
	/// their sum.
	/// </summary>
	public float HQDestroyed(out float coins, out float supplies)
	{
		if( ! GVar.Instance.singlePlayerBattle && GVar.Instance.playerMap.GetCurrentMapMode () != PlayerMap.MapMode.ReplayHq)
		{
			CheckForBlueprint(Base.BuildingType.HQ, GVar.Instance.enemyBase.GetHQ().id);
		}

		float maxCoins = maxCoinsInHQ;
		float maxSupplies = maxSuppliesInHQ;
		
		coinsStolen += maxCoins;
		suppliesStolen += maxSupplies;
		
		GiveFullStolenResourcesToPlayer();
		
		coins = maxCoins;
		supplies = maxSupplies;
		
		return maxCoins + maxSupplies;
	}

	/// <summary>
	/// Pays out the difference between everything stolen and what has already been credited, up to
	/// the space left. Any shortfall is attempted again on the next call: with 1500 stolen and 1000
	/// space, 1000 is credited; when stolen later reaches 2000, another 1000 is attempted. Only
	/// attacks on an enemy base credit the player, but the credited totals advance in every mode.
	/// </summary>
	private void GiveFullStolenResourcesToPlayer()
	{
		// Just a check: Make sure the coin and supply bags didn't overflow
		if (suppliesStolen > GetTotalPossibleSuppliesAmount())
		{
			suppliesStolen = GetTotalPossibleSuppliesAmount();
		}
		if (coinsStolen > GetTotalPossibleCoinsAmount())
		{
			coinsStolen = GetTotalPossibleCoinsAmount();
		}
		
		// End check
		int suppliesToGivePlayer = (int)(suppliesStolen + supplyFactorySuppliesStolen - SuppliesGivenToPlayer);
		
		if (suppliesToGivePlayer >= 1)
		{
			int suppliesForPlayerCollected = suppliesToGivePlayer;
			
			if( suppliesForPlayerCollected > GVar.Instance.user.HowMuchCanStillCollect( GameResource.ResourceType.Supplies ))
			{
				suppliesForPlayerCollected = GVar.Instance.user.HowMuchCanStillCollect( GameResource.ResourceType.Supplies );
			}

			if( GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq )
			{
				GVar.Instance.user.GiveResource(new GameResource(suppliesForPlayerCollected, GameResource.ResourceType.Supplies));
				Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_Battle, "|" + GameResource.ResourceType.Supplies.ToString() + "|" + suppliesForPlayerCollected);
			}
			
			SuppliesGivenToPlayer += suppliesForPlayerCollected;
		}
		
		// Holds the full stolen amount, producer takes included, whatever the storage space.
		suppliesGivenToPlayerPlusOverflow = (int)(suppliesStolen + supplyFactorySuppliesStolen);
		
		int coinsToGivePlayer = (int)(coinsStolen + oilWellCoinsStolen - coinsGivenToPlayer);
		
		if (coinsToGivePlayer >= 1)
		{
			int coinsForPlayerCollected = coinsToGivePlayer;
			
			if( coinsForPlayerCollected > GVar.Instance.user.HowMuchCanStillCollect( GameResource.ResourceType.Coins ))
			{
				coinsForPlayerCollected = GVar.Instance.user.HowMuchCanStillCollect( GameResource.ResourceType.Coins );
			}
			
			if( GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq )
			{
				GVar.Instance.user.GiveResource(new GameResource(coinsForPlayerCollected, GameResource.ResourceType.Coins));
				Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_Battle, "|" + GameResource.ResourceType.Coins.ToString() + "|" + coinsForPlayerCollected);
			}

			coinsGivenToPlayer += coinsForPlayerCollected;
		}
		
		coinsGivenToPlayerPlusOverflow = (int)(coinsStolen + oilWellCoinsStolen);
	}

	/// <summary>
	/// The ceiling for coinsStolen in GiveFullStolenResourcesToPlayer; oil well ceilings are
	/// included even though oil well takes are tracked separately.
	/// </summary>
	public int GetTotalPossibleCoinsAmount()
	{
		int oilWellCoinSum = 0;
		foreach (KeyValuePair<int, int> pair in oilWellStealMax)
		{
			oilWellCoinSum += pair.Value;
		}
		
		int vaultCoinSum = 0;
		foreach (KeyValuePair<int, int> pair in vaultStealMax)
		{
			vaultCoinSum += pair.Value;
		}
		
		return maxCoinsInHQ + vaultCoinSum + oilWellCoinSum;
	}
	
	public int GetTotalPossibleSuppliesAmount()
	{
		int supplyFactorySuppliesSum = 0;
		foreach (KeyValuePair<int, int> pair in supplyFactoryStealMax)
		{
			supplyFactorySuppliesSum += pair.Value;
		}
		
		int supplyDepotSuppliesSum = 0;
		foreach (KeyValuePair<int, int> pair in supplyDepotStealMax)
		{
			supplyDepotSuppliesSum += pair.Value;
		}
		
		return maxSuppliesInHQ + supplyDepotSuppliesSum + supplyFactorySuppliesSum;
	}	
	
	/// <summary>
	/// Each lookup returns 0 for an id without a ceiling.
	/// </summary>
	public int GetVaultStealMax(int id)
	{
		if (vaultStealMax != null && vaultStealMax.ContainsKey(id))
		{
			return vaultStealMax[id];
		}
		
		return 0;
	}
	
	public int GetSupplyDepotStealMax(int id)
	{
		if (supplyDepotStealMax != null && supplyDepotStealMax.ContainsKey(id))
		{
			return supplyDepotStealMax[id];
		}
		
		return 0;
	}
	
	public int GetOilWellStealMax(int id)
	{
		if (oilWellStealMax != null && oilWellStealMax.ContainsKey(id))
		{
			return oilWellStealMax[id];
		}
		
		return 0;
	}
	
	public int GetSupplyFactoryStealMax(int id)
	{
		if (supplyFactoryStealMax != null && supplyFactoryStealMax.ContainsKey(id))
		{
			return supplyFactoryStealMax[id];
		}
		
		return 0;
	}

	/// <summary>
	/// Uses the snapshot ranks and the current percentage, so the result follows
	/// buildingsDestroyedPercentage as it changes.
	/// </summary>
	public int GetRankChangeForAttacker()
	{
		int rankChangeAmount = EloRanking.GetAttackerRankChange(originalAttackerRank, originalDefenderRank, buildingsDestroyedPercentage);
		
		return rankChangeAmount;
	}

	public int GetBuildingsDestroyedAsBullets()
	{
        return GVar.Instance.TurnDestroyPercentageToBullets( buildingsDestroyedPercentage );
	}

	public void MarkCardAsUsed( BattleCardBase.CardType ct )
	{
		usedCards.Add( ct );
	}

	/// <summary>
	/// Produces "id,value " pairs for factories, oil wells, vaults and depots in that order, with a
	/// trailing space, such as "12,50 7,300 ".
	/// </summary>
	public string GetBuildingResourceString()
	{
		string text = string.Empty;
		
		foreach( KeyValuePair<int, int> kvp in supplyFactoryStealMax )
		{
			text += kvp.Key + "," + kvp.Value + " ";
		}
		
		foreach( KeyValuePair<int, int> kvp in oilWellStealMax )
		{
			text += kvp.Key + "," + kvp.Value + " ";
		}
		
		foreach( KeyValuePair<int, int> kvp in vaultStealMax )
		{
			text += kvp.Key + "," + kvp.Value + " ";
		}
		
		foreach( KeyValuePair<int, int> kvp in supplyDepotStealMax )
		{
			text += kvp.Key + "," + kvp.Value + " ";
		}
		
		return text;
	}
	
	/// <summary>
	/// Outside replays it collects the attacker's five attack-side boosts from the user and three
	/// defence-side boosts from the enemy at checkTime. In replays it returns the replay's stored
	/// list itself, or an empty list when the replay or its list is missing.
	/// </summary>
	public List<BlueprintBonusType> GetBlueprintBoostsActiveInThisBattle( System.DateTime checkTime )
	{
		if (GVar.Instance.playerMap.GetCurrentMapMode() != PlayerMap.MapMode.ReplayHq )
		{
			List<BlueprintBonusType> boosts = new List<BlueprintBonusType>();
			
			if( GVar.Instance.user.IsBlueprintBoostActive( BlueprintBonusType.AttackBoost, checkTime ) )
			{
				boosts.Add( BlueprintBonusType.AttackBoost );
			}
			
			if( GVar.Instance.user.IsBlueprintBoostActive( BlueprintBonusType.AttackTimeIncrease, checkTime ) )
			{
				boosts.Add( BlueprintBonusType.AttackTimeIncrease );
			}
			
			if( GVar.Instance.user.IsBlueprintBoostActive( BlueprintBonusType.BlueprintFind, checkTime ) )
			{
				boosts.Add( BlueprintBonusType.BlueprintFind );
			}
			
			if( GVar.Instance.user.IsBlueprintBoostActive( BlueprintBonusType.DoubleBattleRank, checkTime ) )
			{
				boosts.Add( BlueprintBonusType.DoubleBattleRank );
			}
			
			if( GVar.Instance.user.IsBlueprintBoostActive( BlueprintBonusType.LootBonus, checkTime ) )
			{
				boosts.Add( BlueprintBonusType.LootBonus );
			}
			
			if( GVar.Instance.enemyUser.IsBlueprintBoostActive( BlueprintBonusType.DefenceBoost, checkTime ) )
			{
				boosts.Add( BlueprintBonusType.DefenceBoost );
			}
			
			if( GVar.Instance.enemyUser.IsBlueprintBoostActive( BlueprintBonusType.SteelMillBoost, checkTime ) )
			{
				boosts.Add( BlueprintBonusType.SteelMillBoost );
			}
			
			if( GVar.Instance.enemyUser.IsBlueprintBoostActive( BlueprintBonusType.GoldMineBoost, checkTime ) )
			{
				boosts.Add( BlueprintBonusType.GoldMineBoost );
			}
			
			return boosts;
		}
		else
		{
			ReplayObject replayObject = GVar.Instance.playerBase.GetReplayObject(GVar.Instance.playerBase.playReplayId);
			
			if( replayObject != null )
			{
				if( replayObject.blueprintBonusTypes != null )
				{
					return replayObject.blueprintBonusTypes;
				}
				else
				{
					return new List<BlueprintBonusType>();
				}
			}
			else
			{
				return new List<BlueprintBonusType>();
			}
			
		}
	}

	public Dictionary<BlueprintType, int> GetBlueprintsGotFromThisBattle()
	{
		return blueprintsGotFromThisBattleForUI;
	}

	bool ShouldWePreloadOrShowAds()
	{
        // Skip ads for the first few levels
        if (GVar.Instance.user.level > 3 && GVar.Instance.user.skipAfterBattleAds < 1) 
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Moves from Planning to Started to Ended, or from Planning straight to EndedFromPlanning;
	/// BackToHome sets BattleFinished.
	/// </summary>
	public enum BattleState
	{
		Planning,
		Started,
		Ended,
		EndedFromPlanning,
		BattleFinished
	}
}
