/*
 * Slides a tool bench panel in and out with DOTween and tracks which tools are marked finished.
 * Show activates the panel and shifts every tool left by m_moveOffset. The ShowAnim coroutine then
 * slides the panel to x 0 and moves each tool back by the same offset, one after another, with
 * sounds. BlockLayer is shown at the start of Show and removed at the end of ShowAnim. A finished
 * tool gets a child named FinishTick, counted in m_finishCount, and Reset deletes those children
 * and zeroes the count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class ToolBench : MonoBehaviour
{
    public Transform[] m_toolTransforms;
    public int m_finishCount = 0;
    public float m_moveOffset = 200f;

    void Awake()
    {

    }

    public void Show()
    {
        BlockLayer.Show("BlockLayer2");
        gameObject.SetActive(true);
        for (int i = 0; i < m_toolTransforms.Length; i++)
        {
            RectTransform tf = m_toolTransforms[i] as RectTransform;
            Vector2 pos = tf.anchoredPosition;
            // Example: with offset 200, a tool at x 50 moves to -150, and ShowAnim tweens it back
            // to 50.
            pos.x = pos.x - m_moveOffset;
            tf.anchoredPosition = pos;
        }
        StartCoroutine(ShowAnim());
    }

    IEnumerator ShowAnim()
    {
        yield return new WaitForSeconds(0.4f);

        PlayShowSound();
        // WaitForCompletion holds the coroutine until the panel's slide finishes, so the tools
        // move only after it.
        yield return transform.GetComponent<RectTransform>().DOAnchorPosX(0, 0.4f).SetEase(Ease.OutBack).WaitForCompletion();
        yield return new WaitForSeconds(0.05f);
        for (int i = 0; i < m_toolTransforms.Length; i++)
        {
            RectTransform tf = m_toolTransforms[i] as RectTransform;
            tf.DOAnchorPosX(tf.anchoredPosition.x + m_moveOffset, 0.25f).SetEase(Ease.OutBack);
            PlayShowToolSound();
            // Tools start 0.1 s apart while each tween lasts 0.25 s, so their movements overlap.
            yield return new WaitForSeconds(0.1f);
        }
        // Runs 0.1 s after the last tool's tween starts, not after it ends.
        BlockLayer.Remove();
    }

    public void Hide()
    {
        // Stops tweens whose target is this transform, such as a running slide-in, before the
        // slide-out starts.
        DOTween.Kill(transform);
        AudioManager.Instance.PlaySoundEffect("UI/rope_swing");
        // The panel is deactivated only when the slide to x -90 completes.
        transform.GetComponent<RectTransform>().DOAnchorPosX(-90, 0.4f).SetEase(Ease.InBack).OnComplete(delegate () { gameObject.SetActive(false); });
    }

    public void ShowToolFinishTick(Transform tf)
    {
        string tickName = "FinishTick";
        // An existing tick makes the call a no-op, so each tool adds to m_finishCount at most
        // once.
        if (tf.Find(tickName))
        {
            return;
        }

        // Passing false keeps the new child's local transform values unchanged when it is
        // parented.
        new GameObject(tickName).transform.SetParent(tf, false);
        m_finishCount++;
    }
    
    
    public void Reset()
    {
        m_finishCount = 0;
        for (int i = 0; i < m_toolTransforms.Length; i++)
        {
            RectTransform tf = m_toolTransforms[i] as RectTransform;
            Transform tick = tf.Find("FinishTick");
            if(tick != null)
            {
                // Destroy takes effect at the end of the frame, so Find can still return the tick
                // until then.
                GameObject.Destroy(tick.gameObject);
            }
        }
    }

    //sound
    void PlayShowSound()
    {
        AudioManager.Instance.PlaySoundEffect("Sound/sidebar", 1.0f);
    }

    void PlayShowToolSound()
    {
        AudioManager.Instance.PlaySoundEffect("Sound/swish3", 1.0f);
    }
}
