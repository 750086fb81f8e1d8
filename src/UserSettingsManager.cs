/*
 * Fills the user settings screen from GameManager's currentUserInfo and writes each control change
 * back to it. Start registers the scene on GameManager's scene stack unless it was reached by
 * going back, marks reciter choices as belonging to the user, then loads the reciter name,
 * memorize speed, toggles, daily plan range and highlight color into the controls. The speed
 * slider drives a set of derived labels computed through MemorizeSpeedManager. The reciter and
 * plan buttons set shared GameManager state before loading the scene that performs the selection.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UserSettingsManager : MonoBehaviour
{

	public GameObject sliderObj;
	public GameObject speedValueLabelObj;
	public GameObject timeValueLabelObj;
	public GameObject bufferLengthValueLabelObj;
	public GameObject ayaRepeatValueLabelObj;
	public GameObject quarterReveisionValueLabelObj, halfRevisionValueLabelObj;

	public GameObject levelLoaderPanelObj;

	public GameObject playOnlineToggleObj;
	public GameObject reciterSettingsEnableToggle;
	public GameObject selectReciterButtonObj;

	public GameObject selectStartSuraButtonObj;
	public GameObject selectStartAyaButtonObj;
	public GameObject selectEndSuraButtonObj;
	public GameObject selectEndAyaButtonObj;

	public GameObject toastObj;

	public GameObject sideMenuPanelPrefab;

	public GameObject weekendOffToggleObj;

	public GameObject currentAyaColorSelectorTitle;

	public GameObject currentAyaColorSliderR, currentAyaColorSliderG, currentAyaColorSliderB;

	public GameObject fontSizeSlider;
	public GameObject fontSizeLabel;
    // Use this for initialization
    void Start()
    {
        GameManager.Instance().AllowAllOrientations();

		// Skipping the push on return keeps the stack from holding this scene twice; the flag is
		// then cleared so the next arrival from elsewhere pushes again.
		if(!GameManager.Instance().lastSceneIsPoppedByBackButton)
		{
			GameManager.Instance().PushScene("UserSettings");
		}
		GameManager.Instance().lastSceneIsPoppedByBackButton = false;

		// Makes SelectReciter save its pick to this user and return here rather than to
		// ReciterSettings.
		GameManager.Instance().considerUserReciter = true;

		selectReciterButtonObj.GetComponent<CYVEVEXButtonHelper> ().SetTitleUnicodeText (RecitersUtility.GetCurrentReciter ().nameAr);
		
			
		
		sliderObj.GetComponent<Slider>().value = GameManager.Instance().currentUserInfo.GetMemorizeSpeed();
        // Called directly so the speed labels reflect the loaded speed; it also writes the slider
        // value back as the speed.
        SpeedSliderValueChanged();
		


		reciterSettingsEnableToggle.GetComponent<Toggle> ().isOn = GameManager.Instance ().currentUserInfo.IsRecitingEnabled();
		weekendOffToggleObj.GetComponent<Toggle> ().isOn = GameManager.Instance ().currentUserInfo.WeekendOffEnabled;
				
		RectTransform contentRect = this.GetComponent<RectTransform>();
		// Content is stretched to at least the screen height but never shrunk below its own
		// height.
		contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, Mathf.Max(GameManager.Instance().config.screenH, contentRect.sizeDelta.y) );
		
		
		
		// Plan sura numbers count from 1 and the name array from 0, so sura 1 maps to
		// SURA_NAMES_AR[0].
		selectStartSuraButtonObj.GetComponent<CYVEVEXButtonHelper>().SetTitleUnicodeText(QuranArrayHelper.SURA_NAMES_AR[GameManager.Instance().currentUserInfo.DailyPlanStartSura - 1]);
		selectStartAyaButtonObj.GetComponent<CYVEVEXButtonHelper>().SetTitleUnicodeText(Convert.ToString(GameManager.Instance().currentUserInfo.DailyPlanStartAya));
		selectEndSuraButtonObj.GetComponent<CYVEVEXButtonHelper>().SetTitleUnicodeText(QuranArrayHelper.SURA_NAMES_AR[GameManager.Instance().currentUserInfo.DailyPlanEndSura - 1]);
		selectEndAyaButtonObj.GetComponent<CYVEVEXButtonHelper>().SetTitleUnicodeText(Convert.ToString(GameManager.Instance().currentUserInfo.DailyPlanEndAya));

		currentAyaColorSliderR.GetComponent<Slider>().value = GameManager.Instance().currentUserInfo.CurrentAyaColorR;		
		currentAyaColorSliderG.GetComponent<Slider>().value = GameManager.Instance().currentUserInfo.CurrentAyaColorG;
		currentAyaColorSliderB.GetComponent<Slider>().value = GameManager.Instance().currentUserInfo.CurrentAyaColorB;

		Invoke("ReciterEnableToggleValueChanged", 0.1f);

		Invoke("SetFontSizeSliderWithLoadedFontSize", 0.1f);
    }

	void SetFontSizeSliderWithLoadedFontSize()
	{
		fontSizeSlider.GetComponent<Slider>().value = GameManager.Instance().currentUserInfo.FontSizeFactor;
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
				// This scene's own entry sits on top after Start's push, so it is popped first and
				// Peek then yields the scene before it; a scene whose Start checks the flag, as
				// this one does, then skips pushing itself again.
				GameManager.Instance().scenesStack.Pop();
				levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel(GameManager.Instance().scenesStack.Peek());
			}
			else
			{
				Application.Quit();
			}
		}
	}


	public void BackButtonClick ()
	{		
		sideMenuPanelPrefab.GetComponent<SideMenuManager>().backButtonSceneName = "UserMainScene";		
		sideMenuPanelPrefab.GetComponent<SideMenuManager>().ShowHideSideMenu(levelLoaderPanelObj);
	}	

	
	public void ResetUserMarks()
	{
		GameManager.Instance().currentUserInfo.ResetUserMarks();
		AppUtility.CreateToast(toastObj, "تم تصفير علامات المستخدم '" + AllUserNames.GetCurrentUserName() + "'");
	}

	//Get value on slider so it will be used to calculate other fields
	public void SpeedSliderValueChanged()
	{
		speedValueLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText (Convert.ToString(sliderObj.GetComponent<Slider>().value));
		// The slider holds a float; the speed is stored truncated to int, while the label above
		// shows the float's text.
		GameManager.Instance().currentUserInfo.SetMemorizeSpeed((int)sliderObj.GetComponent<Slider>().value);

		UpdateMemorizeSpeedInfoUI();

	}



	void UpdateTimeValueLabel()
	{
		// update time
		int time = MemorizeSpeedManager.GetMemorizeTimeForCurrentSpeed(); //min

		string min;
		// Picks one of three unit words: one for exactly 2, one for 3 to 10, and a third for every
		// other count, such as 1 or 15.
		if(time == 2)
		{
			min = "دقيقتان";
		}
		else if (time > 2 && time < 11)
		{
			min = "دقائق";
		}
		else
		{
			min = "دقيقة";
		}
		timeValueLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(Convert.ToString(time) + " " + min);
	}


	void UpdateBufferLengthValueLabel()
	{
		int rewindCount = MemorizeSpeedManager.GetInitialBufferCountAccordingToMemorizeSpeed(GameManager.Instance().currentUserInfo.GetMemorizeSpeed());
		string bufferWord;
		
		// One rewind gets a fixed phrase and two another; any other count is written into a
		// phrase, e.g. 5 gives a phrase containing "5".
		if(rewindCount == 1)
		{
			bufferWord = "بدون مراجعة";
		}
		else if(rewindCount == 2)
		{
			bufferWord = "كل ايتين";
		}
		else
		{
			bufferWord = "كل " + rewindCount.ToString() + " ايات";
		}
		
		
		bufferLengthValueLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(bufferWord);
	}

	// Update all infor based on selected speed : rew count , time, ayah repeat, Page1/4, Page1/2 
	void UpdateMemorizeSpeedInfoUI()
	{
		UpdateTimeValueLabel();
		// The buffer label reads the stored speed, so SpeedSliderValueChanged must save it before
		// calling here.
		UpdateBufferLengthValueLabel();	
		
		int speed = GameManager.Instance().currentUserInfo.GetMemorizeSpeed();
		
		// Each of the three revision flags for this speed shows as a yes or no word.
		ayaRepeatValueLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText( MemorizeSpeedManager.IsLastAyahRevisionEnabled(speed) ? "نعم" : "لا" );
		quarterReveisionValueLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText( MemorizeSpeedManager.IsQuarterPageRevisionEnabled(speed) ? "نعم" : "لا" );
		halfRevisionValueLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText( MemorizeSpeedManager.IsHalfPageRevisionEnabled(speed) ? "نعم" : "لا" );
	}

	public void ReciterEnableToggleClicked()
	{
		GameManager.Instance().currentUserInfo.SetRecitingEnabled(reciterSettingsEnableToggle.GetComponent<Toggle>().isOn);
		// The dependent online toggle is refreshed 0.1 s after the new value is stored.
		Invoke("ReciterEnableToggleValueChanged", 0.1f);
	}
	
	public void ReciterEnableToggleValueChanged()
	{		
		// Playing online can be changed only while reciting is on; its checkmark shows the stored
		// preference rather than the last click.
		playOnlineToggleObj.GetComponent<Toggle>().interactable = (reciterSettingsEnableToggle.GetComponent<Toggle>().isOn);
		playOnlineToggleObj.GetComponent<Toggle>().isOn = GameManager.Instance().currentUserInfo.ShouldPlayMissingAyahOnline();
	}

	public void PlayOnlineToggleClick()
	{
		GameManager.Instance().currentUserInfo.SetPlayMissingAyahOnline(playOnlineToggleObj.GetComponent<Toggle>().isOn);	
	}

	public void WeekendEnableToggleClick()
	{
		GameManager.Instance().currentUserInfo.WeekendOffEnabled = weekendOffToggleObj.GetComponent<Toggle>().isOn;
	}
	
	public void SelectReciterButtonClick()
	{
		levelLoaderPanelObj.SetActive(true);
		levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("SelectReciter");
	}
	

	public void SelectStartSuraButtonClick()
	{
		// The four plan buttons share the PlanSelectSuraAya scene; this GameManager value tells it
		// which end of the daily range is being chosen.
		GameManager.Instance().dailyPlanUserSelectingType = DailyPlanUserSelectingType.UserSelectingStartSura;

		levelLoaderPanelObj.SetActive(true);
		levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("PlanSelectSuraAya");
	}
	
	public void SelectStartAyaButtonClick()
	{
		GameManager.Instance().dailyPlanUserSelectingType = DailyPlanUserSelectingType.UserSelectingStartAya;


		levelLoaderPanelObj.SetActive(true);
		levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("PlanSelectSuraAya");
	}
	
	public void SelectEndSuraButtonClick()
	{
		GameManager.Instance().dailyPlanUserSelectingType = DailyPlanUserSelectingType.UserSelectingEndSura;


		levelLoaderPanelObj.SetActive(true);
		levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("PlanSelectSuraAya");
	}
	
	public void SelectEndAyaButtonClick()
	{
		GameManager.Instance().dailyPlanUserSelectingType = DailyPlanUserSelectingType.UserSelectingEndAya;


		levelLoaderPanelObj.SetActive(true);
		levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("PlanSelectSuraAya");
	}



	public void CurrentAyaColorRSliderValueChanged()
	{
		// Each color slider stores only its own channel; the title is then recolored from all
		// three sliders' current values.
		GameManager.Instance().currentUserInfo.CurrentAyaColorR = currentAyaColorSliderR.GetComponent<Slider>().value;
		UpdateCurrentAyaColorSelectorTitleLabelColor();
	}

	public void CurrentAyaColorGSliderValueChanged()
	{
		GameManager.Instance().currentUserInfo.CurrentAyaColorG = currentAyaColorSliderG.GetComponent<Slider>().value;
		UpdateCurrentAyaColorSelectorTitleLabelColor();
	}

	public void CurrentAyaColorBSliderValueChanged()
	{
		GameManager.Instance().currentUserInfo.CurrentAyaColorB = currentAyaColorSliderB.GetComponent<Slider>().value;
		UpdateCurrentAyaColorSelectorTitleLabelColor();
	}

	public void FontSizeValueChanged()
	{
		GameManager.Instance().currentUserInfo.FontSizeFactor = fontSizeSlider.GetComponent<Slider>().value;
		// The factor is stored before the label helper refreshes its size.
		UpdateFontSizeSelectorTitleLabelFontSize();
	}

	void UpdateCurrentAyaColorSelectorTitleLabelColor()
	{
		float r = currentAyaColorSliderR.GetComponent<Slider>().value;
		float g = currentAyaColorSliderG.GetComponent<Slider>().value;
		float b = currentAyaColorSliderB.GetComponent<Slider>().value;

		// The three-argument Color constructor sets alpha to 1, so the preview is always opaque.
		Color curColor = new Color(r,g,b);

		currentAyaColorSelectorTitle.GetComponent<Text>().color = curColor;
	}

	void UpdateFontSizeSelectorTitleLabelFontSize()
	{
		fontSizeLabel.GetComponent<CYVEVEXLabelHelper>().UpdateFontSize();
	}
}
