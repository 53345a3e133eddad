/*
 * Shows progress as an image fill amount with a light sweep across it. Setting progress clamps the
 * value to 0..1 and sets the fill. When the light has reached the end of its track, the sweep
 * restarts from -335 to 335. AutoRun animates the fill from empty to full over a given time.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ProgressBar : MonoBehaviour
{
    public RectTransform bar;
    public RectTransform lights;
    private const float Light_POS = 335.0f;
    private const float BAR_POS = 245.0f;
    private const float MIN_Pro = 10.0f;
    private const float MAX_pro = 449.0f;
    private float m_Progress;
    public float progress
    {
        get { return m_Progress; }
        set
        {
            m_Progress = value;
            // Values outside 0..1 are clamped, so 1.3 is stored as 1 and -0.2 as 0.
            m_Progress = Mathf.Clamp01(m_Progress);

            Vector2 startAnchoredPos = lights.anchoredPosition;

            // The sweep restarts only once the light is at or near its end position of 335, so
            // frequent updates never cut off a sweep already running. Each restart snaps the light
            // to -335 and slides it back to 335 over 0.5 s after a 1 s delay.
            if (startAnchoredPos.x >= 334)
            {
                lights.DOKill();
                lights.anchoredPosition = new Vector2(-335.0f, lights.anchoredPosition.y);
                lights.DOAnchorPosX(Light_POS, 0.5f).SetDelay(1);
            }
            bar.GetComponent<Image>().fillAmount = m_Progress;
        }
    }

    public void Reset()
    {
        // Only the fill is cleared; m_Progress keeps its last value.
        bar.GetComponent<Image>().fillAmount = 0;
    }

    public void AutoRun(float time)
    {
        bar.GetComponent<Image>().fillAmount = 0;
        bar.GetComponent<Image>().DOFillAmount(1, time);
    }
}
