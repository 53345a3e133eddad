/*
 * Runs a Unity pop-up's life cycle. On Start it hides the container (moved off-screen or scaled to
 * zero), waits 0.1 s and optionally for another view's preload flag, then starts one loading
 * coroutine per listed asset from Resources or streaming assets. When the last load finishes it
 * plays the open sound, tweens the container into place, turns raycasts back on and fires the show
 * hooks. Close tweens the container out and destroys the object. OnDestroy then frees the loaded
 * sprites and textures and removes the Messenger listeners that Start added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BasePopUp2 : MonoBehaviour
{
    /// <summary>
    /// TopToCenter enters from anchored y 1200 to 0, Scale grows from zero to one, and Slide enters
    /// from anchored x 1200 to 0 and leaves to x -1200.
    /// </summary>
    public enum AnimType
    {
        TopToCenter,
        Scale,
        Slide
    }

    /// <summary>
    /// If set, Start polls this view's isPreloaded at each end of frame and only starts preloading
    /// once it is true.
    /// </summary>
    [Header("预加载的资源")]
    public BaseView checkViewLoaded;

    public BasePageManager.Asset[] preLoadTextures;
    /// <summary>
    /// Counts finished LoadAsset coroutines, including skipped or failed ones; the one that brings
    /// it to m_loadTotal starts PreLoadComplete. With three assets, the third to finish triggers
    /// it.
    /// </summary>
    private int m_loadIndex;
    private int m_loadTotal;

    /// <summary>
    /// Keyed by asset path, or for a Sprites sheet by path plus "/" plus sprite name.
    /// </summary>
    public Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();
    /// <summary>
    /// Keyed by asset path; a Sprites sheet stores its first sprite's texture here, and a streamed
    /// Sprite also stores its source texture.
    /// </summary>
    public Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();
    // Assets loaded from Resources: OnDestroy unloads them, as DestroyImmediate refuses assets.
    private List<UnityEngine.Object> m_resourcesAssets = new List<UnityEngine.Object>();
    public Graphic mask;
    public RectTransform container;
    /// <summary>
    /// Raycasts on these graphics are off from Start until the intro tween ends, so they can't be
    /// clicked mid-animation.
    /// </summary>
    public Graphic[] animDisables;
    public AnimType animType = AnimType.Scale;

    public UnityEvent onStartEvent;
    public UnityEvent onShowEvent;
    public UnityEvent onCloseEvent;
    public UnityEvent onWillCloseEvent;

    /// <summary>
    /// Set by Show; in Scale mode the container grows out of this point and shrinks back into it.
    /// </summary>
    [HideInInspector]
    public Transform scaleCenter;

    /// <summary>
    /// World position captured before any offset, used as the target when the container moves out
    /// from scaleCenter.
    /// </summary>
    private Vector3 m_ContainerPos;

    protected virtual IEnumerator Start()
    {
        // Read before the hide step, so it keeps the resting position.
        m_ContainerPos = container.position;

        var disables = animDisables;
        // Null entries are skipped.
        for (var i = 0; i < disables.Length; i++)
        {
            var disable = disables[i];
            if (disable != null)
                disable.raycastTarget = false;
        }

        //start move to hide portion 
        if (animType == AnimType.TopToCenter)
        {
            // PreLoadComplete later tweens y back to 0.
            container.anchoredPosition = new Vector2(container.anchoredPosition.x, 1200f);
           
        }
        else if (animType == AnimType.Scale)
        {
            container.localScale = Vector3.zero;
        }
        else
        {
            container.anchoredPosition = new Vector2(1200f, container.anchoredPosition.y);
        }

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

        // Without a view to wait for, preloading starts right after the 0.1 s wait.
        if (checkViewLoaded)
        {
            while (!checkViewLoaded.isPreloaded)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        StartPreLoad();

        // Both listeners are removed again in OnDestroy.
        Messenger.AddListener("event_unlock_content", OnUnlockContents);
        Messenger.AddListener("event_unlock_level", OnUnlockLevels);
    }

    protected virtual void OnUnlockContents()
    {
    }

    protected virtual void OnUnlockLevels()
    {
    }

    /// <summary>
    /// Includes inactive children; a null transform does nothing.
    /// </summary>
    protected void UnlockToolIcons(Transform icons)
    {
        if (icons)
        {
            foreach (var tool in icons.GetComponentsInChildren<ToolIconButton>(true))
            {
                tool.Unlock(false);
            }
        }
    }
    /// <summary>
    /// All loads run as parallel coroutines. With a null or empty list there is nothing to count,
    /// so PreLoadComplete starts at once.
    /// </summary>
    public virtual void StartPreLoad()
    {
        if (preLoadTextures != null && preLoadTextures.Length > 0)
        {
            m_loadTotal = preLoadTextures.Length;
            foreach (var assetItem in preLoadTextures)
            {
                StartCoroutine(LoadAsset(assetItem));
            }
        }
        else
        {
            StartCoroutine(PreLoadComplete());
        }
    }
    /// <summary>
    /// Resources paths load Texture2D and Sprite asynchronously and Sprites synchronously. Any
    /// other type loads nothing but is still counted. Other paths go through a WWW request under
    /// ResManager.streamingAssetPath. A path already in the matching dictionary is not loaded
    /// again.
    /// </summary>
    private IEnumerator LoadAsset(BasePageManager.Asset asset)
    {
        if (asset.folder == BasePageManager.AssetPath.Resources)
        {
            var assetType = asset.type;
            if (assetType != BasePageManager.AssetType.Texture2D)
            {
                if (assetType != BasePageManager.AssetType.Sprite)
                {
                    if (assetType == BasePageManager.AssetType.Sprites)
                    {
                        // A sheet is marked loaded by its entry in loadedTexture2D, not by its
                        // sprites.
                        if (!loadedTexture2D.ContainsKey(asset.path))
                        {
                            var sprites = Resources.LoadAll<Sprite>(asset.path);
                            for (var i = 0; i < sprites.Length; i++)
                            {
                                // For path "ui/icons" and sprite "star" the key is
                                // "ui/icons/star".
                                loadedSprite[asset.path + "/" + sprites[i].name] = sprites[i];
                            }
                            // An empty or wrong folder marks the sheet loaded with no texture.
                            loadedTexture2D[asset.path] = sprites.Length > 0 ? sprites[0].texture : null;
                            // Recorded so OnDestroy unloads them instead of destroying them; a
                            // null texture entry is skipped there.
                            m_resourcesAssets.AddRange(sprites);
                            m_resourcesAssets.Add(loadedTexture2D[asset.path]);
                        }
                    }
                }
                else if (!loadedSprite.ContainsKey(asset.path))
                {
                    var rr = Resources.LoadAsync<Sprite>(asset.path);

                    yield return rr;

                    if (rr.isDone)
                    {
                        // If nothing exists at the path, the cast stores null, and later calls
                        // with that path skip loading.
                        loadedSprite[asset.path] = rr.asset as Sprite;
                        m_resourcesAssets.Add(rr.asset);
                    }
                }
            }
            else if (!loadedTexture2D.ContainsKey(asset.path))
            {
                var rr2 = Resources.LoadAsync<Texture2D>(asset.path);

                yield return rr2;

                if (rr2.isDone)
                {
                    loadedTexture2D[asset.path] = rr2.asset as Texture2D;
                    m_resourcesAssets.Add(rr2.asset);
                }
            }

            m_loadIndex++;
        }
        else
        {
            // Only Texture2D and Sprite consult the cache; other types still make the request, and
            // the result is discarded at the type check below.
            var needLoad = true;
            if (asset.type == BasePageManager.AssetType.Texture2D)
            {
                if (loadedTexture2D.ContainsKey(asset.path)) needLoad = false;
            }
            else if (asset.type == BasePageManager.AssetType.Sprite)
            {
                if (loadedSprite.ContainsKey(asset.path)) needLoad = false;
            }

            if (needLoad)
            {
                var www = new WWW(ResManager.streamingAssetPath + asset.path);
                yield return www;
                if (www.error == null || www.error.Length == 0)
                {
                    var assetType = asset.type;
                    if (assetType != BasePageManager.AssetType.Texture2D && assetType != BasePageManager.AssetType.Sprite)
                    {
                    }
                    else
                    {
                        Texture2D texture;
                        if (asset.readable)
                            texture = www.texture;
                        else
                            texture = www.textureNonReadable;
                        texture.wrapMode = asset.warpMode == BasePageManager.WrapMode.Repeat
                            ? TextureWrapMode.Repeat
                            : TextureWrapMode.Clamp;
                        texture.filterMode = FilterMode.Bilinear;

                        // Stored for Sprite too, so a later Texture2D entry with the same path is
                        // skipped.
                        loadedTexture2D[asset.path] = texture;

                        if (asset.type == BasePageManager.AssetType.Sprite)
                        {
                            // The sprite spans the whole texture at 100 pixels per unit; OnDestroy
                            // relies on that full rect to decide to destroy it.
                            var sp = Sprite.Create(texture,
                                new Rect(0f, 0f, (float)texture.width, (float)texture.height),
                                asset.pivot, 100f, 0, asset.meshType);
                            loadedSprite[asset.path] = sp;
                        }
                    }
                }
                else
                {
                    // Nothing is stored on error, but the counter still advances so the pop-up
                    // still opens.
                    print(www.error);
                }

                //释放资源
                www.Dispose();
            }

            m_loadIndex++;
        }

        // Coroutines run on the main thread, so the increment and this comparison never interleave
        // between loads.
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
    /// Order: OnStart, a 0.05 s pause, the open sound, the entry tween, re-enabling raycasts, then
    /// OnShow.
    /// </summary>
    public virtual IEnumerator PreLoadComplete()
    {
        OnStart();

        yield return new WaitForSeconds(0.05f);
        AudioManager.Instance.PlaySoundEffect("sound/pop_up_open2");

        if (animType == AnimType.TopToCenter)
        {
            yield return container.DOAnchorPosY(0f, 0.6f).SetEase(Ease.OutBack).WaitForCompletion();
        }
        else if (animType == AnimType.Scale)
        {
            // The move is not awaited; it and the scale tween both last 0.8 s, so they end
            // together.
            if (scaleCenter)
            {
                container.position = scaleCenter.position;
                container.DOMove(m_ContainerPos, 0.8f).SetEase(Ease.OutQuart);
            }
            yield return container.DOScale(1, 0.8f).SetEase(Ease.OutQuart).WaitForCompletion();
        }
        else
        {
            yield return container.DOAnchorPosX(0f, 1f).SetEase(Ease.Linear).WaitForCompletion();
        }

        var disables = animDisables;
        for (var i = 0; i < disables.Length; i++)
        {
            var disable = disables[i];
            if (disable != null)
                disable.raycastTarget = true;
        }

        OnShow();
    }

    /// <summary>
    /// The old sprite is replaced even if the request fails, leaving the renderer empty. The
    /// callback gets the new texture, named after the url, or null on error.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, SpriteRenderer sr, Action<Texture2D> callBack = null)
    {
        var www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (sr)
            {
                // A packed sprite lives in an atlas that other sprites share, so it is only
                // unassigned, never destroyed.
                if (sr.sprite && !sr.sprite.packed && sr.sprite.texture)
                {
                    DestroyImmediate(sr.sprite.texture, false);
                    DestroyImmediate(sr.sprite, false);
                }
                else
                {
                    sr.sprite = null;
                }
            }

            if (www.error == null || www.error.Length == 0)
            {
                var texture = www.textureNonReadable;
                texture.wrapMode = TextureWrapMode.Clamp;

                if (sr)
                {
                    sr.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f,
                        100, 0, SpriteMeshType.FullRect);
                }

                texture.name = url;

                if (callBack != null)
                    callBack(texture);
            }
            else
            {
                if (callBack != null)
                    callBack(null);
            }
        }

        //释放资源
        www.Dispose();
    }

    /// <summary>
    /// Same steps as the SpriteRenderer version, plus SetNativeSize to size the Image to the
    /// texture's pixel size.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, Image sr, Action<Texture2D> callBack = null)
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
                {
                    sr.sprite = null;
                }
            }

            if (www.error == null || www.error.Length == 0)
            {
                var texture = www.textureNonReadable;
                texture.wrapMode = TextureWrapMode.Clamp;

                if (sr)
                {
                    sr.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f,
                        100, 0, SpriteMeshType.FullRect);
                    sr.SetNativeSize();
                }

                texture.name = url;

                if (callBack != null)
                    callBack(texture);
            }
            else
            {
                if (callBack != null)
                    callBack(null);
            }
        }

        //释放资源
        www.Dispose();
    }

    /// <summary>
    /// Any current texture is destroyed, with no check for sharing, before the new one is assigned.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, RawImage sr, Action<Texture2D> callBack = null)
    {
        var www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (sr)
            {

                if (sr && sr.texture)
                {
                    DestroyImmediate(sr.texture, false);
                }
            }

            if (www.error == null || www.error.Length == 0)
            {
                var texture = www.textureNonReadable;
                texture.wrapMode = TextureWrapMode.Clamp;

                if (sr)
                {
                    sr.texture = (Texture)texture;
                }
                
                texture.name = url;

                if (callBack != null)
                    callBack(texture);
            }
            else
            {
                if (callBack != null)
                    callBack(null);
            }
        }

        //释放资源
        www.Dispose();
    }

    /// <summary>
    /// The texture isn't put in loadedTexture2D, so OnDestroy doesn't free it; the callback's
    /// receiver owns it.
    /// </summary>
    protected IEnumerator LoadTexture(string url, Action<Texture2D> callBack = null)
    {
        var www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (www.error == null || www.error.Length == 0)
            {
                var texture = www.textureNonReadable;
                texture.wrapMode = TextureWrapMode.Clamp;

                texture.name = url;

                if (callBack != null)
                    callBack(texture);
            }
            else
            {
                if (callBack != null)
                    callBack(null);
            }
        }

        //释放资源
        www.Dispose();
    }

    /// <summary>
    /// Overrides must call the base method or onStartEvent won't fire; the same holds for OnShow
    /// and OnClose.
    /// </summary>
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
        StartCoroutine(_Close());
    }

    /// <summary>
    /// Order: will-close event, the BlockLayer2 layer shown, a 0.5 s wait, the close sound, the
    /// exit tween, removing the layer, OnClose, then destroying the object.
    /// </summary>
    private IEnumerator _Close()
    {
        if (onWillCloseEvent != null) onWillCloseEvent.Invoke();

        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(0.5f);

        AudioManager.Instance.PlaySoundEffect("sound/pop_up_close2");

        if (animType == AnimType.TopToCenter)
        {
            yield return container.DOAnchorPosY(1200f, 0.6f).SetEase(Ease.InBack).WaitForCompletion();
        }
        else if (animType == AnimType.Scale)
        {
            // The container moves back to scaleCenter while shrinking; both tweens last 0.6 s.
            if (scaleCenter)
            {
                container.DOMove(scaleCenter.position, 0.6f).SetEase(Ease.OutQuart);
            }

            yield return container.DOScale(0f, 0.6f).SetEase(Ease.OutQuart).WaitForCompletion();
        }
        else
        {
            yield return container.DOAnchorPosX(-1200f, 1f).SetEase(Ease.Linear).WaitForCompletion();
        }

        BlockLayer.Remove(0f);

        OnClose();

        // Destroying the object triggers OnDestroy, which frees assets and removes listeners.
        Destroy(gameObject);
    }

    protected virtual void OnClose()
    {
        onCloseEvent.Invoke();
    }

    /// <summary>
    /// Assets created here are destroyed and Resources assets are unloaded. Sprites are destroyed
    /// only when their rect covers the whole texture, as streamed sprites do. Textures are
    /// destroyed after their sprites.
    /// </summary>
    protected virtual void OnDestroy()
    {
        foreach (var item in loadedSprite.Values)
        {
            // A sprite 256x128 on a 256x128 texture is destroyed; one cut from part of a sheet is
            // left alone.
            if (item != null && !m_resourcesAssets.Contains(item))
                if (item.textureRect.width == item.texture.width && item.textureRect.height == item.texture.height)
                    DestroyImmediate(item, false);
        }
        foreach (var item in loadedTexture2D.Values)
        {
            if (item != null && !m_resourcesAssets.Contains(item))
                DestroyImmediate(item, false);
        }
        foreach (var item in m_resourcesAssets)
        {
            if (item != null)
                Resources.UnloadAsset(item);
        }
        loadedSprite.Clear();
        loadedTexture2D.Clear();

        // 全局事件
        Messenger.RemoveListener("event_unlock_content", OnUnlockContents);
        Messenger.RemoveListener("event_unlock_level", OnUnlockLevels);
    }

    /// <summary>
    /// Instantiates the Resources prefab at this path under the object tagged "Canvas", then resets
    /// its local scale and position. scaleCenter is set before Start has run, so the intro tween
    /// can use it. Returns the instance's component of type T.
    /// </summary>
    public static T Show<T>(string name, Transform scaleCenter = null)
    {
        var t = Instantiate(Resources.Load<Transform>(name));
        var parent = GameObject.FindGameObjectWithTag("Canvas");
        t.SetParent(parent.transform);
        t.transform.localScale = Vector3.one;
        t.transform.localPosition = Vector3.zero;
        var pop = t.GetComponent<BasePopUp2>();
        if (pop)
        {
            pop.scaleCenter = scaleCenter;
        }
        return t.GetComponent<T>();
    }
}
