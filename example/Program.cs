// The start: it plays the engine's part and no more. It registers the build's scenes, loads scene
// 0, then reads input lines, runs the frames they ask for and prints a status line after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds nothing itself: it stands in for the engine's host, booting the game and turning each
/// input line into frames or a button press, then a status line.
/// </summary>
public static class Program
{
	/// <summary>
	/// Set by the quitting handler that Boot attaches; both the input loop in Main and the frame
	/// loop in Run stop on it, and Boot clears it again.
	/// </summary>
	static bool quit;

	/// <summary>
	/// Maps each control word to the key the Input stub holds; "lmb" and "rmb" become Mouse0 and
	/// Mouse1, which GetMouseButton(0) and GetMouseButton(1) read as Mouse0 plus the button number.
	/// </summary>
	static readonly Dictionary<string, KeyCode> CONTROLS = new Dictionary<string, KeyCode>
	{
		["w"] = KeyCode.W, ["a"] = KeyCode.A, ["s"] = KeyCode.S, ["d"] = KeyCode.D,
		["esc"] = KeyCode.Escape, ["lmb"] = KeyCode.Mouse0, ["rmb"] = KeyCode.Mouse1,
	};

	public static void Main()
	{
		Boot();
		string line;
		while (!quit && (line = Console.ReadLine()) != null)
			Console.WriteLine(Run(line));
	}

	// As at launch: the scenes registered, time running and scene 0 loaded.
	public static void Boot()
	{
		// The count is zero only before the first Register, so a later Boot neither adds the two
		// scenes again nor attaches a second quitting handler.
		if (SceneManager.sceneCountInBuildSettings == 0)
		{
			Scenes.Register();
			Application.quitting += () => quit = true;
		}
		quit = false;
		Time.timeScale = 1f;
		// LoadScene only marks scene 0 as pending; the Step after it builds the scene at the end
		// of that frame, so the first Status finds a player and a GameManager to read.
		SceneManager.LoadScene(0);
		Engine.Step();
	}

	// "click NAME" presses a shown menu button; "N [w|a|s|d|esc|lmb|rmb]... [X Y]" runs N frames
	// with those held and the mouse at pixel X Y.
	public static string Run(string line)
	{
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 2 && words[0] == "click")
		{
			var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == words[1]);
			if (button == null)
				return "refused: no button " + words[1] + " is shown";
			button.onClick.Invoke();
			return Status();
		}
		// A line such as "click" alone or "click A B" also lands here, since its first word is not
		// a number.
		if (words.Length == 0 || !int.TryParse(words[0], out int frames))
			return "refused: say click NAME, or N [w|a|s|d|esc|lmb|rmb]... [X Y]";
		var keys = new List<KeyCode>();
		var pixel = new List<float>();
		foreach (var word in words.Skip(1))
		{
			// Each word is tried as a control first, then as a number: "10 w lmb 400 300" holds W
			// and Mouse0 for 10 frames with the mouse at (400, 300).
			if (CONTROLS.TryGetValue(word, out var key))
				keys.Add(key);
			else if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float number))
				pixel.Add(number);
			else
				return "refused: unknown control " + word;
		}
		// Any count of numbers other than two leaves the mouse where an earlier command put it.
		if (pixel.Count == 2)
			Input.mousePosition = new Vector3(pixel[0], pixel[1], 0f);
		// Hold makes the keys down only in the first of the frames, so GetKeyDown sees one press
		// per command; the empty Hold after the loop releases them all.
		Input.Hold(keys.ToArray());
		// Stops early once a button such as Exit has raised quitting.
		for (int i = 0; i < frames && !quit; i++)
			Engine.Step();
		Input.Hold();
		return Status();
	}

	/// <summary>
	/// Clearing the started clips and changes after reading them makes each status report only what
	/// happened since the previous one; a refused line clears nothing.
	/// </summary>
	static string Status()
	{
		var player = CharacterControl.itself;
		var parts = new List<string>
		{
			"scene " + SceneManager.GetActiveScene().buildIndex,
			"game " + Constant(typeof(GameManager), "STATE_", GameManager.itself.state),
			"player " + Constant(typeof(CharacterControl), "STATE_", player.state) + " at " + player.transform.position + " mode " + Constant(typeof(CharacterControl), "MODE_", player.fire_mode).Substring(5),
			"buttons " + string.Join(" ", Object.FindObjectsOfType<Button>().Select(b => b.gameObject.name)),
		};
		// Snowmen have no health bar, so their entries show no health.
		parts.AddRange(Object.FindObjectsOfType<Snowman>().Select(s => Enemy(s, s.state, null)));
		parts.AddRange(Object.FindObjectsOfType<King>().Select(k => Enemy(k, k.state, k.health_slide)));
		parts.AddRange(Object.FindObjectsOfType<Krampus>().Select(k => Enemy(k, k.state, k.health_slide)));
		var sources = Object.FindObjectsOfType<AudioSource>();
		parts.Add("clips: " + Counted(sources.SelectMany(s => s.started).Select(c => c.name)));
		parts.Add("objects: " + Counted(Engine.changes));
		foreach (var source in sources)
			source.started.Clear();
		Engine.changes.Clear();
		return string.Join(" | ", parts);
	}

	static string Enemy(MonoBehaviour enemy, int state, RectTransform bar)
	{
		var text = enemy.gameObject.name + " " + Constant(enemy.GetType(), "STATE_", state);
		if (Camera.main != null)
		{
			// The stub camera projects to pixels on its 800 by 600 screen; a point straight ahead
			// of the camera lands at (400, 300).
			var pixel = Camera.main.WorldToScreenPoint(enemy.transform.position);
			text += string.Format(CultureInfo.InvariantCulture, " at ({0:F0}, {1:F0})", pixel.x, pixel.y);
		}
		if (bar != null)
			text += string.Format(CultureInfo.InvariantCulture, " health {0:F2}", bar.localScale.x);
		return text;
	}

	static string Constant(Type type, string prefix, int value)
	{
		// Looks for a public const whose name starts with the prefix and whose value matches,
		// taking the first in field order; with no match the bare number is shown instead, for
		// example "3".
		var field = type.GetFields().FirstOrDefault(f => f.IsLiteral && f.Name.StartsWith(prefix) && (int)f.GetValue(null) == value);
		return field != null ? field.Name : value.ToString();
	}

	static string Counted(IEnumerable<string> names)
	{
		// Groups equal names in order of first appearance: step1, step1, throw gives "step1 x2,
		// throw".
		return string.Join(", ", names.GroupBy(n => n).Select(g => g.Count() > 1 ? g.Key + " x" + g.Count() : g.Key));
	}
}
