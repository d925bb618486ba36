// Stands in for the Unity engine (written from the game's calls, not from Unity's code):
// the frame loop, time, input, screen, camera, scenes, saved prefs and the plain services.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	// The host's side of the engine: it steps the world one frame at a time.
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> to_destroy = new List<Object>();
		internal static bool loading;
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		// What appeared, was shown, hidden or removed since the host last cleared it.
		public static List<string> changes = new List<string>();

		// Marks a scene object as a prefab: it is only copied, never run.
		public static GameObject Prefab(GameObject o)
		{
			o.prefab = true;
			return o;
		}

		public static void Step()
		{
			foreach (var script in Scripts())
				if (!script.started)
				{
					script.started = true;
					Call(script, "Start");
				}
			if (Time.timeScale != 0f)
			{
				foreach (var script in Scripts())
					if (script.started)
						Call(script, "FixedUpdate");
				Physics.Step();
			}
			foreach (var script in Scripts())
				if (script.started)
					Call(script, "Update");
			foreach (var animator in Object.FindObjectsOfType<Animator>())
				animator.Advance(Time.deltaTime);
			Input.EndFrame();

			foreach (var o in to_destroy.ToArray())
				if (o is GameObject gone && !gone.destroyed)
				{
					changes.Add("removed " + gone.name);
					gone.transform.parent = null;
					Remove(gone);
				}
			to_destroy.Clear();
			SceneManagement.SceneManager.LoadPending();
		}

		// Each live script, checked as it is reached, so that one switched off or removed in
		// this pass is skipped.
		static IEnumerable<MonoBehaviour> Scripts()
		{
			foreach (var o in objects.ToArray())
				foreach (var script in o.components.OfType<MonoBehaviour>().ToArray())
					if (script.enabled && o.activeInHierarchy)
						yield return script;
		}

		internal static void Remove(GameObject o)
		{
			o.destroyed = true;
			foreach (var part in o.components)
				part.destroyed = true;
			objects.Remove(o);
			foreach (var child in o.transform.children)
				Remove(child.gameObject);
		}

		// Awake for each script of an object newly active.
		internal static void Wake(GameObject o)
		{
			if (!o.activeInHierarchy)
				return;
			foreach (var script in o.components.OfType<MonoBehaviour>().ToArray())
				if (!script.awoken)
				{
					script.awoken = true;
					Call(script, "Awake");
				}
			foreach (var child in o.transform.children.ToArray())
				Wake(child.gameObject);
		}

		internal static void Call(MonoBehaviour script, string name, object value = null)
		{
			var key = (script.GetType(), name);
			if (!methods.TryGetValue(key, out var method))
				methods[key] = method = script.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
				method.Invoke(script, method.GetParameters().Length == 1 ? new[] { value } : null);
		}
	}

	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get { return 0.02f * timeScale; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
	}

	public enum KeyCode { A, D, S, W, Escape, Mouse0, Mouse1 }

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>();

		public static Vector3 mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

		// The host holds these from now on; each is down in the next frame only.
		public static void Hold(params KeyCode[] keys)
		{
			held = new HashSet<KeyCode>(keys);
			down = new HashSet<KeyCode>(keys);
		}

		internal static void EndFrame() { down.Clear(); }

		public static float GetAxis(string axis)
		{
			var plus = axis == "Horizontal" ? KeyCode.D : KeyCode.W;
			var minus = axis == "Horizontal" ? KeyCode.A : KeyCode.S;
			return (held.Contains(plus) ? 1f : 0f) - (held.Contains(minus) ? 1f : 0f);
		}

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
	}

	public static class Screen
	{
		public static int width { get { return 800; } }
		public static int height { get { return 600; } }
	}

	// A perspective camera over the fixed screen.
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public static Camera main
		{
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); }
		}

		float PixelSize { get { return MathF.Tan(fieldOfView * MathF.PI / 360f) / (Screen.height * 0.5f); } }

		public Ray ScreenPointToRay(Vector3 pixel)
		{
			var look = new Vector3((pixel.x - Screen.width * 0.5f) * PixelSize, (pixel.y - Screen.height * 0.5f) * PixelSize, 1f);
			return new Ray(transform.position, transform.rotation * look);
		}

		public Vector3 WorldToScreenPoint(Vector3 point)
		{
			var v = Quaternion.Inverse(transform.rotation) * (point - transform.position);
			return new Vector3(v.x / v.z / PixelSize + Screen.width * 0.5f, v.y / v.z / PixelSize + Screen.height * 0.5f, v.z);
		}
	}

	// Kept in a file, so that they are still there when the program starts again.
	public static class PlayerPrefs
	{
		static string file = "playerprefs.txt";
		static Dictionary<string, string> values;

		// The host may keep them elsewhere; they are read again from there.
		public static string path
		{
			get { return file; }
			set { file = value; values = null; }
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
				return values;
			}
		}

		static void Set(string key, string value)
		{
			Values[key] = value;
			File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
		}

		public static float GetFloat(string key, float fallback)
		{
			return Values.TryGetValue("float " + key, out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : fallback;
		}

		public static int GetInt(string key, int fallback)
		{
			return Values.TryGetValue("int " + key, out var v) ? int.Parse(v) : fallback;
		}

		public static void SetFloat(string key, float value) { Set("float " + key, value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetInt(string key, int value) { Set("int " + key, value.ToString()); }

		public static void DeleteAll()
		{
			Values.Clear();
			File.WriteAllLines(file, new string[0]);
		}
	}

	public static class Application
	{
		// The host ends its loop on this.
		public static event Action quitting;

		public static void Quit() { quitting?.Invoke(); }
	}

	public static class Debug
	{
		// On standard error, so that the host's status lines stay readable.
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	public enum CursorMode { Auto, ForceSoftware }

	public class Texture2D : Object { }

	public static class Cursor
	{
		public static void SetCursor(Texture2D texture, Vector2 hot_spot, CursorMode mode) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		static List<Action> builders = new List<Action>();
		static int active = -1;
		static int pending = -1;

		// The host registers the build's scenes, each as the code that builds it.
		public static void AddScene(Action build) { builders.Add(build); }

		public static int sceneCountInBuildSettings { get { return builders.Count; } }

		public static Scene GetActiveScene() { return new Scene { buildIndex = active }; }

		// Takes place at the end of the frame.
		public static void LoadScene(int index) { pending = index; }

		internal static void LoadPending()
		{
			if (pending < 0)
				return;
			foreach (var o in Engine.objects.ToArray())
				Engine.Remove(o);
			Engine.to_destroy.Clear();
			Physics.Forget();
			active = pending;
			pending = -1;
			Engine.loading = true;
			builders[active]();
			Engine.loading = false;
			foreach (var o in Engine.objects.Where(o => o.transform.parent == null).ToArray())
				Engine.Wake(o);
		}
	}
}
