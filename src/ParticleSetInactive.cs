using System;
using UnityEngine;

/// <summary>
/// A pooled effect: it is moved where it is needed, its particle systems play, and the object
/// switches itself off when they are done, ready to be played again.
/// </summary>
public class ParticleSetInactive : MonoBehaviour
{
	/// <summary>A battle card's effect, kept on for the card's own delay.</summary>
	public void PlayBattleCardParticle(Vector3 position, float delayToSetInactive)
	{
		Play(position, delayToSetInactive);
	}

	/// <summary>An effect that stays on as long as its longest particle system lasts.</summary>
	public void PlayNormalParticle(Vector3 position)
	{
		float duration = 0f;
		foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
		{
			duration = Mathf.Max(duration, ps.duration);
		}
		Play(position, duration);
	}

	private void Play(Vector3 position, float delayToSetInactive)
	{
		CancelInvoke("SetInactive");
		transform.position = position;
		gameObject.SetActive(true);
		foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
		{
			ps.Play();
		}
		Invoke("SetInactive", delayToSetInactive);
	}

	private void SetInactive()
	{
		gameObject.SetActive(false);
	}
}
