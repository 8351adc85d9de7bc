/*
 * Holds the font that a language-specific prefab supplies to the loader.
 */
using UnityEngine;

public class AsianFontCollection : MonoBehaviour 
{
	public UIFont language;
}
