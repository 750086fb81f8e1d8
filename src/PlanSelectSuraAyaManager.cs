/*
 * Builds a grid of buttons for choosing the start or end sura, or the start or end aya, of a daily
 * reading plan, depending on GameManager's dailyPlanUserSelectingType. Awake sets the title and
 * schedules the panel height calculation and button creation with Invoke. Start fills numButtons
 * and allButtons, which both delayed calls read, so they depend on firing after Start. A click
 * stores the 1-based choice on currentUserInfo, recomputes the matching page and loads the
 * UserSettings scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class PlanSelectSuraAyaManager : MonoBehaviour
{

    public GameObject scrollableRectObj;
    public GameObject selectPageButtonPrefab;
    public GameObject titleLabelObj;
    /// <summary>
    /// Seconds before the buttons are created, multiplied by Time.timeScale when scheduled in
    /// Awake.
    /// </summary>
    public float delay;
    public GameObject levelLoaderPanelObj;
    public GameObject sideMenuPanelPrefab;


    /// <summary>
    /// Number of buttons to build: either one per sura or the aya count of the chosen sura, set in
    /// Start.
    /// </summary>
    private int numButtons;
    private List<GameObject> allButtons;


    /// <summary>
    /// Zero-based index of the next button to create; it becomes the button's name, which OnClick
    /// turns back into a 1-based sura or aya number.
    /// </summary>
    private int currentSuraAyaIndex;


    // Use this for initialization
    void Start()
    {
        allButtons = new List<GameObject>();
        currentSuraAyaIndex = 0;


        // Sura modes get one button per sura name. Aya modes use the aya count of the sura already
        // stored on the plan; those sura numbers are 1-based, hence the minus one. For example, a
        // DailyPlanStartSura of 2 reads SURA_NUM_AYAHS[1].
        switch (GameManager.Instance().dailyPlanUserSelectingType)
        {
            case DailyPlanUserSelectingType.UserSelectingStartSura:
            case DailyPlanUserSelectingType.UserSelectingEndSura:
                numButtons = QuranArrayHelper.SURA_NAMES_AR.Length;
                break;
            case DailyPlanUserSelectingType.UserSelectingStartAya:
                numButtons = QuranArrayHelper.SURA_NUM_AYAHS[GameManager.Instance().currentUserInfo.DailyPlanStartSura - 1];
                break;
            case DailyPlanUserSelectingType.UserSelectingEndAya:
            default:
                numButtons = QuranArrayHelper.SURA_NUM_AYAHS[GameManager.Instance().currentUserInfo.DailyPlanEndSura - 1];
                break;


        }

        GameManager.Instance().AllowAllOrientations();
    }

    public void CalculateAndApplyGridLayoutPanelHeight()
    {
        GridLayoutGroup grid = GetComponent<GridLayoutGroup>();
        RectTransform rt = scrollableRectObj.GetComponent<RectTransform>();

        RectTransform panelRt = GetComponent<RectTransform>();

        // A row's height counts the vertical spacing twice, once above and once below the cell.
        float itemHeight = grid.cellSize.y + 2 * grid.spacing.y;

        Debug.Log("items per row = " + GetGridLayoutItemsPerRow(grid));
        // The panel height is the number of rows times the row height plus 50, but never less than
        // the screen height. For example, 114 buttons, a row height of 100 and 3 items per row
        // give 50 + 11400 / 3 = 3850.
        panelRt.sizeDelta = new Vector2(panelRt.sizeDelta.x, Mathf.Max(GameManager.Instance().config.screenH, 50 + numButtons * itemHeight / GetGridLayoutItemsPerRow(grid)));
        // The scrollable content is kept 200 units taller than the grid panel.
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, panelRt.sizeDelta.y + 200);
    }

    public int GetGridLayoutItemsPerRow(GridLayoutGroup grid)
    {
        // The item count is the usable screen width divided by cell width plus twice the
        // horizontal spacing, truncated. For example, a width of 1080 with 20 padding each side
        // and 300 cells with 10 spacing gives 1040 / 320 = 3.25, so 3.
        int panelWidthWithoutPadding = GameManager.Instance().config.screenW - grid.padding.left - grid.padding.right;
        float itemWidth = grid.cellSize.x + 2 * grid.spacing.x;

        return (int)(panelWidthWithoutPadding / itemWidth);
    }

    void Awake()
    {

        // Localization
        string title = "";


        // The title text matches the selection mode; an unknown mode falls through to the end-aya
        // title, just as Start does.
        switch (GameManager.Instance().dailyPlanUserSelectingType)
        {
            case DailyPlanUserSelectingType.UserSelectingStartSura:
                title = "اختر سورة البداية";
                break;

            case DailyPlanUserSelectingType.UserSelectingEndSura:
                title = "اختر سورة النهاية";
                break;

            case DailyPlanUserSelectingType.UserSelectingStartAya:
                title = "اختر آية البداية";
                break;
            case DailyPlanUserSelectingType.UserSelectingEndAya:
            default:
                title = "اختر آية النهاية";
                break;
        }

        titleLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(title);

        // Both calls are deferred, so they run after Start has set numButtons. The height is
        // applied half a second in, and the buttons appear after the configured delay.
        Invoke("CalculateAndApplyGridLayoutPanelHeight", 0.5f);
        Invoke("CreateAllButtons", delay * Time.timeScale);
    }

    // Update is called once per frame
    void Update()
    {
        // Back key: when more than one scene is on the stack, it loads the scene at the top of
        // scenesStack. The scene is read with Peek and not popped here, and the flag is set so the
        // next scene knows it was reached by going back. Otherwise the app quits.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (GameManager.Instance().scenesStack.Count > 1)
            {
                levelLoaderPanelObj.SetActive(true);
                GameManager.Instance().lastSceneIsPoppedByBackButton = true;
                levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel(GameManager.Instance().scenesStack.Peek());
            }
            else
            {
                Application.Quit();
            }
        }
    }

    void CreateAllButtons()
    {
        // Calls CreateButton numButtons times; CreateButton's own guard stops the list from
        // growing past numButtons.
        for (var i = 0; i < numButtons; i++)
        {
            CreateButton();
        }
    }

    void CreateButton()
    {
        if (allButtons.Count >= numButtons)
        {
            return;
        }

        GameObject btn = Instantiate(selectPageButtonPrefab) as GameObject;
        // The label comes from AppUtility for the current zero-based index.
        string btnName = AppUtility.PlanSuraAyaButtonString(currentSuraAyaIndex);

        btn.GetComponent<CYVEVEXButtonHelper>().SetTitleUnicodeText(btnName);

        btn.transform.SetParent(this.transform);
        btn.name = currentSuraAyaIndex.ToString();

        // The lambda captures this button, so OnClick receives the button that was tapped and
        // reads its name.
        btn.GetComponent<Button>().onClick.AddListener(() => OnClick(btn));

        // Entrance animations are staggered by 0.01 s per existing button. For example, the tenth
        // button, with 9 already created, starts after 0.14 s.
        btn.GetComponent<AnimationStarter>().StartAnimationAfter(0.05f + 0.01f * allButtons.Count);

        allButtons.Add(btn);

        currentSuraAyaIndex++;
    }


    /// <summary>
    /// Flips the active state of every child, then reschedules itself every 0.5 s. Once called, it
    /// keeps repeating until the object is gone or the invoke is cancelled.
    /// </summary>
    void BlinkAll()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            gameObject.transform.GetChild(i).gameObject
                .SetActive(!gameObject.transform.GetChild(i).gameObject.activeSelf);
        }
        Invoke("BlinkAll", 0.5f);
    }

    public void OnClick(GameObject btn)
    {

        // Every pick restarts the plan's start time at the current moment.
        GameManager.Instance().currentUserInfo.PlanStartDateTimeTicks = System.DateTime.Now.Ticks;

        switch (GameManager.Instance().dailyPlanUserSelectingType)
        {
            case DailyPlanUserSelectingType.UserSelectingStartSura:
                // Button names are zero-based, so adding one gives the sura number. Picking a
                // start sura resets the start aya to 1, and the start page is looked up from that
                // pair.
                GameManager.Instance().currentUserInfo.DailyPlanStartSura = Convert.ToInt32(btn.name) + 1;
                GameManager.Instance().currentUserInfo.DailyPlanStartAya = 1;
                GameManager.Instance().currentUserInfo.DailyPlanStartPage = QuranArrayHelper.GetPageNumberFromSuraAya(GameManager.Instance().currentUserInfo.DailyPlanStartSura, GameManager.Instance().currentUserInfo.DailyPlanStartAya);

                break;

            case DailyPlanUserSelectingType.UserSelectingEndSura:
                GameManager.Instance().currentUserInfo.DailyPlanEndSura = Convert.ToInt32(btn.name) + 1;
                // Picking an end sura sets the end aya to that sura's last aya. For example, end
                // sura 1 reads SURA_NUM_AYAHS[0].
                GameManager.Instance().currentUserInfo.DailyPlanEndAya = QuranArrayHelper.SURA_NUM_AYAHS[GameManager.Instance().currentUserInfo.DailyPlanEndSura - 1];
                GameManager.Instance().currentUserInfo.DailyPlanEndPage = QuranArrayHelper.GetPageNumberFromSuraAya(GameManager.Instance().currentUserInfo.DailyPlanEndSura, GameManager.Instance().currentUserInfo.DailyPlanEndAya);
                break;

            case DailyPlanUserSelectingType.UserSelectingStartAya:
                // An aya pick keeps the sura already stored and only changes the aya and its page.
                GameManager.Instance().currentUserInfo.DailyPlanStartAya = Convert.ToInt32(btn.name) + 1;
                GameManager.Instance().currentUserInfo.DailyPlanStartPage = QuranArrayHelper.GetPageNumberFromSuraAya(GameManager.Instance().currentUserInfo.DailyPlanStartSura, GameManager.Instance().currentUserInfo.DailyPlanStartAya);
                break;

            case DailyPlanUserSelectingType.UserSelectingEndAya:
            default:
                GameManager.Instance().currentUserInfo.DailyPlanEndAya = Convert.ToInt32(btn.name) + 1;
                GameManager.Instance().currentUserInfo.DailyPlanEndPage = QuranArrayHelper.GetPageNumberFromSuraAya(GameManager.Instance().currentUserInfo.DailyPlanEndSura, GameManager.Instance().currentUserInfo.DailyPlanEndAya);

                break;

        }

        // Each branch ends by returning to the UserSettings scene through the level loader.
        SelectButtonClick();
    }

    /// <summary>
    /// Destroys every created button and empties the list.
    /// </summary>
    void DestroyAll()
    {
        foreach (GameObject btn in allButtons)
        {
            Destroy(btn);
        }
        allButtons.Clear();
    }

    public void SelectButtonClick()
    {
        levelLoaderPanelObj.SetActive(true);
        levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("UserSettings");
    }

    public void BackButtonClick()
    {
        // The side menu's back target is set first, so its back action leads to UserSettings.
        sideMenuPanelPrefab.GetComponent<SideMenuManager>().backButtonSceneName = "UserSettings";
        sideMenuPanelPrefab.GetComponent<SideMenuManager>().ShowHideSideMenu(levelLoaderPanelObj);
    }

}
