/*
 * The level-5 dress-up side bar. Each tool button opens its icon panel through the base class and,
 * for top, dress, shoes and headwear, plays a guide voice the first time. Icon clicks parse the
 * icon name and pass it to the Lv5ViewController held in m_dressupView, mark that category as
 * picked and show the OK state. When the base class hides a panel, it calls
 * OnHideSideBar2ndCallBack, which ticks the matching tool and runs the level-finish check only if
 * an icon in that panel was picked.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Lv5UIController : BaseDressupUI {

	public RectTransform m_Lv5TopIcons;
	public RectTransform m_Lv5BottomIcons;
	public RectTransform m_Lv5DressIcons;
	public RectTransform m_Lv5shoeIcons;
	public RectTransform m_Lv5headwearIcons;
	// 引导数字
	public Transform m_numTF;
	/// <summary>
	/// In OnHideSideBar2ndCallBack, m_tool1 to m_tool5 receive ticks for top, bottom, dress, shoe
	/// and headwear in that order.
	/// </summary>
	public Transform m_tool1;
	public Transform m_tool2;
	public Transform m_tool3;
	public Transform m_tool4;
	public Transform m_tool5;
	public Transform m_tool6;
	// 是否播放过语音标记
	bool m_onTopToolPlayedVoice;
	bool m_onBottomToolPlayedVoice;
	bool m_onDressToolPlayedVoice;
	bool m_onShoesToolPlayedVoice;
	bool m_onHeadwearToolPlayedVoice;

	/// <summary>
	/// Set on the first icon pick in each panel and not cleared in this class; they gate the tick
	/// on panel hide.
	/// </summary>
	bool m_topIconsClicked;
	bool m_bottomIconsClicked;
	bool m_dressIconsClicked;
	bool m_shoeIconsClicked;
	bool m_headwearIconsClicked;

	public override void OnStart() {
		
		base.OnStart ();

		// Input stays blocked while the toolbar appears after 1 and scene locking shows after 2;
		// only then is the block removed.
		BlockLayer.Show ("BlockLayer2");
		PerformKit.performWithDelay (()=>{
			ShowToolSideBar(true);
		}, 1f);

		PerformKit.performWithDelay (()=>{
			BaseSalonManager.Instance.ShowSceneLocking();
			BlockLayer.Remove();
		}, 2f);

	}
		
	public void OnTopToolClick(Transform tf) {
		ShowSideBar2nd(m_Lv5TopIcons);
		// The flag limits the guide voice to the first click on this tool.
		if (!m_onTopToolPlayedVoice) {
			m_onTopToolPlayedVoice = true;
			// 引导语音
			GameAudio.Instance.PlayVO(34);
		}
	}

	public void OnBottomToolClick(Transform tf) {
		ShowSideBar2nd(m_Lv5BottomIcons);
		// The bottom tool sets its flag but plays no voice.
		if (!m_onBottomToolPlayedVoice) {
			m_onBottomToolPlayedVoice = true;
		}
	}

	public void OnDressToolClick(Transform tf) {
		ShowSideBar2nd(m_Lv5DressIcons);
		if (!m_onDressToolPlayedVoice) {
			m_onDressToolPlayedVoice = true;
			// 引导语音
			GameAudio.Instance.PlayVO(35);
		}
	}

	public void OnShoesToolClick(Transform tf) {
		ShowSideBar2nd(m_Lv5shoeIcons);
		if (!m_onShoesToolPlayedVoice) {
			m_onShoesToolPlayedVoice = true;
			// 引导语音
			GameAudio.Instance.PlayVO(36);
		}
	}

	public void OnHeadwearToolClick(Transform tf) {
		ShowSideBar2nd(m_Lv5headwearIcons);
		if (!m_onHeadwearToolPlayedVoice) {
			m_onHeadwearToolPlayedVoice = true;
			// 引导语音
			GameAudio.Instance.PlayVO(37);
		}
	}

	/// <summary>
	/// The cast requires m_dressupView to be a Lv5ViewController; otherwise it throws
	/// InvalidCastException.
	/// </summary>
	public void OnBagToolClick(Transform tf) {
		((Lv5ViewController)m_dressupView).OnBagToolClick(tf);
	}

	/// <summary>
	/// The icon name is the part index; for tops, 0 also resets the top, bottom and dress
	/// visibility.
	/// </summary>
	public void OnTopIconsClick(Transform tf) {
		((Lv5ViewController)m_dressupView).ChangeTop(int.Parse(tf.name));
		GameAudio.Instance.PlayRandomSound ();
		ShowSideBar2ndCloseOK(true);
		m_topIconsClicked = true;
	}

	public void OnBottomIconsClick(Transform tf) {
		((Lv5ViewController)m_dressupView).ChangeBottom(int.Parse(tf.name));
		GameAudio.Instance.PlayRandomSound ();
		ShowSideBar2ndCloseOK(true);
		m_bottomIconsClicked = true;

	}

	public void OnDressIconsClick(Transform tf) {
		((Lv5ViewController)m_dressupView).ChangeDress(int.Parse(tf.name));
		GameAudio.Instance.PlayRandomSound ();
		ShowSideBar2ndCloseOK(true);
		m_dressIconsClicked = true;

	}

	public void OnShoeIconsClick(Transform tf) {
		((Lv5ViewController)m_dressupView).ChangeShoe(int.Parse(tf.name));
		GameAudio.Instance.PlayRandomSound ();
		ShowSideBar2ndCloseOK(true);
		m_shoeIconsClicked = true;

	}

	public void OnHeadwearIconsClick(Transform tf) {
		((Lv5ViewController)m_dressupView).ChangeHeadwear(int.Parse(tf.name));
		GameAudio.Instance.PlayRandomSound ();
		ShowSideBar2ndCloseOK(true);
		m_headwearIconsClicked = true;
	}

	/// <summary>
	/// Panels are matched by reference, and panels not listed here are ignored. Opening the top
	/// panel and closing it without a pick gives no tick.
	/// </summary>
	protected override void OnHideSideBar2ndCallBack(Transform bar) {
		if (bar == this.m_Lv5TopIcons) {
			if (m_topIconsClicked) {
				TickController.Instance.AddTo(m_tool1);
				BaseSalonManager.Instance.CheckLevelFinish();
			}
		} else if (bar == this.m_Lv5BottomIcons) {
			if (m_bottomIconsClicked) {
				TickController.Instance.AddTo(m_tool2);
				BaseSalonManager.Instance.CheckLevelFinish();
			}
		} else if (bar == this.m_Lv5DressIcons) {
			if (m_dressIconsClicked) {
				TickController.Instance.AddTo(m_tool3);
				BaseSalonManager.Instance.CheckLevelFinish();
			}
		} else if (bar == this.m_Lv5shoeIcons) {
			if (this.m_shoeIconsClicked) {
				TickController.Instance.AddTo(m_tool4);
				BaseSalonManager.Instance.CheckLevelFinish();
			}
		} else if (bar == this.m_Lv5headwearIcons) {
			if (this.m_headwearIconsClicked) {
				TickController.Instance.AddTo(m_tool5);
				BaseSalonManager.Instance.CheckLevelFinish();
			}
		}
	}


	/// <summary>
	/// Unlocks the icons in all five panels.
	/// </summary>
	public override void UnlockContents () {
		UnlockToolIcons (m_Lv5TopIcons);
		UnlockToolIcons (m_Lv5BottomIcons);
		UnlockToolIcons (m_Lv5DressIcons);
		UnlockToolIcons (m_Lv5shoeIcons);
		UnlockToolIcons (m_Lv5headwearIcons);
	}
}
