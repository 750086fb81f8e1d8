using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One storage stand-in for the whole run; in-process tests share one data folder, and each launch
/// of the player runs as its own process, as a user starts the program.
/// </summary>
public static class TestSetup
{
    public static StorageServer Storage;
    public static string DataDir;

    [ModuleInitializer]
    public static void Init()
    {
        DataDir = NewDataDir();
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(DataDir, "persistent"));
        Environment.SetEnvironmentVariable("STREAMING_ASSETS_PATH", Path.Combine(DataDir, "streaming"));
        Storage = new StorageServer(0, 1, Path.Combine(AppContext.BaseDirectory, "sample-quran.txt"));
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Storage.Port);
    }

    public static string NewDataDir()
    {
        var dir = Path.Combine(Path.GetTempPath(), "quran-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Puts the served quran.db into the in-process data folder, as the start does.</summary>
    public static void EnsureQuranDb()
    {
        if (!File.Exists(QuranDBConnect.QuranDBUnCompressedLocalPath))
            ZipUtil.ExtractZipFile(new WWW(QuranDBConnect.quranDBURL).bytes, Application.persistentDataPath);
        GameManager.Instance().quranDB.InitializeQuranDocument();
    }

    /// <summary>Runs the player at the scene with the commands as its input and returns what it printed.</summary>
    public static string Launch(string dataDir, string scene, params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\" " + scene)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        start.Environment["PERSISTENT_DATA_PATH"] = Path.Combine(dataDir, "persistent");
        start.Environment["STREAMING_ASSETS_PATH"] = Path.Combine(dataDir, "streaming");
        using (var player = Process.Start(start))
        {
            var output = player.StandardOutput.ReadToEndAsync();
            player.StandardInput.Write(string.Join("\n", commands) + "\n");
            player.StandardInput.Close();
            if (!player.WaitForExit(300000)) player.Kill();
            return output.Result;
        }
    }
}
