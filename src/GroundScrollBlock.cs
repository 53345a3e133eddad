/*
 * Makes one background block touchable. Awake gives it a box collider spanning its width rightward
 * from its pivot, and Update raycasts the mouse against the GroundScrollLayer mask each frame. A
 * press or drag over this block, and a release after such a press, go to callbacks that
 * GroundScroll installs. Input is ignored while two or more touches are down. m_sortIndex is
 * written by GroundScroll when it reorders blocks.
 */
using UnityEngine;
/// <summary>
/// Scoll背景块
/// </summary>
public class GroundScrollBlock : MonoBehaviour
{
    /// <summary>
    /// 大小参数(寬度最關鍵是要等於場景大小省的計算)
    /// </summary>
    public float m_blockWidth = 5.12f;
    public float m_blockHeight = 10.24f;

    /// <summary>
    /// 識別自己
    /// </summary>
    public int m_blockIndex = -1;

    /// <summary>
    /// 當前位置的編號
    /// </summary>
    public int m_sortIndex = -1;

    /// <summary>
    /// 判定層
    /// </summary>
    LayerMask m_mask = -1;


    Vector3 prePos;
    bool m_isDown;//按下状态

    /// <summary>
    /// 按下時間
    /// </summary>
    private float m_preTouchTime = 0;

    private System.Action m_touchDownAction;
    private System.Action m_touchMoveAction;
    private System.Action m_touchUpAction;

    #region 初始化
    private void Awake()
    {
        //編輯onclick用的
        BoxCollider2D collider = gameObject.AddComponent<BoxCollider2D>();
        // Offsetting by half the width puts the collider's left edge at the pivot, so it covers
        // local x 0 to m_blockWidth, matching how GroundScroll lays blocks side by side.
        collider.offset = new Vector2(m_blockWidth / 2, 0);
        collider.size = new Vector2(m_blockWidth, m_blockHeight);
        m_mask = LayerMask.GetMask("GroundScrollLayer");
    }

    void Start()
    {

    }

    public void SetSort(int index)
    {
        m_sortIndex = index;
    }
    #endregion

    private void Update()
    {

        //程式控制雙點觸控不滑動
        if (Input.touchCount < 2)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Press and move are forwarded only while the pointer is over this block; the
                // touch-up goes from the block that took the press, wherever the release falls.
                if (IsInputHit())
                {
                    OnTouchDown();
                }
            }

            if (Input.GetMouseButton(0))
            {
                if (IsInputHit())
                {
                    OnTouchMove();
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                if (m_isDown)
                {
                    OnTouchUp();
                }
            }
        }
    }

    private bool IsInputHit()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit2D hitInfo = Physics2D.Raycast(ray.origin, ray.direction, 10, m_mask);
        // True only when the first collider hit on the mask belongs to this block, so overlapping
        // blocks do not both react.
        if (hitInfo && hitInfo.collider.gameObject == this.gameObject)
        {
            return true;
        }
        return false;
    }

    public void SetTouchDownAction(System.Action action)
    {
        m_touchDownAction = action;
    }
    public void SetTouchMoveAction(System.Action action)
    {
        m_touchMoveAction = action;
    }
    public void SetTouchUpAction(System.Action action)
    {
        m_touchUpAction = action;
    }

    void OnTouchDown()
    {
        // Set here and cleared on release; a release while it is false is ignored.
        m_isDown = true;
        if (m_touchDownAction != null)
            m_touchDownAction();
    }

    void OnTouchMove()
    {
        if (m_touchMoveAction != null)
            m_touchMoveAction();
    }

    void OnTouchUp()
    {
        m_isDown = false;
        if (m_touchUpAction != null)
            m_touchUpAction();
    }
}
