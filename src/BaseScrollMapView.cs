/*
 * Controls a scrolling level map. It greys out levels past the saved unlock level, reacts to taps
 * on level nodes, and animates into the chosen level. A tap parses the level number from the
 * object's name and plays a jump on its star. Node 8 then opens the purchase popup; any other node
 * zooms and pans the camera before loading that level's scene. Input stays blocked by BlockLayer
 * from the tap until the scene load or the popup. m_nextLevelIndex is set by the tap and read by
 * the later load step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// 滚屏地图:视图抽象基类
/// </summary>
public class BaseScrollMapView : BaseView
{
    public BaseScrollMapUI m_mapUI;

    public SpriteRenderer bg;
    public Transform container;
    public Transform[] m_levelNodes;
    /// <summary>
    /// Zero-based index of the tapped level, or -1 until a node is tapped.
    /// </summary>
    private int m_nextLevelIndex = -1;
    public Sprite mapStatusGray;
    public Sprite mapStatusUnPlayed;
    public Sprite mapStatusPlayed;

    public Transform sign;
    private List<Transform> m_PathNodes = new List<Transform>();
    private bool m_HaveUnlockMap = false;
    private int m_CurrentUnlockMap = 0;
    private int m_CurrentLv = 0;
    private int m_NextLv = 0;
    public Transform[] lvContainerPos;
    public Particle2DSystem activeParticle;
    private bool m_signMoving = false;
    private bool roadHadConner = true;

    public GroundScroll m_groundScroll;
    public ParticleSystem m_tapParticle;
    /// <summary>
    /// 星星
    /// </summary>
    public Transform[] m_stars;
    public Transform[] m_clicks;
    public Transform[] m_nodePoses;

    /// <summary>
    /// Highest played level index from the last ReloadState, used to place the unlock particle.
    /// </summary>
    protected int m_levelDone = -1;
    /// <summary>
    /// 灰色遮罩
    /// </summary>
    public Transform[] m_levelShadows;
    /// <summary>
    /// 解锁的锁
    /// </summary>
    public Transform[] m_charaterLocks;

    /// <summary>
    /// Entering from the home screen skips the reload here. StartAnim clears that flag, so later
    /// visits do reload.
    /// </summary>
    void Awake()
    {
        if (false == MapManager.isHomeEnter)
        {
            this.ReloadState();
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        this.OnInit();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public virtual void OnInit()
    {
        
    }

    /// <summary>
    /// 进入该界面初始化动画
    /// </summary>
    public virtual void OnStart()
    {
        
    }

    /// <summary>
    /// Records the level, zooms the container from 1 to 1.3, and moves the camera toward the
    /// level's node over 3 seconds. The camera is clamped to x between -13.5 and 5.57 and y between
    /// -1.44 and 1.47, so a node at x 8 puts the camera at 5.57. It then loads the scene and
    /// unblocks input.
    /// </summary>
    IEnumerator LoadNextLv()
    {
        UnlockManager.instance.SetCurrentLevel(m_nextLevelIndex);

        float score = 1.3f;
        Transform nextLvpos = m_nodePoses[m_nextLevelIndex];
        container.transform.localScale = Vector3.one * score;
        Vector3 nextLvPosFinal = new Vector3(nextLvpos.position.x, nextLvpos.position.y, 0);

        // The scale set just above is reset to 1, so the tween animates from 1 to 1.3.
        container.localScale = Vector3.one;
        container.DOScale(score, 3);

        float modifyDis = 0;
        float xLeft = -13.5f + modifyDis;
        float xRight = 5.57f + modifyDis;
        float yCenterTop = 1.47f;
        float yCenterBottom = -1.44f;

        Vector3 camPos = new Vector3(nextLvPosFinal.x, nextLvPosFinal.y, Camera.main.transform.position.z);
        if (camPos.x < xLeft)
        {
            camPos.x = xLeft;
        }
        if (camPos.x > xRight)
        {
            camPos.x = xRight;
        }
        if (camPos.y < yCenterBottom)
        {
            camPos.y = yCenterBottom;
        }
        if (camPos.y > yCenterTop)
        {
            camPos.y = yCenterTop;
        }

        Camera.main.transform.DOMove(camPos, 3, false);

        yield return new WaitForSeconds(3);

        this.GotoNextScene(m_nextLevelIndex);
        BlockLayer.Remove(0);
    }

    /// <summary>
    /// Maps indices 0 to 6 onto scenes "Lv1" to "Lv7". Any other index only logs.
    /// </summary>
    private void GotoNextScene(int index)
    {
        string[] loadStrings = new string[]
        {
            "Lv1",
            "Lv2",
            "Lv3",
            "Lv4",
            "Lv5",
            "Lv6",
            "Lv7",
            
        };

        if (index < 0 || index >= loadStrings.Length)
        {
            Debug.Log("####  GotoNextScene <- Error  ####");
            return;
        }

        Loading.Create(loadStrings[index], 1.0f);
    }

    /// <summary>
    /// Sets the unlock counter to 1, greys the nodes again and starts AnimState. The flag is
    /// cleared before AnimState checks it, since that check runs a frame later, after its
    /// zero-second wait.
    /// </summary>
    public void ResetProgress()
    {
        m_CurrentUnlockMap = 1;
        this.ReloadState();
        this.StartCoroutine(AnimState());
        m_HaveUnlockMap = false;
    }

    void PlayLevelNodeVoice(int index)
    {
    }

    /// <summary>
    /// 节点点击
    /// </summary>
    /// <param name="evt"></param>
    private void OnClick(SpriteLayerInputManager.TouchEvent evt)
    {
        // The level number is the object name after its sixth character. Names that don't parse,
        // or that give a number outside 1 to 8, are ignored.
        string name = evt.pointerOnObject.name.Substring(6);
        int touchIndex = -1;
        if (false == int.TryParse(name, out touchIndex)) return;
        if (touchIndex < 1 || touchIndex > 8)
        {
            return;
        }

        // For example, a parsed 3 gives level index 2 and voice clip 9.
        m_nextLevelIndex = touchIndex - 1;
        GameAudio.Instance.PlayVO(m_nextLevelIndex + 7);


        // A node with a MapTouchLock animates only when its OnClick returns true. Nodes without
        // one always animate.
        MapTouchLock tl = evt.pointerOnObject.GetComponent<MapTouchLock>();
        if (tl)
        {
            if (tl.OnClick())
            {
                this.StartCoroutine(ClickAnim(touchIndex));
            }
        }
        else
        {
            this.StartCoroutine(ClickAnim(touchIndex));
        }
    }

    /// <summary>
    /// Blocks input, stops auto-scroll, jumps the star and plays the tap particle at it. After 2
    /// seconds it loads the level; for node 8 it instead opens the purchase popup, unblocks input,
    /// and resumes auto-scroll when the popup closes.
    /// </summary>
    IEnumerator ClickAnim(int touchIndex)
    {
        BlockLayer.Show("BlockLayer2");
        m_groundScroll.StopAutoScroll();
        yield return new WaitForSeconds(0.15f);

        GameAudio.Instance.PlayCommonButton();
        Transform selectedNode = m_stars[touchIndex - 1];

        // The jump target differs from the start only by a tiny y offset, so the star lands almost
        // where it began.
        Vector3 posFinalStar = selectedNode.localPosition + new Vector3(0, 0.0002f, 0);
        if (selectedNode)
        {
            selectedNode.DOKill();
            selectedNode.DOLocalJump(posFinalStar, 1, 2, 2);
            m_tapParticle.transform.position = selectedNode.position;
            m_tapParticle.Play();
            //添加星星点击特效粒子
        }

        yield return new WaitForSeconds(2.0f);

        if (touchIndex == 8)
        {
            //内购页面
            var iapWorld = BasePopUp.Show<IapPopup>("IapPopup");
            iapWorld.onCloseEvent.AddListener(() =>
            {
                this.StartCoroutine(m_groundScroll.ScrollAuto());
            });
            BlockLayer.Remove();
        }
        else {
            this.StartCoroutine(LoadNextLv());
        }
    }

    /// <summary>
    /// Reads the unlocked level, forces it to the last node index in unlock-all test mode, floors
    /// it at 0, and greys every star after it. Starting at playedLevel + 1 keeps the index at 1 or
    /// more, which the shadow lookup at index - 1 needs. With played level 2 and eight stars,
    /// indices 3 to 6 turn grey and index 7 is left as it is.
    /// </summary>
    public void ReloadState()
    {
        int playedLevel = UnlockManager.instance.GetUnlockMapLevel();

        if (MapManager.Instance.m_testStep == MapManager.TestStep.LevelUnlockAll)
        {
            playedLevel = (m_levelNodes.Length - 1);
        }
        if (playedLevel < 0) playedLevel = 0;
        m_levelDone = playedLevel;
        Debug.Log("####  had played level = " + playedLevel + "  ####");
        Debug.Log("####  active level node to : " + (playedLevel + 1) + "  ####");

        //得到最高能到多少关，然后把暗的设置暗
        for (int i = playedLevel + 1; i < m_stars.Length; i++)
        {
            this.InActiveLevelNode(i);
        }
    }

    /// <summary>
    /// Greys the star, disables its click collider and shows its shadow; shadows are offset by one,
    /// so star i uses shadow i - 1. It does nothing when all levels are unlocked, and star 7 is
    /// never greyed here.
    /// </summary>
    void InActiveLevelNode(int index)
    {
        if (UnlockManager.instance.GetUnlockAllLevel())
        {
            return;
        }

        //第7关可以A了解
        if (index == 7)
        {
            return;
        }

        m_stars[index].GetComponent<SpriteRenderer>().color = new Color(0.47058824f, 0.47058824f, 0.47058824f);
        m_clicks[index].GetComponent<Collider2D>().enabled = false;
        m_levelShadows[index - 1].gameObject.SetActive(true);
    }

    /// <summary>
    /// Reverses InActiveLevelNode: full-white star, click enabled, shadow hidden.
    /// </summary>
    void ActiveLevelNode( int index)
    {
        m_stars[index].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1);
        m_clicks[index].GetComponent<Collider2D>().enabled = true;
        m_levelShadows[index - 1].gameObject.SetActive(false);
    }

    /// <summary>
    /// 重置地图状态
    /// </summary>
    public void ResetMapState()
    {
        Debug.Log("####  Reset Map state  ####");
        UnlockManager.instance.ResetMapLevel();
        this.ReloadState();
    }

    /// <summary>
    /// 第一次进入动画
    /// </summary>
    /// <returns></returns>
    IEnumerator AnimState()
    {
        yield return new WaitForSeconds(0.0f);
        if (m_HaveUnlockMap)
        {
            yield return new WaitForSeconds(0.5f);
        }

    }

    bool IsFirstState()
    {
        return false;
    }

    /// <summary>
    /// After a 0.5-second pause, a home entry scrolls left over 3 seconds and clears the home flag.
    /// Otherwise it plays the unlock particle and sound at the star of m_levelDone, when that index
    /// is in range, and starts auto-scrolling.
    /// </summary>
    public IEnumerator StartAnim()
    {
        yield return new WaitForSeconds(0.5f); //营造仪式感
        if (MapManager.isHomeEnter)
        {
            this.StartCoroutine(m_groundScroll.ScrollToLeft(3.0f));
            MapManager.isHomeEnter = false;
        }
        else {
            if (m_levelDone >= 0 && m_levelDone < m_stars.Length)
            {
                Transform selectedNode = m_stars[m_levelDone];
                MapManager.Instance.m_unlockParticle.transform.position = selectedNode.position;

                MapManager.Instance.m_unlockParticle.Play();
                GameAudio.Instance.PlayToolComplete();
            }
            this.StartCoroutine(m_groundScroll.ScrollAuto());
        }
        yield return new WaitForSeconds(0.5f);

        bool isFirstState = this.IsFirstState();
    }

    /// <summary>
    /// Reactivates stars 1 to 6, the range ReloadState can grey.
    /// </summary>
    public void UnlockLevels()
    {
        for (int i = 1; i < 7; i++)
        {
            this.ActiveLevelNode(i);
        }
    }

    /// <summary>
    /// 解锁角色
    /// </summary>
    public void UnlockCharater()
    {
        // Unlocks each character lock that carries a UITouchLock; other locks are skipped.
        for (int i = 0; i < m_charaterLocks.Length; i++)
        {
            UITouchLock tl = m_charaterLocks[i].GetComponent<UITouchLock>();
            if (tl)
            {
                tl.Unlock();
            }
        }
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// Restarts the ground auto-scroll.
    /// </summary>
    void aww()
    {
        this.StartCoroutine(m_groundScroll.ScrollAuto());
    }
}
