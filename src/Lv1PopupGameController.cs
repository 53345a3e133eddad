/*
 * Shows the hair style selection popup. On start it resets the scroll content and springs the icon
 * strip up into place. Clicking an icon records the index taken from the icon's object name and
 * completes the popup, and Lv1ViewController reads m_selectIndex in its close callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Lv1PopupGameController : BasePopupGame {





	public RectTransform m_scrollBar2;
	public RectTransform m_scrollContent2;
	public RectTransform m_scrollIcons2;


	#region 预加载
	[Header("预加载")]
	public Image m_title;
	public Image m_hair1;
	public Image m_hair2;
	public Image m_hair3;
	public Image m_hair4;
	public Image m_hair5;
	public Image m_hair6;
	public Image m_hair7;
	public Image m_hair8;
	#endregion

	#region 选中的样式索引
	/// <summary>
	/// Icon objects must be named with their number; an icon named "4" selects style 4.
	/// </summary>
	public int m_selectIndex = 1;
	#endregion

	protected override void StartGame ()
	{
		m_scrollContent2.anchoredPosition = Vector2.zero;
		// Icons start 30% of the scroll bar height above rest (60 units for a 200-unit bar), then
		// ease back to zero over 1 s after a 0.1 s delay.
		m_scrollIcons2.anchoredPosition = new Vector2 (0.0f, m_scrollBar2.sizeDelta.y * 0.3f);
		m_scrollIcons2.DOAnchorPosY (0.0f, 1.0f).SetDelay (0.1f).SetEase (Ease.OutBack);
	}

	public void OnItemClick (Transform icon)
	{

		m_selectIndex = int.Parse (icon.name);


		StartCoroutine (Complete (true));
	}

	protected override void LoadSceneImages ()
	{
		m_title.sprite = loadedSprite["Lv1/popup/selecthair.png"];
		m_hair1.sprite = loadedSprite["Lv1/popup/hair1.png"];
		m_hair2.sprite = loadedSprite["Lv1/popup/hair2.png"];
		m_hair3.sprite = loadedSprite["Lv1/popup/hair3.png"];
		m_hair4.sprite = loadedSprite["Lv1/popup/hair4.png"];
		m_hair5.sprite = loadedSprite["Lv1/popup/hair5.png"];
		m_hair6.sprite = loadedSprite["Lv1/popup/hair6.png"];
		m_hair7.sprite = loadedSprite["Lv1/popup/hair7.png"];
		m_hair8.sprite = loadedSprite["Lv1/popup/hair8.png"];


	}
}
