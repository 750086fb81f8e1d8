/*
 * Downloads the Quran page images and the zipped Quran database, and shows progress on a slider
 * and two labels. DownloadPageOrderer paces the page downloads: it re-invokes itself every 0.3
 * seconds, and each time it pops page numbers from a stack that StartDownload fills. Pages already
 * on disk are skipped at once; every other page starts a WWW coroutine that saves the image and
 * adds it to the count. Update sends the player to Splash once the count reaches 604.
 * CheckAndDownloadQuranDB compares the server's content version with the stored one and picks the
 * next scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class QuranImageDownloader : MonoBehaviour
{
    public GameObject downloadProgressSliderObj;
    public GameObject downloadProgressCaptionLabelObj;
	public GameObject sizeValueLabelObj;

    private const int TOTAL_QURAN_PAGES = 604;
	private const int MAX_PARALLEL_DOWNLOADS = 300;
	private const float TOTAL_IMAGES_SIZE_MB = 28f;

	private bool downloadStopped = false;

	private Stack<int> allPageNumbersStack;

	private int downloadedPages = 0;
	private int currentParallelDownloads = 0;

	private void UpdatePagesDownloadProgressSliderValue() {
		// Progress counts the pages popped so far; for example, 302 pages left gives 0.5, shown as
		// 50.00 and as 14.0 MB of 28.0 MB.
		float value = 1.0f*(TOTAL_QURAN_PAGES-allPageNumbersStack.Count)/TOTAL_QURAN_PAGES;
        downloadProgressSliderObj.GetComponent<Slider>().value = value;
		downloadProgressCaptionLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText("جاري تحميل صفحات القرآن ( "+(value*100).ToString("0.00")+" ٪ )");
		sizeValueLabelObj.GetComponent<Text>().text = "("+ (value*TOTAL_IMAGES_SIZE_MB).ToString("0.0")+" MB of "+TOTAL_IMAGES_SIZE_MB.ToString("0.0")+" MB)";
	}

	private void UpdateDBDownloadProgressSliderValue(float progress) {
		downloadProgressSliderObj.GetComponent<Slider>().value = progress;
		downloadProgressCaptionLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText("جاري تحميل قاعدة البيانات ( "+(progress*100).ToString("0.00")+" ٪ )");
		sizeValueLabelObj.GetComponent<Text>().text = "";
	}

	public void StartDownload()
	{
		downloadedPages = 0;
		downloadStopped = false;
		currentParallelDownloads = 0;

		allPageNumbersStack = new Stack<int>();

		// Pushing 604 down to 1 leaves page 1 on top, so pages are popped in ascending order.
		for(int i=TOTAL_QURAN_PAGES;i>=1;i--) {
			allPageNumbersStack.Push(i);
		}

		DownloadPageOrderer();
	}

	private void DownloadPageOrderer()
	{
		// A stopped download orders no more pages; StartDownload starts it again.
		if(downloadStopped) {
			return;
		}

		// Each tick starts at most one network download, and none once the in-flight count is
		// above MAX_PARALLEL_DOWNLOADS.
		if(allPageNumbersStack.Count > 0 && currentParallelDownloads <= MAX_PARALLEL_DOWNLOADS) {
			PopAndDownloadPage();
		}
		
		UpdatePagesDownloadProgressSliderValue();
		
		Invoke("DownloadPageOrderer",0.3f);
	}
	
	public void PopAndDownloadPage () {

		int pageNumber = allPageNumbersStack.Pop();

		// The helper returns a file URI, so LocalPath turns it back into a filesystem path.
		if(!File.Exists(new Uri(QuranImagesUtility.GetLocalPathForQuranPageImage(pageNumber)).LocalPath)) {
			WWW webSite = new WWW(QuranImagesUtility.GetURLForQuranPageImage(pageNumber));
			
			StartCoroutine(PageImageDownloadListener(webSite));
			currentParallelDownloads++;
		}
		else {
			// A page already on disk counts as downloaded and the next page is popped at once, so
			// a run of saved pages is passed over within a single tick.
			downloadedPages++;
			if(allPageNumbersStack.Count > 0) {
				PopAndDownloadPage();
			}
		}
	}

	public void StopDownload()
    {
        downloadStopped = true;
    }

    private IEnumerator PageImageDownloadListener(WWW www)
    {
        yield return www;
        if (www.error == null)
        {
            // The page number is read back from the URL's file name, because only the WWW object
            // reaches this coroutine.
            int pageNumber = QuranImagesUtility.GetQuranPageNumberFromURL(www.url);

            QuranImagesUtility.CreateMissingDirectoriesForQuranImages();
            File.WriteAllBytes(new Uri(QuranImagesUtility.GetLocalPathForQuranPageImage(pageNumber)).LocalPath, www.bytes);
			downloadedPages++;
         }
        else
        {
            Debug.Log("WWW Error: " + www.error);
            // Any failed page stops further ordering until StartDownload runs again.
            StopDownload();
        }

		www.Dispose();
		currentParallelDownloads--;
    }

	public IEnumerator CheckAndDownloadQuranDB() {

		int currentContentVersion = PlayerPrefsHelper.GetQuranDBContentVersion();
		int latestContentVersion = -1;
		bool connectionFailed = false;
		using (WWW contentVersionFetcher = new WWW(QuranDBConnect.contentVersionURL))
		{
			yield return contentVersionFetcher;
			
			//If URL fetch succeeded    
			if (String.IsNullOrEmpty(contentVersionFetcher.error) && Int32.TryParse(contentVersionFetcher.text, out latestContentVersion))
			{
				// Fetches the database when the server reports a newer version or when the local
				// file is missing, and updates the slider each frame until the fetch is done.
				if(latestContentVersion > currentContentVersion || !File.Exists(QuranDBConnect.QuranDBUnCompressedLocalPath)){

					downloadProgressCaptionLabelObj.SetActive(true);
					downloadProgressSliderObj.SetActive(true);
					sizeValueLabelObj.SetActive(true);

					using (WWW quranDBFetcher = new WWW(QuranDBConnect.quranDBURL))
					{
						while (!quranDBFetcher.isDone)
						{
							UpdateDBDownloadProgressSliderValue(quranDBFetcher.progress);

							yield return new WaitForEndOfFrame();
						}
						
						//If URL fetch succeeded    
						if (String.IsNullOrEmpty(quranDBFetcher.error))
						{
							//Save the fetched file to local path
							ZipUtil.ExtractZipFile(quranDBFetcher.bytes,Application.persistentDataPath);
						
						}
						else
						{
							connectionFailed = true;
						}
					}
				}
			}
			else
			{
				connectionFailed = true;
			}
		}

		// Read again so that the choice below uses whatever version is stored after the download
		// step.
		currentContentVersion = PlayerPrefsHelper.GetQuranDBContentVersion();

		// Goes to the main menu only if some version is stored and either the server was
		// unreachable or the stored version equals the latest one; for example, stored 3 and
		// latest 4 goes to Splash.
		if(currentContentVersion > 0 
		   && (connectionFailed || (latestContentVersion == currentContentVersion))) 
		{
			GoToMainMenuScene();
			yield break;
		}
		GoToSplashScreen();
	}

	private void GoToMainMenuScene()
	{
        Application.LoadLevel("MainMenu");
	}

    private void GoToSplashScreen()
    {
        Application.LoadLevel("Splash");
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (downloadedPages >= TOTAL_QURAN_PAGES)
        {
			GoToSplashScreen();
        }
    }
}
