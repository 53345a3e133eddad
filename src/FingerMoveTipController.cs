/*
 * Shows a hand hint that travels between a start point and an end point, built as a DOTween
 * sequence. Start and end default to a sentinel vector meaning unset, and Show or Show2 fill them
 * lazily from the finger's current position and m_endPosTF. Show plays a one-way move, and Show2
 * plays an out-and-back move. Clear, or Hide after its optional delay, kills the sequence and
 * hides everything. The next Show then rebuilds it from the current positions.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class FingerMoveTipController : MonoBehaviour
{
    /// <summary>
    /// Sentinel meaning no position has been set; a real position of exactly (-999, -999, -999)
    /// would be taken as unset.
    /// </summary>
    static Vector3 initVector3 = new Vector3(-999.0f, -999.0f, -999.0f);
    private Vector3 m_startPos = FingerMoveTipController.initVector3;
    private Vector3 m_endPos = FingerMoveTipController.initVector3;
    /// <summary>
    /// 手形容器,可以为空
    /// </summary>
    public Transform m_fingerTip;

    /// <summary>
    /// 虚线结束位置
    /// </summary>
    public Transform m_endPosTF;

    /// <summary>
    /// Built lazily by the first Show or Show2 and shared by both, so whichever runs first decides
    /// the motion until it is cleared.
    /// </summary>
    private Sequence m_fingerTipSeq;
    // Use this for initialization
    void Awake()
    {
        this.gameObject.SetActive(false);
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void Destroy()
    {
        // Forwards to Close, which destroys the object on a later frame.
        Close();
    }

    public void SetStartPosition(Vector3 pos)
    {
        m_startPos = pos;
    }

    public void SetEndPosition(Vector3 pos)
    {
        m_endPos = pos;
    }

    public void Show(int loop = -1)
    {
        // Without a finger transform there is nothing to animate, so the call does nothing.
        if (null == this.m_fingerTip)
        {
            return;
        }

        if (FingerMoveTipController.initVector3 == m_startPos)
        {
            m_startPos = this.m_fingerTip.position;
        }

        if (FingerMoveTipController.initVector3 == m_endPos)
        {
            // m_endPosTF is read only when no end position was set, so it may be left empty when
            // SetEndPosition is always called first.
            m_endPos = this.m_endPosTF.position;
        }

        this.gameObject.SetActive(true);
        // The sequence is built only once, so positions given after the first Show do not change
        // it until Clear or Hide resets it.
        if (null == m_fingerTipSeq)
        {
            m_fingerTipSeq = DOTween.Sequence();
            m_fingerTipSeq.AppendCallback(delegate()
            {
                this.m_fingerTip.gameObject.SetActive(true);
                this.m_fingerTip.position = this.m_startPos;
            });
            m_fingerTipSeq.AppendInterval(0.5f);
            // The start position is applied by the callback each loop, while the DOMove target is
            // fixed when the sequence is built. One loop shows the finger, waits 0.5 s, moves for
            // 1 s, then hides it.
            m_fingerTipSeq.Append(this.m_fingerTip.DOMove(m_endPos, 1));
            m_fingerTipSeq.AppendCallback(delegate()
            {
                this.m_fingerTip.gameObject.SetActive(false);
            });
        }

        // loop is the DOTween loop count, where -1 repeats forever.
        this.m_fingerTipSeq.Play().SetLoops(loop).OnComplete(delegate()
        {
        });
    }

    /// <summary>
    /// 显示两次
    /// </summary>
    public void Show2(int loop = -1)
    {
        if (null == this.m_fingerTip)
        {
            return;
        }

        if (FingerMoveTipController.initVector3 == m_startPos)
        {
            m_startPos = this.m_fingerTip.position;
        }

        if (FingerMoveTipController.initVector3 == m_endPos)
        {
            m_endPos = this.m_endPosTF.position;
        }

        this.gameObject.SetActive(true);
        if (null == m_fingerTipSeq)
        {
            m_fingerTipSeq = DOTween.Sequence();
            m_fingerTipSeq.AppendCallback(delegate()
            {
                this.m_fingerTip.gameObject.SetActive(true);
                this.m_fingerTip.position = this.m_startPos;
            });
            // Each loop takes 1.5 s in total: a 0.25 s pause, 0.5 s out to the end point, a 0.25 s
            // pause, 0.5 s back to the start, then the finger is hidden.
            m_fingerTipSeq.AppendInterval(0.25f);
            m_fingerTipSeq.Append(this.m_fingerTip.DOMove(this.m_endPos, 0.5f));
            m_fingerTipSeq.AppendInterval(0.25f);
            m_fingerTipSeq.Append(this.m_fingerTip.DOMove(m_startPos, 0.5f));
            m_fingerTipSeq.AppendCallback(delegate()
            {
                this.m_fingerTip.gameObject.SetActive(false);
            });
        }

        this.m_fingerTipSeq.Play().SetLoops(loop).OnComplete(delegate()
        {
        });
    }

    /// <summary>
    /// 清除效果
    /// </summary>
    public void Clear()
    {
        // Unlike Hide, this acts at once and does not check whether the object is active.
        m_fingerTipSeq.Kill();
        m_fingerTipSeq = null;
        this.gameObject.SetActive(false);
        this.m_fingerTip.gameObject.SetActive(false);
    }

    public void Hide(float delay = 0)
    {
        if (!this.gameObject.activeSelf)
        {
            // An inactive object cannot start the coroutine, and it is already hidden.
            return;
        }
        StartCoroutine(HideFingerAnim(delay));
    }

    IEnumerator HideFingerAnim(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.gameObject.SetActive(false);
        // The sequence is killed and dropped, so a later Show builds it again.
        if (this.m_fingerTipSeq != null)
        {
            this.m_fingerTipSeq.Kill();
            this.m_fingerTipSeq = null;
        }
        // Also stops any tween running on the finger transform itself, such as the DOMove inside
        // the killed sequence.
        this.m_fingerTip.DOKill();
        this.m_fingerTip.gameObject.SetActive(false);
    }

    public virtual void Close()
    {
        StartCoroutine(_Close());
    }

    IEnumerator _Close()
    {
        yield return new WaitForSeconds(0.0f);
        Object.Destroy(this.gameObject);
    }
}
