/*
 * Shows the current reciter and a grid of sura buttons whose state (Normal, Selected or
 * Downloaded) is held in allSurasStatus, indexed by sura number minus one. The user can toggle
 * suras and download either the selected ones or everything not yet downloaded. Start resets the
 * states, registers the scene on GameManager's scene stack and sets the labels, then short delays
 * size the grid and create the buttons. Downloads run through a RecitersDownloader on the same
 * object, which reports back through the RecitersDownloader* methods. While the download window is
 * active, sura taps, the back button and the download-all toggle do nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;

public class ReciterSettingsManager : MonoBehaviour
{

    public GameObject scrollableRectObj;

    public GameObject suraListButtonPrefab;
    public GameObject titleLabel;
    public GameObject selectReciterButtonObj;
    public GameObject selectSuraCaptionObj;
    public GameObject suraListPanel;


    public GameObject downloadAllToggle;
    public GameObject downloadWindowPanel;

    public GameObject toastObj;
    public GameObject sideMenuPanelPrefab;



    /// <summary>
    /// Number of sura buttons to create and to size the grid for; it comes from the inspector, not
    /// from the sura count.
    /// </summary>
    public int numButtons;
    public float delay;

    public GameObject levelLoaderPanelObj;

    private List<GameObject> allButtons;
    /// <summary>
    /// One state per sura name, indexed by the 1-based sura number minus one.
    /// </summary>
    private ReciterSuraDownloadStatus[] allSurasStatus;
    private List<int> suraNumbersToDownload;

    private Color normalSuraColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    /// <summary>
    /// Downloaded suras get a darker, more transparent tint. Selected suras get an opaque colour.
    /// </summary>
    private Color downloadedSuraColor = new Color(0.1f, 0.1f, 0.1f, 0.3f);
    private Color selectedSuraColor = new Color(0.4156863F, 0.1686275F, 0.5568628F, 1.0F);


    private string[] fixedSuraNames;

    private int currentSuraIndex;
    /// <summary>
    /// Assigned only when a download starts; StopDownloadButtonTapped uses it.
    /// </summary>
    private RecitersDownloader recitersDownloader;


    // Use this for initialization
    void Start()
    {
        allButtons = new List<GameObject>();
        currentSuraIndex = 0;

        fixedSuraNames = QuranArrayHelper.SURA_NAMES_AR;
        allSurasStatus = new ReciterSuraDownloadStatus[fixedSuraNames.Length];
        // Every sura starts as Normal; real downloaded states are applied per button as each one
        // is created.
        for (var i = 0; i < allSurasStatus.Length; i++)
        {
            allSurasStatus[i] = ReciterSuraDownloadStatus.Normal;
        }

        GameManager.Instance().AllowAllOrientations();
        // The scene is pushed only when it was not reached by popping back, so returning here does
        // not add a second entry. The flag is then cleared for the next scene change.
        if (!GameManager.Instance().lastSceneIsPoppedByBackButton)
        {
            GameManager.Instance().PushScene("ReciterSettings");
        }

        GameManager.Instance().lastSceneIsPoppedByBackButton = false;
        GameManager.Instance().considerUserReciter = false;

        selectReciterButtonObj.GetComponent<CYVEVEXButtonHelper>()
            .SetTitleUnicodeText(RecitersUtility.GetCurrentReciter().nameAr);
        titleLabel.GetComponent<CYVEVEXLabelHelper>()
            .SetUnicodeText("القارئ: " + RecitersUtility.GetCurrentReciter().nameAr);

        // After 0.05 s the grid is sized and button creation is scheduled, using delay scaled by
        // Time.timeScale.
        Invoke("StartDelayed", 0.05f);
    }

    void StartDelayed()
    {
        CalculateAndApplyGridLayoutPanelHeight();
        Invoke("CreateAllButtons", delay * Time.timeScale);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Back key: pops this scene, then loads the one now on top. It sets the flag so that
            // scene's Start skips pushing itself again. With one scene or none left, the app
            // quits.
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

    void CreateAllButtons()
    {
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

        GameObject btn = Instantiate(suraListButtonPrefab) as GameObject;
        btn.GetComponent<CYVEVEXButtonHelper>().SetTitleUnicodeText(fixedSuraNames[currentSuraIndex]);

        btn.transform.SetParent(suraListPanel.transform);
        // Buttons are named with their 1-based sura number; every status lookup parses this name.
        btn.name = (currentSuraIndex + 1).ToString();

        currentSuraIndex++;

        btn.GetComponent<Button>().onClick.AddListener(() => OnClick(btn));

        btn.GetComponent<AnimationStarter>().StartAnimationAfter(0.05f + 0.01f * allButtons.Count);

        // The state is read from disk before the button is added to the list.
        InitializeButtonStatus(btn);

        allButtons.Add(btn);

        // The sura list panel is switched on once the last button exists.
        if (allButtons.Count >= numButtons)
        {
            suraListPanel.SetActive(true);
        }
    }


    /// <summary>
    /// Toggles every child's active state and reschedules itself every 0.5 s, so it repeats
    /// indefinitely once called.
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
        if (CheckAndHandleIfDowanloadWindowPanelActive()) return;

        int suraNum = Convert.ToInt32(btn.name);
        // Suras that are not free only show the premium message. Free suras toggle between Normal
        // and Selected. Downloaded buttons are made non-interactable, so a tap does not normally
        // reach this branch.
        if (!PremiumHelper.IsSuraFree(suraNum))
        {
            CreateToast(PremiumHelper.GetSuraPremiumMessage(suraNum));
        }
        else
        {
            if (GetButtonStatus(btn) == ReciterSuraDownloadStatus.Normal)
            {
                SetButtonStatus(btn, ReciterSuraDownloadStatus.Selected);
            }
            else
            {
                SetButtonStatus(btn, ReciterSuraDownloadStatus.Normal);
            }
        }
    }

    void DestroyAll()
    {
        foreach (GameObject btn in allButtons)
        {
            Destroy(btn);
        }
        allButtons.Clear();
    }

    void UpdateButtonColorAccordingToStatus(GameObject btn)
    {
        // The button name is 1-based, while allSurasStatus is 0-based.
        int btnNameToInt = Convert.ToInt32(btn.name) - 1;

        switch (allSurasStatus[btnNameToInt])
        {
            case ReciterSuraDownloadStatus.Normal:
                btn.GetComponent<Button>().interactable = true;
                SetButtonColor(btn, normalSuraColor);
                break;

            case ReciterSuraDownloadStatus.Selected:
                btn.GetComponent<Button>().interactable = true;
                SetButtonColor(btn, selectedSuraColor);
                break;

            // Downloaded suras are greyed and disabled so they cannot be selected again.
            case ReciterSuraDownloadStatus.Downloaded:
                SetButtonColor(btn, downloadedSuraColor);
                btn.GetComponent<Button>().interactable = false;
                break;
        }
    }

    ReciterSuraDownloadStatus GetButtonStatus(GameObject btn)
    {
        int btnNameToInt = Convert.ToInt32(btn.name) - 1;
        return allSurasStatus[btnNameToInt];
    }

    void InitializeButtonStatus(GameObject btn)
    {
        // Unlike the other helpers, this passes the 1-based sura number straight to
        // RecitersUtility.IsSuraDownloaded.
        int btnNameToInt = Convert.ToInt32(btn.name);
        if (RecitersUtility.IsSuraDownloaded(btnNameToInt))
        {
            SetButtonStatus(btn, ReciterSuraDownloadStatus.Downloaded);
        }
        else
        {
            SetButtonStatus(btn, ReciterSuraDownloadStatus.Normal);
        }
    }


    void SetButtonStatus(GameObject btn, ReciterSuraDownloadStatus status)
    {
        int btnNameToInt = Convert.ToInt32(btn.name) - 1;
        // Stores the state, then recolours. This is the single path that keeps the array and the
        // button's look in step.
        allSurasStatus[btnNameToInt] = status;

        UpdateButtonColorAccordingToStatus(btn);
    }

    void SetButtonColor(GameObject btn, Color cl)
    {
        // Button.colors is a ColorBlock struct, so the copy is edited and assigned back. The same
        // colour is used for the normal, pressed and highlighted states, so taps give no extra
        // visual feedback.
        ColorBlock btnCb = btn.GetComponent<Button>().colors;
        btnCb.normalColor = cl;
        btnCb.pressedColor = cl;
        btnCb.highlightedColor = cl;
        btn.GetComponent<Button>().colors = btnCb;
    }


    bool CheckAndHandleIfDowanloadWindowPanelActive()
    {
        // The download-all toggle is locked while the download window is showing. The return value
        // tells callers to ignore the tap.
        downloadAllToggle.GetComponent<Toggle>()
            .interactable = !downloadWindowPanel.activeSelf;
        return downloadWindowPanel.activeSelf;
    }

    /// <summary>
    /// Re-reads each sura's downloaded state from disk. Any sura not downloaded returns to Normal,
    /// which also clears earlier selections.
    /// </summary>
    void UpdateAllButtonsStatus()
    {
        foreach (GameObject btn in allButtons)
        {
            InitializeButtonStatus(btn);
        }
    }

    public void BackButtonClick()
    {
        if (CheckAndHandleIfDowanloadWindowPanelActive()) return;

        sideMenuPanelPrefab.GetComponent<SideMenuManager>().backButtonSceneName = "MainMenu";
        sideMenuPanelPrefab.GetComponent<SideMenuManager>().ShowHideSideMenu(levelLoaderPanelObj);
    }


    public void DownloadAllToggleTapped()
    {
        if (CheckAndHandleIfDowanloadWindowPanelActive()) return;
        // With download-all on, the sura list and its caption are hidden, since individual choices
        // are not used.
        suraListPanel.SetActive(!downloadAllToggle.GetComponent<Toggle>().isOn);
        selectSuraCaptionObj.SetActive(!downloadAllToggle.GetComponent<Toggle>().isOn);
    }

    public void DownloadAllButtonTapped()
    {
        suraNumbersToDownload = new List<int>();
        // Collects the 1-based numbers of suras not yet downloaded that are either selected or
        // covered by download-all. For example, with the toggle off, sura 1 downloaded and sura 2
        // selected, the list is [2].
        for (var i = 0; i < allSurasStatus.Length; i++)
        {
            if (allSurasStatus[i] != ReciterSuraDownloadStatus.Downloaded)
            {
                if (downloadAllToggle.GetComponent<Toggle>().isOn
                    || allSurasStatus[i] == ReciterSuraDownloadStatus.Selected)
                {
                    suraNumbersToDownload.Add(i + 1);
                }
            }
        }
        // An empty list shows a toast, and no download starts or window opens.
        if (suraNumbersToDownload.Count == 0)
        {
            CreateToast("لم تقم باختيار السور");
            return;
        }

        recitersDownloader = GetComponent<RecitersDownloader>();
        // This manager is passed in so the downloader can call back with progress, finish and stop
        // events.
        recitersDownloader.StartDownload(this, suraNumbersToDownload);
        downloadWindowPanel.SetActive(true);




    }

    public void DeleteAllButtonTapped()
    {
        // Deletes the current reciter's whole folder recursively, then refreshes every button so
        // downloaded suras become selectable again.
        if (Directory.Exists(RecitersUtility.GetCurrentReciterDirectoryPath()))
        {
            Directory.Delete(RecitersUtility.GetCurrentReciterDirectoryPath(), true);
            CreateToast("تم حذف السور المحملة لهذا القارئ");
            UpdateAllButtonsStatus();
        }
        else
        {
            CreateToast("لا يوجد سور محملة لهذا القارئ");
        }
    }
    public void StopDownloadButtonTapped()
    {
        // After stopping the downloader, the same cleanup runs as for the stopped callback.
        recitersDownloader.StopDownload();
        RecitersDownloaderStopped();

    }

    public void RecitersDownloaderCurrentDownloadingStatus(int suraNum, int ayaNum)
    {
        // suraNum is 1-based. For example, sura 2 at aya 5 shows the name at index 1 and the total
        // from SURA_NUM_AYAHS[1].
        downloadWindowPanel.GetComponent<DownloadWindowManager>().SetDownloadTitle("سورة " + QuranArrayHelper.SURA_NAMES_AR[suraNum - 1]);

        downloadWindowPanel.GetComponent<DownloadWindowManager>().SetDownloadSubtitle("جاري تحميل الآية " + ayaNum.ToString() + " من " + QuranArrayHelper.SURA_NUM_AYAHS[suraNum - 1]);


    }

    public void RecitersDownloaderFinished()
    {
        // Finishing hides the window and reloads the states, so the new suras show as downloaded
        // and selections are cleared.
        CreateToast("تم تحميل السور");
        downloadWindowPanel.SetActive(false);
        UpdateAllButtonsStatus();
    }

    public void RecitersDownloaderStopped()
    {
        CreateToast("تم ايقاف التحميل");
        downloadWindowPanel.SetActive(false);
        UpdateAllButtonsStatus();
    }


    public void SelectReciterButtonClick()
    {
        levelLoaderPanelObj.SetActive(true);
        levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("SelectReciter");
    }



    void CreateToast(string msg)
    {
        AppUtility.CreateToast(toastObj, msg);
    }

    public void CalculateAndApplyGridLayoutPanelHeight()
    {
        GridLayoutGroup grid = suraListPanel.GetComponent<GridLayoutGroup>();
        RectTransform rt = scrollableRectObj.GetComponent<RectTransform>();

        RectTransform panelRt = suraListPanel.GetComponent<RectTransform>();

        // Here a row counts 1.3 times the spacing. There is no screen-height minimum and no
        // 50-unit offset. For example, 114 buttons, a row height of 130 and 3 per row give 4940.
        float itemHeight = grid.cellSize.y + 1.3f * grid.spacing.y;

        Debug.Log("items per row = " + GetGridLayoutItemsPerRow(grid));
        panelRt.sizeDelta = new Vector2(panelRt.sizeDelta.x, numButtons * itemHeight / GetGridLayoutItemsPerRow(grid));
        // The scrollable content is kept 550 units taller than the sura panel.
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, panelRt.sizeDelta.y + 550);
    }

    public int GetGridLayoutItemsPerRow(GridLayoutGroup grid)
    {
        // The item count is the usable screen width divided by cell width plus twice the
        // horizontal spacing, truncated toward zero.
        int panelWidthWithoutPadding = GameManager.Instance().config.screenW - grid.padding.left - grid.padding.right;
        float itemWidth = grid.cellSize.x + 2 * grid.spacing.x;

        return (int)(panelWidthWithoutPadding / itemWidth);
    }


}
