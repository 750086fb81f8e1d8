/*
 * Launches the player as separate processes on fresh data folders, or in-process, to check startup
 * downloads and archive handling. Pre-written placeholder files show which downloads are skipped.
 * A PNG file's first byte, 0x89, shows which files were really fetched. Swapping a static base URL
 * inside try/finally forces one failure and then restores the served URL.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartDownloadsTheDatabaseThenAStartWithItGoesStraightOn()
    {
        var dir = TestSetup.NewDataDir();
        var first = TestSetup.Launch(dir, "Splash", "wait 2");
        // The first start downloads the database and reaches MainMenu with run count 1; the second
        // keeps the same write time, so quran.db was not fetched again.
        Assert.Contains("scene Splash\nscene MainMenu\n", first);
        Assert.Contains("run count = 1", first);
        var db = Path.Combine(dir, "persistent", "quran.db");
        var written = File.GetLastWriteTimeUtc(db);

        var second = TestSetup.Launch(dir, "Splash", "wait 2");
        Assert.Contains("scene Splash\nscene MainMenu\n", second);
        Assert.Contains("run count = 2", second);
        Assert.Equal(written, File.GetLastWriteTimeUtc(db));
    }

    [Fact]
    public void PageImagesDownloadSkippingThoseThereThenSplash()
    {
        var dir = TestSetup.NewDataDir();
        var images = Path.Combine(dir, "streaming", "quran_images");
        Directory.CreateDirectory(images);
        // Pages 5 to 604 are pre-written, so only pages 1 to 4 are fetched before the flow moves
        // on to Splash.
        for (int page = 5; page <= 604; page++) File.WriteAllText(Path.Combine(images, QuranImagesUtility.GetQuranPagePreviewFileName(page)), "kept");
        var output = TestSetup.Launch(dir, "QuranPages", "call QuranImageDownloader.StartDownload", "wait 3");
        Assert.Contains("scene Splash", output);
        Assert.DoesNotContain("Exception", output);
        Assert.Equal(604, Directory.GetFiles(images, "page*.png").Length);
        Assert.Equal("kept", File.ReadAllText(Path.Combine(images, "page604.png")));
        Assert.Equal(0x89, File.ReadAllBytes(Path.Combine(images, "page001.png")).First());
    }

    [Fact]
    public void APageThatFailsStopsTheDownloadUntilItIsStartedAgain()
    {
        Game.Launch("QuranPages");
        var images = QuranImagesUtility.GetQuranImagesDirectoryPath();
        Directory.CreateDirectory(images);
        // With pages 3 to 604 present, only pages 1 and 2 are needed; an empty folder as the base
        // URL makes the first fetch fail.
        for (int page = 3; page <= 604; page++) File.WriteAllText(Path.Combine(images, QuranImagesUtility.GetQuranPagePreviewFileName(page)), "kept");
        var served = QuranImagesUtility.quranPageImagesBaseURL;
        QuranImagesUtility.quranPageImagesBaseURL = "file://" + TestSetup.NewDataDir() + "/";
        try
        {
            var output = Game.Do("call QuranImageDownloader.StartDownload", "wait 1");
            // Exactly one error line means the download stopped at the first failure instead of
            // trying the next page.
            Assert.Single(output.Split('\n'), line => line.StartsWith("WWW Error"));
        }
        finally
        {
            QuranImagesUtility.quranPageImagesBaseURL = served;
        }
        // After the URL is restored, a fresh start completes and reaches Splash, and page 2 is now
        // a real PNG.
        Assert.Contains("scene Splash", Game.Do("call QuranImageDownloader.StartDownload", "wait 1"));
        Assert.Equal(0x89, File.ReadAllBytes(Path.Combine(images, "page002.png")).First());
    }

    [Fact]
    public void ArchivesUnpackWholeWithTheirFoldersAndLargeFiles()
    {
        var dir = TestSetup.NewDataDir();
        // Seed 1 makes the 300000 random bytes the same on every run.
        var large = new byte[300000];
        new System.Random(1).NextBytes(large);
        var zip = new MemoryStream();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        {
            // The explicit directory entry and the nested file check that extraction creates
            // folders and keeps the large contents intact.
            archive.CreateEntry("images/");
            using (var entry = archive.CreateEntry("images/pages/page001.png").Open()) entry.Write(large);
        }
        ZipUtil.ExtractZipFile(zip.ToArray(), Path.Combine(dir, "zip"));
        Assert.Equal(large, File.ReadAllBytes(Path.Combine(dir, "zip", "images", "pages", "page001.png")));

        Directory.CreateDirectory(Path.Combine(dir, "in", "sub"));
        File.WriteAllBytes(Path.Combine(dir, "in", "sub", "large.bin"), large);
        File.WriteAllText(Path.Combine(dir, "in", "small.txt"), "small");
        // A round trip through CompressDirectory and DecompressToDirectory must rebuild the
        // subfolder and both files byte for byte.
        ZipUtil.CompressDirectory(Path.Combine(dir, "in"), Path.Combine(dir, "packed.gz"), null);
        ZipUtil.DecompressToDirectory(Path.Combine(dir, "packed.gz"), Path.Combine(dir, "out"), null);
        Assert.Equal(large, File.ReadAllBytes(Path.Combine(dir, "out", "sub", "large.bin")));
        Assert.Equal("small", File.ReadAllText(Path.Combine(dir, "out", "small.txt")));
    }
}
