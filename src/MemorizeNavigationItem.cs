/*
 * Describes one entry of the memorization list: a title, an aya range, and memorize and
 * understanding levels stored as fractions. CalculateMemorizeAndUnderstandingLevels recomputes
 * both levels from the current user's per-aya result arrays over the range, so rangeOfAyas must be
 * set before it is called.
 */
using UnityEngine;

public class MemorizeNavigationItem {

	private string title;
	private float memorizeLevel;
	private float understandingLevel;
	public AyaRange rangeOfAyas;

	public string Title {
		set{title = value;}
		get{return title;}
	}

	public float MemorizeLevel {
		set{memorizeLevel = value;}
		get{return memorizeLevel;}
	}

	public float UnderstandingLevel {
		set{understandingLevel = value;}
		get{return understandingLevel;}
	}

	// Aya Results
	public void CalculateMemorizeAndUnderstandingLevels() {

		// Both results arrays are indexed by cumulative aya index, and the loop includes both ends
		// of the range.
		int startAyaCumulativeIndex = AppUtility.AyaCumulativeIndexForAyaInfo(rangeOfAyas.startAyaInfo);
		int endAyaCumulativeIndex = AppUtility.AyaCumulativeIndexForAyaInfo(rangeOfAyas.endAyaInfo);
		int savedMemorizedAyas = 0;
		int savedUnderstoodAyahs = 0;
		UserInfo currentUserInfo = GameManager.Instance().currentUserInfo;
		for (int ayaCumulativeIndex = startAyaCumulativeIndex; ayaCumulativeIndex <= endAyaCumulativeIndex; 
			ayaCumulativeIndex++) {

			if (currentUserInfo.ayaMemorizeResults[ayaCumulativeIndex]) 
				savedMemorizedAyas += 1;

			if (currentUserInfo.ayaUnderstandingResults[ayaCumulativeIndex]) 
				savedUnderstoodAyahs += 1;
		}

		// The range is inclusive: cumulative indices 10 to 14 hold 5 ayas, so 3 memorized gives
		// 0.6.
		memorizeLevel = (float)savedMemorizedAyas / (float)(endAyaCumulativeIndex - startAyaCumulativeIndex + 1);
		// Understanding is divided by the database's count of distinct ayas with word meanings in
		// the range, not by the range length.
		understandingLevel = (float)savedUnderstoodAyahs / (float)GameManager.Instance().quranDB.NumWordsMeaningsDistinctAyasForAyaRange(rangeOfAyas);
	}
}
