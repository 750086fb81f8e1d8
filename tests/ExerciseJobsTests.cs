/*
 * Drives the memorize exercise, the memorize test, the understanding test and listening through
 * the running game, then checks what they show, play and save. Each test starts from a wiped
 * launch through OpenSura or OpenItem. It then moves the game on with timed waits and button
 * calls, so the assertions depend on those wait lengths. Private manager fields are read by
 * reflection through Game.Field, which ties the tests to those field names. MemorizeToTheEnd and
 * PlayedAyas turn a run into ordered lists that the assertions compare.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Memorize, memorize test, understanding test and listening, on the sample suras.</summary>
public class ExerciseJobsTests
{
    /// <summary>
    /// Sura numbers are 1-based but list items are 0-based, so sura 112 clicks item 111.
    /// </summary>
    static void OpenSura(int sura, string exercise, int speed = 28)
    {
        OpenItem("BySura", sura - 1, exercise, speed);
    }

    /// <summary>Opens the item of the navigation list and its exercise at the speed.</summary>
    static void OpenItem(string list, int item, string exercise, int speed)
    {
        // Launch deletes saved files and resets the user before the commands run, so no results or
        // settings carry over from earlier tests.
        Game.Launch("QuranNavigationTypes", "call MemorizeNavigationTypesManager." + list + "ButtonTapped", "wait 0.2", "click " + item, "wait 0.2");
        // This is set only after Launch, because Launch replaces currentUserInfo with a new
        // UserInfo and an earlier speed would be lost. It also comes before the exercise button,
        // so the exercise starts at this speed.
        GameManager.Instance().currentUserInfo.SetMemorizeSpeed(speed);
        Game.Do("call MemNavItemChoicesManager." + exercise + "ButtonTapped", "wait 0.1");
    }

    static bool Visible(string name) { return Game.Object(name).activeInHierarchy; }

    /// <summary>Answers the current word of the memorize screen, rightly or not.</summary>
    static string AnswerWord(bool right)
    {
        var manager = Game.Active<MemorizeManager>();
        var choices = Game.Field<List<string>>(manager, "currentAyahChoices");
        var word = Game.Field<string[]>(manager, "currentAyahWords")[Game.Field<int>(manager, "currentAyahWordIndex")];
        // The word is assumed to be one of two choices. If whether choices[0] is the word matches
        // right, Choice1 is clicked, otherwise Choice2. For example, right false with the word
        // first clicks Choice2. The captured output is returned so callers can look for
        // exceptions.
        return Game.Do("call MemorizeManager.Choice" + ((choices[0] == word) == right ? 1 : 2) + "ButtonClick", "wait 0.3");
    }

    /// <summary>Answers every word rightly until the range ends, noting the aya and phase each aya starts in.</summary>
    static List<string> MemorizeToTheEnd()
    {
        var starts = new List<string>();
        // The 1000-step cap only stops a run that never leaves Memorize; normally the scene change
        // ends the loop.
        for (int step = 0; step < 1000 && Host.CurrentScene == "Memorize"; step++)
        {
            var manager = Game.Active<MemorizeManager>();
            // The choices are hidden while the aya is recited, so the loop waits instead of
            // answering.
            if (!Visible("choicesPanel")) { Game.Do("wait 0.5"); continue; }
            // Word index 0 marks the start of an aya. It is recorded as the revision index plus
            // the phase on top of nextMemorizePhases with the MemorizePhase prefix dropped, for
            // example "1 FirstTime".
            if (Game.Field<int>(manager, "currentAyahWordIndex") == 0)
                starts.Add(Game.Field<int>(manager, "revisionAyahIndex") + " " + Game.Field<Stack>(manager, "nextMemorizePhases").Peek().ToString().Replace("MemorizePhase", ""));
            Assert.DoesNotContain("Exception", AnswerWord(true));
        }
        return starts;
    }

    [Fact]
    public void MemorizeRecitesShowsThenTakesTheWordsToTheEndOfTheRange()
    {
        OpenSura(112, "Memorize");
        Game.Do("wait 0.3");
        Assert.True(Game.Active<MemorizeManager>().GetComponent<AudioSource>().isPlaying);
        Assert.Contains(Game.Fix("قل هو الله أحد"), Game.Label("ayaContentLabelObj"));
        // At 0.3 s the aya is recited and shown but no choices are offered yet; they appear by 2.2
        // s in all.
        Assert.False(Visible("choicesPanel"));
        Game.Do("wait 1.9");
        Assert.True(Visible("choicesPanel"));
        AnswerWord(true);
        Assert.Contains(Game.Fix("قل"), Game.Label("ayaContentLabelObj"));
        // The first word of aya 0 was already answered above, so the first recorded start is aya
        // 1. After first passes of ayas 1 to 3 come full-page revisions of ayas 0 to 3, then a
        // quarter-hizb revision.
        Assert.Equal(new[] { "1 FirstTime", "2 FirstTime", "3 FirstTime", "0 FullPageRevision", "1 FullPageRevision", "2 FullPageRevision",
            "3 FullPageRevision", "0 QHizbRevision" }, MemorizeToTheEnd().Take(8));
        Assert.Equal("MemNavItemChoices", Host.CurrentScene);
    }

    [Fact]
    public void AWrongWordLowersTheSpeedAndRepeatsTheAya()
    {
        OpenSura(112, "Memorize");
        // Two ups and one down take the speed from 28 to 29.
        Game.Do("call MemorizeManager.SpeedUpButtonClick", "call MemorizeManager.SpeedUpButtonClick", "call MemorizeManager.SpeedDownButtonClick", "wait 2.2");
        Assert.Equal("29", Game.Label("currentSpeedLabel"));
        AnswerWord(true);
        AnswerWord(false);
        Assert.Equal("28", Game.Label("currentSpeedLabel"));
        Game.Do("wait 0.4");
        var manager = Game.Active<MemorizeManager>();
        // After the wrong word, the same aya restarts from its first word instead of going on.
        Assert.Equal(0, Game.Field<int>(manager, "currentAyahWordIndex"));
        Assert.Equal(0, Game.Field<int>(manager, "revisionAyahIndex"));
        Assert.Contains(Game.Fix("قل هو الله أحد"), Game.Label("ayaContentLabelObj"));
        Game.Do("wait 2.2");
        AnswerWord(true);
        // One right answer lifts the speed from 28 to 28.1, compared to three decimals for float
        // error. lastMemorizeSpeed still holds 29 from before the drop.
        Assert.Equal(28.1f, Game.Field<float>(manager, "currentMemorizeSpeed"), 3);
        Assert.Equal(29f, Game.Field<float>(manager, "lastMemorizeSpeed"));
    }

    [Fact]
    public void SlowSpeedsReviseTheLastAyaTheBufferAndThePageParts()
    {
        // Speed 10 is within the thresholds in MemorizeSpeedManagerTests for last-aya,
        // quarter-page and half-page revision, so those phases appear here.
        OpenSura(112, "Memorize", 10);
        var starts = MemorizeToTheEnd();
        Assert.Equal(new[] { "0 FirstTime", "0 LastAyahRevision", "1 FirstTime", "1 LastAyahRevision", "0 BufferRevision", "1 BufferRevision" }, starts.Take(6));
        Assert.Contains("0 BufferRevision", starts);
        Assert.Contains("0 QPageRevision", starts);
        Assert.Contains("0 HPageRevision", starts);
        Assert.Equal("MemNavItemChoices", Host.CurrentScene);
    }

    [Fact]
    public void AQuarterPageIsRevisedWhenItsWordsAreReachedEvenWithBufferRevisions()
    {
        // Item 29 is the last juz, 78:1 to 114:6. By those thresholds, speed 15 enables
        // quarter-page revision but not last-aya revision.
        OpenItem("ByJuz", 29, "Memorize", 15);
        var starts = MemorizeToTheEnd();
        // IndexOf gives -1 for a missing entry. So this fails if the quarter-page start is
        // missing, if "9 FirstTime" is missing, or if the start comes after aya 9's first pass.
        Assert.InRange(starts.IndexOf("0 QPageRevision"), 0, starts.IndexOf("9 FirstTime"));
    }

    static void RunSql(string sql, int aya = 0, string text = "")
    {
        // Pooling is off so the connection really closes on dispose instead of staying in a pool.
        using (var connection = new SqliteConnection("Data Source=" + QuranDBConnect.QuranDBUnCompressedLocalPath + ";Pooling=False"))
        {
            connection.Open();
            var command = connection.CreateCommand();
            command.CommandText = sql;
            // Both parameters are bound on every call, defaulting to 0 and empty text, whether the
            // statement uses them or not.
            command.Parameters.AddWithValue("$aya", aya);
            command.Parameters.AddWithValue("$text", text);
            command.ExecuteNonQuery();
        }
    }

    [Fact]
    public void AQuarterHizbIsRevisedWhenItsWordsAreReachedThoughPagesAreRevisedOnTheWay()
    {
        TestSetup.EnsureQuranDb();
        for (int aya = 1; aya <= 6; aya++)
            RunSql("INSERT INTO verses VALUES (2, $aya, $text)", aya, string.Join(" ", Enumerable.Range(1, 65).Select(i => "كلمة" + i)));
        try
        {
            OpenSura(2, "Memorize");
            var starts = MemorizeToTheEnd();
            Assert.Contains("1 FullPageRevision", starts);
            // The quarter-hizb revision must come right after aya 4's first pass starts, even
            // though a full-page revision came earlier.
            Assert.Equal("0 QHizbRevision", starts[starts.IndexOf("4 FirstTime") + 1]);
        }
        finally
        {
            // Runs even when an assertion fails and removes every sura 2 row, so later tests see
            // the database without them.
            RunSql("DELETE FROM verses WHERE c0sura = 2");
        }
    }

    [Fact]
    public void WithRecitingOffTheChoicesComeAfterTheReadingTimeAndALocalRecitationIsPreferred()
    {
        OpenSura(112, "UnderstandTest");
        GameManager.Instance().currentUserInfo.SetRecitingEnabled(false);
        // Escape returns to the item choices so Memorize reopens with reciting off. Without
        // recitation the choices are still hidden at 3.4 s and shown by 3.9 s.
        Game.Do("key Escape", "wait 0.2", "call MemNavItemChoicesManager.MemorizeButtonTapped", "wait 3.4");
        Assert.False(Visible("choicesPanel"));
        Game.Do("wait 0.5");
        Assert.True(Visible("choicesPanel"));

        GameManager.Instance().currentUserInfo.SetRecitingEnabled(true);
        RecitersUtility.CreateMissingDirectoriesForCurrentReciter();
        var twoSeconds = new WWW(RecitersUtility.GetURLForAyah(112, 1)).bytes;
        // The served recitation of 112:1 is saved locally five times over. Audio still playing
        // after six seconds shows that the larger local file was chosen.
        File.WriteAllBytes(RecitersUtility.GetLocalPathForAyah(112, 1), Enumerable.Repeat(twoSeconds, 5).SelectMany(b => b).ToArray());
        Game.Do("key Escape", "wait 0.2", "call MemNavItemChoicesManager.MemorizeButtonTapped", "wait 6");
        Assert.True(Game.Active<MemorizeManager>().GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void PagePreviewAndTafseerPanels()
    {
        OpenSura(113, "Memorize");
        var images = QuranImagesUtility.GetQuranImagesDirectoryPath();
        Directory.CreateDirectory(images);
        // Saves the served page 604 image locally, so the preview loads a real picture whose
        // texture is 1024 wide.
        File.WriteAllBytes(Path.Combine(images, "page604.png"), new WWW(QuranImagesUtility.GetURLForQuranPageImage(604)).bytes);
        Game.Do("call MemorizeManager.QuranPagePreviewButtonClick", "wait 0.1");
        Assert.True(Visible("quranPagePreviewPanelObj"));
        Assert.Equal(1024, Game.Object("quranPagePreviewImageObj").GetComponent<Image>().sprite.texture.width);

        Game.Do("call MemorizeManager.WordsMeaningButtonClick");
        Assert.True(Visible("wordsMeaningPanelObj"));
        Assert.Equal(Game.Fix("التفسير الميسر"), Game.Label("wordMeaningTitleLabel"));
        Assert.Contains(Game.Fix("التفسير الميسر للآية 1 من السورة 113"), Game.Label("wordMeaningContentLabel"));
        Game.Do("call MemorizeManager.NextTafseerButtonTapped");
        Assert.Equal(Game.Fix("تفسير السعدي"), Game.Label("wordMeaningTitleLabel"));
        // One Next and two Previous steps leave TafseerIndex at 1 on currentUserInfo.
        Game.Do("call MemorizeManager.PreviousTafseerButtonTapped", "call MemorizeManager.PreviousTafseerButtonTapped");
        Assert.Equal(1, GameManager.Instance().currentUserInfo.TafseerIndex);
    }

    [Fact]
    public void MemorizeTestSavesEachAyaAnswerAsItsResult()
    {
        OpenSura(1, "Tasmee3");
        Game.Do("wait 0.5");
        for (int aya = 2; aya <= 7; aya++)
        {
            Assert.Contains(Game.Fix("قم بتسميع الآية " + aya + " ثم أظهرها"), Game.Label("questionLabelObj"));
            Game.Do("call PostMemorizeManager.Choice1ButtonClick", "wait 0.3");
            Assert.Contains(Game.Fix("هل قمت بتسميع الآية " + aya + " دون أخطاء ؟"), Game.Label("questionLabelObj"));
            // Choice1 reveals the aya and the second question takes the verdict: button 2 marks
            // aya 3 as not error-free, button 1 marks every other aya as error-free.
            Game.Do("call PostMemorizeManager.Choice" + (aya == 3 ? 2 : 1) + "ButtonClick", "wait 0.6");
        }
        Game.Do("call PostMemorizeManager.Choice1ButtonClick", "wait 0.5");
        Assert.Equal("MemNavItemChoices", Host.CurrentScene);
        // Six of seven ayas are right. 6/7 is about 85.7%, shown as 85, so the mark is cut down
        // rather than rounded.
        Assert.Equal("(85%)", Game.Label("memorizeMarkLabelObj"));
        // Aya 1 is stored true even though the prompts begin at aya 2. Index 7, the next sura,
        // stays false.
        Assert.Equal(new[] { true, true, false, true, true, true, true, false }, GameManager.Instance().currentUserInfo.ayaMemorizeResults.Take(8));
    }

    [Fact]
    public void ResultsLandOnTheAyasCumulativeIndex()
    {
        OpenSura(112, "Tasmee3");
        Assert.Equal(6221, AppUtility.AyaCumulativeIndexForAyaInfo(new AyaInfo { suraNumber = 112, ayaNumber = 1 }));
        Game.Do("call PostMemorizeManager.Choice1ButtonClick", "wait 0.3", "call PostMemorizeManager.Choice1ButtonClick", "wait 0.3");
        // Results are indexed by cumulative index, so Skip(6220) reads 6220 to 6223. 6220 is
        // before 112:1 and stays false, ayas 1 and 2 are true, and the unanswered aya 3 stays
        // false.
        Assert.Equal(new[] { false, true, true, false }, GameManager.Instance().currentUserInfo.ayaMemorizeResults.Skip(6220).Take(4));
    }

    [Fact]
    public void UnderstandingTestAsksEachMeaningAndShowsTheRightOneAfterAMistake()
    {
        OpenSura(1, "UnderstandTest");
        Game.Do("wait 0.5");
        for (int question = 0; question < 20 && Host.CurrentScene == "PostMemorize"; question++)
        {
            var manager = Game.Active<PostMemorizeManager>();
            object asked = Game.Field<object>(manager, "currentUnderstandingQuestion");
            var answers = Game.Field<List<string>>(asked, "answers");
            int right = Game.Field<int>(asked, "correctAnswerIndex");
            int aya = Game.Field<int>(manager, "currentAyaIndex");
            Assert.InRange(answers.Count, 2, 4);
            Assert.Equal(answers.Count, answers.Distinct().Count());
            bool mistake = aya == 1 && Game.Field<List<AyaWordMeaning>>(manager, "currentAyaWordsMeanings").Count == 0;
            // A wrong pick takes the next answer, (right + 1) % count, plus 1 for the 1-based
            // buttons. For example, right 2 of 3 answers gives Choice1.
            Game.Do("call PostMemorizeManager.Choice" + ((mistake ? (right + 1) % answers.Count : right) + 1) + "ButtonClick", "wait 0.6");
            if (mistake)
            {
                Assert.True(Game.Object("toastWindowObj").activeSelf);
                Assert.All(answers[right].Split(' '), word => Assert.Contains(Game.Fix(word), Game.Label("toastMessageLabelObj")));
            }
        }
        Assert.Equal("MemNavItemChoices", Host.CurrentScene);
        Assert.Equal(new[] { false, false, false, true, true, true, true }, GameManager.Instance().currentUserInfo.ayaUnderstandingResults.Take(7));
        Assert.Equal("(80%)", Game.Label("understandingMarkLabelObj"));
    }

    static List<int> PlayedAyas(string output)
    {
        // Returns the three-digit aya of each played sura 112 file, so "112003.mp3" gives 3.
        return Regex.Matches(output, @"112(\d{3})\.mp3").Select(m => int.Parse(m.Groups[1].Value)).ToList();
    }

    [Fact]
    public void ListeningRecitesTheAyasInTurnWithTheirTafseerAndStartsAgain()
    {
        OpenSura(112, "Listening");
        // The output of opening is discarded, so PlayedAyas below only sees what plays during the
        // two later waits.
        Assert.Contains(Game.Fix("للآية 1 من السورة 112"), Game.Label("wordMeaningContentLabel"));
        var output = Game.Do("wait 4.2");
        Assert.Contains(Game.Fix("للآية 3 من السورة 112"), Game.Label("wordMeaningContentLabel"));
        output += Game.Do("wait 4");
        // Ayas 2, 3 and 4 play, then aya 1 again as listening wraps to the start.
        Assert.Equal(new[] { 2, 3, 4, 1 }, PlayedAyas(output));

        var served = RecitersUtility.recitersBaseURL;
        // recitersBaseURL is static, so it is restored in finally to keep the changed value out of
        // later tests.
        RecitersUtility.recitersBaseURL = "http://www.everyayah.com/";
        try
        {
            output = Game.Do("key Escape", "wait 0.2", "call MemNavItemChoicesManager.ListeningButtonTapped", "wait 0.2");
            Assert.Contains(2, PlayedAyas(output));
        }
        finally
        {
            RecitersUtility.recitersBaseURL = served;
        }
    }

    [Fact]
    public void ListeningRepeatsAnAyaAndReplaysTheBlockBeforeIt()
    {
        // The limits are saved first and Relaunch is used because it keeps saved files, which
        // Launch deletes.
        PlayerPrefsHelper.SetMaxAyaRepeatCountForListening(2);
        PlayerPrefsHelper.SetMaxConsecutiveAyaRepeatCountForListening(2);
        Game.Relaunch("QuranNavigationTypes", "call MemorizeNavigationTypesManager.BySuraButtonTapped", "wait 0.2", "click 111", "wait 0.2");
        var output = Game.Do("call MemNavItemChoicesManager.ListeningButtonTapped", "wait 33");
        // With both limits at 2, each aya plays twice and then the last two play once together:
        // 1,1 then 2,2 then 1,2, then 3,3 then 2,3, wrapping to aya 1 after 4.
        Assert.Equal(new[] { 1, 1, 2, 2, 1, 2, 3, 3, 2, 3, 4, 4, 3, 4, 1, 1, 2 }, PlayedAyas(output));
    }

    [Fact]
    public void ListeningOptionsStayInTheirBoundsAndAreKept()
    {
        OpenSura(112, "Listening");
        // Twelve ups run past both caps, leaving 10 and 4.
        for (int i = 0; i < 12; i++) Game.Do("call PostMemorizeManager.AyaRpeatCountUpButtonTapped", "call PostMemorizeManager.AyaConsecutiveRpeatCountUpButtonTapped");
        Assert.Equal("10", Game.Label("ayaRepeatValueLabelObj"));
        Assert.Equal("4", Game.Label("ayaConsecutiveRepeatValueLabelObj"));
        for (int i = 0; i < 25; i++) Game.Do("call PostMemorizeManager.DelayDownButtonTapped");
        Assert.Equal("-2", Game.Label("delayValueLabelObj"));
        // From the floor of -2, twenty-three ups would pass the cap, so the delay stops at 3.
        for (int i = 0; i < 23; i++) Game.Do("call PostMemorizeManager.DelayUpButtonTapped");
        Assert.Equal("3", Game.Label("delayValueLabelObj"));
        // After the relaunch both values read back as set, so they are saved.
        Game.Relaunch("QuranNavigationTypes", "call MemorizeNavigationTypesManager.BySuraButtonTapped", "wait 0.2", "click 111", "wait 0.2", "call MemNavItemChoicesManager.ListeningButtonTapped", "wait 0.1");
        Assert.Equal("10", Game.Label("ayaRepeatValueLabelObj"));
        Assert.Equal("3", Game.Label("delayValueLabelObj"));
        for (int i = 0; i < 12; i++) Game.Do("call PostMemorizeManager.AyaRpeatCountDownButtonTapped");
        // Twelve downs from 10 stop at the floor of 1, and the preference holds the same value.
        Assert.Equal(1, PlayerPrefsHelper.GetMaxAyaRepeatCountForListening());
    }
}
