// Stand-in for the Unity engine: the player loop in simulated time, input, time, logging, the app and its prefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// The engine's player loop, frame by frame. Only the stand-in has it.
	/// </summary>
	public static class Engine
	{
		public static float deltaTime = 1 / 30f;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();

		public static void Frame()
		{
			Time.time += deltaTime;
			SceneManagement.SceneManager.LoadPending();
			Input.NextFrame();
			foreach (Component c in Live())
			{
				if (c.started) continue;
				c.started = true;
				c.Call("Start");
			}
			Each("Update");
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && co.Ready()) co.Advance();
			coroutines.RemoveAll(co => co.done);
			Each("LateUpdate");
		}

		public static void Run(float seconds)
		{
			for (int i = (int)Math.Round(seconds / deltaTime); i > 0; i--) Frame();
		}

		/// <summary>
		/// Destroys every object, kept ones too, and starts time and the prefs held in memory afresh.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null) Object.Destroy(go);
			coroutines.Clear();
			Time.time = 0;
			PlayerPrefs.values = null;
			SceneManagement.SceneManager.pending = null;
			Input.SetMouseButton(false);
			Input.NextFrame();
			GoogleIABManager.Reset();
			Prime31.ChartboostAndroidManager.Reset();
		}

		static void Each(string method)
		{
			foreach (Component c in Live()) if (c.started) c.Call(method);
		}

		static List<Component> Live()
		{
			var live = new List<Component>();
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components) if (!(c is Behaviour b) || b.enabled) live.Add(c);
			return live;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		/// <summary>
		/// Every frame lasts the fixed Engine.deltaTime here, whereas Unity measures the real time
		/// of the last frame.
		/// </summary>
		public static float deltaTime { get { return Engine.deltaTime; } }
	}

	public enum KeyCode { None, Escape }

	public static class Input
	{
		static bool mouse, wasMouse, mouseDown;
		static KeyCode key, pendingKey;
		public static Vector3 mousePosition;

		public static void SetMouseButton(bool down) { mouse = down; }
		public static void PressKey(KeyCode k) { pendingKey = k; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		/// <summary>
		/// Only button 0 can read as held or pressed here, while Unity also tracks the other mouse
		/// buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouse; }
		public static bool GetKeyDown(KeyCode k) { return key == k; }

		internal static void NextFrame()
		{
			mouseDown = mouse && !wasMouse;
			wasMouse = mouse;
			key = pendingKey;
			pendingKey = KeyCode.None;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Application
	{
		static string dataPath = ".";
		public static bool quitRequested;

		public static string persistentDataPath
		{
			get { return dataPath; }
			// Unity's persistentDataPath is read-only, but here it can be set, and setting it
			// creates the folder.
			set { dataPath = value; Directory.CreateDirectory(value); }
		}

		public static void Quit()
		{
			PlayerPrefs.Save();
			// Unity ends the player on Quit, but this stub only saves the prefs and raises a flag.
			quitRequested = true;
		}
	}

	/// <summary>
	/// Held in memory, loaded from and saved to PlayerPrefs.json in persistentDataPath.
	/// </summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return values;
			}
		}

		static string Get(string key)
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : null;
		}

		public static int GetInt(string key, int defaultValue = 0) { string v = Get(key); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static float GetFloat(string key, float defaultValue = 0) { string v = Get(key); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
		public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Values[key] = value; }

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		public static void InitState(int seed) { random = new System.Random(seed); }
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
		/// <summary>
		/// Never returns max, while Unity's float Range includes it.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
	}

	public static class Mathf
	{
		public const float Infinity = float.PositiveInfinity;

		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		/// <summary>
		/// Reads Resources/path.json beside the program, or null.
		/// </summary>
		public static T Load<T>(string path) where T : Object
		{
			// Only a .json file can be loaded here, and only as a TextAsset. Unity loads any asset
			// type from a Resources folder.
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			return File.Exists(file) ? new TextAsset { text = File.ReadAllText(file) } as T : null;
		}
	}

	/// <summary>
	/// A GET done at once.
	/// </summary>
	public class WWW
	{
		static System.Net.Http.HttpClient client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(5) };
		public string text, error;
		public bool isDone = true;

		public WWW(string url)
		{
			try
			{
				// Blocks until the response arrives or five seconds pass. Unity's WWW downloads in
				// the background and sets isDone later.
				var response = client.GetAsync(url).Result;
				text = response.Content.ReadAsStringAsync().Result;
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.GetBaseException().Message;
			}
		}
	}

	public class Animator : Behaviour
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();

		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
	}
}
