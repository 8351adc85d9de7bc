using UnityEngine;
using System.Collections;

/// <summary>
/// Downloads an image from the given address and shows it on the attached UITexture.
/// </summary>

[RequireComponent(typeof(UITexture))]
public class DownloadTexture : MonoBehaviour
{
	/// <summary>
	/// Address of the image to load.
	/// </summary>

	public string url = "http://www.yourwebsite.com/logo.png";

	Texture2D mTex;

	IEnumerator Start()
	{
		WWW www = new WWW(url);
		yield return www;
		mTex = www.texture;
		if (mTex != null)
		{
			UITexture ut = GetComponent<UITexture>();
			ut.mainTexture = mTex;
			ut.MakePixelPerfect();
		}
		www.Dispose();
	}

	/// <summary>
	/// The texture made by the download is not freed along with the request, so this component
	/// destroys it when it goes away.
	/// </summary>
	void OnDestroy () { if (mTex != null) Destroy(mTex); }
}
