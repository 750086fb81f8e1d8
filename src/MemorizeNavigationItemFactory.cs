/*
 * Builds the list of memorization navigation items for the categorize type chosen on GameManager.
 * For every type except the daily plan, item n covers division n, with its aya range taken from
 * QuranArrayHelper and its Arabic title composed here. For the daily plan, items walk the plan's
 * page span forward or backward. The first and last items are trimmed to the chosen start and end
 * ayas. Revision items are then interleaved: a last-five-pages revision after each page, four more
 * after the final page, and three rounds of half-block revisions after every 23 pages and after
 * any shorter tail.
 */
using UnityEngine;
using System.Collections.Generic;

public static class MemorizeNavigationItemFactory {

	/// <summary>
	/// Block size, in daily-plan items, after which the half-block revision rounds are inserted.
	/// </summary>
	const int MAX_PAGES_PER_JUZ = 23;

	static int GetMemorizeNavigationItemsCount() {

		// The daily-plan count is the inclusive page span in either direction, capped at 140:
		// pages 10 to 3 give 8. A type not listed leaves 0, which yields an empty list.
		int count = 0;
		switch (GameManager.Instance().categorizeType) {
		case CategorizeType.ByDailyPlan:
			count = Mathf.Min(140, 
				Mathf.Abs(GameManager.Instance().currentUserInfo.DailyPlanEndPage - GameManager.Instance().currentUserInfo.DailyPlanStartPage) + 1);
			break;
		case CategorizeType.BySura:
			count = 114;
			break;
		case CategorizeType.ByPage:
			count = 604;
			break;
		case CategorizeType.ByQuarterHizb:
			count = 240;
			break;
		case CategorizeType.ByHalfHizb:
			count = 120;
			break;
		case CategorizeType.ByHizb:
			count = 60;
			break;
		case CategorizeType.ByJuz:
			count = 30;
			break;
		}

		return count;
	}

	// extraPrevAyah for memorization
	static AyaRange GetMergedAyaRangeForDailyPlan(bool extraPrevAyah, MemorizeNavigationItem item1, MemorizeNavigationItem item2) {

		// Merges the two items' ranges and, when asked, moves the start back by one aya.
		AyaRange mergedAyaRange = GetMergedAyaRange(item1, item2);
		if (extraPrevAyah) {
			mergedAyaRange.startAyaInfo = AppUtility.GetPreviousAyaInfoFromCurrent(mergedAyaRange.startAyaInfo);
		}

		return mergedAyaRange;
	}

	static AyaRange GetMergedAyaRange(MemorizeNavigationItem item1, MemorizeNavigationItem item2) {

		// The result covers both items, earlier start to later end as chosen by AppUtility,
		// whatever the argument order.
		AyaRange ayaRange = new AyaRange();
		ayaRange.startAyaInfo = AppUtility.MinimumAyaRange(item1.rangeOfAyas.startAyaInfo, item2.rangeOfAyas.startAyaInfo);
		ayaRange.endAyaInfo = AppUtility.MaximumAyaRange(item1.rangeOfAyas.endAyaInfo, item2.rangeOfAyas.endAyaInfo);

		return ayaRange;
	}

	public static List<MemorizeNavigationItem> GetAllNavigationItems() {

		// User-info pages are 1-based and become 0-based general indices here; downPageStep lets a
		// plan run backward, so start 20 and end 18 walk indices 19, 18, 17.
		List<MemorizeNavigationItem> allNavigationItems = new List<MemorizeNavigationItem>();
		int naviItemsCount = GetMemorizeNavigationItemsCount();
		int startPage = GameManager.Instance().currentUserInfo.DailyPlanStartPage - 1;
		int endPage = GameManager.Instance().currentUserInfo.DailyPlanEndPage - 1;
		int downPageStep = (endPage >= startPage) ? 1 : -1;

		CategorizeType categorizeType = GameManager.Instance().categorizeType;

		for (int item = 0; item < naviItemsCount; item++) {

			// Only the daily plan maps an item to a page index; the other types use the item
			// number directly as the division index.
			int generalIndex = (categorizeType == CategorizeType.ByDailyPlan) ? startPage + downPageStep * item : item;

			MemorizeNavigationItem navigationItem = new MemorizeNavigationItem();
			navigationItem.rangeOfAyas = QuranArrayHelper.GetAyaRangeFromGeneralIndex(generalIndex);
			navigationItem.Title = GetNavigationItemTitle(navigationItem, categorizeType, generalIndex);
			if (categorizeType == CategorizeType.ByDailyPlan) {
				// Only the first and last pages are trimmed to the chosen start and end aya; a
				// one-page plan is trimmed at both ends.
				if (generalIndex == startPage) {
					navigationItem.rangeOfAyas.startAyaInfo.suraNumber = GameManager.Instance().currentUserInfo.DailyPlanStartSura;
					navigationItem.rangeOfAyas.startAyaInfo.ayaNumber = GameManager.Instance().currentUserInfo.DailyPlanStartAya;
				}
				if (generalIndex == endPage) {
					navigationItem.rangeOfAyas.endAyaInfo.suraNumber = GameManager.Instance().currentUserInfo.DailyPlanEndSura;
					navigationItem.rangeOfAyas.endAyaInfo.ayaNumber = GameManager.Instance().currentUserInfo.DailyPlanEndAya;
				}

				// Daily-plan titles show the start and end ayas, so the title is rebuilt after
				// trimming.
				navigationItem.Title = GetNavigationItemTitle(navigationItem, categorizeType, generalIndex);
			}
			allNavigationItems.Add(navigationItem);
		}

		// Revisions are inserted only after the page list is complete, because they index back
		// into it.
		if (categorizeType == CategorizeType.ByDailyPlan) {
			allNavigationItems = GetDailyPlanWithRevisionItems(allNavigationItems);
		}

		return allNavigationItems; 
	}

	static MemorizeNavigationItem GetLastfivePagesNavItem(List<MemorizeNavigationItem> orgItems, int currentNavItemIndex) {
		
		MemorizeNavigationItem navItem = new MemorizeNavigationItem();
		// The window is up to five items ending at the current one and shrinks near the start:
		// index 2 covers items 0 to 2 and is titled for 3 pages.
		int last5PagesStartNavItemIndex = Mathf.Max(0, currentNavItemIndex - 4);
		navItem.Title = GetRevisionTitleAccordingToNumberOfPages(last5PagesStartNavItemIndex, currentNavItemIndex);
		navItem.rangeOfAyas = GetMergedAyaRange(orgItems[last5PagesStartNavItemIndex], orgItems[currentNavItemIndex]);

		return navItem;
	}

	static void AddJuzRevisionItems(List<MemorizeNavigationItem> orgItems, List<MemorizeNavigationItem> result, int startItem, int endItem) {

		// Integer division gives the first half the smaller share: for 23 pages, items 0 to 10 and
		// then 11 to 22. A one-item block revises that item in both halves.
		int pagesOfJuz = (endItem - startItem + 1);
		MemorizeNavigationItem navItem;
		int firstPageStartItem;
		int firstPageEndItem;

		// first half revision
		navItem = new MemorizeNavigationItem();
		firstPageStartItem = startItem;
		// Max stops the end falling before the start when the span has one item, since 1/2 - 1 =
		// -1.
		firstPageEndItem = Mathf.Max(startItem, startItem + pagesOfJuz/2 - 1);
		navItem.Title = "مراجعة النصف الأول من الجزء";
		navItem.rangeOfAyas = GetMergedAyaRange(orgItems[firstPageStartItem], orgItems[firstPageEndItem]);
		result.Add(navItem);

		// second half revision
		navItem = new MemorizeNavigationItem();
		firstPageStartItem = startItem + pagesOfJuz/2;
		firstPageEndItem = endItem;
		navItem.Title = "مراجعة النصف الثاني من الجزء";
		navItem.rangeOfAyas = GetMergedAyaRange(orgItems[firstPageStartItem], orgItems[firstPageEndItem]);
		result.Add(navItem);
	}

	static string GetRevisionTitleAccordingToNumberOfPages(int startPage, int endPage) {

		// The count is inclusive. One and two get their own words, and larger counts get the
		// numeral followed by a plural word.
		int numOfPages = (endPage - startPage + 1);
		string title = "مراجعة آخر ";
		switch (numOfPages) {
		case 1:
			title += "صفحة";
			break;
		case 2:
			title += "صفحتين";
			break;
		default:
			title += numOfPages.ToString() + " صفحات";
			break;
		}
		return title;
	}

	static List<MemorizeNavigationItem> GetDailyPlanWithRevisionItems(List<MemorizeNavigationItem> orgItems) {
	
		// For each page the output holds the page and then its last-five revision. The final page
		// adds four more copies of that same revision. When the running page count reaches a
		// multiple of 23, three identical rounds of half-block revisions follow. An empty input
		// returns an empty list.
		List<MemorizeNavigationItem> result = new List<MemorizeNavigationItem>();
		for (int curPage = 0; curPage < orgItems.Count; curPage++) {
			MemorizeNavigationItem curNavItem = orgItems[curPage];
			result.Add(curNavItem);

			result.Add(GetLastfivePagesNavItem(orgItems, curPage));

			if (curPage == orgItems.Count - 1) {

				// add 4 remaining pages revision
				for (int i = 0; i < 4; i++) { 

					result.Add(GetLastfivePagesNavItem(orgItems, curPage));
				}
			}

			// curPage + 1 is the number of pages handled so far, so pages 22, 45, and so on close
			// a block.
			if ((curPage+1) % MAX_PAGES_PER_JUZ == 0) {

				// For curPage 22 this gives 22 - 23 + 1 = 0, so the block is items 0 to 22.
				int juzPageStartItem = curPage - MAX_PAGES_PER_JUZ + 1;
				int juzPageEndItem = curPage;

				// revision 3 times
				AddJuzRevisionItems(orgItems, result, juzPageStartItem, juzPageEndItem);
				AddJuzRevisionItems(orgItems, result, juzPageStartItem, juzPageEndItem);
				AddJuzRevisionItems(orgItems, result, juzPageStartItem, juzPageEndItem);
			} 
		}

		// A block shorter than 23 items at the end still gets the three half-revisions.
		int res = orgItems.Count % MAX_PAGES_PER_JUZ;
		if (res != 0) {

			// remaining pages revision 3 times
			int endPage = orgItems.Count - 1;
			// For 25 items, res is 2 and the tail block covers items 23 and 24.
			int startPage = orgItems.Count - res;
			AddJuzRevisionItems(orgItems, result, startPage, endPage);
			AddJuzRevisionItems(orgItems, result, startPage, endPage);
			AddJuzRevisionItems(orgItems, result, startPage, endPage);
		}

		return result;
	}

	// Aya Helper
	static string GetNavigationItemTitle(MemorizeNavigationItem navItem, CategorizeType categorizeType, int generalIndex) {

		string title;
		// Sura names are looked up by the 1-based sura number minus one, except for BySura, which
		// uses the 0-based generalIndex.
		switch (categorizeType) {
		case CategorizeType.ByPage:
			title = "صفحة " + System.Convert.ToString(generalIndex + 1) 
				+ " " + ")" + QuranArrayHelper.SURA_NAMES_AR[navItem.rangeOfAyas.startAyaInfo.suraNumber-1] + "(";
			break;
		case CategorizeType.ByDailyPlan:
			title = QuranArrayHelper.SURA_NAMES_AR[navItem.rangeOfAyas.startAyaInfo.suraNumber-1] 
				+ " " + ")" + navItem.rangeOfAyas.startAyaInfo.ayaNumber.ToString() + "( - "
				+ QuranArrayHelper.SURA_NAMES_AR[navItem.rangeOfAyas.endAyaInfo.suraNumber-1] 
				+ " " + ")" + navItem.rangeOfAyas.endAyaInfo.ayaNumber.ToString() + "(";
			break;
		case CategorizeType.BySura:
			title = "سورة " + QuranArrayHelper.SURA_NAMES_AR[generalIndex];
			break;
		case CategorizeType.ByQuarterHizb:
			// There are four quarters per hizb: generalIndex 5 gives hizb 5/4 + 1 = 2 and quarter
			// 5 % 4 + 1 = 2.
			int quarterHizbIndex = (generalIndex % 4) + 1;
			string hizbTitle = "الحزب " + System.Convert.ToString(generalIndex / 4 + 1);
			string quarterString = "الربع ";
			string quarterNumberString;
			switch (quarterHizbIndex) {
			case 1:
				quarterNumberString = "الأول";
				break;
			case 2:
				quarterNumberString = "الثاني";
				break;
			case 3:
				quarterNumberString = "الثالث";
				break;
			default:
				quarterNumberString = "الرابع";
				break;
			}
			string quarterTitle = quarterString + quarterNumberString;
			title = hizbTitle + " " + quarterTitle;

			break;
		case CategorizeType.ByHalfHizb:
			// There are two halves per hizb: generalIndex 3 gives hizb 3/2 + 1 = 2, second half.
			int halfHizbIndex = (generalIndex % 2) + 1;
			string quarterHizbTitle = "الحزب " + System.Convert.ToString(generalIndex / 2 + 1);
			string halfTitle = "النصف " + (halfHizbIndex == 1 ? "الأول" : "الثاني");
			title = quarterHizbTitle + " " + halfTitle;
			break;
		case CategorizeType.ByHizb:
			title = "الحزب " + System.Convert.ToString(generalIndex + 1) 
				+ " " + ")" + QuranArrayHelper.SURA_NAMES_AR[navItem.rangeOfAyas.startAyaInfo.suraNumber-1] + "(";
			break;
		case CategorizeType.ByJuz:
			title = "الجزء " + System.Convert.ToString(generalIndex + 1) 
				+ " " + ")" + QuranArrayHelper.SURA_NAMES_AR[navItem.rangeOfAyas.startAyaInfo.suraNumber-1] + "(";
			break;
		// Any type not listed uses the same format as juz.
		default:
			title = "الجزء " + System.Convert.ToString(generalIndex + 1) 
				+ " " + ")" + QuranArrayHelper.SURA_NAMES_AR[navItem.rangeOfAyas.startAyaInfo.suraNumber-1] + "(";
			break;
		}

		return title;
	}
}
