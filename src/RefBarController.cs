/*
 * In Level mode, drives a side tab that holds the current level's reference image; in any other
 * mode Awake deactivates the object. Awake parks the container at the side, Start loads the image
 * and slides it in after two seconds, and the tab button toggles it in and out. Tapping the image
 * zooms it toward the screen centre over a mask, and tapping the mask shrinks it back.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RefBarController : BaseView {

	public RectTransform m_container;
	public Transform m_content;
	public Image m_mask;
	public Button m_button;
	public Image m_btnImage;
	public Image m_refImage;
	bool m_isShowing;
	Vector2 m_originPos;
	/// <summary>
	/// Anchored x where the container rests while collapsed; Awake parks it here and
	/// HideContentAnim slides back to it.
	/// </summary>
	float m_hideX = -43f;
	bool m_zooming;
	Canvas m_canvas;

	void Awake () {
		if (GameState.Instance.GetMode()==GameState.Mode.Level) {
			m_originPos = m_container.anchoredPosition;
			m_container.anchoredPosition = new Vector2(m_hideX, m_originPos.y);
			m_content.gameObject.SetActive(false);
			m_btnImage.transform.localScale = new Vector3(1,1,1);
			// The parent canvas is cached so zooming can raise its sorting order above other UI.
			m_canvas = base.transform.parent.GetComponent<Canvas>();
		}else {
			this.gameObject.SetActive(false);
		}
	}

	void Start () {
		if (GameState.Instance.GetMode()==GameState.Mode.Level) {
			var lv = GameState.Instance.GetLevel();
			// Maps the level to an image number from 1 to 6: level 7 gives 1, and level 12 gives
			// 0, which becomes 6.
			int idx = (((int)lv)%6);
			if (idx==0)
				idx = 6;
			string refName = StringKit.CombineString ("SelectLevel/", GameState.Instance.GetSubjectStr(), "/" + idx.ToString(), ".png");
			StartCoroutine(LoadSpriteAndReplace (refName, m_refImage, (obj) => {
				m_refImage.transform.localScale = Vector3.one * 0.4193421f;
				PerformKit.performWithDelay(() => {
					ShowContent();
				}, 2f);
			}));
		}
	}

	public void ShowContent () {
		StartCoroutine(ShowContentAnim());
	}

	IEnumerator ShowContentAnim () {
		m_isShowing = true;
		// The button stays disabled through the 0.15 s pause and the 0.5 s slide, so a second
		// toggle cannot start mid-animation.
		m_button.enabled = false;
		yield return new WaitForSeconds(0.15f);
		m_content.gameObject.SetActive(true);
		m_btnImage.transform.localScale = new Vector3(1,1,1);
		m_btnImage.transform.DORotateQuaternion(Quaternion.Euler(0, 0, -180), 0.5f);
		yield return m_container.DOAnchorPosX(m_originPos.x, 0.5f).WaitForCompletion();
		m_button.enabled = true;
	}

	public void HideContent () {
		StartCoroutine(HideContentAnim());
	}
	
	IEnumerator HideContentAnim () {
		m_isShowing = false;
		m_button.enabled = false;
		yield return new WaitForSeconds(0.15f);
		m_btnImage.transform.localScale = new Vector3(1,1,1);
		m_btnImage.transform.DORotateQuaternion(Quaternion.Euler(0, 0, 0), 0.5f);
		yield return m_container.DOAnchorPosX(m_hideX, 0.5f).WaitForCompletion();
		m_button.enabled = true;
	}

	public void OnBtnClick () {
		GameAudio.Instance.PlayCommonButton();
		if (m_isShowing) {
			HideContent();
		}else {
			ShowContent();
		}
	}

	public void OnContentClick () {
		// m_zooming blocks a new zoom until the running one finishes its 0.75 s scale.
		if (!m_zooming) {
			StartCoroutine(ZoomIn());
		}
	}

	public void OnMaskClick () {
		if (!m_zooming) {
			StartCoroutine(ZoomOut());
		}
	}

	IEnumerator ZoomIn () {
		GameAudio.Instance.PlayPopupOpen();
		m_zooming = true;
		m_mask.gameObject.SetActive(true);
		m_button.gameObject.SetActive(false);
		// Sorting order 11 lifts the zoomed image and mask over the rest of the UI; ZoomOut
		// restores 8.
		m_canvas.sortingOrder = 11;
		m_content.GetComponent<Button>().enabled = false;
		m_content.GetComponent<Image>().enabled = false;
		m_container.transform.DOMove(Vector3.zero, 0.75f);
		yield return m_container.DOScale(1.82f, 0.75f).WaitForCompletion();
		m_zooming = false;
	}

	IEnumerator ZoomOut () {
		GameAudio.Instance.PlayPopupClose();
		m_zooming = true;
		m_container.DOAnchorPos(new Vector2(78, 370), 0.75f);
		yield return m_container.DOScale(0.7f, 0.75f).WaitForCompletion();
		// DOMove worked in world space, so the local z is zeroed once the zoom-out ends.
		m_container.localPosition = new Vector3(m_container.localPosition.x, m_container.localPosition.y, 0);
		m_content.GetComponent<Button>().enabled = true;
		m_content.GetComponent<Image>().enabled = true;
		m_mask.gameObject.SetActive(false);
		m_button.gameObject.SetActive(true);
		m_zooming = false;
		m_canvas.sortingOrder = 8;
	}

}
