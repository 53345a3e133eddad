/*
 * Slides a plate panel sideways with DOTween, and does nothing when m_plate is unset. ShowPlate
 * moves its anchored x to 250 with an OutBack overshoot, and HidePlate moves it to 710.
 */
using DG.Tweening;

public class BaseSpaUI : BaseSalonUI
{
	public BaseSpaView m_spaView;
	public UnityEngine.RectTransform m_plate;

	public override void OnInit()
	{
		base.OnInit();
	}

	public void ShowPlate()
	{
		if (null == this.m_plate)
		{
			return;
		}
		// Running tweens are killed first, so a show and a hide never animate at the same time.
		this.m_plate.DOKill(false);
		GameAudio.Instance.PlaySlideIn(0.3f);
		this.m_plate.DOAnchorPosX(250f, 0.5f, false).SetEase(Ease.OutBack);
	}

	public void HidePlate()
	{
		if (null == this.m_plate)
		{
			return;
		}
		this.m_plate.DOKill(false);
		GameAudio.Instance.PlaySlideIn(0.3f);
		this.m_plate.DOAnchorPosX(710f, 0.5f, false);
	}
}
