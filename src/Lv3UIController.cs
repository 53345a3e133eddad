/*
 * Drives the level-3 makeup sidebar. Pressing a sidebar tool opens its second-level icon bar, and
 * pressing an icon there asks the view, cast to Lv3ViewController, to swap that face part using
 * the number in the icon's name, then marks the bar as used. When a bar hides, the hide callback
 * completes the tool only if an icon was picked: it ticks the tool, asks the salon manager to
 * check level finish, disables the tool's input and unlocks the next one. Tools unlock in a fixed
 * chain through ActiveTools, from m_sidebarTools[0] to m_sidebarTools[4], and the view unlocks the
 * step after the eye popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class Lv3UIController : BaseDressupUI {


    /// <summary>
    /// The shown code indexes this from 0 to 4, so it needs at least five entries. Slots 0, 1 and 4
    /// are touch tools and slots 2 and 3 are drag tools, matching the component each one has
    /// disabled or activated.
    /// </summary>
    public Transform[] m_sidebarTools;
    public RectTransform m_Lv3EyebrowIcons;
    public RectTransform m_Lv3LipIcons;
    public RectTransform m_Lv3BlushIcons;
    public RectTransform m_Lv3EarringIcons;
    public RectTransform m_Lv3EyeshadowIcons;
    public RectTransform m_Lv3EyelineIcons;
    public RectTransform m_Lv3EyeIcons;

    /// <summary>
    /// Once-only guards: the first click on a tool sets its flag and runs its one-time work, which
    /// for blush and earring is a voice line, while later clicks only reopen the bar.
    /// </summary>
    private bool m_onEyeToolPlayedVoice = false;
    private bool m_onEyebrowToolPlayedVoice = false;
    private bool m_onEyeshadowToolPlayedVoice = false;
    private bool m_onEyelineToolPlayedVoice = false;
    private bool m_onLipToolPlayedVoice = false;
    private bool m_onBlushToolPlayedVoice = false;
    private bool m_onEarringToolPlayedVoice = false;

    /// <summary>
    /// Any icon pick in the matching bar sets its flag, and the flag is read when that bar hides,
    /// so closing a bar without picking completes nothing. They are never cleared, so each later
    /// close of a used bar runs its completion steps again.
    /// </summary>
    private bool m_eyeIconsClicked = false;
    private bool m_eyebrowIconsClicked = false;
    private bool m_eyeshadowIconsClicked = false;
    private bool m_eyelineIconsClicked = false;
    private bool m_lipIconsClicked = false;
    private bool m_blushIconsClicked = false;
    private bool m_earringIconsClicked = false;

    public override void OnInit() {
        base.OnInit();
        // Turns off tools 1 to 4 but leaves m_sidebarTools[0] as it is, so play starts from that
        // tool.
        ActiveTools(false);
    }
    public override void OnStart() {
        base.OnStart();
        // The block layer stays up for 2 s: the sidebar appears at 1 s, and at 2 s scene locking
        // is shown and the block is removed.
        BlockLayer.Show("BlockLayer2");
        PerformKit.performWithDelay(() => {
            ShowToolSideBar(true);
        }, 1.0f);
        PerformKit.performWithDelay(() => {
            BaseSalonManager.Instance.ShowSceneLocking();
            BlockLayer.Remove(0f);
        }, 2.0f);
    }
    protected override void OnShowSideBar2nd(RectTransform bar) {

    }
    protected override void OnHideSideBar2nd() {

    }

    public void OnEyeToolClick() {
        ShowSideBar2nd(m_Lv3EyeIcons);
        if (!m_onEyeToolPlayedVoice) {
            m_onEyeToolPlayedVoice = true;
        }
    }
    public void OnEyebrowToolClick() {
        ShowSideBar2nd(m_Lv3EyebrowIcons);
        if (!m_onEyebrowToolPlayedVoice) {
            m_onEyebrowToolPlayedVoice = true;
        }
    }
    public void OnEyeshadowToolClick() {
        ShowSideBar2nd(m_Lv3EyeshadowIcons);
        if (!m_onEyeshadowToolPlayedVoice) {
            m_onEyeshadowToolPlayedVoice = true;
        }
    }
    public void OnEyelineToolClick() {
        ShowSideBar2nd(m_Lv3EyelineIcons);
        if (!m_onEyelineToolPlayedVoice) {
            m_onEyelineToolPlayedVoice = true;
        }
    }
    public void OnLipToolClick() {
        ShowSideBar2nd(m_Lv3LipIcons);
        if (!m_onLipToolPlayedVoice) {
            m_onLipToolPlayedVoice = true;
        }
    }
    public void OnBlushToolClick() {
        ShowSideBar2nd(m_Lv3BlushIcons);
        if (!m_onBlushToolPlayedVoice) {
            m_onBlushToolPlayedVoice = true;
            // The view's OnBlushToolBack calls this method after each blush application, so the
            // voice line plays on the first one only.
            GameAudio.Instance.PlayVO(27);
        }
    }
    public void OnEarringToolClick() {
        ShowSideBar2nd(m_Lv3EarringIcons);
        if (!m_onEarringToolPlayedVoice) {
            m_onEarringToolPlayedVoice = true;
            GameAudio.Instance.PlayVO(28);
        }
    }
    /// <summary>
    /// Unlike the other tools, this one opens no icon bar. It hands the tool transform to the view,
    /// which shows the necklace popup.
    /// </summary>
    public void OnNecklaceToolClick(Transform tf) {
        ((Lv3ViewController)m_dressupView).OnNecklaceToolClick(tf);
    }

    /// <summary>
    /// Icons carry their choice in their GameObject name: an icon named "3" calls ChangeEye(3),
    /// which loads "Lv3/eye/4.png". int.Parse throws on a non-numeric name, so every icon in these
    /// bars must be named with an integer.
    /// </summary>
    public void OnEyeIconsClick(Transform tf) {
        ((Lv3ViewController)m_dressupView).ChangeEye(int.Parse(tf.name));

        GameAudio.Instance.PlayRandomSound();
        ShowSideBar2ndCloseOK(true);
        m_eyeIconsClicked = true;
    }
    public void OnEyebrowIconsClick(Transform tf) {
        ((Lv3ViewController)m_dressupView).ChangeEyebrow(int.Parse(tf.name));

        GameAudio.Instance.PlayRandomSound();
        ShowSideBar2ndCloseOK(true);
        m_eyebrowIconsClicked = true;
    }
    public void OnEyeshadowIconsClick(Transform tf) {
        ((Lv3ViewController)m_dressupView).ChangeEyeshadow(int.Parse(tf.name));

        GameAudio.Instance.PlayRandomSound();
        ShowSideBar2ndCloseOK(true);
        m_eyeshadowIconsClicked = true;
    }
    public void OnEyelineIconsClick(Transform tf) {
        ((Lv3ViewController)m_dressupView).ChangeEyeline(int.Parse(tf.name));

        GameAudio.Instance.PlayRandomSound();
        ShowSideBar2ndCloseOK(true);
        m_eyelineIconsClicked = true;
    }
    public void OnLipIconsClick(Transform tf) {
        ((Lv3ViewController)m_dressupView).ChangeLip(int.Parse(tf.name));

        GameAudio.Instance.PlayRandomSound();
        ShowSideBar2ndCloseOK(true);
        m_lipIconsClicked = true;
    }
    public void OnBlushIconsClick(Transform tf) {
        ((Lv3ViewController)m_dressupView).ChangeBlush(int.Parse(tf.name));

        GameAudio.Instance.PlayRandomSound();
        ShowSideBar2ndCloseOK(true);
        m_blushIconsClicked = true;
    }
    public void OnEarringIconsClick(Transform tf) {
        ((Lv3ViewController)m_dressupView).ChangeEarring(int.Parse(tf.name));

        GameAudio.Instance.PlayRandomSound();
        ShowSideBar2ndCloseOK(true);
        m_earringIconsClicked = true;
    }

    /// <summary>
    /// Completion runs when a bar hides, not when an icon is picked. Worked case: after a lip icon
    /// is picked and the lip bar hides, m_sidebarTools[2] is ticked, its drag is turned off, and
    /// ActiveTools(true, 4) unlocks m_sidebarTools[3].
    /// </summary>
    protected override void OnHideSideBar2ndCallBack(Transform bar) {
        if (bar == m_Lv3EyeIcons) {
            if (m_eyeIconsClicked) {
            }
        }
        else if (bar == m_Lv3EyebrowIcons) {
            if (m_eyebrowIconsClicked) {
                // Eyebrow is the first step. The tick and the disabled UITouchScale stop it being
                // used again, and step 2 unlocks m_sidebarTools[1].
                TickController.Instance.AddTo(m_sidebarTools[0]);
                BaseSalonManager.Instance.CheckLevelFinish();
                m_sidebarTools[0].GetComponent<UITouchScale>().enabled = false;
                ActiveTools(true, 2);
            }
        }
        else if (bar == m_Lv3EyeshadowIcons) {
            if (m_eyeshadowIconsClicked) {
            }
        }
        else if (bar == m_Lv3EyelineIcons) {
            if (m_eyelineIconsClicked) {
            }
        }
        else if (bar == m_Lv3LipIcons) {
            if (m_lipIconsClicked) {
                TickController.Instance.AddTo(m_sidebarTools[2]);
                BaseSalonManager.Instance.CheckLevelFinish();
                m_sidebarTools[2].GetComponent<UGUIDrag>().enabled = false;
                ActiveTools(true, 4);
            }
        }
        else if (bar == m_Lv3BlushIcons) {
            if (m_blushIconsClicked) {
                TickController.Instance.AddTo(m_sidebarTools[3]);
                BaseSalonManager.Instance.CheckLevelFinish();
                m_sidebarTools[3].GetComponent<UGUIDrag>().enabled = false;
                ActiveTools(true, 5);
            }
        }
        else if (bar == m_Lv3EarringIcons) {
            if (m_earringIconsClicked) {
                // Earring ends the chain, so no further tool is unlocked.
                TickController.Instance.AddTo(m_sidebarTools[4]);
                BaseSalonManager.Instance.CheckLevelFinish();
                m_sidebarTools[4].GetComponent<UITouchScale>().enabled = false;
            }
        }
    }

    public override void UnlockContents() {
        UnlockToolIcons(m_Lv3EyeIcons);
        UnlockToolIcons(m_Lv3EyebrowIcons);
        UnlockToolIcons(m_Lv3EyeshadowIcons);
        UnlockToolIcons(m_Lv3EyelineIcons);
        UnlockToolIcons(m_Lv3LipIcons);
        UnlockToolIcons(m_Lv3BlushIcons);
        UnlockToolIcons(m_Lv3EarringIcons);
    }
    /// <summary>
    /// index is a step number, not an array slot: step n enables m_sidebarTools[n - 1] with the
    /// input type that tool uses, so step 3 enables drag on m_sidebarTools[2]. Steps 0, 1 and any
    /// value above 5 do nothing when active is true.
    /// </summary>
    public override void ActiveTools(bool active, int index = 0) {
        if (active) {
            switch (index) {
                case 2:
                    ActiveTouchTool(m_sidebarTools[1], true);
                    break;
                case 3:
                    ActiveDragTool(m_sidebarTools[2], true);
                    break;
                case 4:
                    ActiveDragTool(m_sidebarTools[3], true);
                    break;
                case 5:
                    ActiveTouchTool(m_sidebarTools[4], true);
                    break;
                default:
                    break;
            }
        }
        else {
            // Turning off ignores index and disables tools 1 to 4.
            ActiveTouchTool(m_sidebarTools[1], false);
            ActiveDragTool(m_sidebarTools[2], false);
            ActiveDragTool(m_sidebarTools[3], false);
            ActiveTouchTool(m_sidebarTools[4], false);
        }
    }
}
