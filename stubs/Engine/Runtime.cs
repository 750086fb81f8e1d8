// Stand-in for the Unity engine: the frame loop, invokes, coroutines, scenes and the static services.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: the player builds scenes through SceneBuilder and drives frames
    /// with RunFrame.
    /// </summary>
    public static class Host
    {
        internal class PendingInvoke { public MonoBehaviour target; public string method; public float due; public long order; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static long invokeOrder;
        internal static int frame;
        static string pendingScene;

        public static Action<string> SceneBuilder;
        public static Action<GameObject> FieldObjectCreated;
        public static Action<Component> ComponentCreated;
        public static string CurrentScene { get; private set; }
        public static bool QuitRequested { get; set; }
        public static KeyCode? PressedKey;

        public static IEnumerable<GameObject> Objects { get { return objects.ToList(); } }
        public static IEnumerable<Component> ComponentsOf(GameObject obj) { return obj.components.ToList(); }

        public static void RequestScene(string name) { pendingScene = name; }

        /// <summary>Drops the current scene's objects, invokes and coroutines and builds the named one.</summary>
        public static void LoadNow(string name)
        {
            pendingScene = null;
            foreach (var o in objects.ToList()) o.DestroyTree();
            objects.Clear();
            behaviours.Clear();
            started.Clear();
            invokes.Clear();
            routines.Clear();
            CurrentScene = name;
            Console.WriteLine("scene " + name);
            SceneBuilder(name);
        }

        public static void RunFrame()
        {
            frame++;
            // Time advances a fixed deltaTime each frame and ignores timeScale, whereas Unity's
            // Time.time is scaled.
            Time.time += Time.deltaTime;
            foreach (var b in behaviours.ToList())
                if (!started.Contains(b) && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
                {
                    started.Add(b);
                    Call(b, "Start");
                }
            foreach (var b in behaviours.ToList())
                if (started.Contains(b) && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
                    Call(b, "Update");
            foreach (var pending in invokes.Where(i => i.due <= Time.time + 1e-4f).OrderBy(i => i.due).ThenBy(i => i.order).ToList())
            {
                invokes.Remove(pending);
                if (!pending.target.destroyed) Call(pending.target, pending.method);
            }
            // Coroutines keep running on an inactive object here; Unity stops them when the object
            // is deactivated.
            foreach (var routine in routines.ToList())
                if (routine.lastStep < frame && routine.resumeAt <= Time.time + 1e-4f && !routine.owner.destroyed)
                    Step(routine);
            PressedKey = null;
            if (pendingScene != null) LoadNow(pendingScene);
        }

        /// <summary>Calls a method by name as Unity does; an exception is printed and the frame goes on.</summary>
        public static void Call(object target, string methodName)
        {
            MethodInfo method = null;
            for (var type = target.GetType(); type != null && method == null; type = type.BaseType)
                method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (method == null)
            {
                if (methodName != "Awake" && methodName != "Start" && methodName != "Update")
                    Console.WriteLine("Trying to Invoke method: " + target.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            try
            {
                var result = method.Invoke(target, null);
                if (result is IEnumerator e && target is MonoBehaviour mb) StartRoutine(mb, e);
            }
            catch (TargetInvocationException ex)
            {
                Report(ex.InnerException);
            }
        }

        public static void Report(Exception ex)
        {
            Console.WriteLine(ex.GetType().Name + ": " + ex.Message);
            var firstFrame = (ex.StackTrace ?? "").Split('\n').FirstOrDefault();
            if (!string.IsNullOrEmpty(firstFrame)) Console.WriteLine(" " + firstFrame.Trim());
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            routines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        static void Step(Coroutine routine)
        {
            routine.lastStep = frame;
            routine.resumeAt = 0;
            try
            {
                while (routine.stack.Count > 0)
                {
                    var top = routine.stack.Peek();
                    if (!top.MoveNext()) { routine.stack.Pop(); continue; }
                    var yielded = top.Current;
                    if (yielded is IEnumerator nested) { routine.stack.Push(nested); continue; }
                    // Any other yield, WaitForEndOfFrame included, resumes on the next frame here;
                    // Unity resumes WaitForEndOfFrame at the end of the same frame.
                    if (yielded is WaitForSeconds wait) routine.resumeAt = Time.time + wait.seconds;
                    return;
                }
            }
            catch (Exception ex)
            {
                Report(ex);
            }
            routine.stack.Clear();
            routines.Remove(routine);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal int lastStep;
        internal float resumeAt;
    }

    public class WaitForEndOfFrame { }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 1f / 30f;
        /// <summary>
        /// Setting this changes nothing here, unlike Unity, where it scales time and deltaTime.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Host.PressedKey == key; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Screen
    {
        static int Setting(string name, int fallback)
        {
            int value;
            return int.TryParse(Environment.GetEnvironmentVariable(name), out value) ? value : fallback;
        }

        /// <summary>
        /// Size comes from SCREEN_WIDTH and SCREEN_HEIGHT or a fixed default, not from a display as
        /// in Unity.
        /// </summary>
        public static int width { get { return Setting("SCREEN_WIDTH", 768); } }
        public static int height { get { return Setting("SCREEN_HEIGHT", 1280); } }
        /// <summary>
        /// These flags are stored but affect nothing here.
        /// </summary>
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
    }

    public static class Application
    {
        static string Folder(string variable, string fallback)
        {
            var path = Path.GetFullPath(Environment.GetEnvironmentVariable(variable) ?? fallback);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Paths come from environment variables or relative defaults and are created when read,
        /// unlike Unity's platform folders.
        /// </summary>
        public static string persistentDataPath { get { return Folder("PERSISTENT_DATA_PATH", "data/persistent"); } }
        public static string streamingAssetsPath { get { return Folder("STREAMING_ASSETS_PATH", "data/streaming"); } }

        /// <summary>
        /// Prints the URL instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
        /// <summary>
        /// Only sets QuitRequested, whereas Unity quits the player.
        /// </summary>
        public static void Quit() { Host.QuitRequested = true; }
        public static void LoadLevel(string name) { Host.RequestScene(name); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Host.RequestScene(sceneName); }
    }
}

namespace UnityEngine.Networking
{
    internal static class NamespaceMarker { }
}
