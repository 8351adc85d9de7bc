/*
 * Holds fixed, opaque RGB colours shared by the screens and turns a colour into NGUI's inline text
 * tag. Each field is static readonly, so callers share one value that cannot be reassigned;
 * changing one here restyles every screen that uses it. ColorToNguiHex works on its own: through
 * Color32 it turns each channel into a byte from 0 to 255 and writes it as two lower-case hex
 * digits. The tag can be put in front of text in a label to colour what follows.
 */
using UnityEngine;

/// <summary>
/// The game's named UI colours, and NGUI's inline colour tag for a colour.
/// </summary>
public static class ColorHelper
{
	public static readonly Color plainWhite = new Color(1f, 1f, 1f);
	public static readonly Color negativeRed = new Color(0.93f, 0.2f, 0.2f);
	public static readonly Color positiveGreen = new Color(0.45f, 0.85f, 0.2f);
	public static readonly Color positivePopupText = new Color(0.55f, 0.95f, 0.35f);
	public static readonly Color nameYellow = new Color(1f, 0.85f, 0.25f);
	public static readonly Color goldenIapColor = new Color(1f, 0.8f, 0.2f);
	public static readonly Color upgradeOrange = new Color(1f, 0.6f, 0.1f);
	public static readonly Color cooldownOrange = new Color(1f, 0.5f, 0.15f);
	public static readonly Color disabledGreyShop = new Color(0.55f, 0.55f, 0.55f);
	public static readonly Color chatTimeStamp = new Color(0.6f, 0.65f, 0.7f);
	public static readonly Color donatedBy = new Color(0.5f, 0.8f, 1f);
	public static readonly Color AlliancePopupText = new Color(0.45f, 0.75f, 1f);
	public static readonly Color battleFortifyBlue = new Color(0.2f, 0.55f, 1f);
	public static readonly Color selectDefenceUnitColor = new Color(0.4f, 0.9f, 0.4f);
	public static readonly Color tutorialTextBasic = new Color(0.2f, 0.2f, 0.2f);
	public static readonly Color tutorialTextHighlight = new Color(0.8f, 0.3f, 0.05f);
	public static readonly Color warMasterForBlackBGColor = new Color(1f, 0.75f, 0.2f);
	public static readonly Color warMasterForBlueBGColor = new Color(1f, 0.9f, 0.4f);

	/// <summary>The colour as NGUI's inline tag "[rrggbb]" (lower-case hex, alpha left out).</summary>
	public static string ColorToNguiHex(Color color)
	{
		// The Color32 conversion clamps each channel to 0..1 before scaling it to a byte. For
		// example, negativeRed (0.93, 0.2, 0.2) becomes 237, 51, 51, which gives the tag
		// "[ed3333]".
		Color32 c = color;
		return "[" + c.r.ToString("x2") + c.g.ToString("x2") + c.b.ToString("x2") + "]";
	}
}
