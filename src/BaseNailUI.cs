/*
 * Slides the tool tray horizontally with DOTween. Showing moves its anchored x to 250 with an
 * overshooting ease, hiding moves it to 710, each over 0.5 seconds with a slide sound.
 */
using UnityEngine;
using DG.Tweening;

/**
*  美甲工具面板
*/
public class BaseNailUI : BaseSalonUI
{
    /// <summary>
    /// 美甲自身
    /// </summary>
    public BaseNailView m_nailView;
    /// <summary>
    /// 盒子
    /// </summary>
    public RectTransform m_plate;

    /// <summary>
    /// 显示托盘表现
    /// </summary>
    public void ShowPlate()
    {
        if (null == m_plate)
        {
            return;
        }

        // Stops any running tray tween, so a show can cut off a hide midway and the other way
        // round.
        m_plate.DOKill();
        GameAudio.Instance.PlaySlideIn(0.3f);
        m_plate.DOAnchorPosX(250, 0.5f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// 隐藏托盘表现
    /// </summary>
    public void HidePlate()
    {
        if (null == m_plate)
        {
            return;
        }

        m_plate.DOKill();
        GameAudio.Instance.PlaySlideIn(0.3f);
        m_plate.DOAnchorPosX(710, 0.5f);
    }
}
