/*
 * Confirmation popup with a preloaded background; each of its two buttons invokes its own
 * UnityEvent and then closes. Instance points at the most recently awakened popup.
 */
using System.Collections;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ResetPopupController : BasePopUp
{
	[Space]
	public Image bg;

	public static ResetPopupController Instance;

	public UnityEngine.Events.UnityEvent OnClickRightEvent;
	public UnityEngine.Events.UnityEvent OnClickErrorEvent;

	void Awake()
	{
		Instance = this;
	}

	// Use this for initialization
	protected override void OnStart ()
	{
		base.OnStart();
		bg.sprite = loadedSprite["UI/Reset/bg.png"];
	}

	protected override void OnShow()
	{
		base.OnShow ();
		StartCoroutine(Init());
	}

	IEnumerator Init()
	{
		// Init only waits 0.3 s after showing.
		yield return new WaitForSeconds(0.3f);
	}

	public void OnClickRight()
	{
		OnClickRightEvent.Invoke();
		Close();
	}

    public void OnClickError()
    {
		OnClickErrorEvent.Invoke();
		Close();
    }
}
