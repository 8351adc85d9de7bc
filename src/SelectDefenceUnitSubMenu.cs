/*
 * Fills and handles a submenu in which the player picks which unit type a Reserve building holds.
 * DoSelectDefenceUnitAction sets the header texts and builds or reuses one selection child for
 * each entry of selectableUnitTypes, cloning a hidden template. It fills each child through
 * SetUnitTypeRelatedInfoToSelection, which also records the child's arrow and background in two
 * parallel lists. SelectionButtonClicked maps the clicked child back to its index by parsing its
 * name, checks the reserve count for that type, stores the choice on the building and toggles the
 * recorded objects. DoSelectDefenceUnitAction must rebuild those lists before selection clicks
 * rely on them.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectDefenceUnitSubMenu : SubMenuBase {
    public UILabel buildingTopic;

    public GameObject clonableUnitSelectionObject;

    /// <summary>
    /// Needs at least as many entries as selectableUnitTypes; entry i places the child named
    /// UnitSelection i+1 when it is first cloned.
    /// </summary>
    public Transform[] unitSelectionPositions;

    /// <summary>
    /// Cast to Reserve throughout, so it must hold a Reserve.
    /// </summary>
    public BuildingBase selectedBuildingBase;

    public UILabel selectUnitLabel;
    
    /// <summary>
    /// Both click handlers pass this same timestamp to GUIHelper.IsGoodClickTimeFor.
    /// </summary>
    private float selectDefenceUnitSubMenuLastClickTime;
    
    /// <summary>
    /// Parallel lists filled in selection order, so index i refers to the child for
    /// selectableUnitTypes[i]. unSelectedBGs holds each child's Amount_BG object.
    /// </summary>
    public List<GameObject> unSelectedBGs = new List<GameObject>();
    public List<GameObject> selectedArrows = new List<GameObject>();

    /// <summary>
    /// This order fixes how child names map to types: UnitSelection 1 is Rifleman, 2 is Grenadier
    /// and 3 is MissileTrooper.
    /// </summary>
    private readonly UnitBase.UnitType[] selectableUnitTypes = new UnitBase.UnitType[] {
        UnitBase.UnitType.Rifleman, UnitBase.UnitType.Grenadier, UnitBase.UnitType.MissileTrooper
    };

    public void DoSelectDefenceUnitAction(BuildingBase buildingToShow) {
        selectedBuildingBase = buildingToShow;

        GUIHelper.ChangeToAsianFontIfNeeded(buildingTopic, parentScript.asianFontLoader.LoadCorrectAsianFont());
        buildingTopic.text = LocalizationHelper.GetLocalizedBuildingType(buildingToShow.buildingType).ToUpper() + " " + TextManager.GetText("LEVEL") + " " + buildingToShow.level;

        GUIHelper.ChangeToAsianFontIfNeeded(buildingTopic.transform.parent.Find("Info_BG/Label").GetComponent<UILabel>(), parentScript.asianFontLoader.LoadCorrectAsianFont());
        buildingTopic.transform.parent.Find("Info_BG/Label").GetComponent<UILabel>().text = TextManager.GetText("SELECT_INFO");

        // The template is activated so that clones made from it start active; it is hidden again
        // after the loop.
        clonableUnitSelectionObject.SetActive(true);
        
        // Cleared because SetUnitTypeRelatedInfoToSelection appends to both lists on every call;
        // without this, each reopening would shift the indices.
        selectedArrows.Clear();
        unSelectedBGs.Clear();

        for(int i = 0; i < selectableUnitTypes.Length; ++i) {
            // Children are found by name, so reopening the menu reuses the clones from an earlier
            // call instead of adding more.
            Transform unitSelection = clonableUnitSelectionObject.transform.parent.Find("UnitSelection " + (i + 1));
            GameObject selection = null;

            if(unitSelection == null) {
                selection = NGUITools.AddChild(clonableUnitSelectionObject.transform.parent.gameObject, clonableUnitSelectionObject);
                selection.name = "UnitSelection " + (i + 1);

                selection.transform.localPosition = unitSelectionPositions[i].localPosition;
            }
            else {
                selection = unitSelection.gameObject;
            }

            // Each child is refreshed on every call, because the available count depends on the
            // building level.
            SetUnitTypeRelatedInfoToSelection(selection.transform, selectableUnitTypes[i], GVar.Instance.GetAmountOfUnitsOfTypeInReserveBuilding(selectableUnitTypes[i], 
                buildingToShow.level));
        }

        clonableUnitSelectionObject.SetActive(false);

        GUIHelper.ChangeToAsianFontIfNeeded(selectUnitLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
        // Shows the type currently stored on the reserve, colored with selectDefenceUnitColor.
        selectUnitLabel.text = TextManager.GetText("RESERVE_SELECTED_UNIT_COLON") + " " + ColorHelper.ColorToNguiHex(ColorHelper.selectDefenceUnitColor) + 
            LocalizationHelper.GetLocalizedUnitType(((Reserve)selectedBuildingBase).unitType).ToUpper();
        // Opening the menu removes this building's id from the user's one-time bubble list if it
        // is there.
        if (GVar.Instance.user.DoesOneTimeBubbleListContain( buildingToShow.id ) ) {
            GVar.Instance.user.RemoveIdFromOneTimeBubbleList( buildingToShow.id );
        }
    }

    public void SelectDefenceUnitCloseButtonClicked() {
        if(!GUIHelper.IsGoodClickTimeFor(ref selectDefenceUnitSubMenuLastClickTime)) return;
        
        // Returns the GUI to its basic state and shows the context menu and building text again.
        parentScript.ChangeStateTo(InGameGUIController.InGameGUIState.Basic);

        parentScript.ShowContextMenu(true);
        parentScript.ShowBuildingText(true);
    }

    public void SelectionButtonClicked(GameObject caller) {
        if(!GUIHelper.IsGoodClickTimeFor(ref selectDefenceUnitSubMenuLastClickTime)) return;
        
        // The button's parent is the selection child, whose name carries the index.
        string nameToParse = caller.transform.parent.name;

        if(nameToParse.Contains("UnitSelection")) {
            string[] parsed = nameToParse.Split(' ');
            // The name must be UnitSelection, a space and a number, or int.Parse throws. For
            // example, UnitSelection 3 gives index 2, which is MissileTrooper.
            int index = int.Parse(parsed[1]) - 1;

            // Clamped so that a number outside 1 to 3 picks the first or last type instead of
            // indexing past the array.
            index = Mathf.Clamp(index, 0, selectableUnitTypes.Length - 1);

            UnitBase.UnitType selected = selectableUnitTypes[index];

            // Greyed buttons still receive clicks, so the count is checked here. With none
            // available, a notice shows the unlock level and nothing changes.
            if(GVar.Instance.GetAmountOfUnitsOfTypeInReserveBuilding(selected, selectedBuildingBase.level) < 1) {
                parentScript.ShowRedNotificationText(string.Format(TextManager.GetText("RESERVE_REQUIREMENT"), GVar.Instance.GetReserveUnitUnlockLevel(selected)), "SelectDefence");
                return;
            }

            ((Reserve)selectedBuildingBase).SetUnitType(selected);

            if(ControllerHelper.buildingController != null) {
                // Lets the building controller update the building's troop when a controller
                // exists.
                ControllerHelper.buildingController.SetTroopToBuilding(selectedBuildingBase.id);
            }

            GUIHelper.ChangeToAsianFontIfNeeded(selectUnitLabel, parentScript.asianFontLoader.LoadCorrectAsianFont());
            selectUnitLabel.text = TextManager.GetText("RESERVE_SELECTED_UNIT_COLON") + " " + ColorHelper.ColorToNguiHex(ColorHelper.selectDefenceUnitColor) + 
                LocalizationHelper.GetLocalizedUnitType(((Reserve)selectedBuildingBase).unitType).ToUpper();

            // Only the chosen child shows its arrow, with its amount background hidden; every
            // other child shows its background.
            for(int i = 0; i < selectedArrows.Count; ++i) {
                if(i == index) { 
                    selectedArrows[i].SetActive(true);
                    unSelectedBGs[i].SetActive(false);
                }
                else {
                    selectedArrows[i].SetActive(false);
                    unSelectedBGs[i].SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// amount is the reserve count for ut at the building's level; below 1 the entry is drawn as
    /// unavailable.
    /// </summary>
    void SetUnitTypeRelatedInfoToSelection(Transform selection, UnitBase.UnitType ut, byte amount) {
        selection.Find("UnitIcon").GetComponent<UISprite>().spriteName = SpriteNameHelper.GetSmallIconNameWithUnitType(ut);

        if(amount < 1) {
            // Swaps to a grey-scaled atlas only if the name lacks the _grey suffix, so repeated
            // calls do not grey an atlas twice.
            if(!selection.Find("UnitIcon").GetComponent<UISprite>().atlas.name.EndsWith("_grey")) {
                selection.Find("UnitIcon").GetComponent<UISprite>().atlas = ControllerHelper.atlasHandler.GetGreyScaledAtlasWithNormal(selection.Find("UnitIcon").GetComponent<UISprite>().atlas);
            }
            selection.Find("ArrowClipper/Amount").GetComponent<UILabel>().text = string.Empty;
            selection.Find("ArrowClipper/Amount_BG").GetComponent<UISprite>().alpha = 0f;

            // The button is only tinted with its disabled color; it stays clickable.
            selection.Find("Button").GetComponent<UIButton>().defaultColor = selection.Find("Button").GetComponent<UIButton>().disabledColor;
            selection.Find("Button/Background").GetComponent<UISprite>().color = selection.Find("Button").GetComponent<UIButton>().disabledColor;
        }
        else {
            if(selection.Find("UnitIcon").GetComponent<UISprite>().atlas.name.EndsWith("_grey")) {
                // Restores the normal atlas by copying the atlas of the template's icon.
                selection.Find("UnitIcon").GetComponent<UISprite>().atlas = clonableUnitSelectionObject.transform.Find("UnitIcon").GetComponent<UISprite>().atlas;
            }
            selection.Find("ArrowClipper/Amount").GetComponent<UILabel>().text = amount.ToString();
            selection.Find("ArrowClipper/Amount_BG").GetComponent<UISprite>().alpha = 1f;

            selection.Find("Button").GetComponent<UIButton>().defaultColor = Color.white;
            selection.Find("Button/Background").GetComponent<UISprite>().color = Color.white;
        }

        // Appended in call order, which keeps these lists aligned with selectableUnitTypes when
        // called from the loop after Clear.
        selectedArrows.Add(selection.Find("ArrowClipper/SelectedArrow").gameObject);
		unSelectedBGs.Add(selection.Find("ArrowClipper/Amount_BG").gameObject);
		
        // The entry for the reserve's current unit type starts marked as selected.
        if(((Reserve)selectedBuildingBase).unitType == ut) {
            selection.Find("ArrowClipper/SelectedArrow").gameObject.SetActive(true);
            selection.Find("ArrowClipper/Amount_BG").gameObject.SetActive(false);
        }
        else {
            selection.Find("ArrowClipper/SelectedArrow").gameObject.SetActive(false);
            selection.Find("ArrowClipper/Amount_BG").gameObject.SetActive(true);
        }


    }
}
