using System;
using UnityEngine;

/// <summary>
/// The camera rig: it sits on the main camera's parent, its position is the point on the ground
/// the camera looks at, and the camera hangs at an isometric angle and a zoom distance from it.
/// Dragging pans the rig while camera input is on; scene changes zoom in and out automatically.
/// </summary>
public class IsometricCameraJalvovik : MonoBehaviour
{
	public float zoomDistance = 60f;
	public float zoomedOutDistance = 120f;
	public float autoZoomTime = 1f;
	public float panSpeed = 0.1f;

	private static readonly Vector3 viewAngles = new Vector3(35f, 45f, 0f);

	private Transform cameraTransform;
	private float currentDistance;
	private bool isInputEnabled = true;
	private Vector3 lastDragScreenPos;
	private bool isDragging;

	// Automatic zoom: distance from-to over autoZoomTime, after a delay.
	private float zoomFrom, zoomTo, zoomTimer = -1f, zoomDelay;

	// Automatic move: position from-to over moveTime.
	private Vector3 moveFrom, moveTo;
	private float moveTimer = -1f, moveTime;

	void Awake()
	{
		currentDistance = zoomDistance;
		Camera cam = GetComponentInChildren<Camera>();
		if (cam != null)
		{
			cameraTransform = cam.transform;
		}
		PlaceCamera();
	}

	void Update()
	{
		if (zoomTimer >= 0f)
		{
			if (zoomDelay > 0f)
			{
				zoomDelay -= Time.deltaTime;
			}
			else
			{
				zoomTimer += Time.deltaTime;
				currentDistance = Mathf.Lerp(zoomFrom, zoomTo, zoomTimer / autoZoomTime);
				if (zoomTimer >= autoZoomTime)
				{
					zoomTimer = -1f;
				}
			}
		}

		if (moveTimer >= 0f)
		{
			moveTimer += Time.deltaTime;
			transform.position = Vector3.Lerp(moveFrom, moveTo, moveTime > 0f ? moveTimer / moveTime : 1f);
			if (moveTimer >= moveTime)
			{
				moveTimer = -1f;
			}
		}
		else if (isInputEnabled)
		{
			DoDragPanning();
		}

		PlaceCamera();
	}

	private void DoDragPanning()
	{
		if (!Input.GetMouseButton(0))
		{
			isDragging = false;
			return;
		}

		if (isDragging)
		{
			Vector3 delta = Input.mousePosition - lastDragScreenPos;
			// Screen right and up move the ground point against the drag, along the rig's yaw.
			Vector3 right = Quaternion.Euler(0f, viewAngles.y, 0f) * Vector3.right;
			Vector3 forward = Quaternion.Euler(0f, viewAngles.y, 0f) * Vector3.forward;
			transform.position -= (right * delta.x + forward * delta.y) * panSpeed * currentDistance / zoomDistance;
		}

		isDragging = true;
		lastDragScreenPos = Input.mousePosition;
	}

	private void PlaceCamera()
	{
		if (cameraTransform == null)
		{
			return;
		}

		Quaternion look = Quaternion.Euler(viewAngles);
		cameraTransform.localRotation = look;
		cameraTransform.localPosition = look * new Vector3(0f, 0f, -currentDistance);
	}

	public void StartAutoZoomingIn(float delay)
	{
		StartZoom(zoomedOutDistance, zoomDistance, delay);
	}

	public void StartAutoZoomingOut(float delay)
	{
		StartZoom(currentDistance, zoomedOutDistance, delay);
	}

	private void StartZoom(float from, float to, float delay)
	{
		zoomFrom = from;
		zoomTo = to;
		zoomDelay = delay;
		zoomTimer = 0f;
		currentDistance = from;
	}

	public void ForceCentralizeToBuilding(int buildingId, float time, bool animate)
	{
		if (ControllerHelper.buildingController == null)
		{
			return;
		}

		GameObject building = ControllerHelper.buildingController.GetBuildingGameObject(buildingId);
		if (building != null)
		{
			ForceCentralizeToPosition(building.transform.position, time, animate);
		}
	}

	/// <summary>
	/// Moves the look-at point onto the ground under position, at once or over time seconds.
	/// </summary>
	public void ForceCentralizeToPosition(Vector3 position, float time, bool animate)
	{
		Vector3 target = new Vector3(position.x, 0f, position.z);
		if (!animate || time <= 0f)
		{
			moveTimer = -1f;
			transform.position = target;
			PlaceCamera();
			return;
		}

		moveFrom = transform.position;
		moveTo = target;
		moveTime = time;
		moveTimer = 0f;
	}

	/// <summary>
	/// Stops panning while something else owns the touch (a dragged card); stopDrag also drops a
	/// drag in progress so that it does not jump when input comes back.
	/// </summary>
	public void DisableCameraInput(bool stopDrag, Vector3 touchPosition)
	{
		isInputEnabled = false;
		if (stopDrag)
		{
			isDragging = false;
		}
		lastDragScreenPos = touchPosition;
	}

	public void EnableCameraInput()
	{
		isInputEnabled = true;
		isDragging = false;
	}

}
