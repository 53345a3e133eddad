/*
 * Builds the hair salon level by hand and drives it with pointer gestures and timed runs. Scene
 * creates the world sprites, wires each side-bar tool to the view controller's handlers, fills the
 * UI controller and wakes the manager last. Enter waits out the entrance, and Foam, Rinse,
 * Conditioner and Dry perform the steps in that order. The tests assert that each tool becomes
 * usable only after the step before it ticks. They also check the tick count rising from zero to
 * five, the style and colour choices saved to PlayerPrefs, and what the fifth tick triggers.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

// Lv1 (hair salon) on the salon level frame: the scene, its tools and the prefabs its jobs load.
// No main camera, so UI world space, sprite world space and screen pixels coincide.
public class Lv1Tests : GameTest
{
    /// <summary>
    /// The images the manager preloads before any model-specific ones; the entry test expects
    /// exactly this list followed by five model images.
    /// </summary>
    static readonly string[] SceneImages = { "Lv1/bg.png", "Lv1/spa/dirty.png", "Lv1/spa/water.png", "Lv1/spa/hairconditioner.png", "Model/half/hair0.png", "Lv1/spa/wethair1.png", "Lv1/spa/wethair2.png" };
    /// <summary>
    /// The centre of every sprite and of the hair zone; with no camera this is also the pointer
    /// position in screen pixels.
    /// </summary>
    static readonly Vector2 Head = new Vector2(400, 400);
    /// <summary>
    /// The tint the entry and step tests expect on the Target image of a tool that is not yet
    /// usable.
    /// </summary>
    static readonly Color Grey = new Color(0.47058824f, 0.47058824f, 0.47058824f, 1f);

    /// <summary>
    /// Handles to the built scene, so tests can drive tools and inspect results without searching
    /// the hierarchy.
    /// </summary>
    class Lv1
    {
        public Lv1Manager mgr; public Lv1ViewController view; public Lv1UIController ui;
        public Transform foam, foamClean, hufasu, hufasuClean, dray, style, colour, icons, close, dirty, finishBtn;
        public SpriteRenderer water, cream, cover, hair, xifashui;
        public Transform[] wet;
        public ProgressBar bar;
    }


    /// <summary>
    /// Keeps the given order, which the entry test compares element by element.
    /// </summary>
    static BasePageManager.Asset[] Assets(params string[] paths) => paths.Select(p => new BasePageManager.Asset { path = p, folder = BasePageManager.AssetPath.StreamingAssets }).ToArray();

    /// <summary>
    /// Every sprite sits on Head. A collider is added only where a collision tool must hover it,
    /// and alpha 0 starts water and conditioner invisible so the tests can watch them fade in.
    /// </summary>
    static SpriteRenderer Sprite(string name, Transform parent, bool collider = false, float alpha = 1f)
    {
        var g = Go(name, parent);
        g.transform.position = Head;
        // 200 wide around Head, so the box spans 300 to 500 on both axes and contains every point
        // Rub visits.
        if (collider) g.AddComponent<BoxCollider2D>().size = new Vector2(200, 200);
        var sr = g.AddComponent<SpriteRenderer>();
        sr.color = new Color(1, 1, 1, alpha);
        return sr;
    }

    /// <summary>
    /// A side-bar slot at local x 900, its final slid-in place: the entry test finds the tools at
    /// -100 during the entrance and back at 900 afterwards. The Target child image carries the grey
    /// or white tint.
    /// </summary>
    static Transform Tool(string name, Transform bar, float y, bool active = true)
    {
        var t = Rect(name, bar);
        t.localPosition = new Vector3(900, y, 0);
        Rect("Target", t).gameObject.AddComponent<Image>();
        // Passed false for the rinse tools, which appear only once the tool in the same slot has
        // finished.
        t.gameObject.SetActive(active);
        return t;
    }

    // A drag tool; a rinse tool drags a "Drag" picture while its "Normal" one hides.
    static T DragTool<T>(Transform t, bool rinse = false) where T : BaseTool
    {
        var d = t.gameObject.AddComponent<UGUIDrag>();
        // The Drag picture starts hidden, so only the Normal picture shows until a drag begins.
        if (rinse) { Rect("Normal", t); d.dragTarget = Rect("Drag", t); d.dragTarget.gameObject.SetActive(false); }
        var tool = t.gameObject.AddComponent<T>();
        tool.drager = d;
        return tool;
    }

    /// <summary>
    /// Gives the popup the mask, container and event fields it uses, with a separate event instance
    /// for each hook.
    /// </summary>
    static void PopupFrame(BasePopUp p, Transform root)
    {
        p.mask = Rect("Mask", root).gameObject.AddComponent<Image>();
        p.container = Rect("Container", root);
        p.animDisables = new Graphic[0];
        p.onStartEvent = new UnityEvent(); p.onShowEvent = new UnityEvent(); p.onCloseEvent = new UnityEvent(); p.onWillCloseEvent = new UnityEvent();
    }

    // The hairstyle popup: eight style icons named 1..8, its title and pictures preloaded.
    void StylePopupPrefab()
    {
        // Registered under the name the style tool loads; OpenStyles then finds its copy with
        // Find.
        var g = Prefab("Lv1PopupGame");
        var p = g.AddComponent<Lv1PopupGameController>();
        PopupFrame(p, g.transform);
        p.m_scrollBar2 = Rect("Bar", p.container); p.m_scrollContent2 = Rect("Content", p.m_scrollBar2); p.m_scrollIcons2 = Rect("Icons", p.m_scrollContent2);
        // Nine images: index 0 becomes the title and 1 to 8 the hair previews, in that order.
        var im = Enumerable.Range(0, 9).Select(i => Rect("Image" + i, p.container).gameObject.AddComponent<Image>()).ToArray();
        p.m_title = im[0]; p.m_hair1 = im[1]; p.m_hair2 = im[2]; p.m_hair3 = im[3]; p.m_hair4 = im[4]; p.m_hair5 = im[5]; p.m_hair6 = im[6]; p.m_hair7 = im[7]; p.m_hair8 = im[8];
        // Icons are named by number so PickStyle can find them; picking icon 3 is expected to load
        // Lv1/hair/3.png.
        for (int i = 1; i <= 8; i++) Rect(i.ToString(), p.m_scrollIcons2);
        // The title picture comes first, then hair1 to hair8, matching the image order above.
        var art = new[] { "Lv1/popup/selecthair.png" }.Concat(Enumerable.Range(1, 8).Select(i => $"Lv1/popup/hair{i}.png")).ToArray();
        p.preLoadTextures = Assets(art);
    }

    /// <summary>
    /// modelIndex is set before the manager wakes. The entry test shows the model paths built from
    /// it: model 3 gives Model/half/3/....
    /// </summary>
    Lv1 Scene(int model = 1)
    {
        GameDataManager.Instance.modelIndex = model;
        MenuTests.Common(); // the block layers and the rating popup
        // Copies of this prefab, named Tick(Clone), are what Ticked looks for under a tool.
        Prefab("Tick");
        StylePopupPrefab();

        var s = new Lv1();
        var canvas = Canvas();
        var world = Go("World").transform;
        s.view = Add<Lv1ViewController>("View");
        // Three wet-hair layers with only the first shown; the shampoo and dryer tests track which
        // one is active.
        s.wet = new[] { Sprite("Hair0", world).transform, Sprite("Hair1", world).transform, Sprite("Hair2", world).transform };
        s.wet[1].gameObject.SetActive(false); s.wet[2].gameObject.SetActive(false);
        // The styled hair stays hidden until a style is picked.
        s.hair = Sprite("Hair", world); s.hair.gameObject.SetActive(false);
        // Water and conditioner start clear, with colliders so the cleaning tool, the dryer and
        // the conditioner tool can hover them.
        s.water = Sprite("Water", world, true, 0f);
        s.cream = Sprite("Conditioner", world, true, 0f);
        s.cover = Sprite("ConditionerCover", world);
        s.xifashui = Sprite("FoamShadow", world);
        // The rinse test expects this painter's object to be destroyed during rubbing, so s.dirty
        // then compares equal to null.
        var painter = Sprite("Dirty", world).gameObject.AddComponent<RenderTexturePainter>();
        s.dirty = painter.transform;
        // The area both foam tools work over, the same 200-pixel box around Head.
        var zone = Go("HairZone", world).transform; zone.position = Head; zone.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(200, 200);
        var v = s.view;
        v.m_dirty = s.dirty; v.m_water = s.water; v.m_xifashui = s.xifashui; v.m_hufasu = s.cream; v.m_hufasuCover = s.cover; v.m_spaHairs = s.wet; v.m_hair = s.hair;

        var ui = Rect("UI", canvas);
        s.ui = ui.gameObject.AddComponent<Lv1UIController>();
        var side = Rect("SideBar", ui);
        // Each clean tool shares the slot height of the tool it replaces and starts inactive.
        s.foam = Tool("Tool_foam", side, 650); s.foamClean = Tool("Tool_foamClean", side, 650, false);
        s.hufasu = Tool("Tool_hufasu", side, 530); s.hufasuClean = Tool("Tool_hufasuClean", side, 530, false);
        s.dray = Tool("Tool_dray", side, 410); s.style = Tool("Tool_hairStyle", side, 290); s.colour = Tool("Tool_hairColor", side, 170);

        // With a rate of 0.6, the shampoo test expects toolProgress of at least 0.6 after one Rub.
        var foam = DragTool<FoamTool>(s.foam); foam.area = zone; foam.addFoamCompleteRate = 0.6f;
        foam.onStart.AddListener(v.OnFoamToolStart); foam.onProgress.AddListener(v.OnFoamToolProgress); foam.onComplete.AddListener(v.OnFoamToolComplete); foam.onEnd.AddListener(t => v.OnFoamToolEnd());
        var fc = DragTool<FoamCleanTool>(s.foamClean, true); fc.area = zone;
        fc.onStart.AddListener(v.OnFoamCleanToolStart); fc.onProgress.AddListener(v.OnFoamCleanToolProgress); fc.onComplete.AddListener(v.OnFoamCleanToolComplete); fc.onEnd.AddListener(v.OnFoamCleanToolEnd);
        // The conditioner tool reacts to hovering the conditioner sprite.
        var hu = DragTool<CollisionTriggerTool>(s.hufasu); hu.colliders = new Collider2D[] { s.cream.GetComponent<BoxCollider2D>() };
        hu.onStart.AddListener(t => v.OnHufasuToolStart()); hu.onHover.AddListener(v.OnHufasuToolHover); hu.onEnd.AddListener(t => v.OnHufasuToolEnd());
        var hc = DragTool<CollisionTriggerTool>(s.hufasuClean, true); hc.colliders = new Collider2D[] { s.water.GetComponent<BoxCollider2D>() };
        hc.onStart.AddListener(t => v.OnHufasuCleanToolStart(t.transform)); hc.onHover.AddListener(v.OnHufasuCleanToolHover); hc.onEnd.AddListener(t => v.OnHufasuCleanToolEnd(t.transform));
        var dr = DragTool<CollisionTriggerTool>(s.dray); dr.colliders = hc.colliders;
        dr.onStart.AddListener(t => v.OnDrayToolStart()); dr.onHover.AddListener(v.OnDrayToolHover); dr.onEnd.AddListener(t => v.OnDrayToolEnd());
        // Style and colour are tap tools rather than drags: a touch down opens their chooser.
        s.style.gameObject.AddComponent<UITouchScale>().onTouchDown.AddListener(t => v.OnHairStyleToolClick(t.transform));
        s.colour.gameObject.AddComponent<UITouchScale>().onTouchDown.AddListener(t => v.OnHairColorToolClick(t.transform));

        var bar2 = Rect("SideBar2nd", ui);
        s.close = Rect("Close", bar2); Rect("Image", s.close); Rect("OK", s.close);
        // CloseColours clicks this button; the colour test counts a tick on closing only after a
        // colour was picked.
        s.close.gameObject.AddComponent<Button>().onClick.AddListener(s.ui.HideSideBar2nd);
        s.icons = Rect("ColorIcons", ui);
        // Three colour icons named 1 to 3, each with a Lock child that the unlock event is
        // expected to hide.
        for (int i = 1; i <= 3; i++)
        {
            var b = Rect(i.ToString(), s.icons).gameObject.AddComponent<ToolIconButton>();
            b.lockIcon = Go("Lock", b.transform);
        }
        s.bar = Rect("ProgressBar", ui).gameObject.AddComponent<ProgressBar>();
        s.bar.bar = Rect("Bar", s.bar.transform); s.bar.bar.gameObject.AddComponent<Image>(); s.bar.lights = Rect("Lights", s.bar.transform);
        var menu = Rect("MenuList", canvas);
        // The finish button stays hidden until the fifth tick.
        s.finishBtn = Rect("Finish", menu); s.finishBtn.gameObject.SetActive(false);
        menu.gameObject.AddComponent<MenuListController>().m_finishBtn = s.finishBtn;
        var u = s.ui;
        u.m_spaView = v; u.m_toolSideBar = side; u.m_sideBar2nd = bar2; u.m_sideBar2ndContent = Rect("Content", bar2); u.m_sideBar2ndClose = s.close;
        // The four tools listed here are the ones the entry test expects grey and disabled at the
        // start.
        u.m_Lv1ColorIcons = (RectTransform)s.icons; u.m_inActiveTools = new[] { s.hufasu, s.dray, s.style, s.colour }; u.m_progressBar = s.bar; u.m_menuList = menu;
        v.m_spaUI = u;

        // The manager wakes last, with its scene list set, as the scene loads it.
        var mgo = Go("Lv1Manager"); mgo.SetActive(false);
        var m = s.mgr = mgo.AddComponent<Lv1Manager>();
        // Starts as SceneImages; the entry test expects the five model images appended after it.
        m.viewController = v; m.uiController = u; m.preLoadTextures = Assets(SceneImages);
        m.m_starBlinkSmall = Go("Star").AddComponent<ParticleSystem>();
        m.m_bg = Sprite("Bg", world); m.m_model = Sprite("Model", world); m.m_eyebrow = Sprite("Eyebrow", world); m.m_eye = Sprite("Eye", world);
        m.m_closeEye1 = Sprite("CloseEye1", world); m.m_closeEye2 = Sprite("CloseEye2", world);
        // m_hair2 and m_hair3 map to wet layers 1 and 2; the entry test expects m_hair3 to show
        // wethair2.png.
        m.m_hair0 = s.wet[0].GetComponent<SpriteRenderer>(); m.m_hair2 = s.wet[1].GetComponent<SpriteRenderer>(); m.m_hair3 = s.wet[2].GetComponent<SpriteRenderer>();
        m.m_dirty = painter; m.m_water = s.water; m.m_hairconditioner = s.cream;
        // Activating only now runs the manager's wake-up with every reference already assigned.
        mgo.SetActive(true);
        return s;
    }

    /// <summary>
    /// 2.5 seconds covers the entrance, after which the entry test finds the tools back in place.
    /// </summary>
    Lv1 Enter(int model = 1) { var s = Scene(model); Run(2.5f); return s; }
    /// <summary>
    /// Runs all four wash steps in their required order, leaving three ticks and the style tool
    /// enabled.
    /// </summary>
    Lv1 Dried() { var s = Enter(); Foam(s); Rinse(s); Conditioner(s); Dry(s); return s; }

    // Pointer gestures (screen pixels): press on a tool and bring it to the head; rub the head row by row; let go.
    static void Grab(Transform tool)
    {
        // With no camera, the tool's world position doubles as its screen position.
        Vector2 p = tool.position;
        Input.SetPointer(p); Input.PressPointer(); Engine.Step();
        // Eight equal steps from the tool to Head, one engine frame each.
        for (int i = 1; i <= 8; i++) { Input.SetPointer(Vector2.Lerp(p, Head, i / 8f)); Engine.Step(); }
    }
    /// <summary>
    /// Five rows (y 320, 360, …, 480) of nine points (x 320 to 480 by 20), 45 frames in all, each
    /// inside the 300–500 box.
    /// </summary>
    static void Rub() { for (float y = 320; y <= 480; y += 40) for (float x = 320; x <= 480; x += 20) { Input.SetPointer(new Vector2(x, y)); Engine.Step(); } }
    /// <summary>
    /// One frame registers the release, then settle lets the step's animations finish.
    /// </summary>
    static void Release(float settle = 0.5f) { Input.ReleasePointer(); Engine.Step(); Run(settle); }

    static void Foam(Lv1 s) { Grab(s.foam); Rub(); Release(); }
    static void Rinse(Lv1 s) { Grab(s.foamClean); Rub(); Release(); }
    /// <summary>
    /// Hold for 4.3 seconds until the conditioner is opaque, then wait 6.5 seconds for the cover
    /// fade and tool swap before using the conditioner rinse.
    /// </summary>
    static void Conditioner(Lv1 s) { Grab(s.hufasu); Run(4.3f); Release(6.5f); Grab(s.hufasuClean); Run(4.3f); Release(); }
    static void Dry(Lv1 s) { Grab(s.dray); Run(4.3f); Release(); }
    /// <summary>
    /// Returns null while the style tool is still locked, as the dryer test checks before drying.
    /// </summary>
    static Lv1PopupGameController OpenStyles(Lv1 s) { Tap(s.style.position); Run(2f); return Find<Lv1PopupGameController>(); }
    /// <summary>
    /// Picks the icon by its number, then waits for the popup to close and the hair to load.
    /// </summary>
    static void PickStyle(Lv1 s, int n) { var p = OpenStyles(s); p.OnItemClick(p.m_scrollIcons2.Find(n.ToString())); Run(2.5f); }
    static void OpenColours(Lv1 s) { Tap(s.colour.position); Run(2.5f); }
    /// <summary>
    /// Clicks with no pointer data, then lets the bar close.
    /// </summary>
    static void CloseColours(Lv1 s) { s.close.GetComponent<Button>().OnPointerClick(null); Run(1f); }

    static int Ticks => TickController.Instance.GetCount();
    /// <summary>
    /// Looks only at direct children of the tool.
    /// </summary>
    static bool Ticked(Transform tool) => tool.Find("Tick(Clone)") != null;
    static Color TargetColor(Transform tool) => tool.Find("Target").GetComponent<Image>().color;

    [Fact]
    public void EntryPreloadsTheModelImagesGreysTheToolsAndShowsTheSideBarAfterASecond()
    {
        var s = Scene(model: 3);
        var paths = s.mgr.preLoadTextures.Select(a => a.path).ToArray();
        // Model-specific images follow the scene images, in the order model, eyebrow, eye and the
        // two closed-eye images.
        Assert.Equal(SceneImages.Concat(new[] { "model", "eyebroworiginal", "eye", "closedeye_2", "closedeye_1" }.Select(f => $"Model/half/3/{f}.png")), paths);
        // Half a second in, the sprites are loaded and the tools are slid out.
        Run(0.5f);
        Assert.Equal("Model/half/3/model.png", s.mgr.m_model.sprite.name);
        Assert.Equal("Model/half/3/closedeye_1.png", s.mgr.m_closeEye1.sprite.name);
        Assert.Equal("Lv1/bg.png", s.mgr.m_bg.sprite.name);
        Assert.Equal("Lv1/spa/wethair2.png", s.mgr.m_hair3.sprite.name);
        Assert.All(new[] { s.hufasu, s.dray, s.style, s.colour }, t => Assert.Equal(Grey, TargetColor(t)));
        Assert.False(s.hufasu.GetComponent<UGUIDrag>().enabled);
        Assert.False(s.style.GetComponent<UITouchScale>().enabled);
        Assert.Equal(-100f, s.foam.localPosition.x);
        Assert.NotNull(Find<BlockLayer>());
        Assert.Equal(GameConfig.GASceneName(GameConfig.SceneName.Lv1), ModuleManager.Instance.currentModule);
        // By 2.5 seconds the tools are back at x 900, compared to one decimal place, and the block
        // layer is gone.
        Run(2f);
        Assert.Equal(900f, s.foam.localPosition.x, 1);
        Assert.Equal(900f, s.colour.localPosition.x, 1);
        Assert.Null(Find<BlockLayer>());
        NoScriptErrors();
    }

    [Fact]
    public void ShampooFoamGrowsOverTheHairCrossFadesTheLayersAndIsReplacedByTheRinseTool()
    {
        var s = Enter();
        var foam = s.foam.GetComponent<FoamTool>();
        // Grabbing the foam shows the progress bar; rubbing pushes progress past the 0.6 rate, and
        // the bar then reads full.
        Grab(s.foam);
        Assert.True(s.bar.gameObject.activeSelf);
        Rub();
        Assert.True(foam.toolProgress >= 0.6f);
        Assert.Equal(1f, s.bar.progress);
        Assert.True(s.wet[1].gameObject.activeSelf);
        // Releasing swaps the foam for the rinse tool in the same slot. The foam step gives no
        // tick, and three seconds later only the third wet layer shows.
        Release();
        Assert.False(s.foam.gameObject.activeSelf);
        Assert.True(s.foamClean.gameObject.activeSelf);
        Assert.Equal(0f, s.xifashui.color.a, 2);
        Run(3f);
        Assert.Equal(new[] { false, false, true }, s.wet.Select(h => h.gameObject.activeSelf));
        Assert.Equal(0, Ticks);
        NoScriptErrors();
    }

    [Fact]
    public void RinsingTakesTheDirtAwayTicksAndEnablesTheConditioner()
    {
        var s = Enter();
        Foam(s);
        Grab(s.foamClean); Rub();
        // Unity's overloaded equality makes a destroyed object compare equal to null here.
        Assert.True(s.dirty == null);
        Release();
        // The first tick disables the rinse tool and enables the conditioner in white, while the
        // dryer stays grey.
        Assert.Equal(1, Ticks);
        Assert.True(Ticked(s.foamClean));
        Assert.False(s.foamClean.GetComponent<UGUIDrag>().enabled);
        Assert.True(s.hufasu.GetComponent<UGUIDrag>().enabled);
        Assert.Equal(Color.white, TargetColor(s.hufasu));
        Assert.Equal(Grey, TargetColor(s.dray));
        NoScriptErrors();
    }

    [Fact]
    public void ConditionerAndItsRinseEachEndWithTheirStepAndTickThenEnableTheDryer()
    {
        var s = Enter();
        Foam(s); Rinse(s);
        Grab(s.hufasu); Run(4.3f);
        Assert.True(s.cream.color.a >= 1f);
        // 6.5 seconds lets the cover fade out and the conditioner rinse replace the conditioner
        // tool, with the count still one.
        Release(6.5f);
        Assert.Equal(0f, s.cover.color.a, 2);
        Assert.False(s.hufasu.gameObject.activeSelf);
        Assert.True(s.hufasuClean.gameObject.activeSelf);
        Assert.Null(Find<BlockLayer>());
        Assert.Equal(1, Ticks);
        // Holding the conditioner rinse until the water is opaque gives the second tick and
        // enables the dryer.
        Grab(s.hufasuClean); Run(4.3f); Release();
        Assert.True(s.water.color.a >= 1f);
        Assert.Equal(2, Ticks);
        Assert.True(Ticked(s.hufasuClean));
        Assert.True(s.dray.GetComponent<UGUIDrag>().enabled);
        NoScriptErrors();
    }

    [Fact]
    public void TheDryerFadesTheWaterThroughHairLayersTwoOneZeroThenTicksAndEnablesTheStyles()
    {
        var s = Enter();
        Foam(s); Rinse(s); Conditioner(s);
        // Before drying, tapping the style tool opens no popup.
        Assert.Null(OpenStyles(s));
        Grab(s.dray);
        bool[] Shown() => s.wet.Select(h => h.gameObject.activeSelf).ToArray();
        // Time since the grab: at 1.3 seconds layer 2 shows, at 2.5 layer 1, at 3.7 layer 0, and
        // by 4.2 the water is fully clear.
        Run(1.3f); Assert.Equal(new[] { false, false, true }, Shown());
        Run(1.2f); Assert.Equal(new[] { false, true, false }, Shown());
        Run(1.2f); Assert.Equal(new[] { true, false, false }, Shown());
        Run(0.5f);
        Assert.True(s.water.color.a <= 0f);
        Release();
        Assert.Equal(3, Ticks);
        Assert.True(Ticked(s.dray));
        Assert.Equal(Grey, TargetColor(s.colour));
        Assert.NotNull(OpenStyles(s));
        NoScriptErrors();
    }

    [Fact]
    public void TheStylePopupLoadsThePickedStyleAndSavesItWhileItsCloseButtonChangesNothing()
    {
        var s = Dried();
        // Closing without a choice saves nothing: Hair_index still returns the -1 default, and the
        // count stays at three.
        OpenStyles(s).OnClickClose(); Run(2.5f);
        Assert.Null(Find<Lv1PopupGameController>());
        Assert.Equal(-1, PlayerPrefs.GetInt("Hair_index", -1));
        Assert.False(s.hair.gameObject.activeSelf);
        Assert.Equal(3, Ticks);

        // Picking style 3 hides every wet layer, shows the styled hair, saves the index and gives
        // the fourth tick.
        PickStyle(s, 3);
        Assert.Null(Find<Lv1PopupGameController>());
        Assert.Equal("Lv1/hair/3.png", s.hair.sprite.name);
        Assert.True(s.hair.gameObject.activeSelf);
        Assert.All(s.wet, h => Assert.False(h.gameObject.activeSelf));
        Assert.Equal(3, PlayerPrefs.GetInt("Hair_index"));
        Assert.True(Ticked(s.style));
        Assert.True(s.colour.GetComponent<UITouchScale>().enabled);
        Assert.Null(Find<BlockLayer>());
        NoScriptErrors();
    }

    [Fact]
    public void AColourIconTintsTheHairAndSavesItAndClosingTheBarTicks()
    {
        var s = Dried();
        PickStyle(s, 2);
        // The style gave the fourth tick; opening and closing the colours without a pick leaves
        // the count at four.
        OpenColours(s); CloseColours(s);
        Assert.Equal(4, Ticks);
        OpenColours(s);
        // Opening the colours moves the icons into the second bar's content.
        Assert.Equal(s.ui.m_sideBar2ndContent, s.icons.parent);
        s.ui.OnHairColorIconsClick(s.icons.Find("3"));
        Assert.Equal(ConfigGameColor.Instance.GetHairColor(3), s.hair.color);
        Assert.Equal(3, PlayerPrefs.GetInt("Hair_color_index"));
        Assert.True(s.close.Find("OK").gameObject.activeSelf);
        // Picking a colour shows OK but adds no tick; the tick comes only when the bar is closed.
        Assert.Equal(4, Ticks);
        CloseColours(s);
        Assert.Equal(5, Ticks);
        Assert.True(Ticked(s.colour));
        NoScriptErrors();
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(2, true)]
    public void TheFifthTickFinishesTheLevelThenRatesOnEveryThirdEntryOrGoesToTheMap(int earlierEntries, bool rating)
    {
        // With two earlier entries this entry is the third, which shows the rating popup; with
        // none, the level goes to the map.
        GameDataManager.Instance.rateusCount = earlierEntries;
        var s = Dried();
        PickStyle(s, 5);
        Assert.Equal(4, Ticks);
        Assert.False(s.finishBtn.gameObject.activeSelf);
        OpenColours(s);
        s.ui.OnHairColorIconsClick(s.icons.Find("1"));
        CloseColours(s);
        Assert.Equal(5, Ticks);
        // The fifth tick unlocks map level 1, shows the finish button and plays the star effect at
        // its position.
        Assert.Equal(1, UnlockManager.instance.GetUnlockMapLevel());
        Assert.True(s.finishBtn.gameObject.activeSelf);
        Assert.True(s.mgr.m_starBlinkSmall.isPlaying);
        Assert.Equal(s.finishBtn.position, s.mgr.m_starBlinkSmall.transform.position);
        // Nothing appears at 0.8 seconds; by 2 seconds either the rating popup is up or the map
        // has loaded.
        Run(0.8f);
        Assert.Null(Find<RateUsPopUp>());
        Run(1.2f);
        Assert.Equal(rating, Find<RateUsPopUp>() != null);
        Assert.Equal(!rating, ActiveScene == "Map");
        if (rating)
        {
            Run(1f);
            // Rating records RateUsClicked and then leads to the map.
            Find<RateUsPopUp>().OnClickRateUs();
            Run(3f);
            Assert.Equal(1, PlayerPrefs.GetInt("RateUsClicked")); // read by the grade popup's rating check
            Assert.Equal("Map", ActiveScene);
        }
        NoScriptErrors();
    }

    [Fact]
    public void TicksCountOncePerToolAndTheLevelFinishesOnlyAtExactlyItsCount()
    {
        var s = Enter();
        var tc = TickController.Instance;
        Transform[] tools = { s.foamClean, s.hufasuClean, s.dray, s.style, s.colour, s.foam };
        // Two AddTo calls and a MarkTo on the same tool count once and leave a single tick copy.
        tc.AddTo(tools[0]); tc.AddTo(tools[0]); tc.MarkTo(tools[0]);
        Assert.Equal(1, Ticks);
        Assert.Single(tools[0].GetComponentsInChildren<Transform>(true), t => t.name == "Tick(Clone)");
        for (int i = 1; i < 4; i++) { tc.AddTo(tools[i]); Assert.False(s.mgr.CheckLevelFinish()); }
        // MarkTo counts a tool without placing a tick on it, and that fifth count finishes the
        // level.
        tc.MarkTo(tools[4]);
        Assert.False(Ticked(tools[4]));
        Assert.True(s.mgr.CheckLevelFinish());
        // A sixth count makes CheckLevelFinish false again, so only exactly five finishes.
        tc.AddTo(tools[5]);
        Assert.False(s.mgr.CheckLevelFinish());
        Assert.Equal(6, Ticks);
        NoScriptErrors();
    }

    [Fact]
    public void TheUnlockContentEventUnlocksTheColourIcons()
    {
        var s = Enter();
        // Dispatching the event is expected to hide the Lock child on every colour icon, including
        // inactive ones.
        Messenger.DispatchEvent("event_unlock_content");
        Assert.All(s.icons.GetComponentsInChildren<ToolIconButton>(true), b => Assert.False(b.lockIcon.activeSelf));
        NoScriptErrors();
    }
}
