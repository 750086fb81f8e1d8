/*
 * Checks the daily-plan list that MemorizeNavigationItemFactory returns when categorizeType is
 * ByDailyPlan, plus DateTimeUtility's weekend test and date strings. Each plan test goes through
 * Plan, which launches the QuranNavigationTypes scene, writes the page and sura:aya bounds into
 * the current user's info, and then asks the factory for the items. Ranges are compared as the
 * text that Game.Format gives.
 */
using System;
using System.Linq;
using Xunit;

public class DailyPlanRulesTests
{
    static System.Collections.Generic.List<MemorizeNavigationItem> Plan(int startPage, int endPage, int startSura, int startAya, int endSura, int endAya)
    {
        Game.Launch("QuranNavigationTypes");
        var user = GameManager.Instance().currentUserInfo;
        user.DailyPlanStartPage = startPage;
        user.DailyPlanEndPage = endPage;
        user.DailyPlanStartSura = startSura;
        user.DailyPlanStartAya = startAya;
        user.DailyPlanEndSura = endSura;
        user.DailyPlanEndAya = endAya;
        GameManager.Instance().categorizeType = CategorizeType.ByDailyPlan;
        return MemorizeNavigationItemFactory.GetAllNavigationItems();
    }

    static string Range(MemorizeNavigationItem item)
    {
        return Game.Format(item.rangeOfAyas);
    }

    [Fact]
    public void EachDayIsFollowedByItsRevisionAndEach23PagesByTheirHalves()
    {
        // Day k sits at index 2k−2 and its revision at 2k−1. So items[11] follows day 6 and
        // revises the five pages 2 to 6. Days 1 to 23 fill indexes 0 to 45, and the six half
        // revisions follow at 46 to 51.
        var items = Plan(1, 25, 1, 1, 2, 169);
        Assert.Equal(25 * 2 + 6 + 4 + 6, items.Count);
        Assert.Equal("1:1-1:7", Range(items[0]));
        Assert.Equal("مراجعة آخر صفحة", items[1].Title);
        Assert.Equal("مراجعة آخر صفحتين", items[3].Title);
        Assert.Equal("مراجعة آخر 5 صفحات", items[11].Title);
        Assert.Equal("2:1-2:37", Range(items[11]));
        Assert.Equal("مراجعة النصف الأول من الجزء", items[46].Title);
        Assert.Equal("1:1-2:76", Range(items[46]));
        Assert.Equal("2:77-2:153", Range(items[47]));
        Assert.Equal(6, items.Skip(46).Take(6).Count(i => i.Title.StartsWith("مراجعة النصف")));
        Assert.All(items.Skip(56).Take(4), i => Assert.Equal("2:135-2:169", Range(i)));
        Assert.Equal("2:154-2:163", Range(items[items.Count - 2]));
        Assert.Equal("2:164-2:169", Range(items[items.Count - 1]));
    }

    [Fact]
    public void APlanRunsBackwardsAndTrimsItsFirstPage()
    {
        // Start page 3 lies above end page 1, so the days run 3, 2, 1 at indexes 0, 2 and 4. Page
        // 3 begins at 2:6, since day two is 2:1-2:5, but day one starts at 2:10. The revision at
        // index 5 still gives its range from the low end.
        var items = Plan(3, 1, 2, 10, 1, 7);
        Assert.Equal("2:10-2:16", Range(items[0]));
        Assert.Equal("2:1-2:5", Range(items[2]));
        Assert.Equal("1:1-1:7", Range(items[4]));
        Assert.Equal("مراجعة آخر 3 صفحات", items[5].Title);
        Assert.Equal("1:1-2:16", Range(items[5]));
    }

    [Fact]
    public void AOnePagePlanRevisesThatPage()
    {
        var items = Plan(604, 604, 112, 1, 114, 3);
        Assert.Equal(1 * 2 + 4 + 6, items.Count);
        Assert.All(items.Skip(6), i => Assert.Equal("112:1-114:3", Range(i)));
    }

    [Fact]
    public void WeekendDaysAndDateStrings()
    {
        Assert.True(DateTimeUtility.IsFridayOrSaturday(new DateTime(2026, 12, 18)));
        Assert.True(DateTimeUtility.IsFridayOrSaturday(new DateTime(2026, 12, 19)));
        Assert.False(DateTimeUtility.IsFridayOrSaturday(new DateTime(2026, 12, 20)));
        Assert.Equal("13 ديسمبر 2026", DateTimeUtility.GetGregorianDateString(new DateTime(2026, 12, 13)));
        Assert.Equal("4 رجب 1448", DateTimeUtility.GetHijriDateString(new DateTime(2026, 12, 13)));
        Assert.Contains("الأحد 4 رجب 1448", DateTimeUtility.GetHijriAndGregorianDateString(new DateTime(2026, 12, 13)));
    }
}
