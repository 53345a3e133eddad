/*
 * Flashes a sprite at random intervals. Awake picks a start delay of 1–3 s and an end delay of 3–4
 * s once per instance. Start builds an endless sequence: wait, show for 0.5 s, hide, wait. Each
 * loop replays the whole sequence, so a start delay of 2 s and an end delay of 3.5 s give one
 * flash every 6 s.
 */
using UnityEngine;
using DG.Tweening;

public class HomeRandomAnim : MonoBehaviour
{
    private SpriteRenderer m_sr;
    private float m_startDelayTime;
    private float m_endDelayTime;

    private void Awake()
    {
        m_sr = GetComponent<SpriteRenderer>();
        m_startDelayTime = Random.Range(1f, 3f);
        m_endDelayTime = Random.Range(3f, 4f);
    }

    private void Start()
    {
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(m_startDelayTime);
        sequence.AppendCallback(() =>
        {
            m_sr.enabled = true;
        });
        sequence.AppendInterval(0.5f);
        sequence.AppendCallback(() =>
        {
            m_sr.enabled = false;
        });
        sequence.AppendInterval(m_endDelayTime);
        sequence.SetLoops(-1);
        // Tagging the sequence with this component lets DOKill in OnDestroy find it.
        sequence.SetTarget(this);
        sequence.Play();
    }

    private void OnDestroy()
    {
        // The endless loop is killed with the sprite it flashes.
        this.DOKill();
    }
}
