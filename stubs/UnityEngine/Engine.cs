// Stand-in for the Unity player loop, scenes, assets, time and log (not Unity): the host calls Engine.Frame once a frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    // Stand-in only: what the host uses to play the engine's part.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        internal static string sceneToLoad;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // Scene builders by name, registered by the host; SceneManager.LoadScene runs them.
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        // One frame: Start, Update, tweens, LateUpdate, coroutines, due destroys, then a pending scene load.
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var behaviours = Live().ToList();
            foreach (var b in behaviours.Where(b => !b.started && Runs(b))) { b.started = true; Send(b, "Start"); }
            foreach (var b in behaviours.Where(b => b.started && Runs(b))) Send(b, "Update");
            DG.Tweening.DOTween.Tick(deltaTime);
            foreach (var b in behaviours.Where(b => b.started && Runs(b))) Send(b, "LateUpdate");
            // Coroutines resume after LateUpdate in this stub; Unity resumes those waiting on null
            // or WaitForSeconds after Update and before LateUpdate.
            foreach (var co in coroutines.ToList())
            {
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
                if (!co.Ready()) continue;
                bool running;
                try { running = co.Step(); }
                catch (Exception e) { Debug.LogException(e); running = false; }
                if (!running) coroutines.Remove(co);
            }
            foreach (var d in destroys.Where(d => d.at <= Time.time).ToList()) { destroys.Remove(d); Object.DestroyNow(d.obj); }
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                foreach (var go in objects.Where(g => g.transform.parent == null && !g.keep).ToList()) Object.DestroyNow(go);
                Scenes[name]();
            }
        }

        // Clears the whole world, kept objects and tweens included.
        public static void Reset()
        {
            foreach (var go in objects.ToList()) Object.DestroyNow(go);
            coroutines.Clear();
            destroys.Clear();
            sceneToLoad = null;
            DG.Tweening.DOTween.KillAll();
        }

        static IEnumerable<MonoBehaviour> Live() => objects.SelectMany(g => g.components.OfType<MonoBehaviour>());
        static bool Runs(Behaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        internal static void Awake(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            Send(c, "Awake");
        }
        internal static void AwakeTree(GameObject go)
        {
            if (!go.active) return;
            foreach (var c in go.components.ToList()) Awake(c);
            foreach (var t in go.transform.children.ToList()) AwakeTree(t.gameObject);
        }

        // Calls a Unity message (Awake, Start, Update, ...) declared on the component's type or its bases; an exception is logged, as in Unity.
        internal static void Send(Component c, string message)
        {
            var key = (c.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var t = c.GetType(); method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[key] = method;
            }
            if (method == null) return;
            try { method.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("[error] " + message);
        public static void LogException(Exception exception) => LogError(exception);
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }
    /// <summary>
    /// This Sprite holds no texture, rect or pivot, unlike Unity's.
    /// </summary>
    public class Sprite : Object { }
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
        static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (loaded.TryGetValue((path, type), out var asset)) return asset;
            // Only TextAsset, GameObject, Sprite and AudioClip map to a file here, and any other
            // type gives null, though Unity's Resources.Load can load other asset types.
            string ext = type == typeof(TextAsset) ? ".json" : type == typeof(GameObject) ? ".prefab" : type == typeof(Sprite) ? ".png" : type == typeof(AudioClip) ? ".wav" : null;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
            if (ext == null || !File.Exists(file)) return null;
            if (type == typeof(TextAsset)) asset = new TextAsset { text = File.ReadAllText(file) };
            else if (type == typeof(GameObject)) asset = new GameObject(path, false, false) { prefab = JsonDocument.Parse(File.ReadAllText(file)).RootElement.Clone() };
            else if (type == typeof(Sprite)) asset = new Sprite();
            else asset = new AudioClip { length = WavLength(File.ReadAllBytes(file)) };
            asset.name = Path.GetFileName(path);
            return loaded[(path, type)] = asset;
        }

        // Seconds of sound in a PCM WAV: data bytes over bytes per second.
        static float WavLength(byte[] wav)
        {
            int byteRate = BitConverter.ToInt32(wav, 28);
            for (int i = 12; i + 8 <= wav.Length; i += 8 + BitConverter.ToInt32(wav, i + 4))
            {
                if (System.Text.Encoding.ASCII.GetString(wav, i, 4) == "data") return BitConverter.ToInt32(wav, i + 4) / (float)byteRate;
            }
            return 0;
        }

        // A fresh copy of a prefab: {"components": [type names], "children": [{"name": ..., "components": [...], "children": [...]}]}.
        internal static GameObject Build(JsonElement spec, string name, Transform parent)
        {
            var go = new GameObject(name, false, true) { active = false };
            go.transform.SetParent(parent, false);
            if (spec.TryGetProperty("components", out var comps))
            {
                foreach (var c in comps.EnumerateArray()) go.AddComponent(ComponentType(c.GetString()));
            }
            if (spec.TryGetProperty("children", out var children))
            {
                foreach (var child in children.EnumerateArray()) Build(child, child.GetProperty("name").GetString(), go.transform);
            }
            go.SetActive(true);
            return go;
        }

        static Type ComponentType(string name)
        {
            if (!componentTypes.TryGetValue(name, out var type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                    .Where(t => typeof(Component).IsAssignableFrom(t) && (t.Name == name || t.FullName == name))
                    .OrderBy(t => t.Assembly == typeof(Component).Assembly ? 1 : 0).FirstOrDefault()
                    ?? throw new ArgumentException("no component type named " + name);
                componentTypes[name] = type;
            }
            return type;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene loads at the end of this frame: objects not kept by DontDestroyOnLoad go, then the scene's builder runs.
        public static void LoadScene(string sceneName)
        {
            // An unregistered name throws here; Unity instead logs an error and loads nothing.
            if (!Engine.Scenes.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' is not registered");
            Engine.sceneToLoad = sceneName;
        }
    }
}
