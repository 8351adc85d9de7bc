// Stand-in for the Unity engine (headless), written from the game's calls: the headless player (scene table, frames, commands, screen).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine.Headless
{
	/// <summary>
	/// Marks a component type that code adds at run time (tweens, effects) rather than one a prefab holds:
	/// GetComponent does not make one up where there is none.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public sealed class AddedAtRuntimeAttribute : Attribute { }

	/// <summary>
	/// The headless player. The game's start file registers its scenes (<see cref="AddScene"/>) and calls <see cref="Run"/>;
	/// tests call <see cref="Reset"/>, <see cref="Start"/>, <see cref="Command"/>, <see cref="Frames"/> and <see cref="ScreenText"/>.
	/// </summary>
	public static class Player
	{
		/// <summary>Where command echoes, errors and screen output go (standard output by default).</summary>
		public static TextWriter Output { get; set; } = Console.Out;

		/// <summary>When set (by the UI library), a `click` is delivered through it instead of OnPress(true), OnPress(false), OnClick.</summary>
		public static Action<GameObject> ClickHandler { get; set; }

		/// <summary>True once Application.Quit was called or `quit` was read.</summary>
		public static bool Quitting => Engine.quit;

		/// <summary>Adds (or replaces) a scene: its builder creates the scene's root objects with their names, tags and components.</summary>
		public static void AddScene(string name, Action build)
		{
			int i = Engine.SceneIndex(name);
			if (i >= 0)
				Engine.scenes[i] = (name, build);
			else
				Engine.scenes.Add((name, build));
		}

		/// <summary>Destroys every object, clears time, input, loads and loaded resources, and reads PlayerPrefs from their file again; the scene table stays.</summary>
		public static void Reset()
		{
			PlayerPrefs.Reload();
			Engine.Reset();
			Time.Reset();
			Input.EndFrame();
			GUI.shown.Clear();
			GUI.press = null;
			Resources.Clear();
		}

		/// <summary>Loads a scene now (as Application.LoadLevel does at the end of a frame).</summary>
		public static void Start(string scene)
		{
			if (Engine.SceneIndex(scene) < 0)
				throw new ArgumentException("No scene named " + scene);
			Engine.Build(scene, false);
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count && !Engine.quit; i++)
				Engine.Frame();
		}

		/// <summary>A touch lifted at a screen point in this frame, as a drag ends there (the game's commands that drop on a map cell).</summary>
		public static void Touch(Vector3 screenPoint) => Input.Tap(screenPoint);

		/// <summary>Runs frames for that much game time.</summary>
		public static void Wait(float seconds) => Frames(Math.Max(1, (int)Math.Ceiling(seconds / Time.Frame - 1e-4)));

		/// <summary>Starts the first scene and runs the commands read, one a line, until `quit`, Application.Quit or the end of input; then the behaviours get OnApplicationQuit. Returns the exit code.</summary>
		public static int Run(string firstScene, TextReader commands)
		{
			Start(firstScene);
			Frames(1);
			string line;
			while (!Engine.quit && (line = commands.ReadLine()) != null)
				Command(line);
			if (!Engine.quit)
				Engine.Quit();
			return 0;
		}

		/// <summary>Runs one command (see DESIGN.md) and then one frame. Returns false when the run ends.</summary>
		public static bool Command(string line)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("//"))
				return !Engine.quit;
			Output.WriteLine("> " + line);
			List<string> words = Words(line);
			string verb = words[0].ToLowerInvariant();
			string rest = line.Substring(line.IndexOf(words[0], StringComparison.Ordinal) + words[0].Length).Trim();
			switch (verb)
			{
				case "quit":
					Engine.Quit();
					return false;
				case "wait":
					if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
						Wait(seconds);
					else
						Error("wait needs seconds");
					return !Engine.quit;
				case "screen":
					Output.Write(ScreenText(rest.Length > 0 ? Unquote(rest) : null));
					break;
				case "click":
					Click(Unquote(rest));
					break;
				case "send":
					Send(words);
					break;
				case "gui":
					rest = rest.Replace("\\n", "\n");
					if (GUI.shown.Contains("Button: " + rest))
						GUI.press = rest;
					else
						Error("no button " + rest);
					break;
				case "key":
					if (Enum.TryParse(rest, true, out KeyCode key))
						Input.keys.Add(key);
					else
						Error("no key " + rest);
					break;
				case "type":
					int end = rest.StartsWith("\"") ? rest.IndexOf('"', 1) + 1 : rest.IndexOf(' ');
					end = end <= 0 ? rest.Length : end;
					Type(Unquote(rest.Substring(0, end)), rest.Substring(end).Trim());
					break;
				default:
					Error("unknown command " + verb);
					return !Engine.quit;
			}
			Frames(1);
			return !Engine.quit;
		}

		/// <summary>The object at a scene path `Root/Child/...` or `#Tag[/Child/...]`; null when there is none (nothing is made).</summary>
		public static GameObject Find(string path)
		{
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			GameObject g;
			if (first.StartsWith("#"))
				g = Engine.FindTag(first.Substring(1), false);
			else
			{
				List<GameObject> roots = Engine.Roots().Where(r => r.name == first).ToList();
				g = roots.FirstOrDefault(r => r.activeSelf) ?? roots.FirstOrDefault();
			}
			if (g is null || slash < 0)
				return g;
			return Engine.FindPath(g.transform, path.Substring(slash + 1), false)?.go;
		}

		/// <summary>What the screen shows under a path (or everything): labels' text and sprites' names of active objects, then the last IMGUI pass.</summary>
		public static string ScreenText(string path = null)
		{
			StringBuilder sb = new StringBuilder();
			List<GameObject> tops;
			if (path == null)
				tops = Engine.Roots().ToList();
			else if (Find(path) is GameObject g)
				tops = new List<GameObject> { g };
			else
				return "! no object at " + path + Environment.NewLine;
			foreach (GameObject top in tops)
				foreach (GameObject g in Engine.Tree(top, false))
					foreach (Component c in g.components.ToList())
					{
						if (c.destroyed || (c is Behaviour b && !b.enabled))
							continue;
						if (Member(c, "text") is string text && text.Length > 0)
							sb.AppendLine(PathOf(g) + ": " + text.Replace("\n", "\\n"));
						if (Member(c, "spriteName") is string sprite && sprite.Length > 0)
							sb.AppendLine(PathOf(g) + " [" + sprite + "]");
					}
			if (path == null)
				foreach (string s in GUI.shown)
					sb.AppendLine("[gui] " + s.Replace("\n", "\\n"));
			return sb.ToString();
		}

		static object Member(Component c, string name)
		{
			try
			{
				PropertyInfo p = c.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
				if (p != null && p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0)
					return p.GetValue(c);
				FieldInfo f = c.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
				return f != null && f.FieldType == typeof(string) ? f.GetValue(c) : null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		static string PathOf(GameObject g) => g.transform.parentT is null ? g.name : PathOf(g.transform.parentT.go) + "/" + g.name;

		static void Error(string message) => Output.WriteLine("! " + message);

		static GameObject Target(string path)
		{
			GameObject g = Find(path);
			if (g is null)
				Error("no object at " + path);
			return g;
		}

		static void Click(string path)
		{
			GameObject g = Target(path);
			if (g is null)
				return;
			if (!g.activeInHierarchy)
			{
				Error(path + " is inactive");
				return;
			}
			if (g.TryGetComponent(out Collider col) && !col.enabled)
			{
				Error(path + " is disabled");
				return;
			}
			Input.Tap(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
			if (ClickHandler != null)
				ClickHandler(g);
			else
			{
				g.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				g.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				g.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
		}

		static void Send(List<string> words)
		{
			if (words.Count < 3)
			{
				Error("send needs PATH METHOD [ARG]");
				return;
			}
			GameObject g = Target(words[1]);
			if (g is null)
				return;
			if (!g.activeInHierarchy)
			{
				Error(words[1] + " is inactive");
				return;
			}
			object arg = null;
			if (words.Count > 3)
			{
				string a = string.Join(" ", words.Skip(3));
				arg = Find(a) ?? (int.TryParse(a, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i
					: float.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f
					: bool.TryParse(a, out bool b) ? b : (object)a);
			}
			if (!Engine.Message(new[] { g }, words[2], arg, SendMessageOptions.DontRequireReceiver))
				Error("no receiver of " + words[2] + " at " + words[1]);
		}

		static void Type(string path, string text)
		{
			GameObject g = Target(path);
			if (g is null)
				return;
			foreach (Component c in g.components.ToList())
			{
				PropertyInfo p = c.GetType().GetProperty("value", BindingFlags.Public | BindingFlags.Instance);
				FieldInfo f = c.GetType().GetField("value", BindingFlags.Public | BindingFlags.Instance);
				if (p != null && p.PropertyType == typeof(string) && p.CanWrite)
					p.SetValue(c, text);
				else if (f != null && f.FieldType == typeof(string))
					f.SetValue(c, text);
				else
					continue;
				try
				{
					c.GetType().GetMethod("Submit", BindingFlags.Public | BindingFlags.Instance, null, System.Type.EmptyTypes, null)?.Invoke(c, null);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException);
				}
				return;
			}
			Error("no input at " + path);
		}

		// Words of a command line; a word with spaces is put in double quotes.
		static List<string> Words(string line)
		{
			List<string> words = new List<string>();
			StringBuilder w = new StringBuilder();
			bool quoted = false, any = false;
			foreach (char ch in line)
			{
				if (ch == '"')
				{
					quoted = !quoted;
					any = true;
				}
				else if (ch == ' ' && !quoted)
				{
					if (any)
						words.Add(w.ToString());
					w.Clear();
					any = false;
				}
				else
				{
					w.Append(ch);
					any = true;
				}
			}
			if (any)
				words.Add(w.ToString());
			return words;
		}

		static string Unquote(string s) => s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
	}
}
