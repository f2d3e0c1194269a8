// Stand-in for the Unity engine (UnityEngine): Unity can't run here. Only the members that the
// game's scripts call, and the player loop that runs them: Start and Update on active objects,
// coroutines, Invoke by name and engine time, stepped by Engine.Run without real waiting.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using LitJson;

namespace UnityEngine
{
    public class Object
    {
        string ownname;
        internal bool destroyed;

        public virtual string name
        {
            get { return this.ownname; }
            set { this.ownname = value; }
        }

        // Deep-copies a GameObject tree with its components under parent.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Unity also accepts a component here and returns the copy's component; in this stub a
            // component gives null from the cast, so the call throws. The copy keeps the
            // original's name, where Unity adds "(Clone)", and no Awake or OnEnable runs on it.
            return (original as GameObject).clone(parent) as T;
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj != null)
            {
                Engine.later.Add(new KeyValuePair<float, Object>(Engine.time + t, obj));
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj != null)
            {
                obj.destroy();
            }
        }

        /// <summary>
        /// Destroying a component only marks it here. It stays in its object's list, so a destroyed
        /// MonoBehaviour still gets Start and Update each frame, whereas Unity removes the
        /// component and stops calling it.
        /// </summary>
        internal virtual void destroy()
        {
            this.destroyed = true;
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool anull = (object)a == null || a.destroyed;
            bool bnull = (object)b == null || b.destroyed;
            if (anull || bnull)
            {
                return anull && bnull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object o)
        {
            return o is Object && this == (Object)o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform;
        bool active = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            this.transform = this.AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return this.active; } }

        public bool activeInHierarchy
        {
            get { return this.active && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Unity also calls OnEnable or OnDisable on the object's scripts when this changes; this
        /// stub only sets the flag.
        /// </summary>
        public void SetActive(bool value)
        {
            this.active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)this.AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            this.components.Add(c);
            return c;
        }

        // A missing component is added, so a scene needs only names and children.
        public T GetComponent<T>() where T : Component
        {
            return (T)this.GetComponent(typeof(T));
        }

        /// <summary>
        /// Unity returns null for a missing component instead of adding one.
        /// </summary>
        public Component GetComponent(Type type)
        {
            return this.components.FirstOrDefault(c => type.IsInstanceOfType(c)) ?? this.AddComponent(type);
        }

        public bool TryGetComponent<T>(out T component) where T : Component
        {
            component = this.components.OfType<T>().FirstOrDefault();
            return component != null;
        }

        public T GetComponentInParent<T>() where T : Component
        {
            for (Transform t = this.transform; t != null; t = t.parent)
            {
                T c = t.gameObject.components.OfType<T>().FirstOrDefault();
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        internal GameObject clone(Transform parent)
        {
            GameObject copy = (GameObject)this.MemberwiseClone();
            copy.components = new List<Component>();
            foreach (Component c in this.components)
            {
                Component cc = c.copy();
                cc.gameObject = copy;
                copy.components.Add(cc);
            }
            copy.transform = copy.GetComponent<Transform>();
            copy.transform.children = new List<Transform>();
            copy.transform.parent = parent;
            foreach (Transform child in this.transform.children)
            {
                child.gameObject.clone(copy.transform);
            }
            Engine.objects.Add(copy);
            return copy;
        }

        internal override void destroy()
        {
            if (this.transform.parent != null)
            {
                this.transform.parent = null;
            }
            foreach (Transform child in this.transform.children.ToList())
            {
                child.gameObject.destroy();
            }
            this.destroyed = true;
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        GameObject owner;

        public GameObject gameObject
        {
            get { return this.owner; }
            internal set { this.owner = value; }
        }

        public Transform transform { get { return this.owner.transform; } }

        // As in Unity, a component's name is its GameObject's.
        public override string name
        {
            get { return this.owner.name; }
            set { this.owner.name = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return this.owner.GetComponent<T>();
        }

        internal virtual Component copy()
        {
            return (Component)this.MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        Transform up;
        public Vector3 localPosition;

        public Transform parent
        {
            get { return this.up; }
            // Unity keeps the world position when the parent changes by adjusting localPosition;
            // this stub leaves localPosition as it was.
            set
            {
                if (this.up != null)
                {
                    this.up.children.Remove(this);
                }
                this.up = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
            }
        }

        public int childCount { get { return this.children.Count; } }

        public Transform GetChild(int index)
        {
            return this.children[index];
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        List<Routine> routines = new List<Routine>();
        List<Invocation> invocations = new List<Invocation>();

        class Routine
        {
            public string name;
            public IEnumerator body;
            public object wait;
            public bool stopped;
        }

        class Invocation
        {
            public string name;
            public float at;
            public float rate;
        }

        internal override Component copy()
        {
            MonoBehaviour c = (MonoBehaviour)base.copy();
            c.started = false;
            c.routines = new List<Routine>();
            c.invocations = new List<Invocation>();
            return c;
        }

        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        MethodInfo method(string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(this.GetType(), name);
            MethodInfo m;
            if (!MonoBehaviour.methods.TryGetValue(key, out m))
            {
                m = this.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                MonoBehaviour.methods[key] = m;
            }
            return m;
        }

        object call(string name, params object[] args)
        {
            MethodInfo m = this.method(name);
            return m.Invoke(this, m.GetParameters().Length == 0 ? null : args);
        }

        public void StartCoroutine(string methodName, object value = null)
        {
            Routine r = new Routine { name = methodName, body = (IEnumerator)this.call(methodName, value) };
            this.routines.Add(r);
            this.step(r);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Routine r in this.routines.Where(r => r.name == methodName))
            {
                r.stopped = true;
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Routine r in this.routines)
            {
                r.stopped = true;
            }
        }

        public void Invoke(string methodName, float time)
        {
            this.InvokeRepeating(methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            this.invocations.Add(new Invocation { name = methodName, at = Engine.time + time, rate = repeatRate });
        }

        public void CancelInvoke(string methodName)
        {
            this.invocations.RemoveAll(i => i.name == methodName);
        }

        // The engine's log, not the screen.
        public static void print(object message)
        {
            Console.Error.WriteLine(message);
        }

        void step(Routine r)
        {
            if (!r.stopped && Engine.guard(() => r.body.MoveNext()) && !r.stopped)
            {
                r.wait = r.body.Current;
                return;
            }
            r.stopped = true;
            this.routines.Remove(r);
        }

        /// <summary>
        /// Unity calls Awake and OnEnable before Start; this stub calls neither, only Start once
        /// and then Update.
        /// </summary>
        internal void frame()
        {
            if (!this.started)
            {
                this.started = true;
                if (this.method("Start") != null)
                {
                    this.call("Start");
                }
            }
            if (this.method("Update") != null)
            {
                this.call("Update");
            }
        }

        internal void tick()
        {
            foreach (Invocation i in this.invocations.ToList())
            {
                // A repeating call runs once a frame at most, even when its rate is shorter.
                if (this.invocations.Contains(i) && i.at <= Engine.time)
                {
                    if (i.rate < 0f)
                    {
                        this.invocations.Remove(i);
                    }
                    else
                    {
                        i.at = Math.Max(i.at + i.rate, Engine.time);
                    }
                    Engine.guard(() => this.call(i.name) == null);
                }
            }
            foreach (Routine r in this.routines.ToList())
            {
                if (r.stopped)
                {
                    this.routines.Remove(r);
                }
                else if (Engine.ready(r.wait))
                {
                    this.step(r);
                }
            }
        }
    }

    // The driver of the player loop: each frame is 1/60 s of engine time, with no real waiting.
    public static class Engine
    {
        public const float frametime = 1f / 60f;
        public static float time;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<KeyValuePair<float, Object>> later = new List<KeyValuePair<float, Object>>();
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();

        // An error in a script is logged and the loop goes on, as in Unity's console.
        internal static bool guard(Func<bool> work)
        {
            try
            {
                return work();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException ? e.InnerException : e;
                Console.Error.WriteLine(inner.GetType().Name + ": " + inner.Message);
                return false;
            }
        }

        internal static bool ready(object wait)
        {
            WaitForSeconds w = wait as WaitForSeconds;
            if (w != null)
            {
                return Engine.time >= w.until;
            }
            WaitUntil u = wait as WaitUntil;
            if (u != null)
            {
                return u.predicate();
            }
            // Unity keeps a coroutine that yields a WWW suspended across frames until the request
            // ends. Here finish blocks the whole loop on the request, so the coroutine always
            // resumes in this same frame.
            WWW www = wait as WWW;
            if (www != null)
            {
                www.finish();
            }
            return true;
        }

        // One frame: Start and Update on active objects, then invokes, coroutines and destroys.
        public static void Frame()
        {
            List<MonoBehaviour> live = Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
            foreach (MonoBehaviour b in live)
            {
                Engine.guard(() => { b.frame(); return true; });
            }
            Engine.keys.Clear();
            Engine.time += Engine.frametime;
            foreach (MonoBehaviour b in Engine.objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
            {
                b.tick();
            }
            foreach (KeyValuePair<float, Object> d in Engine.later.Where(d => d.Key <= Engine.time).ToList())
            {
                Engine.later.Remove(d);
                d.Value.destroy();
            }
        }

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / Engine.frametime - 0.001));
            for (int i = 0; i < frames; i++)
            {
                Engine.Frame();
            }
        }

        // Holds a key down for the next frame.
        public static void Press(KeyCode key)
        {
            Engine.keys.Add(key);
        }

        // Forgets the scene, for a fresh start in the same process.
        public static void Reset()
        {
            Engine.objects.Clear();
            Engine.later.Clear();
            Engine.keys.Clear();
            PlayerPrefs.prefs = null;
        }
    }

    public class WaitForSeconds
    {
        internal float until;

        public WaitForSeconds(float seconds)
        {
            // Unity starts the wait when the object is yielded, so one instance can be reused.
            // This stub counts from construction, so a reused instance no longer waits.
            this.until = Engine.time + seconds;
        }
    }

    public class WaitUntil
    {
        internal Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed)
        {
            Random.rng = new System.Random(seed);
        }

        public static int Range(int min, int max)
        {
            return max <= min ? min : Random.rng.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // Unity can return max itself from the float Range. Here NextDouble stays below 1, so
            // max comes only from rounding.
            return min + (float)Random.rng.NextDouble() * (max - min);
        }
    }

    public static class Application
    {
        static string path;

        public static string persistentDataPath
        {
            // Unity's persistentDataPath is a fixed per-platform folder with no setter. Here it
            // defaults to a data folder under the current directory and can be set, and setting it
            // drops the cached prefs so they are read again from the new place.
            get { return Application.path ?? Path.Combine(Directory.GetCurrentDirectory(), "data"); }
            set { Application.path = value; PlayerPrefs.prefs = null; }
        }
    }

    // Kept in one JSON file under persistentDataPath, so the values last between runs.
    public static class PlayerPrefs
    {
        internal static JsonData prefs;

        static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static JsonData all
        {
            get
            {
                if (PlayerPrefs.prefs == null)
                {
                    PlayerPrefs.prefs = File.Exists(PlayerPrefs.file) ? JsonMapper.ToObject(File.ReadAllText(PlayerPrefs.file)) : new JsonData();
                    PlayerPrefs.prefs.SetJsonType(JsonType.Object);
                }
                return PlayerPrefs.prefs;
            }
        }

        static void set(string key, JsonData value)
        {
            PlayerPrefs.all[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            // Unity writes PlayerPrefs to disk on Save or at quit; this stub rewrites the whole
            // file on every set.
            File.WriteAllText(PlayerPrefs.file, PlayerPrefs.all.ToJson());
        }

        public static int GetInt(string key)
        {
            return PlayerPrefs.all.ContainsKey(key) && PlayerPrefs.all[key].IsInt ? (int)PlayerPrefs.all[key] : 0;
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.set(key, value);
        }

        public static string GetString(string key)
        {
            return PlayerPrefs.all.ContainsKey(key) && PlayerPrefs.all[key].IsString ? (string)PlayerPrefs.all[key] : "";
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.set(key, value);
        }
    }

    public enum KeyCode
    {
        A
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.keys.Contains(key);
        }
    }

    // The renderer is not rebuilt: a screenshot is a blank placeholder picture.
    public static class ScreenCapture
    {
        static readonly byte[] blank = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(filename, ScreenCapture.blank);
        }
    }

    // Blank sound: a clip is only a name, and a source remembers what it played last.
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip lastplayed;

        public void PlayOneShot(AudioClip clip)
        {
            this.lastplayed = clip;
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    // Reads Resources/<name>.json beside the program.
    public static class Resources
    {
        public static T Load<T>(string path) where T : TextAsset, new()
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            // Unity looks the asset up by name in its Resources folders and returns null when none
            // is found. This stub only reads a .json file there, and it throws when the file is
            // missing.
            return new T { name = path, text = File.ReadAllText(file) };
        }
    }

    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            this.fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            this.AddField(fieldName, i.ToString());
        }
    }

    // A real HTTP POST of the form; a coroutine that yields it waits until it is done.
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly System.Threading.Tasks.Task<string> request;
        public string error;
        public string text;

        public WWW(string url, WWWForm form)
        {
            this.request = WWW.post(url, form);
        }

        static async System.Threading.Tasks.Task<string> post(string url, WWWForm form)
        {
            HttpResponseMessage answer = await WWW.client.PostAsync(url, new FormUrlEncodedContent(form.fields));
            answer.EnsureSuccessStatusCode();
            return await answer.Content.ReadAsStringAsync();
        }

        public bool isDone { get { return this.request.IsCompleted; } }

        internal void finish()
        {
            try
            {
                this.text = this.request.Result;
            }
            catch (AggregateException e)
            {
                this.error = e.InnerException.Message;
            }
        }
    }
}

// Namespaces that the scripts only import.
namespace UnityEngine.UI { internal class Imported { } }
namespace UnityEngine.SceneManagement { internal class Imported { } }
namespace UnityEngine.Networking { internal class Imported { } }
namespace UnityEngine.Assertions { internal class Imported { } }
namespace UnityEngine.EventSystems { internal class Imported { } }
namespace UnityEngine.Events { internal class Imported { } }
namespace DG.Tweening { internal class Imported { } }
