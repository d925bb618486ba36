// Shared by the tests: they launch the program as the start does and drive it with its input lines.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
	// A fresh launch with nothing saved.
	public static void Launch()
	{
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "game_tests_prefs.txt");
		PlayerPrefs.DeleteAll();
		Random.InitState(1);
		Program.Boot();
	}

	public static void Play()
	{
		Launch();
		Program.Run("click Play");
		Program.Run("1");
	}

	public static string Run(string line) { return Program.Run(line); }

	// Runs frame by frame until the status tells this, and returns what those frames told.
	public static string RunUntil(string text)
	{
		string told = "";
		for (int i = 0; i < 500 && !told.Contains(text); i++)
			told += Program.Run("1");
		Assert.Contains(text, told);
		return told;
	}

	public static GameObject Find(string name) { return Object.FindObjectsOfType<Transform>().First(t => t.gameObject.name == name).gameObject; }

	public static T Find<T>(string name) { return Find(name).GetComponent<T>(); }

	public static void Place(string name, float x, float z) { Find(name).transform.position = new Vector3(x, 0f, z); }

	// The pixel under which the main camera sees this point of the ground.
	public static string Pixel(float x, float z)
	{
		var pixel = Camera.main.WorldToScreenPoint(new Vector3(x, 0f, z));
		return Mathf.RoundToInt(pixel.x) + " " + Mathf.RoundToInt(pixel.y);
	}

	public static CharacterControl Player { get { return CharacterControl.itself; } }
}
