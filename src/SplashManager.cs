using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashManager : MonoBehaviour {

	public GameObject progressCaptionLabelObj;
	public GameObject progressSliderObj;
	public GameObject sizeValueLabelObj;
	public GameObject quaraliaSplashImageObj;
	public GameObject beltaVelSplashImageObj;
	
	private static bool appRunCounted = false;

	void Awake()
	{
		// The progress controls are hidden; the Quran database check beside this loads MainMenu once
		// the database is current. The run is counted once a launch, not on every return here.
		progressCaptionLabelObj.SetActive(false);
		progressSliderObj.SetActive(false);
		sizeValueLabelObj.SetActive(false);

		if (!appRunCounted)
		{
			PlayerPrefsHelper.IncreaseAppRunCount();
			appRunCounted = true;
		}
		StartCoroutine(GetComponent<QuranImageDownloader>().CheckAndDownloadQuranDB());
	}
	
	// Update is called once per frame
	void Update()
	{
	}
}
