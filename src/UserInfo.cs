/*
 * Holds one user's settings and per-verse progress, and saves itself to PlayerPrefs under the key
 * of the currently selected user. Every property setter and Set method writes the whole object at
 * once, so no separate save call is needed. LoadFromPlayerPrefs copies the fields of a stored
 * object into this instance, or restores the defaults when nothing is stored under the current
 * key.
 */
using System;
using UnityEngine;

[Serializable]
public class UserInfo
{
	private string name;
	private int memorizeSpeed;
	/// <summary>
	/// Holds one flag per verse, indexed by cumulative verse index from 0 to 6235.
	/// </summary>
	public bool[] ayaMemorizeResults;
	public bool[] ayaUnderstandingResults;
	
	private bool recitingEnabled;
	private int currentReciterIndex;
	private bool playMissingAyahOnline;
	/// <summary>
	/// The daily plan is kept both as a page range and as a sura and aya range; each setter updates
	/// only its own field, so the caller must keep the two ranges in step.
	/// </summary>
	private int dailyPlanStartPage;
	private int dailyPlanEndPage;
    private int dailyPlanStartSura;
    private int dailyPlanStartAya;
    private int dailyPlanEndSura;
    private int dailyPlanEndAya;
    /// <summary>
    /// DateTime ticks for when the plan started; the default is the moment the object is built.
    /// </summary>
    private long planStartDateTimeTicks;
	private bool weekendOffEnabled;
	private int tafseerIndex;

    /// <summary>
    /// Color channels run from 0 to 1; the defaults are 74, 40 and 93, each divided by 255.
    /// </summary>
    private float currentAyaColorR;
    private float currentAyaColorG;
    private float currentAyaColorB;
	private float fontSizeFactor;

    public int DailyPlanStartSura
    {
        get { return dailyPlanStartSura; }
        set {
            dailyPlanStartSura = value;
            SaveToPlayerPrefs();
        }
    }

    public int DailyPlanStartAya
    {
        get { return dailyPlanStartAya; }
        set
        {
            dailyPlanStartAya = value;
            SaveToPlayerPrefs();
        }
    }

    public int DailyPlanEndSura
    {
        get { return dailyPlanEndSura; }
        set
        {
            dailyPlanEndSura = value;
            SaveToPlayerPrefs();
        }
    }

    public int DailyPlanEndAya
    {
        get { return dailyPlanEndAya; }
        set
        {
            dailyPlanEndAya = value;
            SaveToPlayerPrefs();
        }
    }

    public int DailyPlanStartPage
    {
        get { return dailyPlanStartPage; }
        set
        {
            dailyPlanStartPage = value;
            SaveToPlayerPrefs();
        }
    }

    public int DailyPlanEndPage
    {
        get { return dailyPlanEndPage; }
        set
        {
            dailyPlanEndPage = value;
            SaveToPlayerPrefs();
        }
    }

    public long PlanStartDateTimeTicks
    {
        get { return planStartDateTimeTicks; }
        set
        {
            planStartDateTimeTicks = value;
            SaveToPlayerPrefs();
        }
    }

	public bool WeekendOffEnabled
	{
		get { return weekendOffEnabled; }
		set
		{
			weekendOffEnabled = value;
			SaveToPlayerPrefs();
		}
	}

	public int TafseerIndex
	{
		get { return tafseerIndex; }
		set
		{
			tafseerIndex = value;
			SaveToPlayerPrefs();
		}
	}

    public float CurrentAyaColorR
    {
        get { return currentAyaColorR; }
        set
        {
            currentAyaColorR = value;
            SaveToPlayerPrefs();
        }
    }

    public float CurrentAyaColorG
    {
        get { return currentAyaColorG; }
        set
        {
            currentAyaColorG = value;
            SaveToPlayerPrefs();
        }
    }

    public float CurrentAyaColorB
    {
        get { return currentAyaColorB; }
        set
        {
            currentAyaColorB = value;
            SaveToPlayerPrefs();
        }
    }

	public float FontSizeFactor
	{
		get {
			// Only the read is clamped and the stored value keeps whatever was set; for example,
			// setting 2.0 stores 2.0 but reads back as 1.25.
			return Mathf.Clamp(fontSizeFactor,1.0f,1.25f);  //min = 1.0f , max = 1.25f
		}
		set {
			fontSizeFactor = value;
			SaveToPlayerPrefs();
		}
	}

	/// <summary>
	/// Defaults are loaded first, so a new object can be used before LoadFromPlayerPrefs runs.
	/// </summary>
	public UserInfo()
	{		
		LoadDefaultUserSettings();
	}

	private void LoadDefaultUserSettings()
	{
		// There are 6236 slots, one per verse, and a fresh object starts with every verse
		// unmarked.
		ayaMemorizeResults = new bool[6236];
		ayaUnderstandingResults = new bool[6236];
		memorizeSpeed = 28;

		recitingEnabled = true;
		currentReciterIndex = 0;
		playMissingAyahOnline = true;

		// The default plan covers pages 582 to 604, from sura 78 aya 1 to sura 114 aya 6.
		dailyPlanStartPage = 582;
        dailyPlanEndPage = 604;
        dailyPlanStartSura = 78;
        dailyPlanStartAya = 1;
        dailyPlanEndSura = 114;
        dailyPlanEndAya = 6;

		weekendOffEnabled = false;

        planStartDateTimeTicks = DateTime.Now.Ticks;

		tafseerIndex = 0;

        currentAyaColorR = 74.0f/255.0f;
        currentAyaColorG = 40.0f/255.0f;
        currentAyaColorB = 93.0f/255.0f;

		fontSizeFactor = 1.0f;

	}

	public void SaveToPlayerPrefs()
	{
		// The key depends on the selected user index at the moment of saving, so a save made after
		// the selection changes writes into the other user's slot.
		PlayerPrefsHelper.SetObject(AllUserNames.GetCurrentUserNameKey(), this);
	}

	public void LoadFromPlayerPrefs()
	{
        // Reads under the current selection's key; a null result falls back to the defaults.
        UserInfo retrievedUserInfo = (UserInfo) PlayerPrefsHelper.GetObject(AllUserNames.GetCurrentUserNameKey());
		if(retrievedUserInfo != null)
		{
            // Each field is copied across, and the arrays are copied by reference, so this
            // instance shares the loaded arrays.
            name = retrievedUserInfo.name;
            memorizeSpeed = retrievedUserInfo.memorizeSpeed;
            recitingEnabled = retrievedUserInfo.recitingEnabled;
            playMissingAyahOnline = retrievedUserInfo.playMissingAyahOnline;
            currentReciterIndex = retrievedUserInfo.currentReciterIndex;
            ayaMemorizeResults = retrievedUserInfo.ayaMemorizeResults;
			ayaUnderstandingResults = retrievedUserInfo.ayaUnderstandingResults;
            dailyPlanStartPage = retrievedUserInfo.dailyPlanStartPage;
            dailyPlanEndPage = retrievedUserInfo.dailyPlanEndPage;
            dailyPlanStartSura = retrievedUserInfo.dailyPlanStartSura;
            dailyPlanStartAya = retrievedUserInfo.dailyPlanStartAya;
            dailyPlanEndSura = retrievedUserInfo.dailyPlanEndSura;
            dailyPlanEndAya = retrievedUserInfo.dailyPlanEndAya;
            planStartDateTimeTicks = retrievedUserInfo.planStartDateTimeTicks;
            weekendOffEnabled = retrievedUserInfo.weekendOffEnabled;
			tafseerIndex = retrievedUserInfo.tafseerIndex;
			fontSizeFactor = retrievedUserInfo.fontSizeFactor;

            currentAyaColorR = retrievedUserInfo.currentAyaColorR;
            currentAyaColorG = retrievedUserInfo.currentAyaColorG;
            currentAyaColorB = retrievedUserInfo.currentAyaColorB;
		}
		else
		{
			LoadDefaultUserSettings();
		}
	}

	public void SetMemorizeSpeed(int speed)
	{
		this.memorizeSpeed = speed;
		SaveToPlayerPrefs();
	}

	public void SetRecitingEnabled(bool enabled)
	{
		this.recitingEnabled = enabled;
		SaveToPlayerPrefs();
	}

	public void SetPlayMissingAyahOnline(bool value)
	{
		this.playMissingAyahOnline = value;
		SaveToPlayerPrefs();
	}

	public void SetCurrentReciterIndex(int reciterIndex)
	{
		this.currentReciterIndex = reciterIndex;
		SaveToPlayerPrefs();
	}

	public void ResetUserMarks()
	{
		// New arrays of false values clear every memorize mark and every understanding mark in a
		// single save.
		ayaMemorizeResults = new bool[6236];
		ayaUnderstandingResults = new bool[6236];
		SaveToPlayerPrefs();
	}

	public int GetMemorizeSpeed()
	{
		return memorizeSpeed;
	}

	public bool IsRecitingEnabled()
	{
		return recitingEnabled;
	}
	public int GetCurrentReciterIndex()
	{
		return currentReciterIndex;
	}
	
	public bool ShouldPlayMissingAyahOnline()
	{
		return playMissingAyahOnline;
	}

	public void SetAyaMemorizeResult(int cumulativeAyaIndex,bool value)
	{
		// The index must be between 0 and 6235; otherwise the array write throws before anything
		// is saved.
		this.ayaMemorizeResults[cumulativeAyaIndex] = value;
		SaveToPlayerPrefs();
	}
	
	public void SetAyaUnderstandingResult(int cumulativeAyaIndex,bool value)
	{
		this.ayaUnderstandingResults[cumulativeAyaIndex] = value;
		SaveToPlayerPrefs();
	}

}
