// The start: does the Unity player's part for the game in src/ on the engine stand-in. It loads the
// first scene, runs frames, hands typed taps to the UI and prints what the screen shows.
//   tap X Y   a tap at that screen point (from the bottom left), then one frame
//   wait S    S seconds of frames
// End of input quits: every object is destroyed, so the game saves its data.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	// the first scene, then frames until the main panel is up (at most 50); the tests start the game here too
	public static void Start()
	{
		string dir = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "src/Assets")))
			dir = Path.GetDirectoryName(dir);
		Application.dataPath = Path.Combine(dir, "src/Assets");
		Screen.SetResolution(750, 1334, false);
		Player.AddScene("Main", () => new GameObject("Main").AddComponent<MainScene>());
		new GameObject("Start").AddComponent<StartScene>();
		for (int i = 0; i < 50 && UnityEngine.Object.FindObjectsOfType(typeof(MainPanel)).Length == 0; i++)
			Player.RunFrame();
	}

	static void Main()
	{
		Start();
		Print(EventSystem.current.transform, "");

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 3 && w[0] == "tap")
			{
				EventSystem.current.Tap(new Vector2(Number(w[1]), Number(w[2])));
				Player.RunFrame();
			}
			else if (w.Length == 2 && w[0] == "wait")
				Player.RunSeconds(Number(w[1]));
			else
			{
				Console.WriteLine("type: tap X Y | wait S");
				continue;
			}
			Print(EventSystem.current.transform, "");
		}
		Player.Quit();
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// every active UI node, indented, with its point on the screen and its text
	static void Print(Transform t, string indent)
	{
		if (!t.gameObject.activeSelf)
			return;
		Text text = t.GetComponent<Text>();
		Console.WriteLine(indent + t.name + " (" + Math.Round(t.position.x) + ", " + Math.Round(t.position.y) + ")"
			+ (text ? " \"" + text.text?.Replace("\n", "\\n") + "\"" : ""));
		for (int i = 0; i < t.childCount; i++)
			Print(t.GetChild(i), indent + "  ");
	}
}
