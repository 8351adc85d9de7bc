// Stands in for the iTween animation plugin: moves, scales or shakes its object over frames, then removes itself.
using System;
using System.Collections;
using UnityEngine;

[UnityEngine.Headless.AddedAtRuntime]
public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only none and pingPong exist here; iTween also has a loop type, which restarts from the
	/// start on each cycle.
	/// </summary>
	public enum LoopType { none, pingPong }

	private enum Kind { Move, Scale, Shake }

	private static readonly System.Random random = new System.Random();

	private Kind kind;
	private Vector3 from, to;
	private float time, elapsed;
	private bool launched, isLocal, easeInOut;
	private LoopType loopType;
	private string onComplete;
	private GameObject onCompleteTarget;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		// The position must be a Vector3 here; iTween also takes a Transform for it.
		Launch(target, args, Kind.Move, (Vector3)args["position"]);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Scale, (Vector3)args["scale"]);
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		ScaleTo(target, Hash("scale", scale, "time", time));
	}

	public static void ShakePosition(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Shake, (Vector3)args["amount"]);
	}

	private static void Launch(GameObject target, Hashtable args, Kind kind, Vector3 value)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.launched = true;
		tween.kind = kind;
		tween.to = value;
		tween.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.isLocal = args["islocal"] is bool isLocal && isLocal;
		tween.loopType = args["loopType"] is LoopType loopType ? loopType : LoopType.none;
		// Any easeType other than easeInOutQuad gives linear motion here, while iTween eases by
		// each of its named types and uses easeOutExpo when none is given.
		tween.easeInOut = "easeInOutQuad".Equals(args["easeType"]);
		tween.onComplete = args["oncomplete"] as string;
		tween.onCompleteTarget = args["oncompletetarget"] as GameObject ?? target;
		tween.from = kind == Kind.Scale ? target.transform.localScale : tween.Position;
	}

	private Vector3 Position
	{
		get { return isLocal ? transform.localPosition : transform.position; }
		set
		{
			if (isLocal)
				transform.localPosition = value;
			else
				transform.position = value;
		}
	}

	void Update()
	{
		// One that no tween call started (the engine adds a component GetComponent asks for) goes away untouched.
		if (!launched)
		{
			Destroy(this);
			return;
		}
		elapsed += Time.deltaTime;
		float p = time > 0f ? elapsed / time : 1f;
		if (loopType == LoopType.pingPong)
			p = p % 2f > 1f ? 2f - p % 2f : p % 2f;
		else if (p > 1f)
			p = 1f;
		if (easeInOut)
			p = p < 0.5f ? 2f * p * p : -1f + (4f - 2f * p) * p;

		if (kind == Kind.Scale)
			transform.localScale = from + (to - from) * p;
		else if (kind == Kind.Move)
			Position = from + (to - from) * p;
		else
			Position = p < 1f ? from + new Vector3(to.x * Shake(), to.y * Shake(), to.z * Shake()) * (1f - p) : from;

		if (loopType == LoopType.none && elapsed >= time)
		{
			Destroy(this);
			if (onComplete != null)
				onCompleteTarget.SendMessage(onComplete);
		}
	}

	private static float Shake()
	{
		return (float)(random.NextDouble() * 2.0 - 1.0);
	}
}
