// A small replacement of the NGUI UI library, written from the game's calls: static helpers and event delegates.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// Instantiates prefab under parent, with local position, rotation and scale reset and the
	/// parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>
	/// Destroys obj; a game object is first taken out of its parent, so that the parent's
	/// children no longer count it in this frame.
	/// </summary>
	public static void Destroy(Object obj)
	{
		GameObject go = obj as GameObject;
		if (go != null)
		{
			go.transform.parent = null;
		}
		Object.Destroy(obj);
	}

	/// <summary>The first T on go (or, with inChildren, on go and below it), or null; never adds one.</summary>
	internal static T Find<T>(GameObject go, bool inChildren = false) where T : Component
	{
		T[] all = inChildren ? go.GetComponentsInChildren<T>() : go.GetComponents<T>();
		return all.Length > 0 ? all[0] : null;
	}

	/// <summary>The first T on t or one of its parents, or null.</summary>
	internal static T FindInParents<T>(Transform t) where T : Component
	{
		for (; t != null; t = t.parent)
		{
			T c = Find<T>(t.gameObject);
			if (c != null)
			{
				return c;
			}
		}
		return null;
	}

	/// <summary>The position of t in the space of root, one of its parents (rotation ignored).</summary>
	internal static Vector3 PositionIn(Transform root, Transform t)
	{
		Vector3 p = Vector3.zero;
		for (; t != null && t != root; t = t.parent)
		{
			p = Vector3.Scale(t.localScale, p) + t.localPosition;
		}
		return p;
	}
}

/// <summary>A callback kept in a list such as a tween's onFinished or a button's onClick.</summary>
public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback callback;

	private bool oneShot;

	private EventDelegate(Callback callback)
	{
		this.callback = callback;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	/// <summary>Adds callback to list unless it is already there; a one-shot one is removed when it runs.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		foreach (EventDelegate d in list)
		{
			if (d != null && d.callback == callback)
			{
				return d;
			}
		}
		EventDelegate ed = new EventDelegate(callback);
		ed.oneShot = oneShot;
		list.Add(ed);
		return ed;
	}

	/// <summary>Takes callback out of list; false when it was not there.</summary>
	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		foreach (EventDelegate d in list)
		{
			if (d != null && d.callback == callback)
			{
				list.Remove(d);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Runs every callback in list, taking out the one-shot ones first (a copied object's list
	/// may hold empty entries: the engine does not copy callbacks).
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in list.ToArray())
		{
			if (d != null && d.oneShot)
			{
				list.Remove(d);
			}
			if (d != null && d.callback != null)
			{
				d.callback();
			}
		}
	}
}
