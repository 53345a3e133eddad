/*
 * Ties a set of blinking tips to dragging a tool. OnInit builds each tip's animation. Drag start
 * shows and starts each tip not yet finished, while drag end and OnStop stop every tip. Null
 * entries in m_tips are skipped.
 */
using UnityEngine;
using DG.Tweening;
#pragma warning disable  0414
public class ToolDotLineTipHelper : ToolBaseTipHelper {
    public ToolDotLineTipHelper()
    {
    }

    void Awake()
    {
    }

    void Start () {	
	}
	
	// Update is called once per frame
	void Update () {	
	}

    protected override void OnInit()
    {
        for (int i = 0; i < m_tips.Length; i++)
        {
            if (m_tips[i])
            {
                // OnInit is called directly rather than BaseTip.Init; both end in the tip building
                // its sequence.
                m_tips[i].OnInit();
            }
        }
    }

    protected override void OnDragToolBegin(UGUIDrag drager)
    {
        StartBlinkTip();
    }

    protected override void OnDragToolEnd(UGUIDrag drager)
    {
        StopBlinkTip();
    }

    private void StartBlinkTip()
    {
        for (int i = 0; i < m_tips.Length; ++i)
        {
            if (m_tips[i])
            {
                // Finished tips stay as they are, so only steps still to be done blink while
                // dragging.
                if (!m_tips[i].finish)
                {
                    m_tips[i].gameObject.SetActive(true);
                    m_tips[i].StartAnim();
                }
            }
        }
    }

    private void StopBlinkTip()
    {
        for (int i = 0; i < m_tips.Length; ++i)
        {
            if (m_tips[i])
            {
                // All non-null tips are stopped, finished ones included, and StopAnim fades each
                // one out and deactivates it.
                m_tips[i].StopAnim();
            }
        }
    }

    public override void OnStop()
    {
        StopBlinkTip();
    }
}
