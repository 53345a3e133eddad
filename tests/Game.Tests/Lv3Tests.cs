// Lv3, the makeup level (issue 10): each job through the scene's and the popups' own classes.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class Lv3Tests : GameTest
{
    /// <summary>
    /// The grey the level gives a locked slot's Target image; the tests compare it exactly, so
    /// every channel has to match the level's own value.
    /// </summary>
    static readonly Color Grey = new Color(0.47058824f, 0.47058824f, 0.47058824f, 1f);
    static readonly BasePageManager.AssetPath Streaming = BasePageManager.AssetPath.StreamingAssets;

    // What the Lv3 scene holds. tools: eyebrow, eye, lip, blush, earring (the side bar's order).
    class Scene { public Lv3Manager mgr; public Lv3ViewController view; public Lv3UIController ui; public Transform[] tools; public Transform finishBtn; }

    /// <summary>
    /// Icons are added in the order given, so GetChild(0) is the first name; the tests read an
    /// icon's name as the sprite number they expect, e.g. the eyebrow bar's "2" gives
    /// Lv3/eyebrow/2.png.
    /// </summary>
    static RectTransform Bar(string name, Transform parent, params string[] icons) { var b = Rect(name, parent); foreach (var i in icons) Rect(i, b); return b; }
    static SpriteRenderer Sr(string name, Transform parent = null) => Add<SpriteRenderer>(name, parent);
    /// <summary>
    /// The Target image's colour is how a slot shows locked (Grey) or open (white).
    /// </summary>
    static Image Target(Transform tool) => tool.Find("Target").GetComponent<Image>();
    /// <summary>
    /// A slot's input is either a UGUIDrag or a UITouchScale; the tests read its enabled flag as
    /// whether the slot is open to the player.
    /// </summary>
    static Behaviour Touch(Transform tool) => (Behaviour)tool.GetComponent<UGUIDrag>() ?? tool.GetComponent<UITouchScale>();
    /// <summary>
    /// Relies on the camera tagged MainCamera that Lv3 creates; DragTo steers the pointer to this
    /// point.
    /// </summary>
    static Vector2 ScreenOf(Vector3 world) => Camera.main.WorldToScreenPoint(world);
    /// <summary>
    /// Null when the renderer has no sprite, so an assert on .name throws rather than matching by
    /// chance.
    /// </summary>
    static Texture Tex(SpriteRenderer sr) => sr.sprite ? sr.sprite.texture : null;

    // The middle pixel of a painter's canvas, read back as the game reads a render texture.
    static Color32 Middle(RenderTexturePainter painter)
    {
        // ReadPixels copies from whichever render texture is active, so the painter's canvas is
        // made active first.
        var rt = RenderTexture.active = painter.renderTexture;
        var t = new Texture2D(rt.width, rt.height); t.ReadPixels(new UnityEngine.Rect(0, 0, rt.width, rt.height), 0, 0);
        // Put back to null so later rendering and reads go to the screen again.
        RenderTexture.active = null;
        // Integer halves: an odd size rounds down, so a width of 255 reads column 127.
        return t.GetPixel(rt.width / 2, rt.height / 2);
    }

    static bool Ticked(Transform t)
    {
        // Tick prefab instances are children of the ticked tool, named Tick(Clone), so a name
        // prefix finds them.
        for (int i = 0; i < t.childCount; i++) if (t.GetChild(i).name.StartsWith("Tick")) return true;
        return false;
    }

    // A side bar tool at screen (x, y): a Target image and its input (UGUIDrag moving itself, or UITouchScale).
    static Transform Tool(string name, Transform parent, float x, float y, bool drag)
    {
        // Positions are local to the side bar, so Lv3 places its five slots 120 apart, from y 650
        // down to 170.
        var t = Rect(name, parent); t.localPosition = new Vector3(x, y, 0);
        Rect("Target", t).gameObject.AddComponent<Image>();
        // A drag tool drags its own transform, so the whole tool, Target included, follows the
        // pointer; a touch tool only responds to taps.
        if (drag) t.gameObject.AddComponent<UGUIDrag>().dragTarget = t; else t.gameObject.AddComponent<UITouchScale>();
        return t;
    }

    // A drag tool's collision trigger over the given world colliders.
    static CollisionTriggerTool Trigger(Transform tool, UnityAction<CollisionTriggerTool> start, UnityAction<CollisionTriggerTool> hover, UnityAction<CollisionTriggerTool> end, params Collider2D[] zones)
    {
        // drager ties the trigger to the drag that moves this tool; colliders are the world zones
        // it reacts to.
        var c = tool.gameObject.AddComponent<CollisionTriggerTool>();
        c.drager = tool.GetComponent<UGUIDrag>(); c.colliders = zones;
        // Start and end are optional because lip and blush react only on hover; hover is added in
        // every case.
        if (start != null) c.onStart.AddListener(start);
        c.onHover.AddListener(hover);
        if (end != null) c.onEnd.AddListener(end);
        return c;
    }

    // A world zone with a sprite and collider at local (x, y), holding four corner points in child order.
    static BoxCollider2D Zone(string name, float x, float y, Transform parent = null)
    {
        // (x, y) is local to parent, or world when parent is null; the sprite renderer is what a
        // wipe fades, read back through its colour's alpha.
        var z = Go(name, parent); z.transform.localPosition = new Vector3(x, y, 0); z.AddComponent<SpriteRenderer>();
        // Top-left, top-right, bottom-right, bottom-left of a 0.8 x 0.6 box: for a zone at (2, 0)
        // they sit at (1.6, 0.3), (2.4, 0.3), (2.4, -0.3) and (1.6, -0.3).
        var corners = new[] { new Vector3(-0.4f, 0.3f), new Vector3(0.4f, 0.3f), new Vector3(0.4f, -0.3f), new Vector3(-0.4f, -0.3f) };
        for (int i = 0; i < 4; i++) Go("p" + i, z.transform).transform.localPosition = corners[i];
        // Added last and returned, so callers pass it straight into Trigger's zones.
        return z.AddComponent<BoxCollider2D>();
    }

    // Presses the tool, drags it onto world, holds it there for hold seconds, releases and waits for it to return.
    static void DragTo(Transform tool, Vector3 world, float hold = 0f)
    {
        // The start is the tool's transform position used as a pointer position; the end is the
        // world point projected through the main camera.
        Vector2 from = tool.position, to = ScreenOf(world);
        Input.SetPointer(from); Input.PressPointer(); Engine.Step();
        // Ten frames of equal steps: step i puts the pointer i/10 of the way, so i = 5 is halfway
        // and i = 10 is on the target.
        for (int i = 1; i <= 10; i++) { Input.SetPointer(Vector2.Lerp(from, to, i / 10f)); Engine.Step(); }
        // The hold keeps the tool over the zone so hover jobs such as a wipe can progress; with 0
        // it releases at once.
        Run(hold);
        // Only one frame runs after release; callers run the frames in which the tool goes back.
        Input.ReleasePointer(); Engine.Step();
    }

    /// <summary>
    /// Both popup prefabs in these tests get their mask and container from here.
    /// </summary>
    static void PopupParts(BasePopUp p, GameObject g)
    {
        p.mask = Rect("Mask", g.transform).gameObject.AddComponent<Image>();
        p.container = Rect("Container", g.transform);
    }

    static Scene Lv3(int model = 1)
    {
        // Set before any scene object exists; model 2 gives the Model/half/2/ paths the entry test
        // checks.
        GameDataManager.Instance.modelIndex = model;
        // The tag lets Camera.main find it for ScreenOf; at z -10 it sits in front of the z = 0
        // sprites.
        Go("Main Camera", null, "MainCamera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        var canvas = Canvas();
        // An empty Tick prefab: Ticked recognises its clones by name.
        Prefab("Tick", g => { });
        Prefab("BlockLayer2", g => g.AddComponent<BlockLayer>());
        // The lock overlay; the store it opens belongs to the shared frame and stays shut here.
        Prefab("IapPopup", g => { g.AddComponent<IapPopup>(); g.SetActive(false); });
        // Only what the lock controller uses is built: a mask, a lock button with a touch scale
        // and an inner image, and a map button.
        Prefab("SceneLocked", g =>
        {
            var c = g.AddComponent<ScenLockedController>();
            c.mask = Rect("Mask", g.transform).gameObject.AddComponent<Image>();
            c.lockBtn = Rect("Lock", g.transform); c.lockBtn.gameObject.AddComponent<UITouchScale>(); Rect("Image", c.lockBtn);
            c.mapBtn = Rect("Map", g.transform); c.mapBtn.gameObject.AddComponent<Button>();
        });

        var s = new Scene();
        // View and UI point at each other before the manager wakes, so either can call the other
        // from the first frame.
        var view = s.view = Add<Lv3ViewController>("View");
        var ui = s.ui = Add<Lv3UIController>("UI", canvas);
        view.m_dressupUI = ui; ui.m_dressupView = view;
        // The dressup container sits inside the scale container; the capture test checks both the
        // scale and this parenting after saving.
        var scale = view.m_scaleContainer = Go("Scale").transform;
        var dress = view.m_dressupContainer = Go("Dressup", scale).transform;
        view.m_eyebrow = Sr("eyebrow", dress); view.m_lip = Sr("lip", dress); view.m_blush = Sr("blush", dress); view.m_earring = Sr("earring", dress);
        view.m_eye = Sr("eye", dress); view.m_eyeshadow = Sr("eyeshadow", dress); view.m_eyeline = Sr("eyeline", dress);
        view.m_necklaceContainer = Go("Necklaces", dress).transform;
        view.m_popgameLeftEye = Sr("leftEye", dress); view.m_popgameRightEye = Sr("rightEye", dress);
        view.m_popgameLeftEyelash = Sr("leftLash", dress); view.m_popgameRightEyelash = Sr("rightLash", dress);
        // These two painters receive the eye popup's painted source texture when the popup closes
        // finished.
        view.m_popgameLeftEyeshadow = Add<RenderTexturePainter>("leftShadow", dress); view.m_popgameRightEyeshadow = Add<RenderTexturePainter>("rightShadow", dress);
        // The capture zone: r1..r2 spans 7.68 units (100 px a unit), p1..p2 a 2 x 2 unit box.
        var zone = view.m_dressupSaveImageZone = Go("SaveZone").transform;
        // At 100 px a unit, the p1..p2 box is 200 x 200 px, the size the fifth-tick test reads
        // back from lv3_makeup.
        Go("r1", zone).transform.position = new Vector3(-3.84f, -5f, 0); Go("r2", zone).transform.position = new Vector3(3.84f, -5f, 0);
        Go("p1", zone).transform.position = new Vector3(-1f, 1f, 0); Go("p2", zone).transform.position = new Vector3(1f, -1f, 0);

        var side = ui.m_toolSideBar = Rect("SideBar", canvas);
        // The array order is the slot index every test uses: 0 eyebrow, 1 eye, 2 lip, 3 blush, 4
        // earring; only lip and blush drag.
        s.tools = ui.m_sidebarTools = new[] { Tool("Eyebrow", side, 80, 650, false), Tool("Eye", side, 80, 530, false), Tool("Lip", side, 80, 410, true), Tool("Blush", side, 80, 290, true), Tool("Earring", side, 80, 170, false) };
        ui.m_sideBar2nd = Rect("SideBar2nd", canvas); ui.m_sideBar2ndContent = Rect("Content", ui.m_sideBar2nd);
        var close = ui.m_sideBar2ndClose = Rect("Close", canvas); Rect("Image", close); Rect("OK", close);
        // Each bar has one icon named after the sprite number the tests expect: eyebrow 2, lip 3,
        // blush 4, earring 5.
        ui.m_Lv3EyebrowIcons = Bar("EyebrowIcons", ui.transform, "2"); ui.m_Lv3LipIcons = Bar("LipIcons", ui.transform, "3");
        ui.m_Lv3BlushIcons = Bar("BlushIcons", ui.transform, "4"); ui.m_Lv3EarringIcons = Bar("EarringIcons", ui.transform, "5");
        var menu = Rect("MenuList", canvas); ui.m_menuList = menu;
        // Created hidden; the fifth-tick test expects it shown with the star particles moved onto
        // it.
        s.finishBtn = menu.gameObject.AddComponent<MenuListController>().m_finishBtn = Rect("Finish", menu);
        s.finishBtn.localPosition = new Vector3(900, 700, 0); s.finishBtn.gameObject.SetActive(false);

        // The manager wakes with its inspector values already set, as a scene object does.
        var go = Go("Lv3Manager"); go.SetActive(false);
        var m = s.mgr = go.AddComponent<Lv3Manager>();
        m.preLoadTextures = new[] { new BasePageManager.Asset { path = "Lv3/bg.png", folder = Streaming } };
        // The manager's own renderers for the base face, model, closed eyes and hair, apart from
        // the view's makeup renderers.
        m.m_bg = Sr("bg"); m.m_model = Sr("model"); m.m_eyebrow = Sr("brow0"); m.m_eye = Sr("eye0"); m.m_closeEye1 = Sr("closed1"); m.m_closeEye2 = Sr("closed2"); m.m_hair = Sr("hair");
        m.m_starBlinkSmall = Go("Stars").AddComponent<ParticleSystem>();
        m.viewController = view; m.uiController = ui;
        // Awake runs only now, with every field above assigned.
        go.SetActive(true);
        return s;
    }

    // Picks the bar's first icon, then closes the bar, as the player does.
    static void PickAndClose(Scene s, RectTransform bar, System.Action<Transform> pick)
    {
        // 1.5 s lets the second bar come in, so the icon bar is already in its content before the
        // pick.
        Run(1.5f);
        Assert.Same(s.ui.m_sideBar2ndContent, bar.parent);
        // The handler gets the icon transform itself, as an icon click passes it; closing
        // afterwards is what ticks.
        pick(bar.GetChild(0)); Run(0.3f);
        s.ui.HideSideBar2nd(); Run(1f);
    }

    [Fact]
    public void EntryLoadsTheModelAndTheTintedLv1HairGreysSlotsOneToFourAndChecksTheModelsLockAfterTwoSeconds()
    {
        // The Lv1 hair choice is read from PlayerPrefs: index 3 gives Lv1/hair/3.png and colour
        // index 2 the tint GetHairColor(2).
        PlayerPrefs.SetInt("Hair_index", 3); PlayerPrefs.SetInt("Hair_color_index", 2);
        var s = Lv3(2);
        // At 1.8 s the art is loaded but the lock check has not run; the next 0.4 s passes the
        // two-second mark.
        Run(1.8f);
        Assert.Equal("Model/half/2/model.png", Tex(s.mgr.m_model).name);
        Assert.Equal("Model/half/2/closedeye_1.png", Tex(s.mgr.m_closeEye1).name);
        Assert.Equal("Lv1/hair/3.png", Tex(s.mgr.m_hair).name);
        Assert.Equal(ConfigGameColor.Instance.GetHairColor(2), s.mgr.m_hair.color);
        Assert.Equal(Color.white, Target(s.tools[0]).color);
        // Slots 1 to 4 start grey with their input off; only the eyebrow slot starts white.
        for (int i = 1; i < 5; i++) { Assert.Equal(Grey, Target(s.tools[i]).color); Assert.False(Touch(s.tools[i]).enabled); }
        Assert.Null(Find<ScenLockedController>());
        Run(0.4f);
        // The lock id carries the model index chosen above.
        Assert.Equal("scene_lock_3_2", Find<ScenLockedController>().unlockId);
        NoScriptErrors();
    }

    [Fact]
    public void EyebrowIconLoadsItsSpriteAndClosingTheBarTicksAndOpensTheEyeSlot()
    {
        // 2.5 s gets past entry and the lock check before the player acts.
        var s = Lv3(); Run(2.5f);
        s.ui.OnEyebrowToolClick();
        PickAndClose(s, s.ui.m_Lv3EyebrowIcons, s.ui.OnEyebrowIconsClick);
        Assert.Equal("Lv3/eyebrow/2.png", Tex(s.view.m_eyebrow).name);
        // One tick in total, as no other slot is done.
        Assert.Equal(1, TickController.Instance.GetCount());
        Assert.True(Ticked(s.tools[0]));
        Assert.False(Touch(s.tools[0]).enabled);
        Assert.True(Touch(s.tools[1]).enabled); Assert.Equal(Color.white, Target(s.tools[1]).color);
        NoScriptErrors();
    }

    // The eye makeup popup (its art under MC/EyeMakeupPopGame), opened from the eye slot once that slot is open.
    EyeMakeupPopGame OpenEyePopup(Scene s)
    {
        // Root of the popup's art; the expected file numbers come from icon names under it.
        const string mc = "MC/EyeMakeupPopGame/";
        Prefab("EyeMakeupPopGame", g =>
        {
            var p = g.AddComponent<EyeMakeupPopGame>(); PopupParts(p, g);
            // Only eyeshadow/1.png is preloaded; shadows 2 and 3 are the files the eye test writes
            // with Art.
            p.preLoadTextures = new[] { new BasePageManager.Asset { path = mc + "eyeshadow/1.png", folder = Streaming, type = BasePageManager.AssetType.Texture2D } };
            var c = p.container;
            p.secondContent = Rect("Second", c);
            // The shadow bar's children are 3, 0, 2 in that order, so GetChild(0) is 3 and
            // GetChild(2) is 2.
            p.m_eyeIcons = Bar("EyeIcons", c, "2"); p.m_eyeshadowIcons = Bar("ShadowIcons", c, "3", "0", "2"); p.m_eyelashIcons = Bar("LashIcons", c, "1");
            p.m_eye = Sr("Eye", c); p.m_eyelash = Sr("Lash", c);
            p.m_model = Rect("Model", c).gameObject.AddComponent<Image>(); p.m_eyebrow = Rect("Brow", c).gameObject.AddComponent<Image>();
            // A 2 x 2 collider at the origin is the paint area; dragging the brush to Vector3.zero
            // paints its middle, the pixel Middle reads.
            var paint = Go("Paint", c); paint.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
            p.m_paintCanvas = p.m_eyeShadowPaint = paint.AddComponent<RenderTexturePainter>();
            p.m_eyeshadowTool = Tool("Brush", c, 300, 300, true);
            // The checker watches the same canvas the brush paints on, and the scribble tool
            // reports to that checker.
            var check = p.m_eyeshadowTool.gameObject.AddComponent<PaintCompleteChecker>(); check.painter = p.m_paintCanvas;
            p.m_eyeshadowTool.gameObject.AddComponent<ScribbleTool>().check = check;
            // CloseImage shows while parts are missing; OKImage starts hidden and shows once every
            // part is chosen.
            p.m_closeCloseImage = Rect("CloseImage", c); p.m_closeOKImage = Rect("OKImage", c); p.m_closeOKImage.gameObject.SetActive(false);
        });
        Run(2.5f);
        // ActiveTools takes the 1-based step, so 2 opens tools[1], the eye slot the popup is
        // opened from.
        s.ui.ActiveTools(true, 2);
        s.view.OnEyeToolClick(s.tools[1]);
        Run(2.5f);
        return Find<EyeMakeupPopGame>();
    }

    [Fact]
    public void EyeMakeupPopupPicksEyeballShadowAndLashAndClosingCopiesThemOntoBothEyesTicksAndOpensTheLipSlot()
    {
        var s = Lv3();
        // Two clearly different colours, so each paint pass is told apart at the canvas middle.
        Color32 blue = new Color32(60, 120, 220, 255), rose = new Color32(200, 40, 90, 255);
        Art("MC/EyeMakeupPopGame/eyeshadow/2.png", 4, blue); Art("MC/EyeMakeupPopGame/eyeshadow/3.png", 4, rose);
        var p = OpenEyePopup(s);
        Assert.Same(p.secondContent, p.m_eyeIcons.parent);
        p.OnEyeIconsClick(p.m_eyeIcons.GetChild(0));
        // Bench 2 is the eyeshadow page; 0.6 s lets its bar come in.
        p.OnBenchClick(2); Run(0.6f);
        // Icon 2 paints blue, then icon 0 (file 3) paints rose over it, so the middle pixel
        // follows the latest choice.
        foreach (var (icon, colour) in new[] { (2, blue), (0, rose) })
        {
            p.OnEyeshadowIconsClick(p.m_eyeshadowIcons.GetChild(icon)); Run(0.1f);
            // The 0.2 s hold paints; the 0.5 s after release lets the brush settle before reading.
            DragTo(p.m_eyeshadowTool, Vector3.zero, 0.2f); Run(0.5f);
            Assert.Equal(colour, Middle(p.m_paintCanvas));
        }
        Assert.True(p.m_eyeshadowTool.GetComponent<PaintCompleteChecker>().Progress > 0);
        Assert.Equal("MC/EyeMakeupPopGame/eyeshadow/3.png", p.m_eyeshadowTool.GetComponent<ScribbleTool>().sourceTex.name);
        // Bench 3 is the lash page; with eyeball, shadow and lash all chosen the popup sets
        // m_finishAll and shows OK.
        p.OnBenchClick(3); p.OnEyelashIconsClick(p.m_eyelashIcons.GetChild(0)); Run(0.3f);
        Assert.True(p.m_finishAll); Assert.True(p.m_closeOKImage.gameObject.activeSelf);
        // Read before closing, because the popup is destroyed and the view has to hold these same
        // objects.
        Sprite eye = p.m_eye.sprite, lash = p.m_eyelash.sprite; var source = p.m_paintCanvas.sourceTexture;
        Assert.Equal("MC/EyeMakeupPopGame/eyeball/2.png", eye.texture.name);
        Assert.Equal("MC/EyeMakeupPopGame/eyelash/1.png", lash.texture.name);
        p.OnClickClose(); Run(2.5f);
        // Unity's bool conversion is false once the popup object is destroyed.
        Assert.False(p);
        var v = s.view;
        Assert.Same(eye, v.m_popgameLeftEye.sprite); Assert.Same(eye, v.m_popgameRightEye.sprite);
        Assert.Same(lash, v.m_popgameLeftEyelash.sprite); Assert.Same(lash, v.m_popgameRightEyelash.sprite);
        // Both eyes share the one source texture painted in the popup.
        Assert.All(new[] { v.m_popgameLeftEyeshadow, v.m_popgameRightEyeshadow }, e => Assert.Same(source, e.sourceTexture));
        Assert.True(Ticked(s.tools[1])); Assert.Equal(1, TickController.Instance.GetCount());
        Assert.False(Touch(s.tools[1]).enabled);
        Assert.True(Touch(s.tools[2]).enabled); Assert.Equal(Color.white, Target(s.tools[2]).color);
        NoScriptErrors();
    }

    [Theory]
    [InlineData(2, "Lv3/lip/3.png")]
    [InlineData(3, "Lv3/blush/4.png")]
    public void LipAndBlushToolTracesTheZonesPointsReturnsAndItsBarsIconTicksAndOpensTheNextSlot(int slot, string sprite)
    {
        var s = Lv3(); Run(2.5f);
        bool lip = slot == 2;
        var tool = s.tools[slot];
        // slot + 1 because ActiveTools takes the 1-based step: lip is slot 2, step 3; blush slot
        // 3, step 4.
        s.ui.ActiveTools(true, slot + 1);
        // At world (2, 0) the corners sit at x 1.6 and 2.4, y 0.3 and -0.3.
        var zone = Zone("Zone", 2f, 0f);
        Trigger(tool, null, lip ? s.view.OnLipToolHover : s.view.OnBlushToolHover, null, zone);
        var home = tool.localPosition;
        // No hold: touching the zone is enough to start the trace.
        DragTo(tool, zone.transform.position);
        var path = new List<Vector3>();
        // 115 frames, one position each, long enough for the tool to trace the corners and come
        // back.
        for (int i = 0; i < 115; i++) { Engine.Step(); path.Add(tool.position); }
        // Each corner must be passed within 0.05 units; the order is not checked.
        for (int i = 0; i < 4; i++) { var at = zone.transform.GetChild(i).position; Assert.Contains(path, q => Vector3.Distance(q, at) < 0.05f); }
        Assert.Equal(home, tool.localPosition);
        var bar = lip ? s.ui.m_Lv3LipIcons : s.ui.m_Lv3BlushIcons;
        PickAndClose(s, bar, lip ? s.ui.OnLipIconsClick : s.ui.OnBlushIconsClick);
        Assert.Equal(sprite, Tex(lip ? s.view.m_lip : s.view.m_blush).name);
        Assert.True(Ticked(tool)); Assert.Equal(1, TickController.Instance.GetCount());
        Assert.False(Touch(tool).enabled);
        // After lip the blush slot opens, after blush the earring.
        Assert.True(Touch(s.tools[slot + 1]).enabled); Assert.Equal(Color.white, Target(s.tools[slot + 1]).color);
        NoScriptErrors();
    }

    [Fact]
    public void EarringIconLoadsItsSpriteAndClosingTheBarTicks()
    {
        var s = Lv3(); Run(2.5f);
        // Step 5 opens the earring slot, tools[4], the last one, so there is no next slot to
        // check.
        s.ui.ActiveTools(true, 5);
        s.ui.OnEarringToolClick();
        PickAndClose(s, s.ui.m_Lv3EarringIcons, s.ui.OnEarringIconsClick);
        Assert.Equal("Lv3/earring/5.png", Tex(s.view.m_earring).name);
        Assert.True(Ticked(s.tools[4])); Assert.Equal(1, TickController.Instance.GetCount());
        Assert.False(Touch(s.tools[4]).enabled);
        NoScriptErrors();
    }

    [Fact]
    public void NecklacePopupTypeClothAndLaserWipesThenGemSideGemAndRopeAndOnCloseTheNecklaceMovesIntoTheScene()
    {
        var s = Lv3(); Run(2.5f);
        Prefab("Lv3PopupGame", g =>
        {
            var p = g.AddComponent<Lv3PopupGameController>(); PopupParts(p, g);
            var c = p.container;
            p.m_selectPop = Rect("Select", c); p.m_designView = Rect("Design", c);
            p.m_necklace = Go("Necklace", c).transform;
            // Four types named 1 to 4, each with a gem, rope, two side gems and the two wipe
            // zones.
            var types = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                var n = types[i] = Go((i + 1).ToString(), p.m_necklace).transform;
                Sr("zhubaoshi", n); Sr("rope", n); var side = Go("fubaoshi", n).transform; Sr("a", side); Sr("b", side);
                // dirty at local (1.5, 1), fracture at (-1.5, 1) in each type.
                Zone("dirty", 1.5f, 1f, n); Zone("fracture", -1.5f, 1f, n);
            }
            p.m_necklace1 = types[0]; p.m_necklace2 = types[1]; p.m_necklace3 = types[2]; p.m_necklace4 = types[3];
            p.m_sideBar = Rect("Bench", c); p.m_sideBar2nd = Rect("Bar2nd", c); p.m_sideBar2ndContent = Rect("Content", p.m_sideBar2nd);
            p.m_zhubaoshiIcons = Bar("Gems", c, "2"); p.m_fubaoshiIcons = Bar("SideGems", c, "1");
            // Only the type-2 rope bar has an icon, 3, since type 2 is the one chosen below.
            p.m_shengziIcons1 = Rect("Ropes1", c); p.m_shengziIcons2 = Bar("Ropes2", c, "3"); p.m_shengziIcons3 = Rect("Ropes3", c); p.m_shengziIcons4 = Rect("Ropes4", c);
            p.m_closeBtn = Rect("Close", c);
            // Gem, side gem and rope are touch tools, expected grey until both wipes are done.
            p.m_tool3 = Tool("Gem", p.m_sideBar, 400, 100, false); p.m_tool4 = Tool("SideGem", p.m_sideBar, 500, 100, false); p.m_tool5 = Tool("Rope", p.m_sideBar, 600, 100, false);
            var cloth = Tool("Cloth", p.m_sideBar, 700, 100, true); var laser = Tool("Laser", p.m_sideBar, 850, 100, true);
            // The cloth only reaches type 2's dirt and the laser only its fracture, matching
            // SelectType(2); the end lambdas drop the tool argument.
            Trigger(cloth, p.OnMabuToolStart, p.OnMabuToolHover, t => p.OnMabuToolEnd(), types[1].Find("dirty").GetComponent<BoxCollider2D>());
            Trigger(laser, p.OnJiguangqiangToolStart, p.OnJiguangqiangToolHover, t => p.OnJiguangqiangToolEnd(), types[1].Find("fracture").GetComponent<BoxCollider2D>());
            p.m_progressBar = Rect("Progress", c).gameObject.AddComponent<ProgressBar>();
            p.m_progressBar.bar = Rect("Fill", p.m_progressBar.transform); p.m_progressBar.bar.gameObject.AddComponent<Image>(); p.m_progressBar.lights = Rect("Lights", p.m_progressBar.transform);
        });
        // Added beside the five slots; the tick this tool gets is the only one in the test.
        var tool = Tool("NecklaceTool", s.ui.m_toolSideBar, 200, 650, false);
        s.ui.OnNecklaceToolClick(tool); Run(2f);
        var pop = Find<Lv3PopupGameController>();
        Assert.True(pop.m_selectPop.gameObject.activeSelf);
        // Type 2 selects m_necklace2, which is types[1].
        pop.SelectType(2); Run(0.5f);
        Assert.True(pop.m_designView.gameObject.activeSelf);
        Assert.Equal(Grey, Target(pop.m_tool3).color);
        var neck = pop.m_necklace2;
        SpriteRenderer dirty = neck.Find("dirty").GetComponent<SpriteRenderer>(), fracture = neck.Find("fracture").GetComponent<SpriteRenderer>();
        // A 2 s hold wipes the dirt below 0.1 alpha; the close button stays hidden until the
        // fracture is wiped as well.
        DragTo(pop.m_sideBar.Find("Cloth"), dirty.transform.position, 2f); Run(0.5f);
        Assert.True(dirty.color.a < 0.1f);
        Assert.False(pop.m_closeBtn.gameObject.activeSelf);
        DragTo(pop.m_sideBar.Find("Laser"), fracture.transform.position, 2f); Run(0.5f);
        Assert.True(fracture.color.a < 0.1f);
        Assert.True(pop.m_closeBtn.gameObject.activeSelf);
        // Both wipes done opens the three decoration tools.
        foreach (var t in new[] { pop.m_tool3, pop.m_tool4, pop.m_tool5 }) { Assert.True(Touch(t).enabled); Assert.Equal(Color.white, Target(t).color); }
        // Bench 3 brings the gem bar, whose one icon is 2.
        pop.OnBenchItemClick(3); Run(1f);
        Assert.Same(pop.m_sideBar2ndContent, pop.m_zhubaoshiIcons.parent);
        pop.OnZhubaoshiIconsClick(pop.m_zhubaoshiIcons.GetChild(0));
        // Picked straight from its bar without opening its page; both side-gem renderers get the
        // same sprite.
        pop.OnFubaoshiIconsClick(pop.m_fubaoshiIcons.GetChild(0));
        // Bench 5 brings the rope bar of the chosen type, m_shengziIcons2.
        pop.OnBenchItemClick(5); Run(1f);
        Assert.Same(pop.m_sideBar2ndContent, pop.m_shengziIcons2.parent);
        pop.OnShengziIconsClick(pop.m_shengziIcons2.GetChild(0)); Run(0.3f);
        Assert.Equal("Lv3/popup/zhubaoshi/2.png", Tex(neck.Find("zhubaoshi").GetComponent<SpriteRenderer>()).name);
        Assert.Equal("Lv3/popup/shengzi2/3.png", Tex(neck.Find("rope").GetComponent<SpriteRenderer>()).name);
        var sides = neck.Find("fubaoshi").GetComponentsInChildren<SpriteRenderer>();
        Assert.Equal("Lv3/popup/fubaoshi/1.png", Tex(sides[0]).name); Assert.Same(sides[0].sprite, sides[1].sprite);
        pop.OnClickClose(); Run(2.5f);
        Assert.False(pop);
        // On close the necklace moves under the view's necklace container and its wipe zones are
        // removed.
        Assert.Same(s.view.m_necklaceContainer, neck.parent);
        Assert.Null(neck.Find("dirty")); Assert.Null(neck.Find("fracture"));
        // In the scene the gem draws at order 27, above the rope at 26.
        Assert.Equal(27, neck.Find("zhubaoshi").GetComponent<SpriteRenderer>().sortingOrder);
        Assert.Equal(26, neck.Find("rope").GetComponent<SpriteRenderer>().sortingOrder);
        Assert.True(Ticked(tool)); Assert.Equal(1, TickController.Instance.GetCount());
        NoScriptErrors();
    }

    [Fact]
    public void OrnamentWipeFadesTheOrnamentAndFinishesWithATickOnceTheToolIsBack()
    {
        var s = Lv3(); Run(2.5f);
        // A free world zone at (-2, 1); the wipe fades its sprite.
        var ornament = Zone("Ornament", -2f, 1f);
        var tool = Tool("Fendi", s.ui.m_toolSideBar, 200, 530, true);
        Trigger(tool, s.view.OnFendiToolStart, s.view.OnFendiToolHover, t => s.view.OnFendiToolEnd(), ornament);
        // A 1 s hold is not enough to finish: no tick.
        DragTo(tool, ornament.transform.position, 1f);
        Assert.Equal(0, TickController.Instance.GetCount());
        // Another 2 s fades the sprite below 0.1 alpha, yet the tick waits until the tool is home.
        DragTo(tool, ornament.transform.position, 2f);
        Assert.True(ornament.GetComponent<SpriteRenderer>().color.a < 0.1f);
        Assert.Equal(0, TickController.Instance.GetCount());
        // Half a second later the tool is back, ticked, and its drag turned off.
        Run(0.5f);
        Assert.True(Ticked(tool)); Assert.Equal(1, TickController.Instance.GetCount());
        Assert.False(tool.GetComponent<UGUIDrag>().enabled);
        NoScriptErrors();
    }

    [Fact]
    public void FifthTickUnlocksMapLevelThreeShowsFinishAndSavesTheMakeupPictureForLv5()
    {
        var s = Lv3(); Run(2.5f);
        // Ticks on the first four slots make the earring pick the fifth.
        for (int i = 0; i < 4; i++) TickController.Instance.AddTo(s.tools[i]);
        // Saved to check that the capture puts the scale back.
        var scale = s.view.m_scaleContainer.localScale;
        // The red expected at the middle of the saved picture.
        Camera.main.backgroundColor = new Color(1, 0, 0, 1);
        // A capture-end listener renders blue into a temporary texture of the capture's size.
        Messenger.AddListener("event_capture_end", () => { var c = Go("Cam").AddComponent<Camera>(); c.backgroundColor = new Color(0, 0, 1, 1); c.targetTexture = RenderTexture.GetTemporary(768, 1024, 16, RenderTextureFormat.ARGB32); c.Render(); });
        s.ui.ActiveTools(true, 5);
        s.ui.OnEarringToolClick();
        PickAndClose(s, s.ui.m_Lv3EarringIcons, s.ui.OnEarringIconsClick);
        // Five ticks unlock map level 3.
        Assert.Equal(3, UnlockManager.instance.GetUnlockMapLevel());
        Assert.True(s.finishBtn.gameObject.activeSelf);
        Assert.True(s.mgr.m_starBlinkSmall.isPlaying);
        Assert.Equal(s.finishBtn.position, s.mgr.m_starBlinkSmall.transform.position);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "lv3_makeup.png")));
        Assert.Equal(scale, s.view.m_scaleContainer.localScale);
        Assert.Same(s.view.m_scaleContainer, s.view.m_dressupContainer.parent);
        Texture2D saved = null;
        // LoadLocalImage runs as a coroutine; 0.2 s lets it finish and set saved.
        s.view.StartCoroutine(PerformKit.LoadLocalImage("lv3_makeup", t => saved = t)); Run(0.2f);
        // 200 x 200 is the 2 x 2 unit p1..p2 box at 100 px a unit; pixel (100, 100) is its middle,
        // red from the main camera, not the listener's blue.
        Assert.Equal(200, saved.width); Assert.Equal(200, saved.height); Assert.Equal(new Color(1, 0, 0, 1), saved.GetPixel(100, 100));
        NoScriptErrors();
    }

    [Fact]
    public void ClosingABarWithoutAPickOrTheEyePopupUnfinishedNeitherTicksNorOpensTheNextSlot()
    {
        var s = Lv3();
        var p = OpenEyePopup(s);
        p.OnEyeIconsClick(p.m_eyeIcons.GetChild(0));
        p.OnBenchClick(2); Run(0.6f);
        p.OnEyeshadowIconsClick(p.m_eyeshadowIcons.GetChild(1)); // "0": no eyeshadow
        // Eyeball and lash are chosen but the shadow is not, so the popup is unfinished and keeps
        // CloseImage.
        p.OnBenchClick(3); p.OnEyelashIconsClick(p.m_eyelashIcons.GetChild(0)); Run(0.3f);
        Assert.False(p.m_finishAll); Assert.True(p.m_closeCloseImage.gameObject.activeSelf);
        // Closing unfinished copies nothing onto the eyes and leaves the eye slot unticked.
        p.OnClickClose(); Run(2.5f);
        Assert.Null(s.view.m_popgameLeftEye.sprite);
        Assert.False(Ticked(s.tools[1]));
        // The eyebrow bar opened and closed with no pick gives no tick and leaves the eyebrow slot
        // open.
        s.ui.OnEyebrowToolClick(); Run(1.5f);
        s.ui.HideSideBar2nd(); Run(1f);
        Assert.Equal(0, TickController.Instance.GetCount());
        Assert.True(Touch(s.tools[0]).enabled);
        // Lip stays locked: grey with its input off.
        Assert.Equal(Grey, Target(s.tools[2]).color); Assert.False(Touch(s.tools[2]).enabled);
        NoScriptErrors();
    }
}
