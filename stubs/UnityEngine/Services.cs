// Stand-in for the Unity engine (headless), written from the game's calls: time, input, screen, IMGUI, logs, preferences, application, resources and the engine's components.
// PlayerPrefs file: the environment variable UNITY_PLAYERPREFS names it (default: playerprefs.json beside the program).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		internal const float Frame = 1f / 30f;
		internal static double timeDouble, levelLoadTime, unscaled;

		public static float time => (float)timeDouble;
		public static float deltaTime { get; private set; } = Frame;
		/// <summary>
		/// Always one frame of 1/30 second in this stub, whatever the time scale, where Unity
		/// measures the real time between frames.
		/// </summary>
		public static float unscaledDeltaTime => Frame;
		public static float unscaledTime => (float)unscaled;
		public static float fixedDeltaTime { get; set; } = Frame;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		// Game time without scaling: the player runs frames as fast as it can.
		public static float realtimeSinceStartup => (float)unscaled;
		public static float timeSinceLevelLoad => (float)(timeDouble - levelLoadTime);

		internal static void Advance()
		{
			frameCount++;
			deltaTime = Frame * timeScale;
			timeDouble += deltaTime;
			unscaled += Frame;
		}

		internal static void Reset()
		{
			timeDouble = levelLoadTime = unscaled = 0;
			frameCount = 0;
			timeScale = 1f;
			deltaTime = Frame;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The screen is fixed at 1280 by 720 pixels and 160 dpi in this stub, where Unity reports
		/// the real display or window.
		/// </summary>
		public static int width => 1280;
		public static int height => 720;
		public static float dpi => 160f;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Mouse0 = 323 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input
	{
		internal static bool mouseUp, mouseDown;
		internal static Touch[] touchList = new Touch[0];
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; internal set; } = new Vector3(640f, 360f, 0f);
		public static bool multiTouchEnabled { get; set; }
		public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		/// <summary>
		/// True only on the frame the button goes down in this stub, unlike Unity, which reports
		/// true for every frame the button is held.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && mouseDown;
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
		public static bool GetKey(KeyCode key) => keys.Contains(key);
		/// <summary>
		/// Always false in this stub, unlike Unity, which is true on the frame a key is released.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) => false;
		public static bool anyKeyDown => keys.Count > 0 || mouseDown;
		public static Touch[] touches => (Touch[])touchList.Clone();
		public static int touchCount => touchList.Length;
		public static Touch GetTouch(int index) => touchList[index];

		// A finished touch at a screen point, for this frame.
		internal static void Tap(Vector3 at)
		{
			mousePosition = at;
			mouseUp = true;
			touchList = new[] { new Touch { position = at, phase = TouchPhase.Ended, tapCount = 1 } };
		}

		internal static void EndFrame()
		{
			mouseUp = mouseDown = false;
			touchList = new Touch[0];
			keys.Clear();
		}
	}

	public class GUI
	{
		internal static List<string> shown = new List<string>();
		static List<string> drawing = new List<string>();
		internal static string press;

		internal static void BeginPass() => drawing = new List<string>();
		internal static void EndPass() => shown = drawing;

		public static bool Button(Rect position, string text)
		{
			drawing.Add("Button: " + text);
			if (press != text)
				return false;
			press = null;
			return true;
		}

		public static void Box(Rect position, string text) => drawing.Add("Box: " + text);
		public static void Label(Rect position, string text) => drawing.Add("Label: " + text);
	}

	public static class Debug
	{
		public static bool isDebugBuild => true;
		public static void Log(object message) => Console.Error.WriteLine(message);
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
		public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	// PlayerPrefs are kept in the file named by the environment variable UNITY_PLAYERPREFS (default: playerprefs.json beside the program).
	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;

		static string FilePath => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") is string p && p.Length > 0 ? p : Path.Combine(AppContext.BaseDirectory, "playerprefs.json");

		static Dictionary<string, string> All
		{
			get
			{
				if (prefs == null)
					prefs = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return prefs;
			}
		}

		static string Get(string key, char type) => All.TryGetValue(key, out string v) && v.Length > 0 && v[0] == type ? v.Substring(2) : null;

		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => Get(key, 'i') is string v ? int.Parse(v) : defaultValue;
		public static float GetFloat(string key) => GetFloat(key, 0f);
		public static float GetFloat(string key, float defaultValue) => Get(key, 'f') is string v ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Get(key, 's') ?? defaultValue;
		public static void SetInt(string key, int value) => All[key] = "i:" + value;
		public static void SetFloat(string key, float value) => All[key] = "f:" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
		public static void SetString(string key, string value) => All[key] = "s:" + value;
		public static bool HasKey(string key) => All.ContainsKey(key);
		public static void DeleteKey(string key) => All.Remove(key);
		public static void DeleteAll() => All.Clear();
		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(All));

		// Forgets what was read, so that the file (or a new UNITY_PLAYERPREFS) is read again.
		internal static void Reload() { prefs = null; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		/// <summary>
		/// Always LinuxPlayer in this stub, whatever system the program runs on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName => Engine.loadedScene;
		public static int loadedLevel => Engine.SceneIndex(Engine.loadedScene);
		public static int levelCount => Engine.scenes.Count;
		public static bool isLoadingLevel => Engine.loads.Count > 0;

		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevel(string name) => Engine.Load(name, false, false);
		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevel(int index)
		{
			if (index >= 0 && index < Engine.scenes.Count)
				Engine.Load(Engine.scenes[index].name, false, false);
			else
				Debug.LogError("Level " + index + " couldn't be loaded: there are " + Engine.scenes.Count + " levels.");
		}
		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevelAdditive(string name) => Engine.Load(name, true, false);
		[Obsolete("Use SceneManager.LoadSceneAsync")]
		public static AsyncOperation LoadLevelAdditiveAsync(string name) => Engine.Load(name, true, true);
		public static void Quit() { if (!Engine.quit) Engine.Quit(); }
		/// <summary>
		/// Only logs the address in this stub, where Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string scene;
		internal bool additive;

		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] data) { bytes = data; }

		public byte[] bytes { get; }
		public string text => new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly string[] textTypes = { ".txt", ".csv", ".bytes", ".json", ".xml" };

		// Text assets are the files under Resources/ beside the program; anything else is a blank prefab named after the path.
		public static Object Load(string path)
		{
			if (loaded.TryGetValue(path, out Object o))
				return o;
			string file = textTypes.Select(t => Path.Combine(AppContext.BaseDirectory, "Resources", path + t)).FirstOrDefault(File.Exists);
			string last = path.Substring(path.LastIndexOf('/') + 1);
			o = file != null ? new TextAsset(File.ReadAllBytes(file)) : new GameObject(last, true);
			o.name = last;
			return loaded[path] = o;
		}

		public static Object Load(string path, Type type)
		{
			Object o = Load(path);
			if (type.IsInstanceOfType(o))
				return o;
			if (o is GameObject g && typeof(Component).IsAssignableFrom(type))
				return g.GetComponent(type);
			if (o is TextAsset || !typeof(Object).IsAssignableFrom(type) || type.IsAbstract)
				return null;
			// Where Unity returns null for a path with no asset of the asked type, this stub makes
			// a new instance of that type, named after the path.
			Object made = (Object)Activator.CreateInstance(type, true);
			made.name = o.name;
			return made;
		}

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		internal static void Clear() => loaded.Clear();
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };
	}

	// No network in the headless player: a request ends at once with an error and empty content.
	public class WWW : IDisposable
	{
		public WWW(string url) { this.url = url; }

		public string url { get; }
		public bool isDone => true;
		public float progress => 1f;
		public string error => "no network in the headless player";
		public string text => "";
		public byte[] bytes => new byte[0];
		public Texture2D texture => new Texture2D(2, 2);
		public void Dispose() { }
	}

	public static class Physics
	{
		// The scenes' ground is the plane y = 0 on the layer named "Ground"; nothing else has a collider shape.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default;
			Vector3 d = direction.normalized;
			if ((layerMask & (1 << LayerMask.NameToLayer("Ground"))) == 0 || Math.Abs(d.y) < 1e-6f)
				return false;
			float t = -origin.y / d.y;
			if (t < 0f || t > maxDistance)
				return false;
			hitInfo = new RaycastHit { point = origin + d * t, normal = Vector3.up, distance = t };
			return true;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => Raycast(origin, direction, out hitInfo, maxDistance, -1);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, -1);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, -1);
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f, farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = Color.black;

		public static Camera main => Engine.FindTag("MainCamera").GetComponent<Camera>();
		public float aspect => (float)Screen.width / Screen.height;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;

		Vector3 Local(Vector3 v)
		{
			float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f) * v.z;
			return new Vector3((2f * v.x - 1f) * h * aspect, (2f * v.y - 1f) * h, v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v) => transform.position + transform.rotation * Local(v);

		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f) * l.z;
			return h == 0f ? new Vector3(0.5f, 0.5f, l.z) : new Vector3(l.x / (h * aspect) * 0.5f + 0.5f, l.y / h * 0.5f + 0.5f, l.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
		public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
		public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));

		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(near, orthographic ? transform.forward : near - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class Renderer : Component
	{
		Material shared = new Material((Shader)null), own;

		public bool enabled = true;
		public int sortingOrder;
		public Material sharedMaterial { get => shared; set { shared = value; own = null; } }
		public Material material { get => own ??= new Material(shared); set { own = value; shared = value; } }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader with the given name, unlike Unity, which returns null when no
		/// shader has that name.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public void Apply() { }
	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; name = shader?.name ?? "Default-Material"; }
		public Material(Material source)
		{
			name = source?.name ?? "Default-Material";
			shader = source?.shader;
			mainTexture = source?.mainTexture;
			color = source?.color ?? Color.white;
			renderQueue = source?.renderQueue ?? 2000;
		}

		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;
		public int renderQueue { get; set; } = 2000;
	}

	public class Font : Object { }

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		public string name { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float length { get; set; } = 1f;
		public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
		public WrapMode wrapMode { get; set; }
		public bool enabled { get; set; }
		public AnimationClip clip { get; set; }
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();

		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);
		public bool isPlaying => states.Any(s => s.enabled);
		public bool IsPlaying(string name) => this[name]?.enabled ?? false;
		public IEnumerator GetEnumerator() => states.ToList().GetEnumerator();

		public void AddClip(AnimationClip c, string name) => states.Add(new AnimationState { name = name, clip = c, length = c.length, wrapMode = c.wrapMode });

		// The prefab's clips are not written: a clip played by name is taken as there.
		public bool Play(string name)
		{
			// Play always returns true in this stub, while Unity returns false when no clip of
			// that name can be played.
			AnimationState s = this[name];
			if (s == null)
				states.Add(s = new AnimationState { name = name });
			foreach (AnimationState o in states)
				o.enabled = o == s;
			return true;
		}

		public bool Play() => Play(clip?.name ?? states.FirstOrDefault()?.name ?? "Take 001");
		public void Stop() { foreach (AnimationState s in states) s.enabled = false; }
		public void Stop(string name) { if (this[name] != null) this[name].enabled = false; }
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// Every clip reports a length of one second in this stub, where Unity gives the sound's
		/// real length.
		/// </summary>
		public float length => 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, mute, playOnAwake = true;
		public float volume = 1f, pitch = 1f, spatialBlend = 1f;

		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
	}

	public class ParticleSystem : Component
	{
		public float duration = 1f;
		[Obsolete("startSize property is deprecated. Use main.startSize instead.")]
		public float startSize = 1f;

		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Play(bool withChildren) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { }
	}

	public class TextEditor
	{
		public string text { get; set; } = "";

		internal static string clipboard = "";

		public void OnFocus() { }
		public void SelectAll() { }
		/// <summary>
		/// Copies the whole text to a clipboard kept inside the process, where Unity copies the
		/// selection to the system clipboard.
		/// </summary>
		public void Copy() { clipboard = text; }
		public void Paste() { text += clipboard; }
	}

	// No Android here: calls answer default values.
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) => default;
		public T Get<T>(string fieldName) => default;
		public void Set<T>(string fieldName, T value) { }
		public T CallStatic<T>(string methodName, params object[] args) => default;
		public void CallStatic(string methodName, params object[] args) { }
		public T GetStatic<T>(string fieldName) => default;
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
