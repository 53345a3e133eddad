// Lv2 (spa) level: Lv2Manager, Lv2ViewController/BaseSpaView, Lv2UIController, the AncePopup and MaskSpaPopup.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds the level 2 scene by hand with Build, runs frames with Run and drives one
/// pointer through Press, Move and Release. It then asserts what the view and UI controllers left
/// behind: tool swaps, ticks, plate moves and popups.
/// </summary>
public class Lv2Tests : GameTest
{
    // No camera in this scene: screen pixels, UI and sprite world share one space.
    static readonly Vector2 Face = new Vector2(400, 400);
    /// <summary>
    /// The tint that the entry test expects on the Target image of every tool in m_inActiveTools
    /// while it is still locked.
    /// </summary>
    static readonly Color Grey = new Color(0.47058824f, 0.47058824f, 0.47058824f, 1f);

    /// <summary>
    /// Handles to what Build wires up, so tests can press, drag and inspect the pieces directly.
    /// </summary>
    class Lv2
    {
        public Lv2Manager man; public Lv2ViewController view; public Lv2UIController ui;
        /// <summary>
        /// Tool transforms on the side bar, plus scene sprites. The foam test checks dirty against
        /// null after the clean, which holds once Unity has destroyed it.
        /// </summary>
        public Transform bar, foam, foamClean, brow, ance, ance2, nose, mask, maskClean, eyeIcon, strip, dirty;
        public RectTransform plate;
        /// <summary>
        /// brows, spots and creams are rows of colliders. tips are the arrows bound to the spots.
        /// eyeTools are the two eye-mask tools, and eyePos the two eye places, in matching order.
        /// </summary>
        public Transform[] brows, spots, creams, tips, eyeTools, eyePos;
    }

    /// <summary>
    /// A BoxCollider2D of w by h is added only when w &gt; 0, so a sprite made with the defaults
    /// cannot be hit by collision tools. With on false, only the renderer is disabled and the
    /// object stays active.
    /// </summary>
    static SpriteRenderer Spr(string name, Transform parent, Vector2 pos, float w = 0, float h = 0, bool on = true)
    {
        var sr = Add<SpriteRenderer>(name, parent);
        sr.transform.position = pos;
        sr.enabled = on;
        if (w > 0) sr.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        return sr;
    }

    // A side-bar tool: its icon, a "Target" image that the drag moves, and the drag.
    static RectTransform Tool(string name, Transform parent, Vector2 local, bool active = true)
    {
        var t = Rect(name, parent);
        t.localPosition = local;
        t.gameObject.AddComponent<Image>();
        var target = Rect("Target", t);
        target.gameObject.AddComponent<Image>();
        t.gameObject.AddComponent<UGUIDrag>().dragTarget = target;
        t.gameObject.SetActive(active);
        return t;
    }

    /// <summary>
    /// Adds the tool behaviour to the tool's own object, next to its UGUIDrag, so the drag and the
    /// tool's events come from the same object.
    /// </summary>
    static T Events<T>(Transform t) where T : Component => t.gameObject.AddComponent<T>();

    /// <summary>
    /// Sprites are centred on at, with x offset (i - (n - 1) / 2) * gap. For n = 4 and gap = 40 the
    /// offsets are -60, -20, 20 and 60. Each sprite has a 30 by 30 collider and starts with its
    /// renderer off. The shared parent is what the collision tools get as collidersContainer.
    /// </summary>
    static Transform[] Row(string name, Vector2 at, int n, float gap, Action<Transform> each = null)
    {
        var c = Go(name).transform;
        c.position = at;
        // ToArray runs the selector at once and in index order, so a callback that counts a list,
        // like the tip one below, sees 0 to n-1.
        return Enumerable.Range(0, n).Select(i =>
        {
            var s = Spr(name + i, c, at + new Vector2((i - (n - 1) / 2f) * gap, 0), 30, 30, false).transform;
            each?.Invoke(s);
            return s;
        }).ToArray();
    }

    /// <summary>
    /// When unlocked is true, the unlock id for scene 2 and the current modelIndex is set before
    /// anything is built. The entry test passes false and expects a ScenLockedController carrying
    /// that id. The BlockLayer2 and Tick prefabs are registered for the level code; Ticked looks
    /// for Tick clones.
    /// </summary>
    static Lv2 Build(bool unlocked = true)
    {
        if (unlocked) UnlockManager.instance.SetItemUnLockStatus_after24h_withId("scene_lock_2_" + GameDataManager.Instance.modelIndex);
        Prefab("BlockLayer2", g => g.AddComponent<BlockLayer>());
        Prefab("Tick");
        var s = new Lv2();
        var canvas = Canvas();
        var mgo = Go("Lv2Manager");
        // The manager stays inactive until every reference is wired and is activated at the end of
        // Build. Unity defers Awake on an inactive object, so the manager never sees unset fields.
        mgo.SetActive(false);
        var m = s.man = mgo.AddComponent<Lv2Manager>();
        // The entry test finds five more paths under Model/half/<modelIndex>/ after Build, so the
        // level adds the model's own textures to this list.
        m.preLoadTextures = new[] { "Lv1/bg.png", "Model/half/hair0.png", "Lv2/dirty.png", "Lv2/mask.png", "Lv2/ui_hand.png" }
            .Select(p => new BasePageManager.Asset { path = p, folder = BasePageManager.AssetPath.StreamingAssets }).ToArray();
        m.m_starBlinkSmall = Add<ParticleSystem>("StarBlink");
        m.m_bg = Spr("Bg", null, Vector2.zero); m.m_hair0 = Spr("Hair", null, Face); m.m_model = Spr("Model", null, Face);
        m.m_eyebrow = Spr("Eyebrow", null, Face); m.m_eye = Spr("Eye", null, Face);
        m.m_closeEye1 = Spr("CloseEye1", null, Face); m.m_closeEye2 = Spr("CloseEye2", null, Face);
        m.m_closeEye1.gameObject.SetActive(false); m.m_closeEye2.gameObject.SetActive(false);
        m.m_dirty = Add<RenderTexturePainter>("DirtyPainter");
        // A 300 by 300 collider sits over the face. The one PaintCompleteChecker is handed to both
        // the scribble and the clean tool, so both measure the same painter.
        var maskPainter = m.m_mask = Spr("MaskPainter", null, Face, 300, 300).gameObject.AddComponent<RenderTexturePainter>();
        maskPainter.brushSize = 0.25f;
        var check = maskPainter.gameObject.AddComponent<PaintCompleteChecker>();
        check.painter = maskPainter;
        // The face collider is the area both foam tools paint over.
        var face = Spr("Face", null, Face, 300, 300).transform;

        var v = s.view = Add<Lv2ViewController>("View");
        var ui = s.ui = Rect("UI", canvas).gameObject.AddComponent<Lv2UIController>();
        // The manager, view and UI reference each other both ways; the handlers wired below reach
        // the UI through v.m_spaUI.
        m.viewController = v; m.uiController = ui; v.m_spaUI = ui; ui.m_spaView = v;
        v.m_closeEye1 = m.m_closeEye1.transform; v.m_closeEye2 = m.m_closeEye2.transform;
        s.dirty = v.m_dirty = Spr("Dirt", null, Face).transform;
        v.m_freckle = Spr("Freckle", null, Face);
        v.m_maskPainter = maskPainter;
        // The eye blacks sit at the same x as the eyePos places. The eye test expects both to go
        // inactive once both masks are placed.
        v.m_eyeblacks = new[] { Spr("EyeBlackL", null, new Vector2(340, 440)).transform, Spr("EyeBlackR", null, new Vector2(460, 440)).transform };
        v.m_bowlTip = Add<FingerMoveTipController>("BowlTip");

        var plate = s.plate = ui.m_plate = Rect("Plate", canvas);
        // The plate rests at anchored x 710. The nose and eye tests expect it to slide to 250
        // while a drop is due, then back to 710.
        plate.anchoredPosition = new Vector2(710, 150);
        m.m_plate = plate.gameObject.AddComponent<Image>();
        // The plate's collider is the drop target for both the nose strip and the eye masks
        // (plateCol).
        plate.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(200, 150);
        v.m_toolEndPlatePos = Rect("EndPos", plate);
        var plateCol = plate.GetComponent<Collider2D>();

        var pb = ui.m_progressBar = Rect("ProgressBar", canvas).gameObject.AddComponent<ProgressBar>();
        pb.transform.position = new Vector2(512, 740);
        pb.bar = Rect("Bar", pb.transform); pb.bar.gameObject.AddComponent<Image>();
        pb.lights = Rect("Lights", pb.transform);
        var menu = Rect("MenuList", canvas).gameObject.AddComponent<MenuListController>();
        menu.m_finishBtn = Rect("FinishBtn", menu.transform);
        menu.m_finishBtn.gameObject.SetActive(false);
        ui.m_menuList = menu.transform;
        ui.m_sideBar2nd = Rect("SideBar2nd", canvas);
        ui.m_sideBar2nd.position = new Vector2(80, 160);
        ui.m_sideBar2ndContent = Rect("Content", ui.m_sideBar2nd);
        ui.m_sideBar2ndClose = Rect("Close", ui.m_sideBar2nd); Rect("Image", ui.m_sideBar2ndClose); Rect("OK", ui.m_sideBar2ndClose);
        // The icon bar starts inactive under the UI. The eye test expects it to be moved into
        // SideBar2nd's Content and shown.
        var eyeBar = ui.m_Lv2EyemaskIcons = Rect("EyemaskIcons", ui.transform);
        eyeBar.gameObject.SetActive(false);

        // The side bar and its tools, in order; swapped-in tools sit inactive beside the ones they replace.
        var bar = s.bar = ui.m_toolSideBar = Rect("SideBar", canvas);
        // Tools sit at local y 300, 180, 60, -60, -180 and -300. The entry test expects foam at
        // local x -100 at 0.9 s and at 0 by 1.9 s, which is why the other tests first run 2.5 s.
        bar.position = new Vector2(950, 384);
        s.foam = Tool("Tool_foam", bar, new Vector2(0, 300));
        var foam = Events<FoamTool>(s.foam); foam.area = face;
        // The onEnd listener drops the event argument because OnFoamToolEnd takes none.
        foam.onStart.AddListener(v.OnFoamToolStart); foam.onEnd.AddListener(_ => v.OnFoamToolEnd());
        foam.onProgress.AddListener(v.OnFoamToolProgress); foam.onComplete.AddListener(v.OnFoamToolComplete);
        // foamClean starts inactive in foam's place. The foam test expects the swap after foam
        // completes.
        s.foamClean = Tool("Tool_foamClean", bar, new Vector2(0, 300), false);
        Rect("Normal", s.foamClean);
        var clean = Events<FoamCleanTool>(s.foamClean); clean.area = face;
        clean.onStart.AddListener(v.OnFoamCleanToolStart); clean.onEnd.AddListener(v.OnFoamCleanToolEnd);
        clean.onProgress.AddListener(v.OnFoamCleanToolProgress); clean.onComplete.AddListener(v.OnFoamCleanToolComplete);

        s.brow = Tool("Tool_brow", bar, new Vector2(0, 180));
        // Four brows at (400, 520), 40 apart, with x from 340 to 460. Their renderers are turned
        // on here because Row leaves them off.
        s.brows = Row("Brow", new Vector2(400, 520), 4, 40);
        foreach (var b in s.brows) b.GetComponent<SpriteRenderer>().enabled = true;
        // Passing the row's parent lets the tool collect every brow collider from it.
        var brow = Events<CollisionTriggerTool>(s.brow); brow.collidersContainer = s.brows[0].parent;
        brow.onStart.AddListener(v.OnMessyBrowDropToolStart); brow.onHover.AddListener(v.OnMessyBrowDropToolHover);
        brow.onEnd.AddListener(_ => v.OnMessyBrowDropToolEnd());

        s.ance = Tool("Tool_ance", bar, new Vector2(0, 60));
        var tips = new List<Transform>();
        // Each spot gets a hidden finish sprite and an ArrowController tip bound to it. The acne
        // test expects every tip to have finish set during the drag and cleared after.
        s.spots = Row("Spot", new Vector2(400, 340), 3, 80, t =>
        {
            Spr("finish", t, t.position, 0, 0, false);
            var tip = Add<ArrowController>("Tip" + tips.Count, t).transform;
            tips.Add(tip);
            t.gameObject.AddComponent<GameObjectBindingTip>().m_tip = tip;
        });
        s.tips = tips.ToArray();
        var ance = Events<CollisionTriggerTool>(s.ance); ance.collidersContainer = s.spots[0].parent; ance.draggingTips = s.tips;
        ance.onStart.AddListener(v.OnAnceTool2Start); ance.onHover.AddListener(v.OnAnceTool2Hover); ance.onEnd.AddListener(_ => v.OnAnceTool2End());
        s.ance2 = Tool("Tool_ance2", bar, new Vector2(0, 60), false);
        // The creams lie over the spots. Their finish sprites start visible and are expected to
        // fade to alpha 0.
        s.creams = Row("Cream", new Vector2(400, 340), 3, 80, t => Spr("finish", t, t.position));
        var cream = Events<CollisionTriggerTool>(s.ance2); cream.collidersContainer = s.creams[0].parent;
        cream.onStart.AddListener(v.OnAnceCreamToolStart); cream.onHover.AddListener(v.OnAnceCreamToolHover); cream.onEnd.AddListener(_ => v.OnAnceCreamToolEnd());

        s.nose = Tool("Tool_nose", bar, new Vector2(0, -60));
        // The strip has a 60 by 30 collider, which is the nose tool's only target, and its
        // renderer stays off until the tool is dropped on it.
        var strip = Spr("NoseStrip", null, new Vector2(400, 430), 60, 30, false);
        s.strip = v.m_NoseTools = strip.transform;
        // Four inactive children named 2 to 5. After the peel, the nose test expects the one named
        // 5 to be active.
        for (int i = 2; i <= 5; i++) Spr(i.ToString(), strip.transform, strip.transform.position).gameObject.SetActive(false);
        // The drag and the peel trigger both start disabled. The test expects both enabled once
        // the progress bar has run and the plate has reached 250.
        strip.gameObject.AddComponent<SpriteDrag>().enabled = false;
        var peel = strip.gameObject.AddComponent<SpriteCollisionTriggerTool>();
        peel.enabled = false; peel.colliders = new[] { plateCol };
        peel.onStart.AddListener(v.OnNoseDragToolStart); peel.onHover.AddListener(v.OnNoseDragToolHoverPlate); peel.onEnd.AddListener(v.OnNoseDragToolEnd);
        // The nose dirt sits at the strip and is expected to be hidden after the peel.
        v.m_noseDirty = Spr("NoseDirt", null, strip.transform.position).transform;
        var nose = Events<CollisionTriggerTool>(s.nose); nose.colliders = new[] { strip.GetComponent<Collider2D>() };
        nose.onStart.AddListener(v.OnNoseToolStart); nose.onHover.AddListener(v.OnNoseToolHover); nose.onEnd.AddListener(_ => v.OnNoseToolEnd());

        // The mask is a touch tool that becomes a drag tool once its popup has closed.
        s.mask = Tool("Tool_mask", bar, new Vector2(0, -180));
        // Until its popup closes, the mask cannot be dragged and its Target is hidden. After the
        // close, the test expects UGUIDrag and ScribbleTool on, Target shown and UITouchScale off.
        s.mask.GetComponent<UGUIDrag>().enabled = false;
        s.mask.Find("Target").gameObject.SetActive(false);
        s.mask.gameObject.AddComponent<UITouchScale>().onTouchDown.AddListener(v.OnMaskToolTouchDown);
        var scr = Events<ScribbleTool>(s.mask); scr.enabled = false; scr.check = check;
        scr.onStart.AddListener(v.OnMaskToolStart); scr.onEnd.AddListener(_ => v.OnMaskToolEnd());
        scr.onProgress.AddListener(v.OnMaskToolProgress); scr.onComplete.AddListener(v.OnMaskToolComplete);
        s.maskClean = Tool("Tool_maskClean", bar, new Vector2(0, -180), false);
        Rect("Normal", s.maskClean);
        var mclean = Events<ScribbleCleanTool>(s.maskClean); mclean.check = check;
        mclean.onStart.AddListener(v.OnMaskCleanToolStart); mclean.onEnd.AddListener(v.OnMaskCleanToolEnd);
        mclean.onProgress.AddListener(v.OnMaskCleanToolProgress); mclean.onComplete.AddListener(v.OnMaskCleanToolComplete);

        // Eye masks: an icon, two mask tools named by their image, and a place on each eye holding a slot.
        s.eyeIcon = Rect("Tool_eyemask", bar);
        s.eyeIcon.localPosition = new Vector2(0, -300);
        s.eyeIcon.gameObject.AddComponent<Image>();
        // The touch event passes the touched object, and the view wants its transform.
        s.eyeIcon.gameObject.AddComponent<UITouchScale>().onTouchDown.AddListener(t => v.OnEyeMaskToolClick(t.transform));
        // Eye places at x 340 and 460, y 440, each with a 60 by 40 collider and a renderer that
        // starts off. Each can be dragged onto the plate and has a slot child whose collider is
        // the eye tools' target.
        s.eyePos = new[] { 340f, 460f }.Select(x =>
        {
            var p = Spr("EyeMaskPos", null, new Vector2(x, 440), 60, 40, false).transform;
            p.gameObject.AddComponent<SpriteDrag>();
            var d = p.gameObject.AddComponent<SpriteCollisionTriggerTool>();
            d.colliders = new[] { plateCol };
            d.onHover.AddListener(v.OnEyeMaskDragToolHoverPlate);
            Spr("slot", p, p.position).gameObject.AddComponent<BoxCollider2D>().size = new Vector2(60, 40);
            return p;
        }).ToArray();
        // The two eye tools sit inside the icon bar at local y -60 and 60, from i * 120 - 60. Both
        // take both slots as colliders, so either tool can land on either eye.
        s.eyeTools = new[] { 0, 1 }.Select(i =>
        {
            var t = Tool(i.ToString(), eyeBar, new Vector2(0, i * 120 - 60));
            var c = Events<CollisionTriggerTool>(t);
            c.colliders = s.eyePos.Select(p => p.Find("slot").GetComponent<Collider2D>()).ToArray();
            c.onStart.AddListener(v.OnEyeMaskToolStart); c.onHover.AddListener(v.OnEyeMaskToolHover); c.onEnd.AddListener(v.OnEyeMaskToolEnd);
            // Tool returns a RectTransform, and the cast makes the array Transform[].
            return (Transform)t;
        }).ToArray();

        // The four tools the entry greys and locks, in stage order. Tests call ActiveTools(true,
        // n) with 2 for brow, 3 for acne, 4 for nose and 5 for mask, to start at that stage.
        ui.m_inActiveTools = new[] { s.brow, s.ance, s.nose, s.mask };
        mgo.SetActive(true);
        return s;
    }

    /// <summary>
    /// With no camera, a world position can be fed straight to the pointer.
    /// </summary>
    static Vector2 P(Transform t) => t.position;

    /// <summary>
    /// Each pointer change is followed by one frame, so handlers see press and release in separate
    /// frames.
    /// </summary>
    static void Press(Vector2 at) { Input.SetPointer(at); Input.PressPointer(); Engine.Step(); }
    static void Release() { Input.ReleasePointer(); Engine.Step(); }

    // Moves the held pointer through the points in steps of at most 15 px, a frame each.
    static void Move(params Vector2[] pts)
    {
        // A move starts from wherever the pointer already is.
        Vector2 at = Input.mousePosition;
        foreach (var p in pts)
        {
            // n = ceil(distance / 15), at least 1, so a zero-length move still takes a frame. A
            // 100 px move takes 7 steps of about 14.3 px.
            int n = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(at, p) / 15f));
            for (int i = 1; i <= n; i++) { Input.SetPointer(Vector2.Lerp(at, p, i / (float)n)); Engine.Step(); }
            at = p;
        }
    }

    // Rows across a square of half-size h around c, gap apart, back and forth.
    static Vector2[] Scrub(Vector2 c, float h = 150, float gap = 60)
    {
        var l = new List<Vector2>();
        int k = 0;
        // The 0.1 tolerance keeps the last row at +h despite float sums. With h 150 and gap 60
        // there are six rows (-150 to 150); with gap 100 there are four. k alternates each row's
        // direction.
        for (float y = -h; y <= h + 0.1f; y += gap, k++)
        {
            l.Add(c + new Vector2(k % 2 == 0 ? -h : h, y));
            l.Add(c + new Vector2(k % 2 == 0 ? h : -h, y));
        }
        return l.ToArray();
    }

    static Color ToolColor(Transform t) => t.Find("Target").GetComponent<Image>().color;
    /// <summary>
    /// Inactive children are searched too, and the Tick prefab's instances are named "Tick(Clone)".
    /// </summary>
    static bool Ticked(Transform t) => t.GetComponentsInChildren<Transform>(true).Any(c => c.name == "Tick(Clone)");

    [Fact]
    public void EntryPreloadsTheModelInitsThePaintersGreysTheToolsShowsTheSideBarAndChecksTheLock()
    {
        // modelIndex is set before Build, so the preload paths and the unlock id both use 3.
        GameDataManager.Instance.modelIndex = 3;
        Prefab("SceneLocked", g => { g.SetActive(false); g.AddComponent<ScenLockedController>(); });
        var s = Build(unlocked: false);
        Rect("BenchTool", s.ui.m_toolBench = Rect("Bench", Canvas())).localPosition = new Vector3(300, -50, 0);   // a bench keeps its own places
        var paths = s.man.preLoadTextures.Select(a => a.path).ToArray();
        foreach (var f in new[] { "model", "eyebroworiginal", "eye", "closedeye_2", "closedeye_1" })
            Assert.Contains("Model/half/3/" + f + ".png", paths);

        // At 0.9 s the textures are loaded, both painters are inited, the locked tools are grey
        // with dragging off, and the bar is still sliding in.
        Run(0.9f);
        Assert.Same(BasePageManager.loadedTexture2D["Lv2/dirty.png"], s.man.m_dirty.sourceTexture);
        Assert.Same(BasePageManager.loadedTexture2D["Lv2/mask.png"], s.man.m_mask.sourceTexture);
        Assert.True(s.man.m_dirty.isInited && s.man.m_mask.isInited);
        foreach (var t in s.ui.m_inActiveTools) Assert.Equal(Grey, ToolColor(t));
        Assert.False(s.brow.GetComponent<UGUIDrag>().enabled || s.ance.GetComponent<UGUIDrag>().enabled || s.nose.GetComponent<UGUIDrag>().enabled);
        Assert.False(s.mask.GetComponent<UITouchScale>().enabled);
        Assert.Equal(-100f, s.foam.localPosition.x);

        // After 1.9 s the lock popup is still absent; it appears only after 2.2 s, carrying the id
        // for scene 2 and model 3.
        Run(1f);
        Assert.Equal(0f, s.foam.localPosition.x, 2);
        Assert.Null(Canvas().GetComponentInChildren<ScenLockedController>(true));
        Run(0.3f);
        Assert.Equal("scene_lock_2_3", Canvas().GetComponentInChildren<ScenLockedController>(true).unlockId);
        NoScriptErrors();
    }

    [Fact]
    public void FoamClosesTheEyesThenTheCleanRemovesTheDirtTicksAndOpensTheBrowTool()
    {
        var s = Build();
        Run(2.5f);
        // The second closed-eye sprite shows while foam is scrubbed. Half a second after release
        // the eyes reopen and foam gives way to foamClean.
        Press(P(s.foam)); Move(Scrub(Face));
        Assert.True(s.man.m_closeEye2.gameObject.activeSelf);
        Release(); Run(0.5f);
        Assert.False(s.man.m_closeEye2.gameObject.activeSelf);
        Assert.False(s.foam.gameObject.activeSelf);
        Assert.True(s.foamClean.gameObject.activeSelf);
        Assert.True(s.dirty != null);

        Press(P(s.foamClean)); Move(Scrub(Face)); Release(); Run(0.5f);
        // The dirt object has been destroyed, and the clean earns the first tick, which also
        // unlocks the brow tool.
        Assert.True(s.dirty == null);
        Assert.Equal(1, TickController.Instance.GetCount());
        Assert.True(Ticked(s.foamClean));
        Assert.True(s.brow.GetComponent<UGUIDrag>().enabled);
        Assert.Equal(Color.white, ToolColor(s.brow));
        NoScriptErrors();
    }

    [Fact]
    public void EachHoveredBrowFallsAndFadesAndAllOfThemTickAndOpenTheAcneTool()
    {
        var s = Build();
        Run(2.5f);
        s.ui.ActiveTools(true, 2);
        float y = s.brows[0].localPosition.y;
        // The path runs from 30 px left of the first brow to 30 px right of the last, at brow
        // height, so it hovers all four.
        Press(P(s.brow)); Move(P(s.brows[0]) - new Vector2(30, 0), P(s.brows[3]) + new Vector2(30, 0));
        Run(0.5f); Release(); Run(2.5f);
        foreach (var b in s.brows)
        {
            Assert.False(b.GetComponent<Collider2D>().enabled);
            // Each brow ends one unit lower in local y, faded out, with its collider disabled.
            Assert.Equal(y - 1f, b.localPosition.y, 3);
            Assert.Equal(0f, b.GetComponent<SpriteRenderer>().color.a, 3);
        }
        Assert.Equal(1, TickController.Instance.GetCount());
        Assert.True(Ticked(s.brow));
        Assert.True(s.ance.GetComponent<UGUIDrag>().enabled);
        NoScriptErrors();
    }

    [Fact]
    public void AcneSpotsFadeToTheirFinishThenTheCreamClearsThemAndTicks()
    {
        var s = Build();
        Run(2.5f);
        s.ui.ActiveTools(true, 3);
        Press(P(s.ance)); Move(P(s.spots[0]) - new Vector2(40, 0), P(s.spots[2]) + new Vector2(40, 0));
        Assert.True(s.tips.All(t => t.GetComponent<ArrowController>().finish));
        Run(1.5f); Release(); Run(0.5f);
        foreach (var sp in s.spots)
        {
            Assert.Equal(0f, sp.GetComponent<SpriteRenderer>().color.a, 3);
            var fin = sp.Find("finish").GetComponent<SpriteRenderer>();
            Assert.True(fin.enabled);
            Assert.Equal(1f, fin.color.a, 3);
        }
        Assert.False(s.ance.gameObject.activeSelf);
        Assert.True(s.ance2.gameObject.activeSelf);
        Assert.True(s.tips.All(t => !t.GetComponent<ArrowController>().finish));
        // Clearing the spots gives no tick; only the cream stage does.
        Assert.Equal(0, TickController.Instance.GetCount());

        Press(P(s.ance2)); Move(P(s.creams[0]) - new Vector2(40, 0), P(s.creams[2]) + new Vector2(40, 0));
        Run(1.5f); Release(); Run(1f);
        foreach (var c in s.creams) Assert.Equal(0f, c.Find("finish").GetComponent<SpriteRenderer>().color.a, 3);
        Assert.Equal(1, TickController.Instance.GetCount());
        Assert.True(Ticked(s.ance2));
        Assert.True(s.nose.GetComponent<UGUIDrag>().enabled);
        NoScriptErrors();
    }

    [Fact]
    public void AnAcneSpotWithoutAFinishSpriteStillCountsAndTheCreamToolComes()
    {
        var s = Build();
        Run(2.5f);
        s.ui.ActiveTools(true, 3);
        // DestroyImmediate removes the finish sprite before the drag begins, so the hover on that
        // spot meets no finish child.
        UnityEngine.Object.DestroyImmediate(s.spots[1].Find("finish").gameObject);
        Press(P(s.ance)); Move(P(s.spots[0]) - new Vector2(40, 0), P(s.spots[2]) + new Vector2(40, 0));
        Run(1.5f); Release(); Run(0.5f);
        Assert.True(s.ance2.gameObject.activeSelf);
        NoScriptErrors();
    }

    [Fact]
    public void NoseStripAttachesRunsTheBarShowsThePlateAndIsPeeledForATick()
    {
        var s = Build();
        Run(2.5f);
        s.ui.ActiveTools(true, 4);
        // The nose tool is dropped on the strip's collider, which starts the strip and the
        // progress bar.
        Press(P(s.nose)); Move(P(s.strip)); Release();
        Run(1.5f);
        Assert.True(s.strip.GetComponent<SpriteRenderer>().enabled);
        Assert.True(s.ui.m_progressBar.gameObject.activeSelf);
        Assert.False(s.strip.GetComponent<SpriteDrag>().enabled);
        Run(5.5f);
        Assert.Equal(250f, s.plate.anchoredPosition.x, 1);
        Assert.True(s.strip.GetComponent<SpriteDrag>().enabled && s.strip.GetComponent<SpriteCollisionTriggerTool>().enabled);

        // A 40 px drag of the strip is enough for the test to see the peel end with child 5 shown.
        Press(P(s.strip)); Move(P(s.strip) + new Vector2(0, -40)); Release();
        Run(0.3f);
        Assert.True(s.strip.Find("5").gameObject.activeSelf);
        Assert.False(s.view.m_noseDirty.gameObject.activeSelf);
        Run(2.5f);
        Assert.Equal(710f, s.plate.anchoredPosition.x, 1);
        Assert.Equal(1, TickController.Instance.GetCount());
        Assert.True(Ticked(s.nose));
        Assert.True(s.mask.GetComponent<UITouchScale>().enabled);
        NoScriptErrors();
    }

    /// <summary>
    /// Fills the references and events the popup code uses, with an empty set of graphics left out
    /// of its animation.
    /// </summary>
    static void PopupParts(BasePopUp p)
    {
        p.mask = Rect("Mask", p.transform).gameObject.AddComponent<Image>();
        p.container = Rect("Container", p.transform);
        p.animDisables = new Graphic[0];
        p.onStartEvent = new UnityEvent(); p.onShowEvent = new UnityEvent(); p.onCloseEvent = new UnityEvent(); p.onWillCloseEvent = new UnityEvent();
    }

    [Fact]
    public void MaskPopupEnablesTheMaskWhichIsScribbledOnAndCleanedAndTheFifthTickFinishesTheLevel()
    {
        Prefab("MaskSpaPopup", g => PopupParts(g.AddComponent<MakeMaskPopupController>()));
        var s = Build();
        Run(2.5f);
        // Four ticks are added by hand, so the mask clean brings the count to five, which the test
        // expects to finish the level.
        foreach (var t in new[] { s.foamClean, s.brow, s.ance2, s.nose }) TickController.Instance.AddTo(t);
        s.ui.ActiveTools(true, 5);
        // A tap on the mask opens the popup; closing it is what turns the mask into a drag tool.
        Tap(P(s.mask));
        Run(1.5f);
        var popup = Find<MakeMaskPopupController>();
        Assert.NotNull(popup);
        popup.OnClickClose();
        Run(2f);
        Assert.True(popup == null);
        Assert.False(s.mask.GetComponent<UITouchScale>().enabled);
        Assert.True(s.mask.GetComponent<UGUIDrag>().enabled && s.mask.GetComponent<ScribbleTool>().enabled);
        Assert.True(s.mask.Find("Target").gameObject.activeSelf);

        // Rows 100 apart, four of them, are enough for the checker to count the scribble complete.
        Press(P(s.mask)); Move(Scrub(Face, 150, 100)); Release(); Run(0.5f);
        Assert.False(s.view.m_freckle.gameObject.activeSelf);
        Assert.False(s.mask.gameObject.activeSelf);
        Assert.True(s.maskClean.gameObject.activeSelf);

        Press(P(s.maskClean)); Move(Scrub(Face, 150, 100)); Release(); Run(0.5f);
        Assert.False(s.view.m_maskPainter.gameObject.activeSelf);
        // The fifth tick sets the unlocked map level to 2, shows the finish button and plays the
        // stars, and 2.5 s later the Map scene is active.
        Assert.Equal(5, TickController.Instance.GetCount());
        Assert.Equal(2, UnlockManager.instance.GetUnlockMapLevel());
        Assert.True(s.ui.m_menuList.GetComponent<MenuListController>().m_finishBtn.gameObject.activeSelf);
        Assert.True(s.man.m_starBlinkSmall.isPlaying);
        Run(2.5f);
        Assert.Equal("Map", ActiveScene);
        NoScriptErrors();
    }

    [Fact]
    public void TheEyeMaskToolOpensItsIconBarWhoseIconsMaskBothEyesThenDroppedOnThePlateTickTheTool()
    {
        var s = Build();
        Run(2.5f);
        // Tapping the icon is expected to open the second side bar holding the icon bar.
        Tap(P(s.eyeIcon));
        Run(2.5f);
        Assert.Same(s.ui.m_sideBar2ndContent, s.ui.m_Lv2EyemaskIcons.parent);
        Assert.True(s.ui.m_Lv2EyemaskIcons.gameObject.activeInHierarchy);
        // Tool i is dragged onto eye i. After each drop the place's renderer shows and its slot is
        // hidden.
        for (int i = 0; i < 2; i++) { Press(P(s.eyeTools[i])); Move(P(s.eyePos[i])); Release(); Run(1.2f); }
        Assert.True(s.eyePos.All(p => p.GetComponent<SpriteRenderer>().enabled && !p.Find("slot").gameObject.activeSelf));
        Assert.True(s.view.m_eyeblacks.All(e => !e.gameObject.activeSelf));
        Assert.True(s.ui.m_progressBar.gameObject.activeSelf);
        Run(4.5f);
        Assert.Equal(250f, s.plate.anchoredPosition.x, 1);
        Assert.True(s.eyePos.All(p => p.GetComponent<Collider2D>().enabled));

        // Each placed mask is dragged onto the plate, and each ends up parented to it.
        foreach (var p in s.eyePos) { Press(P(p)); Move(P(s.plate)); Release(); }
        Assert.True(s.eyePos.All(p => p.parent == s.plate));
        Run(2f);
        Assert.Equal(1, TickController.Instance.GetCount());
        Assert.True(Ticked(s.eyeIcon));
        Assert.False(s.eyeIcon.GetComponent<UITouchScale>().enabled);
        Assert.Equal(710f, s.plate.anchoredPosition.x, 1);
        NoScriptErrors();
    }

    // A base-spa acne tool over two pimples, whose hover opens "AncePopup".
    static (Lv2 s, Transform tool, Transform[] pimples) AnceScene()
    {
        // The popup prefab has a finger armature with an Animator, the pimple image, three
        // inactive frames and the AnceSqueeze handler.
        Prefab("AncePopup", g =>
        {
            var p = g.AddComponent<AncePopupController>();
            PopupParts(p);
            p.m_fingerSk = Add<Bone2D.Armature>("Finger", p.container);
            p.m_fingerSk.gameObject.AddComponent<Animator>();
            p.ance = Rect("Ance", p.container); p.ance.gameObject.AddComponent<Image>();
            p.m_anceAnims = Enumerable.Range(0, 3).Select(i => Rect("Frame" + i, p.container).gameObject.AddComponent<Image>()).ToArray();
            foreach (var f in p.m_anceAnims) f.gameObject.SetActive(false);
            p.squeeze = g.AddComponent<AnceSqueeze>();
        });
        var s = Build();
        // Two pimples at x 600 and 680, y 600, with renderers on.
        var pimples = Row("Pimple", new Vector2(640, 600), 2, 80);
        foreach (var x in pimples) x.GetComponent<SpriteRenderer>().enabled = true;
        var t = Tool("Tool_ance1", Canvas(), new Vector2(100, 650));
        var tool = Events<CollisionTriggerTool>(t); tool.collidersContainer = pimples[0].parent;
        tool.onStart.AddListener(s.view.OnAnceToolStart); tool.onHover.AddListener(s.view.OnAnceToolHover); tool.onEnd.AddListener(_ => s.view.OnAnceToolEnd());
        Run(2.5f);
        // Dropping the tool on the first pimple opens the popup 1.5 s before the tests look for
        // it.
        Press(P(t)); Move(P(pimples[0])); Release();
        Run(1.5f);
        return (s, t, pimples);
    }

    [Fact]
    public void AncePopupSqueezePlaysTheFramesAndClosesWithSuccessCountingTheSpot()
    {
        var (s, t, pimples) = AnceScene();
        var popup = Find<AncePopupController>();
        Assert.Equal("newAnimation", popup.m_fingerSk.GetComponent<Animator>().playingState);
        // A 40 px drag inside the popup starts the squeeze: frame 0 shows and the pimple image
        // hides, and 0.3 s later frame 1 replaces frame 0.
        Press(new Vector2(500, 300)); Move(new Vector2(540, 300));
        Assert.True(popup.m_anceAnims[0].gameObject.activeSelf);
        Assert.False(popup.ance.GetComponent<Image>().enabled);
        Run(0.3f);
        Assert.True(popup.m_anceAnims[1].gameObject.activeSelf && !popup.m_anceAnims[0].gameObject.activeSelf);
        Release(); Run(2.5f);
        Assert.True(popup == null);
        Assert.Contains("blast", AudioManager.Instance.played);
        Assert.False(pimples[0].gameObject.activeSelf);
        Assert.True(pimples[1].gameObject.activeSelf);
        // One of the two pimples is done, so the bar stands at 1 / 2 = 0.5.
        Assert.Equal(0.5f, s.ui.m_progressBar.progress, 3);
        Assert.True(t.Find("Target").gameObject.activeSelf);
        NoScriptErrors();
    }

    [Fact]
    public void AncePopupClosedWithoutASqueezeLeavesTheSpotUncounted()
    {
        var (s, t, pimples) = AnceScene();
        var popup = Find<AncePopupController>();
        // Closing without a squeeze leaves the pimple active with its collider on, and progress
        // stays at 0.
        popup.OnClickClose();
        Run(2.5f);
        Assert.True(popup == null);
        Assert.True(pimples[0].gameObject.activeSelf && pimples[0].GetComponent<Collider2D>().enabled);
        Assert.Equal(0f, s.ui.m_progressBar.progress, 3);
        Assert.True(t.Find("Target").gameObject.activeSelf);
        NoScriptErrors();
    }
}
