/*
 * Fades a SpriteRenderer and/or Image out, or in when m_isFade is false, while a tool hovers. It
 * is not a component, so OnHover must be called on each hovered frame. Elapsed time adds up to
 * m_keepTime and alpha follows it linearly. Progress from 0 to 1 goes to m_progressUpdateAction,
 * and m_progressFinishAction fires once when alpha crosses m_finishProgress. Reset rearms the
 * timer and the finish flag.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ToolHoverFade {

    public SpriteRenderer m_target;
    public Image m_targetImage;

    public Action<float> m_progressUpdateAction;
    public Action m_progressFinishAction;

    public bool m_isFinish;
    public float m_progress;
    public float m_keepTime = 4;
    public float m_finishProgress = .1f;

    public bool m_isFade = true;

    float m_deltaTimeCount;

    public void Reset()
    {
        m_isFinish = false;
        m_deltaTimeCount = 0;
    }

    public void OnHover()
    {
        // Stops once elapsed time passes m_keepTime; the last frame can overshoot, leaving alpha
        // slightly below 0 or above 1.
        if (m_deltaTimeCount > m_keepTime)
        {
            return ;
        }

        m_deltaTimeCount += Time.deltaTime;

        Color temp = Color.white;


        if (m_target != null)
        {
            temp = m_target.color;
        }
        // When both targets are set, the Image's color is the base and is written to both. With
        // neither set, only progress and the callbacks update.
        if (m_targetImage != null)
        {
            temp = m_targetImage.color;
        }

        if (m_isFade)
        {
            // With m_keepTime 4 and 3 s elapsed, alpha is 0.25 and progress is 0.75.
            temp.a = (m_keepTime - m_deltaTimeCount) / m_keepTime;
        }
        else
        {
            temp.a = (m_deltaTimeCount) / m_keepTime;
        }

        if (m_target != null)
        {
            m_target.color = temp;
        }

        if (m_targetImage != null)
        {
            m_targetImage.color = temp;
        }

        if (m_isFade)
        {
            m_progress = 1 - temp.a;
        }
        else
        {
            m_progress = temp.a;
        }

        if (m_progressUpdateAction != null)
        {
            if (m_isFade)
            {
                m_progressUpdateAction(1 - temp.a);
            }
            else
            {
                m_progressUpdateAction(temp.a);
            }
        }

        bool isFinish = false;
        if (m_isFade)
        {
            // The threshold is compared with alpha in both modes, so with the defaults a fade-out
            // finishes past 3.6 s and a fade-in past 0.4 s.
            isFinish = temp.a < m_finishProgress;
        }
        else
        {
            isFinish = temp.a > m_finishProgress;
        }

        // m_isFinish is set only when the action runs, so the action fires at most once until
        // Reset.
        if (isFinish && m_progressFinishAction != null && !m_isFinish)
        {
            m_progressFinishAction();
            m_isFinish = true;
        }

    }
}
