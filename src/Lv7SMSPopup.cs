/*
 * Plays a scripted text-message exchange. InitGame assigns sprites by key from loadedSprite.
 * StartGame runs a coroutine that blocks input while it reveals five messages, each with its own
 * voice line (45–49), and then completes. The reveals are spaced by fixed waits totalling about 18
 * s.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Lv7SMSPopup : BasePopupGame
{
	public Transform m_ImgMask;
	public Transform m_savePicZone;
	public Transform m_saveImageContainer;
	public Image m_captureImg;
	public Transform m_numTF;
	public Transform[] m_sms;
	public Image m_bg;
	public Image m_text1;
	public Image m_text2;
	public Image m_text3;

	protected override void InitGame()
	{
		m_bg.sprite = loadedSprite["Lv7/sms/bg.png"];
		m_text1.sprite = loadedSprite["Lv7/sms/text1.png"];
		m_text2.sprite = loadedSprite["Lv7/sms/text2.png"];
		m_text3.sprite = loadedSprite["Lv7/sms/text3.png"];
	}

	protected override void StartGame()
	{
		StartCoroutine(StartGameAnim());
	}

	private IEnumerator StartGameAnim()
	{
		// Blocks input until the whole sequence ends; BlockLayer.Remove runs just before
		// completing.
		BlockLayer.Show("BlockLayer2");
		yield return new WaitForSeconds(0.25f);
		yield return StartCoroutine(ShowSMSAnim(1, 45));
		yield return new WaitForSeconds(4);
		yield return StartCoroutine(ShowSMSAnim(2, 46));
		yield return new WaitForSeconds(2);
		yield return StartCoroutine(ShowSMSAnim(3, 47));
		yield return new WaitForSeconds(5f);
		yield return StartCoroutine(ShowSMSAnim(4, 48));
		yield return new WaitForSeconds(2);
		yield return StartCoroutine(ShowSMSAnim(5, 49));
		yield return new WaitForSeconds(4f);
		BlockLayer.Remove(0);
		StartCoroutine(Complete(true));
	}

	/// <summary>
	/// index is 1-based, so 1 shows m_sms[0]; each entry needs children named "icon" and "text".
	/// </summary>
	private IEnumerator ShowSMSAnim(int index, int voiceIndex)
	{
		yield return new WaitForSeconds(0.15f);
		Transform tf = m_sms[index - 1];
		Transform m_icon = tf.Find("icon");
		Transform m_textTF = tf.Find("text");
		tf.gameObject.SetActive(true);
		m_icon.gameObject.SetActive(true);
		GameAudio.Instance.PlayVO(voiceIndex);
		m_textTF.gameObject.SetActive(true);
	}
}
