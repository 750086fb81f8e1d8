/*
 * Lists saved user names as grid buttons and lets the user pick one to rename. Start counts the
 * names and sizes the scrollable content to fit them, while Awake schedules the delayed button
 * build. A click stores the chosen index in PlayerPrefs, reloads the current user's info from it,
 * and opens a name dialog prefilled with that name while hiding the list. Ending the edit saves
 * the name and loads UserMainScene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
   
public class SelectUserNameManager : MonoBehaviour
{

	public GameObject scrollableRectObj;
	public GameObject selectUserNameButtonPrefab;
	public float delay;
	
	public GameObject levelLoaderPanelObj;
	public GameObject sideMenuPanelPrefab;

	public GameObject userNameDialogPanelObj;
	public GameObject userNameInputFieldObj;
	public GameObject inputFieldArabicTextLabelObj;
	

	private int numButtons;	
	private List<GameObject> allButtons;
	private int currentUserNameIndex;
	
    // Use this for initialization
    void Start()
    {		
		allButtons = new List<GameObject>();
		currentUserNameIndex = 0;
		numButtons = AllUserNames.GetAllUserNames().Count;
		// Needs numButtons set just above, since the content height grows with the name count.
		CalculateAndApplyGridLayoutPanelHeight();
		
		GameManager.Instance().AllowAllOrientations();
	}

	void Awake()
	{		
		Invoke("CreateAllButtons", delay * Time.timeScale );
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
		if(allButtons.Count >= numButtons)
			return;

		GameObject btn = GameObject.Instantiate(selectUserNameButtonPrefab) as GameObject;
		btn.GetComponent<CYVEVEXButtonHelper> ().SetTitleUnicodeText (AllUserNames.GetAllUserNames()[currentUserNameIndex]);
        btn.transform.SetParent(this.transform);
		
		
		// OnClick parses this name back into the index written to PlayerPrefs.
		btn.name = currentUserNameIndex.ToString();
		
		btn.GetComponent<Button>().onClick.AddListener(()=>OnClick(btn));
		
		btn.GetComponent<AnimationStarter>().StartAnimationAfter(0.2f + 0.05f * allButtons.Count);
		
		allButtons.Add(btn);
		currentUserNameIndex++;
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
		PlayerPrefsHelper.SetUserNameIndex(Convert.ToInt32(btn.name));
		// Reloads currentUserInfo after the index changes so it holds the newly chosen user's
		// data.
		GameManager.Instance().currentUserInfo.LoadFromPlayerPrefs();

		userNameDialogPanelObj.SetActive(true);
		userNameInputFieldObj.GetComponent<InputField>().text = AllUserNames.GetCurrentUserName();
		scrollableRectObj.SetActive(false);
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




	public void BackButtonClick ()
	{		
		sideMenuPanelPrefab.GetComponent<SideMenuManager>().backButtonSceneName = "UserMainScene";		

		sideMenuPanelPrefab.GetComponent<SideMenuManager>().ShowHideSideMenu(levelLoaderPanelObj);
	}	



	public void CalculateAndApplyGridLayoutPanelHeight()
	{
		GridLayoutGroup grid = this.GetComponent<GridLayoutGroup>();
		RectTransform scrollRect = scrollableRectObj.GetComponent<RectTransform>();
		RectTransform contentRect = this.GetComponent<RectTransform>();

		float oneCellTotalHeight = grid.cellSize.y + 2 * grid.spacing.y;

		Debug.Log("items per row = " + GetGridLayoutItemsPerRow(grid));

		// Height is at least the screen height, otherwise 50 plus each name's share of a row. With
		// cell 100 and spacing 10 (row 120), 9 names and 3 per row give 50 + 9 × 120 / 3 = 410.
		// The division is in floats, so 10 names give 450 rather than a full fourth row.
		contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, Mathf.Max(GameManager.Instance().config.screenH, 50 + numButtons * oneCellTotalHeight / GetGridLayoutItemsPerRow(grid) ) );
		// The scroll area is kept 200 units taller than its content.
		scrollRect.sizeDelta = new Vector2(scrollRect.sizeDelta.x, contentRect.sizeDelta.y + 200);
	}


	public int GetGridLayoutItemsPerRow(GridLayoutGroup grid)
	{
		int availableWidth = GameManager.Instance().config.screenW - grid.padding.left - grid.padding.right;
		float oneCellTotalWidth = grid.cellSize.x + 2 * grid.spacing.x;
		
		// The cast truncates toward zero: 700 units of width over 220-unit cells gives 3.18, so 3
		// per row.
		return (int)(availableWidth / oneCellTotalWidth);		
	}



	public void UserNameEndEdit()
	{
		AllUserNames.SetCurrentUserName(userNameInputFieldObj.GetComponent<InputField>().text);
		
		levelLoaderPanelObj.SetActive(true);
		levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("UserMainScene");	
	}
	
	/// <summary>
	/// Mirrors each typed change into the separate label through its Unicode helper.
	/// </summary>
	public void UserNameInputFieldValueChanged()
	{
		inputFieldArabicTextLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(userNameInputFieldObj.GetComponent<InputField>().text);
	}
}
