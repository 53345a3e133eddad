/*
 * Shows three background choices and ends the popup when one is tapped. The chosen number is read
 * from the tapped object's name into m_selectIndex for the caller to read after completion.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Lv7SelectBgPopup : BasePopupGame
{
	public Image m_title;
	public Image m_bg1;
	public Image m_bg2;
	public Image m_bg3;

	public Image m_bg11;
	public Image m_bg21;
	public Image m_bg31;

	public int m_selectIndex = 1;

	protected override void InitGame()
	{
		m_title.sprite = loadedSprite["Lv7/select/wenzi.png"];
		m_bg1.sprite = loadedSprite["Lv7/select/icon_bg_1.png"];
		m_bg2.sprite = loadedSprite["Lv7/select/icon_bg_2.png"];
		m_bg3.sprite = loadedSprite["Lv7/select/icon_bg_3.png"];
		m_bg11.sprite = loadedSprite["Lv7/select/icon_bg_1.png"];
		m_bg21.sprite = loadedSprite["Lv7/select/icon_bg_2.png"];
		m_bg31.sprite = loadedSprite["Lv7/select/icon_bg_3.png"];
	}

	protected override void StartGame()
	{
		GameAudio.Instance.PlayVO(44);
	}

	public void OnItemClick(Transform tf)
	{
		Debug.Log("####  selct  ####");
		// Object names must be integers such as "2"; any other name makes int.Parse throw.
		m_selectIndex = int.Parse(tf.name);
		StartCoroutine(Complete(true));
	}
}
