using System.IO;
using UnityEngine;

/// <summary>
/// A reciter whose aya recordings are served under folderName, one file per aya.
/// </summary>
public class Reciter
{
	public string folderName;
	public string nameAr;

	public Reciter(string folderName, string nameAr)
	{
		this.folderName = folderName;
		this.nameAr = nameAr;
	}
}

/// <summary>
/// The reciters, where their aya files are served and where they are kept once downloaded.
/// </summary>
public static class RecitersUtility
{
	public static string recitersBaseURL = "http://www.everyayah.com/data/";

	public static Reciter[] allReciters = {
		new Reciter("Saood_ash-Shuraym_64kbps", "سعود الشريم"),
		new Reciter("Alafasy_64kbps", "مشاري العفاسي"),
		new Reciter("Husary_64kbps", "محمود خليل الحصري"),
		new Reciter("Abdul_Basit_Murattal_64kbps", "عبد الباسط عبد الصمد"),
		new Reciter("Minshawy_Murattal_128kbps", "محمد صديق المنشاوي")
	};

	/// <summary>
	/// The user's own reciter inside the user screens, otherwise the reciter chosen for downloads.
	/// </summary>
	public static Reciter GetCurrentReciter()
	{
		if (GameManager.Instance().considerUserReciter) {
			return allReciters[GameManager.Instance().currentUserInfo.GetCurrentReciterIndex()];
		}
		return allReciters[PlayerPrefsHelper.GetSelectedReciterIndexToDownload()];
	}

	/// <summary>
	/// Sura and aya zero padded to three digits each; sura 2, aya 7 give 002007.mp3.
	/// </summary>
	static string GetAyahFileName(int suraNum, int ayahNum)
	{
		return suraNum.ToString("000") + ayahNum.ToString("000") + ".mp3";
	}

	public static string GetURLForAyah(int suraNum, int ayahNum)
	{
		return recitersBaseURL + GetCurrentReciter().folderName + "/" + GetAyahFileName(suraNum, ayahNum);
	}

	public static string GetCurrentReciterDirectoryPath()
	{
		return Application.persistentDataPath + "/reciters/" + GetCurrentReciter().folderName;
	}

	public static string GetLocalPathForAyah(int suraNum, int ayahNum)
	{
		return GetCurrentReciterDirectoryPath() + "/" + GetAyahFileName(suraNum, ayahNum);
	}

	public static void CreateMissingDirectoriesForCurrentReciter()
	{
		Directory.CreateDirectory(GetCurrentReciterDirectoryPath());
	}

	/// <summary>
	/// True when every aya file of the sura is on disk.
	/// </summary>
	public static bool IsSuraDownloaded(int suraNum)
	{
		for (int aya = 1; aya <= QuranArrayHelper.SURA_NUM_AYAHS[suraNum - 1]; aya++) {
			if (!File.Exists(GetLocalPathForAyah(suraNum, aya))) {
				return false;
			}
		}
		return true;
	}
}
