using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Cydalor.Core.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, on a fresh save folder, and plays it with the host's commands.
/// </summary>
public abstract class GameTest : IDisposable {

	protected StringWriter output = new StringWriter();
	protected string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	// Saved before the next start.
	protected Dictionary<string, string> playerConfig = new Dictionary<string, string>();
	protected Dictionary<string, string> prefs = new Dictionary<string, string>();

	protected GameTest() {
		Console.SetOut(output);
		Application.persistentDataPath = dataPath;
		Application.quitRequested = false;
		GoogleIAB.paidSkus.Clear();
	}

	public void Dispose() {
		Directory.Delete(dataPath, true);
	}

	protected string Out { get { return output.ToString(); } }

	protected void Start() {
		Engine.Reset();
		// A new process holds the scores' static fallbacks at 0.
		Score.BestEver = 0;
		Score.BestToday = 0;
		UnityEngine.Random.InitState(7);
		Application.persistentDataPath = dataPath;
		foreach (var pair in prefs) {
			PlayerPrefs.SetString(pair.Key, pair.Value);
		}
		if (playerConfig.Count > 0) {
			PlayerPrefs.SetString("PlayerConfig", JsonSerializer.Serialize(playerConfig));
		}
		prefs.Clear();
		playerConfig.Clear();
		Program.Start(dataPath);
	}

	/// <summary>
	/// A start that runs on to the main menu.
	/// </summary>
	protected void Boot() {
		Start();
		Run("wait 4");
	}

	protected void Run(params string[] commands) {
		foreach (string command in commands) {
			Program.Command(command);
		}
	}

	protected static T Service<T>() where T : class {
		return Singleton<Cydalor.Core.Context>.Instance.GetService<T>();
	}

	protected static bool Visible<T>() where T : Menu {
		return UIManager.Main.GetMenu<T>().IsVisible();
	}

	/// <summary>
	/// Holds until the straw's tip would stand offset above the middle of the oil band under the player.
	/// </summary>
	protected OilCave Hold(float offset) {
		OilCave cave = UnityEngine.Object.FindObjectsOfType<OilCave>().OrderBy((c) => Math.Abs(c.transform.position.x)).First();
		float length = -((cave.OilHeight() + cave.OilBase()) / 2 + offset);
		float frames = Mathf.RoundToInt(length / (4f * Engine.deltaTime));
		Run("hold " + (frames * Engine.deltaTime).ToString(CultureInfo.InvariantCulture));
		return cave;
	}

	/// <summary>
	/// Holds, then waits while the straw goes in, drinks and the player walks on.
	/// </summary>
	protected OilCave Hit(float offset) {
		OilCave cave = Hold(offset);
		Run("wait 4");
		return cave;
	}

	protected string Saved(string key) {
		var saved = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(dataPath, "PlayerPrefs.json")));
		var config = JsonSerializer.Deserialize<Dictionary<string, string>>(saved["PlayerConfig"]);
		string value;
		return config.TryGetValue(key, out value) ? value : null;
	}

	protected int Count(string text) {
		return Out.Split(text).Length - 1;
	}
}
