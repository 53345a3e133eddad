// Store (IapPopup), level locks (ScenLockedController), rate us and ad pause, through the game's classes (issue 7).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class StoreTests : GameTest
{
    /// <summary>
    /// This attaches a popup of type T to a prefab root and wires the mask, container, empty
    /// animDisables, four new events and Resources preloads for the given sprite paths.
    /// </summary>
    static T Popup<T>(GameObject go, params string[] sprites) where T : BasePopUp
    {
        var p = go.AddComponent<T>();
        p.mask = Add<Image>("Mask", go.transform);
        p.container = Rect("Container", go.transform);
        p.animDisables = new Graphic[0];
        p.onStartEvent = new UnityEvent(); p.onShowEvent = new UnityEvent(); p.onCloseEvent = new UnityEvent(); p.onWillCloseEvent = new UnityEvent();
        p.preLoadTextures = sprites.Select(s => new BasePageManager.Asset { path = s, folder = BasePageManager.AssetPath.Resources }).ToArray();
        return p;
    }

    static Button Btn(Transform parent, string name, UnityAction click)
    {
        // The button sits on an Image so that Greyed can read the image's colour.
        var b = Add<Image>(name, parent).gameObject.AddComponent<Button>();
        b.onClick.AddListener(click);
        return b;
    }

    /// <summary>
    /// This clicks the button directly and then steps one frame, so the click's effects are in
    /// place for the assertions.
    /// </summary>
    static void Press(Button b) { b.OnPointerClick(null); Engine.Step(); }
    /// <summary>
    /// The path is resolved under the popup's container, for example "Btns/BtnWhy".
    /// </summary>
    static Button Child(BasePopUp p, string path) => p.container.Find(path).GetComponent<Button>();

    /// <summary>
    /// The main and mini shops share handlers for the full version and characters. The Close button
    /// is wired to p.Close and is later found by its name "Close".
    /// </summary>
    static void StorePrefabs()
    {
        Canvas();
        Prefab("BlockLayer", g => g.AddComponent<BlockLayer>());
        Prefab("BlockLayer2", g => g.AddComponent<BlockLayer>());
        Prefab("IapPopup", g =>
        {
            var p = Popup<IapPopup>(g, "UI/store/bg_s.png", "UI/store/bg_ms.png", "UI/store/btn_full.png", "UI/store/btn_lv.png", "UI/store/btn_item.png",
                "UI/store/btn_noads.png", "UI/store/btn_restore.png", "UI/store/btn_character.png", "UI/store/btn_backstore.png", "UI/store/btn_video.png");
            var m = Rect("Main", p.container); var n = Rect("Mini", p.container);
            p.mainShop = m.gameObject; p.miniShop = n.gameObject;
            p.mainBg = Add<Image>("Bg", m); p.miniBg = Add<Image>("Bg", n);
            p.btnFullVersion = Btn(m, "Full", p.OnClickGetFullVersion);
            p.btnAllLevel = Btn(m, "Level", p.OnClickGetAllLevel);
            p.btnAllDecora = Btn(m, "Decora", p.OnClickGetAllContent);
            p.btnNoAds = Btn(m, "NoAds", p.OnClickGetNoAds);
            p.btnFullCharater = Btn(m, "Charater", p.OnClickGetCharater);
            p.btnRestore = Btn(m, "Restore", p.OnClickRestore);
            p.btnMiniFullVersion = Btn(n, "Full", p.OnClickGetFullVersion);
            p.btnMiniLevel = Btn(n, "Level", p.OnClickMiniItem);
            p.btnMiniDecora = Btn(n, "Decora", p.OnClickMiniItem);
            p.btnMiniFullCharater = Btn(n, "Charater", p.OnClickGetCharater);
            p.btnMiniBackStore = Btn(n, "Store", p.OnClickStore);
            p.btnMiniVideo = Btn(n, "Video", p.OnClickVideo);
            Btn(p.container, "Close", p.Close);
        });
    }

    static IapPopup OpenStore(IapPopup.IapShopType type = IapPopup.IapShopType.All, Action unlocked = null)
    {
        // shopType and the video callback are set right after Show, before time advances. The
        // Full_Level test shows this is early enough for the mini shop to be chosen.
        var p = BasePopUp.Show<IapPopup>("IapPopup");
        p.shopType = type;
        if (unlocked != null) p.SetVideoUnlockCallback("video_item", unlocked);
        Run(2f);
        return p;
    }

    /// <summary>
    /// A greyed button is disabled and its Image is grey. Both must hold.
    /// </summary>
    static bool Greyed(Button b) => !b.enabled && b.GetComponent<Image>().color == Color.gray;

    [Fact]
    public void FullStoreGreysOwnedItemsAndAnUnpaidPurchaseBlocksInputThenBuysNothing()
    {
        StorePrefabs();
        // Owning all levels before the store opens greys only the level button.
        UnlockManager.instance.SaveUnlockAllLevel();
        var store = OpenStore();
        Assert.True(store.mainShop.activeSelf);
        Assert.False(store.miniShop.activeSelf);
        Assert.True(Greyed(store.btnAllLevel));
        Assert.False(Greyed(store.btnFullVersion) || Greyed(store.btnAllDecora) || Greyed(store.btnNoAds) || Greyed(store.btnFullCharater));

        // Pressing a greyed button starts nothing, so no BlockLayer appears.
        Press(store.btnAllLevel);
        Assert.Null(Find<BlockLayer>());
        // The click has no step after it, so the block layer is seen in the same frame. Without
        // payment it is gone within 1 s and nothing is owned.
        store.btnFullVersion.OnPointerClick(null);
        Assert.NotNull(Find<BlockLayer>());
        Run(1f);
        Assert.Null(Find<BlockLayer>());
        Assert.False(UnlockManager.instance.GetUnlockFullVersion());
        Assert.Empty(PluginManager.Instance.storeOwned);
        Assert.True(store && !Greyed(store.btnFullVersion));
        NoScriptErrors();
    }

    [Theory]
    [InlineData("full", "event_unlock_content event_unlock_level event_unlock_charater")]
    [InlineData("content", "event_unlock_content")]
    [InlineData("level", "event_unlock_level")]
    [InlineData("charater", "event_unlock_charater")]
    [InlineData("noads", "")]
    public void APaidPurchaseSavesItSendsItsEventsGreysItsButtonAndSurvivesARestart(string product, string events)
    {
        StorePrefabs();
        var sent = new List<string>();
        // Each unlock event appends its name, so sent keeps the order in which the events were
        // raised.
        foreach (var e in new[] { "event_unlock_content", "event_unlock_level", "event_unlock_charater" }) Messenger.AddListener(e, () => sent.Add(e));
        var store = OpenStore();
        var u = UnlockManager.instance;
        // Each product selects its button, its product id and its ownership getter. The cast on
        // the first and last arms gives the switch a common tuple type.
        var (button, id, owned) = product switch
        {
            "full" => (store.btnFullVersion, UnlockManager.full_version, (Func<bool>)u.GetUnlockFullVersion),
            "content" => (store.btnAllDecora, UnlockManager.all_content, u.GetUnlockAllContent),
            "level" => (store.btnAllLevel, UnlockManager.all_level, u.GetUnlockAllLevel),
            "charater" => (store.btnFullCharater, UnlockManager.all_charater, u.GetUnlockAllCharater),
            _ => (store.btnNoAds, UnlockManager.no_ads, (Func<bool>)u.GetUnlockNoAds),
        };
        // With billing paying, the press results in a purchase.
        PluginManager.Instance.billingPays = true;
        Press(button);
        Run(0.2f);
        // Worked: "full" owns only full_version, raises content, level and character in that
        // order, and also greys Decora, NoAds and Level. "noads" raises nothing.
        Assert.Equal(new[] { id }, PluginManager.Instance.storeOwned);
        Assert.True(owned());
        Assert.Equal(events, string.Join(" ", sent));
        Assert.True(Greyed(button));
        Assert.Equal(product == "full", Greyed(store.btnAllDecora) && Greyed(store.btnNoAds) && Greyed(store.btnAllLevel));
        Run(2f);
        Assert.Equal(product != "full", (bool)store); // only the full version closes the full store
        NoScriptErrors();

        // After an engine reset, pointing back at the same data directory must still report the
        // purchase. Ads count as removed only for full and noads.
        Engine.Reset();
        Application.SetPersistentDataPath(dataDir);
        Assert.True(owned());
        Assert.Equal(product == "full" || product == "noads", PluginManager.Instance.IsAdRemovedByIAP);
    }

    [Fact]
    public void RestoreAppliesTheIdsTheStoreReturns()
    {
        StorePrefabs();
        var store = OpenStore();
        // The ids are already in storeOwned, but without billing paying a restore applies neither.
        PluginManager.Instance.storeOwned.AddRange(new[] { UnlockManager.all_content, UnlockManager.no_ads });
        Press(store.btnRestore);
        Run(1f);
        Assert.False(UnlockManager.instance.GetUnlockAllContent() || UnlockManager.instance.GetUnlockNoAds());

        // Once billing pays, exactly the returned ids are applied: content and no-ads. Level and
        // the full version stay locked and their buttons stay active.
        PluginManager.Instance.billingPays = true;
        Press(store.btnRestore);
        Run(1f);
        Assert.True(UnlockManager.instance.GetUnlockAllContent() && UnlockManager.instance.GetUnlockNoAds());
        Assert.False(UnlockManager.instance.GetUnlockAllLevel() || UnlockManager.instance.GetUnlockFullVersion());
        Assert.True(Greyed(store.btnAllDecora) && Greyed(store.btnNoAds));
        Assert.False(Greyed(store.btnAllLevel));
        Assert.Null(Find<BlockLayer>());
        NoScriptErrors();
    }

    [Fact]
    public void MiniStoreVideoUnlocksOnlyOnceARewardedVideoIsReady()
    {
        StorePrefabs();
        // Full_Level opens the mini shop showing only the level item. The video callback counts
        // unlocks.
        int unlocked = 0;
        var store = OpenStore(IapPopup.IapShopType.Full_Level, () => unlocked++);
        Assert.True(store.miniShop.activeSelf && !store.mainShop.activeSelf);
        Assert.True(store.btnMiniLevel.gameObject.activeSelf);
        Assert.False(store.btnMiniDecora.gameObject.activeSelf || store.btnMiniFullCharater.gameObject.activeSelf);

        // With no rewarded video ready, the video button unlocks nothing and the store stays open.
        Press(store.btnMiniVideo);
        Run(2f);
        Assert.Equal(0, unlocked);
        Assert.True(store);

        // Once a video is ready, the unlock runs once and the store closes within two seconds.
        PluginManager.Instance.rewardVideoReady = true;
        Press(store.btnMiniVideo);
        Run(0.2f);
        Assert.Equal(1, unlocked);
        Run(2f);
        Assert.False(store);
        NoScriptErrors();
    }

    // Level 2 as its scene holds it; only the level's unlock callback is counted.
    public class Lv2Probe : Lv2Manager
    {
        public int unlocked;
        /// <summary>
        /// The override replaces the level's success handling with a counter, so the tests see each
        /// call.
        /// </summary>
        protected override void SceneLockSuccessCallBack() => unlocked++;
    }

    static Lv2Probe LockedLevel()
    {
        StorePrefabs();
        Prefab("SceneLocked", g =>
        {
            var s = g.AddComponent<ScenLockedController>();
            s.mask = Add<Image>("Mask", g.transform);
            // The lock button's Image child is what the scale check measures, and UITouchScale
            // gives the button its touch scaling.
            s.lockBtn = Btn(g.transform, "Lock", s.OnClickLock).transform;
            Add<Image>("Image", s.lockBtn);
            s.lockBtn.gameObject.AddComponent<UITouchScale>();
            s.mapBtn = Btn(g.transform, "Map", s.OnClickMap).transform;
        });
        var level = Go("Lv2Manager").AddComponent<Lv2Probe>();
        level.enabled = false; // the page's own preload is not part of these jobs
        return level;
    }

    [Fact]
    public void ClosingTheLockStoreLeavesTheLockWhoseButtonsReopenTheStoreAndGoToTheMap()
    {
        var level = LockedLevel();
        // ShowSceneLocking returns true and opens both the lock and a mini store set to
        // Full_Level.
        Assert.True(BaseSalonManager.Instance.ShowSceneLocking());
        Run(2f);
        var lck = Find<ScenLockedController>();
        var store = Find<IapPopup>();
        Assert.Equal(IapPopup.IapShopType.Full_Level, store.shopType);
        Assert.True(store.miniShop.activeSelf);

        // Closing the store leaves the lock in place, with the map button enabled and the lock
        // image back near full scale.
        Press(Child(store, "Close"));
        Run(3f);
        Assert.False(store);
        Assert.True(lck && lck.mapBtn.GetComponent<Button>().enabled);
        Assert.True(lck.lockBtn.Find("Image").localScale.x > 0.9f);

        // The lock button reopens the store and disables the map button while the store is open.
        // Closing it again unlocks nothing.
        Press(lck.lockBtn.GetComponent<Button>());
        Run(2f);
        store = Find<IapPopup>();
        Assert.False(store == null || lck.mapBtn.GetComponent<Button>().enabled);
        Press(Child(store, "Close"));
        Run(3f);
        Assert.Equal(0, level.unlocked);

        // The map button loads the Map scene within half a second.
        Press(lck.mapBtn.GetComponent<Button>());
        Run(0.5f);
        Assert.Equal("Map", ActiveScene);
        NoScriptErrors();
    }

    [Theory]
    [InlineData("video")]
    [InlineData("purchase")]
    [InlineData("event")]
    public void AnUnlockRemovesTheLockAndRunsTheLevelCallback(string way)
    {
        var level = LockedLevel();
        Assert.True(BaseSalonManager.Instance.ShowSceneLocking());
        Run(2f);
        var lck = Find<ScenLockedController>();
        var store = Find<IapPopup>();
        // Three routes to the unlock: a ready rewarded video, a paid purchase of the level item,
        // or the unlock-level event raised after the store is closed.
        if (way == "video") { PluginManager.Instance.rewardVideoReady = true; Press(store.btnMiniVideo); }
        if (way == "purchase") { PluginManager.Instance.billingPays = true; Press(store.btnMiniLevel); }
        if (way == "event") { Press(Child(store, "Close")); Run(3f); Messenger.DispatchEvent("event_unlock_level"); }
        Run(3f);
        // Each route destroys the lock and the store and runs the level callback exactly once.
        Assert.False(lck);
        Assert.False(store);
        Assert.Equal(1, level.unlocked);

        if (way == "event") UnlockManager.instance.SaveMapSceneUnlocked("scene_lock_2_1"); // as a gift would
        // Once unlocked, ShowSceneLocking returns false and opens neither popup.
        Assert.False(BaseSalonManager.Instance.ShowSceneLocking());
        Run(1f);
        Assert.Null(Find<ScenLockedController>());
        Assert.Null(Find<IapPopup>());
        NoScriptErrors();
    }

    [Fact]
    public void RateUsWhyExplainsNotNowClosesThroughTheCallbackAndRateRatesAndCloses()
    {
        Canvas();
        Prefab("BlockLayer2", g => g.AddComponent<BlockLayer>());
        Prefab("RateUsPopUp", g =>
        {
            var p = Popup<RateUsPopUp>(g, "UI/Rateus/bg.png", "UI/Rateus/rateus_txt1.png", "UI/Rateus/rateus_txt2.png");
            p.bg = Add<Image>("Bg", p.container);
            var text = Go("Text", p.container).transform;
            p.m_text = Add<Image>("1", text);
            p.m_text2 = Add<Image>("2", text);
            var btns = Go("Btns", p.container).transform;
            Btn(btns, "BtnRateus", p.OnClickRateUs); Btn(btns, "BtnWhy", p.OnClickWhy); Btn(btns, "BtnNotnow", p.OnClickNotNow);
        });
        var closed = new List<bool>();
        var rate = BasePopUp.ShowGameCanvas<RateUsPopUp>("RateUsPopUp");
        // Every close reports its flag into closed, so the list shows both how many closes
        // happened and what each reported.
        rate.SetCloseDelegate(closed.Add);
        Run(2f);
        // "Not now" starts hidden. "Why" switches the text from 1 to 2 and hides itself.
        Assert.False(rate.container.Find("Btns/BtnNotnow").gameObject.activeSelf);
        Press(Child(rate, "Btns/BtnWhy"));
        Assert.True(rate.container.Find("Text/2").gameObject.activeSelf && !rate.container.Find("Text/1").gameObject.activeSelf);
        Assert.False(rate.container.Find("Btns/BtnWhy").gameObject.activeSelf);
        // "Not now" closes the popup and reports false once.
        Press(Child(rate, "Btns/BtnNotnow"));
        Run(2f);
        Assert.False(rate);
        Assert.Equal(new[] { false }, closed);

        // Starting the count at 3 lets the test see that rating resets it to 0.
        GameDataManager.Instance.rateusCount = 3;
        rate = BasePopUp.ShowGameCanvas<RateUsPopUp>("RateUsPopUp");
        Run(2f);
        // Console output is captured to find the rate call's log line. The finally block restores
        // the console even if Press throws.
        var log = new StringWriter();
        var console = Console.Out;
        Console.SetOut(log);
        try { Press(Child(rate, "Btns/BtnRateus")); }
        finally { Console.SetOut(console); }
        Assert.Contains("PluginManager: rateUs", log.ToString());
        Run(2f);
        Assert.False(rate);
        Assert.Equal(0, GameDataManager.Instance.rateusCount);
        // The clicked flag survives an engine reset once the data directory is pointed back.
        Engine.Reset();
        Application.SetPersistentDataPath(dataDir);
        Assert.Equal(1, PlayerPrefs.GetInt("RateUsClicked"));
        NoScriptErrors();
    }

    // A page as a scene holds it; the banner hooks are counted.
    public class AdPage : TestEntryManager
    {
        /// <summary>
        /// Banner show adds one and banner hide subtracts one, so 0 means the calls are balanced.
        /// </summary>
        public int banner;
        protected override void OnBannerShow() => banner++;
        protected override void OnBannerHide() => banner--;
    }

    [Fact]
    public void AFullScreenAdPausesThePageUntilItGoesAndBannersReachTheHooks()
    {
        var page = Go("Page").AddComponent<AdPage>();
        Run(0.5f);
        var ads = PluginManager.Instance;
        // A full-screen ad stops time and pauses audio, and removing it restores both.
        ads.AdNetworkShows(AdType.FULLSCREEN_ADS);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(AudioListener.pause);
        ads.AdNetworkRemoves(AdType.FULLSCREEN_ADS);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(AudioListener.pause);
        // Banner show and hide reach the page's hooks in turn.
        ads.AdNetworkShows(AdType.BANNER);
        Assert.Equal(1, page.banner);
        ads.AdNetworkRemoves(AdType.BANNER);
        Assert.Equal(0, page.banner);

        // With the page destroyed, a full-screen ad no longer changes timeScale.
        UnityEngine.Object.Destroy(page.gameObject);
        Run(0.1f);
        ads.AdNetworkShows(AdType.FULLSCREEN_ADS);
        Assert.Equal(1f, Time.timeScale);
        NoScriptErrors();
    }
}
