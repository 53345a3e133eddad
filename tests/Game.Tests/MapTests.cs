// Issue 6: the Map scene (MapManager, MapViewController, MapUIController, GroundScroll, GroundScrollBlock, MapTouchLock).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MapTests : GameTest
{
    // What the Map scene holds, as the tests reach it; node and shadow numbers are 1-based as the game names them.
    class Map
    {
        public MapManager mgr; public MapViewController view; public MapUIController ui; public GroundScroll ground;
        public Transform container; public SpriteRenderer[] nodes; public GameObject[] shadows; public Transform[] items;
        public float min, max; // the ground's x bounds
        /// <summary>
        /// The container's world x is the scroll position compared against min and max.
        /// </summary>
        public float X => container.position.x;
        /// <summary>
        /// Any red channel under 0.9 counts as greyed.
        /// </summary>
        public bool Grey(int n) => nodes[n - 1].color.r < 0.9f;
        /// <summary>
        /// Open means coloured, clickable and, from node 2 on, its shadow hidden. Node 1 has no
        /// shadow, so that check is skipped for it.
        /// </summary>
        public bool Open(int n) => !Grey(n) && nodes[n - 1].GetComponent<Collider2D>().enabled && (n == 1 || !shadows[n - 2].activeSelf);
        /// <summary>
        /// Closed needs n of at least 2: node 1 has no shadow, and n = 1 would index shadows[-1]
        /// and throw.
        /// </summary>
        public bool Closed(int n) => Grey(n) && !nodes[n - 1].GetComponent<Collider2D>().enabled && shadows[n - 2].activeSelf;
        /// <summary>
        /// The node's screen point, for Tap.
        /// </summary>
        public Vector2 Screen(int n) => Camera.main.WorldToScreenPoint(nodes[n - 1].transform.position);
    }
    Map m;

    /// <summary>
    /// World width of one ground block; four blocks span 20.48.
    /// </summary>
    const float BlockW = 5.12f;

    /// <summary>
    /// Unlike Lv67's helper, these assets are read from Resources.
    /// </summary>
    static BasePageManager.Asset[] Assets(params string[] paths) =>
        paths.Select(p => new BasePageManager.Asset { path = p, folder = BasePageManager.AssetPath.Resources }).ToArray();


    static GameObject Ui(string name, Transform parent) { var rt = Rect(name, parent); rt.gameObject.AddComponent<Image>(); return rt.gameObject; }

    /// <summary>
    /// Builds the popup on the prefab registered under path, with the same field set as the Lv6 and
    /// Lv7 popups.
    /// </summary>
    static T Popup<T>(string path, params string[] sprites) where T : BasePopUp
    {
        var p = Prefab(path).AddComponent<T>();
        p.mask = Ui("Mask", p.transform).GetComponent<Image>();
        p.container = Rect("Container", p.transform);
        p.animDisables = new Graphic[0];
        p.preLoadTextures = Assets(sprites);
        p.onStartEvent = new UnityEvent(); p.onShowEvent = new UnityEvent(); p.onCloseEvent = new UnityEvent(); p.onWillCloseEvent = new UnityEvent();
        return p;
    }

    // The prefabs the map loads by name: block layers, the unlock particle, the store and the reset popup.
    static void Prefabs()
    {
        foreach (var n in new[] { "BlockLayer", "BlockLayer2" }) Prefab(n).AddComponent<BlockLayer>();
        Prefab("IconParticle");
        var iap = Popup<IapPopup>("IapPopup", new[] { "bg_s", "bg_ms", "btn_full", "btn_lv", "btn_item", "btn_noads", "btn_restore", "btn_character", "btn_backstore", "btn_video" }
            .Select(s => "UI/store/" + s + ".png").ToArray());
        // Every public instance field typed Button, Image or GameObject gets a new object named
        // after the field under the container. Fields of other types are left as they are.
        foreach (var f in typeof(IapPopup).GetFields().Where(f => !f.IsStatic))
        {
            if (f.FieldType == typeof(Button)) f.SetValue(iap, Ui(f.Name, iap.container).AddComponent<Button>());
            else if (f.FieldType == typeof(Image)) f.SetValue(iap, Ui(f.Name, iap.container).GetComponent<Image>());
            else if (f.FieldType == typeof(GameObject)) f.SetValue(iap, Rect(f.Name, iap.container).gameObject);
        }
        // The reset popup gets its background and both click events.
        var reset = Popup<ResetPopupController>("ResetPopup", "UI/Reset/bg.png");
        reset.bg = Ui("bg", reset.container).GetComponent<Image>();
        reset.OnClickRightEvent = new UnityEvent(); reset.OnClickErrorEvent = new UnityEvent();
    }

    // The Map scene: built inactive, wired, then woken at once as a scene loads.
    static Map BuildMap(Action<Map> wire)
    {
        Prefabs();
        Canvas();
        // The root stays inactive so nothing in the scene wakes until every field is wired.
        var root = Go("MapScene"); root.SetActive(false);
        var cam = Add<Camera>("Main Camera", root.transform); cam.gameObject.tag = "MainCamera"; cam.transform.position = new Vector3(0, 0, -10);
        var m = new Map();
        var mgr = m.mgr = root.AddComponent<MapManager>();
        mgr.preLoadTextures = Assets("Map/bg/1.png", "Map/bg/2.png", "Map/character/bg.png", "Map/character/Jessica.png", "Map/character/Madison.png", "Map/character/Sara.png");
        mgr.m_bg1 = Add<SpriteRenderer>("bg1", root.transform); mgr.m_bg2 = Add<SpriteRenderer>("bg2", root.transform);
        var imgs = Enumerable.Range(0, 7).Select(i => Ui("img" + i, root.transform).GetComponent<Image>()).ToArray();
        mgr.m_pop_bg = imgs[0]; mgr.m_character1_1 = imgs[1]; mgr.m_character2_1 = imgs[2]; mgr.m_character3_1 = imgs[3];
        mgr.m_character1_2 = imgs[4]; mgr.m_character2_2 = imgs[5]; mgr.m_character3_2 = imgs[6];
        mgr.adsShadow = Go("AdsShadow", root.transform);
        mgr.m_unlockParticle = Add<Particle2DSystem>("UnlockParticle", root.transform); mgr.m_unlockParticle.gameObject.SetActive(false);

        var view = m.view = mgr.viewController = Add<MapViewController>("View", root.transform);
        view.gameObject.AddComponent<SpriteLayerInputManager>().layers = 1; // the nodes' layer (Default)
        var ground = m.ground = view.m_groundScroll = Add<GroundScroll>("Ground", view.transform);
        var c = m.container = view.container = ground.m_container = Go("Container", ground.transform).transform;
        // The UI root is scaled to 0.01.
        ground.canvas = Rect("UIRoot", root.transform); ground.canvas.localScale = Vector3.one * 0.01f;
        // The scroll width equals the four blocks, 4 x 5.12 = 20.48.
        ground.m_scrollWidth = 4 * BlockW;
        // Seven scroll positions one unit apart, at local x 0 to 6.
        ground.m_scrollPosTFs = Enumerable.Range(0, 7).Select(i => { var t = Go("Pos" + i, c).transform; t.localPosition = new Vector3(i, 0, 0); return t; }).ToArray();
        ground.m_blocks = Enumerable.Range(0, 4).Select(i =>
        {
            // Blocks on GroundScrollLayer at local x 0, 5.12, 10.24 and 15.36.
            var b = Add<GroundScrollBlock>("Block" + i, c); b.gameObject.layer = LayerMask.NameToLayer("GroundScrollLayer");
            b.transform.localPosition = new Vector3(i * BlockW, 0, 0); return b;
        }).ToArray();
        m.nodes = Enumerable.Range(1, 8).Select(n =>
        {
            // Node n sits at local x 7 + 0.7n, so node 1 is at 7.7 and node 8 at 12.6. The 0.5 box
            // is what a tap hits.
            var s = Add<SpriteRenderer>("Level_" + n, c); s.transform.localPosition = new Vector3(7 + 0.7f * n, 0, 0);
            s.gameObject.AddComponent<BoxCollider2D>().size = Vector2.one * 0.5f; return s;
        }).ToArray();
        // The same eight node transforms fill all four view arrays.
        view.m_stars = view.m_clicks = view.m_nodePoses = view.m_levelNodes = m.nodes.Select(s => s.transform).ToArray();
        // Seven shadows for nodes 2 to 8, all hidden at build; Open and Closed read shadows[n -
        // 2].
        m.shadows = Enumerable.Range(1, 7).Select(n => { var g = Go("Shadow" + n, c); g.SetActive(false); return g; }).ToArray();
        view.m_levelShadows = m.shadows.Select(g => g.transform).ToArray();
        view.m_tapParticle = Go("TapParticle", c).AddComponent<ParticleSystem>();

        var ui = m.ui = mgr.uiController = Add<MapUIController>("UI", root.transform);
        ui.m_mapView = view; view.m_mapUI = ui;
        ui.m_btnAudio = Rect("Audio", ui.transform); ui.m_btnAudio.gameObject.AddComponent<Toggle>();
        ui.m_moreGame = Rect("MoreGame", ui.transform).gameObject.AddComponent<MoreGameButton>();
        ui.m_selectView = Rect("Select", ui.transform); ui.m_selectView.gameObject.SetActive(false);
        // Three character items named "1".."3", each with a UITouchLock, serve as the character
        // locks.
        m.items = new[] { "1", "2", "3" }.Select(n => Ui(n, ui.m_selectView).transform).ToArray();
        foreach (var t in m.items) t.gameObject.AddComponent<UITouchLock>();
        view.m_charaterLocks = m.items;
        // wire runs while the scene is still inactive, so components a test adds wake together
        // with it.
        wire?.Invoke(m);
        root.SetActive(true);
        // max is the world x at the screen's left edge; min = -max - 20.48. Both are read after
        // activation.
        m.max = cam.ScreenToWorldPoint(Vector3.zero).x;
        m.min = -m.max - 4 * BlockW;
        return m;
    }

    // Loads the Map scene through Loading, as Home, Story and the levels do.
    void Enter(int mapLevel, bool fromHome = true, Action<Map> wire = null)
    {
        UnlockManager.instance.SetMapLevelUnlock(mapLevel);
        GameDataManager.Instance.isHomeToMap = fromHome;
        // Builds the map when the Map scene loads and stores it in m for the assertions.
        SceneManager.sceneLoaded += (s, _) => { if (s.name == "Map") m = BuildMap(wire); };
        Loading.Create("Map");
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NodesPastTheMapLevelAreGreyedUnlessAllLevelsAreOwned(bool allLevels)
    {
        if (allLevels) UnlockManager.instance.SaveUnlockAllLevel();
        Enter(2);
        Run(0.3f);
        // At map level 2, nodes 1 to 3 are open and nodes 4 to 7 closed unless every level is
        // owned. Node 8 is open in both cases.
        for (int n = 1; n <= 3; n++) Assert.True(m.Open(n), "node " + n);
        for (int n = 4; n <= 7; n++) Assert.True(allLevels ? m.Open(n) : m.Closed(n), "node " + n);
        Assert.True(m.Open(8));
        NoScriptErrors();
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void EntryFromHomeStartsAtOnceAndFromALevelWaitsForTheInterstitial(bool fromHome)
    {
        int failed = 0;
        PluginManager.Instance.OnAdsFailedHandler += t => failed++;
        Enter(2, fromHome);
        // Steps at most 60 frames for the Map module to become current.
        for (int i = 0; i < 60 && ModuleManager.Instance.currentModule == null; i++) Engine.Step();
        Assert.Equal(GameConfig.GASceneName(GameConfig.SceneName.Map), ModuleManager.Instance.currentModule);
        float lv3 = m.max - 2; // the map is put at the next level to play
        // Entering from a level, the ad shadow shows first and the map is not yet at lv3. From
        // home there is no shadow and the map is already there.
        Assert.Equal(!fromHome, m.mgr.adsShadow.activeSelf);
        Assert.Equal(fromHome, Math.Abs(m.X - lv3) < 1e-3f);
        // One frame later an ad failure is counted from a level but not from home, the shadow is
        // gone and the map rests at lv3.
        Engine.Step();
        Assert.Equal(fromHome ? 0 : 1, failed);
        Assert.False(m.mgr.adsShadow.activeSelf);
        Assert.Equal(lv3, m.X, 3);
        Run(0.6f);
        // After 0.6 s the unlock particle is active, the completion sound has played and
        // isHomeToMap is cleared.
        Assert.True(m.mgr.m_unlockParticle.gameObject.activeSelf);
        Assert.Contains("Sound/tool_complete", AudioManager.Instance.played);
        Assert.False(GameDataManager.Instance.isHomeToMap);
        NoScriptErrors();
    }

    [Fact]
    public void EnteredFromStoryThePlayerPicksAModelThenTheMapScrollsLeft()
    {
        // Entered as from the story, the model selection shows, its voice plays and the map starts
        // at min.
        MapManager.isHomeEnter = true;
        Enter(0);
        Run(0.3f);
        Assert.True(m.ui.m_selectView.gameObject.activeSelf);
        Assert.Contains("VO/3-Choose your c", AudioManager.Instance.played);
        Assert.Equal(m.min, m.X, 3);
        Assert.False(m.Grey(2));
        // Picking the second item sets model index 2 and closes node 2. The voice name expected
        // here ends in a no-break space.
        m.ui.OnItemClick(m.items[1]);
        Assert.Equal(2, GameDataManager.Instance.modelIndex);
        Assert.Equal("VO/5-Madison\u00A0", AudioManager.Instance.played.Last());
        Assert.True(m.Closed(2));
        // The selection hides after 1.1 s. Within 3.5 s more the map drifts to within 0.05 of max
        // and isHomeEnter resets.
        Run(1.1f);
        Assert.False(m.ui.m_selectView.gameObject.activeSelf);
        Run(3.5f);
        Assert.InRange(m.X, m.max - 0.05f, m.max); // then it drifts back at 0.4 a second
        Assert.False(MapManager.isHomeEnter);
        NoScriptErrors();
    }

    [Fact]
    public void DraggingTheGroundMovesItAFlingKeepsItGoingAndItStaysInBounds()
    {
        Enter(0);
        Run(0.3f);
        float x0 = m.X;
        // Drags 200 pixels to the left.
        Drag(new Vector2(600, 600), new Vector2(400, 600));
        Assert.Equal(x0, m.X, 3); // auto-scroll is not on yet
        Run(1.5f);
        x0 = m.X;
        Drag(new Vector2(600, 600), new Vector2(400, 600));
        float x1 = m.X;
        // After auto-scroll starts, the same drag must move the ground more than 2 units.
        Assert.True(x1 < x0 - 2f, $"drag moved {x0} to {x1}");
        Run(0.5f);
        Assert.True(x1 - m.X > 0.4f, $"fling moved {x1} to {m.X}"); // drifting alone covers 0.2
        Run(10f);
        // After 10 s the ground rests at min.
        Assert.Equal(m.min, m.X, 3);
        Drag(new Vector2(100, 600), new Vector2(1000, -20)); // released below the ground
        Run(1f);
        Assert.Equal(m.max, m.X, 3); // flung right, held at its upper bound
        NoScriptErrors();
    }

    [Fact]
    public void TappingNodesOpensTheStoreOrStartsTheLevel()
    {
        Enter(3);
        // 1.8 s lets entry finish and auto-scroll begin.
        Run(1.8f);
        // Tapping node 8 plays the store voice, and the store is up 2.3 s later.
        Tap(m.Screen(8));
        Assert.Equal("VO/14-Store", AudioManager.Instance.played.Last());
        Run(2.3f);
        var store = Find<IapPopup>();
        Assert.NotNull(store);
        float x = m.X;
        Run(1f);
        Assert.Equal(x, m.X, 4); // scrolling stops while the store is up
        store.Close();
        Run(3f);
        Assert.Null(Find<IapPopup>());
        Assert.True(m.X < x - 0.1f, "auto-scroll resumes");
        Tap(m.Screen(5)); // greyed: its collider is off
        Run(2.5f);
        Assert.Equal(1f, m.container.localScale.x, 4); // no level started: no zoom
        Tap(m.Screen(3));
        Run(5.3f);
        // Tapping open node 3 zooms the container to 1.3, then loads Lv3.
        Assert.Equal(1.3f, m.container.localScale.x, 2);
        Run(1.3f);
        Assert.Equal("Lv3", ActiveScene);
        NoScriptErrors();
    }

    // Node 5 carries a lock of this type, its image showing the lock's sprite; the tap is swallowed and starts no level.
    MapTouchLock TapLocked(MapTouchLock.LockType type, IapPopup.IapShopType shop = IapPopup.IapShopType.Full_Level)
    {
        // A 4 x 4 sprite serves as both the ad and IAP lock sprite.
        var sprite = Sprite.Create(new Texture2D(4, 4), new UnityEngine.Rect(0, 0, 4, 4), Vector2.zero);
        MapTouchLock lk = null;
        // Map level 6 opens node 5 by itself, so only the lock can stop the tap.
        Enter(6, wire: mm => { lk = mm.nodes[4].gameObject.AddComponent<MapTouchLock>(); lk.id = "lv5"; lk.lockType = type; lk.iapShopType = shop; lk.adUnlockSprite = lk.iapUnlockSprite = sprite; });
        Run(1.8f);
        Assert.Equal(sprite, lk.lockImg.sprite);
        Tap(m.Screen(5));
        Assert.Contains("sound/button", AudioManager.Instance.played);
        Run(2.5f);
        Assert.Equal(1f, m.container.localScale.x, 4); // no level started: no zoom
        return lk;
    }

    [Fact]
    public void AnIapLockOpensTheStoreOfItsShopTypeAndStaysLockedWhileUnpaid()
    {
        var lk = TapLocked(MapTouchLock.LockType.Iap, IapPopup.IapShopType.Full_Decora);
        var store = Find<IapPopup>();
        Assert.Equal(IapPopup.IapShopType.Full_Decora, store.shopType);
        Assert.True(store.miniShop.activeSelf && store.btnMiniDecora.gameObject.activeSelf);
        // The billing stub was not set to pay, so this mini item purchase leaves "lv5" locked.
        store.OnClickMiniItem();
        Run(0.2f);
        Assert.False(UnlockManager.instance.GetMapSceneUnlockStatus("lv5"));
        Assert.NotNull(lk.lockImg);
        NoScriptErrors();
    }

    [Fact]
    public void AVideoLockSwallowsTheTapUntilARewardedVideoUnlocksIt()
    {
        var lk = TapLocked(MapTouchLock.LockType.Video);
        var store = Find<IapPopup>();
        Assert.Equal(IapPopup.IapShopType.Full_Level, store.shopType);
        // With a rewarded video ready, the video click unlocks "lv5" and removes the lock image.
        PluginManager.Instance.rewardVideoReady = true;
        store.OnClickVideo();
        Run(0.2f);
        Assert.True(UnlockManager.instance.GetMapSceneUnlockStatus("lv5"));
        Assert.Null(lk.lockImg);
        Assert.Null(lk.transform.Find("lockImg"));
        Run(2f);
        // Two seconds later node 5 takes taps and leads to Lv5 within 6.6 s.
        Tap(m.Screen(5));
        Run(6.6f);
        Assert.Equal("Lv5", ActiveScene);
        NoScriptErrors();
    }

    [Fact]
    public void ButtonsToggleAudioOpenTheStoreResetTheMapAndGoHome()
    {
        Enter(3);
        Run(1.8f);
        // Turning the toggle on mutes: the audio pref becomes 0 and the listener volume 0.
        m.ui.m_btnAudio.GetComponent<Toggle>().isOn = true;
        Assert.Equal(0, PlayerPrefs.GetInt("audio", 1));
        Assert.Equal(0f, AudioListener.volume);
        // The shop button opens the store on its main shop.
        m.ui.OnShopClick(m.ui.transform);
        Run(1.5f);
        var store = Find<IapPopup>();
        Assert.True(store.mainShop.activeSelf);
        store.Close();
        Run(2f);
        m.ui.OnResetClick(m.ui.transform);
        Run(1.5f);
        // Node 2 stays open while the reset popup waits for confirmation.
        Assert.True(m.Open(2));
        // Confirming resets the map level to 0 and closes nodes 2 to 7 at once.
        Find<ResetPopupController>().OnClickRight();
        Assert.Equal(0, UnlockManager.instance.GetUnlockMapLevel());
        for (int n = 2; n <= 7; n++) Assert.True(m.Closed(n), "node " + n);
        Run(2f);
        m.ui.OnHomeClick();
        Run(0.2f);
        Assert.Equal("Home", ActiveScene);
        NoScriptErrors();
    }

    [Fact]
    public void PurchasesMadeOnTheMapReopenNodesAndUnlockCharacters()
    {
        Enter(0);
        Run(1.8f);
        Assert.True(m.Closed(4));
        m.ui.OnShopClick(m.ui.transform);
        Run(1.5f);
        var store = Find<IapPopup>();
        // The billing stub is set to pay, so these purchases go through.
        PluginManager.Instance.billingPays = true;
        // Buying all levels opens nodes 2 to 7 but leaves the character locks on.
        store.OnClickGetAllLevel();
        Run(0.2f);
        for (int n = 2; n <= 7; n++) Assert.True(m.Open(n), "node " + n);
        Assert.All(m.items, t => Assert.True(t.GetComponent<UITouchLock>().enabled));
        // Buying the characters turns off every character lock.
        store.OnClickGetCharater();
        Run(0.2f);
        Assert.All(m.items, t => Assert.False(t.GetComponent<UITouchLock>().enabled));
        NoScriptErrors();
    }
}
