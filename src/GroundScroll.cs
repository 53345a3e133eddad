/*
 * Scrolls a horizontal background container made of GroundScrollBlock children. Each block passes
 * its press, drag and release to this component through callbacks wired in Awake. A drag pulls the
 * container toward the finger, and a release turns swipe speed into a boost for the automatic
 * scroll that Update applies every frame. Unless m_loop is set, every position is clamped between
 * m_minPosX and m_maxPosX, which Start derives from the screen edges along with seven level
 * positions. Touch and auto scroll only act while m_autoScroll is true: ScrollAuto and
 * ScrollToLeft turn it on, and the SetPostion methods and StopAutoScroll turn it off.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lv1 背景滚动
/// </summary>
public class GroundScroll : MonoBehaviour
{
    public GroundScrollBlock[] m_blocks;
    public Transform m_container;
    /// <summary>
    /// Sum of every block's m_blockWidth, built in Awake. ResetBlockPosition wraps the container
    /// offset by it, so with no blocks it stays 0, the wrap yields NaN and no block ever matches.
    /// </summary>
    private float m_containerWidth = 0f;
    public LayerMask m_mask = 1 << 8;

    /// <summary>
    /// Pointer position at press; OnTouchUp measures swipe distance and direction from it.
    /// </summary>
    Vector3 prePos;
    bool m_isDown;//按下状态

    /// <summary>
    /// 滚动区域
    /// </summary>
    public float m_scrollWidth = 5.12f;
    public float m_scrollHeight = 10.24f;

    /// <summary>
    /// 背景块宽度（场景缩放后的数值）
    /// </summary>
    private float m_blockWidth = 5.12f;

    /// <summary>
    /// 移动方向
    /// </summary>
    private int m_direction = 1;

    /// <summary>
    /// 滚动速度
    /// </summary>
    public float m_deltaScrollDistance = 0.4f;
    /// <summary>
    /// 滚动速度最小值
    /// </summary>
    private float m_deltaScrollDistanceMin = 0.4f;
    /// <summary>
    /// 滚动速度最大值
    /// </summary>
    private float m_deltaScrollDistanceMax = 8f;

    /// <summary>
    /// 是否停止滚动
    /// </summary>
    private bool m_stopUpdate = true;

    /// <summary>
    /// 第一次进来背景默认位置
    /// </summary>
    private int m_bgPosIndex = -1;

    #region 手指控制
    public RectTransform canvas; //画布的组件，用來取得整個UI的寬高
    /// <summary>
    /// Lerp factor for dragging: 0.3 at press, raised by 0.01 per move until it reaches 1.
    /// </summary>
    private float m_dragMoveDamp;
    private Vector3 m_screenPosition;
    private Vector3 m_currentPosition;
    private Vector3 m_dragOffset; //計算觸控點與控制Cube間的位移差異
    /// <summary>
    /// Drag and scroll bounds, set in Start; with no canvas both stay 0.
    /// </summary>
    private float m_minPosX;
    private float m_maxPosX;
    #endregion

    //Map部分
    //地图坐标
    public Transform[] m_scrollPosTFs;
    private float m_preTouchTime = 0;
    /// <summary>
    /// Container x for levels 1 to 7, filled in Start; SetPostionToLv reads entry index - 1.
    /// </summary>
    private float[] m_lvScrollPoses = new float[7];
    /// <summary>
    /// Tracked container x that AutoMoveUpdate advances each frame; drags and the SetPostion
    /// methods resync it to the container's actual x.
    /// </summary>
    private float m_scrollPosX = 0;

    public Transform[] m_block;
    private bool m_autoScroll = false;
    private Sequence m_touchUpSeq;
    /// <summary>
    /// Enables ResetBlockPosition; set when the container is jumped to the right edge or to a level
    /// position.
    /// </summary>
    private bool m_startAutoResetPos = false;

    /// <summary>
    /// When true, bounds are not enforced and Update recycles blocks so the background wraps.
    /// </summary>
    public bool m_loop = false;

    #region 滚动初始化以及控制
    /// <summary>
    /// Wires every block's touch callbacks to this component and totals their widths, so m_blocks
    /// must already be assigned when the component wakes.
    /// </summary>
    private void Awake()
    {
        foreach (var item in m_blocks)
        {
            item.SetTouchDownAction(() =>
            {
                OnTouchDown();
            });
            item.SetTouchMoveAction(() =>
            {
                OnTouchMove();
            });
            item.SetTouchUpAction(() =>
            {
                OnTouchUp();
            });
            m_containerWidth += item.m_blockWidth;
        }
    }

    /// <summary>
    /// Only records state; the container starts moving on the first move. The offset keeps the grab
    /// point under the finger, so the container's origin does not snap to the pointer.
    /// </summary>
    void OnTouchDown()
    {
        if (!m_autoScroll)
            return;
        prePos = Input.mousePosition;
        m_preTouchTime = Time.time;
        m_dragMoveDamp = 0.3f;
        m_currentPosition = m_container.position;
        m_dragOffset = m_container.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
    }

    void OnTouchMove()
    {
        if (!m_autoScroll)
            return;
        // The factor climbs from 0.3 by 0.01 per move call, so after about 70 moves the container
        // tracks the finger exactly instead of easing toward it.
        if (m_dragMoveDamp < 1f)
        {
            m_dragMoveDamp += 0.01f;
        }
        Vector3 v3 = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
        m_currentPosition = Camera.main.ScreenToWorldPoint(v3);
        m_currentPosition += m_dragOffset;
        // Clamp before lerping so the container never eases past the bounds unless looping.
        m_currentPosition = CheckDragPositionX(m_currentPosition);
        m_container.position = Vector3.Lerp(m_container.position, m_currentPosition, m_dragMoveDamp);
        // Resync so auto scroll continues from where the drag left off.
        m_scrollPosX = m_container.position.x;
    }

    void OnTouchUp()
    {
        if (!m_autoScroll)
            return;
        Vector3 v3 = Input.mousePosition;
        Vector2 v2 = v3 - prePos;
        // A rightward swipe gives direction -1, and AutoMoveUpdate subtracts speed times
        // direction, so the container then drifts right. The direction is set before the 40-pixel
        // check, so a short swipe still flips it without a speed boost.
        if (v2.x > 0)
        {
            m_direction = -1;
        }
        else
        {
            m_direction = 1;
        }

        float t = Time.time;
        float timespan = t - m_preTouchTime;

        // Swipes under 40 pixels horizontally leave the speed unchanged.
        if (Mathf.Abs(v2.x) < 40)
            return;
        float speed = v2.x / timespan;
        speed = Mathf.Abs(speed);

        float limitScrollSpeed = 0;

        float targetSpeed = 3000;

        float distance = 0;
        float transSpeed = m_deltaScrollDistanceMax - m_deltaScrollDistanceMin;
        // Scales pointer speed linearly so that 3000 pixels per second uses the full 7.6 boost
        // range. Example: 150 pixels in 0.1 s is 1500 px/s, giving distance 3.8 and speed 4.2.
        // Anything at or above 3000 px/s, including a zero timespan that gives infinity, is capped
        // at 8.
        distance = transSpeed / targetSpeed * speed;
        if (distance > transSpeed)
            distance = transSpeed;
        m_deltaScrollDistance = m_deltaScrollDistanceMin + distance;
    }
    #endregion

    /// <summary>
    /// m_maxPosX puts the container at the screen's left edge. m_minPosX is the screen's right edge
    /// minus m_scrollWidth times the canvas x scale times 100. Without a canvas, both bounds and
    /// all level positions stay 0.
    /// </summary>
    private void Start()
    {
        if (canvas)
        {
            //初始化一个最大最小屏幕位置
            m_maxPosX = Native2dScreenUtil.GetScreenBottomLeft().x;

            m_minPosX = Native2dScreenUtil.GetScreenBottomRight().x - m_scrollWidth * canvas.localScale.x * 100;

            for (int i = 0; i < 7; i++)
            {
                if (i == 0)
                {
                    //position to far left
                    m_lvScrollPoses[i] = m_maxPosX;
                }
                else
                {
                    // Level i is reached by shifting the container left by how far its marker sits
                    // right of level 1's marker. Example: markers at local x 0 and 6 give
                    // m_maxPosX - 6. Needs at least seven markers.
                    m_lvScrollPoses[i] = m_maxPosX + ((m_scrollPosTFs[0].localPosition.x) - (m_scrollPosTFs[i].localPosition.x));
                }
            }
        }
    }

    public void SetPostionToRight()
    {
        Debug.Log("####  ste postion to right  ####");
        // Jumps without a tween and pauses auto scroll; a later ScrollAuto or ScrollToLeft
        // restarts it.
        m_container.position = new Vector3(m_minPosX, 0, 0);
        m_scrollPosX = m_container.position.x;
        m_autoScroll = false;
        m_startAutoResetPos = true;
    }

    public void SetPostionToLeft()
    {
        // Unlike the other jumps, this leaves m_startAutoResetPos as it is.
        m_container.position = new Vector3(m_maxPosX, 0, 0);
        m_scrollPosX = m_container.position.x;
        m_autoScroll = false;        
    }

    public void SetPostionToLv(int index)
    {
        Debug.Log("#### " + " SetPostionToLv " + " ####" + index);
        // Level numbers are 1-based; anything outside 1 to 7 falls back to level 1.
        if (index > 7)
        {
            index = 1;
        }
        if (index <= 0 || index > 7)
        {
            index = 1;
        }
        Debug.Log("####  set postion to lv  ####");
        var targetX = m_lvScrollPoses[index - 1];
        Debug.Log("####  xxxx  ####" + targetX);
        m_container.position = new Vector3(targetX, 0, 0);
        m_scrollPosX = m_container.position.x;
        m_autoScroll = false;
        m_startAutoResetPos = true;
    }

    /// <summary>
    /// Coroutine that resumes auto scroll one second after it is started.
    /// </summary>
    public IEnumerator ScrollAuto()
    {
        yield return new WaitForSeconds(1);
        m_autoScroll = true;
        m_stopUpdate = false;
    } 

    public IEnumerator ScrollToLeft(float aTime = 2f)
    {
        // Input is blocked for the tween's duration and released once the container reaches
        // m_maxPosX.
        BlockLayer.Show("BlockLayer2");
        m_autoScroll = false;
        yield return m_container.DOMove(new Vector3(m_maxPosX, m_container.position.y, 0), aTime).SetEase(Ease.Linear).WaitForCompletion();
        // Resync after the tween so auto scroll continues from the left edge rather than from a
        // stale x.
        m_scrollPosX = m_container.position.x;
        BlockLayer.Remove();
        m_autoScroll = true;
        m_stopUpdate = false;
    }

    public void ScrollLeft()
    {
    }

    void Update()
    {
        // Blocks are recycled before the auto-scroll step, so the reposition uses the previous
        // frame's container offset.
        if (m_loop)
        {
            ResetBlockPosition();
        }
        AutoMoveUpdate();
    }

    void AutoMoveUpdate()
    {
        // The boost decays by 0.05 per frame, not per second, so from the maximum of 8 it takes
        // 152 frames to return to 0.4. The floor below then catches any overshoot from the last
        // subtraction.
        if (m_autoScroll)
        {
            if (m_deltaScrollDistance > m_deltaScrollDistanceMin)
            {
                m_deltaScrollDistance -= 0.05f;
            }
            if (m_deltaScrollDistance < m_deltaScrollDistanceMin)
            {
                m_deltaScrollDistance = m_deltaScrollDistanceMin;
            }
            m_scrollPosX -= m_deltaScrollDistance * Time.deltaTime * m_direction;
            Vector3 pos = new Vector3(m_scrollPosX, m_container.position.y, 0);
            // The clamped position has y and z forced to 0.
            pos = CheckDragPositionX(pos);
            m_container.position = pos;
        }
    }

    public void StopAutoScroll()
    {
        m_autoScroll = false;
        m_stopUpdate = true;
    }

    /// <summary>
    /// 重置背景位置
    /// </summary>
    void ResetBlockPosition()
    {
        if (!m_startAutoResetPos)
        {
            return;
        }

        float scale = 1;

        float x = 0;
        float y = 0;

        x = m_container.localPosition.x;

        // Wrap the offset into [0, m_containerWidth). C# % keeps the sign, so a negative offset
        // needs the width added. Example: with 4 blocks of 5.12 (width 20.48), x = -3 becomes
        // 17.48.
        x = x % m_containerWidth;
        if (x < 0)
        {
            x += m_containerWidth * scale;
        }

        for (int i = 0; i < m_blocks.Length; i++)
        {
            float init_blockX = i * m_blockWidth + y;
            float init_blockedX = init_blockX + m_blockWidth;
            // Work only happens when x crosses into a different block than last time, so most
            // frames fall through the scan.
            if (x >= init_blockX && x < init_blockedX
                && m_bgPosIndex != i)
            {
                m_bgPosIndex = i;

                int totalIndex = m_blocks.Length;
                // Sort indexes rotate so block (totalIndex - i) wrapped gets totalIndex/2: x is the
                // container's own offset, so the view sees the point at -x, over that block. With 4
                // blocks and i = 1, block j gets (j - 1) wrapped, so block 3 gets 2.
                int centerIndex = i - totalIndex / 2;

                int newIndex;
                for (int j = 0; j < m_blocks.Length; j++)
                {
                    newIndex = centerIndex + j;

                    if (newIndex < 0)
                        newIndex = newIndex + totalIndex;

                    if (newIndex >= totalIndex)
                        newIndex = newIndex - totalIndex;

                    m_blocks[j].SetSort(newIndex);
                }

                // Find the block that received the middle sort index; it stays put and the others
                // are laid out around it.
                int centerBlock = -1;
                for (int j = 0; j < m_blocks.Length; j++)
                {
                    if (m_blocks[j].m_sortIndex == (totalIndex / 2))
                    {
                        centerBlock = j;
                        break;
                    }
                }

                int baseblockIndex = centerBlock;
                var baseBlockX = m_blocks[baseblockIndex].transform.localPosition.x;
                for (int j = 0; j < m_blocks.Length; j++)
                {
                    if (j != baseblockIndex)
                    {
                        var block = m_blocks[j];
                        // Each other block is placed by its sort distance from the centre block.
                        // In the 4-block case block 3 stays put, block 0 goes one width right of
                        // it, block 2 one width left and block 1 two widths left.
                        ResetBlockPos(block, baseBlockX, block.m_sortIndex - m_blocks[baseblockIndex].m_sortIndex);
                    }
                }

                break;
            }

        }
    }
    void ResetBlockPos(GroundScrollBlock block, float refX, int refIndex)
    {
        Vector3 v3 = block.transform.localPosition;
        v3.x = refX + refIndex * m_blockWidth;
        block.transform.localPosition = v3;
    }

    /// <summary>
    /// Clamps x to the bounds unless looping; y and z are always dropped to 0.
    /// </summary>
    private Vector3 CheckDragPositionX(Vector3 pos)
    {
        Vector3 v3 = new Vector3(pos.x, 0, 0);
        if (!m_loop)
        {
            if (v3.x > m_maxPosX)
            {
                v3 = new Vector3(m_maxPosX, v3.y, v3.z);
            }
            if (v3.x < m_minPosX)
            {
                v3 = new Vector3(m_minPosX, v3.y, v3.z);
            }
        }

        return v3;
    }
}
