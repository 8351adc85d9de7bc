using System;
using UnityEngine;

/// <summary>
/// The world's ground (tag "WorldGround"): a plane on the layer "Ground" under the whole base map,
/// which touches are cast onto, with the look of the base's terrain.
/// </summary>
public class GenerateGround : MonoBehaviour
{
	private Base.TerrainType currentTerrain;
	private Transform terrainLook;

	void Awake()
	{
		gameObject.layer = LayerMask.NameToLayer("Ground");
	}

	/// <summary>
	/// Lays the ground under a map of sideSize x sideSize cells and dresses it for the terrain.
	/// </summary>
	public void Generate(Base.TerrainType terrain, int sideSize)
	{
		Vector3 first = Positioner.GetWorldCoordinateFromMapPosition(new Vector2i(0, 0));
		Vector3 last = Positioner.GetWorldCoordinateFromMapPosition(new Vector2i(sideSize - 1, sideSize - 1));
		transform.position = new Vector3((first.x + last.x) * 0.5f, 0f, (first.z + last.z) * 0.5f);

		BoxCollider box = GetComponent<BoxCollider>();
		box.size = new Vector3(Mathf.Abs(last.x - first.x) + 1f, 0f, Mathf.Abs(last.z - first.z) + 1f);

		// A touch on the ground reaches the touch clicker as NGUI delivers clicks on world colliders.
		UIButtonMessage message = GetComponent<UIButtonMessage>();
		message.functionName = "GroundClicked";
		if (ControllerHelper.touchClicker != null)
		{
			message.target = ControllerHelper.touchClicker.gameObject;
		}

		ChangeTerrain(terrain);
	}

	public void ChangeTerrain(Base.TerrainType terrain)
	{
		if (terrainLook != null && currentTerrain == terrain)
		{
			return;
		}

		currentTerrain = terrain;
		if (terrainLook != null)
		{
			Destroy(terrainLook.gameObject);
		}

		GameObject look = new GameObject("Ground_" + terrain);
		look.transform.parent = transform;
		look.transform.localPosition = Vector3.zero;
		look.layer = gameObject.layer;
		look.AddComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Ground/" + terrain));
		terrainLook = look.transform;
	}

}
