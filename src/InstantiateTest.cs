/*
 * Runs a particle stress test on every physics step once a one-second start delay has passed.
 * Start fills pools of 500 instances: two pools (high and low) when lowHighParticleTest is set,
 * otherwise one pool. FixedUpdate then plays one pooled instance per step and advances through the
 * pool in a cycle, or spawns a fresh copy each step when useInstantiate is set. Start and
 * FixedUpdate both read lowHighParticleTest, so it must keep its Start-time value, because only
 * the pools for that mode exist. highFlag and useInstantiate are read every step and can be
 * switched while running.
 */
using UnityEngine;

public class InstantiateTest : MonoBehaviour {

	// to test if instantiate causes a major performance impact
	public GameObject particleGameObjectForInstantiate;
	public GameObject particleGameObjectForNotInstantiate;
	private int counter = 0;
	private ParticleSetInactive[] particles;
	private int particlesIndex = 0;
	public bool useInstantiate = false;
	
	// to test if low effects and high effects make a difference
	public GameObject particleGameObjectHigh;
	public GameObject particleGameObjectLow;
	public bool lowHighParticleTest = false;
	public bool highFlag = false;
	private ParticleSetInactive[] particlesHigh;
	private int particlesHighIndex = 0;
	/// <summary>
	/// Read from the duration of the prefab's "Hit" child particle system in Start and passed on to
	/// each play call; stays 0 when there is no such child or no particle system on it.
	/// </summary>
	private float particlesHighDelayToSetInactive = 0;
	private ParticleSetInactive[] particlesLow;
	private int particlesLowIndex = 0;
	private float particlesLowDelayToSetInactive = 0;
	
	// delay before the test starts
	private float delayToStart = 1.0f;
	
	void Awake()
	{
		ControllerHelper.Init();
	}
	
	// Use this for initialization
	void Start () {
		if (lowHighParticleTest)
		{
	        // Every pooled object is created up front, so the per-step cost in FixedUpdate
	        // excludes instantiation.
	        particlesHigh = new ParticleSetInactive[500];
	        for (int i = 0;i<particlesHigh.Length;i++)
	        {
	            particlesHigh[i] = (Instantiate(particleGameObjectHigh, Vector3.zero, particleGameObjectHigh.transform.rotation) as GameObject).GetComponent<ParticleSetInactive>();
	        }
								
	        particlesLow = new ParticleSetInactive[500];
	        for (int i = 0; i < particlesLow.Length; i++)
	        {
	            particlesLow[i] = (Instantiate(particleGameObjectLow, Vector3.zero, particleGameObjectLow.transform.rotation) as GameObject).GetComponent<ParticleSetInactive>();
	        }
	
	        // FindChild looks only at the prefab's direct children named "Hit", not deeper
	        // descendants.
	        Transform t = particleGameObjectHigh.transform.FindChild("Hit");
	        if (t != null && t.GetComponent<ParticleSystem>() != null)
	        {
	                particlesHighDelayToSetInactive = t.GetComponent<ParticleSystem>().duration;
	        }

	        t = particleGameObjectLow.transform.FindChild("Hit");
	        if (t != null && t.GetComponent<ParticleSystem>() != null)
	        {
	                particlesLowDelayToSetInactive = t.GetComponent<ParticleSystem>().duration;
	        }
		
		}
		else
		{
			particles = new ParticleSetInactive[500];
	        for (int i = 0;i<particles.Length;i++)
	        {
	            particles[i]= (Instantiate(particleGameObjectForNotInstantiate, Vector3.zero, particleGameObjectForNotInstantiate.transform.rotation) as GameObject).GetComponent<ParticleSetInactive>();
	        }
		}
	}
	
	void FixedUpdate () {
		if (delayToStart > 0)
		{
			delayToStart -= Time.deltaTime;
			return;
		}
		
		if (lowHighParticleTest)
		{
		    // Any integer modulo 1 is 0, so this branch runs on every step and counter never
		    // filters anything.
		    if (counter % 1 == 0)
		    {
		        if (highFlag)
		        {
		        	particlesHigh[particlesHighIndex].PlayBattleCardParticle(Vector3.zero, particlesHighDelayToSetInactive);
		            particlesHighIndex++;
		            // Wraps the index, so after slot 499 the next step plays slot 0 again and each
		            // object is replayed every 500 steps.
		            particlesHighIndex = particlesHighIndex % particlesHigh.Length;
		        }
		        else
		        {
		            particlesLow[particlesLowIndex].PlayBattleCardParticle(Vector3.zero, particlesLowDelayToSetInactive);
		            particlesLowIndex++;
		            particlesLowIndex = particlesLowIndex % particlesLow.Length;
		        }
		    }
		}
		else
		{
		    if (counter % 1 == 0)
		    { 
				if (!useInstantiate)
				{
				particles[particlesIndex].PlayNormalParticle(Vector3.zero);
	            particlesIndex++;
	            particlesIndex = particlesIndex % particles.Length;
				}
		        else
		        {
		            // A new object is created on each step and the returned reference is not kept.
		            Instantiate(particleGameObjectForInstantiate, Vector3.zero, particleGameObjectForInstantiate.transform.rotation);
		        }
		    }
		}
		counter++;
	}
}
