/*
 * Base view for a salon screen that slides a tool side bar, a bottom tool bench, a secondary side
 * bar and a secondary bench in and out with DOTween, and can show a progress bar. Init, through
 * OnInit, records each bar child's resting local position and moves active children off-screen;
 * ShowToolSideBar and ShowToolBench then tween them back one by one, 0.1 s apart. Secondary bars
 * are shown by reparenting a caller-supplied RectTransform into a content holder, and any previous
 * bar is parked under this view's transform. Subclasses hook in through the virtual On* methods
 * and ActiveTools.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// P00005 : 沙龍UI定義

public class BaseSalonUI : BaseView
{
    /// <summary>
    /// Filled by InitToolSideBar in child order; ShowToolSideBar reads it by child index, so the
    /// side bar's child count must not grow after Init.
    /// </summary>
    private List<Vector3> m_toolPositions;                         // 工具原始座標
    private List<Vector3> m_benchPositions;                        // 工具欄工具原始座標

    public Transform m_menuList;                                   // 作品列表
    public Transform m_toolSideBar;                                // 側邊欄
    public ProgressBar m_progressBar;                              // 進度條
    public Transform m_sideBar2nd;                                 // 二級側邊欄
    public RectTransform m_sideBar2ndContent;                      // 二級側邊欄內容實例
    /// <summary>
    /// Bar shown or being shown in the secondary side bar, null after HideSideBar2nd;
    /// ShowSideBar2nd returns early when asked for this same bar.
    /// </summary>
    private RectTransform m_curBarShowing;                         // 當前二級側邊欄內容
    public Transform m_sideBar2ndClose;                            // 關閉按鈕
    /// <summary>
    /// Set by ShowSideBar2nd and handed to OnHideSideBar2ndCallBack when HideSideBar2nd finishes,
    /// then cleared.
    /// </summary>
    private Transform m_sideBar2ndCurrentBar;                      // 當前二級側邊欄名稱
    private Transform m_sideBar2ndCloseImage;                      // 關閉按鈕相簿
    private Transform m_sideBar2ndCloseOK;                         // 關閉按鈕完成
    public Transform m_toolBench;                                  // 工具欄
    public Transform m_toolBench2nd;                               // 次工具欄
    public RectTransform m_toolBench2ndContent;                    // 次工具欄內容
    private RectTransform m_curBarShowing2;                        // 次工具欄內容
    /// <summary>
    /// Anchored Y recorded by InitToolBench2nd before the bench is pushed down to -280;
    /// ShowBench2ndAnim tweens back to it.
    /// </summary>
    private float m_bench2ndAnchorPosY;                            // 次工具欄錨點初始位置

    /// <summary>
    /// The close button's "Image" and "OK" children are looked up after OnInit; ShowSideBar2ndAnim
    /// and ShowSideBar2ndCloseOK use them without null checks.
    /// </summary>
    public void Init()
    {
        OnInit();

        // 側邊欄二級關閉按鈕
        if ( null != m_sideBar2ndClose )
        {
            m_sideBar2ndCloseImage = m_sideBar2ndClose.Find( "Image" );
            m_sideBar2ndCloseOK = m_sideBar2ndClose.Find( "OK" );
        }
    }

    //　子界面初始化時所寫的函數
    public virtual void OnInit()
    {
        InitToolSideBar();
        InitToolBench();

        HideProgressBar();
    }

    // 作品開始時所呼叫的函數
    public virtual void OnStart()
    {
    }

    // 解鎖
    public virtual void UnlockContents()
    {
    }

    // 解鎖圖示
    protected void UnlockToolIcons( Transform icons )
    {
        if ( icons )
        {
            // Passing true includes inactive children, so hidden icons are unlocked as well.
            ToolIconButton[] toolIcons = icons.GetComponentsInChildren<ToolIconButton>( true );
            foreach ( ToolIconButton icon in toolIcons )
            {
                icon.Unlock( false );
            }
        }
    }

    // 解鎖工具
    protected void UnlockTools( Transform tools )
    {
        if ( tools )
        {
            // Inactive tools are included too.
            BaseTool[] tool = tools.GetComponentsInChildren<BaseTool>( true );
            foreach ( BaseTool t in tool )
            {
                t.Unlock();
            }
        }
    }

    public virtual void UnlockLevels()
    {
    }

    public void ShowMenuListFinish()
    {
        m_menuList.GetComponent<MenuListController>().ShowFinishBtn( true );
    }

    // 顯示側邊欄
    public void ShowToolSideBar( bool sound = true )
    {
        if ( null == m_toolSideBar )
        {
            return;
        }

        // Snaps the container back to anchored X 0 at once (duration 0), undoing HideToolSideBar's
        // slide, before the children animate.
        m_toolSideBar.GetComponent<RectTransform>().DOAnchorPosX( 0, 0 );

        for ( int i = 0; i < m_toolSideBar.GetChildCount(); i++ )
        {
            Transform trans = m_toolSideBar.GetChild( i );
            Vector3 targetPos = m_toolPositions[i];
            // Inactive children are skipped but still use up an index, so the stagger counts them:
            // the child at index 3 waits 0.3 s. The callback passes that same delay to
            // PlaySlideIn.
            float delay = i * 0.1f;
            if ( trans.gameObject.activeSelf )
            {
                Sequence s = DOTween.Sequence();
                s.AppendCallback( () => { if ( sound ) { GameAudio.Instance.PlaySlideIn( delay ); } } );
                s.AppendInterval( delay );
                s.Append( trans.DOLocalMove( targetPos, 0.25f ).SetEase( Ease.OutBack ) );
                s.Play();
            }
        }
    }

    /// <summary>
    /// Moves only the container to X -200; children keep their local positions, so after the first
    /// show later shows mostly move the container.
    /// </summary>
    public void HideToolSideBar()
    {
        if ( null == m_toolSideBar )
        {
            return;
        }

        GameAudio.Instance.PlaySidebar();
        m_toolSideBar.GetComponent<RectTransform>().DOAnchorPosX( -200, 0.25f );
    }

    // 初始化側邊欄
    protected void InitToolSideBar()
    {
        if ( null == m_toolSideBar )
        {
            return;
        }

        m_toolPositions = new List<Vector3>();
        for ( int i = 0; i < m_toolSideBar.GetChildCount(); i++ )
        {
            Transform trans = m_toolSideBar.GetChild( i );
            m_toolPositions.Add( trans.localPosition );
            if ( trans.gameObject.activeSelf )
            {
                // Position is recorded first, then active children are pushed to local X -100 so
                // the first ShowToolSideBar slides them in.
                trans.SetLocalPosX( -100 );
            }
        }
    }

    // 顯示二級側邊欄
    public void ShowSideBar2nd( RectTransform bar )
    {
        // The hook runs even when the bar is already showing and nothing else happens.
        OnShowSideBar2nd( bar );

        if ( m_curBarShowing == bar )
        {
            return;
        }

        m_sideBar2ndCurrentBar = bar;
        StartCoroutine( ShowSideBar2ndAnim( bar ) );
    }

    protected virtual void OnShowSideBar2nd( RectTransform bar )
    {
    }

    // 顯示二級側邊欄動畫
    private IEnumerator ShowSideBar2ndAnim( RectTransform bar )
    {
        // The main side bar slides out while the secondary one takes its place.
        this.HideToolSideBar();

        m_sideBar2ndCloseImage.gameObject.SetActive( true );
        m_sideBar2ndCloseOK.gameObject.SetActive( false );

        // 延遲顯示
        yield return new WaitForSeconds( 0.25f );

        // Rechecked after the 0.25 s wait, since m_curBarShowing may have changed meanwhile.
        if ( m_curBarShowing != bar )
        {
            // The current secondary bar fully slides out, without bringing the main side bar back,
            // before the content is swapped.
            yield return StartCoroutine( HideSideBar2ndAnim() );
            GameAudio.Instance.PlaySidebar();

            m_curBarShowing = bar;

            m_sideBar2nd.DOKill();
            m_sideBar2nd.gameObject.SetActive( true );

            ClearSideBar2ndContent();

            bar.gameObject.SetActive( true );
            bar.SetParent( m_sideBar2ndContent ); //加到側邊欄
            bar.localScale = Vector3.one;
            // The bar starts 30% of its height above rest (height 400 gives y 120) and later drops
            // to 0 with an OutBack bounce.
            bar.anchoredPosition = new Vector2( 0, bar.sizeDelta.y * 0.3f );

            //初始設定
            m_sideBar2ndContent.sizeDelta = new Vector2( m_sideBar2ndContent.sizeDelta.x, bar.sizeDelta.y );
            // The holder has just been sized to the bar's height and is reset to its anchored
            // origin.
            m_sideBar2ndContent.anchoredPosition = Vector2.zero;

            //開始動畫
            yield return m_sideBar2nd.GetComponent<RectTransform>().DOAnchorPosX( 0, 0.4f ).WaitForCompletion();
            // Stops any earlier drop tween on this bar so two tweens do not fight over its
            // position.
            bar.DOKill();
            bar.DOAnchorPosY( 0, 1.0f ).SetDelay( 0.1f ).SetEase( Ease.OutBack );
        }
    }

    // 清除二級側邊欄
    private void ClearSideBar2ndContent()
    {
        // Only the first child is moved; each show clears before adding, so the holder keeps at
        // most one bar.
        if ( m_sideBar2ndContent.childCount > 0 )
        {
            RectTransform oldBar = m_sideBar2ndContent.GetChild( 0 ) as RectTransform;
            // The old bar is kept under this view rather than destroyed, parked at (2000, 2000)
            // and deactivated so it can be shown again later.
            oldBar.SetParent( transform );
            oldBar.anchoredPosition = new Vector2( 2000, 2000 );
            oldBar.gameObject.SetActive( false );
        }
    }

    // 關閉二級側邊欄
    public void HideSideBar2nd()
    {
        OnHideSideBar2nd();

        // Cleared at once, so ShowSideBar2nd for the same bar reopens it even while the hide
        // animation runs.
        m_curBarShowing = null;
        StartCoroutine( HideSideBar2ndAnim( true ) );
    }

    protected virtual void OnHideSideBar2nd()
    {
    }

    // 關閉二級側邊欄動畫
    private IEnumerator HideSideBar2ndAnim( bool showSidebar = false )
    {
        // Total timing when showSidebar is true: 0.15 s wait, 0.4 s slide, 0.15 s wait, so the
        // main side bar returns after about 0.7 s.
        yield return new WaitForSeconds( 0.15f );

        m_sideBar2nd.DOKill();
        yield return m_sideBar2nd.GetComponent<RectTransform>().DOAnchorPosX( -200, 0.4f ).WaitForCompletion();
        m_sideBar2nd.gameObject.SetActive( false );

        // Only HideSideBar2nd passes true; the swap inside ShowSideBar2ndAnim passes false, so the
        // main bar stays hidden and the callback does not fire.
        if ( showSidebar )
        {
            yield return new WaitForSeconds( 0.15f );
            // Brought back silently.
            ShowToolSideBar( false );

            OnHideSideBar2ndCallBack( m_sideBar2ndCurrentBar );
            m_sideBar2ndCurrentBar = null;
        }
    }

    protected virtual void OnHideSideBar2ndCallBack( Transform bar )
    {
    }

    // 側邊欄關閉按鍵隱藏與顯示
    public void ShowSideBar2ndClose( bool show = true )
    {
        // Toggles only the button itself; which child shows is left as it was.
        if ( null == m_sideBar2ndClose )
        {
            return;
        }

        if ( show )
        {
            m_sideBar2ndClose.gameObject.SetActive( true );
        }
        else
        {
            m_sideBar2ndClose.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Swaps the close icon for the OK icon; ShowSideBar2ndAnim restores the Image state on the
    /// next show. Hiding only deactivates the button.
    /// </summary>
    public void ShowSideBar2ndCloseOK( bool show = true )
    {
        if ( null == m_sideBar2ndClose )
        {
            return;
        }

        if ( show )
        {
            m_sideBar2ndClose.gameObject.SetActive( true );

            m_sideBar2ndCloseImage.gameObject.SetActive( false );
            m_sideBar2ndCloseOK.gameObject.SetActive( true );
        }
        else
        {
            m_sideBar2ndClose.gameObject.SetActive( false );
        }
    }

    // 顯示工具欄
    public void ShowToolBench( bool sound = true )
    {
        if ( null == m_toolBench )
        {
            return;
        }

        // Snaps the bench container to anchored Y 234.3777 at once, undoing HideToolBench's move
        // to -200.
        m_toolBench.GetComponent<RectTransform>().DOAnchorPosY( 234.3777f, 0 );

        for ( int i = 0; i < m_toolBench.GetChildCount(); i++ )
        {
            Transform trans = m_toolBench.GetChild( i );
            Vector3 targetPos = m_benchPositions[i];
            // Same stagger as the side bar: index times 0.1 s, with inactive children still
            // counted.
            float delay = i * 0.1f;
            if ( trans.gameObject.activeSelf )
            {
                Sequence s = DOTween.Sequence();
                s.AppendCallback( () => { if ( sound ) { GameAudio.Instance.PlaySlideIn( delay ); } } );
                s.AppendInterval( delay );
                s.Append( trans.DOLocalMove( targetPos, 0.25f ).SetEase( Ease.OutBack ) );
                s.Play();
            }
        }
    }

    // 隱藏工具欄
    public void HideToolBench()
    {
        if ( null == m_toolBench )
        {
            return;
        }

        GameAudio.Instance.PlaySidebar();
        m_toolBench.GetComponent<RectTransform>().DOAnchorPosY( -200, 0.25f );
    }

    // 初始化底部欄
    protected void InitToolBench()
    {
        if ( null == m_toolBench )
        {
            return;
        }

        m_benchPositions = new List<Vector3>();
        for ( int i = 0; i < m_toolBench.GetChildCount(); i++ )
        {
            Transform trans = m_toolBench.GetChild( i );
            m_benchPositions.Add( trans.localPosition );
            if ( trans.gameObject.activeSelf )
            {
                // Position is recorded first, then active children are pushed to local Y -280 so
                // the first ShowToolBench raises them.
                trans.SetLocalPosY( -280 );
            }
        }

        // Only reached when m_toolBench is set, so a second bench alone is never initialised.
        InitToolBench2nd();
    }

    // 顯示第二層工具欄
    public void ShowBench2nd( RectTransform bar )
    {
        // Unlike the side bar, there is no hook and the old bench is not slid out before the swap.
        if ( m_curBarShowing2 == bar )
        {
            return;
        }

        StartCoroutine( ShowBench2ndAnim( bar ) );
    }

    // 顯示第二層工具欄動畫
    private IEnumerator ShowBench2ndAnim( RectTransform bar )
    {
        GameAudio.Instance.PlaySidebar();

        m_curBarShowing2 = bar;

        // The bench moves to its recorded Y before the content is swapped, so a swap happens while
        // it is visible.
        yield return m_toolBench2nd.GetComponent<RectTransform>().DOAnchorPosY( m_bench2ndAnchorPosY, 0.25f ).WaitForCompletion();
        m_toolBench2nd.DOKill();
        m_toolBench2nd.gameObject.SetActive( true );

        ClearBench2ndContent();

        bar.gameObject.SetActive( true );
        bar.SetParent( m_toolBench2ndContent ); //加到次工具欄
        bar.localScale = Vector3.one;
        // The bar starts 30% of its width to the right (width 500 gives x 150) and slides to 0.
        bar.anchoredPosition = new Vector2( bar.sizeDelta.x * 0.3f, 0 );

        //初始設定
        m_toolBench2ndContent.sizeDelta = new Vector2( bar.sizeDelta.x, m_toolBench2ndContent.sizeDelta.y );
        // The holder has just taken the bar's width and is reset to its anchored origin.
        m_toolBench2ndContent.anchoredPosition = Vector2.zero;

        //開始動畫
        bar.DOKill();
        bar.DOAnchorPosX( 0, 1.0f ).SetDelay( 0.1f ).SetEase( Ease.OutBack );
    }

    // 清除第二層工具欄
    private void ClearBench2ndContent()
    {
        if ( m_toolBench2ndContent.childCount > 0 )
        {
            RectTransform oldBar = m_toolBench2ndContent.GetChild( 0 ) as RectTransform;
            oldBar.SetParent( transform );
            oldBar.anchoredPosition = new Vector2( 2000, 2000 );
            oldBar.gameObject.SetActive( false );
        }
    }

    // 關閉第二層工具欄
    public void HideBench2nd()
    {
        // Cleared at once so the same bar can be shown again right away.
        m_curBarShowing2 = null;

        StartCoroutine( HideBench2ndAnim() );
    }

    // 關閉第二層工具欄動畫
    private IEnumerator HideBench2ndAnim()
    {
        yield return new WaitForSeconds( 0.15f );

        m_toolBench2nd.DOKill();
        // Slides to -280, the offset used by InitToolBench2nd, then deactivates.
        yield return m_toolBench2nd.GetComponent<RectTransform>().DOAnchorPosY( -280, 0.4f ).WaitForCompletion();
        m_toolBench2nd.gameObject.SetActive( false );
    }

    // 初始化第二層工具欄
    protected void InitToolBench2nd()
    {
        if ( null == m_toolBench2nd )
        {
            return;
        }

        // Read before the move below, so it holds the layout's resting Y.
        m_bench2ndAnchorPosY = m_toolBench2nd.GetComponent<RectTransform>().anchoredPosition.y;

        m_toolBench2nd.GetComponent<RectTransform>().DOKill();
        // A duration of 0 snaps the bench off-screen immediately.
        m_toolBench2nd.GetComponent<RectTransform>().DOAnchorPosY( -280, 0 );
    }

    // 顯示進度條
    public void ShowProgressBar()
    {
        if ( null == m_progressBar )
        {
            return;
        }

        m_progressBar.gameObject.SetActive( true );
    }

    // 重設進度條
    public void ResetProgressBar()
    {
        if ( null == m_progressBar )
        {
            return;
        }

        m_progressBar.Reset();
    }

    // 更新進度條
    public void UpdateProgressBar( float progressVal )
    {
        if ( null == m_progressBar )
        {
            return;
        }

        m_progressBar.progress = progressVal;
    }

    // 隱藏進度條
    public void HideProgressBar( float delay = 0f )
    {
        if ( null == m_progressBar )
        {
            return;
        }

        // Unity cannot start a coroutine on an inactive GameObject, so when the view is inactive
        // the progress bar is left as it is.
        if ( this.gameObject.activeSelf )
        {
            StartCoroutine( HideProgressBarDelay( delay ) );
        }
    }

    // 延遲隱藏進度條
    private IEnumerator HideProgressBarDelay( float delay )
    {
        // A zero delay still defers the hide by at least one frame.
        yield return new WaitForSeconds( delay );
        m_progressBar.gameObject.SetActive( false );
    }

    // 自動播放進度條
    public void AutoProgressBar( float time )
    {
        m_progressBar.AutoRun( time );
    }

    // 啟動/不啟動工具
    public virtual void ActiveTools( bool active, int index = 0 )
    {
    }

    // 啟動/不啟動拖曳工具
    protected void ActiveDragTool( Transform tool, bool active = true )
    {
        // Active enables UGUIDrag and tints "Target", and "Bg" if present, full white; inactive
        // disables dragging and dims both to the same grey at about 47% per channel.
        if ( active )
        {
            // 啟動工具
            tool.GetComponent<UGUIDrag>().enabled = true;
            tool.Find( "Target" ).GetComponent<Image>().color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
            if ( tool.Find( "Bg" ) )
            {
                tool.Find( "Bg" ).GetComponent<Image>().color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
            }
        }
        else
        {
            // 不啟動工具
            tool.GetComponent<UGUIDrag>().enabled = false;
            tool.Find( "Target" ).GetComponent<Image>().color = new Color( 0.47058824f, 0.47058824f, 0.47058824f, 1.0f );
            if ( tool.Find( "Bg" ) )
            {
                tool.Find( "Bg" ).GetComponent<Image>().color = new Color( 0.47058824f, 0.47058824f, 0.47058824f, 1.0f );
            }
        }
    }

    // 啟動/不啟動觸控工具
    protected void ActiveTouchTool( Transform tool, bool active = true )
    {
        // Same tinting as ActiveDragTool, but it toggles UITouchScale instead of UGUIDrag.
        if ( active )
        {
            // 啟動工具
            tool.GetComponent<UITouchScale>().enabled = true;
            tool.Find( "Target" ).GetComponent<Image>().color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
            if ( tool.Find( "Bg" ) )
            {
                tool.Find( "Bg" ).GetComponent<Image>().color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
            }
        }
        else
        {
            // 不啟動工具
            tool.GetComponent<UITouchScale>().enabled = false;
            tool.Find( "Target" ).GetComponent<Image>().color = new Color( 0.47058824f, 0.47058824f, 0.47058824f, 1.0f );
            if ( tool.Find( "Bg" ) )
            {
                tool.Find( "Bg" ).GetComponent<Image>().color = new Color( 0.47058824f, 0.47058824f, 0.47058824f, 1.0f );
            }
        }
    }
}
