/*
 * Downloads reciter audio one aya at a time for a list of sura numbers, reporting progress,
 * completion or stopping to a ReciterSettingsManager. StartDownload resets state and calls
 * DownloadNextSura, which advances through the list and starts each sura at aya 1.
 * DowanloadNextAya requests each locally missing file through WWW; a coroutine saves it and
 * schedules the next aya 0.3 s later. Existing files are skipped at once, and a request error or
 * StopDownload ends the run at the next aya step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class RecitersDownloader : MonoBehaviour {

	private ReciterSettingsManager reciterSettingsManager;
	private List<int> suraNumbersToDownload;
	private int currentSuraNumbersListDownloadingIndex;
	private int currentAyaDownloadingNumber;
	private bool downloadStopped;

	private WWW www;

	public void StartDownload(ReciterSettingsManager reciterSettingsManager, List<int> suraNumbersToDownload) {

		// -1 so the first increment in DownloadNextSura lands on index 0.
		currentSuraNumbersListDownloadingIndex = -1;
		downloadStopped = false;
		this.reciterSettingsManager = reciterSettingsManager;
		this.suraNumbersToDownload = suraNumbersToDownload;
		DownloadNextSura();
	}

	public void StopDownload() {

		downloadStopped = true;
	}

	public void DownloadNextSura() {
	
		currentSuraNumbersListDownloadingIndex++;
		if (currentSuraNumbersListDownloadingIndex < suraNumbersToDownload.Count) {

			// 0 because DowanloadNextAya increments before use, making ayas 1-based.
			currentAyaDownloadingNumber = 0;
			DowanloadNextAya();
		} else {

			reciterSettingsManager.RecitersDownloaderFinished();
		}
	}

	public void DowanloadNextAya() {

		if (downloadStopped) {

			reciterSettingsManager.RecitersDownloaderStopped();
			return;
		}

		currentAyaDownloadingNumber++;
		reciterSettingsManager.RecitersDownloaderCurrentDownloadingStatus(
			suraNumbersToDownload[currentSuraNumbersListDownloadingIndex], currentAyaDownloadingNumber);
		// SURA_NUM_AYAHS is indexed by sura number minus one.
		if ((currentAyaDownloadingNumber <= (QuranArrayHelper.SURA_NUM_AYAHS[suraNumbersToDownload[currentSuraNumbersListDownloadingIndex]-1]))) {
			
			RequestAndSaveAyaFile();
		} else {
			// change sura
			DownloadNextSura();
		}
	}

	void RequestAndSaveAyaFile() {

		if (!File.Exists(RecitersUtility.GetLocalPathForAyah(
				suraNumbersToDownload[currentSuraNumbersListDownloadingIndex], currentAyaDownloadingNumber))) {

			www = new WWW(RecitersUtility.GetURLForAyah(
				suraNumbersToDownload[currentSuraNumbersListDownloadingIndex], currentAyaDownloadingNumber));
			StartCoroutine(AyaDownloadListener(www));

		} else {
			// An existing file moves on immediately, recursing with no delay.
			DowanloadNextAya();
		}
	}

	IEnumerator AyaDownloadListener(WWW www) {

		yield return www;
	
		if (www.error == null) {

			RecitersUtility.CreateMissingDirectoriesForCurrentReciter();

			File.WriteAllBytes(RecitersUtility.GetLocalPathForAyah(
				suraNumbersToDownload[currentSuraNumbersListDownloadingIndex], currentAyaDownloadingNumber), www.bytes);
		} else {
			Debug.Log("WWW Error: "+ www.error);

			// Sets the stop flag, so the scheduled DowanloadNextAya reports stopped instead of
			// continuing.
			StopDownload();
		}
		www.Dispose();

		Invoke("DowanloadNextAya", 0.3f);
	}

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}
}
