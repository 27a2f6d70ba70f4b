/// <summary>
/// A singleton that loads a named scene through Unity's own SceneManager.
/// </summary>
public class SceneManager : SingletonBehaviour<SceneManager> {

	public void GoToScene(string sceneName) {
		UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
	}
}
