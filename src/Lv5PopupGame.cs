/*
 * A popup mini-game for decorating a model: the player picks a Youtong color, paints on a
 * render-texture canvas with a pen color or the eraser, and picks Diwen and Tiezhi sprites. Each
 * category's first valid pick sets one slot of m_checkFinish. Once all four slots are set,
 * m_finishAll turns true and the close button switches to its OK image. Icon panels are swapped
 * into m_sideBar2ndContent by reparenting, and Update forwards mouse input to the painter only
 * while the pen-color panel is the child shown. Closing copies the canvas into m_paintFinalTex
 * before the base close logic runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class Lv5PopupGame : BasePopupGame {

	public RenderTexturePainter m_paintCanvas;
	public SpriteRenderer m_paintBg;
	public SpriteRenderer m_paintCover;

	public Transform m_sideBar;
	public Transform m_sideBar2nd;
	public RectTransform m_sideBar2ndContent;
	public RectTransform m_Lv5YoutongIcons;
	public RectTransform m_Lv5PenColorIcons;
	public RectTransform m_Lv5DiwenIcons;
	public RectTransform m_Lv5TiezhiIcons;

	public Transform m_closeBtn;
	public Transform m_applyAllBtn;

	public Transform m_closeCloseImage;
	public Transform m_closeOKImage;

	/// <summary>
	/// Read by Lv5ViewController's close delegate to decide whether m_model is moved into the bag;
	/// nothing in this class clears it once set.
	/// </summary>
	public bool m_finishAll;

	public int m_style = 1;
	/// <summary>
	/// Slot 0 is the Youtong color, 1 the pen color, 2 Diwen and 3 Tiezhi; CheckFinish needs every
	/// slot true.
	/// </summary>
	public bool[] m_checkFinish = new bool[4];

	/// <summary>
	/// Lv5ViewController.OnBagToolRefresh reparents this transform and looks up its children by
	/// name (Bg, Diwen, Tiezhi, Cover, Shadow, PaintCanva).
	/// </summary>
	public Transform m_model;

	public Texture2D m_paintFinalTex;
	public bool m_diwenHadSprite;
	public bool m_tiezhiHadSprite;
	public SpriteRenderer m_diwen;
	public SpriteRenderer m_tiezhi;
	/// <summary>
	/// Holds the GUID returned by PlayMusic on mouse press, so the matching loop can be stopped on
	/// release.
	/// </summary>
	protected string m_dragingToolSoundId = null;

	public bool m_applyAll;

	public Image m_bg;
	public SpriteRenderer m_shader;
	public SpriteRenderer m_shadow;
	public SpriteRenderer m_modelBg;

	protected override void InitGame() {
		
		m_paintCanvas.Init();

		// Writes BlendMode.One as a float into the canvas material's _BlendSrc property, after
		// Init has run.
		m_paintCanvas.canvasMat.SetFloat("_BlendSrc", (float)UnityEngine.Rendering.BlendMode.One);

		m_bg.sprite = loadedSprite["Lv5/popup/bg.png"];
		m_shader.sprite = loadedSprite["Lv5/popup/shader.png"];
		m_shadow.sprite = loadedSprite["Lv5/popup/shadow.png"];
	}

	protected override void StartGame() {
		// 引导开始语音
		GameAudio.Instance.PlayVO(38);
		// After the delay the Youtong panel opens by itself, so the player starts on the first
		// category.
		PerformKit.performWithDelay(()=>{
			ShowSideBar2nd(m_Lv5YoutongIcons);
			}, 1);

	}

	/// <summary>
	/// Indexes 1 to 4 select a panel; any other value opens nothing but still reveals the close
	/// button.
	/// </summary>
	public void OnBenchClick(int index) {
		switch(index) {
		case 1:
			ShowSideBar2nd(m_Lv5YoutongIcons);
			break;
		case 2:
			ShowSideBar2nd(m_Lv5PenColorIcons);
			break;
		case 3:
			ShowSideBar2nd(m_Lv5DiwenIcons);
			break;
		case 4:
			ShowSideBar2nd(m_Lv5TiezhiIcons);
			break;
		default:
			break;
		}

		ShowFinishButton();
	}

	private void ShowFinishButton() {
		m_closeBtn.gameObject.SetActive(true);
	}

	/// <summary>
	/// Counts the true slots and acts only when the count equals the array length, i.e. when all
	/// four categories are done.
	/// </summary>
	private void CheckFinish() {
		int doneCount = 0;

		for (int i=0; i<m_checkFinish.Length; i++) {
			if (m_checkFinish[i]) {
				++doneCount;
			}
		}

		if (doneCount == m_checkFinish.Length) {
			m_finishAll = true;
			m_closeCloseImage.gameObject.SetActive(false);
			m_closeOKImage.gameObject.SetActive(true);
		}
	}

	public void OnYoutongIconClick(Transform tf) {
		
		// The icon's name is parsed as the color index, so a non-numeric name throws
		// FormatException.
		m_modelBg.color = ConfigGameColor.Instance.GetLv5PopupColor(int.Parse(tf.name));

		m_checkFinish[0] = true;
		CheckFinish();
	}

	public void OnPenColorIconClick(Transform tf) {
		GameAudio.Instance.PlayRandomSound ();
		RenderTexturePainter.PaintType mode;
		string type = tf.name;
		m_paintCanvas.brushScale = 0.32f;

		// The name "-1" selects the eraser; any other name is parsed as a color index, and the
		// brush scale of 0.32 applies to both.
		if (type == "-1") {
			mode = RenderTexturePainter.PaintType.Erase;
			m_paintCanvas.isErase = true;
		} else {
			mode = RenderTexturePainter.PaintType.DrawLine;
			m_paintCanvas.isErase = false;
			m_paintCanvas.paintType = mode;
			m_paintCanvas.penColor = ConfigGameColor.Instance.GetLv5PopupColor(int.Parse(type));
		}



		// Choosing the eraser also marks the pen category as done.
		m_checkFinish[1] = true;
		CheckFinish();

	}

	public void OnDiwenIconClick(Transform tf) {
		int index = int.Parse(tf.name);
		// A name of "0" or below hides the layer and returns before slot 2 is set, so choosing
		// "none" does not count toward finishing.
		if (index <= 0) {
			m_diwen.enabled = false;
			m_diwenHadSprite = false;
			return;
		}

		m_diwenHadSprite = true;

		GameAudio.Instance.PlayRandomSound();
		string path = "Lv5/popup/pattern/" + index + ".png";
		// The sprite loads asynchronously and the renderer is enabled only in the callback, while
		// slot 2 is set at once.
		StartCoroutine(LoadSpriteAndReplace(path, m_diwen, (tex)=>{
			m_diwen.enabled = true;
		}));

		m_checkFinish[2] = true;
		CheckFinish();
	}

	public void OnTiezhiIconClick(Transform tf) {
		int index = int.Parse(tf.name);
		// Same rule as Diwen: an index of 0 or below hides the sticker and leaves slot 3
		// untouched.
		if (index <= 0) {
			m_tiezhi.enabled = false;
			m_tiezhiHadSprite = false;
			return;
		}
		m_tiezhiHadSprite = true;
		GameAudio.Instance.PlayRandomSound();
		string path = "Lv5/popup/decoration/" + index + ".png";
		StartCoroutine(LoadSpriteAndReplace(path, m_tiezhi, (tex)=>{
			m_tiezhi.enabled = true;
		}));

		m_checkFinish[3] = true;
		CheckFinish();
	}

	public void OnPenCuIconClick(Transform tf) {
	}

	public void OnPenXiIconClick(Transform tf) {
	}

	public void OnYingzhangIconClick(Transform tf) {
	}

	public void OnZhuangshiIconClick(Transform tf) {
	}

	void Update() {
		RectTransform mRT = m_sideBar2ndContent;

		// Painting input is handled only when no IapPopup instance exists and child 0 of the
		// content is the pen-color panel.
		if (null == IapPopup.Instance && mRT.childCount > 0 && mRT.GetChild(0) == m_Lv5PenColorIcons) {
			// Press starts the pen loop, holding draws at the mouse position every frame, and
			// release ends the stroke and stops the loop.
			if (Input.GetMouseButtonDown(0)) {
				m_dragingToolSoundId = AudioManager.Instance.PlayMusic ("Project/pen");
			}

			if (Input.GetMouseButton(0)) {
				m_paintCanvas.Drawing(Input.mousePosition, null, false);
			}
			else if(Input.GetMouseButtonUp(0))
			{
				m_paintCanvas.EndDraw();
				if (!string.IsNullOrEmpty (m_dragingToolSoundId)) {
					AudioManager.Instance.StopMusicByGUID (m_dragingToolSoundId);
					m_dragingToolSoundId = null;
				}
			}
		}
	}

	public override void OnClickClose() {

		// The painted render texture is captured before the base close logic runs.
		SaveDrawCanvas();
		base.OnClickClose();
		
		m_sideBar.gameObject.SetActive(false);
		m_sideBar2nd.gameObject.SetActive(false);
	}


	public void OnClickApplyAll(){
		// Flags apply-all, then follows the same close steps as OnClickClose.
		m_applyAll = true;
		SaveDrawCanvas();
		base.OnClickClose();
		m_sideBar.gameObject.SetActive(false);
		m_sideBar2nd.gameObject.SetActive(false);
	}

	private void SaveDrawCanvas() {
		m_paintFinalTex = toTexture2D(m_paintCanvas.renderTexture);
	}

	/// <summary>
	/// Reads rt into a new default-format texture while rt is temporarily active, then restores the
	/// render texture that was active before.
	/// </summary>
	private Texture2D GetRTPixels(RenderTexture rt) {  
		// Remember currently active render texture  
		RenderTexture currentActiveRT = RenderTexture.active;  

		// Set the supplied RenderTexture as the active one  
		RenderTexture.active = rt;  

		// Create a new Texture2D and read the RenderTexture image into it  
		Texture2D tex = new Texture2D(rt.width, rt.height);  
		tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);  

		// Restore previously active render texture  
		RenderTexture.active = currentActiveRT;  
		return tex;  
	}


	Texture2D toTexture2D(RenderTexture rTex) {
		// Creates an ARGB32 texture without mipmaps at full size; Apply uploads the read pixels.
		Texture2D tex = new Texture2D(rTex.width, rTex.height, TextureFormat.ARGB32, false);
		// ReadPixels looks at the active RenderTexture.
		RenderTexture.active = rTex;
		tex.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
		tex.Apply();
		return tex;
	}

	/// <summary>
	/// The panel last shown; ShowSideBar2nd ignores a request to show it again.
	/// </summary>
	RectTransform m_curBarShowing = null;
	public void ShowSideBar2nd(RectTransform bar) {
		if (m_curBarShowing == bar) return;

		StartCoroutine(ShowSideBar2ndAnim(bar));
	}
	IEnumerator ShowSideBar2ndAnim(RectTransform bar) {
		// After 0.15 s the old panel is removed, the new one is reparented and offset by 30% of
		// its width, and the content width is matched. For a 400-wide panel it starts at x = 120
		// and slides to 0 over 1 s with OutBack after 0.1 s.
		yield return new WaitForSeconds(0.15f); 

		GameAudio.Instance.PlaySidebar ();
		m_curBarShowing = bar;
		m_sideBar2nd.DOKill ();
		m_sideBar2nd.gameObject.SetActive (true);
		ClearSideBar2ndContent();
		bar.gameObject.SetActive (true);
		bar.SetParent (m_sideBar2ndContent);
		bar.localScale = Vector3.one;
		bar.anchoredPosition = new Vector2 (bar.sizeDelta.x * 0.3f, 0);
		m_sideBar2ndContent.sizeDelta = new Vector2 (bar.sizeDelta.x, m_sideBar2ndContent.sizeDelta.y);
		m_sideBar2ndContent.anchoredPosition = Vector2.zero;
		bar.DOKill ();
		bar.DOAnchorPosX (0, 1).SetDelay (0.1f).SetEase (Ease.OutBack);

	}

	/// <summary>
	/// Only child 0 is moved back under the popup root, parked at (2000, 2000) and deactivated, so
	/// it can be reparented later; Update relies on child 0 being the current panel.
	/// </summary>
	void ClearSideBar2ndContent() {
		if (m_sideBar2ndContent.childCount > 0) {
			RectTransform curBar = m_sideBar2ndContent.GetChild (0) as RectTransform;
			curBar.SetParent (this.transform);
			curBar.anchoredPosition = new Vector2(2000, 2000);
			curBar.gameObject.SetActive (false);
		}
	}
}
