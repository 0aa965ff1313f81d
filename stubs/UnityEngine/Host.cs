/*
 * Stand-in of the Unity engine, not Unity itself: the player loop that the host drives. Each frame
 * advances the clock, starts and updates the active scripts, steps their coroutines and then
 * forgets the keys pressed. Time, Input, Application, Debug, Mathf and Resources are the static
 * parts of the engine that the scripts call.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Host
	{
		internal static List<GameObject> s_objects = new List<GameObject>();
		internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();

		/// <summary>The objects of the scene that have no parent.</summary>
		public static List<GameObject> roots() { return s_objects.FindAll(g => g.transform.parent == null); }

		/// <summary>The key counts as pressed during the next frame.</summary>
		public static void keyDown(KeyCode key) { s_keys.Add(key); }

		/// <summary>Tells every script that the application was paused or resumed.</summary>
		public static void pause(bool paused)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
				b.call("OnApplicationPause", paused);
		}

		public static void frame(int count = 1, float deltaTime = 1f / 60)
		{
			for (int n = 0; n < count; n++)
			{
				Time.deltaTime = deltaTime;
				Time.time += deltaTime;
				foreach (MonoBehaviour b in s_behaviours.ToArray())
				{
					if (!b || !b.enabled || !b.gameObject.activeInHierarchy)
						continue;
					if (!b.m_start)
					{
						b.m_start = true;
						b.call("Start", null);
					}
					if (b)
						b.call("Update", null);
				}
				foreach (MonoBehaviour b in s_behaviours.ToArray())
					if (b && b.gameObject.activeInHierarchy)
						b.stepCoroutines();
				s_keys.Clear();
			}
		}

		/// <summary>Destroys the whole scene and starts the clock again, as a new run of the player.</summary>
		public static void reset()
		{
			foreach (GameObject g in roots())
				g.destroy();
			s_keys.Clear();
			Resources.clear();
			Time.time = 0;
			Application.quitRequested = false;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public enum KeyCode { None, Escape }

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Host.s_keys.Contains(key); }
	}

	public static class Application
	{
		/// <summary>Set by Quit: the host ends the program when it sees it.</summary>
		public static bool quitRequested { get; internal set; }
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "lg-game-data");
		public static void Quit() { quitRequested = true; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	public static class Mathf
	{
		public static float Min(float a, float b) { return Math.Min(a, b); }
	}

	/// <summary>
	/// Reads the Resources folder copied beside the program: a prefab is a text file, one line an
	/// object, tabs for nesting, then its name, its component types and name=value settings; a
	/// texture is a PNG. A path loads once and the same asset is returned after that.
	/// </summary>
	public static class Resources
	{
		static Dictionary<string, Object> s_assets = new Dictionary<string, Object>();
		static Dictionary<string, Type> s_types;

		/// <summary>Forgets the loaded assets, so a new run reads them from the files again.</summary>
		internal static void clear() { s_assets.Clear(); }

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
		public static Object Load(string path)
		{
			Object o;
			if (s_assets.TryGetValue(path, out o))
				return o;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (File.Exists(file + ".txt"))
				o = prefab(File.ReadAllLines(file + ".txt"));
			else if (File.Exists(file + ".png"))
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(File.ReadAllBytes(file + ".png"));
				o = t;
			}
			if (o != null)
				o.name = Path.GetFileName(path);
			return s_assets[path] = o;
		}

		static GameObject prefab(string[] lines)
		{
			List<GameObject> stack = new List<GameObject>();
			foreach (string line in lines)
			{
				string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
					continue;
				int depth = line.Length - line.TrimStart('\t').Length;
				GameObject go = new GameObject(words[0], true);
				List<KeyValuePair<string, string>> props = new List<KeyValuePair<string, string>>();
				for (int i = 1; i < words.Length; i++)
				{
					int eq = words[i].IndexOf('=');
					if (eq > 0)
						props.Add(new KeyValuePair<string, string>(words[i].Substring(0, eq), words[i].Substring(eq + 1)));
					else
						go.AddComponent(type(words[i]));
				}
				go.apply(props);
				stack.RemoveRange(depth, stack.Count - depth);
				if (depth > 0)
					go.transform.attach(stack[depth - 1].transform);
				stack.Add(go);
			}
			return stack[0];
		}

		static Type type(string name)
		{
			Type t;
			if (s_types == null || !s_types.TryGetValue(name, out t))
			{
				s_types = new Dictionary<string, Type>();
				foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
					foreach (Type c in a.GetTypes())
						if (c.IsSubclassOf(typeof(Component)))
							s_types[c.Name] = c;
				t = s_types[name];
			}
			return t;
		}
	}
}
