// A small replacement of the NGUI UI library, written from the game's calls: widgets, panels, atlases and fonts.
using System;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>Something drawn on the UI: colour, alpha, depth and size.</summary>
public class UIWidget : MonoBehaviour
{
	[SerializeField]
	protected int mWidth = 100;

	[SerializeField]
	protected int mHeight = 100;

	public Color color { get; set; } = Color.white;

	public int depth { get; set; }

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = value; }
	}

	public virtual int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}

	public Vector2 localSize
	{
		get { return new Vector2(width, height); }
	}

	/// <summary>The alpha it is drawn with: its own times that of the panels above it.</summary>
	internal float finalAlpha
	{
		get
		{
			UIPanel p = NGUITools.FindInParents<UIPanel>(transform);
			return p != null ? alpha * p.finalAlpha : alpha;
		}
	}

	/// <summary>Enabled, active and not fully transparent.</summary>
	public bool isVisible
	{
		get { return enabled && gameObject.activeInHierarchy && finalAlpha > 0.001f; }
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	public virtual void MakePixelPerfect()
	{
	}
}

/// <summary>
/// A text label. The text is kept as given (NGUI colour codes included); its height follows
/// the text: lines of fontSize, wrapped at the width.
/// </summary>
public class UILabel : UIWidget
{
	[SerializeField]
	private string mText = string.Empty;

	[SerializeField]
	private int mFontSize = 16;

	public int spacingX { get; set; }

	public UIFont bitmapFont { get; set; }

	public string text
	{
		get { return mText; }
		set { mText = value ?? string.Empty; ProcessText(); }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = value; ProcessText(); }
	}

	/// <summary>Brings the height up to date with the text.</summary>
	public void ProcessText()
	{
		if (mText.Length == 0)
		{
			return;
		}
		int perLine = Math.Max(1, width / Math.Max(1, mFontSize / 2 + spacingX));
		int lines = 0;
		foreach (string line in Regex.Replace(mText, @"\[([0-9a-fA-F]{6}|-)\]", string.Empty).Split('\n'))
		{
			lines += Math.Max(1, (line.Length + perLine - 1) / perLine);
		}
		mHeight = lines * mFontSize;
	}
}

/// <summary>A sprite: the name of a picture in an atlas.</summary>
public class UISprite : UIWidget
{
	[SerializeField] private UIAtlas mAtlas;
	private static UIAtlas blankAtlas;

	/// <summary>A sprite the scene gave no atlas draws from a blank placeholder atlas (missing art).</summary>
	public UIAtlas atlas
	{
		get
		{
			if (mAtlas != null)
			{
				return mAtlas;
			}
			if (blankAtlas == null)
			{
				GameObject holder = new GameObject("Blank atlas");
				DontDestroyOnLoad(holder);
				blankAtlas = holder.AddComponent<UIAtlas>();
			}
			return blankAtlas;
		}
		set { mAtlas = value; }
	}

	public string spriteName { get; set; }
}

/// <summary>A widget that draws a whole texture.</summary>
public class UITexture : UIWidget
{
	public Texture mainTexture { get; set; }

	public Material material { get; set; }

	public Shader shader { get; set; }

	/// <summary>Takes the size of the texture.</summary>
	public override void MakePixelPerfect()
	{
		if (mainTexture != null)
		{
			SetDimensions(mainTexture.width, mainTexture.height);
		}
	}
}

/// <summary>A sprite atlas; the game tells atlases apart by name.</summary>
public class UIAtlas : MonoBehaviour
{
}

/// <summary>A bitmap font.</summary>
public class UIFont : MonoBehaviour
{
}

/// <summary>
/// Holds widgets: an alpha that multiplies theirs, a depth and a clip region (x, y centre and
/// z, w size; zero size clips nothing) moved by clipOffset as scroll views move the panel.
/// </summary>
public class UIPanel : MonoBehaviour
{
	public float alpha { get; set; } = 1f;

	public int depth { get; set; }

	public Vector4 baseClipRegion { get; set; }

	public Vector2 clipOffset { get; set; }

	public GameObject cachedGameObject
	{
		get { return gameObject; }
	}

	internal float finalAlpha
	{
		get
		{
			UIPanel p = transform.parent != null ? NGUITools.FindInParents<UIPanel>(transform.parent) : null;
			return p != null ? alpha * p.finalAlpha : alpha;
		}
	}

	/// <summary>Whether the widget is visible and inside the clip region.</summary>
	public bool IsVisible(UIWidget w)
	{
		Vector4 clip = baseClipRegion;
		if (!w.isVisible || clip.z <= 0f || clip.w <= 0f)
		{
			return w.isVisible;
		}
		Vector3 p = NGUITools.PositionIn(transform, w.transform);
		return Mathf.Abs(p.x - clip.x - clipOffset.x) <= (clip.z + w.width) * 0.5f
			&& Mathf.Abs(p.y - clip.y - clipOffset.y) <= (clip.w + w.height) * 0.5f;
	}
}

/// <summary>The root of the UI; manualHeight is the UI's height in its own units.</summary>
public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}
