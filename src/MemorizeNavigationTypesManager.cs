/*
 * Runs the screen that chooses how memorization items are grouped. Each By button stores a
 * CategorizeType on GameManager and loads the same MemorizeNavigationItems scene, so the category
 * has to be set before that load. Start may show the instructions panel during early runs and
 * records the scene on the shared stack under the name QuranNavigationTypes. Escape and the back
 * button follow the same navigation as the other scenes.
 */
using UnityEngine;

using UnityEngine.UI;

public class MemorizeNavigationTypesManager : MonoBehaviour {

    public GameObject levelLoaderPanelObj = null;
    public GameObject instructionsPanelObj = null;

    public GameObject sideMenuPanelPrefab = null;

    private int instructionsMaxLineLength;

    // Use this for initialization
    void Start () {
        // Line length grows by one character per 10 pixels of screen width, starting from 44 at a
        // width of 480. A width of 1080 gives 44 + 60 = 104, and a width of 320 gives 44 - 16 =
        // 28.
        instructionsMaxLineLength = (int)(44f + (Screen.width - 480) * 0.1f);
        // The instructions panel is activated only while the app run count is at most 16.
        if (PlayerPrefsHelper.GetAppRunCount() <= 16)
        {
            FillInstructionsPanel();
        }

        if (!GameManager.Instance().lastSceneIsPoppedByBackButton)
        {
            GameManager.Instance().PushScene("QuranNavigationTypes");
        }
        GameManager.Instance().lastSceneIsPoppedByBackButton = false;


    }

    // Update is called once per frame
    void Update () {

        if (Input.GetKeyDown (KeyCode.Escape)) {
            // Going back needs an entry beneath the current scene: pop the current one, load the
            // one now on top, and flag it so its Start does not push it again.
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

    public void BackButtonTapped()
    {
        // The side menu's back target is set to UserMainScene before the menu is toggled with the
        // loader panel.
        sideMenuPanelPrefab.GetComponent<SideMenuManager>().backButtonSceneName = "UserMainScene";
        sideMenuPanelPrefab.GetComponent<SideMenuManager>().ShowHideSideMenu(levelLoaderPanelObj);
    }



    public void ByDailyPlanButtonTapped()
    {
        levelLoaderPanelObj.SetActive(true);

        // The category is stored before LoadLevel starts the scene change, so the value is already
        // in place when the load begins.
        GameManager.Instance().categorizeType = CategorizeType.ByDailyPlan;

        levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("MemorizeNavigationItems");
    }
    public void BySuraButtonTapped()
    {
        levelLoaderPanelObj.SetActive(true);

        GameManager.Instance().categorizeType = CategorizeType.BySura;

        levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("MemorizeNavigationItems");
    }
    public void ByPageButtonTapped()
    {
        levelLoaderPanelObj.SetActive(true);

        GameManager.Instance().categorizeType = CategorizeType.ByPage;

        levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("MemorizeNavigationItems");
    }
    public void ByQHizbButtonTapped()
    {
        levelLoaderPanelObj.SetActive(true);

        GameManager.Instance().categorizeType = CategorizeType.ByQuarterHizb;

        levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("MemorizeNavigationItems");
    }
    public void ByHHizbButtonTapped()
    {
        levelLoaderPanelObj.SetActive(true);

        GameManager.Instance().categorizeType = CategorizeType.ByHalfHizb;

        levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("MemorizeNavigationItems");
    }
    public void ByHizbButtonTapped()
    {
        levelLoaderPanelObj.SetActive(true);

        GameManager.Instance().categorizeType = CategorizeType.ByHizb;

        levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("MemorizeNavigationItems");
    }
    public void ByJuzButtonTapped()
    {
        levelLoaderPanelObj.SetActive(true);

        GameManager.Instance().categorizeType = CategorizeType.ByJuz;

        levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("MemorizeNavigationItems");
    }

    private void FillInstructionsPanel()
    {
        instructionsPanelObj.SetActive(true);
    }
}
