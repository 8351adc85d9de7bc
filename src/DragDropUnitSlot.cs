using System;
using UnityEngine;

/// <summary>
/// The drag handle on a unit slot of the battle panel ("BattleSlot N/Button"). Dragging the slot
/// far enough from its own screen spot and letting go deploys its troops on the ground under the
/// pointer; after that the slot only selects its troops.
/// </summary>
public class DragDropUnitSlot : MonoBehaviour
{
	/// <summary>Set once the slot's troops are on the map.</summary>
	public bool isDeployed;

	private Camera guiCamera;
	private int slotNumber;

	void Start()
	{
		guiCamera = GameObject.FindGameObjectWithTag("SecondCamera").GetComponent<Camera>();

		// The parent is named "BattleSlot N".
		string[] splitParentName = transform.parent.name.Split(' ');
		if (splitParentName.Length > 1)
		{
			slotNumber = int.Parse(splitParentName[1]);
		}
	}

	void OnPress(bool isPressed)
	{
		if (!enabled || isDeployed || slotNumber == 0 || GVar.Instance.playerBase.IsUnitSlotDeployed(slotNumber))
		{
			return;
		}

		if (isPressed)
		{
			if (ControllerHelper.isometricCameraJalvovik != null)
			{
				ControllerHelper.isometricCameraJalvovik.DisableCameraInput(true, transform.position);
			}
			if (ControllerHelper.touchClicker != null)
			{
				ControllerHelper.touchClicker.SetDoNotStartMultiSelecting(true);
			}
			return;
		}

		if (ControllerHelper.isometricCameraJalvovik != null)
		{
			ControllerHelper.isometricCameraJalvovik.EnableCameraInput();
		}
		if (ControllerHelper.touchClicker != null)
		{
			ControllerHelper.touchClicker.SetDoNotStartMultiSelecting(false);
		}

		if (Vector3.Distance(guiCamera.WorldToScreenPoint(transform.position), (Vector3)Pointer.Position(0)) >= DragDropBattleCard.dropTriggerDistance)
		{
			Drop();
		}
	}

	private void Drop()
	{
		Ray ray = ControllerHelper.mainCamera.ScreenPointToRay((Vector3)Pointer.Position(0));
		RaycastHit hit;
		if (Physics.Raycast(ray.origin, ray.direction, out hit, 1000f, 1 << LayerMask.NameToLayer("Ground")))
		{
			isDeployed = ControllerHelper.touchClicker.DeployUnitSlot(slotNumber, hit.point);
		}
	}

	/// <summary>
	/// Scales an effect drawn in front of the camera (a card's drag preview) with the camera's
	/// zoom, so that it looks as large as the ground area it stands for: zoomed out, it shrinks.
	/// </summary>
	public static void SetParticleSizeRelatedToCameraZoom(Transform particleTransform)
	{
		IsometricCameraJalvovik cameraRig = ControllerHelper.isometricCameraJalvovik;
		if (cameraRig == null || ControllerHelper.mainCamera == null)
		{
			return;
		}

		float cameraDistance = ControllerHelper.mainCamera.transform.localPosition.magnitude;
		if (cameraDistance > 0f)
		{
			particleTransform.localScale = Vector3.one * (cameraRig.zoomDistance / cameraDistance);
		}
	}
}
