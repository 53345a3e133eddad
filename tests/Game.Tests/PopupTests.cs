// The remaining popups (issue 15, first bullet), each shown from its prefab as the game would.
using System;
using System.IO;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds a popup prefab in code, opens it through the popup's own Show call, advances
/// game time with Run, and then checks the visible state, the callbacks, and whether the object has
/// been destroyed.
/// </summary>
public class PopupTests : GameTest
{
    /// <summary>
    /// "BlockLayer2" is the only BlockLayer prefab this class registers. The close checks below
    /// expect exactly one live BlockLayer while a popup is closing, so this registration has to
    /// happen before any test body runs.
    /// </summary>
    public PopupTests()
    {
        Prefab("BlockLayer2", g => g.AddComponent<BlockLayer>());
        Canvas();
    }

    /// <summary>
    /// The path is both the Resources load path and the key later read back from loadedSprite, as
    /// in popup.loadedSprite[art].
    /// </summary>
    static BasePageManager.Asset Res(string path) => new BasePageManager.Asset { path = path, folder = BasePageManager.AssetPath.Resources };
    static Image Img(string name, Transform parent) => Rect(name, parent).gameObject.AddComponent<Image>();
    static SpriteRenderer Sr(string name, Transform parent) => Add<SpriteRenderer>(name, parent);
    /// <summary>
    /// This converts a world position to screen pixels through Camera.main, so pointer input can be
    /// aimed at the 2D colliders. It needs Camera2D to have run first, because Camera.main is found
    /// by the MainCamera tag.
    /// </summary>
    static Vector2 ScreenOf(Vector3 world) => Camera.main.WorldToScreenPoint(world);
    /// <summary>
    /// This counts objects of the type that currently exist. The close checks use it to see a block
    /// layer appear during the close animation and disappear once the popup is gone.
    /// </summary>
    static int Live<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().Length;

    // A BasePopUp prefab: mask, container, and Resources art preloaded.
    static T PopUp<T>(string path, Action<T> build, params string[] art) where T : BasePopUp
    {
        // p is assigned inside the builder lambda, so the returned value is null unless Prefab
        // runs the builder before it returns. The callers here ignore the return and use the
        // instance that Show hands back.
        T p = null;
        Prefab(path, g =>
        {
            p = g.AddComponent<T>();
            // The mask and container are wired before build runs, so each build lambda can parent
            // its art under p.container.
            p.mask = Img("Mask", g.transform); p.container = Rect("Container", g.transform);
            p.animDisables = new Graphic[] { p.mask };
            // Each art path becomes a Resources asset to preload. With no art given, as for
            // BackToMap, the preload list is empty.
            p.preLoadTextures = art.Select(Res).ToArray();
            build(p);
        });
        return p;
    }

    /// <summary>
    /// The MainCamera tag lets Camera.main find this camera. At z = -10 it sits in front of the
    /// colliders placed at z = 0.
    /// </summary>
    static void Camera2D() => Go("Main Camera", null, "MainCamera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);

    // ---- the confirm-style popups: their art set on start, the chosen side's callback, then closed ----

    [Theory]
    [InlineData("Confirm", 0)]
    [InlineData("LeavePage", 1)]
    [InlineData("DesignReset", 0)]
    [InlineData("Reset", 1)]
    public void ConfirmStylePopupShowsItsArtRunsOnlyTheChosenSideAndCloses(string kind, int side)
    {
        // Each callback appends "x". Comparing a side to exactly "x" therefore proves the callback
        // ran once, and comparing to "" proves it never ran.
        string left = "", right = "";
        // The four delegates capture the per-type differences, so the shared show, art, click and
        // close assertions below are written once for every kind.
        Func<BasePopUp> show; Func<BasePopUp, Image> image; Action<BasePopUp> wireAndClick; string art;
        // Each case registers a prefab under the kind name and picks the Image that receives the
        // art. It also decides how the chosen side is clicked: side 0 is the left callback and
        // side 1 the right.
        switch (kind)
        {
            case "Confirm":
                art = "UI/Rateus/bg.png";
                PopUp<ConfirmPopUpController>(kind, p => p.bg = Img("Bg", p.container), art);
                show = () => BasePopUp.Show<ConfirmPopUpController>(kind); image = p => ((ConfirmPopUpController)p).bg;
                // Assert.Same checks that the popup returned by Show is the one the type exposes
                // as Instance. OnItemClick(side) must then raise only the matching callback.
                wireAndClick = b => { var p = (ConfirmPopUpController)b; Assert.Same(p, ConfirmPopUpController.Instance); p.SetLeftClickCallback(() => left += "x"); p.SetRightClickCallback(() => right += "x"); p.OnItemClick(side); };
                break;
            case "LeavePage":
                art = "UI/Leave/leave_text.png";
                PopUp<LeavePagePopupController>(kind, p => p.m_text = Img("Text", p.container), art);
                show = () => BasePopUp.Show<LeavePagePopupController>(kind); image = p => ((LeavePagePopupController)p).m_text;
                wireAndClick = b => { var p = (LeavePagePopupController)b; Assert.Same(p, LeavePagePopupController.Instance); p.SetLeftClickCallback(() => left += "x"); p.SetRightClickCallback(() => right += "x"); p.OnItemClick(side); };
                break;
            case "DesignReset":
                art = "UI/Clear/clear_text.png";
                PopUp<DesignResetPopupController>(kind, p => p.m_text = Img("Text", p.container), art);
                show = () => BasePopUp.Show<DesignResetPopupController>(kind); image = p => ((DesignResetPopupController)p).m_text;
                wireAndClick = b => { var p = (DesignResetPopupController)b; Assert.Same(p, DesignResetPopupController.Instance); p.SetLeftClickCallback(() => left += "x"); p.SetRightClickCallback(() => right += "x"); p.OnItemClick(side); };
                break;
            default:
                art = "UI/Reset/bg.png";
                PopUp<ResetPopupController>(kind, p => p.bg = Img("Bg", p.container), art);
                show = () => BasePopUp.Show<ResetPopupController>(kind); image = p => ((ResetPopupController)p).bg;
                // ResetPopupController exposes UnityEvents instead of setter methods. Side 0 maps
                // to OnClickError, which feeds left, and side 1 maps to OnClickRight, which feeds
                // right.
                wireAndClick = b =>
                {
                    var p = (ResetPopupController)b; Assert.Same(p, ResetPopupController.Instance);
                    p.OnClickErrorEvent.AddListener(() => left += "x"); p.OnClickRightEvent.AddListener(() => right += "x");
                    if (side == 0) p.OnClickError(); else p.OnClickRight();
                };
                break;
        }
        var popup = show();
        // Two seconds covers the open animation and the preload, after which the art sprite must
        // be assigned.
        Run(2f);
        Assert.NotNull(image(popup).sprite);
        // The Image shows the very sprite object cached in loadedSprite under the art path, not a
        // separately loaded copy.
        Assert.Same(popup.loadedSprite[art], image(popup).sprite);
        wireAndClick(popup);
        // Worked case: side 1 (LeavePage or Reset) gives left == "" and right == "x"; side 0 gives
        // the reverse.
        Assert.Equal(side == 0 ? "x" : "", left);
        Assert.Equal(side == 0 ? "" : "x", right);
        // One step after the click, the closing popup has put up a single BlockLayer.
        Engine.Step();
        Assert.Equal(1, Live<BlockLayer>());
        Run(2f);
        // Unity's overloaded == makes a destroyed object compare equal to null, so this checks
        // that the popup was destroyed, not merely hidden.
        Assert.True(popup == null);
        Assert.Equal(0, Live<BlockLayer>());
        NoScriptErrors();
    }

    [Fact]
    public void BackToMapErrorOnlyClosesAndConfirmRaisesItsActionAndLoadsMapASecondLater()
    {
        // The BackToMap prefab needs no extra children and no preloaded art.
        PopUp<BackToMapPopupController>("BackToMap", p => { });
        var first = BasePopUp.Show<BackToMapPopupController>("BackToMap");
        Run(2f);
        string raised = "";
        // These handlers are attached to the first instance only, so raised records what that
        // instance fires.
        first.OnClickErrorAction += () => raised += "error ";
        first.OnClickRightAction += () => raised += "right ";
        // The error choice only closes the popup: after two seconds the popup is destroyed, only
        // "error " has been recorded, and no loading has started.
        first.OnClickError();
        Run(2f);
        Assert.True(first == null);
        Assert.Equal("error ", raised);
        Assert.Null(Loading.current);

        // A second Show builds a fresh instance, and that instance becomes the static Instance.
        var popup = BasePopUp.Show<BackToMapPopupController>("BackToMap");
        Assert.Same(popup, BackToMapPopupController.Instance);
        Run(2f);
        // Only a right handler is added here, so the expected text is the earlier "error "
        // followed by "right".
        popup.OnClickRightAction += () => raised += "right";
        popup.OnClickRight();
        Assert.Equal("error right", raised);
        // Loading must not have begun 0.9 s after the click but must have finished by 1.4 s. This
        // brackets the one-second delay before the Map scene loads.
        Run(0.9f);
        Assert.Null(Loading.current);
        Run(0.5f);
        Assert.Equal("Map", ActiveScene);
        NoScriptErrors();
    }

    // ---- the present: a box is chosen, the others fade, a random reward from the list is saved and shown ----

    [Fact]
    public void PresentPopupOpensTheChosenBoxFadesTheOthersSavesARandomRewardShowsItAndGoesToMap()
    {
        PopUp<PresentPopupController>("PresentPopup", p =>
        {
            // The Animator starts disabled, and the test later expects the popup to have enabled
            // it during the intro.
            p.gameObject.AddComponent<Animator>().enabled = false;
            // Each box is an Image carrying a non-interactable Button, a SkeletonAnimation and a
            // PresentPopupBoxController. The skeleton is returned because the box fields hold
            // SkeletonAnimation.
            SkeletonAnimation Box(string n, float x)
            {
                var b = Img(n, p.container); b.rectTransform.localPosition = new Vector3(x, 0, 0);
                b.gameObject.AddComponent<Button>().interactable = false;
                var sk = b.gameObject.AddComponent<SkeletonAnimation>(); b.gameObject.AddComponent<PresentPopupBoxController>();
                return sk;
            }
            // The boxes sit left, centre and right at x = -300, 0 and 300.
            p.box1 = Box("Box1", -300); p.box2 = Box("Box2", 0); p.box3 = Box("Box3", 300);
            // moveCenter at (0, -100) is where the chosen box is expected to end up.
            p.moveCenter = Rect("Center", p.container); p.moveCenter.localPosition = new Vector3(0, -100, 0);
            p.reward = Rect("Reward", p.container).gameObject.AddComponent<SpriteRenderer>();
            // There are two rewards. The shown sprite's texture name "rewards/<img>.png" is how
            // the test works out which one was picked.
            p.datas = new[] { new PresentPopupController.Data { lv = "2", id = "scene_a", img = "a" }, new PresentPopupController.Data { lv = "3", id = "scene_b", img = "b" } };
        });
        var popup = BasePopUp.Show<PresentPopupController>("PresentPopup");
        Run(4f);
        Assert.True(popup.GetComponent<Animator>().enabled);
        // The intro plays the swish sound five times within four seconds.
        Assert.Equal(5, AudioManager.Instance.played.Count(s => s == "sound/swish3"));
        var boxes = new[] { popup.box1, popup.box2, popup.box3 };
        Assert.All(boxes, b => Assert.False(b.GetComponent<Button>().interactable));
        // OnAnimComplete is called directly here. Before it every box button is disabled, and
        // after it every one is enabled.
        popup.OnAnimComplete();
        Assert.All(boxes, b => Assert.True(b.GetComponent<Button>().interactable));

        // Choosing box3 disables all three buttons straight away, so a second choice cannot be
        // made.
        popup.OnClickBox(popup.box3.GetComponent<Image>());
        Assert.All(boxes, b => Assert.False(b.GetComponent<Button>().interactable));
        Run(1f);
        Assert.False(popup.GetComponent<Animator>().enabled);
        // The two boxes not chosen fade to alpha 0. The chosen one stays opaque, moves to
        // moveCenter and plays the "animation" track.
        Assert.Equal(0f, popup.box1.skeleton.GetColor().a);
        Assert.Equal(0f, popup.box2.skeleton.GetColor().a);
        Assert.Equal(1f, popup.box3.skeleton.GetColor().a);
        Assert.Equal(new Vector3(0, -100, 0), popup.box3.transform.localPosition);
        Assert.Equal("animation", popup.box3.state.GetCurrent(0).Animation.Name);
        // The reward is random, so the test recovers it from the texture name. Example:
        // "rewards/b.png" matches img "b", so scene_b must be unlocked and scene_a must stay
        // locked.
        var shown = popup.reward.sprite.texture.name;
        var data = popup.datas.Single(d => shown == "rewards/" + d.img + ".png");
        Assert.True(UnlockManager.instance.GetMapSceneUnlockStatus(data.id));
        Assert.False(UnlockManager.instance.GetMapSceneUnlockStatus(popup.datas.Single(d => d != data).id));
        Assert.Contains("sound/Magic Points", AudioManager.Instance.played);

        // After another 3.5 s the chosen box has faded out and the reward sits at (0, -10), but
        // the Map scene is not loaded until the next 3.5 s have passed.
        Run(3.5f);
        Assert.Equal(0f, popup.box3.skeleton.GetColor().a);
        Assert.Equal(new Vector2(0, -10), popup.reward.GetComponent<RectTransform>().anchoredPosition);
        Assert.NotEqual("Map", ActiveScene);
        Run(3.5f);
        Assert.Equal("Map", ActiveScene);
        NoScriptErrors();
    }

    // ---- the braid: a style, then six strokes per state over three states, then finished ----

    [Fact]
    public void BraidPopupLoadsTheChosenStyleAdvancesAStateEverySixStrokesAndFinishesAfterTheThird()
    {
        Camera2D();
        // The two colliders lie at y = 1 and y = -2 in world space. Moving the pointer between
        // their screen points makes one stroke.
        var c1 = Add<BoxCollider2D>("Top"); c1.transform.position = new Vector3(-2, 1, 0);
        var c2 = Add<BoxCollider2D>("Bottom"); c2.transform.position = new Vector3(-2, -2, 0);
        PopUp<BraidPopupGameController>("BraidPopup", p =>
        {
            var c = p.container;
            // The child named "2" is the style button. The chosen style shows up both as
            // m_selectIndex 2 and in the slide path ".../slide/2/state3_2.png".
            p.m_selectContent = Rect("Select", c); Rect("2", p.m_selectContent);
            // The slide area starts hidden and only slide 1 is active, so each state change shows
            // up as a change in which slide is active.
            p.m_slideContent = Rect("Slides", c); p.m_slideContent.gameObject.SetActive(false);
            p.m_slide1 = Img("S1", p.m_slideContent).transform; p.m_slide2 = Img("S2", p.m_slideContent).transform; p.m_slide3 = Img("S3", p.m_slideContent).transform;
            p.m_slide2.gameObject.SetActive(false); p.m_slide3.gameObject.SetActive(false);
            var tip = p.m_dragToolTip = Rect("DragTip", c).gameObject.AddComponent<FingerMoveTipController>();
            tip.m_fingerTip = Rect("Finger", tip.transform); tip.m_endPosTF = Rect("End", tip.transform);
            p.m_collider1 = c1; p.m_collider2 = c2;
            // The comb starts away from both colliders. Its CollisionTriggerTool watches the drag
            // against c1 and c2, and reports hovers to OnToolHover, which advances the braid.
            var tool = p.m_tool = Rect("Comb", c); tool.localPosition = new Vector3(400, 300, 0);
            var trig = tool.gameObject.AddComponent<CollisionTriggerTool>();
            trig.drager = tool.gameObject.AddComponent<UGUIDrag>(); trig.colliders = new Collider2D[] { c1, c2 };
            trig.onHover.AddListener(p.OnToolHover);
            p.m_closeImage = Rect("CloseImage", c); p.m_closeOK = Rect("CloseOK", c); p.m_closeOK.gameObject.SetActive(false);
            p.m_starBlinkSmall = Go("Stars", c).AddComponent<ParticleSystem>();
        });
        var popup = BasePopUp.Show<BraidPopupGameController>("BraidPopup");
        // finished stays null until the close delegate fires, which separates "not closed yet"
        // from a result of false.
        bool? finished = null;
        popup.SetCloseDelegate(f => finished = f);
        var comb = popup.m_tool.GetComponent<CollisionTriggerTool>();
        // The start and end hooks are wired after Show, on the comb found under the shown
        // instance.
        comb.onStart.AddListener(_ => popup.OnToolStart()); comb.onEnd.AddListener(_ => popup.OnToolEnd());
        // After the open animation, choosing style 2 hides the selection, shows the slides, loads
        // that style's art and shows the drag hint within 0.3 s.
        Run(2.5f);
        popup.OnSelectClick(popup.m_selectContent.Find("2"));
        Run(0.3f);
        Assert.False(popup.m_selectContent.gameObject.activeSelf); Assert.True(popup.m_slideContent.gameObject.activeSelf);
        Assert.Equal(2, popup.m_selectIndex);
        Assert.Equal("Lv2/braid_popup/slide/2/state3_2.png", popup.m_slide3.GetComponent<Image>().sprite.texture.name);
        Assert.True(popup.m_dragToolTip.gameObject.activeSelf);

        bool[] Shown() => new[] { popup.m_slide1, popup.m_slide2, popup.m_slide3 }.Select(s => s.gameObject.activeSelf).ToArray();
        Vector2 top = ScreenOf(c1.transform.position), bottom = ScreenOf(c2.transform.position);
        // Pressing on the comb starts the drag. Every later pointer move carries the comb with it
        // until the release.
        Input.SetPointer(popup.m_tool.position); Input.PressPointer(); Engine.Step();
        // Each loop stroke moves to the top collider and then to the bottom one, one frame each. A
        // final step lets the last hover settle before the assertions.
        void Strokes(int n) { for (int i = 0; i < n; i++) { Input.SetPointer(top); Engine.Step(); Input.SetPointer(bottom); Engine.Step(); } Engine.Step(); }
        // These opening moves touch both colliders and stop between them. Together with Strokes(5)
        // they still leave state 1 shown, and exactly one more stroke moves on to state 2.
        Input.SetPointer(bottom); Engine.Step(); Input.SetPointer(top); Engine.Step(); Input.SetPointer((top + bottom) / 2); Engine.Step();
        Strokes(5);
        Assert.Equal(new[] { true, false, false }, Shown());
        Strokes(1);
        Assert.Equal(new[] { false, true, false }, Shown());
        // Six further strokes reach the third state. The drag is then disabled, the OK close art
        // replaces the other close image, and the stars play.
        Strokes(6);
        Assert.Equal(new[] { false, false, true }, Shown());
        Assert.False(popup.m_tool.GetComponent<UGUIDrag>().enabled);
        Assert.True(popup.m_closeOK.gameObject.activeSelf); Assert.False(popup.m_closeImage.gameObject.activeSelf);
        Assert.True(popup.m_starBlinkSmall.isPlaying);
        // The close delegate has not fired 1.5 s after the release but has reported true by 4 s,
        // and the popup is destroyed by then.
        Input.ReleasePointer();
        Run(1.5f);
        Assert.Null(finished);
        Run(2.5f);
        Assert.True(finished);
        Assert.True(popup == null);
        NoScriptErrors();
    }

    // ---- the Lv7 photo: the screen is captured under a logo, shown, and saved through the share stand-in ----

    [Fact]
    public void Lv7PhotoPopupCapturesTheScreenShowsItAndSavingItClosesThePopup()
    {
        // The Canvas component is added to the object tagged "Canvas", which the Canvas() call in
        // the constructor supplies.
        var canvas = GameObject.FindWithTag("Canvas").AddComponent<Canvas>();
        canvas.transform.position = new Vector3(3, 2, 0); // a canvas away from the world origin
        // This is the logo template handed to the popup. After the capture, exactly one transform
        // whose name starts with "Logo" must remain.
        var logo = Go("Logo");
        PopUp<Lv7PhotoPopup2>("Lv7PhotoPopup2", p =>
        {
            p.bg = Img("Bg", p.transform); p.bg.gameObject.AddComponent<AspectRatioFitter>();
            p.pic = Rect("Pic", p.container).gameObject.AddComponent<RawImage>(); p.pic.gameObject.AddComponent<AspectRatioFitter>();
            p.logoPrefab = logo;
        });
        string events = "";
        // The listeners append in the order they fire, so "start end" shows the capture began and
        // then ended, each exactly once.
        Messenger.AddListener("event_capture_start", () => events += "start ");
        Messenger.AddListener("event_capture_end", () => events += "end");
        var popup = BasePopUp.Show<Lv7PhotoPopup2>("Lv7PhotoPopup2");
        Run(1f);
        Assert.Equal("start end", events);
        // The capture leaves the canvas plane distance at 100.
        Assert.Equal(100f, canvas.planeDistance);
        Assert.Equal(1, GameObject.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("Logo")));
        // After the capture the popup is at normal scale, its container and picture are active and
        // the container is back at local zero.
        Assert.Equal(Vector3.one, popup.transform.localScale);
        Assert.True(popup.container.gameObject.activeSelf); Assert.True(popup.pic.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, popup.container.localPosition); // back where the prefab put it
        // The shown texture is as wide as the screen, and the picture's fitter ratio is the
        // screen's width divided by its height.
        Assert.Equal(Screen.width, popup.pic.texture.width);
        Assert.Equal((float)Screen.width / Screen.height, popup.pic.GetComponent<AspectRatioFitter>().aspectRatio);
        // The capture is also written to persistentDataPath as "screenshot.png", and its first two
        // bytes are checked.
        var local = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "screenshot.png"));
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, local.Take(2));

        // Saving copies the capture into the only subdirectory of persistentDataPath, where
        // exactly one file holds the same bytes. The success alert is also recorded.
        popup.OnClickDown();
        Run(0.2f);
        var album = Directory.GetFiles(Assert.Single(Directory.GetDirectories(Application.persistentDataPath))); // the album the game saved into
        Assert.Equal(local, File.ReadAllBytes(Assert.Single(album)));
        Assert.Contains("Photo saved in album.", PluginManager.Instance.internalSDk.alerts);
        // Two seconds after the save the popup has closed and been destroyed.
        Run(2f);
        Assert.True(popup == null);
        NoScriptErrors();
    }

    // ---- the Lv7 bottle popup: four groups picked open the close button; the milk pour ----

    [Fact]
    public void Lv7PopupShowsEachGroupNeedsAllFourBeforeCloseAndPoursTheDraggedMilk()
    {
        Camera2D();
        // The bowl zone is the single collider that the milk tool's trigger checks against.
        var bowl = Add<BoxCollider2D>("BowlZone"); bowl.transform.position = new Vector3(-2, 0, 0);
        PopUp<Lv7PopupGameController>("Lv7PopupGame", p =>
        {
            var c = p.container;
            // The second side bar has a ScrollRect, and its content starts 300 wide.
            p.m_sideBar = Rect("SideBar", c); p.m_sideBar2nd = Rect("SideBar2nd", c); p.m_sideBar2nd.gameObject.AddComponent<ScrollRect>();
            p.m_sideBar2ndContent = Rect("Content", p.m_sideBar2nd); p.m_sideBar2ndContent.sizeDelta = new Vector2(300, 100);
            // Bar gives each icon group a width. Front, Top and Xiguang are 200 wide, and Tools is
            // 600.
            RectTransform Bar(string n, float w) { var b = Rect(n, c); b.sizeDelta = new Vector2(w, 100); return b; }
            p.m_lv7PopupBottleFrontIcons = Bar("Front", 200); p.m_lv7PopupBottleToolsIcons = Bar("Tools", 600);
            p.m_lv7PopupNaixiTopIcons = Bar("Top", 200); p.m_lv7PopupXiguangIcons = Bar("Xiguang", 200);
            p.m_bottle = Sr("Bottle", c); p.m_naixiTop = Sr("NaixiTop", c); p.m_xiGuang = Sr("XiGuang", c);
            p.m_milkContainer = Go("Milks", c).transform;
            p.m_bowlAnim = Go("Bowl", c).transform; p.m_bowlAnim.gameObject.SetActive(false);
            p.m_bowlAnim.gameObject.AddComponent<Animator>().enabled = false;
            var milk = Go("Milk", p.m_bowlAnim).transform;
            // Each of the four numbered sprites exists twice, under the bowl's Milk and under the
            // milk container. The container copies start disabled until a pour turns one on.
            for (int i = 1; i <= 4; i++) { Sr(i.ToString(), milk); Sr(i.ToString(), p.m_milkContainer).enabled = false; }
            var particle = Go("particle", p.m_bowlAnim); particle.AddComponent<ParticleSystem>(); particle.SetActive(false);
            p.m_closeBtn = Rect("Close", c);
            p.m_apperParticle = Go("Appear", c).AddComponent<Particle2DSystem>(); p.m_apperParticle.gameObject.SetActive(false);
            // The popup keeps one finish flag for each of the four icon groups.
            p.m_checkToolFinish = new bool[4];
            // The tool's name, "2", matches the numbered milk sprite that the pour shows. Its
            // Target child is what the drag moves.
            var tool = Rect("2", c); tool.localPosition = new Vector3(400, 300, 0);
            var drag = tool.gameObject.AddComponent<UGUIDrag>(); drag.dragTarget = Img("Target", tool).transform;
            var trig = tool.gameObject.AddComponent<CollisionTriggerTool>(); trig.drager = drag; trig.colliders = new Collider2D[] { bowl };
            trig.onHover.AddListener(p.OnNaixiToolHover);
        });
        var popup = BasePopUp.Show<Lv7PopupGameController>("Lv7PopupGame");
        // At 2 s the close button and the Xiguang bar are still hidden. By 3 s the side bar is
        // shown and the Front bar has been moved into the second bar's content.
        Run(2f);
        Assert.False(popup.m_closeBtn.gameObject.activeSelf); Assert.False(popup.m_lv7PopupXiguangIcons.gameObject.activeSelf);
        Run(1f);
        Assert.True(popup.m_sideBar.gameObject.activeSelf);
        Assert.Same(popup.m_sideBar2ndContent, popup.m_lv7PopupBottleFrontIcons.parent);
        var bars = new[] { popup.m_lv7PopupBottleFrontIcons, popup.m_lv7PopupBottleToolsIcons, popup.m_lv7PopupNaixiTopIcons, popup.m_lv7PopupXiguangIcons };
        // For i = 2 to 4, clicking bench item i moves bar i-1 into the content, shows it, hides
        // the previous bar and sets the content width to that bar's width. Example: i = 3 shows
        // Top (200) and hides Tools.
        for (int i = 2; i <= 4; i++)
        {
            popup.OnBenchItemClick(i); Run(0.5f);
            Assert.Same(popup.m_sideBar2ndContent, bars[i - 1].parent); Assert.True(bars[i - 1].gameObject.activeSelf);
            Assert.False(bars[i - 2].gameObject.activeSelf);
            Assert.Equal(bars[i - 1].sizeDelta.x, popup.m_sideBar2ndContent.sizeDelta.x);
            // Only the 600-wide Tools bar (i = 2) leaves scrolling enabled. The 200-wide bars
            // disable it.
            Assert.Equal(i == 2, popup.m_sideBar2nd.GetComponent<ScrollRect>().enabled);
            // The close button stays hidden until all four groups have been picked.
            Assert.False(popup.m_closeBtn.gameObject.activeSelf);
        }
        // Picking group 1 last completes all four, so the close button appears, and the Front bar
        // is back in the content.
        popup.OnBenchItemClick(1); Run(0.5f);
        Assert.True(popup.m_closeBtn.gameObject.activeSelf);
        Assert.Same(popup.m_sideBar2ndContent, bars[0].parent);

        var tool = popup.container.Find("2"); var target = tool.Find("Target");
        // Pressing on the tool, moving onto the bowl's screen point for two frames and then
        // releasing performs one pour.
        Input.SetPointer(tool.position); Input.PressPointer(); Engine.Step();
        Input.SetPointer(ScreenOf(bowl.transform.position)); Engine.Step(); Engine.Step();
        Input.ReleasePointer();
        Run(0.5f);
        // While pouring, the bowl animation is active, the drag target is hidden and Milk/2 is the
        // active sprite. The trigger stays off so a second pour cannot start.
        Assert.True(popup.m_bowlAnim.gameObject.activeSelf); Assert.False(target.gameObject.activeSelf);
        Assert.True(popup.m_bowlAnim.GetComponent<Animator>().enabled);
        Assert.True(popup.m_bowlAnim.Find("particle").GetComponent<ParticleSystem>().isPlaying);
        Assert.False(popup.m_bowlAnim.Find("Milk/1").gameObject.activeSelf); Assert.True(popup.m_bowlAnim.Find("Milk/2").gameObject.activeSelf);
        Assert.False(tool.GetComponent<CollisionTriggerTool>().enabled);
        // After the pour, container sprite 2 is on and fully opaque within two decimal places,
        // while sprite 1 stays off. The bowl is hidden, the appear particle shows, and the tool is
        // reset and usable again.
        Run(2.5f);
        var poured = popup.m_milkContainer.Find("2").GetComponent<SpriteRenderer>();
        Assert.True(poured.enabled); Assert.Equal(1f, poured.color.a, 2);
        Assert.False(popup.m_milkContainer.Find("1").GetComponent<SpriteRenderer>().enabled);
        Assert.False(popup.m_bowlAnim.gameObject.activeSelf); Assert.True(popup.m_apperParticle.gameObject.activeSelf);
        Assert.True(target.gameObject.activeSelf); Assert.Equal(Vector3.zero, target.localPosition);
        Assert.True(tool.GetComponent<CollisionTriggerTool>().enabled); Assert.True(tool.GetComponent<UGUIDrag>().enabled);
        NoScriptErrors();
    }

    // ---- the other two popup bases: open, preload, close ----

    [Fact]
    public void BasePopUp2And3OpenPreloadTheirArtAndCloseFreeingIt()
    {
        // This BasePopUp2 prefab preloads one Resources sprite and one StreamingAssets Texture2D,
        // and the two land in loadedSprite and loadedTexture2D respectively.
        Prefab("Popup2", g =>
        {
            var p = g.AddComponent<BasePopUp2>();
            p.mask = Img("Mask", g.transform); p.container = Rect("Container", g.transform); p.animDisables = new Graphic[] { p.mask };
            p.preLoadTextures = new[] { Res("UI/p2.png"), new BasePageManager.Asset { path = "UI/p2tex.png", folder = BasePageManager.AssetPath.StreamingAssets, type = BasePageManager.AssetType.Texture2D } };
        });
        Prefab("Popup3", g =>
        {
            // This BasePopUp3 slides in from the top. It preloads a sprite, a sprite folder with
            // two registered icons and an empty folder.
            var p = g.AddComponent<BasePopUp3>(); p.animType = BasePopUp3.AnimType.TopToCenter;
            p.mask = Img("Mask", g.transform); p.container = Rect("Container", g.transform); p.animDisables = new Graphic[] { p.mask };
            p.preLoadTextures = new[] { new BasePageManager.Asset { path = "UI/p3.png", folder = BasePageManager.AssetPath.Resources, type = BasePageManager.AssetType.Sprites },
                new BasePageManager.Asset { path = "UI/p3icons", folder = BasePageManager.AssetPath.Resources, type = BasePageManager.AssetType.FolderSprites },
                new BasePageManager.Asset { path = "UI/p3none", folder = BasePageManager.AssetPath.Resources, type = BasePageManager.AssetType.FolderSprites } }; // an empty folder
        });
        // The icons are registered under "UI/p3icons/<name>" before Show, so the folder preload
        // can find them by that prefix.
        var icons = new[] { "star", "heart" }.Select(n => { var i = Sprite.Create(new Texture2D(4, 4), new UnityEngine.Rect(0, 0, 4, 4), Vector2.zero); i.name = n; Resources.Register("UI/p3icons/" + n, i); return i; }).ToArray();
        string events = "";
        var p2 = BasePopUp2.Show<BasePopUp2>("Popup2");
        p2.onShowEvent.AddListener(() => events += "show2 "); p2.onCloseEvent.AddListener(() => events += "close2 ");
        // One step after Show the mask does not yet take raycasts and the container is at scale
        // zero. After 1.5 s both are restored and the show event has fired once.
        Engine.Step();
        Assert.False(p2.mask.raycastTarget); Assert.Equal(Vector3.zero, p2.container.localScale);
        Run(1.5f);
        Assert.Equal("show2 ", events);
        Assert.True(p2.mask.raycastTarget); Assert.Equal(Vector3.one, p2.container.localScale);
        Assert.NotNull(p2.loadedSprite["UI/p2.png"]);
        // tex2 is kept so the end of the test can check that closing the popup destroyed it.
        var tex2 = p2.loadedTexture2D["UI/p2tex.png"]; Assert.NotNull(tex2);
        Assert.Contains("sound/pop_up_open2", AudioManager.Instance.played);

        var p3 = BasePopUp3.Show<BasePopUp3>("Popup3");
        p3.onShowEvent.AddListener(() => events += "show3 "); p3.onCloseEvent.AddListener(() => events += "close3");
        Engine.Step();
        // TopToCenter starts the container at y = 1200 and ends at y = 0.
        Assert.Equal(1200f, p3.container.anchoredPosition.y);
        Run(1.5f);
        Assert.Equal("show2 show3 ", events);
        Assert.Equal(new Color(1, 1, 1, 1), p3.mask.color); Assert.Equal(0f, p3.container.anchoredPosition.y, 2);
        Assert.NotNull(p3.loadedSprite["UI/p3.png"]);
        // Folder sprites are keyed by folder path plus "/" plus the sprite's name, in the order
        // the names are listed here.
        Assert.Equal(icons, new[] { "star", "heart" }.Select(n => p3.loadedSprite["UI/p3icons/" + n]));

        // Closing both popups in the same frame puts up two block layers one step later.
        p2.Close(); p3.Close();
        Engine.Step();
        Assert.Equal(2, Live<BlockLayer>());
        Run(2.5f);
        // The close events arrive in the order Close was called, and they follow both show events.
        Assert.Equal("show2 show3 close2 close3", events);
        Assert.Contains("sound/pop_up_close2", AudioManager.Instance.played);
        // After the closes, both popups are destroyed and so is the loaded Texture2D, and no block
        // layer remains.
        Assert.True(p2 == null); Assert.True(p3 == null); Assert.True(tex2 == null);
        Assert.Equal(0, Live<BlockLayer>());
        NoScriptErrors();
    }

    [Fact]
    public void BlockLayerAdsIsMadeHiddenAndShowsAndRemovesOnRequest()
    {
        Prefab("BlockLayerAds", g => g.AddComponent<BlockLayerAds>());
        // Init returns a new instance, not the registered prefab, and the instance starts
        // inactive.
        var block = BlockLayerAds.Init("BlockLayerAds");
        Assert.NotSame(Resources.Load<BlockLayerAds>("BlockLayerAds"), block);
        Assert.False(block.gameObject.activeSelf);
        block.Show(); Engine.Step();
        Assert.True(block.gameObject.activeSelf);
        // Remove deactivates the layer but does not destroy it, so the implicit bool test is still
        // true.
        block.Remove(); Engine.Step();
        Assert.False(block.gameObject.activeSelf);
        Assert.True(block);
        NoScriptErrors();
    }
}
