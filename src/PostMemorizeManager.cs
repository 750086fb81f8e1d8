/*
 * Runs one study screen over a range of ayas loaded in Start, in one of three modes read from
 * GameManager: a self-graded recitation check, a word-meaning quiz, or repeated audio listening.
 * Start caches the label and button helpers and the panels' start positions, and lays out the
 * first aya. InitializeScene then prepares the chosen mode, and ProcessCurrentAya shows or plays
 * the current aya. Every mode eventually reaches GoToNextAyah, directly, from a button click or
 * through a delayed Invoke. GoToNextAyah advances currentAyaIndex, redraws with
 * UpdateQuranContentUI and calls ProcessCurrentAya again. Many steps are started by Invoke with
 * the method name as a string, so those methods must keep their exact names.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;

public class PostMemorizeManager : MonoBehaviour
{
    /// <summary>
    /// Short feedback effects played by PlayCorrectSound and PlayWrongSound through
    /// AudioSource.PlayClipAtPoint, separate from the aya recitation that plays on audioSource.
    /// </summary>
    public AudioClip correctSound;
    public AudioClip wrongSound;

    public GameObject remainingLabelObj;
    public GameObject suraTitleLabelObj;
    public GameObject reciterNameLabelObj;
    public GameObject suraSubtitleLabelObj;
    public GameObject ayaDigitsPanelObj;

    public GameObject progressSliderObj;

    public GameObject currAyaContentsPanel;
    public GameObject prevAyaLabelObj;
    public GameObject currAyaContentLabelObj;
    public GameObject questionPanel;
    public GameObject questionLabelObj;

    public GameObject choice1ButtonObj;
    public GameObject choice2ButtonObj;
    public GameObject choice3ButtonObj;
    public GameObject choice4ButtonObj;

    public GameObject toastWindowObj;

    //player controls:
    public GameObject playStopButtonObj;
    /// <summary>
    /// SetPlayStopIcon puts these on the play/stop button's Image through overrideSprite;
    /// stopSoundSprite is shown while audio is loading or playing.
    /// </summary>
    public Sprite playSoundSprite;
    public Sprite stopSoundSprite;

    public GameObject levelLoaderPanelObj;
    public GameObject instructionsPanelObj;
    public GameObject listeningOptionsPanelObj;
    public GameObject delayValueLabelObj;
    public GameObject ayaRepeatValueLabelObj;
    public GameObject ayaConsecutiveRepeatValueLabelObj;
    public GameObject sideMenuPanelPrefab;

    //word meaning
    public GameObject wordsMeaningPanelObj;
    public GameObject wordMeaningContentLabel;
    public GameObject wordMeaningTitleLabel;

    public GameObject quranPagePreviewPanelObj;
    public GameObject quranPagePreviewImageObj;

    /// <summary>
    /// StartObjectAnimation assigns one of these controllers to an object's Animator just before
    /// starting it, so one Animator can play the appearance, choice-creation, correct-answer or
    /// wrong-answer animation as needed.
    /// </summary>
    public RuntimeAnimatorController scaleAnimationController;
    public RuntimeAnimatorController rotateScaleAnimationController;
    public RuntimeAnimatorController correctAnswerAnimationController;
    public RuntimeAnimatorController wrongAnswerAnimationController;
    public RuntimeAnimatorController choiceBtnCreateAnimationController;

    //labels helpers:
    private CYVEVEXLabelHelper suraTitleLabelHelper;
    /// <summary>
    /// Cached once in Start. Every later text change goes through these helpers, and their numLines
    /// values drive the vertical layout in UpdateQuranContentUI.
    /// </summary>
    private CYVEVEXLabelHelper prevAyaLabelHelper;
    private CYVEVEXLabelHelper currAyaContentLabelHelper;
    private CYVEVEXLabelHelper questionLabelHelper;

    //choice buttons helpers:
    private CYVEVEXButtonHelper choice1ButtonHelper;
    /// <summary>
    /// Memorize mode uses only the first two buttons. Understanding mode shows one button per
    /// answer, up to four.
    /// </summary>
    private CYVEVEXButtonHelper choice2ButtonHelper;
    private CYVEVEXButtonHelper choice3ButtonHelper;
    private CYVEVEXButtonHelper choice4ButtonHelper;

    //scene layout:
    private Vector3 currentAyaPanelStartPosition;
    /// <summary>
    /// Read once in Start. Layout always offsets from these saved positions rather than from the
    /// current ones, so moving the panels for each new aya never adds up across ayas.
    /// </summary>
    private Vector3 questionsPanelStartPosition;
    private Vector3 listeningOptionsPanelStartPosition;

    /// <summary>
    /// Ayas of the selected range, in order, indexed by currentAyaIndex; Start reads allAyas[0], so
    /// the range must hold at least one aya.
    /// </summary>
    private QuranAya[] allAyas;

    private AudioSource audioSource;

    private PostMemorizeType selectedPostMemorizeType;
    private int currentAyaIndex;
    private string currentSuraTitle;
    private string currentSuraSubtitle;
    /// <summary>
    /// Extra vertical space taken by the previous and current aya labels beyond their first line;
    /// it is reset to 0 at the start of each UpdateQuranContentUI.
    /// </summary>
    private float currentYOffset;
    /// <summary>
    /// Memorize mode only: false shows the yes/no question for the current aya, true shows the
    /// button that reveals the next aya.
    /// </summary>
    private bool currentAyaMemorizeQuestionAnswered;
    /// <summary>
    /// Cumulative index of allAyas[0]. Adding currentAyaIndex gives the key for stored results; for
    /// example, if this is 100, the aya at index 2 is saved under 102.
    /// </summary>
    private int cumulativeIndexforFirstAya;

    //word meaning:
    private AyaWordMeaning[] allAyasWordMeanings;
    /// <summary>
    /// Words of the current aya not yet asked about. Each question removes the head of this list,
    /// and an empty list moves the test on to the next aya.
    /// </summary>
    private List<AyaWordMeaning> currentAyaWordsMeanings;
    private WordMeaningQuestion currentUnderstandingQuestion;
    /// <summary>
    /// Reflects only the latest answered word, while allWordsOfCurrentAyaAnsweredCorrectly turns
    /// false on any wrong answer; GoToNextAyah resets both for each new aya.
    /// </summary>
    private bool currentAyaWordMeaningCorrectlyAnswered;
    private bool allWordsOfCurrentAyaAnsweredCorrectly;

    //listening
    private float listeningRemainingTime;
    /// <summary>
    /// When true, UpdateRemainingTimeLabel counts listeningRemainingTime down once a second and
    /// quits the app when it reaches zero; InitializeListening sets it to false.
    /// </summary>
    private bool autoClose;
    /// <summary>
    /// Milliseconds added after each clip before the next listening step. It ranges from -2000 to
    /// 60000, and a negative value starts the next step before the clip has finished.
    /// </summary>
    private int delayBetweenPlayingAyasMs;
    private ListeningPhase currentListeningPhase;
    private int maxAyaRepeatCount;
    private int maxConsecutiveAyaRepeatCount;
    /// <summary>
    /// Plays of the current aya so far, starting at 1 for the first play; it is compared with
    /// maxAyaRepeatCount in HandlListeningAyaRepeats.
    /// </summary>
    private int currentAyaRepeatCount;
    /// <summary>
    /// Consecutive-replay counter. SetListiningPhaseToFirstTime preloads it from the current index,
    /// so the replay window never reaches back past the first aya of the range.
    /// </summary>
    private int currentConsecutiveAyaRepeatsCount;

    //colors
    private Color goldColor;

    #region setup
    /// <summary>
    /// Order matters here. The mode and ayas are read first, then helpers and start positions are
    /// cached, and the first aya is laid out. InitializeScene then sets the mode's fields, and
    /// ProcessCurrentAya runs last because it depends on them; in understanding mode it needs the
    /// word list that InitializeScene loads.
    /// </summary>
    void Start()
    {
        GameManager.Instance().PreventAllOrientations();

        selectedPostMemorizeType = GameManager.Instance().postMemorizeType;
        allAyas = GameManager.Instance().quranDB.GetAllAyahsForAyaRange(GameManager.Instance().selectedAyaRange);
        currentAyaIndex = 0;

        audioSource = GetComponent<AudioSource>();

        suraTitleLabelHelper = suraTitleLabelObj.GetComponent<CYVEVEXLabelHelper>();
        prevAyaLabelHelper = prevAyaLabelObj.GetComponent<CYVEVEXLabelHelper>();
        currAyaContentLabelHelper = currAyaContentLabelObj.GetComponent<CYVEVEXLabelHelper>();
        questionLabelHelper = questionLabelObj.GetComponent<CYVEVEXLabelHelper>();

        if (GameManager.Instance().currentUserInfo.IsRecitingEnabled() && selectedPostMemorizeType == PostMemorizeType.Listening)
        {
            // The reciter's name is shown only when reciting is enabled in listening mode; every
            // other case clears the label.
            reciterNameLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(")" + RecitersUtility.GetCurrentReciter().nameAr + "(");
        }
        else
        {
            reciterNameLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText("");
        }

        choice1ButtonHelper = choice1ButtonObj.GetComponent<CYVEVEXButtonHelper>();
        choice2ButtonHelper = choice2ButtonObj.GetComponent<CYVEVEXButtonHelper>();
        choice3ButtonHelper = choice3ButtonObj.GetComponent<CYVEVEXButtonHelper>();
        choice4ButtonHelper = choice4ButtonObj.GetComponent<CYVEVEXButtonHelper>();

        currAyaContentLabelHelper.SetColor(new Color(GameManager.Instance().currentUserInfo.CurrentAyaColorR, GameManager.Instance().currentUserInfo.CurrentAyaColorG, GameManager.Instance().currentUserInfo.CurrentAyaColorB));

        currentAyaPanelStartPosition = currAyaContentsPanel.GetComponent<RectTransform>().localPosition;

        questionsPanelStartPosition = questionPanel.GetComponent<RectTransform>().localPosition;

        listeningOptionsPanelStartPosition = listeningOptionsPanelObj.GetComponent<RectTransform>().localPosition;

        // Needs a non-empty range; this is the base that all stored memorize and understanding
        // results are keyed from.
        cumulativeIndexforFirstAya = AppUtility.AyaCumulativeIndexForAyaInfo(allAyas[0].ayaInfo);

        goldColor = new Color(218.0f/255.0f, 157.0f/255.0f, 0.0f/255.0f);

        // The instructions panel is shown only during the first 16 app runs, and only in memorize
        // mode.
        if (PlayerPrefsHelper.GetAppRunCount() <= 16 && selectedPostMemorizeType == PostMemorizeType.MemorizeTest)
        {
            FillInstructionsPanel();
        }

        UpdateQuranContentUI();

        //if memorize test
        if (selectedPostMemorizeType == PostMemorizeType.MemorizeTest)
        {
            // The first aya is recorded as correct and marked as answered, so the first screen
            // asks the user to recite the next aya instead of judging the first one.
            SetCurrentAyaMemorizeResult(true);//for the current aya
            currentAyaMemorizeQuestionAnswered = true;
        }

        InitializeScene();
        ProcessCurrentAya();
    }

    void Update()
    {
        // In Unity the Android back key also arrives as Escape. With more than one scene on the
        // stack, the top scene is loaded through the level loader and marked as a back-button pop;
        // only Peek is used here. With one scene or fewer, the app quits.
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

    /// <summary>
    /// The result is keyed by cumulativeIndexforFirstAya + currentAyaIndex, so this must run before
    /// GoToNextAyah advances the index.
    /// </summary>
    void SetCurrentAyaMemorizeResult(bool result)
    {
        GameManager.Instance().currentUserInfo.SetAyaMemorizeResult(cumulativeIndexforFirstAya + currentAyaIndex, result);
    }

    void SetCurrentAyaUnderstandingResult(bool result)
    {
        GameManager.Instance().currentUserInfo.SetAyaUnderstandingResult(cumulativeIndexforFirstAya + currentAyaIndex, result);
    }


    /// <summary>
    /// Activates the instructions panel, sets its maximum line length, and passes its manager to
    /// the builder for the selected mode.
    /// </summary>
    void FillInstructionsPanel()
    {
        instructionsPanelObj.SetActive(true);
        InstructionsManager manager = instructionsPanelObj.GetComponent<InstructionsManager>();

        manager.SetMaxLineLength(AppUtility.PostMemorizeInstructionsMaxLineLength);

        switch (selectedPostMemorizeType)
        {
            case PostMemorizeType.MemorizeTest:
            BuildMemorizeInstructions(manager);
            break;
            case PostMemorizeType.UnderstandTest:
            BuildUnderstandingInstructions(manager);
            break;
            case PostMemorizeType.Listening:
            BuildListeningInstructions(manager);
            break;
        }
    }

    void BuildMemorizeInstructions(InstructionsManager manager)
    {
    }

    void BuildUnderstandingInstructions(InstructionsManager manager)
    {
        manager.SetTitle("تعليمات اختبار المعاني");
    }

    void BuildListeningInstructions(InstructionsManager manager)
    {
        manager.SetTitle("تعليمات الاستماع");
    }
    #endregion

    #region initialize quran UI for next aya
    int GetCurrentSuraNumber()
    {
        return allAyas[currentAyaIndex].ayaInfo.suraNumber;
    }

    int GetCurrentAyaNumber()
    {
        return allAyas[currentAyaIndex].ayaInfo.ayaNumber;
    }

    /// <summary>
    /// Builds a fresh AyaInfo from the current sura and aya numbers; the previous and next lookups
    /// in AppUtility start from it.
    /// </summary>
    AyaInfo GetCurrentAyaInfo()
    {
        AyaInfo currentAyaInfo = new AyaInfo();

        currentAyaInfo.suraNumber = GetCurrentSuraNumber();
        currentAyaInfo.ayaNumber = GetCurrentAyaNumber();

        return currentAyaInfo;
    }

    AyaInfo GetPreviousAyaInfo()
    {
        return AppUtility.GetPreviousAyaInfoFromCurrent(GetCurrentAyaInfo());
    }

    int GetPreviousAyaNumber()
    {
        return GetPreviousAyaInfo().ayaNumber;
    }

    int GetPreviousSuraNumber()
    {
        return GetPreviousAyaInfo().suraNumber;
    }

    /// <summary>
    /// SURA_NAMES_AR is zero-based while sura numbers start at 1, hence the -1; sura 2, for
    /// example, reads entry 1.
    /// </summary>
    string GetPreviousSuraName()
    {
        return QuranArrayHelper.SURA_NAMES_AR[GetPreviousSuraNumber() - 1];
    }

    AyaInfo GetNextAyaInfo()
    {
        return AppUtility.GetNextAyaInfoFromCurrent(GetCurrentAyaInfo());
    }

    int GetNextAyaNumber()
    {
        return GetNextAyaInfo().ayaNumber;
    }

    int GetNextSuraNumber()
    {
        return GetNextAyaInfo().suraNumber;
    }

    string GetNextSuraName()
    {
        return QuranArrayHelper.SURA_NAMES_AR[GetNextSuraNumber() - 1];
    }

    string GetCurrentSuraName()
    {
        return QuranArrayHelper.SURA_NAMES_AR[GetCurrentSuraNumber() - 1];
    }

    void viewSuraTitleAndSubtitle()
    {
        string currentSurahName = GetCurrentSuraName();
        suraTitleLabelHelper.SetUnicodeText("سورة " + currentSurahName);
        ayaDigitsPanelObj.GetComponent<AyaDigitsPanelManager>().SetAyaNumber(GetCurrentAyaNumber());
    }


    string GetCurrentAyaText()
    {
        return allAyas[currentAyaIndex].ayaText;
    }

    string GetPreviousAyaText()
    {
        // Clamping keeps index 0 in range by returning the current aya's own text;
        // UpdateQuranContentUI handles index 0 in earlier branches and does not reach this call
        // then.
        int ayaIndex = Math.Max(currentAyaIndex - 1, 0);

        return allAyas[ayaIndex].ayaText;
    }

    /// <summary>
    /// The value runs from 0 at the first aya to 1 at the last; with 5 ayas, index 2 gives 2 / 4 =
    /// 0.5.
    /// </summary>
    void UpdateMemorizeProgressSliderValue()
    {
        // A range of a single aya divides by 1, not 0, so its value is 0 and not NaN.
        progressSliderObj.GetComponent<Slider>().value = 1f * currentAyaIndex / Math.Max(1, allAyas.Length - 1);
    }

    string GetCurrentAyaPrefixNumberAsString()
    {
        return GetCurrentAyaNumber() + "( ";
    }

    /// <summary>
    /// Redraws the header, the previous-line label and the current aya, then shifts the current aya
    /// panel, question panel and listening options down by the extra lines of text. It then hides
    /// the labels and re-animates them. GoToNextAyah calls it on each step, and
    /// HandlListeningAyaRepeats invokes it for replays that stay on, or jump back to, an earlier
    /// aya.
    /// </summary>
    void UpdateQuranContentUI()
    {
        currentYOffset = 0;

        viewSuraTitleAndSubtitle();

        //set prev aya text
        if (GetCurrentSuraNumber() == 1 && GetCurrentAyaNumber() == 1)
        {
            // The very first aya of the Quran has nothing before it, so the label is left empty.
            prevAyaLabelHelper.SetUnicodeText("");
        }
        else if (GetCurrentAyaNumber() == 1)
        {
            // Any other aya 1 begins a new sura, so a fixed line in gold is shown instead of the
            // last aya of the previous sura.
            prevAyaLabelHelper.SetUnicodeText("بسم الله الرحمن الرحيم");
            prevAyaLabelHelper.SetColor(goldColor);
        }
        else if (currentAyaIndex == 0)
        {
            // The range starts in the middle of a sura, so the previous aya is not in allAyas; a
            // different fixed gold line is shown instead.
            prevAyaLabelHelper.SetUnicodeText("أعوذ بالله من الشيطان الرجيم");
            prevAyaLabelHelper.SetColor(goldColor);
        }
        else
        {
            // Otherwise the previous aya is shown with its number, in a light colour that sets it
            // apart from the current aya.
            AppUtility.SetAyaLabelHelperText(prevAyaLabelHelper, GetPreviousAyaText(), GetPreviousAyaNumber());
            prevAyaLabelHelper.SetColor(new Color(228.0f/255.0f, 165.0f/255.0f, 1.0f));
        }

        //adjust y offset
        currentYOffset += (prevAyaLabelHelper.numLines - 1) * 45 * GameManager.Instance().currentUserInfo.FontSizeFactor;

        //set curr aya panel position:
        Vector3 currentAyaPanelTargetPosition = currAyaContentsPanel.GetComponent<RectTransform>().localPosition;
        // Only y changes, measured from the saved start position. For example, a 3-line previous
        // label at FontSizeFactor 1 gives (3 - 1) * 45 = 90, so the panel sits 90 units below its
        // start.
        currentAyaPanelTargetPosition = new Vector3(currentAyaPanelTargetPosition.x, currentAyaPanelStartPosition.y - currentYOffset);
        currAyaContentsPanel.GetComponent<RectTransform>().localPosition = currentAyaPanelTargetPosition;

        //hide curr aya label before set text
        currAyaContentLabelObj.SetActive(false);

        //set curr aya text
        AppUtility.SetAyaLabelHelperText(currAyaContentLabelHelper, GetCurrentAyaText(), GetCurrentAyaNumber());
        //update y offset based on curr aya lines
        currentYOffset += (currAyaContentLabelHelper.numLines - 1) * 46 * GameManager.Instance().currentUserInfo.FontSizeFactor;

        //set question panel position:
        Vector3 questionPanelTargetPosition = questionPanel.GetComponent<RectTransform>().localPosition;
        // The offset now includes the current aya's extra lines as well; a 2-line current aya adds
        // 46 to the 90 above, so the question panel sits 136 below its start.
        questionPanelTargetPosition = new Vector3(questionPanelTargetPosition.x, questionsPanelStartPosition.y - currentYOffset);
        questionPanel.GetComponent<RectTransform>().localPosition = questionPanelTargetPosition;

        // The listening options panel moves by the same total offset, so it stays below the
        // current aya text.
        listeningOptionsPanelObj.GetComponent<RectTransform>().localPosition = listeningOptionsPanelStartPosition - new Vector3(0, currentYOffset, 0);

        //animate aya labels:
        currAyaContentLabelObj.SetActive(false);
        // All three are hidden, their scale animations start after 0.2 s, and SetAyaLabelsActive
        // shows them again after 0.5 s. In listening mode the question panel is neither animated
        // nor shown again.
        prevAyaLabelObj.SetActive(false);
        questionPanel.SetActive(false);

        StartObjectAnimation(prevAyaLabelObj, scaleAnimationController, 0.2f);
        StartObjectAnimation(currAyaContentLabelObj, scaleAnimationController, 0.2f);

        if (selectedPostMemorizeType != PostMemorizeType.Listening)
        {
            StartObjectAnimation(questionPanel, scaleAnimationController, 0.2f);
        }

        UpdateMemorizeProgressSliderValue();

        Invoke("SetAyaLabelsActive", 0.5f);
    }

    /// <summary>
    /// The object must carry both an Animator and an AnimationStarter. The controller is swapped
    /// first so that the delayed start plays the requested animation.
    /// </summary>
    void StartObjectAnimation(GameObject obj, RuntimeAnimatorController animController, float delay)
    {
        obj.GetComponent<Animator>().runtimeAnimatorController = animController;
        obj.GetComponent<AnimationStarter>().StartAnimationAfter(delay);
    }


    void SetAyaLabelsActive()
    {
        currAyaContentLabelObj.SetActive(true);
        prevAyaLabelObj.SetActive(true);
        if (selectedPostMemorizeType != PostMemorizeType.Listening)
        {
            questionPanel.SetActive(true);
        }
    }

    #endregion

    #region initialize test modes
    /// <summary>
    /// Called once from Start, after the first aya has been laid out.
    /// </summary>
    void InitializeScene()
    {
        switch (selectedPostMemorizeType)
        {
            case PostMemorizeType.MemorizeTest:
            InitializeMemerizeTest();
            break;
            case PostMemorizeType.UnderstandTest:
            InitializeUnderstandingTest();
            break;
            case PostMemorizeType.Listening:
            InitializeListening();
            break;
        }
    }
    #endregion

    #region initialize memorize test
    void InitializeMemerizeTest()
    {
        playStopButtonObj.SetActive(false);
        remainingLabelObj.SetActive(false);
    }
    #endregion

    #region initialize understanding test
    void InitializeUnderstandingTest()
    {
        playStopButtonObj.SetActive(false);
        remainingLabelObj.SetActive(false);

        // Loads the word list for the first aya only; GoToNextAyah reloads it for each later aya.
        // allWordsOfCurrentAyaAnsweredCorrectly starts true and stays true until a wrong answer.
        currentAyaWordsMeanings = GameManager.Instance().quranDB.GetWordsMeaningsForAyaInfo(GetCurrentAyaInfo());
        currentAyaWordMeaningCorrectlyAnswered = false;
        allWordsOfCurrentAyaAnsweredCorrectly = true;
    }
    #endregion

    #region initialize listening
    /// <summary>
    /// Reads the saved delay and repeat limits and shows them on the options panel. It then puts
    /// the first aya in the first-time phase and starts the once-a-second timer loop, which runs
    /// only in listening mode.
    /// </summary>
    void InitializeListening()
    {
        playStopButtonObj.SetActive(false);
        remainingLabelObj.SetActive(false);
        questionPanel.SetActive(false);
        listeningOptionsPanelObj.SetActive(true);

        autoClose = false;

        delayBetweenPlayingAyasMs = PlayerPrefsHelper.GetDelayBetweenPlayingAyasForListening();
        maxAyaRepeatCount = PlayerPrefsHelper.GetMaxAyaRepeatCountForListening();
        maxConsecutiveAyaRepeatCount = PlayerPrefsHelper.GetMaxConsecutiveAyaRepeatCountForListening();
        UpdateDelayValueLabel();
        UpdateAyaRepeatValueLabel();
        UpdateAyaConsecutiveRepeatValueLabel();

        SetListiningPhaseToFirstTime();

        UpdateRemainingTimeLabel();
    }

    void SetListiningPhaseToFirstTime()
    {
        currentListeningPhase = ListeningPhase.FirstTime;
        currentAyaRepeatCount = 1;
        // The counter is preloaded so the replay window fits within the ayas already heard. With
        // maxConsecutiveAyaRepeatCount 3, index 0 gives 3, which is not below the maximum, so
        // nothing is replayed; index 1 gives 2, and index 4 or later gives 1.
        currentConsecutiveAyaRepeatsCount = Math.Max(1, maxConsecutiveAyaRepeatCount - currentAyaIndex);
    }

    void SetListeningPhaseToAyaRepeat()
    {
        currentListeningPhase = ListeningPhase.CurrentAyaRepeat;
        currentAyaRepeatCount = 1;
    }

    void SetListeningPhaseToConsecutiveAyaRepeat()
    {
        // The counter must be computed before the index moves, because it uses the old index. With
        // a maximum of 3 at index 4, the counter becomes max(1, -1) = 1 and the index 4 - 3 + 1 =
        // 2, so ayas 2, 3 and 4 replay. At index 1 the counter becomes 2 and the index 0, so ayas
        // 0 and 1 replay.
        currentConsecutiveAyaRepeatsCount = Math.Max(1, maxConsecutiveAyaRepeatCount - currentAyaIndex);
        currentAyaIndex = Math.Max(0, currentAyaIndex - maxConsecutiveAyaRepeatCount + 1);
        currentListeningPhase = ListeningPhase.ConsecutiveAyaRepeat;
    }

    /// <summary>
    /// Schedules itself again every second with Invoke, whatever the state of autoClose. When
    /// autoClose is set, the time is formatted as mm:ss; 125 seconds, for example, shows as
    /// "02:05". The label is visible only while autoClose is true.
    /// </summary>
    void UpdateRemainingTimeLabel()
    {
        if (autoClose)
        {
            int remainingMinutesValue = (int)(listeningRemainingTime / 60);
            int remainingSecondsValue = ((int)listeningRemainingTime) % 60;

            string remainingMinutesString = "";
            string remainingSecondsString = "";

            if (remainingMinutesValue < 10)
            {
                remainingMinutesString += "0";
            }
            if (remainingSecondsValue < 10)
            {
                remainingSecondsString += "0";
            }

            remainingMinutesString += remainingMinutesValue;
            remainingSecondsString += remainingSecondsValue;

            remainingLabelObj.GetComponent<Text>().text = remainingMinutesString + ":" + remainingSecondsString;

            // The counter is decremented after it is displayed, and the app quits as soon as it
            // reaches zero or below.
            listeningRemainingTime--;
            if (listeningRemainingTime <= 0)
            {
                Application.Quit();
            }
        }

        remainingLabelObj.SetActive(autoClose);

        Invoke("UpdateRemainingTimeLabel", 1f);
    }
    #endregion

    #region process current aya based on type
    /// <summary>
    /// In listening mode the meanings panel text is refreshed for each new aya, because
    /// WordsMeaningButtonClick does not refresh it in that mode.
    /// </summary>
    void ProcessCurrentAya()
    {
        switch (selectedPostMemorizeType)
        {
            case PostMemorizeType.MemorizeTest:
            ProcessCurrentAyaForMemorizeTest();
            break;
            case PostMemorizeType.UnderstandTest:
            ProcessCurrentAyaForUnderstandTest();
            break;
            case PostMemorizeType.Listening:
            UpdateWordsMeaningLabels();
            ProcessCurrentAyaForListening();
            break;
        }
    }
    #endregion

    #region memorize test
    void ProcessCurrentAyaForMemorizeTest()
    {
        // Unanswered: two choices are shown, and button 0 is taken as the correct one in
        // ProcessMemorizeAnswerButton.
        if (!currentAyaMemorizeQuestionAnswered)
        {//show choices (correct or wrong)
            choice1ButtonHelper.SetVisible(true);
            choice2ButtonHelper.SetVisible(true);
            choice3ButtonHelper.SetVisible(false);
            choice4ButtonHelper.SetVisible(false);

            questionLabelHelper.SetWrappedUnicodeText("هل قمت بتسميع الآية " + GetCurrentAyaNumber() + " دون أخطاء ؟", AppUtility.AyahContentsMaxLineLength, false);

            choice1ButtonHelper.SetTitleUnicodeText("نعم");
            choice2ButtonHelper.SetTitleUnicodeText("لا");

            StartObjectAnimation(choice1ButtonObj, choiceBtnCreateAnimationController, 0.2f);
            StartObjectAnimation(choice2ButtonObj, choiceBtnCreateAnimationController, 0.2f);
        }
        else
        {//show choice (next aya)

            // Before the last aya, a single button asks the user to reveal the next aya. On the
            // last aya it becomes a finish button, which GoToNextAyah turns into leaving the
            // scene.
            if (currentAyaIndex < allAyas.Length - 1)
            {

                choice1ButtonHelper.SetVisible(true);
                choice2ButtonHelper.SetVisible(false);
                choice3ButtonHelper.SetVisible(false);
                choice4ButtonHelper.SetVisible(false);

                questionLabelHelper.SetUnicodeText("قم بتسميع الآية " + GetNextAyaNumber() + " ثم أظهرها");

                choice1ButtonHelper.SetWrappedTitleUnicodeText("أظهر الآية " + GetNextAyaNumber() + " من سورة " + GetNextSuraName(), AppUtility.AyahContentsMaxLineLength - 2);

                StartObjectAnimation(choice1ButtonObj, choiceBtnCreateAnimationController, 0.2f);
            }
            else
            {
                choice1ButtonHelper.SetVisible(true);
                choice2ButtonHelper.SetVisible(false);
                choice3ButtonHelper.SetVisible(false);
                choice4ButtonHelper.SetVisible(false);

                questionLabelHelper.SetUnicodeText("");

                choice1ButtonHelper.SetTitleUnicodeText("إنهاء");
                StartObjectAnimation(choice1ButtonObj, choiceBtnCreateAnimationController, 0.2f);
            }
        }
    }
    #endregion
    #region understanding test
    /// <summary>
    /// Builds a multiple-choice question about the head of currentAyaWordsMeanings, using wrong
    /// answers drawn from word meanings on the same page. When no words remain, it moves to the
    /// next aya instead.
    /// </summary>
    void ProcessCurrentAyaForUnderstandTest()
    {
        AyaRange pageRange = QuranArrayHelper.GetPageRangeForAyaInfo(GetCurrentAyaInfo());
        allAyasWordMeanings = GameManager.Instance().quranDB.GetWordsMeaningsForAyaRange(pageRange);

        if (currentAyaWordsMeanings != null && currentAyaWordsMeanings.Count > 0)
        {
            currentUnderstandingQuestion = new WordMeaningQuestion();
            currentUnderstandingQuestion.answers = new List<string>(4);

            // Up to three wrong answers are picked, one per pass. The candidate pool is rebuilt on
            // each pass, so meanings already chosen are left out.
            for (int i = 0; i < 3; i++)
            {
                List<AyaWordMeaning> tempList = new List<AyaWordMeaning>();
                for (int j = 0; j < allAyasWordMeanings.Length; j++)
                {
                    // Words from the current aya are excluded, unless the page range starts and
                    // ends on the same aya; then every word on the page belongs to it and
                    // excluding them would leave no candidates.
                    if (pageRange.startAyaInfo.EqualsAya(pageRange.endAyaInfo) || !allAyasWordMeanings[j].ayaInfo.EqualsAya(currentAyaWordsMeanings[0].ayaInfo))
                    {
                        // Meanings already chosen and the correct meaning itself are never offered
                        // as wrong answers. If the pool is empty, that pass adds nothing, so the
                        // question may end up with fewer than four answers.
                        if (!currentUnderstandingQuestion.answerExists(allAyasWordMeanings[j].wordMeaning) && allAyasWordMeanings[j].wordMeaning != currentAyaWordsMeanings[0].wordMeaning)
                        {
                            tempList.Add(allAyasWordMeanings[j]);
                        }
                    }
                }

                if (tempList.Count > 0)
                {
                    int wrongAnswerIndex = UnityEngine.Random.Range(0, tempList.Count);
                    string wrongAnswerMeaning = tempList[wrongAnswerIndex].wordMeaning;
                    currentUnderstandingQuestion.answers.Add(wrongAnswerMeaning);
                }
            }

            currentUnderstandingQuestion.question = "ما معنى ' " + currentAyaWordsMeanings[0].word + " ' ";

            // The integer form of Random.Range excludes its upper bound, so with 3 wrong answers
            // the index is 0 to 3, and the correct answer can land in any slot, the last one
            // included. Inserting it shifts the later wrong answers along by one.
            int correctAnswerIndex = UnityEngine.Random.Range(0, currentUnderstandingQuestion.answers.Count + 1);
            currentUnderstandingQuestion.answers.Insert(correctAnswerIndex, currentAyaWordsMeanings[0].wordMeaning);
            currentUnderstandingQuestion.correctAnswerIndex = correctAnswerIndex;

            // Removing the head word here means the next call asks about the following word, and
            // ProcessCurrentAya is re-entered after every answer.
            currentAyaWordsMeanings.RemoveAt(0); // remove analyzed word from list

            questionLabelHelper.SetUnicodeText(currentUnderstandingQuestion.question);

            int answerMaxLineLength = AppUtility.AyahContentsMaxLineLength - 2;

            // One button per answer. With only one wrong answer found, for example, the list has
            // two entries and only the first two buttons are shown.
            choice1ButtonHelper.SetVisible(currentUnderstandingQuestion.answers.Count > 0);
            choice2ButtonHelper.SetVisible(currentUnderstandingQuestion.answers.Count > 1);
            choice3ButtonHelper.SetVisible(currentUnderstandingQuestion.answers.Count > 2);
            choice4ButtonHelper.SetVisible(currentUnderstandingQuestion.answers.Count > 3);

            if (currentUnderstandingQuestion.answers.Count > 0)
            {
                choice1ButtonHelper.SetWrappedTitleUnicodeText(currentUnderstandingQuestion.answers[0], answerMaxLineLength);
                StartObjectAnimation(choice1ButtonObj, choiceBtnCreateAnimationController, 0.2f);
            }

            if (currentUnderstandingQuestion.answers.Count > 1)
            {
                choice2ButtonHelper.SetWrappedTitleUnicodeText(currentUnderstandingQuestion.answers[1], answerMaxLineLength);
                StartObjectAnimation(choice2ButtonObj, choiceBtnCreateAnimationController, 0.2f);
            }

            if (currentUnderstandingQuestion.answers.Count > 2)
            {
                choice3ButtonHelper.SetWrappedTitleUnicodeText(currentUnderstandingQuestion.answers[2], answerMaxLineLength);
                StartObjectAnimation(choice3ButtonObj, choiceBtnCreateAnimationController, 0.2f);
            }

            if (currentUnderstandingQuestion.answers.Count > 3)
            {
                choice4ButtonHelper.SetWrappedTitleUnicodeText(currentUnderstandingQuestion.answers[3], answerMaxLineLength);
                StartObjectAnimation(choice4ButtonObj, choiceBtnCreateAnimationController, 0.2f);
            }
        }
        else
        {
            // Reached when the aya has no words left to ask about, or never had any; GoToNextAyah
            // records the aya's understanding result before moving on.
            GoToNextAyah();
        }
    }
    #endregion

    #region listening
    /// <summary>
    /// Audio plays only when CanPlayAya allows it; otherwise no clip loads, and no next listening
    /// step is scheduled from here.
    /// </summary>
    void ProcessCurrentAyaForListening()
    {
        //play aya
        if (CanPlayAya())
        {
            StartCoroutine(PlayCurrentAyah());
        }
    }
    #endregion

    #region get next aya
    /// <summary>
    /// For the understanding test, the result for the aya being left is stored before the index
    /// changes. In memorize and understanding modes, reaching the end of the range loads
    /// MemNavItemChoices; listening mode wraps back to index 0 and starts over.
    /// </summary>
    void GoToNextAyah()
    {
        if (selectedPostMemorizeType == PostMemorizeType.UnderstandTest)
        {
            SetCurrentAyaUnderstandingResult(currentAyaWordMeaningCorrectlyAnswered == true && allWordsOfCurrentAyaAnsweredCorrectly == true);
        }

        if (currentAyaIndex < allAyas.Length - 1)
        { //has next aya
            currentAyaIndex = Math.Min(currentAyaIndex + 1, allAyas.Length - 1);
            // The phase is reset only in the first-time phase. During a consecutive replay the
            // phase and counters carry over while this steps forward through the replay window.
            if (currentListeningPhase == ListeningPhase.FirstTime)
            {
                SetListiningPhaseToFirstTime();
            }
            currentAyaMemorizeQuestionAnswered = false;
            UpdateQuranContentUI();

            if (selectedPostMemorizeType == PostMemorizeType.UnderstandTest)
            {
                currentAyaWordsMeanings = GameManager.Instance().quranDB.GetWordsMeaningsForAyaInfo(GetCurrentAyaInfo());
                currentAyaWordMeaningCorrectlyAnswered = false;
                allWordsOfCurrentAyaAnsweredCorrectly = true;
            }
            ProcessCurrentAya();
        }
        else
        {
            if (selectedPostMemorizeType != PostMemorizeType.Listening)
            {
                levelLoaderPanelObj.SetActive(true);
                levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("MemNavItemChoices");
            }
            else
            {
                // Listening loops over the range without end, restarting from the first aya in the
                // first-time phase.
                currentAyaIndex = 0;
                SetListiningPhaseToFirstTime();
                UpdateQuranContentUI();
                ProcessCurrentAya();
            }
        }
    }
    #endregion

    #region audio play
    /// <summary>
    /// Playback needs reciting to be enabled and either a local file for this aya or permission to
    /// play missing ayas online.
    /// </summary>
    bool CanPlayAya()
    {
        string path = RecitersUtility.GetLocalPathForAyah(GetCurrentSuraNumber(), GetCurrentAyaNumber());
        return GameManager.Instance().currentUserInfo.IsRecitingEnabled() && (File.Exists(path) || (GameManager.Instance().currentUserInfo.ShouldPlayMissingAyahOnline()));
    }

    IEnumerator PlayCurrentAyah()
    {
        SetPlayStopIcon(true);
        playStopButtonObj.GetComponent<Button>().interactable = false;

        Debug.Log(RecitersUtility.GetURLForAyah(GetCurrentSuraNumber(), GetCurrentAyaNumber()));
        string path = RecitersUtility.GetLocalPathForAyah(GetCurrentSuraNumber(), GetCurrentAyaNumber());
        string finalPath = File.Exists(path) ? "file://" + path : RecitersUtility.GetURLForAyah(GetCurrentSuraNumber(), GetCurrentAyaNumber());

        using (var www = new WWW(finalPath))
        {
            var myAudioClip = www.GetAudioClip();
            // Yield on the request until the clip data is loaded or has failed. A failed clip plays
            // nothing, and listening goes on to its next step.
            while (myAudioClip.loadState != AudioDataLoadState.Loaded && myAudioClip.loadState != AudioDataLoadState.Failed)
            {
                // Yields on the request while the clip is neither loaded nor failed.
                yield return www;
            }

            // Re-enables the button and plays the clip. It then schedules the icon reset and the
            // next listening step for the clip's end plus the delay; Invoke counts scaled time, so
            // multiplying by Time.timeScale lines that up with the clip playing in real time.
            AudioClip audioClip = www.GetAudioClip(false);
            playStopButtonObj.GetComponent<Button>().interactable = true;
            playAyaSoundClip(audioClip, 1);

            Invoke("SetPlayIcon", audioClip.length * Time.timeScale + delayBetweenPlayingAyasMs * 1.0f / 1000);

            HandlListeningAyaRepeats(audioClip.length);
        }
    }

    /// <summary>
    /// Chooses the next listening step after a clip: repeat the same aya, replay a window of
    /// earlier ayas, or move to the next aya. For example, with a repeat count of 2 and a
    /// consecutive count of 1, the first play enters the repeat phase and plays again. After that
    /// second play the count reaches 2, and the preset counter of 1 is not below 1, so listening
    /// moves on; each aya is heard twice.
    /// </summary>
    void HandlListeningAyaRepeats(float clipLength)
    {
        string nextFunctionToInvoke = "";
        if (currentListeningPhase == ListeningPhase.FirstTime)
        {
            if (currentAyaRepeatCount < maxAyaRepeatCount)
            {
                SetListeningPhaseToAyaRepeat();
                nextFunctionToInvoke = "ProcessCurrentAya";
            }
            else if (currentConsecutiveAyaRepeatsCount < maxConsecutiveAyaRepeatCount)
            {
                SetListeningPhaseToConsecutiveAyaRepeat();
                nextFunctionToInvoke = "ProcessCurrentAya";
            }
            else
            {
                SetListiningPhaseToFirstTime();
                nextFunctionToInvoke = "GoToNextAyah";
            }
        }
        else if (currentListeningPhase == ListeningPhase.CurrentAyaRepeat)
        {
            // This play is counted before the comparison, so a repeat count of 3 gives three plays
            // in total: the first play and two repeats.
            currentAyaRepeatCount++;
            if (currentAyaRepeatCount < maxAyaRepeatCount)
            {
                nextFunctionToInvoke = "ProcessCurrentAya";
            }
            else if (currentConsecutiveAyaRepeatsCount < maxConsecutiveAyaRepeatCount)
            {
                SetListeningPhaseToConsecutiveAyaRepeat();
                nextFunctionToInvoke = "ProcessCurrentAya";
            }
            else
            {
                SetListiningPhaseToFirstTime();
                nextFunctionToInvoke = "GoToNextAyah";
            }
        }
        else if (currentListeningPhase == ListeningPhase.ConsecutiveAyaRepeat)
        {
            // Each step through the replay window raises the counter by one and moves forward one
            // aya. Once the counter reaches the maximum, the phase returns to first time and the
            // following aya is new.
            if (currentConsecutiveAyaRepeatsCount < maxConsecutiveAyaRepeatCount)
            {
                currentConsecutiveAyaRepeatsCount++;
                nextFunctionToInvoke = "GoToNextAyah";
            }
            else
            {
                SetListiningPhaseToFirstTime();
                nextFunctionToInvoke = "GoToNextAyah";
            }
        }

        // GoToNextAyah redraws the screen itself, so a separate redraw is scheduled only when the
        // next step stays on this aya or jumps back. Both calls share the same delay; a 4.2 s clip
        // with a 1500 ms delay, for example, gives 5.7 s.
        if (nextFunctionToInvoke != "GoToNextAyah")
        {
            Invoke("UpdateQuranContentUI", clipLength * Time.timeScale + delayBetweenPlayingAyasMs * 1.0f / 1000);
        }
        Invoke(nextFunctionToInvoke, clipLength * Time.timeScale + delayBetweenPlayingAyasMs * 1.0f / 1000);
    }
    #endregion

    #region setup buttons

    /// <summary>
    /// Every mode other than memorize uses the understanding handler.
    /// </summary>
    void ProcessAnswerButton(int buttonIndex)
    {
        if (selectedPostMemorizeType == PostMemorizeType.MemorizeTest)
        {
            ProcessMemorizeAnswerButton(buttonIndex);
        }
        else
        {
            ProcessUnderstandingAnswerButton(buttonIndex);
        }
    }

    /// <summary>
    /// Button 0 always plays the correct feedback, including when it is the reveal-next or finish
    /// button. For an unanswered aya the choice is recorded and the next-aya button appears after
    /// 0.2 s for yes or 0.5 s for no; otherwise the test moves to the next aya after 0.2 s.
    /// </summary>
    void ProcessMemorizeAnswerButton(int buttonIndex)
    {
        switch (buttonIndex)
        {
            case 0: //ok
            Invoke("PlayCorrectSound", 0.1f);
            StartObjectAnimation(choice1ButtonObj, correctAnswerAnimationController, 0.05f);
            break;
            case 1:
            Invoke("PlayWrongSound", 0.1f);
            StartObjectAnimation(choice2ButtonObj, wrongAnswerAnimationController, 0.05f);
            break;
        }

        if (!currentAyaMemorizeQuestionAnswered)
        {
            bool isCorrect = buttonIndex == 0;
            SetCurrentAyaMemorizeResult(isCorrect);
            currentAyaMemorizeQuestionAnswered = true;
            Invoke("ProcessCurrentAya", isCorrect ? 0.2f : 0.5f);
        }
        else
        {
            Invoke("GoToNextAyah", 0.2f);
        }
    }

    /// <summary>
    /// Index 0 maps to the first button, 1 and 2 to the second and third, and any other index to
    /// the fourth.
    /// </summary>
    void ProcessUnderstandingAnswerButton(int buttonIndex)
    {
        GameObject btnObj;
        switch (buttonIndex)
        {
            case 0:
            btnObj = choice1ButtonObj;
            break;
            case 1:
            btnObj = choice2ButtonObj;
            break;
            case 2:
            btnObj = choice3ButtonObj;
            break;
            default:
            btnObj = choice4ButtonObj;
            break;
        }

        // Both outcomes move on to the next word. A correct answer does so after 0.2 s; a wrong
        // answer does so through showWrongAnswerToast after 0.5 s, and also marks the whole aya as
        // not fully answered.
        if (buttonIndex == currentUnderstandingQuestion.correctAnswerIndex)
        {
            Invoke("PlayCorrectSound", 0.1f);
            currentAyaWordMeaningCorrectlyAnswered = true;
            Invoke("ProcessCurrentAya", 0.2f);
            StartObjectAnimation(btnObj, correctAnswerAnimationController, 0.05f);
        }
        else
        {
            Invoke("PlayWrongSound", 0.1f);
            currentAyaWordMeaningCorrectlyAnswered = false;
            allWordsOfCurrentAyaAnsweredCorrectly = false;
            Invoke("showWrongAnswerToast", 0.5f);
            StartObjectAnimation(btnObj, wrongAnswerAnimationController, 0.05f);
        }
    }

    void showWrongAnswerToast()
    {
        toastWindowObj.SetActive(true);
        // The correct answer is read from currentUnderstandingQuestion before ProcessCurrentAya
        // replaces that question with the next one, so this order must stay.
        toastWindowObj.GetComponent<ToastManager>().ShowMessage("إجابة خاطئة ... الإجابة الصحيحة هي ' " + currentUnderstandingQuestion.answers[currentUnderstandingQuestion.correctAnswerIndex] + " '");
        ProcessCurrentAya();
    }
    #endregion


    #region buttons click
    /// <summary>
    /// Sets the scene the side menu's back action returns to, then toggles the side menu, passing
    /// it the level loader.
    /// </summary>
    public void BackButtonClick()
    {
        sideMenuPanelPrefab.GetComponent<SideMenuManager>().backButtonSceneName = "MemNavItemChoices";
        sideMenuPanelPrefab.GetComponent<SideMenuManager>().ShowHideSideMenu(levelLoaderPanelObj);
    }

    public void Choice1ButtonClick()
    {
        ProcessAnswerButton(0);
    }

    public void Choice2ButtonClick()
    {
        ProcessAnswerButton(1);
    }

    public void Choice3ButtonClick()
    {
        ProcessAnswerButton(2);
    }

    public void Choice4ButtonClick()
    {
        ProcessAnswerButton(3);
    }

    /// <summary>
    /// When audio is playing, this stops it and shows the play icon. Otherwise it starts
    /// PlayCurrentAyah, which also runs HandlListeningAyaRepeats and so schedules further listening
    /// steps.
    /// </summary>
    public void PlayStopButtonClick()
    {
        if (audioSource.isPlaying)
        {
            audioSource.Stop();
            SetPlayStopIcon(false);
        }
        else
        {
            StartCoroutine(PlayCurrentAyah());
        }
    }

    void playAyaSoundClip(AudioClip sound, float vol)
    {
        audioSource.clip = sound;
        audioSource.volume = vol;
        audioSource.Play();
        SetPlayStopIcon(true);
    }

    void SetPlayIcon()
    {
        SetPlayStopIcon(false);
    }

    void SetPlayStopIcon(bool isPlaying)
    {
        if (isPlaying)
        {
            playStopButtonObj.GetComponent<Image>().overrideSprite = stopSoundSprite;
        }
        else
        {
            playStopButtonObj.GetComponent<Image>().overrideSprite = playSoundSprite;
        }
    }

    void PlayCorrectSound()
    {
        AudioSource.PlayClipAtPoint(correctSound, transform.position);
    }

    void PlayWrongSound()
    {
        AudioSource.PlayClipAtPoint(wrongSound, transform.position);
    }

    /// <summary>
    /// Positive delays change in whole seconds and delays of zero or below in tenths. For example,
    /// 0 goes up to 1000 and -100 up to 0; increases stop once the value reaches 60000.
    /// </summary>
    public void DelayUpButtonTapped()
    {
        if (delayBetweenPlayingAyasMs < 60 * 1000)
        {
            delayBetweenPlayingAyasMs += (delayBetweenPlayingAyasMs >= 0 ? 1000 : 100);
            PlayerPrefsHelper.SetDelayBetweenPlayingAyasForListening(delayBetweenPlayingAyasMs);
            UpdateDelayValueLabel();
        }
    }

    public void DelayDownButtonTapped()
    {
        if (delayBetweenPlayingAyasMs > -2000)
        {
            // From 0 the value goes down to -100, and from 1000 down to 0. Decreases stop once the
            // value reaches -2000.
            delayBetweenPlayingAyasMs -= (delayBetweenPlayingAyasMs <= 0 ? 100 : 1000);
            PlayerPrefsHelper.SetDelayBetweenPlayingAyasForListening(delayBetweenPlayingAyasMs);
            UpdateDelayValueLabel();
        }
    }

    void UpdateDelayValueLabel()
    {
        // Whole seconds show with no decimals, anything else with one; 2000 shows "2" and -300
        // shows "-0.3", since -300 % 1000 is not zero.
        delayValueLabelObj.GetComponent<Text>().text = delayBetweenPlayingAyasMs % 1000 == 0 ? (delayBetweenPlayingAyasMs / 1000) + "" : ((delayBetweenPlayingAyasMs * 1f) / 1000).ToString("0.0");
    }

    void UpdateAyaRepeatValueLabel()
    {
        ayaRepeatValueLabelObj.GetComponent<Text>().text = maxAyaRepeatCount + "";
    }

    void UpdateAyaConsecutiveRepeatValueLabel()
    {
        ayaConsecutiveRepeatValueLabelObj.GetComponent<Text>().text = maxConsecutiveAyaRepeatCount + "";
    }

    /// <summary>
    /// The per-aya repeat count stays between 1 and 10 and is saved with each change.
    /// </summary>
    public void AyaRpeatCountUpButtonTapped()
    {
        if (maxAyaRepeatCount < 10)
        {
            maxAyaRepeatCount++;
            PlayerPrefsHelper.SetMaxAyaRepeatCountForListening(maxAyaRepeatCount);
            UpdateAyaRepeatValueLabel();
        }
    }

    public void AyaRpeatCountDownButtonTapped()
    {
        if (maxAyaRepeatCount > 1)
        {
            maxAyaRepeatCount--;
            PlayerPrefsHelper.SetMaxAyaRepeatCountForListening(maxAyaRepeatCount);
            UpdateAyaRepeatValueLabel();
        }
    }

    /// <summary>
    /// The limit is the number of ayas in the range. Resetting the phase recomputes the consecutive
    /// counter from the new maximum and the current index.
    /// </summary>
    public void AyaConsecutiveRpeatCountUpButtonTapped()
    {
        if (maxConsecutiveAyaRepeatCount < allAyas.Length)
        {
            maxConsecutiveAyaRepeatCount++;
            PlayerPrefsHelper.SetMaxConsecutiveAyaRepeatCountForListening(maxConsecutiveAyaRepeatCount);
            SetListiningPhaseToFirstTime();
            UpdateAyaConsecutiveRepeatValueLabel();
        }
    }

    public void AyaConsecutiveRpeatCountDownButtonTapped()
    {
        if (maxConsecutiveAyaRepeatCount > 1)
        {
            maxConsecutiveAyaRepeatCount--;
            PlayerPrefsHelper.SetMaxConsecutiveAyaRepeatCountForListening(maxConsecutiveAyaRepeatCount);
            SetListiningPhaseToFirstTime();
            UpdateAyaConsecutiveRepeatValueLabel();
        }
    }

    void UpdateWordsMeaningLabels()
    {
        wordMeaningTitleLabel.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(AppUtility.GetCurrentTafseerTitle());
        wordMeaningContentLabel.GetComponent<CYVEVEXLabelHelper>().SetWrappedUnicodeText(AppUtility.GetTafseerFinalStringForSuraAya(GetCurrentSuraNumber(), GetCurrentAyaNumber()), AppUtility.WordsMeaningMaxLineLength, false);
    }

    /// <summary>
    /// In listening mode ProcessCurrentAya already refreshes the meanings for each aya; other modes
    /// refresh when the panel is opened.
    /// </summary>
    public void WordsMeaningButtonClick()
    {
        wordsMeaningPanelObj.SetActive(true);

        if (selectedPostMemorizeType != PostMemorizeType.Listening)
        {
            UpdateWordsMeaningLabels();
        }
    }

    public void NextTafseerButtonTapped()
    {
        int tafseerIndex = GameManager.Instance().currentUserInfo.TafseerIndex;
        // Wraps forward; with 3 commentary entries, index 2 goes to 0.
        tafseerIndex = (tafseerIndex + 1) % QuranDBConnect.allTafseerInfo.Length;
        GameManager.Instance().currentUserInfo.TafseerIndex = tafseerIndex;
        UpdateWordsMeaningLabels();
    }

    public void PreviousTafseerButtonTapped()
    {
        int tafseerIndex = GameManager.Instance().currentUserInfo.TafseerIndex;
        tafseerIndex--;
        // Wraps backward; index 0 goes to the last entry.
        if (tafseerIndex < 0)
        {
            tafseerIndex = QuranDBConnect.allTafseerInfo.Length - 1;
        }
        GameManager.Instance().currentUserInfo.TafseerIndex = tafseerIndex;
        UpdateWordsMeaningLabels();
    }

    public void WordsMeaningCloseButtonClick()
    {
        wordsMeaningPanelObj.SetActive(false);
    }

    /// <summary>
    /// Loads the local image of the page holding the current aya, builds a sprite covering the
    /// whole texture with its pivot at the bottom-left corner, then shows the preview panel.
    /// </summary>
    IEnumerator FetchCurrentQuranPageTexture()
    {
        var currentPage = QuranArrayHelper.GetPageNumberFromSuraAya(GetCurrentSuraNumber(), GetCurrentAyaNumber());

        string finalPath = QuranImagesUtility.GetLocalPathForQuranPageImage(currentPage);

        using WWW localFile = new WWW(finalPath);
        yield return localFile;
        Debug.Log(File.Exists(finalPath) ? "exist" : "not exist");
        var texture = localFile.texture;
        var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

        quranPagePreviewImageObj.GetComponent<Image>().sprite = sprite;
        quranPagePreviewPanelObj.SetActive(true);
    }

    public void QuranPagePreviewButtonClick()
    {
        Debug.Log("page preview tapped");
        StartCoroutine(FetchCurrentQuranPageTexture());
    }

    public void QuranPagePreviewCloseButtonClick()
    {
        quranPagePreviewPanelObj.SetActive(false);
    }
    #endregion
}
