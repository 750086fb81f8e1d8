/*
 * Walks the menus and navigation scenes: the rating toast, the about links, users, the navigation
 * lists, daily plan dates, item choices, the side menu and the back key. Opened links appear in
 * the player's output as OpenURL lines and scene loads as scene lines, and the assertions search
 * for these. Open loads a scene inside the running game with nothing reset. Relaunch resets user
 * fields but keeps saved files, which several tests use to check what is kept.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Main menu, about, users, navigation lists, daily plan, item choices, side menu and back key.</summary>
public class NavigationJobsTests
{
    /// <summary>
    /// Loads the scene directly without the buttons that lead to it, then waits for it to start.
    /// </summary>
    static void Open(string scene)
    {
        Application.LoadLevel(scene);
        Game.Do("wait 0.2");
    }

    [Fact]
    public void RatingToastComesOnEveryFourthRunAfterTheEighthUntilRated()
    {
        Game.Launch("AboutUs");
        foreach (var run in new[] { 8, 13 })
        {
            // Runs 8 and 13 show no toast, but run 12 does.
            PlayerPrefsHelper.SetInt("appRunCount", run);
            Open("MainMenu");
            Assert.False(Game.Object("toastObj").activeSelf);
        }
        PlayerPrefsHelper.SetInt("appRunCount", 12);
        Open("MainMenu");
        Assert.True(Game.Object("toastObj").activeSelf);

        // Tapping review opens the store page and hides the toast.
        var output = Game.Do("call MainMenu.ReviewButtonClick");
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.memorizeapp", output);
        Assert.False(Game.Object("toastObj").activeSelf);
        PlayerPrefsHelper.SetInt("appRunCount", 16);
        Open("MainMenu");
        // After rating, run 16, which falls on the four-run cycle, still shows no toast.
        Assert.False(Game.Object("toastObj").activeSelf);
        Assert.Contains("OpenURL https://www.facebook.com/ExampleAppPage", Game.Do("call MainMenu.FacebookButtonTapped"));
    }

    [Fact]
    public void AboutLinksOpenAndHomeReturns()
    {
        var output = Game.Launch("AboutUs", "call AboutUsManager.MoreAppsButtonTapped", "call AboutUsManager.FacebookButtonTapped",
            "call AboutUsManager.VisitQuaraliaWeb", "call AboutUsManager.GoToMainMenu");
        // The four taps give three links and a move to MainMenu, one per line and in order.
        Assert.Contains("OpenURL http://www.publisher.example\nOpenURL https://www.facebook.com/example.page\nOpenURL http://www.publisher.example\nscene MainMenu", output);
    }

    [Fact]
    public void UserRenamedInTheDialogIsShownAndKeptWithTheirOwnSettings()
    {
        Game.Launch("MainMenu", "call MainMenu.StartButtonClick", "wait 0.2", "call UserMainSceneManager.userNameButtonClick", "wait 0.5");
        // Eight user slots are listed, all with the default name.
        Assert.Equal(Enumerable.Repeat(Game.Fix("مستخدم جديد"), 8), Game.Labels("titleLabelObj"));
        Game.Do("click 2");
        Assert.True(Game.Object("userNameDialogPanelObj").activeSelf);
        Assert.Equal("مستخدم جديد", Game.Object("userNameInputFieldObj").GetComponent<InputField>().text);
        // Ending the edit moves to UserMainScene, whose title then shows the new name.
        var output = Game.Do("set userNameInputFieldObj InputField.text Omar", "call SelectUserNameManager.UserNameEndEdit", "wait 0.2");
        Assert.Contains("scene UserMainScene", output);
        Assert.Equal("Omar", Game.Label("titleLabel"));
        GameManager.Instance().currentUserInfo.WeekendOffEnabled = true;

        // Relaunch resets selectedUserNameIndex and replaces currentUserInfo, yet the renamed
        // user's name and setting come back from saved data.
        Game.Relaunch("MainMenu", "call MainMenu.StartButtonClick", "wait 0.2");
        Assert.Equal("Omar", Game.Label("titleLabel"));
        Assert.True(GameManager.Instance().currentUserInfo.WeekendOffEnabled);
        Game.Do("call UserMainSceneManager.userNameButtonClick", "wait 0.5", "click 0");
        // Choosing slot 0 gives a user without the setting, so settings are kept per user.
        Assert.False(GameManager.Instance().currentUserInfo.WeekendOffEnabled);

        PlayerPrefsHelper.SetObject(AllUserNames.GetCurrentUserNameKey(), new List<int> { 1 });
        // With a List<int> stored under the current-user key, GetObject throws
        // SerializationException instead of returning it.
        Assert.Throws<SerializationException>(() => PlayerPrefsHelper.GetObject(AllUserNames.GetCurrentUserNameKey()));
    }

    [Fact]
    public void EachNavigationTypeListsItsItemsWithTitlesAndMarks()
    {
        Game.Launch("MainMenu", "call MainMenu.StartButtonClick", "wait 0.2", "call UserMainSceneManager.ContinueButtonClick", "wait 0.2");
        var user = GameManager.Instance().currentUserInfo;
        // Cumulative indexes 0 to 6 are the whole first sura, so it is fully memorized.
        for (int aya = 0; aya < 7; aya++) user.SetAyaMemorizeResult(aya, true);
        user.SetAyaUnderstandingResult(1, true);
        var types = new[]
        {
            ("BySura", 114, "سورة الفاتحة"), ("ByPage", 604, "صفحة 1 )الفاتحة("), ("ByQHizb", 240, "الحزب 1 الربع الأول"),
            ("ByHHizb", 120, "الحزب 1 النصف الأول"), ("ByHizb", 60, "الحزب 1 )الفاتحة("), ("ByJuz", 30, "الجزء 1 )الفاتحة("),
            ("ByDailyPlan", 56, "النبأ )1( - النبأ )30("),
        };
        foreach (var (handler, count, firstTitle) in types)
        {
            Game.Do("call MemorizeNavigationTypesManager." + handler + "ButtonTapped", "wait 0.2");
            // There is one mark label per item: 114 suras, 604 pages, 240 quarters, 120 halves, 60
            // hizbs, 30 juz and 56 plan items.
            Assert.Equal(count, Game.Labels("memorizeLevelValueLabel").Length);
            Assert.Equal(Game.Fix(firstTitle), Game.Labels("titleLabelObj")[0]);
            if (handler == "BySura")
            {
                Assert.Equal("100%", Game.Labels("memorizeLevelValueLabel")[0]);
                Assert.Equal("20%", Game.Labels("understandingLevelValueLabel")[0]);
                Assert.Equal("0%", Game.Labels("memorizeLevelValueLabel")[1]);
            }
            // Escape returns to the navigation types before the next list opens.
            Assert.Contains("scene QuranNavigationTypes", Game.Do("key Escape", "wait 0.2"));
        }
    }

    [Fact]
    public void DailyPlanDatesSkipTheWeekendMarkTodayAndMoveWithTheStartDate()
    {
        Game.Launch("QuranNavigationTypes");
        var user = GameManager.Instance().currentUserInfo;
        user.WeekendOffEnabled = true;
        // The plan starts on a Thursday with the weekend off.
        user.PlanStartDateTimeTicks = new DateTime(2026, 12, 17).Ticks;
        Game.Do("call MemorizeNavigationTypesManager.ByDailyPlanButtonTapped", "wait 0.2");
        Assert.Equal(Game.Fix("الخميس"), Game.Labels("dayLabelObj")[0]);
        // The second item lands three days later, skipping the two weekend days. Its Hijri label
        // must match DateTimeUtility for that day.
        Assert.Equal(Game.Fix("20 ديسمبر 2026"), Game.Labels("gregorianDateLabelObj")[1]);
        Assert.Equal(Game.Fix(DateTimeUtility.GetHijriDateString(new DateTime(2026, 12, 20))), Game.Labels("hijriDateLabelObj")[1]);

        // One day on puts the start on a weekend day. The first item moves to Sunday, while the
        // start label shows the date as set.
        Game.Do("call MemorizeNavigationItemSceneManager.DateUpButtonTapped", "wait 0.2");
        Assert.Equal(new DateTime(2026, 12, 18).Ticks, user.PlanStartDateTimeTicks);
        Assert.Equal(Game.Fix("18 ديسمبر 2026"), Game.Label("startDateValueLabel"));
        Assert.Equal(Game.Fix("الأحد"), Game.Labels("dayLabelObj")[0]);

        user.WeekendOffEnabled = false;
        // With no weekend and the start three days ago, one step back puts it four days ago.
        // Today, drawn in red, is then header index 4.
        user.PlanStartDateTimeTicks = DateTime.Now.AddDays(-3).Ticks;
        Game.Do("call MemorizeNavigationItemSceneManager.DateDownButtonTapped", "wait 0.2");
        var headers = Host.Objects.Where(o => o.name == "dayLabelObj").Select(o => o.GetComponent<Text>().color).ToList();
        Assert.Equal(4, headers.FindIndex(c => c.Equals(Color.red)));
    }

    [Fact]
    public void AOnePagePlanChosenInTheSettingsEndsAtItsEndAya()
    {
        // Picks list items 111 and 112 as start and end suras, then opens the first plan item.
        Game.Launch("MainMenu", "call MainMenu.StartButtonClick", "wait 0.2", "call UserMainSceneManager.SettingsButtonClick", "wait 0.3",
            "call UserSettingsManager.SelectStartSuraButtonClick", "wait 0.2", "click 111", "wait 0.2", "call UserSettingsManager.SelectEndSuraButtonClick", "wait 0.2", "click 112", "wait 0.2",
            "key Escape", "wait 0.2", "call UserMainSceneManager.ContinueButtonClick", "wait 0.2", "call MemorizeNavigationTypesManager.ByDailyPlanButtonTapped", "wait 0.2", "click 0", "wait 0.2");
        // The item ends with the chosen end sura, though its page runs on to 114:6.
        Assert.Equal(Game.Fix("سورة الفلق"), Game.Label("toSuraLabelObj"));
        Assert.Equal(new[] { "1", "5" }, Game.Labels("digitLabel3"));
    }

    [Fact]
    public void ItemChoicesShowTheRangeAndOpenTheFourExercises()
    {
        // Item 29 is the last juz, and a fresh launch leaves its mark at 0%.
        Game.Launch("QuranNavigationTypes", "call MemorizeNavigationTypesManager.ByJuzButtonTapped", "wait 0.2", "click 29", "wait 0.2");
        Assert.Equal(Game.Fix("سورة النبأ"), Game.Label("fromSurLabelObj"));
        Assert.Equal(Game.Fix("سورة الناس"), Game.Label("toSuraLabelObj"));
        Assert.Equal(new[] { "1", "6" }, Game.Labels("digitLabel3"));
        Assert.Equal("(0%)", Game.Label("memorizeMarkLabelObj"));

        // Memorize opens its own scene. The other three exercises share PostMemorize and are told
        // apart by postMemorizeType.
        Assert.Contains("scene Memorize\n", Game.Do("call MemNavItemChoicesManager.MemorizeButtonTapped"));
        foreach (var (handler, type) in new[] { ("Tasmee3", PostMemorizeType.MemorizeTest), ("UnderstandTest", PostMemorizeType.UnderstandTest), ("Listening", PostMemorizeType.Listening) })
        {
            Open("MemNavItemChoices");
            Assert.Contains("scene PostMemorize", Game.Do("call MemNavItemChoicesManager." + handler + "ButtonTapped"));
            Assert.Equal(type, GameManager.Instance().postMemorizeType);
        }
    }

    [Fact]
    public void SideMenuButtonsAndTheBackKeyWalkTheScenes()
    {
        Game.Launch("MainMenu", "call MainMenu.StartButtonClick", "wait 0.2", "call UserMainSceneManager.ContinueButtonClick", "wait 0.2");
        var buttons = new[] { ("BackButtonTapped", "UserMainScene"), ("HomeButtonTapped", "MainMenu"), ("SettingsButtonTapped", "UserSettings"),
            ("RecitingsDownloadButtonTapped", "ReciterSettings"), ("NavigationTypesButtonTapped", "QuranNavigationTypes") };
        foreach (var (button, scene) in buttons)
        {
            Open("QuranNavigationTypes");
            // The first Back tap opens the side menu instead of leaving the scene.
            Game.Do("call MemorizeNavigationTypesManager.BackButtonTapped", "wait 0.5");
            Assert.True(Game.Object("sideMenuPanelPrefab").activeSelf);
            Assert.Contains("scene " + scene + "\n", Game.Do("call SideMenuManager." + button));
        }
        Open("QuranNavigationTypes");
        // A second tap closes it again.
        Game.Do("call MemorizeNavigationTypesManager.BackButtonTapped", "call MemorizeNavigationTypesManager.BackButtonTapped", "wait 1");
        Assert.False(Game.Object("sideMenuPanelPrefab").activeSelf);

        Game.Relaunch("MainMenu", "call MainMenu.StartButtonClick", "wait 0.2", "call UserMainSceneManager.ContinueButtonClick", "wait 0.2");
        // The stack lists the newest scene first. Each Escape goes back one scene, and the Escape
        // at MainMenu requests quit instead.
        GameManager.Instance().PushScene("QuranNavigationTypes");
        Assert.Equal(new[] { "QuranNavigationTypes", "UserMainScene", "MainMenu" }, GameManager.Instance().scenesStack.ToArray());
        Assert.Contains("scene UserMainScene", Game.Do("key Escape", "wait 0.2"));
        Assert.Contains("scene MainMenu", Game.Do("key Escape", "wait 0.2"));
        Assert.False(Host.QuitRequested);
        Game.Do("key Escape");
        Assert.True(Host.QuitRequested);
    }
}
