using System.IO;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// the game's singletons are process-wide: one running game serves every test, one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// starts the game once through the example's start (saved data preset to goldNum=42), and taps as a player would
static class Game
{
	public static string PrefsFile { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

	static bool started;

	public static void Start()
	{
		// Every test class calls Start; only the first call starts the game.
		if (started)
			return;
		started = true;
		// A fresh temporary folder holds the saved data, so each run starts from goldNum=42 alone.
		Application.persistentDataPath = Directory.CreateTempSubdirectory("wuzi-tests").FullName;
		File.WriteAllText(PrefsFile, "goldNum=42\n");
		Program.Start();
	}

	// a node of an open panel's view, by its path in the view
	public static Transform Node<T>(string path) where T : UIScene
	{
		// Child 0 is the panel's view root, and paths are relative to it.
		return UIManager.Instance.FindScene<T>().transform.GetChild(0).Find(path);
	}

	public static void Tap(Vector2 point)
	{
		EventSystem.current.Tap(point);
		// One frame lets the tap's handlers run before the caller checks anything.
		Player.RunFrame();
	}

	public static void Tap<T>(string path) where T : UIScene { Tap(Node<T>(path).position); }

	public static bool IsPlaying(string sound)
	{
		foreach (AudioSource s in SoundSystem.Instance.GetComponentsInChildren<AudioSource>())
			if (s.isPlaying && s.clip.name == sound)
				return true;
		return false;
	}
}
