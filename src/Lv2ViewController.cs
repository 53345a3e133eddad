/*
 * Runs the callbacks for the stages of a spa level, where each stage's tool is dragged onto the
 * face. Most stages follow one pattern: a voice line on first use and a full-screen particle on
 * completion. When the tool is returned, the tool is ticked, the manager checks whether the level
 * is finished, and `m_spaUI.ActiveTools` unlocks the next tool group. Some tools are swapped for a
 * sibling "clean" tool instead. The second acne tool counts uncovered colliders to drive the
 * progress bar. The nose stage chains a hover-attach step, a timed wait and a drag to the plate
 * before it ticks `m_NoseTool`.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class Lv2ViewController : BaseSpaView
{
    /// <summary>
    /// Hidden once the mask-clean tool completes.
    /// </summary>
    public RenderTexturePainter m_maskPainter;
    /// <summary>
    /// All of these are hidden together when every eye mask is complete.
    /// </summary>
    public Transform[] m_eyeblacks;
    /// <summary>
    /// Shown with step 1 after the nose wait and with step 2 after the eye masks.
    /// </summary>
    public FingerMoveTipController m_bowlTip;

	/// <summary>
	/// Its `SpriteDrag` is turned off while a nose hover attaches. It is turned back on, together
	/// with its `SpriteCollisionTriggerTool`, after the five-second wait.
	/// </summary>
	public Transform m_NoseTools;
	public Transform m_noseDirty;
	/// <summary>
	/// The nose drag tool is reparented here and tweened to local zero.
	/// </summary>
	public Transform m_toolEndPlatePos;

	/// <summary>
	/// Stays 0 until the first init, then holds the collider child count, which is the progress
	/// denominator.
	/// </summary>
	int m_AnceTool2HoverAmout = 0;
	/// <summary>
	/// Counts the colliders whose fade has finished, not merely those that were hovered.
	/// </summary>
	int m_AnceTool2HoverCount = 0;
	/// <summary>
	/// The colliders already hovered, so a collider is never counted twice.
	/// </summary>
	List<GameObject> m_AnceTool2HoverGameObjects = new List<GameObject>();
	bool m_anceTool2PlayOnce = false;

    public override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnFoamToolStartDoOnce(FoamTool tool)
    {
        GameAudio.Instance.PlayVO(19);
    }
    
	protected override void OnFoamToolCompleteCall(FoamTool tool)
	{
        BaseSalonManager.Instance.ShowFullParticle(true);
    }
    
    /// <summary>
    /// The foam tool is not ticked here. It is swapped for its sibling "Tool_foamClean", and that
    /// tool's completion back call does the tick.
    /// </summary>
    protected override void OnFoamToolBackCall(UGUIDrag drager)
    {
        base.OnFoamToolBackCall(drager);
        GameObject tool_foamClean = drager.transform.parent.Find("Tool_foamClean").gameObject;
        tool_foamClean.SetActive(true);
        drager.gameObject.SetActive(false);

    }


    bool m_NoseToolStartDoneOnce = false;
    Transform m_NoseTool;
    protected override void OnFoamCleanToolCompleteCall(FoamCleanTool tool)
    {
        BaseSalonManager.Instance.ShowFullParticle(true);
    }

    /// <summary>
    /// Freezes the returned tool, ticks it, asks the manager to check for level finish and unlocks
    /// tool group 2. The other back calls repeat this with their own group numbers.
    /// </summary>
    protected override void OnFoamCleanToolCompleteBackCall(UGUIDrag drager)
    {
        drager.enabled = false;
        TickController.Instance.AddTo(drager.transform);
        BaseSalonManager.Instance.CheckLevelFinish();
        m_spaUI.ActiveTools(true, 2);
    }

    protected override void OnMessyBrowDropToolStartDoOnce(CollisionTriggerTool tool)
    {
        GameAudio.Instance.PlayVO(20);
    }

    protected override void OnMessyBrowDropToolFinishOneRandomCall(CollisionTriggerTool tool)
    {
    }
	protected override void OnMessyBrowDropToolCompleteCall(CollisionTriggerTool tool)
	{
        BaseSalonManager.Instance.ShowFullParticle(true);
    }

    protected override void OnMessyBrowDropToolBackCall(UGUIDrag drager)
    {
        drager.enabled = false;
        TickController.Instance.AddTo(drager.transform);
        BaseSalonManager.Instance.CheckLevelFinish();
        m_spaUI.ActiveTools(true, 3);
    }

    public void OnAnceTool2Start(CollisionTriggerTool tool)
    {
		if (!m_anceTool2PlayOnce)
        {
            GameAudio.Instance.PlayVO(21);
			m_anceTool2PlayOnce = true;
		}
        if (null == m_spaUI)
        {
            return;
        }
        m_spaUI.UpdateProgressBar(OnAnceTool2CalculateProgress(tool));
        m_spaUI.ShowProgressBar();
    }
    
    public void OnAnceTool2End()
    {
        if (null == m_spaUI)
        {
            return;
        }
        m_spaUI.HideProgressBar();
    }

	/// <summary>
	/// Takes the total lazily from the collider container's child count. It resets the counter only
	/// while the total is still 0, so later calls keep the accumulated count.
	/// </summary>
	void OnAnceTool2Init(CollisionTriggerTool tool)
	{
		if (m_AnceTool2HoverAmout == 0)
		{
			m_AnceTool2HoverAmout = tool.collidersContainer.childCount;
			m_AnceTool2HoverCount = 0;
		}
	}

    float OnAnceTool2CalculateProgress(CollisionTriggerTool tool)
    {
		OnAnceTool2Init(tool);
        float progress = 0f;
        // For example, 3 finished out of 6 colliders gives 0.5.
        progress = (float)m_AnceTool2HoverCount / (float)m_AnceTool2HoverAmout;
        return progress;
    }

	/// <summary>
	/// Reference equality against the list makes a repeat hover on the same collider a no-op.
	/// Adding the collider before the one-second fade starts stops a second trigger from launching
	/// another fade.
	/// </summary>
	public void OnAnceTool2Hover(CollisionTriggerTool tool)
	{
		GameObject go = tool.currentCollider.gameObject;

		for (int i = 0; i < m_AnceTool2HoverGameObjects.Count; i++)
		{
			GameObject o = m_AnceTool2HoverGameObjects[i];
			if (o == go)
			{
				return;
			}
		}

		m_AnceTool2HoverGameObjects.Add(go);

		GameObjectBindingTip hoverColliderTip = tool.currentCollider.GetComponent<GameObjectBindingTip>();
		// Marks the arrow tip bound to this collider as finished.
		if (hoverColliderTip && hoverColliderTip.m_tip)
		{
			hoverColliderTip.m_tip.GetComponent<ArrowController>().finish = true;
		}

		OnAnceTool2HoverOnce(tool.transform);
		StartCoroutine(OnAnceTool2HoverAnim(tool));
	}

	/// <summary>
	/// Shows the closed-eye sprite and disables its `BoxCollider2D` so it stops triggering. It then
	/// cross-fades to the "finish" child over one second, starting that child from full
	/// transparency. The count rises only after the wait, so the progress bar lags the hover by one
	/// second.
	/// </summary>
	IEnumerator OnAnceTool2HoverAnim(CollisionTriggerTool tool)
	{
        Transform hoveredClosedEye = tool.currentCollider.transform;
		hoveredClosedEye.GetComponent<SpriteRenderer>().enabled = true;
		hoveredClosedEye.GetComponent<BoxCollider2D>().enabled = false;
        Transform hoveredClosedEyeOpenEye = hoveredClosedEye.Find("finish");
        if (null != hoveredClosedEyeOpenEye)
        {
            var spr = hoveredClosedEyeOpenEye.GetComponent<SpriteRenderer>();
            spr.enabled = true;
            spr.SetTransparency(0f);
        }
        
        Sequence seq = DOTween.Sequence();
		seq.Append(hoveredClosedEye.SpriteFadeOut(1f));
		if (null != hoveredClosedEyeOpenEye)
			seq.Insert(0f, hoveredClosedEyeOpenEye.SpriteFadeIn(1f));
		yield return new WaitForSeconds(1f);


		// Init runs again because a hover can arrive before any `Start` call has set the total.
		OnAnceTool2Init(tool);
		m_AnceTool2HoverCount++;

        OnAnceTool2FinishOnce(hoveredClosedEye);
		OnAnceTool2UpdateProgress(tool);
	}

	void OnAnceTool2UpdateProgress(CollisionTriggerTool tool)
	{
		if (null == m_spaUI)
		{
			return;
		}
		m_spaUI.UpdateProgressBar(OnAnceTool2CalculateProgress(tool));
		// Completion needs a non-zero total, so it cannot fire while the container is still
		// unknown. Removing the handler before adding it keeps it from being subscribed twice.
		if (m_AnceTool2HoverCount == m_AnceTool2HoverAmout && m_AnceTool2HoverAmout != 0)
		{
			OnAnceTool2Complete(tool);	
			tool.drager.OnTweenOverAction -= OnAnceTool2Back;
			tool.drager.OnTweenOverAction += OnAnceTool2Back;
			// While the player still drags, the swap waits for the drag's tween-over event.
			if (!tool.drager.isDragging)
			{
				OnAnceTool2Back(tool.drager);
			} 
		}
	}
			
	/// <summary>
	/// Unsubscribes itself so the swap runs only once per completion.
	/// </summary>
	void OnAnceTool2Back(UGUIDrag drager)
	{
	    drager.OnTweenOverAction -= OnAnceTool2Back;
	    OnAnceTool2BackCall(drager);
	}
		

    void OnAnceTool2HoverOnce(Transform tf)
    {
    }

    void OnAnceTool2FinishOnce(Transform tf)
    {
    }

	void OnAnceTool2Complete(CollisionTriggerTool tool)
	{
        BaseSalonManager.Instance.ShowFullParticle(true);
    }

	/// <summary>
	/// Replaces the finished tool with its sibling "Tool_ance2" and sets every dragging tip's arrow
	/// back to not finished.
	/// </summary>
	void OnAnceTool2BackCall(UGUIDrag drager)
	{
        GameObject tool_ance2 = drager.transform.parent.Find("Tool_ance2").gameObject;
        tool_ance2.SetActive(true);
        drager.gameObject.SetActive(false);
        CollisionTriggerTool ctt = drager.gameObject.GetComponent<CollisionTriggerTool>();
        for (int i = 0; i < ctt.draggingTips.Length;i++)
        {
            ctt.draggingTips[i].GetComponent<ArrowController>().finish = false;
        }
    }

    protected override void OnAnceCreamToolHoverOnce(Transform tf)
    {
    }

    protected override void OnAnceCreamToolFinishOnce(Transform tf)
    {
    }

    protected override void OnAnceCreamToolComplete(CollisionTriggerTool tool)
    {
        BaseSalonManager.Instance.ShowFullParticle(true);
    }
    
    protected override void OnAnceCreamToolBackCall(UGUIDrag drager)
    {
        drager.enabled = false;
        TickController.Instance.AddTo(drager.transform);
        BaseSalonManager.Instance.CheckLevelFinish();
        m_spaUI.ActiveTools(true, 4);
    }
    

    public void OnNoseToolStart(CollisionTriggerTool tool)
    {
        
		// Only the first start records the tool transform, so `m_NoseTool` keeps the first tool
		// seen.
		if (!m_NoseToolStartDoneOnce)
        {
            m_NoseTool = tool.transform;
            GameAudio.Instance.PlayVO(22);
			m_NoseToolStartDoneOnce = true;
		} 
    }
    
    public void OnNoseToolEnd()
    {
    }
    
    /// <summary>
    /// Each hover plays the drop sound and attaches the hovered object to the tool. Dragging of
    /// both this tool and `m_NoseTools` stays off until `OnNoseToolFinishAllAnim` turns
    /// `m_NoseTools` back on.
    /// </summary>
    public void OnNoseToolHover(CollisionTriggerTool tool)
    {
        {
			GameAudio.Instance.PlaySound("Project/drop");
            ToolHoverAttachHelper helper = new ToolHoverAttachHelper();
            helper.AttachGameObject(tool, tool.currentCollider.gameObject, true);
            tool.drager.enabled = false;
			m_NoseTools.GetComponent<SpriteDrag>().enabled = false;

            helper.SetFinishCallBack(()=> 
            {
                OnNoseToolFinishAll(tool);
            });
        }
    }

    void OnNoseToolFinishAll(CollisionTriggerTool tool)
    {
        StartCoroutine(OnNoseToolFinishAllAnim(tool));
    }

    /// <summary>
    /// Blocks input, then after 0.5 s shows the bar from 0 and calls `AutoProgressBar(5)` while
    /// waiting five seconds. After that it lifts the block, shows the plate and the bowl tip, and
    /// enables the nose drag tool.
    /// </summary>
    IEnumerator OnNoseToolFinishAllAnim(CollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(0.5f);
        m_spaUI.UpdateProgressBar(0);
        m_spaUI.ShowProgressBar();
        m_spaUI.AutoProgressBar(5);
        yield return new WaitForSeconds(5);
        m_spaUI.HideProgressBar();
        BlockLayer.Remove();
        m_spaUI.ShowPlate();
        m_spaUI.HideProgressBar();
        m_bowlTip.gameObject.SetActive(true);
		m_bowlTip.Show(1);

		Transform NoseTool = m_NoseTools;
		NoseTool.GetComponent<SpriteDrag>().enabled = true;
		NoseTool.GetComponent<SpriteCollisionTriggerTool>().enabled = true;
	}

	bool m_NoseDragToolComplete;

	public void OnNoseDragToolStart(SpriteCollisionTriggerTool tool)
	{
        StartCoroutine(OnNoseDragToolAnim(tool));
    }

    public void OnNoseDragToolEnd(SpriteCollisionTriggerTool tool)
	{
	}

    /// <summary>
    /// Swaps child frames "2" through "5" every 0.03 s and hides the nose dirt on the first swap.
    /// It then disables the tool and slides it to `m_toolEndPlatePos` over 0.5 s before fading it.
    /// The block layer shown here is removed in the completion animation.
    /// </summary>
    IEnumerator OnNoseDragToolAnim(SpriteCollisionTriggerTool tool)
    {
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(0.03f);
        GameAudio.Instance.PlaySound("Project/cutting_papers1");
        tool.GetComponent<SpriteRenderer>().enabled = false;        
        tool.transform.Find("2").gameObject.SetActive(true);
        m_noseDirty.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.03f);
        tool.transform.Find("3").gameObject.SetActive(true);
        tool.transform.Find("2").gameObject.SetActive(false);
        yield return new WaitForSeconds(0.03f);
        tool.transform.Find("4").gameObject.SetActive(true);
        tool.transform.Find("3").gameObject.SetActive(false);
        yield return new WaitForSeconds(0.03f);
        tool.transform.Find("5").gameObject.SetActive(true);
        tool.transform.Find("4").gameObject.SetActive(false);
        tool.enabled = false;
        tool.GetComponent<SpriteDrag>().enabled = false;
        tool.transform.SetParent(m_toolEndPlatePos);
        yield return tool.transform.DOLocalMove(Vector3.zero, 0.5f).WaitForCompletion();
        tool.transform.SpriteFadeOut(0.25f);
        StartCoroutine(OnNoseDragToolCompleteAnim(tool));
    }
    
    /// <summary>
    /// Drops the tool onto the UI plate: it stops collisions and dragging, reparents the tool under
    /// the plate and fades it out. It then runs the same completion sequence as the drag animation.
    /// </summary>
    public void OnNoseDragToolHoverPlate(SpriteCollisionTriggerTool tool)
	{
		tool.GetComponent<Collider2D>().enabled = false;
		tool.GetComponent<SpriteDrag>().canDrag = false;
		tool.transform.SetParent(m_spaUI.m_plate);
        tool.transform.SpriteFadeOut(0.5f);
    
        StartCoroutine(OnNoseDragToolCompleteAnim(tool));
    }

    /// <summary>
    /// Waits in 0.5 s steps: hide the plate, play the particle, then lift the block. Only after
    /// that does it tick `m_NoseTool`, check for level finish and unlock tool group 5.
    /// </summary>
    IEnumerator OnNoseDragToolCompleteAnim(SpriteCollisionTriggerTool tool)
    {
        yield return new WaitForSeconds(0.5f);
        m_spaUI.HidePlate();
        yield return new WaitForSeconds(0.5f);
        BaseSalonManager.Instance.ShowFullParticle(true);
        yield return new WaitForSeconds(0.5f);
        BlockLayer.Remove();
        TickController.Instance.AddTo(m_NoseTool);
        BaseSalonManager.Instance.CheckLevelFinish();
        m_spaUI.ActiveTools(true, 5);
    }

    /// <summary>
    /// Enables dragging and scribbling only after the popup closes, and reveals the "Target" child.
    /// </summary>
    protected override void OnMaskToolPopupFinishCloseCall(Transform tool)
    {
        GameAudio.Instance.PlayVO(24);

		tool.GetComponent<UGUIDrag>().enabled = true;
		tool.GetComponent<ScribbleTool>().enabled = true;
		tool.Find("Target").gameObject.SetActive(true);
    }

    protected override void OnMaskToolCompleteCall(ScribbleTool tool)
    {
        BaseSalonManager.Instance.ShowFullParticle(true);
    }

    /// <summary>
    /// Swaps the mask tool for its sibling "Tool_maskClean" instead of ticking it.
    /// </summary>
    protected override void OnMaskToolBackCall(UGUIDrag drager)
    {
        GameObject tool_foamClean = drager.transform.parent.Find("Tool_maskClean").gameObject;
        tool_foamClean.SetActive(true);
        drager.gameObject.SetActive(false);
    }

    protected override void OnMaskCleanToolCompleteCall(ScribbleCleanTool tool)
    {

		m_maskPainter.gameObject.SetActive(false);

        GameAudio.Instance.PlayVO(25);
        BaseSalonManager.Instance.ShowFullParticle(true);
    }

    /// <summary>
    /// Ticks the tool and checks for level finish but unlocks no further tool group.
    /// </summary>
    protected override void OnMaskCleanToolCompleteBackCall(UGUIDrag drager)
    {
        drager.enabled = false;
        TickController.Instance.AddTo(drager.transform);
        BaseSalonManager.Instance.CheckLevelFinish();
    }

    protected override void OnEyeMaskToolClickCallBack(Transform tool)
    {
        // Relies on `m_spaUI` being a `Lv2UIController` in this level.
        Lv2UIController lv2Ui = m_spaUI as Lv2UIController;
        lv2Ui.ShowEyemaskIcons();
    }

    protected override void OnEyeMaskToolAllCompleteCallBack(UGUIDrag drager)
    { 
		for (int i = 0; i < m_eyeblacks.Length; i++)
        {
			m_eyeblacks[i].gameObject.SetActive(false);
        }
    }

    protected override void OnEyeMaskToolAllCompleteAfterBowlShowCallBack(UGUIDrag drager)
    {
        m_bowlTip.gameObject.SetActive(true);
        m_bowlTip.Show(2);
    }

    protected override void OnEyeMaskToolHoverPlateAllCompleteCallBack(Transform tool)
    {
        StartCoroutine(OnEyeMaskToolHoverPlateAllCompleteCallBackAnim(tool));
    }

    /// <summary>
    /// Hides the second side bar and waits 1.5 s. It then disables touch scaling on the tool before
    /// ticking it and checking for level finish.
    /// </summary>
    IEnumerator OnEyeMaskToolHoverPlateAllCompleteCallBackAnim(Transform tool)
    {
        m_spaUI.HideSideBar2nd();

        yield return new WaitForSeconds(1.5f);
        tool.GetComponent<UITouchScale>().enabled = false;
        BaseSalonManager.Instance.ShowFullParticle(true);
        TickController.Instance.AddTo(tool);
        BaseSalonManager.Instance.CheckLevelFinish();
    }

}
