/*
 * Lets the player play a battle card by dragging its GUI slot onto the 3D ground. Start reads the
 * slot number from the parent's name and picks a drag particle prefab for the card type in that
 * slot. OnDrag shows that particle under the pointer once the pointer is far enough from the card.
 * OnPress on release either cancels or, when the battle panel accepts the card, calls Drop, which
 * goes through BattleCardUsed and ActivateCard to fire the effect, empty the slot and report it.
 * Drop then greys the slot out and deactivates this object. Camera input is blocked from the first
 * press until release.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DragDropBattleCard : MonoBehaviour
{
	/// <summary>
	/// Screen distance in pixels between the card's position seen by the GUI camera and the
	/// pointer: a pointer 30 pixels away does not count as a drop, one 50 or more away does.
	/// </summary>
	public static readonly float dropTriggerDistance = 50f;
	/// <summary>
	/// How far along the main camera's forward axis the drag particle sits in front of the
	/// pointer's screen point; ActivateCard uses the same offset for the effect particle position.
	/// </summary>
	public static float cardParticlePositionFactorFromCamera = 12f;
	public static float tweenTime = 0.7f;
	private Transform myTransform;
	private IsometricCameraJalvovik isometricCameraJalvovik;
	/// <summary>
	/// Makes DisableCameraInput run once per press; it is set back to false only when a release is
	/// cancelled.
	/// </summary>
	private bool pressStarted;
	private Camera guiCamera;
	/// <summary>
	/// Stays 0 when the parent name has no second word.
	/// </summary>
	private int slotNumber = 0;
	private BattleCardBase.CardType cardType;
	private GameObject cardParticleDragPrefab;
	/// <summary>
	/// Live instance of the prefab; it exists only while the pointer is past the drop distance, and
	/// is destroyed on cancel, on shrinking back or when the card fires.
	/// </summary>
	private GameObject cardParticleDrag;
	private Ray ray;
	private RaycastHit hit;
	/// <summary>
	/// Built in Start so raycasts hit only the Ground layer.
	/// </summary>
	private int layerMask;
	public static float disableDelay;
	/// <summary>
	/// When true, OnDrag parents a target area marker sized to the card's area radius to the drag
	/// particle.
	/// </summary>
	public static bool useDebug = false;
	
	void Awake () 
	{
		myTransform = transform;
	}
	
	// Use this for initialization
	void Start () 
	{
		// Needs an object tagged MainCamera whose parent holds IsometricCameraJalvovik, and an
		// object tagged SecondCamera, whose camera measures the drag distance.
		isometricCameraJalvovik = GameObject.FindGameObjectWithTag ("MainCamera").transform.parent.GetComponent<IsometricCameraJalvovik>();
		guiCamera = GameObject.FindGameObjectWithTag("SecondCamera").GetComponent<Camera>();
		
		// One bit per layer: if Ground were layer 8 the mask would be 1 << 8 = 256.
		layerMask = 1 << LayerMask.NameToLayer("Ground");
		
		// A parent named "X 3" splits into ["X", "3"], giving slot 3; int.Parse throws if the
		// second word is not a number.
		string[] splitParentName = transform.parent.name.Split(' ');
		if(splitParentName.Length > 1)
		{
			slotNumber = int.Parse(splitParentName[1]);
			cardType = GVar.Instance.playerBase.GetBattleCardTypeInSlot(slotNumber);
			// Card types without a case leave the prefab null, so dragging them shows no particle.
			switch(cardType)
			{
				case BattleCardBase.CardType.ArtilleryStrike:
				{
					cardParticleDragPrefab = Resources.Load(ParticleManager.battleCardArtilleryStrikeDrag) as GameObject;
					break;
				}
				case BattleCardBase.CardType.Assault:
				{
					cardParticleDragPrefab = Resources.Load(ParticleManager.battleCardAssaultDrag) as GameObject;
					break;
				}
				case BattleCardBase.CardType.Medic:
				{
					cardParticleDragPrefab = Resources.Load(ParticleManager.battleCardMedicDrag) as GameObject;
					break;
				}
				case BattleCardBase.CardType.EMP:
				{
					cardParticleDragPrefab = Resources.Load(ParticleManager.battleCardEMPDrag) as GameObject;
					break;
				}
				case BattleCardBase.CardType.Armour:
				{
					cardParticleDragPrefab = Resources.Load(ParticleManager.battleCardArmourDrag) as GameObject;
					break;
				}
				case BattleCardBase.CardType.Speed:
				{
					cardParticleDragPrefab = Resources.Load(ParticleManager.battleCardSpeedDrag) as GameObject;
					break;
				}
				case BattleCardBase.CardType.Nuke:
				{
					cardParticleDragPrefab = Resources.Load(ParticleManager.battleCardNukeAttackDrag) as GameObject;
					break;
				}
			}
		}
	}
	
	private void BattleCardUsed()
	{
		// Fires the effect at the pointer's current screen position, using the card type cached in
		// Start.
		ActivateCard((Vector3)Pointer.Position(0));
		
		// The type has to be read before the slot is emptied on the next line, since it is
		// reported below.
		var _type = GVar.Instance.playerBase.GetBattleCardTypeInSlot(slotNumber);
		GVar.Instance.playerBase.RemoveBattleCardFromSlot(slotNumber);
		
		//统计道具使用情况,_label主打PVE单机，_label是地图名(单机)或者玩家等级(联机?)
		string _label = string.Empty;
		// If the mission entry is null, the label stays empty.
		if (GVar.Instance.singlePlayerBattle) {
			var _mission = GVar.Instance.user.singlePlayerCampaigns [GVar.Instance.currentSinglePlayerCampaign].missions [GVar.Instance.currentSinglePlayerLevel];
			if (_mission != null) {
				_label = _mission.levelName;
			}
		} else {
			// Concatenation turns the rank into decimal text, e.g. rank 12 becomes "12".
			_label = string.Empty + GVar.Instance.user.battleRank;
		}
		Statistics.sendSuc (Statistics.MainID_UseItem, _label, _type.ToString ());
		// TalkingData gets a single entry keyed by the label, with the card type as its value.
		Dictionary<string, object> TDa = new Dictionary<string, object>();
		TDa.Add (_label, _type.ToString ());
		TalkingDataGA.OnEvent (Statistics.MainID_UseItem, TDa);

		if(GVar.Instance.loadFromNet)		{
			NetClient.SendCommand("UseBattleCard", slotNumber);
		}
		// The battle controller is told on every use, whether or not the server was told.
		GVar.Instance.battleController.BattleCardUsed(_type);
	}
	
	private void ActivateCard(Vector3 position)
	{
		// Removes the drag preview before anything else, even if the raycast then misses.
		if(cardParticleDrag != null)
		{
			Destroy(cardParticleDrag);
		}
		
		ray = ControllerHelper.mainCamera.ScreenPointToRay(position);
		// Only Ground within 1000 units counts; on a miss no effect fires, though BattleCardUsed
		// still empties the slot.
		if (Physics.Raycast (ray.origin, ray.direction * 10, out hit, 1000, layerMask))
		{
			switch(cardType)
			{
				case BattleCardBase.CardType.ArtilleryStrike:
				{
					// A replay command is recorded only in EnemyHq mode, before the effect is
					// started; point-effect cards store three coordinates.
					if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq)
					{
						ReplayObject.ReplayCommandParameters replayBCParams = new ReplayObject.ReplayCommandParameters(cardType, hit.point.x, hit.point.y, hit.point.z);
						ControllerHelper.replay.TakeCommand(ReplayObject.ReplayCommandType.BattleCard, replayBCParams);
					}
					
					ControllerHelper.buildingController.BattleCardArtilleryStrike(hit.point);
					break;
				}
				case BattleCardBase.CardType.Assault:
				{
					// Same formula as the drag particle, so the effect starts where the preview
					// was; these cards store six coordinates in the replay.
					Vector3 particlePosition = ControllerHelper.mainCamera.ScreenToWorldPoint((Vector3)Pointer.Position(0)) + ControllerHelper.mainCamera.transform.forward*cardParticlePositionFactorFromCamera;
					if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq)
					{
						ReplayObject.ReplayCommandParameters replayBCParams = new ReplayObject.ReplayCommandParameters(cardType, hit.point.x, hit.point.y, hit.point.z, particlePosition.x, particlePosition.y, particlePosition.z);
						ControllerHelper.replay.TakeCommand(ReplayObject.ReplayCommandType.BattleCard, replayBCParams);
					}
					
					ControllerHelper.buildingController.BattleCardAssault(hit.point, particlePosition);
					break;
				}
				case BattleCardBase.CardType.Medic:
				{
					Vector3 particlePosition = ControllerHelper.mainCamera.ScreenToWorldPoint((Vector3)Pointer.Position(0)) + ControllerHelper.mainCamera.transform.forward*cardParticlePositionFactorFromCamera;
					if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq)
					{
						ReplayObject.ReplayCommandParameters replayBCParams = new ReplayObject.ReplayCommandParameters(cardType, hit.point.x, hit.point.y, hit.point.z, particlePosition.x, particlePosition.y, particlePosition.z);
						ControllerHelper.replay.TakeCommand(ReplayObject.ReplayCommandType.BattleCard, replayBCParams);
					}
					
					ControllerHelper.buildingController.BattleCardMedic(hit.point, particlePosition);
					break;
				}
				case BattleCardBase.CardType.EMP:
				{
					if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq)
					{
						ReplayObject.ReplayCommandParameters replayBCParams = new ReplayObject.ReplayCommandParameters(cardType, hit.point.x, hit.point.y, hit.point.z);
						ControllerHelper.replay.TakeCommand(ReplayObject.ReplayCommandType.BattleCard, replayBCParams);
					}
					
					ControllerHelper.buildingController.BattleCardEMP(hit.point);
					break;
				}
				case BattleCardBase.CardType.Armour:
				{
					Vector3 particlePosition = ControllerHelper.mainCamera.ScreenToWorldPoint((Vector3)Pointer.Position(0)) + ControllerHelper.mainCamera.transform.forward*cardParticlePositionFactorFromCamera;
					if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq)
					{
						ReplayObject.ReplayCommandParameters replayBCParams = new ReplayObject.ReplayCommandParameters(cardType, hit.point.x, hit.point.y, hit.point.z, particlePosition.x, particlePosition.y, particlePosition.z);
						ControllerHelper.replay.TakeCommand(ReplayObject.ReplayCommandType.BattleCard, replayBCParams);
					}
					
					ControllerHelper.buildingController.BattleCardArmour(hit.point, particlePosition);
					break;
				}
				case BattleCardBase.CardType.Speed:
				{
					Vector3 particlePosition = ControllerHelper.mainCamera.ScreenToWorldPoint((Vector3)Pointer.Position(0)) + ControllerHelper.mainCamera.transform.forward*cardParticlePositionFactorFromCamera;
					if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq)
					{
						ReplayObject.ReplayCommandParameters replayBCParams = new ReplayObject.ReplayCommandParameters(cardType, hit.point.x, hit.point.y, hit.point.z, particlePosition.x, particlePosition.y, particlePosition.z);
						ControllerHelper.replay.TakeCommand(ReplayObject.ReplayCommandType.BattleCard, replayBCParams);
					}
					
					ControllerHelper.buildingController.BattleCardSpeed(hit.point, particlePosition);
					break;
				}
				case BattleCardBase.CardType.Nuke:
				{
					if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq)
					{
						ReplayObject.ReplayCommandParameters replayBCParams = new ReplayObject.ReplayCommandParameters(cardType, hit.point.x, hit.point.y, hit.point.z);
						ControllerHelper.replay.TakeCommand(ReplayObject.ReplayCommandType.BattleCard, replayBCParams);
					}
					
					ControllerHelper.buildingController.BattleCardNuke(hit.point);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// The effect fires first; the collider is then switched off so this card takes no further
	/// presses.
	/// </summary>
	void Drop()
	{
		BattleCardUsed();
		
		gameObject.GetComponent<Collider>().enabled = false;
		
		// Needs a sibling "Sprite - CardGrey" under the parent and a child "Sprite"; the grey
		// sprite takes the card's sprite name on a greyscale atlas.
		UISprite spritToScale = transform.parent.Find ("Sprite - CardGrey").GetComponent<UISprite>();
		spritToScale.color = Color.white;
		spritToScale.atlas = ControllerHelper.atlasHandler.GetGreyScaledAtlasWithNormal(spritToScale.atlas);
		spritToScale.spriteName = transform.Find("Sprite").GetComponent<UISprite>().spriteName;
		
		// The object is deactivated 0.1 seconds later by WaitToDisable, not at once.
		StartCoroutine(WaitToDisable(0.1f));
		
		if(ControllerHelper.touchClicker != null)
		{
			ControllerHelper.touchClicker.SetDoNotStartMultiSelecting(false);
		}
	}
	
	IEnumerator WaitToDisable(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		
		gameObject.SetActive(false);
	}
	
	void OnDrag (Vector2 delta)
	{
		if(enabled == true)
		{
			// In NGUI mouse buttons have negative ids (-1 left, -2 right, -3 middle), so this lets
			// through touches and the left mouse button.
			if (UICamera.currentTouchID > -2)
			{
				// Below the drop distance the preview is destroyed, so pulling back toward the
				// card hides it again.
				if(DidMoveEnoughToTriggerDrop())
				{
					if(ControllerHelper.touchClicker != null)
					{
						// Stops multi-selection from starting while a card is being dragged; it is
						// allowed again on release or drop.
						ControllerHelper.touchClicker.SetDoNotStartMultiSelecting(true);
					}
					
					if(cardParticleDrag == null)
					{
						if(cardParticleDragPrefab != null)
						{
							cardParticleDrag = Instantiate(cardParticleDragPrefab, ControllerHelper.mainCamera.ScreenToWorldPoint((Vector3)Pointer.Position(0)) + ControllerHelper.mainCamera.transform.forward*cardParticlePositionFactorFromCamera, cardParticleDragPrefab.transform.rotation) as GameObject;
							
							// Only ArtilleryStrike and Nuke previews are scaled to camera zoom,
							// over children and grandchildren, and each child is then activated.
							if(cardType == BattleCardBase.CardType.ArtilleryStrike || cardType == BattleCardBase.CardType.Nuke)
							{
								for(int i=0; i<cardParticleDrag.transform.childCount; i++)
								{
									DragDropUnitSlot.SetParticleSizeRelatedToCameraZoom(cardParticleDrag.transform.GetChild(i));
									for(int j=0; j<cardParticleDrag.transform.GetChild(i).childCount; j++)
									{
										DragDropUnitSlot.SetParticleSizeRelatedToCameraZoom(cardParticleDrag.transform.GetChild(i).GetChild(j));
									}
									cardParticleDrag.transform.GetChild(i).gameObject.SetActive(true);
								}
							}
							
							//===Drag Battle Card Audio===
							if(ControllerHelper.soundManager != null)
							{
								string dragBCName = ControllerHelper.soundManager.GetBattleCardDragAudioName(cardType);
								
								AudioClip dragBCClip = Resources.Load(dragBCName) as AudioClip;
								if(dragBCClip != null)
								{
									GameObject audioPrefab = Resources.Load("Prefabs/Misc/AudioSource") as GameObject;
									if(audioPrefab != null)
									{
										// The looping clip is parented to the preview, so
										// destroying the preview also stops and removes the sound.
										GameObject dragBCAudioSource = GameObject.Instantiate(audioPrefab);
										if(dragBCAudioSource != null && dragBCAudioSource.GetComponent<AudioSource>() != null)
										{
											dragBCAudioSource.GetComponent<AudioSource>().clip = dragBCClip;
											dragBCAudioSource.GetComponent<AudioSource>().loop = true;
											// Volume is the product of the two settings, e.g. 0.8
											// × 0.5 = 0.4; spatialBlend 0 plays it as 2D sound.
											dragBCAudioSource.GetComponent<AudioSource>().volume = GVar.Instance.sfxVolume * ControllerHelper.soundManager.dragBattleCardVolume;
											dragBCAudioSource.GetComponent<AudioSource>().spatialBlend = 0.0f;
											dragBCAudioSource.GetComponent<AudioSource>().Play();
											
											if(cardParticleDrag != null)
											{
												dragBCAudioSource.transform.parent = cardParticleDrag.transform;
											}
										}
									}
								}
							}
							
							if(useDebug)
							{
								GameObject debugDropAreaPrefab = Resources.Load("Prefabs/Debug/TargetArea_debug") as GameObject;
								if(debugDropAreaPrefab != null)
								{
									GameObject dropAreaDebug = Instantiate(debugDropAreaPrefab, cardParticleDrag.transform.position, debugDropAreaPrefab.transform.rotation) as GameObject;
									// The radius is doubled into a diameter, e.g. radius 3 gives a
									// scale of 6 on every axis.
									Vector3 debugScale = Vector3.one * GVar.Instance.GetBattleCardAreaRadius(cardType) * 2;
									dropAreaDebug.transform.localScale = debugScale;
									dropAreaDebug.transform.parent = cardParticleDrag.transform;
								}
							}
						}
					}
					
					if(cardParticleDrag != null)
					{
						// Runs on every drag event so the preview follows the pointer.
						cardParticleDrag.transform.position = ControllerHelper.mainCamera.ScreenToWorldPoint((Vector3)Pointer.Position(0)) + ControllerHelper.mainCamera.transform.forward*cardParticlePositionFactorFromCamera;
					}
				}
				else
				{
					if(cardParticleDrag != null)
					{
						Destroy(cardParticleDrag);
					}
				}
			}
		}
	}
	
	void OnPress(bool isPressed)
	{
		if(enabled == true)
		{
			if(pressStarted == false)
			{
				// Camera input is blocked on the first press event, using the card's position.
				isometricCameraJalvovik.DisableCameraInput(true, myTransform.position);
				pressStarted = true;
			}
			
			if(isPressed == false)
			{
				// Camera input comes back on every release, whether the card is played or not.
				isometricCameraJalvovik.EnableCameraInput();
				// A card the panel does not accept is not fired, removed or reported; its drag
				// is cancelled as on a short release.
				if(DidMoveEnoughToTriggerDrop() && ControllerHelper.battleSubMenu.MarkCardAsUsed(slotNumber))
				{
					Drop();
				}
				else// Destroy the drag particle
				{
					// Resetting allows the next press to block camera input again.
					pressStarted = false;
					if(ControllerHelper.touchClicker != null)
					{
						ControllerHelper.touchClicker.SetDoNotStartMultiSelecting(false);
					}
					if(cardParticleDrag != null)
					{
						Destroy(cardParticleDrag);
					}
				}
			}
		}
	}
	
	private bool DidMoveEnoughToTriggerDrop()
	{
		// Compares the card's GUI screen position with the pointer position, both taken as
		// Vector3.
		if(Vector3.Distance(guiCamera.WorldToScreenPoint(myTransform.position), (Vector3)Pointer.Position(0)) >= dropTriggerDistance)
		{
			return true;
		}
		
		return false;
	}
}
