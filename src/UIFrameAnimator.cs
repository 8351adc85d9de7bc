using System;
using UnityEngine;

/// <summary>
/// Shows and hides a window frame by frame: each animation grows its target from nothing to its shown
/// scale (show) or shrinks it back to nothing (hide) over the animation time, starting at its trigger
/// time. A window set up without animations animates each of its children, in order.
/// </summary>
public class UIFrameAnimator : MonoBehaviour
{
	[Serializable]
	public class FrameAnimation
	{
		public Transform target;
		public float triggerTime;
		public Vector3 shownScale = Vector3.one;
	}

	public FrameAnimation[] animations = new FrameAnimation[0];

	private bool running;
	private bool showing;
	private float animationTime;
	private float delay;
	private float elapsed;

	void Awake()
	{
		FillAnimationsFromChildrenIfEmpty();
	}

	/// <summary>
	/// Starts showing (show true) or hiding the targets; each takes animationTime seconds and starts
	/// at its trigger time plus delay (a negative delay starts it that much further on).
	/// </summary>
	public void StartAnimation(bool show, float animationTime, float delay)
	{
		FillAnimationsFromChildrenIfEmpty();
		showing = show;
		this.animationTime = Mathf.Max(animationTime, 0.0001f);
		this.delay = delay;
		elapsed = 0f;
		running = true;
		ApplyFrame();
	}

	/// <summary>Seconds until the last target has finished.</summary>
	public float GetMaxTimeToWait()
	{
		float maxTrigger = 0f;
		foreach (FrameAnimation animation in animations)
		{
			if (animation != null)
			{
				maxTrigger = Mathf.Max(maxTrigger, animation.triggerTime);
			}
		}
		return Mathf.Max(0f, maxTrigger + delay + animationTime);
	}

	/// <summary>Stops where it is.</summary>
	public void ForceStop()
	{
		running = false;
	}

	/// <summary>Puts every target in its hidden state at once.</summary>
	public void ForceHide()
	{
		running = false;
		foreach (FrameAnimation animation in animations)
		{
			if (animation != null && animation.target != null)
			{
				animation.target.localScale = Vector3.zero;
			}
		}
	}

	/// <summary>Hides at once, so that the next show starts from nothing.</summary>
	public void DoFastHide()
	{
		FillAnimationsFromChildrenIfEmpty();
		ForceHide();
	}

	void Update()
	{
		if (!running)
		{
			return;
		}
		elapsed += Time.deltaTime;
		ApplyFrame();
		if (elapsed >= GetMaxTimeToWait())
		{
			running = false;
		}
	}

	private void ApplyFrame()
	{
		foreach (FrameAnimation animation in animations)
		{
			if (animation == null || animation.target == null)
			{
				continue;
			}
			float progress = Mathf.Clamp01((elapsed - animation.triggerTime - delay) / animationTime);
			float shown = showing ? progress : 1f - progress;
			animation.target.localScale = animation.shownScale * shown;
		}
	}

	private void FillAnimationsFromChildrenIfEmpty()
	{
		if (animations != null && animations.Length > 0)
		{
			return;
		}
		animations = new FrameAnimation[transform.childCount];
		for (int i = 0; i < animations.Length; i++)
		{
			animations[i] = new FrameAnimation();
			animations[i].target = transform.GetChild(i);
		}
	}
}
