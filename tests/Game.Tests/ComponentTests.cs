// Issue 15, second bullet: scene components put on GameObjects as a scene or prefab holds them.
// Not tested, their bodies being empty: ArrowController, GameObjectBindingTip, PageBenchPage, PageBenchController (logs only),
// MoregameTestController (Start is empty; nothing starts ShowSprite).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds in code the objects a scene or prefab would hold, attaches one component,
/// drives the engine with Engine.Step, Run or taps, and then checks what that component changed.
/// Every test ends with NoScriptErrors.
/// </summary>
public class ComponentTests : GameTest
{
    /// <summary>
    /// Builds a sprite over a new w-by-h texture that covers the whole texture and has its pivot at
    /// the centre. The MapTreePath and MapRoadNode tests use it where a renderer needs a sprite of
    /// known size.
    /// </summary>
    static Sprite Sprite(int w, int h) => UnityEngine.Sprite.Create(new Texture2D(w, h), new UnityEngine.Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));

    /// <summary>
    /// The "MainCamera" tag is what Unity's Camera.main looks for. The camera sits at z = -10, so
    /// objects at z = 0 are in front of it. The tap tests turn world points into screen points
    /// through this camera.
    /// </summary>
    static Camera MainCamera()
    {
        var cam = Add<Camera>("Main Camera"); cam.gameObject.tag = "MainCamera"; cam.transform.position = new Vector3(0, 0, -10);
        return cam;
    }

    /// <summary>
    /// Registers BlockLayer and BlockLayer2 as prefabs, each carrying a BlockLayer component. Code
    /// that shows a block layer by name can then make a copy, and Blocks counts the copies.
    /// </summary>
    static void BlockLayers() { foreach (var n in new[] { "BlockLayer", "BlockLayer2" }) Prefab(n, g => g.AddComponent<BlockLayer>()); }

    /// <summary>
    /// Counts the BlockLayer components FindObjectsOfType returns. Tests use it to see whether a
    /// block layer is up, and how many.
    /// </summary>
    static int Blocks => UnityEngine.Object.FindObjectsOfType<BlockLayer>().Length;

    static bool Near(float a, float b, float eps = 0.02f) => Math.Abs(a - b) < eps;

    [Fact]
    public void HomeRandomAnimFlashesItsSpriteForHalfASecondAndAgainLater()
    {
        // The renderer starts disabled, so any step on which it is enabled is taken as the
        // component showing it.
        var sr = Add<SpriteRenderer>("Star"); sr.enabled = false;
        sr.gameObject.AddComponent<HomeRandomAnim>();
        // shownAt holds the time each flash began, on is the length of the current flash so far,
        // and longest is the largest on seen.
        var shownAt = new List<float>(); float longest = 0, on = 0;
        // The loop runs 480 engine steps and samples the renderer after each one.
        for (int i = 0; i < 30 * 16; i++)
        {
            Engine.Step();
            // A new flash is recorded only on the first visible step, while on is still 0. Each
            // visible step adds its deltaTime to on, and a hidden step resets on to 0. A flash's
            // length is therefore the sum of deltaTime over its unbroken run of visible steps.
            if (sr.enabled) { if (on == 0) shownAt.Add(Time.time); on += Time.deltaTime; longest = Math.Max(longest, on); } else on = 0;
        }
        // The first flash must start between 0.9 s and 3.1 s. No flash may last less than 0.4 s or
        // more than 0.6 s at its longest.
        Assert.InRange(shownAt[0], 0.9f, 3.1f);
        Assert.True(shownAt.Count >= 2, "flashes again");
        Assert.InRange(longest, 0.4f, 0.6f);
        NoScriptErrors();
    }

    [Fact]
    public void MapLightControllerFadesALightAndLeavesItOffAfterTenSecondsLit()
    {
        var root = Go("Lights");
        // Three sprite lights are children of the object that gets MapLightController, so the
        // component works on its children.
        var lights = Enumerable.Range(0, 3).Select(i => Add<SpriteRenderer>("L" + i, root.transform)).ToArray();
        root.AddComponent<MapLightController>();
        Run(0.4f);
        // After 0.4 s at least one light's alpha has fallen below 0.9, which means a fade has
        // begun.
        Assert.Contains(lights, l => l.color.a < 0.9f);
        Run(12.3f);
        // After a further 12.3 s at least one light has alpha under 0.01 and is still at that
        // level.
        Assert.Contains(lights, l => l.color.a < 0.01f);
        NoScriptErrors();
    }

    [Fact]
    public void MoreGameAnimBouncesOnlyWhenItsColliderIsTapped()
    {
        var cam = MainCamera();
        // A unit box collider sits at the origin. on is the origin's screen point, inside the
        // collider, and off is the screen point of (3, 3), outside it.
        var btn = Go("MoreGame"); btn.AddComponent<BoxCollider2D>().size = Vector2.one;
        btn.AddComponent<MoreGameAnim>();
        Vector2 on = cam.WorldToScreenPoint(Vector3.zero), off = cam.WorldToScreenPoint(new Vector3(3, 3, 0));
        // A tap outside the collider must neither scale the object nor play the button sound.
        Tap(off); Run(0.1f);
        Assert.Equal(1f, btn.transform.localScale.x);
        Assert.DoesNotContain("sound/button", AudioManager.Instance.played);
        // A tap inside must enlarge x past 1.03 within 0.15 s and play "sound/button".
        Tap(on); Run(0.15f);
        Assert.True(btn.transform.localScale.x > 1.03f);
        Assert.Contains("sound/button", AudioManager.Instance.played);
        // 0.4 s later the scale is back to 1 to three decimal places, so the bounce is short and
        // returns to rest.
        Run(0.4f);
        Assert.Equal(1f, btn.transform.localScale.x, 3);
        NoScriptErrors();
    }

    [Fact]
    public void MapSignWalksItsRoadFacingTheWayItGoesAndShrinksAtTheEnd()
    {
        var roads = Go("Roads").transform;
        // Road points are named L1 to L3 under Roads, with pos[i] going to L(i+1). Their x values
        // are 0, 4 and -2, so going from L1 to L2 is rightward and from L2 to L3 is leftward.
        var pos = new[] { new Vector3(0, 0, 0), new Vector3(4, 1, 0), new Vector3(-2, 2, 0) };
        for (int i = 0; i < 3; i++) Go("L" + (i + 1), roads).transform.localPosition = pos[i];
        var sign = Add<MapSign>("Sign"); sign.m_roadsTF = roads;
        // The index is one-based: 3 selects L3, at pos[2]. The sign is placed there with zero
        // scale.
        sign.SetCurrentPosition(3);
        Assert.Equal(pos[2], sign.transform.localPosition); Assert.Equal(Vector3.zero, sign.transform.localScale);

        // Move returns 7 here. The test lets 3.5 s and then 3.7 s pass, 7.2 s in all, before it
        // expects the walk to have ended at L2.
        Assert.Equal(7f, sign.Move(1, 2));
        Run(3.5f);
        Assert.Equal(-1f, sign.transform.localScale.x, 2); // walking right: mirrored
        // Partway through the walk the sign is strictly between L1 (x 0) and L2 (x 4), and has not
        // jumped to either end.
        Assert.InRange(sign.transform.localPosition.x, 0.1f, 3.9f);
        Run(3.7f);
        // At the end it stands on L2 with x scale 0, shrunk away.
        Assert.True((sign.transform.localPosition - pos[1]).magnitude < 0.01f);
        Assert.Equal(0f, sign.transform.localScale.x, 2);

        // From L2 (x 4) to L3 (x -2) the walk goes left, so the x scale is +1, unlike the -1 used
        // for the rightward walk.
        sign.Move(2, 3); Run(3.5f);
        Assert.Equal(1f, sign.transform.localScale.x, 2); // walking left
        Run(3.7f);

        // The sign was left shrunk at L3, so the scale is reset to one before MoveTheFirstTime
        // runs.
        sign.transform.localScale = Vector3.one;
        // MoveTheFirstTime returns 11. The test already expects the sign at L1 with zero scale
        // after 10.2 s.
        Assert.Equal(11f, sign.MoveTheFirstTime());
        Run(10.2f);
        Assert.True((sign.transform.localPosition - pos[0]).magnitude < 0.01f);
        Assert.Equal(0f, sign.transform.localScale.x, 2);
        NoScriptErrors();
    }

    [Fact]
    public void MapTreePathCoverGrowsOnGoAndShrinksOnBackRaisingItsCallbacks()
    {
        var path = Add<MapTreePath>("Path");
        // The from-sprite gets a 100-by-400 sprite, and the cover renderer is a separate child
        // whose size the component changes.
        path.m_fromSprite = Add<SpriteRenderer>("From", path.transform); path.m_fromSprite.sprite = Sprite(100, 400);
        path.m_fromCoverSprite = Add<SpriteRenderer>("Cover", path.transform);
        int begun = 0, ended = 0;
        // The counters record how often each callback fires, so double calls show up.
        path.m_beginAction = () => begun++; path.m_endAction = () => ended++;
        path.Go();
        // Go raises the begin callback at once and starts the cover at height 0.
        Assert.Equal(1, begun); Assert.Equal(0f, path.m_fromCoverSprite.size.y);
        Run(1f);
        // After 1 s the cover's height is between 1.5 and 2.5, partway to its full height of 4.
        Assert.InRange(path.m_fromCoverSprite.size.y, 1.5f, 2.5f);
        Run(1.2f);
        // By 2.2 s the end callback has fired once and the height is between 3.8 and 4.
        Assert.Equal(1, ended); Assert.InRange(path.m_fromCoverSprite.size.y, 3.8f, 4f);
        path.Back();
        // Back sets the cover to its full height of 4 at once, then shrinks it. Both callbacks
        // fire again, so each count reaches 2.
        Assert.Equal(4f, path.m_fromCoverSprite.size.y);
        Run(2.2f);
        Assert.Equal(2, begun); Assert.Equal(2, ended);
        Assert.InRange(path.m_fromCoverSprite.size.y, 0f, 0.2f);
        NoScriptErrors();
    }

    [Fact]
    public void MapRoadNodeStatesSetLookAndClickabilityAndAClickSquashesItAndMovesTheParticle()
    {
        // Unity does not wake a component on an inactive object. The manager's own start-up
        // therefore does not run, and Instance is set by hand.
        var mgrGo = Go("MapManager"); mgrGo.SetActive(false);
        MapManager.Instance = mgrGo.AddComponent<MapManager>();
        MapManager.Instance.togetherParticle = Add<ParticleSystem>("Together");
        var node = Add<MapRoadNode>("Node"); node.transform.position = new Vector3(2, 1, 0);
        var col = node.gameObject.AddComponent<BoxCollider2D>();
        node.mapStatusGray = Sprite(4, 4); node.mapStatusUnPlayed = Sprite(4, 4); node.mapStatusPlayed = Sprite(4, 4);
        // m_num is a transform with its own SpriteRenderer (look), which gets the state sprite.
        // Its child num is a second renderer whose colour each state sets.
        node.m_num = Add<SpriteRenderer>("Num", node.transform).transform;
        var num = Add<SpriteRenderer>("num", node.m_num);
        var look = node.m_num.GetComponent<SpriteRenderer>();
        node.SetNodeState(MapRoadNode.State.Gray);
        // In the Gray state the collider is off, so the node cannot be clicked.
        Assert.False(col.enabled); Assert.Same(node.mapStatusGray, look.sprite); Assert.Equal((Color)new Color32(134, 134, 134, 255), num.color);
        // SetValidAnim turns the collider back on and shows the unplayed sprite.
        node.SetValidAnim();
        Assert.True(col.enabled); Assert.Same(node.mapStatusUnPlayed, look.sprite);
        // Played and UnPlay each have their own sprite and number colour. The clickable collider
        // stays on in both.
        node.SetNodeState(MapRoadNode.State.Played);
        Assert.True(col.enabled); Assert.Same(node.mapStatusPlayed, look.sprite); Assert.Equal((Color)new Color32(46, 113, 226, 255), num.color);
        node.SetNodeState(MapRoadNode.State.UnPlay);
        Assert.Same(node.mapStatusUnPlayed, look.sprite); Assert.Equal((Color)new Color32(217, 0, 93, 255), num.color);

        node.ClickAnim();
        // ClickAnim moves the shared togetherParticle onto the node's world position and starts
        // it.
        Assert.Equal(node.transform.position, MapManager.Instance.togetherParticle.transform.position);
        Assert.True(MapManager.Instance.togetherParticle.isPlaying);
        Run(0.1f);
        // 0.1 s into the click the node is squashed, wider in x and shorter in y. By 0.5 s it is
        // back to exactly one.
        Assert.True(node.transform.localScale.x > 1.05f && node.transform.localScale.y < 0.95f);
        Run(0.4f);
        Assert.Equal(Vector3.one, node.transform.localScale);
        NoScriptErrors();
    }

    [Fact]
    public void ScrollButtonsStepTheirScrollRectByATenthAndStopAtTheEnds()
    {
        // The 100-by-100 view over 1100-by-1100 content leaves room to scroll both ways. Both
        // normalized positions start at 0.5.
        var view = Rect("Scroll"); view.sizeDelta = new Vector2(100, 100);
        var sr = view.gameObject.AddComponent<ScrollRect>();
        sr.content = Rect("Content", view); sr.content.sizeDelta = new Vector2(1100, 1100);
        sr.horizontalNormalizedPosition = 0.5f; sr.verticalNormalizedPosition = 0.5f;
        // Btn makes a Button with a ScrollButtonController that points at sr and uses the given
        // direction.
        Button Btn(ScrollButtonController.Direction d)
        {
            var b = Rect(d.ToString()).gameObject.AddComponent<Button>();
            var c = b.gameObject.AddComponent<ScrollButtonController>(); c.scrollRect = sr; c.direction = d;
            return b;
        }
        var left = Btn(ScrollButtonController.Direction.LeftBtn); var right = Btn(ScrollButtonController.Direction.RightBtn);
        var top = Btn(ScrollButtonController.Direction.TopBtn); var down = Btn(ScrollButtonController.Direction.DownBtn);
        // The buttons are clicked only after 0.1 s, once the new components have run their first
        // frames.
        Run(0.1f);
        // Right adds 0.1 to the horizontal position, 0.5 to 0.6. Top takes 0.1 from the vertical
        // position, 0.5 to 0.4, because Unity's vertical value is 1 at the top.
        right.onClick.Invoke(); top.onClick.Invoke(); Run(0.5f);
        Assert.Equal(0.6f, sr.horizontalNormalizedPosition, 3); Assert.Equal(0.4f, sr.verticalNormalizedPosition, 3);
        // Left and down undo those steps, and both positions return to 0.5.
        left.onClick.Invoke(); down.onClick.Invoke(); Run(0.5f);
        Assert.Equal(0.5f, sr.horizontalNormalizedPosition, 3); Assert.Equal(0.5f, sr.verticalNormalizedPosition, 3);
        // At the ends, horizontal 1 and vertical 0, further right and top clicks leave the values
        // where they are.
        sr.horizontalNormalizedPosition = 1; sr.verticalNormalizedPosition = 0;
        right.onClick.Invoke(); top.onClick.Invoke(); Run(0.5f);
        Assert.Equal(1f, sr.horizontalNormalizedPosition, 3); Assert.Equal(0f, sr.verticalNormalizedPosition, 3);
        // With the ScrollRect disabled, a left click must not move it.
        sr.enabled = false; left.onClick.Invoke(); Run(0.5f);
        Assert.Equal(1f, sr.horizontalNormalizedPosition, 3);
        NoScriptErrors();
    }

    [Fact]
    public void FingerMoveTipShowsTheFingerMovingNTimesThenHides()
    {
        var tip = Add<FingerMoveTipController>("FingerTip");
        // The tip's object is already inactive right after the component is added, before Show is
        // called.
        Assert.False(tip.gameObject.activeSelf);
        var finger = Go("Finger", tip.transform).transform; finger.position = new Vector3(1, 1, 0);
        tip.m_fingerTip = finger;
        tip.m_endPosTF = Go("End").transform; tip.m_endPosTF.position = new Vector3(5, 1, 0);
        // Show(2) activates the tip and asks for two passes of the finger from its start to
        // m_endPosTF.
        tip.Show(2);
        Assert.True(tip.gameObject.activeSelf);
        Run(0.3f);
        Assert.True(finger.gameObject.activeSelf); Assert.Equal(1f, finger.position.x, 2); // shown at the start, waits 0.5 s
        // 1.4 s after Show the finger is past x 4.5, near the end point at x 5.
        Run(1.1f);
        Assert.True(finger.position.x > 4.5f); // moved to the end in 1 s
        // At 1.9 s the finger is back near its start at x 1 for the second pass.
        Run(0.5f);
        Assert.True(finger.gameObject.activeSelf); Assert.InRange(finger.position.x, 0.9f, 2f); // second time
        Run(1.2f);
        Assert.False(finger.gameObject.activeSelf); // twice only
        // Hide(0.5) waits before deactivating: the tip is still up at 0.2 s and gone by 0.7 s.
        tip.Hide(0.5f); Run(0.2f);
        Assert.True(tip.gameObject.activeSelf);
        Run(0.5f);
        Assert.False(tip.gameObject.activeSelf);
        // After a hide, Show(1) starts over, and the finger reaches the end again within 1.4 s.
        tip.Show(1); Run(1.4f);
        Assert.True(finger.gameObject.activeSelf && finger.position.x > 4.5f); // hidden, then shown again
        NoScriptErrors();
    }

    [Fact]
    public void FingerControllerLoopsBetweenTwoPointsUntilHiddenAndCloses()
    {
        var canvas = Canvas();
        var finger = Rect("Finger", canvas).gameObject.AddComponent<FingerController>();
        // The finger's object is inactive from the moment the component is added, until
        // MoveFinger.
        Assert.False(finger.gameObject.activeSelf);
        var a = Go("A", canvas).transform; a.localPosition = new Vector3(0, 0, 0);
        // A and B are 160 units apart in x under the canvas, so the finger's anchoredPosition.x
        // can be read against 0 and 160.
        var b = Go("B", canvas).transform; b.localPosition = new Vector3(160, 0, 0);
        var rt = (RectTransform)finger.transform;
        finger.MoveFinger(a, b);
        Assert.True(finger.gameObject.activeSelf);
        Run(0.8f);
        // At 0.8 s the finger is between x 40 and 150, on its way to B.
        Assert.InRange(rt.anchoredPosition.x, 40f, 150f);
        Run(1.0f); // looped: back near the start
        // At 1.8 s it is between 0 and 60, so it has gone back to A's end and started again.
        Assert.InRange(rt.anchoredPosition.x, 0f, 60f);
        // HideFinger(0.3) deactivates it within 0.4 s.
        finger.HideFinger(0.3f); Run(0.4f);
        Assert.False(finger.gameObject.activeSelf);
        float x = rt.anchoredPosition.x; finger.gameObject.SetActive(true); Run(0.3f);
        Assert.Equal(x, rt.anchoredPosition.x); // the loop was killed
        // Close destroys the component. Unity's overloaded == then reports it as null.
        finger.Close(); Run(0.1f);
        Assert.True(finger == null);
        NoScriptErrors();
    }

    [Fact]
    public void DotLineTipsBlinkWhileTheToolIsDraggedAndFadeOutWhenDropped()
    {
        // The tool is a 100-by-100 rect centred at screen point (200, 200), where the pointer is
        // pressed below.
        var tool = Rect("Tool", Canvas()); tool.position = new Vector3(200, 200, 0); tool.sizeDelta = new Vector2(100, 100);
        tool.gameObject.AddComponent<UGUIDrag>();
        var helper = tool.gameObject.AddComponent<ToolDotLineTipHelper>();
        // Two tips are built, each with a SpriteRenderer whose alpha shows the blink, and each
        // with m_speed 2.
        var tips = Enumerable.Range(0, 2).Select(i => { var t = Add<ToolDotLineTip>("Tip" + i); t.gameObject.AddComponent<SpriteRenderer>(); t.m_speed = 2; return t; }).ToArray();
        helper.m_tips = tips;
        helper.Init();
        // Init starts every tip fully transparent.
        Assert.All(tips, t => Assert.Equal(0f, t.GetComponent<SpriteRenderer>().color.a));
        // Tip 1 is marked finished and hidden. The drag below must leave it hidden.
        tips[1].SetFinish(); tips[1].gameObject.SetActive(false);

        Input.SetPointer(new Vector2(200, 200)); Input.PressPointer(); Engine.Step();
        // The pointer is pressed on the tool and then moved in 12 steps of 10 pixels, from x 200
        // to x 310, which drags the tool.
        for (int i = 0; i < 12; i++) { Input.SetPointer(new Vector2(200 + 10 * i, 200)); Engine.Step(); }
        var sr = tips[0].GetComponent<SpriteRenderer>();
        // While dragged, tip 0 is active and partly or fully visible.
        Assert.True(tips[0].gameObject.activeSelf); Assert.InRange(sr.color.a, 0.3f, 1f);
        Assert.False(tips[1].gameObject.activeSelf); // finished: not shown
        Run(1.6f); // a loop lasts 2 s: fading in again from clear
        Assert.InRange(sr.color.a, 0f, 0.5f);
        // After release and 0.6 s, tip 0 is inactive with alpha 0, so it has faded out and been
        // hidden.
        Input.ReleasePointer(); Engine.Step();
        Run(0.6f);
        Assert.False(tips[0].gameObject.activeSelf); Assert.Equal(0f, sr.color.a, 2);
        Input.SetPointer(new Vector2(200, 200)); Input.PressPointer(); Engine.Step(); Run(0.3f); // dragged again: blinks from clear
        Assert.True(tips[0].gameObject.activeSelf); Assert.InRange(sr.color.a, 0.2f, 0.8f);
        // OnStop hides the tips within 0.6 s even though the pointer is still down. The release
        // after it only tidies up input.
        helper.OnStop(); Run(0.6f); // the tool's job is done while it is still held
        Assert.False(tips[0].gameObject.activeSelf);
        Input.ReleasePointer(); Engine.Step();
        NoScriptErrors();
    }

    [Fact]
    public void ToolHoverAnimHelperLocksTheToolOnItsTargetAndFreesItWhenItHasTweenedBack()
    {
        BlockLayers();
        // raycastTarget starts false, so a true at the end can only have been set by the helper.
        var tool = Rect("Tool", Canvas()); tool.gameObject.AddComponent<Image>().raycastTarget = false;
        var drag = tool.gameObject.AddComponent<UGUIDrag>();
        var ct = tool.gameObject.AddComponent<CollisionTriggerTool>(); ct.drager = drag;
        // Three targets become the tool's colliders, and target 1 is the one the tool is locked
        // on.
        var targets = Enumerable.Range(0, 3).Select(i => Go("T" + i).AddComponent<BoxCollider2D>()).ToArray();
        ct.colliders = targets.Cast<Collider2D>().ToArray();
        var helper = Add<ToolHoverAnimHelper>("Helper");
        bool acted = false;
        // After one step the callback has run, dragging is off, one block layer is up, and the
        // used target is gone from the list. Targets 0 and 2 stay in their order.
        helper.AnimGameObject(ct, targets[1].gameObject, () => acted = true);
        Engine.Step();
        Assert.True(acted); Assert.False(drag.enabled); Assert.Equal(1, Blocks);
        Assert.Equal(new Collider2D[] { targets[0], targets[2] }, ct.colliders);
        // The tool is moved away, so FinishAnim has a distance to tween it back over.
        tool.position = new Vector3(300, 300, 0);
        helper.FinishAnim(ct);
        // After 0.6 s dragging is back on, the Image takes raycasts, the block layer is gone and
        // the helper has destroyed itself.
        Run(0.6f);
        Assert.True(drag.enabled); Assert.True(tool.GetComponent<Image>().raycastTarget);
        Assert.Equal(0, Blocks); Assert.True(helper == null);
        NoScriptErrors();
    }

    [Fact]
    public void ToolBenchSlidesInItsToolsUnderABlockHidesAndCountsEachFinishedToolOnce()
    {
        BlockLayers();
        // The bench starts at x -90. Show slides it to 0, and Hide brings it back to -90 and
        // deactivates it.
        var bench = Rect("Bench", Canvas()); bench.anchoredPosition = new Vector2(-90, 0);
        var tb = bench.gameObject.AddComponent<ToolBench>();
        // The three tools sit at x 0, 10 and 20 inside the bench, their resting places after the
        // slide-in.
        tb.m_toolTransforms = Enumerable.Range(0, 3).Select(i => { var t = Rect("Tool" + i, bench); t.anchoredPosition = new Vector2(10 * i, 0); return (Transform)t; }).ToArray();
        tb.Show();
        // Another layer is shown by name and its clone destroyed directly. The one layer left is
        // the one the bench is expected to take down itself.
        BlockLayer.Show("BlockLayer"); Engine.Step();
        UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectsOfType<BlockLayer>().First(b => b.name == "BlockLayer(Clone)").gameObject); // a later layer goes by other means
        Engine.Step();
        Assert.Equal(1, Blocks);
        // At the start of the slide the first tool is held off at x -200.
        Assert.Equal(-200f, ((RectTransform)tb.m_toolTransforms[0]).anchoredPosition.x, 2);
        // After 1.8 s the bench and every tool are at rest, the bench's block layer is gone, and
        // both slide sounds have played.
        Run(1.8f);
        Assert.Equal(0f, bench.anchoredPosition.x, 2);
        for (int i = 0; i < 3; i++) Assert.Equal(10f * i, ((RectTransform)tb.m_toolTransforms[i]).anchoredPosition.x, 2);
        Assert.Equal(0, Blocks);
        Assert.Contains("Sound/sidebar", AudioManager.Instance.played); Assert.Contains("Sound/swish3", AudioManager.Instance.played);

        // Tool 2 already carries a FinishTick child, and tool 0 is passed twice. Of these three
        // calls, the test expects the count to rise by one only.
        Go("FinishTick", tb.m_toolTransforms[2]);
        tb.ShowToolFinishTick(tb.m_toolTransforms[0]); tb.ShowToolFinishTick(tb.m_toolTransforms[2]); tb.ShowToolFinishTick(tb.m_toolTransforms[0]);
        Assert.Equal(1, tb.m_finishCount);
        // Unity's Destroy takes effect at the end of the frame, so a step is needed before the
        // FinishTick children can be seen gone from both tools.
        tb.Reset(); Engine.Step();
        Assert.Equal(0, tb.m_finishCount); Assert.Null(tb.m_toolTransforms[2].Find("FinishTick")); Assert.Null(tb.m_toolTransforms[0].Find("FinishTick"));

        // Hide returns the bench to x -90 within 0.5 s and deactivates it.
        tb.Hide(); Run(0.5f);
        Assert.Equal(-90f, bench.anchoredPosition.x, 2); Assert.False(bench.gameObject.activeSelf);
        NoScriptErrors();
    }

    [Fact]
    public void ProgressBarClampsItsFillRestartsTheLightSweepAndAutoRuns()
    {
        var pb = Add<ProgressBar>("Progress");
        pb.bar = Rect("Bar", pb.transform); var img = pb.bar.gameObject.AddComponent<Image>();
        // The light sweep's rest position is x 335. A restart sends it to -335, the same value
        // negated.
        pb.lights = Rect("Lights", pb.transform); pb.lights.anchoredPosition = new Vector2(335, 5);
        // 1.4 is clamped to 1. The fill follows, and the sweep is restarted from -335.
        pb.progress = 1.4f;
        Assert.Equal(1f, pb.progress); Assert.Equal(1f, img.fillAmount);
        Assert.Equal(-335f, pb.lights.anchoredPosition.x);
        // Negative progress clamps to 0.
        pb.progress = -0.2f;
        Assert.Equal(0f, img.fillAmount);
        // 0.9 s after the restart the lights are still at -335. Setting a new value now does not
        // restart them, and 0.7 s later they have reached 335.
        Run(0.9f); Assert.Equal(-335f, pb.lights.anchoredPosition.x);
        pb.progress = 0.5f; // the sweep is under way: not restarted
        Run(0.7f);
        Assert.Equal(335f, pb.lights.anchoredPosition.x, 1); Assert.Equal(0.5f, img.fillAmount);
        // AutoRun(1) drops the fill to 0 and fills it over about 1 s. It is between 0.3 and 0.9 at
        // 0.5 s and full at 1.1 s.
        pb.AutoRun(1f);
        Assert.Equal(0f, img.fillAmount);
        Run(0.5f); Assert.InRange(img.fillAmount, 0.3f, 0.9f);
        Run(0.6f); Assert.Equal(1f, img.fillAmount);
        // Reset empties the fill at once.
        pb.Reset(); Assert.Equal(0f, img.fillAmount);
        NoScriptErrors();
    }

    /// <summary>
    /// The string splits on '$' into event name, parameter and sound. An empty part or a missing
    /// part comes back null. For example, "hit$$boom" gives a null parameter, "step" gives nulls
    /// after the name, and "" gives all nulls.
    /// </summary>
    [Theory]
    [InlineData("hit$big$boom", "hit", "big", "boom")]
    [InlineData("hit$$boom", "hit", null, "boom")]
    [InlineData("step", "step", null, null)]
    [InlineData("", null, null, null)]
    public void AnimEventSplitsNameParamAndSoundForItsListeners(string s, string name, string param, string sound)
    {
        var ae = Add<Bone2D.AnimEvent>("Armature");
        // Called before any listener is added, this must raise no script error.
        ae.OnAnimEvent(new AnimationEvent { stringParameter = s }); // no listener: nothing
        Bone2D.EventData got = null;
        ae.onDragonBoneEvent += d => got = d;
        // SendMessage reaches OnAnimEvent by name, as an animation event would. The int and float
        // parameters are passed through unchanged into the EventData.
        ae.gameObject.SendMessage("OnAnimEvent", new AnimationEvent { stringParameter = s, intParameter = 3, floatParameter = 0.5f });
        Assert.Equal((name, param, sound, 3, 0.5f), (got.eventName, got.stringParam, got.sound, got.intParam, got.floatParam));
        NoScriptErrors();
    }

    class EnableCount : MonoBehaviour { public int times; void OnEnable() => times++; } // a probe on a prefab: counts each time it goes up

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void GlobalManagerAsksForTheInterstitialOnResumeUnlessAdsAreRemovedOrOneIsUp(bool adsRemoved, bool adUp)
    {
        // The IAP flag decides whether the interstitial may be asked for on resume.
        PluginManager.Instance.IsAdRemovedByIAP = adsRemoved;
        // The prefab is stored inactive with a probe attached, so EnableCount records only the
        // times the copy is later switched on.
        Prefab("BlockLayerAds", g => { g.SetActive(false); g.AddComponent<BlockLayerAds>(); g.AddComponent<EnableCount>(); });
        SceneManager.LoadScene("Home");
        // In the adUp row a fullscreen ad is already showing before the app resumes.
        if (adUp) PluginManager.Instance.AdNetworkShows(AdType.FULLSCREEN_ADS);
        var gm = ADFix.GlobalManager.Instance;
        // Instance returns the same object each time. A second GlobalManager added later is gone
        // after one step, leaving one.
        Assert.Same(gm, ADFix.GlobalManager.Instance);
        Add<ADFix.GlobalManager>("Second"); Engine.Step();
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ADFix.GlobalManager>());
        int resumed = 0, willShow = 0; var failed = new List<AdType>();
        gm.onAppResume.AddListener(() => resumed++); gm.onInterstitialWillShow.AddListener(() => willShow++);
        // failed collects the ad types reported to OnAdsFailedHandler. The test reads a
        // FULLSCREEN_ADS entry there as the interstitial having been asked for and not shown.
        PluginManager.Instance.OnAdsFailedHandler += failed.Add;
        // The resume message is sent by name, and the Map scene is loaded straight after, so the
        // result must survive a scene change.
        gm.gameObject.SendMessage("OnApplicationWillEnterForeground");
        SceneManager.LoadScene("Map");
        Run(0.1f);
        // Resume is raised once. The will-show event never fires, because no ad shows.
        Assert.Equal(1, resumed); Assert.Equal(0, willShow);
        // Only the row with ads not removed and no ad up should ask. The other two rows expect an
        // empty list.
        bool asked = !adsRemoved && !adUp;
        Assert.Equal(asked ? new[] { AdType.FULLSCREEN_ADS } : new AdType[0], failed);
        if (asked)
        {
            var layer = GameDataManager.Instance.blockLayerAds; // the one made on resume, kept across the scene load
            Assert.Equal(1, layer.GetComponent<EnableCount>().times); // shown while the ad was asked for
            Assert.False(layer.gameObject.activeSelf); // no ad showed: the block layer is taken down
        }
        NoScriptErrors();
    }

    [Fact]
    public void BannerTestControllerResetsTheBannerObject()
    {
        // The banner is found by its "BannerTest" tag. It starts scaled by 2 and offset to (30,
        // 40).
        var banner = Rect("Banner", Canvas()); banner.tag = "BannerTest";
        banner.localScale = Vector3.one * 2; banner.anchoredPosition = new Vector2(30, 40);
        Add<BannetTestController>("BannerTest");
        // One step is enough for BannetTestController to reset the banner's scale to one and its
        // position to zero.
        Engine.Step();
        Assert.Equal(Vector3.one, banner.localScale); Assert.Equal(Vector2.zero, banner.anchoredPosition);
        NoScriptErrors();
    }

    [Fact]
    public void LoadingDropControllerDismissesItsLoadingScreen()
    {
        // The loading screen for Home is created first and run 0.2 s before the component is
        // pointed at it.
        var loading = Loading.Create("Home"); bool removed = false;
        loading.OnRemoved += l => removed = true;
        Run(0.2f);
        var drop = Add<LoadingDropController>("Drop"); drop.m_loading = loading;
        // OnMirrorWillDisMiss removes the screen: OnRemoved fires and Loading.current is cleared.
        drop.OnMirrorWillDisMiss(); Run(0.1f);
        Assert.True(removed); Assert.Null(Loading.current);
        NoScriptErrors();
    }

    [Fact]
    public void MapTestManagerLoadsTheMapOneSecondAfterItsLoadingScreenGoes()
    {
        // The hook puts a MapTestManager into MapTest when that scene loads, as the scene itself
        // would.
        SceneManager.sceneLoaded += (s, _) => { if (s.name == "MapTest") Add<MapTestManager>("MapTestManager"); };
        var loading = Loading.Create("MapTest"); bool removed = false;
        loading.OnRemoved += l => removed = true;
        // At 0.2 s MapTest is loaded and its loading screen is gone. MapTest is still active at
        // 0.9 s, and Map is active by 1.4 s.
        Run(0.2f);
        Assert.Equal("MapTest", ActiveScene); Assert.True(removed);
        Run(0.7f);
        Assert.Equal("MapTest", ActiveScene);
        Run(0.5f);
        Assert.Equal("Map", ActiveScene);
        NoScriptErrors();
    }

    [Fact]
    public void OldLevelMapGreysNodesPastTheSavedLevelAndATapLoadsItsLevel()
    {
        BlockLayers();
        var cam = MainCamera();
        // As in the node test, the manager is added while inactive, so its start-up does not run.
        var mgrGo = Go("MapManager"); mgrGo.SetActive(false);
        MapManager.Instance = mgrGo.AddComponent<MapManager>();
        // With SetMapLevelUnlock(1) the test expects the first two nodes open and the last two
        // greyed.
        UnlockManager.instance.SetMapLevelUnlock(1);
        // The view's object stays inactive while its fields are wired. Its components start only
        // at SetActive(true), when every field is set.
        var root = Go("MapView"); root.SetActive(false);
        var view = root.AddComponent<BaseLevelMapView>(); root.AddComponent<SpriteLayerInputManager>();
        view.container = Go("Container", root.transform).transform;
        view.m_levelNodes = Enumerable.Range(0, 4).Select(i =>
        {
            // Four nodes sit at x -3, -1, 1 and 3. Each has a unit collider and an inactive Gray
            // child.
            var n = Add<SpriteRenderer>("Lv" + (i + 1), view.container); n.transform.position = new Vector3(-3 + 2 * i, 0, 0);
            n.gameObject.AddComponent<BoxCollider2D>().size = Vector2.one; Go("Gray", n.transform).SetActive(false);
            return n.transform;
        }).ToArray();
        var ui = Rect("MapUI").gameObject.AddComponent<BaseLevelMapUI>(); ui.m_mapView = view;
        ui.m_btnAudio = Rect("Audio", ui.transform); var audio = ui.m_btnAudio.gameObject.AddComponent<Toggle>();
        root.SetActive(true);
        Engine.Step();
        // A greyed node has its renderer off, its Gray child on and its collider off, all three
        // together.
        bool Grey(int i) => !view.m_levelNodes[i].GetComponent<SpriteRenderer>().enabled && view.m_levelNodes[i].Find("Gray").gameObject.activeSelf && !view.m_levelNodes[i].GetComponent<Collider2D>().enabled;
        Assert.False(Grey(0)); Assert.False(Grey(1)); Assert.True(Grey(2)); Assert.True(Grey(3));
        // The audio toggle starts on. Switching it off saves "audio" as 0 and mutes AudioListener.
        Assert.True(audio.isOn);
        audio.isOn = false;
        Assert.Equal(0, PlayerPrefs.GetInt("audio")); Assert.Equal(0f, AudioListener.volume);

        Tap(cam.WorldToScreenPoint(view.m_levelNodes[2].position)); Run(0.2f);
        Assert.Equal(0, Blocks); // a greyed node takes no tap
        // A tap on the open node Lv2 raises one block layer.
        Tap(cam.WorldToScreenPoint(view.m_levelNodes[1].position)); Run(0.2f);
        Assert.Equal(1, Blocks);
        // The layer stays up through the wait, and the scene named after the node, "Lv2", is
        // active 4.4 s after the tap.
        Run(1.3f);
        Assert.Equal(1, Blocks); // kept through the zoom
        Run(2.9f);
        Assert.Equal("Lv2", ActiveScene);
        NoScriptErrors();
    }
}
