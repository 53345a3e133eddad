/*
 * Base class for mini-game popups. Awake records the container's x scale and runs the preload
 * hook. OnStart runs InitGame, and OnShow fades the mask, tweens the container to the recorded
 * scale and calls StartGame. A close click shows a block layer and runs Complete, which passes the
 * finish flag to the close callback once the popup has closed. m_closed is shared by OnClickClose
 * and HideProgressBar so that neither starts a coroutine after closing has begun. Helpers also
 * drive an optional progress bar and a second-row slot that holds one bar at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class BasePopupGame : BasePopUp
{
    public ProgressBar m_progressBar;
    public Transform m_scrollBar;
    public RectTransform secondContent;

    private bool m_isCompleted = false;
    private bool m_closed = false;
    /// <summary>
    /// OnShow scales all three axes to this one value, so the x scale read in Awake becomes the
    /// uniform scale the show animation ends at.
    /// </summary>
    private float m_containerScale = 1f;

    public event Action<bool> m_closeCallBack;

    public bool isComplete
    {
        get
        {
            return this.m_isCompleted;
        }
    }

    //----Init functions----
    void Awake()
    {
        this.m_containerScale = container.localScale.x;
        // 预加载
        this.InitPreloadSceneImages();
    }

    protected override void OnStart()
    {
        base.OnStart();
        this.InitGame();
    }

    protected override void OnShow()
    {
        base.OnShow();
        this.mask.DOFade (0.5019608f, 0.25f).SetEase (Ease.OutBack);
        this.container.DOScale(this.m_containerScale, 0.25f).SetEase(Ease.OutBack);
        this.StartGame();
    }

    /// <summary>
    /// By default only scene images are loaded, so an override that skips base must load them
    /// itself.
    /// </summary>
    protected virtual void InitGame() { this.LoadSceneImages(); }
    protected virtual void StartGame() { }
    protected virtual IEnumerator Complete(bool finish)
    {
        // Set before the yield so that a second OnClickClose during the wait returns early.
        m_closed = true;
        // Yielding moves the rest of the close to a later frame, even with a zero wait.
        yield return new WaitForSeconds(0.0f);
        BlockLayer.Remove(0f);
        // The handler reads m_closeCallBack only when the close event fires, so a delegate set
        // after this point still receives the result.
        this.onCloseEvent.AddListener(() =>
        {
            if (m_closeCallBack != null)
            {
                m_closeCallBack(finish);
            }
        });
        // Marked complete whether finish is true or false.
        m_isCompleted = true;
        this.Close();
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    public virtual void OnClickClose()
    {
        // Ignores clicks on an inactive popup, since StartCoroutine cannot run on an inactive
        // object, and clicks once Complete has begun closing it.
        if (!gameObject.activeSelf || m_closed)
        {
            return;
        }
        BlockLayer.Show("BlockLayer2");
        this.StartCoroutine(Complete(false));
    }

    public void SetCloseDelegate(Action<bool> callback)
    {
        // Inside the class, assigning the event replaces every subscriber, so afterwards only
        // callback receives the result, or none if it is null.
        m_closeCallBack = null;
        m_closeCallBack = callback;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// 显示进度条
    /// </summary>
    public void ShowProgressBar()
    {
        if (null == m_progressBar)
        {
            return;
        }

        m_progressBar.gameObject.SetActive(true);
    }

    /// <summary>
    /// reset progress
    /// </summary>
    public void ResetProgressBar()
    {
        if (null == m_progressBar)
        {
            return;
        }

        m_progressBar.Reset();
    }

    /// <summary>
    /// 进度条更新
    /// </summary>
    /// <param name="progressVal"></param>
    public void UpdateProgressBar(float progressVal)
    {
        if (null == m_progressBar)
        {
            return;
        }

        m_progressBar.progress = progressVal;
    }

    /// <summary>
    /// 隐藏进度条
    /// </summary>
    public void HideProgressBar(float delay = 0.0f)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        // Uses the same guards as OnClickClose, so the bar stays visible once closing has started.
        if (m_closed)
        {
            return;
        }

        if (null == m_progressBar)
        {
            return;
        }
        // Even with delay 0, the bar is hidden on a later frame, not right away.
        StartCoroutine(HideProgressBarDelay(delay));
    }

    IEnumerator HideProgressBarDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        m_progressBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// 进度条自动跑
    /// </summary>
    /// <param name="time"></param>
    public void AutoProgressBar(float time)
    {
        m_progressBar.AutoRun(time);
    }

    /// <summary>
    /// 显示第2行选择元素
    /// </summary>
    public void ShowSecondBar(RectTransform bar)
    {
        // Any bar already in secondContent is parked first, so the slot holds only the new one.
        ClearSecondBarContent();

        bar.gameObject.SetActive(true);
        bar.SetParent(secondContent);
        bar.localScale = Vector3.one;
        // The bar starts shifted by 30% of its width, for example width 400 gives x 120, then
        // slides to 0.
        bar.anchoredPosition = new Vector2(bar.sizeDelta.x * 0.3f, 0.0f);

        // The container width is matched to the bar and its position reset, so the new bar is
        // shown from its start.
        secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, secondContent.sizeDelta.y);
        secondContent.anchoredPosition = Vector2.zero;

        // Stops a slide still running on this bar without completing it, so showing the same bar
        // twice quickly doesn't leave two tweens competing.
        bar.DOKill(false);
        bar.DOAnchorPosX(0.0f, 1.0f).SetDelay(0.1f).SetEase(Ease.OutBack);
    }

    void ClearSecondBarContent()
    {
        // Only child 0 is moved, which is enough while ShowSecondBar keeps a single child.
        if (secondContent.childCount > 0)
        {
            var child = secondContent.GetChild(0) as RectTransform;
            // Parked under the popup, off to the side and inactive, so it can later be passed back
            // to ShowSecondBar.
            child.SetParent(transform);
            child.anchoredPosition = new Vector2(2000.0f, 2000.0f);
            child.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 图片切换，根据索引
    /// </summary>
    /// <param name="sr">图片</param>
    /// <param name="icon">索引</param>
    /// <param name="urlPre">url前部</param>
    /// <param name="callBack">回调</param>
    protected void OnChangeSpriteWithIcon(SpriteRenderer sr, Transform icon,string urlPre,System.Action<int> callBack = null)
    {
        // The icon's name must be an integer string, otherwise int.Parse throws. For name "3" the
        // url is urlPre + "3" + ".png", and id 0 hides the renderer without loading anything.
        int iconId = int.Parse(icon.name);
        if(iconId == 0)
        {
            sr.enabled = false;
            return;
        }
        string url = StringKit.CombineString(urlPre, iconId.ToString(), ".png");
        StartCoroutine(LoadSpriteAndReplace(url, sr, (Texture2D obj) => {
            // The renderer is re-enabled and the id is reported only from the load callback.
            sr.enabled = true;
            if (callBack != null)
                callBack(iconId);
        }));
    }

    //空页面预加载
    void InitPreloadSceneImages()
    {
        OnPreloadSceneImages();
    }

    protected virtual void OnPreloadSceneImages()
    {
    }

    //控制器内图片加载
    protected virtual void LoadSceneImages()
    {
    }

    //预加载图片
    protected virtual void InitPreloadSceneImage(string path)
    {
        BasePageManager.Asset asset = new BasePageManager.Asset();
        asset.path = path;
        asset.folder = BasePageManager.AssetPath.StreamingAssets;

        // Each call copies the array and appends one StreamingAssets entry. Repeated paths are not
        // filtered.
        List<BasePageManager.Asset> al = new List<BasePageManager.Asset>();
        al.AddRange(preLoadTextures);
        al.Add(asset);
        preLoadTextures = al.ToArray();
    }
}
