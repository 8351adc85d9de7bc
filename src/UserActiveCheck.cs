/*
 * Keeps a static record of the player's last activity while the game loads from the network, using
 * GVar.Instance.timestamp as the clock. DateTime.MinValue marks that tracking has not started.
 */
using UnityEngine;
using System;  

public class UserActiveCheck : MonoBehaviour {
	
	public static DateTime lastActivityTime = DateTime.MinValue;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (GVar.Instance.loadFromNet)
		{
			// Seeded once, on the first frame after the network load has finished.
			if (GVar.Instance.netLoaded && lastActivityTime == DateTime.MinValue)
			{
				Debug.Log("Setting last active: " + GVar.Instance.timestamp);
				lastActivityTime = GVar.Instance.timestamp;
			}
			
			if (lastActivityTime != DateTime.MinValue)
			{
				for (int ii = 0; ii < Input.touches.Length; ii ++)
				{
					if (Input.touches[ii].phase == TouchPhase.Ended || Input.touches[ii].phase == TouchPhase.Began)
					{
						lastActivityTime = GVar.Instance.timestamp;
					}
				}
				
				if (Input.GetMouseButtonUp (0)) {
					lastActivityTime = GVar.Instance.timestamp;
				} 
				// Viewing an enemy HQ outside a single-player battle, with no battle-end screen
				// shown and an enemy available, counts as activity on every frame.
				if ( (GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq) &&
					!GVar.Instance.singlePlayerBattle && 
					!ControllerHelper.battleSubMenu.isBattleEndPopulated &&
					!GVar.Instance.noEnemiesFound &&
					!GVar.Instance.revengeEnemyNotAvailable )
				{
					lastActivityTime = GVar.Instance.timestamp;
				}
			}
		}
	}
}
