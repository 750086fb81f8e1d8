/*
 * Checks helpers directly, with no scene running: aya ranges and page lookups, speed thresholds
 * for revisions, label wrapping and the SQLite query wrapper. Range checks set categorizeType on
 * the shared GameManager, and later calls see it until it is set again.
 */
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class QuranArrayHelperTests
{
    /// <summary>
    /// The type is set on GameManager first, since the lookup takes no type argument.
    /// </summary>
    static string Range(CategorizeType type, int index)
    {
        GameManager.Instance().categorizeType = type;
        return Game.Format(QuranArrayHelper.GetAyaRangeFromGeneralIndex(index));
    }

    [Fact]
    public void RangesFollowTheCategorizeType()
    {
        // Indexes are 0-based. Index 603, the last page, spans suras 112 to 114.
        Assert.Equal("1:1-1:7", Range(CategorizeType.ByPage, 0));
        Assert.Equal("112:1-114:6", Range(CategorizeType.ByPage, 603));
        // Plan item 2 covers the same ayas as page 3 below.
        Assert.Equal("2:6-2:16", Range(CategorizeType.ByDailyPlan, 2));
        Assert.Equal("2:1-2:286", Range(CategorizeType.BySura, 1));
        Assert.Equal("2:26-2:43", Range(CategorizeType.ByQuarterHizb, 1));
        Assert.Equal("2:44-2:74", Range(CategorizeType.ByHalfHizb, 1));
        // Hizb 0 spans half-hizbs 0 and 1 together.
        Assert.Equal("1:1-2:74", Range(CategorizeType.ByHizb, 0));
        Assert.Equal("78:1-114:6", Range(CategorizeType.ByJuz, 29));
    }

    [Fact]
    public void PagesAreFoundFromTheirAyas()
    {
        Assert.Equal(1, QuranArrayHelper.GetPageNumberFromSuraAya(1, 7));
        Assert.Equal(3, QuranArrayHelper.GetPageNumberFromSuraAya(2, 6));
        Assert.Equal(604, QuranArrayHelper.GetPageNumberFromSuraAya(114, 6));
        // Pages are 1-based but PAGE_SURA_START is 0-based, so entry 603 is page 604.
        Assert.Equal(112, QuranArrayHelper.PAGE_SURA_START[603]);
        var page = QuranArrayHelper.GetPageRangeForAyaInfo(new AyaInfo { suraNumber = 2, ayaNumber = 10 });
        Assert.Equal(6, page.startAyaInfo.ayaNumber);
        Assert.Equal(16, page.endAyaInfo.ayaNumber);
    }
}

public class MemorizeSpeedManagerTests
{
    [Fact]
    public void SpeedThresholds()
    {
        // Slower speeds get more buffer ayas: 5 at speed 1, 2 at 24, 1 at 25. Revisions switch off
        // above 10, 20 and 25.
        Assert.Equal(5, MemorizeSpeedManager.GetInitialBufferCountAccordingToMemorizeSpeed(1));
        Assert.Equal(2, MemorizeSpeedManager.GetInitialBufferCountAccordingToMemorizeSpeed(24));
        Assert.Equal(1, MemorizeSpeedManager.GetInitialBufferCountAccordingToMemorizeSpeed(25));
        Assert.True(MemorizeSpeedManager.IsLastAyahRevisionEnabled(10));
        Assert.False(MemorizeSpeedManager.IsLastAyahRevisionEnabled(11));
        Assert.True(MemorizeSpeedManager.IsQuarterPageRevisionEnabled(20));
        Assert.False(MemorizeSpeedManager.IsQuarterPageRevisionEnabled(21));
        Assert.True(MemorizeSpeedManager.IsHalfPageRevisionEnabled(25));
        Assert.False(MemorizeSpeedManager.IsHalfPageRevisionEnabled(26));
    }

    [Fact]
    public void PageTimeIsRoundedUpMinutes()
    {
        // Reads the speed from currentUserInfo: speed 7 gives 9 minutes and speed 30 gives 2.
        GameManager.Instance().currentUserInfo.SetMemorizeSpeed(7);
        Assert.Equal(9, MemorizeSpeedManager.GetMemorizeTimeForCurrentSpeed());
        GameManager.Instance().currentUserInfo.SetMemorizeSpeed(30);
        Assert.Equal(2, MemorizeSpeedManager.GetMemorizeTimeForCurrentSpeed());
    }
}

public class LabelHelperTests
{
    [Fact]
    public void WrapsByWordsAndCountsLines()
    {
        var label = new GameObject("label").AddComponent<CYVEVEXLabelHelper>();
        label.SetWrappedUnicodeText("قل هو الله أحد", 10, true);
        Assert.Equal(2, label.numLines);
        // Each line is fixed for Arabic on its own and then joined with a newline.
        Assert.Equal(ArabicSupport.ArabicFixer.Fix("قل هو الله") + "\n" + ArabicSupport.ArabicFixer.Fix("أحد"), label.GetComponent<Text>().text);

        // The line count resets to 1 and the diacritic marks are dropped.
        label.SetWrappedUnicodeText("بِسْمِ اللَّهِ", 40, false);
        Assert.Equal(1, label.numLines);
        Assert.Equal(ArabicSupport.ArabicFixer.Fix("بسم الله"), label.GetComponent<Text>().text);
    }
}

public class SqliteDatabaseTests
{
    [Fact]
    public void QueriesRowsAndReportsFailures()
    {
        var path = Path.Combine(Application.persistentDataPath, "rules-test.db");
        // File.Delete does nothing if the file is absent, so each run starts empty.
        File.Delete(path);
        using (var connection = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
        {
            connection.Open();
            var command = connection.CreateCommand();
            command.CommandText = "CREATE TABLE t (a INTEGER, b TEXT); INSERT INTO t VALUES (1, 'x'), (2, NULL);";
            command.ExecuteNonQuery();
        }
        // SqliteDatabase takes a bare file name and finds it in the persistent data path.
        var db = new SqliteDatabase("rules-test.db");
        var table = db.ExecuteQuery("SELECT a, b FROM t ORDER BY a");
        Assert.Equal(new[] { "a", "b" }, table.Columns);
        Assert.Equal(2, table.Rows.Count);
        Assert.Equal("x", table[0]["b"]);
        // A SQL NULL comes back as null.
        Assert.Null(table[1]["b"]);
        // A missing table and an absent file both raise SqliteException.
        Assert.Throws<SqliteException>(() => db.ExecuteQuery("SELECT * FROM missing"));
        Assert.Throws<SqliteException>(() => new SqliteDatabase("absent.db").ExecuteQuery("SELECT 1"));
    }
}
