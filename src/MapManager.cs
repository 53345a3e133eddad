/*
 * Manages the map page. Init assigns preloaded background and character sprites, starts the view's
 * preload and initialises the UI, deferring the view's own Init until preload completes. When
 * loading is removed, OnLoadingRemoved decides when the view starts: right away in unlock-all test
 * mode, on a return from home, or when ads are removed. Otherwise an ad shadow stays up until an
 * interstitial is reported removed or failed. Level and character unlocks are forwarded to the
 * view.
 */
using UnityEngine;
using OpenResty.Analytics;
using OpenResty.Games;
using OpenResty.Games.Sound;
using OpenResty.Games.UI;
using OpenResty.Games.Save;
using BradaLin.LevelDesign;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// 主页管理类
/// 有什么自己的初始化的东西可以重构init
/// </summary>
public class MapManager : GamePageManager
{
    /// <summary>
    /// Test stages selectable in the inspector; Init forces None unless GameConfig has a scene step
    /// test set.
    /// </summary>
    public enum TestStep
    {
        None,
        LevelUnlockAll,//level关卡全解锁
        LevelEnterDone,//可自由进入选关
    }
    [Header("STEP")]
    public TestStep m_testStep = TestStep.None;


    public static MapManager Instance;

    public static bool isHomeEnter;
    public static bool isModeOrCharaterEnter;

    #region MVC INIT

    [Header("CONTROLLER")]
    public MapViewController viewController;
    public MapUIController uiController;

    public GameObject adsShadow;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    protected override void Init()
    {
        if(GameConfig.sceneStepTest == GameConfig.SceneStepTest.None)
        {
            m_testStep = TestStep.None;
        }

        LoadSceneImages();

        // Subscribed before StartPreLoad so the handler is in place even if preload completes
        // during that call.
        viewController.OnPreloaded += () =>
        {
            viewController.Init();
        };
        viewController.StartPreLoad();
        uiController.Init();
    }

    #endregion


    protected override void OnLoadingRemoved()
    {
        if (GameConfig.test == GameConfig.Test.UnlockAll)
        {
            viewController.OnStart();
        }
        else
        {
            // One-shot flag, cleared here so only the first map entry after home skips the ad
            // wait.
            if (GameDataManager.Instance.isHomeToMap)
            {
                GameDataManager.Instance.isHomeToMap = false;
                ModuleManager.Instance.EnterModule(GameConfig.GASceneName(GameConfig.SceneName.Map), false);
                adsShadow.SetActive(false);
                viewController.OnStart();
            }
            else
            {
                ModuleManager.Instance.EnterModule(GameConfig.GASceneName(GameConfig.SceneName.Map));

                #region 广告控制
                if (PluginManager.Instance.IsAdRemovedByIAP == false)
                {
                    adsShadow.SetActive(true);

                    // Removing before adding keeps a single subscription if this runs more than
                    // once.
                    PluginManager.Instance.OnAdsRemoveHandler -= onAdsRemoveHandler;
                    PluginManager.Instance.OnAdsRemoveHandler += onAdsRemoveHandler;
                    PluginManager.Instance.OnAdsFailedHandler -= onAdsFailedHandler;
                    PluginManager.Instance.OnAdsFailedHandler += onAdsFailedHandler;
                }
                else
                {
                    adsShadow.SetActive(false);
                    viewController.OnStart();
                }
                #endregion

            }
        }
    }

    #region 广告控制
    void onAdsRemoveHandler(AdType type)
    {
        // Only interstitial events count; others leave the shadow up and the handlers subscribed.
        // Both handlers are dropped together, so OnStart runs once per wait whichever event
        // arrives first.
        if (type == AdType.InterstitialType)
        {
            adsShadow.SetActive(false);

            PluginManager.Instance.OnAdsRemoveHandler -= onAdsRemoveHandler;
            PluginManager.Instance.OnAdsFailedHandler -= onAdsFailedHandler;
            viewController.OnStart();
        }
    }

    void onAdsFailedHandler(AdType type)
    {
        // Mirrors the removal handler, so a failed interstitial still lets the map start.
        if (type == AdType.InterstitialType)
        {
            adsShadow.SetActive(false);

            PluginManager.Instance.OnAdsRemoveHandler -= onAdsRemoveHandler;
            PluginManager.Instance.OnAdsFailedHandler -= onAdsFailedHandler;
            viewController.OnStart();
        }
    }
    #endregion
    protected override void OnUnlockContents()
    {

    }

    protected override void OnUnlockLevels()
    {

        viewController.UnlockLevels();
    }

    protected override void OnUnlockCharater()
    {

        viewController.UnlockCharater();
    }

    #region 预加载额外定义的变量
    [Header("预加载额外定义的变量")]
    public SpriteRenderer m_bg1;                //背景
    public SpriteRenderer m_bg2;                //背景2

    public Image m_pop_bg;                 //角色弹窗背景
    public Image m_character1_1;
    public Image m_character2_1;
    public Image m_character3_1;
    public Image m_character1_2;
    public Image m_character2_2;
    public Image m_character3_2;


    /// <summary>
    /// Reads sprites by path from BasePageManager.loadedSprite, so they must be loaded before Init
    /// calls this. Both images of each character share one sprite.
    /// </summary>
    private void LoadSceneImages()
    {
        m_bg1.sprite = BasePageManager.loadedSprite["Map/bg/1.png"];
        m_bg2.sprite = BasePageManager.loadedSprite["Map/bg/2.png"];

        m_pop_bg.sprite = BasePageManager.loadedSprite["Map/character/bg.png"];

        m_pop_bg.sprite = BasePageManager.loadedSprite["Map/character/bg.png"];
        m_character1_1.sprite = BasePageManager.loadedSprite["Map/character/Jessica.png"];
        m_character2_1.sprite = BasePageManager.loadedSprite["Map/character/Madison.png"];
        m_character3_1.sprite = BasePageManager.loadedSprite["Map/character/Sara.png"];

        m_character1_2.sprite = BasePageManager.loadedSprite["Map/character/Jessica.png"];
        m_character2_2.sprite = BasePageManager.loadedSprite["Map/character/Madison.png"];
        m_character3_2.sprite = BasePageManager.loadedSprite["Map/character/Sara.png"];
    }
    #endregion

    #region Particles
    [Header("Particles")]
    public Particle2DSystem m_unlockParticle;//轉開鎖
    #endregion
}
