using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where the effects are (tag "ParticleManager"): the Resources paths of the effect prefabs, and
/// pools of played effects so that a finished one is reused instead of made anew.
/// </summary>
public class ParticleManager : MonoBehaviour
{
	public static string battleCardArtilleryStrikeDrag = "Prefabs/Particles/BattleCards/ArtilleryStrikeDrag";
	public static string battleCardAssaultDrag = "Prefabs/Particles/BattleCards/AssaultDrag";
	public static string battleCardMedicDrag = "Prefabs/Particles/BattleCards/MedicDrag";
	public static string battleCardEMPDrag = "Prefabs/Particles/BattleCards/EMPDrag";
	public static string battleCardArmourDrag = "Prefabs/Particles/BattleCards/ArmourDrag";
	public static string battleCardSpeedDrag = "Prefabs/Particles/BattleCards/SpeedDrag";
	public static string battleCardNukeAttackDrag = "Prefabs/Particles/BattleCards/NukeAttackDrag";
	public static string buildingUpgradeArmor = "Prefabs/Particles/BuildingUpgradeArmor";
	public static string unitShotHit = "Prefabs/Particles/UnitShotHit";
	public static string unitDeath = "Prefabs/Particles/UnitDeath";

	private readonly Dictionary<string, List<ParticleSetInactive>> pools = new Dictionary<string, List<ParticleSetInactive>>();

	/// <summary>
	/// Plays the effect of a prefab at a point, on a copy from the pool that has finished, or on a
	/// new copy when every one is still playing.
	/// </summary>
	public void PlayNormalParticle(string prefabPath, Vector3 position)
	{
		List<ParticleSetInactive> pool;
		if (!pools.TryGetValue(prefabPath, out pool))
		{
			pool = new List<ParticleSetInactive>();
			pools[prefabPath] = pool;
		}

		ParticleSetInactive particle = pool.Find(p => p != null && !p.gameObject.activeSelf);
		if (particle == null)
		{
			GameObject prefab = Resources.Load(prefabPath) as GameObject;
			GameObject copy = Instantiate(prefab, position, prefab.transform.rotation) as GameObject;
			copy.transform.parent = transform;
			particle = copy.GetComponent<ParticleSetInactive>();
			pool.Add(particle);
		}
		particle.PlayNormalParticle(position);
	}
}
