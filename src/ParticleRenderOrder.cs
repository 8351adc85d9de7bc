/*
 * Gives the object's renderer its own copy of the shared material with the configured render
 * queue, and destroys that copy when the object is destroyed.
 */
using System;
using UnityEngine;

public class ParticleRenderOrder : MonoBehaviour
{
	private void Start()
	{
		Renderer renderer = base.GetComponent<Renderer>();
		if (renderer == null)
		{
			ParticleSystem particles = base.GetComponent<ParticleSystem>();
			if (particles != null)
			{
				renderer = particles.GetComponent<Renderer>();
			}
		}
		if (renderer != null)
		{
			// Copying keeps the queue change off other renderers that share the material.
			this.mMat = new Material(renderer.sharedMaterial);
			this.mMat.renderQueue = this.renderQueue;
			renderer.material = this.mMat;
		}
	}

	private void OnDestroy()
	{
		if (this.mMat != null)
		{
			UnityEngine.Object.Destroy(this.mMat);
		}
	}

	private Material mMat;

	public int renderQueue = 3000;
}
