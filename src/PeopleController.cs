using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The troops on the map (tag "PeopleController"), and the run of a battle.
/// A deployed unit slot brings its troops onto the ground where it was dropped; each walks to the
/// nearest enemy building still standing and fires at it until it falls, then picks the next.
/// A tap on the map sends the selected troops there first. Defences hit them through DamageUnit;
/// a troop that dies leaves its slot. In the tutorial's fake defence, enemy troops walk at the
/// player's tower and fall to it. On the own base the trained troops stand by their buildings.
/// In a battle scene this controller also makes GVar.battleController, starts its planning once
/// the enemy base is shown, steps the replay and updates the battle controller every frame.
/// </summary>
public class PeopleController : MonoBehaviour
{
	/// <summary>
	/// The 16 facings of a sprite, clockwise from north; the values index the sprites' animation
	/// lists.
	/// </summary>
	public enum Direction
	{
		N,
		NNE,
		NE,
		ENE,
		E,
		ESE,
		SE,
		SSE,
		S,
		SSW,
		SW,
		WSW,
		W,
		WNW,
		NW,
		NNW
	}

	/// <summary>One troop on the map: its unit, its slot (1-based) and its fight.</summary>
	public class UnitObject
	{
		public enum UnitState
		{
			Idle,
			Move,
			Attack,
			Dead
		}

		public UnitBase unitUnitBase;
		public int slot;
		/// <summary>An enemy troop of the tutorial's fake attack on the player's own base.</summary>
		public bool isOwnBaseAttacker;
		public bool isSelected;
		public float health;
		public float maxHealth;
		public float damage;
		public float range;
		public float speed;
		public float reloadTime;
		public Direction direction;

		internal UnitState state = UnitState.Idle;
		internal GameObject unitGameObject;
		internal GameObject shootTarget;
		internal BuildingBase targetBuilding;
		internal float reloadLeft;
		internal bool hasFollowPoint;
		internal Vector3 followPoint;

		public UnitState GetUnitState()
		{
			return state;
		}

		public GameObject GetUnitGameObject()
		{
			return unitGameObject;
		}

		/// <summary>The building the troop fires at, or walks to before firing.</summary>
		public GameObject GetShootTarget()
		{
			return shootTarget;
		}
	}

	public List<UnitObject> unitList = new List<UnitObject>();

	private static System.Random enemyUnitsBattleRandom = new System.Random(0);
	private System.Random battleRandom = new System.Random(0);
	private bool isBattlePlanningStarted;
	private bool areHomeTroopsShown;

	/// <summary>Spacing of the troops of one slot when they land, in map cells.</summary>
	private static readonly float formationSpacing = 0.6f;

	// What the battle cards' areas do to the player's troops standing in them: Medic heals this
	// share of full health a second, Armour lets this share of a hit through, Speed and Assault
	// multiply speed and damage.
	private static readonly float medicHealSharePerSecond = 0.1f;
	private static readonly float armourDamageShare = 0.5f;
	private static readonly float speedCardFactor = 1.5f;
	private static readonly float assaultCardFactor = 1.5f;

	void Awake()
	{
		if (GVar.Instance.battleController == null)
		{
			GVar.Instance.battleController = new BattleController();
		}
	}

	void Update()
	{
		RunBattle();
		ShowHomeTroopsIfNeeded();

		for (int i = 0; i < unitList.Count; i++)
		{
			UpdateUnit(unitList[i], Time.deltaTime);
		}
	}

	#region battle run
	/// <summary>
	/// Starts the battle's planning once per battle scene, as soon as ResourceGUI has shown the
	/// attacked base (enemyLoadedFromServer) or the replayed one.
	/// </summary>
	private void StartBattlePlanningIfNeeded()
	{
		PlayerMap.MapMode mode = GVar.Instance.playerMap.GetCurrentMapMode();
		if (isBattlePlanningStarted || ControllerHelper.resourceGUI == null || !ControllerHelper.resourceGUI.isDelayedStartRun())
		{
			return;
		}
		if (!(mode == PlayerMap.MapMode.EnemyHq && GVar.Instance.enemyLoadedFromServer) && !(mode == PlayerMap.MapMode.ReplayHq && GVar.Instance.enemyBase != null))
		{
			return;
		}

		isBattlePlanningStarted = true;
		GVar.Instance.battleController.StartBattlePlanning();
	}

	private void RunBattle()
	{
		StartBattlePlanningIfNeeded();
		if (!isBattlePlanningStarted)
		{
			return;
		}

		if (ControllerHelper.replay != null)
		{
			ControllerHelper.replay.StepFrame();
		}
		GVar.Instance.battleController.Update();
	}

	/// <summary>
	/// True while troops may move and fire: a started battle, a playing replay, or the
	/// tutorial's fake defence on the player's own base.
	/// </summary>
	public static bool IsFightGoingOn()
	{
		switch (GVar.Instance.playerMap.GetCurrentMapMode())
		{
		case PlayerMap.MapMode.EnemyHq:
			return GVar.Instance.battleController != null && GVar.Instance.battleController.currentBattleState == BattleController.BattleState.Started;
		case PlayerMap.MapMode.ReplayHq:
			return ControllerHelper.replay != null && ControllerHelper.replay.IsPlayerActive();
		default:
			return true;
		}
	}

	public void InitBattleRandom(int seed)
	{
		battleRandom = new System.Random(seed);
	}

	public static void InitEnemyUnitsBattleRandomForSeedRandom(int seed)
	{
		enemyUnitsBattleRandom = new System.Random(seed);
	}
	#endregion

	#region deploy
	/// <summary>
	/// Deploys a unit slot (1-based; the request slot too) at a point on the ground: the battle
	/// starts if it was still being planned, the slot is marked deployed (and recorded in the
	/// replay), its troops come onto the map and the battle panel shows the slot as deployed.
	/// False when the slot has no trained troops, is already deployed, or the battle is over.
	/// </summary>
	public bool DeployUnitSlot(int slot, Vector3 position)
	{
		BattleController battleController = GVar.Instance.battleController;
		if (GVar.Instance.playerMap.GetCurrentMapMode() != PlayerMap.MapMode.EnemyHq || battleController == null
		    || (battleController.currentBattleState != BattleController.BattleState.Planning && battleController.currentBattleState != BattleController.BattleState.Started))
		{
			return false;
		}
		if (GVar.Instance.playerBase.IsUnitSlotDeployed(slot) || GVar.Instance.playerBase.UnitAmountInSlot(slot) < 1 || !GVar.Instance.playerBase.GetIsTrainingCompletedOfSlot(slot))
		{
			return false;
		}

		battleController.StartBattleFromTouch();

		UnitBase.UnitType unitType = GVar.Instance.playerBase.GetUnitTypeInSlot(slot);
		int[] ids = GVar.Instance.playerBase.GetUnitIdsFromSlot(slot);

		if (ControllerHelper.replay != null)
		{
			ControllerHelper.replay.SetDeployToRecord(slot, unitType, ids.Length, position);
		}
		if (slot == GVar.Instance.playerBase.GetRequestSlotNumber())
		{
			GVar.Instance.playerBase.SetRequestUnitSlotDeployed();
		}
		else
		{
			GVar.Instance.playerBase.SetUnitSlotDeployed(slot);
		}

		byte damageLevel = GVar.Instance.playerBase.GetDamageLevelOfUnit(unitType, slot);
		byte healthLevel = GVar.Instance.playerBase.GetHealthLevelOfUnit(unitType, slot);
		byte speedLevel = GVar.Instance.playerBase.GetSpeedLevelOfUnit(unitType);
		for (int i = 0; i < ids.Length; i++)
		{
			UnitBase unitBase = GVar.Instance.playerBase.GetUnitWithId(ids[i]);
			if (unitBase == null)
			{
				unitBase = new UnitBase(ids[i], unitType, 0, slot);
			}
			SpawnUnit(unitBase, slot, false, position + FormationOffset(i, battleRandom), damageLevel, healthLevel, speedLevel);
		}

		if (ControllerHelper.soundManager != null)
		{
			ControllerHelper.soundManager.PlaySFX(SoundManager.SoundType.UnitDeployed, -1);
		}
		if (ControllerHelper.battleSubMenu != null)
		{
			ControllerHelper.battleSubMenu.SetDeployedIcon(slot, true);
		}
		return true;
	}

	/// <summary>A replayed deploy: the recorded troops land where they landed in the battle.</summary>
	public void DeployUnitsForReplay(int slot, UnitBase.UnitType unitType, int amount, Vector3 position)
	{
		for (int i = 0; i < amount; i++)
		{
			SpawnUnit(new UnitBase(-(unitList.Count + 1), unitType, 0, slot), slot, false, position + FormationOffset(i, battleRandom), 1, 1, 1);
		}
	}

	/// <summary>The tutorial's fake attack: enemy riflemen land at a map cell of the player's base.</summary>
	public void DeployTutorialOwnBaseAttackTroops(Vector2i mapPosition, int amount)
	{
		Vector3 position = Positioner.GetWorldCoordinateFromMapPosition(mapPosition);
		for (int i = 0; i < amount; i++)
		{
			SpawnUnit(new UnitBase(-(unitList.Count + 1), UnitBase.UnitType.Rifleman, 0, 0), 0, true, position + FormationOffset(i, enemyUnitsBattleRandom), 1, 1, 1);
		}
	}

	/// <summary>The tutorial's attackers all go for the player's tower.</summary>
	public void SetNewShootingTargetTutorialOwnBaseAttack(GameObject target, BuildingBase buildingBase, Vector2i mapPosition)
	{
		for (int i = 0; i < unitList.Count; i++)
		{
			if (unitList[i].isOwnBaseAttacker && unitList[i].state != UnitObject.UnitState.Dead)
			{
				unitList[i].targetBuilding = buildingBase;
				unitList[i].shootTarget = target;
			}
		}
	}

	/// <summary>
	/// Where the i-th troop of a group lands around the drop point: rows of three, a little
	/// scattered.
	/// </summary>
	private static Vector3 FormationOffset(int index, System.Random random)
	{
		float spacing = formationSpacing * Positioner.cellSize;
		float x = (index % 3 - 1) * spacing + (float)(random.NextDouble() - 0.5) * spacing * 0.5f;
		float z = -(index / 3) * spacing + (float)(random.NextDouble() - 0.5) * spacing * 0.5f;
		return new Vector3(x, 0f, z);
	}

	private void SpawnUnit(UnitBase unitBase, int slot, bool isOwnBaseAttacker, Vector3 position, byte damageLevel, byte healthLevel, byte speedLevel)
	{
		UnitBase.UnitType unitType = unitBase.unitType;
		UnitObject unit = new UnitObject();
		unit.unitUnitBase = unitBase;
		unit.slot = slot;
		unit.isOwnBaseAttacker = isOwnBaseAttacker;
		unit.maxHealth = (float)GVar.Instance.GetUnitHealthAtLevel(unitType, healthLevel);
		unit.health = unit.maxHealth;
		unit.damage = (float)GVar.Instance.GetUnitDamageAtLevel(unitType, damageLevel) * GetAttackBoostFactor(isOwnBaseAttacker);
		unit.range = (float)GVar.Instance.GetUnitShootingDistance(unitType) * Positioner.cellSize;
		unit.speed = (float)GVar.Instance.GetUnitSpeedAtLevel(unitType, speedLevel) * Positioner.cellSize;
		unit.reloadTime = (float)GVar.Instance.GetUnitReloadTime(unitType);
		// Troops of one group do not all fire on the same frame.
		unit.reloadLeft = unit.reloadTime * (float)battleRandom.NextDouble();

		unit.unitGameObject = new GameObject(unitType + " " + unitBase.id);
		unit.unitGameObject.transform.parent = transform;
		unit.unitGameObject.transform.position = new Vector3(position.x, 0f, position.z);
		GameObject selectionIndicator = new GameObject("SelectionIndicator");
		selectionIndicator.transform.parent = unit.unitGameObject.transform;
		selectionIndicator.transform.localPosition = Vector3.zero;
		selectionIndicator.SetActive(false);

		unitList.Add(unit);
	}

	/// <summary>The AttackBoost blueprint raises the player's troops' damage by its percentage.</summary>
	private static float GetAttackBoostFactor(bool isOwnBaseAttacker)
	{
		BattleController battleController = GVar.Instance.battleController;
		if (isOwnBaseAttacker || battleController == null || !battleController.IsBluePrintBoostOn(BlueprintBonusType.AttackBoost))
		{
			return 1f;
		}

		BlueprintBoost boost = GVar.Instance.user.GetBlueprintBoostData(BlueprintBonusType.AttackBoost);
		return boost == null ? 1f : 1f + boost.bonusFactor * 0.01f;
	}
	#endregion

	#region troops at home
	private static bool IsHome()
	{
		return GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Home;
	}

	/// <summary>On the own base the trained troops stand by the buildings that trained them.</summary>
	private void ShowHomeTroopsIfNeeded()
	{
		if (areHomeTroopsShown || !IsHome() || GVar.Instance.playerBase == null || ControllerHelper.resourceGUI == null || !ControllerHelper.resourceGUI.isDelayedStartRun())
		{
			return;
		}

		areHomeTroopsShown = true;
		foreach (UnitBase unitBase in GVar.Instance.playerBase.GetUnitsArray())
		{
			AddMovingUnitToBarrack(unitBase);
		}
	}

	/// <summary>A message from GVar: a trained unit joins the troops at its training building.</summary>
	void AddMovingUnitToBarrack(UnitBase unitBase)
	{
		if (!IsHome() || ControllerHelper.buildingController == null || ControllerHelper.buildingController.GetBuildingGameObject(unitBase.buildingId) == null)
		{
			return;
		}

		int index = 0;
		for (int i = 0; i < unitList.Count; i++)
		{
			if (unitList[i].unitUnitBase.buildingId == unitBase.buildingId)
			{
				index++;
			}
		}

		UnitBase.UnitType unitType = unitBase.unitType;
		Base.Core.Base playerBase = GVar.Instance.playerBase;
		SpawnUnit(unitBase, playerBase.GetUnitSlotIdFromUnitId(unitBase.id), false, GetPlaceByBuilding(unitBase.buildingId, index),
		          playerBase.GetDamageLevelOfUnit(unitType, 1), playerBase.GetHealthLevelOfUnit(unitType, 1), playerBase.GetSpeedLevelOfUnit(unitType));
	}

	/// <summary>A message from GVar: the unit left the base.</summary>
	void RemoveUnitFromBarrack(int unitId)
	{
		for (int i = 0; i < unitList.Count; i++)
		{
			if (unitList[i].unitUnitBase.id == unitId)
			{
				Destroy(unitList[i].unitGameObject);
				unitList.RemoveAt(i);
				return;
			}
		}
	}

	/// <summary>
	/// The index-th place around a building: a ring a cell outside its area, 14 troops a ring.
	/// </summary>
	private static Vector3 GetPlaceByBuilding(int buildingId, int index)
	{
		GameObject building = ControllerHelper.buildingController.GetBuildingGameObject(buildingId);
		BuildingBase buildingBase = ControllerHelper.buildingController.GetBuildingBase(buildingId);
		if (building == null || buildingBase == null)
		{
			return Vector3.zero;
		}

		float radius = (GVar.Instance.GetBuildingSize(buildingBase.buildingType) * 0.5f + 1f + index / 14 * formationSpacing) * Positioner.cellSize;
		double angle = (index % 14) * Math.PI * 2.0 / 14.0;
		return building.transform.position + new Vector3((float)Math.Sin(angle) * radius, 0f, (float)Math.Cos(angle) * radius);
	}
	#endregion

	#region orders and selection
	/// <summary>
	/// Sends the selected troops to a point on the ground; once there they go back to fighting
	/// the nearest building.
	/// </summary>
	public void SetSelectedTroopsFollowToPoint(Vector3 point)
	{
		for (int i = 0; i < unitList.Count; i++)
		{
			UnitObject unit = unitList[i];
			if (unit.isSelected && unit.state != UnitObject.UnitState.Dead)
			{
				unit.hasFollowPoint = true;
				unit.followPoint = new Vector3(point.x, 0f, point.z);
				unit.targetBuilding = null;
				unit.shootTarget = null;
			}
		}
	}

	/// <summary>
	/// The slots changed: walk orders are dropped, and at home the troops walk to their places
	/// by their buildings anew.
	/// </summary>
	public void ResetTroopsFollowToPoints()
	{
		for (int i = 0; i < unitList.Count; i++)
		{
			unitList[i].hasFollowPoint = false;
		}
		if (IsHome())
		{
			Dictionary<int, int> troopsAtBuilding = new Dictionary<int, int>();
			for (int i = 0; i < unitList.Count; i++)
			{
				UnitObject unit = unitList[i];
				int index;
				troopsAtBuilding.TryGetValue(unit.unitUnitBase.buildingId, out index);
				troopsAtBuilding[unit.unitUnitBase.buildingId] = index + 1;
				unit.hasFollowPoint = true;
				unit.followPoint = GetPlaceByBuilding(unit.unitUnitBase.buildingId, index);
			}
		}
	}

	/// <summary>
	/// Marks the troops of the slots the player has selected (one slot, every slot of the same
	/// type after a double tap, or the slots drawn over).
	/// </summary>
	public void SetSelectionIndicators(bool playAudio)
	{
		List<int> selectedSlots = GetSelectedSlots();
		bool anySelected = false;
		for (int i = 0; i < unitList.Count; i++)
		{
			UnitObject unit = unitList[i];
			bool selected = !unit.isOwnBaseAttacker && unit.state != UnitObject.UnitState.Dead && selectedSlots.Contains(unit.slot);
			SetSelected(unit, selected);
			anySelected |= selected;
		}

		if (playAudio && anySelected && ControllerHelper.soundManager != null)
		{
			ControllerHelper.soundManager.PlaySFX(SoundManager.SoundType.UnitSelected, -1);
		}
	}

	public void UnsetSelectionIndicators()
	{
		for (int i = 0; i < unitList.Count; i++)
		{
			SetSelected(unitList[i], false);
		}
	}

	private static void SetSelected(UnitObject unit, bool selected)
	{
		unit.isSelected = selected;
		if (unit.unitGameObject != null)
		{
			unit.unitGameObject.transform.Find("SelectionIndicator").gameObject.SetActive(selected);
		}
	}

	private static List<int> GetSelectedSlots()
	{
		TouchClicker touchClicker = ControllerHelper.touchClicker;
		if (touchClicker.IsUnitSelectedByMultiSelecting())
		{
			return new List<int>(touchClicker.GetCurrentUnitSlotNumbers());
		}
		if (touchClicker.IsUnitSlotSelectedByDoubleClick())
		{
			UnitBase.UnitType unitType = touchClicker.GetUnitTypeAtBattleStart(touchClicker.GetCurrentUnitSlotNumber());
			return new List<int>(GVar.Instance.playerBase.GetUnitSlotsWithUnitType(unitType));
		}
		return new List<int> { touchClicker.GetCurrentUnitSlotNumber() };
	}

	/// <summary>
	/// True when the first living troop of a slot stands idle: nothing left in reach to fight.
	/// </summary>
	public bool IsLeaderIdlingDuringBattle(int slot)
	{
		for (int i = 0; i < unitList.Count; i++)
		{
			UnitObject unit = unitList[i];
			if (unit.slot == slot && !unit.isOwnBaseAttacker && unit.state != UnitObject.UnitState.Dead)
			{
				return unit.state == UnitObject.UnitState.Idle;
			}
		}
		return false;
	}
	#endregion

	#region fighting
	/// <summary>
	/// A hit on a troop: the player's troops flash their slot in the battle panel; a troop with no
	/// health left dies and leaves its slot and the player's base.
	/// </summary>
	public void DamageUnit(UnitObject unit, float damage)
	{
		if (unit.state == UnitObject.UnitState.Dead)
		{
			return;
		}

		if (IsInCardArea(unit, BattleCardBase.CardType.Armour))
		{
			damage *= armourDamageShare;
		}
		unit.health -= damage;
		bool isPlayersTroopInBattle = !unit.isOwnBaseAttacker && GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq;
		if (isPlayersTroopInBattle && ControllerHelper.battleSubMenu != null)
		{
			ControllerHelper.battleSubMenu.ShowTakingHitEffectInSlot(unit.slot);
		}

		if (unit.health > 0f)
		{
			return;
		}

		unit.health = 0f;
		unit.state = UnitObject.UnitState.Dead;
		unit.shootTarget = null;
		SetSelected(unit, false);
		if (ControllerHelper.particleManager != null)
		{
			ControllerHelper.particleManager.PlayNormalParticle(ParticleManager.unitDeath, unit.unitGameObject.transform.position);
		}
		unit.unitGameObject.SetActive(false);

		if (isPlayersTroopInBattle)
		{
			GVar.Instance.playerBase.RemoveUnitFromSlot(unit.unitUnitBase.id);
			GVar.Instance.playerBase.RemoveUnit(unit.unitUnitBase.id);
		}
	}

	private void UpdateUnit(UnitObject unit, float deltaTime)
	{
		if (unit.state == UnitObject.UnitState.Dead || unit.unitGameObject == null)
		{
			return;
		}
		if (!IsFightGoingOn())
		{
			unit.state = UnitObject.UnitState.Idle;
			return;
		}

		if (IsInCardArea(unit, BattleCardBase.CardType.Medic))
		{
			unit.health = Mathf.Min(unit.maxHealth, unit.health + unit.maxHealth * medicHealSharePerSecond * deltaTime);
		}

		float speed = unit.speed * (IsInCardArea(unit, BattleCardBase.CardType.Speed) ? speedCardFactor : 1f);
		Transform unitTransform = unit.unitGameObject.transform;
		if (unit.hasFollowPoint)
		{
			if (MoveTowards(unit, unit.followPoint, 0f, speed * deltaTime))
			{
				unit.hasFollowPoint = false;
				unit.state = UnitObject.UnitState.Idle;
			}
			return;
		}
		// At home the player's troops only walk to their places.
		if (IsHome() && !unit.isOwnBaseAttacker)
		{
			unit.state = UnitObject.UnitState.Idle;
			return;
		}

		if (!unit.isOwnBaseAttacker && (unit.targetBuilding == null || unit.targetBuilding.GetBuildingState() == BuildingBase.BuildingState.Destroyed))
		{
			FindTarget(unit);
		}
		if (unit.targetBuilding == null || unit.shootTarget == null)
		{
			unit.state = UnitObject.UnitState.Idle;
			return;
		}

		float reach = unit.range + GVar.Instance.GetBuildingSize(unit.targetBuilding.buildingType) * Positioner.cellSize * 0.5f;
		if (!MoveTowards(unit, unit.shootTarget.transform.position, reach, speed * deltaTime))
		{
			return;
		}

		unit.state = UnitObject.UnitState.Attack;
		unit.direction = DirectionOf(unit.shootTarget.transform.position - unitTransform.position, unit.direction);
		unit.reloadLeft -= deltaTime;
		if (unit.reloadLeft > 0f)
		{
			return;
		}

		unit.reloadLeft += unit.reloadTime;
		if (ControllerHelper.particleManager != null)
		{
			ControllerHelper.particleManager.PlayNormalParticle(ParticleManager.unitShotHit, unit.shootTarget.transform.position);
		}
		// The tutorial's fake attackers only make a show of it: the player's tower takes no harm.
		if (!unit.isOwnBaseAttacker)
		{
			float damage = unit.damage * (IsInCardArea(unit, BattleCardBase.CardType.Assault) ? assaultCardFactor : 1f);
			ControllerHelper.buildingController.DamageBuilding(unit.targetBuilding.id, damage);
		}
	}

	/// <summary>Whether a working battle card of this type covers the player's troop.</summary>
	private static bool IsInCardArea(UnitObject unit, BattleCardBase.CardType cardType)
	{
		return !unit.isOwnBaseAttacker && ControllerHelper.buildingController != null
			&& ControllerHelper.buildingController.IsInCardArea(cardType, unit.unitGameObject.transform.position);
	}

	/// <summary>
	/// Walks a troop at most step toward a point on the ground, until it is within reach of it;
	/// true once it is.
	/// </summary>
	private static bool MoveTowards(UnitObject unit, Vector3 point, float reach, float step)
	{
		Transform unitTransform = unit.unitGameObject.transform;
		Vector3 toPoint = new Vector3(point.x - unitTransform.position.x, 0f, point.z - unitTransform.position.z);
		float distance = toPoint.magnitude;
		if (distance <= reach)
		{
			return true;
		}

		unit.state = UnitObject.UnitState.Move;
		unit.direction = DirectionOf(toPoint, unit.direction);
		unitTransform.position = Vector3.MoveTowards(unitTransform.position, unitTransform.position + toPoint, Mathf.Min(step, distance - reach));
		return distance - step <= reach;
	}

	/// <summary>
	/// The nearest enemy building still standing that counts toward the battle's destruction
	/// (no mines, no decorations).
	/// </summary>
	private static void FindTarget(UnitObject unit)
	{
		unit.targetBuilding = null;
		unit.shootTarget = null;

		Vector3 unitPosition = unit.unitGameObject.transform.position;
		float nearest = float.MaxValue;
		List<BuildingBase> buildings = GVar.Instance.enemyBase.baseBuildings;
		for (int i = 0; i < buildings.Count; i++)
		{
			BuildingBase building = buildings[i];
			if (building.isDecoration || building.GetBuildingState() == BuildingBase.BuildingState.Destroyed
			    || building.buildingType == Base.BuildingType.APMine || building.buildingType == Base.BuildingType.ATMine
			    || building.buildingType == Base.BuildingType.AAMine || building.buildingType == Base.BuildingType.EMPMine)
			{
				continue;
			}

			GameObject buildingObject = ControllerHelper.buildingController.GetBuildingGameObject(building.id);
			if (buildingObject == null)
			{
				continue;
			}

			Vector3 offset = buildingObject.transform.position - unitPosition;
			float distance = new Vector3(offset.x, 0f, offset.z).magnitude;
			if (distance < nearest)
			{
				nearest = distance;
				unit.targetBuilding = building;
				unit.shootTarget = buildingObject;
			}
		}
	}

	/// <summary>The facing of a move on the ground (north is +z, east +x); no move keeps the old one.</summary>
	public static Direction DirectionOf(Vector3 move, Direction current)
	{
		if (move.x == 0f && move.z == 0f)
		{
			return current;
		}

		double degrees = Math.Atan2(move.x, move.z) * 180.0 / Math.PI;
		int sector = (int)Math.Round(degrees / 22.5);
		return (Direction)(((sector % 16) + 16) % 16);
	}

	public static string DirectionEnumToString(Direction direction)
	{
		return direction.ToString();
	}
	#endregion
}
