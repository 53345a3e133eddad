/*
 * Runs a pop-up panel through a fixed life cycle: Start hides the container off-screen or at zero
 * scale, fades in the mask, waits for an optional view to finish preloading, then starts one
 * LoadAsset coroutine per listed asset. When the shared counter reaches the total, PreLoadComplete
 * fires OnStart, plays the entry tween for the chosen AnimType, re-enables raycasts on
 * animDisables and fires OnShow. Close reverses the tween, fades the mask, fires OnClose and
 * destroys the object, after which OnDestroy frees the loaded textures and sprites and removes the
 * three Messenger listeners added in Start. The static Show helpers instantiate a prefab from
 * Resources under a tagged canvas and hand it the scale center.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class BasePopUp : MonoBehaviour
{
    /// <summary>
    /// Selects both the start pose set in Start and the matching entry and exit tweens: TopToCenter
    /// moves on Y, Slide moves on X, and Scale grows from zero.
    /// </summary>
    public enum AnimType
    {
        TopToCenter,
        Scale,
        Slide
    }

    [Header("预加载的资源")]
    public BaseView checkViewLoaded;
    /// <summary>
    /// Each entry gets its own LoadAsset coroutine; a null or empty array skips straight to
    /// PreLoadComplete.
    /// </summary>
    public BasePageManager.Asset[] preLoadTextures;
    /// <summary>
    /// Counts LoadAsset coroutines that have finished; the one that makes it equal m_loadTotal
    /// starts PreLoadComplete.
    /// </summary>
    int m_loadIndex;
    int m_loadTotal;
    /// <summary>
    /// Keyed by asset path; sprites cut from a sheet by a Sprites entry use path + "/" + sprite
    /// name, so a sheet at ui/icons gives keys like ui/icons/star.
    /// </summary>
    public Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();
    public Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();
    // Assets loaded from Resources: OnDestroy unloads them, as DestroyImmediate refuses assets.
    private List<Object> m_resourcesAssets = new List<Object>();

    /// <summary>
    /// Backdrop that fades to alpha 0.5 on open and back to 0 on close.
    /// </summary>
    public Graphic mask;
    public RectTransform container;
    /// <summary>
    /// Their raycasts stay off while the entry tween runs; null slots are skipped.
    /// </summary>
    public Graphic[] animDisables;
    public AnimType animType = AnimType.Scale;

    public UnityEvent onStartEvent;
    public UnityEvent onShowEvent;
    public UnityEvent onCloseEvent;
    public UnityEvent onWillCloseEvent;

    /// <summary>
    /// Set by the Show helpers; in Scale mode the container grows out of this transform's position
    /// and shrinks back into it.
    /// </summary>
    [HideInInspector]
    public Transform scaleCenter;

    /// <summary>
    /// Rest pose captured in Start, so the entry tween knows where to return.
    /// </summary>
    Vector3 m_ContainerPos;
    Vector3 m_ContainerScale;
    // Use this for initialization
    protected virtual IEnumerator Start()
    {
        // The rest pose must be read first, because the branches below overwrite the container's
        // position or scale.
        m_ContainerPos = container.position;
        m_ContainerScale = container.localScale;
        Graphic[] graphics = animDisables;
        for (int i = 0; i < graphics.Length; i++)
        {
            Graphic g = graphics[i];
            if (g != null)
            {
                g.raycastTarget = false;
            }
        }

        mask.color = new Color(0, 0, 0, 0f);
        if (animType == AnimType.TopToCenter)
        {
            // The start position is 1200 units from the anchor, the same distance the exit tween
            // uses.
            container.anchoredPosition = new Vector2(container.anchoredPosition.x, 1200f);
        }
        else if (animType == AnimType.Scale)
        {
            container.localScale = Vector3.zero;
        }
        else
        {
            container.anchoredPosition = new Vector2(1200, container.anchoredPosition.y);
        }

        yield return mask.DOFade(0.5f, 0.2f).WaitForCompletion();

        // All three branches wait the same 0.1 seconds.
        if (animType == AnimType.TopToCenter)
        {
            yield return new WaitForSeconds(0.1f);
        }
        else if (animType == AnimType.Scale)
        {
            yield return new WaitForSeconds(0.1f);
        }
        else
        {
            yield return new WaitForSeconds(0.1f);
        }
        if (checkViewLoaded)
        {
            while (!checkViewLoaded.isPreloaded)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        StartPreLoad();
        // The three unlock messages go to virtual hooks that subclasses override; the base hooks
        // do nothing.
        Messenger.AddListener("event_unlock_content", OnUnlockContents);
        Messenger.AddListener("event_unlock_level", OnUnlockLevels);
        Messenger.AddListener("event_unlock_charater", OnUnlockCharater);
    }

    protected virtual void OnUnlockContents()
    {

    }

    protected virtual void OnUnlockLevels()
    {

    }
    protected virtual void OnUnlockCharater()
    {

    }

    /// <summary>
    /// Calls Unlock(false) on every ToolIconButton under icons, including inactive ones; a null
    /// transform is ignored.
    /// </summary>
    protected void UnlockToolIcons(Transform icons)
    {
        if (icons)
        {
            var arr = icons.GetComponentsInChildren<ToolIconButton>(true);
            foreach (var item in arr)
            {
                item.Unlock(false);
            }
        }
    }

    /// <summary>
    /// A subclass that overrides this must still start PreLoadComplete, or the entry tween and
    /// OnShow never run.
    /// </summary>
    public virtual void StartPreLoad()
    {
        if (preLoadTextures != null && preLoadTextures.Length > 0)
        {
            // m_loadTotal is set only here; with three entries, the third coroutine to finish sees
            // 3 == 3 and starts PreLoadComplete.
            m_loadTotal = preLoadTextures.Length;
            foreach (var item in preLoadTextures)
            {
                StartCoroutine(LoadAsset(item));
            }
        }
        else
        {
            StartCoroutine(PreLoadComplete());
        }
    }

    /// <summary>
    /// Loads one asset from Resources or from the streaming assets path, skips paths already in the
    /// dictionaries, and counts itself done either way.
    /// </summary>
    IEnumerator LoadAsset(BasePageManager.Asset asset)
    {
        if (asset.folder == BasePageManager.AssetPath.Resources)
        {
            var at = asset.type;
            if (at == BasePageManager.AssetType.Texture2D)
            {
                if (!loadedTexture2D.ContainsKey(asset.path))
                {
                    // The coroutine resumes once the asynchronous request finishes; the asset is
                    // recorded for Resources.UnloadAsset in OnDestroy.
                    var request = Resources.LoadAsync<Texture2D>(asset.path);
                    yield return request;
                    loadedTexture2D[asset.path] = request.asset as Texture2D;
                    m_resourcesAssets.Add(request.asset);
                }
            }
            else if (at == BasePageManager.AssetType.Sprite)
            {
                if (!loadedSprite.ContainsKey(asset.path))
                {
                    var request = Resources.LoadAsync<Sprite>(asset.path);
                    yield return request;
                    loadedSprite[asset.path] = request.asset as Sprite;
                    m_resourcesAssets.Add(request.asset);
                }
            }
            else if (at == BasePageManager.AssetType.Sprites)
            {
                if (!loadedTexture2D.ContainsKey(asset.path))
                {
                    // Loads every sprite at the path in one call; the sheet's texture is stored
                    // under the bare path, or null when no sprites were found.
                    var sps = Resources.LoadAll<Sprite>(asset.path);
                    for (int i = 0; i < sps.Length; i++)
                    {
                        loadedSprite[asset.path + "/" + sps[i].name] = sps[i];
                    }
                    loadedTexture2D[asset.path] = sps.Length > 0 ? sps[0].texture : null;
                    m_resourcesAssets.AddRange(sps);
                    m_resourcesAssets.Add(loadedTexture2D[asset.path]);
                }
            }
            m_loadIndex++;
        }
        else
        {
            bool needLoad = true;
            if (asset.type == BasePageManager.AssetType.Texture2D)
            {
                if (loadedTexture2D.ContainsKey(asset.path))
                {
                    needLoad = false;
                }
            }
            else if (asset.type == BasePageManager.AssetType.Sprite || asset.type == BasePageManager.AssetType.Sprites)
            {
                if (loadedSprite.ContainsKey(asset.path))
                {
                    needLoad = false;
                }
            }
            if (needLoad)
            {
                // Outside Resources, the file is fetched with WWW from
                // ResManager.streamingAssetPath + path.
                var www = new WWW(ResManager.streamingAssetPath + asset.path);
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    var at = asset.type;
                    if (at == BasePageManager.AssetType.Texture2D || asset.type == BasePageManager.AssetType.Sprite)
                    {
                        Texture2D tex = null;
                        if (asset.readable)
                        {
                            tex = www.texture;
                        }
                        else
                        {
                            tex = www.textureNonReadable;
                        }
                        // Only ClampToEdge maps to Clamp; every other warpMode value becomes
                        // Repeat.
                        tex.wrapMode = asset.warpMode == BasePageManager.WrapMode.ClampToEdge ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;
                        tex.filterMode = FilterMode.Bilinear;
                        loadedTexture2D[asset.path] = tex;
                        if (asset.type == BasePageManager.AssetType.Sprite)
                        {
                            // The sprite covers the whole texture at 100 pixels per unit with the
                            // entry's pivot and mesh type; the texture is also kept under the same
                            // path.
                            var sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), asset.pivot, 100, 0, asset.meshType);
                            loadedSprite[asset.path] = sp;
                        }
                    }
                }
                else
                {
                    // A failed download is only printed; the counter below still advances, so the
                    // pop-up still opens.
                    print(www.error);
                }
                www.Dispose();
            }
            m_loadIndex++;
        }
        // Only the coroutine that finishes last matches, and it starts PreLoadComplete after 0.1
        // seconds.
        if (m_loadIndex == m_loadTotal)
        {
            yield return new WaitForSeconds(0.1f);
            StartCoroutine(PreLoadComplete());
        }
        else
        {
            yield return new WaitForEndOfFrame();
        }
    }


    /// <summary>
    /// Fires OnStart, pauses 0.05 seconds, plays the open sound, then tweens in; raycasts return
    /// and OnShow fires only after the tween completes.
    /// </summary>
    public virtual IEnumerator PreLoadComplete()
    {
        OnStart();
        yield return new WaitForSeconds(0.05f);
        GameAudio.Instance.PlayPopupOpen();
        if (animType == AnimType.TopToCenter)
        {
            yield return container.DOAnchorPosY(0f, 0.6f).SetEase(Ease.OutBack).WaitForCompletion();
        }
        else if (animType == AnimType.Scale)
        {
            if (scaleCenter)
            {
                // The container jumps to the scale center, then moves back to its captured
                // position over the same 0.8 seconds; only the scale tween is awaited.
                container.position = scaleCenter.position;
                container.DOMove(m_ContainerPos, 0.8f).SetEase(Ease.OutQuart);
            }
            // DOScale with one float sets all three axes to the captured x scale.
            yield return container.DOScale(m_ContainerScale.x, 0.8f).SetEase(Ease.OutQuart).WaitForCompletion();
        }
        else
        {
            yield return container.DOAnchorPosX(0f, 0.6f).SetEase(Ease.OutBack).WaitForCompletion();
        }

        Graphic[] graphics = animDisables;
        for (int i = 0; i < graphics.Length; i++)
        {
            Graphic g = graphics[i];
            if (g != null)
            {
                g.raycastTarget = true;
            }
        }
        OnShow();
    }

    /// <summary>
    /// Downloads an image and puts it on a SpriteRenderer, passing the texture, or null on error,
    /// to callBack.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, SpriteRenderer sr, System.Action<Texture2D> callBack = null)
    {
        var www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (sr)
            {
                // An old sprite that is not atlas-packed is destroyed together with its texture;
                // otherwise the reference is only cleared. Because this runs before the error
                // check, a failed load still removes the old sprite.
                if (sr.sprite && !sr.sprite.packed && sr.sprite.texture)
                {
                    DestroyImmediate(sr.sprite.texture, false);
                    DestroyImmediate(sr.sprite, false);
                }
                else
                    sr.sprite = null;
            }

            if (www.error == null || www.error.Length == 0)
            {
                Texture2D tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;
                if (sr)
                {
                    // Centred pivot, 100 pixels per unit, full-rect mesh; the texture is then
                    // named after its url.
                    sr.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);
                }
                tex.name = url;
                if (callBack != null)
                {
                    callBack(tex);
                }
            }
            else if (callBack != null)
            {
                callBack(null);
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Same steps as the SpriteRenderer overload, plus SetNativeSize so the Image matches the
    /// loaded pixel size.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, Image sr, System.Action<Texture2D> callBack = null)
    {
        var www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (sr)
            {
                if (sr.sprite && !sr.sprite.packed && sr.sprite.texture)
                {
                    DestroyImmediate(sr.sprite.texture, false);
                    DestroyImmediate(sr.sprite, false);
                }
                else
                    sr.sprite = null;
            }

            if (www.error == null || www.error.Length == 0)
            {
                Texture2D tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;
                if (sr)
                {
                    sr.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);
                    sr.SetNativeSize();
                }
                tex.name = url;
                if (callBack != null)
                {
                    callBack(tex);
                }
            }
            else if (callBack != null)
            {
                callBack(null);
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// The previous texture is destroyed outright, and the new one is assigned directly without
    /// building a sprite.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, RawImage sr, System.Action<Texture2D> callBack = null)
    {
        var www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (sr)
            {
                if (sr.texture)
                {
                    DestroyImmediate(sr.texture, false);
                }
            }

            if (www.error == null || www.error.Length == 0)
            {
                Texture2D tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;
                if (sr)
                {
                    sr.texture = tex;
                }
                tex.name = url;
                if (callBack != null)
                {
                    callBack(tex);
                }
            }
            else if (callBack != null)
            {
                callBack(null);
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Only downloads; the clamped, non-readable texture, or null on error, goes to callBack and is
    /// not stored here.
    /// </summary>
    protected IEnumerator LoadTexture(string url, System.Action<Texture2D> callBack = null)
    {
        var www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;

                tex.name = url;
                if (callBack != null)
                {
                    callBack(tex);
                }
            }
            else if (callBack != null)
            {
                callBack(null);
            }
        }
        www.Dispose();
    }

    protected virtual void OnStart()
    {
        onStartEvent.Invoke();
    }

    protected virtual void OnShow()
    {
        onShowEvent.Invoke();
    }

    public virtual void Close()
    {
        // Runs as a coroutine so the close sequence can wait on the tweens.
        StartCoroutine(_Close());
    }

    IEnumerator _Close()
    {
        // onWillCloseEvent fires at once, before the 0.5-second delay and the exit tween.
        if (onWillCloseEvent != null)
        {
            onWillCloseEvent.Invoke();
        }
        // The block layer stays shown for the whole close sequence and is removed just before
        // OnClose.
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(0.5f);
        GameAudio.Instance.PlayPopupClose();
        if (animType == AnimType.TopToCenter)
        {
            // TopToCenter leaves upward to 1200; Slide leaves to the left at -1200, the side
            // opposite its entry.
            yield return container.DOAnchorPosY(1200f, 0.6f).SetEase(Ease.InBack).WaitForCompletion();
        }
        else if (animType == AnimType.Scale)
        {
            if (scaleCenter)
            {
                container.DOMove(scaleCenter.position, 0.6f).SetEase(Ease.OutQuart);
            }
            yield return container.DOScale(0f, 0.6f).SetEase(Ease.OutQuart).WaitForCompletion();
        }
        else
        {
            yield return container.DOAnchorPosX(-1200f, 0.6f).SetEase(Ease.InBack).WaitForCompletion();
        }
        // The mask fades only after the container's exit tween completes.
        yield return mask.DOFade(0, 0.35f).WaitForCompletion();
        BlockLayer.Remove(0f);
        OnClose();
        // Destroying the object triggers OnDestroy, which frees what the preload created.
        Destroy(gameObject);
    }
    protected virtual void OnClose()
    {
        onCloseEvent.Invoke();
    }

    protected virtual void OnDestroy()
    {
        // Sprites loaded through Resources are left for UnloadAsset below; of the others, only
        // those covering their whole texture are destroyed, e.g. a 256x256 sprite on a 256x256
        // texture.
        foreach (var item in loadedSprite.Values)
        {
            if (item != null && !m_resourcesAssets.Contains(item))
            {
                if (item.textureRect.width == item.texture.width && item.textureRect.height == item.texture.height)
                {
                    DestroyImmediate(item);
                }
            }
        }

        // Textures downloaded in LoadAsset are destroyed here; Resources textures are listed in
        // m_resourcesAssets and skipped.
        foreach (var item in loadedTexture2D.Values)
        {
            if (item != null && !m_resourcesAssets.Contains(item))
            {
                DestroyImmediate(item);
            }
        }
        // Each Resources asset, including a sheet's texture, is released through
        // Resources.UnloadAsset.
        foreach (var item in m_resourcesAssets)
        {
            if (item != null)
            {
                Resources.UnloadAsset(item);
            }
        }

        loadedSprite.Clear();
        loadedTexture2D.Clear();
        // These match the three AddListener calls in Start.
        Messenger.RemoveListener("event_unlock_content", OnUnlockContents);
        Messenger.RemoveListener("event_unlock_level", OnUnlockLevels);
        Messenger.RemoveListener("event_unlock_charater", OnUnlockCharater);
    }

    /// <summary>
    /// Instantiates the prefab at Resources path name under the object tagged Canvas, resets its
    /// local scale and position, passes scaleCenter when it has a BasePopUp, and returns the
    /// requested component.
    /// </summary>
    public static T Show<T>(string name, Transform scaleCenter = null)
    {
        var tf = (Transform)Instantiate(Resources.Load<Transform>(name));
        GameObject t = GameObject.FindGameObjectWithTag("Canvas");
        tf.SetParent(t.transform);
        tf.localScale = Vector3.one;
        tf.localPosition = Vector3.zero;
        var bp = tf.GetComponent<BasePopUp>();
        if (bp)
        {
            bp.scaleCenter = scaleCenter;
        }
        return tf.GetComponent<T>();
    }


    /// <summary>
    /// Same as Show, but parents under the GameCanvas tag and falls back to Canvas when no such
    /// object is found.
    /// </summary>
    public static T ShowGameCanvas<T>(string name, Transform scaleCenter = null)
    {
        var tf = (Transform)Instantiate(Resources.Load<Transform>(name));
        GameObject t = GameObject.FindGameObjectWithTag("GameCanvas");
        if (null == t)
        {
            t = GameObject.FindGameObjectWithTag("Canvas");
        }
        tf.SetParent(t.transform);
        tf.localScale = Vector3.one;
        tf.localPosition = Vector3.zero;
        var bp = tf.GetComponent<BasePopUp>();
        if (bp)
        {
            bp.scaleCenter = scaleCenter;
        }
        return tf.GetComponent<T>();
    }

    /// <summary>
    /// Same again, preferring the PopupCanvas tag before falling back to Canvas.
    /// </summary>
    public static T ShowPopupCanvas<T>(string name, Transform scaleCenter = null)
    {
        var tf = (Transform)Instantiate(Resources.Load<Transform>(name));
        GameObject t = GameObject.FindGameObjectWithTag("PopupCanvas");
        if (null == t)
        {
            t = GameObject.FindGameObjectWithTag("Canvas");
        }
        tf.SetParent(t.transform);
        tf.localScale = Vector3.one;
        tf.localPosition = Vector3.zero;
        var bp = tf.GetComponent<BasePopUp>();
        if (bp)
        {
            bp.scaleCenter = scaleCenter;
        }
        return tf.GetComponent<T>();
    }
}
