/*
 * Reacts to callbacks from the drag tools of a spa makeover scene and drives a shared progress bar
 * on m_spaUI, an eye-closing sprite swap and each tool's completion. Most tool groups follow one
 * path: Start shows the bar at the current progress, Progress or Hover updates it with the value
 * capped at 1, End hides it over 0.5 s, and Complete runs a hook. Complete also subscribes a
 * self-removing handler to the tool's drager.OnTweenOverAction, so a second hook runs once the
 * tool's return tween ends. Counters, cached transforms and done-once flags are kept in this
 * instance's fields, and the protected virtual methods are empty hooks for derived scene views to
 * fill in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;

/// <summary>
/// The public On... methods are the entry points the tool components call. Most of them return
/// early before touching the progress bar when m_spaUI is null, so the eye and completion logic
/// still runs in a view that has no spa UI.
/// </summary>
public class BaseSpaView : BaseSalonView {
    
    /// <summary>
    /// Shared by every tool group: the foam tools, cleaning tools, brow, Ance and mask tools all
    /// write to the same progress bar, and the eye mask steps also show and hide its plate.
    /// </summary>
    public BaseSpaUI m_spaUI;
    /// <summary>
    /// Destroyed when the foam clean tool completes; the Unity null test before Destroy makes a
    /// repeat completion do nothing.
    /// </summary>
    public Transform m_dirty;

    /// <summary>
    /// Hidden when the mask tool completes.
    /// </summary>
    public SpriteRenderer m_freckle;

    /// <summary>
    /// While closing, m_closeEye1 is shown only for the first 0.05 s frame. m_closeEye2 stays on
    /// while the eyes are closed, and again for 0.05 s while they open.
    /// </summary>
    public Transform m_closeEye1;
    public Transform m_closeEye2;

    /// <summary>
    /// 合上
    /// 闭眼效果
    /// </summary>
    public void CloseEye(bool close)
    {
        // Only m_closeEye1 is tested, but the animation also toggles m_closeEye2, so the two are
        // expected to be assigned together.
        if(null == m_closeEye1)
        {
            return;
        }

        CloseEyeAnim(close);
    }

    /// <summary>
    /// Keeps the running blink so that the next call can stop it first. Without this, a quick open
    /// right after a close could let the old sequence's delayed callback fire after the new one and
    /// leave the wrong sprite showing.
    /// </summary>
    private Sequence m_closeEyeSeq;
    private void CloseEyeAnim(bool close)
    {
        if(null != m_closeEyeSeq)
        {
            // Kill with complete set to false stops the sequence where it is, so its pending
            // callbacks never fire and do not override the new state.
            m_closeEyeSeq.Kill(false);
            m_closeEyeSeq = null;
        }

        if(close)
        {
            // Close trace: at 0 s eye1 is on and eye2 is off; at 0.05 s eye1 turns off and eye2
            // turns on, and it stays that way until the next call.
            m_closeEyeSeq = DOTween.Sequence();
            m_closeEyeSeq.AppendCallback(()=> {
                m_closeEye1.gameObject.SetActive(true);
                m_closeEye2.gameObject.SetActive(false);
            });
            m_closeEyeSeq.AppendInterval(0.05f);
            m_closeEyeSeq.AppendCallback(()=> {
                m_closeEye1.gameObject.SetActive(false);
                m_closeEye2.gameObject.SetActive(true);
            });

            m_closeEyeSeq.Play();
        }
        else
        {
            // Open trace: at 0 s eye1 is off and eye2 is on; at 0.05 s both are off, which shows
            // the open-eye face underneath.
            m_closeEyeSeq = DOTween.Sequence();
            m_closeEyeSeq.AppendCallback(()=> {
                m_closeEye1.gameObject.SetActive(false);
                m_closeEye2.gameObject.SetActive(true);
            });
            m_closeEyeSeq.AppendInterval(0.05f);
            m_closeEyeSeq.AppendCallback(()=> {
                m_closeEye1.gameObject.SetActive(false);
                m_closeEye2.gameObject.SetActive(false);
            });

            m_closeEyeSeq.Play();
        }
    }

    public void CloseEyeAuto()
    {
    }

    #region 粉底液工具
    /// <summary>
    /// This flag is set only after a start that gets past the m_spaUI check, so
    /// OnFoamToolStartDoOnce runs once per view and does not run at all while m_spaUI is null.
    /// </summary>
    private bool m_foamToolStartDoneOnce = false;
    public void OnFoamToolStart(FoamTool tool)
    {
        CloseEye(true);

        if(null == m_spaUI)
        {
            return;
        }

        // Bar value is toolProgress divided by addFoamCompleteRate, capped at 1: 0.3 / 0.6 gives
        // 0.5, and 0.9 / 0.6 gives 1.
        m_spaUI.UpdateProgressBar(Mathf.Min(tool.toolProgress / tool.addFoamCompleteRate, 1f));
        m_spaUI.ShowProgressBar();

        if(!m_foamToolStartDoneOnce)
        {
            OnFoamToolStartDoOnce(tool);
            m_foamToolStartDoneOnce = true;
        }
    }

    public void OnFoamToolEnd()
    {
        CloseEye(false);

        if(null == m_spaUI)
        {
            return;
        }

        m_spaUI.HideProgressBar(0.5f);
    }

    public void OnFoamToolProgress(FoamTool tool)
    {
        if(null == m_spaUI)
        {
            return;
        }

        // Same ratio as at start. For example, toolProgress 0.45 with a rate of 0.6 gives 0.75.
        float progress = tool.toolProgress;
        progress /= tool.addFoamCompleteRate;
        if(progress > 1f)
        {
            progress = 1f;
        }

        m_spaUI.UpdateProgressBar(progress);

        // The hook receives the capped ratio that the bar shows, not the raw toolProgress.
        OnFoamToolProgressCallBack(tool, progress);
    }

    public void OnFoamToolComplete(FoamTool tool)
    {
        // Removing before adding keeps at most one subscription even if Complete is raised again
        // before the return tween ends. OnFoamToolBack then removes itself, so OnFoamToolBackCall
        // fires once for that tween. The other tool groups below use the same pattern.
        tool.drager.OnTweenOverAction -= OnFoamToolBack;
        tool.drager.OnTweenOverAction += OnFoamToolBack;

        // The completion hook runs now, before the return tween; OnFoamToolBackCall runs later,
        // when the tween is over.
        OnFoamToolCompleteCall(tool);
    }

    private void OnFoamToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnFoamToolBack;
        OnFoamToolBackCall(drager);
    }

    protected virtual void OnFoamToolStartDoOnce(FoamTool tool)
    {
    }

    protected virtual void OnFoamToolProgressCallBack(FoamTool tool, float progress)
    {
    }

    protected virtual void OnFoamToolCompleteCall(FoamTool tool)
    {
    }

    protected virtual void OnFoamToolBackCall(UGUIDrag drager)
    {
    }
    #endregion

    #region 粉底刷工具
    /// <summary>
    /// Both are cached from the first tool passed to OnFoamCleanToolStart and are reused
    /// afterwards, even if a different tool is passed. End dereferences them, so Start must have
    /// run at least once before End.
    /// </summary>
    private Transform m_foamCleanToolNormal;
    private Transform m_foamCleanToolTarget;
    public void OnFoamCleanToolStart(FoamCleanTool tool)
    {
        CloseEye(true);

        if(null == m_foamCleanToolNormal)
        {
            m_foamCleanToolNormal = tool.transform.Find("Normal");
        }
        if(null == m_foamCleanToolTarget)
        {
            m_foamCleanToolTarget = tool.GetComponent<UGUIDrag>().dragTarget;
        }

        // While dragging, the tool's "Normal" child is hidden and its drag target is shown; End
        // swaps them back.
        m_foamCleanToolNormal.gameObject.SetActive(false);
        m_foamCleanToolTarget.gameObject.SetActive(true);

        if(null == m_spaUI)
        {
            return;
        }

        // FoamCleanTool progress is used directly as a 0..1 value, with no completion rate. It is
        // not capped here, unlike in OnFoamCleanToolProgress.
        m_spaUI.UpdateProgressBar(tool.toolProgress);
        m_spaUI.ShowProgressBar();
    }

    public void OnFoamCleanToolEnd(FoamCleanTool tool)
    {
        CloseEye(false);

        // The swap back waits 0.45 s. If Start is called again within that window, these
        // coroutines still fire and turn Normal back on and the target off.
        StartCoroutine(OnFoamCleanToolEndSetActiveDelay(m_foamCleanToolNormal.gameObject, true, 0.45f));
        StartCoroutine(OnFoamCleanToolEndSetActiveDelay(m_foamCleanToolTarget.gameObject, false, 0.45f));

        if(null == m_spaUI)
        {
            return;
        }

        m_spaUI.HideProgressBar(0.5f);
    }

    /// <summary>
    /// Runs as a coroutine on this view, so deactivating the view's GameObject cancels the pending
    /// SetActive.
    /// </summary>
    private IEnumerator OnFoamCleanToolEndSetActiveDelay(GameObject obj, bool active, float delay)
    {
        yield return new WaitForSeconds(delay);
        obj.SetActive(active);
    }

    public void OnFoamCleanToolProgress(FoamCleanTool tool)
    {
        if(null == m_spaUI)
        {
            return;
        }

        float progress = tool.toolProgress;
        if(progress > 1f)
        {
            progress = 1f;
        }

        m_spaUI.UpdateProgressBar(progress);
    }

    /// <summary>
    /// Here the hook runs before the return-tween handler is subscribed, and the m_dirty object is
    /// removed in the same call.
    /// </summary>
    public void OnFoamCleanToolComplete(FoamCleanTool tool)
    {
        OnFoamCleanToolCompleteCall(tool);

        tool.drager.OnTweenOverAction -= OnFoamCleanToolBack;
        tool.drager.OnTweenOverAction += OnFoamCleanToolBack;

        if(m_dirty)
        {
            Destroy(m_dirty.gameObject);
        }
    }

    private void OnFoamCleanToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnFoamCleanToolBack;
        OnFoamCleanToolCompleteBackCall(drager);
    }

    protected virtual void OnFoamCleanToolCompleteCall(FoamCleanTool tool)
    {
    }
    protected virtual void OnFoamCleanToolCompleteBackCall(UGUIDrag drager)
    {
    }
    #endregion

    #region 水工具
    /// <summary>
    /// The bar logic matches the foam clean tool's, but there is no eye closing and no
    /// Normal/target swap. The tool is also typed as FoamCleanTool.
    /// </summary>
    public void OnWaterCleanToolStart(FoamCleanTool tool)
    {
        if(null == m_spaUI)
        {
            return;
        }

        m_spaUI.UpdateProgressBar(tool.toolProgress);
        m_spaUI.ShowProgressBar();
    }

    public void OnWaterCleanToolEnd(FoamCleanTool tool)
    {
        if(null == m_spaUI)
        {
            return;
        }

        m_spaUI.HideProgressBar(0.5f);
    }

    public void OnWaterCleanToolProgress(FoamCleanTool tool)
    {
        if(null == m_spaUI)
        {
            return;
        }

        float progress = tool.toolProgress;
        if(progress > 1f)
        {
            progress = 1f;
        }

        m_spaUI.UpdateProgressBar(progress);
    }

    /// <summary>
    /// The hook runs immediately; OnWaterCleanToolCompleteBackCall runs once the return tween ends.
    /// </summary>
    public void OnWaterCleanToolComplete(FoamCleanTool tool)
    {
        OnWaterCleanToolCompleteCall(tool);

        tool.drager.OnTweenOverAction -= OnWaterCleanToolBack;
        tool.drager.OnTweenOverAction += OnWaterCleanToolBack;
    }

    private void OnWaterCleanToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnWaterCleanToolBack;
        OnWaterCleanToolCompleteBackCall(drager);
    }

    protected virtual void OnWaterCleanToolCompleteCall(FoamCleanTool tool)
    {
    }

    protected virtual void OnWaterCleanToolCompleteBackCall(UGUIDrag drager)
    {
    }
    #endregion

    #region 眉笔工具
    /// <summary>
    /// Minimum number of seconds between two OnMessyBrowDropToolFinishOneRandomCall hooks while
    /// brow sprites are being hovered.
    /// </summary>
    private float m_messyBrowDropToolInterval = 2f;
    /// <summary>
    /// Lazily fixes the total at the number of children under collidersContainer. The count is
    /// reset only while the total is still 0, so after the first successful init, later calls
    /// change nothing. With an empty container, the init repeats on every call.
    /// </summary>
    private void OnMessyBrowDropToolInit(CollisionTriggerTool tool)
    {
        if(m_messyBrowDropToolHoverAmout == 0)
        {
            m_messyBrowDropToolHoverAmout = tool.collidersContainer.childCount;
            m_messyBrowDropToolHoverCount = 0;
        }
    }

    private float OnMessyBrowDropToolCalculateProgress(CollisionTriggerTool tool)
    {
        OnMessyBrowDropToolInit(tool);

        float progress = 0;
        // For example, 3 dropped of 12 children gives 0.25. With an empty container the division
        // is 0f / 0f, which yields NaN.
        progress = ((float)m_messyBrowDropToolHoverCount) / ((float)m_messyBrowDropToolHoverAmout);

        return progress;
    }
    private int m_messyBrowDropToolHoverAmout = 0;
    private int m_messyBrowDropToolHoverCount = 0;
    private bool m_messyBrowDropToolStartDoneOnce = false;
    /// <summary>
    /// Unlike the foam tool, the done-once hook here runs before the m_spaUI check, so it fires
    /// even without a spa UI.
    /// </summary>
    public void OnMessyBrowDropToolStart(CollisionTriggerTool tool)
    {
        if(!m_messyBrowDropToolStartDoneOnce)
        {
            OnMessyBrowDropToolStartDoOnce(tool);
            m_messyBrowDropToolStartDoneOnce = true;
        }

        if(null == m_spaUI)
        {
            return;
        }

        m_spaUI.UpdateProgressBar(OnMessyBrowDropToolCalculateProgress(tool));
        m_spaUI.ShowProgressBar();
    }

    public void OnMessyBrowDropToolEnd()
    {
        if(null == m_spaUI)
        {
            return;
        }

        m_spaUI.HideProgressBar(0.5f);
    }

    private void OnMessyBrowDropToolUpdateProgress(CollisionTriggerTool tool)
    {
        if(null == m_spaUI)
        {
            return;
        }
        m_spaUI.UpdateProgressBar(OnMessyBrowDropToolCalculateProgress(tool));
        // Completion requires the count to equal a nonzero total. Because of the early return
        // above, this step is reached only when m_spaUI is set.
        if(m_messyBrowDropToolHoverCount == m_messyBrowDropToolHoverAmout
            && m_messyBrowDropToolHoverAmout != 0)
        {
            OnMessyBrowDropToolComplete(tool);
        }
    }

    private void OnMessyBrowDropToolComplete(CollisionTriggerTool tool)
    {
        OnMessyBrowDropToolCompleteCall(tool);
        tool.drager.OnTweenOverAction -= OnMessyBrowDropToolBack;
        tool.drager.OnTweenOverAction += OnMessyBrowDropToolBack;
    }

    private void OnMessyBrowDropToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnMessyBrowDropToolBack;
        OnMessyBrowDropToolBackCall(drager);
    }

    /// <summary>
    /// DateTime ticks of the last random hook. A value of 0 means no hover has happened yet.
    /// </summary>
    private long m_messyBrowDropToolIntervalTime = 0;
    public void OnMessyBrowDropToolHover(CollisionTriggerTool tool)
    {
        if(m_messyBrowDropToolIntervalTime != 0)
        {
            DateTime curTime = System.DateTime.Now;
            // Ticks are 100 ns each, so 10,000,000 ticks make one second. For example, 25,000,000
            // ticks is 2.5 s, which is more than 2, so the hook runs and the timer restarts.
            float time = (curTime.Ticks - m_messyBrowDropToolIntervalTime) / 10000000.0f / 1.0f;
            if(time > m_messyBrowDropToolInterval)
            {
                OnMessyBrowDropToolFinishOneRandomCall(tool);
                m_messyBrowDropToolIntervalTime = System.DateTime.Now.Ticks;
            }
        }
        // The first hover only records the time. The first random hook therefore comes on a later
        // hover, more than 2 s afterwards.
        if(m_messyBrowDropToolIntervalTime == 0)
        {
            m_messyBrowDropToolIntervalTime = System.DateTime.Now.Ticks;
        }

        // The collider is disabled at once so the physics trigger cannot report this sprite again
        // during the 0.2 s before it is counted.
        SpriteRenderer sr = tool.currentCollider.GetComponent<SpriteRenderer>();
        sr.GetComponent<BoxCollider2D>().enabled = false;

        StartCoroutine(OnMesssBrowDropAnim(tool, sr));
    }

    /// <summary>
    /// Waits 0.2 s, then over 2 s moves the sprite down 1 unit, turns it 90 degrees more around z,
    /// and fades it out. The count and progress update right after the tweens start, not when the
    /// fade ends.
    /// </summary>
    private IEnumerator OnMesssBrowDropAnim(CollisionTriggerTool tool, SpriteRenderer sr)
    {
        float curY = sr.transform.localPosition.y;
        float curZ = sr.transform.localEulerAngles.z;
        yield return new WaitForSeconds(0.2f);
        sr.transform.DOLocalMoveY(curY - 1.0f, 2.0f);
        sr.transform.DOLocalRotate(new Vector3(0, 0, curZ + 90), 2.0f);
        OnMessyBrowDropToolInit(tool);
        m_messyBrowDropToolHoverCount ++;
        OnMessyBrowDropToolUpdateProgress(tool);
        yield return sr.DOFade(0, 2.0f).WaitForCompletion();
    }

    protected virtual void OnMessyBrowDropToolStartDoOnce(CollisionTriggerTool tool)
    {
    }

    protected virtual void OnMessyBrowDropToolFinishOneRandomCall(CollisionTriggerTool tool)
    {
    }

    protected virtual void OnMessyBrowDropToolCompleteCall(CollisionTriggerTool tool)
    {
    }

    protected virtual void OnMessyBrowDropToolBackCall(UGUIDrag drager)
    {
    }
    #endregion

    #region 眼影笔工具
    /// <summary>
    /// Per-view total and count for the Ance tool; they are filled and reset the same way as the
    /// brow counters.
    /// </summary>
    private int m_anceToolHoverAmout = 0;
    private int m_anceToolHoverCount = 0;
    private bool m_anceToolStartDoneOnce = false;
    public void OnAnceToolStart(CollisionTriggerTool tool)
    {
        if(!m_anceToolStartDoneOnce)
        {
            OnAnceToolStartDoOnce(tool);
            m_anceToolStartDoneOnce = true;
        }

        if(null == m_spaUI)
        {
            return;
        }

        m_spaUI.UpdateProgressBar(OnAnceToolCalculateProgress(tool));
        m_spaUI.ShowProgressBar();
    }

    public void OnAnceToolEnd()
    {
        if(null == m_spaUI)
        {
            return;
        }

        m_spaUI.HideProgressBar(0.5f);
    }

    private void OnAnceToolInit(CollisionTriggerTool tool)
    {
        if(m_anceToolHoverAmout == 0)
        {
            m_anceToolHoverAmout = tool.collidersContainer.childCount;
            m_anceToolHoverCount = 0;
        }
    }

    private float OnAnceToolCalculateProgress(CollisionTriggerTool tool)
    {
        OnAnceToolInit(tool);

        float progress = 0;
        progress = ((float)m_anceToolHoverCount) / ((float)m_anceToolHoverAmout);

        return progress;
    }

    /// <summary>
    /// The tool is frozen and its drag target hidden while the popup opens over the hovered sprite.
    /// Then the tool is sent back to its start position and re-enabled straight away, so the popup
    /// is still open when dragging becomes possible again.
    /// </summary>
    public void OnAnceToolHover(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);
        tool.enabled = false;
        tool.GetComponent<UGUIDrag>().dragTarget.gameObject.SetActive(false);

        SpriteRenderer sr = tool.currentCollider.GetComponent<SpriteRenderer>();
        AncePopupController popup = BasePopUp.Show<AncePopupController>("AncePopup", sr.transform);
        // The popup reports whether the step was finished; handling is deferred to a coroutine on
        // this view.
        popup.SetCloseDelegate((finish)=> {
            StartCoroutine(OnAnceToolPopupClose(finish, tool));
        });
        tool.drager.BackPosition();
        tool.SetDragEnable(true);
        tool.enabled = true;

        GameObjectBindingTip gbTip = tool.currentCollider.GetComponent<GameObjectBindingTip>();
        // Marks the hovered sprite's arrow tip as finished, if it has one.
        if(gbTip && gbTip.m_tip)
        {
            gbTip.m_tip.GetComponent<ArrowController>().finish = true;
        }
    }

    public IEnumerator OnAnceToolPopupClose(bool finish, CollisionTriggerTool tool)
    {
        // After 0.15 s the drag target is shown again, whether or not the step was finished.
        yield return new WaitForSeconds(0.15f);
        tool.GetComponent<UGUIDrag>().dragTarget.gameObject.SetActive(true);
        if(finish)
        {
            // The sprite is read from tool.currentCollider at close time. It is then disabled and
            // hidden, counted once, and reported to the hook before the bar updates.
            SpriteRenderer sr = tool.currentCollider.GetComponent<SpriteRenderer>();
            sr.GetComponent<BoxCollider2D>().enabled = false;
            sr.gameObject.SetActive(false);
            OnAnceToolInit(tool);
            m_anceToolHoverCount ++;
            OnAnceToolFinishOnce(sr);
            OnAnceToolUpdateProgress(tool);

            tool.ShowUnFinishTip(1);
        }

        tool.drager.OnTweenOverAction -= OnAnceToolTweenBack;
        tool.drager.OnTweenOverAction += OnAnceToolTweenBack;
    }

    private void OnAnceToolTweenBack(UGUIDrag drager)
    {

    }

    private void OnAnceToolUpdateProgress(CollisionTriggerTool tool)
    {
        if(null == m_spaUI)
        {
            return;
        }
        m_spaUI.UpdateProgressBar(OnAnceToolCalculateProgress(tool));
        // Completion requires the count to reach a nonzero total, and it is checked only when
        // m_spaUI is set.
        if(m_anceToolHoverCount == m_anceToolHoverAmout
            && m_anceToolHoverAmout != 0)
        {
            OnAnceToolComplete(tool);
        }
    }

    protected virtual void OnAnceToolFinishOnce(SpriteRenderer sr)
    {
    }

    protected virtual void OnAnceToolStartDoOnce(CollisionTriggerTool tool)
    {
    }

    /// <summary>
    /// Called once every Ance sprite is done; unlike the other tools, no return-tween handler is
    /// subscribed for this one.
    /// </summary>
    protected virtual void OnAnceToolComplete(CollisionTriggerTool tool)
    {
    }
    #endregion

    #region 眼影膏工具
    /// <summary>
    /// The Ance cream tool has no done-once start hook; its total and count follow the same lazy
    /// init as the Ance tool.
    /// </summary>
    private int m_anceCreamToolHoverAmout = 0;
    private int m_anceCreamToolHoverCount = 0;
    public void OnAnceCreamToolStart(CollisionTriggerTool tool)
    {
        if(null == m_spaUI)
        {
            return;
        }

        m_spaUI.UpdateProgressBar(OnAnceCreamToolCalculateProgress(tool));
        m_spaUI.ShowProgressBar();
    }

    public void OnAnceCreamToolEnd()
    {
        if(null == m_spaUI)
        {
            return;
        }

        m_spaUI.HideProgressBar(0.5f);
    }

    private void OnAnceCreamToolInit(CollisionTriggerTool tool)
    {
        if(m_anceCreamToolHoverAmout == 0)
        {
            m_anceCreamToolHoverAmout = tool.collidersContainer.childCount;
            m_anceCreamToolHoverCount = 0;
        }
    }

    private float OnAnceCreamToolCalculateProgress(CollisionTriggerTool tool)
    {
        OnAnceCreamToolInit(tool);

        float progress = 0;
        progress = ((float)m_anceCreamToolHoverCount) / ((float)m_anceCreamToolHoverAmout);

        return progress;
    }

    /// <summary>
    /// Colliders that have already been handled. The linear search below makes each GameObject
    /// count once, however many hover events it raises.
    /// </summary>
    private List<GameObject> m_AnceCreamToolHoverGameObjects = new List<GameObject>();
    public void OnAnceCreamToolHover(CollisionTriggerTool tool)
    {
        GameObject curObj = tool.currentCollider.gameObject;
        bool isFind = false;
        for(int i = 0; i < m_AnceCreamToolHoverGameObjects.Count; i ++)
        {
            GameObject obj = m_AnceCreamToolHoverGameObjects[i];
            if(obj == curObj)
            {
                isFind = true;
                break;
            }
        }
        if(isFind)
        {
            return;
        }
        else
        {
            m_AnceCreamToolHoverGameObjects.Add(curObj);
        }

        GameObjectBindingTip gbTip = tool.currentCollider.GetComponent<GameObjectBindingTip>();
        if(gbTip && gbTip.m_tip)
        {
            gbTip.m_tip.GetComponent<ArrowController>().finish = true;
        }

        OnAnceCreamToolHoverOnce(tool.transform);
        StartCoroutine(OnAnceCreamToolHoverAnim(tool));
    }

    /// <summary>
    /// The sprite is made visible and its collider disabled. After 1 s its "finish" child fades out
    /// over 1 s, and then the object is counted.
    /// </summary>
    private IEnumerator OnAnceCreamToolHoverAnim(CollisionTriggerTool tool)
    {
        Transform tf = tool.currentCollider.transform;
        tf.gameObject.GetComponent<SpriteRenderer>().enabled = true;
        tf.gameObject.GetComponent<BoxCollider2D>().enabled = false;

        yield return new WaitForSeconds(1f);

        Transform finishTF = tf.Find("finish");
        TransformKit.SpriteFadeOut(finishTF, 1f);

        OnAnceCreamToolInit(tool);
        m_anceCreamToolHoverCount ++;
        OnAnceCreamToolFinishOnce(tf);
        OnAnceCreamToolUpdateProgress(tool);
    }

    private void OnAnceCreamToolUpdateProgress(CollisionTriggerTool tool)
    {
        if(null == m_spaUI)
        {
            return;
        }
        m_spaUI.UpdateProgressBar(OnAnceCreamToolCalculateProgress(tool));
        if(m_anceCreamToolHoverCount == m_anceCreamToolHoverAmout
            && m_anceCreamToolHoverAmout != 0)
        {
            OnAnceCreamToolComplete(tool);

            // If the drag has already been released when the last sprite finishes, which the 1 s
            // delay allows, the back handler is called directly instead of waiting for a tween
            // event. It removes itself, so the hook still runs once.
            tool.drager.OnTweenOverAction -= OnAnceCreamToolBack;
            tool.drager.OnTweenOverAction += OnAnceCreamToolBack;
            if(! tool.drager.isDragging)
            {
                OnAnceCreamToolBack(tool.drager);
            }
        }
    }

    void OnAnceCreamToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnAnceCreamToolBack;
        OnAnceCreamToolBackCall(drager);
    }

    protected virtual void OnAnceCreamToolHoverOnce(Transform tf)
    {
    }

    protected virtual void OnAnceCreamToolFinishOnce(Transform tf)
    {
    }

    protected virtual void OnAnceCreamToolComplete(CollisionTriggerTool tool)
    {
    }

    protected virtual void OnAnceCreamToolBackCall(UGUIDrag drager)
    {
    }
    #endregion

    #region 口罩工具
    /// <summary>
    /// Whichever result the popup closes with, the touch component is disabled so it cannot open
    /// the popup again, and the hook is called.
    /// </summary>
    public void OnMaskToolTouchDown(UITouchScale touch)
    {
        MakeMaskPopupController popup =  BasePopUp.Show<MakeMaskPopupController>("MaskSpaPopup", touch.transform);
        popup.SetCloseDelegate((finish)=> {
            touch.enabled = false;
            OnMaskToolPopupFinishCloseCall(touch.transform);
        });
    }

    public void OnMaskToolStart(ScribbleTool tool)
    {
        CloseEye(true);

        if(null == m_spaUI)
        {
            return;
        }

        // The mask fills the first half of the bar: check.Progress / completeRate, capped at 1,
        // then halved. For example, 0.4 / 0.8 gives 0.5, which shows as 0.25.
        float progress = tool.check.Progress;
        progress /= tool.completeRate;
        if(progress > 1f)
        {
            progress = 1f;
        }
        progress *= 0.5f;
        m_spaUI.UpdateProgressBar(progress);
        m_spaUI.ShowProgressBar();
    }

    public void OnMaskToolEnd()
    {
        CloseEye(false);

        if(null == m_spaUI)
        {
            return;
        }

        m_spaUI.HideProgressBar(0.5f);
    }

    public void OnMaskToolProgress(ScribbleTool tool)
    {
        if(null == m_spaUI)
        {
            return;
        }

        // Same mapping as at start; at full coverage the bar stops at 0.5.
        float progress = tool.check.Progress;
        progress /= tool.completeRate;
        if(progress > 1f)
        {
            progress = 1f;
        }
        progress *= 0.5f;
        m_spaUI.UpdateProgressBar(progress);
    }

    public void OnMaskToolComplete(ScribbleTool tool)
    {
        tool.drager.OnTweenOverAction -= OnMaskToolBack;
        tool.drager.OnTweenOverAction += OnMaskToolBack;

        OnMaskToolCompleteCall(tool);
        // The mask completion also hides the m_freckle sprite.
        m_freckle.gameObject.SetActive(false);
    }

    void OnMaskToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnMaskToolBack;
        OnMaskToolBackCall(drager);
        // After the hook, the ScribbleTool on the drager's object has its coverage check reset.
        // This requires such a component on that object.
        drager.GetComponent<ScribbleTool>().check.Reset();
    }

    protected virtual void OnMaskToolPopupFinishCloseCall(Transform tool)
    {
    }

    protected virtual void OnMaskToolCompleteCall(ScribbleTool tool)
    {
    }

    protected virtual void OnMaskToolBackCall(UGUIDrag drager)
    {
    }
    #endregion

    #region 卸妆擦
    /// <summary>
    /// These are cached and swapped the same way as for the foam clean tool, and End needs Start to
    /// have run first.
    /// </summary>
    private Transform m_maskCleanToolNormal;
    private Transform m_maskCleanToolTarget;
    public void OnMaskCleanToolStart(ScribbleCleanTool tool)
    {
        CloseEye(true);

        if(null == m_maskCleanToolNormal)
        {
            m_maskCleanToolNormal = tool.transform.Find("Normal");
        }
        if(null == m_maskCleanToolTarget)
        {
            m_maskCleanToolTarget = tool.GetComponent<UGUIDrag>().dragTarget;
        }

        m_maskCleanToolNormal.gameObject.SetActive(false);
        m_maskCleanToolTarget.gameObject.SetActive(true);

        if(null == m_spaUI)
        {
            return;
        }

        float progress = tool.check.Progress;
        if(progress > 1f)
        {
            progress = 1f;
        }
        // The cleaning tool fills the second half of the bar: 0.5 + p * 0.5. For example, p = 0.4
        // gives 0.7 and p = 1 gives 1, continuing from where the mask tool stopped.
        progress = 0.5f + progress * 0.5f;

        m_spaUI.UpdateProgressBar(progress);
        m_spaUI.ShowProgressBar();
    }

    public void OnMaskCleanToolEnd(ScribbleCleanTool tool)
    {
        CloseEye(false);

        StartCoroutine(OnMaskCleanToolEndSetActiveDelay(m_maskCleanToolNormal.gameObject, true, 0.45f));
        StartCoroutine(OnMaskCleanToolEndSetActiveDelay(m_maskCleanToolTarget.gameObject, false, 0.45f));

        if(null == m_spaUI)
        {
            return;
        }

        m_spaUI.HideProgressBar(0.5f);
    }

    private IEnumerator OnMaskCleanToolEndSetActiveDelay(GameObject obj, bool active, float delay)
    {
        yield return new WaitForSeconds(delay);
        obj.SetActive(active);
    }

    public void OnMaskCleanToolProgress(ScribbleCleanTool tool)
    {
        if(null == m_spaUI)
        {
            return;
        }

        float progress = tool.check.Progress;
        if(progress > 1f)
        {
            progress = 1f;
        }
        progress = 0.5f + progress * 0.5f;

        m_spaUI.UpdateProgressBar(progress);
    }

    public void OnMaskCleanToolComplete(ScribbleCleanTool tool)
    {
        tool.drager.OnTweenOverAction -= OnMaskCleanToolBack;
        tool.drager.OnTweenOverAction += OnMaskCleanToolBack;

        OnMaskCleanToolCompleteCall(tool);
    }

    private void OnMaskCleanToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnMaskCleanToolBack;
        OnMaskCleanToolCompleteBackCall(drager);
    }

    protected virtual void OnMaskCleanToolCompleteCall(ScribbleCleanTool tool)
    {
    }

    protected virtual void OnMaskCleanToolCompleteBackCall(UGUIDrag drager)
    {
    }
    #endregion

    #region 眼膜工具
    /// <summary>
    /// Only the first clicked transform is kept; later clicks still call the hook but do not
    /// replace it.
    /// </summary>
    private Transform m_eyeMaskTouch;
    public void OnEyeMaskToolClick(Transform tool)
    {
        if(null == m_eyeMaskTouch)
        {
            m_eyeMaskTouch = tool;
        }

        OnEyeMaskToolClickCallBack(tool);
    }

    public void OnEyeMaskToolStart(CollisionTriggerTool tool)
    {
    }

    public void OnEyeMaskToolEnd(CollisionTriggerTool tool)
    {
    }

    /// <summary>
    /// Counts distinct eye-mask hovers; the completion step runs when it reaches exactly 2.
    /// </summary>
    private int m_eyeMaskToolComplete = 0;
    /// <summary>
    /// Created on the first hover; it holds the collider transforms already handled, so a repeat
    /// hover returns early.
    /// </summary>
    List<Transform> m_hadHoverEyeMaskTFs;
    public void OnEyeMaskToolHover(CollisionTriggerTool tool)
    {
        if(null == m_hadHoverEyeMaskTFs)
        {
            m_hadHoverEyeMaskTFs = new List<Transform>();
        }
        for(int i = 0; i < m_hadHoverEyeMaskTFs.Count; i ++)
        {
            if(m_hadHoverEyeMaskTFs[i] == tool.currentCollider.transform)
            {
                return;
            }
        }

        if(null != tool.currentTip)
        {
            Transform gbTip = tool.currentTip;
            if(gbTip)
            {
                gbTip.GetComponent<ArrowController>().finish = true;
            }
        }

        m_hadHoverEyeMaskTFs.Add(tool.currentCollider.transform);
        // The hovered collider object is hidden and recorded before the attach helper runs.
        tool.currentCollider.transform.gameObject.SetActive(false);

        ToolHoverAttachHelper helper = new ToolHoverAttachHelper();
        // The tool's GameObject name must parse as an integer, or int.Parse throws. For example, a
        // tool named "0" builds the path "Lv1/eyemask/1.png".
        int id = int.Parse(tool.transform.name) + 1;
        string soureName = StringKit.CombineString("Lv1/eyemask/", id.ToString(), ".png");
        helper.AttachGameObject(tool, tool.currentCollider.transform.parent.gameObject, true, soureName, this);

        helper.SetFinishCallBack(()=> {
            
        });

        // When the helper replaces the sprite, the parent's current sprite becomes the default of
        // its SpriteCollisionTriggerTool. Its Collider2D stays off until the completion animation
        // re-enables it.
        helper.SetReplaceCallBack(()=> {
            var posGo = tool.currentCollider.transform.parent.gameObject;
            posGo.GetComponent<SpriteCollisionTriggerTool>().SetDefaultSprite(posGo.GetComponent<SpriteRenderer>().sprite);
            posGo.GetComponent<Collider2D>().enabled = false;
        });

        m_eyeMaskToolComplete ++;

        // Only the second distinct hover triggers completion; a third distinct hover would make
        // the count 3 and not trigger it again.
        if(m_eyeMaskToolComplete == 2)
        {
            OnEyeMaskToolCompleteCall(tool);
        }
    }

    /// <summary>
    /// The return-tween handler is subscribed and the hook runs first. Then, if a spa UI exists,
    /// input is blocked, the bar restarts at 0 and AutoProgressBar is given 5 s, matching the 5 s
    /// wait in the animation below.
    /// </summary>
    private void OnEyeMaskToolCompleteCall(CollisionTriggerTool tool)
    {
        tool.drager.OnTweenOverAction -= OnEyeMaskToolBack;
        tool.drager.OnTweenOverAction += OnEyeMaskToolBack;
        OnEyeMaskToolAllCompleteCallBack(tool.drager);

        if(null != m_spaUI)
        {
            BlockLayer.Show("BlockLayer2");
            m_spaUI.UpdateProgressBar(0);
            m_spaUI.ShowProgressBar();
            m_spaUI.AutoProgressBar(5f);
        }
        StartCoroutine(OnEyeMaskToolCompleteAnim(tool));
    }

    private void OnEyeMaskToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnEyeMaskToolBack;
        OnEyeMaskToolBackCall(drager);
    }

    protected virtual void OnEyeMaskToolBackCall(UGUIDrag drager)
    {
    }

    /// <summary>
    /// After 5 s the plate is shown, the block layer is removed and the bar is hidden. The
    /// colliders disabled by the replace callback are turned back on, and 0.5 s later the
    /// after-bowl hook runs.
    /// </summary>
    private IEnumerator OnEyeMaskToolCompleteAnim(CollisionTriggerTool tool)
    {
        yield return new WaitForSeconds(5f);

        m_spaUI.ShowPlate();
        BlockLayer.Remove(0f);

        if(null != m_spaUI)
        {
            m_spaUI.HideProgressBar(0.25f);
        }

        for(int i = 0; i < m_hadHoverEyeMaskTFs.Count; i ++)
        {
            m_hadHoverEyeMaskTFs[i].transform.parent.GetComponent<Collider2D>().enabled = true;
        }

        PerformKit.performWithDelay(()=> {
            OnEyeMaskToolAllCompleteAfterBowlShowCallBack(tool.drager);
        }, 0.5f);
    }

    /// <summary>
    /// Each mask dropped on the plate stops colliding and dragging, is reparented under
    /// m_spaUI.m_plate, and fades out over 0.5 s. The second one triggers completion.
    /// </summary>
    public void OnEyeMaskDragToolHoverPlate(SpriteCollisionTriggerTool tool)
    {
        tool.GetComponent<Collider2D>().enabled = false;
        tool.GetComponent<SpriteDrag>().canDrag = false;
        tool.transform.SetParent(m_spaUI.m_plate);
        m_eyeMaskDragToolComplete ++;
        TransformKit.SpriteFadeOut(tool.transform, 0.5f);
        if(m_eyeMaskDragToolComplete == 2)
        {
            OnEyeMaskDragToolCompleteCall(tool);
        }
    }
    /// <summary>
    /// Counts masks placed on the plate; completion runs at exactly 2.
    /// </summary>
    private int m_eyeMaskDragToolComplete = 0;
    void OnEyeMaskDragToolCompleteCall(SpriteCollisionTriggerTool tool)
    {
        // The hook receives the transform kept by the first OnEyeMaskToolClick, which is null if
        // no click has happened.
        OnEyeMaskToolHoverPlateAllCompleteCallBack(m_eyeMaskTouch);

        StartCoroutine(OnEyeMaskDragToolCompleteAnim(tool));
    }

    /// <summary>
    /// The plate is hidden 1 s after the second mask is placed.
    /// </summary>
    IEnumerator OnEyeMaskDragToolCompleteAnim(SpriteCollisionTriggerTool tool)
    {
        yield return new WaitForSeconds(1f);
        m_spaUI.HidePlate();
    }

    protected virtual void OnEyeMaskToolClickCallBack(Transform tool)
    {
    }

    protected virtual void OnEyeMaskToolAllCompleteCallBack(UGUIDrag drager)
    {
    }

    protected virtual void OnEyeMaskToolAllCompleteAfterBowlShowCallBack(UGUIDrag drager)
    {
    }

    protected virtual void OnEyeMaskToolHoverPlateAllCompleteCallBack(Transform tool)
    {
    }
    #endregion

    #region 护肤水工具
    /// <summary>
    /// The fade helper and its sprite are created on the first hover and reused afterwards.
    /// </summary>
    private ToolHoverFade m_hufasuToolHoverFade ;
    private SpriteRenderer m_hufasuToolHoverShuang;

    /// <summary>
    /// The last progress the fade helper reported. Start uses it to redisplay the bar at that value
    /// when the tool is picked up again.
    /// </summary>
    private float m_hufasuToolProgress = 0f;

    private bool m_hufasuToolStartDoneOnce = false;

    /// <summary>
    /// As with the brow tool, the done-once hook runs before the m_spaUI check.
    /// </summary>
    public void OnHufasuToolStart()
    {
        if(!m_hufasuToolStartDoneOnce)
        {
            OnHufasuToolStartDoOnce();
            m_hufasuToolStartDoneOnce = true;
        }

        if(null == m_spaUI)
        {
            return;
        }

        m_spaUI.UpdateProgressBar(m_hufasuToolProgress);
        m_spaUI.ShowProgressBar();
    }

    public void OnHufasuToolEnd()
    {
        if(null == m_spaUI)
        {
            return;
        }

        m_spaUI.HideProgressBar(0.5f);
    }

    public void OnHufasuToolHover(CollisionTriggerTool tool)
    {
        // The closures below capture the tool from this first hover, so a later completion reports
        // that tool's transform and drager even if another tool is hovering.
        if(null == m_hufasuToolHoverFade)
        {
            m_hufasuToolHoverFade = new ToolHoverFade();

            Transform changeTarget = tool.currentCollider.transform;
            if(null == m_hufasuToolHoverShuang)
            {
                m_hufasuToolHoverShuang = changeTarget.GetComponent<SpriteRenderer>();
            }

            m_hufasuToolHoverFade.m_target = m_hufasuToolHoverShuang;
            m_hufasuToolHoverFade.m_isFade = false;
            m_hufasuToolHoverFade.m_finishProgress = 1f;

            // Every progress report from the fade helper is stored and also shown on the bar.
            m_hufasuToolHoverFade.m_progressUpdateAction = (progress)=> {
                m_hufasuToolProgress = progress;
                m_spaUI.UpdateProgressBar(progress);
            };
            // The completion hook runs first; OnHufasuToolBackCall follows once the return tween
            // ends.
            m_hufasuToolHoverFade.m_progressFinishAction = ()=> {
                OnHufasuToolComplete(tool.transform);

                tool.drager.OnTweenOverAction -= OnHufasuToolFinish;
                tool.drager.OnTweenOverAction += OnHufasuToolFinish;
            };
        }

        // Each hover is forwarded to the shared fade helper, which reports through the two actions
        // set above.
        m_hufasuToolHoverFade.OnHover();
    }

    void OnHufasuToolFinish(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnHufasuToolFinish;
        OnHufasuToolBackCall(drager);
    }

    protected virtual void OnHufasuToolStartDoOnce()
    {
    }

    protected virtual void OnHufasuToolComplete(Transform tool)
    {
    }

    protected virtual void OnHufasuToolBackCall(UGUIDrag drager)
    {
    }
    #endregion

    #region 护肤水 滴落 工具
    /// <summary>
    /// Same lazy fade setup as the previous tool, but it targets the water sprite under the first
    /// hovered collider.
    /// </summary>
    private ToolHoverFade m_hufasuCleanToolHoverFade;

    private Transform m_hufasuCleanToolNormal;
    private Transform m_hufasuCleanToolTarget;
    /// <summary>
    /// Caches the "Normal" child and the drag target of the first transform passed in, and swaps
    /// them the same way as the foam clean tool. This tool does not close the eyes.
    /// </summary>
    public void OnHufasuCleanToolStart(Transform tool)
    {
        if(null == m_hufasuCleanToolNormal)
        {
            m_hufasuCleanToolNormal = tool.transform.Find("Normal");
        }
        if(null == m_hufasuCleanToolTarget)
        {
            m_hufasuCleanToolTarget = tool.GetComponent<UGUIDrag>().dragTarget;
        }

        m_hufasuCleanToolNormal.gameObject.SetActive(false);
        m_hufasuCleanToolTarget.gameObject.SetActive(true);

        if(null == m_spaUI)
        {
            return;
        }

        // Redisplays the last reported progress, which is 0 before any hover.
        m_spaUI.UpdateProgressBar(m_hufasuCleanToolProgress);
        m_spaUI.ShowProgressBar();
    }

    public void OnHufasuCleanToolEnd(Transform tool)
    {
        StartCoroutine(OnHufasuCleanToolEndSetActiveDelay(m_hufasuCleanToolNormal.gameObject, true, 0.45f));
        StartCoroutine(OnHufasuCleanToolEndSetActiveDelay(m_hufasuCleanToolTarget.gameObject, false, 0.45f));

        if(null == m_spaUI)
        {
            return;
        }

        m_spaUI.HideProgressBar(0.5f);
    }

    private IEnumerator OnHufasuCleanToolEndSetActiveDelay(GameObject obj, bool active, float delay)
    {
        yield return new WaitForSeconds(delay);
        obj.SetActive(active);
    }

    private SpriteRenderer m_hufasuWater;
    private float m_hufasuCleanToolProgress;
    public void OnHufasuCleanToolHover(CollisionTriggerTool tool)
    {
        if(null == m_hufasuCleanToolHoverFade)
        {
            m_hufasuCleanToolHoverFade = new ToolHoverFade();

            Transform changeTarget = tool.currentCollider.transform;
            if(null == m_hufasuWater)
            {
                m_hufasuWater = changeTarget.GetComponent<SpriteRenderer>();
            }

            m_hufasuCleanToolHoverFade.m_target = m_hufasuWater;
            m_hufasuCleanToolHoverFade.m_isFade = false;
            m_hufasuCleanToolHoverFade.m_finishProgress = 1f;

            m_hufasuCleanToolHoverFade.m_progressUpdateAction = (progress)=> {
                m_hufasuCleanToolProgress = progress;
                m_spaUI.UpdateProgressBar(progress);
            };
            // The completion path goes through the public method below, which subscribes
            // OnHufasuCleanToolBack. OnHufasuCleanToolFinish is subscribed alongside it.
            m_hufasuCleanToolHoverFade.m_progressFinishAction = ()=> {
                OnHufasuCleanToolComplete(tool);

                tool.drager.OnTweenOverAction -= OnHufasuCleanToolFinish;
                tool.drager.OnTweenOverAction += OnHufasuCleanToolFinish;
            };
        }

        m_hufasuCleanToolHoverFade.OnHover();
    }

    void OnHufasuCleanToolFinish(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnHufasuCleanToolFinish;
    }

    /// <summary>
    /// Public, so a caller can also trigger completion directly: the hook runs now and
    /// OnHufasuCleanToolCompleteBackCall runs once the return tween ends.
    /// </summary>
    public void OnHufasuCleanToolComplete(CollisionTriggerTool tool)
    {
        OnHufasuCleanToolCompleteCall(tool.transform);

        tool.drager.OnTweenOverAction -= OnHufasuCleanToolBack;
        tool.drager.OnTweenOverAction += OnHufasuCleanToolBack;
    }

    void OnHufasuCleanToolBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnHufasuCleanToolBack;
        OnHufasuCleanToolCompleteBackCall(drager);
    }

    protected virtual void OnHufasuCleanToolCompleteCall(Transform tool)
    {
    }

    protected virtual void OnHufasuCleanToolCompleteBackCall(UGUIDrag drager)
    {
    }
    #endregion
}
