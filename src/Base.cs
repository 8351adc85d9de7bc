/*
 * Holds the whole state of one player base and the operations that change it: buildings,
 * destroyables, units, unit training slots, a separate request slot for donated troops, battle
 * cards and card development slots, plus per-type unit and card levels. Most methods scan these
 * plain lists by id or type and change entries in place. Many also call the GVar singleton for
 * prices, the user's resources, the map and the map mode, and call NetClient, Statistics and the
 * achievement and mission agents for side effects. Unit and card slots are addressed by 1-based
 * slot numbers that map to list index slot-1, while the request slot is reached through a fixed
 * number instead. Training and development queues are chains of start and completion times that
 * cancel, boost and finish operations shift and then re-sort by completion time. The second
 * namespace holds the slot and level-entry classes and the enums these methods switch on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Base.Core { public class Base
{
	//used for storing the first position that a unit can spawn in the training building if the player doesn't specify one as he clicks
	private readonly int requestSlotMagicNumber = 8;
	
	/// <summary>
	/// Every building lookup below scans this list in order, so "first" results such as the first
	/// HQ or the first free construction yard follow insertion order; SetBuildingsArray replaces
	/// the list wholesale.
	/// </summary>
	public List<BuildingBase> baseBuildings;
	
	/// <summary>
	/// Unit objects created when a slot finishes training, when troops are donated or when a slot
	/// is filled directly; RemoveUnit deletes by id and GetUnitWithId searches by id.
	/// </summary>
	public List<UnitBase> baseUnits;

	/// <summary>
	/// Removable obstacles, kept apart from buildings; a construction yard records one of their ids
	/// while it is clearing it.
	/// </summary>
	public List<DestroyableBase> baseDestroyables;
	
	/// <summary>
	/// Training queue entries, addressed from outside as slot numbers 1..Count.
	/// ReorderUnitSlotsAfterRemoval sorts them by completion time, so a slot number can refer to a
	/// different entry after a cancel or removal.
	/// </summary>
	public List<UnitSlot> unitSlots;

	/// <summary>
	/// Separate slot for donated troops, reached through requestSlotMagicNumber rather than a list
	/// position; it starts with type NONE, an empty id list and damage, health and size levels of
	/// 1.
	/// </summary>
	public RequestUnitSlot requestUnitSlot;
	
	/// <summary>
	/// Card objects searched by type; RemoveFirstActivatedBattleCardOfType deletes only an
	/// activated card of a type.
	/// </summary>
	public List<BattleCardBase> baseBattleCards;

	/// <summary>
	/// Development queue for cards. It is created in FirstTimeInit rather than in the constructor,
	/// so the card-slot methods need that call, or an assignment, before they run.
	/// </summary>
	public List<CardSlot> cardSlots;
	
	/// <summary>
	/// Timed event store; whenever a training or development queue is shifted or boosted, its
	/// completion events are moved from the old time to the new time.
	/// </summary>
	public GameEventSystem gameEventSystem;

	/// <summary>
	/// These caps start at the same bases that RecalculateStorage uses: 1000 coins, 1000 supplies
	/// and 0 alliance money.
	/// </summary>
	public int maxCoinsStorage = 1000;
	public int maxSupplyStorage = 1000;
	public int maxAllianceMoneyStorage = 0;
	
	/// <summary>
	/// Next id handed out by AddBuilding. It starts at 100 and advances on every AddBuilding call.
	/// </summary>
	public int buildingId = 100;
	/// <summary>
	/// Next unit id. GetCurrentUnitIdAndIncreaseAfter returns it and then increments it, so the
	/// first unit gets id 1.
	/// </summary>
	public int unitId = 1;
	
	public float largestBuildingsDestroyedPercentage = 0;

	/// <summary>
	/// Holds one entry per UnitBase.UnitType value. It is filled in the constructor and resized by
	/// RecheckValuesThatMightChangeInGameUpdates. The level getters search it by type and do not
	/// index it by enum value.
	/// </summary>
	public UnitLevelsEntry[] currentUnitLevels;
	
	/// <summary>
	/// ChangeTerrain compares this with the new value, so the map refreshes run only when the
	/// terrain really changes; an unset field holds Sand, the enum's zero value.
	/// </summary>
	public TerrainType terrainType;
	//serialize

	// used for people we attack
	public List<ReplayObject> replayObjects;

	// just a temp memory var
	public int replayId = 0;
	public int playReplayId;

	//move this to gvar if it is needed later.
	//used for copying battlecardbase type to base
	public BattleCardLevelsEntry[] currentBattleCardLevels;
	
	// constructor
	public Base()
	{
		baseBuildings = new List<BuildingBase>();	
		baseUnits = new List<UnitBase>();	
		baseDestroyables = new List<DestroyableBase>();
		unitSlots = new List<UnitSlot>();
		// The request slot begins empty with levels 1, 1, 1, matching what RequestUnitSlot.Empty
		// later restores.
		requestUnitSlot = new RequestUnitSlot(UnitBase.UnitType.NONE, new List<int>(), 1, 1, 1);
		baseBattleCards = new List<BattleCardBase>();
		gameEventSystem = new GameEventSystem();

		// Enum.GetValues lists every declared value, NONE included, so the array holds one entry
		// per enum member, each with all levels at 1.
		currentUnitLevels = new UnitLevelsEntry[Enum.GetValues(typeof(UnitBase.UnitType)).Length];
		int i = 0;
		foreach(UnitBase.UnitType ut in Enum.GetValues(typeof(UnitBase.UnitType)))
		{
			currentUnitLevels[i] = new UnitLevelsEntry(ut);
			i++;
		}
		// Card levels are laid out the same way: one entry per CardType value, each at level 1.
		currentBattleCardLevels = new BattleCardLevelsEntry[Enum.GetValues(typeof(BattleCardBase.CardType)).Length];
		i = 0;
		foreach(BattleCardBase.CardType d in Enum.GetValues(typeof(BattleCardBase.CardType)))
		{
			currentBattleCardLevels[i] = new BattleCardLevelsEntry(d);
			i++;
		}
	}
	
	// terrain change
	public void ChangeTerrain(TerrainType newTerrainType, bool informServer)
	{			
		// The block map reload and both terrain hooks run only on an actual change. The block map
		// is read before the two ChangeStuffWhenTerrainChange calls.
		if(terrainType != newTerrainType)
		{
			terrainType = newTerrainType;
			ControllerHelper.resourceGUI.ReadBaseBlockMap(GVar.Instance.user.currentLayout);
			ControllerHelper.resourceGUI.ChangeStuffWhenTerrainChange();
			ControllerHelper.civilianController.ChangeStuffWhenTerrainChange();
		}
		
		// The server is informed whenever the caller asks, even when the terrain already was the
		// requested one.
		if (informServer) InformServerAboutTerrainChange(newTerrainType);
	}
	
	//serialize
	public void InformServerAboutTerrainChange(TerrainType newTerrainType)
	{			
		// Sends only when the game runs against the network; offline play changes local state
		// alone.
		if (GVar.Instance.loadFromNet) NetClient.SendTerrainChangeCommand(newTerrainType);
	}
	
	
	// terrain unlock
	public ActionResult UnlockTerrain(TerrainType terrainTypeToUnlock)
	{
		// The price comes from GVar's medal table for that terrain. With fewer medals than the
		// price, nothing changes and NotEnoughMedals is returned.
		if (GVar.Instance.user.medals < GVar.Instance.terrainPricesInMedals[terrainTypeToUnlock]) return ActionResult.NotEnoughMedals;

		// The terrain is recorded as unlocked before the medals are charged; both steps happen
		// only after the price check has passed.
		GVar.Instance.user.unlockedTerrains.Add(terrainTypeToUnlock);
		int valueUsed = GVar.Instance.terrainPricesInMedals[terrainTypeToUnlock];//for statistics purposes only
		GVar.Instance.user.UseResource(new GameResource(valueUsed, GameResource.ResourceType.Medals));
		// The statistics text is terrain|Medals|price, for example "Snow|Medals|50" for a 50-medal
		// unlock of Snow.
		Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_UnlockTerrain, terrainTypeToUnlock+"|"+ GameResource.ResourceType.Medals + "|" + valueUsed);
		TDGAItem.OnPurchase(Statistics.SubID_UnlockTerrain, (int)terrainTypeToUnlock, valueUsed);
		
		// The server learns of the unlock through the command name ThemeUnlocked, with the
		// terrain's enum number as the argument.
		if(GVar.Instance.loadFromNet) {NetClient.SendCommand("ThemeUnlocked", (int)terrainTypeToUnlock);}
		
		return ActionResult.Ok;
	}

	//serialize
	public void AddNewReplayObject(ReplayObject replayObject)
	{
		// Null input is ignored. The list is created lazily on the first real replay, so an unset
		// replayObjects stays null until then.
		if(replayObject != null)
		{
			if(replayObjects == null)
			{
				replayObjects = new List<ReplayObject>(); 
			}
			
			replayObjects.Add(replayObject);
		}
	}
	
	//serialize
	public void SaveReplayObject(ReplayObject replayObject)
	{
		if(replayObject != null)
		{
			if(replayObjects == null)
			{
				replayObjects = new List<ReplayObject>(); 
			}	

			//this sets the id, so after this call the id is set
			replayObject.SaveReplay();
			
			//gvar.maxgenerated
			if(replayObjects.Count > 3)
			{
				int index = 0;
				// The scan uses index 0 as the first candidate and replaces it only on a strictly
				// smaller id, so on ties the earliest entry is the one removed.
				int minId = replayObjects[0].replayId;
				for(int i = 1; i < replayObjects.Count; i++)
				{
					if(replayObjects[i].replayId < minId)
					{
						minId = replayObjects[i].replayId;
						index = i;
					}
				}
				replayObjects.RemoveAt(index);
			}
		}
	}
	
	//serialize
	public ReplayObject GetReplayObject(int replayId)
	{
		// Returns the first replay whose id matches and whose versionNumber equals the fixed
		// string below. A matching id with any other version gives null, as do a null list and an
		// unknown id.
		if(replayObjects != null)
		{
			for(int i = 0; i < replayObjects.Count; i++)
			{
				if(replayObjects[i].replayId == replayId)
				{
					if(replayObjects[i].versionNumber=="2.3.0.0")
					{
						return replayObjects[i];
					}
				}
			}
		}
		
		return null;
	}
	
	public int GetCurrentUnitIdAndIncreaseAfter()
	{
		// Post-increment: the current counter is returned and then advanced, so consecutive calls
		// give 1, 2, 3 and so on.
		return unitId++;
	}
	
	/// <summary>
	/// Reserves a block of consecutive ids. With unitId at 5 and howManyIds 3 it returns {5, 6, 7}
	/// and leaves unitId at 8. A count of 0 returns an empty array and changes nothing.
	/// </summary>
	public int[] GetNextXUnitIdsAndIncreaseAfter(byte howManyIds)
	{
		int[] idArray = new int[howManyIds];
		
		for(int i = 0; i < howManyIds; i++)
		{
			idArray[i] = GetCurrentUnitIdAndIncreaseAfter();
		}
		
		return idArray;
	}
	
	//method to instantiate new levels for a unit type, to 1 for old players
	public void RecheckValuesThatMightChangeInGameUpdates()
	{
		int numberOfUnitTypes = Enum.GetValues(typeof(UnitBase.UnitType)).Length; // we count the unittypes;
		
		//this checks if this instance has enough room to hold new UnitType instances for further updates
		if(numberOfUnitTypes!=currentUnitLevels.Length)
		{
			//we create a new UnitLevelsEntry array
			UnitLevelsEntry[] newCurrentUnitLevels = new UnitLevelsEntry[numberOfUnitTypes];
			
			int i = 0;//we use this index to move the contents of the current array into the new one in the forecah below
			foreach(UnitBase.UnitType ut in Enum.GetValues(typeof(UnitBase.UnitType)))
			{
				// Existing entries are matched by type, not by position, so saved levels survive
				// when enum values are added. For example, with an old array [Rifleman, Grenadier]
				// and one new type appended to the enum, both old entries keep their levels and
				// the new type gets a fresh entry at level 1.
				int index = Array.FindIndex(currentUnitLevels, element => element.type == ut);
				
				if(index != -1 ) newCurrentUnitLevels[i] = currentUnitLevels[index];//if it exists we keep it as it is
				else  newCurrentUnitLevels[i] = new UnitLevelsEntry(ut);// we add a new unitlevel with value 1
				
				i++;
			}
			
			// The new array follows enum order, whatever order the old one had.
			currentUnitLevels = newCurrentUnitLevels;
		}
	}

	// game initializer
	public void FirstTimeInit()
	{
		// Creates as many empty unit slots as the HQ allows, or as GVar's first table entry gives
		// when there is no HQ, and sets each index to its position. The slots are appended to the
		// existing unitSlots list.
		for (int i = 0; i < GetMaxUnitSlots(); ++i)
		{
			unitSlots.Add(new UnitSlot(UnitBase.UnitType.NONE));
			unitSlots[i].index = i;
		}

		// cardSlots is created fresh here; its size comes from the technology center's level
		// through GetMaxBattleCardSlots.
		cardSlots = new List<CardSlot>();
		for(int i = 0; i < GetMaxBattleCardSlots(); ++i)
		{
			cardSlots.Add(new CardSlot());
			cardSlots[i].index = i;
		}
	}
	
	
	#region Buildings
	public BuildingBase[] GetBuildingsArray()
	{
		// Returns a snapshot copy, so changing the array does not change the list.
		return baseBuildings.ToArray();
	}
	
	public void SetBuildingsArray(BuildingBase[] newArray)
	{
		// Replaces the list with a copy of the given array; buildingId is not adjusted here.
		baseBuildings = new List<BuildingBase>(newArray);
	}
	
	//serialize
	public void AddBuildingImmediately(BuildingType newBuilding)
	{
		// AddBuilding appends to the end of baseBuildings, so the last entry is the building just
		// created, and that building is finished at once.
		AddBuilding(newBuilding);
		GetLatestAddedBuilding().ForceFinishBuildingNow();
	}
	
	//serialize
	public void AddBuilding(BuildingType newBuilding)
	{
		// Uses GVar's current timestamp as the build start time.
		AddBuilding(newBuilding, GVar.Instance.timestamp);
	}
	//serialize
	public void AddBuilding(BuildingType newBuilding, DateTime buildTime)
	{
		// Each supported type maps to its own subclass, built with the current buildingId. Both
		// construction yard types share one class that is passed the requested type. Types with no
		// case here, such as GiftBox01 or NONE, add nothing.
		switch (newBuilding)
		{
		case BuildingType.AABattery:baseBuildings.Add(new AABattery(buildingId, buildTime));break;
		case BuildingType.AAMine:baseBuildings.Add(new AAMine(buildingId, buildTime));break;
		case BuildingType.AllianceBuilding: baseBuildings.Add(new AllianceBuilding(buildingId, buildTime));break;
		case BuildingType.APMine:baseBuildings.Add(new APMine(buildingId, buildTime));break;
		case BuildingType.ATGun:baseBuildings.Add(new ATGun(buildingId, buildTime));break;
		case BuildingType.ATMine:baseBuildings.Add(new ATMine(buildingId, buildTime));break;
		case BuildingType.Barracks:baseBuildings.Add(new Barracks(buildingId, buildTime));break;
		case BuildingType.Bunker:baseBuildings.Add(new Bunker(buildingId, buildTime));break;
		case BuildingType.ConstructionYard: case BuildingType.ConstructionYard_VIP: 
				baseBuildings.Add(new ConstructionYard(buildingId, newBuilding, buildTime));break;
		case BuildingType.Reserve:baseBuildings.Add(new Reserve(buildingId, buildTime));break;
		case BuildingType.SniperTower:baseBuildings.Add(new SniperTower(buildingId, buildTime));break;
		case BuildingType.Hangar:baseBuildings.Add(new Hangar(buildingId, buildTime));break;
		case BuildingType.HQ:baseBuildings.Add(new HQ(buildingId, buildTime));break;
		case BuildingType.Mortar:baseBuildings.Add(new Mortar(buildingId, buildTime));break;
		case BuildingType.OilWell:baseBuildings.Add(new OilWell(buildingId, buildTime));break;
		case BuildingType.SupplyDepot:baseBuildings.Add(new SupplyDepot(buildingId, buildTime));break;
		case BuildingType.SupplyFactory:baseBuildings.Add(new SupplyFactory(buildingId, buildTime));break;
		case BuildingType.TechnologyCenter:baseBuildings.Add(new TechnologyCenter(buildingId, buildTime));break;
		case BuildingType.Turret:baseBuildings.Add(new Turret(buildingId, buildTime));break;
		case BuildingType.Vault:baseBuildings.Add(new Vault(buildingId, buildTime));break;
		case BuildingType.VehicleFactory:baseBuildings.Add(new VehicleFactory(buildingId, buildTime));break;
		case BuildingType.SinglePlayerBuildingSmallW:baseBuildings.Add(new SinglePlayerBuildingSmallW(buildingId, buildTime));break;
		case BuildingType.SinglePlayerBuildingSmallS:baseBuildings.Add(new SinglePlayerBuildingSmallS(buildingId, buildTime));break;
		case BuildingType.SinglePlayerBuildingLargeW:baseBuildings.Add(new SinglePlayerBuildingLargeW(buildingId, buildTime));break;
		case BuildingType.SinglePlayerBuildingLargeS:baseBuildings.Add(new SinglePlayerBuildingLargeS(buildingId, buildTime));break;
		case BuildingType.DecorationRock01:baseBuildings.Add(new DecorationRock01(buildingId, buildTime));break;
	    case BuildingType.DecorationRock02:baseBuildings.Add(new DecorationRock02(buildingId, buildTime));break;
	    case BuildingType.DecorationRuins01:baseBuildings.Add(new DecorationRuins01(buildingId, buildTime));break;
	    case BuildingType.DecorationTree01:baseBuildings.Add(new DecorationTree01(buildingId, buildTime));break;
	    case BuildingType.DecorationTree02:baseBuildings.Add(new DecorationTree02(buildingId, buildTime));break;
	    case BuildingType.DecorationTree03:baseBuildings.Add(new DecorationTree03(buildingId, buildTime));break;
	    case BuildingType.DecorationTree04:baseBuildings.Add(new DecorationTree04(buildingId, buildTime));break;
	    case BuildingType.DecorationTreeStump01:baseBuildings.Add(new DecorationTreeStump01(buildingId, buildTime));break;
	    case BuildingType.DecorationBlackFlag:baseBuildings.Add(new DecorationBlackFlag(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagAustralia:baseBuildings.Add(new DecorationFlagAustralia(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagBrazil:baseBuildings.Add(new DecorationFlagBrazil(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagCanada:baseBuildings.Add(new DecorationFlagCanada(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagChina:baseBuildings.Add(new DecorationFlagChina(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagFinland:baseBuildings.Add(new DecorationFlagFinland(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagFrance:baseBuildings.Add(new DecorationFlagFrance(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagGermany:baseBuildings.Add(new DecorationFlagGermany(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagHongkong:baseBuildings.Add(new DecorationFlagHongkong(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagItaly:baseBuildings.Add(new DecorationFlagItaly(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagJapan:baseBuildings.Add(new DecorationFlagJapan(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagKorea:baseBuildings.Add(new DecorationFlagKorea(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagNetherlands:baseBuildings.Add(new DecorationFlagNetherlands(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagRussia:baseBuildings.Add(new DecorationFlagRussia(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagSingapore:baseBuildings.Add(new DecorationFlagSingapore(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagSpain:baseBuildings.Add(new DecorationFlagSpain(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagSweden:baseBuildings.Add(new DecorationFlagSweden(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagSwitzerland:baseBuildings.Add(new DecorationFlagSwitzerland(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagTaiwan:baseBuildings.Add(new DecorationFlagTaiwan(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagThailand:baseBuildings.Add(new DecorationFlagThailand(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagUK:baseBuildings.Add(new DecorationFlagUK(buildingId, buildTime));break;
	    case BuildingType.DecorationFlagUSA:baseBuildings.Add(new DecorationFlagUSA(buildingId, buildTime));break;
	    case BuildingType.DecorationBasketball:baseBuildings.Add(new DecorationBasketball(buildingId, buildTime));break;
	    case BuildingType.DecorationFountain:baseBuildings.Add(new DecorationFountain(buildingId, buildTime));break;
	    case BuildingType.DecorationLightpost:baseBuildings.Add(new DecorationLightpost(buildingId, buildTime));break;
	    case BuildingType.DecorationObelisk:baseBuildings.Add(new DecorationObelisk(buildingId, buildTime));break;
	    case BuildingType.DecorationSign01:baseBuildings.Add(new DecorationSign01(buildingId, buildTime));break;
	    case BuildingType.DecorationSkeleton:baseBuildings.Add(new DecorationSkeleton(buildingId, buildTime));break;
	    case BuildingType.DecorationSkull:baseBuildings.Add(new DecorationSkull(buildingId, buildTime));break;
	    case BuildingType.DecorationSoldierStatue:baseBuildings.Add(new DecorationSoldierStatue(buildingId, buildTime));break;
	  	case BuildingType.DecorationToilet:baseBuildings.Add(new DecorationToilet(buildingId, buildTime));break;
	    case BuildingType.DecorationTorch:baseBuildings.Add(new DecorationTorch(buildingId, buildTime));break;
	    case BuildingType.DecorationWindbag:baseBuildings.Add(new DecorationWindbag(buildingId, buildTime));break;
	    case BuildingType.DecorationChickenFlag:baseBuildings.Add(new DecorationChickenFlag(buildingId, buildTime));break;
    	case BuildingType.EMPMine:baseBuildings.Add(new EMPMine(buildingId, buildTime));break;
	    case BuildingType.EliteBarracks:baseBuildings.Add(new EliteBarracks(buildingId, buildTime));break;
	    case BuildingType.Tesla:baseBuildings.Add(new Tesla(buildingId, buildTime));break;
		case BuildingType.ResearchCenter:baseBuildings.Add(new ResearchCenter(buildingId, buildTime));break;
		}

		// The counter advances after the switch on every call, including calls that added nothing,
		// so ids stay unique but can have gaps.
		buildingId ++;
	}

	//serialize
	public static BuildingBase CopyBuilding(BuildingBase oldBuildingBase)
	{
		// Dispatches on buildingType to the matching subclass copy constructor, so the copy keeps
		// its concrete type. The cast needs the object's runtime class to match its buildingType.
		// Types not listed fall back to a plain BuildingBase copy.
		switch(oldBuildingBase.buildingType)
		{
		case BuildingType.AABattery: return new AABattery((AABattery)oldBuildingBase);
		case BuildingType.AAMine: return new AAMine((AAMine)oldBuildingBase);
		case BuildingType.AllianceBuilding: return new AllianceBuilding((AllianceBuilding)oldBuildingBase);
		case BuildingType.APMine: return new APMine((APMine)oldBuildingBase);
		case BuildingType.ATGun: return new ATGun((ATGun)oldBuildingBase);
		case BuildingType.ATMine: return new ATMine((ATMine)oldBuildingBase);
		case BuildingType.Barracks: return new Barracks((Barracks)oldBuildingBase);
		case BuildingType.Bunker: return new Bunker((Bunker)oldBuildingBase);
		case BuildingType.ConstructionYard: case BuildingType.ConstructionYard_VIP: return new ConstructionYard((ConstructionYard)oldBuildingBase);
		case BuildingType.Reserve: return new Reserve((Reserve)oldBuildingBase);
		case BuildingType.SniperTower: return new SniperTower((SniperTower)oldBuildingBase);
		case BuildingType.Hangar: return new Hangar((Hangar)oldBuildingBase);
		case BuildingType.HQ: return new HQ((HQ)oldBuildingBase);
		case BuildingType.Mortar: return new Mortar((Mortar)oldBuildingBase);
		case BuildingType.OilWell: return new OilWell((OilWell)oldBuildingBase);
		case BuildingType.SupplyDepot: return new SupplyDepot((SupplyDepot)oldBuildingBase);
		case BuildingType.SupplyFactory: return new SupplyFactory((SupplyFactory)oldBuildingBase);
		case BuildingType.TechnologyCenter: return new TechnologyCenter((TechnologyCenter)oldBuildingBase);
		case BuildingType.Turret: return new Turret((Turret)oldBuildingBase);
		case BuildingType.Vault: return new Vault((Vault)oldBuildingBase);
		case BuildingType.VehicleFactory: return new VehicleFactory((VehicleFactory)oldBuildingBase);
		case BuildingType.SinglePlayerBuildingSmallW: return new SinglePlayerBuildingSmallW((SinglePlayerBuildingSmallW)oldBuildingBase);
		case BuildingType.SinglePlayerBuildingSmallS: return new SinglePlayerBuildingSmallS((SinglePlayerBuildingSmallS)oldBuildingBase);
		case BuildingType.SinglePlayerBuildingLargeW: return new SinglePlayerBuildingLargeW((SinglePlayerBuildingLargeW)oldBuildingBase);
		case BuildingType.SinglePlayerBuildingLargeS: return new SinglePlayerBuildingLargeS((SinglePlayerBuildingLargeS)oldBuildingBase);
		case BuildingType.DecorationRock01: return new DecorationRock01((DecorationRock01)oldBuildingBase);
	    case BuildingType.DecorationRock02: return new DecorationRock02((DecorationRock02)oldBuildingBase);
	    case BuildingType.DecorationRuins01: return new DecorationRuins01((DecorationRuins01)oldBuildingBase);
	    case BuildingType.DecorationTree01: return new DecorationTree01((DecorationTree01)oldBuildingBase);
	    case BuildingType.DecorationTree02: return new DecorationTree02((DecorationTree02)oldBuildingBase);
	    case BuildingType.DecorationTree03: return new DecorationTree03((DecorationTree03)oldBuildingBase);
	    case BuildingType.DecorationTree04: return new DecorationTree04((DecorationTree04)oldBuildingBase);
	    case BuildingType.DecorationTreeStump01: return new DecorationTreeStump01((DecorationTreeStump01)oldBuildingBase);
	    case BuildingType.DecorationBlackFlag: return new DecorationBlackFlag((DecorationBlackFlag)oldBuildingBase);
	    case BuildingType.DecorationFlagAustralia: return new DecorationFlagAustralia((DecorationFlagAustralia)oldBuildingBase);
	    case BuildingType.DecorationFlagBrazil: return new DecorationFlagBrazil((DecorationFlagBrazil)oldBuildingBase);
	    case BuildingType.DecorationFlagCanada: return new DecorationFlagCanada((DecorationFlagCanada)oldBuildingBase);
	    case BuildingType.DecorationFlagChina: return new DecorationFlagChina((DecorationFlagChina)oldBuildingBase);
	    case BuildingType.DecorationFlagFinland: return new DecorationFlagFinland((DecorationFlagFinland)oldBuildingBase);
	    case BuildingType.DecorationFlagFrance: return new DecorationFlagFrance((DecorationFlagFrance)oldBuildingBase);
	    case BuildingType.DecorationFlagGermany: return new DecorationFlagGermany((DecorationFlagGermany)oldBuildingBase);
	    case BuildingType.DecorationFlagHongkong: return new DecorationFlagHongkong((DecorationFlagHongkong)oldBuildingBase);
	    case BuildingType.DecorationFlagItaly: return new DecorationFlagItaly((DecorationFlagItaly)oldBuildingBase);
	    case BuildingType.DecorationFlagJapan: return new DecorationFlagJapan((DecorationFlagJapan)oldBuildingBase);
	    case BuildingType.DecorationFlagKorea: return new DecorationFlagKorea((DecorationFlagKorea)oldBuildingBase);
	    case BuildingType.DecorationFlagNetherlands: return new DecorationFlagNetherlands((DecorationFlagNetherlands)oldBuildingBase);
	    case BuildingType.DecorationFlagRussia: return new DecorationFlagRussia((DecorationFlagRussia)oldBuildingBase);
	    case BuildingType.DecorationFlagSingapore: return new DecorationFlagSingapore((DecorationFlagSingapore)oldBuildingBase);
	    case BuildingType.DecorationFlagSpain: return new DecorationFlagSpain((DecorationFlagSpain)oldBuildingBase);
	    case BuildingType.DecorationFlagSweden: return new DecorationFlagSweden((DecorationFlagSweden)oldBuildingBase);
	    case BuildingType.DecorationFlagSwitzerland: return new DecorationFlagSwitzerland((DecorationFlagSwitzerland)oldBuildingBase);
	    case BuildingType.DecorationFlagTaiwan: return new DecorationFlagTaiwan((DecorationFlagTaiwan)oldBuildingBase);
	    case BuildingType.DecorationFlagThailand: return new DecorationFlagThailand((DecorationFlagThailand)oldBuildingBase);
	    case BuildingType.DecorationFlagUK: return new DecorationFlagUK((DecorationFlagUK)oldBuildingBase);
	    case BuildingType.DecorationFlagUSA: return new DecorationFlagUSA((DecorationFlagUSA)oldBuildingBase);
	    case BuildingType.DecorationBasketball: return new DecorationBasketball((DecorationBasketball)oldBuildingBase);
	    case BuildingType.DecorationFountain: return new DecorationFountain((DecorationFountain)oldBuildingBase);
	    case BuildingType.DecorationLightpost: return new DecorationLightpost((DecorationLightpost)oldBuildingBase);
	    case BuildingType.DecorationObelisk: return new DecorationObelisk((DecorationObelisk)oldBuildingBase);
	    case BuildingType.DecorationSign01: return new DecorationSign01((DecorationSign01)oldBuildingBase);
	    case BuildingType.DecorationSkeleton: return new DecorationSkeleton((DecorationSkeleton)oldBuildingBase);
	    case BuildingType.DecorationSkull: return new DecorationSkull((DecorationSkull)oldBuildingBase);
	    case BuildingType.DecorationSoldierStatue: return new DecorationSoldierStatue((DecorationSoldierStatue)oldBuildingBase);
	    case BuildingType.DecorationToilet: return new DecorationToilet((DecorationToilet)oldBuildingBase);
	    case BuildingType.DecorationTorch: return new DecorationTorch((DecorationTorch)oldBuildingBase);
	    case BuildingType.DecorationWindbag: return new DecorationWindbag((DecorationWindbag)oldBuildingBase);
	    case BuildingType.DecorationChickenFlag: return new DecorationChickenFlag((DecorationChickenFlag)oldBuildingBase);
	    case BuildingType.EMPMine: return new EMPMine((EMPMine)oldBuildingBase);
	    case BuildingType.EliteBarracks: return new EliteBarracks((EliteBarracks)oldBuildingBase);
		case BuildingType.Tesla: return new Tesla((Tesla)oldBuildingBase);
		case BuildingType.ResearchCenter: return new ResearchCenter((ResearchCenter)oldBuildingBase);
		default: return new BuildingBase(oldBuildingBase);
		}
	}

	//serialize
	public void RemoveBuilding(int idToRemove)
	{
		// Removes only the first building with that id; an unknown id leaves the list unchanged.
		int index = -1;
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(baseBuildings[i].id == idToRemove)
			{
				index = i;
				break;
			}
		}
		
		if(index > -1)
		{
			baseBuildings.RemoveAt(index);
		}
	}
	
	public int GetIdOfLatestAddedBuilding()
	{
		// Index Count-1 needs at least one building; on an empty list the indexer throws
		// ArgumentOutOfRangeException.
		return baseBuildings[baseBuildings.Count-1].id;
	}
	
	public BuildingBase GetLatestAddedBuilding()
	{
		// Same precondition as above: the list must not be empty.
		return baseBuildings[baseBuildings.Count-1];
	}
	
	//serialize
	public void SetLatestBuildingPos(Vector2i _pos)
	{
		// Packs a 2D cell into one number as row * HqMap.worldSideSize + column. If worldSideSize
		// were 40, cell (3, 2) would be stored as 2*40+3 = 83. The result is cast to short, so it
		// must fit that range.
		baseBuildings[baseBuildings.Count-1].pos = (short)(HqMap.worldSideSize * _pos.y + _pos.x);
	}
	
	//serialize
	public void SetBuildingPos(int id, Vector2i _pos)
	{
		// Unlike RemoveBuilding, this loop does not stop at the first match; every building with
		// the id gets the position.
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(baseBuildings[i].id == id)
			{
				baseBuildings[i].pos =  (short)(HqMap.worldSideSize * _pos.y + _pos.x);
			}
		}
	}
	
	/// <summary>
	/// Linear search that returns the first match, or null when no building has the id.
	/// </summary>
	public BuildingBase GetBuildingWithId(int idToSeek)
	{
		BuildingBase givenBuilding = null;
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(baseBuildings[i].id == idToSeek)
			{
				givenBuilding = baseBuildings[i];
				break;
			}
		}
		
		return givenBuilding;
	}

	// this is assuming all buildings are blue print base.xml template
	public bool IsBuildingBuildPrerequisiteMet(byte buildingHqLevelRequirement)
	{
		// GetHQ returns null when the base has no HQ, so these checks need an HQ to exist. The
		// test is a plain comparison: a requirement of 3 passes at HQ level 3 and fails at level
		// 2.
		return (GetHQ().level >= buildingHqLevelRequirement);
	}

	// this is assuming all buildings are blue print base.xml template
	public bool IsBuildingUpgradePrerequisiteMet(byte buildingHqLevelRequirement)
	{
		// Same rule as the build check, applied to upgrades.
		return (GetHQ().level >= buildingHqLevelRequirement);
	}

	// this is assuming all buildings are blue print base.xml template
	public bool IsBuildingArmourUpgradePrerequisiteMet(byte buildingArmourHqLevelRequirement)
	{
		// Same rule again, applied to armour upgrades.
		return (GetHQ().level >= buildingArmourHqLevelRequirement);
	}
	
	//serialize
	public void AddDestroyable(DestroyableBase.DestroyableType dt, int id, Vector2i _pos)
	{
		switch (dt)
		{
		case DestroyableBase.DestroyableType.Rock01: baseDestroyables.Add(new Rock01(id)); break;
		case DestroyableBase.DestroyableType.Rock02: baseDestroyables.Add(new Rock02(id)); break;
		case DestroyableBase.DestroyableType.Ruins01: baseDestroyables.Add(new Ruins01(id)); break;
		case DestroyableBase.DestroyableType.Tree01: baseDestroyables.Add(new Tree01(id)); break;
		case DestroyableBase.DestroyableType.Tree02: baseDestroyables.Add(new Tree02(id)); break;
		case DestroyableBase.DestroyableType.Tree03: baseDestroyables.Add(new Tree03(id)); break;
		case DestroyableBase.DestroyableType.Tree04: baseDestroyables.Add(new Tree04(id)); break;
		case DestroyableBase.DestroyableType.TreeStump01: baseDestroyables.Add(new TreeStump01(id)); break;
		case DestroyableBase.DestroyableType.GiftBox01: baseDestroyables.Add(new GiftBox01(id)); break;
		}
		
		// The position is written to the list's last element, which is where the switch above
		// appends the new destroyable.
		baseDestroyables[baseDestroyables.Count-1].pos = _pos;
	}

	//serialize
	public static DestroyableBase CopyDestroyable(DestroyableBase oldDestroyableBase)
	{
		// Same dispatch pattern as CopyBuilding, keyed on destroyableType, with a plain
		// DestroyableBase copy for any type not listed.
		switch(oldDestroyableBase.destroyableType)
		{
		case DestroyableBase.DestroyableType.Rock01: return new Rock01((Rock01)oldDestroyableBase);
		case DestroyableBase.DestroyableType.Rock02: return new Rock02((Rock02)oldDestroyableBase);
		case DestroyableBase.DestroyableType.Ruins01: return new Ruins01((Ruins01)oldDestroyableBase);
		case DestroyableBase.DestroyableType.Tree01: return new Tree01((Tree01)oldDestroyableBase);
		case DestroyableBase.DestroyableType.Tree02: return new Tree02((Tree02)oldDestroyableBase);
		case DestroyableBase.DestroyableType.Tree03: return new Tree03((Tree03)oldDestroyableBase);
		case DestroyableBase.DestroyableType.Tree04: return new Tree04((Tree04)oldDestroyableBase);
		case DestroyableBase.DestroyableType.TreeStump01: return new TreeStump01((TreeStump01)oldDestroyableBase);
		case DestroyableBase.DestroyableType.GiftBox01: return new GiftBox01((GiftBox01)oldDestroyableBase);

		default: return new DestroyableBase(oldDestroyableBase);
		}
	}
	
	//serialize
	private void RemoveDestroyable(int idToRemove)
	{
		// Private; DestroyDestroyable is the public path, and it removes the map entry before
		// calling this.
		int index = -1;
		
		for(int i = 0; i < baseDestroyables.Count; ++i)
		{
			if(baseDestroyables[i].id == idToRemove)
			{
				index = i;
				break;
			}
		}
		
		if(index > -1)
		{
			baseDestroyables.RemoveAt(index);
		}
	}
	/// <summary>
	/// Linear search that returns the first destroyable with the id, or null.
	/// </summary>
	public DestroyableBase GetDestroyableWithId(int idToSeek)
	{
		DestroyableBase givenDestroyable = null;
		
		for(int i = 0; i < baseDestroyables.Count; ++i)
		{
			if(baseDestroyables[i].id == idToSeek)
			{
				givenDestroyable = baseDestroyables[i];
				break;
			}
		}
		return givenDestroyable;
	}
	
	public ConstructionYard GetFirstFreeConstructionYard()
	{
		// A yard is free when it is working on neither a building nor a destroyable; the id 0 is
		// read as "none" for both. The first free yard in list order wins, and null means every
		// yard is busy or there is none.
		ConstructionYard givenConstructionYard = null;
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(baseBuildings[i].buildingType == BuildingType.ConstructionYard || baseBuildings[i].buildingType == BuildingType.ConstructionYard_VIP)
			{
				ConstructionYard currentCY = ((ConstructionYard)baseBuildings[i]);
				if((currentCY.GetIdOfWorkingBuilding() == 0)&&(currentCY.GetIdOfWorkingDestroyable() == 0))
				{
					givenConstructionYard = currentCY;
					break;
				}
			}
		}
		
		return givenConstructionYard;
	}
	
	public int CountConstructionYards()
	{
		// Counts both normal and VIP yards; GetFreeEngineers starts from this number.
		int noOfConstYarsd = 0;
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(baseBuildings[i].buildingType == BuildingType.ConstructionYard || baseBuildings[i].buildingType == BuildingType.ConstructionYard_VIP)
			{
				++noOfConstYarsd;
			}
		}
		return noOfConstYarsd;
	}
	
	//serialize
	public void SetWorkingBuildingIdForConstructionYard(int constructionYardId, int workingBuildingId)
	{
		// Gives work to the yard with the given id. The type check comes first in the condition,
		// so the cast to ConstructionYard is reached only for yards.
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if((baseBuildings[i].buildingType == BuildingType.ConstructionYard || baseBuildings[i].buildingType == BuildingType.ConstructionYard_VIP)&&(baseBuildings[i].id == constructionYardId))
			{
				((ConstructionYard)baseBuildings[i]).SetIdOfWorkingBuilding(workingBuildingId);
				break;
			}
		}
	}
	
	//serialize
	public void SetWorkingDestroyableIdForConstructionYard(int constructionYardId, int workingDestroyableId)
	{
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if((baseBuildings[i].buildingType == BuildingType.ConstructionYard || baseBuildings[i].buildingType == BuildingType.ConstructionYard_VIP)&&(baseBuildings[i].id == constructionYardId))
			{
				((ConstructionYard)baseBuildings[i]).SetIdOfWorkingDestroyable(workingDestroyableId);
				break;
			}
		}
	}
	
	//serialize
	public void FinishConstructionWithWorkingBuildingId(int workingBuildingId)
	{
		// TaskManager finishes the building first. The yard that was working on it is then cleared
		// of both its building id and its destroyable id. Only the first matching yard is
		// released.
		TaskManager.FinishBuildingOrUpgrade(workingBuildingId);
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if((baseBuildings[i].buildingType == BuildingType.ConstructionYard || baseBuildings[i].buildingType == BuildingType.ConstructionYard_VIP) && ((ConstructionYard)baseBuildings[i]).GetIdOfWorkingBuilding() == workingBuildingId)
			{
				((ConstructionYard)baseBuildings[i]).SetIdOfWorkingBuilding(0);
				((ConstructionYard)baseBuildings[i]).SetIdOfWorkingDestroyable(0);
				break;
			}
		}
	}
	
	//serialize
	public void FinishConstructionWithWorkingDestroyableId(int workingDestroyableId)
	{
		// Releases the yard that was clearing this destroyable; the destroyable itself is not
		// touched here.
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if((baseBuildings[i].buildingType == BuildingType.ConstructionYard || baseBuildings[i].buildingType == BuildingType.ConstructionYard_VIP) && ((ConstructionYard)baseBuildings[i]).GetIdOfWorkingDestroyable() == workingDestroyableId)
			{
				((ConstructionYard)baseBuildings[i]).SetIdOfWorkingBuilding(0);
				((ConstructionYard)baseBuildings[i]).SetIdOfWorkingDestroyable(0);
				break;
			}
		}
	}
	
	//serialize
	public void FinishAllConstruction()
	{
		// Clears only the working-building id of every yard; working-destroyable ids are left as
		// they are.
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if((baseBuildings[i].buildingType == BuildingType.ConstructionYard || baseBuildings[i].buildingType == BuildingType.ConstructionYard_VIP))
			{
				((ConstructionYard)baseBuildings[i]).SetIdOfWorkingBuilding(0);
			}
		}
	}
	
	
	public BuildingBase GetHQ()
	{
		// Returns the first HQ in list order, or null; the prerequisite checks and GetMaxUnitSlots
		// depend on this.
		BuildingBase givenBuilding = null;
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(baseBuildings[i].buildingType == BuildingType.HQ)
			{
				givenBuilding = baseBuildings[i];
				break;
			}
		}
		return givenBuilding;
	}
	
	public Barracks GetBarracks()
	{
		// This getter and the typed getters below each return the first building of one type, cast
		// to its class, or null when the base has none.
		Barracks givenBuilding = null;
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(baseBuildings[i].buildingType == BuildingType.Barracks)
			{
				givenBuilding = (Barracks)baseBuildings[i];
				break;
			}
		}
		return givenBuilding;
	}
	
	public VehicleFactory GetVehicleFactory()
	{
		VehicleFactory givenBuilding = null;
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(baseBuildings[i].buildingType == BuildingType.VehicleFactory)
			{
				givenBuilding = (VehicleFactory)baseBuildings[i];
				break;
			}
		}
		return givenBuilding;
	}
	
	public Hangar GetHangar()
	{
		Hangar givenBuilding = null;
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(baseBuildings[i].buildingType == BuildingType.Hangar)
			{
				givenBuilding = (Hangar)baseBuildings[i];
				break;
			}
		}
		return givenBuilding;
	}
	
	public EliteBarracks GetEliteBarracks()
	{
		EliteBarracks givenBuilding = null;
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(baseBuildings[i].buildingType == BuildingType.EliteBarracks)
			{
				givenBuilding = (EliteBarracks)baseBuildings[i];
				break;
			}
		}
		return givenBuilding;
	}
	
	public AllianceBuilding GetAllianceBuilding()
	{
		AllianceBuilding givenBuilding = null;
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(baseBuildings[i].buildingType == BuildingType.AllianceBuilding)
			{
				givenBuilding = (AllianceBuilding)baseBuildings[i];
				break;
			}
		}
		return givenBuilding;
	}
	
	public ResearchCenter GetResearchCenter()
	{
		ResearchCenter givenBuilding = null;
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(baseBuildings[i].buildingType == BuildingType.ResearchCenter)
			{
				givenBuilding = (ResearchCenter)baseBuildings[i];
				break;
			}
		}
		return givenBuilding;
	}
	
	public BuildingBase FindBuildingWithId(int buildingId)
	{
		// Same search as GetBuildingWithId: the first building with the id, or null.
		BuildingBase givenBuilding = null;

		for(int i=0; i<baseBuildings.Count; ++i)
		{
			if(baseBuildings[i].id == buildingId)
			{
				givenBuilding = baseBuildings[i];
				break;
			}
		}
		
		return givenBuilding;
	}
	
	public int CountTrainOrDevelopBuildings()
	{
		// Counts finished buildings that can train or develop, using the same test that builds the
		// cycling list.
		int trainOrDevBuildingCount = 0;
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(CheckIfCompletedTrainOrDevelopBuilding(baseBuildings[i]))
			{
				++trainOrDevBuildingCount;
			}
		}
		return trainOrDevBuildingCount;
	}
	
	public BuildingBase GetNextTrainOrDevelopBuilding(int currentBuildingId)
	{
		// Steps forward through the ordered train/develop list and wraps around at the end. With
		// [Barracks, VehicleFactory, Hangar] and the current id on Hangar, the result is Barracks.
		// An id not in the list, or an empty list, gives null.
		List<BuildingBase> tempBuildingList = GetTrainOrDevelopBuildings();
		
		if((tempBuildingList == null) || (tempBuildingList.Count == 0))
		{
			return null;
		}

		int currentBuildingIndex = -1;
		for(int i = 0; i < tempBuildingList.Count; ++i)
		{
			if(currentBuildingId == tempBuildingList[i].id)
			{
				currentBuildingIndex = i;
				break;
			}
		}
			
		if(currentBuildingIndex == -1)
		{
			return null;
		}
		
		// Moving past the last entry wraps to index 0.
		currentBuildingIndex++;
		if(currentBuildingIndex >= tempBuildingList.Count)
		{
			currentBuildingIndex = 0;
		}
		return tempBuildingList[currentBuildingIndex];
	}

	public BuildingBase GetPreviousTrainOrDevelopBuilding(int currentBuildingId)
	{
		// Mirror of the forward step. In the same list, stepping back from Barracks wraps to
		// Hangar.
		List<BuildingBase> tempBuildingList = GetTrainOrDevelopBuildings();
		
		if((tempBuildingList == null) || (tempBuildingList.Count == 0))
		{
			return null;
		}
		
		int currentBuildingIndex = -1;
		for(int i = 0; i < tempBuildingList.Count; ++i)
		{
			if(currentBuildingId == tempBuildingList[i].id)
			{
				currentBuildingIndex = i;
				break;
			}
		}
		
		if(currentBuildingIndex == -1)
		{
			return null;
		}
		
		// Moving before index 0 wraps to the last entry.
		currentBuildingIndex--;
		if(currentBuildingIndex < 0)
		{
			currentBuildingIndex = tempBuildingList.Count-1;
		}
		return tempBuildingList[currentBuildingIndex];
	}

	private List<BuildingBase> GetTrainOrDevelopBuildings()
	{
		// Keeps only completed train/develop buildings and then puts them in the fixed display
		// order.
		List<BuildingBase> tempBuildingList = new List<BuildingBase>();
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(CheckIfCompletedTrainOrDevelopBuilding(baseBuildings[i]))
			{
				tempBuildingList.Add(baseBuildings[i]);
			}
		}
		
		return ForceOrderOfBuildingBaseList(tempBuildingList);
	}
	
	/// <summary>
	/// Rebuilds the list in the order Barracks, VehicleFactory, Hangar, EliteBarracks,
	/// TechnologyCenter, and keeps list order among buildings of the same type, so
	/// [TechnologyCenter, Barracks] becomes [Barracks, TechnologyCenter]. Any type outside these
	/// five is dropped, except that a one-element list is returned whatever its type.
	/// </summary>
	private static List<BuildingBase> ForceOrderOfBuildingBaseList(List<BuildingBase> tempList)
	{
		List<BuildingBase> returnList = new List<BuildingBase>();
		
		// The one-element case returns the same list object, not a copy.
		if(tempList.Count == 1)
		{
			returnList = tempList;
		}
		else
		{
			BuildingType[] sortTypeArray = new BuildingType[]{
				BuildingType.Barracks,
				BuildingType.VehicleFactory,
				BuildingType.Hangar,
				BuildingType.EliteBarracks,
				BuildingType.TechnologyCenter,
			};
			
			for(int sortArrayIndex = 0; sortArrayIndex < sortTypeArray.Length; ++sortArrayIndex)
			{
				for(int listIndex = 0; listIndex < tempList.Count; ++listIndex)
				{
					if(sortTypeArray[sortArrayIndex] == tempList[listIndex].buildingType)
					{
						returnList.Add(tempList[listIndex]);
					}
				}
			}
		}
		
		return returnList;
	}
	
	private bool CheckIfCompletedTrainOrDevelopBuilding(BuildingBase bb)
	{
		// A building qualifies when it supports Develop or Train and IsBuildingUnderWork is false,
		// so a building still under construction is skipped.
		if((bb.DoesSupport(BuildingBase.BuildingActions.Develop)) || (bb.DoesSupport(BuildingBase.BuildingActions.Train)))
		{
			if(!bb.IsBuildingUnderWork())
			{
				return true;
			}
		}	
		return false;
	}
	
	public TechnologyCenter GetTechnologyCenter()
	{
		// First technology center or null; card slot counts and card development boosts read it.
		TechnologyCenter givenBuilding = null;
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(baseBuildings[i].buildingType == BuildingType.TechnologyCenter)
			{
				givenBuilding = (TechnologyCenter)baseBuildings[i];
				break;
			}
		}
		return givenBuilding;
	}

	public bool DoesContainBuilding(BuildingType seekBuilding)
	{
		// Stops at the first building of the type.
		bool returnValue = false;
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(baseBuildings[i].buildingType == seekBuilding)
			{
				returnValue = true;
				break;
			}
		}
		return returnValue;
	}

	public byte GetHighestBuildLevelOfBuildingType(BuildingType seekBuilding)
	{
		// Returns 0 when the type is absent, because a level replaces the start value only when it
		// is larger. With levels 2, 5 and 3 the result is 5.
		byte maxLevel = 0;
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if((baseBuildings[i].buildingType == seekBuilding) && (baseBuildings[i].level > maxLevel))
			{
				maxLevel = baseBuildings[i].level;
			}
		}
		return maxLevel;
	}
	
	public int CountBuildingsOfType(BuildingType seekBuilding)
	{
		// Counts every building of the type, finished or not.
		int noOfBuildings = 0;
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(baseBuildings[i].buildingType == seekBuilding)
			{
				++noOfBuildings;
			}
		}
		return noOfBuildings;
	}

	public bool DoesContainBuildings()
	{
		return baseBuildings.Count > 0;
	}
	public int[] GetIdsOfAllBuildings()
	{
		// Ids come out in list order.
		List<int> buildingIds = new List<int>();
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			buildingIds.Add(baseBuildings[i].id);
		}
		return buildingIds.ToArray();
	}
	
	//serialize
	public int GetFreeEngineers()
	{
		// Starts at the number of construction yards and subtracts one for each building with a
		// pending upgrade or build time and one for each destroyable with a destruct end time.
		// With 3 yards, one building upgrading and one rock being cleared, the result is 1.
		int noOfFreeEngineers = CountConstructionYards();
		
		// With no yards the loops are skipped and 0 is returned.
		if(noOfFreeEngineers > 0)
		{
			for(int i = 0; i < baseBuildings.Count; ++i)
			{
				// A time other than DateTime.MinValue means work is pending; a building with both
				// times set still counts only once.
				if(baseBuildings[i].upgradeCompletedTime != DateTime.MinValue || baseBuildings[i].buildingCompletedTime != DateTime.MinValue)
				{
					--noOfFreeEngineers;
				}
			}
			
			for(int i = 0; i < baseDestroyables.Count; ++i)
			{
				if(baseDestroyables[i].destructEndTime != DateTime.MinValue)
				{
					--noOfFreeEngineers;
				}
			}
		}
		
		return noOfFreeEngineers;
	}
	
	//serialize
	public void RecalculateStorage()
	{
		// Starts from fixed bases of 1000 coins, 1000 supplies and 0 alliance money, then adds
		// each storing building's capacity. Two coin stores of 5000 each give a coin cap of 11000.
		int newMaxCoinsStorage = 1000;
		int newMaxSuppliesStorage = 1000;
		int newMaxAllianceMoneyStorage = 0;
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(baseBuildings[i].DoesSupport(BuildingBase.BuildingActions.Store))
			{
				if(baseBuildings[i].storeType == GameResource.ResourceType.Coins)
				{
					newMaxCoinsStorage += baseBuildings[i].GetStoreAmount();
				}
				else if(baseBuildings[i].storeType == GameResource.ResourceType.Supplies)
				{
					newMaxSuppliesStorage += baseBuildings[i].GetStoreAmount();
				}
			}
			// Alliance capacity is keyed on the building type and not on the Store action, so the
			// alliance building adds its GetStoreAmount whether or not it supports Store.
			if(baseBuildings[i].buildingType == BuildingType.AllianceBuilding)
			{
				newMaxAllianceMoneyStorage += baseBuildings[i].GetStoreAmount();	
			}
		}
		
		// The sums are kept in locals and assigned at the end, replacing the previous caps
		// outright rather than adding to them.
		maxCoinsStorage = newMaxCoinsStorage;
		maxSupplyStorage = newMaxSuppliesStorage;
		maxAllianceMoneyStorage = newMaxAllianceMoneyStorage;
	}
	
	public int GetStorageUseInBuilding(int buildingId, GameResource totalAmountOfResourceType)
	{
		// Works out how much of a resource total one storage building shows. The building must
		// exist unless the resource is alliance money or the total is 1000 or less, because
		// seekBuilding is read after those two early returns.
		BuildingBase seekBuilding = GetBuildingWithId(buildingId);
		
		// Alliance money is not split; the whole amount is reported for whichever building is
		// asked.
		if(totalAmountOfResourceType.type == GameResource.ResourceType.AllianceMoney)
		{
			return totalAmountOfResourceType.amount;
		}
		
		int amountToShare = totalAmountOfResourceType.amount;
		
		// The first 1000 are not given to any building, the same figure as the base in
		// RecalculateStorage. A total of 800 therefore yields 0.
		amountToShare -= 1000;
		
		if(amountToShare <= 0)
		{
			return 0;
		}
		
		// Vaults and supply depots run the same split; any other building type falls through to 0.
		if(seekBuilding.buildingType == BuildingType.Vault)
		{
			List<KeyValuePair<BuildingBase, int>> vaultStorage = new List<KeyValuePair<BuildingBase, int>>();
			
			for(int i = 0; i < baseBuildings.Count; ++i)
			{
				if((baseBuildings[i].buildingType == BuildingType.Vault))
				{
					vaultStorage.Add(new KeyValuePair<BuildingBase, int>(baseBuildings[i], baseBuildings[i].GetStoreAmount()));
				}
			}
			
			// Smallest capacity first, so small stores fill early and their overflow moves on to
			// larger ones.
			vaultStorage.Sort((KeyValuePair<BuildingBase, int> firstPair, KeyValuePair<BuildingBase, int> nextPair) => {
				return firstPair.Value.CompareTo(nextPair.Value);
			});
			
			int buildingCount = vaultStorage.Count;
			
			// Each vault starts from an equal share. Any share above a vault's capacity is carried
			// forward and spread over the vaults still left.
			float currentSharePerVault =  (float)amountToShare / (float)buildingCount;
			float carryForwardShare = 0;
			int buildingLeft = vaultStorage.Count;
			
			foreach(KeyValuePair<BuildingBase, int> kvBuilding in vaultStorage)
			{
				// Worked case: 4000 to share between a 1000 vault and a 5000 vault gives 2000
				// each. The small vault is capped at 1000 and carries 1000, so the large vault
				// gets 2000 + 1000/1 = 3000.
				float share = currentSharePerVault + carryForwardShare / buildingLeft;
				// The part of the carry given to this vault is taken off the carry, so the rest
				// stays for later vaults.
				carryForwardShare -= (carryForwardShare / buildingLeft);
				
				int allowedShare = kvBuilding.Key.GetStoreAmount();
				
				// A share equal to the capacity also takes this branch, which adds nothing to the
				// carry.
				if(share >= allowedShare)
				{
					carryForwardShare += share - allowedShare;
					share = allowedShare;
				}
				
				// Returns as soon as the requested building is reached; vaults after it are never
				// computed.
				if(kvBuilding.Key.id == buildingId)
				{
					return (int)share;
				}
				
				// The fraction cut off by the int conversion is carried too, so rounding is not
				// lost from one vault to the next.
				float remainder = share - (int)share;
				carryForwardShare += remainder;
				
				buildingLeft--;
			}
		}
		else if(seekBuilding.buildingType == BuildingType.SupplyDepot)
		{
			// Same algorithm as for vaults, applied to supply depots.
			List<KeyValuePair<BuildingBase, int>> supplyStorage = new List<KeyValuePair<BuildingBase, int>>();
			
			for(int i = 0; i < baseBuildings.Count; ++i)
			{
				if((baseBuildings[i].buildingType == BuildingType.SupplyDepot) )
				{
					supplyStorage.Add(new KeyValuePair<BuildingBase, int>(baseBuildings[i], baseBuildings[i].GetStoreAmount()));
				}
			}
			
			supplyStorage.Sort((KeyValuePair<BuildingBase, int> firstPair, KeyValuePair<BuildingBase, int> nextPair) => {
				return firstPair.Value.CompareTo(nextPair.Value);
			});
			
			int buildingCount = supplyStorage.Count;
			
			float currentSharePerVault =  (float)amountToShare / (float)buildingCount;
			float carryForwardShare = 0;
			int buildingLeft = supplyStorage.Count;
			
			foreach(KeyValuePair<BuildingBase, int> kvBuilding in supplyStorage)
			{
				float share = currentSharePerVault + carryForwardShare / buildingLeft;
				carryForwardShare -= (carryForwardShare / buildingLeft);
				
				int allowedShare = kvBuilding.Key.GetStoreAmount();
				
				if(share >= allowedShare)
				{
					carryForwardShare += share - allowedShare;
					share = allowedShare;
				}
				
				if(kvBuilding.Key.id == buildingId)
				{
					return (int)share;
				}
				
				float remainder = share - (int)share;
				
				carryForwardShare += remainder;
				
				buildingLeft--;
			}
		}
		
		// Reached for building types that are not vaults or depots, and when the requested id is
		// not among the sorted stores.
		return 0;
	}
	#endregion
	
	#region Mines and Bombs
	public GameResource GetAllMinesRearmingPrice()
	{
		// Adds GVar's rearm cost, at each mine's level, for every AA, AP, AT or EMP mine that is
		// flagged as needing rearming; the GameResource + operator does the summing.
		GameResource res = new GameResource();
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(baseBuildings[i].needRearming)
			{
				if(baseBuildings[i].buildingType == BuildingType.AAMine || baseBuildings[i].buildingType == BuildingType.APMine || baseBuildings[i].buildingType == BuildingType.ATMine || baseBuildings[i].buildingType == BuildingType.EMPMine)
				{
					res += GVar.Instance.GetBuildingRearmCost(baseBuildings[i].buildingType, baseBuildings[i].level);
				}
			}
		}
		
		return res;
	}
	
	public ActionResult RearmAllMines()
	{		
		// The whole batch is priced and checked for affordability first; the work on each mine
		// then goes through its RearmMine.
		GameResource res = GetAllMinesRearmingPrice();
		
		if(GVar.Instance.user.CanAfford(res))
		{
			for(int i = 0; i < baseBuildings.Count; ++i)
			{
				if(baseBuildings[i].needRearming)
				{
					if(baseBuildings[i].buildingType == BuildingType.AAMine || baseBuildings[i].buildingType == BuildingType.APMine || baseBuildings[i].buildingType == BuildingType.ATMine || baseBuildings[i].buildingType == BuildingType.EMPMine)
					{
						baseBuildings[i].RearmMine();
					}
				}
			}
			
			return ActionResult.Ok;
		}
		
		// All or nothing: if the total is not affordable, no mine is rearmed.
		return ActionResult.RequirementsNotMet;
	}

	public GameResource GetAllTeslasReloadPrice()
	{
		// Every Tesla is priced; unlike mines, no flag is checked.
		GameResource res = new GameResource();
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			if(baseBuildings[i].buildingType == BuildingType.Tesla)
			{
				res += GVar.Instance.GetBuildingReloadCost(baseBuildings[i]);
			}
		}
		
		return res;
	}
	
	public ActionResult ReloadAllTeslas()
	{
		GameResource res= GetAllTeslasReloadPrice();
		
		// Same all-or-nothing pattern as RearmAllMines, with each Tesla's ReloadTesla doing the
		// work.
		if(GVar.Instance.user.CanAfford(res))
		{
			for(int i = 0; i < baseBuildings.Count; ++i)
			{
				if(baseBuildings[i].buildingType == BuildingType.Tesla)
				{
					baseBuildings[i].ReloadTesla();
				}
			}
			
			return ActionResult.Ok;
		}
		
		// Failure is reported as NotEnoughSupplies whatever resource the cost is in.
		return ActionResult.NotEnoughSupplies;
	}
	#endregion
	
	#region BuildingAndDestroyeables
	//serialize
	public void CheckBuildingsUpgrade()
	{
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			// Only buildings with a pending upgrade time are checked, and each check is given this
			// base so it can update it.
			if(baseBuildings[i].upgradeCompletedTime != DateTime.MinValue)
			{
				baseBuildings[i].CheckIfUpgradeIsCompleted(this);
			}
		}
	}
	
	//serialize
	public void CheckBuildingsBuilt()
	{
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			// Same pattern for pending builds, passing true as the first argument.
			if(baseBuildings[i].buildingCompletedTime != DateTime.MinValue)
			{
				baseBuildings[i].CheckIfBuildIsCompleted(true, this);
			}
		}
	}
	
	public void CheckDestroyables()
	{
		for(int i = 0; i < baseDestroyables.Count; ++i)
		{
			// Destruction checks compare against GVar's current timestamp.
			if(baseDestroyables[i].destructEndTime != DateTime.MinValue)
			{
				baseDestroyables[i].CheckIfDestructIsCompleted(GVar.Instance.timestamp, this);
			}
		}
	}
	
	// custom commands
	public void DestroyDestroyable(int id)
	{
		// remove building from map
		GVar.Instance.playerMap.GetCurrentMap().RemoveBuilding(id);

		// remove from destroyables
		RemoveDestroyable(id);
	}
	
	#endregion
	
	#region Units
	public UnitBase[] GetUnitsArray()
	{
		// Snapshot copy of the units.
		return baseUnits.ToArray();
	}
	
	public void SetUnitsArray(UnitBase[] newArray)
	{
		// Replaces the unit list with a copy of the array; unitId is not adjusted.
		baseUnits = new List<UnitBase>(newArray);
	}
	
	public void AddDonatedTroopsToBase()
	{
		// An alliance building must exist, since its id is read for every donated unit.
		AllianceBuilding ab = GetAllianceBuilding();

		// Adds one unit per id in the request slot. Each unit is homed in the alliance building
		// and tagged with the request slot number instead of a list slot.
		for(int i = 0; i < requestUnitSlot.ids.Count; ++i)
		{
			AddUnitToUnitBase(requestUnitSlot.unitType, requestUnitSlot.ids[i], ab.id, requestSlotMagicNumber);
		}
	}
	
	private void AddUnitToUnitBase(UnitBase.UnitType unitType, int unitId, int buildingId, int slot)
	{
		// Creates the unit subclass for the type and hands it to AddUnit; NONE and unlisted types
		// create nothing.
		switch(unitType)
		{
		case UnitBase.UnitType.Rifleman: AddUnit(new Rifleman(unitId, buildingId, slot), buildingId); break;
		case UnitBase.UnitType.Grenadier: AddUnit(new Grenadier(unitId, buildingId, slot), buildingId); break;
		case UnitBase.UnitType.Raider: AddUnit(new Raider(unitId, buildingId, slot), buildingId); break;
		case UnitBase.UnitType.MissileTrooper: AddUnit(new MissileTrooper(unitId, buildingId, slot), buildingId); break;
		case UnitBase.UnitType.Paratrooper: AddUnit(new Paratrooper(unitId, buildingId, slot), buildingId); break;
		case UnitBase.UnitType.LightArmouredCar: AddUnit(new LightArmouredCar(unitId, buildingId, slot), buildingId); break;
		case UnitBase.UnitType.ArmouredFightingVehicle: AddUnit(new ArmouredFightingVehicle(unitId, buildingId, slot), buildingId); break;
		case UnitBase.UnitType.BombRobot: AddUnit(new BombRobot(unitId, buildingId, slot), buildingId); break;
		case UnitBase.UnitType.MainBattleTank: AddUnit(new MainBattleTank(unitId, buildingId, slot), buildingId); break;
		case UnitBase.UnitType.MissileTank: AddUnit(new MissileTank(unitId, buildingId, slot), buildingId); break;
		case UnitBase.UnitType.AttackHelicopter: AddUnit(new AttackHelicopter(unitId, buildingId, slot), buildingId); break;
		case UnitBase.UnitType.Drone: AddUnit(new Drone(unitId, buildingId, slot), buildingId); break;
		case UnitBase.UnitType.Gunship: AddUnit(new Gunship(unitId, buildingId, slot), buildingId); break;
		case UnitBase.UnitType.Jetpack: AddUnit(new Jetpack(unitId, buildingId, slot), buildingId); break;
		case UnitBase.UnitType.Hovercraft: AddUnit(new Hovercraft(unitId, buildingId, slot), buildingId); break;
		}
	}	

	//serialize
	public static UnitBase CopyUnitBase(UnitBase oldUnitBase)
	{
		// Dispatches on unitType to the subclass copy constructor, so the copy keeps its concrete
		// type; anything not listed becomes a plain UnitBase copy.
		switch(oldUnitBase.unitType)
		{
		case UnitBase.UnitType.Rifleman: return new Rifleman((Rifleman)oldUnitBase);
		case UnitBase.UnitType.Grenadier: return new Grenadier((Grenadier)oldUnitBase);
		case UnitBase.UnitType.Raider: return new Raider((Raider)oldUnitBase);
		case UnitBase.UnitType.MissileTrooper: return new MissileTrooper((MissileTrooper)oldUnitBase);
		case UnitBase.UnitType.Paratrooper: return new Paratrooper((Paratrooper)oldUnitBase);
		case UnitBase.UnitType.LightArmouredCar: return new LightArmouredCar((LightArmouredCar)oldUnitBase);
		case UnitBase.UnitType.ArmouredFightingVehicle: return new ArmouredFightingVehicle((ArmouredFightingVehicle)oldUnitBase);
		case UnitBase.UnitType.BombRobot: return new BombRobot((BombRobot)oldUnitBase);
		case UnitBase.UnitType.MainBattleTank: return new MainBattleTank((MainBattleTank)oldUnitBase);
		case UnitBase.UnitType.MissileTank: return new MissileTank((MissileTank)oldUnitBase);
		case UnitBase.UnitType.AttackHelicopter: return new AttackHelicopter((AttackHelicopter)oldUnitBase);
		case UnitBase.UnitType.Drone: return new Drone((Drone)oldUnitBase);
		case UnitBase.UnitType.Gunship: return new Gunship((Gunship)oldUnitBase);
		case UnitBase.UnitType.Jetpack: return new Jetpack((Jetpack)oldUnitBase);
		case UnitBase.UnitType.Hovercraft: return new Hovercraft((Hovercraft)oldUnitBase);
		}
		
		return new UnitBase(oldUnitBase);
	}	
	
	//serialize
	public void AddUnit(UnitBase unitBase, int buildingId)
	{	
		// The unit is always kept in baseUnits; it is also placed in its building's barracks only
		// when the map mode is not EnemyHq.
		baseUnits.Add(unitBase);
		
		//trained/unit2add and replay units shouldn't be added this way, they are always unittype.add with base.update
		//that places them in the barrack and redeploy them properly when they appear
		if(GVar.Instance.playerMap.GetCurrentMapMode() != PlayerMap.MapMode.EnemyHq)
		{
			GVar.Instance.AddMovingUnitToBarrack(unitBase, buildingId, false);
		}
	}
	
	//serialize
	public void RemoveUnit(int unitId)
	{
		// Removes the first unit with that id and stops.
		for(int i = 0; i < baseUnits.Count; ++i)
		{
			if(baseUnits[i].id == unitId)
			{
				baseUnits.RemoveAt(i);
				break;
			}
		}
	}
	#endregion
	
	#region Unit slots
	public int GetMaxUnitSlots()
	{
		// The HQ decides the slot count; without an HQ, the first entry of GVar's table is used.
		HQ hqBuilding = (HQ)GetHQ(); 
		
		if(hqBuilding != null)
		{
			return hqBuilding.GetMaxUnitSlots();
		}
		
		return GVar.Instance.unitSlotsAmount[0];
	}
	
	public int GetAmountOfEmptySlots()
	{
		// A slot counts as empty when its type is NONE, whatever its other fields hold.
		int emptySlots = 0;
		
		for(int i = 0; i < unitSlots.Count; ++i)
		{
			if(unitSlots[i].unitType == UnitBase.UnitType.NONE)
			{
				emptySlots++;
			}
		}
		
		return emptySlots;
	}
	
	public bool IsThereAtLeastOneTrainedUnitSlot()
	{
		// True when any slot holds a unit type whose training has completed, or when the request
		// slot holds any type; the request slot's state is not checked here.
		for(int i = 0; i < unitSlots.Count; ++i)
		{
			if(unitSlots[i].unitType != UnitBase.UnitType.NONE)
			{
				if(unitSlots[i].isTrainingCompleted)
				{
					return true;
				}
			}
		}
		
		if(requestUnitSlot.unitType != UnitBase.UnitType.NONE)
		{
			return true;
		}
		
		return false;
	}
	
	public bool IsThereAtLeastOneUnitSlotInTrainingInBuilding(int buildingId)
	{
		// True only for an occupied, still-training slot of the given building.
		for(int i = 0; i < unitSlots.Count; ++i)
		{
			if(unitSlots[i].unitType != UnitBase.UnitType.NONE)
			{
				if(!unitSlots[i].isTrainingCompleted)
				{
					if(unitSlots[i].trainingBuildingId == buildingId)
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	public byte UnitAmountInSlot(int slot)
	{
		// Slot numbers are 1-based, so slot n reads unitSlots[n-1], and 0, negative numbers and
		// numbers past Count give 0. The request slot counts only in state RequestReceived, which
		// is read through GVar's player base rather than this instance; in any other state its
		// number falls through to the normal range check.
		if((slot == requestSlotMagicNumber) && (GVar.Instance.GetPlayerBase().requestUnitSlot.currentState == RequestUnitSlot.RequestState.RequestReceived))
		{
			return((byte)requestUnitSlot.ids.Count);
		}
		if(slot <= unitSlots.Count && slot > 0 && unitSlots[slot-1].ids != null)
		{
			return((byte)unitSlots[slot-1].ids.Count);
		}
		return 0;
	}
	
	public UnitBase.UnitType GetUnitTypeInSlot(int slot)
	{
		// Unlike UnitAmountInSlot, this returns the request slot's type whatever its state.
		if(slot == requestSlotMagicNumber)
		{
			return(requestUnitSlot.unitType);
		}
		if(slot <= unitSlots.Count && slot > 0)
		{
			return(unitSlots[slot-1].unitType);
		}
		return(UnitBase.UnitType.NONE);
	}
	
	public int[] GetUnitIdsFromSlot(int slot)
	{
		if(slot == requestSlotMagicNumber)
		{
			// Returns a copy of the ids; an out-of-range slot gives an empty array.
			return(requestUnitSlot.ids.ToArray());
		}
		if(slot <= unitSlots.Count && slot > 0)
		{
			return(unitSlots[slot-1].ids.ToArray());
		}
		return(new int[0]);
	}
	
	public int[] GetUnitSlotsWithUnitType(UnitBase.UnitType unitType)
	{
		// Slot numbers are returned 1-based, with requestSlotMagicNumber added last when the
		// request slot holds the type. Asking for NONE lists every empty slot.
		List<int> slotsWithType = new List<int>();
		
		for(int i = 0; i < unitSlots.Count; ++i)
		{
			if(unitSlots[i].unitType == unitType)
			{
				slotsWithType.Add(i+1);
			}
		}
		
		if(requestUnitSlot.unitType == unitType)
		{
			slotsWithType.Add(requestSlotMagicNumber);
		}
		
		return(slotsWithType.ToArray());
	}
	
	public int GetUnitSlotIdFromUnitId(int unitId)
	{
		// Regular slots are searched before the request slot; 0 means the unit is in no slot,
		// since real slot numbers start at 1.
		for(int i = 0; i < unitSlots.Count; ++i)
		{
			for(int j = 0; j < unitSlots[i].ids.Count; ++j)
			{
				if(unitSlots[i].ids[j] == unitId)
				{
					return (i+1);
				}
			}
		}
		for(int i = 0; i < requestUnitSlot.ids.Count; ++i)
		{
			if(requestUnitSlot.ids[i] == unitId)
			{
				return requestSlotMagicNumber;
			}
		}
		
		return 0;
	}
	
	public bool GetIsTrainingCompletedOfSlot(int slot)
	{
		// The request slot counts as completed only in RequestReceived; in any other state it
		// falls through to the range check.
		if((slot == requestSlotMagicNumber) && (requestUnitSlot.currentState == RequestUnitSlot.RequestState.RequestReceived))
		{
			return(true);
		}
		if(slot <= unitSlots.Count && slot > 0)
		{
			return(unitSlots[slot-1].isTrainingCompleted);
		}
		return(false);
	}

	public DateTime GetCompletionTimeOfSlot(int slot)
	{
		// The request slot has no training time and reports DateTime.MinValue; out-of-range slots
		// report MaxValue, the same value an empty slot has.
		if(slot == requestSlotMagicNumber)
		{
			return(DateTime.MinValue);
		}
		if(slot <= unitSlots.Count && slot > 0)
		{
			return(unitSlots[slot-1].completionTime);
		}
		return(DateTime.MaxValue);
	}
	
	public DateTime GetStartTimeOfSlot(int slot)
	{
		// MinValue is returned for out-of-range slots, the same value an empty slot has.
		if(slot <= unitSlots.Count && slot > 0)
		{
			return(unitSlots[slot-1].startTime);
		}
		return(DateTime.MinValue);
	}
	
	public int GetTrainingBuildingIdOfSlot(int slot)
	{
		// -1 is returned for out-of-range slots, the same building id an empty UnitSlot carries.
		int retVal = -1;
		
		if(slot <= unitSlots.Count && slot > 0)
		{
			retVal = unitSlots[slot-1].trainingBuildingId;
		}
		
		return(retVal);
	}
	
	//serialize
	public void SetTrainingOfSlot(int slot, List<int> ids, UnitBase.UnitType unitType, int trainingBuildingId, int trainingTimeInSeconds, int trainPrice)
	{
		// Uses GVar's current timestamp as the earliest start time.
		SetTrainingOfSlot(slot, ids, unitType, trainingBuildingId, trainingTimeInSeconds, GVar.Instance.timestamp, trainPrice);
	}
	
	//serialize
	public void SetTrainingOfSlot(int slot, List<int> ids, UnitBase.UnitType unitType, int trainingBuildingId, int trainingTimeInSeconds, DateTime trainingStartTime, int trainPrice)
	{
		// Slot numbers out of range are ignored without any change.
		if( slot <= unitSlots.Count && slot > 0)
		{
			// The training building must exist, since its boost state is read. The end of its
			// queue is taken before the slot is changed: a new training starts after the
			// building's last completion time, or at trainingStartTime when nothing later is
			// queued.
			bool isBoostActive = GetBuildingWithId(trainingBuildingId).IsBoostActive();
			DateTime highestTrainingTimeOfBuilding = FindHighestTrainingTimeOfBuilding(trainingBuildingId, trainingStartTime);
			
			unitSlots[slot-1].SetIds(ids);
			unitSlots[slot-1].ChangeUnitTypeTo(unitType);
			
			unitSlots[slot-1].trainingBuildingId = trainingBuildingId;
			// startTime is the queue end found above, not necessarily the moment of the call.
			unitSlots[slot-1].startTime = highestTrainingTimeOfBuilding;
			unitSlots[slot-1].trainPrice = trainPrice;		

			// The boost matters only if it is still running when this slot starts.
			if(isBoostActive && (highestTrainingTimeOfBuilding < GetBuildingWithId(trainingBuildingId).boostCompletedTime))
			{
				TimeSpan boostTimeRemaining = GetBuildingWithId(trainingBuildingId).GetBoostTimeRemainingAfterCertainTimepoint(highestTrainingTimeOfBuilding);

				// If the remaining boost covers the whole boosted duration, the entire training
				// runs at the boosted rate.
				if((int)boostTimeRemaining.TotalSeconds > trainingTimeInSeconds*GVar.Instance.trainingBuildingBoostFactor)
				{
					unitSlots[slot-1].completionTime = highestTrainingTimeOfBuilding.AddSeconds(trainingTimeInSeconds*GVar.Instance.trainingBuildingBoostFactor);
				}
				else
				{
					// Otherwise the boost covers only part of the training: boostRemaining seconds
					// of clock time use up boostRemaining/factor seconds of normal training, and
					// the rest runs at normal speed. With 600 s of training, a factor of 0.5 and
					// 200 s of boost left, 200 is not above 300, so the time is 200 + (600 -
					// 2*200) = 400 s.
					int calculatedSumTime = (int)boostTimeRemaining.TotalSeconds + (int)(trainingTimeInSeconds -((1f/GVar.Instance.trainingBuildingBoostFactor)*boostTimeRemaining.TotalSeconds));
					unitSlots[slot-1].completionTime = highestTrainingTimeOfBuilding.AddSeconds(calculatedSumTime);
				}
			}
			else
			{
				// Without a running boost, the slot takes trainingTimeInSeconds after its start.
				unitSlots[slot-1].completionTime = highestTrainingTimeOfBuilding.AddSeconds(trainingTimeInSeconds);
			}
		
			// The flags are reset last, so the slot reads as training and not deployed.
			unitSlots[slot-1].isTrainingCompleted = false;
			unitSlots[slot-1].isDeployed = false;
		}
	}

	//serialize
	public void CancelTrainingOfSlot(int slot)
	{
		// The cancel is sent to the server before the slot number is range-checked, as an add-unit
		// command with type NONE and count 0.
		if(GVar.Instance.loadFromNet)
		{
			NetClient.SendAddUnitCommand(UnitBase.UnitType.NONE, 0, slot, false);
		}

		if( slot <= unitSlots.Count && slot > 0)
		{
			// A finished slot has live units: they leave the barracks and baseUnits, and the
			// refund is half the price. A slot still training gets a full refund and shifts the
			// rest of its building's queue.
			if(unitSlots[slot-1].isTrainingCompleted)
			{
				for(int i = 0; i < unitSlots[slot-1].ids.Count; ++i)
				{
					GVar.Instance.RemoveUnitFromBarrack(unitSlots[slot-1].ids[i]);
					RemoveUnit(unitSlots[slot-1].ids[i]);
				}
				GameResource refundGameResource = GetUnitRefundAmount(unitSlots[slot-1].unitType, unitSlots[slot-1].trainPrice, false);
				GVar.Instance.user.GiveResource(refundGameResource);
				Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_CancelTraining, unitSlots[slot-1].unitType+"|"+refundGameResource.type+"|"+refundGameResource.amount+"|0");//0=trained unit=50%
			}
			else
			{
				GameResource refundGameResource = GetUnitRefundAmount(unitSlots[slot-1].unitType, unitSlots[slot-1].trainPrice, true);
				GVar.Instance.user.GiveResource(refundGameResource);
				Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_CancelTraining, unitSlots[slot-1].unitType+"|"+refundGameResource.type+"|"+refundGameResource.amount+"|1");//1=training unit=100%
				
				DateTime unitSlotCompletionTime = unitSlots[slot-1].completionTime;
				DateTime unitSlotTempStartTime = unitSlots[slot-1].startTime;
				
				// A slot that has already started frees only the time it has left.
				if(unitSlotTempStartTime < GVar.Instance.timestamp) unitSlotTempStartTime = GVar.Instance.timestamp;
				
				// Worked case: slot A runs 10:00–10:10 and B is queued 10:10–10:20 in the same
				// building. Cancelling A at 10:04 frees 6 minutes, so B becomes 10:04–10:14.
				// Cancelling a queued slot that has not started frees its full length.
				TimeSpan timeSpanToReduce = unitSlotCompletionTime - unitSlotTempStartTime;
				int buildingId = unitSlots[slot-1].trainingBuildingId;
				
				for(int i = 0; i < unitSlots.Count; ++i)
				{
					// Only slots of the same building that end after the cancelled one are moved;
					// the cancelled slot itself is excluded by the strict comparison. The event
					// system, reached through GVar's player base, is given the old and new times
					// so the completion event moves too.
					if( buildingId == unitSlots[i].trainingBuildingId)
					{
						if(unitSlotCompletionTime < unitSlots[i].completionTime)
						{
							unitSlots[i].startTime -= timeSpanToReduce;
							DateTime oldTime = unitSlots[i].completionTime;
							unitSlots[i].completionTime -= timeSpanToReduce;
							
							GVar.Instance.playerBase.gameEventSystem.ResetTrainingCompleteTime(oldTime, unitSlots[i].completionTime);
						}
					}
				}
			}
			
			// The slot is emptied and the list is re-sorted. The emptied slot, now with a MaxValue
			// completion time, moves behind every slot with a real completion time, so the numbers
			// of other slots can change.
			unitSlots[slot-1].Empty();	
			ReorderUnitSlotsAfterRemoval();
		}
	}

	//serialize
	public void ActivateTrainingBoostForBuildingQueue(int buildingId)
	{
		// Rebuilds one building's queue under the boost factor. The running slot keeps its
		// progress and has its remaining time scaled from now. Each queued slot is chained to
		// start when the previous one ends. With a factor of 0.5, a running slot with 10 min left
		// ends in 5 min, and a queued 8-minute slot then runs 4 min after it.
		DateTime latestCompletionTime = DateTime.MinValue;
		
		for(int i = 0; i < unitSlots.Count; ++i)
		{
			// Slots of other buildings, and slots whose completion time has passed, are skipped.
			if((buildingId == unitSlots[i].trainingBuildingId) && (GVar.Instance.timestamp < unitSlots[i].completionTime))
			{
				if(GVar.Instance.timestamp > unitSlots[i].startTime)
				{
					DateTime oldCompletionTime = unitSlots[i].completionTime;
					
					TimeSpan remainingTime = unitSlots[i].completionTime - GVar.Instance.timestamp;
					
					unitSlots[i].completionTime = GVar.Instance.timestamp.AddSeconds(remainingTime.TotalSeconds*GVar.Instance.trainingBuildingBoostFactor);
					latestCompletionTime = unitSlots[i].completionTime;
					
					gameEventSystem.ResetTrainingCompleteTime(oldCompletionTime, unitSlots[i].completionTime);
				}
				else
				{
					DateTime oldCompletionTime = unitSlots[i].completionTime;
					
					TimeSpan remainingTime = unitSlots[i].completionTime - unitSlots[i].startTime;
					
					// Chaining from latestCompletionTime follows list order, so it matches queue
					// order when the list is sorted by completion time.
					unitSlots[i].startTime = latestCompletionTime;
					
					unitSlots[i].completionTime = unitSlots[i].startTime.AddSeconds(remainingTime.TotalSeconds*GVar.Instance.trainingBuildingBoostFactor);
					latestCompletionTime = unitSlots[i].completionTime;
					
					gameEventSystem.ResetTrainingCompleteTime(oldCompletionTime, unitSlots[i].completionTime);
				}
			}
		}
	}

	//serialize
	public void RemoveUnitSlot(int slot)
	{
		// Like cancelling, but with no refund, no network message and no shift of the later slots'
		// times.
		if( slot <= unitSlots.Count && slot > 0)
		{
			if(unitSlots[slot-1].isTrainingCompleted)
			{
				for(int i = 0; i < unitSlots[slot-1].ids.Count; ++i)
				{
					GVar.Instance.RemoveUnitFromBarrack(unitSlots[slot-1].ids[i]);
					RemoveUnit(unitSlots[slot-1].ids[i]);
				}
			}
			unitSlots[slot-1].Empty();
			ReorderUnitSlotsAfterRemoval();
		}
	}
	
	private GameResource GetUnitRefundAmount(UnitBase.UnitType ut, int trainPrice, bool isFullRefund)
	{
		// The refund resource type is the unit's training cost type from GVar.
		GameResource refundGameResource = new GameResource(trainPrice, GVar.Instance.GetUnitTrainingCostType(ut));
		int canRefundAmount = trainPrice;
		if(!isFullRefund)
		{
			// A half refund uses integer division, so a price of 301 returns 150.
			canRefundAmount /= 2;
		}
		// The amount is capped at what the user can still collect of that resource; with room for
		// only 100, a refund of 150 becomes 100.
		refundGameResource.amount = Math.Min(GVar.Instance.user.HowMuchCanStillCollect(refundGameResource.type), canRefundAmount);
		return(refundGameResource);
	}
	
	public bool IsThisSlotCurrentTrainingItem(int slot)
	{
		// A slot is the one in progress when it has not finished, holds a unit, and no other
		// unfinished slot of the same building ends earlier. On equal completion times, both slots
		// report true.
		if( slot <= unitSlots.Count && slot > 0)
		{
			// A completion time already in the past means the slot is no longer training.
			if(unitSlots[slot-1].completionTime < GVar.Instance.timestamp)
			{
				return false;
			}
			
			if(unitSlots[slot-1].unitType == UnitBase.UnitType.NONE)
			{
				return false;
			}
			
			for(int i = 0; i < unitSlots.Count; ++i)
			{
				if(i == slot-1)
				{
					continue;
				}
				
				if(unitSlots[i].unitType == UnitBase.UnitType.NONE)
				{
					continue;
				}

				if(unitSlots[i].isTrainingCompleted)
				{
					continue;
				}
				
				if(unitSlots[slot-1].trainingBuildingId != unitSlots[i].trainingBuildingId)
				{
					continue;
				}
				
				if(unitSlots[slot-1].completionTime > unitSlots[i].completionTime)
				{
					return(false);
				}
			}
			
			return(true);
		}

		return false;
	}
	
	public void ForceUnitSlotsReorder()
	{
		// Public entry to the same sort that runs after removals.
		ReorderUnitSlotsAfterRemoval();
	}

	public void ForceCardSlotsReorder()
	{
		// Public entry to the card-slot sort.
		ReorderCardSlotsAfterRemoval();
	}

	private void ReorderUnitSlotsAfterRemoval()
	{
		// Sorts by completion time, so empty slots, which carry DateTime.MaxValue, sink to the
		// end. List.Sort is not stable, so slots with equal times may swap places.
		unitSlots.Sort((UnitSlot us1, UnitSlot us2) => {
			return DateTime.Compare(us1.completionTime, us2.completionTime);
		});
		// index is rewritten to the new position, which keeps index equal to the slot number minus
		// one.
		for(int i = 0; i < unitSlots.Count; ++i)
		{
			unitSlots[i].index = i;
		}
	}

	private void ReorderCardSlotsAfterRemoval()
	{
		// Same sort for card slots; empty card slots also carry MaxValue and sink to the end.
		cardSlots.Sort((CardSlot us1, CardSlot us2) => {
			return DateTime.Compare(us1.completionTime, us2.completionTime);
		});
		for(int i = 0; i < cardSlots.Count; ++i)
		{
			cardSlots[i].index = i;
		}
	}
	
	public void CheckIfTrainingIsDoneAndUpdateIfNeeded(DateTime actionTime)
	{
		// Marks every slot whose completion time is strictly before actionTime as done. It then
		// creates one unit object per id through AddUnitToUnitBase with slot number i+1, and
		// updates the matching achievement and daily mission counters. A slot ending exactly at
		// actionTime waits for a later call.
		for(int i = 0; i < unitSlots.Count; ++i)
		{
			// The completed flag makes this run once per slot, so repeated calls add no duplicate
			// units.
			if(!unitSlots[i].isTrainingCompleted)
			{
				if(unitSlots[i].completionTime < actionTime)
				{
					unitSlots[i].isTrainingCompleted = true;
					for(int x = 0; x < unitSlots[i].ids.Count; ++x)
					{
						AddUnitToUnitBase(unitSlots[i].unitType, unitSlots[i].ids[x], unitSlots[i].trainingBuildingId, i+1);
					}
				
					// Infantry, vehicles, aircraft and elite units map to four achievements. The
					// main village counts for the player, the enemy HQ counts through the enemy
					// variant, and any other map mode counts nothing.
					switch(unitSlots[i].unitType)
					{
					case UnitBase.UnitType.Rifleman:
					case UnitBase.UnitType.Grenadier:
					case UnitBase.UnitType.Raider:
					case UnitBase.UnitType.MissileTrooper:
					case UnitBase.UnitType.Paratrooper:
						if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.MainVillage)
						{
							GVar.Instance.achievementAgent.AddOneToAchievement(AchievementType.Grunt);
						}
						else if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq)
						{
							GVar.Instance.achievementAgent.AddOneToAchievementEnemy(AchievementType.Grunt);
						}
						break;
					case UnitBase.UnitType.LightArmouredCar:
					case UnitBase.UnitType.ArmouredFightingVehicle:
					case UnitBase.UnitType.BombRobot:
					case UnitBase.UnitType.MainBattleTank:
					case UnitBase.UnitType.MissileTank:
						if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.MainVillage)
						{
							GVar.Instance.achievementAgent.AddOneToAchievement(AchievementType.Patton);
						}
						else if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq)
						{
							GVar.Instance.achievementAgent.AddOneToAchievementEnemy(AchievementType.Patton);
						}
						break;
					case UnitBase.UnitType.AttackHelicopter:
					case UnitBase.UnitType.Drone:
					case UnitBase.UnitType.Gunship:
						if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.MainVillage)
						{
							GVar.Instance.achievementAgent.AddOneToAchievement(AchievementType.DeathFromAbove);
						}
						else if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq)
						{
							GVar.Instance.achievementAgent.AddOneToAchievementEnemy(AchievementType.DeathFromAbove);
						}
						break;
					case UnitBase.UnitType.Jetpack:
					case UnitBase.UnitType.Hovercraft:
						if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.MainVillage)
						{
							GVar.Instance.achievementAgent.AddOneToAchievement(AchievementType.EliteAction);
						}
						else if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq)
						{
							GVar.Instance.achievementAgent.AddOneToAchievementEnemy(AchievementType.EliteAction);
						}
						break;
					}
					
					// attackTab tells the daily mission agent that the unit was trained while
					// attacking an enemy HQ.
					bool attackTab = false;
					if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq)
					{
						attackTab = true;
					}
					
					// Each type maps to its own daily mission; a type with no case, such as
					// Raider, counts toward none.
					switch(unitSlots[i].unitType)
					{
					case UnitBase.UnitType.Rifleman:
						GVar.Instance.dailyMissionAgent.RemoveOneCounterFromTask(DailyMissionType.TrainRifleMen, attackTab);
						break;
					case UnitBase.UnitType.Grenadier:
						GVar.Instance.dailyMissionAgent.RemoveOneCounterFromTask(DailyMissionType.TrainGrenadiers, attackTab);
						break;
					case UnitBase.UnitType.MissileTrooper:
						GVar.Instance.dailyMissionAgent.RemoveOneCounterFromTask(DailyMissionType.TrainMissileTroopers, attackTab);
						break;
					case UnitBase.UnitType.Paratrooper:
						GVar.Instance.dailyMissionAgent.RemoveOneCounterFromTask(DailyMissionType.TrainParatroopers, attackTab);
						break;
					case UnitBase.UnitType.LightArmouredCar:
						GVar.Instance.dailyMissionAgent.RemoveOneCounterFromTask(DailyMissionType.TrainCars, attackTab);
						break;
					case UnitBase.UnitType.ArmouredFightingVehicle:
						GVar.Instance.dailyMissionAgent.RemoveOneCounterFromTask(DailyMissionType.TrainsTanks, attackTab);
						break;
					case UnitBase.UnitType.BombRobot:
						GVar.Instance.dailyMissionAgent.RemoveOneCounterFromTask(DailyMissionType.TrainBigBoys, attackTab);
						break;
					case UnitBase.UnitType.MissileTank:
						GVar.Instance.dailyMissionAgent.RemoveOneCounterFromTask(DailyMissionType.TrainMissileTanks, attackTab);
						break;
					case UnitBase.UnitType.AttackHelicopter:
						GVar.Instance.dailyMissionAgent.RemoveOneCounterFromTask(DailyMissionType.TrainHelicopters, attackTab);
						break;
					case UnitBase.UnitType.Drone:
						GVar.Instance.dailyMissionAgent.RemoveOneCounterFromTask(DailyMissionType.TrainDrones, attackTab);
						break;
					case UnitBase.UnitType.Gunship:
						GVar.Instance.dailyMissionAgent.RemoveOneCounterFromTask(DailyMissionType.TrainGunships, attackTab);
						break;
					case UnitBase.UnitType.Hovercraft:
						GVar.Instance.dailyMissionAgent.RemoveOneCounterFromTask(DailyMissionType.TrainHoverTanks, attackTab);
						break;
					case UnitBase.UnitType.Jetpack:
						GVar.Instance.dailyMissionAgent.RemoveOneCounterFromTask(DailyMissionType.TrainAssaultaTroopers, attackTab);
						break;
					}
				}
			}
		}
	}
	
	public int FindFirstEmptyUnitSlot()
	{
		// Returns the 1-based number of the first empty slot, or 0 when every slot is taken;
		// callers must treat 0 as "no slot".
		int firstEmptySlot = 0;
		
		for(int i = 0; i < unitSlots.Count; ++i)
		{
			if(unitSlots[i].unitType == UnitBase.UnitType.NONE)
			{
				firstEmptySlot = i+1;
				break;
			}
		}
		
		return firstEmptySlot;
	}
	
	public DateTime FindHighestTrainingTimeOfBuilding(int trainingBuildingId, DateTime trainingStartTime)
	{
		// Gives the time a new training would start: the latest completion time among occupied
		// slots of that building, or the given start when none ends later. With slots ending at
		// 10:05 and 10:12 and a start of 10:00, it returns 10:12.
		DateTime highestTrainingTime = trainingStartTime;
		
		for(int i = 0; i < unitSlots.Count; ++i)
		{
			if((unitSlots[i].unitType != UnitBase.UnitType.NONE) && (unitSlots[i].trainingBuildingId == trainingBuildingId) && (unitSlots[i].completionTime > highestTrainingTime))
			{
				highestTrainingTime = unitSlots[i].completionTime;
			}
		}
		
		return highestTrainingTime;
	}

	private string GetTrainingBuilding(int trainingBuildingId)
	{
		// Returns the unit type name of the first occupied slot of that building, or an empty
		// string; the statistics text of the finish-now purchase uses it.
		for(int i = 0; i < unitSlots.Count; ++i)
		{
			if((unitSlots[i].unitType != UnitBase.UnitType.NONE) && (unitSlots[i].trainingBuildingId == trainingBuildingId))
			{
				return unitSlots[i].unitType.ToString();
			}
		}
		return string.Empty;
	}
	
	//serialize
	public void FinishTrainingOfSlotsRelatedToBuilding(int trainingBuildingId)
	{
		// Finishes at GVar's current timestamp.
		FinishTrainingOfSlotsRelatedToBuilding(trainingBuildingId, GVar.Instance.timestamp);
	}
	
	//serialize
	public void FinishTrainingOfSlotsRelatedToBuilding(int trainingBuildingId, DateTime actionTime)
	{
		// The price is the time until the building's last slot finishes, converted to medals; a
		// building with nothing queued is priced for zero time.
		TimeSpan timeLeft = FindHighestTrainingTimeOfBuilding(trainingBuildingId, actionTime) - actionTime;

		int medalPrice =  GVar.Instance.ConvertTimeToMedals(timeLeft);
		GameResource useResource = new GameResource(medalPrice, GameResource.ResourceType.Medals);
		
		// If the user cannot afford it, nothing changes and nothing is sent.
		if(!GVar.Instance.user.CanAfford(useResource))
		{
			return;
		}
		
		GVar.Instance.user.UseResource(useResource);
		Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_FinishTrainingNow, GetTrainingBuilding(trainingBuildingId)+ "|" + GameResource.ResourceType.Medals + "|"+medalPrice);
		TDGAItem.OnPurchase(Statistics.SubID_FinishTrainingNow, (int) trainingBuildingId, medalPrice);
		for(int i = 0; i < unitSlots.Count; ++i)
		{
			if( unitSlots[i].trainingBuildingId == trainingBuildingId &&
				!unitSlots[i].isTrainingCompleted )
			{
				// Each unfinished slot is moved to just before actionTime, by 1/(i+1) seconds:
				// slot 0 ends 1 s earlier, slot 1 0.5 s earlier and slot 2 about 0.33 s earlier.
				// All times end up strictly before actionTime, which
				// CheckIfTrainingIsDoneAndUpdateIfNeeded requires, and their order follows list
				// order.
				unitSlots[i].completionTime = actionTime.AddSeconds( -1.0/(((double)i)+1.0) );
			}
		}
		
		// Going through the normal completion path also creates the units and counts the
		// achievements and missions.
		CheckIfTrainingIsDoneAndUpdateIfNeeded(actionTime);
		
		// The server is told only after local completion has succeeded.
		if(GVar.Instance.loadFromNet)
		{
			NetClient.SendFinishUnitTrainingCommand(trainingBuildingId);
		}
	}
	
	//serialize
	public void RemoveUnitFromSlot(int unitId)
	{
		// Removes the id from the first regular slot holding it, and clears that slot's type when
		// the slot runs empty; its times and building id stay as they were.
		for(int i = 0; i < unitSlots.Count; ++i)
		{
			if(unitSlots[i].RemoveWithId(unitId))
			{
				if(unitSlots[i].ids.Count == 0)
				{
					unitSlots[i].unitType = UnitBase.UnitType.NONE;
				}
				break;
			}
		}
		// The request slot is checked as well, whether or not a regular slot matched.
		if(requestUnitSlot.RemoveWithId(unitId))
		{
			if(requestUnitSlot.ids.Count == 0)
			{
				requestUnitSlot.unitType = UnitBase.UnitType.NONE;
			}
		}
	}
	
	//serialize
	public void EmptyUnitSlot(int slot)
	{
		// Empties the slot without re-sorting, unlike cancel and remove.
		if( slot <= unitSlots.Count && slot > 0)
		{
			unitSlots[slot-1].Empty();
		}
	}

	//serialize
	private void AddEmptyUnitSlot()
	{		
		unitSlots.Add(new UnitSlot(UnitBase.UnitType.NONE));
		// The new slot's index is its list position.
		unitSlots[unitSlots.Count-1].index = unitSlots.Count-1;
	}
	
	//serialize
	public void AddEmptyUnitSlotsIfNeeded()
	{
		// Only grows the list up to the HQ's slot count; a lower count never removes slots.
		while(unitSlots.Count < GetMaxUnitSlots())
		{
			AddEmptyUnitSlot();
		}
	}

	public bool IsUnitSlotDeployed(int slot)
	{
		// The request slot's deploy flag is kept separately from the regular slots.
		if( slot == requestSlotMagicNumber)
		{
			return(requestUnitSlot.isDeployed);
		}
		if( slot <= unitSlots.Count && slot > 0)
		{
			return(unitSlots[slot-1].isDeployed);
		}
		return(false);
	}
	
	//serialize
	public void SetUnitSlotDeployed(int slot)
	{
		if(slot == requestSlotMagicNumber)
		{
			requestUnitSlot.isDeployed = true;
		}
		if( slot <= unitSlots.Count && slot > 0)
		{
			unitSlots[slot-1].isDeployed = true;
		}
		
		// While attacking an enemy HQ, the deploy is recorded as a replay command carrying the
		// slot number, so a replay can repeat it.
		if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq)
		{
			//add units deploy command
			ReplayObject.ReplayCommandParameters rcp = new ReplayObject.ReplayCommandParameters(slot);
			
			ControllerHelper.replay.TakeCommand(ReplayObject.ReplayCommandType.SetUnitSlotDeployed, rcp);
		}
	}
	#endregion
	
	#region UnitLevels
	public byte GetDamageLevelOfUnit(UnitBase.UnitType unitType, int unitSlot)
	{
		// The request slot carries its own levels, read through GVar's player base. Every other
		// slot number uses this base's level for the type, or 1 when the type has no entry.
		if(unitSlot == requestSlotMagicNumber)
		{
			return(GVar.Instance.GetPlayerBase().requestUnitSlot.damageLevel);
		}
		
		for(int i = 0; i < currentUnitLevels.Length; i++)
		{
			if(currentUnitLevels[i].type == unitType)
			{
				return(currentUnitLevels[i].damageLevel);
			}
		}
		return 1;
	}
	
	public byte GetHealthLevelOfUnit(UnitBase.UnitType unitType, int unitSlot)
	{
		// Same lookup as for damage, for health.
		if(unitSlot == requestSlotMagicNumber)
		{
			return(GVar.Instance.GetPlayerBase().requestUnitSlot.healthLevel);
		}
		
		for(int i = 0; i < currentUnitLevels.Length; i++)
		{
			if(currentUnitLevels[i].type == unitType)
			{
				return(currentUnitLevels[i].healthLevel);
			}
		}
		return 1;
	}
	
	public byte GetSpeedLevelOfUnit(UnitBase.UnitType unitType)
	{
		// Speed has no request-slot variant; 1 is returned when the type has no entry.
		for(int i = 0; i < currentUnitLevels.Length; i++)
		{
			if(currentUnitLevels[i].type == unitType)
			{
				return(currentUnitLevels[i].speedLevel);
			}
		}
		return 1;
	}
	
	public byte GetUnitSizeLevelOfUnit(UnitBase.UnitType unitType, int unitSlot)
	{
		// Same lookup for unit size, with the request slot's own size level.
		if(unitSlot == requestSlotMagicNumber)
		{
			return(GVar.Instance.GetPlayerBase().requestUnitSlot.sizeLevel);
		}
		
		for(int i = 0; i < currentUnitLevels.Length; i++)
		{
			if(currentUnitLevels[i].type == unitType)
			{
				return(currentUnitLevels[i].unitSizeLevel);
			}
		}
		return 1;
	}
	
	//serialize
	public ActionResult UpgradeUnitDamage(UnitBase.UnitType type)
	{
		// Passing slot 1 keeps the lookup away from the request slot, so this base's own level is
		// read.
		byte currentLevel = GetDamageLevelOfUnit(type, 1);
		
		// The cost is asked for the next level: at damage level 3, the price of level 4.
		int desiredLvl = currentLevel + 1;
		
		GameResource gr = GVar.Instance.GetUnitDamageUpgradeCostAtLevel(type, desiredLvl);
		
		int level = 0;
		
		// On success the cost is charged, the level rises by one up to the cap, the server is told
		// and the achievement counter moves. When the cost is not affordable, NotEnoughCoins is
		// returned whatever the resource type.
		if( GVar.Instance.user.CanAfford(gr) )
		{
			GVar.Instance.user.UseResource(gr);
			Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_UpgradeUnitDamage, type+""+desiredLvl+"|"+gr.type+"|"+gr.amount);
			TDGAItem.OnUse(gr.type+"-"+Statistics.SubID_UpgradeUnitDamage, gr.amount);
			
			for(int i = 0; i < currentUnitLevels.Length; i++)
			{
				if(currentUnitLevels[i].type == type)
				{
					// Level 11 is the ceiling; an entry already at 11 is not raised.
					if(currentUnitLevels[i].damageLevel < 11)
					{
					currentUnitLevels[i].damageLevel += 1;
					level = currentUnitLevels[i].damageLevel;	
					}
				}
			}
			if(GVar.Instance.loadFromNet)
			{
				NetClient.SendResearchUnitCommand(type, ResearchType.Damage);
			}

			Dictionary<string, string> achievementMetaData = new Dictionary<string, string>();
			achievementMetaData.Add("Level", level.ToString());
			GVar.Instance.achievementAgent.AddOneToAchievement(AchievementType.DrillSergeant);
			return ActionResult.Ok;
		}
		
		return ActionResult.NotEnoughCoins;
	}
	
	//serialize
	public ActionResult UpgradeUnitHealth(UnitBase.UnitType type)
	{
		// Same flow as UpgradeUnitDamage, for health, also capped at 11.
		byte currentLevel = GetHealthLevelOfUnit(type, 1);
		
		int desiredLvl = currentLevel + 1;
		
		GameResource gr = GVar.Instance.GetUnitHealthUpgradeCostAtLevel(type, desiredLvl);
		
		int level = 0;
		
		if( GVar.Instance.user.CanAfford(gr) )
		{
			GVar.Instance.user.UseResource(gr);
			Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_UpgradeUnitHealth, type+""+desiredLvl+"|"+gr.type+"|"+gr.amount);
			TDGAItem.OnUse(gr.type+"-"+Statistics.SubID_UpgradeUnitHealth, gr.amount);
			
			for(int i = 0; i < currentUnitLevels.Length; i++)
			{
				if(currentUnitLevels[i].type == type)
				{
					if(currentUnitLevels[i].healthLevel < 11)
					{
						currentUnitLevels[i].healthLevel += 1;
						level = currentUnitLevels[i].healthLevel;
					}
				}
			}
			
			if(GVar.Instance.loadFromNet)
			{
				NetClient.SendResearchUnitCommand(type, ResearchType.Health);
			}
			
			Dictionary<string, string> achievementMetaData = new Dictionary<string, string>();
			achievementMetaData.Add("Level", level.ToString());
			
			GVar.Instance.achievementAgent.AddOneToAchievement(AchievementType.DrillSergeant);
			return ActionResult.Ok;
		}
		return ActionResult.NotEnoughCoins;
	}
	
	//serialize
	public ActionResult UpgradeUnitSize(UnitBase.UnitType type)
	{
		// Same flow again for unit size; here the cap comes from GVar per unit type instead of a
		// fixed 11.
		byte currentLevel = GetUnitSizeLevelOfUnit(type, 1);
		
		int desiredLvl = currentLevel + 1;
		
		GameResource gr = GVar.Instance.GetUnitSizeUpgradeCostAtLevel(type, desiredLvl);
		
		int level = 0;
		
		if(GVar.Instance.user.CanAfford(gr))
		{
			GVar.Instance.user.UseResource(gr);
			Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_UpgradeUnitSize, type+""+desiredLvl+"|"+gr.type+"|"+gr.amount);
			TDGAItem.OnUse(gr.type+"-"+Statistics.SubID_UpgradeUnitSize, gr.amount);
			
			for(int i = 0; i < currentUnitLevels.Length; i++)
			{
				if(currentUnitLevels[i].type == type)
				{
					if(currentUnitLevels[i].unitSizeLevel < GVar.Instance.GetUnitSizeMaxLevel(type))
					{
						currentUnitLevels[i].unitSizeLevel += 1;
						level = currentUnitLevels[i].unitSizeLevel;
					}
				}
			}
			
			if(GVar.Instance.loadFromNet)
			{
				NetClient.SendResearchUnitCommand(type, ResearchType.UnitSize);
			}
			
			Dictionary<string, string> achievementMetaData = new Dictionary<string, string>();
			achievementMetaData.Add("Level", level.ToString());
			
			GVar.Instance.achievementAgent.AddOneToAchievement(AchievementType.DrillSergeant);
			return ActionResult.Ok;
		}
		return ActionResult.NotEnoughCoins;
	}
	#endregion
	
	#region RequestUnitSlot
	public bool IsRequestSlotEmpty()
	{
		// Emptiness is judged by the unit type alone.
		return(requestUnitSlot.unitType == UnitBase.UnitType.NONE);
	}
	
	public void SetUnitsToRequestSlot(List<int> ids, UnitBase.UnitType ut, byte damage, byte health, byte size)
	{
		// Replaces the request slot object with a new one, so its state, end time and deploy flag
		// start again at their defaults.
		requestUnitSlot = new RequestUnitSlot(ut, ids, damage, health, size);
	}
	
	public void EmptyRequestSlot()
	{
		// Empty sets the levels back to 1 and the state to NoActiveRequest on the same object.
		requestUnitSlot.Empty();
	}
	
	//serialize
	public void SetRequestSlotRequestEndTime(DateTime endTime)
	{
		// Setting the end time also moves the slot into RequestSent.
		requestUnitSlot.requestEndTime = endTime;
		requestUnitSlot.SetRequestState(RequestUnitSlot.RequestState.RequestSent);
	}
	
	public DateTime GetRequestSlotRequestEndTime()
	{
		return requestUnitSlot.requestEndTime;
	}
	
	public byte GetDamageLevelOfRequestUnit()
	{
		return requestUnitSlot.damageLevel;
	}
	
	public byte GetHealthLevelOfRequestUnit()
	{
		return requestUnitSlot.healthLevel;
	}

	public byte GetUnitSizeLevelOfRequestUnit()
	{
		return requestUnitSlot.sizeLevel;
	}

	public bool IsRequestUnitSlotDeployed()
	{
		return(requestUnitSlot.isDeployed);
	}
	
	//sererialize
	public void SetRequestUnitSlotDeployed()
	{
		// The deploy is recorded as a replay command while attacking an enemy HQ.
		requestUnitSlot.isDeployed = true;
		
		if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq)
		{
			ControllerHelper.replay.TakeCommand(ReplayObject.ReplayCommandType.SetRequestUnitSlotDeployed, new ReplayObject.ReplayCommandParameters());
		}
	}
	
	public int GetRequestSlotNumber()
	{
		// Exposes the request slot number so callers need not hard-code it.
		return requestSlotMagicNumber;
	}
	#endregion
	
	#region BattleCards
	//serialize
	public static BattleCardBase CopyBattleCard(BattleCardBase oldBattleCardBase)
	{
		// Dispatches on cardType to the subclass copy constructor; anything not listed becomes a
		// plain BattleCardBase copy.
		switch(oldBattleCardBase.cardType)
		{
		case BattleCardBase.CardType.Armour: return new ArmourCard((ArmourCard)oldBattleCardBase);
		case BattleCardBase.CardType.ArtilleryStrike: return new ArtilleryStrikeCard((ArtilleryStrikeCard)oldBattleCardBase);
		case BattleCardBase.CardType.Assault: return new AssaultCard((AssaultCard)oldBattleCardBase);
		case BattleCardBase.CardType.EMP: return new EMPCard((EMPCard)oldBattleCardBase);
		case BattleCardBase.CardType.Medic: return new MedicCard((MedicCard)oldBattleCardBase);
		case BattleCardBase.CardType.Nuke: return new NukeCard((NukeCard)oldBattleCardBase);
		case BattleCardBase.CardType.Speed: return new SpeedCard((SpeedCard)oldBattleCardBase);
		}
		
		return new BattleCardBase(oldBattleCardBase);
	}
	
	public int GetMaxBattleCardSlots()
	{
		// Indexes GVar's slot table by technology center level minus one, so level 1 reads entry
		// 0; without a technology center, entry 0 is used as well.
		BuildingBase techCenter = GetTechnologyCenter();
		
		if(techCenter != null)
		{
			return GVar.Instance.battleCardSlotsAmount[techCenter.level-1];
		}
		
		return GVar.Instance.battleCardSlotsAmount[0];
	}
	
	public int GetAmountOfEmptyBattleCardSlots()
	{
		// A card slot is empty when its type is NONE.
		int emptySlots = 0;
		
		for(int i = 0; i < cardSlots.Count; ++i)
		{
			if(cardSlots[i].cardType == BattleCardBase.CardType.NONE)
			{
				emptySlots++;
			}
		}
		
		return emptySlots;
	}
	
	public byte GetBattleCardLevel(BattleCardBase.CardType cardType)
	{
		// Returns 1 when no entry exists for the type.
		for(int i = 0; i < currentBattleCardLevels.Length; i++)
		{
			if(currentBattleCardLevels[i].type == cardType)
			{
				return currentBattleCardLevels[i].cardLevel;
			}
		}
		return 1;
	}

	//serialize
	public ActionResult UpgradeBattleCard(BattleCardBase.CardType type)
	{
		byte currentLevel = GetBattleCardLevel(type);
		
		// Level 10 is the cap: at 10 or above nothing is charged and RequirementsNotMet is
		// returned.
		if(currentLevel >= 10) return ActionResult.RequirementsNotMet;
		
		// The price is asked for the next level: at level 4, the cost of level 5.
		byte desiredLvl = (byte)(currentLevel + 1);
		
		//get the cost of the next upgrade
		GameResource gr = GVar.Instance.GetBattleCardUpgradeCost(type, desiredLvl);
		
		//check if have resources
		if(GVar.Instance.user.CanAfford(gr))
		{
			// The level rises and the cost is charged only inside the loop, on the entry matching
			// the type.
			for(int i = 0; i < currentBattleCardLevels.Length; i++)
			{
				if(currentBattleCardLevels[i].type == type)
				{
					if(currentBattleCardLevels[i].cardLevel < 10)
					{
						currentBattleCardLevels[i].cardLevel += 1;
						
						GVar.Instance.user.UseResource(gr);
						Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_UpgradeBattleCard, type+""+currentLevel+"|"+gr.type+"|"+gr.amount);
					}
					else
					{
						return ActionResult.Ok;
					}
				}
			}
			
			if(GVar.Instance.loadFromNet)
			{
				NetClient.SendCommand("UpgradeBattleCard", (int)type);
			}
			
			return ActionResult.Ok;
		}

		// When the cost is not affordable, the error names alliance money or coins according to
		// the cost's resource type.
		if(gr.type == GameResource.ResourceType.AllianceMoney) return ActionResult.NotEnoughAllianceMoney;
			
		return ActionResult.NotEnoughCoins;
	}

	//serialize	
	public void SetDevelopmentOfCardSlot(int slot, BattleCardBase.CardType cardType, int developmentTimeInSeconds, GameResource developCost)
	{
		// Develops from GVar's current timestamp.
		SetDevelopmentOfCardSlot(slot, cardType, developmentTimeInSeconds, GVar.Instance.timestamp, developCost);
	}
	
	//serialize
	public void SetDevelopmentOfCardSlot(int slot, BattleCardBase.CardType cardType, int developmentTimeInSeconds, DateTime actionTime, GameResource developCost)
	{
		// All cards share one queue. A new development starts after the latest unfinished card, or
		// at actionTime when none is pending.
		if( slot <= cardSlots.Count && slot > 0)
		{
			DateTime highestDevelopmentTime = FindHighestDevelopmentTime(actionTime);
			
			cardSlots[slot-1].isCardCompleted = false;
			cardSlots[slot-1].cardType = cardType;
			
			cardSlots[slot-1].startTime = highestDevelopmentTime;
			cardSlots[slot-1].developCost = developCost;
			//serialize
			bool isBoostActive = GetTechnologyCenter().IsBoostActive();

			// A technology center must exist, since its boost state is read. The boost maths match
			// SetTrainingOfSlot but use the develop factor. With 900 s to develop, a factor of 0.5
			// and 300 s of boost left, 300 is not above 450, so the time is 300 + (900 - 2*300) =
			// 600 s.
			if(isBoostActive && (highestDevelopmentTime < GetTechnologyCenter().boostCompletedTime))
			{
				TimeSpan boostTimeRemaining = GetTechnologyCenter().GetBoostTimeRemainingAfterCertainTimepoint(highestDevelopmentTime);

				if((int)boostTimeRemaining.TotalSeconds > developmentTimeInSeconds*GVar.Instance.developBuildingBoostFactor)
				{
					cardSlots[slot-1].completionTime = highestDevelopmentTime.AddSeconds(developmentTimeInSeconds*GVar.Instance.developBuildingBoostFactor);
				}
				else
				{
					int calculatedSumTime = (int)boostTimeRemaining.TotalSeconds + (int)(developmentTimeInSeconds -((1f/GVar.Instance.developBuildingBoostFactor)*boostTimeRemaining.TotalSeconds));
					cardSlots[slot-1].completionTime = highestDevelopmentTime.AddSeconds(calculatedSumTime);
				}
			}
			else
			{
				// Without a running boost, development takes its plain duration after the start.
				cardSlots[slot-1].completionTime = highestDevelopmentTime.AddSeconds(developmentTimeInSeconds);
			}
		}
	}
	
	//serialize
	public BattleCardBase.CardType CancelDevelopmentOfCardSlot(int slot)
	{
		BattleCardBase.CardType returnResource = BattleCardBase.CardType.NONE;
		
		// The cancel is sent to the server before the slot number is checked.
		if(GVar.Instance.loadFromNet)
		{
			NetClient.SendCommand("CancelCardSlot", slot);
		}
		
		if( slot <= cardSlots.Count && slot > 0)
		{
			// A finished card returns half its development cost. An unfinished card shifts the
			// later cards forward and returns the full cost.
			if(cardSlots[slot-1].isCardCompleted)
			{
				GameResource refundGameResource = GetBattleCardRefundAmount(cardSlots[slot-1].developCost, false);
				GVar.Instance.user.GiveResource(refundGameResource);
				Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_CancelTraining, cardSlots[slot-1].cardType+"|"+refundGameResource.type+"|"+refundGameResource.amount+"|0");//0=trained card development = 50%
			}
			else
			{
				DateTime cardSlotCompletionTime = cardSlots[slot-1].completionTime;
				DateTime cardSlotTempStartTime = cardSlots[slot-1].startTime;
				
				// A slot that has already started frees only the time it has left.
				if(cardSlotTempStartTime < GVar.Instance.timestamp) cardSlotTempStartTime = GVar.Instance.timestamp;
				
				// Same shift as when cancelling training, except that the card queue is not split
				// by building, so every unfinished card ending later moves by the freed time.
				TimeSpan timeSpanToReduce = cardSlotCompletionTime - cardSlotTempStartTime;

				for(int i = 0; i < cardSlots.Count; ++i)
				{
					if( !cardSlots[i].isCardCompleted && cardSlotCompletionTime < cardSlots[i].completionTime)
					{
							cardSlots[i].startTime -= timeSpanToReduce;
							DateTime oldTime = cardSlots[i].completionTime;
							cardSlots[i].completionTime -= timeSpanToReduce;
							
							GVar.Instance.playerBase.gameEventSystem.ResetDevelopCompleteTime(oldTime, cardSlots[i].completionTime);
					}
				}
				GameResource refundGameResource = GetBattleCardRefundAmount(cardSlots[slot-1].developCost, true);
				GVar.Instance.user.GiveResource(refundGameResource);
				Statistics.sendSuc(Statistics.MainID_GetRes, Statistics.SubID_CancelTraining, cardSlots[slot-1].cardType+"|"+refundGameResource.type+"|"+refundGameResource.amount+"|1");//1=card in development = 100%
			}
			// The type is read before RemoveBattleCardFromSlot clears it, and is returned so
			// callers know which card was cancelled; NONE means the slot number was out of range.
			returnResource = cardSlots[slot-1].cardType;
			RemoveBattleCardFromSlot(slot);	
			ReorderCardSlotsAfterRemoval();
		}
		return returnResource;
	}
	
	//serialize
	public void ActivateDevelopBoost()
	{
		// Same re-chaining as ActivateTrainingBoostForBuildingQueue, applied to all card slots and
		// scaled by the develop factor.
		DateTime latestCompletionTime = DateTime.MinValue;
		
		for(int i = 0; i < cardSlots.Count; ++i)
		{
			// Only slots whose completion time is still ahead of now are changed.
			if(GVar.Instance.timestamp < cardSlots[i].completionTime)
			{
				if(GVar.Instance.timestamp > cardSlots[i].startTime)
				{
					DateTime oldCompletionTime = cardSlots[i].completionTime;
					
					TimeSpan remainingTime = cardSlots[i].completionTime - GVar.Instance.timestamp;
					
					cardSlots[i].completionTime = GVar.Instance.timestamp.AddSeconds(remainingTime.TotalSeconds*GVar.Instance.developBuildingBoostFactor);
					latestCompletionTime = cardSlots[i].completionTime;
					
					gameEventSystem.ResetDevelopCompleteTime(oldCompletionTime, cardSlots[i].completionTime);
				}
				else
				{
					DateTime oldCompletionTime = cardSlots[i].completionTime;
					
					TimeSpan remainingTime = cardSlots[i].completionTime - cardSlots[i].startTime;
					
					cardSlots[i].startTime = latestCompletionTime;
					
					cardSlots[i].completionTime = cardSlots[i].startTime.AddSeconds(remainingTime.TotalSeconds*GVar.Instance.developBuildingBoostFactor);
					latestCompletionTime = cardSlots[i].completionTime;
					
					gameEventSystem.ResetDevelopCompleteTime(oldCompletionTime, cardSlots[i].completionTime);
				}
			}
		}
	}
	
	//returns the amount of resources that can be non-overflow added to the user storage
	private GameResource GetBattleCardRefundAmount(GameResource refund, bool isFullRefund)
	{
		GameResource refundGameResource = refund;
		if(!isFullRefund)
		{
			// A half refund uses integer division, so 75 becomes 37.
			refundGameResource.amount /= 2;
		}
		// The result is then capped by what the user can still collect of that resource type.
		refundGameResource.amount = Math.Min(GVar.Instance.user.HowMuchCanStillCollect(refundGameResource.type), refundGameResource.amount);
		return refundGameResource;
	}

	public void RemoveBattleCardFromSlot(int slot)
	{
		// There is no range check, so slot must be in 1..Count. The slot is reset to the state a
		// new CardSlot has, with isCardCompleted true so it no longer counts as in development.
		cardSlots[slot-1].cardType = BattleCardBase.CardType.NONE;
		cardSlots[slot-1].startTime = DateTime.MinValue;
		cardSlots[slot-1].completionTime = DateTime.MaxValue;
		cardSlots[slot-1].isCardCompleted = true;
		cardSlots[slot-1].developCost = GameResource.None();
	}
	
	public BattleCardBase.CardType GetBattleCardTypeInSlot(int slot)
	{
		if( slot <= cardSlots.Count && slot > 0)
		{
			// NONE is returned for out-of-range slot numbers.
			return(cardSlots[slot-1].cardType);
		}
		return(BattleCardBase.CardType.NONE);
	}
	
	public bool IsThereAnyBattleCardBaseUnderDevelopment()
	{
		for(int i = 0; i < cardSlots.Count; ++i)
		{
			// Any slot that is not completed counts; empty slots are completed by default, so they
			// do not.
			if(!cardSlots[i].isCardCompleted)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public bool IsBattleCardOfSlotCompleted(int slot)
	{
		if( slot <= cardSlots.Count && slot > 0)
		{
			// False for out-of-range slot numbers.
			return(cardSlots[slot-1].isCardCompleted);
		}
		return(false);
	}
	
	public DateTime FindHighestDevelopmentTime()
	{
		// Uses GVar's current timestamp as the floor.
		return FindHighestDevelopmentTime(GVar.Instance.timestamp);
	}
	
	public DateTime FindHighestDevelopmentTime(DateTime actionTime)
	{
		// Returns the latest completion among unfinished, non-empty cards, or actionTime when none
		// ends later. It gives the start of the next development and the time basis of the
		// finish-now price.
		DateTime highestDevelopmentTime = actionTime;
		
		for(int i = 0; i < cardSlots.Count; ++i)
		{
			if((cardSlots[i].cardType != BattleCardBase.CardType.NONE) && (!cardSlots[i].isCardCompleted) && (cardSlots[i].completionTime > highestDevelopmentTime))
			{
				highestDevelopmentTime = cardSlots[i].completionTime;
			}
		}
		
		return highestDevelopmentTime;
	}
	
	public DateTime GetDevelopmentStartTimeOfSlot(int slot)
	{
		if( slot <= cardSlots.Count && slot > 0)
		{
			// MinValue for out-of-range slots, as for empty ones.
			return(cardSlots[slot-1].startTime);
		}
		return(DateTime.MinValue);
	}
	
	public DateTime GetDevelopmentCompletedTimeOfSlot(int slot)
	{
		if( slot <= cardSlots.Count && slot > 0)
		{
			// MaxValue for out-of-range slots, as for empty ones.
			return(cardSlots[slot-1].completionTime);
		}
		return(DateTime.MaxValue);
	}
	
	public bool IsThisSlotCurrentDevelopmentItem(int slot)
	{
		// Same test as IsThisSlotCurrentTrainingItem, without the building filter, since all cards
		// share one queue.
		if( slot <= cardSlots.Count && slot > 0)
		{
			if(cardSlots[slot-1].completionTime < GVar.Instance.timestamp)
			{
				return false;
			}
			
			if(cardSlots[slot-1].cardType == BattleCardBase.CardType.NONE)
			{
				return false;
			}
			
			for(int i = 0; i < cardSlots.Count; ++i)
			{
				if(i == slot-1)
				{
					continue;
				}
				
				if(cardSlots[i].cardType == BattleCardBase.CardType.NONE)
				{
					continue;
				}
						
				if(cardSlots[i].isCardCompleted)
				{
					continue;
				}
				
				if(cardSlots[slot-1].completionTime > cardSlots[i].completionTime)
				{
					return(false);
				}
			}
			
			return(true);
		}
		return false;
	}
	
	public int FindFirstEmptyCardSlot()
	{
		// 1-based number of the first empty card slot, or 0 when all are taken.
		int firstEmptySlot = 0;
		
		for(int i = 0; i < cardSlots.Count; ++i)
		{
			if(cardSlots[i].cardType == BattleCardBase.CardType.NONE)
			{
				firstEmptySlot = i+1;
				break;
			}
		}
		
		return firstEmptySlot;
	}
	
	//serialize
	public void CheckIfDevelopmentIsDoneAndUpdateIfNeeded(DateTime currentTime)
	{
		// Marks every unfinished card whose completion time is strictly before currentTime as
		// done, then counts the achievement and daily mission for the current map mode.
		for(int i = 0; i < cardSlots.Count; ++i)
		{
			if(!cardSlots[i].isCardCompleted)
			{
				// A card ending exactly at currentTime waits for a later call.
				if(cardSlots[i].completionTime < currentTime)
				{
					cardSlots[i].isCardCompleted = true;

					//if finish develop is used it doesn't play a sound
					if(((currentTime - cardSlots[i].completionTime).TotalSeconds) < 1) ControllerHelper.soundManager.PlaySFX(BuildingType.TechnologyCenter, SoundManager.SoundType.UnitReady);	

					// Map modes other than the main village and enemy HQ count nothing.
					if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.MainVillage)
					{
						GVar.Instance.achievementAgent.AddOneToAchievement(AchievementType.DeckOfCards);
						GVar.Instance.dailyMissionAgent.RemoveOneCounterFromTask(DailyMissionType.BuildBattleCards, false);
					}
					else if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq)
					{
						GVar.Instance.achievementAgent.AddOneToAchievementEnemy(AchievementType.DeckOfCards);
						GVar.Instance.dailyMissionAgent.RemoveOneCounterFromTask(DailyMissionType.BuildBattleCards, true);
					}
				}
			}
		}
	}
	
	public bool FinishDevelopments()
	{
		// Finishes at GVar's current timestamp.
		return FinishDevelopments(GVar.Instance.timestamp);
	}
	
	public int GetFinishDevelopmentsMedalsNeed()
	{
		// Price preview for finishing every development now, using the same time-to-medals
		// conversion that FinishDevelopments charges.
		TimeSpan timeLeft = FindHighestDevelopmentTime() - GVar.Instance.timestamp;
		
		int medalPrice =  GVar.Instance.ConvertTimeToMedals(timeLeft);
		
		return medalPrice;
	}
	
	//serialize
	public bool FinishDevelopments(DateTime actionTime)
	{
		// The price covers the time until the last unfinished card ends.
		TimeSpan timeLeft = FindHighestDevelopmentTime(actionTime) - actionTime;
		
		int medalPrice =  GVar.Instance.ConvertTimeToMedals(timeLeft);
		
		GameResource useResource = new GameResource(medalPrice, GameResource.ResourceType.Medals);
		
		// When the user cannot afford it, false is returned and nothing changes.
		if(!GVar.Instance.user.CanAfford(useResource))
		{
			return false;
		}
		
		GVar.Instance.user.UseResource(useResource);
		
		bool isSoundOk = false;
		string CardsAppearedInStatistics = string.Empty;
		for(int i = 0; i < cardSlots.Count; ++i)
		{
			if( !cardSlots[i].isCardCompleted )
			{
				// Completion times move just before actionTime by 1/(i+1) seconds, as in training.
				// The cards are marked done right here and do not go through
				// CheckIfDevelopmentIsDoneAndUpdateIfNeeded.
				cardSlots[i].completionTime = actionTime.AddSeconds( -1.0/(((double)i)+1.0) );
				cardSlots[i].isCardCompleted = true;
				// Builds the list of finished cards for statistics, for example "|Nuke|Speed".
				CardsAppearedInStatistics += "|"+cardSlots[i].cardType;
				isSoundOk = true;
				
				if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.MainVillage)
				{
					GVar.Instance.achievementAgent.AddOneToAchievement(AchievementType.DeckOfCards);
					GVar.Instance.dailyMissionAgent.RemoveOneCounterFromTask(DailyMissionType.BuildBattleCards, false);
				}
				else if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq)
				{
					GVar.Instance.achievementAgent.AddOneToAchievementEnemy(AchievementType.DeckOfCards);
					GVar.Instance.dailyMissionAgent.RemoveOneCounterFromTask(DailyMissionType.BuildBattleCards, true);
				}
			}
		}
		
		Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_FinishDevelopments, GetType()+"|"+GameResource.ResourceType.Medals+"|"+medalPrice+"|"+CardsAppearedInStatistics);
		TDGAItem.OnPurchase(Statistics.SubID_FinishDevelopments, 3, medalPrice);
		
		// The sound plays once for the whole batch, and only if at least one card was finished.
		if(isSoundOk) ControllerHelper.soundManager.PlaySFX(BuildingType.TechnologyCenter, SoundManager.SoundType.UnitReady);
		
		if(GVar.Instance.loadFromNet)
		{
			// The server gets a single FinishCardsNow command with argument 0 for the whole batch.
			NetClient.SendCommand("FinishCardsNow", 0);
		}
		
		return true;
	}

	public BattleCardBase FindFirstBattleCardOfType(BattleCardBase.CardType cardToFind)
	{
		// Returns the first card of that type, activated or not, or null.
		for(int i = 0; i < baseBattleCards.Count; ++i)
		{
			if(baseBattleCards[i].cardType == cardToFind)
			{
				return baseBattleCards[i];
			}
		}
		
		return null;
	}

	public void RemoveFirstActivatedBattleCardOfType(BattleCardBase.CardType cardToRemove)
	{
		int cardIndex = -1;
		for(int i = 0; i < baseBattleCards.Count; ++i)
		{
			// Cards of the type that are not activated are passed over.
			if(baseBattleCards[i].cardType == cardToRemove && baseBattleCards[i].isActivated)
			{
				cardIndex = i;
				break;
			}
		}

		if(cardIndex > -1)
		{
			baseBattleCards.RemoveAt(cardIndex);
		}
	}
	
	private void AddEmptyBattleCardSlot()
	{
		// The new slot's index is its list position.
		cardSlots.Add(new CardSlot());
		cardSlots[cardSlots.Count-1].index = cardSlots.Count-1;
	}
	
	public void AddEmptyBattleCardSlotsIfNeeded()
	{
		// Grows cardSlots to the technology center's count and never shrinks it; cardSlots must
		// already exist, so FirstTimeInit must have run.
		while(cardSlots.Count < GetMaxBattleCardSlots())
		{
			AddEmptyBattleCardSlot();
		}
	}
	#endregion
	
	// helpers
	public BuildingBase GetCheapestToFinishBuildingUnderConstruction()
	{
		// The start value int.MaxValue lets the first priced building win; the result is null when
		// nothing is under work.
		int medalPriceOfBuilding = int.MaxValue;
		BuildingBase buildingWithCheapestFinish = null;
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			// A building with an upgrade running is priced by its upgrade time alone, otherwise by
			// its build time. On equal prices the earlier building is kept, since the comparison
			// is strict.
			if(baseBuildings[i].IsUpgradeUnderWork())
			{
				int triedMedalPrice = GVar.Instance.ConvertTimeToMedals(baseBuildings[i].GetUpgradeTimeRemaining());
				if(triedMedalPrice<medalPriceOfBuilding)
				{
					medalPriceOfBuilding = triedMedalPrice;
					buildingWithCheapestFinish = baseBuildings[i];
				}
			}
			else if(baseBuildings[i].IsBuildingUnderWork())
			{
				int triedMedalPrice = GVar.Instance.ConvertTimeToMedals(baseBuildings[i].GetBuildTimeRemaining());
				if(triedMedalPrice<medalPriceOfBuilding)
				{
					medalPriceOfBuilding = triedMedalPrice;
					buildingWithCheapestFinish = baseBuildings[i];
				}
			}
		}
		
		return buildingWithCheapestFinish;
	}
	
	public DestroyableBase GetCheapestToFinishDestroyable()
	{
		// Same choice among destroyables being cleared, priced by the destruct time left.
		int medalPriceOfDestroyable = int.MaxValue;
		DestroyableBase destroyableWithCheapestFinish = null;
		for(int i = 0; i < baseDestroyables.Count; ++i)
		{
			if(baseDestroyables[i].IsDestructionUnderWork())
			{
				int triedMedalPrice = GVar.Instance.ConvertTimeToMedals(baseDestroyables[i].GetDestructTimeRemaining());
				if(triedMedalPrice<medalPriceOfDestroyable)
				{
					medalPriceOfDestroyable = triedMedalPrice;
					destroyableWithCheapestFinish = baseDestroyables[i];
				}
			}
		}
		
		return destroyableWithCheapestFinish;
	}
	
	public UnitBase GetUnitWithId(int idToSeek)
	{
		// Linear search that returns the first unit with the id, or null.
		UnitBase givenUnit = null;
		
		for(int i = 0; i < baseUnits.Count; ++i)
		{
			if(baseUnits[i].id == idToSeek)
			{
				givenUnit = baseUnits[i];
				break;
			}
		}
		
		return givenUnit;
	}
	
	//serialize
	private void Save()
	{
		
	}
	
	//serialize
	public string GetBuildingsUrlParameter()
	{
		// Each building adds id;x;y;size; using its bottom-left cell from the current map, so
		// building 100 at (3, 4) with size 2 adds "100;3;4;2;". The finished string ends with a
		// separator.
		char separator = ';';
		
		string returnString = "";
		
		for(int i = 0; i < baseBuildings.Count; ++i)
		{
			Vector2i bottomLeft = GVar.Instance.playerMap.GetCurrentMap().GetBotLeftCornerPosition(baseBuildings[i].id);
			string posX_Y = separator + bottomLeft.x.ToString() + separator + bottomLeft.y.ToString();

			int size = GVar.Instance.GetBuildingSize(baseBuildings[i].buildingType);

			returnString = returnString + baseBuildings[i].id + posX_Y + separator + size + separator;
		}
		
		return returnString;
	}
	#region MvM
	//serialize
	public void addUnitSlot(int slot, UnitBase.UnitType ut, byte amount, int followBuilding)
	{
		// There is no range check, so slot must be in 1..Count. The ids are drawn from the unit
		// counter of GVar's player base.
		int index = slot - 1;
		//from setTraining (a lot simpler in MvM because we don't need to check terminated slots and time adjustments)
		unitSlots[index].SetIds(new List<int>(GVar.Instance.playerBase.GetNextXUnitIdsAndIncreaseAfter(amount)));
		unitSlots[index].ChangeUnitTypeTo(ut);		
		// The slot is filled as already trained, with completion time DateTime.MinValue, so it
		// sorts before every queued slot and skips the training step.
		unitSlots[index].isTrainingCompleted = true;
		unitSlots[index].isDeployed = false;
		unitSlots[index].trainingBuildingId = followBuilding;
		unitSlots[index].completionTime = DateTime.MinValue;
		
		// The unit objects are created at once, each tagged with the given slot number.
		for(int i = 0; i < unitSlots[index].ids.Count; ++i)
		{
			AddUnitToUnitBase(unitSlots[index].unitType, unitSlots[index].ids[i], unitSlots[index].trainingBuildingId, (slot));
		}
	}
		
	public void addCardSlot(BattleCardBase.CardType ct)
	{
		// Puts the card into the first empty slot as completed. With no empty slot,
		// FindFirstEmptyCardSlot returns 0 and nothing changes.
		byte cardLvl = GetBattleCardLevel(ct);
		int slot = FindFirstEmptyCardSlot();
		
		if(slot <= cardSlots.Count && slot > 0)
		{
			cardSlots[slot-1].isCardCompleted = true;//needed to add the card in battle.
			cardSlots[slot-1].cardType = ct;
		}
	}
	#endregion
} } namespace Base {
	#region Secondary Classes and Enums
	/// <summary>
	/// Serializable enum of object classes, with NONE at 0.
	/// </summary>
	[System.Serializable]
	public enum ObjectClassType
	{
		NONE = 0,
		Infantry,
		Vehicle,
		Aircraft,
		Building,
	}

	/// <summary>
	/// One training queue entry: the ids of the units it trains, their type, the training building
	/// and the start and completion times. An empty slot has type NONE, completion
	/// DateTime.MaxValue and building id -1.
	/// </summary>
	public class UnitSlot
	{
		public List<int> ids;
		public UnitBase.UnitType unitType;
		public DateTime completionTime = DateTime.MaxValue;
		public DateTime startTime = DateTime.MinValue;
		public int trainingBuildingId = -1;
		public int index;
		public bool isDeployed;
		public bool isTrainingCompleted;
		public int trainPrice;

		public UnitSlot()
		{
		}

		/// <summary>
		/// Keeps the given list itself, so later changes to that list show in the slot.
		/// </summary>
		public UnitSlot(UnitBase.UnitType ut, List<int> newIds)
		{
			unitType = ut;
			ids = newIds;
		}

		/// <summary>
		/// Creates its own empty id list.
		/// </summary>
		public UnitSlot(UnitBase.UnitType ut)
		{
			unitType = ut;
			ids = new List<int>();
		}

		/// <summary>
		/// Copies the type, the index and a sorted copy of the ids; times, building id, flags and
		/// price keep their field defaults. Ids 7, 3, 5 are copied as 3, 5, 7.
		/// </summary>
		public UnitSlot(UnitSlot previous)
		{
			unitType = previous.unitType;
			ids = new List<int>();
			index = previous.index;
			for(int i = 0; i < previous.ids.Count; ++i)
			{
				ids.Add(previous.ids[i]);
			}
			ids.Sort(delegate(int a, int b) {
				return a.CompareTo(b);
			});
		}
		
		public void AddId(int id)
		{
			ids.Add(id);
		}
		
		public void SetIds(List<int> newIds)
		{
			// Stores the list reference as given, not a copy.
			ids = newIds;
		}
		
		/// <summary>
		/// Removes and returns the last id, or 0 when none is left. The type is cleared once the
		/// list is empty, including when it already was empty.
		/// </summary>
		public int RemoveId()
		{
			int returnValue = 0;
			
			if(ids.Count > 0)
			{
				returnValue = ids[ids.Count-1];
				ids.RemoveAt(ids.Count-1);
			}
			
			if(ids.Count == 0)
			{
				unitType = UnitBase.UnitType.NONE;
			}
			
			return returnValue;
		}
		
		public bool RemoveWithId(int unitId)
		{
			// Removes the first occurrence and reports whether one was found; the type is left as
			// it is, and RemoveUnitFromSlot clears it.
			return ids.Remove(unitId);
		}
		
		public void Empty()
		{
			// Resets every field to the empty-slot defaults except index. The id list is cleared
			// in place, so anyone holding the same list sees it empty.
			ids.Clear();
			
			unitType = UnitBase.UnitType.NONE;
			trainingBuildingId = -1;
			
			startTime = DateTime.MinValue;
			completionTime = DateTime.MaxValue;
			
			isTrainingCompleted = false;
			isDeployed = false;
			trainPrice = 0;
		}
		
		public void ChangeUnitTypeTo(UnitBase.UnitType ut)
		{
			unitType = ut;
		}
	}
	
	/// <summary>
	/// Holder for donated troops, with their ids, type, their own damage, health and size levels,
	/// and the request state; Base reaches it through requestSlotMagicNumber instead of a list
	/// position.
	/// </summary>
	public class RequestUnitSlot
	{
		public UnitBase.UnitType unitType = UnitBase.UnitType.NONE;
		public List<int> ids;
		public bool isDeployed;
		public DateTime requestEndTime = DateTime.MinValue;
		/// <summary>
		/// Defaults to NoActiveRequest, the first enum member.
		/// </summary>
		public RequestState currentState;
		/// <summary>
		/// Lifecycle of a request. UnitAmountInSlot and GetIsTrainingCompletedOfSlot count the slot
		/// only in RequestReceived.
		/// </summary>
		public enum RequestState
		{
			NoActiveRequest,
			RequestSent,
			RequestReceived,
			RequestReceivedAndUsed,
		}
		public byte damageLevel;
		public byte healthLevel;
		public byte sizeLevel;
		
		/// <summary>
		/// Leaves ids null and the levels at 0.
		/// </summary>
		public RequestUnitSlot()
		{
		}
		
		public RequestUnitSlot(UnitBase.UnitType ut, List<int> newIds, byte newDamageLevel, byte newHealthLevel, byte NewSizeLevel)
		{
			unitType = ut;
			ids = newIds;
			damageLevel = newDamageLevel;
			healthLevel = newHealthLevel;
			sizeLevel = NewSizeLevel;

		}
		
		/// <summary>
		/// Copies the state, type, a sorted copy of the ids and the levels; isDeployed and
		/// requestEndTime keep their defaults.
		/// </summary>
		public RequestUnitSlot(RequestUnitSlot previous)
		{
			currentState = previous.currentState;
			unitType = previous.unitType;
			ids = new List<int>();
			for(int i = 0; i < previous.ids.Count; ++i)
			{
				ids.Add(previous.ids[i]);
			}
			ids.Sort(delegate(int a, int b) {
				return a.CompareTo(b);
			});
			damageLevel = previous.damageLevel;
			healthLevel = previous.healthLevel;
			sizeLevel = previous.sizeLevel;
		}
		
		public void AddId(int id)
		{
			ids.Add(id);
		}
		
		public void SetIds(List<int> newIds)
		{
			ids = newIds;
		}

		public bool RemoveWithId(int unitId)
		{
			return ids.Remove(unitId);
		}
		
		public void Empty()
		{
			// The id list is replaced with a new one rather than cleared, and the levels go back
			// to 1.
			unitType = UnitBase.UnitType.NONE;
			ids = new List<int>();
			damageLevel = 1;
			healthLevel = 1;
			sizeLevel = 1;
			isDeployed = false;
			requestEndTime = DateTime.MinValue;
			currentState = RequestState.NoActiveRequest;
		}

		public void SetRequestState(RequestState state)
		{
			currentState = state;
		}
		
		public RequestState GetRequestState()
		{
			return currentState;
		}
	}
	
	/// <summary>
	/// One card development entry. A new slot is empty, counts as completed and has completion time
	/// DateTime.MaxValue, so it is neither in development nor ahead in the sort.
	/// </summary>
	public class CardSlot
	{
		public BattleCardBase.CardType cardType = BattleCardBase.CardType.NONE;
		public bool isCardCompleted = true;
		public DateTime completionTime = DateTime.MaxValue;
		public DateTime startTime = DateTime.MinValue;
		public int index;
		public GameResource developCost = GameResource.None();
		
		public CardSlot()
		{
		}
		
		public CardSlot(BattleCardBase.CardType ct)
		{
			cardType = ct;
		}
					
		/// <summary>
		/// Copies only the type and index; times, cost and completion flag keep their defaults.
		/// </summary>
		public CardSlot(CardSlot previous)
		{
			cardType = previous.cardType;
			index = previous.index;
		}
		
		public bool IsEmpty()
		{
			return cardType == BattleCardBase.CardType.NONE;
		}
	}
	
	/// <summary>
	/// Research levels for one unit type, all starting at 1; the level getters return 1 when no
	/// entry exists for a type.
	/// </summary>
	public class UnitLevelsEntry
	{
		public UnitBase.UnitType type = UnitBase.UnitType.NONE;
		public byte damageLevel = 1;
		public byte healthLevel = 1;
		public byte speedLevel = 1;
		public byte unitSizeLevel = 1;
		
		public UnitLevelsEntry(UnitBase.UnitType type)
		{
			this.type = type;
			damageLevel = 1;
			healthLevel = 1;
			speedLevel = 1;
			unitSizeLevel = 1;
		}
		/// <summary>
		/// The parameterless form keeps the field initializers: type NONE and all levels 1.
		/// </summary>
		public UnitLevelsEntry()
		{}
		
		public UnitLevelsEntry(UnitLevelsEntry previous)
		{
			type = previous.type;
			damageLevel = previous.damageLevel;
			healthLevel = previous.healthLevel;
			speedLevel = previous.speedLevel;
			unitSizeLevel = previous.unitSizeLevel;
		}
	}
	
	/// <summary>
	/// Level of one card type, starting at 1; UpgradeBattleCard raises it up to 10.
	/// </summary>
	public class BattleCardLevelsEntry
	{
		public BattleCardBase.CardType type = BattleCardBase.CardType.NONE;
		public byte cardLevel = 1;
		
		public BattleCardLevelsEntry(BattleCardBase.CardType type)
		{
			this.type = type;
			cardLevel = 1;
		}
		public BattleCardLevelsEntry()
		{}
		
		public BattleCardLevelsEntry(BattleCardLevelsEntry previous)
		{
			type = previous.type;
			cardLevel = previous.cardLevel;
		}
	}
		
    /// <summary>
    /// Each type has an explicit fixed number. The building factory and copy switches in Base
    /// dispatch on these values, and GiftBox01 and NONE have no case there.
    /// </summary>
    public enum BuildingType
    {
		OilWell = 1,
		Vault = 2,
		SupplyFactory = 3,
		SupplyDepot = 4,
		Barracks = 5,
		ConstructionYard = 6,
		HQ = 7,
		AABattery = 8,
		AllianceBuilding = 9,

		AAMine = 10,
		APMine = 11,
		ATGun = 12,
		ATMine = 13,
		
		Bunker = 14,	
		Reserve = 15,
		
		Hangar = 16,
		VehicleFactory = 17,
		
		SniperTower = 18,
		Turret = 19,
		Mortar = 20,
		
		TechnologyCenter = 21,
		
		SinglePlayerBuildingSmallW = 22,
		SinglePlayerBuildingSmallS = 23,
		SinglePlayerBuildingLargeW = 24,
		SinglePlayerBuildingLargeS = 25,
		
		//This limits no of buildings in one store for lists/managers to 25
		
		DecorationRock01 = 26,
	    DecorationRock02 = 27,
	    DecorationRuins01 = 28,
	    DecorationTree01 = 29,
	    DecorationTree02 = 30,
	    DecorationTree03 = 31,
	    DecorationTree04 = 32,
	    DecorationTreeStump01 = 33,
	    
		DecorationFlagAustralia = 34,
		DecorationFlagBrazil = 35,
		DecorationFlagCanada = 36,
		DecorationFlagChina = 37,
		DecorationFlagFinland = 38,
		DecorationFlagFrance = 39,
		DecorationFlagGermany = 40,
		DecorationFlagHongkong = 41,
		DecorationFlagItaly = 42,
		DecorationFlagJapan = 43,
		DecorationFlagKorea = 44,
		DecorationFlagNetherlands = 45,
		DecorationFlagRussia = 46,
		DecorationFlagSingapore = 47,
		DecorationFlagSpain = 48,
		DecorationFlagSweden = 49,
		DecorationFlagSwitzerland = 50,
		DecorationFlagTaiwan = 51,
		DecorationFlagThailand = 52,
		DecorationFlagUK = 53,
		DecorationFlagUSA = 54,
		DecorationBasketball = 55,
		DecorationFountain = 56,
		DecorationLightpost = 57,
		DecorationObelisk = 58,
		DecorationSign01 = 59,
		DecorationSkeleton = 60,
		DecorationSkull = 61,
		DecorationSoldierStatue = 62,
		DecorationToilet = 63,
		DecorationTorch = 64,
		DecorationWindbag = 65,
	    DecorationBlackFlag = 66,
		DecorationChickenFlag = 67,
		EMPMine = 68,
		EliteBarracks = 69,
		Tesla = 70,
		ResearchCenter = 71,
		GiftBox01 = 72,    
		ConstructionYard_VIP = 73,
		NONE = 74,
	}
	
	/// <summary>
	/// Explicit numbers from NONE at 0 up to LightningBolt at 17.
	/// </summary>
	public enum DamageType
	{
		NONE = 0,
		Bullet = 1,
		AntiTank = 2,
		AAMissile = 3,
		TroopMissile = 4,
		TroopGrenade = 5,
		TurretBullet = 6,
		AAMine = 7,
		APMine = 8,
		ATMine = 9,
		SniperBullet = 10,
		MortarBomb = 11,
		SpawnEnemy = 12,
		TroopShell = 13,
		BombRobotExplosion = 14,
		HelicopterBullet = 15,
		Fire = 16,
		LightningBolt = 17,
	}
	
	/// <summary>
	/// Implicit values 0 to 3 in declaration order, so an unset terrain field reads as Sand.
	/// </summary>
	public enum TerrainType
	{
		Sand,
		Grass,
		Snow,
		City,
	}
	
    /// <summary>
    /// Explicit numbers from NONE at 0 up to Part01Level at 3.
    /// </summary>
    public enum AreaDamageHitPositionLevel
	{
		NONE = 0,
		GroundLevel = 1,
		WrapperLevel = 2,
		Part01Level = 3,
	}
	#endregion
}
