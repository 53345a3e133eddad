/*
 * Runs three tool stages on a nail from the collision tool's start, hover and end callbacks,
 * turning hover time into progress shown on the linked panel's progress bar. Two stages keep one
 * ToolHoverFade per touched sprite and count finished sprites. At five finished sprites they fire
 * a completion hook, and when the dragged tool's return tween ends they fire a back-call hook. The
 * third stage uses one shared fade that, once full, sends the tool back, fades out two sprites
 * over a timed sequence and then calls its back-call hook. Subclasses give each stage its behavior
 * by overriding the empty virtual hooks.
 */
using UnityEngine;
using System.Collections;

/**
*  美甲表现、逻辑
*/
public class BaseNailView : BaseSalonView
{
    /// <summary>
    /// 美甲自身的表现
    /// </summary>
    public BaseNailUI m_nailUI;

    //dirtyZhijiaTool
    private int dirtyZhijiaCount = 0;
    /// <summary>
    /// Guards OnDirtyZhijiaToolStartDoOnce so that it runs on the first start only.
    /// </summary>
    private bool m_dirtyZhijiaToolStartDoneOnce = false;
    /// <summary>
    /// Holds one ToolHoverFade per touched sprite, matched by GameObject. Entries are added and
    /// never removed, so each sprite's progress carries over between drags.
    /// </summary>
    private ArrayList m_dirtyZhijiaToolHoverFades = new ArrayList();

    //zhouwenTool
    private ToolHoverFade m_zhouwenToolHoverFade = null;
    /// <summary>
    /// Child sprites of the first hovered collider, found by name. They are the two targets faded
    /// out when the stage finishes.
    /// </summary>
    private SpriteRenderer m_zhouwenToolHoverZhouwen = null;
    private SpriteRenderer m_zhouwenToolHoverQuzhoushui = null;
    /// <summary>
    /// Last progress reported by the shared fade, so a new drag shows the bar where the previous
    /// one stopped.
    /// </summary>
    private float m_zhouwenToolProgress = 0;
    private bool m_zhouwenToolStartDoneOnce = false;

    //posunZhijiaTool
    private int posunZhijiaCount = 0;
    private bool m_posunZhijiaToolStartDoneOnce = false;
    /// <summary>
    /// Same role as the dirty-stage list, for the posun stage.
    /// </summary>
    private ArrayList m_posunZhijiaToolHoverFades = new ArrayList();


    void ShowNailFinishParticle(Vector3 pos)
    {
    }

    /// <summary>
    /// Shows the bar at the summed progress. A null panel returns first, so in that case the
    /// one-time hook does not run either.
    /// </summary>
    public void OnDirtyZhijiaToolStart(CollisionTriggerTool tool)
    {
        if (null == m_nailUI)
        {
            return;
        }
        m_nailUI.UpdateProgressBar(GetDirtyZhijiaProgress());
        m_nailUI.ShowProgressBar();

        if (!m_dirtyZhijiaToolStartDoneOnce)
        {
            OnDirtyZhijiaToolStartDoOnce(tool.transform);
            m_dirtyZhijiaToolStartDoneOnce = true;
        }
    }

    public void OnDirtyZhijiaToolEnd()
    {
        if (null == m_nailUI)
        {
            return;
        }
        m_nailUI.HideProgressBar();
    }

    /// <summary>
    /// Returns the fade already tracking this sprite, or builds and stores a new one, so repeated
    /// hovers on one sprite add to the same progress. A new fade holds for 1 second, fades its
    /// target and finishes at 0.2. Its callbacks refresh the bar, and on finish they raise the
    /// count and run the per-sprite finish logic.
    /// </summary>
    ToolHoverFade GetDirtyZhijiaToolHoverFade(SpriteRenderer target, CollisionTriggerTool tool)
    {
        ToolHoverFade newTool = null;
        if (m_dirtyZhijiaToolHoverFades == null) return newTool;
        for (int i = 0; i < m_dirtyZhijiaToolHoverFades.Count; i++)
        {
            ToolHoverFade tempHoverFade = (ToolHoverFade)m_dirtyZhijiaToolHoverFades[i];
            if (tempHoverFade.m_target.gameObject == target.gameObject)
            {//找到
                newTool = tempHoverFade;
                break;
            }
        }
        if (newTool == null)
        {
            newTool = new ToolHoverFade();
            newTool.m_target = target;
            newTool.m_keepTime = 1.0f;
            newTool.m_isFade = true;
            newTool.m_finishProgress = 0.2f;
            newTool.m_progressUpdateAction = (float progress) =>
            {
                this.UpdateDirtyZhijiaProgressBar();
            };
            newTool.m_progressFinishAction = () =>
            {
                ShowNailFinishParticle(target.transform.position);

                // The count is raised before OnDirtyZhijiaToolFinsh runs, so that method sees the
                // updated total when it tests for five.
                dirtyZhijiaCount++;
                this.OnDirtyZhijiaToolFinsh(tool);
            };
            m_dirtyZhijiaToolHoverFades.Add(newTool);
        }
        return newTool;
    }

    public void OnDirtyZhijiaToolHover(CollisionTriggerTool tool)
    {
        // The sprite on the currently touched collider is the key that selects its fade.
        SpriteRenderer target = tool.currentCollider.GetComponent<SpriteRenderer>();
        ToolHoverFade tempHoverFade = GetDirtyZhijiaToolHoverFade(target, tool);
        if (tempHoverFade != null)
        {
            tempHoverFade.OnHover();
        }
    }

    /// <summary>
    /// Adds one fifth of each tracked fade's m_progress, treating five sprites as the whole job.
    /// For example, three fades at 0.5 give 0.3. Sprites never touched add nothing.
    /// </summary>
    float GetDirtyZhijiaProgress()
    {
        float curProgress = 0;
        int curNeedsFaded = 5;
        for (int i = 0; i < m_dirtyZhijiaToolHoverFades.Count; i++)
        {
            ToolHoverFade tempHoverFade = (ToolHoverFade)m_dirtyZhijiaToolHoverFades[i];
            curProgress += (tempHoverFade.m_progress / curNeedsFaded);
        }
        return curProgress;
    }

    void UpdateDirtyZhijiaProgressBar()
    {
        if (null == m_nailUI)
        {
            return;
        }
        m_nailUI.UpdateProgressBar(GetDirtyZhijiaProgress());
    }

    /// <summary>
    /// Runs the per-sprite hook and marks the sprite's bound arrow tip finished. On the fifth
    /// finished sprite it wires the return-tween handler and runs the stage completion hook.
    /// </summary>
    void OnDirtyZhijiaToolFinsh(CollisionTriggerTool tool)
    {
        this.OnDirtyZhijiaToolCompleteOnce(tool.transform);

        GameObjectBindingTip goBindingTip = tool.currentCollider.GetComponent<GameObjectBindingTip>();
        if (goBindingTip && goBindingTip.m_tip)
        {
            goBindingTip.m_tip.GetComponent<ArrowController>().finish = true;
        }

        if (dirtyZhijiaCount == 5)
        {
            // Removing before adding keeps the handler from being subscribed twice.
            tool.drager.OnTweenOverAction -= this.OnDirtyZhijiaToolFinish;
            tool.drager.OnTweenOverAction += this.OnDirtyZhijiaToolFinish;
            this.OnDirtyZhijiaToolComplete(tool.transform);
        }
    }

    /// <summary>
    /// Unsubscribes itself, so the back-call runs once per completion, after the tool's return
    /// tween ends.
    /// </summary>
    void OnDirtyZhijiaToolFinish(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= this.OnDirtyZhijiaToolFinish;
        this.OnDirtyZhijiaToolBackCall(drager);
    }

    /// <summary>
    /// The overridable hooks are all empty here. StartDoOnce runs on the first start, CompleteOnce
    /// runs per finished sprite, Complete runs at five, and BackCall runs after the return tween.
    /// </summary>
    protected virtual void OnDirtyZhijiaToolStartDoOnce(Transform tool)
    {

    }

    protected virtual void OnDirtyZhijiaToolCompleteOnce(Transform tool)
    {
    }

    protected virtual void OnDirtyZhijiaToolComplete(Transform tool)
    {
    }

    protected virtual void OnDirtyZhijiaToolBackCall(UGUIDrag drager)
    {

    }

    /// <summary>
    /// Unlike the dirty stage, the one-time hook runs before the panel check, so it fires even when
    /// no panel is set.
    /// </summary>
    public void OnZhouwenToolStart()
    {
        if (!m_zhouwenToolStartDoneOnce)
        {
            OnZhouwenToolStartDoOnce();
            m_zhouwenToolStartDoneOnce = true;
        }
        if (null == m_nailUI)
        {
            return;
        }
        m_nailUI.UpdateProgressBar(m_zhouwenToolProgress);
        m_nailUI.ShowProgressBar();
    }
    public void OnZhouwenToolEnd()
    {
        if (null == m_nailUI)
        {
            return;
        }
        m_nailUI.HideProgressBar();
    }

    public void OnZhouwenToolHover(CollisionTriggerTool tool)
    {
        // The shared fade is built lazily on the first hover, reading the Zhouwen and Quzhoushui
        // children of that collider. Later hovers reuse it whatever collider is touched.
        if (m_zhouwenToolHoverFade == null)
        {
            m_zhouwenToolHoverFade = new ToolHoverFade();
            Transform redDots = tool.currentCollider.transform;
            if (null == m_zhouwenToolHoverZhouwen)
            {
                m_zhouwenToolHoverZhouwen = redDots.Find("Zhouwen").GetComponent<SpriteRenderer>();
            }
            if (null == m_zhouwenToolHoverQuzhoushui)
            {
                m_zhouwenToolHoverQuzhoushui = redDots.Find("Quzhoushui").GetComponent<SpriteRenderer>();
            }
            m_zhouwenToolHoverFade.m_target = m_zhouwenToolHoverQuzhoushui;
            // It targets Quzhoushui without fading it and finishes only at full progress 1.0.
            m_zhouwenToolHoverFade.m_isFade = false;
            m_zhouwenToolHoverFade.m_finishProgress = 1.0f;
            m_zhouwenToolHoverFade.m_progressUpdateAction = (float progress) =>
            {
                m_zhouwenToolProgress = progress;
                m_nailUI.UpdateProgressBar(progress);
            };
            m_zhouwenToolHoverFade.m_progressFinishAction = () =>
            {
                // On finish it runs the completion hook, adds a return-tween handler that only
                // removes itself, and starts the timed fade-out coroutine.
                this.OnZhouwenToolComplete(tool.transform);

                tool.drager.OnTweenOverAction -= this.OnZhouwenToolFinish;
                tool.drager.OnTweenOverAction += this.OnZhouwenToolFinish;

                StartCoroutine(OnZhouwenToolFinishFadeOutAll(tool.drager));
            };
        }
        m_zhouwenToolHoverFade.OnHover();
    }

    void OnZhouwenToolFinish(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= this.OnZhouwenToolFinish;
    }

    /// <summary>
    /// Blocks input, sends the tool back and silences it. After 0.5 seconds it restarts the bar at
    /// 0 and lets it fill on its own while both sprites fade out. The 5 passed to each call matches
    /// the 5-second wait, after which the bar hides, input unblocks and the back-call hook runs.
    /// </summary>
    IEnumerator OnZhouwenToolFinishFadeOutAll(UGUIDrag drager)
    {
        BlockLayer.Show("BlockLayer2");
        drager.BackPosition();
        this.m_nailUI.HideProgressBar(0);
        drager.GetComponent<BaseTool>().StopSounds();
        yield return new WaitForSeconds(0.5f);
        this.m_nailUI.ShowProgressBar();
        this.m_nailUI.UpdateProgressBar(0);
        this.m_nailUI.AutoProgressBar(5);
        TransformKit.SpriteFadeOut(m_zhouwenToolHoverZhouwen.transform, 5);
        TransformKit.SpriteFadeOut(m_zhouwenToolHoverQuzhoushui.transform, 5);
        yield return new WaitForSeconds(5);
        this.m_nailUI.HideProgressBar(0);
        BlockLayer.Remove();
        this.OnZhouwenToolBackCall(drager);
    }

    protected virtual void OnZhouwenToolStartDoOnce()
    {
    }

    protected virtual void OnZhouwenToolComplete(Transform tool)
    {
    }

    protected virtual void OnZhouwenToolBackCall(UGUIDrag drager)
    {

    }

    /// <summary>
    /// Same flow as the dirty stage, except that the one-time hook runs even when no panel is set.
    /// </summary>
    public void OnPosunZhijiaToolStart(CollisionTriggerTool tool)
    {
        if (!m_posunZhijiaToolStartDoneOnce)
        {
            OnPosunZhijiaToolStartDoOnce(tool.transform);
            m_posunZhijiaToolStartDoneOnce = true;
        }
        if (null == m_nailUI)
        {
            return;
        }
        m_nailUI.UpdateProgressBar(GetPosunZhijiaProgress());
        m_nailUI.ShowProgressBar();
    }

    public void OnPosunZhijiaToolEnd()
    {
        if (null == m_nailUI)
        {
            return;
        }
        m_nailUI.HideProgressBar();
    }

    /// <summary>
    /// Mirrors GetDirtyZhijiaToolHoverFade for the posun stage, except that m_finishProgress is 0
    /// rather than 0.2.
    /// </summary>
    ToolHoverFade GetPosunZhijiaToolHoverFade(SpriteRenderer target, CollisionTriggerTool tool)
    {
        ToolHoverFade newTool = null;
        if (m_posunZhijiaToolHoverFades == null) return newTool;
        for (int i = 0; i < m_posunZhijiaToolHoverFades.Count; i++)
        {
            ToolHoverFade tempHoverFade = (ToolHoverFade)m_posunZhijiaToolHoverFades[i];
            if (tempHoverFade.m_target.gameObject == target.gameObject)
            {//找到
                newTool = tempHoverFade;
                break;
            }
        }
        if (newTool == null)
        {
            newTool = new ToolHoverFade();
            newTool.m_target = target;
            newTool.m_keepTime = 1.0f;
            newTool.m_isFade = true;
            newTool.m_finishProgress = 0;
            newTool.m_progressUpdateAction = (float progress) =>
            {
                this.UpdatePosunZhijiaProgressBar();
            };
            newTool.m_progressFinishAction = () =>
            {
                ShowNailFinishParticle(target.transform.position);

                posunZhijiaCount++;
                this.OnPosunZhijiaToolFinsh(tool);
            };
            m_posunZhijiaToolHoverFades.Add(newTool);
        }
        return newTool;
    }

    public void OnPosunZhijiaToolHover(CollisionTriggerTool tool)
    {
        SpriteRenderer target = tool.currentCollider.GetComponent<SpriteRenderer>();
        ToolHoverFade tempHoverFade = GetPosunZhijiaToolHoverFade(target, tool);
        if (tempHoverFade != null)
        {
            tempHoverFade.OnHover();
        }
    }

    /// <summary>
    /// Uses the same one-fifth-per-sprite sum as the dirty stage, so two fades at 1 give 0.4.
    /// </summary>
    float GetPosunZhijiaProgress()
    {
        float curProgress = 0;
        int curNeedsFaded = 5;
        for (int i = 0; i < m_posunZhijiaToolHoverFades.Count; i++)
        {
            ToolHoverFade tempHoverFade = (ToolHoverFade)m_posunZhijiaToolHoverFades[i];
            curProgress += (tempHoverFade.m_progress / curNeedsFaded);
        }
        return curProgress;
    }

    void UpdatePosunZhijiaProgressBar()
    {
        if (null == m_nailUI)
        {
            return;
        }
        m_nailUI.UpdateProgressBar(GetPosunZhijiaProgress());
    }

    /// <summary>
    /// Same per-sprite and fifth-sprite handling as OnDirtyZhijiaToolFinsh, driven by
    /// posunZhijiaCount.
    /// </summary>
    void OnPosunZhijiaToolFinsh(CollisionTriggerTool tool)
    {
        this.OnPosunZhijiaToolCompleteOnce(tool.transform);

        GameObjectBindingTip goBindingTip = tool.currentCollider.GetComponent<GameObjectBindingTip>();
        if (goBindingTip && goBindingTip.m_tip)
        {
            goBindingTip.m_tip.GetComponent<ArrowController>().finish = true;
        }
        if (posunZhijiaCount == 5)
        {
            tool.drager.OnTweenOverAction -= this.OnPosunZhijiaToolFinish;
            tool.drager.OnTweenOverAction += this.OnPosunZhijiaToolFinish;
            this.OnPosunZhijiaToolComplete(tool.transform);
        }
    }

    /// <summary>
    /// Self-removing handler that runs the posun back-call once, after the return tween.
    /// </summary>
    void OnPosunZhijiaToolFinish(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= this.OnPosunZhijiaToolFinish;
        this.OnPosunZhijiaToolBackCall(drager);
    }

    protected virtual void OnPosunZhijiaToolStartDoOnce(Transform tool)
    {
    }

    protected virtual void OnPosunZhijiaToolCompleteOnce(Transform tool)
    {
    }

    protected virtual void OnPosunZhijiaToolComplete(Transform tool)
    {
    }

    protected virtual void OnPosunZhijiaToolBackCall(UGUIDrag drager)
    {

    }
}
