// Issue 14: MenuController, TopRightButtonController, PhotoPopUp, RefBarController, TestEntryButton/TestEntryManager, ConfigText, ConfigGameColor.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    // ---- what the scenes and popup prefabs hold ----

    internal static BasePageManager.Asset[] Art(params string[] paths) =>
        paths.Select(p => new BasePageManager.Asset { path = p, type = BasePageManager.AssetType.Sprite, folder = BasePageManager.AssetPath.Resources }).ToArray();

    /// <summary>
    /// Rect makes the named child with a RectTransform under parent, and an Image is added to it;
    /// the Image itself is returned so callers can assign it straight to fields typed as Image.
    /// </summary>
    internal static Image Img(string name, Transform parent) => Rect(name, parent).gameObject.AddComponent<Image>();

    // A popup prefab: mask, container and the sprites it preloads; build wires the rest.
    internal static void Popup<T>(string path, string[] sprites, Action<T> build = null) where T : BasePopUp =>
        Prefab(path, go =>
        {
            // The component is added first so that its mask, container and preload list exist
            // before build runs.
            var p = go.AddComponent<T>();
            p.mask = Img("Mask", go.transform);
            p.container = Rect("Container", go.transform);
            // Art turns each path into a Sprite asset loaded from Resources, so every sprite
            // listed here is one the popup preloads.
            p.preLoadTextures = Art(sprites);
            // build runs last because callbacks parent their children under p.container, which
            // must already exist; with a null build the prefab holds only mask, container and the
            // preload list.
            build?.Invoke(p);
        });

    /// <summary>
    /// Sets up the prefabs and canvas that every menu fixture needs; Menu, TopRight, OpenPhoto and
    /// several tests call it, sometimes more than once in one test.
    /// </summary>
    internal static void Common()
    {
        // Both block-layer prefab names get the same BlockLayer component.
        foreach (var n in new[] { "BlockLayer", "BlockLayer2" }) Prefab(n, go => go.AddComponent<BlockLayer>());
        // RateUsPopUp gets Images for bg, close, the two text lines and BtnRateus; BtnWhy and
        // BtnNotnow get only a RectTransform and no field.
        Popup<RateUsPopUp>("RateUsPopUp", new[] { "UI/Rateus/bg.png", "UI/Rateus/rateus_txt1.png", "UI/Rateus/rateus_txt2.png" }, p =>
        {
            p.bg = Img("bg", p.container); p.btnClose = Img("close", p.container);
            var text = Rect("Text", p.container); p.m_text = Img("1", text); p.m_text2 = Img("2", text);
            var btns = Rect("Btns", p.container); p.btnRateus = Img("BtnRateus", btns); Rect("BtnWhy", btns); Rect("BtnNotnow", btns);
        });
        // The tag check keeps a repeated call from adding a second Canvas component; the reset
        // test calls Common and then TopRight, which calls it again.
        if (!GameObject.FindWithTag("Canvas")) Canvas().gameObject.AddComponent<Canvas>();
    }

    /// <summary>
    /// The path is a parameter because the menu opens the photo popup from "PhotoPopUp" while the
    /// top-right bar opens it from "Prefabs/PhotoPopUp".
    /// </summary>
    static void PhotoPrefab(string path)
    {
        // An empty Logo prefab; the photo test later checks that no Logo object is left at the
        // scene root after the capture.
        var logo = Prefab("Logo", go => { });
        Popup<PhotoPopUp>(path, new[] { "UI/Share/bg.png", "UI/Share/btn_close.png", "UI/Share/download.png" }, p =>
        {
            // bg and pic both get an AspectRatioFitter alongside their image components.
            p.bg = Img("bg", p.container); p.bg.gameObject.AddComponent<AspectRatioFitter>();
            p.btn_close = Img("close", p.container); p.btn_download = Img("down", p.container);
            p.pic = Rect("pic", p.container).gameObject.AddComponent<RawImage>(); p.pic.gameObject.AddComponent<AspectRatioFitter>();
            p.logoPrefab = logo;
        });
    }

    /// <summary>
    /// Builds a MenuController under the canvas with its buttons in their starting state, then
    /// calls Init once every field is assigned.
    /// </summary>
    static MenuController Menu()
    {
        Common();
        var m = Add<MenuController>("Menu", Canvas());
        m.btnCamera = Rect("Btn_camera", m.transform).gameObject.AddComponent<RawImage>();
        m.btnMap = Rect("Btn_map", m.transform).gameObject.AddComponent<RawImage>();
        m.btnFinish = Rect("Btn_finish", m.transform).gameObject.AddComponent<RawImage>();
        // Finish starts hidden; ShowFinishButton must reveal it.
        m.btnFinish.gameObject.SetActive(false);
        // Btn_home has no field; tests reach it by name under the menu transform.
        Rect("Btn_home", m.transform);
        // Skip starts off screen at x 521 and inactive; the skip test expects about -97 once shown
        // and 521 again after HideSkip.
        m.btnSkip = Rect("BtnSkip", m.transform);
        ((RectTransform)m.btnSkip).anchoredPosition = new Vector2(521, 0);
        // The Animator starts disabled so the skip test can see ShowSkip turn it on.
        Go("Img", m.btnSkip).AddComponent<Animator>().enabled = false;
        m.btnSkip.gameObject.SetActive(false);
        m.Init();
        return m;
    }

    // ---- MenuController ----

    [Fact]
    public void MenuMapButtonAsksToLeaveAndTheLeaveButtonLoadsMap()
    {
        var m = Menu();
        Popup<LeavePagePopupController>("LeavePagePopup", new[] { "UI/Leave/leave_text.png" }, p => p.m_text = Img("text", p.container));
        Run(0.1f);
        // The leave popup is looked for only after 1.5 s, and the scene must still not be Map at
        // that point.
        m.OnClickMap();
        Run(1.5f);
        var popup = Find<LeavePagePopupController>();
        Assert.Equal("UI/Leave/leave_text.png", popup.m_text.sprite.name);
        Assert.NotEqual("Map", ActiveScene);
        // Item 0 is the choice that leaves, loading Map within the next 3 s.
        popup.OnItemClick(0);
        Run(3f);
        Assert.Equal("Map", ActiveScene);
        NoScriptErrors();
    }

    [Fact]
    public void MenuMapButtonInTheTestEntryStepModeLoadsTestEntry()
    {
        var m = Menu();
        // With this step mode the map button skips the leave popup and goes straight to TestEntry,
        // which the null Find confirms.
        GameConfig.sceneStepTest = GameConfig.SceneStepTest.TestEntry;
        m.OnClickMap();
        Run(0.2f);
        Assert.Equal("TestEntry", ActiveScene);
        Assert.Null(Find<LeavePagePopupController>());
        NoScriptErrors();
    }

    [Fact]
    public void MenuCameraButtonRaisesItsEventAndOpensThePhotoPopUpFromTheButton()
    {
        var m = Menu();
        PhotoPrefab("PhotoPopUp");
        int raised = 0;
        // The handler is attached before the click, so raised counts exactly the events from this
        // one call.
        m.OnClickCameraAction += () => raised++;
        m.OnClickCamera();
        Assert.Equal(1, raised);
        var photo = Find<PhotoPopUp>();
        // The popup scales from the camera button and is parented to the canvas.
        Assert.Same(m.btnCamera.transform, photo.scaleCenter);
        Assert.Same(Canvas(), photo.transform.parent);
        Run(1f);
        NoScriptErrors();
    }

    [Theory]
    [InlineData("finish", "Map")]
    [InlineData("home", "SelectMode")]
    public void MenuFinishAndHomeLoadTheirScenes(string button, string scene)
    {
        var m = Menu();
        // Finish leads to Map and home to SelectMode; the scene is still unchanged at 0.5 s and
        // loaded by 2 s, so the load is delayed.
        if (button == "finish") m.OnClickFinish(); else m.OnClickToHome();
        Run(0.5f);
        Assert.NotEqual(scene, ActiveScene);
        Run(1.5f);
        Assert.Equal(scene, ActiveScene);
        NoScriptErrors();
    }

    [Fact]
    public void MenuSkipSlidesInAndRaisesTheSkipActionOncePerValidClick()
    {
        var m = Menu();
        int raised = 0;
        // A click with no listener must not throw; raised stays 0 here, since later it reaches
        // only 1 after one listened click.
        m.OnClickSkip(); // nobody listens yet
        m.OnClickSkipAction += () => raised++;
        // With ShowSkip(0.2f) the button is still hidden at 0.1 s and by 0.7 s is active at x -97
        // with its Animator enabled.
        m.ShowSkip(0.2f);
        Run(0.1f);
        Assert.False(m.btnSkip.gameObject.activeSelf);
        Run(0.6f);
        Assert.True(m.btnSkip.gameObject.activeSelf);
        Assert.Equal(-97f, ((RectTransform)m.btnSkip).anchoredPosition.x, 1);
        Assert.True(m.btnSkip.Find("Img").GetComponent<Animator>().enabled);
        m.OnClickSkip();
        Assert.Equal(1, raised);
        // With skipValid false a click raises nothing, so raised stays 1.
        m.skipValid = false;
        m.OnClickSkip();
        Assert.Equal(1, raised);
        m.HideSkip();
        Run(0.5f);
        Assert.False(m.btnSkip.gameObject.activeSelf);
        Assert.Equal(521f, ((RectTransform)m.btnSkip).anchoredPosition.x, 1);
        NoScriptErrors();
    }

    [Fact]
    public void ShowFinishButtonRevealsItOnceWithItsParticleAndHidesHome()
    {
        var m = Menu();
        // An IconParticle prefab, whose instance becomes the single child of Btn_finish.
        Prefab("IconParticle", go => { });
        m.ShowFinishButton();
        var fin = m.transform.Find("Btn_finish");
        Assert.True(fin.gameObject.activeSelf);
        Assert.False(m.transform.Find("Btn_home").gameObject.activeSelf);
        Assert.Equal(1, fin.childCount);
        Assert.Contains("UI/key_unlock", AudioManager.Instance.played);
        // A second call adds no particle and no sound; Assert.Single with a value checks that
        // "UI/key_unlock" occurs exactly once in played.
        m.ShowFinishButton();
        Assert.Equal(1, fin.childCount);
        Assert.Single(AudioManager.Instance.played, "UI/key_unlock");
        // The particle removes itself within 3.2 s, leaving no children.
        Run(3.2f);
        Assert.Equal(0, fin.childCount);
        NoScriptErrors();
    }

    // ---- TopRightButtonController ----

    static TopRightButtonController TopRight()
    {
        Common();
        var go = Rect("TopRight", Canvas()).gameObject;
        // Kept inactive so Unity defers the component's Awake and OnEnable until every field below
        // is set.
        go.SetActive(false);
        var t = go.AddComponent<TopRightButtonController>();
        // Local helper that makes each named button as an Image child of the bar.
        Image B(string n) => Img(n, go.transform);
        t.btnRateus = B("Rateus"); t.btnHome = B("Home"); t.btnReset = B("Reset"); t.btnShop = B("Shop"); t.btnMoregame = B("MoreGame"); t.btnCamera = B("Camera");
        // Two distinct 4x4 sprites; the list test tells open from closed by comparing the list
        // image's sprite by reference.
        t.btnOpenSprite = Sprite.Create(new Texture2D(4, 4), new UnityEngine.Rect(0, 0, 4, 4), Vector2.zero); t.btnCloseSprite = Sprite.Create(new Texture2D(4, 4), new UnityEngine.Rect(0, 0, 4, 4), Vector2.zero);
        t.btnList = B("List").rectTransform; t.btnList.sizeDelta = new Vector2(100, 100);
        // The audio button carries a Toggle; the audio test drives it through isOn.
        t.btnAudio = Rect("Audio", go.transform); t.btnAudio.sizeDelta = new Vector2(100, 100); t.btnAudio.gameObject.AddComponent<Toggle>();
        // Activation starts the controller with all fields set; after Run(1f) the list buttons are
        // expected hidden.
        go.SetActive(true);
        Run(1f);
        return t;
    }

    [Fact]
    public void TopRightListOpensAndClosesTheButtonsIgnoringClicksWhileTheyMove()
    {
        var t = TopRight();
        Assert.False(t.btnRateus.gameObject.activeSelf);
        // Opening shows the buttons at once and swaps the list image to the close sprite.
        t.OnClickButton("ButtonList");
        Assert.True(t.btnRateus.gameObject.activeSelf && t.btnHome.gameObject.activeSelf && t.btnReset.gameObject.activeSelf && t.btnShop.gameObject.activeSelf && t.btnCamera.gameObject.activeSelf);
        Assert.Same(t.btnCloseSprite, t.btnList.GetComponent<Image>().sprite);
        Run(0.1f);
        // A click while the buttons are still moving is ignored: at 0.5 s they are still shown at
        // their open spots, rateus y 343 and home x -216.
        t.OnClickButton("ButtonList"); // still moving: ignored
        Run(0.4f);
        Assert.True(t.btnRateus.gameObject.activeSelf);
        Assert.Equal(343f, t.btnRateus.rectTransform.anchoredPosition.y, 1);
        Assert.Equal(-216f, t.btnHome.rectTransform.anchoredPosition.x, 1);
        // A click after the move completes closes the list: all buttons hidden and the open sprite
        // back within 0.5 s.
        t.OnClickButton("ButtonList");
        Run(0.5f);
        Assert.False(t.btnRateus.gameObject.activeSelf || t.btnHome.gameObject.activeSelf || t.btnReset.gameObject.activeSelf || t.btnCamera.gameObject.activeSelf);
        Assert.Same(t.btnOpenSprite, t.btnList.GetComponent<Image>().sprite);
        NoScriptErrors();
    }

    [Fact]
    public void TopRightRateCameraMoreGamesAudioAndHome()
    {
        var t = TopRight();
        PhotoPrefab("Prefabs/PhotoPopUp");
        t.OnClickButton("ButtonRateus");
        // RateUsPopUp opens scaled from the rate-us button.
        Assert.Same(t.btnRateus.transform, Find<RateUsPopUp>().scaleCenter);
        t.OnClickButton("ButtonCamera");
        Assert.Same(Canvas(), Find<PhotoPopUp>().transform.parent);
        // MoreGame is checked only through NoScriptErrors at the end.
        t.OnClickButton("ButtonMoreGame");
        // Turning the toggle on mutes: the stored value is 0 and volume 0; the defaults 1 and 0 in
        // GetInt make each assert fail unless the key really holds the expected value.
        t.btnAudio.GetComponent<Toggle>().isOn = true;
        Assert.Equal(0, PlayerPrefs.GetInt("audio", 1));
        Assert.Equal(0f, AudioListener.volume);
        t.btnAudio.GetComponent<Toggle>().isOn = false;
        Assert.Equal(1, PlayerPrefs.GetInt("audio", 0));
        Run(1.5f);
        t.OnClickButton("ButtonHome");
        Run(2f);
        Assert.Equal("Home", ActiveScene);
        NoScriptErrors();
    }

    [Fact]
    public void TopRightResetConfirmsThenResetsTheMapLevelAndTheMapProgress()
    {
        Common();
        Popup<ResetPopupController>("ResetPopup", new[] { "UI/Reset/bg.png" }, p => p.bg = Img("bg", p.container));
        // MapManager and MapView start inactive so their fields are set before they wake.
        var mm = Go("MapManager"); mm.SetActive(false);
        MapManager.Instance = mm.AddComponent<MapManager>();
        var vgo = Go("MapView"); vgo.SetActive(false);
        var view = MapManager.Instance.viewController = vgo.AddComponent<MapViewController>();
        // Three level nodes, each a SpriteRenderer with a BoxCollider2D; the same array serves as
        // stars, clicks and nodes.
        var nodes = Enumerable.Range(1, 3).Select(n => { var s = Add<SpriteRenderer>("Level_" + n, vgo.transform); s.gameObject.AddComponent<BoxCollider2D>(); return s.transform; }).ToArray();
        view.m_stars = view.m_clicks = view.m_levelNodes = nodes;
        view.m_levelShadows = Enumerable.Range(1, 2).Select(n => { var g = Go("Shadow" + n, vgo.transform); g.SetActive(false); return g.transform; }).ToArray();
        // Map level 2 is unlocked before the view activates, so node index 2 starts with its
        // collider on.
        UnlockManager.instance.SetMapLevelUnlock(2);
        vgo.SetActive(true);
        var t = TopRight();
        Assert.True(nodes[2].GetComponent<Collider2D>().enabled);
        // The list is opened first because Reset is one of its buttons.
        t.OnClickButton("ButtonList");
        Run(0.5f);
        t.OnClickButton("ButtonReset");
        Run(1.5f);
        // Confirming sets the unlocked map level to 0, disables the colliders of nodes 1 and 2 and
        // shows the first shadow; node 0 is not checked.
        Find<ResetPopupController>().OnClickRight();
        Assert.Equal(0, UnlockManager.instance.GetUnlockMapLevel());
        Assert.False(nodes[1].GetComponent<Collider2D>().enabled || nodes[2].GetComponent<Collider2D>().enabled);
        Assert.True(view.m_levelShadows[0].gameObject.activeSelf);
        // Within 2.5 s the list has closed and the popup is gone.
        Run(2.5f);
        Assert.False(t.btnRateus.gameObject.activeSelf);
        Assert.Null(Find<ResetPopupController>());
        NoScriptErrors();
    }

    [Fact]
    public void TopRightShopAfterBuyingTheFullVersionDropsTheShopButtonAndAds()
    {
        var t = TopRight();
        Popup<IapPopup>("IapPopup", new[] { "bg_s", "bg_ms", "btn_full", "btn_lv", "btn_item", "btn_noads", "btn_restore", "btn_character", "btn_backstore", "btn_video" }.Select(s => "UI/store/" + s + ".png").ToArray(), iap =>
        {
            // Reflection fills every public instance field of type Button, Image or GameObject
            // with a child named after the field, so the popup gets its references without listing
            // them; fields of other types stay unset.
            foreach (var f in typeof(IapPopup).GetFields().Where(f => !f.IsStatic))
            {
                if (f.FieldType == typeof(Button)) f.SetValue(iap, Img(f.Name, iap.container).gameObject.AddComponent<Button>());
                else if (f.FieldType == typeof(Image)) f.SetValue(iap, Img(f.Name, iap.container));
                else if (f.FieldType == typeof(GameObject)) f.SetValue(iap, Rect(f.Name, iap.container).gameObject);
            }
        });
        t.OnClickButton("ButtonList");
        Run(0.5f);
        t.OnClickButton("ButtonIAP");
        Run(1.5f);
        // With billingPays set, buying the full version is expected to unlock it, close the popup,
        // hide the shop button, move the bar to y -512 and mark ads removed.
        PluginManager.Instance.billingPays = true;
        Find<IapPopup>().OnClickGetFullVersion();
        Run(3f);
        Assert.True(UnlockManager.instance.GetUnlockFullVersion());
        Assert.Null(Find<IapPopup>());
        Assert.False(t.btnShop.gameObject.activeSelf);
        Assert.Equal(-512f, ((RectTransform)t.transform).anchoredPosition.y, 1);
        Assert.True(PluginManager.Instance.IsAdRemovedByIAP);
        NoScriptErrors();
    }

    // ---- PhotoPopUp ----

    static PhotoPopUp OpenPhoto()
    {
        Common();
        // The canvas is moved off the origin so the test can show the container's local position
        // returns to zero.
        Canvas().position = new Vector3(3, 2, 0); // a canvas away from the world origin
        PhotoPrefab("PhotoPopUp");
        var p = BasePopUp.Show<PhotoPopUp>("PhotoPopUp");
        // One step after Show the container is still hidden; it is shown by the time Run(1f) ends.
        Engine.Step();
        Assert.False(p.container.gameObject.activeSelf);
        Run(1f);
        return p;
    }

    [Fact]
    public void PhotoCapturesTheScreenShowsItAndDownloadSavesItToTheAlbumThenCloses()
    {
        var p = OpenPhoto();
        Assert.True(p.container.gameObject.activeSelf && p.pic.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, p.container.localPosition); // back where the prefab put it
        Assert.Equal(Vector3.one, p.transform.localScale);
        // The picture matches the screen size, and a screenshot.png is written to
        // persistentDataPath.
        Assert.Equal(Screen.width, p.pic.texture.width);
        Assert.Equal(Screen.height, p.pic.texture.height);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "screenshot.png")));
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Transform>(), x => x.name.StartsWith("Logo") && x.parent == null);
        // Download makes exactly one directory under persistentDataPath holding one .jpg and
        // raises the saved alert; the popup closes within a further 2.5 s.
        p.OnClickDown();
        Run(0.2f);
        var album = Assert.Single(Directory.GetDirectories(Application.persistentDataPath)); // the album the game saved into
        Assert.EndsWith(".jpg", Assert.Single(Directory.GetFiles(album)));
        Assert.Equal(new[] { "Photo saved in album." }, PluginManager.Instance.internalSDk.alerts);
        Run(2.5f);
        Assert.Null(Find<PhotoPopUp>());
        NoScriptErrors();
    }

    [Fact]
    public void PhotoDownloadWithPermissionRefusedShowsTheFailureAndStaysOpen()
    {
        // On Android with permission refused, download shows the failure alert, creates no
        // directory and leaves the popup open.
        Application.SetPlatform(RuntimePlatform.Android);
        var p = OpenPhoto();
        PluginManager.Instance.permissionRefused = true;
        p.OnClickDown();
        Run(2.5f);
        Assert.Equal(new[] { "Fail to save. This app does not have the access to your photos or videos." }, PluginManager.Instance.internalSDk.alerts);
        Assert.Empty(Directory.GetDirectories(Application.persistentDataPath)); // no album made
        Assert.NotNull(Find<PhotoPopUp>());
        NoScriptErrors();
    }

    // ---- RefBarController ----

    static RefBarController RefBar()
    {
        // The canvas starts at sorting order 8; zooming is expected to raise it to 11 and closing
        // the zoom to restore 8.
        var canvas = Go("RefCanvas", null, "RefCanvas"); canvas.AddComponent<Canvas>().sortingOrder = 8;
        var go = Rect("RefBar", canvas.transform).gameObject;
        // Inactive until every field is set, so the controller wakes fully wired.
        go.SetActive(false);
        var r = go.AddComponent<RefBarController>();
        // 150 is the open position; right after activation the container is expected at -43, the
        // closed one.
        r.m_container = Rect("Container", go.transform); r.m_container.anchoredPosition = new Vector2(150, 370);
        r.m_content = Img("Content", r.m_container).transform; r.m_content.gameObject.AddComponent<Button>();
        r.m_refImage = Img("Ref", r.m_content);
        // The mask starts hidden and shows only while the picture is zoomed.
        r.m_mask = Img("Mask", go.transform); r.m_mask.gameObject.SetActive(false);
        r.m_button = Img("Tab", r.m_container).gameObject.AddComponent<Button>();
        r.m_btnImage = Img("Arrow", r.m_button.transform);
        go.SetActive(true);
        return r;
    }

    [Fact]
    public void RefBarInLevelModeLoadsTheLevelPictureOpensAfterTwoSecondsTogglesAndZooms()
    {
        // Level mode, Soft subject and Level8 are expected to load the picture
        // "SelectLevel/soft/2.png".
        GameState.Instance.SetMode(GameState.Mode.Level);
        GameState.Instance.SetSubject(GameState.Subject.Soft);
        GameState.Instance.SetLevel(GameState.Level.Level8);
        var r = RefBar();
        Assert.Equal(-43f, r.m_container.anchoredPosition.x, 1);
        Run(0.2f);
        Assert.Equal("SelectLevel/soft/2.png", r.m_refImage.sprite.texture.name);
        Assert.False(r.m_content.gameObject.activeSelf);
        // The content is still hidden at 1.7 s and shown at 2.9 s, open at x 150.
        Run(1.5f);
        Assert.False(r.m_content.gameObject.activeSelf);
        Run(1.2f);
        Assert.True(r.m_content.gameObject.activeSelf);
        Assert.Equal(150f, r.m_container.anchoredPosition.x, 1);
        Assert.True(r.m_button.enabled);
        // The tab disables itself while the bar slides; after 0.8 s the bar is closed at -43, and
        // a second click reopens it.
        r.OnBtnClick();
        Assert.False(r.m_button.enabled);
        Run(0.8f);
        Assert.Equal(-43f, r.m_container.anchoredPosition.x, 1);
        r.OnBtnClick();
        Run(0.8f);
        Assert.Equal(150f, r.m_container.anchoredPosition.x, 1);

        // Tapping the content zooms to scale 1.82 with the mask shown, the tab hidden and order
        // 11; tapping the mask returns to scale 0.7 and order 8.
        r.OnContentClick();
        Run(0.9f);
        Assert.Equal(1.82f, r.m_container.localScale.x, 2);
        Assert.True(r.m_mask.gameObject.activeSelf);
        Assert.False(r.m_button.gameObject.activeSelf);
        Assert.Equal(11, r.transform.parent.GetComponent<Canvas>().sortingOrder);
        r.OnMaskClick();
        Run(0.9f);
        Assert.Equal(0.7f, r.m_container.localScale.x, 2);
        Assert.False(r.m_mask.gameObject.activeSelf);
        Assert.True(r.m_button.gameObject.activeSelf && r.m_content.GetComponent<Button>().enabled);
        Assert.Equal(8, r.transform.parent.GetComponent<Canvas>().sortingOrder);
        NoScriptErrors();
    }

    [Fact]
    public void RefBarInFreeModeHidesItself()
    {
        // In Free mode the bar deactivates itself within 3 s.
        GameState.Instance.SetMode(GameState.Mode.Free);
        var r = RefBar();
        Run(3f);
        Assert.False(r.gameObject.activeSelf);
        NoScriptErrors();
    }

    // ---- TestEntryButton and TestEntryManager ----

    [Fact]
    public void TestEntryButtonAppearsOnlyWithTheSwitchOnAndOpensTestEntry()
    {
        Common();
        // The prefab is tagged and scaled by 3 so the test can see show parent it to the canvas
        // and reset its scale to one after a step.
        Prefab("TestEntryButton", go => { go.tag = "TestEntryButton"; go.transform.localScale = Vector3.one * 3; go.AddComponent<TestEntryButton>(); });
        // Without the switch set, show creates no button.
        TestEntryButton.Instance.show();
        Assert.Null(Find<TestEntryButton>());
        GameConfig.testEntryTest = GameConfig.TestEntryTest.TestEntryButton;
        TestEntryButton.Instance.show();
        var b = Find<TestEntryButton>();
        Assert.Same(Canvas(), b.transform.parent);
        Engine.Step();
        Assert.Equal(Vector3.one, b.transform.localScale);
        b.OnClickButton();
        Run(0.2f);
        Assert.Equal("TestEntry", ActiveScene);
        NoScriptErrors();
    }

    [Fact]
    public void TestEntryCharacterAndLevelButtonsSetTheGameStateAndLoadHair()
    {
        var m = Add<TestEntryManager>("TestEntryManager");
        Run(0.1f);
        // OnClick picks its setup from the passed object's name: "C2S" gives Free mode, Charater2,
        // Soft and Level1 with custom hair style 3 and top 1.
        m.OnClick(Go("C2S"));
        var gs = GameState.Instance;
        Assert.Equal((GameState.Mode.Free, GameState.Charater.Charater2, GameState.Subject.Soft, GameState.Level.Level1), (gs.GetMode(), gs.GetCharater(), gs.GetSubject(), gs.GetLevel()));
        Assert.Equal(3, gs.GetMatchCustomIndex(GameState.MatchType.Hair_left_style));
        Assert.Equal(1, gs.GetMatchCustomIndex(GameState.MatchType.Dressup_top));

        // "Lv1" gives Level mode, Charater1, Hard and Level1, with custom hair style 1 and target
        // eye makeup 14.
        m.OnClick(Go("Lv1"));
        Assert.Equal((GameState.Mode.Level, GameState.Charater.Charater1, GameState.Subject.Hard, GameState.Level.Level1), (gs.GetMode(), gs.GetCharater(), gs.GetSubject(), gs.GetLevel()));
        Assert.Equal(1, gs.GetMatchCustomIndex(GameState.MatchType.Hair_left_style));
        Assert.Equal(14, gs.GetMatchTargetIndex(GameState.MatchType.Makeup_eye));
        // "Lv17" gives Cotton and Level17; after 2 s the Hair scene is loaded.
        m.OnClick(Go("Lv17"));
        Assert.Equal((GameState.Subject.Cotton, GameState.Charater.Charater1, GameState.Level.Level17), (gs.GetSubject(), gs.GetCharater(), gs.GetLevel()));
        Run(2f);
        Assert.Equal("Hair", ActiveScene);
        NoScriptErrors();
    }

    // ---- ConfigText ----

    [Fact]
    public void ConfigTextReadsItsLinesByKey()
    {
        // A known key returns its line, the same text the photo save alert shows; an unknown key
        // throws KeyNotFoundException rather than returning a default.
        Assert.Equal("Photo saved in album.", ConfigText.GetInstance().getValue("photo_saved"));
        Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => ConfigText.GetInstance().getValue("none"));
    }
}
