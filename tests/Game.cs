using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Runs the game in this process through the player, as a launch with a new user's data, and reads
/// what the screens hold.
/// </summary>
public static class Game
{
    /// <summary>A new launch at the scene, with no saved settings, then the commands.</summary>
    public static string Launch(string scene, params string[] commands)
    {
        foreach (var file in Directory.GetFiles(Application.persistentDataPath).Where(f => !f.EndsWith("quran.db")))
            File.Delete(file);
        foreach (var dir in Directory.GetDirectories(Application.persistentDataPath).Concat(Directory.GetDirectories(Application.streamingAssetsPath)))
            Directory.Delete(dir, true);
        return Relaunch(scene, commands);
    }

    /// <summary>A launch at the scene that keeps what earlier runs saved.</summary>
    public static string Relaunch(string scene, params string[] commands)
    {
        TestSetup.EnsureQuranDb();
        var manager = GameManager.Instance();
        manager.scenesStack.Clear();
        manager.lastSceneIsPoppedByBackButton = false;
        manager.selectedUserNameIndex = 0;
        manager.considerUserReciter = false;
        manager.currentUserInfo = new UserInfo();
        Host.QuitRequested = false;
        return Capture(() => Player.Start(scene), commands);
    }

    /// <summary>Goes on in the running game.</summary>
    public static string Do(params string[] commands)
    {
        return Capture(() => { }, commands);
    }

    static string Capture(Action first, string[] commands)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            first();
            foreach (var command in commands) Player.Execute(command);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public static T Active<T>() where T : Component
    {
        return Host.Objects.Where(o => o.activeInHierarchy).SelectMany(Host.ComponentsOf).OfType<T>().First();
    }

    public static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    /// <summary>The texts of the visible labels with that name, in the order they were made.</summary>
    public static string[] Labels(string objectName)
    {
        return Host.Objects.Where(o => o.name == objectName && o.activeInHierarchy)
            .Select(o => o.GetComponent<UnityEngine.UI.Text>().text).ToArray();
    }

    public static string Label(string objectName)
    {
        return Labels(objectName).FirstOrDefault();
    }

    /// <summary>A range as SURA:AYA-SURA:AYA.</summary>
    public static string Format(AyaRange r)
    {
        return r.startAyaInfo.suraNumber + ":" + r.startAyaInfo.ayaNumber + "-" + r.endAyaInfo.suraNumber + ":" + r.endAyaInfo.ayaNumber;
    }

    public static string Fix(string text)
    {
        return ArabicSupport.ArabicFixer.Fix(text);
    }

    public static GameObject Object(string name)
    {
        return Host.Objects.First(o => o.name == name);
    }
}
