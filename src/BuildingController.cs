using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world objects of the shown base's buildings and obstacles (tag "BuildingController"). A
/// building is a root object named type + id (e.g. "OilWell103") standing in the middle of its map
/// area, with the children MovingPlane/Wrapper (its look), BuildingArea, Ground, MuzzleFlames and
/// Ruins. In a battle it takes the damage, marks destruction and tells the battle, and it carries
/// the battle cards' effects; at home it brings buildings damaged by an attack back up.
/// </summary>
public class BuildingController : MonoBehaviour
{
	/// <summary>Side of an obstacle's square on the map, in cells.</summary>
	public const int destroyableSize = 2;

	// Game seconds a building needs to come back from no health to full after an attack.
	private const float resurrectionSeconds = 60f;

	// Share of its full health an artillery strike / a nuke takes from each building it hits, at
	// card level 1, and the share added per further level.
	private const float artilleryDamageShare = 0.3f;
	private const float nukeDamageShare = 0.8f;
	private const float cardDamageSharePerLevel = 0.05f;
	// Card damage varies by up to this share either way.
	private const float cardDamageSpread = 0.1f;
	private const int ruinVariants = 3;

	private class CardArea
	{
		public BattleCardBase.CardType cardType;
		public Vector3 centre;
		public float radius;
		public float endTime;
	}

	private readonly Dictionary<int, GameObject> buildingObjects = new Dictionary<int, GameObject>();
	private readonly Dictionary<int, GameObject> destroyableObjects = new Dictionary<int, GameObject>();
	private readonly Dictionary<int, float> resurrectionEndTimes = new Dictionary<int, float>();
	private readonly Dictionary<int, float> empEndTimes = new Dictionary<int, float>();
	private readonly List<CardArea> cardAreas = new List<CardArea>();

	private Base.Core.Base shownBase;
	private System.Random battleRandom = new System.Random();
	private System.Random buildingObjectsRandom = new System.Random();
	private bool isBattleOver;

	#region world objects
	/// <summary>
	/// Makes the world of a base anew: each building and obstacle on the current map and as an
	/// object. An object that no longer fits where it was saved moves to the nearest free place.
	/// </summary>
	public void CreateBaseObjects(Base.Core.Base newBase)
	{
		foreach (GameObject go in buildingObjects.Values)
		{
			Destroy(go);
		}
		foreach (GameObject go in destroyableObjects.Values)
		{
			Destroy(go);
		}
		buildingObjects.Clear();
		destroyableObjects.Clear();
		resurrectionEndTimes.Clear();
		empEndTimes.Clear();
		cardAreas.Clear();
		isBattleOver = false;

		shownBase = newBase;
		HqMap map = GVar.Instance.playerMap.GetCurrentMap();

		foreach (BuildingBase building in newBase.baseBuildings)
		{
			int size = GVar.Instance.GetBuildingSize(building.buildingType);
			Vector2i botLeft = building.GetPosition();
			if (!map.PlaceBuilding(building.id, botLeft, size) && map.FindFreePosition(size, out botLeft))
			{
				map.PlaceBuilding(building.id, botLeft, size);
				newBase.SetBuildingPos(building.id, botLeft);
			}
			CreateBuildingObject(building);
		}

		foreach (DestroyableBase destroyable in newBase.baseDestroyables)
		{
			if (map.PlaceBuilding(destroyable.id, destroyable.pos, destroyableSize))
			{
				CreateDestroyableObject(destroyable);
			}
		}

		if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Home)
		{
			StartResurrections();
		}
	}

	/// <summary>
	/// The world object of a building of the shown base, at its stored position.
	/// </summary>
	public GameObject CreateBuildingObject(BuildingBase building)
	{
		RemoveBuildingObject(building.id);

		int size = GVar.Instance.GetBuildingSize(building.buildingType);
		GameObject go = new GameObject(building.buildingType.ToString() + building.id);
		go.transform.position = GetAreaCentre(building.GetPosition(), size);
		go.AddComponent<BoxCollider>().size = new Vector3(size * Positioner.cellSize, 1f, size * Positioner.cellSize);
		AddClickMessage(go, "BuildingObjectClicked");

		AddChild(go.transform, "MovingPlane/Wrapper");
		AddChild(go.transform, "BuildingArea").localScale = new Vector3(size, 1f, size);
		AddChild(go.transform, "Ground");
		AddChild(go.transform, "MuzzleFlames").gameObject.SetActive(false);
		AddChild(go.transform, "Ruins").gameObject.SetActive(false);

		buildingObjects[building.id] = go;
		SetBuildingGroundRelatedToArmorLevel(building.id);
		if (building.buildingType == BuildingType.Reserve)
		{
			SetTroopToBuilding(building.id);
		}
		if (building.GetBuildingState() == BuildingBase.BuildingState.Destroyed)
		{
			ShowDestroyed(go);
		}
		return go;
	}

	public GameObject CreateDestroyableObject(DestroyableBase destroyable)
	{
		RemoveDestroyableGameObject(destroyable.id);

		GameObject go = new GameObject(destroyable.destroyableType.ToString() + destroyable.id);
		go.transform.position = GetAreaCentre(destroyable.pos, destroyableSize);
		go.AddComponent<BoxCollider>().size = new Vector3(destroyableSize * Positioner.cellSize, 1f, destroyableSize * Positioner.cellSize);
		AddClickMessage(go, "DestroyableObjectClicked");
		destroyableObjects[destroyable.id] = go;
		return go;
	}

	public void RemoveBuildingObject(int id)
	{
		GameObject go;
		if (buildingObjects.TryGetValue(id, out go))
		{
			Destroy(go);
			buildingObjects.Remove(id);
		}
	}

	public void RemoveDestroyableGameObject(int id)
	{
		GameObject go;
		if (destroyableObjects.TryGetValue(id, out go))
		{
			Destroy(go);
			destroyableObjects.Remove(id);
		}
	}

	/// <summary>
	/// Puts a building's object over the area whose bottom-left cell is botLeft.
	/// </summary>
	public void MoveBuildingObject(int id, Vector2i botLeft)
	{
		GameObject go = GetBuildingGameObject(id);
		BuildingBase building = GetBuildingBase(id);
		if (go != null && building != null)
		{
			go.transform.position = GetAreaCentre(botLeft, GVar.Instance.GetBuildingSize(building.buildingType));
		}
	}

	/// <summary>The world point in the middle of a square area of the map.</summary>
	public static Vector3 GetAreaCentre(Vector2i botLeft, int size)
	{
		Vector3 first = Positioner.GetWorldCoordinateFromMapPosition(botLeft);
		float half = (size - 1) * 0.5f * Positioner.cellSize;
		return new Vector3(first.x + half, 0f, first.z + half);
	}

	public GameObject GetBuildingGameObject(int id)
	{
		GameObject go;
		return buildingObjects.TryGetValue(id, out go) ? go : null;
	}

	public GameObject GetDestroyableGameObject(int id)
	{
		GameObject go;
		return destroyableObjects.TryGetValue(id, out go) ? go : null;
	}

	/// <summary>The building (of the shown base) whose object is go or holds go; null if none.</summary>
	public BuildingBase GetBuildingOfObject(GameObject go)
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			foreach (KeyValuePair<int, GameObject> pair in buildingObjects)
			{
				if (pair.Value == t.gameObject)
				{
					return GetBuildingBase(pair.Key);
				}
			}
		}
		return null;
	}

	public BuildingBase GetBuildingBase(int id)
	{
		return shownBase != null ? shownBase.GetBuildingWithId(id) : null;
	}

	public Base.Core.Base GetShownBase()
	{
		return shownBase;
	}

	/// <summary>The object marking the building's ground area, where its effects play.</summary>
	public Transform GetBuildingArea(int id)
	{
		GameObject go = GetBuildingGameObject(id);
		return go != null ? go.transform.Find("BuildingArea") : null;
	}

	public void SetBuildingState(int id, BuildingBase.BuildingState state)
	{
		BuildingBase building = GetBuildingBase(id);
		if (building == null)
		{
			return;
		}

		building.SetBuildingState(state);
		if (state == BuildingBase.BuildingState.Idle)
		{
			HideBuildingMuzzleFlames(id);
		}
	}

	public void HideBuildingMuzzleFlames(int id)
	{
		GameObject go = GetBuildingGameObject(id);
		if (go != null)
		{
			go.transform.Find("MuzzleFlames").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The reserve building shows the defence unit type it holds.
	/// </summary>
	public void SetTroopToBuilding(int id)
	{
		GameObject go = GetBuildingGameObject(id);
		Reserve reserve = GetBuildingBase(id) as Reserve;
		if (go == null || reserve == null)
		{
			return;
		}

		Transform troops = go.transform.Find("MovingPlane/Wrapper");
		foreach (Transform child in troops)
		{
			if (child.name.StartsWith("Troop_"))
			{
				Destroy(child.gameObject);
			}
		}
		AddChild(troops, "Troop_" + reserve.unitType);
	}

	/// <summary>
	/// The building's ground plate shows its armour level.
	/// </summary>
	public void SetBuildingGroundRelatedToArmorLevel(int id)
	{
		GameObject go = GetBuildingGameObject(id);
		BuildingBase building = GetBuildingBase(id);
		if (go == null || building == null)
		{
			return;
		}

		Transform ground = go.transform.Find("Ground");
		foreach (Transform child in ground)
		{
			Destroy(child.gameObject);
		}
		AddChild(ground, "Armour" + building.armourLevel);
	}

	private static Transform AddChild(Transform parent, string path)
	{
		Transform t = parent;
		foreach (string part in path.Split('/'))
		{
			GameObject child = new GameObject(part);
			child.transform.parent = t;
			child.transform.localPosition = Vector3.zero;
			t = child.transform;
		}
		return t;
	}

	// A touch on the object reaches the touch clicker as NGUI delivers clicks on world colliders.
	private void AddClickMessage(GameObject go, string functionName)
	{
		UIButtonMessage message = go.AddComponent<UIButtonMessage>();
		message.functionName = functionName;
		if (ControllerHelper.touchClicker != null)
		{
			message.target = ControllerHelper.touchClicker.gameObject;
		}
	}

	private static void ShowDestroyed(GameObject go)
	{
		go.transform.Find("MovingPlane").gameObject.SetActive(false);
		go.transform.Find("MuzzleFlames").gameObject.SetActive(false);
		go.transform.Find("Ruins").gameObject.SetActive(true);
	}
	#endregion

	#region resurrection
	/// <summary>
	/// A building of the player's base that an attack left damaged comes back to full health over
	/// time; the part it lost decides how long.
	/// </summary>
	private void StartResurrections()
	{
		foreach (BuildingBase building in shownBase.baseBuildings)
		{
			BuildingBattleStats stats = building.battleStats;
			if (stats.healthAfterBattle < 0f)
			{
				continue;
			}

			float maxHealth = GVar.Instance.GetBuildingHealth(building.buildingType, building.level, building.armourLevel);
			float lost = maxHealth > 0f ? Mathf.Clamp01(1f - stats.healthAfterBattle / maxHealth) : 0f;
			stats.isResurrectionStarted = true;
			resurrectionEndTimes[building.id] = Time.time + lost * resurrectionSeconds;
			if (stats.healthAfterBattle <= 0f)
			{
				ShowDestroyed(buildingObjects[building.id]);
			}
		}
	}

	public bool IsBuildingResurrectionActive(int id)
	{
		return resurrectionEndTimes.ContainsKey(id);
	}

	private void UpdateResurrections()
	{
		if (resurrectionEndTimes.Count == 0)
		{
			return;
		}

		foreach (int id in new List<int>(resurrectionEndTimes.Keys))
		{
			if (Time.time < resurrectionEndTimes[id])
			{
				continue;
			}

			resurrectionEndTimes.Remove(id);
			BuildingBase building = GetBuildingBase(id);
			if (building != null)
			{
				building.battleStats.healthAfterBattle = -1f;
				building.battleStats.isResurrectionStarted = false;
				building.SetBuildingState(BuildingBase.BuildingState.Idle);
				CreateBuildingObject(building);
			}
		}
	}
	#endregion

	#region battle
	public void InitBattleRandom(int seed)
	{
		battleRandom = new System.Random(seed);
		isBattleOver = false;
	}

	/// <summary>
	/// The random of the buildings' looks in a battle (which ruins a fallen building leaves), from
	/// a fixed seed so a replay shows the same.
	/// </summary>
	public void InitBuildingObjectsBattleRandom()
	{
		buildingObjectsRandom = new System.Random(0);
	}

	/// <summary>
	/// Damages a building of the shown base; true when this hit destroyed it. A destroyed building
	/// turns to ruins and, in an attack, the battle gets its loot.
	/// </summary>
	public bool DamageBuilding(int id, float damage)
	{
		BuildingBase building = GetBuildingBase(id);
		if (building == null || isBattleOver || !building.TakeDamage(damage))
		{
			return false;
		}

		GameObject go = GetBuildingGameObject(id);
		if (go != null)
		{
			ShowDestroyed(go);
			AddChild(go.transform.Find("Ruins"), "Ruins" + (buildingObjectsRandom.Next(ruinVariants) + 1));
		}

		BattleController battle = GVar.Instance.battleController;
		if (battle != null && shownBase == GVar.Instance.enemyBase)
		{
			if (building.buildingType == BuildingType.HQ)
			{
				float coins, supplies;
				battle.HQDestroyed(out coins, out supplies);
			}
			else
			{
				battle.BuildingDestroyed(building.buildingType, id);
			}
		}
		return true;
	}

	/// <summary>True while an EMP card keeps this defence from firing.</summary>
	public bool IsBuildingDisabledByEmp(int id)
	{
		float end;
		return empEndTimes.TryGetValue(id, out end) && Time.time < end;
	}

	/// <summary>
	/// True when the point lies in the area of a battle card of this type that is still working
	/// (units there are healed, armoured, sped up or strengthened as the card says).
	/// </summary>
	public bool IsInCardArea(BattleCardBase.CardType cardType, Vector3 position)
	{
		foreach (CardArea area in cardAreas)
		{
			if (area.cardType == cardType && Time.time < area.endTime && FlatDistance(area.centre, position) <= area.radius)
			{
				return true;
			}
		}
		return false;
	}

	public void BattleCardArtilleryStrike(Vector3 hitPoint)
	{
		DamageBuildingsInArea(BattleCardBase.CardType.ArtilleryStrike, hitPoint, artilleryDamageShare);
	}

	public void BattleCardNuke(Vector3 hitPoint)
	{
		DamageBuildingsInArea(BattleCardBase.CardType.Nuke, hitPoint, nukeDamageShare);
	}

	/// <summary>
	/// The defences in the area stop firing for the card's duration.
	/// </summary>
	public void BattleCardEMP(Vector3 hitPoint)
	{
		float radius = GVar.Instance.GetBattleCardAreaRadius(BattleCardBase.CardType.EMP);
		float endTime = Time.time + GetCardDuration(BattleCardBase.CardType.EMP);
		foreach (BuildingBase building in GetBuildingsInArea(hitPoint, radius))
		{
			empEndTimes[building.id] = endTime;
			HideBuildingMuzzleFlames(building.id);
		}
		PlayCardParticle(BattleCardBase.CardType.EMP, hitPoint);
	}

	public void BattleCardAssault(Vector3 hitPoint, Vector3 particlePosition)
	{
		AddCardArea(BattleCardBase.CardType.Assault, hitPoint, particlePosition);
	}

	public void BattleCardMedic(Vector3 hitPoint, Vector3 particlePosition)
	{
		AddCardArea(BattleCardBase.CardType.Medic, hitPoint, particlePosition);
	}

	public void BattleCardArmour(Vector3 hitPoint, Vector3 particlePosition)
	{
		AddCardArea(BattleCardBase.CardType.Armour, hitPoint, particlePosition);
	}

	public void BattleCardSpeed(Vector3 hitPoint, Vector3 particlePosition)
	{
		AddCardArea(BattleCardBase.CardType.Speed, hitPoint, particlePosition);
	}

	private void AddCardArea(BattleCardBase.CardType cardType, Vector3 hitPoint, Vector3 particlePosition)
	{
		cardAreas.Add(new CardArea
		{
			cardType = cardType,
			centre = hitPoint,
			radius = GVar.Instance.GetBattleCardAreaRadius(cardType),
			endTime = Time.time + GetCardDuration(cardType)
		});
		PlayCardParticle(cardType, particlePosition);
	}

	private void DamageBuildingsInArea(BattleCardBase.CardType cardType, Vector3 hitPoint, float share)
	{
		float radius = GVar.Instance.GetBattleCardAreaRadius(cardType);
		share += (GVar.Instance.playerBase.GetBattleCardLevel(cardType) - 1) * cardDamageSharePerLevel;
		foreach (BuildingBase building in GetBuildingsInArea(hitPoint, radius))
		{
			float spread = 1f + cardDamageSpread * (float)(battleRandom.NextDouble() * 2.0 - 1.0);
			DamageBuilding(building.id, building.battleStats.maxHealth * share * spread);
		}
		PlayCardParticle(cardType, hitPoint);
	}

	private float GetCardDuration(BattleCardBase.CardType cardType)
	{
		return GVar.Instance.GetBattleCardDurationInSeconds(cardType, GVar.Instance.playerBase.GetBattleCardLevel(cardType));
	}

	/// <summary>The standing buildings of the shown base whose area the circle touches.</summary>
	private List<BuildingBase> GetBuildingsInArea(Vector3 centre, float radius)
	{
		List<BuildingBase> found = new List<BuildingBase>();
		if (shownBase == null)
		{
			return found;
		}

		foreach (BuildingBase building in shownBase.baseBuildings)
		{
			GameObject go = GetBuildingGameObject(building.id);
			if (go == null || building.GetBuildingState() == BuildingBase.BuildingState.Destroyed)
			{
				continue;
			}
			float halfSize = GVar.Instance.GetBuildingSize(building.buildingType) * 0.5f * Positioner.cellSize;
			if (FlatDistance(go.transform.position, centre) <= radius + halfSize)
			{
				found.Add(building);
			}
		}
		return found;
	}

	private static float FlatDistance(Vector3 a, Vector3 b)
	{
		return Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));
	}

	private void PlayCardParticle(BattleCardBase.CardType cardType, Vector3 position)
	{
		PlayParticle("Prefabs/Particles/BattleCard" + cardType, position, GetCardDuration(cardType) + 1f);
	}

	/// <summary>
	/// The found blueprint rises from the destroyed building.
	/// </summary>
	public void DoBlueprintParticle(int id, BlueprintType blueprintType)
	{
		GameObject go = GetBuildingGameObject(id);
		if (go != null)
		{
			PlayParticle("Prefabs/Particles/Blueprint" + blueprintType, go.transform.position, 3f);
		}
	}

	private void PlayParticle(string path, Vector3 position, float lifeTime)
	{
		GameObject prefab = Resources.Load(path) as GameObject;
		if (prefab == null)
		{
			return;
		}
		GameObject particle = Instantiate(prefab, position, prefab.transform.rotation) as GameObject;
		Destroy(particle, lifeTime);
	}

	/// <summary>
	/// The battle is over: no more damage, the defences fall silent and the cards stop working.
	/// </summary>
	public void EndBattle()
	{
		isBattleOver = true;
		cardAreas.Clear();
		empEndTimes.Clear();
		foreach (int id in buildingObjects.Keys)
		{
			HideBuildingMuzzleFlames(id);
		}
	}
	#endregion

	void Update()
	{
		SyncObjectsWithBase();
		UpdateResurrections();
	}

	/// <summary>
	/// Follows changes made to the base elsewhere: a sold or removed building or a cleared obstacle
	/// loses its object, a building added without one (e.g. sent by the server) gets one.
	/// </summary>
	private void SyncObjectsWithBase()
	{
		if (shownBase == null)
		{
			return;
		}

		if (buildingObjects.Count != shownBase.baseBuildings.Count)
		{
			foreach (int id in new List<int>(buildingObjects.Keys))
			{
				if (shownBase.GetBuildingWithId(id) == null)
				{
					RemoveBuildingObject(id);
					GVar.Instance.playerMap.GetCurrentMap().RemoveBuilding(id);
				}
			}
			foreach (BuildingBase building in shownBase.baseBuildings)
			{
				if (!buildingObjects.ContainsKey(building.id)
					&& GVar.Instance.playerMap.GetCurrentMap().PlaceBuilding(building.id, building.GetPosition(), GVar.Instance.GetBuildingSize(building.buildingType)))
				{
					CreateBuildingObject(building);
				}
			}
		}

		if (destroyableObjects.Count != shownBase.baseDestroyables.Count)
		{
			foreach (int id in new List<int>(destroyableObjects.Keys))
			{
				if (shownBase.GetDestroyableWithId(id) == null)
				{
					RemoveDestroyableGameObject(id);
				}
			}
		}
	}
}
