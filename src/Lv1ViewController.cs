/*
 * Drives the first level's steps on the model: foam tool, foam clean, hufasu, hufasu clean, dray
 * combing, hair style and hair colour. Each step's completion callback plays a full-screen
 * particle, ticks its tool and asks the manager to check for level finish. It also tells the UI to
 * enable the next gated tool, so steps 2 to 5 unlock in order. The three wet-hair layers in
 * m_spaHairs are swapped by the foam animation and again by comb progress, before the chosen style
 * sprite replaces them. One-shot flags keep voice lines and progress stages from repeating.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;



public class Lv1ViewController : BaseSpaView {
    










    public RenderTexturePainter m_maskPainter;


	#region 清洁油处理相关
	public RenderTexturePainter     m_oilPainter;
	public PaintCompleteChecker 	m_oilPainterChecker;
	bool m_oilPainterRunning;
	#endregion


    public Transform m_messyHair;
    public SpriteRenderer m_water;
    public SpriteRenderer m_headwear;
    public SpriteRenderer m_braid;
    int m_hairIndex;
    int m_headwearndex;

    #region 泡沫道具 喷泡泡相关
    public Transform     m_xifashuiToolAnimPostion;//泡泡动画位置
	public SpriteRenderer 	m_xifashui;//泡泡阴影
    public Transform m_hufasuToolAnimPostion;//护发素动画位置
    public SpriteRenderer m_hufasu;//护发素
    public SpriteRenderer   m_hufasuCover;
    //所有可选发型，必须与分类的道具有相同的顺序
    public Transform[] m_spaHairs;
    public SpriteRenderer m_hair;//显示的发型
    #endregion
    public Transform m_hairEffect;


    /// <summary>
    /// Set once foam progress passes half, so the hair swap animation starts only once even though
    /// progress keeps arriving.
    /// </summary>
    bool m_foamToolProgressDo0;


    /// <summary>
    /// Created on the first comb hover and reused, so its finish action is registered once and the
    /// same instance handles every later hover.
    /// </summary>
    ToolHoverFade   m_DrayToolHoverFade;
    /// <summary>
    /// Last reported comb progress, shown again when the tool is picked up so the bar resumes where
    /// it stopped.
    /// </summary>
    float m_drayToolProgress;
    bool m_drayToolStartDoneOnce;
    /// <summary>
    /// One flag per comb stage; once all four are set, OnDrayToolHoverProgress returns at once.
    /// </summary>
    bool               m_drayToolProgressDo0;
    bool               m_drayToolProgressDo1;
    bool               m_drayToolProgressDo2;
    bool               m_drayToolProgressDo3;
    bool m_hairStyleToolHadPlay;
    bool m_hairColorToolHadPlay;
    /// <summary>
    /// Kept from the first colour tool click so the close callback can tick it later.
    /// </summary>
    Transform m_hairColorToolTF;

    public override void OnInit() {

	}



	public override void OnStart() {

		base.OnStart ();

		
		
	}





	#region 护发素道具
	protected override void OnFoamToolStartDoOnce(FoamTool tool)
	{
		GameAudio.Instance.PlayVO (15);
	}

	protected override void OnFoamToolProgressCallBack(FoamTool tool,float progress)
	{
		if (m_foamToolProgressDo0) {
			return;
		}

	
		// At progress 0.6 the flag is set and the animation starts; every later call returns at
		// the check above.
		if (progress > 0.5f && !m_foamToolProgressDo0) {
			m_foamToolProgressDo0 = true;
			StartCoroutine (OnFoamToolCompleteCallAnim());
		}
	}

    protected override void OnFoamToolCompleteCall (FoamTool tool)
    {
		BaseSalonManager.Instance.ShowFullParticle (true);

		TransformKit.SpriteFadeOut (m_xifashui.transform, 0.5f);
    }

	/// <summary>
	/// Crossfades the wet-hair layers. Layer 1 appears while layer 0 fades over 0.25 s, and two
	/// seconds later layer 2 appears while layer 1 fades. After one more second, layers 0 and 1 are
	/// deactivated, leaving layer 2. The faded layers stay at zero alpha, which is why the comb
	/// stage resets all three to full opacity.
	/// </summary>
	IEnumerator OnFoamToolCompleteCallAnim()
	{
		m_spaHairs [1].gameObject.SetActive (true);
		m_spaHairs [0].GetComponent<SpriteRenderer> ().DOFade (0.0f, 0.25f);
		yield return new WaitForSeconds (2.0f);
		m_spaHairs [2].gameObject.SetActive (true);
		m_spaHairs [1].GetComponent<SpriteRenderer> ().DOFade (0.0f, 0.25f);
		yield return new WaitForSeconds (1.0f);
		m_spaHairs [0].gameObject.SetActive (false);
		m_spaHairs [1].gameObject.SetActive (false);
	}

    protected override void OnFoamToolBackCall(UGUIDrag drager)
    {
        //---护发素的游戏
        base.OnFoamToolBackCall(drager);
        // The clean tool is a sibling named "Tool_foamClean" under the same parent; it is shown
        // and the spent foam tool hidden, so the rinse step takes its place.
        GameObject go = drager.transform.parent.Find("Tool_foamClean").gameObject;
        go.SetActive(true);
        drager.gameObject.SetActive(false);
      
    }
    #endregion



    #region 护发素清洗道具
    protected override void OnFoamCleanToolCompleteCall (FoamCleanTool tool)
	{
		BaseSalonManager.Instance.ShowFullParticle (true);
	}

	protected override void OnFoamCleanToolCompleteBackCall (UGUIDrag drager)
	{
		// Disabling the drag stops further use; the tick plus CheckLevelFinish counts one of the
		// five ticks Lv1Manager needs, and step 2 unlocks the next gated tool.
		drager.enabled = false;
		TickController.Instance.AddTo (drager.transform);

        BaseSalonManager.Instance.CheckLevelFinish();

        m_spaUI.ActiveTools(true, 2);
	}
    #endregion

    #region 护发素道具
    protected override void OnHufasuToolComplete(Transform tool)
	{
		BaseSalonManager.Instance.ShowFullParticle (true);

		// Completion by collision runs the same timed sequence as releasing the tool, using the
		// drag component of the colliding tool.
		CollisionTriggerTool ctool = tool.GetComponent<CollisionTriggerTool> ();
		StartCoroutine( OnHufasuToolBackCallAnim (ctool.drager));
	}

    protected override void OnHufasuToolBackCall(UGUIDrag drager)
    {

        //---护发素的游戏
        base.OnHufasuToolBackCall(drager);
		StartCoroutine( OnHufasuToolBackCallAnim (drager));
    }

	/// <summary>
	/// Blocks input while the tool returns, then runs a five-second automatic progress bar while
	/// the cover fades over the same five seconds; only then is the block removed and the clean
	/// tool swapped in.
	/// </summary>
	IEnumerator OnHufasuToolBackCallAnim(UGUIDrag drager)
	{
		
		BlockLayer.Show ("BlockLayer2");
		drager.BackPosition ();
		m_spaUI.HideProgressBar ();
		drager.GetComponent<BaseTool>().StopSounds();
		yield return new WaitForSeconds (0.5f);
		m_spaUI.ShowProgressBar ();
		m_spaUI.UpdateProgressBar (0.0f);
		m_spaUI.AutoProgressBar (5.0f);

		TransformKit.SpriteFadeOut (m_hufasuCover.transform, 5);
		yield return new WaitForSeconds (5);
		m_spaUI.HideProgressBar (0.0f);
		BlockLayer.Remove ();
		OnHufasuToolBackCallAnimBackCall (drager);
	}

    void OnHufasuToolBackCallAnimBackCall(UGUIDrag drager)
    {
        // Same sibling swap as the foam tool, bringing in "Tool_hufasuClean" and hiding the spent
        // tool.
        GameObject go = drager.transform.parent.Find("Tool_hufasuClean").gameObject;
        go.SetActive(true);

        drager.gameObject.SetActive(false);
    }
    #endregion

    #region 护发素清洗道具
    protected override void OnHufasuCleanToolCompleteCall(Transform tool)
    {
        BaseSalonManager.Instance.ShowFullParticle(true);
    }

    protected override void OnHufasuCleanToolCompleteBackCall(UGUIDrag drager)
    {
        drager.enabled = false;
        TickController.Instance.AddTo(drager.transform);

        BaseSalonManager.Instance.CheckLevelFinish();
        // Step 3 enables the UI's second gated tool as a drag tool.
        m_spaUI.ActiveTools(true, 3);
    }
    #endregion

    #region 梳头 道具
    public void OnDrayToolStart() {
	
		// The start voice line plays only on the first pick-up; the progress bar always shows the
		// stored progress unless no UI is set.
		if (!m_drayToolStartDoneOnce) {
			OnDrayToolStartDoOnce ();
			m_drayToolStartDoneOnce = true;
		}

	

        if (null == m_spaUI) {
            return;
        }
        m_spaUI.UpdateProgressBar (m_drayToolProgress);
        m_spaUI.ShowProgressBar ();
     
    }

    public void OnDrayToolEnd() 
	{
        if (null == m_spaUI) {
            return;
        }
        m_spaUI.HideProgressBar (0.5f);
    }

	public void OnDrayToolHover(CollisionTriggerTool tool)
	{
		if (m_DrayToolHoverFade == null) {
			m_DrayToolHoverFade = new ToolHoverFade ();
			// Combing fades out the water layer; progress updates drive both the bar and the hair
			// stages.
			m_DrayToolHoverFade.m_target = m_water;
			m_DrayToolHoverFade.m_isFade = true;
			m_DrayToolHoverFade.m_finishProgress = 0.0f;
			m_DrayToolHoverFade.m_progressUpdateAction = (progress) => {
				m_drayToolProgress = progress;
				m_spaUI.UpdateProgressBar(progress);
				OnDrayToolHoverProgress(progress);
			};
			m_DrayToolHoverFade.m_progressFinishAction = () => {
				
				OnDrayToolComplete(tool.transform);
				// Removing before adding keeps the finish handler from being attached twice if the
				// finish action runs more than once.
				tool.drager.OnTweenOverAction -= OnDrayToolFinish;
				tool.drager.OnTweenOverAction += OnDrayToolFinish;
			};
		}



		m_DrayToolHoverFade.OnHover ();
	}

	/// <summary>
	/// Each stage fires once as a threshold passes. The first call restores full opacity to all
	/// three layers. Above 0.3 only layer 2 shows, above 0.6 only layer 1, and above 0.9 only layer
	/// 0. A jump from 0.2 to 0.95 runs all three in one call, ending on layer 0.
	/// </summary>
	void OnDrayToolHoverProgress(float progress)
	{
		if (m_drayToolProgressDo0 && m_drayToolProgressDo1 && m_drayToolProgressDo2 && m_drayToolProgressDo3) {
			return;
		}

		if (!m_drayToolProgressDo0) {
			m_drayToolProgressDo0 = true;

            TransformKit.SetTransparency(m_spaHairs[0].GetComponent<SpriteRenderer>(), 1.0f);
            TransformKit.SetTransparency(m_spaHairs[1].GetComponent<SpriteRenderer>(), 1.0f);
            TransformKit.SetTransparency(m_spaHairs[2].GetComponent<SpriteRenderer>(), 1.0f);
		}

        if (progress > 0.3f && !m_drayToolProgressDo1)
        {
			m_drayToolProgressDo1 = true;

            m_spaHairs[0].gameObject.SetActive(false);
            m_spaHairs[1].gameObject.SetActive(false);
            m_spaHairs[2].gameObject.SetActive(true);
        }
        if (progress > 0.6f && !m_drayToolProgressDo2)
        {
            m_drayToolProgressDo2 = true;

            m_spaHairs[0].gameObject.SetActive(false);
            m_spaHairs[1].gameObject.SetActive(true);
            m_spaHairs[2].gameObject.SetActive(false);
        }

        if (progress > 0.9f && !m_drayToolProgressDo3)
        {
            m_drayToolProgressDo3 = true;

            m_spaHairs[0].gameObject.SetActive(true);
            m_spaHairs[1].gameObject.SetActive(false);
            m_spaHairs[2].gameObject.SetActive(false);
        }
    }

	void OnDrayToolFinish(UGUIDrag drager)
	{
		// Unsubscribes itself so the finish runs once per tween end, then ticks the comb tool.
		drager.OnTweenOverAction -= OnDrayToolFinish;

		OnDrayToolBackCall (drager);
	}

	protected void OnDrayToolStartDoOnce()
	{
		GameAudio.Instance.PlayVO (16);
	}

	protected void OnDrayToolComplete(Transform tool)
	{
		BaseSalonManager.Instance.ShowFullParticle (true);
	}

	protected void OnDrayToolBackCall(UGUIDrag drager)
	{
		drager.enabled = false;
		TickController.Instance.AddTo (drager.transform);

        BaseSalonManager.Instance.CheckLevelFinish();
        // Step 4 enables the UI's third gated tool as a touch tool.
        m_spaUI.ActiveTools(true, 4);
    }
    #endregion


    #region 选择发型
    public void OnHairStyleToolClick(Transform tool) 
	{
		if (!m_hairStyleToolHadPlay) {
			GameAudio.Instance.PlayVO (17);
			m_hairStyleToolHadPlay = true;
		}
		
		// The popup is anchored to the tool; only a finished close loads "Lv1/hair/<index>.png"
		// into m_hair, so index 3 gives "Lv1/hair/3.png".
		Lv1PopupGameController aCtrl = BasePopUp.Show<Lv1PopupGameController> ("Lv1PopupGame", tool);
		aCtrl.SetCloseDelegate ((finish) => {
			if (finish) {

				string pathString = StringKit.CombineString("Lv1/hair/", aCtrl.m_selectIndex.ToString (), ".png");
				
				StartCoroutine( LoadSpriteAndReplace(pathString, m_hair.GetComponent<SpriteRenderer>(), (tex) => {

                    // Once the sprite arrives, the wet layers are hidden and the style is shown
                    // with a fixed tint. The tool is ticked, step 5 unlocked, and the index saved
                    // under "Hair_index".
                    m_spaHairs[0].gameObject.SetActive(false);
                    m_spaHairs[1].gameObject.SetActive(false);
                    m_spaHairs[2].gameObject.SetActive(false);
                    m_hair.gameObject.SetActive(true);

                    BaseSalonManager.Instance.ShowFullParticle (true);
					Color hairColor = ConfigGameColor.Instance.GetHairColor(2);
					m_hair.color = new Color(242.0f/255.0f, 152.0f/255.0f, 73.0f/255.0f, 1.0f);

					TickController.Instance.AddTo(tool);
					
					BaseSalonManager.Instance.CheckLevelFinish();
					
					m_spaUI.ActiveTools(true, 5);

					PlayerPrefs.SetInt ("Hair_index", aCtrl.m_selectIndex);
					PlayerPrefs.Save();
				}));
			}
		});
	}
    #endregion
    #region 选择发色
    public void OnHairColorToolClick(Transform tool) 
	{
		// Only the first tool passed in is stored; it is ticked when the colour bar closes.
		if (null == m_hairColorToolTF) {
			m_hairColorToolTF = tool;
		}
		Lv1UIController uiCtrl = m_spaUI as Lv1UIController;
		uiCtrl.ShowHairColorIcons ();

		if (!m_hairColorToolHadPlay) {
			GameAudio.Instance.PlayVO (18);
			m_hairColorToolHadPlay = true;
		}
	}
		
	public void OnHairColorIconClick(int index) 
	{
		Color hairColor = ConfigGameColor.Instance.GetHairColor(index);
		// Each pick recolours the style at once and overwrites "Hair_color_index", so the last
		// pick before closing is the one that stays saved.
		m_hair.color = hairColor;
		//---存色卡的颜色值
		PlayerPrefs.SetInt ("Hair_color_index", index);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The UI calls this only when the colour bar closes after at least one pick.
	/// </summary>
	public void OnHairColorIconClickCloseCallBack() 
	{
		TickController.Instance.AddTo(m_hairColorToolTF);
		BaseSalonManager.Instance.CheckLevelFinish ();
	}
    #endregion


}
