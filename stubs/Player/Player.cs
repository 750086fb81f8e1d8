// The player: does the Unity host's part. It builds each scene from the table below (what the
// scenes' inspector would hold), runs frames in game time and turns typed commands into taps and keys.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    static readonly Dictionary<string, Type[]> scenes = new Dictionary<string, Type[]>
    {
        { "Splash", new[] { typeof(QuranImageDownloader), typeof(SplashManager) } },
        { "QuranPages", new[] { typeof(QuranImageDownloader) } },
        { "MainMenu", new[] { typeof(MainMenu) } },
        { "AboutUs", new[] { typeof(AboutUsManager) } },
        { "UserMainScene", new[] { typeof(UserMainSceneManager) } },
        { "SelectUserName", new[] { typeof(SelectUserNameManager) } },
        { "QuranNavigationTypes", new[] { typeof(MemorizeNavigationTypesManager) } },
        { "MemorizeNavigationItems", new[] { typeof(MemorizeNavigationItemSceneManager) } },
        { "MemNavItemChoices", new[] { typeof(MemNavItemChoicesManager) } },
        { "Memorize", new[] { typeof(AudioSource), typeof(MemorizeManager) } },
        { "PostMemorize", new[] { typeof(AudioSource), typeof(PostMemorizeManager) } },
        { "UserSettings", new[] { typeof(UserSettingsManager) } },
        { "PlanSelectSuraAya", new[] { typeof(PlanSelectSuraAyaManager) } },
        { "SelectReciter", new[] { typeof(SelectReciterManager) } },
        { "ReciterSettings", new[] { typeof(RecitersDownloader), typeof(ReciterSettingsManager) } },
    };

    /// <summary>Components that field objects carry from the start, because their Start hides them.</summary>
    static readonly Dictionary<string, Type> fieldComponents = new Dictionary<string, Type>
    {
        { "toastObj", typeof(ToastManager) },
        { "toastWindowObj", typeof(ToastManager) },
        { "sideMenuPanelPrefab", typeof(SideMenuManager) },
        { "revisionIndicatorLabelObj", typeof(GUIBlinker) },
    };

    /// <summary>Panels that the code opens itself, so the scenes hold them hidden.</summary>
    static readonly HashSet<string> hiddenObjects = new HashSet<string>
    {
        "downloadWindowPanel", "quranPagePreviewPanelObj", "wordsMeaningPanelObj", "userNameDialogPanelObj",
        "instructionsPanelObj", "listeningOptionsPanelObj", "levelLoaderPanelObj", "suraListPanel"
    };

    public static void Start(string scene)
    {
        Host.SceneBuilder = name =>
        {
            var root = new GameObject("Canvas");
            foreach (var type in scenes[name]) root.AddComponent(type);
        };
        Host.FieldObjectCreated = obj =>
        {
            Type component;
            if (fieldComponents.TryGetValue(obj.name, out component)) obj.AddComponent(component);
            if (hiddenObjects.Contains(obj.name)) obj.SetActive(false);
        };
        Host.ComponentCreated = component =>
        {
            var reciterSettings = component as ReciterSettingsManager;
            if (reciterSettings != null) reciterSettings.numButtons = 114;
        };
        Host.LoadNow(scene);
        Host.RunFrame();
    }

    static IEnumerable<GameObject> Active(string name)
    {
        return Host.Objects.Where(o => o.name == name && o.activeInHierarchy);
    }

    static Type ComponentType(string name)
    {
        return new[] { typeof(Text).Assembly, typeof(GameManager).Assembly }
            .SelectMany(a => a.GetTypes()).First(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
    }

    /// <summary>Runs one command, then one frame.</summary>
    public static void Execute(string line)
    {
        var words = line.Trim().Split(new[] { ' ' }, 2);
        var rest = words.Length > 1 ? words[1].Trim() : "";
        try
        {
            switch (words[0])
            {
                case "wait":
                    int frames = (int)Math.Round(float.Parse(rest, CultureInfo.InvariantCulture) / Time.deltaTime);
                    for (int i = 0; i < frames && !Host.QuitRequested; i++) Host.RunFrame();
                    break;
                case "call":
                    var parts = rest.Split('.');
                    var target = Host.Objects.Where(o => o.activeInHierarchy)
                        .SelectMany(Host.ComponentsOf).FirstOrDefault(c => c.GetType().Name == parts[0]);
                    if (target == null) Console.WriteLine("no active " + parts[0]);
                    else Host.Call(target, parts[1]);
                    break;
                case "click":
                    Button button = null;
                    // The listeners run even when the button is not interactable, while Unity's
                    // Button ignores a click then.
                    var clicked = Active(rest).FirstOrDefault(o => o.TryGetComponent(out button));
                    if (clicked == null) Console.WriteLine("no button " + rest);
                    else button.onClick.Invoke();
                    break;
                case "set":
                    var setWords = rest.Split(new[] { ' ' }, 3);
                    var member = setWords[1].Split('.');
                    var obj = Active(setWords[0]).FirstOrDefault();
                    if (obj == null) { Console.WriteLine("no object " + setWords[0]); break; }
                    var component = obj.GetComponent(ComponentType(member[0]));
                    var property = component.GetType().GetProperty(member[1]);
                    property.SetValue(component, Convert.ChangeType(setWords.Length > 2 ? setWords[2] : "", property.PropertyType, CultureInfo.InvariantCulture));
                    break;
                case "key":
                    Host.PressedKey = (KeyCode)Enum.Parse(typeof(KeyCode), rest);
                    break;
                case "show":
                    foreach (var o in Host.Objects.Where(o => o.activeInHierarchy))
                    {
                        Text text;
                        if (o.TryGetComponent(out text) && text.enabled && !string.IsNullOrEmpty(text.text))
                            Console.WriteLine(o.name + ": " + text.text);
                    }
                    break;
                case "":
                    break;
                default:
                    Console.WriteLine("unknown command " + words[0]);
                    break;
            }
        }
        catch (Exception ex)
        {
            Host.Report(ex);
        }
        if (!Host.QuitRequested) Host.RunFrame();
    }

    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "Splash");
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            Execute(line);
    }
}
