/*
 * Level 7 popup for dressing a bottle across four bench categories. InitGame hides the close
 * button, both side bars and all four icon bars, and records the content width; StartGame shows
 * the side bar and, 0.4 seconds later, the first icon bar. A bench click swaps the icon bar shown
 * in the second side bar and marks that category as visited; once all four are visited, the close
 * button appears. Icon clicks load a numbered sprite into the bottle, top or gloss renderer.
 * Hovering a milk tool plays a pouring sequence, then returns the tool.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using MedicalTool;
using UnityEngine.UI;


public class Lv7PopupGameController : BasePopupGame
{
		public Transform m_sideBar;
		public Transform m_sideBar2nd;
		public RectTransform m_sideBar2ndContent;
		public RectTransform m_lv7PopupBottleFrontIcons;
		public RectTransform m_lv7PopupBottleToolsIcons;
		public RectTransform m_lv7PopupNaixiTopIcons;
		public RectTransform m_lv7PopupXiguangIcons;
		public SpriteRenderer m_bottle;
		public SpriteRenderer m_naixiTop;
		public SpriteRenderer m_xiGuang;

		public Transform m_milkContainer;
		public Transform m_bowlAnim;
		public Transform m_closeBtn;
		public Particle2DSystem m_apperParticle;


		/// <summary>
		/// One flag per bench category; OnBenchItemClick sets indices 0 to 3, so the array needs at
		/// least four entries.
		/// </summary>
		public bool[] m_checkToolFinish;

		public Transform m_finishBottle;

		/// <summary>
		/// Content width captured in InitGame and restored before each new bar is measured against
		/// it.
		/// </summary>
		float m_m_sideBar2ndContentInitWidth;
		/// <summary>
		/// The bar currently placed in the content, or null after HideSideBar2nd.
		/// </summary>
		RectTransform m_curBarShowing;
		//---------------------------------------------------->>
		//Base Methods
		//---------------------------------------------------->>
		protected override void InitGame ()
		{
				m_closeBtn.gameObject.SetActive (false);
				m_sideBar.gameObject.SetActive (false);
				m_sideBar2nd.gameObject.SetActive (false);
				m_lv7PopupBottleFrontIcons.gameObject.SetActive (false);
				m_lv7PopupBottleToolsIcons.gameObject.SetActive (false);
				m_lv7PopupNaixiTopIcons.gameObject.SetActive (false);
				m_lv7PopupXiguangIcons.gameObject.SetActive (false);
				m_m_sideBar2ndContentInitWidth = m_sideBar2ndContent.sizeDelta.x;
		}

		protected override void StartGame ()
		{
				m_sideBar.gameObject.SetActive (true);
				PerformKit.performWithDelay (() => {
						ShowSideBar2nd (m_lv7PopupBottleFrontIcons);
				}, 0.4f);
		}

		//---------------------------------------------------->>
		//Custom Methods

		public void OnNaixiToolHover (CollisionTriggerTool tool)
		{
				// Dragging and the tool component stay off until the hover sequence restores them,
				// so the tool cannot be dropped again mid-animation.
				tool.SetDragEnable (false);
				tool.enabled = false;
				tool.GetComponent<UGUIDrag> ().dragTarget.gameObject.SetActive (false);
				m_bowlAnim.gameObject.SetActive (true);
				StartCoroutine (OnNaixiToolHoverAnim (tool));
		}
		IEnumerator OnNaixiToolHoverAnim (CollisionTriggerTool tool)
		{
				Transform milk = m_bowlAnim.Find ("Milk");
				// Child names under Milk and under m_milkContainer must match the tool's name,
				// e.g. tool "2" shows Milk/2. Slots 1 to 4 are hidden first, so only one milk
				// shows.
				for (int i = 0; i < 4; i++) {
						milk.Find ((i + 1).ToString ()).gameObject.SetActive (false);
				}
				milk.Find (tool.transform.name).gameObject.SetActive (true);
				milk.Find (tool.transform.name).SpriteFadeIn (0);
				yield return new WaitForSeconds (0.2f);
				m_bowlAnim.GetComponent<Animator> ().enabled = true;
				yield return new WaitForSeconds (0.2f);
				Transform m_particle = m_bowlAnim.Find ("particle");
				m_particle.gameObject.SetActive (true);
				ParticleSystem particle = m_particle.GetComponent<ParticleSystem> ();
				particle.Play ();
				milk.Find (tool.transform.name).SpriteFadeOut (2);

				m_milkContainer.Find (tool.transform.name).GetComponent<SpriteRenderer> ().enabled = true;
				m_milkContainer.Find (tool.transform.name).SpriteFadeIn (2);
				
				// The 2-second wait covers the fades started with argument 2 before the tool is
				// reset to its start position.
				yield return new WaitForSeconds (2f);
				
	
				m_apperParticle.gameObject.SetActive (true);
				m_apperParticle.Play ();

				GameAudio.Instance.PlayToolComplete ();
				m_bowlAnim.gameObject.SetActive (false);
				tool.GetComponent<UGUIDrag> ().dragTarget.gameObject.SetActive (true);
				tool.drager.BackPosition ();
				tool.SetDragEnable (true);
				tool.enabled = true;
		}

		void CheckCanFinish ()
		{
				int checkedCount = 0;
				for (int i = 0; i < m_checkToolFinish.Length; i++) {
						if (m_checkToolFinish [i]) {
								checkedCount++;
						}
				}

				// Flags are never cleared, so repeat clicks on a category do not add to the count;
				// the close button appears once all four categories have been opened.
				if (checkedCount == 4) {
						m_closeBtn.gameObject.SetActive (true);
				}
		}

		public void OnBenchItemClick (int index)
		{
				switch (index) {
				case 1:
					ShowSideBar2nd (m_lv7PopupBottleFrontIcons);
						m_checkToolFinish [0] = true;
					break;
				case 2:
					ShowSideBar2nd (m_lv7PopupBottleToolsIcons);
						m_checkToolFinish [1] = true;
					break;
				case 3:
					ShowSideBar2nd (m_lv7PopupNaixiTopIcons);
					m_checkToolFinish [2] = true;
					break;
				case 4:
					ShowSideBar2nd (m_lv7PopupXiguangIcons);
					m_checkToolFinish [3] = true;
					break;
				default:
					break;
				}

				CheckCanFinish ();
		}

		public void OnBottleIconsClick (Transform tf)
		{
				GameAudio.Instance.PlayRandomSound ();
				// Icon names must parse as integers or int.Parse throws. Bottle icons are offset
				// by one, so icon "0" loads bottle/1.png, while top and gloss icons use the name
				// as it is.
				int n = int.Parse (tf.name);
				n++;
				string imageName = "Lv7/popup/bottle/" + n + ".png";
				StartCoroutine (LoadSpriteAndReplace (imageName, m_bottle, (Texture2D obj) => {
						m_bottle.enabled = true;

				}));
		}

		public void OnNaixiTopIconsClick (Transform tf)
		{
				GameAudio.Instance.PlayRandomSound ();
				int n = int.Parse (tf.name);
				string imageName = "Lv7/popup/naixi_top/" + n + ".png";
				StartCoroutine (LoadSpriteAndReplace (imageName, m_naixiTop, (Texture2D obj) => {
						m_naixiTop.enabled = true;
				}));
		}

		public void OnXiGuangIconsClick (Transform tf)
		{
				GameAudio.Instance.PlayRandomSound ();
				int n = int.Parse (tf.name);
				string imageName = "Lv7/popup/xi_guang/" + n + ".png";
				StartCoroutine (LoadSpriteAndReplace (imageName, m_xiGuang, (Texture2D obj) => {
						m_xiGuang.enabled = true;
				}));
		}

		public void ShowSideBar2nd (RectTransform bar)
		{
				// A click on the bar already shown starts no animation.
				if (m_curBarShowing == bar)
						return;
				StartCoroutine (ShowSideBar2ndAnim (bar));
		}

		IEnumerator ShowSideBar2ndAnim (RectTransform bar)
		{
				yield return new WaitForSeconds (0.15f);
				// Rechecked after the delay, because another call may have set the current bar in
				// the meantime.
				if (m_curBarShowing != bar) {
						yield return StartCoroutine (HideSideBar2ndAnim ());
				} else {
						yield break;
				}
				GameAudio.Instance.PlaySidebar ();
				m_curBarShowing = bar;
				this.m_sideBar2nd.DOKill ();
				this.m_sideBar2nd.gameObject.SetActive (true);

				ClearSideBar2ndContent ();
				this.m_sideBar2ndContent.sizeDelta = new Vector2 (m_m_sideBar2ndContentInitWidth, this.m_sideBar2ndContent.sizeDelta.y);
				bar.gameObject.SetActive (true);
				bar.SetParent (this.m_sideBar2ndContent);
				bar.localScale = Vector3.one;
				// The bar starts 30% of its width to the right, e.g. 120 for a 400-wide bar, and
				// eases back to 0 over one second.
				bar.anchoredPosition = new Vector2 (bar.sizeDelta.x * 0.3f, 0f);

				bool overWidth = false;
				// Compares the restored start width with the bar. A content width of 600 and a bar
				// of 500 give overWidth, which disables scrolling; a 900-wide bar keeps scrolling
				// on. The content is then resized to the bar's width.
				if (this.m_sideBar2ndContent.sizeDelta.x >= bar.sizeDelta.x)
						overWidth = true;
				this.m_sideBar2ndContent.sizeDelta = new Vector2 (bar.sizeDelta.x, this.m_sideBar2ndContent.sizeDelta.y);
				this.m_sideBar2ndContent.anchoredPosition = Vector2.zero;
				
				bar.DOKill ();
				bar.DOAnchorPosX (0, 1f).SetDelay (0.1f).SetEase (Ease.OutBack);
				if (overWidth) {
						this.m_sideBar2nd.GetComponent<ScrollRect> ().enabled = false;
				} else {
						this.m_sideBar2nd.GetComponent<ScrollRect> ().enabled = true;
				}
		}

		void ClearSideBar2ndContent ()
		{
				// Only child 0 is moved back under this object, parked away from view and hidden;
				// the show routine clears before parenting, so the content holds at most one bar.
				if (m_sideBar2ndContent.childCount > 0) {
						RectTransform child = m_sideBar2ndContent.GetChild (0) as RectTransform;
						child.SetParent (this.transform);
						child.anchoredPosition = new Vector2 (2000, 2000);
						child.gameObject.SetActive (false);
				}        
		}

		public void HideSideBar2nd ()
		{
				// Cleared first, so the next ShowSideBar2nd call for any bar, even the same one,
				// passes its check.
				m_curBarShowing = null;
				StartCoroutine (HideSideBar2ndAnim ());
		}

		IEnumerator HideSideBar2ndAnim ()
		{
				// After the delay this only stops tweens on the second side bar; it leaves the bar
				// active.
				yield return new WaitForSeconds (0.15f);
				this.m_sideBar2nd.DOKill ();
		}
}
