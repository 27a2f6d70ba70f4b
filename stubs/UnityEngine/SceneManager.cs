// Stand-in for the Unity engine: scene loading; the host builds each scene through sceneLoader.
using System;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static Action<string> sceneLoader;
		internal static string pending;

		public static void LoadScene(string sceneName)
		{
			pending = sceneName;
		}

		/// <summary>
		/// At the next frame: every root not kept by DontDestroyOnLoad goes, then the scene is built.
		/// </summary>
		internal static void LoadPending()
		{
			string sceneName = pending;
			if (sceneName == null) return;
			pending = null;
			foreach (GameObject go in Engine.objects.ToArray())
				if (go.transform.parent == null && !go.kept) Object.Destroy(go);
			sceneLoader(sceneName);
		}
	}
}
