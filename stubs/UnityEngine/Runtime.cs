// Stand-in for the Unity engine (headless), written from the game's calls: the object model's runtime (life cycle, messages, coroutines, copies, scenes).
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal class Invocation
		{
			public MonoBehaviour owner;
			public string name;
			public double at;
			public float repeat;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		internal static string loadedScene = "";
		internal static bool quit;
		static readonly Dictionary<string, List<GameObject>> tags = new Dictionary<string, List<GameObject>>();
		static readonly List<(Object obj, double at)> doomed = new List<(Object, double)>();
		static readonly List<Component> pendingFill = new List<Component>();
		static readonly List<GameObject> pendingTrees = new List<GameObject>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
		static int batch;

		internal static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				if (g.transform.parentT is null)
					DestroyNow(g);
			objects.Clear();
			tags.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			loads.Clear();
			doomed.Clear();
			pendingFill.Clear();
			pendingTrees.Clear();
			batch = 0;
			loadedScene = "";
			quit = false;
		}

		// ---- look-ups ----

		internal static List<GameObject> SceneObjects(Func<GameObject, bool> match, bool inactiveToo) => objects.Where(g => match(g) && g.InScene && (inactiveToo || g.activeInHierarchy)).ToList();
		internal static IEnumerable<GameObject> Roots() => objects.Where(g => g.transform.parentT is null && g.InScene).ToList();

		internal static IEnumerable<GameObject> Tree(GameObject g, bool inactiveToo)
		{
			if (!inactiveToo && !g.activeInHierarchy)
				yield break;
			yield return g;
			foreach (Transform c in g.transform.children.ToArray())
				foreach (GameObject x in Tree(c.go, inactiveToo))
					yield return x;
		}

		internal static List<GameObject> Tagged(string tag) => tags.TryGetValue(tag, out List<GameObject> l) ? l : tags[tag] = new List<GameObject>();

		internal static Transform NewChild(Transform parent, string name)
		{
			GameObject g = new GameObject(name) { layer = parent.go.layer };
			g.transform.SetParent(parent, false);
			return g.transform;
		}

		internal static Transform FindPath(Transform t, string path, bool create)
		{
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0)
					continue;
				Transform next = t.children.FirstOrDefault(c => c.go.name == part && !c.destroyed);
				if (next is null)
				{
					if (!create)
						return null;
					next = NewChild(t, part);
				}
				t = next;
			}
			return t;
		}

		// Finds an object by name or path; strict finds return null, lenient ones make what is missing.
		internal static GameObject FindObject(string path, bool create = true)
		{
			string trimmed = path.TrimStart('/');
			int slash = trimmed.IndexOf('/');
			string first = slash < 0 ? trimmed : trimmed.Substring(0, slash);
			bool rootOnly = slash >= 0 || path.StartsWith("/");
			List<GameObject> pool = SceneObjects(x => x.name == first && (!rootOnly || x.transform.parentT is null), true);
			GameObject g = pool.FirstOrDefault(x => x.activeInHierarchy) ?? pool.FirstOrDefault();
			// Unity's GameObject.Find returns null when no object matches and skips inactive
			// objects. Here the pool also holds inactive objects, with active ones preferred, and
			// unless create is false a name that matches nothing makes a new root object.
			if (g is null && !create)
				return null;
			g ??= new GameObject(first);
			return slash < 0 ? g : FindPath(g.transform, trimmed.Substring(slash + 1), create)?.go;
		}

		internal static GameObject FindTag(string tag, bool create = true)
		{
			List<GameObject> all = Tagged(tag).Where(g => g.InScene).ToList();
			GameObject found = all.FirstOrDefault(g => g.activeInHierarchy) ?? all.FirstOrDefault();
			// Unity's FindWithTag returns null when no object carries the tag. Here, unless create
			// is false, a new object named after the tag is made and given that tag.
			return found ?? (create ? new GameObject(tag) { tag = tag } : null);
		}

		// ---- components and life cycle ----

		internal static bool Creatable(Type t) => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters
			&& t != typeof(Transform) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour)
			&& t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

		static bool IsGameType(Type t) => t.Assembly.EntryPoint != null;

		static Component Attach(GameObject g, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = g;
			g.components.Add(c);
			if (c is MonoBehaviour m)
				behaviours.Add(m);
			pendingFill.Add(c);
			return c;
		}

		internal static Component AddComponent(GameObject g, Type type, bool required)
		{
			if (type == typeof(Transform))
				return g.transform;
			if (!Creatable(type))
			{
				Debug.LogError("AddComponent: " + type + " can't be added to " + g.name);
				return null;
			}
			Component c = null;
			Batch(() =>
			{
				foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
					foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
						if (t != null && g.Get(t) is null)
							AddComponent(g, t, true);
				c = Attach(g, type);
				Changed(g);
			});
			return c;
		}

		internal static void Batch(Action a)
		{
			batch++;
			try
			{
				a();
			}
			finally
			{
				if (--batch == 0)
					Flush();
			}
		}

		static void Flush()
		{
			while (pendingFill.Count > 0 || pendingTrees.Count > 0)
			{
				batch++;
				while (pendingFill.Count > 0)
				{
					Component c = pendingFill[0];
					pendingFill.RemoveAt(0);
					Fill(c);
				}
				batch--;
				List<GameObject> trees = pendingTrees.Distinct().ToList();
				pendingTrees.Clear();
				foreach (GameObject g in trees)
					foreach (GameObject x in Tree(g, true).ToList())
						foreach (MonoBehaviour b in x.components.OfType<MonoBehaviour>().ToList())
							Refresh(b);
			}
		}

		internal static void Changed(GameObject g)
		{
			pendingTrees.Add(g);
			if (batch == 0)
				Flush();
		}

		internal static void Refresh(MonoBehaviour b)
		{
			if (batch > 0)
			{
				pendingTrees.Add(b.go);
				return;
			}
			if (b.destroyed)
				return;
			if (!b.awoken && b.go.InScene && b.go.activeInHierarchy)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			bool active = !b.destroyed && b.go.InScene && b.go.activeInHierarchy;
			bool want = active && b.on;
			if (want && !b.live)
			{
				b.live = true;
				Call(b, "OnEnable");
			}
			else if (!want && b.live)
			{
				b.live = false;
				Call(b, "OnDisable");
			}
			if (!active)
				StopCoroutines(b, c => true);
		}

		// As the scene's references would: null public fields of an object or component type get an object (a child named after the field).
		static void Fill(Component c)
		{
			if (c.destroyed || !IsGameType(c.GetType()))
				return;
			foreach (FieldInfo f in FieldsOf(c.GetType()).Where(f => f.IsPublic))
			{
				object v = f.GetValue(c);
				Type t = f.FieldType;
				if (v != null && !(v is Object o && !o))
					continue;
				if (t == typeof(string))
					f.SetValue(c, "");
				else if (t.IsArray)
					f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
					f.SetValue(c, Activator.CreateInstance(t));
				else if (f.IsDefined(typeof(HideInInspector)) || !(t == typeof(GameObject) || t == typeof(Transform) || Creatable(t)))
					continue;
				else
				{
					// A game's own component is the one the scene already holds (nearest parent first); others are the field's own child.
					Component up = null;
					for (Transform p = c.transform.parentT; p != null && up is null && IsGameType(t); p = p.parentT)
						up = p.go.Get(t);
					if (up is null && IsGameType(t) && c.go.InScene)
						up = objects.Where(x => x.InScene).Select(x => x.Get(t)).FirstOrDefault(x => !(x is null) && !ReferenceEquals(x, c));
					if (up is null)
					{
						// Unity leaves a reference that nobody assigned as null, so code that
						// tests such a field for null takes another path under this stub than in
						// the player.
						Transform child = NewChild(c.transform, f.Name);
						up = t == typeof(GameObject) || t == typeof(Transform) ? child : child.go.AddComponent(t);
					}
					f.SetValue(c, t == typeof(GameObject) ? up.go : up);
				}
			}
		}

		// The fields Unity would serialize: public, [SerializeField] or auto-property ones; every field of the stand-in's own components.
		static FieldInfo[] FieldsOf(Type type)
		{
			if (fields.TryGetValue(type, out FieldInfo[] found))
				return found;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type x = type; x != null && x != typeof(object) && x != typeof(Object) && x != typeof(Component) && x != typeof(Behaviour) && x != typeof(MonoBehaviour); x = x.BaseType)
				foreach (FieldInfo f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && (x.Assembly == typeof(Engine).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.Name.EndsWith("k__BackingField")))
						list.Add(f);
			return fields[type] = list.ToArray();
		}

		// ---- copies ----

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if (src is null)
				return original?.Copy();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			Batch(() =>
			{
				GameObject copy = CopyTree(src, map, null);
				foreach (KeyValuePair<Object, Object> p in map.ToList())
					if (p.Key is Component from && !(from is Transform))
						foreach (FieldInfo f in FieldsOf(from.GetType()))
							if (TryCopy(f.GetValue(from), map, 0, out object v))
								f.SetValue(p.Value, v);
				copy.name = src.name + "(Clone)";
				if (position.HasValue)
					copy.transform.position = position.Value;
				if (rotation.HasValue)
					copy.transform.rotation = rotation.Value;
				Changed(copy);
			});
			return map[original];
		}

		static GameObject CopyTree(GameObject s, Dictionary<Object, Object> map, Transform parent)
		{
			GameObject g = new GameObject(s.name) { tag = s.tag, layer = s.layer, self = s.self };
			map[s] = g;
			map[s.transform] = g.transform;
			g.transform.localPosition = s.transform.localPosition;
			g.transform.localRotation = s.transform.localRotation;
			g.transform.localScale = s.transform.localScale;
			if (parent != null)
				g.transform.SetParent(parent, false);
			foreach (Component c in s.components.ToArray())
				if (!(c is Transform) && !c.destroyed)
				{
					Component n = Attach(g, c.GetType());
					if (n is Behaviour b)
						b.on = ((Behaviour)c).on;
					map[c] = n;
				}
			foreach (Transform t in s.transform.children.ToArray())
				CopyTree(t.go, map, g.transform);
			return g;
		}

		static bool TryCopy(object v, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = v;
			if (v == null || v is string)
				return true;
			if (v is Object o)
			{
				result = map.TryGetValue(o, out Object m) ? m : o;
				return true;
			}
			Type t = v.GetType();
			if (t.IsValueType)
				return true;
			if (v is Delegate || depth > 7)
				return false;
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					if (TryCopy(a.GetValue(i), map, depth + 1, out object e))
						n.SetValue(e, i);
				result = n;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v)
					n.Add(TryCopy(x, map, depth + 1, out object e) ? e : null);
				result = n;
				return true;
			}
			if ((t.Attributes & TypeAttributes.Serializable) == 0 || (t.Namespace ?? "").StartsWith("System"))
				return false;
			object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			foreach (FieldInfo f in FieldsOf(t))
				if (TryCopy(f.GetValue(v), map, depth + 1, out object e))
					f.SetValue(copy, e);
			result = copy;
			return true;
		}

		// ---- destruction ----

		internal static void Destroy(Object o, float t)
		{
			if (!(o is null))
				doomed.Add((o, Time.timeDouble + t));
		}

		internal static void DestroyNow(Object o)
		{
			if (o is null || o.destroyed)
				return;
			if (o is GameObject g)
			{
				List<GameObject> all = Tree(g, true).ToList();
				List<MonoBehaviour> bs = all.SelectMany(x => x.components.OfType<MonoBehaviour>()).ToList();
				foreach (MonoBehaviour b in bs.Where(b => b.live))
				{
					b.live = false;
					Call(b, "OnDisable");
				}
				foreach (MonoBehaviour b in bs.Where(b => b.awoken && !b.destroyed))
					Call(b, "OnDestroy");
				g.transform.parentT?.children.Remove(g.transform);
				foreach (GameObject x in all)
				{
					foreach (Component c in x.components)
						Kill(c);
					Tagged(x.tag).Remove(x);
					x.destroyed = true;
				}
				objects.RemoveAll(x => x.destroyed);
			}
			else if (o is Component c)
			{
				if (c is Transform)
					return;
				if (c is MonoBehaviour b)
				{
					if (b.live)
					{
						b.live = false;
						Call(b, "OnDisable");
					}
					if (b.awoken)
						Call(b, "OnDestroy");
				}
				c.go.components.Remove(c);
				Kill(c);
			}
			else
				o.destroyed = true;
			behaviours.RemoveAll(b => b.destroyed);
		}

		static void Kill(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour b)
			{
				StopCoroutines(b, x => true);
				invokes.RemoveAll(i => i.owner == b);
			}
		}

		// ---- messages ----

		static MethodInfo[] Methods(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo[] found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type x = type; x != null && x != typeof(MonoBehaviour); x = x.BaseType)
				foreach (MethodInfo m in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters
						&& !list.Any(l => l.GetBaseDefinition() == m.GetBaseDefinition() || (l.GetParameters().Select(p => p.ParameterType).SequenceEqual(m.GetParameters().Select(p => p.ParameterType)))))
						list.Add(m);
			return methods[(type, name)] = list.ToArray();
		}

		static MethodInfo Pick(Type type, string name, object value)
		{
			MethodInfo[] ms = Methods(type, name);
			if (ms.Length == 0)
				return null;
			MethodInfo none = ms.FirstOrDefault(m => m.GetParameters().Length == 0);
			MethodInfo one = ms.FirstOrDefault(m => m.GetParameters().Length == 1 && value != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
				?? ms.FirstOrDefault(m => m.GetParameters().Length == 1 && (value == null || value is IConvertible));
			return value == null ? none ?? one : one ?? none;
		}

		// Calls a method by name as Unity's messages do; a coroutine method's enumerator is started unless asked for.
		internal static object Call(MonoBehaviour b, string name, object value = null, bool returnEnumerator = false)
		{
			MethodInfo m = Pick(b.GetType(), name, value);
			if (m == null)
				return null;
			object[] args = null;
			if (m.GetParameters().Length == 1)
			{
				Type pt = m.GetParameters()[0].ParameterType;
				object a = value;
				if (a == null && pt.IsValueType)
					a = Activator.CreateInstance(pt);
				else if (a != null && !pt.IsInstanceOfType(a))
				{
					try
					{
						a = Convert.ChangeType(a, pt, CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
						Debug.LogError("Message " + name + " can't take " + value);
						return null;
					}
				}
				args = new[] { a };
			}
			try
			{
				object r = m.Invoke(b, args);
				if (!returnEnumerator && r is IEnumerator e)
					StartCoroutine(b, e, name);
				return r;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static bool Message(IList<GameObject> targets, string name, object value, SendMessageOptions options)
		{
			bool got = false;
			foreach (GameObject g in targets)
				if (!g.destroyed && g.activeInHierarchy)
					foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
						if (!b.destroyed && Pick(b.GetType(), name, value) != null)
						{
							got = true;
							Call(b, name, value);
						}
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
			return got;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine, string name)
		{
			if (routine == null)
				return null;
			if (!b.go.InScene || !b.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = b, routine = routine, name = name };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more || co.done)
			{
				Finish(co);
				return;
			}
			object y = co.routine.Current;
			co.frame = Time.frameCount;
			if (y is WaitForSeconds w)
				co.until = Time.timeDouble + w.seconds;
			if (y is IEnumerator nested)
				y = StartCoroutine(co.owner, nested, null);
			co.wait = y;
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
			foreach (Coroutine p in coroutines.Where(p => p.wait == co).ToList())
				if (!p.done)
					Step(p);
		}

		internal static void StopCoroutines(MonoBehaviour b, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == b && which(c)).ToList())
			{
				c.done = true;
				coroutines.Remove(c);
			}
		}

		// phase 0: fixed update, 1: after Update, 2: end of frame
		static void RunCoroutines(int phase)
		{
			foreach (Coroutine co in coroutines.ToList())
			{
				if (co.done)
					continue;
				object w = co.wait;
				bool next = Time.frameCount > co.frame;
				bool ready = w switch
				{
					WaitForFixedUpdate _ => phase == 0 && next,
					WaitForEndOfFrame _ => phase == 2,
					WaitForSeconds _ => phase == 1 && next && Time.timeDouble >= co.until - 1e-9,
					Coroutine c => phase == 1 && c.done,
					AsyncOperation a => phase == 1 && a.isDone,
					_ => phase == 1 && next,
				};
				if (ready)
					Step(co);
			}
		}

		// ---- frames ----

		static void Each(string method, bool startedOnly = true)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.live && !b.destroyed && (b.started || !startedOnly) && Methods(b.GetType(), method).Length > 0)
					Call(b, method);
		}

		internal static void Frame()
		{
			Time.Advance();
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.live && !b.started && !b.destroyed)
				{
					b.started = true;
					Call(b, "Start");
				}
			// FixedUpdate runs exactly once per frame here. Unity runs it zero or more times per
			// frame, as its fixed time step requires.
			Each("FixedUpdate");
			RunCoroutines(0);
			Each("Update");
			foreach (Invocation i in invokes.Where(i => i.at <= Time.timeDouble + 1e-9).OrderBy(i => i.at).ToList())
			{
				if (i.repeat < 0)
					invokes.Remove(i);
				else
					i.at = Math.Max(i.at + i.repeat, Time.timeDouble + 1e-6);
				if (!i.owner.destroyed)
					Call(i.owner, i.name);
			}
			RunCoroutines(1);
			Each("LateUpdate");
			GUI.BeginPass();
			Each("OnGUI");
			GUI.EndPass();
			RunCoroutines(2);
			List<(Object obj, double at)> due = doomed.FindAll(d => d.at <= Time.timeDouble + 1e-9);
			doomed.RemoveAll(d => d.at <= Time.timeDouble + 1e-9);
			foreach ((Object obj, double at) d in due)
				DestroyNow(d.obj);
			foreach (AsyncOperation op in loads.ToList())
			{
				// Progress here climbs by a fixed 0.3 per frame until it reaches 0.9. For example,
				// an async load goes 0, 0.3, 0.6, 0.9 over three frames and is built on the fourth
				// if activation is allowed, while a non-async load starts at 0.9 and is built on
				// the next frame. In Unity, progress follows the real loading work, though it also
				// holds at 0.9 until activation is allowed.
				if (op.progress < 0.9f)
					op.progress = Math.Min(0.9f, op.progress + 0.3f);
				else if (op.allowSceneActivation)
				{
					loads.Remove(op);
					Build(op.scene, op.additive);
					op.progress = 1f;
					op.isDone = true;
				}
			}
			Input.EndFrame();
		}

		// As the application quits: every enabled behaviour of an active object gets OnApplicationQuit, then the prefs are written.
		internal static void Quit()
		{
			quit = true;
			Each("OnApplicationQuit", false);
			PlayerPrefs.Save();
		}

		internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);

		internal static AsyncOperation Load(string name, bool additive, bool async)
		{
			if (SceneIndex(name) < 0)
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			AsyncOperation op = new AsyncOperation { scene = name, additive = additive, progress = async ? 0f : 0.9f };
			loads.Add(op);
			return op;
		}

		internal static void Build(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject g in Roots().Where(g => !g.dontDestroy))
					DestroyNow(g);
				loadedScene = name;
				Time.levelLoadTime = Time.timeDouble;
			}
			Batch(scenes[SceneIndex(name)].build);
		}
	}
}
