// A small replacement of the NGUI UI library, written from the game's calls: input, buttons, sliders, scroll views and layout.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The UI's event camera: the touch being handled and the object under it. Once one is awake,
/// the headless player's clicks come through it: the clicked object becomes the hovered one and
/// gets OnPress(true), OnPress(false) and OnClick, as from the left mouse button; a second click on
/// it within a quarter second also gets OnDoubleClick.
/// </summary>
public class UICamera : MonoBehaviour
{
	/// <summary>-1 the left mouse button or no touch, 0 and up a finger.</summary>
	public static int currentTouchID = -1;

	public static GameObject hoveredObject;

	private static GameObject lastClicked;

	private static float lastClickTime = float.MinValue;

	protected void Awake()
	{
		UnityEngine.Headless.Player.ClickHandler = Click;
	}

	private static void Click(GameObject go)
	{
		currentTouchID = -1;
		hoveredObject = go;
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		if (Time.unscaledTime - lastClickTime < 0.25f && go == lastClicked)
		{
			go.SendMessage("OnDoubleClick", SendMessageOptions.DontRequireReceiver);
		}
		lastClicked = go;
		lastClickTime = Time.unscaledTime;
	}
}

/// <summary>
/// A button. OnClick runs onClick while it is enabled. isEnabled also switches the object's
/// collider (a BoxCollider is added when it has none) and tints the sprite on or under it with
/// defaultColor or disabledColor; normalSprite is that sprite's name.
/// </summary>
public class UIButton : MonoBehaviour
{
	public Color defaultColor = Color.white;

	public Color disabledColor = Color.grey;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField]
	private bool isOn = true;

	[SerializeField]
	private string mNormalSprite;

	public bool isEnabled
	{
		get { return enabled && isOn; }
		set
		{
			if (isOn == value)
			{
				return;
			}
			isOn = value;
			Collider c = NGUITools.Find<Collider>(gameObject);
			if (c == null)
			{
				c = gameObject.AddComponent<BoxCollider>();
			}
			c.enabled = value;
			UISprite s = NGUITools.Find<UISprite>(gameObject, true);
			if (s != null)
			{
				s.color = value ? defaultColor : disabledColor;
			}
		}
	}

	public string normalSprite
	{
		get
		{
			UISprite s = NGUITools.Find<UISprite>(gameObject, true);
			return mNormalSprite ?? (s != null ? s.spriteName : null);
		}
		set
		{
			mNormalSprite = value;
			UISprite s = NGUITools.Find<UISprite>(gameObject, true);
			if (s != null)
			{
				s.spriteName = value;
			}
		}
	}

	public void OnClick()
	{
		if (isEnabled)
		{
			EventDelegate.Execute(onClick);
		}
	}
}

/// <summary>
/// On a click (or, by its trigger, a double click), sends functionName with this object as its argument
/// to target (this object when none), or with includeChildren to target and every object under it.
/// </summary>
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnDoubleClick
	}

	public Trigger trigger;

	public string functionName;

	public bool includeChildren;

	public GameObject target { get; set; }

	public void OnClick()
	{
		Send(Trigger.OnClick);
	}

	public void OnDoubleClick()
	{
		Send(Trigger.OnDoubleClick);
	}

	private void Send(Trigger on)
	{
		UIButton button = NGUITools.Find<UIButton>(gameObject);
		if (on != trigger || !enabled || string.IsNullOrEmpty(functionName) || (button != null && !button.isEnabled))
		{
			return;
		}
		GameObject t = target != null ? target : gameObject;
		Transform[] receivers = includeChildren ? t.GetComponentsInChildren<Transform>() : new[] { t.transform };
		foreach (Transform r in receivers)
		{
			r.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}

/// <summary>
/// A text field. Setting value also shows it on the label on or under the object. Submit runs
/// onSubmit and then sends functionName with the value to eventReceiver, when both are set.
/// </summary>
public class UIInput : MonoBehaviour
{
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	public GameObject eventReceiver { get; set; }

	public string functionName;

	[SerializeField]
	private string mValue = string.Empty;

	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? string.Empty;
			UILabel label = NGUITools.Find<UILabel>(gameObject, true);
			if (label != null)
			{
				label.text = mValue;
			}
		}
	}

	public void Submit()
	{
		EventDelegate.Execute(onSubmit);
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
		{
			eventReceiver.SendMessage(functionName, mValue, SendMessageOptions.DontRequireReceiver);
		}
	}
}

/// <summary>A bar that holds a value from 0 to 1.</summary>
public class UIProgressBar : MonoBehaviour
{
	public UIWidget foregroundWidget;

	[SerializeField]
	private float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}

public class UISlider : UIProgressBar
{
}

/// <summary>
/// Scrolls the widgets of the panel on its object by moving the panel, whose clipOffset moves
/// the other way so that the clip region stays in place on screen.
/// </summary>
public class UIScrollView : MonoBehaviour
{
	/// <summary>Set by the game when a list was refilled; nothing here reads it.</summary>
	public bool firstPress;

	public bool isDragging { get; private set; }

	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		panel.clipOffset -= new Vector2(relative.x, relative.y);
	}

	/// <summary>Shows the top left of the contents.</summary>
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, false);
	}

	/// <summary>
	/// Shows the contents from x (0 left .. 1 right) and y (0 top .. 1 bottom) of the part that
	/// does not fit in the clip region.
	/// </summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		Vector4 clip = p.baseClipRegion;
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		if (clip.z <= 0f || clip.w <= 0f || widgets.Length == 0)
		{
			return;
		}
		Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
		Vector2 max = new Vector2(float.MinValue, float.MinValue);
		foreach (UIWidget w in widgets)
		{
			Vector3 c = NGUITools.PositionIn(transform, w.transform);
			min = new Vector2(Mathf.Min(min.x, c.x - w.width * 0.5f), Mathf.Min(min.y, c.y - w.height * 0.5f));
			max = new Vector2(Mathf.Max(max.x, c.x + w.width * 0.5f), Mathf.Max(max.y, c.y + w.height * 0.5f));
		}
		Vector2 center = new Vector2(clip.x, clip.y) + p.clipOffset;
		Vector2 target = center;
		if (max.x - min.x > clip.z)
		{
			target.x = min.x + x * (max.x - min.x - clip.z) + clip.z * 0.5f;
		}
		if (max.y - min.y > clip.w)
		{
			target.y = max.y - y * (max.y - min.y - clip.w) - clip.w * 0.5f;
		}
		MoveRelative(new Vector3(center.x - target.x, center.y - target.y, 0f));
	}
}

/// <summary>Lets a drag on its object move scrollView.</summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView { get; set; }
}

/// <summary>
/// Lays out its active children in cells, in child order, maxPerLine to a line (0 for one line):
/// Horizontal fills rows left to right, Vertical fills columns top to bottom.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical
	}

	public Arrangement arrangement;

	public int maxPerLine;

	public float cellWidth = 200f;

	public float cellHeight = 200f;

	public void Reposition()
	{
		int a = 0;
		int b = 0;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeSelf)
			{
				continue;
			}
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * a, -cellHeight * b, z)
				: new Vector3(cellWidth * b, -cellHeight * a, z);
			if (++a >= maxPerLine && maxPerLine > 0)
			{
				a = 0;
				++b;
			}
		}
	}
}

/// <summary>Keeps its object at a side of the screen; with runOnlyOnce it switches itself off after one frame.</summary>
public class UIAnchor : MonoBehaviour
{
	public bool runOnlyOnce = true;

	protected void Update()
	{
		if (runOnlyOnce)
		{
			enabled = false;
		}
	}
}

/// <summary>Springs the scroll view above it so that a child comes to the middle of its clip region.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public SpringPanel.OnFinished onFinished;

	public void CenterOn(Transform target)
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(transform);
		if (sv == null || target == null)
		{
			return;
		}
		UIPanel p = sv.panel;
		Vector3 offset = NGUITools.PositionIn(sv.transform, target);
		offset.x -= p.baseClipRegion.x + p.clipOffset.x;
		offset.y -= p.baseClipRegion.y + p.clipOffset.y;
		offset.z = 0f;
		SpringPanel.Begin(sv.gameObject, sv.transform.localPosition - offset, 8f).onFinished = onFinished;
	}
}
