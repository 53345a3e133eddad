/*
 * Drives one numbered node on the map road. SetNodeState swaps the badge sprite under m_num, tints
 * its "num" child and turns the node's 2D collider on or off. ClickAnim squashes and stretches the
 * node and moves MapManager's shared particle onto it. SetNodeState never writes m_state.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Map road node.
/// </summary>

public class MapRoadNode : MonoBehaviour {
    public enum State {
        Gray,
        UnPlay,
        Played
    }

    public State m_state;
    /// <summary>
    /// The map status gray.
    /// </summary>
    public Sprite mapStatusGray;
    public Sprite mapStatusUnPlayed;
    public Sprite mapStatusPlayed;

    public Transform m_num;
    #region Awake
    void Awake() {
    }
    #endregion


    #region Node state
    /// <summary>
    /// A value outside the three enum members matches no case and leaves the node unchanged.
    /// </summary>
    public void SetNodeState(State state) {
        switch (state) {
        case State.Gray:
            SetGrayState();
            break;
        case State.UnPlay:
            SetUnPlayState();
            break;
        case State.Played:
            SetPlayedState();
            break;
        }
    }
    /// <summary>
    /// Sets the valid anim.
    /// </summary>
    public void SetValidAnim() {
        // This gives the same result as SetUnPlayState: the collider is on, the unplayed badge
        // shows, and the number gets the pinkish-red tint.
        GetComponent<Collider2D>().enabled = true;
        m_num.GetComponent<SpriteRenderer>().sprite = mapStatusUnPlayed;
        // m_num needs a direct child named "num" with a SpriteRenderer. Transform.Find returns
        // null otherwise, and the GetComponent call throws.
        SpriteRenderer text = m_num.Find("num").GetComponent<SpriteRenderer>();
        text.color = new Color32(217, 0, 93, 255);
    }

    void SetGrayState() {
        // Only the gray state disables the collider; the other states turn it back on.
        GetComponent<Collider2D>().enabled = false;
        m_num.GetComponent<SpriteRenderer>().sprite = mapStatusGray;
        SpriteRenderer text = m_num.Find("num").GetComponent<SpriteRenderer>();
        text.color = new Color32(134, 134, 134, 255);
    }

    void SetUnPlayState() {
        GetComponent<Collider2D>().enabled = true;
        m_num.GetComponent<SpriteRenderer>().sprite = mapStatusUnPlayed;
        SpriteRenderer text = m_num.Find("num").GetComponent<SpriteRenderer>();
        text.color = new Color32(217, 0, 93, 255);
    }

    void SetPlayedState() {
        GetComponent<Collider2D>().enabled = true;
        m_num.GetComponent<SpriteRenderer>().sprite = mapStatusPlayed;
        SpriteRenderer text = m_num.Find("num").GetComponent<SpriteRenderer>();
        text.color = new Color32(46, 113, 226, 255);
    }
    #endregion
    public void ClickAnim() {
        Transform targetTf = transform;

        Sequence seq = DOTween.Sequence();
        Vector3 defaultScale = new Vector3(1, 1, 1);
        float v = 0.13f;
        float time = 0.5f;
        // The scales are fixed around (1,1,1), not the current scale. With v = 0.13 and time =
        // 0.5, the node reaches (1.13, 0.87) in 0.125 s, then (0.87, 1.13) in 0.125 s, then
        // returns to 1 in about 0.167 s.
        seq.Append(targetTf.DOScale(new Vector3(defaultScale.x + v, defaultScale.y - v, 1), time / 4));
        seq.Append(targetTf.DOScale(new Vector3(defaultScale.x - v, defaultScale.y + v, 1), time / 4));
        seq.Append(targetTf.DOScale(new Vector3(defaultScale.x, defaultScale.y, 1), time / 3));
        seq.Play();

        // The single particle from MapManager is moved here before playing, so a later click
        // elsewhere moves it away again.
        MapManager.Instance.togetherParticle.transform.position = targetTf.position;
        MapManager.Instance.togetherParticle.Play();
    }
}
