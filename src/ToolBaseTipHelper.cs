/*
 * Base for helpers that react to a draggable tool. Init takes the UGUIDrag component on the same
 * object and subscribes to its begin and end drag events. It forwards those events to virtual
 * hooks that subclasses override, along with OnInit and OnStop.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
#pragma warning disable  0414
public class ToolBaseTipHelper : MonoBehaviour {

    public BaseTip[] m_tips;

    private UGUIDrag m_drag;
    void Start()
    {
    }

    void Update()
    {

    }

    public void Init()
    {
        // A UGUIDrag component on this object is required; each Init call adds the handlers again,
        // so it should run once.
        this.m_drag = this.GetComponent<UGUIDrag>();
        this.m_drag.OnBeginDragAction += dragToolBegin;
        this.m_drag.OnEndDragAction += dragToolEnd;
        OnInit();
    }
    protected virtual void OnInit()
    {
    }

    void dragToolBegin(UGUIDrag drager ,PointerEventData eventData)
    {
        OnDragToolBegin(drager);
    }
    protected virtual void OnDragToolBegin(UGUIDrag drager)
    { 
    }

    void dragToolEnd(UGUIDrag drager, PointerEventData eventData)
    {
        OnDragToolEnd(drager);
    }

    protected virtual void OnDragToolEnd(UGUIDrag drager)
    {
    }

    /// <summary>
    /// 停止播放
    /// </summary>
    public virtual void OnStop()
    {
    }
}
