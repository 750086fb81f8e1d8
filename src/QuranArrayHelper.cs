using newtanzil;

/// <summary>
/// Quran metadata: sura names and lengths, pages and quarter hizbs, and the aya ranges the
/// navigation items cover.
/// </summary>
public static class QuranArrayHelper
{
	public static readonly string[] SURA_NAMES_AR = TanzilData.SuraNames;
	public static readonly int[] SURA_NUM_AYAHS = TanzilData.SuraAyaCounts;

	/// <summary>
	/// One-based sura number at the start of each page, indexed by page minus one.
	/// </summary>
	public static readonly int[] PAGE_SURA_START = BuildPageSuraStart();

	/// <summary>
	/// Where each of the 240 quarter hizbs ends: just before the next one starts, the last at 114:6.
	/// </summary>
	public static readonly QuarterHizbEndInfo[] QUARTER_HIZB_END_INFO = BuildQuarterHizbEnds();

	static int[] BuildPageSuraStart()
	{
		int[] result = new int[TanzilData.PageStarts.Length / 2];
		for (int page = 0; page < result.Length; page++) {
			result[page] = TanzilData.PageStarts[2 * page];
		}
		return result;
	}

	static QuarterHizbEndInfo[] BuildQuarterHizbEnds()
	{
		QuarterHizbEndInfo[] result = new QuarterHizbEndInfo[TanzilData.QuarterHizbStarts.Length / 2];
		for (int quarter = 0; quarter < result.Length; quarter++) {
			AyaInfo end = (quarter == result.Length - 1) ? LastAya() :
				AppUtility.GetPreviousAyaInfoFromCurrent(StartOf(TanzilData.QuarterHizbStarts, quarter + 1));
			result[quarter] = new QuarterHizbEndInfo(end.suraNumber, end.ayaNumber);
		}
		return result;
	}

	static AyaInfo StartOf(int[] starts, int index)
	{
		AyaInfo info = new AyaInfo();
		info.suraNumber = starts[2 * index];
		info.ayaNumber = starts[2 * index + 1];
		return info;
	}

	static AyaInfo LastAya()
	{
		AyaInfo info = new AyaInfo();
		info.suraNumber = 114;
		info.ayaNumber = SURA_NUM_AYAHS[113];
		return info;
	}

	static AyaRange PageRange(int pageIndex)
	{
		AyaRange range = new AyaRange();
		range.startAyaInfo = StartOf(TanzilData.PageStarts, pageIndex);
		range.endAyaInfo = (pageIndex == PAGE_SURA_START.Length - 1) ? LastAya() :
			AppUtility.GetPreviousAyaInfoFromCurrent(StartOf(TanzilData.PageStarts, pageIndex + 1));
		return range;
	}

	/// <summary>
	/// Zero-based quarter hizbs first to last, both inclusive.
	/// </summary>
	static AyaRange QuarterHizbsRange(int firstQuarter, int lastQuarter)
	{
		AyaRange range = new AyaRange();
		range.startAyaInfo = StartOf(TanzilData.QuarterHizbStarts, firstQuarter);
		range.endAyaInfo.suraNumber = QUARTER_HIZB_END_INFO[lastQuarter].suraNumber;
		range.endAyaInfo.ayaNumber = QUARTER_HIZB_END_INFO[lastQuarter].ayaNumber;
		return range;
	}

	/// <summary>
	/// The zero-based index-th page, sura, quarter hizb, half hizb, hizb or juz, by the current
	/// categorize type; the daily plan counts pages.
	/// </summary>
	public static AyaRange GetAyaRangeFromGeneralIndex(int index)
	{
		switch (GameManager.Instance().categorizeType) {
		case CategorizeType.BySura:
			AyaRange range = new AyaRange();
			range.startAyaInfo.suraNumber = index + 1;
			range.startAyaInfo.ayaNumber = 1;
			range.endAyaInfo.suraNumber = index + 1;
			range.endAyaInfo.ayaNumber = SURA_NUM_AYAHS[index];
			return range;
		case CategorizeType.ByQuarterHizb:
			return QuarterHizbsRange(index, index);
		case CategorizeType.ByHalfHizb:
			return QuarterHizbsRange(2 * index, 2 * index + 1);
		case CategorizeType.ByHizb:
			return QuarterHizbsRange(4 * index, 4 * index + 3);
		case CategorizeType.ByJuz:
			return QuarterHizbsRange(8 * index, 8 * index + 7);
		default:
			return PageRange(index);
		}
	}

	/// <summary>
	/// One-based page holding the aya: the last page that starts at or before it.
	/// </summary>
	public static int GetPageNumberFromSuraAya(int suraNumber, int ayaNumber)
	{
		AyaInfo info = new AyaInfo();
		info.suraNumber = suraNumber;
		info.ayaNumber = ayaNumber;
		int page = 1;
		while (page < PAGE_SURA_START.Length
			&& AppUtility.AyaTotalRank(StartOf(TanzilData.PageStarts, page)) <= AppUtility.AyaTotalRank(info)) {
			page++;
		}
		return page;
	}

	public static AyaRange GetPageRangeForAyaInfo(AyaInfo info)
	{
		return PageRange(GetPageNumberFromSuraAya(info.suraNumber, info.ayaNumber) - 1);
	}
}
