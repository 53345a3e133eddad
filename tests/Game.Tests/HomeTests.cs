/*
 * Builds the Home and Story scenes and the popup prefabs in code, setting the fields those scenes
 * would set. Each test then drives the game through loading screens, button presses, toggles, taps
 * and the Escape key, advancing the engine by steps or Run. Afterwards it checks the active scene,
 * the assets placed on renderers, flags in GameDataManager, sounds played and the popups left
 * live. Popup and BlockLayer prefabs must be registered before anything that shows them, because
 * showing one makes a copy of the registered prefab.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HomeTests : GameTest
{
    // ---- what the Home and Story scenes and the popup prefabs hold ----

    static BasePageManager.Asset Art(string path, BasePageManager.AssetType type, BasePageManager.AssetPath folder = BasePageManager.AssetPath.StreamingAssets)
        => new BasePageManager.Asset { path = path, type = type, folder = folder };

    /// <summary>
    /// Makes a rect with a Button whose onClick calls the given action.
    /// </summary>
    static RectTransform Btn(string name, Transform parent, UnityAction onClick)
    {
        var rt = Rect(name, parent);
        rt.gameObject.AddComponent<Button>().onClick.AddListener(onClick);
        return rt;
    }

    /// <summary>
    /// Calls OnPointerClick directly with null event data, so the click does not depend on raycasts
    /// or screen position.
    /// </summary>
    static void Press(Component button) => button.GetComponent<Button>().OnPointerClick(null);

    static HomeManager BuildHome()
    {
        var canvas = Canvas();
        var hm = Add<HomeManager>("HomeManager");
        // Two sprites and two textures are preloaded. The entry test checks each one landed on its
        // matching renderer or RawImage.
        hm.preLoadTextures = new[]
        {
            Art("Home/bg.png", BasePageManager.AssetType.Sprite), Art("Home/model.png", BasePageManager.AssetType.Sprite),
            Art("Home/ui_title_1.png", BasePageManager.AssetType.Texture2D), Art("Home/home_play.png", BasePageManager.AssetType.Texture2D),
        };
        hm.adsShadow = Go("AdsShadow", canvas);
        hm.m_bg = Add<SpriteRenderer>("Bg");
        hm.m_model = Add<SpriteRenderer>("Model");
        hm.viewController = Add<HomeViewController>("View");
        var ui = hm.uiController = Add<HomeUIController>("UI", canvas);
        ui.logo1 = Rect("Logo1", canvas);
        ui.logo2 = Rect("Logo2", canvas);
        ui.logo3 = Rect("Logo3", canvas);
        hm.m_t1 = ui.logo1.gameObject.AddComponent<RawImage>();
        ui.btnPlay = Btn("BtnPlay", canvas, ui.OnPlayButton);
        hm.m_btnPlay = ui.btnPlay.gameObject.AddComponent<RawImage>();
        Rect("PlayParticle", ui.btnPlay).gameObject.AddComponent<Particle2DUGUI>();
        ui.logoParticle = Go("LogoParticle", canvas).AddComponent<ParticleSystem>();
        ui.playAppearParticle = Go("PlayAppearParticle", canvas).AddComponent<ParticleSystem>();
        ui.btnAudio = Rect("BtnAudio", canvas);
        ui.btnAudio.gameObject.AddComponent<Toggle>();
        ui.btn_fb = Btn("BtnFb", canvas, ui.OnFacebookClick);
        ui.btn_privacy = Btn("BtnPrivacy", canvas, ui.OnPrivacyClick);
        ui.btn_rateus = Btn("BtnRateus", canvas, ui.OnClickRateus);
        ui.btn_shop = Btn("BtnShop", canvas, ui.OnClickShop);
        ui.btn_mg = Rect("BtnMoreGame", canvas);
        ui._btnMoreGame = ui.btn_mg;
        ui.btn_mg.gameObject.AddComponent<MoreGameButton>();
        // The more-games button is placed at (200, 200). MoreGamesClickSetsTheFlag taps at (210,
        // 190) to hit it and at (500, 500) to miss it.
        ui.btn_mg.position = new Vector3(200, 200, 0);
        return hm;
    }

    static StoryManager BuildStory()
    {
        var canvas = Canvas();
        var sm = Add<StoryManager>("StoryManager");
        sm.preLoadTextures = new[] { Art("Story/bg.png", BasePageManager.AssetType.Sprite), Art("Story/text.png", BasePageManager.AssetType.Sprite) };
        sm.m_bg = Add<SpriteRenderer>("Bg");
        sm.m_t = Add<SpriteRenderer>("Text");
        sm.viewController = Add<StoryViewController>("View");
        sm.uiController = Add<StoryUIController>("UI", canvas);
        var menu = sm.uiController.m_menu = Add<MenuController>("Menu", canvas);
        menu.btnSkip = Btn("BtnSkip", menu.transform, menu.OnClickSkip);
        ((RectTransform)menu.btnSkip).anchoredPosition = new Vector2(521, 0);
        Go("Img", menu.btnSkip).AddComponent<Animator>().enabled = false;
        menu.btnSkip.gameObject.SetActive(false);
        return sm;
    }

    // A popup prefab as the project holds one: registered first, so its scripts wake only in the copy.
    static T PopupPrefab<T>(string path, params string[] sprites) where T : BasePopUp
    {
        var go = Prefab(path);
        var p = go.AddComponent<T>();
        p.mask = Rect("Mask", go.transform).gameObject.AddComponent<Image>();
        p.container = Rect("Container", go.transform);
        // The mask is listed in animDisables. The popup test expects it not to take raycasts
        // during the show animation, and to take them after.
        p.animDisables = new Graphic[] { p.mask };
        // The events are created here, so tests can add listeners before the popup starts.
        p.onStartEvent = new UnityEvent(); p.onShowEvent = new UnityEvent();
        p.onCloseEvent = new UnityEvent(); p.onWillCloseEvent = new UnityEvent();
        p.preLoadTextures = sprites.Select(s => Art(s, BasePageManager.AssetType.Sprite, BasePageManager.AssetPath.Resources)).ToArray();
        return p;
    }

    static Image Img(string name, Transform parent) => Rect(name, parent).gameObject.AddComponent<Image>();

    static void BlockLayerPrefab()
    {
        foreach (var name in new[] { "BlockLayer", "BlockLayer2" }) Prefab(name, go => go.AddComponent<BlockLayer>());
    }

    static int Live<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().Length;

    // ---- the jobs ----

    [Fact]
    public void HomeEntryPreloadsSetsImagesRemovesLoadingEntersModuleWithoutAdAndRunsTheIntro()
    {
        HomeManager hm = null;
        // The scene objects are built when Home loads, as the scene file would hold them.
        SceneManager.sceneLoaded += (s, m) => { if (s.name == "Home") hm = BuildHome(); };
        int adRequests = 0;
        // Every ad request reaches OnAdsFailedHandler, so adRequests counts them.
        PluginManager.Instance.OnAdsFailedHandler += t => adRequests++;
        Loading.Create("Home", 0);
        Run(0.5f);

        Assert.NotNull(hm);
        Assert.Null(Loading.current);
        Assert.Equal(0, Live<Loading>());
        Assert.Same(BasePageManager.loadedSprite["Home/bg.png"], hm.m_bg.sprite);
        Assert.Same(BasePageManager.loadedSprite["Home/model.png"], hm.m_model.sprite);
        Assert.Same(BasePageManager.loadedTexture2D["Home/ui_title_1.png"], hm.m_t1.texture);
        Assert.Same(BasePageManager.loadedTexture2D["Home/home_play.png"], hm.m_btnPlay.texture);
        Assert.True(hm.viewController.isPreloaded && hm.uiController.isPreloaded);
        Assert.True(GameDataManager.Instance.isHomeToMap);
        Assert.Equal(GameConfig.GASceneName(GameConfig.SceneName.Home), ModuleManager.Instance.currentModule);
        Assert.False(hm.adsShadow.activeSelf);
        var ui = hm.uiController;
        // During the intro the play button is disabled and logo2 is at zero scale.
        Assert.False(ui.btnPlay.GetComponent<Button>().enabled);
        Assert.Equal(Vector3.zero, ui.logo2.localScale);

        Run(5f);
        Assert.Equal(0, adRequests);
        // The first voice path is read from GameAudio's private m_voPaths field by reflection. It
        // must be among the sounds played.
        Assert.Contains(((string[])typeof(GameAudio).GetField("m_voPaths", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GameAudio.Instance))[0], AudioManager.Instance.played); // voice line 1
        Assert.Contains("Sound/play2", AudioManager.Instance.played);
        Assert.True(ui.logoParticle.isPlaying && ui.playAppearParticle.isPlaying);
        Assert.InRange(ui.logo2.localScale.x, 0.99f, 1.11f);
        Assert.InRange(ui.logo3.localScale.x, 0.99f, 1.11f);
        Assert.InRange(ui.btnPlay.localScale.x, 0.99f, 1.11f);
        // eulerAngles.z wraps around, so a small negative angle reads near 360. Taking Math.Min(z,
        // 360 - z) turns, for example, 359.5 into 0.5.
        float z = ui.btnPlay.localRotation.eulerAngles.z;
        Assert.True(Math.Min(z, 360f - z) < 1f);
        Assert.True(ui.btnPlay.GetComponent<Button>().enabled);
        NoScriptErrors();
    }

    [Fact]
    public void PlayIsIgnoredDuringTheIntroAndLoadsStoryThroughLoadingAfterIt()
    {
        var hm = BuildHome();
        Run(0.3f);
        // A press at 0.3 s, during the intro, starts nothing: three seconds later there is no
        // loading screen and the scene is still Launch.
        Press(hm.uiController.btnPlay);
        Run(3f);
        Assert.Null(Loading.current);
        Assert.Equal("Launch", ActiveScene);

        Run(2f);
        // A press after the intro loads Story through the loading screen: the scene is still
        // Launch 2 s later and Story by 3 s.
        Press(hm.uiController.btnPlay);
        Run(2f);
        Assert.Equal("Launch", ActiveScene);
        Run(1f);
        Assert.Equal("Story", ActiveScene);
        Assert.Contains("Sound/button_play", AudioManager.Instance.played);
        NoScriptErrors();
    }

    [Fact]
    public void AudioToggleSavesMuteAndTheNextStartReadsItBack()
    {
        var hm = BuildHome();
        Run(0.2f);
        var toggle = hm.uiController.btnAudio.GetComponent<Toggle>();
        // With nothing saved the toggle starts off. Turning it on saves "audio" as 0 and mutes.
        Assert.False(toggle.isOn);
        toggle.isOn = true;
        Assert.Equal(0, PlayerPrefs.GetInt("audio", 1));
        Assert.Equal(0f, AudioListener.volume);

        // a new run of the app: memory cleared, the saved prefs read from disk
        Engine.Reset();
        Assert.Equal(1f, AudioListener.volume);
        new GameObject("LaunchManager").AddComponent<LaunchManager>();
        hm = BuildHome();
        Run(0.3f);
        toggle = hm.uiController.btnAudio.GetComponent<Toggle>();
        Assert.True(toggle.isOn);
        Assert.Equal(0f, AudioListener.volume);

        toggle.isOn = false;
        // Turning the toggle off again saves 1 and restores the volume.
        Assert.Equal(1, PlayerPrefs.GetInt("audio", 0));
        Assert.Equal(1f, AudioListener.volume);
        NoScriptErrors();
    }

    [Fact]
    public void FacebookAndPrivacyButtonsOpenTheirLinks()
    {
        var hm = BuildHome();
        Run(0.2f);
        Press(hm.uiController.btn_fb);
        Press(hm.uiController.btn_privacy);
        // The links open after a delay, none at the press and both within 0.4 s, in the order
        // pressed.
        Assert.Empty(Application.openedUrls);
        Run(0.4f);
        Assert.Equal(new[] { GameConfig.FBLink, GameConfig.PrivacyLink }, Application.openedUrls);
        NoScriptErrors();
    }

    [Fact]
    public void RateUsOpensTheRateUsPopUpScaledFromItsButton()
    {
        BlockLayerPrefab();
        var p = PopupPrefab<RateUsPopUp>("RateUsPopUp", "UI/Rateus/bg.png", "UI/Rateus/rateus_txt1.png", "UI/Rateus/rateus_txt2.png");
        p.bg = Img("Bg", p.container);
        var text = Rect("Text", p.container);
        p.m_text = Img("1", text);
        p.m_text2 = Img("2", text);
        var btns = Rect("Btns", p.container);
        foreach (var b in new[] { "BtnRateus", "BtnWhy", "BtnNotnow" }) Rect(b, btns);

        var hm = BuildHome();
        Run(0.2f);
        Press(hm.uiController.btn_rateus);
        Run(2f);
        var popup = Find<RateUsPopUp>();
        Assert.NotNull(popup);
        // The popup is parented to the canvas and scales out from the Rate Us button. The second
        // text and the Not Now button start hidden.
        Assert.Same(Canvas(), popup.transform.parent);
        Assert.Same(hm.uiController.btn_rateus.transform, popup.scaleCenter);
        Assert.NotNull(popup.bg.sprite);
        Assert.False(popup.container.Find("Text/2").gameObject.activeSelf);
        Assert.False(popup.container.Find("Btns/BtnNotnow").gameObject.activeSelf);
        Assert.Equal(1f, popup.container.localScale.x, 3);
        NoScriptErrors();
    }

    [Fact]
    public void ShopOpensIapPopupAndClosingItAfterBuyingTheFullVersionRelaysAndHidesTheShopButton()
    {
        BlockLayerPrefab();
        var store = new[] { "bg_s", "btn_full", "btn_lv", "btn_item", "btn_noads", "btn_restore", "btn_character" };
        var p = PopupPrefab<IapPopup>("IapPopup", store.Select(s => "UI/store/" + s + ".png").ToArray());
        p.mainShop = Go("Main", p.container);
        p.miniShop = Go("Mini", p.container);
        p.mainBg = Img("MainBg", p.mainShop.transform);
        Button Buy(string n, UnityAction a) { var b = Img(n, p.mainShop.transform).gameObject.AddComponent<Button>(); b.onClick.AddListener(a); return b; }
        p.btnFullVersion = Buy("Full", p.OnClickGetFullVersion);
        p.btnAllLevel = Buy("Level", p.OnClickGetAllLevel);
        p.btnAllDecora = Buy("Decora", p.OnClickGetAllContent);
        p.btnNoAds = Buy("NoAds", p.OnClickGetNoAds);
        p.btnRestore = Buy("Restore", p.OnClickRestore);
        p.btnFullCharater = Buy("Charater", p.OnClickGetCharater);

        var hm = BuildHome();
        var ui = hm.uiController;
        Run(0.2f);
        Press(ui.btn_shop);
        Run(1.5f);
        var shop = Find<IapPopup>();
        Assert.NotNull(shop);
        Assert.True(shop.mainShop.activeSelf && !shop.miniShop.activeSelf);
        Assert.True(GameDataManager.Instance.isIapBtnClick);

        // With billingPays set, the full-version purchase goes through.
        PluginManager.Instance.billingPays = true;
        Press(shop.btnFullVersion);
        Run(3f);
        // After closing, the full version is unlocked and the flag cleared. The shop button is
        // hidden, the Rate Us and more-games buttons move to y 66 and 56, and no block layer is
        // left.
        Assert.True(UnlockManager.instance.GetUnlockFullVersion());
        Assert.Null(Find<IapPopup>());
        Assert.False(GameDataManager.Instance.isIapBtnClick);
        Assert.False(ui.btn_shop.gameObject.activeSelf);
        Assert.Equal(66f, ui.btn_rateus.anchoredPosition.y, 1);
        Assert.Equal(56f, ui.btn_mg.anchoredPosition.y, 1);
        Assert.Equal(0, Live<BlockLayer>());
        NoScriptErrors();
    }

    [Fact]
    public void MoreGamesClickSetsTheFlag()
    {
        BuildHome();
        Run(0.2f);
        // A tap far from the button leaves the flag unset, and a tap on it sets the flag.
        Tap(new Vector2(500, 500));
        Assert.False(GameDataManager.Instance.isMoreGameBtnClick);
        Tap(new Vector2(210, 190));
        Assert.True(GameDataManager.Instance.isMoreGameBtnClick);
        NoScriptErrors();
    }

    [Fact]
    public void EscapeOpensOneConfirmPopUpOnlyWithoutLoadingAndItsRightButtonQuits()
    {
        BlockLayerPrefab();
        var p = PopupPrefab<ConfirmPopUpController>("ConfirmPopUp", "UI/Rateus/bg.png");
        p.bg = Img("Bg", p.container);
        BuildHome();
        // The second argument of 100 keeps this loading screen up until Remove. While it is up,
        // Escape must open nothing.
        var loading = Loading.Create("Elsewhere", 100f);
        Run(0.2f);
        Input.PressKey(KeyCode.Escape); Engine.Step();
        Assert.Equal(0, Live<ConfirmPopUpController>());

        loading.Remove();
        Run(0.2f);
        // Once loading is gone Escape opens one confirm popup. A second Escape while it is open
        // does not add another.
        Input.PressKey(KeyCode.Escape); Engine.Step();
        Assert.Equal(1, Live<ConfirmPopUpController>());
        Run(0.2f);
        Input.PressKey(KeyCode.Escape); Engine.Step();
        Run(1.5f);
        Assert.Equal(1, Live<ConfirmPopUpController>());

        // Item 1 is the right-hand button. It stops the engine, which is how the test sees the app
        // quit.
        Find<ConfirmPopUpController>().OnItemClick(1);
        Assert.True(Engine.stopped);
        NoScriptErrors();
    }

    [Fact]
    public void StoryPlaysNarrationShowsSkipAfterSevenSecondsWaitsAndSkipLoadsMap()
    {
        StoryManager sm = null;
        SceneManager.sceneLoaded += (s, m) => { if (s.name == "Story") sm = BuildStory(); };
        Loading.Create("Story", 0);
        // At 1 s the loading screen is gone, both story sprites are placed, the module is set and
        // the narration has played.
        Run(1f);
        Assert.Null(Loading.current);
        Assert.Same(BasePageManager.loadedSprite["Story/bg.png"], sm.m_bg.sprite);
        Assert.Same(BasePageManager.loadedSprite["Story/text.png"], sm.m_t.sprite);
        Assert.Equal(GameConfig.GASceneName(GameConfig.SceneName.Story), ModuleManager.Instance.currentModule);
        Assert.Contains("VO/2-School party", AudioManager.Instance.played);
        var skip = (RectTransform)sm.uiController.m_menu.btnSkip;
        // The skip button is still hidden at 6.5 s and shown by 8.5 s.
        Run(5.5f);
        Assert.False(skip.gameObject.activeSelf);

        Run(2f);
        Assert.True(skip.gameObject.activeSelf);
        Assert.Equal(-97f, skip.anchoredPosition.x, 1);
        Assert.True(skip.Find("Img").GetComponent<Animator>().enabled);
        // The story does not move on by itself: three more seconds leave Story active.
        Run(3f);
        Assert.Equal("Story", ActiveScene);

        // Pressing skip hides the button at once. Map is loaded within 0.5 s with isHomeEnter set.
        Press(skip);
        Assert.False(skip.gameObject.activeSelf);
        Run(0.5f);
        Assert.True(MapManager.isHomeEnter);
        Assert.Equal("Map", ActiveScene);
        NoScriptErrors();
    }

    // ---- the popup path every popup shares ----

    [Theory]
    [InlineData(BasePopUp.AnimType.Scale)]
    [InlineData(BasePopUp.AnimType.TopToCenter)]
    [InlineData(BasePopUp.AnimType.Slide)]
    public void PopUpShowAnimatesInAndCloseAnimatesOutRaisesCloseAndDestroys(BasePopUp.AnimType anim)
    {
        BlockLayerPrefab();
        var prefab = PopupPrefab<BasePopUp>("Plain", "UI/plain.png");
        prefab.animType = anim;
        var canvas = Canvas();
        // The canvas is moved and scaled, so the checks show the popup is placed at local zero and
        // unit scale under it, whatever the canvas's transform.
        canvas.position = new Vector3(5, 5, 0);
        canvas.localScale = new Vector3(2, 2, 1);

        var popup = BasePopUp.Show<BasePopUp>("Plain");
        Assert.Same(canvas, popup.transform.parent);
        Assert.Equal(Vector3.one, popup.transform.localScale);
        Assert.Equal(Vector3.zero, popup.transform.localPosition);
        string events = "";
        popup.onStartEvent.AddListener(() => events += "start ");
        popup.onShowEvent.AddListener(() => events += "show ");
        popup.onWillCloseEvent.AddListener(() => events += "will ");
        popup.onCloseEvent.AddListener(() => events += "close");
        // After one step the show animation is running and the mask does not take raycasts.
        Engine.Step();
        Assert.False(popup.mask.raycastTarget);
        Run(2f);
        // After 2 s start and show have fired in that order. The mask takes raycasts at half
        // alpha, the sprite is loaded, and the container rests at zero offset and unit scale.
        Assert.Equal("start show ", events);
        Assert.True(popup.mask.raycastTarget);
        Assert.Equal(0.5f, popup.mask.color.a, 2);
        Assert.NotNull(popup.loadedSprite["UI/plain.png"]);
        Assert.Equal(Vector2.zero, popup.container.anchoredPosition);
        Assert.Equal(Vector3.one, popup.container.localScale);

        // Close raises will-close on the next step and puts up a block layer for the close
        // animation.
        popup.Close();
        Engine.Step();
        Assert.Equal("start show will ", events);
        Assert.Equal(1, Live<BlockLayer>());
        Run(2f);
        // When the animation ends, close fires, the popup is destroyed and its block layer is
        // removed.
        Assert.Equal("start show will close", events);
        Assert.True(popup == null);
        Assert.Equal(0, Live<BlockLayer>());
        Assert.Equal(0, Live<BasePopUp>());
        NoScriptErrors();
    }

    [Fact]
    public void BlockLayersStackAndRemoveTakesTheNewestFirst()
    {
        BlockLayerPrefab();
        // Remove with no layer up must raise no script error.
        BlockLayer.Remove();
        BlockLayer.Show();
        var first = Find<BlockLayer>();
        // A second Show adds a second layer rather than reusing the first.
        BlockLayer.Show();
        var second = UnityEngine.Object.FindObjectsOfType<BlockLayer>().Single(b => b != first);
        // Remove takes the newest layer, and a step lets Unity's deferred Destroy finish.
        BlockLayer.Remove();
        Engine.Step();
        Assert.True(second == null);
        Assert.False(first == null);
        // Remove(0.5) waits: the first layer is still there at 0.3 s and gone by 0.7 s.
        BlockLayer.Remove(0.5f);
        Run(0.3f);
        Assert.False(first == null);
        Run(0.4f);
        Assert.True(first == null);
        // A further Remove with every layer gone must raise no script error.
        BlockLayer.Remove();
        NoScriptErrors();
    }
}
