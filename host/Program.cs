/*
 * Drives the game from the console. Main starts the loading scene with the first argument as the
 * data path, or "save" when none is given. It then passes each line read to Command until "quit",
 * end of input or a quit request, and saves PlayerPrefs on the way out. Command maps a verb and
 * its argument to engine runs, input presses or menu calls. Click and Look search every live Menu,
 * cave and text mesh, so they see whatever the scenes have built so far.
 */
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Cydalor.Core.UI;

/// <summary>
/// Does the engine's part: loads the scenes, runs the frames and reads the player's commands.
/// </summary>
public static class Program {

	public static void Main(string[] args) {
		Start(args.Length > 0 ? args[0] : "save");
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit") {
			Command(line);
		}
		PlayerPrefs.Save();
	}

	public static void Start(string persistentDataPath) {
		Application.persistentDataPath = persistentDataPath;
		// The loader must be set before LoadScene, so that loading "Loading" builds its objects
		// through Scenes.Build.
		UnityEngine.SceneManagement.SceneManager.sceneLoader = Scenes.Build;
		UnityEngine.SceneManagement.SceneManager.LoadScene("Loading");
	}

	public static void Command(string line) {
		// Splits at the first space only: "click PlayScreenMenu.OnPlayPressed" gives the verb
		// "click" and the argument "PlayScreenMenu.OnPlayPressed", while a blank line gives the
		// verb "" and the argument "".
		string[] words = line.Trim().Split(' ', 2);
		string arg = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0]) {
			case "wait":
				Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
				break;
			case "hold":
				Input.SetMouseButton(true);
				Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
				// Releasing and then running one more frame lets the release take effect before
				// the next command.
				Input.SetMouseButton(false);
				Engine.Frame();
				break;
			case "key":
				Input.PressKey(Enum.Parse<KeyCode>(arg));
				Engine.Frame();
				break;
			case "click":
				Click(arg);
				break;
			case "look":
				Look();
				break;
			case "":
				break;
			default:
				Console.WriteLine("Commands: wait S, hold S, key NAME, click Menu.Method, look, quit");
				break;
		}
	}

	private static void Click(string button) {
		string[] parts = button.Split('.');
		foreach (Menu menu in UnityEngine.Object.FindObjectsOfType<Menu>()) {
			// The menu type comes from the first dotted part and the method from the last. Only a
			// public method with no parameters matches, and the first visible menu that fits is
			// called.
			MethodInfo method = menu.GetType().GetMethod(parts[parts.Length - 1], Type.EmptyTypes);
			if (menu.isVisible && menu.GetType().Name == parts[0] && method != null) {
				method.Invoke(menu, null);
				return;
			}
		}
		Console.WriteLine("No visible button " + button);
	}

	private static void Look() {
		foreach (Menu menu in UnityEngine.Object.FindObjectsOfType<Menu>()) {
			if (menu.isVisible) {
				Console.WriteLine("menu " + menu.GetType().Name);
			}
		}
		Console.WriteLine(string.Format("score {0}, best ever {1}, best today {2}", Score.Current, Score.BestEver, Score.BestToday));
		foreach (OilCave cave in UnityEngine.Object.FindObjectsOfType<OilCave>()) {
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "cave at x {0:0.##}: oil top {1:0.##}, base {2:0.##}",
				cave.transform.position.x, cave.OilHeight(), cave.OilBase()));
		}
		foreach (tk2dTextMesh text in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>()) {
			Console.WriteLine(text.name + ": " + text.text);
		}
	}
}
