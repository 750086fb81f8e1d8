using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The loading panel every screen shows before it switches scenes.
/// </summary>
public class LevelLoaderManager : MonoBehaviour {

	public void LoadLevel(string sceneName) {
		SceneManager.LoadScene(sceneName);
	}
}
