// Stands in for Unity's engine services: Input, Debug, Application, PlayerPrefs, AudioListener, Resources, Screen, KeyCode, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace UnityEngine
{
    public enum KeyCode { Escape = 27 }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public static class Input
    {
        static Vector2 pointer, lastPointer;
        static bool held, pendDown, pendUp, down, up;
        static readonly HashSet<KeyCode> pendKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition => new Vector3(pointer.x, pointer.y, 0);
        /// <summary>
        /// Only button 0 can ever read as pressed in this stub, and only through PressPointer;
        /// Unity reads every mouse button from the real device.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static int touchCount => held || up ? 1 : 0;
        public static void SetPointer(Vector2 screenPos) => pointer = screenPos; // stand-in
        public static void PressPointer() { held = true; pendDown = true; } // stand-in: button 0 / first touch goes down in the next frame
        public static void ReleasePointer() { held = false; pendUp = true; } // stand-in
        public static void PressKey(KeyCode key) => pendKeys.Add(key); // stand-in: the key is down for the next frame
        internal static void BeginFrame() { down = pendDown; up = pendUp; pendDown = pendUp = false; keys.UnionWith(pendKeys); pendKeys.Clear(); }
        internal static void EndFrame() { down = up = false; keys.Clear(); lastPointer = pointer; }
        internal static void Clear() { EndFrame(); pointer = lastPointer = default; held = pendDown = pendUp = false; pendKeys.Clear(); multiTouchEnabled = true; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.Out.WriteLine("Exception: " + e);
    }

    public static class Application
    {
        static string dataDir;
        /// <summary>
        /// Always false in this stub, unlike Unity, which gives true while running inside the
        /// editor.
        /// </summary>
        public static bool isEditor => false;
        /// <summary>
        /// Defaults to IPhonePlayer here instead of the platform the code really runs on, as Unity
        /// reports; only SetPlatform changes it.
        /// </summary>
        public static RuntimePlatform platform { get; private set; } = RuntimePlatform.IPhonePlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
        /// <summary>
        /// Unlike Unity's per-platform folder, this is a folder under the system temp path unless
        /// SetPersistentDataPath set one, and it is created on each read.
        /// </summary>
        public static string persistentDataPath { get { var p = dataDir ?? Path.Combine(Path.GetTempPath(), "salon-game-data"); Directory.CreateDirectory(p); return p; } }
        public static void SetPersistentDataPath(string path) { dataDir = path; PlayerPrefs.Clear(); } // stand-in
        public static void SetPlatform(RuntimePlatform p) => platform = p; // stand-in: the device the game believes it runs on
        public static readonly List<string> openedUrls = new List<string>(); // stand-in: URLs OpenURL was asked to open
        public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("Application.OpenURL " + url); }
        internal static void Clear() { platform = RuntimePlatform.IPhonePlayer; targetFrameRate = -1; openedUrls.Clear(); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> store;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
        static Dictionary<string, object> D
        {
            get
            {
                if (store != null) return store;
                store = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string k = Unesc(p[1]), v = Unesc(p[2]);
                        store[k] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
                    }
                return store;
            }
        }
        static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unesc(string s) => System.Text.RegularExpressions.Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value switch { "t" => "\t", "n" => "\n", "r" => "\r", var c => c });
        public static int GetInt(string key, int defaultValue = 0) => D.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => D.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => D[key] = value;
        public static void SetFloat(string key, float value) => D[key] = value;
        public static void SetString(string key, string value) => D[key] = value ?? "";
        public static void DeleteKey(string key) => D.Remove(key);
        public static void Save() => File.WriteAllLines(FilePath, D.Select(kv =>
            (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Esc(kv.Key) + "\t" + Esc(kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString())));
        internal static void Clear() => store = null; // memory only: the next use reads the file again, like a new app run
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
        public static bool pause { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1024 by 768 until SetResolution is called, unlike Unity, which reports the real
        /// display size.
        /// </summary>
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        /// <summary>
        /// The fullscreen argument is ignored in this stub, unlike Unity, which also applies the
        /// fullscreen mode.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly string[] exts = { ".txt", ".csv", ".json", ".bytes" }; // a Resources path omits the file's extension
        // stand-in: registers an asset under its Resources path. A GameObject becomes a prefab: a template outside the scene whose scripts never wake.
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject g) { g.transform.SetParent(null); g.template = true; }
            assets[path] = asset;
        }
        internal static void Clear() => assets.Clear();
        internal static bool Holds(Object o) => o is not null && assets.Values.Any(a => ReferenceEquals(a, o) || a is Sprite s && ReferenceEquals(s.texture, o));
        // Assets here are the host's objects in memory: unloading frees nothing, and the next Load gives the same asset.
        public static void UnloadAsset(Object assetToUnload) { }
        static Object Match(Object a, Type type) =>
            type.IsInstanceOfType(a) ? a : a is GameObject g && typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : null;
        static bool IsArt(Type t) => t == typeof(Sprite) || t == typeof(Texture2D) || t == typeof(Texture);
        static Object Placeholder(string path, Type type)
        {
            var key = "\0" + path;
            if (!assets.TryGetValue(key, out var s))
            {
                var tex = new Texture2D(4, 4) { name = path };
                s = assets[key] = Sprite.Create(tex, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
                s.name = path;
            }
            return type == typeof(Sprite) ? s : ((Sprite)s).texture;
        }
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (assets.TryGetValue(path, out var a) && Match(a, type) is Object r) return r;
            if (type.IsAssignableFrom(typeof(TextAsset)))
                foreach (var e in exts)
                {
                    var f = Path.Combine(AppContext.BaseDirectory, "Resources", path + e);
                    if (File.Exists(f)) return assets[path] = new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(path) };
                }
            // A missing Sprite, Texture2D or Texture gives a shared 4 by 4 placeholder in this
            // stub, unlike Unity, which returns null for a path with no asset.
            return IsArt(type) ? Placeholder(path, type) : null;
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = assets.Where(kv => !kv.Key.StartsWith("\0", StringComparison.Ordinal) && (kv.Key.Equals(path, StringComparison.OrdinalIgnoreCase) || kv.Key.StartsWith(path.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase)))
                .Select(kv => Match(kv.Value, typeof(T)) as T).Where(x => x != null).ToArray();
            return found;
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var rq = new ResourceRequest { readyFrame = Engine.frameCount + 1 };
            rq.onDone = () => rq.asset = Load(path, type);
            Engine.pendingOps.Add(rq);
            return rq;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
