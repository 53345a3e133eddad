/*
 * Holds Inspector references to the bench pages and the content RectTransform. Its only behaviour
 * is in Start, which queries Native2dScreenUtil for the screen width and writes it to the log.
 */
using UnityEngine;
using DG.Tweening;

public class PageBenchController : MonoBehaviour
{
    public PageBenchPage[] m_pages;
    public RectTransform m_content;

    //scroll
    private Vector3 prePos;
    private bool m_isDown;
    //滑动加速
    private float m_dragMoveDamp;
    private Vector3 m_screenPosition = new Vector3();
    private Vector2 m_currentPosition = new Vector2();
    private float m_dragOffset = 0f;

    private float m_containerY;

    private float m_scrollPosX = 0f;


    void Awake()
    {

    }
    void Start()
    {
        float ww = Native2dScreenUtil.GetScreenWidth();
        Debug.Log("####  ww  ####" + ww);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
