/*
 * StartSelectedBuildingTween stores the target and the range diameter, then each Update advances
 * the pulse clock and Follow puts the ring under the target at a fixed height and scales it; a
 * target that is gone stops and hides the ring.
 */
using UnityEngine;

/// <summary>
/// The ring under the selected building (tag "SelectedBuilding"): it shows the building's shooting
/// range and pulses while shown.
/// </summary>
public class SelectedBuilding : MonoBehaviour
{
	private const float pulseSpeed = 2f;
	private const float pulseAmount = 0.05f;

	private Transform followTarget;
	private float rangeDiameter;
	private float pulseTime;
	private bool isTweening;

	public void StartSelectedBuildingTween(float shootingDistance, Transform target)
	{
		followTarget = target;
		rangeDiameter = shootingDistance * 2f;
		pulseTime = 0f;
		isTweening = true;
		gameObject.SetActive(true);
		Follow();
	}

	public void StopSelectedBuildingTween()
	{
		isTweening = false;
		followTarget = null;
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (!isTweening)
		{
			return;
		}

		pulseTime += Time.deltaTime;
		Follow();
	}

	private void Follow()
	{
		if (followTarget == null)
		{
			StopSelectedBuildingTween();
			return;
		}

		// The scale swings 5% around the diameter, one full cycle a second: a shooting distance of
		// 10 gives 20, varying from 19 to 21.
		float scale = rangeDiameter * (1f + pulseAmount * Mathf.Sin(pulseTime * pulseSpeed * Mathf.PI));
		transform.position = new Vector3(followTarget.position.x, 0.1f, followTarget.position.z);
		transform.localScale = new Vector3(scale, 1f, scale);
	}
}
