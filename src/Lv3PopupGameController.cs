/*
 * Drives a level-3 popup mini-game in which the player picks one of four necklace variants,
 * reskins its parts from sidebar icons, and uses two drag tools. InitGame hides every panel and
 * greys out tools 3 to 5, StartGame shows the selection popup, and SelectType binds the chosen
 * variant's sprite renderers and slides in the sidebar. Each of the two hover-fade tools calls
 * CheckCanFinish once its drag tween ends. The second call reveals the close button and unlocks
 * tools 3 to 5, whose icon panels are shown one at a time inside a shared second sidebar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class Lv3PopupGameController : BasePopupGame
{
	public Transform m_selectPop;
	public Transform m_designView;

	public Transform m_necklace1;
	public Transform m_necklace2;
	public Transform m_necklace3;
	public Transform m_necklace4;

	/// <summary>
	/// Set by SelectType to whichever of m_necklace1..4 was activated.
	/// </summary>
	public Transform m_seletedNecklace;

	public Transform m_sideBar;

	public Transform m_sideBar2nd;
	public RectTransform m_sideBar2ndContent;
	public RectTransform m_zhubaoshiIcons;
	public RectTransform m_fubaoshiIcons;
	public RectTransform m_shengziIcons1;
	public RectTransform m_shengziIcons2;
	public RectTransform m_shengziIcons3;
	public RectTransform m_shengziIcons4;

	public Transform m_necklace;

	/// <summary>
	/// The renderers below are filled by SelectType from children of m_necklace under the chosen
	/// variant number; icon clicks write new sprites into them.
	/// </summary>
	private SpriteRenderer m_zhubaoshi;
	private SpriteRenderer m_shengzi;
	/// <summary>
	/// SelectType appends to this list rather than clearing it, so it holds renderers from every
	/// variant selected since the scene started.
	/// </summary>
	private List<SpriteRenderer> m_fubaoshis = new List<SpriteRenderer>();
	private SpriteRenderer m_dirty;
	private SpriteRenderer m_fracture;
	public Transform m_closeBtn;

	public Transform m_tool3;
	public Transform m_tool4;
	public Transform m_tool5;

	/// <summary>
	/// Each flag is set on the first matching bench click and only read by that click's own check.
	/// </summary>
	private bool m_zhubaoshiHadPlayedVoice;
	private bool m_fubaoshiHadPlayedVoice;
	private bool m_shengziHadPlayedVoice;
	/// <summary>
	/// Incremented once per finished drag tool; the unlock fires only when it equals exactly 2, so
	/// a third call does nothing.
	/// </summary>
	private int m_canFinishToolCount;

	/// <summary>
	/// One-based variant number, used to pick the shengzi icon panel and the shengzi sprite folder.
	/// </summary>
	private int m_typeIndex = 1;

	protected override void InitGame()
	{
		m_designView.gameObject.SetActive(false);
		m_necklace1.gameObject.SetActive(false);
		m_necklace2.gameObject.SetActive(false);
		m_necklace3.gameObject.SetActive(false);
		m_necklace4.gameObject.SetActive(false);
		m_closeBtn.gameObject.SetActive(false);
		m_progressBar.gameObject.SetActive(false);
		m_sideBar.gameObject.SetActive(false);
		m_sideBar2nd.gameObject.SetActive(false);

		m_zhubaoshiIcons.gameObject.SetActive(false);
		m_fubaoshiIcons.gameObject.SetActive(false);
		m_shengziIcons1.gameObject.SetActive(false);
		m_shengziIcons2.gameObject.SetActive(false);
		m_shengziIcons3.gameObject.SetActive(false);
		m_shengziIcons4.gameObject.SetActive(false);

		// Tools 3 to 5 start unresponsive and tinted grey (120,120,120) until CheckCanFinish
		// re-enables touch scaling and resets the tint to white.
		m_tool3.GetComponent<UITouchScale>().enabled = false;
		m_tool3.Find("Target").GetComponent<Image>().color = new Color32(120, 120, 120, 255);
		m_tool4.GetComponent<UITouchScale>().enabled = false;
		m_tool4.Find("Target").GetComponent<Image>().color = new Color32(120, 120, 120, 255);
		m_tool5.GetComponent<UITouchScale>().enabled = false;
		m_tool5.Find("Target").GetComponent<Image>().color = new Color32(120, 120, 120, 255);
	}

	protected override void StartGame()
	{
		ShowSelectPop();
	}

	void ShowSelectPop()
	{
		m_selectPop.gameObject.SetActive(true);
	}

	/// <summary>
	/// An index outside 1 to 4 matches no branch, but the popup still closes and the design view
	/// opens with the previous or empty part references.
	/// </summary>
	public void SelectType(int index)
	{
		if (index == 1) {
			m_typeIndex = 1;
			m_necklace1.gameObject.SetActive(true);
			
			// Each child path is prefixed with the variant number, e.g. index 2 reads
			// "2->zhubaoshi", "2->rope", and so on under m_necklace.
			m_zhubaoshi = TransformKit.findChild (m_necklace, "1->zhubaoshi").GetComponent<SpriteRenderer> ();
			m_shengzi = TransformKit.findChild (m_necklace, "1->rope").GetComponent<SpriteRenderer> ();
			SpriteRenderer[] ss = TransformKit.findChild (m_necklace, "1->fubaoshi").GetComponentsInChildren<SpriteRenderer> ();
			for (int i = 0; i < ss.Length; i++) {
				m_fubaoshis.Add (ss [i]);
			}
			m_dirty = TransformKit.findChild (m_necklace, "1->dirty").GetComponent<SpriteRenderer> ();
			m_fracture = TransformKit.findChild (m_necklace, "1->fracture").GetComponent<SpriteRenderer> ();

			m_seletedNecklace = m_necklace1;
		}

		if (index == 2) {
			m_typeIndex = 2;
			m_necklace2.gameObject.SetActive(true);

			m_zhubaoshi = TransformKit.findChild (m_necklace, "2->zhubaoshi").GetComponent<SpriteRenderer> ();
			m_shengzi = TransformKit.findChild (m_necklace, "2->rope").GetComponent<SpriteRenderer> ();
			SpriteRenderer[] ss = TransformKit.findChild (m_necklace, "2->fubaoshi").GetComponentsInChildren<SpriteRenderer> ();
			for (int i = 0; i < ss.Length; i++) {
				m_fubaoshis.Add (ss [i]);
			}
			m_dirty = TransformKit.findChild (m_necklace, "2->dirty").GetComponent<SpriteRenderer> ();
			m_fracture = TransformKit.findChild (m_necklace, "2->fracture").GetComponent<SpriteRenderer> ();

			m_seletedNecklace = m_necklace2;
		}

		if (index == 3) {
			m_typeIndex = 3;
			m_necklace3.gameObject.SetActive(true);

			m_zhubaoshi = TransformKit.findChild (m_necklace, "3->zhubaoshi").GetComponent<SpriteRenderer> ();
			m_shengzi = TransformKit.findChild (m_necklace, "3->rope").GetComponent<SpriteRenderer> ();
			SpriteRenderer[] ss = TransformKit.findChild (m_necklace, "3->fubaoshi").GetComponentsInChildren<SpriteRenderer> ();
			for (int i = 0; i < ss.Length; i++) {
				m_fubaoshis.Add (ss [i]);
			}
			m_dirty = TransformKit.findChild (m_necklace, "3->dirty").GetComponent<SpriteRenderer> ();
			m_fracture = TransformKit.findChild (m_necklace, "3->fracture").GetComponent<SpriteRenderer> ();

			m_seletedNecklace = m_necklace3;
		}

		if (index == 4) {
			m_typeIndex = 4;
			m_necklace4.gameObject.SetActive(true);

			m_zhubaoshi = TransformKit.findChild (m_necklace, "4->zhubaoshi").GetComponent<SpriteRenderer> ();
			m_shengzi = TransformKit.findChild (m_necklace, "4->rope").GetComponent<SpriteRenderer> ();
			SpriteRenderer[] ss = TransformKit.findChild (m_necklace, "4->fubaoshi").GetComponentsInChildren<SpriteRenderer> ();
			for (int i = 0; i < ss.Length; i++) {
				m_fubaoshis.Add (ss [i]);
			}
			m_dirty = TransformKit.findChild (m_necklace, "4->dirty").GetComponent<SpriteRenderer> ();
			m_fracture = TransformKit.findChild (m_necklace, "4->fracture").GetComponent<SpriteRenderer> ();

			m_seletedNecklace = m_necklace4;
		}

		m_selectPop.gameObject.SetActive(false);
		m_designView.gameObject.SetActive(true);

		// The sidebar is first placed at local Y -500, then its anchored Y tweens to -286 over 0.4
		// s, so it slides into view.
		TransformKit.SetLocalPosY(m_sideBar, -500);
		m_sideBar.gameObject.SetActive(true);
		m_sideBar.GetComponent<RectTransform>().DOAnchorPosY(-286, 0.4f);

		GameAudio.Instance.PlaySidebar();
	}

	/// <summary>
	/// Only indices 3, 4 and 5 do anything, each opening its own icon panel; any other index is
	/// ignored.
	/// </summary>
	public void OnBenchItemClick(int index)
	{
		switch (index) 
		{
		case 3:
			ShowSideBar2nd(m_zhubaoshiIcons);
			if (!m_zhubaoshiHadPlayedVoice) {
				m_zhubaoshiHadPlayedVoice = true;
			}
			break;
		case 4:
			ShowSideBar2nd(m_fubaoshiIcons);
			if (!m_fubaoshiHadPlayedVoice) {
				m_fubaoshiHadPlayedVoice = true;
			}
			break;
		case 5:
			// Chooses the rope panel for the current variant, e.g. m_typeIndex 3 picks index 2,
			// which is m_shengziIcons3.
			ShowSideBar2nd(new RectTransform[] { m_shengziIcons1, m_shengziIcons2, m_shengziIcons3, m_shengziIcons4 }[m_typeIndex - 1]);
			if (!m_shengziHadPlayedVoice) {
				m_shengziHadPlayedVoice = true;
			}
			break;
		}
	}

	/// <summary>
	/// Reached from OnMabuToolFinish and OnJiguangqiangToolFinish, so both tools must finish before
	/// the close button and the remaining tools unlock.
	/// </summary>
	void CheckCanFinish()
	{
		m_canFinishToolCount++;
		if (m_canFinishToolCount == 2) {
			m_closeBtn.gameObject.SetActive(true);
			m_tool3.GetComponent<UITouchScale>().enabled = true;
			m_tool3.Find("Target").GetComponent<Image>().color = Color.white;
			m_tool4.GetComponent<UITouchScale>().enabled = true;
			m_tool4.Find("Target").GetComponent<Image>().color = Color.white;
			m_tool5.GetComponent<UITouchScale>().enabled = true;
			m_tool5.Find("Target").GetComponent<Image>().color = Color.white;
		}
	}

	ToolHoverFade m_mabuToolHoverFace;
	bool m_mabuToolStartDoneOnce = false;
	float m_mabuToolProgress = 0;
	/// <summary>
	/// The progress bar reopens at the stored m_mabuToolProgress, so a drag that resumes continues
	/// from where the last one stopped.
	/// </summary>
	public void OnMabuToolStart(CollisionTriggerTool tool)
	{
		if (!m_mabuToolStartDoneOnce) {
			OnMabuToolStartDoOnce (tool);
			m_mabuToolStartDoneOnce = true;
		}
		UpdateProgressBar (m_mabuToolProgress);
		ShowProgressBar ();
	}

	public void OnMabuToolEnd()
	{
		HideProgressBar (0.5f);
	}

	/// <summary>
	/// Built once on the first hover; the target and tool captured then are reused for every later
	/// hover, even over another collider.
	/// </summary>
	ToolHoverFade GetMabuToolHoverFade(SpriteRenderer target, CollisionTriggerTool tool)
	{
		if (m_mabuToolHoverFace == null) {
			m_mabuToolHoverFace = new ToolHoverFade{
				m_target=target,
				m_keepTime=2,
				m_isFade=true,
				m_finishProgress = 0.1f,
				m_progressUpdateAction = (progress) => {
					m_mabuToolProgress = progress;
					UpdateProgressBar(progress);
				},
				m_progressFinishAction = () => {
					// Runs when ToolHoverFade reports completion and carries the tool captured
					// when the fade was built.
					OnMabuToolFinsh(tool);
				},
			};
		}
		return m_mabuToolHoverFace;
	}

	public void OnMabuToolHover(CollisionTriggerTool tool)
	{
		SpriteRenderer target = tool.currentCollider.GetComponent<SpriteRenderer> ();
		ToolHoverFade face = GetMabuToolHoverFade (target, tool);
		if (face != null) {
			face.OnHover ();
		}
	}

	void OnMabuToolFinsh(CollisionTriggerTool tool)
	{
		// Removing before adding keeps exactly one subscription if this runs more than once before
		// the drag tween ends.
		BaseSalonManager.Instance.ShowPartParticle (tool.currentCollider.transform.position, true);

		tool.drager.OnTweenOverAction -= OnMabuToolFinish;
		tool.drager.OnTweenOverAction += OnMabuToolFinish;
	}

	/// <summary>
	/// Unsubscribes and disables the drag, so this tool adds to the finish count only once.
	/// </summary>
	void OnMabuToolFinish(UGUIDrag drager)
	{
		drager.OnTweenOverAction -= OnMabuToolFinish;
		drager.enabled = false;
		CheckCanFinish ();
	}

	void OnMabuToolStartDoOnce(CollisionTriggerTool tool)
	{
	}

	ToolHoverFade m_jiguangqiangToolHoverFace;
	bool m_jiguangqiangToolStartDoneOnce = false;
	float m_jiguangqiangToolProgress = 0;
	public void OnJiguangqiangToolStart(CollisionTriggerTool tool)
	{
		if (!m_jiguangqiangToolStartDoneOnce) {
			OnJiguangqiangToolStartDoOnce (tool);
			m_jiguangqiangToolStartDoneOnce = true;
		}
		UpdateProgressBar (m_jiguangqiangToolProgress);
		ShowProgressBar ();
	}

	public void OnJiguangqiangToolEnd()
	{
		HideProgressBar (0.5f);
	}

	/// <summary>
	/// Mirrors GetMabuToolHoverFade, with its own lazily built fade and stored progress.
	/// </summary>
	ToolHoverFade GetJiguangqiangToolHoverFade(SpriteRenderer target, CollisionTriggerTool tool)
	{
		if (m_jiguangqiangToolHoverFace == null) {
			m_jiguangqiangToolHoverFace = new ToolHoverFade{
				m_target=target,
				m_keepTime=2,
				m_isFade=true,
				m_finishProgress = 0.1f,
				m_progressUpdateAction = (progress) => {
					m_jiguangqiangToolProgress = progress;
					UpdateProgressBar(progress);
				},
				m_progressFinishAction = () => {
					OnJiguangqiangToolFinsh(tool);
				},
			};
		}
		return m_jiguangqiangToolHoverFace;
	}

	public void OnJiguangqiangToolHover(CollisionTriggerTool tool)
	{
		SpriteRenderer target = tool.currentCollider.GetComponent<SpriteRenderer> ();
		ToolHoverFade face = GetJiguangqiangToolHoverFade (target, tool);
		if (face != null) {
			face.OnHover ();
		}
	}

	void OnJiguangqiangToolFinsh(CollisionTriggerTool tool)
	{
		BaseSalonManager.Instance.ShowPartParticle (tool.currentCollider.transform.position, true);
		// Same remove-then-add pattern as the mabu tool, so only one handler is attached.
		tool.drager.OnTweenOverAction -= OnJiguangqiangToolFinish;
		tool.drager.OnTweenOverAction += OnJiguangqiangToolFinish;
	}

	void OnJiguangqiangToolFinish(UGUIDrag drager)
	{
		drager.OnTweenOverAction -= OnJiguangqiangToolFinish;
		drager.enabled = false;
		CheckCanFinish ();
	}

	void OnJiguangqiangToolStartDoOnce(CollisionTriggerTool tool)
	{
	}

	public void OnZhubaoshiIconsClick(Transform tf)
	{
		// The icon's GameObject name must be an integer; int.Parse throws FormatException
		// otherwise. A name of "2" loads "Lv3/popup/zhubaoshi/2.png".
		int index = int.Parse (tf.name);
		GameAudio.Instance.PlayRandomSound ();
		string path = "Lv3/popup/zhubaoshi/"+index+".png";
		StartCoroutine (LoadSpriteAndReplace(path, m_zhubaoshi, (obj)=>{
			m_zhubaoshi.enabled = true;
		}));
	}

	public void OnFubaoshiIconsClick(Transform tf)
	{
		int index = int.Parse (tf.name);
		GameAudio.Instance.PlayRandomSound ();
		// Only the first renderer gets the loaded sprite; the callback then copies that sprite to
		// every other renderer in the list and enables them.
		SpriteRenderer firstSR = m_fubaoshis [0];
		string path = "Lv3/popup/fubaoshi/"+index+".png";
		StartCoroutine (LoadSpriteAndReplace(path, firstSR, (obj)=>{
			firstSR.enabled = true;
			for (int i = 1; i < m_fubaoshis.Count; i++) {
				m_fubaoshis [i].enabled = true;
				m_fubaoshis [i].sprite = firstSR.sprite;
			}
		}));
	}

	public void OnShengziIconsClick(Transform tf)
	{
		int index = int.Parse (tf.name);
		GameAudio.Instance.PlayRandomSound ();
		// The folder depends on the variant, e.g. type 3 and icon "2" give
		// "Lv3/popup/shengzi3/2.png".
		string path = "Lv3/popup/shengzi" + m_typeIndex + "/" +index+".png";
		StartCoroutine (LoadSpriteAndReplace (path, m_shengzi, (obj) => {
			m_shengzi.enabled = true;
		}));
	}

	RectTransform m_curBarShowing;
	public void ShowSideBar2nd(RectTransform bar)
	{
		// m_curBarShowing is assigned only after the coroutine's 0.15 s wait, so this check blocks
		// a repeat click only once an earlier show has got past that wait.
		if (m_curBarShowing == bar) {
			return;
		}
		StartCoroutine (ShowSideBar2ndAnim (bar));
	}

	IEnumerator ShowSideBar2ndAnim(RectTransform bar)
	{
		yield return new WaitForSeconds(0.15f);
		if (m_curBarShowing != bar) {
			yield return StartCoroutine (HideSideBar2ndAnim ());
		}

		GameAudio.Instance.PlaySidebar();
		m_curBarShowing = bar;
		m_sideBar2nd.DOKill();
		m_sideBar2nd.gameObject.SetActive (true);
		// Sends the previously hosted panel back under this controller before the new panel is
		// parented into the content.
		ClearSideBar2ndContent ();

		bar.gameObject.SetActive (true);
		bar.SetParent (m_sideBar2ndContent);
		bar.localScale = Vector3.one;
		// Starts the panel offset by 30% of its width, e.g. a 400-wide panel begins at x 120, then
		// eases back to 0 over 1 s with OutBack after a 0.1 s delay.
		bar.anchoredPosition = new Vector2 (bar.sizeDelta.x*0.3f, 0);
		// The content is resized to the panel's width and reset to the origin so the panel fills
		// it from the start.
		m_sideBar2ndContent.sizeDelta = new Vector2 (bar.sizeDelta.x, m_sideBar2ndContent.sizeDelta.y);
		m_sideBar2ndContent.anchoredPosition = Vector2.zero;

		bar.DOKill();
		bar.DOAnchorPosX (0, 1).SetEase (Ease.OutBack).SetDelay (0.1f);
	}

	void ClearSideBar2ndContent()
	{
		// Only the first child is moved; ShowSideBar2ndAnim parents a single panel at a time.
		if (m_sideBar2ndContent.childCount > 0) {
			RectTransform r = m_sideBar2ndContent.GetChild (0) as RectTransform;
			r.SetParent (this.transform);
			// Parked at (2000, 2000) under this controller and deactivated, so it stays out of
			// view until it is reparented.
			r.anchoredPosition = new Vector2 (2000, 2000);
			r.gameObject.SetActive (false);
		}
	}

	public void HideSideBar2nd()
	{
		// Clearing the current bar lets the next ShowSideBar2nd call through the same-bar guard,
		// even for the panel that was just open.
		m_curBarShowing = null;
		StartCoroutine (HideSideBar2ndAnim ());
	}

	IEnumerator HideSideBar2ndAnim()
	{
		yield return new WaitForSeconds(0.15f);
		// After the same 0.15 s delay used by the show path, stops any running tween on the outer
		// second sidebar.
		m_sideBar2nd.DOKill();
	}

	public override void OnClickClose ()
	{
		// The base close runs first; the sidebars and close button are hidden afterwards.
		base.OnClickClose ();

		m_sideBar.gameObject.SetActive (false);
		m_sideBar2nd.gameObject.SetActive (false);
		m_closeBtn.gameObject.SetActive (false);
	}
		
}
