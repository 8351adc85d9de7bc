// Stand-in for the Unity engine (headless), written from the game's calls: objects, game objects, components, transforms, behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public enum Space { World, Self }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;

		public RequireComponent(Type t) { m_Type0 = t; }
		public RequireComponent(Type t, Type t2) { m_Type0 = t; m_Type1 = t2; }
		public RequireComponent(Type t, Type t2, Type t3) { m_Type0 = t; m_Type1 = t2; m_Type2 = t3; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	public class Object
	{
		static int nextId;
		internal int id = ++nextId;
		internal bool destroyed;
		string objName = "";

		public string name
		{
			get => this is Component c && !(c.go is null) ? c.go.name : objName;
			set { if (this is Component c && !(c.go is null)) c.go.name = value; else objName = value; }
		}

		public int GetInstanceID() => id;

		internal Object Copy()
		{
			Object o = (Object)MemberwiseClone();
			o.id = ++nextId;
			return o;
		}

		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
		public override int GetHashCode() => id;

		static bool IsNull(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);

		public static void Destroy(Object obj) => Engine.Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		/// <summary>
		/// allowDestroyingAssets is ignored; Unity refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject g = obj as GameObject ?? (obj as Component)?.go;
			if (!(g is null))
				g.transform.root.gameObject.dontDestroy = true;
		}

		public static Object Instantiate(Object original) => Engine.Instantiate(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Instantiate(original, position, rotation);
		public static Object Instantiate(Object original, Transform parent)
		{
			Object o = Engine.Instantiate(original, null, null);
			(o as GameObject ?? ((Component)o).go).transform.SetParent(parent, false);
			return o;
		}
		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Instantiate(original, position, rotation);

		public static Object[] FindObjectsOfType(Type type) => Engine.SceneObjects(g => true, false).SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c)).ToArray<Object>();
		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool self = true, asset, dontDestroy;
		string tagName = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			transform = new Transform { go = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public Transform transform { get; }
		public GameObject gameObject => this;
		/// <summary>
		/// Any int is kept; Unity accepts only layers 0 to 31 and logs an error otherwise.
		/// </summary>
		public int layer { get; set; }
		public string tag
		{
			get => tagName;
			set
			{
				// Any tag name is accepted here; Unity throws for a tag that is not defined in its
				// tag manager.
				Engine.Tagged(tagName).Remove(this);
				tagName = value ?? "Untagged";
				Engine.Tagged(tagName).Add(this);
			}
		}
		public bool CompareTag(string t) => tagName == t;

		public bool activeSelf => self;
		public bool activeInHierarchy => self && (transform.parentT is null || transform.parentT.go.activeInHierarchy);
		[Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
		public bool active { get => activeInHierarchy; set => SetActive(value); }
		internal bool InScene => !transform.root.go.asset && !destroyed;

		public void SetActive(bool value)
		{
			if (self == value)
				return;
			self = value;
			Engine.Changed(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) => Engine.AddComponent(this, type, true);

		internal Component Get(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		/// <summary>
		/// A missing component is made through MakeUp instead of giving null as Unity does;
		/// TryGetComponent and GetComponent(string) still give null.
		/// </summary>
		public Component GetComponent(Type type) => Get(type) ?? MakeUp(type);
		// The component a prefab would have held; none for types that code adds at run time.
		Component MakeUp(Type type) => Engine.Creatable(type) && !type.IsDefined(typeof(Headless.AddedAtRuntimeAttribute), true) && !destroyed ? AddComponent(type) : null;
		public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
		public bool TryGetComponent<T>(out T component) { component = (T)(object)Get(typeof(T)); return component != null; }
		public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			// With no match it searches the tree again with includeInactive true and then falls
			// back to MakeUp, so a component comes back even where Unity returns null.
			Component c = Engine.Tree(this, includeInactive).Select(g => g.Get(type)).FirstOrDefault(x => !(x is null))
				?? Engine.Tree(this, true).Select(g => g.Get(type)).FirstOrDefault(x => !(x is null));
			return c ?? MakeUp(type);
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Engine.Tree(this, includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; !(t is null); t = t.parentT)
				if (t.go.activeInHierarchy && t.go.Get(typeof(T)) is T c)
					return c;
			return default;
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.Message(new[] { this }, methodName, value, options);
		public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessageUpwards(string methodName, object value) => SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			List<GameObject> up = new List<GameObject>();
			for (Transform t = transform; !(t is null); t = t.parentT)
				up.Add(t.go);
			Engine.Message(up, methodName, value, options);
		}
		public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, object value) => BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => Engine.Message(Engine.Tree(this, false).ToList(), methodName, value, options);

		public static GameObject Find(string name) => Engine.FindObject(name);
		public static GameObject FindGameObjectWithTag(string tag) => Engine.FindTag(tag);
		public static GameObject FindWithTag(string tag) => Engine.FindTag(tag);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Tagged(tag).Where(g => g.InScene && g.activeInHierarchy).ToArray();
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public string tag { get => go.tag; set => go.tag = value; }
		public bool CompareTag(string t) => go.CompareTag(t);

		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public Component GetComponent(string type) => go.GetComponent(type);
		public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

		public void SendMessage(string methodName) => go.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
		public void SendMessageUpwards(string methodName) => go.SendMessageUpwards(methodName);
		public void SendMessageUpwards(string methodName, object value) => go.SendMessageUpwards(methodName, value);
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) => go.SendMessageUpwards(methodName, value, options);
		public void BroadcastMessage(string methodName) => go.BroadcastMessage(methodName);
		public void BroadcastMessage(string methodName, object value) => go.BroadcastMessage(methodName, value);
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => go.BroadcastMessage(methodName, value, options);
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		internal Transform() { }

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => parentT is null ? lp : parentT.TransformPoint(lp);
			set => lp = parentT is null ? value : parentT.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentT is null ? lr : parentT.rotation * lr;
			set => lr = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentT is null ? ls : Vector3.Scale(parentT.lossyScale, ls);
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = lp + lr * Vector3.Scale(ls, p);
			return parentT is null ? v : parentT.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(lr) * ((parentT is null ? p : parentT.InverseTransformPoint(p)) - lp);
			return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
		}

		static float Div(float a, float b) => b == 0f ? 0f : a / b;
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
				lr = lr * q;
			else
				rotation = q * rotation;
		}

		public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
		public void Translate(Vector3 v, Space relativeTo = Space.Self) => position += relativeTo == Space.Self ? TransformDirection(v) : v;
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
		public void LookAt(Vector3 target) => rotation = Quaternion.LookRotation(target - position);
		public void LookAt(Transform target) => LookAt(target.position);

		public Transform parent { get => parentT; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentT))
				return;
			Vector3 wp = position, wsc = lossyScale;
			Quaternion wr = rotation;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = p is null ? Vector3.one : p.lossyScale;
				ls = new Vector3(Div(wsc.x, ps.x), Div(wsc.y, ps.y), Div(wsc.z, ps.z));
			}
			Engine.Changed(go);
		}

		public Transform root => parentT is null ? this : parentT.root;
		public int childCount => children.Count;
		public bool IsChildOf(Transform p) => ReferenceEquals(this, p) || (!(parentT is null) && parentT.IsChildOf(p));

		// A prefab that nothing wrote has no children: the child asked for is made, as the prefab would have held it.
		public Transform GetChild(int index)
		{
			// Unity throws for an index past the last child; here children are made until it
			// exists, so GetChild(2) on a transform without children adds Child 0, Child 1 and
			// Child 2.
			while (children.Count <= index)
				Engine.NewChild(this, "Child " + children.Count);
			return children[index];
		}

		public int GetSiblingIndex() => parentT is null ? 0 : parentT.children.IndexOf(this);
		public void SetSiblingIndex(int i)
		{
			if (parentT is null)
				return;
			parentT.children.Remove(this);
			parentT.children.Insert(Math.Clamp(i, 0, parentT.children.Count), this);
		}
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		public Transform Find(string path) => Engine.FindPath(this, path, true);
		[Obsolete("FindChild has been deprecated. Use Find instead")]
		public Transform FindChild(string path) => Find(path);
		public void DetachChildren() { foreach (Transform c in children.ToArray()) c.SetParent(null); }
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}

	public class Behaviour : Component
	{
		internal bool on = true;

		public bool enabled
		{
			get => on;
			set
			{
				if (on == value)
					return;
				on = value;
				if (this is MonoBehaviour m)
					Engine.Refresh(m);
			}
		}

		public bool isActiveAndEnabled => on && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, live, started;

		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object r = Engine.Call(this, methodName, value, value != null);
			return r is IEnumerator e ? Engine.StartCoroutine(this, e, methodName) : null;
		}

		public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.name == methodName);
		public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.routine == routine);
		public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);
		public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

		public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation { owner = this, name = methodName, at = Time.timeDouble + time, repeat = -1 });
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.invokes.Add(new Engine.Invocation { owner = this, name = methodName, at = Time.timeDouble + time, repeat = repeatRate });
		public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
		public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.name == methodName);
		public bool IsInvoking() => Engine.invokes.Any(i => i.owner == this);
		public bool IsInvoking(string methodName) => Engine.invokes.Any(i => i.owner == this && i.name == methodName);
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal bool done;
		internal object wait;
		internal int frame;
		internal double until;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
