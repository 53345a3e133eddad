/*
 * Process-wide singleton that counts how many distinct transforms have been marked done.
 * ResetCount creates and clears the list of marked transforms, so it must run before the first
 * AddTo or MarkTo. Both of those methods skip a transform already in the list. AddTo also plays a
 * sound and attaches an animated tick object, while MarkTo only counts.
 */
using UnityEngine;
using System.Collections.Generic;

using DG.Tweening;

public class TickController
{
    private static TickController uniqueInstance;
    // 数量
    private int m_tickCount;

    // 装备的物体
    private List<Transform> m_attachTools;

    private TickController() { }

    public static TickController Instance
    {
        get
        {
            // Created on first access, not on load.
            if (uniqueInstance == null)
            {
                uniqueInstance = new TickController();
            }
            return uniqueInstance;
        }
    }

    public void ResetCount()
    {
        if (null == m_attachTools)
        {
            m_attachTools = new List<Transform>();
        }

        m_attachTools.Clear();
        m_tickCount = 0;
    }

    public int GetCount()
    {
        return this.m_tickCount;
    }

    /// <summary>
    /// Returns false for a transform already recorded, which keeps the count at one per parent no
    /// matter how often it is marked.
    /// </summary>
    private bool AttachTick(Transform parent)
    {
        for (int i = 0; i < m_attachTools.Count; i++)
        {
            if (parent == m_attachTools[i])
            {
                return false;
            }
        }
        m_attachTools.Add(parent);
        return true;
    }

    public void AddTo(Transform parent)
    {
        if (!AttachTick(parent))
        {
            return;
        }
        GameAudio.Instance.PlayToolTick();
        // A prefab named Tick is loaded from Resources and instantiated as a child, placed at the
        // parent's local origin with unit scale.
        Transform tick = GameObject.Instantiate<Transform>(Resources.Load<Transform>("Tick"));
        tick.transform.SetParent(parent);
        tick.transform.localScale = Vector3.one;
        tick.transform.localPosition = Vector3.zero;

        Sequence sequence = DOTween.Sequence();
        // Local scale is exactly 1 here, so the tick pulses to 1.2 and back to 1 over 0.4 s in
        // total.
        sequence.Append(tick.DOScale(tick.localScale.x + 0.2f, 0.2f));
        sequence.Append(tick.DOScale(tick.localScale.x, 0.2f));
        sequence.Play();

        m_tickCount++;
    }

    public void MarkTo(Transform parent)
    {
        if (!AttachTick(parent))
        {
            return;
        }
        // Counts the parent like AddTo but with no sound or tick object.
        m_tickCount++;
    }

}
