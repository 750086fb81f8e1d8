/*
 * Drives the running game through its settings screens and checks both the UI and the stored user
 * data. Commands go to the game through Game.Do, which sets members, calls scene handlers and
 * waits, and returns the game's printed output. Some tests relaunch the game to show that a choice
 * persists. The reciter-download tests write aya files and temporarily swap static base URLs,
 * restoring them in finally blocks so later tests see the served URL.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>User settings with the plan selection, select reciter, reciter downloads.</summary>
public class SettingsJobsTests
{
    /// <summary>
    /// Sets a UI member and calls the UserSettingsManager handler in one Game.Do, so the handler
    /// runs after the new value is in place.
    /// </summary>
    static void Set(string obj, string member, string value, string handler)
    {
        Game.Do("set " + obj + " " + member + " " + value, "call UserSettingsManager." + handler);
    }

    [Fact]
    public void SettingsShowTheSpeedFiguresAndKeepTheUsersChoices()
    {
        // Navigates from the main menu into user settings, waiting between steps so each scene can
        // load.
        Game.Launch("MainMenu", "call MainMenu.StartButtonClick", "wait 0.2", "call UserMainSceneManager.SettingsButtonClick", "wait 0.3");
        var user = GameManager.Instance().currentUserInfo;
        // A speed of 10 should store 10 and fill all six figure labels, which are compared in
        // order against the expected texts.
        Set("sliderObj", "Slider.value", "10", "SpeedSliderValueChanged");
        Assert.Equal(10, user.GetMemorizeSpeed());
        Assert.Equal(new[] { "10", Game.Fix("6 دقائق"), Game.Fix("كل 4 ايات"), Game.Fix("نعم"), Game.Fix("نعم"), Game.Fix("نعم") },
            new[] { "speedValueLabelObj", "timeValueLabelObj", "bufferLengthValueLabelObj", "ayaRepeatValueLabelObj", "quarterReveisionValueLabelObj", "halfRevisionValueLabelObj" }.Select(Game.Label));
        // Raising the speed to 30 should change only the time, buffer and half-revision labels
        // checked here.
        Set("sliderObj", "Slider.value", "30", "SpeedSliderValueChanged");
        Assert.Equal(new[] { Game.Fix("2 دقيقتان"), Game.Fix("بدون مراجعة"), Game.Fix("لا") },
            new[] { "timeValueLabelObj", "bufferLengthValueLabelObj", "halfRevisionValueLabelObj" }.Select(Game.Label));

        // Turning the reciter off makes the play-online toggle non-interactable after a short
        // wait, so that toggle is then set directly through its handler.
        Set("reciterSettingsEnableToggle", "Toggle.isOn", "False", "ReciterEnableToggleClicked");
        Game.Do("wait 0.2");
        Assert.False(Game.Object("playOnlineToggleObj").GetComponent<Toggle>().interactable);
        Set("playOnlineToggleObj", "Toggle.isOn", "False", "PlayOnlineToggleClick");
        Set("weekendOffToggleObj", "Toggle.isOn", "True", "WeekendEnableToggleClick");
        Set("currentAyaColorSliderR", "Slider.value", "1", "CurrentAyaColorRSliderValueChanged");
        Assert.Equal(1f, Game.Object("currentAyaColorSelectorTitle").GetComponent<Text>().color.r);
        // A font-size slider value of 1.2 is expected to give a label font size of 16.
        Set("fontSizeSlider", "Slider.value", "1.2", "FontSizeValueChanged");
        Assert.Equal(16, Game.Object("fontSizeLabel").GetComponent<Text>().fontSize);
        // Marks aya 5 first so that the reset has a set mark to clear, and then checks the toast
        // text.
        user.SetAyaMemorizeResult(5, true);
        Game.Do("call UserSettingsManager.ResetUserMarks");
        Assert.False(user.ayaMemorizeResults[5]);
        Assert.Contains(Game.Fix("مستخدم جديد"), Game.Label("toastMessageLabelObj"));

        // After a relaunch, every earlier choice must be read back from storage: speed 30 was the
        // last value set, not 10.
        Game.Relaunch("MainMenu", "call MainMenu.StartButtonClick", "wait 0.2", "call UserMainSceneManager.SettingsButtonClick", "wait 0.3");
        user = GameManager.Instance().currentUserInfo;
        Assert.Equal("30", Game.Label("speedValueLabelObj"));
        Assert.False(Game.Object("reciterSettingsEnableToggle").GetComponent<Toggle>().isOn);
        Assert.False(user.ShouldPlayMissingAyahOnline());
        Assert.True(Game.Object("weekendOffToggleObj").GetComponent<Toggle>().isOn);
        Assert.Equal(1f, user.CurrentAyaColorR);
        Assert.Equal(1.2f, Game.Object("fontSizeSlider").GetComponent<Slider>().value);
    }

    [Fact]
    public void ThePlansSurasAndAyasAreChosenFromTheirLists()
    {
        // Clicks are zero-based list positions: click 1 picks sura 2, and the start aya and page
        // are then reset to (1, 2).
        Game.Launch("UserSettings");
        var user = GameManager.Instance().currentUserInfo;
        Game.Do("call UserSettingsManager.SelectStartSuraButtonClick", "wait 0.2");
        Assert.Equal(Game.Fix("اختر سورة البداية"), Game.Label("titleLabelObj"));
        // The title label appears once more than the number of list entries, so Length - 1 counts
        // the 114 suras.
        Assert.Equal(114, Game.Labels("titleLabelObj").Length - 1);
        // The click returns to the settings scene, which the output confirms.
        Assert.Contains("scene UserSettings", Game.Do("click 1", "wait 0.2"));
        Assert.Equal((2, 1, 2), (user.DailyPlanStartSura, user.DailyPlanStartAya, user.DailyPlanStartPage));
        Assert.Equal(new[] { Game.Fix("البقرة"), "1" }, Game.Labels("titleLabelObj").Skip(1).Take(2));

        Game.Do("call UserSettingsManager.SelectStartAyaButtonClick", "wait 0.2");
        Assert.Equal(286, Game.Labels("titleLabelObj").Length - 1);
        // Click 9 picks aya 10 of sura 2, which moves the start page to 3.
        Game.Do("click 9", "wait 0.2");
        Assert.Equal((2, 10, 3), (user.DailyPlanStartSura, user.DailyPlanStartAya, user.DailyPlanStartPage));

        // Choosing end sura 3 defaults the end aya to 200 and the page to 76; click 4 then sets
        // aya 5 on page 50.
        Game.Do("call UserSettingsManager.SelectEndSuraButtonClick", "wait 0.2", "click 2", "wait 0.2");
        Assert.Equal((3, 200, 76), (user.DailyPlanEndSura, user.DailyPlanEndAya, user.DailyPlanEndPage));
        Game.Do("call UserSettingsManager.SelectEndAyaButtonClick", "wait 0.2");
        // The end-aya list has 200 entries, matching the end sura's last aya, 200.
        Assert.Equal(200, Game.Labels("titleLabelObj").Length - 1);
        Game.Do("click 4", "wait 0.2");
        Assert.Equal((3, 5, 50), (user.DailyPlanEndSura, user.DailyPlanEndAya, user.DailyPlanEndPage));
        Assert.Equal(new[] { Game.Fix("آل عمران"), "5" }, Game.Labels("titleLabelObj").Skip(3).Take(2));
    }

    [Fact]
    public void TheReciterChosenIsTheUsersInTheirSettingsAndTheDownloadsOtherwise()
    {
        Game.Launch("MainMenu", "call MainMenu.StartButtonClick", "wait 0.2", "call UserMainSceneManager.SettingsButtonClick", "wait 0.3",
            "call UserSettingsManager.SelectReciterButtonClick", "wait 0.3");
        // The reciter list shows every reciter in allReciters order; click 3 then makes index 3
        // the user's reciter.
        Assert.Equal(RecitersUtility.allReciters.Select(r => Game.Fix(r.nameAr)), Game.Labels("titleLabelObj"));
        Game.Do("click 3", "wait 0.2");
        Assert.Equal(3, GameManager.Instance().currentUserInfo.GetCurrentReciterIndex());
        Assert.Equal(Game.Fix("عبد الباسط عبد الصمد"), Game.Labels("titleLabelObj")[0]);
        // Sets a category and an aya range before loading Memorize so that the scene has something
        // to show, then checks that it names the chosen reciter and that local paths and URLs use
        // that reciter.
        GameManager.Instance().categorizeType = CategorizeType.BySura;
        GameManager.Instance().selectedAyaRange = QuranArrayHelper.GetAyaRangeFromGeneralIndex(111);
        Application.LoadLevel("Memorize");
        Game.Do("wait 0.1");
        Assert.Equal(Game.Fix(")عبد الباسط عبد الصمد("), Game.Label("reciterNameLabelObj"));
        Assert.Contains("001.mp3", RecitersUtility.GetLocalPathForAyah(1, 1));
        Assert.Contains("/Abdul_Basit_Murattal_64kbps/", RecitersUtility.GetURLForAyah(1, 1));

        // The reciter picked in ReciterSettings is stored only as the download reciter (index 1),
        // while the user's reciter stays at 3.
        Application.LoadLevel("ReciterSettings");
        Game.Do("wait 0.2", "call ReciterSettingsManager.SelectReciterButtonClick", "wait 0.3", "click 1", "wait 0.3");
        Assert.Equal(Game.Fix("القارئ: مشاري العفاسي"), Game.Label("titleLabel"));
        Assert.Equal(1, PlayerPrefsHelper.GetSelectedReciterIndexToDownload());
        Assert.Equal(3, GameManager.Instance().currentUserInfo.GetCurrentReciterIndex());
    }

    static Button SuraButton(int sura)
    {
        // Matches on the sura number as the object name and also requires a Button, because the
        // name alone may match objects without one.
        return Host.Objects.First(o => o.name == sura.ToString() && o.TryGetComponent(out Button _)).GetComponent<Button>();
    }

    static void DismissToast() { Game.Do("call ToastManager.OkButtonClick"); }

    [Fact]
    public void ChosenSurasDownloadAreGreyedAndAreDeleted()
    {
        Game.Launch("MainMenu", "call MainMenu.SettingsButtonClick", "wait 0.5");
        Assert.Equal(114, Game.Labels("titleLabelObj").Length - 1);
        // With no suras chosen, Download All only shows a toast and never opens the download
        // window.
        Game.Do("call ReciterSettingsManager.DownloadAllButtonTapped");
        Assert.Equal(Game.Fix("لم تقم باختيار السور"), Game.Label("toastMessageLabelObj"));
        Assert.False(Game.Object("downloadWindowPanel").activeSelf);
        DismissToast();

        // Clicking 113 twice deselects it, leaving 112 and 114; the window shows the first chosen
        // sura at its second aya of four.
        Game.Do("click 112", "click 113", "click 113", "click 114", "call ReciterSettingsManager.DownloadAllButtonTapped", "wait 0.5");
        Assert.True(Game.Object("downloadWindowPanel").activeSelf);
        Assert.Equal(Game.Fix("سورة الإخلاص"), Game.Label("downloadTitleLabelObj"));
        Assert.Equal(Game.Fix("جاري تحميل الآية 2 من 4"), Game.Label("downloadSubtitleLabelObj"));
        Game.Do("wait 4");
        Assert.False(Game.Object("downloadWindowPanel").activeSelf);
        Assert.Equal(Game.Fix("تم تحميل السور"), Game.Label("toastMessageLabelObj"));
        Assert.True(RecitersUtility.IsSuraDownloaded(112) && RecitersUtility.IsSuraDownloaded(114) && !RecitersUtility.IsSuraDownloaded(113));
        // Downloaded suras become non-interactable, while the unchosen 113 stays clickable with a
        // half-grey normal colour.
        Assert.False(SuraButton(112).interactable);
        Assert.True(SuraButton(113).interactable);
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.5f), SuraButton(113).colors.normalColor);

        DismissToast();
        // The first delete removes the reciter's whole directory and re-enables sura buttons; a
        // second delete finds nothing and reports it.
        Game.Do("call ReciterSettingsManager.DeleteAllButtonTapped");
        Assert.Equal(Game.Fix("تم حذف السور المحملة لهذا القارئ"), Game.Label("toastMessageLabelObj"));
        Assert.False(Directory.Exists(RecitersUtility.GetCurrentReciterDirectoryPath()));
        Assert.True(SuraButton(112).interactable);
        DismissToast();
        Game.Do("call ReciterSettingsManager.DeleteAllButtonTapped");
        Assert.Equal(Game.Fix("لا يوجد سور محملة لهذا القارئ"), Game.Label("toastMessageLabelObj"));
    }

    [Fact]
    public void DownloadAllQueuesEverySuraNotDownloadedAndStops()
    {
        Game.Launch("MainMenu", "call MainMenu.SettingsButtonClick", "wait 0.5");
        RecitersUtility.CreateMissingDirectoriesForCurrentReciter();
        // Sura 1 gets all seven aya files up front so that it counts as downloaded, which leaves
        // 113 suras for Download All to queue.
        for (int aya = 1; aya <= 7; aya++) File.WriteAllText(RecitersUtility.GetLocalPathForAyah(1, aya), "kept");
        Game.Relaunch("MainMenu", "call MainMenu.SettingsButtonClick", "wait 0.5");
        Game.Do("set downloadAllToggle Toggle.isOn True", "call ReciterSettingsManager.DownloadAllToggleTapped");
        Assert.False(Game.Object("suraListPanel").activeSelf);
        // The download-all toggle hides the sura list, so Download All queues from every sura that
        // has not been downloaded.
        Game.Do("call ReciterSettingsManager.DownloadAllButtonTapped", "wait 0.8");
        Assert.Equal(113, Game.Field<System.Collections.Generic.List<int>>(Game.Active<ReciterSettingsManager>(), "suraNumbersToDownload").Count);
        Assert.Equal(Game.Fix("سورة البقرة"), Game.Label("downloadTitleLabelObj"));
        // Stopping keeps the files already written (sura 2, aya 1) and does not fetch later ones
        // such as aya 10.
        Game.Do("call ReciterSettingsManager.StopDownloadButtonTapped", "wait 1");
        Assert.Equal(Game.Fix("تم ايقاف التحميل"), Game.Label("toastMessageLabelObj"));
        Assert.False(Game.Object("downloadWindowPanel").activeSelf);
        Assert.True(File.Exists(RecitersUtility.GetLocalPathForAyah(2, 1)));
        Assert.False(File.Exists(RecitersUtility.GetLocalPathForAyah(2, 10)));
    }

    [Fact]
    public void DownloadsSkipFilesThereAndStopAtAnError()
    {
        Game.Launch("MainMenu", "call MainMenu.SettingsButtonClick", "wait 0.5");
        RecitersUtility.CreateMissingDirectoriesForCurrentReciter();
        // A pre-written aya must survive the download unchanged, and the sura must still count as
        // downloaded.
        File.WriteAllText(RecitersUtility.GetLocalPathForAyah(112, 2), "kept");
        Game.Do("click 112", "call ReciterSettingsManager.DownloadAllButtonTapped", "wait 2");
        Assert.Equal("kept", File.ReadAllText(RecitersUtility.GetLocalPathForAyah(112, 2)));
        Assert.True(RecitersUtility.IsSuraDownloaded(112));
        DismissToast();

        var served = RecitersUtility.recitersBaseURL;
        // With this base URL the request gets a 404; downloading stops at that error, so nothing
        // is written for 113 and 114 stays selectable.
        RecitersUtility.recitersBaseURL = "http://www.everyayah.com/";
        try
        {
            var output = Game.Do("click 113", "click 114", "call ReciterSettingsManager.DownloadAllButtonTapped", "wait 2");
            Assert.Contains("WWW Error: 404", output);
            Assert.Equal(Game.Fix("تم ايقاف التحميل"), Game.Label("toastMessageLabelObj"));
            Assert.False(File.Exists(RecitersUtility.GetLocalPathForAyah(113, 1)));
            Assert.True(SuraButton(114).interactable);
        }
        finally
        {
            RecitersUtility.recitersBaseURL = served;
        }
    }
}
