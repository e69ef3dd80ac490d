// Stand-in for the Unity player and its static services: the frame loop (Player, which Unity has no
// class for), Time, Application, Screen, Input, Debug, LayerMask, PlayerPrefs (kept in a file),
// Resources (files under Application.dataPath/Resources), WWW (file:// only) and SceneManager.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	// what the Unity player does: runs frames, loads scenes, quits
	public static class Player
	{
		internal static readonly List<GameObject> live = new List<GameObject>();
		internal static readonly List<Object> toDestroy = new List<Object>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static string sceneToLoad;

		// a scene is what its builder creates
		public static void AddScene(string name, Action build) { scenes[name] = build; }

		public static void RunFrame()
		{
			// Every frame lasts exactly 1/targetFrameRate seconds, or 1/30 when no rate is set;
			// Unity measures the real frame time.
			Time.deltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
			List<Component> all = live.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList();
			foreach (MonoBehaviour b in Running(all))
			{
				if (!b.started)
				{
					b.started = true;
					b.Send("Start");
				}
			}
			foreach (MonoBehaviour b in Running(all))
				b.Send("Update");
			foreach (Component c in all)
				if (c && c.gameObject.activeInHierarchy)
					c.EngineUpdate(Time.deltaTime);
			foreach (MonoBehaviour b in Running(all))
				b.Send("LateUpdate");

			foreach (Object o in toDestroy.ToArray())
				Object.DestroyImmediate(o);
			toDestroy.Clear();
			if (sceneToLoad != null)
			{
				string name = sceneToLoad;
				sceneToLoad = null;
				foreach (GameObject g in live.Where(g => !g.keep && g.transform.parent is null).ToArray())
					Object.DestroyImmediate(g);
				scenes[name]();
			}
		}

		static IEnumerable<MonoBehaviour> Running(List<Component> all)
		{
			return all.OfType<MonoBehaviour>().Where(b => b && b.enabled && b.gameObject.activeInHierarchy);
		}

		public static void RunSeconds(float seconds)
		{
			for (float t = 0; t < seconds; t += Time.deltaTime)
				RunFrame();
		}

		// every object is destroyed, as when the player closes
		public static void Quit()
		{
			// No OnApplicationQuit is sent here; Unity sends it before the objects are destroyed.
			foreach (GameObject g in live.Where(g => g.transform.parent is null).ToArray())
				Object.DestroyImmediate(g);
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public enum RuntimePlatform { LinuxPlayer, Android }

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static string dataPath = "Assets";
		public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Wuzi");
		public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
		/// <summary>
		/// Always LinuxPlayer here, whatever the machine; Unity reports the real platform.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 750;
		public static int height { get; private set; } = 1334;
		public static int sleepTimeout;

		/// <summary>
		/// fullscreen is ignored; only the size is stored.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class Input
	{
		// the last touch, in screen points from the bottom left
		public static Vector3 mousePosition { get; set; }
	}

	public static class Debug
	{
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}

	public static class LayerMask
	{
		static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		/// <summary>
		/// Only the built-in layer names are known here, so any other name gives -1, while Unity
		/// also knows the project's own layers.
		/// </summary>
		public static int NameToLayer(string layerName) { return Array.IndexOf(builtIn, layerName); }
	}

	// kept as "key=value" lines in PlayerPrefs.txt under Application.persistentDataPath
	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;
		static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Prefs
		{
			get
			{
				return prefs ??= File.Exists(file)
					? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
					: new Dictionary<string, string>();
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue; }
		public static void SetInt(string key, int value) { Prefs[key] = value.ToString(); }

		/// <summary>
		/// Changes reach the file only through Save; Unity also writes them when the application
		/// quits.
		/// </summary>
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(file, Prefs.Select(p => p.Key + "=" + p.Value));
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		internal static bool loading;
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// the file <path>.<ext> under Resources, read by its extension; loaded once
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (!assets.TryGetValue(path, out Object asset))
			{
				string full = Path.Combine(Application.dataPath, "Resources", path);
				string dir = Path.GetDirectoryName(full);
				string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault() : null;
				loading = true;
				try { asset = file == null ? null : Read(file); }
				finally { loading = false; }
				if (!(asset is null))
					asset.name = Path.GetFileName(path);
				assets[path] = asset;
			}
			return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		static Object Read(string file)
		{
			switch (Path.GetExtension(file))
			{
				case ".prefab": return ReadView(file);
				case ".wav": return new AudioClip(file);
				// Images and materials give empty objects; no pixels or properties are read.
				case ".png": return new Sprite();
				case ".mat": return new Material();
				default: return new TextAsset { text = File.ReadAllText(file) };
			}
		}

		// a view: a line a node, "path x y width height [Component...] [hidden] ["text"]", the root first;
		// paths are from the root, positions from the parent's centre
		static GameObject ReadView(string file)
		{
			GameObject root = null;
			foreach (string line in File.ReadAllLines(file))
			{
				if (line.Trim().Length == 0)
					continue;
				int q = line.IndexOf('"');
				string[] f = (q < 0 ? line : line.Substring(0, q)).Split(' ', StringSplitOptions.RemoveEmptyEntries);
				float[] n = f.Skip(1).Take(4).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
				int slash = f[0].LastIndexOf('/');
				var go = new GameObject(f[0].Substring(slash + 1));
				RectTransform rt = go.AddComponent<RectTransform>();
				rt.localPosition = new Vector3(n[0], n[1]);
				rt.sizeDelta = new Vector2(n[2], n[3]);
				foreach (string word in f.Skip(5))
				{
					if (word == "hidden")
						go.SetActive(false);
					else
						go.AddComponent(typeof(Object).Assembly.GetTypes().First(t => t.Name == word));
				}
				if (q >= 0)
					go.GetComponent<UI.Text>().text = line.Substring(q + 1).TrimEnd('"').Replace("\\n", "\n");
				if (root is null)
					root = go;
				else
					rt.SetParent(slash < 0 ? root.transform : root.transform.Find(f[0].Substring(0, slash)));
			}
			return root;
		}
	}

	public class WWW : IDisposable
	{
		/// <summary>
		/// The file is read at once in the constructor, so isDone is always true; Unity's WWW loads
		/// in the background.
		/// </summary>
		public WWW(string url) { bytes = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url); }
		public bool isDone { get { return true; } }
		public byte[] bytes { get; private set; }
		public void Dispose() { }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// the scene is built at the end of the frame, after the old one's objects are destroyed
		public static void LoadScene(string sceneName) { Player.sceneToLoad = sceneName; }
	}
}
