/*
 * Drives the main menu scene. Awake initializes the Quran document, allows all orientations, and
 * loads the selected user index and user info from player prefs. Start records the scene on the
 * shared scene stack and may show a rating prompt. Escape goes back one scene or quits, and each
 * button hands a scene name to the level loader panel.
 */
using UnityEngine;

using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour {

	public GameObject levelLoaderPanelObj = null;
    public GameObject titleLabel;
    public GameObject toastObj;

    // Use this for initialization
    void Start () {
		
        // A scene reached through the back button is already on the stack, so it is pushed only on
        // forward navigation, and the flag is then cleared.
        if (!GameManager.Instance().lastSceneIsPoppedByBackButton)
        {
            GameManager.Instance ().PushScene ("MainMenu");	
        }
        GameManager.Instance ().lastSceneIsPoppedByBackButton = false;

        Debug.Log("run count = " + PlayerPrefsHelper.GetAppRunCount().ToString());

        // The prompt shows only while the app is unrated and the run count is above 8 and a
        // multiple of 4: runs 12, 16 and 20 show it, runs 8 and 10 do not.
        if (!PlayerPrefsHelper.HasUserRatedApp() 
            && PlayerPrefsHelper.GetAppRunCount() > 8
            && PlayerPrefsHelper.GetAppRunCount() % 4 == 0)
        {
            toastObj.SetActive(true);
            toastObj.GetComponent<ToastManager>().ShowMessage("تقييمك للتطبيق يفيدنا كثيرا \n هل تريد التقييم الآن ؟");
        }

    }
    void Awake()
	{
		GameManager.Instance ().quranDB.InitializeQuranDocument ();
        GameManager.Instance().AllowAllOrientations();
        GameManager.Instance().selectedUserNameIndex = PlayerPrefsHelper.GetSelectedUserNameIndex();

        GameManager.Instance().currentUserInfo.LoadFromPlayerPrefs();

        string s = DateTimeUtility.GetHijriAndGregorianDateString(System.DateTime.Now);
        Debug.Log("hijri date = " + s);

    }

    // Update is called once per frame
    void Update () {

        if (Input.GetKeyDown (KeyCode.Escape)) {

            // The top of the stack is the current scene, so going back needs at least two entries.
            // Popping and then peeking gives the previous scene's name, and the flag keeps that
            // scene from being pushed again.
            if (GameManager.Instance ().scenesStack.Count > 1) {
                levelLoaderPanelObj.SetActive (true);
                GameManager.Instance ().lastSceneIsPoppedByBackButton = true;
                GameManager.Instance ().scenesStack.Pop ();
                levelLoaderPanelObj.GetComponent<LevelLoaderManager> ().LoadLevel (GameManager.Instance ().scenesStack.Peek ());
            } else {
                Application.Quit ();
            }
        }



    }

    public void StartButtonClick()
    {
        levelLoaderPanelObj.SetActive (true);
        levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("UserMainScene");
    }
    public void SettingsButtonClick()
    {
        levelLoaderPanelObj.SetActive(true);
        levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("ReciterSettings");
    }
    public void AboutUsButtonClick()
    {
        levelLoaderPanelObj.SetActive(true);
        levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("AboutUs");
    }

    public void ReviewButtonClick()
    {
        string appUrl = "https://play.google.com/store/apps/details?id=com.example.memorizeapp";

        toastObj.GetComponent<ToastManager>().HideSelf();

        // The app is marked as rated before the page opens, so the prompt condition fails on later
        // runs.
        PlayerPrefsHelper.SetUserRatedApp(true);

        Application.OpenURL(appUrl);
    }

    public void FacebookButtonTapped()
    {

        Application.OpenURL("https://www.facebook.com/ExampleAppPage");
    }
}
