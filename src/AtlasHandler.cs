/*
 * Finds the greyscale and highlight variants of an atlas by name suffix in arrays set in the
 * inspector.
 */
using UnityEngine;
using System;

public class AtlasHandler : MonoBehaviour {

	public UIAtlas [] greyScales;
	public UIAtlas [] highlights;

	public UIAtlas Atlas_Unit;
	public UIAtlas Atlas_Banners;
	public UIAtlas Atlas_Shop;
    public UIAtlas Atlas_Vip;
    public UIAtlas Atlas_Card;

	public UIAtlas GetGreyScaledAtlasWithNormal(UIAtlas currentAtlas)
	{
		// Matches the name with a "_grey" suffix; a missing match is logged and null is returned.
		UIAtlas retAtlas =  Array.Find(greyScales, item => item.name == currentAtlas.name+"_grey");

		if (retAtlas == null)
			Debug.Log ("Cannot find greyscaled atlas!!!");

		return retAtlas;
	}

	public UIAtlas GetHiglightedAtlas(UIAtlas currentAtlas)
	{
		// A null atlas returns null without searching.
		if(currentAtlas != null)
		{
			UIAtlas retAtlas =  Array.Find(highlights, item => item.name == currentAtlas.name+"_highlight");

			if (retAtlas == null)
				Debug.Log ("Cannot find highlight atlas!!!");

            return retAtlas;
		}


		return null;
	}
}
