/*
 * Drives a circular screen transition by scaling this object's transform between 1 and 0 in
 * FixedUpdate. StartFadeIn shrinks the circle to 0 and then freezes it there, while StartFadeOut
 * starts it at 0 and grows it back to 1 before deactivating the object. The four edge objects are
 * moved every fixed step to follow the rim of the scaled circle, and a center icon with a rotating
 * edge is shown while the circle is nearly closed. Fade-out waits on a one-second timer and, when
 * GVar requests network loading, also on netLoaded being set from outside. Audio is silenced and
 * the isometric camera is asked to zoom at set points of the two fades.
 */
using UnityEngine;

public class SceneChangeCircleAnimation : MonoBehaviour {
    private Transform myTransform;

    /// <summary>
    /// StartFadeIn and StartFadeOut each leave at most one of fadeIn and fadeOut true. freeze is
    /// set only when a fade-in reaches scale 0, and nothing in this class clears it.
    /// </summary>
    private bool fadeIn = false;
    private bool fadeOut = false;
    private bool freeze = false;

    /// <summary>
    /// Set from outside. When GVar.Instance.loadFromNet is true, fade-out cannot begin while this
    /// is false.
    /// </summary>
    public bool netLoaded = false;
    
    /// <summary>
    /// Nothing here resets these, so each camera zoom request is made at most once per component
    /// instance.
    /// </summary>
    private bool isCameraAutoZoomInCalled = false;
    private bool isCameraAutoZoomOutCalled = false;
    
    public GameObject edgeRight, edgeLeft, edgeTop, edgeBottom;
    private UITexture myTexture;
    
    public GameObject centerIcon;
    public GameObject centerRotatingEdge;
    
    private float rotationTimer;
    /// <summary>
    /// Change in scale per second of game time; with speed 2 a full fade takes 0.5 s.
    /// </summary>
    public float speed = 0.005f;
    
    bool fadeAudio = true;
    /// <summary>
    /// Seconds to wait before fade-out may grow the circle. Nothing in this class resets it, so the
    /// delay applies once per instance.
    /// </summary>
    float fadeOutWaitTime = 1f;
    
    // Initialization.
    void Awake() {
        // Cached before StartFadeOut, which writes to myTransform.
        myTransform = transform;

        if(!GVar.Instance.comingFromMainMenu) {
            StartFadeOut();
        }
        else {
            // Coming from the main menu, the circle starts fully open with the center icon hidden,
            // so it stays open until StartFadeIn is called.
            myTransform.localScale = new Vector3(1f, 1f, 1f);

            centerIcon.SetActive(false);
            centerRotatingEdge.SetActive(false);
        }
        
        myTexture = GetComponent<UITexture>();
        
        // Restores the angle saved in the static field, so the rotating edge continues from where
        // an earlier instance left it, even across scene loads.
        centerRotatingEdge.transform.localEulerAngles = new Vector3(0f, 0f, centerIconEdgeRotationZ);
    }
    
    /// <summary>
    /// Static, so the angle outlives this instance.
    /// </summary>
    static float centerIconEdgeRotationZ = 0;
    // Rotate the edge around the center icon.
    void Update() {
        // Turns by a fixed angle each rendered frame, not scaled by Time.deltaTime, so the spin
        // speed follows the frame rate.
        centerRotatingEdge.transform.Rotate(0f, 0f, -7.3469386f);
        centerIconEdgeRotationZ = centerRotatingEdge.transform.localEulerAngles.z;
    }

    // Rescale the sprite.
    void FixedUpdate() {
        // When freezed, make sure the screen stays black.
        if(freeze) {
            // Applied before the fade checks each step, so a frozen circle stays closed.
            myTransform.localScale = Vector3.zero;
        }

        // When fading in, gradually decrease the scale from 1 to 0.
        if (fadeIn) {
            if (myTransform.localScale.x > 0) {
                Vector3 scale = myTransform.localScale;
                
                // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so the scale
                // drops by speed per second of game time.
                scale.y -= speed * Time.deltaTime;
                scale.x -= speed * Time.deltaTime;

                // Below 0.1 the circle is almost closed, so the center icon and its edge are
                // shown.
                if (scale.x < 0.1f) {
                    centerIcon.SetActive(true);
                    centerRotatingEdge.SetActive(true);
                }

                if (scale.x <= 0) {
                    if(fadeAudio) {
                        // Happens only when StartFadeIn was called with fadeAudio true, a call
                        // that already silenced ambient sound and music.
                        ControllerHelper.soundManager.ForceSilence();
                    }
                    
                    fadeIn = false;
                    freeze = true;
                    // Snaps to exactly zero because the last step usually ends below zero.
                    myTransform.localScale = Vector3.zero;
                }
                else {
                    // Once the circle has shrunk to three quarters, the camera is asked once to
                    // zoom out. This is skipped when the home map is showing the battle log or top
                    // list, or when an enemy HQ battle has ended.
                    if (scale.x <= .75f && !isCameraAutoZoomOutCalled && ControllerHelper.isometricCameraJalvovik != null) {
                        isCameraAutoZoomOutCalled = true;
                        
                        bool zoom = true;
                        
                        if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.Home) {
                            if(ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.BattleLog
                            || ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.TopList) {
                                zoom = false;
                            }
                        }
                        else if(GVar.Instance.playerMap.GetCurrentMapMode() == PlayerMap.MapMode.EnemyHq
                        && GVar.Instance.battleController.currentBattleState == BattleController.BattleState.Ended) {
                            zoom = false;
                        }
                        
                        if(zoom) {
                            ControllerHelper.isometricCameraJalvovik.StartAutoZoomingOut(0f);
                        }
                    }
                    
                    myTransform.localScale = scale;
                }
            }
        }
        
        // canFadeOut starts false on every step and becomes true only after the wait timer runs
        // out. With network loading, the timer also waits for netLoaded and a pending fade-out.
        bool canFadeOut = false;

        if (GVar.Instance.loadFromNet) {
        	if (netLoaded && fadeOut) {
        		fadeOutWaitTime -= Time.deltaTime;
        		
        		if(fadeOutWaitTime <= 0f) {
                    if (isCameraAutoZoomInCalled == false && ControllerHelper.isometricCameraJalvovik != null) {
                        isCameraAutoZoomInCalled = true;
                        ControllerHelper.isometricCameraJalvovik.StartAutoZoomingIn(0f);
                    }
    				
                    canFadeOut = true;
                }
        	}
        	
        	if (!netLoaded) {
        		canFadeOut = false;
        	}
        }
        else {
        	// Without network loading, the timer counts down on every step from the first one,
        	// whether or not a fade-out is pending, so a later StartFadeOut may start growing at
        	// once.
        	fadeOutWaitTime -= Time.deltaTime;
        	
        	if(fadeOutWaitTime <= 0f) {
                if (isCameraAutoZoomInCalled == false && ControllerHelper.isometricCameraJalvovik != null) {
                    isCameraAutoZoomInCalled = true;
                    ControllerHelper.isometricCameraJalvovik.StartAutoZoomingIn(0f);
                }

                canFadeOut = true;
            }
        }
        
        
    	// When fading out, gradually increase the scale from 0 to 1.
        if (fadeOut && canFadeOut) {
            // The icon is hidden as soon as the circle opens past 0.1, the same threshold used
            // while shrinking.
            if (myTransform.localScale.x > 0.1f) {
                centerIcon.SetActive(false);
                centerRotatingEdge.SetActive(false);
            }
        
            if (myTransform.localScale.x < 1f) {
                Vector3 scale = transform.localScale;
                
                scale.y += speed  * Time.deltaTime;
                scale.x += speed  * Time.deltaTime;
        
                myTransform.localScale = scale;
            }
            else {
                // Deactivating the object stops both Update and FixedUpdate; StartFadeIn
                // reactivates it.
                fadeOut = false;
                
                gameObject.SetActive(false);
            }
        }



        // Runs on every step, including while frozen or idle, so the edges always match the
        // current scale.
        UpdateEdges();
    }
    
    void UpdateEdges() {
        Vector3 localPos = transform.localPosition;
        
        // The offset is half the texture width times the scale, less 2. For example, width 1024 at
        // scale 0.5 puts the right edge 254 units right of center. The top and bottom offsets also
        // use the width and the x scale.
        localPos.x += myTexture.width / 2f * transform.localScale.x - 2f;
        
        edgeRight.transform.localPosition = localPos;
        
        
        
        localPos = transform.localPosition;
        localPos.x -= myTexture.width / 2f * transform.localScale.x - 2f;
        
        edgeLeft.transform.localPosition = localPos;
        
        
        localPos = transform.localPosition;
        localPos.y += myTexture.width / 2f * transform.localScale.x - 2f;
        
        edgeTop.transform.localPosition = localPos;
        
        
        localPos = transform.localPosition;
        localPos.y -= myTexture.width / 2f * transform.localScale.x - 2f;
        
        edgeBottom.transform.localPosition = localPos;
    }
    
    public void StartFadeOut() {
        Debug.Log("Fade out!");

        fadeOut = true;
        // Starts closed with the center icon showing; the growth itself waits for the timer checks
        // in FixedUpdate.
        myTransform.localScale = Vector3.zero;
        fadeIn = false;
        
        centerIcon.SetActive(true);
        centerRotatingEdge.SetActive(true);
    }
    
    public void StartFadeIn(bool fadeAudio) {
        // Ignored while a fade-in runs or after one has finished, since freeze is never cleared
        // here.
        if(!fadeIn && !freeze) {
            this.fadeAudio = fadeAudio;

            if(this.fadeAudio) {
                ControllerHelper.soundManager.SilenceAmbientAndMusic();
            }
            
            // Reactivated because a finished fade-out deactivates the object.
            gameObject.SetActive(true);
            fadeIn = true;
            myTransform.localScale = new Vector3(1f, 1f, 1f);
            fadeOut = false;
            
            centerIcon.SetActive(false);
            centerRotatingEdge.SetActive(false);
        }
    }

    public float GetFadeInTime() {
        // The scale falls by speed per second from 1 to 0, so the fade lasts 1/speed seconds, and
        // 0.1 s is added on top. With speed 2 this returns 0.6.
        return 1f / speed + .1f;
    }
}
