// Lv6, the necklace design, and Lv7, the photoshoot (issue 13): each job through the scene's and the popups' own classes.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class Lv67Tests : GameTest
{
    /// <summary>
    /// Adds the popup component and fills the fields it needs: a mask image, a container, an empty
    /// list of animated graphics, four empty events, and the given art paths as StreamingAssets
    /// textures to preload.
    /// </summary>
    static T Popup<T>(GameObject g, params string[] art) where T : BasePopUp
    {
        var p = g.AddComponent<T>();
        p.mask = Rect("Mask", g.transform).gameObject.AddComponent<Image>();
        p.container = Rect("Container", g.transform);
        p.animDisables = new Graphic[0];
        p.onStartEvent = new UnityEvent(); p.onShowEvent = new UnityEvent(); p.onCloseEvent = new UnityEvent(); p.onWillCloseEvent = new UnityEvent();
        p.preLoadTextures = Streaming(art);
        return p;
    }

    /// <summary>
    /// Maps each path to an asset entry read from StreamingAssets, keeping the order given. No
    /// paths give an empty array.
    /// </summary>
    static BasePageManager.Asset[] Streaming(params string[] paths) =>
        paths.Select(p => new BasePageManager.Asset { path = p, folder = BasePageManager.AssetPath.StreamingAssets }).ToArray();
    /// <summary>
    /// Adds one empty child per icon name, in order, so GetChild(i) is the i-th name. The
    /// assertions tie a picked icon's name to its picture path: for example, gem icon "3" is
    /// expected to load Lv6/zhubaoshi/3.png.
    /// </summary>
    static RectTransform Bar(string name, Transform parent, params string[] icons) { var b = Rect(name, parent); foreach (var i in icons) Rect(i, b); return b; }
    /// <summary>
    /// Sets the world position, which defaults to the origin. In Lv6 these coordinates also serve
    /// as the points the pointer drags to.
    /// </summary>
    static SpriteRenderer Sr(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var sr = Add<SpriteRenderer>(name, parent); sr.transform.position = new Vector3(x, y, 0); return sr;
    }
    static Image Img(string name, Transform parent) => Rect(name, parent).gameObject.AddComponent<Image>();
    /// <summary>
    /// Returns null when the renderer has no sprite yet.
    /// </summary>
    static Texture Tex(SpriteRenderer sr) => sr.sprite ? sr.sprite.texture : null;
    /// <summary>
    /// A finished tool is recognised by a child whose name begins with "Tick". StartsWith also
    /// accepts a name with a suffix after "Tick".
    /// </summary>
    static bool Ticked(Transform t) => Enumerable.Range(0, t.childCount).Any(i => t.GetChild(i).name.StartsWith("Tick"));
    /// <summary>
    /// The Target tint expected on a tool that is still locked. An opened tool is expected to show
    /// white.
    /// </summary>
    static readonly Color Grey = new Color(0.47058824f, 0.47058824f, 0.47058824f, 1f);
    /// <summary>
    /// Reads the tint of the tool's "Target" image. BenchTool adds that image to every bench tool.
    /// </summary>
    static Color TargetColor(Transform tool) => tool.Find("Target").GetComponent<Image>().color;

    /// <summary>
    /// Scene pieces shared by both levels: a canvas, plus prefabs for the tick mark, the block
    /// layer, the lock overlay and the rating popup.
    /// </summary>
    static void Common()
    {
        Canvas();
        Prefab("Tick", g => { });
        Prefab("BlockLayer2", g => g.AddComponent<BlockLayer>());
        Prefab("SceneLocked", g => g.AddComponent<ScenLockedController>().enabled = false); // the lock overlay itself belongs to the shared frame
        Prefab("RateUsPopUp", g => g.AddComponent<RateUsPopUp>().enabled = false); // the rating popup itself belongs to the shared frame
    }

    // ---------------- Lv6 ----------------
    // No main camera, so UI world space, sprite world space and screen pixels coincide.
    // tools: cloth (m_tool1), then m_inActiveTools: laser, gem, side gem, rope (the bench's order).
    class Lv6 { public Lv6Manager mgr; public Lv6ViewController view; public Lv6UIController ui; public Transform cloth; public Transform[] tools; public Transform finishBtn; }

    /// <summary>
    /// Places the tool x units along the bench. Drag tools get UGUIDrag and tap tools get
    /// UITouchScale. The assertions read whether that component is enabled to tell a locked tool
    /// from an open one.
    /// </summary>
    static Transform BenchTool(string name, Transform bench, float x, bool drag)
    {
        var t = Rect(name, bench); t.localPosition = new Vector3(x, 0, 0);
        Img("Target", t);
        if (drag) t.gameObject.AddComponent<UGUIDrag>(); else t.gameObject.AddComponent<UITouchScale>();
        return t;
    }

    /// <summary>
    /// Ties the trigger to the tool's UGUIDrag and to the zones it must touch. The end callback
    /// takes no tool, so it is wrapped to fit onEnd's one-argument listener.
    /// </summary>
    static CollisionTriggerTool Wipe(Transform tool, UnityAction<CollisionTriggerTool> start, UnityAction<CollisionTriggerTool> hover, UnityAction end, Collider2D[] zones)
    {
        var c = tool.gameObject.AddComponent<CollisionTriggerTool>();
        c.drager = tool.GetComponent<UGUIDrag>(); c.colliders = zones;
        c.onStart.AddListener(start); c.onHover.AddListener(hover); c.onEnd.AddListener(t => end());
        return c;
    }

    /// <summary>
    /// model is written to GameDataManager's modelIndex before anything in the scene is built.
    /// </summary>
    static Lv6 Lv6Scene(int model = 1)
    {
        GameDataManager.Instance.modelIndex = model;
        Common();
        var canvas = Canvas();
        // The style popup preloads no art.
        Prefab("Lv6PopupGame", g => Popup<Lv6PopupGameController>(g));
        var s = new Lv6();
        var view = s.view = Add<Lv6ViewController>("View");
        var ui = s.ui = Add<Lv6UIController>("UI", canvas);
        view.m_dressupUI = ui; ui.m_dressupView = view;
        // The four necklace styles "1".."4", each with its gem, rope, side gems, and the dirt and crack the wipes clear.
        var necklace = view.m_necklace = Go("Necklace").transform;
        var dirt = new List<Collider2D>(); var cracks = new List<Collider2D>();
        var styles = Enumerable.Range(1, 4).Select(i =>
        {
            var st = Go(i.ToString(), necklace).transform;
            Sr("zhubaoshi", st); Sr("rope", st);
            var fu = Go("fubaoshi", st).transform; Sr("a", fu); Sr("b", fu);
            // Dirt and crack both sit at (500, 500), the point WipeWith drags to. Each gets a box
            // collider for the wipe tools to hit.
            dirt.Add(Sr("dirty", st, 500, 500).gameObject.AddComponent<BoxCollider2D>());
            cracks.Add(Sr("fracture", st, 500, 500).gameObject.AddComponent<BoxCollider2D>());
            // The loop covers every collider gathered so far, so each box ends up 100 x 100. At
            // (500, 500) that box covers 450 to 550 on both axes.
            foreach (var c in dirt.Concat(cracks)) ((BoxCollider2D)c).size = new Vector2(100, 100);
            // All four styles start hidden; picking one in the popup is expected to show it.
            st.gameObject.SetActive(false);
            return st;
        }).ToArray();
        view.m_necklace1 = styles[0]; view.m_necklace2 = styles[1]; view.m_necklace3 = styles[2]; view.m_necklace4 = styles[3];
        // Picking style n is expected to make m_tips[n - 1] the cloth's dragging tip; style 3
        // gives m_tips[2].
        view.m_tips = Enumerable.Range(1, 4).Select(i => Go("Tip" + i).transform).ToArray();

        var bench = ui.m_toolBench = Rect("Bench", canvas);
        s.cloth = BenchTool("Cloth", bench, 100, true);
        // Tools sit 120 apart, from the cloth at x 100 to the rope at x 580. The array order is
        // the unlock order: tools[0] is the laser and tools[3] the rope.
        s.tools = new[] { BenchTool("Laser", bench, 220, true), BenchTool("Gem", bench, 340, false), BenchTool("SideGem", bench, 460, false), BenchTool("Rope", bench, 580, false) };
        ui.m_inActiveTools = s.tools;
        // The cloth can only hit dirt colliders and the laser can only hit crack colliders.
        view.m_tool1 = Wipe(s.cloth, view.OnMabuToolStart, view.OnMabuToolHover, view.OnMabuToolEnd, dirt.ToArray());
        view.m_tool2 = Wipe(s.tools[0], view.OnJiguangqiangToolStart, view.OnJiguangqiangToolHover, view.OnJiguangqiangToolEnd, cracks.ToArray());
        // A picked bench item's icon bar is expected to be moved under this second bench's
        // Content.
        ui.m_toolBench2nd = Rect("Bench2nd", canvas); ui.m_toolBench2ndContent = Rect("Content", ui.m_toolBench2nd);
        // The gem bar holds icons "3" and "7", the side gem bar holds "4", and the first rope bar
        // holds "5".
        ui.m_zhubaoshiIcons = Bar("GemIcons", ui.transform, "3", "7"); ui.m_fubaoshiIcons = Bar("SideGemIcons", ui.transform, "4");
        ui.m_shengziIcons1 = Bar("RopeIcons", ui.transform, "5");
        // The rope bars for the other styles have no icons.
        ui.m_shengziIcons2 = Bar("RopeIcons2", ui.transform); ui.m_shengziIcons3 = Bar("RopeIcons3", ui.transform); ui.m_shengziIcons4 = Bar("RopeIcons4", ui.transform);
        var menu = Rect("MenuList", canvas); ui.m_menuList = menu;
        // The finish button starts hidden at (900, 700). The star particle is expected to move to
        // this position when the level completes.
        s.finishBtn = menu.gameObject.AddComponent<MenuListController>().m_finishBtn = Rect("Finish", menu);
        s.finishBtn.localPosition = new Vector3(900, 700, 0); s.finishBtn.gameObject.SetActive(false);

        // The object stays inactive until every field is set. Unity runs Awake and OnEnable of a
        // component added to an inactive object only when that object is activated.
        var go = Go("Lv6Manager"); go.SetActive(false);
        var m = s.mgr = go.AddComponent<Lv6Manager>();
        m.preLoadTextures = Streaming("Lv6/bg.png");
        m.m_bg = Sr("bg");
        m.m_starBlinkSmall = Go("Stars").AddComponent<ParticleSystem>();
        m.viewController = view; m.uiController = ui;
        go.SetActive(true);
        return s;
    }

    // Enters Lv6 and picks a style in the popup that opens at start.
    static Lv6 Lv6Entered(int style)
    {
        // The first two seconds let the start popup open; the two after the pick let it close and
        // the chosen necklace appear.
        var s = Lv6Scene(); Run(2f);
        Find<Lv6PopupGameController>().SelectType(style); Run(2f);
        return s;
    }

    // Presses the tool, drags it onto the necklace, holds it there, releases and waits for it to return.
    static void WipeWith(Transform tool, float hold)
    {
        // to is where the dirt and crack colliders sit.
        Vector2 from = tool.position, to = new Vector2(500, 500);
        Input.SetPointer(from); Input.PressPointer(); Engine.Step();
        // Moves the pointer from the tool to the target over ten frames, a tenth of the way each,
        // so the drag arrives as motion rather than a single jump.
        for (int i = 1; i <= 10; i++) { Input.SetPointer(Vector2.Lerp(from, to, i / 10f)); Engine.Step(); }
        // Holding over the zone is what wears the mark away: 0.5 s leaves the dirt only partly
        // faded, 2 s clears it.
        Run(hold);
        // The half second after release gives the tool time to return to its bench slot.
        Input.ReleasePointer(); Engine.Step(); Run(0.5f);
    }

    /// <summary>
    /// bench is the bench item index; these tests use 3 for the gem, 4 for the side gem and 5 for
    /// the rope. The assert checks the matching bar was moved into the second bench before the icon
    /// at index icon is clicked.
    /// </summary>
    static void PickIcon(Lv6 s, int bench, RectTransform bar, System.Action<Transform> click, int icon = 0)
    {
        s.ui.OnBenchItemClick(bench); Run(0.5f);
        Assert.Same(s.ui.m_toolBench2ndContent, bar.parent);
        click(bar.GetChild(icon)); Run(0.2f);
    }

    [Fact]
    public void Lv6StylePopupOpensAtStartAndItsPickShowsThatNecklaceAndTheBench()
    {
        var s = Lv6Scene(); Run(2f);
        var p = Find<Lv6PopupGameController>();
        Assert.NotNull(p);
        Assert.All(new[] { s.view.m_necklace1, s.view.m_necklace2, s.view.m_necklace3, s.view.m_necklace4 }, n => Assert.False(n.gameObject.activeSelf));
        p.SelectType(3); Run(2f);
        // A destroyed Unity object converts to false, so this checks the popup was destroyed after
        // the pick.
        Assert.False(p);
        Assert.True(s.view.m_necklace3.gameObject.activeSelf);
        Assert.False(s.view.m_necklace1.gameObject.activeSelf); Assert.False(s.view.m_necklace2.gameObject.activeSelf);
        Assert.Same(s.view.m_necklace3, s.view.m_seletedNecklace);
        Assert.Same(s.view.m_tips[2].gameObject, s.view.m_tool1.draggingTip);
        // The cloth sits at its bench slot, x 100. The laser stays grey and undraggable until the
        // cloth is done.
        Assert.Equal(new Vector3(100, 0, 0), s.cloth.localPosition);
        Assert.Equal(Grey, TargetColor(s.tools[0])); Assert.False(s.tools[0].GetComponent<UGUIDrag>().enabled);
        NoScriptErrors();
    }

    [Fact]
    public void Lv6ClothAndLaserWipesEachFadeTheirMarkTickAndOpenTheNextTool()
    {
        var s = Lv6Entered(2);
        var dirty = s.view.m_necklace2.Find("dirty").GetComponent<SpriteRenderer>();
        var crack = s.view.m_necklace2.Find("fracture").GetComponent<SpriteRenderer>();
        // Too short a wipe only fades the dirt.
        WipeWith(s.cloth, 0.5f);
        // A short wipe leaves the alpha between 0.2 and 0.9, and no tick is counted.
        Assert.InRange(dirty.color.a, 0.2f, 0.9f);
        Assert.Equal(0, TickController.Instance.GetCount());
        // A 2 s hold clears the dirt, ticks and locks the cloth, and turns the laser white and
        // draggable.
        WipeWith(s.cloth, 2f);
        Assert.True(dirty.color.a <= 0f);
        Assert.True(Ticked(s.cloth)); Assert.False(s.cloth.GetComponent<UGUIDrag>().enabled);
        Assert.True(s.tools[0].GetComponent<UGUIDrag>().enabled); Assert.Equal(Color.white, TargetColor(s.tools[0]));
        Assert.Equal(1, TickController.Instance.GetCount());

        // The laser needs a 2.3 s hold to clear the crack. It then ticks and opens the gem tool
        // through UITouchScale.
        WipeWith(s.tools[0], 2.3f);
        Assert.True(crack.color.a <= 0f);
        Assert.True(Ticked(s.tools[0])); Assert.False(s.tools[0].GetComponent<UGUIDrag>().enabled);
        Assert.True(s.tools[1].GetComponent<UITouchScale>().enabled); Assert.Equal(Color.white, TargetColor(s.tools[1]));
        Assert.Equal(2, TickController.Instance.GetCount());
        NoScriptErrors();
    }

    [Fact]
    public void Lv6GemSideGemAndRopeIconsLoadTheirPicturesAndTickOnlyOnTheirFirstPick()
    {
        var s = Lv6Entered(2);
        var st = s.view.m_necklace2;
        // The first gem pick ticks the gem tool and opens the side gem tool.
        PickIcon(s, 3, s.ui.m_zhubaoshiIcons, s.view.OnZhubaoshiIconsClick);
        Assert.Equal("Lv6/zhubaoshi/3.png", Tex(st.Find("zhubaoshi").GetComponent<SpriteRenderer>()).name);
        Assert.True(Ticked(s.tools[1])); Assert.True(s.tools[2].GetComponent<UITouchScale>().enabled);
        // Picking the second icon, "7", changes only the picture. The count stays 1 because the
        // cloth and laser were never finished in this test.
        s.view.OnZhubaoshiIconsClick(s.ui.m_zhubaoshiIcons.GetChild(1)); Run(0.2f);
        Assert.Equal("Lv6/zhubaoshi/7.png", Tex(st.Find("zhubaoshi").GetComponent<SpriteRenderer>()).name);
        Assert.Equal(1, TickController.Instance.GetCount());

        PickIcon(s, 4, s.ui.m_fubaoshiIcons, s.view.OnFubaoshiIconsClick);
        var side = st.Find("fubaoshi");
        Assert.Equal("Lv6/fubaoshi/4.png", Tex(side.GetChild(0).GetComponent<SpriteRenderer>()).name);
        // Both side gem renderers are expected to share one sprite.
        Assert.Same(side.GetChild(0).GetComponent<SpriteRenderer>().sprite, side.GetChild(1).GetComponent<SpriteRenderer>().sprite);
        Assert.True(Ticked(s.tools[2])); Assert.True(s.tools[3].GetComponent<UITouchScale>().enabled);

        PickIcon(s, 5, s.ui.m_shengziIcons1, s.view.OnShengziIconsClick);
        // Style 2 with rope icon "5" is expected to load Lv6/shengzi2/5.png.
        Assert.Equal("Lv6/shengzi2/5.png", Tex(st.Find("rope").GetComponent<SpriteRenderer>()).name);
        Assert.True(Ticked(s.tools[3]));
        Assert.Equal(3, TickController.Instance.GetCount());
        // HideBench2nd is expected to hide the second bench and leave it at y -280 after 1 s.
        s.ui.HideBench2nd(); Run(1f);
        Assert.False(s.ui.m_toolBench2nd.gameObject.activeSelf); Assert.Equal(-280f, ((RectTransform)s.ui.m_toolBench2nd).anchoredPosition.y, 2);
        NoScriptErrors();
    }

    [Theory]
    [InlineData(2, true)]
    [InlineData(0, false)]
    public void Lv6FifthTickUnlocksTheMapLevelShowsTheFinishButtonAndTheRatingOnEveryThirdEntry(int entriesBefore, bool rating)
    {
        // rateusCount stands for earlier entries. With 2 this entry is the third, so the rating
        // popup should appear; with 0 it is the first, so it should not.
        GameDataManager.Instance.rateusCount = entriesBefore;
        var s = Lv6Entered(1);
        // Four ticks are marked directly (cloth, laser, gem, side gem), so the rope pick is the
        // fifth.
        TickController.Instance.MarkTo(s.cloth);
        foreach (var t in s.tools.Take(3)) TickController.Instance.MarkTo(t);
        PickIcon(s, 5, s.ui.m_shengziIcons1, s.view.OnShengziIconsClick);
        // The fifth tick is expected to unlock map level 6 and show the finish button with the
        // stars playing on it.
        Assert.Equal(6, UnlockManager.instance.GetUnlockMapLevel());
        Assert.True(s.finishBtn.gameObject.activeSelf);
        Assert.True(s.mgr.m_starBlinkSmall.isPlaying);
        Assert.Equal(s.finishBtn.position, s.mgr.m_starBlinkSmall.transform.position);
        // The rating popup is not up at once. After 2.2 s it should exist only on a third entry.
        Assert.Null(Find<RateUsPopUp>());
        Run(2.2f);
        Assert.Equal(rating, Find<RateUsPopUp>() != null);
        NoScriptErrors();
    }

    // ---------------- Lv7 ----------------
    class Lv7 { public Lv7Manager mgr; public Lv7ViewController view; public Lv7UIController ui; public Transform finishBtn; }

    /// <summary>
    /// The model's local x inside the design container once it has slid in. Before a backdrop is
    /// picked it is expected at -5.
    /// </summary>
    const float ModelX = 1.5f;

    Lv7 Lv7Scene()
    {
        // Lv7 gets a main camera at z -10 tagged MainCamera.
        Go("Main Camera", null, "MainCamera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        Common();
        var canvas = Canvas();
        Prefab("Lv7SelectBgPopup", g =>
        {
            // The backdrop popup preloads a title and three backdrop icons. It has small images
            // "1".."3", read by Lv7Posed, and large ones.
            var p = Popup<Lv7SelectBgPopup>(g, "Lv7/select/wenzi.png", "Lv7/select/icon_bg_1.png", "Lv7/select/icon_bg_2.png", "Lv7/select/icon_bg_3.png");
            var c = p.container;
            p.m_title = Img("Title", c); p.m_bg1 = Img("1", c); p.m_bg2 = Img("2", c); p.m_bg3 = Img("3", c);
            p.m_bg11 = Img("Big1", c); p.m_bg21 = Img("Big2", c); p.m_bg31 = Img("Big3", c);
        });
        Prefab("Lv7PhotoPopUp", g =>
        {
            var p = Popup<Lv7PhotoPopUp>(g, "Lv7/photo/bg.png");
            var c = p.container;
            p.m_bg = Img("Bg", c); p.m_captureImg = Img("Capture", c); p.m_modelIcon = Img("ModelIcon", c);
            p.m_ImgMask = Rect("ImgMask", c); p.m_ImgMask.gameObject.SetActive(false);
            // The likes count uses a jumping number controller. The like badge stays hidden until
            // a post.
            p.m_numTF = Rect("Likes", c); p.m_numTF.gameObject.AddComponent<JumpingNumberTextController>();
            p.m_dianzhanTranstrom = Rect("Dianzan", c); p.m_dianzhanTranstrom.gameObject.SetActive(false);
            p.m_btnTryMore = Rect("TryMore", c); p.m_btnPost = Rect("Post", c);
        });
        Prefab("Lv7SMSPopup", g =>
        {
            var p = Popup<Lv7SMSPopup>(g, "Lv7/sms/bg.png", "Lv7/sms/text1.png", "Lv7/sms/text2.png", "Lv7/sms/text3.png");
            var c = p.container;
            p.m_bg = Img("Bg", c); p.m_text1 = Img("T1", c); p.m_text2 = Img("T2", c); p.m_text3 = Img("T3", c);
            // Five messages, each hidden along with its icon and text. The post test expects every
            // text shown after they play.
            p.m_sms = Enumerable.Range(1, 5).Select(i =>
            {
                var m = Rect("Sms" + i, c); Rect("icon", m).gameObject.SetActive(false); Rect("text", m).gameObject.SetActive(false);
                m.gameObject.SetActive(false); return (Transform)m;
            }).ToArray();
        });

        var s = new Lv7();
        var view = s.view = Add<Lv7ViewController>("View");
        var ui = s.ui = Add<Lv7UIController>("UI", canvas);
        view.m_dressupUI = ui; ui.m_dressupView = view;
        view.m_bg = new[] { Sr("bg1"), Sr("bg2"), Sr("bg3") };
        // The design container sits at (0.5, 0.2). After a capture it is expected back at this
        // local position with no parent.
        var design = view.m_photoPopupSaveImageContainer = Go("Design").transform; design.localPosition = new Vector3(0.5f, 0.2f, 0);
        view.m_localDressupSprite = Sr("Dressup", design); view.m_localDressupSprite.transform.localPosition = new Vector3(ModelX, 0, 0);
        // The photo zone: r1..r2 spans 7.68 units (100 px a unit), p1..p2 a 3 x 4 unit box.
        var zone = view.m_photoPopupSavePicZone = Go("PhotoZone").transform;
        Go("r1", zone).transform.position = new Vector3(-3.84f, -5f, 0); Go("r2", zone).transform.position = new Vector3(3.84f, -5f, 0);
        Go("p1", zone).transform.position = new Vector3(-1.5f, 2f, 0); Go("p2", zone).transform.position = new Vector3(1.5f, -2f, 0);

        // Hidden until a backdrop is picked. The scene camera button is the same object, so both
        // names track one state.
        ui.m_cameraBtn = Rect("CameraBtn", canvas); ui.m_cameraBtn.gameObject.SetActive(false);
        ui.m_sceneCameraBtn = ui.m_cameraBtn;
        var side = ui.m_toolSideBar = Rect("SideBar", canvas);
        // Six side tools at x 80, from y 680 for Tool1 down to y 80 for Tool6, in steps of 120.
        for (int i = 1; i <= 6; i++) Rect("Tool" + i, side).localPosition = new Vector3(80, 800 - 120 * i, 0);
        ui.m_sideBar2nd = Rect("SideBar2nd", canvas); ui.m_sideBar2ndContent = Rect("Content", ui.m_sideBar2nd);
        var close = ui.m_sideBar2ndClose = Rect("Close", canvas); Rect("Image", close); Rect("OK", close);
        // Each clothing bar gets icons "1" and "2". Each icon has a ToolIconButton whose lockIcon
        // is a "Lock" child, expected to stay shown until event_unlock_content.
        RectTransform Icons(string name)
        {
            var b = Bar(name, ui.transform, "1", "2");
            foreach (Transform icon in b) { var t = icon.gameObject.AddComponent<ToolIconButton>(); t.lockIcon = Go("Lock", icon); }
            return b;
        }
        ui.m_Lv7TopIcons = Icons("TopIcons"); ui.m_Lv7BottomIcons = Icons("BottomIcons"); ui.m_Lv7DressIcons = Icons("DressIcons");
        ui.m_Lv7shoeIcons = Icons("ShoeIcons"); ui.m_Lv7headwearIcons = Icons("HeadwearIcons");
        var menu = Rect("MenuList", canvas); ui.m_menuList = menu;
        s.finishBtn = menu.gameObject.AddComponent<MenuListController>().m_finishBtn = Rect("Finish", menu);
        s.finishBtn.localPosition = new Vector3(900, 700, 0); s.finishBtn.gameObject.SetActive(false);

        // The manager is wired while inactive, as in Lv6, so its Awake and OnEnable see every
        // field.
        var go = Go("Lv7Manager"); go.SetActive(false);
        var m = s.mgr = go.AddComponent<Lv7Manager>();
        // The entry test checks that the third backdrop renderer receives Lv7/bg/3.png.
        m.preLoadTextures = Streaming("Lv7/bg/1.png", "Lv7/bg/2.png", "Lv7/bg/3.png");
        m.m_bg1 = view.m_bg[0]; m.m_bg2 = view.m_bg[1]; m.m_bg3 = view.m_bg[2];
        m.m_starBlinkSmall = Go("Stars").AddComponent<ParticleSystem>();
        m.viewController = view; m.uiController = ui;
        go.SetActive(true);
        return s;
    }

    // The dressed model Lv5 saved.
    void SaveLv5Picture(int w = 400, int h = 1000)
    {
        Directory.CreateDirectory(dataDir);
        File.WriteAllBytes(Path.Combine(dataDir, "lv5_dressup.png"), new Texture2D(w, h).EncodeToPNG());
    }

    // Enters Lv7 and picks a backdrop in the popup that opens at start.
    Lv7 Lv7Posed(string backdrop = "2")
    {
        // Saved before the scene is built, since entry is expected to load the model picture from
        // it.
        SaveLv5Picture();
        var s = Lv7Scene(); Run(2.5f);
        var p = Find<Lv7SelectBgPopup>();
        // The small backdrop images are siblings under the popup's container, so m_bg2's parent
        // finds "1", "2" or "3" by name.
        p.OnItemClick(p.m_bg2.transform.parent.Find(backdrop)); Run(2.5f);
        return s;
    }

    [Fact]
    public void Lv7EntryLoadsTheLv5PictureParksTheModelAndOpensTheBackdropPopup()
    {
        SaveLv5Picture();
        var s = Lv7Scene(); Run(2.5f);
        var model = s.view.m_localDressupSprite;
        Assert.Equal((400, 1000), (Tex(model).width, Tex(model).height));
        // On entry the model is disabled and parked at local x -5.
        Assert.False(model.enabled); Assert.Equal(-5f, model.transform.localPosition.x);
        Assert.Equal("Lv7/bg/3.png", Tex(s.mgr.m_bg3).name);
        var p = Find<Lv7SelectBgPopup>();
        // The icon texture's name is expected to end with its full StreamingAssets path.
        Assert.EndsWith("/StreamingAssets/Lv7/select/icon_bg_2.png", p.m_bg2.sprite.texture.name);
        Assert.False(s.ui.m_cameraBtn.gameObject.activeSelf);
        NoScriptErrors();
    }

    [Fact]
    public void Lv7BackdropPickShowsThatBackdropSlidesTheModelInAndShowsTheCameraButton()
    {
        var s = Lv7Posed("3");
        Assert.Null(Find<Lv7SelectBgPopup>());
        // Only the picked backdrop, here the third, is active.
        Assert.Equal(new[] { false, false, true }, s.view.m_bg.Select(b => b.gameObject.activeSelf));
        var model = s.view.m_localDressupSprite;
        Assert.True(model.enabled);
        Assert.Equal(ModelX, model.transform.localPosition.x, 3);
        Assert.True(s.ui.m_cameraBtn.gameObject.activeSelf);
        NoScriptErrors();
    }

    [Fact]
    public void Lv7CameraOpensThePhotoPopupWhichCapturesTheDesignShowsTheModelIconAndSavesAndTryMoreGoesBackToTheBackdrop()
    {
        var s = Lv7Posed();
        var design = s.view.m_photoPopupSaveImageContainer;
        s.ui.OnCameraBtnClick(); Run(2f);
        Assert.False(s.ui.m_sceneCameraBtn.gameObject.activeSelf);
        var p = Find<Lv7PhotoPopUp>();
        Assert.True(p.m_ImgMask.gameObject.activeSelf);
        // The p1..p2 box is 3 x 4 units; at 100 px a unit that yields the 300 x 400 capture.
        Assert.Equal((300, 400), (p.m_captureImg.sprite.texture.width, p.m_captureImg.sprite.texture.height));
        // The capture is also expected as test.png in dataDir.
        Assert.True(File.Exists(Path.Combine(dataDir, "test.png")));
        Assert.Null(design.parent); Assert.Equal(new Vector3(0.5f, 0.2f, 0), design.localPosition);
        var icon = p.m_modelIcon.sprite;
        Assert.NotNull(icon);
        // The model icon is cut from the model's own texture as a 200 x 200 square starting at
        // (141, 700).
        Assert.Same(Tex(s.view.m_localDressupSprite), icon.texture);
        Assert.Equal(new Rect(141, 700, 200, 200), icon.rect);

        // Try more destroys the photo popup and reopens the backdrop popup without the message
        // popup.
        p.OnClickTryMore(); Run(2f);
        Assert.False(p);
        Assert.NotNull(Find<Lv7SelectBgPopup>());
        Assert.Null(Find<Lv7SMSPopup>());
        NoScriptErrors();
    }

    [Theory]
    [InlineData(2, "RateUs")]
    [InlineData(0, "Map")]
    public void Lv7PostShowsTheLikesThenTheFiveMessagesPlayAndFinishTheLevelToRateUsOrTheMap(int entriesBefore, string next)
    {
        // Same entry count scheme as Lv6: 2 is expected to lead to RateUs, 0 to the Map scene.
        GameDataManager.Instance.rateusCount = entriesBefore;
        var s = Lv7Posed();
        s.ui.OnCameraBtnClick(); Run(2f);
        var p = Find<Lv7PhotoPopUp>();
        // Within a second of posting, the like badge shows and the likes count is above zero.
        p.OnClickPost(); Run(1f);
        Assert.True(p.m_dianzhanTranstrom.gameObject.activeSelf);
        Assert.True(p.m_numTF.GetComponent<JumpingNumberTextController>().number > 0);
        // 8.5 s later the photo popup is gone and the message popup is open with all five messages
        // still hidden.
        Run(8.5f);
        Assert.False(p);
        var sms = Find<Lv7SMSPopup>();
        Assert.All(sms.m_sms, m => Assert.False(m.gameObject.activeSelf));
        // After 19 s every message shows its text, but the map level is only unlocked once the
        // popup closes.
        Run(19f);
        Assert.All(sms.m_sms, m => Assert.True(m.Find("text").gameObject.activeSelf));
        Assert.Equal(0, UnlockManager.instance.GetUnlockMapLevel());
        // Two seconds later the popup is destroyed, map level 7 is unlocked and the finish button
        // shows.
        Run(2f);
        Assert.False(sms);
        Assert.Equal(7, UnlockManager.instance.GetUnlockMapLevel());
        Assert.True(s.finishBtn.gameObject.activeSelf);
        // After 2.5 s more, the game is expected either in the Map scene or showing the rating
        // popup.
        Run(2.5f);
        if (next == "Map") Assert.Equal("Map", ActiveScene);
        else Assert.NotNull(Find<RateUsPopUp>());
        NoScriptErrors();
    }

    [Fact]
    public void Lv7SideBarsOpenAndTheirIconsUnlockOnEventUnlockContent()
    {
        var s = Lv7Posed();
        var ui = s.ui;
        var bars = new[] { ui.m_Lv7TopIcons, ui.m_Lv7BottomIcons, ui.m_Lv7DressIcons, ui.m_Lv7shoeIcons, ui.m_Lv7headwearIcons };
        var opens = new System.Action<Transform>[] { ui.OnTopToolClick, ui.OnBottomToolClick, ui.OnDressToolClick, ui.OnShoesToolClick, ui.OnHeadwearToolClick };
        // Each tool click, passed null, is expected to move its bar into the second side bar's
        // content within 1.5 s.
        for (int i = 0; i < 5; i++) { opens[i](null); Run(1.5f); Assert.Same(ui.m_sideBar2ndContent, bars[i].parent); }
        Assert.All(bars.SelectMany(b => b.GetComponentsInChildren<ToolIconButton>(true)), t => Assert.True(t.lockIcon.activeSelf));
        // One event is expected to hide the lock icons in all five bars.
        Messenger.DispatchEvent("event_unlock_content");
        Assert.All(bars.SelectMany(b => b.GetComponentsInChildren<ToolIconButton>(true)), t => Assert.False(t.lockIcon.activeSelf));
        NoScriptErrors();
    }
}
