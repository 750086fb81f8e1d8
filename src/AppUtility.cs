/*
 * Static helpers shared by the screens. They size word-wrapped text from the screen width and the
 * user's font factor, and build Arabic button and label strings from the sura and page tables in
 * QuranArrayHelper. They also order and step through aya positions by sura and aya number, and
 * strip Arabic marks from text. Several of them read shared state through GameManager.Instance().
 */
using UnityEngine;
using System;
using newtanzil;



public static class AppUtility {

	
	/// <summary>
	/// This is computed once, on the class's first use, from the font size factor held at that
	/// moment, so later changes to the factor don't reach it. A factor of 1 gives 1.0 and a factor
	/// of 4 gives 1/8, so larger fonts fit fewer characters per line.
	/// </summary>
	private static readonly float fontSizeWordWrapFactor = 1.0f / Mathf.Pow(GameManager.Instance().currentUserInfo.FontSizeFactor, 1.5f); 
	
	public static int AyahContentsMaxLineLength 
	{
		
		get 
		{ 
			// A 480 pixel wide screen gets 27 characters, plus 0.07 per extra pixel, scaled and
			// truncated. A width of 1080 at factor 1 gives 27 + 600*0.07 = 69. Widths under 480
			// lower the count.
			return (int)( fontSizeWordWrapFactor * (27 + (Screen.width-480)*0.07f) ); 
		}
	}

	public static int PostMemorizeInstructionsMaxLineLength 
	{ 
		get 
		{
			// This uses the same scheme with a base of 44 and 0.1 per pixel above 480.
			return (int)( fontSizeWordWrapFactor * (44 + (Screen.width-480)*0.1f) ); 
		}
	}

	public static int WordsMeaningMaxLineLength 
	{ 
		get 
		{
			// The base is 30, with 0.07 per pixel above 480.
			return (int)( fontSizeWordWrapFactor * (30 + (Screen.width-480)*0.07f) ); 
		}
	}


	
	/// <summary>
	/// The index is zero-based. While a start or end sura is being picked, it yields that sura's
	/// Arabic name. In every other mode it yields the one-based number index+1.
	/// </summary>
	public static string PlanSuraAyaButtonString(int index)
	{
		var str = ""; 
		switch ( GameManager.Instance().dailyPlanUserSelectingType ) {
		case DailyPlanUserSelectingType.UserSelectingStartSura:
		case DailyPlanUserSelectingType.UserSelectingEndSura:
			str = QuranArrayHelper.SURA_NAMES_AR[index];
			break;
		case DailyPlanUserSelectingType.UserSelectingEndAya:
			str = Convert.ToString(index+1);
			break;
		default:
			str = Convert.ToString(index+1);
			break;
		}
		return str;
	}

	public static string PlanPageButtonString(int pageNo)
	{
		// pageNo is one-based, and PAGE_SURA_START holds a one-based sura number per page, so both
		// are shifted down by one to index the tables.
		return "صفحة " + ")" + Convert.ToString(pageNo) + "(" + " سورة " + QuranArrayHelper.SURA_NAMES_AR[ QuranArrayHelper.PAGE_SURA_START[pageNo-1] - 1];
	}


	public static string PlanPageSelectButtonString(int pageNo)
	{
		return Convert.ToString(pageNo) + " )" + QuranArrayHelper.SURA_NAMES_AR[ QuranArrayHelper.PAGE_SURA_START[pageNo-1] - 1] + "(";
	}

	/// <summary>
	/// This gives an aya's zero-based position across the whole text by summing the aya counts of
	/// every earlier sura and then adding ayaNumber-1. For sura 3, aya 5 the result is
	/// SURA_NUM_AYAHS[0] + SURA_NUM_AYAHS[1] + 4.
	/// </summary>
	public static int AyaCumulativeIndexForAyaInfo(AyaInfo ayaInfo)
	{
		int cumulativeIndex = 0;
		for ( int i=0; i<ayaInfo.suraNumber-1; i++ )
		{
			cumulativeIndex += QuranArrayHelper.SURA_NUM_AYAHS[ i ];
		}
		cumulativeIndex += ayaInfo.ayaNumber-1;
		return cumulativeIndex;
	}

	public static int AyaTotalRank(AyaInfo info)
	{
		// This produces one sortable key, and the ordering holds while ayaNumber stays under 1000.
		// Sura 2, aya 255 gives 2255, which sorts before sura 3, aya 1 at 3001.
		return (info.suraNumber * 1000) + info.ayaNumber;
	}

	public static AyaInfo MinimumAyaRange(AyaInfo ayaInfo1, AyaInfo ayaInfo2) 
	{
		// On equal ranks the second argument is returned, and MaximumAyaRange does the same.
		if ( AyaTotalRank(ayaInfo1) < AyaTotalRank(ayaInfo2) ) {
			return ayaInfo1;
		}
		return ayaInfo2;
	}
	
	public static AyaInfo MaximumAyaRange(AyaInfo ayaInfo1, AyaInfo ayaInfo2) 
	{
		if ( AyaTotalRank(ayaInfo1) > AyaTotalRank(ayaInfo2) ) {
			return ayaInfo1;
		}
		return ayaInfo2;
	}


	public static void CreateToast(GameObject toasObj, string msg)
	{
		// A message sent while the toast object is still active is dropped.
		if ( !(toasObj.activeSelf) ) {
			toasObj.SetActive(true);
			toasObj.GetComponent<ToastManager>().ShowMessage(msg);
		}
	}


	/// <summary>
	/// This builds an ordinal word for 1 to 99; for 100 and above it returns the digits. 11 has its
	/// own first word, while 12 to 19 use basicArabicWords[number-11] plus the shared second word.
	/// From 20 on, the unit word is joined to tensArabicWords[number/10-2], with the special first
	/// word used when the unit is 1. For 23 it gives basicArabicWords[2] + " و" +
	/// tensArabicWords[0].
	/// </summary>
	public static string GetArabicOrderedNumberInWords(int number)
	{
		string result = number.ToString();
		string[] basicArabicWords = new string[] {"الأول", "الثاني", "الثالث", "الرابع", "الخامس", "السادس", "السابع", "الثامن", "التاسع", "العاشر"};
		string arabicWordFirst = "الحادي";
		string arabicWordSecond = "عشر";
		string[] tensArabicWords = new string[] { "العشرون", "الثلاثون", "الأربعون", "الخمسون", "الستون", "السبعون", "الثمانون", "التسعون"};
		if ( number <= 10 ) {
			result = basicArabicWords[number-1];
		} else if ( number < 20 ) {
			if ( number == 11 ) {
				result = arabicWordFirst + " " + arabicWordSecond;
			} else {
				result = basicArabicWords[number-11] + " " + arabicWordSecond;
			}
		} else if ( number < 100 ) {
			if ( number%10 == 0 ) {
				result = tensArabicWords[number/10-2];
			} else if ( number%10 == 1 ) {
				result = arabicWordFirst + " و" + tensArabicWords[number/10-2];
			} else {
				result = basicArabicWords[number%10-1] + " و" + tensArabicWords[number/10-2];
			}
		}
		return result;
	}


	/// <summary>
	/// At sura 1, aya 1 a copy of the input position is returned. Aya 1 of any later sura steps
	/// back to the previous sura's last aya, taken from SURA_NUM_AYAHS.
	/// </summary>
	public static AyaInfo GetPreviousAyaInfoFromCurrent(AyaInfo currentAyaInfo)
	{
		AyaInfo prevAyaInfo = new AyaInfo();

		if ( currentAyaInfo.suraNumber == 1 && currentAyaInfo.ayaNumber == 1 ) {
			prevAyaInfo.suraNumber = currentAyaInfo.suraNumber;
			prevAyaInfo.ayaNumber = currentAyaInfo.ayaNumber;
		} else if ( currentAyaInfo.ayaNumber > 1 ) {
			prevAyaInfo.suraNumber = currentAyaInfo.suraNumber;
			prevAyaInfo.ayaNumber = currentAyaInfo.ayaNumber - 1;
		} else {
			prevAyaInfo.suraNumber = currentAyaInfo.suraNumber - 1;
			prevAyaInfo.ayaNumber = QuranArrayHelper.SURA_NUM_AYAHS[prevAyaInfo.suraNumber-1]; 
		}
		return prevAyaInfo;
	}
	
	public static AyaInfo GetNextAyaInfoFromCurrent(AyaInfo currentAyaInfo)
	{
		AyaInfo nextAyaInfo = new AyaInfo();

		// At sura 114, aya 6 a copy of the input position is returned. Once ayaNumber reaches its
		// sura's count, the next position is aya 1 of the following sura.
		if ( currentAyaInfo.suraNumber == 114 && currentAyaInfo.ayaNumber == 6 ) {
			nextAyaInfo.suraNumber = currentAyaInfo.suraNumber;
			nextAyaInfo.ayaNumber = currentAyaInfo.ayaNumber;
		} else if ( currentAyaInfo.ayaNumber < QuranArrayHelper.SURA_NUM_AYAHS[currentAyaInfo.suraNumber-1] ) {
			nextAyaInfo.suraNumber = currentAyaInfo.suraNumber;
			nextAyaInfo.ayaNumber = currentAyaInfo.ayaNumber + 1;
		} else {
			nextAyaInfo.suraNumber = currentAyaInfo.suraNumber + 1;
			nextAyaInfo.ayaNumber = 1; 
		}
		return nextAyaInfo;
	}

	public static string GetTafseerFinalStringForSuraAya(int sura, int aya)
	{
		AyaTafseer ayaTafseer = GameManager.Instance().quranDB.GetTafseerForAya(sura, aya);
		// sura and aya are one-based. The result is the sura name and aya number, then the aya
		// text between braces, then the tafseer after a blank line.
		return (QuranArrayHelper.SURA_NAMES_AR[sura-1] + " ( " + aya.ToString() + " ) \n " + " } " + GameManager.Instance().quranDB.GetAyahTextForAyah(sura, aya) + " { \n \n " + ayaTafseer.tafseer);
	}

	public static string GetCurrentTafseerTitle()
	{
		return GameManager.Instance().quranDB.GetCurrentTafseerTitle();
	}

	/// <summary>
	/// The text is wrapped first, then the wrapped result is read back from the Text component and
	/// edited. A line with the aya number goes on top, " } " closes the first line, and " {" opens
	/// the last line. numLines counts the added top line.
	/// </summary>
	public static void SetAyaLabelHelperText(CYVEVEXLabelHelper ayaLabelHelper, string ayaText, int ayaNumber)
	{
		ayaLabelHelper.SetWrappedUnicodeText(ayaText, AyahContentsMaxLineLength, true);
		var txt = ayaLabelHelper.GetComponent<UnityEngine.UI.Text>().text;
		var firstNewLine = txt.IndexOf("\n");
		if (firstNewLine == -1)
		{
			// A result without a line break gets both braces around the whole text.
			txt = " ( " + ayaNumber.ToString() + " \n {" + txt + " } ";
		}
		else
		{
			txt = txt.Insert(firstNewLine, " } ");
			txt = " ( " + ayaNumber.ToString() + " \n " + txt;
			var lastNewLine = txt.LastIndexOf("\n");
			txt = txt.Insert(lastNewLine + 1, " {");
		}

		ayaLabelHelper.GetComponent<UnityEngine.UI.Text>().text = txt;
		ayaLabelHelper.numLines += 1;
	}

	/// <summary>
	/// This works like SetAyaLabelHelperText, except that no opening " {" is ever added.
	/// </summary>
	public static void SetAyaLabelHelperTextForAnsweredWords(CYVEVEXLabelHelper ayaLabelHelper, string ayaText, int ayaNumber) {
		ayaLabelHelper.SetWrappedUnicodeText(ayaText, AyahContentsMaxLineLength, true);
		var txt = ayaLabelHelper.GetComponent<UnityEngine.UI.Text>().text;
		var firstNewLine = txt.IndexOf("\n");
		if (firstNewLine == -1)
		{
			txt = " ( " + ayaNumber.ToString() + " \n " + txt + " } ";
		}
		else
		{
			txt = txt.Insert(firstNewLine, " } ");
			txt = " ( " + ayaNumber.ToString() + " \n " + txt;
		}

		ayaLabelHelper.GetComponent<UnityEngine.UI.Text>().text = txt;
		ayaLabelHelper.numLines += 1;
	}

	/// <summary>
	/// This removes the Arabic combining marks U+064B to U+065F and U+0670, the Quranic annotation
	/// signs U+0610 to U+061A and U+06D6 to U+06ED, and the tatweel U+0640.
	/// </summary>
	public static string normalizeText(string input)
	{
		if (string.IsNullOrEmpty(input))
			return input;

		input = input.Replace("\u0610", "");
		input = input.Replace("\u0611", "");
		input = input.Replace("\u0612", "");
		input = input.Replace("\u0613", "");
		input = input.Replace("\u0614", "");
		input = input.Replace("\u0615", "");
		input = input.Replace("\u0616", "");
		input = input.Replace("\u0617", "");
		input = input.Replace("\u0618", "");
		input = input.Replace("\u0619", "");
		input = input.Replace("\u061A", "");
		input = input.Replace("\u06D6", "");
		input = input.Replace("\u06D7", "");
		input = input.Replace("\u06D8", "");
		input = input.Replace("\u06D9", "");
		input = input.Replace("\u06DA", "");
		input = input.Replace("\u06DB", "");
		input = input.Replace("\u06DC", "");
		input = input.Replace("\u06DD", "");
		input = input.Replace("\u06DE", "");
		input = input.Replace("\u06DF", "");
		input = input.Replace("\u06E0", "");
		input = input.Replace("\u06E1", "");
		input = input.Replace("\u06E2", "");
		input = input.Replace("\u06E3", "");
		input = input.Replace("\u06E4", "");
		input = input.Replace("\u06E5", "");
		input = input.Replace("\u06E6", "");
		input = input.Replace("\u06E7", "");
		input = input.Replace("\u06E8", "");
		input = input.Replace("\u06E9", "");
		input = input.Replace("\u06EA", "");
		input = input.Replace("\u06EB", "");
		input = input.Replace("\u06EC", "");
		input = input.Replace("\u06ED", "");
		input = input.Replace("\u0640", "");
		input = input.Replace("\u064B", "");
		input = input.Replace("\u064C", "");
		input = input.Replace("\u064D", "");
		input = input.Replace("\u064E", "");
		input = input.Replace("\u064F", "");
		input = input.Replace("\u0650", "");
		input = input.Replace("\u0651", "");
		input = input.Replace("\u0652", "");
		input = input.Replace("\u0653", "");
		input = input.Replace("\u0654", "");
		input = input.Replace("\u0655", "");
		input = input.Replace("\u0656", "");
		input = input.Replace("\u0657", "");
		input = input.Replace("\u0658", "");
		input = input.Replace("\u0659", "");
		input = input.Replace("\u065A", "");
		input = input.Replace("\u065B", "");
		input = input.Replace("\u065C", "");
		input = input.Replace("\u065D", "");
		input = input.Replace("\u065E", "");
		input = input.Replace("\u065F", "");
		input = input.Replace("\u0670", "");
		return input;
	}

}
