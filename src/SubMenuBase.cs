/*
 * Base behaviour for in-game sub-menus that fade and scale one root object, targetParent, in and
 * out. Init must run first: it records the root's start position and looks up the
 * InGameGUIController on the same GameObject, which subclasses use as parentScript. ShowSubMenu
 * and HideSubMenu either switch the root at once or start a delayed NGUI tween, and
 * isTransitionAnimationOnGoing stays true from the start of a tween until its finish callback.
 * Subclasses plug in through the empty virtual hooks for populating, localising and post-show
 * work.
 */
using UnityEngine;

public class SubMenuBase : MonoBehaviour
{
	public GameObject targetParent;

	public float showDelay = 0.3f;

	public float hideDelay;

	protected Vector3 startPos;

	/// <summary>
	/// Left at its default of 0, so a hidden menu is fully transparent as well as shrunk to
	/// hiddenScale.
	/// </summary>
	protected readonly float hiddenAlpha;

	protected readonly float visibleAlpha = 1f;

	protected readonly Vector3 visibleScale = Vector3.one;

	protected readonly Vector3 hiddenScale = new Vector3(0.2f, 0.2f, 0.2f);

	protected readonly float tweenDuration = 0.2f;

	protected InGameGUIController parentScript;

	protected bool isTransitionAnimationOnGoing;

	private Coroutine hideAnimationRoutine;

	protected bool isScrollListOriginalLocalPositionSet;

	protected bool isAutoScrollDoneAfterReturnFromVisit;

	protected Vector3 scrollListOriginalLocalPosition;

	public SpringPanel.OnFinished springPanelOnFinished;

	protected int contextMenuBGHeight1 = 122;

	protected int contextMenuBGHeight2 = 224;

	protected int contextMenuBGHeight3 = 326;

	protected int contextMenuBGHeight4 = 428;

	/// <summary>
	/// Smaller offsets are used when AspectRatioHelper reports the iPhone UI root height.
	/// </summary>
	protected Vector3 contextMenuButtonOffset
	{
		get
		{
			if (!AspectRatioHelper.IsUIRootIphoneHeight())
			{
				return new Vector3(0f, 49f, 0f);
			}
			return new Vector3(0f, 24.5f, 0f);
		}
	}

	protected Vector3 contextMenuOffset
	{
		get
		{
			if (!AspectRatioHelper.IsUIRootIphoneHeight())
			{
				return new Vector3(-226f, 0f, 0f);
			}
			return new Vector3(-115f, 0f, 0f);
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public virtual void Init()
	{
		this.StoreStartPosition();
		// parentScript stays null when no InGameGUIController sits on the same GameObject;
		// SpItemSubMenu checks for that before using it.
		this.parentScript = base.GetComponent<InGameGUIController>();
		this.LocalizeNeededSubMenuElements();
	}

	protected virtual void StoreStartPosition()
	{
		if (this.targetParent == null)
		{
			return;
		}
		this.startPos = this.targetParent.transform.localPosition;
	}

	public virtual void HideSubMenu(bool withAnimation)
	{
		if (this.targetParent == null)
		{
			return;
		}
		// An animated hide only starts a coroutine; the root stays active and the flag stays set
		// until DisableMenu runs from the alpha tween's finish.
		if (withAnimation)
		{
			this.isTransitionAnimationOnGoing = true;
			this.hideAnimationRoutine = base.StartCoroutine(this.DoHideAnimationAfterDelay(this.hideDelay));
		}
		else
		{
			this.targetParent.GetComponent<UIPanel>().alpha = this.hiddenAlpha;
			this.targetParent.transform.localScale = this.hiddenScale;
			this.targetParent.SetActive(false);
		}
	}

	/// <summary>
	/// Waits the delay, then tweens alpha and scale towards hidden; DisableMenu is added as a
	/// one-shot callback on the alpha tween only.
	/// </summary>
	public virtual System.Collections.IEnumerator DoHideAnimationAfterDelay(float hideDelay)
	{
		yield return new WaitForSeconds(hideDelay);
		TweenAlpha ta = TweenAlpha.Begin(this.targetParent, this.tweenDuration, this.hiddenAlpha);
		TweenScale.Begin(this.targetParent, this.tweenDuration, this.hiddenScale);
		EventDelegate.Add(ta.onFinished, new EventDelegate.Callback(this.DisableMenu), true);
		yield break;
	}

	public void DisableMenu()
	{
		this.isTransitionAnimationOnGoing = false;
		this.targetParent.SetActive(false);
	}

	public virtual void ShowSubMenu(bool withAnimation)
	{
		if (this.targetParent == null)
		{
			return;
		}
		// The root is activated first in both paths, since an inactive object's tweens and panel
		// do not update.
		this.targetParent.SetActive(true);
		if (withAnimation)
		{
			// An animated show starts from the hidden alpha and scale and fills the contents
			// before the delayed tween begins.
			this.targetParent.GetComponent<UIPanel>().alpha = this.hiddenAlpha;
			this.targetParent.transform.localScale = this.hiddenScale;
			this.isTransitionAnimationOnGoing = true;
			this.PopulateSubMenu();
			base.StartCoroutine(this.DoShowAnimationAfterDelay(this.showDelay));
		}
		else
		{
			// An immediate show cancels any hide still pending: the delayed hide coroutine is
			// stopped, and DisableMenu is removed from a running alpha tween before that tween is
			// disabled, since the callback would otherwise deactivate the menu just shown.
			if (this.hideAnimationRoutine != null)
			{
				base.StopCoroutine(this.hideAnimationRoutine);
				this.hideAnimationRoutine = null;
			}
			TweenAlpha pendingAlpha = this.targetParent.GetComponent<TweenAlpha>();
			if (pendingAlpha != null)
			{
				EventDelegate.Remove(pendingAlpha.onFinished, new EventDelegate.Callback(this.DisableMenu));
				pendingAlpha.enabled = false;
			}
			TweenScale pendingScale = this.targetParent.GetComponent<TweenScale>();
			if (pendingScale != null)
			{
				pendingScale.enabled = false;
			}
			this.isTransitionAnimationOnGoing = false;
			this.targetParent.GetComponent<UIPanel>().alpha = this.visibleAlpha;
			this.targetParent.transform.localScale = this.visibleScale;
			base.StartCoroutine(this.ForceNGUICheck());
		}
	}

	public void ForcePopulateSubMenu()
	{
		this.PopulateSubMenu();
	}

	/// <summary>
	/// Writes the visible alpha and scale again 0.05 seconds later, on top of the values
	/// ShowSubMenu set immediately.
	/// </summary>
	public virtual System.Collections.IEnumerator ForceNGUICheck()
	{
		yield return new WaitForSeconds(0.05f);
		this.targetParent.GetComponent<UIPanel>().alpha = this.visibleAlpha;
		this.targetParent.transform.localScale = this.visibleScale;
		yield break;
	}

	public virtual System.Collections.IEnumerator DoShowAnimationAfterDelay(float showDelay)
	{
		yield return new WaitForSeconds(showDelay);
		TweenAlpha ta = TweenAlpha.Begin(this.targetParent, this.tweenDuration, this.visibleAlpha);
		TweenScale.Begin(this.targetParent, this.tweenDuration, this.visibleScale);
		EventDelegate.Add(ta.onFinished, new EventDelegate.Callback(this.ShowAnimationDone), true);
		yield break;
	}

	public void ShowAnimationDone()
	{
		this.isTransitionAnimationOnGoing = false;
		this.DoAdditionalStepsAfterShowAnimationIsDone();
		// Only in the FindMatch state: offers appear 0.3 seconds later unless the tutorial status
		// is Started, and the main camera is turned off.
		if (ControllerHelper.inGameGUIController.GetCurrentState() == InGameGUIController.InGameGUIState.FindMatch)
		{
			if (GVar.Instance.user.tutorial.tutorialStatus != TutorialStatus.Started)
			{
				base.Invoke("DelayActiveOffers", 0.3f);
			}
			ControllerHelper.mainCamera.enabled = false;
		}
	}

	protected void DelayActiveOffers()
	{
		Offers.activateOffersUI(Offers.OffersCornerToDisplayFrom.TopRight);
	}

	protected virtual void PopulateSubMenu()
	{
	}

	protected virtual void LocalizeNeededSubMenuElements()
	{
	}

	protected virtual void DoAdditionalStepsAfterShowAnimationIsDone()
	{
	}

	protected System.Collections.IEnumerator WaitToSetScrollListOriginalLocalPosition(UIScrollView scroll)
	{
		// Waits one fixed update before reading the list's position.
		yield return new WaitForFixedUpdate();
		this.scrollListOriginalLocalPosition = scroll.transform.localPosition;
		yield break;
	}

	protected System.Collections.IEnumerator WaitToScrollToListItem(UIScrollView scroll)
	{
		yield return new WaitForFixedUpdate();
		// Springs the list down by the stored distance, then zeroes that distance so each stored
		// value causes one scroll.
		SpringPanel.Begin(scroll.panel.cachedGameObject, scroll.transform.localPosition - new Vector3(0f, GVar.Instance.scrollListPositionDistance, 0f), 8f).onFinished = this.springPanelOnFinished;
		GVar.Instance.scrollListPositionDistance = 0f;
		yield break;
	}

	protected void changeLabTranfromText(UILabel label, string text)
	{
		// The font is swapped for Asian text if needed before the text is set.
		GUIHelper.ChangeToAsianFontIfNeeded(label, this.parentScript.asianFontLoader.LoadCorrectAsianFont());
		label.text = text;
	}
}
