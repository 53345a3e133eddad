// Stands in for the studio framework's helper kits: TransformKit, PerformKit, StringKit, NumberKit, CSV, ResManager, InputUtil, Native2dScreenUtil.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public static class TransformKit
{
    // "a->b->c": child a, then its child b, then c; null when a step is missing.
    public static Transform findChild(this Transform t, string path)
    {
        foreach (var part in path.Split(new[] { "->" }, StringSplitOptions.None))
        {
            if (t == null) return null;
            t = t.Find(part.Trim());
        }
        return t;
    }

    public static void SetLocalPosX(this Transform t, float x) { var p = t.localPosition; p.x = x; t.localPosition = p; }
    public static void SetLocalPosY(this Transform t, float y) { var p = t.localPosition; p.y = y; t.localPosition = p; }

    public static void SetTransparency(this SpriteRenderer sr, float alpha) { var c = sr.color; c.a = alpha; sr.color = c; }

    // Fades every SpriteRenderer on and under t together.
    public static Tween SpriteFadeIn(this Transform t, float duration = 0.5f) => Fade(t, 1f, duration);
    public static Tween SpriteFadeOut(this Transform t, float duration = 0.5f) => Fade(t, 0f, duration);
    static Tween Fade(Transform t, float to, float duration)
    {
        var s = DOTween.Sequence();
        foreach (var sr in t.GetComponentsInChildren<SpriteRenderer>(true)) s.Join(sr.DOFade(to, duration));
        return s;
    }
}

public static class PerformKit
{
    public static void performWithDelay(Action action, float delay) => FrameworkRunner.Get().StartCoroutine(Delay(action, delay));
    static IEnumerator Delay(Action action, float delay) { yield return new WaitForSeconds(delay); action?.Invoke(); }

    static string LocalPath(string name) => Path.Combine(Application.persistentDataPath, name + ".png");

    // Reads the size-sized block at pos out of rt and writes it as <name>.png under persistentDataPath.
    public static void SaveRenderTextureToPNG(RenderTexture rt, string name, Vector2 pos, Vector2 size)
    {
        var old = RenderTexture.active;
        RenderTexture.active = rt;
        var tex = new Texture2D(Mathf.Max(1, (int)size.x), Mathf.Max(1, (int)size.y), TextureFormat.ARGB32, false);
        tex.ReadPixels(new Rect(pos.x, pos.y, size.x, size.y), 0, 0);
        tex.Apply();
        RenderTexture.active = old;
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllBytes(LocalPath(name), tex.EncodeToPNG());
        UnityEngine.Object.Destroy(tex);
        Debug.Log("PerformKit: saved " + LocalPath(name));
    }

    public static IEnumerator LoadLocalImage(string name, Action<Texture2D> callBack)
    {
        string path = LocalPath(name);
        if (!File.Exists(path)) { callBack?.Invoke(null); yield break; }
        var www = new WWW("file://" + path);
        yield return www;
        var tex = string.IsNullOrEmpty(www.error) ? www.texture : null;
        www.Dispose();
        callBack?.Invoke(tex);
    }
}

public static class StringKit
{
    public static string CombineString(params string[] parts) => string.Concat(parts);
}

public static class NumberKit
{
    // n distinct integers from min..max inclusive, in random order (fewer when the zone is smaller).
    public static List<int> GetNRandomFromZone(int n, int min, int max)
    {
        var pool = new List<int>();
        for (int i = min; i <= max; i++) pool.Add(i);
        var r = new List<int>();
        while (r.Count < n && pool.Count > 0) { int k = UnityEngine.Random.Range(0, pool.Count); r.Add(pool[k]); pool.RemoveAt(k); }
        return r;
    }
}

public static class CSV
{
    // Rows of fields split on '\n' (a '\r' stays in the field); quoted fields may hold commas, doubled quotes and line breaks.
    public static List<List<string>> Decode(string text)
    {
        var rows = new List<List<string>>();
        var row = new List<string>();
        var f = new StringBuilder();
        bool q = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (q)
            {
                if (c != '"') f.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"') { f.Append('"'); i++; }
                else q = false;
            }
            else if (c == '"') q = true;
            else if (c == ',') { row.Add(f.ToString()); f.Clear(); }
            else if (c == '\n') { row.Add(f.ToString()); f.Clear(); rows.Add(row); row = new List<string>(); }
            else f.Append(c);
        }
        row.Add(f.ToString());
        rows.Add(row);
        return rows;
    }
}

public static class ResManager
{
    // The game's StreamingAssets folder beside the running assembly, as a file URL ending in "/".
    public static string streamingAssetPath => "file://" + Path.Combine(AppContext.BaseDirectory, "StreamingAssets").Replace('\\', '/') + "/";
}

public static class InputUtil
{
    public static bool CheckMouseOnUI() => UIHit.Top(Input.mousePosition) != null;
}

// The camera's world coordinates of the screen corners and width.
public static class Native2dScreenUtil
{
    static Vector3 W(float x, float y) { var c = Camera.main; return c ? c.ScreenToWorldPoint(new Vector3(x, y, 0)) : new Vector3(x, y, 0); }
    public static Vector3 GetScreenBottomLeft() => W(0, 0);
    public static Vector3 GetScreenBottomRight() => W(Screen.width, 0);
    public static float GetScreenWidth() => GetScreenBottomRight().x - GetScreenBottomLeft().x;
}

// The UI hit test the tools share: the topmost raycast-target Graphic under a screen point on the tagged canvases
// (later in the hierarchy draws on top; an overlay canvas, so screen space is UI world space).
internal static class UIHit
{
    static readonly string[] s_tags = { "Canvas", "GameCanvas", "PopupCanvas" };
    internal static Graphic Top(Vector2 p)
    {
        Graphic top = null;
        var seen = new HashSet<GameObject>();
        foreach (var tag in s_tags)
        {
            GameObject root = null;
            try { root = GameObject.FindGameObjectWithTag(tag); } catch (Exception) { }
            if (root == null || !seen.Add(root)) continue;
            foreach (var g in root.GetComponentsInChildren<Graphic>())
                if (g.enabled && g.raycastTarget && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, p, null)) top = g;
        }
        return top;
    }

    // A press at screen p falls on t's rect, and nothing above t takes it.
    internal static bool Pressed(Transform t, Vector2 p)
    {
        if (!RectTransformUtility.RectangleContainsScreenPoint(t as RectTransform, p, null)) return false;
        var top = Top(p);
        return top == null || Under(top.transform, t);
    }

    internal static bool Under(Transform t, Transform root)
    {
        for (; t != null; t = t.parent) if (t == root) return true;
        return false;
    }

    // Screen/UI point to the world of sprites (through the main camera when there is one).
    internal static Vector2 ToWorld(Vector2 screen) { var c = Camera.main; return c ? (Vector2)c.ScreenToWorldPoint(screen) : screen; }
}

// Runs the framework's coroutines (PerformKit, delayed sounds) on a kept object.
internal class FrameworkRunner : MonoBehaviour
{
    static FrameworkRunner s_runner;
    internal static FrameworkRunner Get()
    {
        if (!s_runner) { var go = new GameObject("[FrameworkRunner]"); DontDestroyOnLoad(go); s_runner = go.AddComponent<FrameworkRunner>(); }
        return s_runner;
    }
    internal static void ResetStatic() => s_runner = null;
}
