/*
 * Shows a rate-us prompt built from preloaded sprites, starting on text 1 with the rate and why
 * buttons. OnClickWhy swaps in text 2 and trades the why button for not now. Rating or declining
 * queues a listener on onCloseEvent that passes true or false to the stored callback, then closes.
 * Every close also resets the level-complete count.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using OurPlugin;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RateUsPopUp : BasePopUp {

	public Image bg;
	public Image btnRateus;
	public Image btnClose;
	public Image m_text;
	public Image m_text2;

	
	/// <summary>
	/// Holds the handlers that get the close result: true after rating, false after not now. The
	/// listeners read it when they run, not when they are added.
	/// </summary>
	private Action <bool > m_onCloseCallback;
	public event Action <bool> m_closeCallBack
	{
		// Lock-free add: it combines the handler with the current delegate and swaps the result in
		// only if the field is unchanged, otherwise it retries. The remove accessor runs the same
		// loop with Delegate.Remove.
		add{
			Action<bool> action = m_onCloseCallback;
			Action<bool> action2;
			do
			{
				action2 = action;
				action = System.Threading.Interlocked.CompareExchange<Action<bool>>(ref m_onCloseCallback, (Action<bool>)Delegate.Combine(action2, value), action);
			}while(action != action2);	
		}
		remove{
			Action<bool> action = m_onCloseCallback;
			Action<bool> action2;
			do
			{
				action2 = action;
				action = System.Threading.Interlocked.CompareExchange<Action<bool>>(ref m_onCloseCallback, (Action<bool>)Delegate.Remove(action2, value), action);
			}while(action != action2);
		}
	}

	// Use this for initialization
	protected override void OnStart () {
		base.OnStart();
		bg.sprite = loadedSprite["UI/Rateus/bg.png"];
		m_text.sprite = loadedSprite["UI/Rateus/rateus_txt1.png"];
		m_text2.sprite = loadedSprite["UI/Rateus/rateus_txt2.png"];
		TransformKit.findChild(container, "Text->1").gameObject.SetActive(true);
		TransformKit.findChild(container, "Text->2").gameObject.SetActive(false);
		TransformKit.findChild(container, "Btns->BtnRateus").gameObject.SetActive(true);
		TransformKit.findChild(container, "Btns->BtnWhy").gameObject.SetActive(true);
		TransformKit.findChild(container, "Btns->BtnNotnow").gameObject.SetActive(false);
	}

	protected override void OnShow () {
		base.OnShow();
	}

	public void OnClickRateUs () {
		if(!enabled)return;

		UnlockManager.instance.SaveRateused();

		PluginManager.Instance.internalSDk.rateUs();

		// Added before Close() so the listener is in place when the popup raises onCloseEvent; it
		// sends true only if some handler is set.
		onCloseEvent.AddListener(() => {
			if (m_onCloseCallback != null) {
				m_onCloseCallback(true);
			}
		});
		
		Close();
		
		// rateus flag
		PlayerPrefs.SetInt("RateUsClicked", 1);
		// Save writes the flag to disk now instead of waiting for the application to quit.
		PlayerPrefs.Save();
	}

	public void OnClickWhy () {

		// hide text1
		TransformKit.findChild(container, "Text->1").gameObject.SetActive(false);

		// show text2
		Transform text2 = TransformKit.findChild(container, "Text->2");
		text2.localScale = Vector3.zero;
		text2.gameObject.SetActive(true);
		text2.DOScale(Vector3.one, 0.25f);

		// btn rateus
		TransformKit.findChild(container, "Btns->BtnRateus").gameObject.SetActive(true);
		// btn why?
		TransformKit.findChild(container, "Btns->BtnWhy").gameObject.SetActive(false);
		// btn not now
		TransformKit.findChild(container, "Btns->BtnNotnow").gameObject.SetActive(true);

	}

	public void OnClickNotNow () {
		if(!enabled)return;

		onCloseEvent.AddListener(() => {
			if (m_onCloseCallback != null) {
				m_onCloseCallback(false);
			}
		});
		Close();
	}

	public override void Close () {
		base.Close();

		UnlockManager.instance.ResetLvCompleteCount();
	}

	/// <summary>
	/// Replaces every handler added through m_closeCallBack with this one; passing null leaves
	/// none.
	/// </summary>
	public void SetCloseDelegate (Action<bool> callback) {
		m_onCloseCallback = null;
		m_onCloseCallback = callback;
	}
}
