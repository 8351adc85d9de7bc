using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The defences' fire (tag "ProjectileController"). Each defensive building still standing shoots
/// at the nearest hostile troop within its range as often as it reloads; the shot flies to the
/// troop and hurts it through PeopleController.DamageUnit when it lands. In a battle the enemy
/// base's defences fire at the player's troops; in the tutorial's fake defence the player's tower
/// fires at the attackers.
/// </summary>
public class ProjectileController : MonoBehaviour
{
	private class Projectile
	{
		public GameObject projectileObject;
		public PeopleController.UnitObject target;
		public float damage;
	}

	/// <summary>How fast a shot flies, in map cells a second.</summary>
	private static readonly float projectileSpeed = 30f;

	private System.Random battleRandom = new System.Random(0);
	private readonly Dictionary<int, float> reloadLeft = new Dictionary<int, float>();
	private readonly List<Projectile> projectiles = new List<Projectile>();

	public void InitBattleRandom(int seed)
	{
		battleRandom = new System.Random(seed);
		reloadLeft.Clear();
	}

	void Update()
	{
		PeopleController peopleController = ControllerHelper.peopleController;
		if (peopleController == null || ControllerHelper.buildingController == null)
		{
			return;
		}

		MoveProjectiles(peopleController, Time.deltaTime);

		if (!PeopleController.IsFightGoingOn())
		{
			return;
		}

		if (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Home)
		{
			if (GVar.Instance.playerBase != null)
			{
				FireDefences(peopleController, GVar.Instance.playerBase.baseBuildings, true, Time.deltaTime);
			}
		}
		else if (GVar.Instance.enemyBase != null)
		{
			FireDefences(peopleController, GVar.Instance.enemyBase.baseBuildings, false, Time.deltaTime);
		}
	}

	/// <summary>
	/// On the own base only a tower in the tutorial's fake defence fires, at the attackers; on an
	/// enemy base every defence fires at the player's troops.
	/// </summary>
	private void FireDefences(PeopleController peopleController, List<BuildingBase> buildings, bool isOwnBase, float deltaTime)
	{
		for (int i = 0; i < buildings.Count; i++)
		{
			BuildingBase building = buildings[i];
			BuildingBase.BuildingState state = building.GetBuildingState();
			if (state == BuildingBase.BuildingState.Destroyed || (isOwnBase && state != BuildingBase.BuildingState.TutorialOwnBaseAttack)
			    || ControllerHelper.buildingController.IsBuildingDisabledByEmp(building.id))
			{
				continue;
			}

			float range = (float)GVar.Instance.GetBuildingShootingDistance(building.buildingType) * Positioner.cellSize;
			GameObject buildingObject = ControllerHelper.buildingController.GetBuildingGameObject(building.id);
			if (range <= 0f || buildingObject == null)
			{
				continue;
			}

			float damage = (float)GVar.Instance.GetBuildingDamageAtLevel(building.buildingType, building.level) * GetDefenceBoostFactor(isOwnBase);
			if (IsMine(building.buildingType))
			{
				ExplodeMineIfTroopNear(peopleController, building, buildingObject.transform.position, range, damage);
				continue;
			}

			float reloadTime = (float)GVar.Instance.GetBuildingReloadTime(building.buildingType);
			float left;
			if (!reloadLeft.TryGetValue(building.id, out left))
			{
				// Defences do not all open fire on the same frame.
				left = reloadTime * (float)battleRandom.NextDouble();
			}
			left -= deltaTime;
			if (left > 0f)
			{
				reloadLeft[building.id] = left;
				continue;
			}

			PeopleController.UnitObject target = FindNearestTroop(peopleController, buildingObject.transform.position, range, isOwnBase);
			Tesla tesla = building as Tesla;
			if (target == null || (tesla != null && tesla.loadedAmount <= 0))
			{
				reloadLeft[building.id] = 0f;
				continue;
			}

			if (tesla != null)
			{
				tesla.loadedAmount--;
			}
			reloadLeft[building.id] = left + reloadTime;
			Shoot(buildingObject.transform.position, target, damage);
			ShowShooting(buildingObject, building.level, target);
		}
	}

	/// <summary>
	/// A turret sprite (the building's Part_02) turns to the troop and plays its shooting
	/// animation of the building's level.
	/// </summary>
	private static void ShowShooting(GameObject buildingObject, byte level, PeopleController.UnitObject target)
	{
		Sprite3dAnimated turret;
		if (!buildingObject.transform.Find("MovingPlane/Wrapper/Part_02").TryGetComponent(out turret))
		{
			return;
		}

		PeopleController.Direction direction = PeopleController.DirectionOf(target.GetUnitGameObject().transform.position - buildingObject.transform.position, turret.animationDirection);
		Sprite3dAnimated.AnimationLevelPart levelPart = (Sprite3dAnimated.AnimationLevelPart)Mathf.Clamp(level - 1, 0, (int)Sprite3dAnimated.AnimationLevelPart.Level10);
		turret.ChangeDictionaryIndex(Sprite3dAnimated.AnimationPrefixPart.Shoot, levelPart, direction, turret.playbackFPS, false, (int)direction);
	}

	private static bool IsMine(Base.BuildingType buildingType)
	{
		return buildingType == Base.BuildingType.APMine || buildingType == Base.BuildingType.ATMine
			|| buildingType == Base.BuildingType.AAMine || buildingType == Base.BuildingType.EMPMine;
	}

	/// <summary>
	/// An armed mine goes off when a troop comes within its reach: every troop there is hit at
	/// once, and the mine needs rearming.
	/// </summary>
	private static void ExplodeMineIfTroopNear(PeopleController peopleController, BuildingBase mine, Vector3 minePosition, float range, float damage)
	{
		if (mine.needRearming || FindNearestTroop(peopleController, minePosition, range, false) == null)
		{
			return;
		}

		mine.needRearming = true;
		for (int i = 0; i < peopleController.unitList.Count; i++)
		{
			PeopleController.UnitObject troop = peopleController.unitList[i];
			if (!troop.isOwnBaseAttacker && troop.GetUnitState() != PeopleController.UnitObject.UnitState.Dead
			    && FlatDistance(troop.GetUnitGameObject().transform.position, minePosition) <= range)
			{
				peopleController.DamageUnit(troop, damage);
			}
		}
	}

	private static float FlatDistance(Vector3 a, Vector3 b)
	{
		return new Vector3(a.x - b.x, 0f, a.z - b.z).magnitude;
	}

	private static PeopleController.UnitObject FindNearestTroop(PeopleController peopleController, Vector3 from, float range, bool attackersOfOwnBase)
	{
		PeopleController.UnitObject nearestTroop = null;
		float nearest = range;
		for (int i = 0; i < peopleController.unitList.Count; i++)
		{
			PeopleController.UnitObject unit = peopleController.unitList[i];
			if (unit.isOwnBaseAttacker != attackersOfOwnBase || unit.GetUnitState() == PeopleController.UnitObject.UnitState.Dead)
			{
				continue;
			}

			float distance = FlatDistance(unit.GetUnitGameObject().transform.position, from);
			if (distance <= nearest)
			{
				nearest = distance;
				nearestTroop = unit;
			}
		}
		return nearestTroop;
	}

	/// <summary>The defender's DefenceBoost blueprint raises the defences' damage by its percentage.</summary>
	private static float GetDefenceBoostFactor(bool isOwnBase)
	{
		BattleController battleController = GVar.Instance.battleController;
		if (isOwnBase || battleController == null || !battleController.IsBluePrintBoostOn(BlueprintBonusType.DefenceBoost))
		{
			return 1f;
		}

		BlueprintBoost boost = GVar.Instance.enemyUser.GetBlueprintBoostData(BlueprintBonusType.DefenceBoost);
		return boost == null ? 1f : 1f + boost.bonusFactor * 0.01f;
	}

	private void Shoot(Vector3 from, PeopleController.UnitObject target, float damage)
	{
		Projectile projectile = new Projectile();
		projectile.projectileObject = new GameObject("Projectile");
		projectile.projectileObject.transform.parent = transform;
		projectile.projectileObject.transform.position = from;
		projectile.target = target;
		projectile.damage = damage;
		projectiles.Add(projectile);
	}

	private void MoveProjectiles(PeopleController peopleController, float deltaTime)
	{
		float step = projectileSpeed * Positioner.cellSize * deltaTime;
		for (int i = projectiles.Count - 1; i >= 0; i--)
		{
			Projectile projectile = projectiles[i];
			if (projectile.target.GetUnitState() != PeopleController.UnitObject.UnitState.Dead)
			{
				Transform projectileTransform = projectile.projectileObject.transform;
				Vector3 targetPosition = projectile.target.GetUnitGameObject().transform.position;
				if (Vector3.Distance(projectileTransform.position, targetPosition) > step)
				{
					projectileTransform.position = Vector3.MoveTowards(projectileTransform.position, targetPosition, step);
					continue;
				}
				peopleController.DamageUnit(projectile.target, projectile.damage);
			}

			Destroy(projectile.projectileObject);
			projectiles.RemoveAt(i);
		}
	}
}
