/*
 * Runs the squeeze popup. Showing it plays a finger hint, resets the squeeze detector and hooks
 * the detector's finish to OnSqueeze. A detected drag runs AnceAnim, which steps through the frame
 * images and then calls Complete(true), while the close button calls Complete(false). Complete
 * hands the flag to the OnSqueezeFinish subscriber through a close listener, sets isComplete and
 * closes.
 */
using System;
using System.Collections;
using Bone2D;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class AncePopupController : BasePopUp
{
	public Material handMat;
	private Texture handTex;
	public Armature m_fingerSk;
	public Transform ance;
	public Image glass;
	public Image[] m_anceAnims;
	public AnceSqueeze squeeze;
	private bool m_isCompleted;
	
	public int currentCount;
	public static AncePopupController Instance;

	public event Action<bool> OnSqueezeFinish;
	
	public bool isComplete
	{
		get { return m_isCompleted; }
	}

	private void Awake()
	{
		Instance = this;
	}

	protected override void OnStart()
	{
		base.OnStart();
	}

	protected override void OnShow()
	{
		base.OnShow();
		gameObject.SetActive(true);
		mask.DOFade(0.5019608f, 0.25f).SetEase(Ease.OutBack);
		container.DOScale(1, 0.25f).SetEase(Ease.OutBack);

		StartCoroutine(ShowFingetAnim());
		
		// The delegate is hooked before Reset clears the detector's finish flag, so a popup shown
		// again can trigger again.
		squeeze.SetFinishDelegete(()=>{
			OnSqueeze();
		});
		
		squeeze.Reset();
	}
	
	/// <summary>
	/// Both outcomes end here. The listener captures the flag and passes it on when the close event
	/// fires.
	/// </summary>
	private IEnumerator Complete(bool finish)
	{
		yield return new WaitForSeconds(0);
		BlockLayer.Remove(0);

		onCloseEvent.AddListener(() =>
		{
			if (OnSqueezeFinish != null)
			{
				OnSqueezeFinish(finish);
			}
		});
		
		m_isCompleted = true;
		Close();
	}

	/// <summary>
	/// 点击关闭
	/// </summary>
	public  void OnClickClose()
	{
		BlockLayer.Show("BlockLayer2");
		StartCoroutine(Complete(false));
	}

	/// <summary>
	/// 播放提示手指滑动动画
	/// </summary>
	public IEnumerator ShowFingetAnim()
	{
		yield return new WaitForSeconds(0);
		Animator animma = m_fingerSk.GetComponent<Animator>();
		
		animma.Play("newAnimation",0,0);
	}

	public IEnumerator AnceAnim()
	{
		BlockLayer.Show("BlockLayer2");
		ance.GetComponent<Image>().enabled = false;
		// Each image stays active for 0.25 s while the previous one is hidden. With four images
		// the run lasts 1 s, and the blast sound plays only with the first image.
		for (int i = 0; i < m_anceAnims.Length; i++)
		{
			if (i > 0)
			{
				m_anceAnims[i - 1].gameObject.SetActive(false);
			}
			
			m_anceAnims[i].gameObject.SetActive(true);
			if (i == 0)
			{
				AudioManager.Instance.PlaySoundEffect("blast", 1, 0);
			}

			yield return new WaitForSeconds(0.25f);
		}
		// The loop leaves the last image active, so it is hidden here before completing.
		m_anceAnims[m_anceAnims.Length-1].gameObject.SetActive(false);
		
		StartCoroutine(Complete(true));
	}

	/// <summary>
	/// Assigning the callback replaces any earlier subscriber, so only this one receives the flag.
	/// </summary>
	public void SetCloseDelegate(Action<bool> callback)
	{
		OnSqueezeFinish = null;
		OnSqueezeFinish = callback;
	}
	
	public void OnSqueeze()
	{
		StartCoroutine(AnceAnim());
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
