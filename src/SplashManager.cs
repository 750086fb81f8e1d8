using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashManager : MonoBehaviour {

	public GameObject progressCaptionLabelObj;
	public GameObject progressSliderObj;
	public GameObject sizeValueLabelObj;
	public GameObject quaraliaSplashImageObj;
	public GameObject beltaVelSplashImageObj;
	
	void Awake()
	{
		// The progress controls are hidden, and MainMenu loads at once from Awake.
		progressCaptionLabelObj.SetActive(false);
		progressSliderObj.SetActive(false);
		sizeValueLabelObj.SetActive(false);

		SceneManager.LoadScene("MainMenu");
	}
	
	// Update is called once per frame
	void Update()
	{
	}
}
