/*
 * Runs a pop-up panel through its lifecycle: an entry animation, preloading of textures and
 * sprites, a close animation, then destruction and freeing of what it loaded. Start hides the
 * panel and fades in the mask, then waits for an optional view to finish preloading before calling
 * StartPreLoad. StartPreLoad starts one LoadAsset coroutine per asset, and these share a counter.
 * The coroutine that finishes last starts PreLoadComplete, which plays the entry animation and
 * re-enables raycasts. Close plays the reverse animation and destroys the object, and OnDestroy
 * releases the loaded assets through whichever route matches how each was loaded.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

public class BasePopUp3 : MonoBehaviour
{
    /// <summary>
    /// When set, Start waits every frame until this view reports isPreloaded before it loads
    /// anything.
    /// </summary>
    [Header("预加载的资源")]
    public BaseView checkViewLoaded;
    /// <summary>
    /// Each entry becomes one LoadAsset coroutine. An empty or null array skips loading and goes
    /// straight to PreLoadComplete.
    /// </summary>
    public BasePageManager.Asset[] preLoadTextures;
    //加载计数
    private int m_loadIndex;
    //加载总数
    private int m_loadTotal;

    //加载完成的Sprite
    public Dictionary<string,Sprite> loadedSprite = new Dictionary<string, Sprite>();

    //加载完成的Texture
    public Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();
    // Assets loaded from Resources: OnDestroy unloads them, as DestroyImmediate refuses assets.
    private List<Object> m_resourcesAssets = new List<Object>();

    /// <summary>
    /// Its alpha is set to 0 in Start, faded to 1 on open and back to 0 at the very end of closing.
    /// </summary>
    public Graphic mask;
    /// <summary>
    /// The panel that moves or scales in and out. Its rest position and scale are captured in Start
    /// before it is moved off-screen.
    /// </summary>
    public RectTransform container;

    //弹窗打开时要禁用的对象
    public Graphic[] animDisables;

    /// <summary>
    /// Call order is onStartEvent once preloading ends, then onShowEvent after the entry animation,
    /// onWillCloseEvent at the start of Close, and onCloseEvent just before the object is
    /// destroyed.
    /// </summary>
    public UnityEvent onStartEvent;
    public UnityEvent onShowEvent;
    public UnityEvent onCloseEvent;
    public UnityEvent onWillCloseEvent;

    //关闭时的缩放中心点
    [HideInInspector]
    public Transform scaleCenter;

    /// <summary>
    /// PreLoadComplete returns the container to these values when it uses the Scale animation.
    /// </summary>
    private Vector3 m_ContainerPos;
    private Vector3 m_ContainerScale;

    //动画类型
    public enum AnimType
    { 
        //从上出现,从下消失
        TopToCenter,

        //从无缩放出现,缩放消失
        Scale,

        //从右，往左滑动出现，往左滑动隐藏
        Slide,
    }

    //动画类型
    public AnimType animType = AnimType.Scale;

    /// <summary>
    /// Runs after Show&lt;T&gt; has returned, so a scaleCenter passed to Show is already set here.
    /// </summary>
    protected virtual IEnumerator Start()
    {
        // These must be read before the container is moved or zeroed below, or the entry animation
        // would return it to its hidden state.
        m_ContainerPos = container.position;
        m_ContainerScale = container.localScale;
        //把所有绘制的元素禁用
        foreach (var graphic in animDisables)
        {
            if(graphic != null)
                graphic.raycastTarget = false;
        }

        //修改容器的初始位置
        mask.color = new Color(1,1,1,0);
        // Offsets are the hidden start point: 1200 above centre for TopToCenter, zero scale for
        // Scale, and 1200 to the right for Slide.
        if(animType == AnimType.TopToCenter)
            container.anchoredPosition = new Vector2(container.anchoredPosition.x, 1200);
        else if(animType == AnimType.Scale)
            container.localScale = Vector3.zero;
        else container.anchoredPosition = new Vector2(1200, container.anchoredPosition.y);

        yield return mask.DOFade(1,0.2f).WaitForCompletion();

        // All three branches wait the same 0.1 s.
        if(animType == AnimType.TopToCenter)
            yield return new WaitForSeconds(0.1f);
        else if (animType == AnimType.Scale)
            yield return new WaitForSeconds(0.1f);
        else yield return new WaitForSeconds(0.1f);

        //等待预览的界面加载完成
        while (checkViewLoaded && !checkViewLoaded.isPreloaded)
		{
            // Checked once per frame, so preloading starts no earlier than the frame after the
            // view reports it is ready.
            yield return new WaitForEndOfFrame();
        }

        //开始预加载资源
        StartPreLoad();

        // OnDestroy removes these listeners with the same event names and handlers.
        Messenger.AddListener("event_unlock_content", OnUnlockContents);
        Messenger.AddListener("event_unlock_level", OnUnlockLevels);
    }

    protected virtual void OnUnlockContents()
    { }

    protected virtual void OnUnlockLevels()
    { }

    /// <summary>
    /// Includes inactive children, so icons on hidden objects are unlocked as well.
    /// </summary>
    protected void UnlockToolIcons(Transform icons)
    {
        if (icons)
        {
            foreach(var x in icons.GetComponentsInChildren<ToolIconButton>(true))
            {
                x.Unlock(false);
            }
        }
    }

    /// <summary>
    /// 开始预加载
    /// </summary>
    public virtual void StartPreLoad()
    {
        // m_loadTotal is set before any coroutine starts, because each LoadAsset compares the
        // shared counter against it when it finishes.
        if (preLoadTextures != null && preLoadTextures.Length > 0)
        {
            m_loadTotal = preLoadTextures.Length;
            foreach(var asset in preLoadTextures)
            {
                StartCoroutine(LoadAsset(asset));
            }
        }
        else StartCoroutine(PreLoadComplete());
    }

    /// <summary>
    /// Every path through this coroutine adds 1 to m_loadIndex, whether the load was skipped,
    /// failed or succeeded. For example, with three assets the third one to finish brings the count
    /// to 3 and alone starts PreLoadComplete.
    /// </summary>
    IEnumerator LoadAsset(BasePageManager.Asset asset)
    {
        if (asset.folder == BasePageManager.AssetPath.Resources) 
        {
            switch (asset.type)
            {
                case BasePageManager.AssetType.Texture2D:
                    // An existing key skips the load, but the counter still advances below.
                    if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        var req = Resources.LoadAsync<Texture2D>(asset.path);
                        yield return req;
                        loadedTexture2D[asset.path] = req.asset as Texture2D;
                        m_resourcesAssets.Add(req.asset);
                    }
                    break;
                case BasePageManager.AssetType.Sprites:
                    if (!loadedSprite.ContainsKey(asset.path))
                    {
                        var req = Resources.LoadAsync<Sprite>(asset.path);
                        yield return req;
                        loadedSprite[asset.path] = req.asset as Sprite;
                        m_resourcesAssets.Add(req.asset);
                    }
                    break;
                case BasePageManager.AssetType.FolderSprites:
                    // The key check uses the texture dictionary, while the sprites are stored
                    // under "folder/spriteName" keys. For example, a sprite named icon in folder
                    // ui/tools is stored as "ui/tools/icon".
                    if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        var sprites = Resources.LoadAll<Sprite>(asset.path);
                        for (var i = 0; i < sprites.Length; i++)
                            loadedSprite[string.Concat(asset.path, "/", sprites[i].name)] = sprites[i];
                        // The texture is taken from the first sprite; an empty or wrong folder
                        // gives none.
                        loadedTexture2D[asset.path] = sprites.Length > 0 ? sprites[0].texture : null;
                        // Recorded so that OnDestroy unloads these through Resources instead of
                        // destroying them.
                        m_resourcesAssets.AddRange(sprites);
                        m_resourcesAssets.Add(loadedTexture2D[asset.path]);
                    }
                    break;
            }
            m_loadIndex += 1;
        }
        else 
        {
            // Only Texture2D and Sprites entries are checked against the dictionaries here; any
            // other type always downloads.
            bool needLoad = true;
            if (asset.type == BasePageManager.AssetType.Texture2D)
            {
                if (loadedTexture2D.ContainsKey(asset.path))
                    needLoad = false;
            }
            else if (asset.type == BasePageManager.AssetType.Sprites)
            {
                if (loadedSprite.ContainsKey(asset.path))
                    needLoad = false;
            }
            if (needLoad)
            {
                var www = new WWW(ResManager.streamingAssetPath + asset.path);
                yield return www;
                // On error, the message is printed and nothing is stored, but the counter still
                // advances, so the pop-up still opens.
                if (www.error == null || www.error.Length == 0)
                {
                    switch (asset.type)
                    {
                        case BasePageManager.AssetType.Texture2D:
                        case BasePageManager.AssetType.Sprites:
                            Texture2D tex = null;
                            // A non-readable texture is requested unless the asset is marked
                            // readable.
                            if (asset.readable)
                                tex = www.texture;
                            else
                                tex = www.textureNonReadable;
                            tex.wrapMode = asset.warpMode == BasePageManager.WrapMode.ClampToEdge ? TextureWrapMode.Clamp : TextureWrapMode.Repeat;
                            tex.filterMode = FilterMode.Bilinear;
                            loadedTexture2D[asset.path] = tex;
                            if (asset.type == BasePageManager.AssetType.Sprites)
                            {
                                // The sprite covers the whole texture at 100 pixels per unit. That
                                // full-texture rect is what OnDestroy tests before destroying a
                                // sprite.
                                var sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), asset.pivot, 100, 0, asset.meshType);
                                loadedSprite[asset.path] = sprite;
                            }
                            break;
                    }
                }
                else
                {
                    print(www.error);
                }
                www.Dispose();
            }
            m_loadIndex += 1;
        }
        // This wait and the handover to PreLoadComplete happen only in the coroutine that made the
        // count equal the total. Any other coroutine just waits one frame and ends.
        if (m_loadIndex == m_loadTotal)
        {
            yield return new WaitForSeconds(0.1f);
            StartCoroutine(PreLoadComplete());
        }
        else yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// 预加载完成
    /// </summary>
    public virtual IEnumerator PreLoadComplete()
    {
        // Raises onStartEvent before any entry animation plays.
        OnStart();

        yield return new WaitForSeconds(0.05f);

        AudioManager.Instance.PlaySoundEffect("sound/pop_up_open2");

        if (animType == AnimType.TopToCenter)
        {
            yield return container.DOAnchorPosY(0, 0.6f).SetEase(Ease.OutBack).WaitForCompletion();
        }
        else if (animType == AnimType.Scale)
        {
            // With a scale centre, the panel starts at that point and moves back to its stored
            // position. The move is not awaited, but it lasts the same 0.8 s as the scale, so both
            // finish together.
            if (this.scaleCenter)
            {
                container.position = scaleCenter.position;
                container.DOMove(m_ContainerPos, 0.8f).SetEase(Ease.OutQuart);
            }
            // DOScale with a single float sets every axis to the stored x scale.
            yield return container.DOScale(m_ContainerScale.x, 0.8f).SetEase(Ease.OutQuart).WaitForCompletion();
        }
        else yield return container.DOAnchorPosX(0, 0.6f).SetEase(Ease.OutBack).WaitForCompletion();

        //激活所有绘制的元素
        foreach (var graphic in animDisables)
        {
            if (graphic != null)
                graphic.raycastTarget = true;
        }

        // Raycasts are back on before onShowEvent fires.
        OnShow();
    }

    /// <summary>
    /// 加载图片
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, SpriteRenderer sr, System.Action<Texture2D> callBack = null)
    {
        // The target's current sprite is released or cleared even when the download fails, so on
        // error the renderer is left with no sprite and the callback receives null.
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (sr)
            {
                // Only an unpacked sprite that has a texture is destroyed together with that
                // texture. A packed sprite is just detached from the renderer.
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
                var tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;
                if (sr)
                    sr.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);
                tex.name = url;
                if (callBack != null)
                    callBack(tex);
            }
            else if (callBack != null)
                callBack(null);
        }
        www.Dispose();
    }

    /// <summary>
    /// 加载图片
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, Image sr, System.Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(ResManager.streamingAssetPath + url);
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
                var tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;
                if (sr)
                {
                    sr.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);
                    // Resizes the Image to the new texture's pixel size.
                    sr.SetNativeSize();
                }
                tex.name = url;
                if (callBack != null)
                    callBack(tex);
            }
            else if (callBack != null)
                callBack(null);
        }
        www.Dispose();
    }

    /// <summary>
    /// The RawImage's current texture is destroyed before the new one is assigned, even when the
    /// download fails.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, RawImage sr, System.Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (sr && sr.texture)
            {
                DestroyImmediate(sr.texture, false);
            }
            if (www.error == null || www.error.Length == 0)
            {
                var tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;
                if (sr)
                    sr.texture = tex;
                tex.name = url;
                if(callBack != null)
                    callBack(tex);
            }
            else if (callBack != null)
                callBack(null);
        }
        www.Dispose();
    }

    /// <summary>
    /// 加载Tex2D
    /// </summary>
    protected IEnumerator LoadTexture(string url, System.Action<Texture2D> callBack = null)
    {
        // Downloads only, with no UI target. The callback receives the texture, or null on error,
        // and the caller owns the texture.
        WWW www = new WWW(ResManager.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (www.error == null || www.error.Length == 0)
            {
                var tex = www.textureNonReadable;
                tex.wrapMode = TextureWrapMode.Clamp;
                tex.name = url;
                if (callBack != null)
                    callBack(tex);
            }
            else if (callBack != null)
                callBack(null);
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
        StartCoroutine(_Close());
    }

    /// <summary>
    /// Listeners on onWillCloseEvent run before the blocking layer appears and before the 0.5 s
    /// delay.
    /// </summary>
    IEnumerator _Close()
    {
        if(onWillCloseEvent != null)
            onWillCloseEvent.Invoke();

        // Shown for the whole close sequence and removed only after the mask fade ends.
        BlockLayer.Show("BlockLayer2");

        yield return new WaitForSeconds(0.5f);

        AudioManager.Instance.PlaySoundEffect("sound/pop_up_close2");

        // Each exit moves the opposite way from its entry: TopToCenter leaves downward to -1200,
        // and Slide leaves left to -1200.
        if (animType == AnimType.TopToCenter)
        {
            yield return container.DOAnchorPosY(-1200, 0.6f).SetEase(Ease.InBack).WaitForCompletion();
        }
        else if (animType == AnimType.Scale)
        {
            if (this.scaleCenter)
                container.DOMove(scaleCenter.position, 0.6f).SetEase(Ease.InBack);
            yield return container.DOScale(0, 0.6f).SetEase(Ease.InBack).WaitForCompletion();
        }
        else yield return container.DOAnchorPosX(-1200, 0.6f).SetEase(Ease.InBack).WaitForCompletion();
        // The mask fades only after the container animation has finished.
        yield return mask.DOFade(0f, 0.35f).WaitForCompletion();
        BlockLayer.Remove();

        OnClose();

        // Destroying the object triggers OnDestroy, which frees the preloaded assets and removes
        // the listeners.
        Destroy(this.gameObject);
    }

    protected virtual void OnClose()
    {
        onCloseEvent.Invoke();
    }

    /// <summary>
    /// Runtime-created objects are destroyed, and assets that came from Resources are unloaded
    /// instead.
    /// </summary>
    protected virtual void OnDestroy()
    {
        foreach (var a in loadedSprite.Values)
        {
            if (a != null && !m_resourcesAssets.Contains(a))
            {
                var rect = a.textureRect;
                // Only sprites whose rect covers their whole texture are destroyed. For example, a
                // 256×256 sprite on a 256×256 texture is destroyed, while a 64×64 region of a
                // 512×512 texture is left alone.
                if (rect.width == a.texture.width && a.textureRect.height == a.texture.height)
                {
                    DestroyImmediate(a);
                }
            }
        }
        // Textures downloaded through WWW are destroyed here. Textures from Resources are skipped
        // because they are in m_resourcesAssets.
        foreach (var a in loadedTexture2D.Values)
        {
            if (a != null && !m_resourcesAssets.Contains(a))
            {
                DestroyImmediate(a);
            }
        }
        foreach (var a in m_resourcesAssets)
        {
            if (a != null)
            {
                Resources.UnloadAsset(a);
            }
        }
        // The dictionaries are cleared after both loops, so their values are still readable while
        // the loops run.
        loadedSprite.Clear();
        loadedTexture2D.Clear();
        Messenger.RemoveListener("event_unlock_content", OnUnlockContents);
        Messenger.RemoveListener("event_unlock_level", OnUnlockLevels);
    }

    /// <summary>
    /// 实例化预设件
    /// </summary>
    public static T Show<T>(string name, Transform scaleCenter = null)
    {
        // name is a Resources path to a prefab. The instance is placed under the object tagged
        // "Canvas" with unit scale and zero local position.
        var popitem = Instantiate(Resources.Load<Transform>(name));
        //指定容器
        var canvas = GameObject.FindGameObjectWithTag("Canvas");
        popitem.SetParent(canvas.transform);
        popitem.transform.localScale = Vector3.one;
		popitem.transform.localPosition = Vector3.zero;
        // scaleCenter is set here, before Start runs, so the entry animation can use it.
        var b = popitem.GetComponent<BasePopUp3>();
        if (b)
        {
            b.scaleCenter = scaleCenter;
        }
        // T can be any component on the prefab root, not only BasePopUp3.
        return popitem.GetComponent<T>();
    }
}
