using UnityEngine;

/// <summary>
/// The highlighted copy of the XP bar that flashes on an XP gain: it fades from full to nothing
/// over the flash time and then removes itself.
/// </summary>
public class XPFlasher : MonoBehaviour
{
	private const float flashTime = 0.6f;

	private UISprite sprite;
	private float startTime;

	void Start()
	{
		sprite = GetComponent<UISprite>();
		startTime = Time.time;
	}

	void Update()
	{
		float done = (Time.time - startTime) / flashTime;
		if (done >= 1f)
		{
			Destroy(gameObject);
			return;
		}
		sprite.alpha = 1f - done;
	}
}
