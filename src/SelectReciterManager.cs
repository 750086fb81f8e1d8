/*
 * Builds one button per reciter in RecitersUtility.allReciters after a delay, titling each with
 * the reciter's Arabic name and storing its index in the button's name. A click reads that index
 * back and, depending on GameManager's considerUserReciter flag, saves it to the current user or
 * as the reciter to download, then loads UserSettings or ReciterSettings to match. Escape returns
 * to the scene on top of GameManager's scene stack, or quits when one entry or fewer remains.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
   
public class SelectReciterManager : MonoBehaviour
{

	public GameObject selectReciterButtonPrefab;
	public float delay;
	
	public GameObject levelLoaderPanelObj;
	public GameObject sideMenuPanelPrefab;
	
	private int numButtons;	
	private List<GameObject> allButtons;
	private int currentReciterIndex;
	
    // Use this for initialization
    void Start()
    {		
		allButtons = new List<GameObject>();
		currentReciterIndex = 0;
		numButtons = RecitersUtility.allReciters.Length;

		GameManager.Instance().AllowAllOrientations();
	}

	void Awake()
	{		
		// CreateAllButtons uses allButtons and numButtons set in Start, so this delayed call has
		// to fire after Start has run.
		Invoke("CreateAllButtons", delay * Time.timeScale );
	}
	
	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// This manager pushes nothing onto the stack, so Peek yields the last scene that
			// pushed itself; the flag tells that scene's setup it was reached by going back.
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
		for(int i = 0; i < numButtons; i++)
		{	
			CreateButton();
		}
	}
	
	// create all buttons
	void CreateButton()
	{
		// Guards against building more buttons than reciters, so a second CreateAllButtons call
		// adds none.
		if(allButtons.Count >= numButtons)
			return;
		
		GameObject btn = GameObject.Instantiate(selectReciterButtonPrefab) as GameObject;
		btn.GetComponent<CYVEVEXButtonHelper> ().SetTitleUnicodeText (RecitersUtility.allReciters [currentReciterIndex].nameAr);
        btn.transform.SetParent(this.transform);
		
		
		// OnClick parses this name back as the reciter index, e.g. "3" selects allReciters[3].
		btn.name = currentReciterIndex.ToString();
		
		btn.GetComponent<Button>().onClick.AddListener(()=>OnClick(btn));
		
		// Staggers the entry animations: the first button starts at 0.2 s, the third at 0.2 + 0.05
		// × 2 = 0.3 s.
		btn.GetComponent<AnimationStarter>().StartAnimationAfter(0.2f + 0.05f * allButtons.Count);
		
		allButtons.Add(btn);
		currentReciterIndex ++;
	}
	
	void BlinkAll()
	{
		for(int i = 0; i < transform.childCount; i++)
		{
			gameObject.transform.GetChild(i).gameObject.SetActive( !(gameObject.transform.GetChild(i).gameObject.activeSelf) );	
		}		
		Invoke("BlinkAll", 0.5f);
	}
	
	public void OnClick(GameObject btn)
	{	    
		if(GameManager.Instance().considerUserReciter)
		{
			GameManager.Instance().currentUserInfo.SetCurrentReciterIndex(Convert.ToInt32(btn.name));			
		}
		else
		{   PlayerPrefsHelper.SetSelectedReciterIndexToDownload(Convert.ToInt32(btn.name));
		}
		
		
		SelectButtonClick();
	}
	
	// destroy all buttons
	void DestroyAll()
	{
		foreach(GameObject btn in allButtons)
		{	
			Destroy(btn);
		}
		
		allButtons.Clear();
	}
	
	public void SelectButtonClick()
	{
		levelLoaderPanelObj.SetActive(true);

        if(GameManager.Instance().considerUserReciter)
		{			
			levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("UserSettings");			
		}
		else
		{		
			levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("ReciterSettings");
		}		
	}
	
	public void BackButtonClick ()
	{		
		if(GameManager.Instance().considerUserReciter)
		{
			sideMenuPanelPrefab.GetComponent<SideMenuManager>().backButtonSceneName = "UserSettings";
		}		
		else
		{
			sideMenuPanelPrefab.GetComponent<SideMenuManager>().backButtonSceneName = "ReciterSettings";
		}

		sideMenuPanelPrefab.GetComponent<SideMenuManager>().ShowHideSideMenu(levelLoaderPanelObj);
	}	
}
