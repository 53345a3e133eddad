// The shared test helper: builds what a scene or prefab holds and drives the engine stand-in.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "salon-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Engine.Reset();
        Application.SetPersistentDataPath(dataDir);
        ResetGameStatics();
    }

    public void Dispose()
    {
        Engine.Reset();
        ResetGameStatics();
    }

    // The game's own statics live across scenes, as in the player; each test starts a new player,
    // so they go back to the values they had before the first test.
    static (System.Reflection.FieldInfo field, object value)[] statics;
    static void ResetGameStatics()
    {
        if (statics == null)
        {
            var types = typeof(LaunchManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters).ToArray();
            foreach (var t in types) System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            statics = types.SelectMany(t => t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToArray();
        }
        foreach (var (f, v) in statics) f.SetValue(null, Fresh(v));
    }

    // A list or dictionary that the game fills goes back to a new copy of its first contents.
    static object Fresh(object v)
    {
        if (v is System.Collections.IList l && !(v is Array))
        {
            var n = (System.Collections.IList)Activator.CreateInstance(v.GetType());
            foreach (var x in l) n.Add(x);
            return n;
        }
        if (v is System.Collections.IDictionary d)
        {
            var n = (System.Collections.IDictionary)Activator.CreateInstance(v.GetType());
            foreach (System.Collections.DictionaryEntry e in d) n.Add(e.Key, e.Value);
            return n;
        }
        return v;
    }

    protected static GameObject Go(string name, Transform parent = null, string tag = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        if (tag != null) go.tag = tag;
        return go;
    }

    protected static T Add<T>(string name, Transform parent = null) where T : Component => Go(name, parent).AddComponent<T>();

    protected static RectTransform Rect(string name, Transform parent = null)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        return (RectTransform)go.transform;
    }

    // The canvas every popup is put under (BasePopUp.Show finds it by its tag).
    protected static Transform Canvas() => GameObject.FindWithTag("Canvas")?.transform ?? Go("Canvas", null, "Canvas").transform;

    // A prefab registered in Resources under its name, built by the caller; its scripts wake only in the copy.
    protected static GameObject Prefab(string path, Action<GameObject> build = null)
    {
        var go = new GameObject(path, typeof(RectTransform));
        Resources.Register(path, go);
        build?.Invoke(go);
        return go;
    }

    // A PNG the game loads from its StreamingAssets folder: size x size pixels, fill over [from, to) on both axes, clear elsewhere.
    protected static void Art(string path, int size, Color32 fill, int from = 0, int to = int.MaxValue)
    {
        var px = new byte[size * size * 4];
        for (int y = Math.Max(0, from); y < Math.Min(size, to); y++)
            for (int x = Math.Max(0, from); x < Math.Min(size, to); x++) { int i = (y * size + x) * 4; px[i] = fill.r; px[i + 1] = fill.g; px[i + 2] = fill.b; px[i + 3] = fill.a; }
        var file = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        using var f = File.Create(file);
        new StbImageWriteSharp.ImageWriter().WritePng(px, size, size, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, f);
    }

    protected static void Run(float seconds) => Engine.Run(seconds);

    protected static void NoScriptErrors() => Assert.Empty(Engine.exceptions);

    // Pointer gestures in screen pixels: press at from, move in steps, release at to.
    protected static void Drag(Vector2 from, Vector2 to, int steps = 10)
    {
        Input.SetPointer(from); Input.PressPointer(); Engine.Step();
        for (int i = 1; i <= steps; i++) { Input.SetPointer(Vector2.Lerp(from, to, i / (float)steps)); Engine.Step(); }
        Input.ReleasePointer(); Engine.Step();
    }

    protected static void Tap(Vector2 at)
    {
        Input.SetPointer(at); Input.PressPointer(); Engine.Step();
        Input.ReleasePointer(); Engine.Step();
    }

    protected static string ActiveScene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault();
}
