/*
 * Eye-makeup popup minigame built on BasePopupGame's hooks. Preload registers the model and brow
 * images for the chosen model index, and LoadSceneImages assigns them along with the first
 * eyeshadow texture. InitGame hides all three icon bars and parks the eyeshadow brush off to the
 * side. StartGame plays a voice line and then shows the eyeball bar. Bench buttons 1–3 switch bars
 * and slide the brush in only for bar 2. Each icon category marks one m_checkFinish slot, and once
 * every slot is set the close button swaps its close image for the OK image.
 */
using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;
using UnityEngine.Events;

public class EyeMakeupPopGame : BasePopupGame
{
    public Transform eyeContainer;

    public RenderTexturePainter m_paintCanvas;
    int m_fillColorIndex;
    bool m_fillColorFinish;
    public SpriteRenderer stick;

    #region 工具台
    public Transform m_bench;
    public Image eye_bg;
    public SpriteRenderer eye_cover;
    public SpriteRenderer eye_cover2;
    public RectTransform m_eyeIcons;
    public RectTransform m_eyeshadowIcons;
    public RectTransform m_eyelashIcons;
    #endregion

    #region 轨迹笔刷
    public SpriteRenderer m_eye;//眼球
    public SpriteRenderer m_eyelash;//假睫毛
    public Transform m_eyeshadowTool;
    Vector3 m_eyeshadowToolOriginPos;//笔刷原始位置
    /// <summary>
    /// One slot per category: 0 eyeball, 1 eyeshadow, 2 eyelash.
    /// </summary>
    public bool[] m_checkFinish = new bool[3];
   
    //1.眼影笔刷
    #endregion

    #region 关闭,完成按钮
    public Transform m_closeBtn;
    public Transform m_closeCloseImage;
    public Transform m_closeOKImage;
    #endregion
    public bool m_finishAll;
    public bool m_eyeClear = true;//眼球是否为清空状态
    public bool m_eyeshadowClear = true;//眼影是否为清空状态
    public bool m_eyelashClear = true;//假睫毛是否为清空状态

    #region 预加载额外定义的变量

    [Header("预加载额外定义的变量")]
    public SpriteRenderer m_bg;//人物展示背景色
    public RenderTexturePainter m_eyeShadowPaint;//眼影
    public Image m_model;
    public Image m_eyebrow;
    string m_modelStr;
    string m_eyebrowStr;
    #endregion
    protected override void OnPreloadSceneImages()
    {

        int index = GameDataManager.Instance.modelIndex;
        //替换展示人物的脸和眼睛
        m_modelStr = StringKit.CombineString("MC/EyeMakeupPopGame/model/model",index.ToString(),".png");
        m_eyebrowStr = StringKit.CombineString("MC/EyeMakeupPopGame/model/brow", index.ToString(), ".png");
        InitPreloadSceneImage(m_modelStr);
        InitPreloadSceneImage(m_eyebrowStr);
    }

    protected override void LoadSceneImages()
    {
        // The painter's source texture must be assigned before Init is called.
        m_eyeShadowPaint.sourceTexture = loadedTexture2D["MC/EyeMakeupPopGame/eyeshadow/1.png"];
        m_eyeShadowPaint.Init();
        m_model.sprite = loadedSprite[m_modelStr];
        m_eyebrow.sprite = loadedSprite[m_eyebrowStr];
    }
    // Use this for initialization

    protected override void InitGame()
    {
        base.InitGame();
        m_eyeIcons.gameObject.SetActive(false);
        m_eyeshadowIcons.gameObject.SetActive(false);
        m_eyelashIcons.gameObject.SetActive(false);
        //笔刷原位置记录
        m_eyeshadowToolOriginPos = m_eyeshadowTool.localPosition;
        m_eyeshadowTool.SetLocalPosX(400);
        m_eyeshadowTool.gameObject.SetActive(false);
    }
    protected override void StartGame()
    {
        GameAudio.Instance.PlayVO(26);
        // The eyeball bar appears half a second after the voice line starts.
        PerformKit.performWithDelay(() =>
        {
            ShowSecondBar(m_eyeIcons);
        }, 0.5f);
    }


    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 工具台点击事件
    /// </summary>
    /// <param name="index"></param>
    public void OnBenchClick(int index)
    {
        // Indices other than 1–3 do nothing.
        switch (index)
        {
            case 1:
                ShowSecondBar(m_eyeIcons);
                //眼影操作的是笔刷，需要隐藏
                ScribbleToolShow(m_eyeshadowTool, false);
                break;
            case 2:
                ShowSecondBar(m_eyeshadowIcons);
                //显示笔刷
                ScribbleToolShow(m_eyeshadowTool,true);
                break;
            case 3:
                ShowSecondBar(m_eyelashIcons);
                //假睫毛操作的是图片类，需要隐藏
                ScribbleToolShow(m_eyeshadowTool, false);
                break;
            default:
                break;
        }
    }

    void CheckFinish()
    {
        int finishValue = 0;
        for (int i = 0; i < m_checkFinish.Length; i++)
        {
            if (m_checkFinish[i])
            {
                finishValue++;
            }
        }
        // The count equals the length only when every slot is true. Picking the same category
        // again cannot double count, because the slots are bools.
        if (finishValue == m_checkFinish.Length)
        {
            m_finishAll = true;
            m_closeCloseImage.gameObject.SetActive(false);
            m_closeOKImage.gameObject.SetActive(true);
        }
    }
    
    #region 按钮功能

    /// <summary>
    /// 眼球按钮
    /// </summary>
    /// <param name="icon"></param>
    public void OnEyeIconsClick(Transform icon)
    {
        Debug.Log("####  OnEyeIconsClick  ####");
        OnChangeSpriteWithIcon(m_eye, icon, "MC/EyeMakeupPopGame/eyeball/", null);
        m_checkFinish[0] = true;
        CheckFinish();
    }
    /// <summary>
    /// 眼影按钮
    /// </summary>
    /// <param name="icon"></param>
    public void OnEyeshadowIconsClick(Transform icon)
    {
        //点击播放按钮动画
        m_eyeshadowTool.Jump();
        //清空屏幕
        m_paintCanvas.ClearCanvas();
        // Icon names must parse as integers, otherwise int.Parse throws. Id 0 returns before slot
        // 1 is marked, but the canvas is already cleared and an earlier choice still counts toward
        // finishing.
        int id = int.Parse(icon.name);
        if (id == 0)
        {
            //不选择眼影
            m_eyeshadowClear = true;
            return;
        }
        //选择颜色判断为开始选择状态
        m_eyeshadowClear = false;
        var loadPath = StringKit.CombineString("MC/EyeMakeupPopGame/eyeshadow/", id.ToString(),".png");
        // The texture loads asynchronously, so the brush gets its source when the callback runs.
        // Slot 1 is marked immediately.
        StartCoroutine(LoadTexture(loadPath, (Texture2D tex) => {
            m_eyeshadowTool.GetComponent<ScribbleTool>().sourceTex = tex;
        }));
        m_checkFinish[1] = true;
        CheckFinish();

    }
    /// <summary>
    /// 眼睫毛按钮
    /// </summary>
    /// <param name="icon"></param>
    public void OnEyelashIconsClick(Transform icon)
    {
        //假睫毛
        OnChangeSpriteWithIcon(m_eyelash, icon, "MC/EyeMakeupPopGame/eyelash/", null);
        m_checkFinish[2] = true;
        CheckFinish();
    }

    /// <summary>
    /// 控制笔刷的显示与隐藏
    /// </summary>
    /// <param name="tool"></param>
    /// <param name="show"></param>
    void ScribbleToolShow(Transform tool, bool show = true)
    {
        // Running tweens are killed first, so a quick show after a hide does not fight the earlier
        // slide.
        tool.DOKill();
        if (show)
        {
            tool.gameObject.SetActive(true);
            tool.DOLocalMoveX(m_eyeshadowToolOriginPos.x, 0.5f).SetEase(Ease.InBack);     
        }
        else
        {
            // The brush is deactivated only after it has slid out. The show branch activates it
            // before sliding, so the slide-in is visible.
            tool.DOLocalMoveX(400, 0.5f).OnComplete(() => {
                tool.gameObject.SetActive(false);
            });
        }
    }
    #endregion

    /// <summary>
    /// 一键清空所有操作
    /// </summary>
    public void OnClearAll()
    {
    }


    /// <summary>
    /// 清空所有操作，保留原有图像部分(目前这个功能删除了，因为与宝宝和动物门诊流程逻辑完全不一样了)
    /// </summary>
    void ClearAll()
    {

    }
}
