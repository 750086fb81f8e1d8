using System.IO;
using System.Linq;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartDownloadsTheDatabaseThenAStartWithItGoesStraightOn()
    {
        var dir = TestSetup.NewDataDir();
        var first = TestSetup.Launch(dir, "Splash", "wait 2");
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
        for (int page = 1; page <= 600; page++) File.WriteAllText(Path.Combine(images, QuranImagesUtility.GetQuranPagePreviewFileName(page)), "kept");
        var output = TestSetup.Launch(dir, "QuranPages", "call QuranImageDownloader.StartDownload", "wait 3");
        Assert.Contains("scene Splash", output);
        Assert.Equal(604, Directory.GetFiles(images, "page*.png").Length);
        Assert.Equal("kept", File.ReadAllText(Path.Combine(images, "page001.png")));
        Assert.Equal(0x89, File.ReadAllBytes(Path.Combine(images, "page604.png")).First());
    }
}
