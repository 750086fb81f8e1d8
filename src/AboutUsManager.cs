/*
 * Drives the About Us screen: Start records the scene on GameManager's scene stack, Escape goes
 * back down that stack or quits the app, and the buttons load the main menu or open external
 * pages.
 */
using UnityEngine;

public class AboutUsManager : MonoBehaviour
{
	public GameObject levelLoaderPanelObj;

	// Use this for initialization
	void Start()
	{
		// Only a fresh visit is pushed, because a scene reached by going back is already on the
		// stack.
		if (!GameManager.Instance().lastSceneIsPoppedByBackButton)
		{
			GameManager.Instance().PushScene("AboutUs");
		}
		GameManager.Instance().lastSceneIsPoppedByBackButton = false;
	}


	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (GameManager.Instance().scenesStack.Count > 1)
			{
				levelLoaderPanelObj.SetActive(true);
				GameManager.Instance().lastSceneIsPoppedByBackButton = true;
				// Popping drops this scene so Peek gives the one beneath it; for example, a stack
				// of MainMenu then AboutUs loads MainMenu, and the flag set above stops MainMenu
				// from pushing itself again.
				GameManager.Instance().scenesStack.Pop();
				levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel(GameManager.Instance().scenesStack.Peek());
			}
			else
			{
				Application.Quit();
			}
		}
	}

	public void GoToMainMenu() {
		levelLoaderPanelObj.SetActive(true);
		levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("MainMenu");
	}

	public void MoreAppsButtonTapped() {
		Application.OpenURL("http://www.publisher.example");
	}

	public void FacebookButtonTapped() {
		Application.OpenURL("https://www.facebook.com/example.page");
	}

	public void VisitQuaraliaWeb() {
		Application.OpenURL("http://www.publisher.example");
	}
}
