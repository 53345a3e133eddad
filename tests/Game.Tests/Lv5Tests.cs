// Lv5, the dress-up level (issue 12): entry, outfit bars, bag design popup and finish, through the scene's and the popup's own classes.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class Lv5Tests : GameTest
{
    /// <summary>
    /// Wraps each path as an asset read from the StreamingAssets folder, in the order given, for
    /// the preLoadTextures lists below.
    /// </summary>
    static BasePageManager.Asset[] Streaming(params string[] paths) =>
        paths.Select(p => new BasePageManager.Asset { path = p, folder = BasePageManager.AssetPath.StreamingAssets }).ToArray();
    /// <summary>
    /// Builds an icon bar holding one empty child per name given. The tests expect a bar's icon
    /// name to pick the picture it loads: the top bar's icon "3" should load "Lv5/top/3.png".
    /// </summary>
    static RectTransform Bar(string name, Transform parent, params string[] icons) { var b = Rect(name, parent); foreach (var i in icons) Rect(i, b); return b; }
    static SpriteRenderer Sr(string name, Transform parent = null) => Add<SpriteRenderer>(name, parent);
    /// <summary>
    /// Gives null rather than throwing when no sprite is set, so a picture's texture name can be
    /// read straight after a load.
    /// </summary>
    static Texture Tex(SpriteRenderer sr) => sr.sprite ? sr.sprite.texture : null;
    /// <summary>
    /// Matches by name prefix, so any child whose name starts with "Tick" counts as the tool's tick
    /// mark.
    /// </summary>
    static bool Ticked(Transform t) => Enumerable.Range(0, t.childCount).Any(i => t.GetChild(i).name.StartsWith("Tick"));

    // What the Lv5 scene holds. tools: top, bottom, dress, shoes, headwear, bag (the side bar's order).
    class Scene { public Lv5Manager mgr; public Lv5ViewController view; public Lv5UIController ui; public Transform[] tools; public Transform finishBtn; }

    /// <summary>
    /// Builds a whole Lv5 scene in code and returns its parts; model is stored before anything
    /// wakes, so the manager loads that model's pictures.
    /// </summary>
    static Scene Lv5(int model = 2)
    {
        GameDataManager.Instance.modelIndex = model;
        Go("Main Camera", null, "MainCamera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        var canvas = Canvas();
        Prefab("Tick", g => { });
        Prefab("BlockLayer2", g => g.AddComponent<BlockLayer>());
        Prefab("SceneLocked", g => g.AddComponent<ScenLockedController>().enabled = false); // the lock overlay itself belongs to the shared frame

        var s = new Scene();
        var view = s.view = Add<Lv5ViewController>("View");
        var ui = s.ui = Add<Lv5UIController>("UI", canvas);
        view.m_dressupUI = ui; ui.m_dressupView = view;
        var dress = view.m_dressupContainer = Go("Dressup").transform;
        view.m_top = Sr("top", dress); view.m_bottom = Sr("bottom", dress); view.m_dress = Sr("dress", dress); view.m_shoe = Sr("shoe", dress);
        view.m_headwear = Sr("headwear", dress); view.m_makeup = Sr("makeup", dress);
        view.m_bagContainer = Go("Bag", dress).transform;
        view.m_dress.gameObject.SetActive(false);
        // The capture zone: r1..r2 spans 7.68 units (100 px a unit), p1..p2 a 2 x 2 unit box.
        var zone = view.m_dressupSaveImageZone = Go("SaveZone").transform;
        Go("r1", zone).transform.position = new Vector3(-3.84f, -5f, 0); Go("r2", zone).transform.position = new Vector3(3.84f, -5f, 0);
        Go("p1", zone).transform.position = new Vector3(-1f, 1f, 0); Go("p2", zone).transform.position = new Vector3(1f, -1f, 0);

        var side = ui.m_toolSideBar = Rect("SideBar", canvas);
        // Stacks the six tools down the side bar: i = 1 sits at y 680 and i = 6 at y 80, 120
        // apart.
        s.tools = Enumerable.Range(1, 6).Select(i => { var t = Rect("Tool" + i, side); t.localPosition = new Vector3(80, 800 - 120 * i, 0); return (Transform)t; }).ToArray();
        ui.m_tool1 = s.tools[0]; ui.m_tool2 = s.tools[1]; ui.m_tool3 = s.tools[2]; ui.m_tool4 = s.tools[3]; ui.m_tool5 = s.tools[4]; ui.m_tool6 = s.tools[5];
        ui.m_sideBar2nd = Rect("SideBar2nd", canvas); ui.m_sideBar2ndContent = Rect("Content", ui.m_sideBar2nd);
        var close = ui.m_sideBar2ndClose = Rect("Close", canvas); Rect("Image", close); Rect("OK", close);
        ui.m_Lv5TopIcons = Bar("TopIcons", ui.transform, "3"); ui.m_Lv5BottomIcons = Bar("BottomIcons", ui.transform, "2");
        ui.m_Lv5DressIcons = Bar("DressIcons", ui.transform, "4"); ui.m_Lv5shoeIcons = Bar("ShoeIcons", ui.transform, "5");
        ui.m_Lv5headwearIcons = Bar("HeadwearIcons", ui.transform, "6");
        var menu = Rect("MenuList", canvas); ui.m_menuList = menu;
        // The finish button starts hidden; only the sixth tick is expected to show it.
        s.finishBtn = menu.gameObject.AddComponent<MenuListController>().m_finishBtn = Rect("Finish", menu);
        s.finishBtn.localPosition = new Vector3(900, 700, 0); s.finishBtn.gameObject.SetActive(false);

        // The manager wakes with its inspector values already set, as a scene object does; it loads the default top and bottom.
        var go = Go("Lv5Manager"); go.SetActive(false);
        // Unity holds back Awake while the object is inactive, so every field set below is in
        // place when the SetActive(true) call wakes the manager.
        var m = s.mgr = go.AddComponent<Lv5Manager>();
        m.preLoadTextures = Streaming("Lv5/bg.png", "Lv5/top/1.png", "Lv5/bottom/1.png");
        m.m_bg = Sr("bg"); m.m_top = view.m_top; m.m_bottom = view.m_bottom; m.m_model = Sr("model", dress); m.m_shou = Sr("shou", dress);
        m.m_starBlinkSmall = Go("Stars").AddComponent<ParticleSystem>();
        m.viewController = view; m.uiController = ui;
        go.SetActive(true);
        return s;
    }

    // Opens a tool's bar, picks its first icon and closes the bar, as the player does.
    static void Pick(Scene s, System.Action<Transform> toolClick, int tool, RectTransform bar, System.Action<Transform> iconClick)
    {
        // Waits for the bar to slide in. The bar must be moved under the shared second side bar's
        // content before its icon is clicked.
        toolClick(s.tools[tool]); Run(1.5f);
        Assert.Same(s.ui.m_sideBar2ndContent, bar.parent);
        iconClick(bar.GetChild(0)); Run(0.3f);
        // Closing the bar after a pick is what should add the tool's tick; the outfit test shows
        // that closing without a pick adds none.
        s.ui.HideSideBar2nd(); Run(1f);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void EntryLoadsTheModelsPicturesAndTheLv3MakeupAndChecksTheModelsLockAfterTwoSeconds(bool makeupSaved)
    {
        // A saved Lv3 makeup is a 6 x 5 PNG in the data folder, so the model's makeup sprite can
        // be told apart by its size.
        if (makeupSaved) { Directory.CreateDirectory(dataDir); File.WriteAllBytes(Path.Combine(dataDir, "lv3_makeup.png"), new Texture2D(6, 5).EncodeToPNG()); }
        var s = Lv5(2);
        // At 1.8 s the pictures must be loaded but the lock not yet shown; the further 0.4 s
        // brings the run to 2.2 s, past the two seconds.
        Run(1.8f);
        Assert.Equal("Lv5/model/2/model.png", Tex(s.mgr.m_model).name);
        Assert.Equal("Lv5/model/2/shou.png", Tex(s.mgr.m_shou).name);
        Assert.Equal("Lv5/bg.png", Tex(s.mgr.m_bg).name);
        Assert.Equal("Lv5/top/1.png", Tex(s.view.m_top).name);
        Assert.Equal("Lv5/bottom/1.png", Tex(s.view.m_bottom).name);
        if (makeupSaved) Assert.Equal((6, 5), (Tex(s.view.m_makeup).width, Tex(s.view.m_makeup).height));
        else Assert.Null(s.view.m_makeup.sprite);
        Assert.Null(Find<ScenLockedController>());
        Run(0.4f);
        // The lock's id ends in the model index passed to Lv5, here 2.
        Assert.Equal("scene_lock_5_2", Find<ScenLockedController>().unlockId);
        NoScriptErrors();
    }

    [Fact]
    public void EachOutfitBarsIconLoadsItsPictureADressSwapsWithTopAndBottomAndClosingAfterAPickTicks()
    {
        // 2.5 s lets the entry loads and the two-second lock check finish before any clicks.
        var s = Lv5(); Run(2.5f);
        var ui = s.ui; var v = s.view;
        // A bar closed without a pick ticks nothing.
        ui.OnHeadwearToolClick(s.tools[4]); Run(1.5f); ui.HideSideBar2nd(); Run(1f);
        Assert.Equal(0, TickController.Instance.GetCount());

        // A dress replaces the top and bottom: picking one hides both, and picking a top
        // afterwards hides the dress and shows them again.
        Pick(s, ui.OnDressToolClick, 2, ui.m_Lv5DressIcons, ui.OnDressIconsClick);
        Assert.Equal("Lv5/dress/4.png", Tex(v.m_dress).name);
        Assert.True(v.m_dress.gameObject.activeSelf); Assert.False(v.m_top.gameObject.activeSelf); Assert.False(v.m_bottom.gameObject.activeSelf);
        Pick(s, ui.OnTopToolClick, 0, ui.m_Lv5TopIcons, ui.OnTopIconsClick);
        Assert.Equal("Lv5/top/3.png", Tex(v.m_top).name);
        Assert.False(v.m_dress.gameObject.activeSelf); Assert.True(v.m_top.gameObject.activeSelf); Assert.True(v.m_bottom.gameObject.activeSelf);
        Pick(s, ui.OnBottomToolClick, 1, ui.m_Lv5BottomIcons, ui.OnBottomIconsClick);
        Assert.Equal("Lv5/bottom/2.png", Tex(v.m_bottom).name);
        Pick(s, ui.OnShoesToolClick, 3, ui.m_Lv5shoeIcons, ui.OnShoeIconsClick);
        Assert.Equal("Lv5/shoe/5.png", Tex(v.m_shoe).name);
        Pick(s, ui.OnHeadwearToolClick, 4, ui.m_Lv5headwearIcons, ui.OnHeadwearIconsClick);
        Assert.Equal("Lv5/headwear/6.png", Tex(v.m_headwear).name);

        // Five tools picked give five ticks; the bag (the sixth tool) has none, so the finish
        // button must stay hidden.
        Assert.Equal(5, TickController.Instance.GetCount());
        Assert.All(s.tools.Take(5), t => Assert.True(Ticked(t)));
        Assert.False(s.finishBtn.gameObject.activeSelf);
        NoScriptErrors();
    }

    // The bag popup prefab: its backdrop art, the bag (base, paint canvas, pattern, sticker, cover, shadow) and the four icon bars.
    void BagPopupPrefab()
    {
        Prefab("Lv5PopupGame", g =>
        {
            var p = g.AddComponent<Lv5PopupGame>();
            p.mask = Rect("Mask", g.transform).gameObject.AddComponent<Image>();
            var c = p.container = Rect("Container", g.transform);
            p.animDisables = new Graphic[0];
            p.onStartEvent = new UnityEvent(); p.onShowEvent = new UnityEvent(); p.onCloseEvent = new UnityEvent(); p.onWillCloseEvent = new UnityEvent();
            p.preLoadTextures = Streaming("Lv5/popup/bg.png", "Lv5/popup/shader.png", "Lv5/popup/shadow.png");
            p.m_bg = Rect("Bg", c).gameObject.AddComponent<Image>(); p.m_shader = Sr("Shader", c);
            var bag = p.m_model = Go("Model", c).transform;
            p.m_modelBg = Sr("Bg", bag); p.m_diwen = Sr("Diwen", bag); p.m_tiezhi = Sr("Tiezhi", bag); Sr("Cover", bag); p.m_shadow = Sr("Shadow", bag);
            // The paint canvas carries its own SpriteRenderer next to the painter.
            var paint = Go("PaintCanva", bag); paint.AddComponent<SpriteRenderer>();
            p.m_paintCanvas = paint.AddComponent<RenderTexturePainter>();
            p.m_sideBar = Rect("Bench", c); p.m_sideBar2nd = Rect("SideBar2nd", c); p.m_sideBar2ndContent = Rect("Content", p.m_sideBar2nd);
            p.m_Lv5YoutongIcons = Bar("YoutongIcons", g.transform, "2"); p.m_Lv5PenColorIcons = Bar("PenIcons", g.transform, "3");
            p.m_Lv5DiwenIcons = Bar("DiwenIcons", g.transform, "1"); p.m_Lv5TiezhiIcons = Bar("TiezhiIcons", g.transform, "1");
            p.m_closeBtn = Rect("Close", c); p.m_closeCloseImage = Rect("CloseImage", p.m_closeBtn); p.m_closeOKImage = Rect("OKImage", p.m_closeBtn);
            p.m_closeOKImage.gameObject.SetActive(false);
        });
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void BagPopupsColourPenPatternAndStickerDoneClosingPutsTheBagOnTheModelAndTicksElseNothing(bool sticker)
    {
        var s = Lv5(); BagPopupPrefab(); Run(2.5f);
        var tool = s.tools[5];
        // 3 s lets the popup open and its colour bar move into the popup's own content.
        s.ui.OnBagToolClick(tool); Run(3f);
        var p = Find<Lv5PopupGame>();
        Assert.Same(p.m_sideBar2ndContent, p.m_Lv5YoutongIcons.parent);
        p.OnYoutongIconClick(p.m_Lv5YoutongIcons.GetChild(0));
        // The colour bar's icon "2" should tint the bag base with popup colour 2, and the pen
        // bar's icon "3" should set pen colour 3.
        Assert.Equal(ConfigGameColor.Instance.GetLv5PopupColor(2), p.m_modelBg.color);
        // The bench index picks which of the popup's bars moves into the content: 2 pen colours, 3
        // patterns, 4 stickers.
        p.OnBenchClick(2); Run(0.3f);
        Assert.Same(p.m_sideBar2ndContent, p.m_Lv5PenColorIcons.parent);
        p.OnPenColorIconClick(p.m_Lv5PenColorIcons.GetChild(0));
        Assert.Equal(ConfigGameColor.Instance.GetLv5PopupColor(3), p.m_paintCanvas.penColor);
        p.OnBenchClick(3); Run(0.3f);
        p.OnDiwenIconClick(p.m_Lv5DiwenIcons.GetChild(0));
        // Without the sticker step the design counts as unfinished: m_finishAll stays false and
        // the close button keeps its close image.
        if (sticker) { p.OnBenchClick(4); Run(0.3f); p.OnTiezhiIconClick(p.m_Lv5TiezhiIcons.GetChild(0)); }
        Run(0.3f);
        Assert.Equal("Lv5/popup/pattern/1.png", Tex(p.m_diwen).name);
        Assert.Equal(sticker, p.m_finishAll);
        Assert.Equal(sticker, p.m_closeOKImage.gameObject.activeSelf);

        var bag = p.m_model;
        // Assert.False on the popup uses Unity's null check, which is true once the popup object
        // is destroyed.
        p.OnClickClose(); Run(2f);
        Assert.False(p);
        // A finished bag outlives the popup: it should be moved into the model's bag container,
        // with its cover drawn at order 46, its sticker kept and its shadow hidden, and the bag
        // tool ticked.
        if (sticker)
        {
            Assert.Same(s.view.m_bagContainer, bag.parent);
            Assert.Equal(46, bag.Find("Cover").GetComponent<SpriteRenderer>().sortingOrder);
            Assert.Equal("Lv5/popup/decoration/1.png", Tex(bag.Find("Tiezhi").GetComponent<SpriteRenderer>()).name);
            Assert.False(bag.Find("Shadow").gameObject.activeSelf);
            Assert.True(Ticked(tool));
        }
        else Assert.False(bag);
        Assert.Equal(sticker ? 1 : 0, TickController.Instance.GetCount());
        NoScriptErrors();
    }

    [Fact]
    public void TheSixthTickUnlocksTheMapLevelShowsTheFinishButtonSavesTheDressedModelAndGoesToTheMap()
    {
        var s = Lv5(); Run(2.5f);
        // Marks five tools straight away, leaving the shoes (index 3), so the shoe pick gives the
        // sixth tick.
        foreach (var i in new[] { 0, 1, 2, 4, 5 }) TickController.Instance.MarkTo(s.tools[i]);
        Pick(s, s.ui.OnShoesToolClick, 3, s.ui.m_Lv5shoeIcons, s.ui.OnShoeIconsClick);
        // The sixth tick should unlock map level 5, show the finish button and play the small
        // stars at the button's world position.
        Assert.Equal(5, UnlockManager.instance.GetUnlockMapLevel());
        Assert.True(s.finishBtn.gameObject.activeSelf);
        Assert.True(s.mgr.m_starBlinkSmall.isPlaying);
        Assert.Equal(s.finishBtn.position, s.mgr.m_starBlinkSmall.transform.position);
        var png = Path.Combine(dataDir, "lv5_dressup.png");
        Assert.True(File.Exists(png));
        var saved = new Texture2D(2, 2); saved.LoadImage(File.ReadAllBytes(png));
        // The capture box p1..p2 is 2 x 2 units at 100 px a unit, so the saved dressed model is
        // 200 x 200 pixels.
        Assert.Equal((200, 200), (saved.width, saved.height));
        Assert.Null(s.view.m_dressupContainer.parent);
        // 2.5 s after the sixth tick the game is expected to have loaded the Map scene.
        Run(2.5f);
        Assert.Equal("Map", ActiveScene);
        NoScriptErrors();
    }
}
