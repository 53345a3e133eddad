/*
 * Popup controller. The right-hand click handler raises OnClickRightAction, starts a coroutine
 * that waits one second and then calls Loading.Create("Map"), and closes the popup. The error
 * click handler raises OnClickErrorAction and closes. OnShow starts Init, which only waits 0.3
 * seconds.
 */
using UnityEngine;
using System.Collections;
using System;

public class BackToMapPopupController : BasePopUp {
	
	public static BackToMapPopupController Instance;

	[Space]
	public UnityEngine.UI.Image bg;
	[Space]
	public UnityEngine.UI.Image btnYes;
	[Space]
	public UnityEngine.UI.Image btnNo;
	
	public event Action OnClickRightAction;
	public event Action OnClickErrorAction;

	private void Awake()
	{
		// Each Awake overwrites Instance with the newest popup.
		Instance = this;
	}

	
	protected override void OnStart()
	{
		base.OnStart();
	}

	protected override void OnShow()
	{
		base.OnShow();
		StartCoroutine(Init());
	}


	IEnumerator Init()
	{
		yield return new WaitForSeconds(0.3f);
	}

	public void OnClickRight()
	{
		if (OnClickRightAction != null) OnClickRightAction();
		StartCoroutine(OnClickRightAnim());
		Close();
	}

	public void OnClickError()
	{
		if (OnClickErrorAction != null) OnClickErrorAction();
		Close();
	}
	
	IEnumerator OnClickRightAnim()
	{
		yield return new WaitForSeconds(1f);
		Loading.Create("Map");
	}

}
