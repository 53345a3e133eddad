// Stands in for the studio framework's page layer: BasePageManager (asset preload), BaseView and the Loading screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BasePageManager : MonoBehaviour
{
    public enum AssetPath { Resources, StreamingAssets }
    public enum AssetType { Sprite, Texture2D, Sprites, FolderSprites }
    public enum WrapMode { ClampToEdge, Repeat }

    [Serializable]
    public class Asset
    {
        public string path;
        public AssetPath folder;
        public AssetType type;
        public WrapMode warpMode;
        public bool readable;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public SpriteMeshType meshType = SpriteMeshType.FullRect;
    }

    public static Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();
    public static Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();
    public static Dictionary<string, object> sharedData = new Dictionary<string, object>();

    public Asset[] preLoadTextures = new Asset[0];
    readonly List<string> m_mine = new List<string>();

    public void StartPreLoad() => StartCoroutine(PreLoad());

    IEnumerator PreLoad()
    {
        yield return LoadAll(preLoadTextures, loadedSprite, loadedTexture2D, m_mine);
        PreLoadComplete();
    }

    protected virtual void PreLoadComplete() { }

    protected virtual void OnDestroy()
    {
        foreach (var k in m_mine) { loadedSprite.Remove(k); loadedTexture2D.Remove(k); }
        m_mine.Clear();
    }

    // Loads every asset into the dictionaries by path (a Sprites sheet also by "path/spriteName"); a missing
    // StreamingAssets image comes from WWW as a blank placeholder (the game has no art here), a failed load is logged and skipped.
    internal static IEnumerator LoadAll(Asset[] assets, Dictionary<string, Sprite> sprites, Dictionary<string, Texture2D> texs, List<string> added)
    {
        if (assets == null) yield break;
        foreach (var a in assets)
        {
            if (a == null || string.IsNullOrEmpty(a.path)) continue;
            added?.Add(a.path);
            bool wantSprite = a.type != AssetType.Texture2D;
            if (a.folder == AssetPath.Resources)
            {
                string rp = Path.ChangeExtension(a.path, null);
                if (a.type == AssetType.Texture2D) texs[a.path] = Resources.Load<Texture2D>(rp);
                else if (a.type == AssetType.Sprite) sprites[a.path] = Resources.Load<Sprite>(rp);
                else
                {
                    var all = Resources.LoadAll<Sprite>(rp);
                    foreach (var s in all) { sprites[a.path + "/" + s.name] = s; added?.Add(a.path + "/" + s.name); }
                    if (all.Length > 0) texs[a.path] = all[0].texture;
                }
                continue;
            }
            var www = new WWW(ResManager.streamingAssetPath + a.path);
            yield return www;
            if (!string.IsNullOrEmpty(www.error)) { Debug.Log("BasePageManager: " + www.error); continue; }
            var tex = a.readable ? www.texture : www.textureNonReadable;
            tex.name = a.path;
            tex.wrapMode = a.warpMode == WrapMode.ClampToEdge ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;
            texs[a.path] = tex;
            if (wantSprite) sprites[a.path] = NewSprite(tex, a.pivot, a.meshType, a.path);
            www.Dispose();
        }
    }

    internal static Sprite NewSprite(Texture2D tex, Vector2 pivot, SpriteMeshType mesh, string name)
    {
        var s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), pivot, 100, 0, mesh);
        if (s != null) s.name = name;
        return s;
    }
}

public class BaseView : MonoBehaviour
{
    public BasePageManager.Asset[] preLoadTextures = new BasePageManager.Asset[0];
    public Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();
    public Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();
    public bool isPreloaded;
    public event Action OnPreloaded;

    public void StartPreLoad() => StartCoroutine(PreLoad());

    IEnumerator PreLoad()
    {
        yield return BasePageManager.LoadAll(preLoadTextures, loadedSprite, loadedTexture2D, null);
        isPreloaded = true;
        OnPreloaded?.Invoke();
    }

    public IEnumerator LoadSpriteAndReplace(string url, SpriteRenderer sr, Action<Texture2D> callBack = null)
    {
        Texture2D tex = null;
        yield return LoadTex(url, t => tex = t);
        if (sr && tex) sr.sprite = BasePageManager.NewSprite(tex, new Vector2(0.5f, 0.5f), SpriteMeshType.FullRect, url);
        callBack?.Invoke(tex);
    }

    public IEnumerator LoadSpriteAndReplace(string url, Image img, Action<Texture2D> callBack = null)
    {
        Texture2D tex = null;
        yield return LoadTex(url, t => tex = t);
        if (img && tex) { img.sprite = BasePageManager.NewSprite(tex, new Vector2(0.5f, 0.5f), SpriteMeshType.FullRect, url); img.SetNativeSize(); }
        callBack?.Invoke(tex);
    }

    // A missing image comes from WWW as a blank placeholder (the game's art is not here); a failed load gives null.
    static IEnumerator LoadTex(string url, Action<Texture2D> done)
    {
        var www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (!string.IsNullOrEmpty(www.error)) { Debug.Log("BaseView: " + www.error); done(null); yield break; }
        var tex = www.textureNonReadable;
        tex.wrapMode = TextureWrapMode.Clamp;
        tex.name = url;
        www.Dispose();
        done(tex);
    }
}

// A kept object that waits its delay, loads the scene, then waits for the page to Remove it.
public class Loading : MonoBehaviour
{
    public static Loading current;
    public bool loadingProgressIsEnd;
    public bool isLaunchLoading;
    public float delay;
    public event Action<Loading> OnLoadEnd;
    public event Action<Loading> OnRemoved;
    string m_scene;
    bool m_removing;

    public static Loading Create(string sceneName, float delay = 0f) => Make("Loading", sceneName, delay);
    public static Loading CreateStudio(string sceneName) => Make("LoadingStudio", sceneName, 0f);

    static Loading Make(string kind, string sceneName, float delay)
    {
        if (current) Destroy(current.gameObject);
        Debug.Log("Loading: " + kind + " for scene " + sceneName);
        var go = new GameObject(kind);
        DontDestroyOnLoad(go);
        var l = go.AddComponent<Loading>();
        l.m_scene = sceneName;
        l.delay = delay;
        current = l;
        return l;
    }

    IEnumerator Start()
    {
        if (delay > 0) yield return new WaitForSeconds(delay);
        SceneManager.LoadScene(m_scene);
        yield return null;
        loadingProgressIsEnd = true;
        OnLoadEnd?.Invoke(this);
    }

    public void Remove()
    {
        if (m_removing) return;
        m_removing = true;
        StartCoroutine(Dismiss());
    }

    // The drop loading screen's animation calls this as it leaves: the dismissal then completes.
    public void DropWillDismiss() => Remove();

    IEnumerator Dismiss()
    {
        yield return null;
        if (current == this) current = null;
        OnRemoved?.Invoke(this);
        Destroy(gameObject);
    }
}
