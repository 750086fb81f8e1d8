/*
 * Controls the user home scene. Awake allows all orientations, sets considerUserReciter to true on
 * GameManager, and shows the current user name on both the name button and the title. Start
 * records the scene on the shared stack. The buttons open the continue, settings and user
 * selection scenes through the level loader panel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UserMainSceneManager : MonoBehaviour {

    public GameObject levelLoaderPanelObj = null;
    public GameObject userNameButtonObj = null;
    public GameObject titleLabel;

    public GameObject sideMenuPanelPrefab = null;

    void Start()
    {
        // This is skipped when the scene was reached by the back button, since its entry is still
        // on the stack below the popped one.
        if (!GameManager.Instance().lastSceneIsPoppedByBackButton)
        {
            GameManager.Instance().PushScene("UserMainScene");
        }
        GameManager.Instance().lastSceneIsPoppedByBackButton = false;
    }

    // Use this for initialization
    void Awake () {
        GameManager.Instance().AllowAllOrientations();
        GameManager.Instance().considerUserReciter = true;

        userNameButtonObj.GetComponent<CYVEVEXButtonHelper>().SetTitleUnicodeText(AllUserNames.GetCurrentUserName());

        titleLabel.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(AllUserNames.GetCurrentUserName());
    }

    // Update is called once per frame
    void Update () {

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // A count above one means a previous scene sits under the current one; otherwise back
            // quits the app.
            if (GameManager.Instance().scenesStack.Count > 1)
            {

                levelLoaderPanelObj.SetActive(true);
                GameManager.Instance().lastSceneIsPoppedByBackButton = true;


                GameManager.Instance().scenesStack.Pop();
                levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel(GameManager.Instance().scenesStack.Peek());
            }
            else
            {
                Application.Quit();
            }
        }

    }

    public void BackButtonClick()
    {
        // The side menu's back target is set before toggling, so its back action leads to
        // MainMenu.
        sideMenuPanelPrefab.GetComponent<SideMenuManager>().backButtonSceneName = "MainMenu";
        sideMenuPanelPrefab.GetComponent<SideMenuManager>().ShowHideSideMenu(levelLoaderPanelObj);
    }



    public void ContinueButtonClick()
    {
        levelLoaderPanelObj.SetActive(true);
        levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("QuranNavigationTypes");
    }
    public void SettingsButtonClick()
    {
        levelLoaderPanelObj.SetActive(true);
        levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("UserSettings");
    }

    public void userNameButtonClick()
    {
        levelLoaderPanelObj.SetActive(true);
        levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("SelectUserName");
    }
  }
