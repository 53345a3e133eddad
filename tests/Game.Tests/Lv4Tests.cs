/*
 * Drives the Lv4 manicure level through its own manager, view, UI and popup classes on a scene
 * built in code, then checks what they change. Scene assembles world sprites, the side bar and the
 * two popup prefabs; the tests move a simulated pointer with DragVia, Tap and Click and advance
 * time with Run. Steps open in order: wax popup, wax strip, dirty spots, broken nails, sticker,
 * nail design. Finishing a step from the strip on adds one tick to TickController, nail design
 * only once all five nails are done, and the tests expect the fifth tick to unlock map level 4.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Lv4 (manicure): the level's own jobs, built as the Lv4 scene and its two popup prefabs hold them.
// No main camera, so UI world space, sprite world space and screen pixels coincide.
public class Lv4Tests : GameTest
{
    class Lv4
    {
        public Lv4Manager man; public Lv4UIController ui; public Lv4ViewController view;
        /// <summary>
        /// waxTool opens the wax popup; waxTool2 is the strip tool that takes its place after a
        /// successful popup.
        /// </summary>
        public Transform waxTool, waxTool2, strip, stickerIcons, finishBtn; public Transform stickerBtn, barClose;
        /// <summary>
        /// Each row has five entries; the nails are named 1 to 5.
        /// </summary>
        public Transform[] dirtySpots, posunSpots, nails;
    }

    /// <summary>
    /// The locked-tool grey, compared exactly with a Target image's colour.
    /// </summary>
    static readonly Color Grey = new Color(0.47058824f, 0.47058824f, 0.47058824f, 1f);
    /// <summary>
    /// m_inActiveTools holds the dirty, broken-nail, sticker and polish tools in that order, so
    /// index i is step i + 2: Tool(s, 1) is step 3.
    /// </summary>
    static Transform Tool(Lv4 s, int i) => s.ui.m_inActiveTools[i];
    static Color TargetColor(Transform tool) => tool.Find("Target").GetComponent<Image>().color;

    /// <summary>
    /// The position is local to parent; image adds an Image so the object can carry art or a
    /// colour.
    /// </summary>
    static RectTransform UI(string name, Transform parent, float x = 0, float y = 0, bool image = false)
    {
        var r = Rect(name, parent);
        r.localPosition = new Vector3(x, y, 0);
        if (image) r.gameObject.AddComponent<Image>();
        return r;
    }

    static SpriteRenderer SR(string name, Transform parent) => Go(name, parent).AddComponent<SpriteRenderer>();
    // A world sprite with a 60x60 box collider at (x, y).
    static Transform Spot(string name, Transform parent, float x, float y)
    {
        // Set in world space, which is pixels here, so (x, y) is also the pointer position over
        // the spot.
        var t = SR(name, parent).transform;
        t.position = new Vector3(x, y, 0);
        // A 60 x 60 collider centred on the sprite is the area a drag tool reacts to.
        t.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(60, 60);
        return t;
    }

    /// <summary>
    /// Makes t a Button whose click runs a, for Click to fire.
    /// </summary>
    static void Btn(Transform t, Action a) => t.gameObject.AddComponent<Button>().onClick.AddListener(() => a());

    // A side-bar tool: a "Target" image, and a drag (UGUIDrag + CollisionTriggerTool over colliders) or a touch (UITouchScale).
    static CollisionTriggerTool DragTool(string name, Transform parent, float x, float y, params Transform[] targets)
    {
        var t = UI(name, parent, x, y, true);
        var target = UI("Target", t, 0, 0, true);
        // The drag moves only the Target child, so the tool's own transform stays put and At(tool)
        // keeps giving the start point.
        t.gameObject.AddComponent<UGUIDrag>().dragTarget = target;
        var ct = t.gameObject.AddComponent<CollisionTriggerTool>();
        // Every target must carry a Collider2D; Spot and the popup zones add a BoxCollider2D.
        ct.colliders = targets.Select(c => c.GetComponent<Collider2D>()).ToArray();
        return ct;
    }

    /// <summary>
    /// One Asset per path, all in the same folder.
    /// </summary>
    static BasePageManager.Asset[] Assets(BasePageManager.AssetPath folder, params string[] paths) =>
        paths.Select(p => new BasePageManager.Asset { path = p, folder = folder }).ToArray();


    /// <summary>
    /// Mask image and content container for a BasePopUp; both popups here are framed this way.
    /// </summary>
    static void PopupFrame(BasePopUp p, Transform root)
    {
        p.mask = UI("Mask", root, 0, 0, true).GetComponent<Image>();
        p.container = UI("Container", root);
    }

    // The Lv4 scene: manager, nail view (world sprites) and nail UI (side bar of tools), plus the prefabs its jobs load.
    static Lv4 Scene(int model = 1)
    {
        // Set before the manager exists; model 2 gives the lock id scene_lock_4_2 the entry test
        // checks.
        GameDataManager.Instance.modelIndex = model;
        Prefab("BlockLayer2").AddComponent<BlockLayer>();
        Prefab("Tick");
        // These components are added disabled; the tests only look them up with Find.
        Prefab("SceneLocked").AddComponent<ScenLockedController>().enabled = false; // the lock popup itself is not Lv4's job
        Prefab("RateUsPopUp").AddComponent<RateUsPopUp>().enabled = false;
        // Both popup prefabs are registered before any scene object exists.
        WaxPopupPrefab();
        NailPopupPrefab();

        var canvas = Canvas();
        var uiRoot = UI("UI", canvas);
        var s = new Lv4 { man = Add<Lv4Manager>("Lv4Manager"), view = Add<Lv4ViewController>("View"), ui = uiRoot.gameObject.AddComponent<Lv4UIController>() };
        var m = s.man;
        m.viewController = s.view; m.uiController = s.ui;
        // The list includes the Lv2 hand tray, which the entry test expects on the plate.
        m.preLoadTextures = Assets(BasePageManager.AssetPath.StreamingAssets, "Lv4/bg.png", "Lv4/tiezhi/mackintosh_1.png", "Lv4/tiezhi/mackintosh_2.png",
            "Lv4/tiezhi/mackintosh_3.png", "Lv4/tiezhi/mackintosh_4.png", "Lv4/hand.png", "Lv4/handwhite.png", "Lv4/cover/1.png", "Lv2/ui_hand.png");
        var world = Go("Hand").transform;
        m.m_bg = SR("Bg", world);
        m.m_tiezhi1 = SR("T1", world); m.m_tiezhi2 = SR("T2", world); m.m_tiezhi3 = SR("T3", world); m.m_tiezhi4 = SR("T4", world);
        m.m_hand = SR("HandSr", world); m.m_handWhite = SR("White", world); m.m_handcover = SR("Cover", world);
        m.m_starBlinkSmall = Go("Star").AddComponent<ParticleSystem>();
        var plate = UI("Plate", canvas, 710, 100, true);   // the tray: the manager's plate image and the UI's sliding plate
        m.m_plate = plate.GetComponent<Image>();

        // View: wax strip with its cutting frames, dirty spots, broken nails, five nails "1".."5" with their design mask.
        var v = s.view;
        v.m_nailUI = s.ui;
        v.m_zhijiajian = SR("Sticker", world);
        // The view's cover is the manager's hand cover itself, so a sticker choice shows on it.
        v.m_cover = m.m_handcover;
        v.m_mao = Go("Mao", world).transform;
        v.m_tuomaoTip = Go("TuomaoTip", world).AddComponent<FingerMoveTipController>();
        // Where a peeled strip ends: at (900, 100), under which the strip is reparented.
        v.m_toolEndPlatePos = Go("PlateEnd", world).transform; v.m_toolEndPlatePos.position = new Vector3(900, 100, 0);
        // The strip starts hidden, with its drag and peel trigger off; attaching it turns them on.
        s.strip = Spot("Lazhi", world, 500, 650);
        s.strip.GetComponent<SpriteRenderer>().enabled = false;
        s.strip.gameObject.AddComponent<SpriteDrag>().enabled = false;
        var peel = s.strip.gameObject.AddComponent<SpriteCollisionTriggerTool>();
        peel.enabled = false;
        peel.onStart.AddListener(t => v.OnLazhiSpriteToolStart(t.transform));
        // Peel frames 2 to 4 start hidden; a peel drag is expected to show frame 4 alone.
        foreach (var f in new[] { "2", "3", "4" }) Go(f, s.strip).SetActive(false);
        // Five in a row from x0, dx apart: dirty spots at x 400 to 800, y 450; broken nails at the
        // same x, y 350; nails at 420, 540, 660, 780, 900, y 550.
        Transform[] Row(Func<int, string> name, float x0, float dx, float y) => Enumerable.Range(0, 5).Select(i => Spot(name(i), world, x0 + dx * i, y)).ToArray();
        s.dirtySpots = Row(i => "Dirty" + i, 400, 100, 450);
        s.posunSpots = Row(i => "Posun" + i, 400, 100, 350);
        s.nails = Row(i => (i + 1).ToString(), 420, 120, 550);
        foreach (var n in s.nails)
        {
            // Each nail gets design/mask, the path Layer reads, with a SpriteMask over the three
            // design layers.
            var mask = Go("mask", Go("design", n).transform);
            // One material slot, filled by the design popup: nail i gets m_styleMat_1[i] for style
            // 1.
            mask.AddComponent<SpriteMask>().maskMaterials = new Material[1];
            foreach (var l in new[] { "PaintFinal", "Yingzhang", "Zhuangshi" }) SR(l, mask.transform);
        }
        v.m_zhijias = s.nails;
        // Five materials per style, one per nail, named style<st>_<i> with i from 1; the tests
        // only check which object is assigned.
        Material[] Mats(int st) => Enumerable.Range(1, 5).Select(i => new Material((Shader)null) { name = "style" + st + "_" + i }).ToArray();
        v.m_styleMat_1 = Mats(1); v.m_styleMat_2 = Mats(2); v.m_styleMat_3 = Mats(3); v.m_styleMat_4 = Mats(4); v.m_styleMat_5 = Mats(5);

        // UI: side bar (wax popup tool, wax strip tool, the four step tools), tray, progress bar, menu list, second-level bar.
        var ui = s.ui;
        ui.m_nailView = v;
        ui.m_plate = plate;
        var bar = UI("SideBar", uiRoot, 0, 400);
        ui.m_toolSideBar = bar;
        // A touch tool whose touch-down hands its transform to the view to open the wax popup.
        s.waxTool = UI("Tool_lazi", bar, 100, 300);
        UI("Target", s.waxTool, 0, 0, true);
        s.waxTool.gameObject.AddComponent<UITouchScale>().onTouchDown.AddListener(t => v.OnTuomaolaToolTouch(t.transform));
        // Placed on the wax tool's spot at (100, 300), with the strip as its only target.
        var wax2 = DragTool("Tool_lazi2", bar, 100, 300, s.strip);
        wax2.onHover.AddListener(v.OnLazhiToolHover);
        s.waxTool2 = wax2.transform; s.waxTool2.gameObject.SetActive(false);
        var dirty = DragTool("Tool_dirty", bar, 100, 150, s.dirtySpots);
        // Start, hover and end all go to the view; the end lambda drops the tool argument.
        dirty.onStart.AddListener(v.OnDirtyZhijiaToolStart); dirty.onHover.AddListener(v.OnDirtyZhijiaToolHover); dirty.onEnd.AddListener(t => v.OnDirtyZhijiaToolEnd());
        var posun = DragTool("Tool_posun", bar, 100, 0, s.posunSpots);
        posun.onStart.AddListener(v.OnPosunZhijiaToolStart); posun.onHover.AddListener(v.OnPosunZhijiaToolHover); posun.onEnd.AddListener(t => v.OnPosunZhijiaToolEnd());
        var sticker = UI("Tool_zhijiajian", bar, 100, -150, true);
        UI("Target", sticker, 0, 0, true);
        s.stickerBtn = sticker; sticker.gameObject.AddComponent<UITouchScale>().onTouchDown.AddListener(t => v.OnZhijiajianToolTouch(t.transform));
        var polish = DragTool("Tool_zhijiayou", bar, 100, -300, s.nails);
        polish.onHover.AddListener(v.OnZhijiayouToolHover);
        // This order is the step order Tool(s, i) relies on; the two wax tools are outside it.
        ui.m_inActiveTools = new Transform[] { dirty.transform, posun.transform, sticker, polish.transform };
        ui.m_nextBtn = UI("Next", uiRoot, 900, 700);
        ui.m_progressBar = ProgressBar(uiRoot);
        var menu = UI("MenuList", uiRoot, 950, 700).gameObject.AddComponent<MenuListController>();
        // Sits 60 px below the menu list and stays hidden until the fifth tick.
        s.finishBtn = menu.m_finishBtn = UI("Finish", menu.transform, 0, -60);
        s.finishBtn.gameObject.SetActive(false);
        ui.m_menuList = menu.transform;
        ui.m_sideBar2nd = UI("SideBar2nd", uiRoot, -200, 400);
        ui.m_sideBar2ndContent = UI("Content", ui.m_sideBar2nd);
        // The second bar's close control with Image and OK children; OK is shown once a sticker is
        // picked.
        var close = UI("Close", ui.m_sideBar2nd, 0, -300);
        UI("Image", close); UI("OK", close);
        // Clicking the close hides the second bar, which is what ticks after a pick.
        s.barClose = close; Btn(close, ui.HideSideBar2nd);
        ui.m_sideBar2ndClose = close;
        // Parked off screen at (2000, 2000) and inactive until the sticker tool moves it into the
        // second bar's content.
        s.stickerIcons = ui.m_Lv4NailIcons = UI("Lv4NailIcons", uiRoot, 2000, 2000);
        // Icon 0 is no sticker; a number picks the fingernail and cover art of that number, so 3
        // gives fingernail_3 and cover/3.
        foreach (var n in new[] { "0", "1", "3" })
        {
            var icon = UI(n, s.stickerIcons);
            // The foreach variable is captured per pass, so each button passes its own icon.
            Btn(icon, () => v.OnZhijiajianToolIconClick(icon));
            var lockIcon = Go("Lock", icon);
            // The Lock child starts active; the unlock-content event is expected to hide it.
            var tib = icon.gameObject.AddComponent<ToolIconButton>(); tib.lockIcon = lockIcon;
        }
        s.stickerIcons.gameObject.SetActive(false);
        return s;
    }

    static ProgressBar ProgressBar(Transform parent)
    {
        // The bar image is what fills; Lights is a plain child.
        var p = UI("Progress", parent, 500, 740).gameObject.AddComponent<ProgressBar>();
        p.bar = UI("Bar", p.transform, 0, 0, true); p.lights = UI("Lights", p.transform);
        return p;
    }

    // The wax popup prefab: honey, lemon, sugar and the stirrer drop into the bowl; the bowl drops into the microwave.
    static void WaxPopupPrefab()
    {
        var root = Prefab("Lv4PopupGame");
        var g = root.AddComponent<Lv4PopupGame>();
        PopupFrame(g, root.transform);
        var c = g.container;
        g.preLoadTextures = Assets(BasePageManager.AssetPath.Resources, new[] { "bg", "box", "cover", "inner", "jiaoban/jbj_01", "jiaoban/jbj_02", "jiaoban/jbj_03",
            "weibolu/1", "weibolu/2", "weibolu/3", "weibolu/4" }.Select(n => "Lv4/popup_game/" + (n.Contains('/') ? "donghua/" : "") + n + ".png").ToArray());
        foreach (var f in typeof(Lv4PopupGame).GetFields().Where(f => f.FieldType == typeof(Image)))   // the art images, off to the side
            f.SetValue(g, UI(f.Name, c, -300, -300, true).GetComponent<Image>());
        // Every public field of this type gets a tip object too, so none of them is left
        // unassigned.
        foreach (var f in typeof(Lv4PopupGame).GetFields().Where(f => f.FieldType == typeof(FingerMoveTipController)))
            f.SetValue(g, Go(f.Name, c).AddComponent<FingerMoveTipController>());
        // 150 x 150 drop zones in the container: the bowl at (600, 300), the microwave box at
        // (850, 300).
        Transform Zone(string n, float x, float y) { var z = UI(n, c, x, y); z.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(150, 150); return z; }
        var bowlZone = Zone("BowlZone", 600, 300);
        var boxZone = Zone("BoxZone", 850, 300);
        // Inactive animations at (600, 450) with the named frames as children; the box animation
        // is switched back on, as the microwave is always on screen.
        Transform Anim(string n, params string[] kids) { var a = UI(n, c, 600, 450); foreach (var k in kids) UI(k, a); a.gameObject.SetActive(false); return a; }
        g.m_fengmiAnim = Anim("FengmiAnim", "Image"); g.m_ningmengAnim = Anim("NingAnim", "Image"); g.m_shatangAnim = Anim("TangAnim", "Image");
        g.m_jiaobanAnim = Anim("JiaobanAnim", "1", "2", "3"); g.m_boxAnim = Anim("BoxAnim", "1", "2", "3", "4"); g.m_boxAnim.gameObject.SetActive(true);
        // Each ingredient drops into the bowl zone, its hover going to the popup.
        var honey = DragTool("Honey", c, 300, 600, bowlZone); honey.onHover.AddListener(g.OnFengmiToolHover); g.m_fengmiTool = honey.transform;
        var lemon = DragTool("Lemon", c, 300, 450, bowlZone); lemon.onHover.AddListener(g.OnNingmengToolHover); g.m_ningTool = lemon.transform;
        var sugar = DragTool("Sugar", c, 300, 300, bowlZone); sugar.onHover.AddListener(g.OnShatangToolHover); g.m_tangTool = sugar.transform;
        var stir = DragTool("Stirrer", c, 300, 150, bowlZone); stir.onHover.AddListener(g.OnJiaobanToolHover); g.m_jiaobanTool = stir.transform;
        // The bowl targets the microwave zone and starts with its drag off until the stirring is
        // done.
        var bowl = DragTool("Bowl", c, 600, 150, boxZone); bowl.onHover.AddListener(g.OnBowlToolHoverBox); g.m_bowl = bowl.transform;
        bowl.GetComponent<UGUIDrag>().enabled = false;
        Transform Off(string n, Transform p) { var t = UI(n, p); t.gameObject.SetActive(false); return t; }
        // Hidden bowl contents: the test expects honey to show Drop2, lemon Drop1 and sugar Drop3.
        g.m_bowlDrop1 = Off("Drop1", bowl.transform); g.m_bowlDrop2 = Off("Drop2", bowl.transform); g.m_bowlDrop3 = Off("Drop3", bowl.transform);
        g.m_boxBowlAnim = Off("BoxBowl", g.m_boxAnim);
        // Where the bowl animation ends once out of the microwave: (500, 500).
        g.m_boxBowlAnimFinishPosition = UI("BowlOut", c, 500, 500);
        g.m_onBtn = Off("On", c);
        // Given a touch scale because the test expects it enabled when the bake completes.
        g.m_offBtn = Off("Off", c); g.m_offBtn.gameObject.AddComponent<UITouchScale>();
        g.m_btnTip = Off("BtnTip", c);
        g.m_progress = ProgressBar(c); g.m_progress.gameObject.SetActive(false);
        g.m_closeBtn = UI("Close", c, 950, 700); g.m_closeBtn.gameObject.AddComponent<Button>().onClick.AddListener(g.OnClickClose);
        // The OK child starts hidden and shows on success.
        g.m_closeBtnImage = UI("Image", g.m_closeBtn); g.m_closeBtnOK = Off("OK", g.m_closeBtn);
        g.m_shatangParticle = Go("Sugar", c).AddComponent<ParticleSystem>();
        g.m_magicParticle = Go("Magic", c).AddComponent<Particle2DSystem>();
    }

    // The nail design popup prefab: a paint canvas (200x200 around (500,400)), pen/stamp/decoration bars, close and apply-all.
    // Its style-1 paint mask (art the popup loads from StreamingAssets) lets paint through only over (450..550, 350..450).
    static void NailPopupPrefab()
    {
        // 16 and 48 of the 64 px map to 400 + 16 / 64 x 200 = 450 and 550 on the 200 px canvas,
        // the mask's window.
        Art("Lv4/popup/style/1/paint.png", 64, Color.white, 16, 48);
        var root = Prefab("Lv4HandNailPopup");
        var p = root.AddComponent<Lv4HandNailPopupController>();
        PopupFrame(p, root.transform);
        var c = p.container;
        p.preLoadTextures = Assets(BasePageManager.AssetPath.Resources, "Lv4/popup/bg.png", "Lv4/popup/model.png");
        p.m_bg = UI("Bg", c, -300, -300, true).GetComponent<Image>(); p.m_model2 = UI("Model2", c, -300, -300, true).GetComponent<Image>();
        p.m_model = UI("Model", c);
        // Centred on (500, 400) with a 200 x 200 collider, the canvas spans x 400..600 and y
        // 300..500, the range PixelAt maps.
        var canvas = Go("PaintCanvas", c); canvas.transform.localPosition = new Vector3(500, 400, 0);
        canvas.AddComponent<BoxCollider2D>().size = new Vector2(200, 200);
        p.m_paintCanvas = canvas.AddComponent<RenderTexturePainter>();
        p.m_yingzhang = SR("Yingzhang", c); p.m_zhuangshi = SR("Zhuangshi", c); p.m_paintBg = SR("PaintBg", c); p.m_paintCover = SR("PaintCover", c);
        p.m_sideBar = UI("SideBar", c, 50, 400);
        p.m_sideBar2nd = UI("SideBar2nd", c, 150, 400);
        p.m_sideBar2ndContent = UI("Content", p.m_sideBar2nd);
        RectTransform Bar(string n, params string[] icons)
        {
            // Bars sit off screen at (2000, 2000) under the prefab root; icon names are what Click
            // looks up.
            var b = UI(n, root.transform, 2000, 2000);
            foreach (var i in icons) UI(i, b);
            return b;
        }
        // Both pen bars begin with -1; stamps offer 0 and 2, decorations 0 and 1.
        p.m_Lv4HandNailPenCuIcons = Bar("Cu", "-1", "0", "1");
        p.m_Lv4HandNailPenXiIcons = Bar("Xi", "-1", "0");
        p.m_Lv4HandNailYingzhangIcons = Bar("Yz", "0", "2");
        p.m_Lv4HandNailDecorateIcons = Bar("Zs", "0", "1");
        p.m_closeBtn = UI("Close", c, 950, 700); p.m_closeBtn.gameObject.AddComponent<Button>().onClick.AddListener(p.OnClickClose);
        // Hidden until a pen is picked; then it copies the design to every nail.
        p.m_applyAllBtn = UI("ApplyAll", c, 950, 600); p.m_applyAllBtn.gameObject.AddComponent<Button>().onClick.AddListener(p.OnClickApplyAll);
    }

    /// <summary>
    /// Fires the Button on t, or on its child named icon.
    /// </summary>
    static void Click(Transform t, string icon = null) => (icon == null ? t : t.Find(icon)).GetComponent<Button>().OnPointerClick(null);
    // A popup icon or button whose (prefab) listener passes its own transform.
    static void Click(Action<Transform> onClick, Transform bar, string icon = null) => onClick(icon == null ? bar : bar.Find(icon));
    static Vector2 At(Transform t) => t.position;

    // Presses at from, moves to each stop in turn and stays there for hold seconds, then releases.
    static void DragVia(Vector2 from, float hold, params Vector2[] stops)
    {
        // One frame after the press, before moving, so the drag starts on the tool.
        Input.SetPointer(from); Input.PressPointer(); Engine.Step();
        var at = from;
        foreach (var to in stops)
        {
            // Four frames per leg ending on the stop: from (100, 150) to (400, 450) the pointer
            // passes (175, 225), (250, 300), (325, 375) and (400, 450).
            for (int i = 1; i <= 4; i++) { Input.SetPointer(Vector2.Lerp(at, to, i / 4f)); Engine.Step(); }
            // The hold gives hover jobs time at each stop; at moves on so the next leg starts
            // here.
            Run(hold); at = to;
        }
        Input.ReleasePointer(); Engine.Step();
    }

    static int Ticks => TickController.Instance.GetCount();
    static bool Active(Transform t) => t.gameObject.activeSelf;

    [Fact]
    public void EntryLoadsSceneImagesGreysTheToolsThenShowsSideBarAndChecksTheModelsLock()
    {
        var s = Scene(model: 2);
        // At 0.5 s the art is in and the tools are grey, while the wax tool is still at x -100.
        Run(0.5f);
        Assert.Equal("Lv4/bg.png", s.man.m_bg.sprite.name);
        Assert.Equal("Lv2/ui_hand.png", s.man.m_plate.sprite.name);
        Assert.Equal("Lv4/cover/1.png", s.man.m_handcover.sprite.name);
        Assert.All(s.ui.m_inActiveTools, t => Assert.Equal(Grey, TargetColor(t)));
        Assert.False(Tool(s, 0).GetComponent<UGUIDrag>().enabled);
        Assert.False(Tool(s, 2).GetComponent<UITouchScale>().enabled);
        // 200 px left of the x 100 it was built at; the next second slides it home.
        Assert.Equal(-100f, s.waxTool.localPosition.x);
        Run(1f);
        Assert.Equal(100f, s.waxTool.localPosition.x, 1);
        // No lock popup before two seconds; after them it comes with the model's id.
        Assert.Null(Find<ScenLockedController>());
        Run(1f);
        Assert.Equal("scene_lock_4_2", Find<ScenLockedController>().unlockId);
        NoScriptErrors();
    }

    /// <summary>
    /// Drags tool onto onto's position with a 0.1 s hold, releases, then waits.
    /// </summary>
    static void Drop(Transform tool, Transform onto, float wait) { DragVia(At(tool), 0.1f, At(onto)); Run(wait); }

    // Opens the wax popup and runs it to success: honey, lemon, sugar, stirrer, bowl into the microwave, On, (bake,) Off.
    static Lv4PopupGame WaxPopup(Lv4 s, bool bakeFull)
    {
        // 2 s of entry before the wax tool is tapped.
        Run(2f);
        Tap(At(s.waxTool));
        Run(2f);
        var g = Find<Lv4PopupGame>();
        var bowl = g.container.Find("BowlZone");
        Drop(g.m_ningTool, bowl, 2.2f);     // lemon is locked until honey is in
        Assert.False(Active(g.m_bowlDrop1));
        // Honey first: Drop2 shows; then lemon shows Drop1 and sugar Drop3.
        Drop(g.m_fengmiTool, bowl, 2.2f);
        Assert.True(Active(g.m_bowlDrop2));
        Drop(g.m_ningTool, bowl, 2.2f);
        Assert.True(Active(g.m_bowlDrop1));
        // The stirrer shows only some time after the sugar: 3.7 s plus 1.2 s here.
        Assert.False(Active(g.m_jiaobanTool));
        Drop(g.m_tangTool, bowl, 3.7f);
        Assert.True(Active(g.m_bowlDrop3));
        Run(1.2f);
        Assert.True(Active(g.m_jiaobanTool));
        Drop(g.m_jiaobanTool, bowl, 4.6f);
        // Stirring for 4.6 s turns on the bowl's drag.
        Assert.True(g.m_bowl.GetComponent<UGUIDrag>().enabled);
        Drop(g.m_bowl, g.container.Find("BoxZone"), 1.7f);
        Assert.True(Active(g.m_onBtn));
        // The On button's transform goes to the popup's handler; one frame later Off is shown and
        // the microwave sound has played.
        Click(g.onButtonOnClick, g.m_onBtn);
        Engine.Step();
        Assert.True(Active(g.m_offBtn));
        Assert.Contains("Project/microwave", AudioManager.Instance.played);
        // true waits out the whole bake: 34 s fills the progress to 1, plays the ding and enables
        // Off; false presses Off right after On.
        if (bakeFull)
        {
            Run(34f);
            Assert.Equal(1f, g.m_progress.progress);
            Assert.Contains("Project/ding", AudioManager.Instance.played);
            Assert.True(g.m_offBtn.GetComponent<UITouchScale>().enabled);
        }
        Click(g.onButtonOffClick, g.m_offBtn);
        Run(5f);
        // 5 s after Off the bowl animation has left the box for the container, at its finish
        // position, with OK on the close button.
        Assert.Equal(g.container, g.m_boxBowlAnim.parent);    // the bowl is out of the microwave
        Assert.Equal(At(g.m_boxBowlAnimFinishPosition), At(g.m_boxBowlAnim));
        Assert.True(Active(g.m_closeBtnOK));
        // 3 more seconds, after which the popup is expected to be gone.
        Run(3f);
        return g;
    }

    [Fact]
    public void WaxPopupClosedChangesNothingButBakedToSuccessSwapsInTheWaxStripTool()
    {
        var s = Scene();
        Run(2f);
        Tap(At(s.waxTool));
        Run(2f);
        Click(Find<Lv4PopupGame>().m_closeBtn);
        // Closed by its button, the popup leaves the wax tool in place and the strip tool hidden.
        Run(2.5f);
        Assert.Null(Find<Lv4PopupGame>());
        Assert.True(Active(s.waxTool));
        Assert.False(Active(s.waxTool2));
        // The popup has destroyed itself after success, so Unity's bool conversion is false.
        Assert.False(WaxPopup(s, bakeFull: true));
        Assert.False(Active(s.waxTool));
        Assert.True(Active(s.waxTool2));
        NoScriptErrors();
    }

    [Fact]
    public void WaxStripAttachesThenPeelsByDragFadesTicksAndOpensTheDirtySpotTool()
    {
        var s = Scene();
        WaxPopup(s, bakeFull: false);
        // Dropping the strip tool on the strip attaches it: sprite shown, plate at x 250, strip
        // draggable, tip shown, and the strip removed from the tool's colliders.
        DragVia(At(s.waxTool2), 0.1f, At(s.strip));
        Run(2f);
        Assert.True(s.strip.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(250f, s.ui.m_plate.anchoredPosition.x, 1);
        Assert.True(s.strip.GetComponent<SpriteDrag>().enabled);
        Assert.True(s.view.m_tuomaoTip.gameObject.activeSelf);
        Assert.DoesNotContain(s.strip.GetComponent<Collider2D>(), s.waxTool2.GetComponent<CollisionTriggerTool>().colliders);

        // A 40 px drag on the strip peels it, showing frame 4 and hiding m_mao.
        DragVia(At(s.strip), 0.2f, At(s.strip) + new Vector2(40, 0));
        Assert.True(Active(s.strip.Find("4")));
        Assert.False(Active(s.strip.Find("2")) || Active(s.strip.Find("3")));
        Assert.False(s.view.m_mao.gameObject.activeSelf);
        // 2.5 s later the strip is under the plate end point, faded out, the plate back at 710,
        // and the strip tool ticked.
        Run(2.5f);
        Assert.Equal(s.view.m_toolEndPlatePos, s.strip.parent);
        Assert.Equal(0f, s.strip.GetComponent<SpriteRenderer>().color.a, 2);
        Assert.Equal(710f, s.ui.m_plate.anchoredPosition.x, 1);
        Assert.Equal(1, Ticks);
        Assert.NotNull(s.waxTool2.Find("Tick(Clone)"));
        // Tool(s, 0), the dirty spot tool, is now draggable and white.
        Assert.True(Tool(s, 0).GetComponent<UGUIDrag>().enabled);
        Assert.Equal(Color.white, TargetColor(Tool(s, 0)));
        NoScriptErrors();
    }

    // Dirty spots (step 2) and broken nails (step 3): rubbing every spot fades it; back home the tool ticks and the next opens.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RubbingEverySpotFadesItThenTheToolTicksAndOpensTheNext(bool brokenNails)
    {
        var s = Scene();
        Run(2f);
        // Dirty spots are step 2, tool 0; broken nails step 3, tool 1.
        int step = brokenNails ? 3 : 2;
        s.ui.ActiveTools(true, step);
        var tool = Tool(s, step - 2);
        var spots = brokenNails ? s.posunSpots : s.dirtySpots;
        // 1.1 s on each of the first four spots in one drag: no tick yet.
        DragVia(At(tool), 1.1f, spots.Take(4).Select(At).ToArray());
        Run(0.5f);
        Assert.Equal(0, Ticks);
        // A second drag covers the fifth spot, which finishes the step.
        DragVia(At(tool), 1.1f, At(spots[4]));
        Run(0.5f);
        // The thresholds differ: dirty spots below 0.2 alpha, broken nails below 0.001.
        Assert.All(spots, sp => Assert.True(sp.GetComponent<SpriteRenderer>().color.a < (brokenNails ? 0.001f : 0.2f)));
        Assert.Equal(1, Ticks);
        Assert.False(tool.GetComponent<UGUIDrag>().enabled);
        var next = Tool(s, step - 1);
        Assert.Equal(Color.white, TargetColor(next));
        // After step 3 the next tool is the sticker, a touch tool; after step 2 it is the
        // broken-nail drag tool.
        Assert.True(brokenNails ? next.GetComponent<UITouchScale>().enabled : next.GetComponent<UGUIDrag>().enabled);
        NoScriptErrors();
    }

    [Fact]
    public void StickerBarLoadsTheChosenStickerAndTicksOnlyWhenClosedAfterAPick()
    {
        var s = Scene();
        Run(2f);
        // Step 4 opens the sticker tool.
        s.ui.ActiveTools(true, 4);
        Tap(At(s.stickerBtn));
        Run(2f);
        // Tapping moves the icon bar into the second bar's content.
        Assert.Equal(s.ui.m_sideBar2ndContent, s.stickerIcons.parent);
        Click(s.barClose);            // closed without a pick: nothing done
        Run(1.2f);
        Assert.Equal(0, Ticks);
        Tap(At(s.stickerBtn));
        Run(2f);
        Click(s.stickerIcons, "0");             // "no sticker": hides it, bar stays open
        Assert.False(s.view.m_zhijiajian.enabled);
        Assert.False(Active(s.ui.m_sideBar2ndClose.Find("OK")));
        // Icon 3 shows OK and loads fingernail_3 and cover/3, still with no tick.
        Click(s.stickerIcons, "3");
        Run(0.3f);
        Assert.True(Active(s.ui.m_sideBar2ndClose.Find("OK")));
        Assert.True(s.view.m_zhijiajian.enabled);
        Assert.Equal("Lv4/zhijiajian/fingernail_3.png", s.view.m_zhijiajian.sprite.name);
        Assert.Equal("Lv4/cover/3.png", s.view.m_cover.sprite.name);
        Assert.Equal(0, Ticks);
        // Closing after a pick ticks, locks the sticker tool and opens the polish tool.
        Click(s.barClose);
        Run(1.2f);
        Assert.Equal(1, Ticks);
        Assert.False(Tool(s, 2).GetComponent<UITouchScale>().enabled);
        Assert.True(Tool(s, 3).GetComponent<UGUIDrag>().enabled);
        Assert.Equal(Color.white, TargetColor(Tool(s, 3)));
        NoScriptErrors();
    }

    // Drops the polish tool on a nail and waits for its design popup to show its thick-pen bar.
    static Lv4HandNailPopupController OpenDesign(Lv4 s, Transform nail)
    {
        // From the polish tool onto the nail, with a 0.1 s hold.
        DragVia(At(Tool(s, 3)), 0.1f, At(nail));
        // 2.8 s covers the popup opening and its pen bar arriving.
        Run(2.8f);
        return Find<Lv4HandNailPopupController>();
    }

    /// <summary>
    /// A 5 px stroke to the right of at: one small dab.
    /// </summary>
    static void Paint(Vector2 at) => DragVia(at, 0.1f, at + new Vector2(5, 0));
    /// <summary>
    /// Maps a world point on the canvas to a pixel: (500, 400) gives (width / 2, height / 2), (420,
    /// 320) one tenth of each.
    /// </summary>
    static Color PixelAt(Texture2D t, Vector2 world) => t.GetPixel((int)((world.x - 400) / 200 * t.width), (int)((world.y - 300) / 200 * t.height));
    static SpriteRenderer Layer(Transform nail, string n) => nail.Find("design/mask/" + n).GetComponent<SpriteRenderer>();

    [Fact]
    public void NailDesignPerNailPaintsEachNailAndTicksOnlyWhenAllFiveAreDone()
    {
        var s = Scene();
        Run(2f);
        // Step 5 opens the polish tool.
        s.ui.ActiveTools(true, 5);
        // The colour expected from thick pen icon 0.
        var pen = ConfigGameColor.Instance.GetLv4HandPopCuColor(1);
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(0, Ticks);
            var p = OpenDesign(s, s.nails[i]);
            Click(p.OnPenCuIconClick, p.m_Lv4HandNailPenCuIcons, "0");
            Paint(new Vector2(500, 400));
            Click(p.m_closeBtn);
            Run(2f);
            var paint = Layer(s.nails[i], "PaintFinal");
            // The middle takes the pen colour; (420, 320) is outside the 450..550 window and stays
            // transparent.
            Assert.Equal(pen, PixelAt(paint.sprite.texture, new Vector2(500, 400)));
            Assert.Equal(0f, PixelAt(paint.sprite.texture, new Vector2(420, 320)).a);
            // The nail's mask gets style 1's material for that nail's own index.
            Assert.Same(s.view.m_styleMat_1[i], s.nails[i].Find("design/mask").GetComponent<SpriteMask>().maskMaterials[0]);
            // No stamp was chosen, so the stamp layer stays off.
            Assert.False(Layer(s.nails[i], "Yingzhang").enabled);
        }
        // One tick only, after the fifth nail.
        Assert.Equal(1, Ticks);
        // The last nail's mask size is expected at 0.57 by 0.87 from the origin.
        Assert.Equal(new Rect(0, 0, 0.57f, 0.87f), s.nails[4].Find("design/mask").GetComponent<SpriteMask>().maskSize);
        NoScriptErrors();
    }

    [Fact]
    public void NailDesignApplyAllPutsPensEraserStampAndDecorationOnEveryNailAndTicks()
    {
        var s = Scene();
        Run(2f);
        s.ui.ActiveTools(true, 5);
        var p = OpenDesign(s, s.nails[2]);
        // Apply-all shows only once a pen is picked.
        Assert.False(Active(p.m_applyAllBtn));
        Click(p.OnPenCuIconClick, p.m_Lv4HandNailPenCuIcons, "0");
        Assert.True(Active(p.m_applyAllBtn));
        // Thick pen at x 470, 530 and 580; the eraser later clears 470, and 580 lies beyond 550,
        // outside the mask.
        Paint(new Vector2(470, 400));
        Paint(new Vector2(530, 400));
        Paint(new Vector2(580, 400));                                  // outside the style's mask
        Click(p.OnPenCuIconClick, p.m_Lv4HandNailPenCuIcons, "-1");   // eraser
        Paint(new Vector2(470, 400));
        // Bench 2 is the thin pen page, 3 the stamps, 4 the decorations.
        p.OnBenchClick(2);
        Run(0.3f);
        Click(p.OnPenXiIconClick, p.m_Lv4HandNailPenXiIcons, "0");    // thin pen
        Paint(new Vector2(500, 430));
        p.OnBenchClick(3); Run(0.3f); Click(p.OnYingzhangIconClick, p.m_Lv4HandNailYingzhangIcons, "2");
        p.OnBenchClick(4); Run(0.3f); Click(p.OnZhuangshiIconClick, p.m_Lv4HandNailDecorateIcons, "1");
        Run(0.2f);
        // Applied from the third nail, the design goes to all five and ticks once.
        Click(p.m_applyAllBtn);
        Run(2f);
        Assert.Equal(1, Ticks);
        // Every nail shares the popup's final paint texture.
        Assert.All(s.nails, n => Assert.Same(p.m_paintFinalTex, Layer(n, "PaintFinal").sprite.texture));
        Assert.All(s.nails, n => Assert.True(Layer(n, "Yingzhang").enabled && Layer(n, "Zhuangshi").enabled));
        var final = p.m_paintFinalTex;
        Assert.Equal(0f, PixelAt(final, new Vector2(470, 400)).a);
        Assert.Equal(0f, PixelAt(final, new Vector2(580, 400)).a);
        Assert.Equal(ConfigGameColor.Instance.GetLv4HandPopCuColor(1), PixelAt(final, new Vector2(530, 400)));
        Assert.Equal(ConfigGameColor.Instance.GetLv4HandPopXiColor(1), PixelAt(final, new Vector2(500, 430)));
        NoScriptErrors();
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(2, true)]
    public void FifthTickUnlocksMapLevel4ShowsFinishThenRatesUsOrGoesToMap(int entriesBefore, bool rateUs)
    {
        // Set before entry: 0 leads to the Map scene after the finish, 2 to the rate-us popup
        // instead.
        GameDataManager.Instance.rateusCount = entriesBefore;
        var s = Scene();
        Run(2f);
        for (int i = 0; i < 4; i++) TickController.Instance.AddTo(Go("Done" + i).transform);   // the four earlier steps
        s.ui.ActiveTools(true, 4);
        Tap(At(s.stickerBtn));
        Run(2f);
        // Sticker 1 then close gives the fifth tick.
        Click(s.stickerIcons, "1");
        Click(s.barClose);
        Run(1.2f);
        Assert.Equal(5, Ticks);
        Assert.Equal(4, UnlockManager.instance.GetUnlockMapLevel());
        Assert.True(Active(s.finishBtn));
        Assert.Equal(s.finishBtn.position, s.man.m_starBlinkSmall.transform.position);
        Assert.True(s.man.m_starBlinkSmall.isPlaying);
        // 2.5 s after the finish the follow-up has run: rate-us or the Map scene.
        Run(2.5f);
        Assert.Equal(rateUs, Find<RateUsPopUp>() != null);
        Assert.Equal(!rateUs, ActiveScene == "Map");
        NoScriptErrors();
    }

    [Fact]
    public void UnlockContentEventUnlocksTheStickerIconsOnlyWhileTheUIIsActive()
    {
        var s = Scene();
        Run(1f);
        var icons = s.stickerIcons.GetComponentsInChildren<ToolIconButton>(true);
        // With the UI inactive, the event leaves every lock icon shown.
        s.ui.gameObject.SetActive(false);
        Messenger.DispatchEvent("event_unlock_content");
        Assert.All(icons, i => Assert.True(i.lockIcon.activeSelf));
        s.ui.gameObject.SetActive(true);
        // Active again, the same event hides them all.
        Messenger.DispatchEvent("event_unlock_content");
        Assert.All(icons, i => Assert.False(i.lockIcon.activeSelf));
        NoScriptErrors();
    }
}
