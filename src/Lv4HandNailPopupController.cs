/*
 * Runs a nail-painting popup. InitGame hides the four tool panels and the finish buttons, and
 * starts coroutine loads of the mask, background and cover images for the chosen style. StartGame
 * opens the thick-pen panel after one second, and tab clicks swap which icon panel sits under the
 * side bar content. Update paints only while a pen panel is that content's first child. Picking a
 * tool sets the brush size, eraser or colour, or loads a seal or decoration sprite, and most picks
 * reveal the close and apply-all buttons. Both buttons copy the canvas into m_paintFinalTex, and
 * apply-all also sets m_applyAll.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class Lv4HandNailPopupController : BasePopupGame
{
	public RenderTexturePainter m_paintCanvas;
	public SpriteRenderer m_yingzhang;
	public SpriteRenderer m_zhuangshi;
	public SpriteRenderer m_paintBg;
	public SpriteRenderer m_paintCover;
	public Transform m_sideBar;
	public Transform m_sideBar2nd;
	public RectTransform m_sideBar2ndContent;
	
	public RectTransform m_Lv4HandNailPenCuIcons;
	public RectTransform m_Lv4HandNailPenXiIcons;
	public RectTransform m_Lv4HandNailYingzhangIcons;
	public RectTransform m_Lv4HandNailDecorateIcons;
	
	public Transform m_closeBtn;
	public Transform m_applyAllBtn;
	public Transform m_model;
	
	public Texture2D m_paintFinalTex;
	public bool m_yingzhangHadSprite = false;
	public bool m_zhaungshiHadSprite = false;
	protected string m_dragingToolSoundId;
	
	public bool m_applyAll = false;
		
	public Image m_bg;
	public Image m_model2;

	public int m_style = 1;

	private RectTransform m_curBarShowing;

	protected override void InitGame()
	{
		m_paintCanvas.Init ();

		//blend 的多重写法，实现混合两张图片的功能
		m_paintCanvas.canvasMat.SetFloat ("_BlendSrc",1);

		m_Lv4HandNailPenCuIcons.gameObject.SetActive (false);
		m_Lv4HandNailPenXiIcons.gameObject.SetActive (false);
		m_Lv4HandNailYingzhangIcons.gameObject.SetActive (false);
		m_Lv4HandNailDecorateIcons.gameObject.SetActive (false);
		
		m_closeBtn.gameObject.SetActive (false);
		m_applyAllBtn.gameObject.SetActive (false);

		// The style number picks the folder, so m_style 1 loads "Lv4/popup/style/1/paint.png" as
		// the canvas mask; the load is a coroutine, so the mask may arrive after InitGame has
		// returned.
		string maskPath = "Lv4/popup/style/" + m_style.ToString () + "/paint.png";
		StartCoroutine (LoadTexture (maskPath, (obj) => {
			m_paintCanvas.maskTexture = obj;
		}));

		string bgPath = "Lv4/popup/style/" + m_style.ToString () + "/bg.png";
		StartCoroutine (LoadSpriteAndReplace (bgPath, m_paintBg, (obj) => {
		}));

		string coverPath = "Lv4/popup/style/" + m_style.ToString () + "/cover.png";
		StartCoroutine (LoadSpriteAndReplace (coverPath, m_paintCover, (obj) => {
		}));

		
		// Unlike the coroutine loads above, these two sprites are read at once from the already
		// loaded sprites.
		m_bg.sprite = loadedSprite["Lv4/popup/bg.png"];
		m_model2.sprite = loadedSprite["Lv4/popup/model.png"];
	}

	protected override void StartGame()
	{
		//只播放一次引导
		if (!(BaseSalonManager.Instance as Lv4Manager).m_popupHadPlayVoice)
		{
			(BaseSalonManager.Instance as Lv4Manager).m_popupHadPlayVoice = true;
		}

		PerformKit.performWithDelay(()=>{
			ShowSideBar2nd(m_Lv4HandNailPenCuIcons);
		}, 1f);
	}

	//选择步骤tab
	public void OnBenchClick(int index)
	{
		// Index 1 to 4 maps to thick pen, thin pen, seal and decoration panels; any other index
		// does nothing.
		switch (index)
		{
			case 1:
			{
				ShowSideBar2nd(m_Lv4HandNailPenCuIcons);
			}
				break;
			case 2:
			{
				ShowSideBar2nd(m_Lv4HandNailPenXiIcons);
			}
				break;
			case 3:
			{
				ShowSideBar2nd(m_Lv4HandNailYingzhangIcons);
			}
			break;
			case 4:
			{
				ShowSideBar2nd(m_Lv4HandNailDecorateIcons);
			}
			break;
		}
	}

	void ShowFinishButton()
	{
		m_closeBtn.gameObject.SetActive(true);
		m_applyAllBtn.gameObject.SetActive(true);
	}
	
	//选择粗笔
	public void OnPenCuIconClick(Transform tf)
	{
		GameAudio.Instance.PlayRandomSound();
		// The thick pen brush is 0.32, twice the thin pen's 0.16.
		m_paintCanvas.brushScale = 0.32f;
		var penType = tf.name;
		// An icon named "-1" turns on erasing; any other name must parse as an integer, and the
		// lookup adds one, so icon "0" asks for colour 1. The finish buttons appear even when the
		// eraser is picked.
		if (penType == "-1")
		{
			m_paintCanvas.isErase = true;
		}
		else
		{
			m_paintCanvas.isErase = false;
			m_paintCanvas.paintType = RenderTexturePainter.PaintType.DrawLine;
			m_paintCanvas.penColor = ConfigGameColor.Instance.GetLv4HandPopCuColor(int.Parse(penType) + 1);
		}
		ShowFinishButton();
	}	
	
	//选择细笔
	public void OnPenXiIconClick(Transform tf)
	{
		GameAudio.Instance.PlayRandomSound();
		m_paintCanvas.brushScale = 0.16f;
		var penType = tf.name;
		if (penType == "-1")
		{
			m_paintCanvas.isErase = true;
		}
		else
		{
			m_paintCanvas.isErase = false;
			m_paintCanvas.paintType = RenderTexturePainter.PaintType.DrawLine;
			m_paintCanvas.penColor = ConfigGameColor.Instance.GetLv4HandPopXiColor(int.Parse(penType) + 1);

		}
		ShowFinishButton();
	}
	
	//选择印章
	public void OnYingzhangIconClick(Transform tf)
	{
		// A name of 0 or less hides the seal and clears the flag without showing the finish
		// buttons; a positive n loads seal_n.png, and the renderer is enabled only once that load
		// completes.
		var yingzhangType = int.Parse(tf.name);
		if (yingzhangType <= 0)
		{
			m_yingzhang.enabled = false;
			m_yingzhangHadSprite = false;
		}
		else
		{
			
			m_yingzhangHadSprite = true;
			GameAudio.Instance.PlayRandomSound();
			var path = "Lv4/popup/yinzhang/seal_" + yingzhangType + ".png";
			
			StartCoroutine (LoadSpriteAndReplace (path, m_yingzhang, (obj) => {
				m_yingzhang.enabled = true;
			}));
			ShowFinishButton();
		}
		
	}
	
	//选择点缀
	public void OnZhuangshiIconClick(Transform tf)
	{
		// Follows the same rule as the seal: 0 or less hides the decoration, and a positive n
		// loads decorate_n.png.
		var zhuangshiType = int.Parse(tf.name);
		if (zhuangshiType <= 0)
		{
			m_zhuangshi.enabled = false;
			m_zhaungshiHadSprite = false;
		}
		else
		{
			GameAudio.Instance.PlayRandomSound();
			
			m_zhaungshiHadSprite = true;
			var path = "Lv4/popup/zhuangshi/decorate_" + zhuangshiType + ".png";
			
			StartCoroutine (LoadSpriteAndReplace (path, m_zhuangshi, (obj) => {
				m_zhuangshi.enabled = true;
			}));
			ShowFinishButton();
		}
	}

	void Update()
	{
		// Painting is allowed only when no purchase popup exists and the first child of the
		// content is a pen panel; this relies on ClearSideBar2ndContent having moved the previous
		// panel out.
		Transform isCanvasClick = m_sideBar2ndContent;
		
		if (IapPopup.Instance == null && isCanvasClick.childCount > 0)
		{
			if (isCanvasClick.GetChild(0) == m_Lv4HandNailPenCuIcons || isCanvasClick.GetChild(0) == m_Lv4HandNailPenXiIcons)
			{
				if (Input.GetMouseButtonDown(0))
				{
					// The looping pen sound starts on press, and its id is kept so the release
					// branch can stop it.
					m_dragingToolSoundId = AudioManager.Instance.PlayMusic ("Project/pen", 1f, true, false);
				}

				if (Input.GetMouseButton(0))
				{
					m_paintCanvas.Drawing(Input.mousePosition, null, false);
				}
				else if (Input.GetMouseButtonUp(0))
				{
					m_paintCanvas.EndDraw();
					
					if (!string.IsNullOrEmpty(m_dragingToolSoundId))
					{
						AudioManager.Instance.StopMusicByGUID(m_dragingToolSoundId);
            
						m_dragingToolSoundId = null;
					}
				}
			}
		}
	}

	public override void OnClickClose()
	{
		// The canvas is captured before the base close runs.
		SaveDrawCanvas();
		
		base.OnClickClose();
		
		m_sideBar.gameObject.SetActive(false);
		m_sideBar2nd.gameObject.SetActive(false);
		
	}
	
	public void OnClickApplyAll()
	{
		m_applyAll = true;
		SaveDrawCanvas();
		base.OnClickClose();
		m_sideBar.gameObject.SetActive(false);
		m_sideBar2nd.gameObject.SetActive(false);
	}

	void SaveDrawCanvas()
	{
		m_paintFinalTex = toTexture2D(m_paintCanvas.renderTexture);
	}
	
	//texturetype 为ARGBHalf没用 canvastype会被修改
	Texture2D GetRTPixels(RenderTexture rt)  
	{  
		// RenderTexture.active is saved and restored around the read, so the caller's active
		// target is unchanged.
		RenderTexture currentActiveRT = RenderTexture.active;  
		
		RenderTexture.active = rt ;
		
		Texture2D tex = new Texture2D(rt.width, rt.height);  
		tex.ReadPixels(new Rect(0, 0, tex.width, tex.height),0,0) ;

		RenderTexture.active = currentActiveRT;  
		return tex;  
	}
	
	private Texture2D toTexture2D(RenderTexture rTex)
	{
		// ReadPixels copies from the active render texture, so rTex is made active first, and
		// Apply uploads the pixels. Unlike GetRTPixels, this leaves rTex as the active render
		// texture.
		Texture2D tex = new Texture2D(rTex.width, rTex.height, TextureFormat.ARGB32, false);
		RenderTexture.active = rTex;
		tex.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
		tex.Apply();
		return tex;
	}

	//侧边栏二级目录
	public void ShowSideBar2nd(RectTransform bar)
	{
		//如果内部已经包含了要显示的组件  直接跳过
		if(m_curBarShowing == bar)
		{
			return;
		}

		StartCoroutine (ShowSideBar2ndAnim (bar));
	}

	IEnumerator ShowSideBar2ndAnim(RectTransform bar)
	{
		yield return new WaitForSeconds (0.15f);

		GameAudio.Instance.PlaySidebar();
		m_curBarShowing = bar;

		//stop安装动画的
		DOTween.Kill(m_sideBar2nd);
		
		m_sideBar2nd.gameObject.SetActive(true);

		// The old panel is removed first so that GetChild(0) in Update becomes the new panel.
		ClearSideBar2ndContent();
		
		bar.gameObject.SetActive(true);
		bar.SetParent(m_sideBar2ndContent);
		bar.localScale = Vector3.one;
	
		//让二级目录成左右动画变化
		bar.anchoredPosition    = new Vector2(bar.sizeDelta.x * 0.3f, 0);
		// The content width is matched to the panel, while its height is kept.
		m_sideBar2ndContent.sizeDelta    = new Vector2(bar.sizeDelta.x, m_sideBar2ndContent.sizeDelta.y);
		m_sideBar2ndContent.anchoredPosition    = Vector2.zero;

		DOTween.Kill(bar);
		bar.DOAnchorPosX(0,1).SetDelay(0.1f).SetEase(Ease.OutBack);
	}
	
	private void ClearSideBar2ndContent()
	{
		if(m_sideBar2ndContent.childCount > 0)
		{
			// Only the first child is moved. It is parked under the popup at (2000, 2000) and
			// deactivated, so it can be parented back later.
			var bar = m_sideBar2ndContent.GetChild(0) as RectTransform;
			bar.SetParent(transform);
			bar.anchoredPosition = new Vector2(2000, 2000);
			bar.gameObject.SetActive(false);
		}
	}
}
