/*
 * Keeps a three-part health bar floating over a target transform, turned to face the world camera
 * and pushed toward it, with an optional second reinforcement bar cloned from the health parts and
 * raised 20 units. Init must run first, since Update and LateUpdate do nothing until it sets
 * isInited. In battle mode, Update fades the whole bar out once no value has arrived for
 * damageShowTime seconds and no armour or heal effect is showing. The next SetBarNewValue or
 * SetBarNewValues call fades it back in. The armour effect pulses the shield background's alpha,
 * the heal effect pulses the foreground colour, and a reinforcement value under 0.01 starts a
 * coroutine that empties the reinforcement bar and then destroys it.
 */
using Base;
using UnityEngine;
using System.Collections;

public class BarHandler : MonoBehaviour
{
	/// <summary>
	/// Once the followed object is destroyed it compares equal to null, and LateUpdate then
	/// destroys this bar as well.
	/// </summary>
	private Transform unitOrBuildingToFollow;
	private bool isInited = false;
	private Camera worldCam;
	/// <summary>
	/// Stays true until the first value update, and is handed to the reinforcement removal
	/// coroutine before it is cleared.
	/// </summary>
	private bool wasItFirstHit = true;
	/// <summary>
	/// Added to the local positions of the cloned reinforcement parts, so that bar sits 20 units
	/// above the health bar under the same parent.
	/// </summary>
	private readonly Vector3 reinforcementBarOffset = new Vector3(0,20,0);
	
	private bool isBattleBar = false;
	private bool isBattleBarHidden = false;
	/// <summary>
	/// Time.time of the latest value update; the battle bar hides once Time.time passes this plus
	/// damageShowTime.
	/// </summary>
	private float lastDamageTime = 0;
	
	private static readonly float armorHealthMaxAlpha = 1;
	private static readonly float armorHealthMinAlpha = 0;
	private static readonly float armorHealthTweenTime = 0.5f;
	
	private Transform[] foreGrounds = null;
	private Transform backGround;
	private Transform shieldBackGround;
	
	private Transform[] reinforcementForeGrounds = null;
	private Transform reinforcementBackGround;
	
	private UISprite[] cachedUiSprites = null;
	private UISprite[] cachedReinforcementUiSprites = null;
	/// <summary>
	/// Taken from the first foreground sprite in Init, and written back to all three parts when the
	/// heal pulse stops.
	/// </summary>
	private Color32 startColor = new Color32(255, 255, 255, 255);
	private bool isArmourCardEffectVisible = false;
	
	private static readonly Color32 healingOverSaturation = new Color32(255,255,255,255);

	private static readonly float damageShowTime = 5;
	private static readonly float fadeTime = 0.3f;
	private bool isHealCardEffectVisible = false;

	private bool isFortifyBarDestructionStarted;
		
	void Start ()
	{
	}
	
	void Update ()
	{
		if (!isInited)
		{
			return;
		}
				
		// With an update at 10 s and damageShowTime 5, the first frame after 15 s fades the bar,
		// unless an armour or heal effect is visible. Setting isBattleBarHidden first keeps
		// FadeOut from running again on later frames.
		if (isBattleBar && !isBattleBarHidden && Time.time > lastDamageTime + damageShowTime && !isArmourCardEffectVisible && !isHealCardEffectVisible)
		{
			isBattleBarHidden = true;
			FadeOut();
		}
	}
	
	/// <summary>
	/// Expects children named "Foreground 1" to "Foreground 3", "Background" and
	/// "BackgroundShield"; if one is missing, the member access on it throws. The shield background
	/// starts hidden.
	/// </summary>
	public void Init (Transform follow, Camera worldCamera, bool showBuildingReinforcementBar = false)
	{
		unitOrBuildingToFollow = follow;
		worldCam = worldCamera;
		
		foreGrounds = new Transform[3];
		cachedUiSprites = new UISprite[3];
		for (int i = 0; i < 3; i++)
		{
			foreGrounds[i] = transform.FindChild("Foreground " + (i + 1));
			cachedUiSprites[i] = foreGrounds[i].GetComponent<UISprite>();
		}
			
		backGround = transform.Find ("Background");
		shieldBackGround = transform.Find ("BackgroundShield");
		shieldBackGround.gameObject.SetActive(false);
		
		startColor = (Color32)cachedUiSprites[0].color;
		
		if (showBuildingReinforcementBar)
		{
			reinforcementForeGrounds = new Transform[3];
			cachedReinforcementUiSprites = new  UISprite[3];
			for (int i = 0; i < 3; i++)
			{
				// Each foreground is cloned under the same parent, so the clone keeps the sprite
				// setup and is only shifted by reinforcementBarOffset and given the fortify
				// colour.
				reinforcementForeGrounds[i] = NGUITools.AddChild(foreGrounds[i].parent.gameObject, foreGrounds[i].gameObject).transform;
				cachedReinforcementUiSprites[i] = reinforcementForeGrounds[i].GetComponent<UISprite>();
				
				reinforcementForeGrounds[i].localPosition = foreGrounds[i].localPosition + reinforcementBarOffset;
				cachedReinforcementUiSprites[i].color = ColorHelper.battleFortifyBlue;
			}
			
			reinforcementBackGround = NGUITools.AddChild(backGround.parent.gameObject, backGround.gameObject).transform;
			reinforcementBackGround.localPosition = backGround.localPosition + reinforcementBarOffset;
		}

		isInited = true;
	}
	
	/// <summary>
	/// Resets the timer here, so the five-second countdown starts at the switch and not from time
	/// zero.
	/// </summary>
	public void ChangeToBattleBar()
	{
		isBattleBar = true;
		lastDamageTime = Time.time;
	}
	
	/// <summary>
	/// Every value update passes through here, which both restarts the hide countdown and brings a
	/// hidden bar back.
	/// </summary>
	void UpdateLastDamageTime()
	{
		lastDamageTime = Time.time;
		
		if (isBattleBarHidden)
		{
			isBattleBarHidden = false;
			FadeIn();
		}
	}
	

	/// <summary>
	/// The shield only changes when the requested state differs from the current one, so repeated
	/// calls with the same flag don't restart its pulse.
	/// </summary>
	public void SetBarNewValue(float newHealthValue, bool showArmourCardEffect)
	{		
		GUIHelper.SetValueForThreePartBar(cachedUiSprites, newHealthValue);
		
		UpdateLastDamageTime();
		
		//new shield
		if (showArmourCardEffect && !isArmourCardEffectVisible)
		{
			ShowArmorCardEffect ();
			isArmourCardEffectVisible = true;
		}
		//hide shield after effect
		else if (!showArmourCardEffect && isArmourCardEffectVisible)
		{
			HideArmorCardEffect ();
			isArmourCardEffectVisible = false;
		}
		
		wasItFirstHit = false;
	}

	/// <summary>
	/// The reinforcement value is ignored once removal has started or when no reinforcement bar was
	/// created. The removal coroutine sets isFortifyBarDestructionStarted before its first yield,
	/// so later calls with 0 don't start a second removal.
	/// </summary>
	public void SetBarNewValues(float newHealthValue, float newReinforcementValue)
	{
		GUIHelper.SetValueForThreePartBar(cachedUiSprites, newHealthValue);		
		
		UpdateLastDamageTime();

		if (!isFortifyBarDestructionStarted && reinforcementForeGrounds != null)
		{
			GUIHelper.SetValueForThreePartBar(cachedReinforcementUiSprites, newReinforcementValue);

			if (newReinforcementValue < 0.01f)
			{
				StartCoroutine(DoDelayedFortifyBarRemoval(wasItFirstHit));
			}
		}
		
		wasItFirstHit = false;
	}

	/// <summary>
	/// Drops the bar to 0, waits 0.5 s so the change can show, then destroys the three clones and
	/// their background. Nulling the arrays afterwards makes the fade and value methods skip them.
	/// </summary>
	IEnumerator DoDelayedFortifyBarRemoval(bool wasFirstHit)
	{
		isFortifyBarDestructionStarted = true;

		// when the barrier was destroyed with the first hit, then we need first to set the value to max again for a ms
		// otherwise the animation of the reaction remove will be skipped and it confuses
		if (wasFirstHit)
		{
			GUIHelper.SetValueForThreePartBar(cachedReinforcementUiSprites, 1);
			// Holds the full value for one frame before the drop to 0 below.
			yield return null;
		}

		GUIHelper.SetValueForThreePartBar(cachedReinforcementUiSprites, 0);
		yield return new WaitForSeconds(0.5f);
		for (int i = 0; i < 3; i++)
		{
			NGUITools.Destroy(reinforcementForeGrounds[i].gameObject);
		}
		NGUITools.Destroy(reinforcementBackGround.gameObject);

		cachedReinforcementUiSprites = null;
		reinforcementForeGrounds = null;
	}
	
	/// <summary>
	/// Hides the shield whatever the current flag, and clears the flag so a later SetBarNewValue
	/// with true shows it again.
	/// </summary>
	public void EndArmorCardEffect ()
	{
		isArmourCardEffectVisible = false;
		HideArmorCardEffect ();
	}
	
	void ShowArmorCardEffect ()
	{
		shieldBackGround.gameObject.SetActive(true);
		StartArmorBarAlphaTween();
	}
	
	void HideArmorCardEffect ()
	{
		StopArmorBarAlphaTween();
		shieldBackGround.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Runs after every Update, so the bar uses the target's position for this frame. Copying the
	/// camera rotation makes it face the view, and moving 2 units along the camera's backward axis
	/// places it in front of the target.
	/// </summary>
	void LateUpdate ()
	{
		if (!isInited)
		{
			return;
		}
		
		if (unitOrBuildingToFollow == null) {
			Destroy (gameObject);
			return;
		}
			
		transform.rotation = worldCam.transform.rotation;
		transform.position = unitOrBuildingToFollow.transform.position + -worldCam.transform.forward * 2;
	}
	
	/// <summary>
	/// Tweens every existing part to alpha 0 over fadeTime. The shield's pulse is stopped here, and
	/// FadeIn restarts it if the armour effect is still on.
	/// </summary>
	void FadeOut()
	{
		if (foreGrounds != null)
		{
			for (int i = 0; i < 3; i++)
			{
				TweenAlpha.Begin(foreGrounds[i].gameObject, fadeTime, 0);
			}
		}
		
		if (reinforcementForeGrounds != null)
		{
			for (int i = 0; i < 3; i++)
			{
				TweenAlpha.Begin(reinforcementForeGrounds[i].gameObject, fadeTime, 0);
			}
		}
		
		if (backGround != null)
		{
			TweenAlpha.Begin(backGround.gameObject, fadeTime, 0);
		}
		
		if (reinforcementBackGround != null)
		{
			TweenAlpha.Begin(reinforcementBackGround.gameObject, fadeTime, 0);
		}
		
		StopArmorBarAlphaTween();
	}
	
	/// <summary>
	/// FadeOut leaves a TweenAlpha on each part. Where one exists it is turned around rather than a
	/// second one being added; otherwise a new tween to alpha 1 starts.
	/// </summary>
	void FadeIn()
	{
		if (foreGrounds != null)
		{
			for (int i = 0; i < 3; i++)
			{
				TweenAlpha old = foreGrounds[i].GetComponent<TweenAlpha>();
				if (old != null)
				{
					ModifyFadeInTweenAlpha(old);
				}
				else
				{
					TweenAlpha.Begin(foreGrounds[i].gameObject, fadeTime, 1);
				}
			}
		}

		if (reinforcementForeGrounds != null)
		{
			for (int i = 0; i < 3; i++)
			{
				TweenAlpha old = reinforcementForeGrounds[i].GetComponent<TweenAlpha>();
				if (old != null)
				{
					ModifyFadeInTweenAlpha(old);
				}
				else
				{
					TweenAlpha.Begin(reinforcementForeGrounds[i].gameObject, fadeTime, 1);
				}
			}
		}

		if (backGround != null)
		{
			TweenAlpha old = backGround.GetComponent<TweenAlpha>();
			if (old != null)
			{
				ModifyFadeInTweenAlpha(old);
			}
			else
			{
				TweenAlpha.Begin(backGround.gameObject, fadeTime, 1);
			}
		}

		if (reinforcementBackGround != null)
		{
			TweenAlpha old = reinforcementBackGround.GetComponent<TweenAlpha>();
			if (old != null)
			{
				ModifyFadeInTweenAlpha(old);
			}
			else
			{
				TweenAlpha.Begin(reinforcementBackGround.gameObject, fadeTime, 1);
			}
		}

		if (shieldBackGround != null && isArmourCardEffectVisible)
		{
			StartArmorBarAlphaTween();
		}
	}
	
	/// <summary>
	/// Starting from the tween's current value means a fade-out broken off at, say, 0.4 climbs back
	/// from 0.4 instead of jumping.
	/// </summary>
	void ModifyFadeInTweenAlpha(TweenAlpha taTemp)
	{
		taTemp.from = taTemp.value;
		taTemp.to = 1;
		
		taTemp.duration = fadeTime;
		
		taTemp.PlayForward();
	}
	
	/// <summary>
	/// While isHealCardEffectVisible is set, Update won't hide the bar; the coroutine clears it
	/// after duration seconds.
	/// </summary>
	public void StartHealingEffect(float duration)
	{
		StartHealthBarAlphaTween();
		isHealCardEffectVisible = true;
		StartCoroutine(WaitAndEndHealEffect(duration));
	}
	
	private IEnumerator WaitAndEndHealEffect(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		isHealCardEffectVisible = false;
		StopHealthBarAlphaTween();
	}
	
	void StartHealthBarAlphaTween()
	{
		if (foreGrounds != null)
		{
			for (int i = 0; i < 3; i++)
			{
				// Pulses each foreground between its colour and white every 0.5 s, back and forth,
				// until StopHealthBarAlphaTween removes it.
				TweenColor ta = TweenColor.Begin(foreGrounds[i].gameObject, armorHealthTweenTime, healingOverSaturation);
				ta.style = UITweener.Style.PingPong;
			}
		}
		
	}
	
	/// <summary>
	/// Removing the colour tween alone would leave the sprite partway through its pulse, so
	/// startColor is written back.
	/// </summary>
	void StopHealthBarAlphaTween()
	{
		if (foreGrounds != null)
		{
			for (int i = 0; i < 3; i++)
			{
				TweenColor ta = foreGrounds[i].GetComponent<TweenColor>() as TweenColor;
				if (ta != null)
				{
					Destroy(ta);
				}
				
				cachedUiSprites[i].color = startColor;
			}
		}
	}
	
	void StartArmorBarAlphaTween()
	{
		// The check for an existing TweenAlpha keeps a second pulse from stacking. Alpha is set to
		// 1 first, so each pulse runs from fully visible to invisible and back.
		if (shieldBackGround != null && shieldBackGround.GetComponent<TweenAlpha>() == null)
		{
			shieldBackGround.GetComponent<UISprite>().alpha = armorHealthMaxAlpha;
			TweenAlpha ta = TweenAlpha.Begin(shieldBackGround.gameObject, armorHealthTweenTime, armorHealthMinAlpha);
			ta.style = UITweener.Style.PingPong;
		}
	}
	
	void StopArmorBarAlphaTween()
	{
		if (shieldBackGround != null && shieldBackGround.GetComponent<TweenAlpha>() != null)
		{
			Destroy(shieldBackGround.GetComponent<TweenAlpha>());
		}
	}
}
