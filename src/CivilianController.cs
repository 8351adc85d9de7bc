using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The life on the home base (tag "CivilianController"): officers and chickens walk about, vultures
/// and butterflies fly over, fish swim; how many of each the HQ level allows comes from
/// GVar.GetCivilianMaxCount. The tutorial hides them during its fake battle.
/// </summary>
public class CivilianController : MonoBehaviour
{
	public enum CivilianType
	{
		Officer,
		Chicken,
		Vulture,
		Butterfly,
		Fish
	}

	private class Civilian
	{
		public CivilianType type;
		public Transform transform;
		public Vector3 target;
		public float speed;
	}

	private readonly List<Civilian> civilians = new List<Civilian>();
	private System.Random random = new System.Random();
	private bool isHidden;

	/// <summary>
	/// Makes the civilians of the player's base anew (only the own base has them).
	/// </summary>
	public void CreateCivilians()
	{
		RemoveCivilians();

		if (GVar.Instance.playerMap.GetCurrentMapMode() != PlayerMap.MapMode.Home || GVar.Instance.playerBase.GetHQ() == null)
		{
			return;
		}

		byte hqLevel = GVar.Instance.playerBase.GetHQ().level;
		foreach (CivilianType type in Enum.GetValues(typeof(CivilianType)))
		{
			if (!LivesOnTerrain(type, GVar.Instance.playerBase.terrainType))
			{
				continue;
			}

			int count = GVar.Instance.GetCivilianMaxCount(type, hqLevel);
			for (int i = 0; i < count; i++)
			{
				GameObject go = new GameObject(type + " " + (i + 1));
				go.transform.parent = transform;
				Civilian c = new Civilian { type = type, transform = go.transform, speed = GetSpeed(type) };
				go.transform.position = RandomPoint(type);
				c.target = RandomPoint(type);
				civilians.Add(c);
			}
		}

		if (isHidden)
		{
			HideCivilians();
		}
	}

	void Update()
	{
		if (isHidden)
		{
			return;
		}

		foreach (Civilian c in civilians)
		{
			c.transform.position = Vector3.MoveTowards(c.transform.position, c.target, c.speed * Time.deltaTime);
			if (Vector3.Distance(c.transform.position, c.target) < 0.01f)
			{
				c.target = RandomPoint(c.type);
			}
		}
	}

	public void HideCivilians()
	{
		isHidden = true;
		foreach (Civilian c in civilians)
		{
			c.transform.gameObject.SetActive(false);
		}
	}

	public void ShowCivilians()
	{
		isHidden = false;
		foreach (Civilian c in civilians)
		{
			c.transform.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// The terrain decides which animals live on the base, so they are made again.
	/// </summary>
	public void ChangeStuffWhenTerrainChange()
	{
		CreateCivilians();
	}

	private void RemoveCivilians()
	{
		foreach (Civilian c in civilians)
		{
			Destroy(c.transform.gameObject);
		}
		civilians.Clear();
	}

	private static bool LivesOnTerrain(CivilianType type, Base.TerrainType terrain)
	{
		switch (type)
		{
		case CivilianType.Vulture:
			return terrain == Base.TerrainType.Sand;
		case CivilianType.Butterfly:
			return terrain == Base.TerrainType.Grass;
		case CivilianType.Fish:
			return terrain != Base.TerrainType.City;
		default:
			return true;
		}
	}

	private static float GetSpeed(CivilianType type)
	{
		switch (type)
		{
		case CivilianType.Officer: return 2f;
		case CivilianType.Chicken: return 1.5f;
		case CivilianType.Vulture: return 5f;
		case CivilianType.Butterfly: return 1f;
		default: return 0.8f;
		}
	}

	// Walkers keep to the ground, flyers stay up in the air.
	private Vector3 RandomPoint(CivilianType type)
	{
		int side = HqMap.worldSideSize;
		Vector3 p = Positioner.GetWorldCoordinateFromMapPosition(new Vector2i(random.Next(side), random.Next(side)));
		p.y = (type == CivilianType.Vulture || type == CivilianType.Butterfly) ? 10f : 0f;
		return p;
	}
}
