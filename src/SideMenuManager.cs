using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// A side menu that fades in and out over the page and navigates to fixed scenes through the level
/// loader handed to ShowHideSideMenu.
/// </summary>
public class SideMenuManager : MonoBehaviour {


	public string backButtonSceneName;
	public GameObject backButton;
	public GameObject homeButton;
	public GameObject settingsButton;
	public GameObject recitingsDownloadButton;
	public GameObject fadeImage;

	
	bool isSideMenuVisible;
	const float sideMenuShiftFactor = 0.7f;


	// animation
	Image bgImage;
	float currentBgAlpha;

	// bg color
	float bgRedComponenet;
	float bgGreenComponenet;
	float bgBlueComponenet;

	// level loader
	GameObject levelLoaderPanelObj;

	// root canvas 
	GameObject rootCanvasObj;
	
	// Use this for initialization
	void Start () {
		isSideMenuVisible = false;

		// Starts hidden; the first ShowHideSideMenu call flips the flag and shows the menu.
		gameObject.SetActive(isSideMenuVisible);
		
		bgRedComponenet = bgGreenComponenet = bgBlueComponenet = 1;

		bgImage = GetComponent <Image>();
		bgImage.color = new Color (bgRedComponenet, bgGreenComponenet, bgBlueComponenet, currentBgAlpha);

		rootCanvasObj = GameObject.Find("Canvas");
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void ShowHideSideMenu(GameObject levelLoader)
	{
		// Every navigation button uses this loader, so they need ShowHideSideMenu to have run
		// first.
		this.levelLoaderPanelObj = levelLoader;
		isSideMenuVisible = !isSideMenuVisible;
		// A fade still running the other way stops here; the new one goes on from its alpha.
		CancelInvoke();


		if (isSideMenuVisible)
		{			
			gameObject.SetActive(true);
			IncreaseBgAlpha();
			// The root canvas scroll is turned off while the menu is open so the page doesn't
			// scroll under it.
			if(rootCanvasObj != null)
				rootCanvasObj.GetComponent<ScrollRect>().enabled = false;
		}
		else
		{
			// The fade image is shown again so it can fade back in as the buttons fade out.
			fadeImage.SetActive(true);
			DecreaseBgAlpha();
			if(rootCanvasObj != null)
				rootCanvasObj.GetComponent<ScrollRect>().enabled = true;
		}
	}
	
	// set alpha channel for fadeImage & buttons
	void ApplyCurrentAlpha()
	{
		Color fadeImageColor = fadeImage.GetComponent <Image>().color;
		// The fade image alpha is the inverse of the buttons' alpha, so one fades out as the other
		// fades in.
		fadeImageColor.a = 1 - currentBgAlpha;
		fadeImage.GetComponent <Image>().color = fadeImageColor;
		
		// back button
		Color curColor = backButton.GetComponent <Image>().color;
		curColor.a = currentBgAlpha;
		backButton.GetComponent <Image>().color = curColor;
		
		// home button
		curColor = homeButton.GetComponent <Image>().color;
		curColor.a = currentBgAlpha;
		homeButton.GetComponent <Image>().color = curColor;

		// settings button
		curColor = settingsButton.GetComponent <Image>().color;
		curColor.a = currentBgAlpha;
		settingsButton.GetComponent <Image>().color = curColor;

		// Reciters download button
		curColor = recitingsDownloadButton.GetComponent <Image>().color;
		curColor.a = currentBgAlpha;
		recitingsDownloadButton.GetComponent <Image>().color = curColor;
	}
	
	// Animation : fade in
	void IncreaseBgAlpha()
	{		
		currentBgAlpha += 0.05f;
		ApplyCurrentAlpha();
		
		// Steps of 0.05 every 0.02 s, about 20 steps or 0.4 s; stopping at 0.99 allows for float
		// drift.
		if(currentBgAlpha < 0.99f)
		{
			Invoke("IncreaseBgAlpha", 0.02f);
		}
		else
		{			
			// finish animation
			fadeImage.SetActive(false);
		}
	}
	
	// Animation : fade out
	void DecreaseBgAlpha()
	{		
		currentBgAlpha -= 0.05f;
		ApplyCurrentAlpha();
		
		// Stops once the alpha reaches zero or just below it, then hides the menu.
		if(currentBgAlpha > 0)
		{
			Invoke("DecreaseBgAlpha", 0.02f);
		}
		else
		{
			// finish animation
			gameObject.SetActive(false);
		}
	}	
	
	// buttons 
	public void BackButtonTapped ()
	{
		levelLoaderPanelObj.SetActive(true);
		levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel(backButtonSceneName);
	}
	
	public void HomeButtonTapped ()
	{
		levelLoaderPanelObj.SetActive(true);
		levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("MainMenu");
	}

	public void SettingsButtonTapped ()
	{
		levelLoaderPanelObj.SetActive(true);
		levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("UserSettings");
	}	

	public void RecitingsDownloadButtonTapped ()
	{
		levelLoaderPanelObj.SetActive(true);
		levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("ReciterSettings");
	}

	public void NavigationTypesButtonTapped ()
	{
		levelLoaderPanelObj.SetActive(true);
		levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("QuranNavigationTypes");
	}	
}
