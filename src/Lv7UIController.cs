/*
 * Drives the Lv7 dress-up UI. On start it blocks input for 2 seconds, then shows the scene lock.
 * Tool clicks open the matching second-level icon bar and set a per-tool flag on the first click.
 * The camera button hands over to the view controller's photo step, and UnlockContents unlocks
 * five icon groups.
 */
using System.Collections.Generic;
using Welvenia.BaseClassLibrary;
using UnityEngine;
using UnityEngine.UI;

public class Lv7UIController : BaseDressupUI
{
	public RectTransform m_cameraBtn;
	public RectTransform m_Lv7TopIcons;
	public RectTransform m_Lv7BottomIcons;
	public RectTransform m_Lv7DressIcons;
	public RectTransform m_Lv7shoeIcons;
	public RectTransform m_Lv7headwearIcons;
	public Transform m_numTF;

	public Transform m_tool1;
	public Transform m_tool2;
	public Transform m_tool3;
	public Transform m_tool4;
	public Transform m_tool5;
	public Transform m_tool6;

	public Transform m_sceneCameraBtn;

	public override void OnStart()
	{
		base.OnStart();
		BlockLayer.Show("BlockLayer2");
		// Input stays blocked for the 2-second delay; the lock is then shown and the block removed
		// together.
		PerformKit.performWithDelay(() =>
		{
			BaseSalonManager.Instance.ShowSceneLocking();
			BlockLayer.Remove(0);
		}, 2);
	}

	public void ShowCameraBtn()
	{
		m_cameraBtn.gameObject.SetActive(true);
	}

	public void OnCameraBtnClick()
	{
		m_sceneCameraBtn.gameObject.SetActive(false);
		(m_dressupView as Lv7ViewController).StartMobilePhotoStep();
	}


	private bool m_onTopToolPlayedVoice;
	private bool m_onBottomToolPlayedVoice;
	private bool m_onDressToolPlayedVoice;
	private bool m_onShoesToolPlayedVoice;
	private bool m_onHeadwearToolPlayedVoice;

	/// <summary>
	/// Each tool handler opens its own icon bar every time; its flag only turns true on the first
	/// click.
	/// </summary>
	public void OnTopToolClick(Transform tf)
	{
		ShowSideBar2nd(m_Lv7TopIcons);
		if (!m_onTopToolPlayedVoice)
		{
			m_onTopToolPlayedVoice = true;
		}
	}

	public void OnBottomToolClick(Transform tf)
	{
		ShowSideBar2nd(m_Lv7BottomIcons);
		if (!m_onBottomToolPlayedVoice)
		{
			m_onBottomToolPlayedVoice = true;
		}
	}

	public void OnDressToolClick(Transform tf)
	{
		ShowSideBar2nd(m_Lv7DressIcons);
		if (!m_onDressToolPlayedVoice)
		{
			m_onDressToolPlayedVoice = true;
		}
	}

	public void OnShoesToolClick(Transform tf)
	{
		ShowSideBar2nd(m_Lv7shoeIcons);
		if (!m_onShoesToolPlayedVoice)
		{
			m_onShoesToolPlayedVoice = true;
		}
	}

	public void OnHeadwearToolClick(Transform tf)
	{
		ShowSideBar2nd(m_Lv7headwearIcons);
		if (!m_onHeadwearToolPlayedVoice)
		{
			m_onHeadwearToolPlayedVoice = true;
		}
	}

	public void OnBagToolClick(Transform tf)
	{
	}

	protected override void OnHideSideBar2ndCallBack(Transform bar)
	{
	}

	/// <summary>
	/// Only these five bars are unlocked; the six m_tool transforms are left alone.
	/// </summary>
	public override void UnlockContents()
	{
		UnlockToolIcons(m_Lv7TopIcons);
		UnlockToolIcons(m_Lv7BottomIcons);
		UnlockToolIcons(m_Lv7DressIcons);
		UnlockToolIcons(m_Lv7shoeIcons);
		UnlockToolIcons(m_Lv7headwearIcons);
	}
}
