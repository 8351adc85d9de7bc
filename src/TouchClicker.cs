using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's touches on the world (tag "TouchClicker"). At home a touch selects a building or an
/// obstacle (the selected building can then be moved), and a bought building is placed on the map.
/// In a battle a touch deploys the selected unit slot, or orders deployed units there; holding the
/// touch over units selects several slots. Touches come as NGUI delivers them on world objects
/// (BuildingObjectClicked, DestroyableObjectClicked, GroundClicked) or as a map cell
/// (TouchMapCell "x,y"); MoveSelectedBuildingTo "x,y" drags the selected building.
/// </summary>
public class TouchClicker : MonoBehaviour
{
	public enum SelectMode
	{
		UnitGroupMultiPlanning,
		BuildingPlace,
		BuildingMove
	}

	public enum SelectedType
	{
		Nothing,
		Ground,
		Building,
		Destroyable
	}

	// A touch held this long over the battle starts drawing a multi-selection.
	private const float multiSelectHoldTime = 0.4f;
	// Units this close to the drawn line on screen (pixels) are taken in.
	private const float multiSelectPixelDistance = 60f;

	private SelectMode currentSelectMode = SelectMode.UnitGroupMultiPlanning;
	private SelectedType lastHitType = SelectedType.Nothing;
	private BuildingBase lastClickedBuilding;
	private DestroyableBase lastClickedDestroyable;
	private BuildingType lastClickedBuildingType = BuildingType.NONE;
	private GameObject potentialBuilding;

	// The selected building and where it stood before it was moved.
	private int selectedBuildingId = -1;
	private Vector2i selectedBuildingStartPos;
	private Vector2i selectedBuildingPos;
	private bool isSelectedBuildingInGreen = true;

	// The bought building being placed.
	private BuildingType newBuildingType = BuildingType.NONE;
	private int newBuildingSize;
	private Vector2i newBuildingPos;

	// Battle: the unit types of the slots at the start (index = slot - 1), the selected slots.
	private readonly List<UnitBase.UnitType> unitTypesAtBattleStart = new List<UnitBase.UnitType>();
	private int currentUnitSlotNumber = -1;
	private int[] currentUnitSlotNumbers = new int[0];
	private bool isUnitSlotSelectedByDoubleClick;
	private bool isUnitSlotSelectedByMultiSelecting;
	private bool doNotStartMultiSelecting;
	private bool isMultiSelecting;
	private float pressTime = -1f;
	private readonly List<int> multiSelectedSlots = new List<int>();

	void Update()
	{
		UpdateMultiSelecting();
	}

	#region touches
	/// <summary>A touch on a building's object.</summary>
	public void BuildingObjectClicked(GameObject buildingObject)
	{
		if (ControllerHelper.buildingController.GetBuildingOfObject(buildingObject) != null)
		{
			TouchAt(buildingObject.transform.position);
		}
	}

	/// <summary>A touch on an obstacle's object.</summary>
	public void DestroyableObjectClicked(GameObject destroyableObject)
	{
		TouchAt(destroyableObject.transform.position);
	}

	/// <summary>A touch on the ground, where the touch's screen point falls on it.</summary>
	public void GroundClicked(GameObject ground)
	{
		Vector3 point;
		if (GetGroundPoint(Input.mousePosition, out point))
		{
			TouchAt(point);
		}
	}

	/// <summary>A touch on the map cell "x,y".</summary>
	public void TouchMapCell(string cell)
	{
		Vector2i pos;
		if (ParseCell(cell, out pos))
		{
			TouchAt(Positioner.GetWorldCoordinateFromMapPosition(pos));
		}
	}

	/// <summary>
	/// What a touch at a world point does in the current base and mode.
	/// </summary>
	public void TouchAt(Vector3 worldPoint)
	{
		switch (GVar.Instance.playerMap.GetCurrentMapMode())
		{
		case PlayerMap.MapMode.EnemyHq:
			TouchBattle(worldPoint);
			break;
		case PlayerMap.MapMode.Home:
			TouchHome(Positioner.GetMapPositionFromWorldCoordinate(worldPoint));
			break;
		}
	}

	private void TouchHome(Vector2i cell)
	{
		if (currentSelectMode == SelectMode.BuildingPlace)
		{
			MoveNewBuilding(new Vector2i(cell.x - newBuildingSize / 2, cell.y - newBuildingSize / 2));
			return;
		}

		HqMap map = GVar.Instance.playerMap.GetCurrentMap();
		int id = map.GetIdAt(cell);
		Base.Core.Base shownBase = ControllerHelper.buildingController.GetShownBase();
		BuildingBase building = shownBase != null && id > 0 ? shownBase.GetBuildingWithId(id) : null;
		DestroyableBase destroyable = shownBase != null && id > 0 ? shownBase.GetDestroyableWithId(id) : null;

		if (building != null && building.id == selectedBuildingId)
		{
			return;
		}

		ResetBuildingPositionIfBuildingIsSelected();
		if (building != null)
		{
			SelectBuilding(building);
		}
		else if (destroyable != null)
		{
			UnSelect();
			lastClickedDestroyable = destroyable;
			lastHitType = SelectedType.Destroyable;
			ShowContextMenu();
		}
		else
		{
			UnSelect();
			lastHitType = SelectedType.Ground;
		}
	}

	private void SelectBuilding(BuildingBase building)
	{
		UnSelect();
		lastClickedBuilding = building;
		lastClickedBuildingType = building.buildingType;
		lastHitType = SelectedType.Building;
		potentialBuilding = ControllerHelper.buildingController.GetBuildingGameObject(building.id);

		// Only the player's own base can be rearranged.
		if (GVar.Instance.GetCurrentBase() == ControllerHelper.buildingController.GetShownBase())
		{
			currentSelectMode = SelectMode.BuildingMove;
			selectedBuildingId = building.id;
			selectedBuildingStartPos = building.GetPosition();
			selectedBuildingPos = selectedBuildingStartPos;
			isSelectedBuildingInGreen = true;
		}

		float range = GVar.Instance.GetBuildingShootingDistance(building.buildingType);
		SelectedBuilding ring = GetSelectionRing();
		if (ring != null && range > 0f && potentialBuilding != null)
		{
			ring.StartSelectedBuildingTween(range, potentialBuilding.transform.Find("MovingPlane"));
		}
		ShowContextMenu();
	}

	/// <summary>
	/// Drags the selected building to the cell "x,y" (its bottom-left); where it fits it stays,
	/// elsewhere it shows red until moved again or put back.
	/// </summary>
	public void MoveSelectedBuildingTo(string cell)
	{
		Vector2i pos;
		if (currentSelectMode != SelectMode.BuildingMove || !ParseCell(cell, out pos))
		{
			return;
		}

		BuildingBase building = lastClickedBuilding;
		int size = GVar.Instance.GetBuildingSize(building.buildingType);
		HqMap map = GVar.Instance.playerMap.GetCurrentMap();
		selectedBuildingPos = pos;
		isSelectedBuildingInGreen = map.IsAreaFree(pos, size, building.id);
		ControllerHelper.buildingController.MoveBuildingObject(building.id, pos);
		if (isSelectedBuildingInGreen)
		{
			map.PlaceBuilding(building.id, pos, size);
			GVar.Instance.playerBase.SetBuildingPos(building.id, pos);
			selectedBuildingStartPos = pos;
		}
	}

	public bool IsSelectedBuildingInGreen()
	{
		return isSelectedBuildingInGreen;
	}

	/// <summary>
	/// Ends a move or placement that was not finished: a moved building goes back to where it
	/// stood, a building being placed is given up.
	/// </summary>
	public void ResetBuildingPositionIfBuildingIsSelected()
	{
		if (currentSelectMode == SelectMode.BuildingPlace)
		{
			CancelNewBuilding();
			return;
		}

		if (currentSelectMode == SelectMode.BuildingMove && lastClickedBuilding != null && !isSelectedBuildingInGreen)
		{
			ControllerHelper.buildingController.MoveBuildingObject(lastClickedBuilding.id, selectedBuildingStartPos);
			selectedBuildingPos = selectedBuildingStartPos;
			isSelectedBuildingInGreen = true;
		}
	}

	public void UnSelect()
	{
		ResetBuildingPositionIfBuildingIsSelected();
		currentSelectMode = SelectMode.UnitGroupMultiPlanning;
		selectedBuildingId = -1;
		potentialBuilding = null;
		lastHitType = SelectedType.Nothing;
		SetLastToNull();
		StopTween();
		if (ControllerHelper.inGameGUIController != null)
		{
			ControllerHelper.inGameGUIController.HideContextMenu(true);
		}
	}

	private void ShowContextMenu()
	{
		if (ControllerHelper.inGameGUIController != null)
		{
			ControllerHelper.inGameGUIController.ShowContextMenu(true);
		}
	}

	/// <summary>Stops the selected building's ring.</summary>
	public void StopTween()
	{
		SelectedBuilding ring = GetSelectionRing();
		if (ring != null)
		{
			ring.StopSelectedBuildingTween();
		}
	}

	private static SelectedBuilding GetSelectionRing()
	{
		GameObject ring = GameObject.FindGameObjectWithTag("SelectedBuilding");
		return ring != null ? ring.GetComponent<SelectedBuilding>() : null;
	}

	private static bool GetGroundPoint(Vector3 screenPoint, out Vector3 point)
	{
		point = Vector3.zero;
		Camera cam = ControllerHelper.mainCamera != null ? ControllerHelper.mainCamera : Camera.main;
		RaycastHit hit;
		if (cam == null || !Physics.Raycast(cam.ScreenPointToRay(screenPoint), out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("Ground")))
		{
			return false;
		}
		point = hit.point;
		return true;
	}

	private static bool ParseCell(string cell, out Vector2i pos)
	{
		pos = new Vector2i(-1, -1);
		string[] parts = cell.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
		int x, y;
		if (parts.Length != 2 || !int.TryParse(parts[0], out x) || !int.TryParse(parts[1], out y))
		{
			return false;
		}
		pos = new Vector2i(x, y);
		return true;
	}

	/// <summary>A slot and a map cell: "slot x,y".</summary>
	private static bool ParseSlotAndCell(string slotAndCell, out int slot, out Vector2i pos)
	{
		string[] parts = slotAndCell.Trim().Split(new char[] { ' ' }, 2);
		pos = new Vector2i(-1, -1);
		slot = 0;
		return parts.Length == 2 && int.TryParse(parts[0], out slot) && ParseCell(parts[1], out pos);
	}
	#endregion

	#region last clicked
	public int GetSelectedBuildingId()
	{
		return selectedBuildingId;
	}

	public SelectMode GetCurrentSelectMode()
	{
		return currentSelectMode;
	}

	public SelectedType GetLastHitType()
	{
		return lastHitType;
	}

	public GameObject GetPotentialBuilding()
	{
		return potentialBuilding;
	}

	public BuildingBase GetLastClickedBuilding()
	{
		return lastClickedBuilding;
	}

	public void SetLastClickedBuilding(BuildingBase building)
	{
		lastClickedBuilding = building;
		lastClickedBuildingType = building != null ? building.buildingType : BuildingType.NONE;
	}

	public BuildingType GetLastClickedBuildingType()
	{
		return lastClickedBuildingType;
	}

	public DestroyableBase GetLastClickedDestroyable()
	{
		return lastClickedDestroyable;
	}

	public void SetLastToNull()
	{
		lastClickedBuilding = null;
		lastClickedDestroyable = null;
		if (currentSelectMode != SelectMode.BuildingPlace)
		{
			lastClickedBuildingType = BuildingType.NONE;
		}
	}

	public GameObject GetBuildingWithId(int id)
	{
		return ControllerHelper.buildingController.GetBuildingGameObject(id);
	}

	/// <summary>Where the GUI puts a building's timer and bubbles: over its object.</summary>
	public Transform GetBuildingGuiTargetWithId(int id)
	{
		GameObject go = ControllerHelper.buildingController.GetBuildingGameObject(id);
		return go != null ? go.transform : null;
	}

	public Transform GetDestroyableGuiTargetWithId(int id)
	{
		GameObject go = ControllerHelper.buildingController.GetDestroyableGameObject(id);
		return go != null ? go.transform : null;
	}
	#endregion

	#region placing a bought building
	/// <summary>
	/// Starts placing a building bought in the shop: it appears on the free place nearest the
	/// middle of the map and follows the touches until PlaceNewBuilding or CancelNewBuilding.
	/// </summary>
	public void SetupNewBuilding(GameObject prefab, int size, BuildingType buildingType)
	{
		ResetBuildingPositionIfBuildingIsSelected();
		UnSelect();

		newBuildingType = buildingType;
		newBuildingSize = size;
		potentialBuilding = prefab != null ? Instantiate(prefab) as GameObject : new GameObject();
		potentialBuilding.name = buildingType + "New";

		HqMap map = GVar.Instance.playerMap.GetCurrentMap();
		Vector2i pos;
		if (!map.FindFreePosition(size, out pos))
		{
			pos = new Vector2i((HqMap.worldSideSize - size) / 2, (HqMap.worldSideSize - size) / 2);
		}

		currentSelectMode = SelectMode.BuildingPlace;
		lastClickedBuildingType = buildingType;
		lastHitType = SelectedType.Building;
		MoveNewBuilding(pos);
	}

	private void MoveNewBuilding(Vector2i pos)
	{
		pos.x = Mathf.Clamp(pos.x, 0, HqMap.worldSideSize - newBuildingSize);
		pos.y = Mathf.Clamp(pos.y, 0, HqMap.worldSideSize - newBuildingSize);
		newBuildingPos = pos;
		isSelectedBuildingInGreen = GVar.Instance.playerMap.GetCurrentMap().IsAreaFree(pos, newBuildingSize, 0);
		potentialBuilding.transform.position = BuildingController.GetAreaCentre(pos, newBuildingSize);
	}

	/// <summary>
	/// Builds the building being placed where it stands: it must fit there, an engineer must be
	/// free for a building that takes time, and the price is paid. The building then stands in the
	/// player's base (Base.AddBuilding, which starts its construction) and on its map, with its
	/// world object, and its construction occupies a construction yard; it becomes the last
	/// clicked building.
	/// </summary>
	public ActionResult PlaceNewBuilding()
	{
		GVar gv = GVar.Instance;
		Base.Core.Base playerBase = gv.playerBase;
		if (currentSelectMode != SelectMode.BuildingPlace || !isSelectedBuildingInGreen
			|| !gv.playerMap.GetCurrentMap().IsAreaFree(newBuildingPos, newBuildingSize, 0))
		{
			return ActionResult.RequirementsNotMet;
		}
		if (gv.GetBuildingBuildTimeInSeconds(newBuildingType) > 0 && playerBase.GetFreeEngineers() < 1)
		{
			return ActionResult.NotEnoughEngineers;
		}
		GameResource cost = gv.GetBuildingBuildCost(newBuildingType);
		if (!gv.user.CanAfford(cost))
		{
			return EnumHelper.GetActionResultFromResourceType(cost.type);
		}

		gv.user.UseResource(cost);
		Statistics.sendSuc(Statistics.MainID_UseRes, Statistics.SubID_NewBuilding, newBuildingType + "|" + cost.type + "|" + cost.amount);
		TDGAItem.OnUse(cost.type + "-" + Statistics.SubID_NewBuilding, cost.amount);

		playerBase.AddBuilding(newBuildingType);
		playerBase.SetLatestBuildingPos(newBuildingPos);
		BuildingBase building = playerBase.GetLatestAddedBuilding();
		if (building.IsBuildingUnderWork())
		{
			ConstructionYard constructionYard = playerBase.GetFirstFreeConstructionYard();
			if (constructionYard != null)
			{
				playerBase.SetWorkingBuildingIdForConstructionYard(constructionYard.id, building.id);
			}
		}
		playerBase.RecalculateStorage();
		gv.playerMap.GetCurrentMap().PlaceBuilding(building.id, newBuildingPos, newBuildingSize);

		Destroy(potentialBuilding);
		potentialBuilding = ControllerHelper.buildingController.CreateBuildingObject(building);
		currentSelectMode = SelectMode.UnitGroupMultiPlanning;
		newBuildingType = BuildingType.NONE;
		SetLastClickedBuilding(building);
		lastHitType = SelectedType.Building;
		return ActionResult.Ok;
	}

	/// <summary>Gives up placing the bought building; nothing was paid.</summary>
	public void CancelNewBuilding()
	{
		if (currentSelectMode != SelectMode.BuildingPlace)
		{
			return;
		}
		Destroy(potentialBuilding);
		potentialBuilding = null;
		newBuildingType = BuildingType.NONE;
		currentSelectMode = SelectMode.UnitGroupMultiPlanning;
		lastClickedBuildingType = BuildingType.NONE;
		isSelectedBuildingInGreen = true;
	}
	#endregion

	#region battle
	/// <summary>
	/// A touch on the attacked base: a selected slot not yet deployed is deployed there, selected
	/// deployed units are sent there, and with nothing selected the next slot is deployed there.
	/// </summary>
	private void TouchBattle(Vector3 worldPoint)
	{
		if (GVar.Instance.battleController == null || (ControllerHelper.battleSubMenu != null && ControllerHelper.battleSubMenu.isBattleEndPopulated))
		{
			return;
		}

		if (!isUnitSlotSelectedByMultiSelecting && !isUnitSlotSelectedByDoubleClick && currentUnitSlotNumber > 0 && CanDeploySlot(currentUnitSlotNumber))
		{
			DeployUnitSlot(currentUnitSlotNumber, worldPoint);
			return;
		}

		if (isUnitSlotSelectedByMultiSelecting || isUnitSlotSelectedByDoubleClick || currentUnitSlotNumber > 0)
		{
			if (ControllerHelper.peopleController != null)
			{
				ControllerHelper.peopleController.SetSelectedTroopsFollowToPoint(worldPoint);
			}
			return;
		}

		int next = FindFirstUndeployedSlot();
		if (next > 0)
		{
			DeployUnitSlot(next, worldPoint);
		}
	}

	/// <summary>Deploys a slot on a map cell: "slot x,y".</summary>
	public void DeployUnitSlotAtCell(string slotAndCell)
	{
		int slot;
		Vector2i pos;
		if (ParseSlotAndCell(slotAndCell, out slot, out pos))
		{
			DeployUnitSlot(slot, Positioner.GetWorldCoordinateFromMapPosition(pos));
		}
	}

	/// <summary>
	/// Drops the battle card of a slot on a map cell, as a drag of the card ending there ("slot x,y"): the touch is
	/// lifted at the cell's screen point, and the card's drag handle (while the slot holds one) gets the press, the drag and the release.
	/// </summary>
	public void DropBattleCardAtCell(string slotAndCell)
	{
		int slot;
		Vector2i pos;
		if (ControllerHelper.battleSubMenu == null || !ParseSlotAndCell(slotAndCell, out slot, out pos))
		{
			return;
		}
		foreach (DragDropBattleCard card in ControllerHelper.battleSubMenu.slotsParent.GetComponentsInChildren<DragDropBattleCard>())
		{
			if (card.transform.parent.name == "CardSlot " + slot)
			{
				UnityEngine.Headless.Player.Touch(ControllerHelper.mainCamera.WorldToScreenPoint(Positioner.GetWorldCoordinateFromMapPosition(pos)));
				card.SendMessage("OnPress", true);
				card.SendMessage("OnDrag", Vector2.zero);
				card.SendMessage("OnPress", false);
			}
		}
	}

	/// <summary>The first slot (request slot last) with trained units that are not deployed yet.</summary>
	private int FindFirstUndeployedSlot()
	{
		Base.Core.Base playerBase = GVar.Instance.playerBase;
		int requestSlot = playerBase.GetRequestSlotNumber();
		for (int slot = 1; slot <= requestSlot; slot++)
		{
			if (CanDeploySlot(slot))
			{
				return slot;
			}
		}
		return -1;
	}

	private static bool CanDeploySlot(int slot)
	{
		Base.Core.Base playerBase = GVar.Instance.playerBase;
		if (slot == playerBase.GetRequestSlotNumber())
		{
			return !playerBase.IsRequestUnitSlotDeployed() && playerBase.UnitAmountInSlot(slot) > 0
				&& playerBase.requestUnitSlot.currentState == RequestUnitSlot.RequestState.RequestReceived;
		}
		return slot <= playerBase.GetMaxUnitSlots() && !playerBase.IsUnitSlotDeployed(slot) && playerBase.UnitAmountInSlot(slot) > 0
			&& playerBase.GetIsTrainingCompletedOfSlot(slot);
	}

	/// <summary>
	/// Deploys a slot's units at a world point of the attacked base, where no building stands
	/// (PeopleController starts the battle, marks the slot and brings the troops). False when it
	/// can't be.
	/// </summary>
	public bool DeployUnitSlot(int slot, Vector3 worldPoint)
	{
		GVar gv = GVar.Instance;
		if (ControllerHelper.peopleController == null || gv.playerMap.GetCurrentMapMode() != PlayerMap.MapMode.EnemyHq || !CanDeploySlot(slot)
			|| gv.playerMap.GetCurrentMap().GetIdAt(Positioner.GetMapPositionFromWorldCoordinate(worldPoint)) != 0)
		{
			return false;
		}
		return ControllerHelper.peopleController.DeployUnitSlot(slot, worldPoint);
	}

	public void NewUnitTypesAtBattleStart()
	{
		unitTypesAtBattleStart.Clear();
		currentUnitSlotNumber = -1;
		currentUnitSlotNumbers = new int[0];
		isUnitSlotSelectedByDoubleClick = false;
		isUnitSlotSelectedByMultiSelecting = false;
	}

	public void AddUnitTypeToUnitTypesAtBattleStart(UnitBase.UnitType unitType)
	{
		unitTypesAtBattleStart.Add(unitType);
	}

	/// <summary>The unit type the slot with this 0-based index had at the battle's start.</summary>
	public UnitBase.UnitType GetUnitTypeFromUnitTypesAtBattleStart(int index)
	{
		return index >= 0 && index < unitTypesAtBattleStart.Count ? unitTypesAtBattleStart[index] : UnitBase.UnitType.NONE;
	}

	/// <summary>The unit type the slot with this 1-based number had at the battle's start.</summary>
	public UnitBase.UnitType GetUnitTypeAtBattleStart(int slot)
	{
		return GetUnitTypeFromUnitTypesAtBattleStart(slot - 1);
	}

	public int GetCurrentUnitSlotNumber()
	{
		return currentUnitSlotNumber;
	}

	public void SetCurrentUnitSlotNumber(int slot)
	{
		currentUnitSlotNumber = slot;
	}

	public int[] GetCurrentUnitSlotNumbers()
	{
		return currentUnitSlotNumbers;
	}

	public void SetCurrentUnitSlotNumbers(int[] slots)
	{
		currentUnitSlotNumbers = slots ?? new int[0];
	}

	public void ResetCurrentUnitSlotNumbers()
	{
		currentUnitSlotNumbers = new int[0];
	}

	public bool IsUnitSlotSelectedByDoubleClick()
	{
		return isUnitSlotSelectedByDoubleClick;
	}

	public void SetIsUnitSlotSelectedByDoubleClick(bool selected)
	{
		isUnitSlotSelectedByDoubleClick = selected;
	}

	public bool IsUnitSelectedByMultiSelecting()
	{
		return isUnitSlotSelectedByMultiSelecting;
	}

	public void SetIsUnitSlotSelectedByMultiSelecting(bool selected)
	{
		isUnitSlotSelectedByMultiSelecting = selected;
	}

	/// <summary>A press on a unit slot or a battle card keeps the touch from multi-selecting.</summary>
	public void SetDoNotStartMultiSelecting(bool doNotStart)
	{
		doNotStartMultiSelecting = doNotStart;
		if (doNotStart)
		{
			isMultiSelecting = false;
			multiSelectedSlots.Clear();
		}
	}

	public bool IsMultiSelecting()
	{
		return isMultiSelecting;
	}

	/// <summary>
	/// A touch held over the battle draws a selection: the deployed units it passes near are
	/// collected, and on release their slots become the selection.
	/// </summary>
	private void UpdateMultiSelecting()
	{
		if (GVar.Instance.playerMap == null || GVar.Instance.playerMap.GetCurrentMapMode() != PlayerMap.MapMode.EnemyHq
			|| ControllerHelper.peopleController == null || ControllerHelper.mainCamera == null)
		{
			return;
		}

		if (!Input.GetMouseButton(0))
		{
			if (isMultiSelecting && multiSelectedSlots.Count > 0 && ControllerHelper.battleSubMenu != null)
			{
				ControllerHelper.battleSubMenu.MultiSelectUnitByTouch(multiSelectedSlots.ToArray(), true);
			}
			isMultiSelecting = false;
			multiSelectedSlots.Clear();
			pressTime = -1f;
			return;
		}

		if (pressTime < 0f)
		{
			pressTime = Time.time;
		}
		if (!isMultiSelecting && !doNotStartMultiSelecting && Time.time - pressTime >= multiSelectHoldTime)
		{
			isMultiSelecting = true;
		}
		if (!isMultiSelecting)
		{
			return;
		}

		foreach (PeopleController.UnitObject unit in ControllerHelper.peopleController.unitList)
		{
			GameObject go = unit.GetUnitGameObject();
			if (go == null || unit.GetUnitState() == PeopleController.UnitObject.UnitState.Dead)
			{
				continue;
			}
			Vector3 screen = ControllerHelper.mainCamera.WorldToScreenPoint(go.transform.position);
			int slot = GVar.Instance.playerBase.GetUnitSlotIdFromUnitId(unit.unitUnitBase.id);
			if (slot > 0 && !multiSelectedSlots.Contains(slot)
				&& Vector2.Distance(new Vector2(screen.x, screen.y), new Vector2(Input.mousePosition.x, Input.mousePosition.y)) <= multiSelectPixelDistance)
			{
				multiSelectedSlots.Add(slot);
			}
		}
	}
	#endregion
}
