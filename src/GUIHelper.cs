using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Helpers the screens share: three-part bars, the Asian font switch, click throttling, tab
/// looks, banners, buttons and the chat's context-menu buttons.
/// </summary>
public static class GUIHelper
{
	/// <summary>Taps on one menu closer together than this (seconds) count as one.</summary>
	public const float minTimeBetweenClicks = 0.2f;

	public const string transparentTabSpriteName = "HD_tab_transparent";
	public const string visibleTabSpriteName = "HD_tab_visible";
	public const int nonActiveTabSpriteHeight = 64;
	public const int activeTabSpriteHeight = 76;

	public const string visitButtonName = "Button - Visit";
	public const string viewAllianceButtonName = "Button - View Alliance";
	public const string reportButtonName = "Button - Report";

	// The full size of each bar's middle part, taken the first time the bar is set.
	private static readonly ConditionalWeakTable<UISprite, StrongBox<int>> fullBarSizes = new ConditionalWeakTable<UISprite, StrongBox<int>>();

	/// <summary>
	/// Whether a tap now is far enough from the last accepted one; if so it becomes the last one.
	/// Real time is used, so taps work while the game is paused.
	/// </summary>
	public static bool IsGoodClickTimeFor(ref float lastClickTime)
	{
		float now = Time.realtimeSinceStartup;
		if (lastClickTime > 0f && now >= lastClickTime && now - lastClickTime < minTimeBetweenClicks)
		{
			return false;
		}
		lastClickTime = now;
		return true;
	}

	/// <summary>Gives the label the Asian font when the current language needs one (font not null).</summary>
	public static void ChangeToAsianFontIfNeeded(UILabel label, UIFont font)
	{
		if (label != null && font != null && TextManager.IsAsianLanguage())
		{
			label.bitmapFont = font;
		}
	}

	/// <summary>The left cap, middle and right cap of the bar under barParent ("Foreground - 1..3").</summary>
	public static UISprite[] GetUISpritesOfThreePartBar(Transform barParent)
	{
		UISprite[] sprites = new UISprite[3];
		for (int i = 0; i < 3; i++)
		{
			sprites[i] = barParent.Find("Foreground - " + (i + 1)).GetComponent<UISprite>();
		}
		return sprites;
	}

	/// <summary>
	/// Fills a horizontal bar of three sprites (left cap, stretching middle, right cap) to value
	/// (0..1): the middle gets that share of its full width and the right cap follows its end; at
	/// zero the bar is hidden.
	/// </summary>
	public static void SetValueForThreePartBar(UISprite[] sprites, float value)
	{
		value = Mathf.Clamp01(value);
		int full = GetFullSize(sprites[1], sprites[1].width);
		sprites[1].width = Mathf.Max(1, Mathf.RoundToInt(full * value));
		Vector3 end = sprites[1].transform.localPosition;
		end.x += sprites[1].width;
		sprites[2].transform.localPosition = new Vector3(end.x, sprites[2].transform.localPosition.y, sprites[2].transform.localPosition.z);
		ShowBar(sprites, value > 0f);
	}

	/// <summary>The same for a vertical bar: bottom cap, middle (height) and top cap.</summary>
	public static void SetValueForThreePartVerticalBar(UISprite[] sprites, float value)
	{
		value = Mathf.Clamp01(value);
		int full = GetFullSize(sprites[1], sprites[1].height);
		sprites[1].height = Mathf.Max(1, Mathf.RoundToInt(full * value));
		Vector3 end = sprites[1].transform.localPosition;
		end.y += sprites[1].height;
		sprites[2].transform.localPosition = new Vector3(sprites[2].transform.localPosition.x, end.y, sprites[2].transform.localPosition.z);
		ShowBar(sprites, value > 0f);
	}

	/// <summary>Sets the sprite and gives it the picture's own size.</summary>
	public static void SetSpriteNameAndSnap(UISprite sprite, string spriteName)
	{
		sprite.spriteName = spriteName;
		sprite.MakePixelPerfect();
	}

	/// <summary>Shows an alliance's banner and frame (numbers from 1); snap gives them their picture's size.</summary>
	public static void SetBannerAndFrame(UISprite banner, UISprite frame, int bannerNumber, int frameNumber, bool snap = false)
	{
		banner.spriteName = SpriteNameHelper.GetAllianceBannerSpriteName(bannerNumber);
		frame.spriteName = SpriteNameHelper.GetAllianceFrameSpriteName(frameNumber);
		banner.color = Color.white;
		frame.color = Color.white;
		if (snap)
		{
			banner.MakePixelPerfect();
			frame.MakePixelPerfect();
		}
	}

	/// <summary>Gives a button (and its "Background") another sprite.</summary>
	public static void ChangeButtonSpritesTo(GameObject button, string spriteName)
	{
		button.GetComponent<UIButton>().normalSprite = spriteName;
		Transform background = button.transform.Find("Background");
		if (background != null)
		{
			background.GetComponent<UISprite>().spriteName = spriteName;
		}
	}

	/// <summary>Enables or disables a basic button (greyed out and not tappable when off).</summary>
	public static void UpdateBasicButtonState(GameObject button, bool isOn)
	{
		button.GetComponent<UIButton>().isEnabled = isOn;
	}

	/// <summary>Disables the buttons under parent that have nothing to do (no message to send).</summary>
	public static void DisableBasicButtonIfNeeded(GameObject parent)
	{
		foreach (UIButtonMessage message in parent.GetComponentsInChildren<UIButtonMessage>())
		{
			if (string.IsNullOrEmpty(message.functionName))
			{
				UpdateBasicButtonState(message.gameObject, false);
			}
		}
	}

	/// <summary>Stretches the vignette's sprite to the screen's width (its height stays).</summary>
	public static void AdjustVignette(GameObject vignette)
	{
		UISprite sprite = vignette.GetComponent<UISprite>();
		sprite.width = Mathf.CeilToInt(sprite.height * AspectRatioHelper.GetAr());
	}

	/// <summary>
	/// Adds a button to a context menu: a copy of clonableButton beside it, named buttonName, which
	/// sends functionName (to the template's target, else to the nearest parent that handles it) and
	/// shows text.
	/// </summary>
	public static GameObject CreateButtonForContextMenu(GameObject clonableButton, string buttonName, string functionName, string text, UIFont asianFont)
	{
		GameObject button = NGUITools.AddChild(clonableButton.transform.parent.gameObject, clonableButton);
		button.name = buttonName;
		button.SetActive(true);
		UIButtonMessage message = button.GetComponent<UIButtonMessage>();
		message.functionName = functionName;
		message.target = clonableButton.GetComponent<UIButtonMessage>().target;
		if (message.target == null)
		{
			message.target = FindReceiver(clonableButton.transform.parent, functionName);
		}
		UILabel label = button.transform.Find("Label").GetComponent<UILabel>();
		ChangeToAsianFontIfNeeded(label, asianFont);
		label.text = text;
		return button;
	}

	private static GameObject FindReceiver(Transform start, string functionName)
	{
		for (Transform t = start; t != null; t = t.parent)
		{
			foreach (MonoBehaviour behaviour in t.GetComponents<MonoBehaviour>())
			{
				if (behaviour.GetType().GetMethod(functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
				{
					return t.gameObject;
				}
			}
		}
		return null;
	}

	private static int GetFullSize(UISprite middle, int currentSize)
	{
		return fullBarSizes.GetValue(middle, m => new StrongBox<int>(currentSize)).Value;
	}

	private static void ShowBar(UISprite[] sprites, bool visible)
	{
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].enabled = visible;
		}
	}
}
