// A small replacement of the NGUI UI library, written from the game's calls: tweens, the spring panel and the typewriter.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves a value from "from" to "to" over duration seconds of game time, linearly, after delay.
/// A Once tween ends by disabling itself and running onFinished (one-shot entries are removed)
/// and then eventReceiver.SendMessage(callWhenFinished); Loop restarts, PingPong turns back.
/// </summary>
[UnityEngine.Headless.AddedAtRuntime]
public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong
	}

	public Style style;

	public float delay;

	public float duration = 1f;

	public List<EventDelegate> onFinished = new List<EventDelegate>();

	public GameObject eventReceiver { get; set; }

	public string callWhenFinished;

	private float factor;

	private float direction = 1f;

	private float delayLeft;

	/// <summary>Applies the value at factor (0 = from, 1 = to).</summary>
	protected abstract void Sample(float factor);

	protected void Update()
	{
		if (delayLeft > 0f)
		{
			delayLeft -= Time.deltaTime;
			return;
		}
		factor += (duration > 0f ? Time.deltaTime / duration : 1f) * direction;
		if (style == Style.Loop)
		{
			factor -= Mathf.Floor(factor);
		}
		else if (style == Style.PingPong && (factor > 1f || factor < 0f))
		{
			factor = factor > 1f ? 2f - factor : -factor;
			direction = -direction;
		}
		else if (style == Style.Once && (direction > 0f ? factor >= 1f : factor <= 0f))
		{
			factor = Mathf.Clamp01(factor);
			Sample(factor);
			enabled = false;
			EventDelegate.Execute(onFinished);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}
			return;
		}
		Sample(factor);
	}

	/// <summary>Plays forward from where it is; a tween already at its end starts again.</summary>
	public void PlayForward()
	{
		direction = 1f;
		if (factor >= 1f)
		{
			factor = 0f;
		}
		delayLeft = delay;
		enabled = true;
	}

	/// <summary>
	/// The T on go (added when missing), set to run once from its start over duration; a zero
	/// duration applies the end value at once and finishes on the next frame.
	/// </summary>
	protected static T BeginTween<T>(GameObject go, float duration) where T : UITweener
	{
		T t = NGUITools.Find<T>(go);
		if (t == null)
		{
			t = go.AddComponent<T>();
		}
		t.style = Style.Once;
		t.duration = duration;
		t.eventReceiver = null;
		t.callWhenFinished = null;
		t.factor = 0f;
		t.direction = 1f;
		t.delayLeft = t.delay;
		t.enabled = true;
		return t;
	}

	protected void BeginAtOnce()
	{
		if (duration <= 0f)
		{
			Sample(1f);
		}
	}
}

/// <summary>Tweens the alpha of the panel on its object, or else of the first widget on or under it.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;

	public float to = 1f;

	public float value
	{
		get
		{
			UIPanel p = NGUITools.Find<UIPanel>(gameObject);
			UIWidget w = NGUITools.Find<UIWidget>(gameObject, true);
			return p != null ? p.alpha : w != null ? w.alpha : 1f;
		}
		set
		{
			UIPanel p = NGUITools.Find<UIPanel>(gameObject);
			UIWidget w = NGUITools.Find<UIWidget>(gameObject, true);
			if (p != null)
			{
				p.alpha = value;
			}
			else if (w != null)
			{
				w.alpha = value;
			}
		}
	}

	protected override void Sample(float factor)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha t = BeginTween<TweenAlpha>(go, duration);
		t.from = t.value;
		t.to = alpha;
		t.BeginAtOnce();
		return t;
	}
}

/// <summary>Tweens the local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;

	public Vector3 to;

	public Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void Sample(float factor)
	{
		value = Vector3.Lerp(from, to, factor);
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition t = BeginTween<TweenPosition>(go, duration);
		t.from = t.value;
		t.to = pos;
		t.BeginAtOnce();
		return t;
	}
}

/// <summary>Tweens the local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;

	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void Sample(float factor)
	{
		value = Vector3.Lerp(from, to, factor);
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale t = BeginTween<TweenScale>(go, duration);
		t.from = t.value;
		t.to = scale;
		t.BeginAtOnce();
		return t;
	}
}

/// <summary>Tweens the colour of the first widget on or under its object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;

	public Color to = Color.white;

	public Color value
	{
		get
		{
			UIWidget w = NGUITools.Find<UIWidget>(gameObject, true);
			return w != null ? w.color : Color.white;
		}
		set
		{
			UIWidget w = NGUITools.Find<UIWidget>(gameObject, true);
			if (w != null)
			{
				w.color = value;
			}
		}
	}

	protected override void Sample(float factor)
	{
		value = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor t = BeginTween<TweenColor>(go, duration);
		t.from = t.value;
		t.to = color;
		t.BeginAtOnce();
		return t;
	}
}

/// <summary>Tweens the local rotation through its Euler angles.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;

	public Vector3 to;

	public Quaternion value
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void Sample(float factor)
	{
		value = Quaternion.Euler(Vector3.Lerp(from, to, factor));
	}

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation t = BeginTween<TweenRotation>(go, duration);
		t.from = t.value.eulerAngles;
		t.to = rot.eulerAngles;
		t.BeginAtOnce();
		return t;
	}
}

/// <summary>
/// Springs its object's local position to target (the panel's clipOffset follows so that the
/// clip region stays in place), then disables itself and calls onFinished.
/// </summary>
[UnityEngine.Headless.AddedAtRuntime]
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public OnFinished onFinished;

	private Vector3 target;

	private float strength = 10f;

	protected void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * Time.deltaTime));
		if ((after - target).sqrMagnitude < 0.01f)
		{
			after = target;
			enabled = false;
		}
		transform.localPosition = after;
		UIPanel panel = NGUITools.Find<UIPanel>(gameObject);
		if (panel != null)
		{
			panel.clipOffset -= new Vector2(after.x - before.x, after.y - before.y);
		}
		if (!enabled && onFinished != null)
		{
			onFinished();
		}
	}

	/// <summary>The SpringPanel on go (added when missing), started toward pos; onFinished is cleared.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = NGUITools.Find<SpringPanel>(go);
		if (sp == null)
		{
			sp = go.AddComponent<SpringPanel>();
		}
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}

/// <summary>
/// Stands for the label on its object being typed out at charsPerSecond: the label keeps its
/// whole text, and the effect removes itself once the typing time is over. Destroying it early
/// is how the game skips the typing.
/// </summary>
[UnityEngine.Headless.AddedAtRuntime]
public class TypewriterEffect : MonoBehaviour
{
	public int charsPerSecond = 20;

	private float elapsed;

	protected void Update()
	{
		elapsed += Time.deltaTime;
		UILabel label = NGUITools.Find<UILabel>(gameObject);
		if (label == null || elapsed * charsPerSecond >= label.text.Length)
		{
			Destroy(this);
		}
	}
}
