/*
 * Caches scene components as static fields, so other code can reach them without searching the
 * scene. Init finds each component through the tag on its GameObject and must run after those
 * objects exist. Each lookup stands alone: if a tag finds no object, that field keeps whatever it
 * held, which is null on the first run or a reference from an earlier call.
 * RecheckAfterGuiPrefabInit and FindCivilianController repeat some lookups later, while
 * GetEditorController searches anew each time it is called.
 */
using UnityEngine;

public static class ControllerHelper
{
	public static TouchClicker touchClicker;
	public static PeopleController peopleController;
	public static BuildingController buildingController;
	public static CivilianController civilianController;
	public static ProjectileController projectileController;
	public static SoundManager soundManager;
	public static InGameGUIController inGameGUIController;
	public static TutorialGUI tutorialGUI;
	public static BattleSubMenu battleSubMenu;
	public static ParticleManager particleManager;
	public static ResourceGUI resourceGUI;
	public static GenerateGround generateGround;
	public static Replay replay;
	public static AtlasHandler atlasHandler;
	
	public static Camera mainCamera;
	public static IsometricCameraJalvovik isometricCameraJalvovik;
	
	#region GUI controller cache related
	/// <summary>
	/// FindGameObjectWithTag returns only an active object and throws if the tag isn't defined in
	/// the project. GetComponent yields null when the found object lacks the component.
	/// </summary>
	public static void Init()
	{
		GameObject touchClickerGameObject = GameObject.FindGameObjectWithTag("TouchClicker");
		if (touchClickerGameObject != null)
		{
			touchClicker = touchClickerGameObject.GetComponent<TouchClicker>();
		}
		
		GameObject peopleControllerGameObject = GameObject.FindGameObjectWithTag("PeopleController");
		if (peopleControllerGameObject != null)
		{
			peopleController = peopleControllerGameObject.GetComponent<PeopleController>();
		}
		
		GameObject buildingControllerGameObject = GameObject.FindGameObjectWithTag("BuildingController");
		if (buildingControllerGameObject != null)
		{
			buildingController = buildingControllerGameObject.GetComponent<BuildingController>();
		}
		
		GameObject projectileControllerGameObject = GameObject.FindGameObjectWithTag("ProjectileController");
		if (projectileControllerGameObject != null)
		{
			projectileController = projectileControllerGameObject.GetComponent<ProjectileController>();
		}
		
		GameObject soundManagerGameObject = GameObject.FindGameObjectWithTag("SoundManager");
		if (soundManagerGameObject != null)
		{
			soundManager = soundManagerGameObject.GetComponent<SoundManager>();
		}
		
		GameObject guiControllerGameObject = GameObject.FindGameObjectWithTag("GUIController");
		if (guiControllerGameObject != null)
		{
			inGameGUIController = guiControllerGameObject.GetComponent<InGameGUIController>();
			// The main GUI controller, battle submenu and tutorial GUI are all read from the one
			// object tagged GUIController.
			battleSubMenu = guiControllerGameObject.GetComponent<BattleSubMenu>();
			tutorialGUI = guiControllerGameObject.GetComponent<TutorialGUI>();
		}
		
		GameObject particleManagerGameObject = GameObject.FindGameObjectWithTag("ParticleManager");
		if (particleManagerGameObject != null)
		{
			particleManager = particleManagerGameObject.GetComponent<ParticleManager>();
		}
		
		GameObject resourceGUIGameObject = GameObject.FindGameObjectWithTag("ResourceGUI");
		if (resourceGUIGameObject != null)
		{
			resourceGUI = resourceGUIGameObject.GetComponent<ResourceGUI>();
		}
		
		GameObject groundGameObject = GameObject.FindGameObjectWithTag("WorldGround");
		if (groundGameObject != null)
		{
			generateGround = groundGameObject.GetComponent<GenerateGround>();
		}
		
		GameObject replayGameObject = GameObject.FindGameObjectWithTag("Replay");
		if (replayGameObject != null)
		{
			replay = replayGameObject.GetComponent<Replay>();
		}
		
		GameObject atlasHandlerGO = GameObject.FindGameObjectWithTag("AtlasHandler");
		if (atlasHandlerGO != null)
		{
			atlasHandler = atlasHandlerGO.GetComponent<AtlasHandler>();
		}
		
		// Camera.main is the enabled camera tagged MainCamera. The isometric camera component is
		// read from that camera's parent, so it stays unset when the camera has no parent.
		if (Camera.main != null)
		{		
			mainCamera = Camera.main;
			
			if (mainCamera != null && mainCamera.transform.parent != null)
			{
				isometricCameraJalvovik = mainCamera.transform.parent.GetComponent<IsometricCameraJalvovik>();
			}
		}
	}
	
	/// <summary>
	/// Init doesn't cover this field; civilianController stays null until this method finds the
	/// tag.
	/// </summary>
	public static void FindCivilianController()
	{
		GameObject civilianControllerGameObject = GameObject.FindGameObjectWithTag("CivilianController");
		if (civilianControllerGameObject != null)
		{
			civilianController = civilianControllerGameObject.GetComponent<CivilianController>();
		}
	}
	
	/// <summary>
	/// Repeats only the GUIController and AtlasHandler lookups from Init and leaves every other
	/// cached field as it is.
	/// </summary>
	public static void RecheckAfterGuiPrefabInit(){
		GameObject guiControllerGameObject = GameObject.FindGameObjectWithTag("GUIController");
		if (guiControllerGameObject != null)
		{
			inGameGUIController = guiControllerGameObject.GetComponent<InGameGUIController>();
			battleSubMenu = guiControllerGameObject.GetComponent<BattleSubMenu>();
			tutorialGUI = guiControllerGameObject.GetComponent<TutorialGUI>();
		}
		
		GameObject atlasHandlerGO = GameObject.FindGameObjectWithTag("AtlasHandler");
		if (atlasHandlerGO != null)
		{
			atlasHandler = atlasHandlerGO.GetComponent<AtlasHandler>();
		}
	}
	
	/// <summary>
	/// The result isn't cached. GetComponentInChildren checks the tagged object itself and then its
	/// children.
	/// </summary>
	public static EditorController GetEditorController()
	{
		GameObject ec = GameObject.FindGameObjectWithTag("MapEditor");
		if (ec != null)
		{
			return ec.GetComponentInChildren<EditorController>();
		}
		else
		{
			return null;
		}
	}
	#endregion

	
}
