/*
 * Reads verse text, word meanings, tafseer and a content version from a local SQLite file through
 * SqliteDatabase, and returns them as small serializable structs keyed by sura and aya number.
 * InitializeQuranDocument has to run before any query, since every query goes through the quranDB
 * field it sets. Range queries rank each row as 1000*sura+aya in SQL and compare that rank against
 * bounds from AppUtility.AyaTotalRank. The tafseer table that gets queried is chosen by the
 * current user's TafseerIndex.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public struct AyaInfo 
{
	public int suraNumber;
	public int ayaNumber;

	/// <summary>
	/// Two verses match only when both the sura number and the aya number are equal.
	/// </summary>
	public bool EqualsAya(AyaInfo info) {
		return (info.ayaNumber == this.ayaNumber && info.suraNumber == this.suraNumber);
	}
}

/// <summary>
/// The range queries below treat both ends as inclusive.
/// </summary>
[Serializable]
public struct AyaRange
{
	public AyaInfo startAyaInfo;
	public AyaInfo endAyaInfo;
}

[Serializable]
public struct QuranAya
{
	public AyaInfo ayaInfo;
	public string ayaText;
}

[Serializable]
public struct AyaWordMeaning
{
	public AyaInfo ayaInfo;
	public string word;
	public string wordMeaning;
}

[Serializable]
public struct AyaTafseer
{
	public AyaInfo ayaInfo;
	public string tafseer;
}

[Serializable]
public struct TafseerDBInfo
{
	public string id;
	public string nameEN;
	public string nameAR;

	public TafseerDBInfo(string id,string nameEN,string nameAR)
	{
		this.id = id;
		this.nameEN = nameEN;
		this.nameAR = nameAR;
	}
}

public class QuranDBConnect
{
	/// <summary>
	/// The downloader checks this path to decide whether the database must be fetched, and it
	/// unpacks the zip into the same persistentDataPath folder.
	/// </summary>
	public static string QuranDBUnCompressedLocalPath {
		get { return Application.persistentDataPath+"/quran.db"; }
	}

	public static string quranDBURL = "http://storage.example/strg/quran_db/quran.db.zip";
	public static string contentVersionURL = "http://storage.example/strg/quran_db/content_version";

	/// <summary>
	/// TafseerIndex selects an entry here, so it must be 0 or 1; GetTafseerForAya uses each id as a
	/// table name.
	/// </summary>
	public static TafseerDBInfo[] allTafseerInfo = {
		new TafseerDBInfo("tafseer_muyassar","AL  Tafseer  AL Muyassar","التفسير الميسر"),
		new TafseerDBInfo("tafseer_saadi","Tafseer  AL Saadi","تفسير السعدي")
	};

	private SqliteDatabase quranDB;
	
	public QuranDBConnect()
	{
		
	}
	
	public void InitializeQuranDocument()
	{
		quranDB = new SqliteDatabase("quran.db");

	}

	public QuranAya[] GetAllAyahsForAyaRange(AyaRange range)
	{
		// Selects rows whose rank lies between the two bounds; for example, sura 2 aya 255 ranks
		// 2255 in the SQL expression, and the ranks stay in order while aya numbers are below
		// 1000.
		DataTable ayahsTable = quranDB.ExecuteQuery("SELECT * FROM verses WHERE (1000*c0sura+c1ayah) >="+Convert.ToString(AppUtility.AyaTotalRank(range.startAyaInfo))
		                                              +" AND (1000*c0sura+c1ayah) <="+Convert.ToString(AppUtility.AyaTotalRank(range.endAyaInfo)));

		// The results keep the order in which the query returns rows, since no ORDER BY is given.
		QuranAya[] result = new QuranAya[ayahsTable.Rows.Count];
		for(int i=0;i<ayahsTable.Rows.Count;i++) {

			result[i].ayaInfo.suraNumber = Convert.ToInt32(ayahsTable[i]["c0sura"]);
			result[i].ayaInfo.ayaNumber = Convert.ToInt32(ayahsTable[i]["c1ayah"]);
			result[i].ayaText = ayahsTable[i]["c2text"].ToString();
		
		}
		return result;
	}

	public string GetAyahTextForAyah(int suraNum,int ayahNum)
	{
		DataTable ayahsTable = quranDB.ExecuteQuery("SELECT * FROM verses WHERE c0sura="+Convert.ToString(suraNum) +" AND c1ayah="+Convert.ToString(ayahNum));

		// Only the first row is used, and the query is expected to find the verse.
		return ayahsTable[0]["c2text"].ToString();
	}

	public List<AyaWordMeaning> GetWordsMeaningsForAyaInfo(AyaInfo info)
	{
		DataTable wordsTable = quranDB.ExecuteQuery("SELECT * FROM quran_meanings WHERE sura_number="+Convert.ToString(info.suraNumber) +" AND aya_number="+Convert.ToString(info.ayaNumber));
		
		List<AyaWordMeaning> wordsList = new List<AyaWordMeaning>(wordsTable.Rows.Count);

		int i;
		// One struct is reused across the loop; each Add stores a copy, because AyaWordMeaning is
		// a value type.
		AyaWordMeaning wordMeaning = default(AyaWordMeaning);
		for(i=0;i<wordsTable.Rows.Count;i++) {
			wordMeaning.ayaInfo.suraNumber = info.suraNumber;
			wordMeaning.ayaInfo.ayaNumber = info.ayaNumber;
			wordMeaning.word = wordsTable[i]["word"].ToString();
			wordMeaning.wordMeaning = wordsTable[i]["meaning"].ToString();
			
			wordsList.Add(wordMeaning);
		}

		return wordsList;
	}
	
	public AyaWordMeaning[] GetWordsMeaningsForAyaRange(AyaRange range)
	{
		DataTable wordsTable = quranDB.ExecuteQuery("SELECT * FROM quran_meanings WHERE (1000*sura_number+aya_number) >="+Convert.ToString(AppUtility.AyaTotalRank(range.startAyaInfo))
		                                            +" AND (1000*sura_number+aya_number) <="+Convert.ToString(AppUtility.AyaTotalRank(range.endAyaInfo)));

		// Each meaning row gives one element, so a verse with several words gives several
		// elements.
		AyaWordMeaning[] result = new AyaWordMeaning[wordsTable.Rows.Count];
		for(int i=0;i<wordsTable.Rows.Count;i++) {
			result[i].ayaInfo.suraNumber = Convert.ToInt32(wordsTable[i]["sura_number"]);
			result[i].ayaInfo.ayaNumber = Convert.ToInt32(wordsTable[i]["aya_number"]);
			result[i].word = wordsTable[i]["word"].ToString();
			result[i].wordMeaning = wordsTable[i]["meaning"].ToString();	
		}
		
		return result;
	}

	public int NumWordsMeaningsDistinctAyasForAyaRange(AyaRange range) {
		// Counts the verses that have at least one meaning row, counting each sura and aya pair
		// once.
		DataTable wordsTable = quranDB.ExecuteQuery("SELECT distinct sura_number, aya_number FROM quran_meanings WHERE (1000*sura_number+aya_number) >="+Convert.ToString(AppUtility.AyaTotalRank(range.startAyaInfo))
		                                            +" AND (1000*sura_number+aya_number) <="+Convert.ToString(AppUtility.AyaTotalRank(range.endAyaInfo)));
		return wordsTable.Rows.Count;
	}

	public string GetCurrentTafseerTitle() {
		return allTafseerInfo[GameManager.Instance().currentUserInfo.TafseerIndex].nameAR;
	}

	public AyaTafseer GetTafseerForAya(int suraNum,int ayaNum)
	{
		// The table name comes from the fixed allTafseerInfo ids and is picked by the user's
		// TafseerIndex.
		string tafTable = allTafseerInfo[GameManager.Instance().currentUserInfo.TafseerIndex].id;
		
		DataTable tafseerTable = quranDB.ExecuteQuery("SELECT * FROM "+tafTable+" WHERE c0sura="+Convert.ToString(suraNum) +" AND c1ayah="+Convert.ToString(ayaNum));

		AyaTafseer result;
		result = new AyaTafseer();
		result.ayaInfo.suraNumber = suraNum;
		result.ayaInfo.ayaNumber = ayaNum;
		// Expects at least one row for the verse and takes the first.
		result.tafseer = tafseerTable[0]["c2text"].ToString();

		return result;
	}

	public int GetCurrentContentVersion()
	{
		// Zero is returned when the table has no rows or when the query throws.
		int version = 0;

		try{
			DataTable versionTable = quranDB.ExecuteQuery("SELECT * FROM content_version");
			
			if(versionTable.Rows != null && versionTable.Rows.Count > 0) {
				version = Convert.ToInt32(versionTable[0]["version"]);
			}
		}
		catch(Exception){
			//Some one was edited the DB resources and the version table went missing , so reset the last download db content version so it forces redownload again
			version = 0;
		}

		return version;
	}


}
