/*
 * Animates a cover sprite's height between zero and the height of m_fromSprite over m_animTime
 * seconds. Go empties the cover and grows it, while Back fills it and shrinks it. Update advances
 * m_size each frame while m_running is set. m_beginAction fires when a run starts and m_endAction
 * when it stops.
 */
using UnityEngine;
using System;

public class MapTreePath : MonoBehaviour {

    public SpriteRenderer m_fromSprite;
    public SpriteRenderer m_fromCoverSprite;

    private bool m_running;
    private float m_begin_time;
    private float m_allHeight;
    private Vector2 m_size;
    private float m_speed;

    public float m_animTime = 2f;
    private bool m_isGo = true;

    public Action m_beginAction;
    public Action m_endAction;

    #region Awake
    void Awake() {
    }
    #endregion

    #region Start
    void Start() {
    }
    #endregion

    #region Update
    void Update() {
        if (!m_running) {
            return;
        }
        // A run stops on elapsed time, not on reaching a limit. The clamps below keep the height
        // between 0 and full.
        if (Time.time - m_begin_time > m_animTime) {
            StopAnim();
            return;
        }
        if (m_isGo) {
            m_size.y += m_speed*Time.deltaTime;
            if (m_size.y>m_allHeight) {
                m_size.y = m_allHeight;
            }
        } else {
            m_size.y -= m_speed*Time.deltaTime;
            if (m_size.y<0) {
                m_size.y = 0;
            }
        }
        UpdateHeight();
    }
    #endregion

    private void UpdateHeight() {
        // Setting size changes the drawn area only when the renderer uses Sliced or Tiled draw
        // mode.
        m_fromCoverSprite.size = m_size;
    }

    private void StartAnim() {
        m_running = true;
        m_begin_time = Time.time;
        if (m_beginAction!=null) {
            m_beginAction();
        }
    }

    private void StopAnim() {
        m_running = false;
        if (m_endAction!=null) {
            m_endAction();
        }
    }

    public void Go() {
        m_isGo = true;
        SetEmpty();
        StartAnim();
    }

    public void Back() {
        SetFull();
        m_isGo = false;
        StartAnim();
    }

    public void SetFull() {
        InitSpriteDef();
        m_size.y = m_allHeight;
        m_fromCoverSprite.size = m_size;
    }

    public void SetEmpty() {
        InitSpriteDef();
        m_size.y = 0;
        m_fromCoverSprite.size = m_size;
    }

    private void InitSpriteDef() {
        m_allHeight = m_fromSprite.bounds.size.y;
        m_size = m_fromSprite.bounds.size;
        // The constant rate makes a full sweep take m_animTime: a height of 4 with m_animTime 2
        // grows 2 units per second. Bounds are in world space, so the current scale is included.
        m_speed = m_allHeight/m_animTime;
    }

}
