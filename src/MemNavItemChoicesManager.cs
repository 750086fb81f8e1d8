/*
 * Shows the detail screen for the navigation item and aya range stored on GameManager. Awake fills
 * in the title, the start and end sura names, the aya numbers, and the memorize and understanding
 * percentages; Start then records the scene on the shared stack. Each test or listening button
 * sets GameManager.postMemorizeType before loading the shared PostMemorize scene, so the chosen
 * mode is stored first. Memorize loads its own scene directly.
 */
using UnityEngine;

using UnityEngine.UI;

public class MemNavItemChoicesManager : MonoBehaviour {

    public GameObject levelLoaderPanelObj = null;

    public GameObject titleLabelObj;
    public GameObject fromSurLabelObj;
    public GameObject toSuraLabelObj;

    public GameObject fromAyaDigitsPanel;
    public GameObject toAyaDigitsPanel;

    public GameObject memorizeMarkLabelObj;
    public GameObject understandingMarkLabelObj;

    public GameObject sideMenuPanelPrefab;

    void Start()
	{
        if (!GameManager.Instance().lastSceneIsPoppedByBackButton)
        {
            GameManager.Instance().PushScene("MemNavItemChoices");
        }
        GameManager.Instance().lastSceneIsPoppedByBackButton = false;
    }

	void Awake()
	{
		MemorizeNavigationItem mni = GameManager.Instance ().selectedNavigationItem;

        // The levels must be computed here because they are read as percentages further down.
        mni.CalculateMemorizeAndUnderstandingLevels();

		AyaRange ar = GameManager.Instance ().selectedAyaRange;


        // Daily plan items get a fixed Arabic title instead of the item's own Title.
        if(GameManager.Instance().categorizeType == CategorizeType.ByDailyPlan)
        {
            titleLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText("البرنامج اليومي");
        }
        else
        {
            titleLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(mni.Title);
        }

        // Sura numbers are 1-based while the name array is 0-based, so sura 1 reads index 0.
        fromSurLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText("سورة "
            + QuranArrayHelper.SURA_NAMES_AR[ar.startAyaInfo.suraNumber - 1]);

        toSuraLabelObj.GetComponent <CYVEVEXLabelHelper>().SetUnicodeText("سورة "
            + QuranArrayHelper.SURA_NAMES_AR[ar.endAyaInfo.suraNumber - 1]);

        fromAyaDigitsPanel.GetComponent<AyaDigitsPanelManager>().SetAyaNumber(ar.startAyaInfo.ayaNumber);
        toAyaDigitsPanel.GetComponent<AyaDigitsPanelManager>().SetAyaNumber(ar.endAyaInfo.ayaNumber);

        // Levels are fractions scaled to percent and truncated by the int cast: a level of 0.756
        // gives 75.6, shown as (75%).
        memorizeMarkLabelObj.GetComponent<Text>().text = "(" + ((int)(mni.MemorizeLevel * 100.0f)).ToString() + "%)";
        understandingMarkLabelObj.GetComponent<Text>().text = "(" + ((int)(mni.UnderstandingLevel * 100.0f)).ToString() + "%)";

    }

    void Update()
    {

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Uses the same back convention as the other scenes: pop the current entry, load the
            // one beneath it, and flag the load so its Start skips the push. With one entry left,
            // the app quits.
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



    public void BackButtonTapped()
    {
        // The side menu is told which scene its back entry leads to before it is shown or hidden
        // together with the loader panel.
        sideMenuPanelPrefab.GetComponent<SideMenuManager>().backButtonSceneName = "MemorizeNavigationItems";
        sideMenuPanelPrefab.GetComponent<SideMenuManager>().ShowHideSideMenu(levelLoaderPanelObj);
    }

    public void MemorizeButtonTapped()
    {
        levelLoaderPanelObj.SetActive(true);
        levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("Memorize");
    }

    public void Tasmee3ButtonTapped()
    {
        GameManager.Instance().postMemorizeType = PostMemorizeType.MemorizeTest;

        levelLoaderPanelObj.SetActive(true);
        levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("PostMemorize");
    }

    public void UnderstandTestButtonTapped()
    {
        GameManager.Instance().postMemorizeType = PostMemorizeType.UnderstandTest;

        levelLoaderPanelObj.SetActive(true);
        levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("PostMemorize");
    }

    public void ListeningButtonTapped()
    {
        GameManager.Instance().postMemorizeType = PostMemorizeType.Listening;

        levelLoaderPanelObj.SetActive(true);
        levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("PostMemorize");
    }


}
