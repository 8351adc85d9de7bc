/*
 * Returns the font for the current Asian language, loading it once from a Resources prefab named
 * after that language and then caching it.
 */
using UnityEngine;

public class AsianFontLoader : MonoBehaviour 
{
	private UIFont currentAsianFont;


	void Start () 
	{

	}
	
	public UIFont LoadCorrectAsianFont ()
	{
		// Non-Asian languages always get null, and nothing is loaded.
		if(!TextManager.IsAsianLanguage()) return null;

		if (currentAsianFont == null)
		{
			GameObject container = Resources.Load("Prefabs/AsianFontCollection/"+TextManager.currentLanguage.ToString()) as GameObject;
			currentAsianFont = container.GetComponent<AsianFontCollection>().language;

        }
		return currentAsianFont;
	}

}
