/*
 * Runs one memorization session over a range of ayahs. The user rebuilds each ayah word by word by
 * picking the right word from two buttons. Start loads the ayahs and pushes the first-time phase
 * onto a stack of phases. Each finished ayah goes through GoToNextAyah, which either keeps going
 * forward or pushes revision phases sized by word counts (quarter page, half page, page, quarter
 * hizb) or by ayah counts (buffer, last ayah). The phase on top of the stack decides which ayah
 * comes next and whether its text is shown or hidden. Answers raise or lower a clamped speed
 * value, and MemorizeSpeedManager turns that speed into the revisions that are switched on and the
 * buffer size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

using ArabicSupport;

/// <summary>
/// MonoBehaviour driving the memorize scene; every public GameObject and controller field must be
/// assigned in the scene, because Start and the UI methods call GetComponent on them without
/// checks.
/// </summary>
public class MemorizeManager : MonoBehaviour {

	public AudioClip correctSound, wrongSound;
	public GameObject suraTitleLabelObj;	
	public GameObject reciterNameLabelObj;
	public GameObject ayaDigitsPanelObj;

	public GameObject memorizeProgressSliderObj;
	public GameObject revisionIndicatorLabelObj;
	public GameObject currAyaContentsPanel;
	public GameObject prevAyaLabelObj;
	public GameObject ayaContentLabelObj;
	public GameObject choicesPanel;
	public GameObject currentSpeedPanel;
	public GameObject choice1ButtonObj;
	public GameObject choice2ButtonObj;
	public GameObject playStopButtonObj;
	public GameObject playStopImageObj;
	public Sprite playSoundSprite;
	public Sprite stopSoundSprite;
	
	public GameObject levelLoaderPanelObj;

	public GameObject quranPagePreviewPanelObj;
	public GameObject quranPagePreviewImageObj;

	public GameObject wordsMeaningPanelObj;
	public GameObject wordMeaningContentLabel;	
	public GameObject wordMeaningTitleLabel;
	public GameObject currentSpeedLabel;
	
	public GameObject sideMenuPanelPrefab;

	public RuntimeAnimatorController scaleAnimationController;
	public RuntimeAnimatorController rotateScaleAnimationController;
	public RuntimeAnimatorController correctAnswerAnimationController;
	public RuntimeAnimatorController wrongAnswerAnimationController;
	public RuntimeAnimatorController choiceBtnCreateAnimationController;


	/// <summary>
	/// Label and button helpers cached once in Start; UpdateSuraAndAyaUI and
	/// UpdateChoicesAndAnswerUI rely on them being set before PrepareCurrentAndPrevAyah first runs.
	/// </summary>
	private CYVEVEXLabelHelper suraTitleLabelHelper;
	private CYVEVEXLabelHelper prevAyaLabelHelper;
	private CYVEVEXLabelHelper ayaContentLabelHelper;
	private CYVEVEXButtonHelper choice1ButtonHelper;
	private CYVEVEXButtonHelper choice2ButtonHelper;	
	private CYVEVEXLabelHelper answeredWordsLabelHelper;

	/// <summary>
	/// Layout positions read in Start, used as the base that the per-ayah vertical offset is
	/// subtracted from, so panels never drift over repeated updates.
	/// </summary>
	private Vector3 currentAyaPanelStartPosition;
	private Vector3 choicesPanelStartPosition;
	private Vector3 currentSpeedPanelStartPosition;
	
	/// <summary>
	/// Ayahs of the selected range in order; every index field below points into this array, and
	/// revisionAyahIndex may briefly equal its length to mean the session has ended.
	/// </summary>
	private QuranAya[] allAyasToMemorize;
	/// <summary>
	/// Word-count thresholds: a revision of that size is due once more than this many new words
	/// have been counted since the last revision of the same size.
	/// </summary>
	private const int WORDS_PER_QUARTER_HIZB = 320;
	private const int WORDS_PER_PAGE = 128;
	private const int WORDS_PER_HALF_PAGE = 64;
	private const int WORDS_PER_QURATER_PAGE = 32;
	private Texture2D quranPagePreviewTextureToDraw;
	/// <summary>
	/// Seconds to wait before OnlinePlayFailCheck gives up on loading a recitation clip and shows
	/// the choices anyway.
	/// </summary>
	private float onlinePlayTimeOut;
	private bool OnlinePlaySuccess;

	/// <summary>
	/// Holds the correct word and one distractor in random order; index 0 feeds choice button 1 and
	/// index 1 feeds choice button 2.
	/// </summary>
	private List<string> currentAyahChoices; //includes the choices to be displayed to the user selecting from it.
	private int revisionAyahIndex;
	private int previousAyahIndex; //previous aya which should be displayed in the sura/aya space just before the current memorizing aya.
	private int maxReachedAyahIndex; //last aya which has been read by the user and remembered.
	private int currQuarterStartAyahIndex; //the aya which starts the current quarter which is believed to be remembered by the end of the memorization session.
	private int currPageStartAyahIndex;
	private int currQuarterHizbStartAyahIndex;
	private int currHalfPageAyahStartIndex;
	private int currentAyahWordIndex; //index of the current word which is to be selected by the user to complete the ayah.
	private string[] currentAyahWords; //words of the ayah to be memorized currently.
	private float currentYOffset;
	private Color goldColor;

	private string currentAyahText; //complete text of the ayah to be memorized currently.
	private string prevAyahText;
	private string answeredWordsText; //words of the current ayah answered so far.
	private string currentSuraTitle;

	/// <summary>
	/// Bit flags: ShowAyahText reveals the whole current ayah, ShowPreviousAyahText marks a
	/// revision step, ShowChoicesAndAnswer shows the choice buttons; AddMemorizeState and
	/// RemoveMemorizeState set and clear single bits.
	/// </summary>
	private MemorizeShowState memShowState;
	/// <summary>
	/// Stack of MemorizePhase values with MemorizePhaseFirstTime at the bottom; revisions are
	/// pushed on top, and the top entry is the phase currently running, so the phase pushed last
	/// runs first.
	/// </summary>
	private Stack nextMemorizePhases;
	/// <summary>
	/// Phase that was on top when the current ayah was prepared; ShouldReviseBuffer checks it so a
	/// buffer revision can follow a finished last-ayah repetition.
	/// </summary>
	private MemorizePhase lastAyahMemorizePhase;

	/// <summary>
	/// maxReachedWordsCountInPage adds up the words of newly reached ayahs; each last*WordCount
	/// records that total when its revision started, and the difference decides when the next
	/// revision of that size is due.
	/// </summary>
	int maxReachedWordsCountInPage, lastQPageWordCount, lastHPageWordCount, lastFullPageWordCount, lastQHizbWordCount;

	//the range of ayahs to be revised currently.
	int revisionAyahStartIndex;
	int revisionAyahEndIndex;
	/* save last depth of revision reached... and if current is larger then don't repeat
          	   this is useful after wrong answers which might get always in a loop */
	int maxAyahIndexRevised;
	/* to know when to stop reviewing... we must first complete the final short cycle - 
	 * from WORDS_PER_QUARTER away until the pageEnd immediately (without doing buffer 
	 * or quarter) - before stopping */
	bool finalAyahFinished;

	//variables for the buffer revision feature.
	float bufferAyahsCount; //the size of the buffer from which we revise the last ayahs.
	/// <summary>
	/// Set from the speed in SetCurrentMemorizeSpeed; bufferAyahsCount is reset to it on every
	/// speed change.
	/// </summary>
	int initialBufferAyahsCount; //the initial size of the buffer from which we revise the last ayahs.
	AudioSource audioSource;

	//memorizing speed.
	float currentMemorizeSpeed;
	/// <summary>
	/// Speed last chosen with the speed buttons; after correct answers the speed climbs back up to
	/// this value and no higher.
	/// </summary>
	float lastMemorizeSpeed;

// Use this for initialization
void Start () {
		// Everything below reads GameManager state, so a GameManager instance with the selected
		// ayah range and current user must already exist when the scene starts.
		GameManager.Instance().PreventAllOrientations ();

		allAyasToMemorize = GameManager.Instance().quranDB.GetAllAyahsForAyaRange(GameManager.Instance().selectedAyaRange);
		
		revisionAyahIndex = 0;		
		maxReachedAyahIndex = 0;
		maxReachedWordsCountInPage = 0;
		lastQPageWordCount = 0;
		lastHPageWordCount = 0;
		lastFullPageWordCount = 0;
		lastQHizbWordCount = 0;
		currQuarterStartAyahIndex = 0;
		currHalfPageAyahStartIndex = 0;
		currPageStartAyahIndex = 0;
		currQuarterHizbStartAyahIndex = 0;

		// Sets the buffer size and the speed label before any ayah is prepared, since the
		// first-time checks read the speed.
		SetCurrentMemorizeSpeed(GameManager.Instance().currentUserInfo.GetMemorizeSpeed());
		lastMemorizeSpeed = currentMemorizeSpeed;
		nextMemorizePhases = new Stack();
		// The stack must have a phase before PrepareCurrentAyah runs, because it peeks the top
		// without checking for an empty stack.
		nextMemorizePhases.Push(MemorizePhase.MemorizePhaseFirstTime);
		// -1 so that any ayah index, including 0, counts as not yet repeated by a last-ayah
		// revision.
		maxAyahIndexRevised = -1;

		goldColor = new Color(218.0f/255.0f, 157.0f/255.0f, 0.0f/255.0f);
		finalAyahFinished = false;
		// Five seconds before a clip still loading is treated as failed.
		onlinePlayTimeOut = 5.0f;
		
		memShowState = MemorizeShowState.ShowAyahText;
		audioSource = GetComponent<AudioSource> ();
		suraTitleLabelHelper = suraTitleLabelObj.GetComponent<CYVEVEXLabelHelper> ();
		prevAyaLabelHelper = prevAyaLabelObj.GetComponent<CYVEVEXLabelHelper> ();
		ayaContentLabelHelper = ayaContentLabelObj.GetComponent<CYVEVEXLabelHelper> ();
		choice1ButtonHelper = choice1ButtonObj.GetComponent<CYVEVEXButtonHelper> ();
		choice2ButtonHelper = choice2ButtonObj.GetComponent<CYVEVEXButtonHelper> ();
		
		if (GameManager.Instance ().currentUserInfo.IsRecitingEnabled ())
		{
			reciterNameLabelObj.GetComponent<CYVEVEXLabelHelper> ().SetUnicodeText (")" + RecitersUtility.GetCurrentReciter ().nameAr + "(");
		}
		else
		{
			reciterNameLabelObj.GetComponent<CYVEVEXLabelHelper> ().SetUnicodeText ("");
		}

		// Start positions are captured before the first layout pass moves the panels.
		choicesPanelStartPosition = choicesPanel.GetComponent<RectTransform>().localPosition;
		currentSpeedPanelStartPosition = currentSpeedPanel.GetComponent<RectTransform>().localPosition;
		currentAyaPanelStartPosition = currAyaContentsPanel.GetComponent<RectTransform>().localPosition;
		ayaContentLabelHelper.SetColor(new Color(GameManager.Instance().currentUserInfo.CurrentAyaColorR, GameManager.Instance().currentUserInfo.CurrentAyaColorG, GameManager.Instance().currentUserInfo.CurrentAyaColorB));

		
		// Order matters: PrepareCurrentAndPrevAyah splits the ayah into currentAyahWords, which
		// PrepareCurrentAyahChoices then reads at currentAyahWordIndex.
		PrepareCurrentAndPrevAyah();
		PrepareCurrentAyahChoices();
	}

	/// <summary>
	/// Clamps speed to the range 1 to 30; e.g. 31 becomes 30 and 0.5 becomes 1. The buffer size
	/// comes from the truncated integer speed, so 7.9 is looked up as 7.
	/// </summary>
	void SetCurrentMemorizeSpeed(float speed)
	{
		currentMemorizeSpeed = speed;

		if (currentMemorizeSpeed > 30)
		{
			currentMemorizeSpeed = 30;
		}
		if (currentMemorizeSpeed < 1)
		{
			currentMemorizeSpeed = 1;
		}

		initialBufferAyahsCount = MemorizeSpeedManager.GetInitialBufferCountAccordingToMemorizeSpeed((int) currentMemorizeSpeed);
		bufferAyahsCount = initialBufferAyahsCount;

		UpdateCurrentMemorizeSpeedLabel();
	}

	void UpdateCurrentMemorizeSpeedLabel()
	{
		currentSpeedLabel.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(Convert.ToString((int)currentMemorizeSpeed));
	}

	/// <summary>
	/// Setting lastMemorizeSpeed here makes the manually chosen speed the new ceiling for the slow
	/// increase in HandleAnswer; the same holds for SpeedDownButtonClick.
	/// </summary>
	public void SpeedUpButtonClick()
	{
		SetCurrentMemorizeSpeed(currentMemorizeSpeed + 1);

		lastMemorizeSpeed = currentMemorizeSpeed;

		Invoke("PlayCorrectSound", 0.1f);
	}

	public void SpeedDownButtonClick()
	{
		SetCurrentMemorizeSpeed(currentMemorizeSpeed - 1);
		
		lastMemorizeSpeed = currentMemorizeSpeed;
		
		Invoke("PlayCorrectSound", 0.1f);
	}

	/// <summary>
	/// Reads revisionAyahIndex directly, so callers must not call it while that index equals the
	/// array length.
	/// </summary>
	int GetCurrentSuraNumber()
	{
		return allAyasToMemorize[revisionAyahIndex].ayaInfo.suraNumber;
	}

	int GetCurrentAyaNumber()
	{
		return allAyasToMemorize[revisionAyahIndex].ayaInfo.ayaNumber;
	}

	string GetCurrentAyaText()
	{
		return allAyasToMemorize[revisionAyahIndex].ayaText;
	}

	AyaInfo GetPreviousAyaInfo()
	{
		return AppUtility.GetPreviousAyaInfoFromCurrent(GetCurrentAyaInfo());
	}

	int GetPreviousAyaNumber()
	{
		return GetPreviousAyaInfo().ayaNumber;
	}

	/// <summary>
	/// Builds a fresh AyaInfo from the current sura and ayah numbers; GetPreviousAyaInfo derives
	/// the previous ayah from it through AppUtility.
	/// </summary>
	AyaInfo GetCurrentAyaInfo()
	{
		AyaInfo ayaInfo = new AyaInfo();
		ayaInfo.suraNumber = GetCurrentSuraNumber();
		ayaInfo.ayaNumber = GetCurrentAyaNumber();
		return ayaInfo;
	}

	string GetCurrentSuraName()
	{
		// Sura numbers start at 1 while the name table starts at 0, hence the minus one.
		return QuranArrayHelper.SURA_NAMES_AR [GetCurrentSuraNumber () - 1];
	}

	void prepareSuraTitle()
	{
		currentSuraTitle =  "سورة " + GetCurrentSuraName();
	}

	// Update is called once per frame
	void Update () {
		//stop loading and go back to home screen if pressing android back button
		if (Input.GetKeyDown (KeyCode.Escape)) { 
			// With more than one scene on the stack, the top entry is loaded through the loader
			// panel and flagged as a back-button pop; with one or none the application quits.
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

	void PlayCorrectSound()
	{
		AudioSource.PlayClipAtPoint(correctSound,this.transform.position);
	}

	void PlayWrongSound()
	{
		AudioSource.PlayClipAtPoint(wrongSound,this.transform.position);
	}

	/// <summary>
	/// Prepares the current ayah first because UpdateAllUI reads the sura title and previous text
	/// that both prepare steps set.
	/// </summary>
	void PrepareCurrentAndPrevAyah()
	{
		PrepareCurrentAyah();
		PreparePreviousAyah();
		
		UpdateAllUI();
	}

	/// <summary>
	/// Resets all per-ayah state for revisionAyahIndex and schedules when the choices appear, based
	/// on the phase on top of the stack and whether audio can be played.
	/// </summary>
	void PrepareCurrentAyah()
	{
		char[] delimiterChars = {' '};
	
		currentAyahText = allAyasToMemorize[revisionAyahIndex].ayaText;
		// Length of the normalized text sets the reading time below; e.g. 50 characters gives 2 +
		// 0.12 × 50 = 8 seconds before the choices show.
		int ayaLength = AppUtility.normalizeText(currentAyahText).Length;
		
		// Recorded before any answer for this ayah so the next GoToNextAyah can tell which phase
		// this ayah was shown in.
		lastAyahMemorizePhase = (MemorizePhase) nextMemorizePhases.Peek();
		
		// Playback is offered only outside the four page-sized revisions; buffer and last-ayah
		// revisions count as non-revision here because IsRevisionStatesActive leaves them out.
		playStopButtonObj.GetComponent<Button>().interactable = (!IsRevisionStatesActive() && CanPlayAya());
		RemoveMemorizeState(MemorizeShowState.ShowChoicesAndAnswer);

		// When playing, the choices appear after the clip ends (scheduled in PlayCurrentAyah) or
		// after the online timeout, not after a reading delay.
		if (!IsRevisionStatesActive() && CanPlayAya())
		{
			AddMemorizeState(MemorizeShowState.ShowAyahText);
			StartCoroutine (PlayCurrentAyah());
		}
		else if (!IsRevisionStatesActive())
		{
			AddMemorizeState(MemorizeShowState.ShowAyahText);
			// Without audio, the text stays visible for a delay that grows with ayah length.
			Invoke("ShowCurrentAyahChoices", 2 + 0.12f * ayaLength);
		}
		else if ((memShowState & MemorizeShowState.ShowAyahText) == MemorizeShowState.ShowAyahText)
		{
			// During a revision with the text flag still set (the very first ayah, where there is
			// no previous one), the same reading delay applies.
			Invoke("ShowCurrentAyahChoices", 2 + 0.12f * ayaLength);
		}
		else
		{
			// During a revision with the text hidden the user answers from memory, so the choices
			// come after a short 0.8 seconds.
			Invoke("ShowCurrentAyahChoices", 0.8f);
		}

		revisionIndicatorLabelObj.GetComponent<GUIBlinker>().SetAlwaysHidden(!IsRevisionStatesActive());
		// Empty entries are dropped so several spaces in a row don't produce blank words to guess.
		currentAyahWords = currentAyahText.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
		currentAyahWordIndex = 0;
		// Starts with one space, and GoToNextAyahWord adds each correct word with a trailing
		// space.
		answeredWordsText = " ";
		UpdateChoicesAndAnswerUI();
		prepareSuraTitle();
	}

	void PreparePreviousAyah()
	{
		// For the first ayah the previous index is clamped to 0, so the previous text equals the
		// current one; UpdateSuraAndAyaUI shows a fixed line instead in that case.
		previousAyahIndex = Math.Max(revisionAyahIndex - 1, 0);
		prevAyahText = allAyasToMemorize [previousAyahIndex].ayaText;
	}

	/// <summary>
	/// Builds the two-button choice list: the expected word plus a random word from the following
	/// ayah, or from the same ayah when it is the last one.
	/// </summary>
	void PrepareCurrentAyahChoices()
	{
		char[] delimiterChars = { ' ' };
		currentAyahChoices = new List<string>();
		currentAyahChoices.Add (currentAyahWords [currentAyahWordIndex]);
		
		System.Random rand = new System.Random ();
		// Clamped to the last index, so on the final ayah the distractor comes from the ayah
		// itself.
		int nextFollowingAyaIndex = Math.Min (revisionAyahIndex + 1, allAyasToMemorize.Length - 1);

		// The loop bound equals its start, so it runs once and adds one distractor.
		for (int tmpAyaIndex = nextFollowingAyaIndex; tmpAyaIndex <= Math.Min(nextFollowingAyaIndex, allAyasToMemorize.Length - 1); tmpAyaIndex++)
		{
			string[] words = allAyasToMemorize [tmpAyaIndex].ayaText.Split (delimiterChars);
			string chosenWord = words [rand.Next (words.Length)];
			// Random slot 0 or 1, so the correct word lands on either button.
			currentAyahChoices.Insert (rand.Next (currentAyahChoices.Count + 1), chosenWord);
		}
		
		UpdateChoicesAndAnswerUI ();
	}

	/// <summary>
	/// Hides both buttons first so the next pair can animate in; once the last word is answered the
	/// ayah is complete and GoToNextAyah picks what comes next.
	/// </summary>
	void GoToNextAyahWord()
	{		
		choice1ButtonObj.SetActive(false);
		choice2ButtonObj.SetActive(false);
				
		// Not the last word: the answered word moves into the shown text and a new pair is built
		// for the next word.
		if (currentAyahWordIndex < currentAyahWords.Length - 1)
		{
			//if not the last word in the ayah
			answeredWordsText += currentAyahWords [currentAyahWordIndex] + " ";
			currentAyahWordIndex++;
			PrepareCurrentAyahChoices ();
		}
		else
		{
			//if last word in the ayah
			if (revisionAyahIndex < allAyasToMemorize.Length)
			{
				GoToNextAyah();
			}
		}
	}

	/// <summary>
	/// Steps back one ayah, clamped at 0, and shows it in full with new choices.
	/// </summary>
	void GoToPrevAyah()
	{
		revisionAyahIndex = Math.Max (revisionAyahIndex - 1, 0);
		RemoveMemorizeState (MemorizeShowState.ShowPreviousAyahText);
		AddMemorizeState (MemorizeShowState.ShowAyahText);
		PrepareCurrentAndPrevAyah();
		PrepareCurrentAyahChoices();
	}

	void RepeatCurrentAyah ()
	{
		choice1ButtonObj.SetActive (false);
		choice2ButtonObj.SetActive (false);
		RemoveMemorizeState (MemorizeShowState.ShowPreviousAyahText);
		AddMemorizeState (MemorizeShowState.ShowAyahText);
		PrepareCurrentAndPrevAyah();
		PrepareCurrentAyahChoices();
	}

	/// <summary>
	/// Jumps to the given index without changing the phase stack or showing flags.
	/// </summary>
	void GoToAyah (int ayah)
	{
		revisionAyahIndex = ayah;
		PrepareCurrentAndPrevAyah();
		PrepareCurrentAyahChoices();
	}

	void UpdateMemorizeProgressSliderValue()
	{
		// Fraction of the range covered; e.g. index 5 of 11 ayahs gives 5 / 10 = 0.5.
		memorizeProgressSliderObj.GetComponent<Slider>().value = 1.0f * revisionAyahIndex / (allAyasToMemorize.Length - 1);
	}

	/// <summary>
	/// Reverses the array in place by swapping from both ends; ["a","b","c"] becomes ["c","b","a"],
	/// and the middle item of an odd length stays put.
	/// </summary>
	void swipeStringArray(string[] words)
	{
		for (int idx = 0; idx < words.Length / 2; idx++)
		{
			string tmp = words[idx];
			words[idx] = words[words.Length- idx - 1];
			words[words.Length- idx - 1] = tmp;
		}
	}

	/// <summary>
	/// Reverses word order in a space-separated string; "a b c" gives "c b a".
	/// </summary>
	string swipeString(string str)
	{
		// " "[0] is the space character, so this splits on single spaces.
		string[] words = str.Split(" "[0]);
		
		swipeStringArray(words);
		
		string str2 = "";
		if (words.Length > 0)
		{
			str2 = words[0];
			for (int i = 1; i < words.Length; i++) { str2 += " " + words[i]; }
		}

		return str2;
	}

	/// <summary>
	/// Polls the audio source every half second and shows the choices half a second after playback
	/// stops.
	/// </summary>
	void WaitPlayingAyah()
	{
		if (!audioSource.isPlaying)
		{
			Invoke("ShowCurrentAyahChoices", 0.5f);
		}
		else
		{
			Invoke("WaitPlayingAyah", 0.5f);
		}
	}

	/// <summary>
	/// Switches from reading the full ayah to answering: hides the text flag, shows choices,
	/// redraws the choices area.
	/// </summary>
	void ShowCurrentAyahChoices()
	{
		RemoveMemorizeState(MemorizeShowState.ShowAyahText);
		AddMemorizeState(MemorizeShowState.ShowChoicesAndAnswer);
		
		UpdateChoicesAndAnswerUI();
	}

	private void AddMemorizeState(MemorizeShowState state)
	{
		memShowState |= state;
	}

	private void RemoveMemorizeState(MemorizeShowState state)
	{
		memShowState &= ~state;
	}

	/// <summary>
	/// Rounds a non-negative value half up by truncation; 2.5 gives 3, 2.4 gives 2.
	/// </summary>
	int round(float x)
	{
		return (int)(x + 0.5f);
	}

	/// <summary>
	/// Called after the last word of an ayah; moves forward, lets the phase on top decide whether
	/// to continue, start, end or chain revisions, then prepares whatever ayah revisionAyahIndex
	/// now points at.
	/// </summary>
	void GoToNextAyah()
	{
		// Capped at the array length rather than the last index so the phase handlers can detect
		// the session end.
		revisionAyahIndex = Math.Min (revisionAyahIndex + 1, allAyasToMemorize.Length);
		
		// The top phase is read before the handlers, which may push or pop phases.
		MemorizePhase currentPhase = (MemorizePhase) nextMemorizePhases.Peek();

		if (currentPhase == MemorizePhase.MemorizePhaseFirstTime)
		{
			HandleFirstTimePhase();	
		}
		else
		{
			HandleRevision();
		}

		// Still one past the last ayah here means the session has ended.
		if (revisionAyahIndex == allAyasToMemorize.Length)
		{
			return;
		}

		PrepareCurrentAndPrevAyah();
		PrepareCurrentAyahChoices();
	}

	/// <summary>
	/// Handles stepping forward in first-time mode. It counts the words of the ayah just answered
	/// when that ayah is new. It then pushes every revision whose threshold is crossed, in the
	/// order quarter hizb, full page, half page, quarter page, then last-ayah or buffer. Because
	/// the stack is last in first out, the smallest revision runs first.
	/// </summary>
	void HandleFirstTimePhase()
	{
		bool bRevisionNeeded = false;
		int newWordsInCurrentAyah = 0;

		// Counts only past both high-water marks, so ayahs revisited after a revision are not
		// counted twice. currentAyahWords still holds the ayah just answered, since the next one
		// is not prepared yet.
		if (revisionAyahIndex > maxReachedAyahIndex && revisionAyahIndex > maxAyahIndexRevised && 
			revisionAyahIndex < allAyasToMemorize.Length)
		{
			newWordsInCurrentAyah = currentAyahWords.Length;
			maxReachedWordsCountInPage += newWordsInCurrentAyah;
		}
		
		// Each check compares word growth since its last revision; e.g. a total of 70 with
		// lastQPageWordCount 30 gives 40 > 32, so a quarter-page revision is pushed.
		if (ShouldReviseQHizb ())
		{
			nextMemorizePhases.Push (MemorizePhase.MemorizePhaseQHizbRevision);
			bRevisionNeeded = true;
		}

		if (ShouldReviseFullPage ())
		{
			nextMemorizePhases.Push (MemorizePhase.MemorizePhaseFullPageRevision);
			bRevisionNeeded = true;
		}
		
		if (ShouldReviseHPage())
		{
			nextMemorizePhases.Push (MemorizePhase.MemorizePhaseHPageRevision);
			bRevisionNeeded = true;
		}
		
		if (ShouldReviseQPage())
		{
			nextMemorizePhases.Push (MemorizePhase.MemorizePhaseQPageRevision);
			bRevisionNeeded = true;
		}

		// Set after the size checks so that reaching the end still triggers the final revisions
		// once, while finalAyahFinished blocks any more revisions afterward.
		if (revisionAyahIndex == allAyasToMemorize.Length)
		{
			finalAyahFinished = true;
		}

		// Repeats the just-finished ayah once per index; storing the index in maxAyahIndexRevised
		// keeps a wrong answer in the repetition from triggering another one.
		if (MemorizeSpeedManager.IsLastAyahRevisionEnabled((int)currentMemorizeSpeed) && maxAyahIndexRevised < revisionAyahIndex)
		{
			//if last ayah repetition enabled, repeat last ayah from start to end.
			nextMemorizePhases.Push (MemorizePhase.MemorizePhaseLastAyahRevision);
			bRevisionNeeded = true;
			maxAyahIndexRevised = revisionAyahIndex;
		}
		else if (ShouldReviseBuffer ()) 
		{
			// The buffer revision treats this ayah as reached, so StartRevision covers the ayahs
			// just before it.
			maxReachedAyahIndex = Math.Max (revisionAyahIndex, maxReachedAyahIndex);
			nextMemorizePhases.Push (MemorizePhase.MemorizePhaseBufferRevision);
			bRevisionNeeded = true;
		}
		
		// No revision: mark the ayah as reached and show it in full, or leave for the menu scene
		// once past the last ayah.
		if (!bRevisionNeeded)
		{
			if (revisionAyahIndex < allAyasToMemorize.Length)
			{
				maxReachedAyahIndex = Math.Max (revisionAyahIndex, maxReachedAyahIndex);
				AddMemorizeState (MemorizeShowState.ShowAyahText);
				RemoveMemorizeState (MemorizeShowState.ShowPreviousAyahText);
			}
			else
			{
				// Loads the menu scene by name; GoToNextAyah then returns without preparing an
				// ayah because the index equals the length.
				Application.LoadLevel("MemNavItemChoices");
			}
		}
		else
		{
			// Unless the last-ayah or buffer check above has marked the ayah as reached, it is
			// revisited after the revision, so its words are removed here and counted again on
			// that visit.
			bool countedAgainOnRevisit = revisionAyahIndex > maxReachedAyahIndex && revisionAyahIndex > maxAyahIndexRevised;
			StartRevision ((MemorizePhase)nextMemorizePhases.Peek ());
			if (countedAgainOnRevisit)
			{
				maxReachedWordsCountInPage -= newWordsInCurrentAyah;
			}
		}
	}

	/// <summary>
	/// Runs while a revision is on top. It hides the current text from index 1 on, so the user
	/// recalls each ayah with only the previous one as a prompt. When the index passes the
	/// revision's end, it pops the phase and starts whatever phase is beneath.
	/// </summary>
	void HandleRevision()
	{
		// Index 0 has no previous ayah to prompt with, so its text stays visible.
		if (revisionAyahIndex > 0)
		{
			AddMemorizeState (MemorizeShowState.ShowPreviousAyahText);
			RemoveMemorizeState (MemorizeShowState.ShowAyahText);
		}
		else
		{
			AddMemorizeState (MemorizeShowState.ShowAyahText);
			RemoveMemorizeState (MemorizeShowState.ShowPreviousAyahText);
		}

		// The pop ends this revision; the next phase down is either first-time, which may push
		// more revisions, or a revision pushed earlier in the same batch, which starts now.
		if (revisionAyahIndex > revisionAyahEndIndex)
		{
			//if revision ends, then remove this revision state.
			nextMemorizePhases.Pop ();
			
			// Resuming first-time re-enters the forward step for the same index, which is why
			// HandleFirstTimePhase guards its word counting by the high-water marks.
			if (((MemorizePhase)nextMemorizePhases.Peek ()) == MemorizePhase.MemorizePhaseFirstTime)
			{
				HandleFirstTimePhase ();
			}
			else
			{
				StartRevision ((MemorizePhase)nextMemorizePhases.Peek ());
			}
		}
	}
	
	/// <summary>
	/// Buffer revision runs only in first-time mode, past ayah 1, with a buffer larger than one
	/// ayah, and when the index is new. With last-ayah repetition on, it waits until the ayah just
	/// answered was shown in that repetition phase.
	/// </summary>
	bool ShouldReviseBuffer()
	{
		if (!finalAyahFinished)
		{
			if (!MemorizeSpeedManager.IsLastAyahRevisionEnabled((int)currentMemorizeSpeed) || lastAyahMemorizePhase == MemorizePhase.MemorizePhaseLastAyahRevision)
			{
				return (((MemorizePhase)nextMemorizePhases.Peek ()) == MemorizePhase.MemorizePhaseFirstTime && 
				        revisionAyahIndex > maxReachedAyahIndex && bufferAyahsCount > 1 && revisionAyahIndex > 1);
			}
		}
		return false;
	}
	
	/// <summary>
	/// Quarter-page revision needs the speed setting to allow it; it is also due unconditionally
	/// when the index has reached the end, unless the final pass is already done.
	/// </summary>
	bool ShouldReviseQPage()
	{
		return (MemorizeSpeedManager.IsQuarterPageRevisionEnabled((int)currentMemorizeSpeed) && !finalAyahFinished &&
				(revisionAyahIndex == allAyasToMemorize.Length || 
				((maxReachedWordsCountInPage - lastQPageWordCount) > WORDS_PER_QURATER_PAGE)));
	}
	
	bool ShouldReviseHPage()
	{
		return (MemorizeSpeedManager.IsHalfPageRevisionEnabled((int)currentMemorizeSpeed) && !finalAyahFinished &&
				(revisionAyahIndex == allAyasToMemorize.Length || 
				 ((maxReachedWordsCountInPage - lastHPageWordCount) > WORDS_PER_HALF_PAGE)));
	}
	
	/// <summary>
	/// Full-page and quarter-hizb revisions do not depend on the speed setting, only on word growth
	/// or reaching the end.
	/// </summary>
	bool ShouldReviseFullPage()
	{
		return (!finalAyahFinished && (revisionAyahIndex == allAyasToMemorize.Length || 
		                               ((maxReachedWordsCountInPage - lastFullPageWordCount) > WORDS_PER_PAGE)));
	}
	
	/// <summary>
	/// Measured from lastQHizbWordCount, which only quarter hizb revisions reset.
	/// </summary>
	bool ShouldReviseQHizb()
	{
		return (!finalAyahFinished && (revisionAyahIndex == allAyasToMemorize.Length || 
		                               ((maxReachedWordsCountInPage - lastQHizbWordCount) > WORDS_PER_QUARTER_HIZB)));
	}

	/// <summary>
	/// Sets the start and end indexes for the given phase and moves revisionAyahIndex to the start.
	/// The page-sized phases also save the word total and move their own start marker to the
	/// furthest reached ayah, so the next revision of that size begins there.
	/// </summary>
	void StartRevision(MemorizePhase memPhase)
	{
		if (memPhase == MemorizePhase.MemorizePhaseLastAyahRevision)
		{
			// Start and end are the same index, so exactly one ayah is repeated.
			revisionAyahStartIndex = Math.Max (maxReachedAyahIndex, currQuarterStartAyahIndex);
			revisionAyahEndIndex = Math.Max (maxReachedAyahIndex, currQuarterStartAyahIndex);
		}
		else if (memPhase == MemorizePhase.MemorizePhaseBufferRevision)
		{
			// Covers the buffer before the furthest reached ayah; e.g. maxReachedAyahIndex 10 with
			// buffer 3 gives ayahs 7 to 9, and the start is clamped at 0.
			revisionAyahStartIndex = Math.Max(0, maxReachedAyahIndex - round(bufferAyahsCount));
			revisionAyahEndIndex = Math.Max (maxReachedAyahIndex - 1, 0);
		}
		else if (memPhase == MemorizePhase.MemorizePhaseQPageRevision)
		{
			// Covers from the previous quarter-page marker up to the ayah before the current
			// index; the Math.Max keeps the end from falling below the start.
			revisionAyahStartIndex = currQuarterStartAyahIndex;
			revisionAyahEndIndex = Math.Max (currQuarterStartAyahIndex, revisionAyahIndex - 1);
			lastQPageWordCount = maxReachedWordsCountInPage;
			// Clamped to the last valid index because maxReachedAyahIndex can reach the array
			// length at the session end.
			currQuarterStartAyahIndex = Math.Min(maxReachedAyahIndex, allAyasToMemorize.Length - 1);
		}
		else if (memPhase == MemorizePhase.MemorizePhaseHPageRevision)
		{
			revisionAyahStartIndex = currHalfPageAyahStartIndex;
			revisionAyahEndIndex = Math.Max (currHalfPageAyahStartIndex, revisionAyahIndex - 1);
			lastHPageWordCount = maxReachedWordsCountInPage;
			currHalfPageAyahStartIndex = Math.Min(maxReachedAyahIndex, allAyasToMemorize.Length - 1);
		}
		else if (memPhase == MemorizePhase.MemorizePhaseFullPageRevision)
		{
			revisionAyahStartIndex = currPageStartAyahIndex;
			revisionAyahEndIndex = Math.Max(currPageStartAyahIndex, revisionAyahIndex - 1);
			lastFullPageWordCount = maxReachedWordsCountInPage;
			currPageStartAyahIndex = Math.Min(maxReachedAyahIndex, allAyasToMemorize.Length - 1);
		}
		else if (memPhase == MemorizePhase.MemorizePhaseQHizbRevision)
		{
			revisionAyahStartIndex = currQuarterHizbStartAyahIndex;
			revisionAyahEndIndex = Math.Max(currQuarterHizbStartAyahIndex, revisionAyahIndex - 1);
			lastQHizbWordCount = maxReachedWordsCountInPage;
			currQuarterHizbStartAyahIndex = Math.Min(maxReachedAyahIndex, allAyasToMemorize.Length - 1);
		}
		
		// HandleRevision moves forward from here until the index passes revisionAyahEndIndex.
		revisionAyahIndex = revisionAyahStartIndex;
		
		if (revisionAyahIndex > 0)
		{
			AddMemorizeState (MemorizeShowState.ShowPreviousAyahText);
			RemoveMemorizeState (MemorizeShowState.ShowAyahText);	
		}
		else
		{
			AddMemorizeState (MemorizeShowState.ShowAyahText);
			RemoveMemorizeState (MemorizeShowState.ShowPreviousAyahText);	
		}
	}
																										   
	/// <summary>
	/// Builds an address for one ayah clip from zero-padded three-digit sura and ayah numbers; e.g.
	/// sura 2, ayah 15 gives 002015.mp3 after the base address.
	/// </summary>
	string GetAyahSoundURL(int suraNum, int ayahNum)
	{
		string nw="http://www.everyayah.com/data/Saood_ash-Shuraym_64kbps/";
		// Each check below 100 and 10 adds one zero, padding to three digits.
		if (suraNum<100) nw=nw+"0";
		if (suraNum<10) nw=nw+"0";
		nw=nw+Convert.ToString(suraNum);
		if (ayahNum<100) nw=nw+"0";
		if (ayahNum<10) nw=nw+"0";
		nw=nw+Convert.ToString(ayahNum);
		nw=nw+".mp3";
		return nw;
	}

	/// <summary>
	/// Audio is possible only with reciting on and either a downloaded file for this ayah or online
	/// playback of missing ayahs allowed.
	/// </summary>
	bool CanPlayAya()
	{
		string localPath = RecitersUtility.GetLocalPathForAyah (GetCurrentSuraNumber (), GetCurrentAyaNumber ());
		return GameManager.Instance ().currentUserInfo.IsRecitingEnabled () && 
			(	File.Exists(localPath) || 
			 	GameManager.Instance().currentUserInfo.ShouldPlayMissingAyahOnline()
			);
	}

	/// <summary>
	/// Loads the current ayah's clip from the local file if present, otherwise from the reciter's
	/// address. It plays the clip and schedules the play icon reset and the choices for when the
	/// clip ends. The timeout check runs in parallel and shows the choices if loading does not
	/// finish in time.
	/// </summary>
	IEnumerator PlayCurrentAyah ()
	{
		OnlinePlaySuccess = false;
		// Scheduled before loading so a slow or failed load still leads to the choices.
		Invoke ("OnlinePlayFailCheck", onlinePlayTimeOut);
		SetPlayStopIcon (true);
		playStopButtonObj.GetComponent<Button> ().interactable = false;	

		string localPath = RecitersUtility.GetLocalPathForAyah (GetCurrentSuraNumber (), GetCurrentAyaNumber ());
		string finalPath = File.Exists (localPath) ? 
			"file://" + localPath : 
			RecitersUtility.GetURLForAyah(GetCurrentSuraNumber(), GetCurrentAyaNumber());
		
		using (var www = new WWW(finalPath))
		{
			var myAudioClip = www.GetAudioClip();
			
			// On failure the coroutine simply stops; OnlinePlayFailCheck then finds
			// OnlinePlaySuccess still false and recovers.
			while (myAudioClip.loadState != AudioDataLoadState.Loaded)
			{
				// A failed clip is left to OnlinePlayFailCheck.
				if (myAudioClip.loadState == AudioDataLoadState.Failed)
					yield break;
				yield return www;
			}
			// Set as soon as loading completes, so the pending timeout check does nothing.
			OnlinePlaySuccess = true;
			
			var sound = www.GetAudioClip(false);
			
			playStopButtonObj.GetComponent<Button> ().interactable = true;
			
			playAyaSoundClip(sound, 1.0f);
			// Both delays use the clip length multiplied by Time.timeScale.
			Invoke ("SetPlayIcon", sound.length * Time.timeScale);
			Invoke ("ShowCurrentAyahChoices", sound.length * Time.timeScale);
		}
	}

	/// <summary>
	/// Same load-and-wait flow as PlayCurrentAyah, but it reads from the fixed address built by
	/// GetAyahSoundURL and plays with PlayOneShot, without changing the play button.
	/// </summary>
	IEnumerator PlayCurrentAyahOnline ()
	{		
		OnlinePlaySuccess = false;
		Invoke ("OnlinePlayFailCheck", onlinePlayTimeOut);
		Debug.Log (GetAyahSoundURL(GetCurrentSuraNumber(), GetCurrentAyaNumber()));
		using var www = new WWW(GetAyahSoundURL(GetCurrentSuraNumber(), GetCurrentAyaNumber()));
		var myAudioClip = www.GetAudioClip();
		
		while (myAudioClip.loadState != AudioDataLoadState.Loaded)
		{
			if (myAudioClip.loadState == AudioDataLoadState.Failed)
				yield break;
			yield return www;
		}
		OnlinePlaySuccess = true;
		
		var sound = www.GetAudioClip(false);
		audioSource.PlayOneShot(sound);
		
		Invoke ("ShowCurrentAyahChoices", sound.length * Time.timeScale);
	}

	/// <summary>
	/// Timeout fallback: if no clip has loaded, it restores the play icon and button and moves on
	/// to the choices, so the session continues without audio.
	/// </summary>
	void OnlinePlayFailCheck()
	{
		if (!OnlinePlaySuccess)
		{
			SetPlayStopIcon(false);
			playStopButtonObj.GetComponent<Button>().interactable = true;	

			ShowCurrentAyahChoices();
		}
	}
	
	public void BackButtonClick()
	{
		sideMenuPanelPrefab.GetComponent<SideMenuManager>().backButtonSceneName = "MemNavItemChoices";
		sideMenuPanelPrefab.GetComponent<SideMenuManager>().ShowHideSideMenu(levelLoaderPanelObj);
	}

	/// <summary>
	/// Buttons map to list slots by position, so the list must hold at least two entries when the
	/// buttons are visible.
	/// </summary>
	public void Choice1ButtonClick()
	{
		HandleAnswer (choice1ButtonObj, currentAyahChoices [0]);
	}

	public void Choice2ButtonClick()
	{
		HandleAnswer (choice2ButtonObj, currentAyahChoices [1]);
	}

	public void Choice3ButtonClick()
	{}
	
	public void Choice4ButtonClick()
	{}

	/// <summary>
	/// Toggles playback; starting replays the current ayah through PlayCurrentAyah, which also
	/// schedules the choices again.
	/// </summary>
	public void PlayStopButtonClick()
	{
		if (audioSource.isPlaying) 
		{
			audioSource.Stop ();
			SetPlayStopIcon(false);
		} 
		else 
		{
			StartCoroutine(PlayCurrentAyah ());
		}	
	}

	/// <summary>
	/// Loads the local image of the page holding the current ayah and shows it in the preview panel
	/// once loaded.
	/// </summary>
	IEnumerator FetchCurrentQuranPageTexture ()
	{
		int pageNum = QuranArrayHelper.GetPageNumberFromSuraAya (GetCurrentSuraNumber (), GetCurrentAyaNumber ());
		string finalPath = QuranImagesUtility.GetLocalPathForQuranPageImage (pageNum);

		
		using WWW localFile = new WWW (finalPath);
		yield return localFile;

		Debug.Log(File.Exists(finalPath) ? "exist" : "not exist");

		Texture texture = localFile.texture;
		
		Sprite s = Sprite.Create(texture as Texture2D, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
		quranPagePreviewImageObj.GetComponent<Image>().sprite = s;
		quranPagePreviewPanelObj.SetActive (true);
	}

	public void QuranPagePreviewButtonClick()
	{
		Debug.Log ("page preview tapped");
		StartCoroutine(FetchCurrentQuranPageTexture());
	}

	public void QuranPagePreviewCloseButtonClick()
	{
		quranPagePreviewPanelObj.SetActive (false);
	}

	void UpdateWordsMeaningLabels()
	{
		wordMeaningTitleLabel.GetComponent<CYVEVEXLabelHelper> ().SetUnicodeText (AppUtility.GetCurrentTafseerTitle());
		wordMeaningContentLabel.GetComponent<CYVEVEXLabelHelper> ().SetWrappedUnicodeText (AppUtility.GetTafseerFinalStringForSuraAya(GetCurrentSuraNumber(), GetCurrentAyaNumber()), AppUtility.WordsMeaningMaxLineLength, false);
	}

	public void WordsMeaningButtonClick()
	{
		wordsMeaningPanelObj.SetActive (true);
		UpdateWordsMeaningLabels ();
	}

	/// <summary>
	/// Cycles forward through tafseer sources with wraparound; with 4 sources, index 3 becomes 0.
	/// The new index is stored in the user info before the labels refresh.
	/// </summary>
	public void NextTafseerButtonTapped()
	{
		int tafseerIndex = GameManager.Instance().currentUserInfo.TafseerIndex;
		tafseerIndex = (tafseerIndex + 1) % QuranDBConnect.allTafseerInfo.Length;
		GameManager.Instance ().currentUserInfo.TafseerIndex = tafseerIndex;

		UpdateWordsMeaningLabels ();
	}

	/// <summary>
	/// Cycles backward; going below 0 wraps to the last source.
	/// </summary>
	public void PreviousTafseerButtonTapped()
	{
		int tafseerIndex = GameManager.Instance().currentUserInfo.TafseerIndex;
		tafseerIndex--;
		if (tafseerIndex < 0)
		{
			tafseerIndex = QuranDBConnect.allTafseerInfo.Length - 1;
		}
		
		GameManager.Instance ().currentUserInfo.TafseerIndex = tafseerIndex;
		
		UpdateWordsMeaningLabels ();
	}

	public void WordsMeaningCloseButtonClick()
	{
		wordsMeaningPanelObj.SetActive(false);
	}

	/// <summary>
	/// Joins each word and its meaning with blank lines between entries, or returns a fixed message
	/// when the ayah has no listed words.
	/// </summary>
	private string GetWordsMeaningsFinalStringForCurrentAya()
	{
		string str = "";
		List<AyaWordMeaning> wordsMeaningsList = GameManager.Instance().quranDB.GetWordsMeaningsForAyaInfo(GetCurrentAyaInfo());
		
		if (wordsMeaningsList.Count == 0)
		{
			str = "لا توجد كلمات في هذه الآية تحتاج إلى تفسير";
		}
		else
		{
			for (int i = 0; i < wordsMeaningsList.Count; i++)
			{
				str += wordsMeaningsList[i].word + ":  " + wordsMeaningsList[i].wordMeaning + " \n \n " ;
			}
		}
		
		return str;
	}

	/// <summary>
	/// Plays through the scene's AudioSource rather than PlayOneShot, so audioSource.isPlaying and
	/// Stop in PlayStopButtonClick apply to this clip.
	/// </summary>
	void playAyaSoundClip(AudioClip sound, float vol) {
		audioSource.clip = sound;
		audioSource.volume = vol;
		audioSource.Play();
		SetPlayStopIcon(true);
	}

	void SetPlayIcon()
	{
		SetPlayStopIcon (false);
	}

	void SetPlayStopIcon(bool isPlaying)
	{
		if (isPlaying) {
			playStopImageObj.GetComponent<Image> ().overrideSprite = stopSoundSprite;
		} else {
			playStopImageObj.GetComponent<Image> ().overrideSprite = playSoundSprite;
		}
	}

	void UpdateAllUI()
	{
		UpdateSuraAndAyaUI ();
		UpdateChoicesAndAnswerUI ();
		UpdateMemorizeProgressSliderValue ();
	}

	string GetCurrentAyaPrefixNumberAsString()
	{
		return GetCurrentAyaNumber().ToString() + " ) \n"; 
	}

	/// <summary>
	/// Lays out the header and ayah area. The previous-ayah line count pushes the current-ayah
	/// panel down, and the current-ayah line count is added to currentYOffset for
	/// UpdateChoicesAndAnswerUI. Labels are hidden, animated and shown again after 0.2 seconds.
	/// </summary>
	void UpdateSuraAndAyaUI()
	{
		currentYOffset = 0;

		suraTitleLabelHelper.SetUnicodeText (currentSuraTitle);



		ayaDigitsPanelObj.GetComponent<AyaDigitsPanelManager> ().SetAyaNumber (GetCurrentAyaNumber ());
		// The previous-ayah slot shows nothing for the very first ayah of the Quran, a fixed line
		// in gold for the first ayah of any other sura, another fixed line in gold at the start of
		// the range, and the real previous ayah otherwise.
		if (GetCurrentSuraNumber() == 1 && GetCurrentAyaNumber() == 1)
		{
			//for first aya in Surat Al-Fatiha
			prevAyaLabelHelper.SetUnicodeText("");
		}
		else if (GetCurrentAyaNumber() == 1)
		{
			//for the first aya of all suras other than Surat Al-Fatiha
			prevAyaLabelHelper.SetUnicodeText("بسم الله الرحمن الرحيم");
			prevAyaLabelHelper.SetColor(goldColor);
		}
		else if (revisionAyahIndex == 0)
		{
			prevAyaLabelHelper.SetUnicodeText("أعوذ بالله من الشيطان الرجيم");
			prevAyaLabelHelper.SetColor(goldColor);
		}
		else
		{
			AppUtility.SetAyaLabelHelperText (prevAyaLabelHelper, prevAyahText, GetPreviousAyaNumber());
			prevAyaLabelHelper.SetColor(new Color(228.0f/255.0f, 165.0f/255.0f, 1.0f));
		}

		// Each extra line moves the panel down 43 units times the font factor; e.g. 3 lines at
		// factor 1 gives 86.
		currentYOffset += ((prevAyaLabelHelper.numLines - 1) * 43 * GameManager.Instance().currentUserInfo.FontSizeFactor);

		Vector3 targetPosition = new Vector3(currAyaContentsPanel.GetComponent<RectTransform>().localPosition.x, 
		                                     currentAyaPanelStartPosition.y - currentYOffset);
		currAyaContentsPanel.GetComponent<RectTransform>().localPosition = targetPosition;

		ayaContentLabelObj.SetActive(false);
		AppUtility.SetAyaLabelHelperText(ayaContentLabelHelper, GetCurrentAyaText (), GetCurrentAyaNumber ());
		// Uses 41 units per extra line; this is only added to the offset after the panel is
		// placed, so it moves the choices panel and not the ayah panel.
		currentYOffset += (ayaContentLabelHelper.numLines - 1) * 41 * GameManager.Instance().currentUserInfo.FontSizeFactor;
		
		// With the text flag cleared (hidden during revision or while answering), the label is
		// emptied; UpdateChoicesAndAnswerUI fills it with the answered words once choices show.
		if ((memShowState & MemorizeShowState.ShowAyahText) != MemorizeShowState.ShowAyahText)
		{
			ayaContentLabelHelper.SetWrappedUnicodeText("", AppUtility.AyahContentsMaxLineLength, false);
		}

		ayaContentLabelObj.SetActive(false);
		prevAyaLabelObj.SetActive(false);
		StartObjectAnimation(prevAyaLabelObj, scaleAnimationController, 0.2f);
		StartObjectAnimation(ayaContentLabelObj, scaleAnimationController, 0.2f);
		// Reactivated after the same 0.2 second delay used to start the scale animations.
		Invoke ("SetAyaLabelsActive", 0.2f);
	}

	void SetAyaLabelsActive()
	{
		ayaContentLabelObj.SetActive(true);
		prevAyaLabelObj.SetActive (true);
	}

	/// <summary>
	/// Shows or hides the choices panel by the flag and places it below the ayah text using
	/// currentYOffset. When visible, it fills the buttons from currentAyahChoices and shows the
	/// words answered so far in the ayah label.
	/// </summary>
	void UpdateChoicesAndAnswerUI()
	{
		bool choicesSectionVisible = (memShowState & MemorizeShowState.ShowChoicesAndAnswer) == MemorizeShowState.ShowChoicesAndAnswer;  
		choicesPanel.SetActive (choicesSectionVisible);
		
		Vector3 targetPosition = new Vector3(choicesPanel.GetComponent<RectTransform>().localPosition.x, 
		                                     choicesPanelStartPosition.y - currentYOffset);
		choicesPanel.GetComponent<RectTransform>().localPosition = targetPosition;
		// The speed panel stays a fixed 365 units below the choices panel.
		currentSpeedPanel.GetComponent<RectTransform>().localPosition = choicesPanel.GetComponent<RectTransform>().localPosition - new Vector3(0, 365, 0);

		if (choicesSectionVisible)
		{
			// Each button is visible only if its slot in the list exists.
			choice1ButtonHelper.SetVisible(currentAyahChoices.Count >= 1);
			choice2ButtonHelper.SetVisible(currentAyahChoices.Count >= 2);
			
			if (currentAyahChoices.Count > 0) {
				choice1ButtonHelper.SetTitleUnicodeText (currentAyahChoices [0]);	
			}
			
			if (currentAyahChoices.Count > 1) {
				choice2ButtonHelper.SetTitleUnicodeText (currentAyahChoices [1]);
			}

			AppUtility.SetAyaLabelHelperTextForAnsweredWords(ayaContentLabelHelper, answeredWordsText, GetCurrentAyaNumber());

			StartObjectAnimation(choice1ButtonObj, choiceBtnCreateAnimationController, 0.2f);
			StartObjectAnimation(choice2ButtonObj, choiceBtnCreateAnimationController, 0.2f);
		}
	}

	/// <summary>
	/// Compares normalized text, so the check ignores whatever AppUtility.normalizeText strips. A
	/// right answer advances after 0.2 seconds and a wrong one restarts the ayah after 0.5 seconds.
	/// </summary>
	void HandleAnswer (GameObject buttonObj, string answer)
	{
		if (AppUtility.normalizeText (answer) == AppUtility.normalizeText (currentAyahWords[currentAyahWordIndex]))
		{
			// A right answer raises speed by 0.1 but never above lastMemorizeSpeed; e.g. ceiling
			// 10 and speed 7 gives 7.1. Since SetCurrentMemorizeSpeed runs, the buffer size is
			// reset each time.
			SetCurrentMemorizeSpeed(Mathf.Min(lastMemorizeSpeed, currentMemorizeSpeed + 0.1f));
			Invoke ("PlayCorrectSound", 0.1f);
			StartObjectAnimation(buttonObj, correctAnswerAnimationController, 0.05f);
			Invoke ("GoToNextAyahWord", 0.2f);
		}
		else
		{
			// A wrong answer drops speed by a whole step, clamped at 1, which may turn off
			// speed-based revisions until the speed climbs back.
			SetCurrentMemorizeSpeed(currentMemorizeSpeed - 1.0f);
			Invoke ("PlayWrongSound", 0.1f);
			StartObjectAnimation(buttonObj, wrongAnswerAnimationController, 0.05f);
			Invoke ("RepeatCurrentAyah", 0.5f);
		}
	}

	/// <summary>
	/// Gives the tail of the previous ayah. One word or none returns the text as is. Five words
	/// give " ... " followed by the last three, and two or three words give all of them without the
	/// ellipsis.
	/// </summary>
	string GetLastOfPrevAyah()
	{
		char[] delimiterChars = {' '};
		string[] words = prevAyahText.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
		
		string str = "";
		if (words.Length <= 1)
		{
			return prevAyahText;
		}
		
		if (words.Length > 3)
		{
			str += " ... ";
		}
		if (words.Length >= 3)
		{
			str += words[words.Length - 3] + " ";
		}
		if (words.Length >= 2)
		{
			str += words[words.Length - 2] + " ";
		}
		if (words.Length >= 1)
		{
			str += words[words.Length - 1];
		}
		return str;	
	}

	string GetPrevAyah()
	{
		return prevAyahText;
	}

	/// <summary>
	/// Only the four page-sized revisions count; buffer and last-ayah revisions behave like
	/// first-time for playback and the revision indicator.
	/// </summary>
	bool IsRevisionStatesActive()
	{
		return ((MemorizePhase)nextMemorizePhases.Peek () == MemorizePhase.MemorizePhaseQPageRevision || 
		        (MemorizePhase)nextMemorizePhases.Peek () == MemorizePhase.MemorizePhaseHPageRevision ||
		        (MemorizePhase)nextMemorizePhases.Peek () == MemorizePhase.MemorizePhaseFullPageRevision ||
		        (MemorizePhase)nextMemorizePhases.Peek () == MemorizePhase.MemorizePhaseQHizbRevision);
	}
	
	/// <summary>
	/// Swaps in the controller before starting so the same Animator can play a different animation
	/// on each call.
	/// </summary>
	void StartObjectAnimation(GameObject obj, RuntimeAnimatorController animController, float delay)
	{
		obj.GetComponent<Animator> ().runtimeAnimatorController = animController;
		obj.GetComponent<AnimationStarter>().StartAnimationAfter(delay);
	}
}
