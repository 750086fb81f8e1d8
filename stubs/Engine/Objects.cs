// Stand-in for the Unity engine: objects, components and behaviours, only the members the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        /// <summary>
        /// Unlike Unity, which clones the whole hierarchy with its field values, this stub adds
        /// fresh components of the same types, copies no field values or children, and throws for
        /// anything but a GameObject.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            var source = (GameObject)original;
            var copy = new GameObject(source.name + "(Clone)");
            foreach (var component in source.components.ToList())
                if (!(component is Transform)) copy.AddComponent(component.GetType());
            copy.SetActive(source.activeSelf);
            return copy;
        }

        /// <summary>
        /// Destruction takes effect at once here; Unity defers it to the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); }
        }

        /// <summary>
        /// Does nothing here, and LoadNow destroys every object, whereas Unity keeps the target
        /// across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new RectTransform { gameObject = this });
            Host.objects.Add(this);
        }

        public GameObject() : this("New Game Object") { }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only sets the flag here; Unity also calls OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        /// <summary>
        /// A missing component is added here, whereas Unity's GetComponent returns null.
        /// </summary>
        public T GetComponent<T>() where T : Component
        {
            T found;
            return TryGetComponent(out found) ? found : (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType) ?? AddComponent(type);
        }

        public bool TryGetComponent<T>(out T component) where T : Component
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>
        /// Fills the null public GameObject and asset fields as a scene's serialized references would,
        /// then wakes the component.
        /// </summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.GetValue(component) != null) continue;
                if (field.FieldType == typeof(GameObject))
                {
                    var child = new GameObject(field.Name);
                    child.transform.SetParent(transform);
                    Host.FieldObjectCreated?.Invoke(child);
                    field.SetValue(component, child);
                }
                else if (field.FieldType == typeof(AudioClip) || field.FieldType == typeof(Sprite)
                         || field.FieldType == typeof(RuntimeAnimatorController))
                {
                    var asset = (Object)Activator.CreateInstance(field.FieldType, true);
                    asset.name = field.Name;
                    field.SetValue(component, asset);
                }
            }
            Host.ComponentCreated?.Invoke(component);
            components.Add(component);
            // Awake runs even on an inactive object here; Unity waits until the object becomes
            // active.
            if (component is MonoBehaviour behaviour)
            {
                Host.behaviours.Add(behaviour);
                Host.Call(behaviour, "Awake");
            }
            return component;
        }

        public static GameObject Find(string name)
        {
            return Host.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        internal void DestroyTree()
        {
            destroyed = true;
            Host.objects.Remove(this);
            foreach (var c in components) c.destroyed = true;
            foreach (var child in Host.objects.Where(o => o.transform.parent == transform).ToList()) child.DestroyTree();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time)
        {
            Host.invokes.Add(new Host.PendingInvoke { target = this, method = methodName, due = Time.time + time, order = Host.invokeOrder++ });
        }

        public void CancelInvoke()
        {
            Host.invokes.RemoveAll(i => i.target == this);
        }

        public void CancelInvoke(string methodName)
        {
            Host.invokes.RemoveAll(i => i.target == this && i.method == methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartRoutine(this, routine);
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>Finds the type by name, runs its private constructor and its Awake.</summary>
        public static ScriptableObject CreateInstance(string className)
        {
            // A name no loaded assembly knows throws here; Unity logs a warning and returns null.
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(className, false)).First(t => t != null);
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            Host.Call(instance, "Awake");
            return instance;
        }
    }

    public class Transform : Component
    {
        public Transform parent { get; private set; }
        public Vector3 position { get; set; }
        public Vector3 localPosition { get; set; }

        public void SetParent(Transform newParent) { parent = newParent; }

        IEnumerable<Transform> Children()
        {
            return Host.objects.Select(o => o.transform).Where(t => t.parent == this);
        }

        public int childCount { get { return Children().Count(); } }
        public Transform GetChild(int index) { return Children().ElementAt(index); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }

    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// Rect and pivot are ignored here, unlike Unity.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture };
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>Size read from a PNG's IHDR chunk; no pixels are decoded.</summary>
    public class Texture2D : Texture
    {
        internal Texture2D(byte[] png)
        {
            if (png != null && png.Length >= 24)
            {
                width = (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19];
                height = (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23];
            }
        }
    }

    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
        public AudioDataLoadState loadState { get; internal set; } = AudioDataLoadState.Unloaded;
    }

    /// <summary>Plays nothing audible: a clip counts as playing for its length in game time.</summary>
    public class AudioSource : Behaviour
    {
        float playingUntil = -1;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool isPlaying { get { return Time.time < playingUntil; } }

        public void Play() { playingUntil = Time.time + (clip != null ? clip.length : 0); }
        public void Stop() { playingUntil = -1; }
        public void PlayOneShot(AudioClip oneShot) { playingUntil = Math.Max(playingUntil, Time.time + oneShot.length); }
        /// <summary>
        /// Plays nothing here; Unity plays the clip from a temporary object at that position.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip audioClip, Vector3 position) { }
    }
}
