/*
 * Sets up and shows the home scene. Init sets the home-to-map flag and assigns preloaded sprites
 * and textures to the scene objects. It then starts the view and UI controllers' preloads, and
 * each controller runs its own Init when its preload is done. When the loading overlay goes away,
 * the manager enters the Home module, hides the ad shadow and starts the UI entry animation. While
 * no Loading is current, Escape opens a quit confirmation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HomeManager : GamePageManager
{
    /// <summary>
    /// Set in Awake, so it points to the most recently awakened instance.
    /// </summary>
    public static HomeManager Instance;

    public HomeViewController viewController;
    public HomeUIController uiController;

    public GameObject adsShadow;

    // Dynamic Load Transform Texture
    [Header("Dynamic Load Transform Texture")]
    public RawImage btnPrivacy;
    public RawImage btnRateus;
    public RawImage btnAudio;
    public RawImage btnAudioSelect;
    public RawImage btnShop;
    public RawImage btnFb;

    // 预加载额外定义的变量
    [Header("预加载额外定义的变量")]
    public SpriteRenderer m_bg;
    public SpriteRenderer m_model;
    public RawImage m_t1;
    public RawImage m_btnPlay;

    private void Awake()
    {
        Instance = this;
    }

    protected override void Init()
    {
        GameDataManager.Instance.isHomeToMap = true;

        LoadSceneImages();

        // Subscribing before StartPreLoad means Init still runs even if the preload completes
        // during that call.
        viewController.OnPreloaded += delegate ()
        {
            viewController.Init();
        };
        viewController.StartPreLoad();

        uiController.OnPreloaded += delegate ()
        {
            uiController.Init();
        };
        uiController.StartPreLoad();

        Debug.Log("dev_log HomeManager Init");
    }

    protected override void OnLoadingRemoved()
    {
        ModuleManager.Instance.EnterModule(GameConfig.GASceneName(GameConfig.SceneName.Home), false);

        adsShadow.SetActive(false);
        StartCoroutine(ShowAnim());
        StartCoroutine(OnLoadingRemovedAnim());
    }

    private IEnumerator OnLoadingRemovedAnim()
    {
        yield return new WaitForSeconds(0.15f);
        // The banner scene index is changed only in the TEST01 variant, 0.15 s after the overlay
        // is removed.
        if (GameConfig.test == GameConfig.Test.TEST01)
        {
            PluginManager.Instance.showBannerSceneIdx = 2;
        }
    }

    void onAdsRemoveHandler(AdType type)
    {
        // Only interstitial events count. Each handler removes both handlers, so whichever of
        // close or failure comes first shows the UI once.
        if (type == AdType.INTERSTITIAL)
        {
            adsShadow.SetActive(false);
            PluginManager.Instance.OnAdsRemoveHandler -= onAdsRemoveHandler;
            PluginManager.Instance.OnAdsFailedHandler -= onAdsFailedHandler;
            StartCoroutine(ShowAnim());
        }
    }
    void onAdsFailedHandler(AdType type)
    {
        if (type == AdType.INTERSTITIAL)
        {
            adsShadow.SetActive(false);
            PluginManager.Instance.OnAdsRemoveHandler -= onAdsRemoveHandler;
            PluginManager.Instance.OnAdsFailedHandler -= onAdsFailedHandler;
            StartCoroutine(ShowAnim());
        }
    }

    IEnumerator ShowAnim()
    {
        // A zero-second wait still defers ShowUI to a later frame.
        yield return new WaitForSeconds(0f);
        uiController.ShowUI();
    }

    private void Update()
    {
        if (Loading.current == null)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // The popup is shown only when no instance exists, so repeated Escape presses
                // don't stack popups; its right button quits the game.
                if (ConfirmPopUpController.Instance == null)
                {
                    BasePopUp.Show<ConfirmPopUpController>("ConfirmPopUp").SetRightClickCallback(() =>
                    {
                        PluginManager.Instance.QuitGame();
                    });
                }
            }
        }
    }

    private void LoadSceneImages()
    {
        // The casts assume the preloaded entries under these keys are a Sprite and a Texture2D.
        m_bg.sprite = (Sprite)loadedSprite["Home/bg.png"];
        m_model.sprite = (Sprite)loadedSprite["Home/model.png"];

        m_t1.GetComponent<RawImage>().texture = (Texture2D)loadedTexture2D["Home/ui_title_1.png"];
        m_btnPlay.GetComponent<RawImage>().texture = (Texture2D)loadedTexture2D["Home/home_play.png"];
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
