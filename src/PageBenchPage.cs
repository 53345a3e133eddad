/*
 * Per-page component that carries block size and index values set in the Inspector; its lifecycle
 * methods are empty, so the public fields are its whole use.
 */
using UnityEngine;

public class PageBenchPage : MonoBehaviour
{
    //scroll
    private Vector3 prePos;

    public float m_blockWidth = 570f;
    public float m_blockHeight = 100f;
    public int m_blockIndex = -1;
    public int m_sortIndex = -1;

    private bool m_isDown;
    private float m_preTouchTime;
    /// <summary>
    /// A LayerMask of -1 has every bit set, so it includes all layers.
    /// </summary>
    private LayerMask m_mask = -1;
    private System.Action m_touchDownAction;
    private System.Action m_touchMoveAction;
    private System.Action m_touchUpAction;


    void Awake()
    {

    }
    void Start()
    {
    }
}
