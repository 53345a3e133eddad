/*
 * Runs a necklace dress-up level. When play starts, a popup lets the player pick a necklace type
 * from 1 to 4; when it closes, RefreshModel turns on that necklace and caches renderers for its
 * main gem, rope, side gems, dirt and fracture. Two drag tools each fill a progress bar as they
 * hover, through a ToolHoverFade that is created once and then reused. When a bar finishes, the
 * handler waits for the drag's return tween, then disables that tool, ticks it, checks whether the
 * level is finished and enables the next tool group. Icon clicks then load new sprites onto the
 * cached renderers, and each category ticks only on its first click.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class Lv6ViewController : BaseDressupView
{
    /// <summary>
    /// Root for every findChild lookup, using paths of the form "&lt;type&gt;-&gt;part".
    /// m_seletedNecklace is later set to whichever numbered necklace RefreshModel turns on.
    /// </summary>
    public Transform m_necklace;
    public Transform m_seletedNecklace;

    public Transform m_necklace1;
    public Transform m_necklace2;
    public Transform m_necklace3;
    public Transform m_necklace4;

    /// <summary>
    /// These stay null until RefreshModel runs, so the icon-click handlers depend on the popup
    /// having closed first.
    /// </summary>
    SpriteRenderer m_zhubaoshi;
    /// <summary>
    /// RefreshModel appends to this list. OnFubaoshiIconsClick reads element 0, so it needs at
    /// least one side-gem renderer.
    /// </summary>
    List<SpriteRenderer> m_fubaoshis = new List<SpriteRenderer>();
    SpriteRenderer m_shengzi;
    SpriteRenderer m_dirty;
    SpriteRenderer m_fracture;

    /// <summary>
    /// Indexed by type minus one, so type 4 needs at least four entries.
    /// </summary>
    public Transform[] m_tips;

    public CollisionTriggerTool m_tool1;
    public CollisionTriggerTool m_tool2;

    /// <summary>
    /// Built on the first hover and kept. The saved progress lets the bar show the earlier value
    /// when the tool is picked up again.
    /// </summary>
    ToolHoverFade m_mabuToolHoverFace = null;
    bool m_mabuToolStartDoneOnce = false;
    float m_mabuToolProgress = 0f;

    ToolHoverFade m_jiguangqiangToolHoverFace = null;
    bool m_jiguangqiangToolStartDoneOnce = false;
    float m_jiguangqiangToolProgress = 0f;

    /// <summary>
    /// Each flag makes the tick, level check and tool unlock for its category happen once only.
    /// Later clicks just swap sprites.
    /// </summary>
    bool m_zhubaoshiToolHadClicked = false;
    bool m_fubaoshiToolHadClicked = false;
    bool m_shengziToolHadClicked = false;
    /// <summary>
    /// Starts at 1 and is also used to build the rope sprite path.
    /// </summary>
    int m_typeIndex = 1;

    public override void OnInit()
    {

    }

    public override void OnStart()
    {
        // The close delegate reads the popup's chosen m_typeIndex after it closes, shows the tool
        // bench, then builds the model for that type.
        var ctrl = BasePopUp.ShowPopupCanvas<Lv6PopupGameController>("Lv6PopupGame");
        ctrl.SetCloseDelegate((finish) =>
        {
            int index = ctrl.m_typeIndex;
            m_dressupUI.ShowToolBench(true);
            RefreshModel(index);
        });
    }
    void RefreshModel(int index)
    {
        m_typeIndex = index;
        // Any index outside 1–4 matches no case and no if block, so only m_typeIndex changes. For
        // index 3, necklace 3 is turned on, the "3->…" children are cached and both tools get
        // m_tips[2].
        switch (index)
        {
            case 1: m_necklace1.gameObject.SetActive(true); break;
            case 2: m_necklace2.gameObject.SetActive(true); break;
            case 3: m_necklace3.gameObject.SetActive(true); break;
            case 4: m_necklace4.gameObject.SetActive(true); break;
        }

        if (index == 1)
        {
            m_typeIndex = 1;
            m_necklace1.gameObject.SetActive(true);
            m_zhubaoshi = m_necklace.findChild("1->zhubaoshi").GetComponent<SpriteRenderer>();
            m_shengzi = m_necklace.findChild("1->rope").GetComponent<SpriteRenderer>();
            // GetComponentsInChildren also returns a renderer on the "fubaoshi" node itself, if it
            // has one.
            foreach (var sr in m_necklace.findChild("1->fubaoshi").GetComponentsInChildren<SpriteRenderer>())
            {
                m_fubaoshis.Add(sr);
            }
            m_dirty = m_necklace.findChild("1->dirty").GetComponent<SpriteRenderer>();
            m_fracture = m_necklace.findChild("1->fracture").GetComponent<SpriteRenderer>();
            m_seletedNecklace = m_necklace1;

            // Both tools use the same dragging tip for a given necklace type.
            m_tool1.draggingTip = m_tips[0].gameObject;
            m_tool2.draggingTip = m_tips[0].gameObject;
        }
        if (index == 2)
        {
            m_typeIndex = 2;
            m_necklace2.gameObject.SetActive(true);
            m_zhubaoshi = m_necklace.findChild("2->zhubaoshi").GetComponent<SpriteRenderer>();
            m_shengzi = m_necklace.findChild("2->rope").GetComponent<SpriteRenderer>();
            foreach (var sr in m_necklace.findChild("2->fubaoshi").GetComponentsInChildren<SpriteRenderer>())
            {
                m_fubaoshis.Add(sr);
            }
            m_dirty = m_necklace.findChild("2->dirty").GetComponent<SpriteRenderer>();
            m_fracture = m_necklace.findChild("2->fracture").GetComponent<SpriteRenderer>();
            m_seletedNecklace = m_necklace2;

            m_tool1.draggingTip = m_tips[1].gameObject;
            m_tool2.draggingTip = m_tips[1].gameObject;
        }

        if (index == 3)
        {
            m_typeIndex = 3;
            m_necklace3.gameObject.SetActive(true);
            m_zhubaoshi = m_necklace.findChild("3->zhubaoshi").GetComponent<SpriteRenderer>();
            m_shengzi = m_necklace.findChild("3->rope").GetComponent<SpriteRenderer>();
            foreach (var sr in m_necklace.findChild("3->fubaoshi").GetComponentsInChildren<SpriteRenderer>())
            {
                m_fubaoshis.Add(sr);
            }
            m_dirty = m_necklace.findChild("3->dirty").GetComponent<SpriteRenderer>();
            m_fracture = m_necklace.findChild("3->fracture").GetComponent<SpriteRenderer>();
            m_seletedNecklace = m_necklace3;

            m_tool1.draggingTip = m_tips[2].gameObject;
            m_tool2.draggingTip = m_tips[2].gameObject;
        }
        if (index == 4)
        {
            m_typeIndex = 4;
            m_necklace4.gameObject.SetActive(true);
            m_zhubaoshi = m_necklace.findChild("4->zhubaoshi").GetComponent<SpriteRenderer>();
            m_shengzi = m_necklace.findChild("4->rope").GetComponent<SpriteRenderer>();
            foreach (var sr in m_necklace.findChild("4->fubaoshi").GetComponentsInChildren<SpriteRenderer>())
            {
                m_fubaoshis.Add(sr);
            }
            m_dirty = m_necklace.findChild("4->dirty").GetComponent<SpriteRenderer>();
            m_fracture = m_necklace.findChild("4->fracture").GetComponent<SpriteRenderer>();
            m_seletedNecklace = m_necklace4;

            m_tool1.draggingTip = m_tips[3].gameObject;
            m_tool2.draggingTip = m_tips[3].gameObject;
        }
    }

    public void OnMabuToolStart(CollisionTriggerTool tool)
    {
        if (!m_mabuToolStartDoneOnce)
        {
            OnMabuToolStartDoOnce(tool);
            m_mabuToolStartDoneOnce = true;
            GameAudio.Instance.PlayVO(40);
        }
        
        m_dressupUI.UpdateProgressBar(m_mabuToolProgress);
        m_dressupUI.ShowProgressBar();
    }

    public void OnMabuToolEnd()
    {
        // Hidden after a 0.5 second delay, not at once.
        m_dressupUI.HideProgressBar(0.5f);
    }

    ToolHoverFade GetMabuToolHoverFade(SpriteRenderer target, CollisionTriggerTool tool)
    {
        // The target and tool are captured only on the first call. Later hovers reuse this
        // instance even when the collider is a different one.
        if (m_mabuToolHoverFace == null)
        {
            m_mabuToolHoverFace = new ToolHoverFade()
            {
                m_target = target,
                m_keepTime = 2f,
                m_isFade = true,
                m_finishProgress = 0f,
                m_progressUpdateAction = (progress) =>
                {
                    // Saving progress here is what OnMabuToolStart shows the next time the tool is
                    // picked up.
                    m_mabuToolProgress = progress;
                    m_dressupUI.UpdateProgressBar(progress);
                },
                m_progressFinishAction = () =>
                {
                    OnMabuToolFinsh(tool);
                }
            };
        }
        return m_mabuToolHoverFace;
    }

    public void OnMabuToolHover(CollisionTriggerTool tool)
    {
        // GetComponent gives null if the collider has no SpriteRenderer. The target is used only
        // when the fade is first created.
        var target = tool.currentCollider.GetComponent<SpriteRenderer>();
        var fade = GetMabuToolHoverFade(target, tool);
        if (fade != null)
        {
            fade.OnHover();
        }
    }

    void OnMabuToolFinsh(CollisionTriggerTool tool)
    {
        // Finishing is put off until the drag's return tween ends. Removing the handler before
        // adding it keeps it from being attached twice if this callback fires again.
        BaseSalonManager.Instance.ShowPartParticle(tool.currentCollider.transform.position, true);
        tool.drager.OnTweenOverAction -= OnMabuToolFinish;
        tool.drager.OnTweenOverAction += OnMabuToolFinish;
    }

    void OnMabuToolFinish(UGUIDrag drager)
    {
        // The handler unsubscribes itself so later tweens don't repeat the steps. Tool groups then
        // unlock in order: 2 here, 3 after the second tool, then 4, 5 and 6 after the first click
        // on gem, side gem and rope.
        drager.OnTweenOverAction -= OnMabuToolFinish;
        drager.enabled = false;
        TickController.Instance.AddTo(drager.transform);
        BaseSalonManager.Instance.CheckLevelFinish();
        m_dressupUI.ActiveTools(true, 2);
    }

    void OnMabuToolStartDoOnce(CollisionTriggerTool tool)
    {
        
    }

    public void OnJiguangqiangToolStart(CollisionTriggerTool tool)
    {
        if (!m_jiguangqiangToolStartDoneOnce)
        {
            OnJiguangqiangToolStartDoOnce(tool);
            m_jiguangqiangToolStartDoneOnce = true;
            GameAudio.Instance.PlayVO(41);
        } 
        m_dressupUI.UpdateProgressBar(m_jiguangqiangToolProgress);
        m_dressupUI.ShowProgressBar();
    }

    public void OnJiguangqiangToolEnd()
    {
        m_dressupUI.HideProgressBar(0.5f);
    }

    ToolHoverFade GetJiguangqiangToolHoverFade(SpriteRenderer target, CollisionTriggerTool tool)
    {
        if (m_jiguangqiangToolHoverFace == null)
        {
            m_jiguangqiangToolHoverFace = new ToolHoverFade()
            {
                m_target = target,
                m_keepTime = 2f,
                m_isFade = true,
                m_finishProgress = 0f,
                m_progressUpdateAction = (progress) =>
                {
                    // Keeps this tool's progress apart from the first tool's, since the two share
                    // one progress bar.
                    m_jiguangqiangToolProgress = progress;
                    m_dressupUI.UpdateProgressBar(progress);
                },
                m_progressFinishAction = () =>
                {
                    OnJiguangqiangToolFinsh(tool);
                }
            };
        }
        return m_jiguangqiangToolHoverFace;
    }

    public void OnJiguangqiangToolHover(CollisionTriggerTool tool)
    {
        var target = tool.currentCollider.GetComponent<SpriteRenderer>();
        var fade = GetJiguangqiangToolHoverFade(target, tool);
        if (fade != null)
        {
            fade.OnHover();
        }
    }

    void OnJiguangqiangToolFinsh(CollisionTriggerTool tool)
    {
        // As with the first tool, the finishing steps run only after the drag's return tween ends,
        // and the subscription is never doubled.
        BaseSalonManager.Instance.ShowPartParticle(tool.currentCollider.transform.position, true);
        tool.drager.OnTweenOverAction -= OnJiguangqiangToolFinish;
        tool.drager.OnTweenOverAction += OnJiguangqiangToolFinish;
    }

    void OnJiguangqiangToolFinish(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnJiguangqiangToolFinish;
        drager.enabled = false;
        TickController.Instance.AddTo(drager.transform);
        BaseSalonManager.Instance.CheckLevelFinish();
        m_dressupUI.ActiveTools(true,3);
    }

    void OnJiguangqiangToolStartDoOnce(CollisionTriggerTool tool)
    {

    }

    public void OnZhubaoshiIconsClick(Transform tf)
    {
        if (!m_zhubaoshiToolHadClicked)
        {
            m_zhubaoshiToolHadClicked = true;
            // The casts expect m_dressupUI to be an Lv6UIController. The gem, side-gem and rope
            // categories tick m_inActiveTools entries 1, 2 and 3.
            TickController.Instance.AddTo((m_dressupUI as Lv6UIController).m_inActiveTools[1]);
            BaseSalonManager.Instance.CheckLevelFinish();
            m_dressupUI.ActiveTools(true, 4);
        }

        // The icon's name must parse as an integer, or int.Parse throws. For example, a name of
        // "3" gives "Lv6/zhubaoshi/3.png".
        int index = int.Parse(tf.name);
        GameAudio.Instance.PlayRandomSound();
        var path = "Lv6/zhubaoshi/" + index + ".png";
        // The sprite loads in a coroutine, and the renderer is enabled only once the load
        // completes.
        StartCoroutine(LoadSpriteAndReplace(path, m_zhubaoshi, (obj) =>
        {
            m_zhubaoshi.enabled = true;
        }));
    }

    public void OnFubaoshiIconsClick(Transform tf)
    {
        if (!m_fubaoshiToolHadClicked)
        {
            m_fubaoshiToolHadClicked = true;
            TickController.Instance.AddTo((m_dressupUI as Lv6UIController).m_inActiveTools[2]);
            BaseSalonManager.Instance.CheckLevelFinish();
            m_dressupUI.ActiveTools(true, 5);
        }

        int index = int.Parse(tf.name);
        GameAudio.Instance.PlayRandomSound();
        // Only the first side gem gets the loaded sprite. The callback then copies it to the rest
        // and enables each one.
        var firstSR = m_fubaoshis[0];
        var path = "Lv6/fubaoshi/" + index + ".png";
        StartCoroutine(LoadSpriteAndReplace(path, firstSR, (obj) =>
        {
            firstSR.enabled = true;
            for (int i = 1; i < m_fubaoshis.Count; i++)
            {
                m_fubaoshis[i].enabled = true;
                m_fubaoshis[i].sprite = firstSR.sprite;
            }
        }));
    }

    public void OnShengziIconsClick(Transform tf)
    {
        if (!m_shengziToolHadClicked)
        {
            m_shengziToolHadClicked = true;
            TickController.Instance.AddTo((m_dressupUI as Lv6UIController).m_inActiveTools[3]);
            BaseSalonManager.Instance.CheckLevelFinish();
            m_dressupUI.ActiveTools(true, 6);
        }

        int index = int.Parse(tf.name);
        GameAudio.Instance.PlayRandomSound();
        // The path includes the necklace type. For type 2 and an icon named "5" it is
        // "Lv6/shengzi2/5.png".
        var path = "Lv6/shengzi"+m_typeIndex+"/" + index + ".png";
        StartCoroutine(LoadSpriteAndReplace(path, m_shengzi, (obj) =>
        {
            m_shengzi.enabled = true;
        }));
    }
}
