/*
 * Makes two copies of the renderer's shared material, one for each render queue, and lets callers
 * switch the renderer between them. Without a renderer, switching does nothing.
 */
using System;
using UnityEngine;

public class ParticleRenderOrderSwitcher : MonoBehaviour
{
	private void Start()
	{
		this.ren = base.GetComponent<Renderer>();
		if (this.ren == null)
		{
			this.sys = base.GetComponent<ParticleSystem>();
			if (this.sys != null)
			{
				this.ren = this.sys.GetComponent<Renderer>();
			}
		}
		if (this.ren != null)
		{
			this.mMat1 = new Material(this.ren.sharedMaterial);
			this.mMat1.renderQueue = this.renderQueue1;
			this.mMat2 = new Material(this.ren.sharedMaterial);
			this.mMat2.renderQueue = this.renderQueue2;
		}
		// The renderer starts on the first copy, which uses renderQueue1.
		this.DoRenderOrderChange(true);
	}

	private void DoRenderOrderChange(bool flag)
	{
		if (this.ren != null)
		{
			// true selects the renderQueue1 copy and false the renderQueue2 copy.
			if (flag)
			{
				this.ren.material = this.mMat1;
			}
			else
			{
				this.ren.material = this.mMat2;
			}
		}
	}

	public void SwitchRenderOrder(bool flag)
	{
		this.DoRenderOrderChange(flag);
	}

	/// <summary>
	/// Destroys both copies together with the renderer's current material.
	/// </summary>
	private void OnDestroy()
	{
		if (this.mMat1 != null)
		{
			UnityEngine.Object.Destroy(this.mMat1);
		}
		if (this.mMat2 != null)
		{
			UnityEngine.Object.Destroy(this.mMat2);
		}
		if (this.ren != null && this.ren.material != null)
		{
			UnityEngine.Object.Destroy(this.ren.material);
		}
	}

	private Renderer ren;

	private Material mMat1;

	private Material mMat2;

	public int renderQueue1 = 3000;

	public int renderQueue2 = 2995;

	private ParticleSystem sys;
}
