/*
 * Lazy single instances: Singleton makes a plain object with new on first access to Instance,
 * while SingletonBehaviour makes a component on its own GameObject that survives scene loads.
 */
using UnityEngine;

public class Singleton<T> where T : class, new() {

	private static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				instance = new T();
			}
			return instance;
		}
	}
}

/// <summary>
/// One kept instance, created on first use of Main.
/// </summary>
public class SingletonBehaviour<T> : Cydalor.Core.CoreBehaviour where T : SingletonBehaviour<T> {

	private static T main;

	public static T Main {
		get {
			if (main == null) {
				Create();
			}
			return main;
		}
	}

	/// <summary>
	/// Calling Create again once an instance exists does nothing.
	/// </summary>
	public static void Create() {
		if (main != null) {
			return;
		}
		GameObject go = new GameObject(typeof(T).Name);
		DontDestroyOnLoad(go);
		main = go.AddComponent<T>();
	}
}

public class SingletonMonoBehaviour<T> : SingletonBehaviour<T> where T : SingletonBehaviour<T> {
}
