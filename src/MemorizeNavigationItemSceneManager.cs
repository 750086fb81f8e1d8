/*
 * Runs the memorization navigation scene. On Start it gets the item list from
 * MemorizeNavigationItemFactory, sizes the scrolling panel and builds one button per item; in
 * daily-plan mode each button is preceded by a date header. CreateItem advances shared counters on
 * every call, so its calls must run in list order. The first daily-plan item dated today, or whose
 * next date is after today, is marked and scrolled to. A click stores the item and its aya range
 * on GameManager and opens the choices scene unless the range is premium. Escape walks back
 * through the scene history stack, and the date buttons shift the plan start by a day and reload.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MemorizeNavigationItemSceneManager : MonoBehaviour {

	public GameObject titleLabel;
	public GameObject navigationItemsPanelObj;
	public GameObject navigationItemPrefab;
	public GameObject dailyPlanTitlePrefab;
	public GameObject startDatePanel;
	public GameObject startDateValueLabel;
	public GameObject toastObj;

	// Navigation
	int numNavItems;
	public float delay;
	public GameObject levelLoaderPanelObj;
	public GameObject sideMenuPanelPrefab;
	public GameObject scrollBarObj;

	List<MemorizeNavigationItem> allNavigationItems;
	/// <summary>
	/// Index of the next item CreateItem builds. It also becomes the button's name, which OnClick
	/// parses back.
	/// </summary>
	int currentNavItemIndex;
	/// <summary>
	/// Count of Friday or Saturday dates skipped so far; it is added to the item index to get each
	/// item's date.
	/// </summary>
	int numPassedWeekendDays;
	/// <summary>
	/// Index of the item marked as today. It stays 0 when none matches, and then no scroll is
	/// applied.
	/// </summary>
	int dailyPlanTodayItemIndex;
	/// <summary>
	/// Ensures only the first matching item is highlighted.
	/// </summary>
	bool nearestDayFound;

	void Start () {	

		allNavigationItems = MemorizeNavigationItemFactory.GetAllNavigationItems();
		numNavItems = allNavigationItems.Count;
		currentNavItemIndex = 0;
		numPassedWeekendDays = 0;
		dailyPlanTodayItemIndex = 0;
		nearestDayFound = false;

		// This needs numNavItems, so it must run after the list is built.
		CalculateAndApplyVerticalLayoutPanelHeight();

		// CreateItem reads currentNavItemIndex rather than i, so these synchronous calls build
		// items in list order.
		for (int i = 0; i < allNavigationItems.Count; i++) {

			CreateItem();
		}

		if (dailyPlanTodayItemIndex > 0) {

			// With 100 items and today at index 20, the value is 1 - 0.2 - 0.014 = 0.786.
			scrollBarObj.GetComponent<UnityEngine.UI.Scrollbar>().value = 
				1.0f - ((float)dailyPlanTodayItemIndex / (float)numNavItems) - 0.014f;
		}

		titleLabel.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(SceneTitle());

		GameManager.Instance().AllowAllOrientations();

		startDatePanel.SetActive(GameManager.Instance().categorizeType == CategorizeType.ByDailyPlan);

		if (GameManager.Instance().categorizeType == CategorizeType.ByDailyPlan) {
			UpdateStartDateValueLabel();
		} else {

			// Other types hide the start-date panel and move the list panel's local position up by
			// 170 units.
			RectTransform rectTransformInstance = navigationItemsPanelObj.GetComponent<RectTransform>();
			Vector3 localPos = rectTransformInstance.localPosition;
			rectTransformInstance.localPosition = new Vector3(localPos.x, localPos.y + 170, localPos.z);
		}

		// For showing history sequence scenes when user pressed back button
		if (!GameManager.Instance().lastSceneIsPoppedByBackButton) {
			GameManager.Instance().PushScene("MemorizeNavigationItems");
		}
		// The flag is consumed here and reset, so the next load of a scene pushes normally.
		GameManager.Instance().lastSceneIsPoppedByBackButton = false;
	}

	string SceneTitle() {

		// Any type not listed gets an empty title.
		string title = "";

		switch (GameManager.Instance().categorizeType) {
		case CategorizeType.ByDailyPlan:
			title = "البرنامج اليومي";
			break;
		case CategorizeType.ByPage:
			title = "اختر الصفحة";
			break;
		case CategorizeType.BySura:
			title = "اختر السورة";
			break;
		case CategorizeType.ByQuarterHizb:
			title = "اختر ربع الحزب";
			break;
		case CategorizeType.ByHalfHizb:
			title = "اختر نصف الحزب";
			break;
		case CategorizeType.ByHizb:
			title = "اختر الحزب";
			break;
		case CategorizeType.ByJuz:
			title = "اختر الجزء";
			break;
		}

		return title;
	}

	void Awake() { 

	}

	void Update () {	

		if (Input.GetKeyDown(KeyCode.Escape))
		{			
			// When there is history, the current scene is popped and the one beneath is loaded.
			// The flag is set so a Start like this one skips pushing it again. With one entry or
			// fewer, the app quits.
			if (GameManager.Instance().scenesStack.Count > 1) {

				levelLoaderPanelObj.SetActive(true);
				GameManager.Instance().lastSceneIsPoppedByBackButton = true;
				GameManager.Instance().scenesStack.Pop();
				levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel(GameManager.Instance().scenesStack.Peek());
			} else {
				Application.Quit();
			}
		}
	}

	// Navigation
	public void CalculateAndApplyVerticalLayoutPanelHeight() {

		RectTransform sceenRectTransInstance = GetComponent<RectTransform>();
		RectTransform navItemsRectTransInstance = navigationItemsPanelObj.GetComponent<RectTransform>();

		// Height is rows × (row height + spacing). Daily-plan mode uses 230 per row and about 2.1
		// rows per item, truncated, because each item also gets a date header. Otherwise, 100
		// items at 200 with spacing 10 give 21000. The outer panel is then made 350 taller.
		float navItemButtonHeight = (GameManager.Instance().categorizeType == CategorizeType.ByDailyPlan) ? 230 : 200;

		int multFactor = (GameManager.Instance().categorizeType == CategorizeType.ByDailyPlan) ? (int)(numNavItems * 2.1f) : numNavItems;
		float verticalPanelHeight = multFactor * (navItemButtonHeight + navigationItemsPanelObj.GetComponent<UnityEngine.UI.VerticalLayoutGroup>().spacing);

		// Changing height of the InnerVerticalLayoutPanel so we can scroll the content
		navItemsRectTransInstance.sizeDelta = 
			new Vector2(navItemsRectTransInstance.sizeDelta.x, verticalPanelHeight);

		// Changing height of the ScreenPanel to cover all InnerVerticalLayoutPanel
		sceenRectTransInstance.sizeDelta = new 
			Vector2(sceenRectTransInstance.sizeDelta.x, navItemsRectTransInstance.sizeDelta.y+350);
	}

	void Create10Items() {

		// Schedules numNavItems/4 CreateItem calls with Invoke, starting at 0.02 s and spaced 0.01
		// s apart, scaled by Time.timeScale.
		for (int i = 0; i < numNavItems/4; i++) {

			Invoke("CreateItem", (0.02f + (i * 0.01f)) * Time.timeScale);
		}
	}

	void CreateItem() {

		if (GameManager.Instance().categorizeType == CategorizeType.ByDailyPlan) {

			DateTime currentDate = new DateTime(GameManager.Instance().currentUserInfo.PlanStartDateTimeTicks);
			// An item's date is the plan start plus its index plus the weekend days skipped so
			// far.
			DateTime itemDate = currentDate.AddDays(currentNavItemIndex + numPassedWeekendDays);

			if (GameManager.Instance().currentUserInfo.WeekendOffEnabled && 
				(DateTimeUtility.IsFridayOrSaturday(itemDate))) {

				// A skipped date bumps the counter and recurses, retrying the same item on the
				// next day; Friday then Saturday takes two recursions.
				numPassedWeekendDays += 1;
				CreateItem();
				return;

			} else {

				// Create Daily Plan Item
				GameObject theItemInstance = 
					(GameObject)Instantiate(dailyPlanTitlePrefab);

				DailyPlanNavItemTitleManager theItemManager = theItemInstance.GetComponent<DailyPlanNavItemTitleManager>();
				theItemManager.dayLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(DateTimeUtility.GetDayOfWeek(itemDate));
				theItemManager.hijriDateLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(DateTimeUtility.GetHijriDateString(itemDate));
				theItemManager.gregorianDateLabelObj.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(DateTimeUtility.GetGregorianDateString(itemDate));

				// This is the following item's index, clamped to the list length.
				int nextDayItemIndex = Math.Min(currentNavItemIndex+1, allNavigationItems.Count);
				DateTime nextDayDate = new DateTime(GameManager.Instance().currentUserInfo.PlanStartDateTimeTicks);
				DateTime nextDayItemDate = nextDayDate.AddDays(nextDayItemIndex + numPassedWeekendDays);
				if (GameManager.Instance().currentUserInfo.WeekendOffEnabled && 
					(DateTimeUtility.IsFridayOrSaturday(nextDayItemDate))) {

					// Moves the next date past the weekend, so an item dated Thursday counts as
					// nearest when today is Friday or Saturday.
					for (;DateTimeUtility.IsFridayOrSaturday(nextDayItemDate);) {

						nextDayItemDate = nextDayItemDate.AddDays(1);
					}
				}

				// Check if current day is nearly today's date
				if (!nearestDayFound) {

					// Matches an item dated today, or the first item whose next date is after
					// today; if the plan starts in the future, that is the first item.
					if ((itemDate.Date.CompareTo(DateTime.Now.Date) == 0) || 
						((nextDayItemDate.Date.CompareTo(DateTime.Now.Date) > 0))) {

						theItemManager.dayLabelObj.GetComponent<UnityEngine.UI.Text>().color = Color.red;
						dailyPlanTodayItemIndex = currentNavItemIndex;
						nearestDayFound = true;
					}
				}

				theItemInstance.transform.SetParent(navigationItemsPanelObj.transform);
			}
		}

		// Levels are recalculated from the user's stored results for each item as it is built.
		allNavigationItems[currentNavItemIndex].CalculateMemorizeAndUnderstandingLevels();
		GameObject navItemInstance = 
			(GameObject)Instantiate(navigationItemPrefab);

		GameObject navItemButtonObj = navItemInstance.GetComponent<MemorizeNavItemButtonManager>().titleButton;
		GameObject memorizeLevelValueLableObj = navItemInstance.GetComponent<MemorizeNavItemButtonManager>().memorizeLevelValueLabel;
		GameObject understandingLevelValueLableObj = navItemInstance.GetComponent<MemorizeNavItemButtonManager>().understandingLevelValueLabel;

		navItemButtonObj.GetComponent<CYVEVEXButtonHelper>().SetTitleUnicodeText(allNavigationItems[currentNavItemIndex].Title);
		memorizeLevelValueLableObj.GetComponent<UnityEngine.UI.Text>().text =
			System.Convert.ToString((int)(allNavigationItems[currentNavItemIndex].MemorizeLevel * 100.0f)) + "%";
		understandingLevelValueLableObj.GetComponent<UnityEngine.UI.Text>().text =
			System.Convert.ToString((int)(allNavigationItems[currentNavItemIndex].UnderstandingLevel * 100.0f)) + "%";

		// The bright or dark background switches at 0.5, the same threshold GetMarkColor uses.
		navItemInstance.GetComponent<MemorizeNavItemButtonManager>().memorizeLevelBrightBgImageObj
			.SetActive(allNavigationItems[currentNavItemIndex].MemorizeLevel >= 0.5f);
		navItemInstance.GetComponent<MemorizeNavItemButtonManager>().memorizeLevelDarkBgImageObj
			.SetActive(allNavigationItems[currentNavItemIndex].MemorizeLevel < 0.5f);

		navItemInstance.GetComponent<MemorizeNavItemButtonManager>().understandLevelBrightBgImageObj
			.SetActive(allNavigationItems[currentNavItemIndex].UnderstandingLevel >= 0.5f);
		navItemInstance.GetComponent<MemorizeNavItemButtonManager>().understandLevelDarkBgImageObj
			.SetActive(allNavigationItems[currentNavItemIndex].UnderstandingLevel < 0.5f);

		memorizeLevelValueLableObj.GetComponent<UnityEngine.UI.Text>().color = 
			GetMarkColor(allNavigationItems[currentNavItemIndex].MemorizeLevel);
		understandingLevelValueLableObj.GetComponent<UnityEngine.UI.Text>().color = 
			GetMarkColor(allNavigationItems[currentNavItemIndex].UnderstandingLevel);

		navItemInstance.transform.SetParent(navigationItemsPanelObj.transform);

		// The button name holds the list index that OnClick converts back; the listener captures
		// the button, not the counter.
		navItemButtonObj.name = currentNavItemIndex.ToString();

		currentNavItemIndex++;

		navItemButtonObj.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => { OnClick(navItemButtonObj); });
	}

	Color GetMarkColor(float mark) {

		Color color;
		// Below 0.5 the text is white, and otherwise it uses the fixed RGB colour below.
		if (mark < 0.5f) {
			color = new Color(1.0f, 1.0f, 1.0f); 
		} else {
			color = new Color(0.29f, 0.16f, 0.36f); 
		}

		return color;
	}

	public void OnClick(GameObject btn) {

		// The selection is stored on GameManager first. If PremiumHelper rejects the range, a
		// toast shows its message and no scene loads.
		GameManager.Instance().selectedNavigationItem = allNavigationItems[Convert.ToInt32(btn.name)];
		GameManager.Instance().selectedAyaRange = GameManager.Instance().selectedNavigationItem.rangeOfAyas;
	
		if (!PremiumHelper.IsRangeFree(GameManager.Instance().selectedAyaRange)) {

			toastObj.SetActive(true);
			toastObj.GetComponent<ToastManager>().ShowMessage(
				PremiumHelper.GetRangePremiumMessage(GameManager.Instance().selectedAyaRange));
			return;
		}

		levelLoaderPanelObj.SetActive(true);
		levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("MemNavItemChoices");
	}

	public void BackButtonClick() {

		// Sets the side menu's back target before showing or hiding it.
		sideMenuPanelPrefab.GetComponent<SideMenuManager>().backButtonSceneName = "QuranNavigationTypes";
		sideMenuPanelPrefab.GetComponent<SideMenuManager>().ShowHideSideMenu(levelLoaderPanelObj);
	}

	public void DateUpButtonTapped() {

		DateTime resultDate = new DateTime(GameManager.Instance().currentUserInfo.PlanStartDateTimeTicks);
		// Changing the stored start date and reloading this scene rebuilds every item date and the
		// today highlight.
		GameManager.Instance().currentUserInfo.PlanStartDateTimeTicks = resultDate.AddDays(1).Ticks;

		levelLoaderPanelObj.SetActive(true);
		levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("MemorizeNavigationItems");
	}

	public void DateDownButtonTapped() {

		DateTime resultDate = new DateTime(GameManager.Instance().currentUserInfo.PlanStartDateTimeTicks);
		// The same as DateUpButtonTapped, one day earlier.
		GameManager.Instance().currentUserInfo.PlanStartDateTimeTicks = resultDate.AddDays(-1).Ticks;

		levelLoaderPanelObj.SetActive(true);
		levelLoaderPanelObj.GetComponent<LevelLoaderManager>().LoadLevel("MemorizeNavigationItems");
	}

	public void UpdateStartDateValueLabel() {

		DateTime resultDate = new DateTime(GameManager.Instance().currentUserInfo.PlanStartDateTimeTicks);
		startDateValueLabel.GetComponent<CYVEVEXLabelHelper>().SetUnicodeText(DateTimeUtility.GetGregorianDateString(resultDate));
	}
}
