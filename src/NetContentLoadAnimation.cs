/*
 * Spins a loader graphic each frame while the loader is shown; the flag starts true, so the
 * spinner runs until HideIfVisible is called.
 */
using UnityEngine;

#pragma warning disable 618

public class NetContentLoadAnimation : MonoBehaviour {

	public GameObject loaderPanel;
	public Transform outerSpinner;

	private bool isLoaderVisible = true;

	void Start() {
		
	}
	
	void Update() {
		if(isLoaderVisible) {
			// Turns 185 degrees per second, independent of frame rate.
			outerSpinner.Rotate(Vector3.forward * (Time.deltaTime * -185f));
		}
	}

	public void HideIfVisible() {
		if(isLoaderVisible) {
			loaderPanel.SetActive(false);
			isLoaderVisible = false;
		}
	}

	public void ShowIfHidden() {
		if(!isLoaderVisible) {
			loaderPanel.SetActive(true);
			isLoaderVisible = true;
		}
	}
	
}
