using UnityEngine;

/// <summary>
/// The expressions (emotes) an attacker can leave on the defender's battle log; the id is sent to
/// the server with "SetBattleExpression".
/// </summary>
public static class Expression
{
	public static readonly int[] expressionID = { 257, 258, 259, 260 };

	/// <summary>Shows the expression on the sprite of target (or of its first child with one).</summary>
	public static void setExpression(Transform target, int id)
	{
		UISprite sprite = target.GetComponentInChildren<UISprite>();
		if (sprite == null)
		{
			sprite = target.GetComponent<UISprite>();
		}
		sprite.spriteName = "HD_expression_" + id;
	}
}
