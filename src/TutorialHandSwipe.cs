using UnityEngine;

/// <summary>
/// The tutorial hand's drag gesture: from a unit slot up into the battlefield, over and over,
/// until the step that asked for it is done.
/// </summary>
public class TutorialHandSwipe : MonoBehaviour
{
	public Vector3 swipe = new Vector3(0f, 0.5f, 0f);

	public float duration = 1f;

	private Vector3 startPosition;

	private float startTime;

	private bool isAnimating;

	public void StartAnimation(Vector3 fromPosition)
	{
		startPosition = fromPosition;
		startTime = Time.time;
		isAnimating = true;
		transform.position = startPosition;
	}

	public void StopAnimation()
	{
		isAnimating = false;
		transform.localPosition = Vector3.zero;
	}

	private void Update()
	{
		if (isAnimating)
		{
			transform.position = startPosition + swipe * (((Time.time - startTime) % duration) / duration);
		}
	}
}
