// Stands in for the studio framework's drag tools: UGUIDrag, SpriteDrag, BaseTool, CollisionTriggerTool, SpriteCollisionTriggerTool, FoamTool, FoamCleanTool, ScribbleTool, ScribbleCleanTool, PaintCompleteChecker, RenderTexturePainter.
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

// Follows the pointer while held (pressed on its own rect, when nothing above it takes the press) and, on release
// or BackPosition, tweens its drag target home and raises OnTweenOverAction. One drag runs at a time.
public class UGUIDrag : MonoBehaviour
{
    internal static UGUIDrag s_dragging;
    public Transform dragTarget;
    public bool canDrag = true;
    public event Action<UGUIDrag> OnTweenOverAction;
    public event Action<UGUIDrag, PointerEventData> OnBeginDragAction, OnEndDragAction;
    public bool isDragging { get; private set; }
    Vector3 m_home, m_offset;
    Vector2 m_press;
    bool m_away;

    internal Transform Target => dragTarget ? dragTarget : transform;
    // Where the drag target is, in the world of sprites and colliders.
    internal virtual Vector2 TargetWorld => UIHit.ToWorld(Target.position);
    internal virtual Vector3 PointerPos(Vector2 screen) => screen;
    internal virtual bool Hit(Vector2 screen) => UIHit.Pressed(transform, screen);

    protected virtual void Update()
    {
        Vector2 p = Input.mousePosition;
        if (!isDragging)
        {
            if (canDrag && Input.GetMouseButtonDown(0) && !s_dragging && Hit(p))
            {
                var t = Target;
                t.DOKill();
                if (!m_away) m_home = t.localPosition;
                m_away = true;
                m_offset = t.position - PointerPos(p);
                isDragging = true;
                s_dragging = this;
                m_press = p;
                OnBeginDragAction?.Invoke(this, Event(p));
            }
        }
        else if (Input.GetMouseButton(0) && canDrag)
        {
            var t = Target;
            var q = PointerPos(p) + m_offset;
            t.position = new Vector3(q.x, q.y, t.position.z);
        }
        else
        {
            Stop();
            OnEndDragAction?.Invoke(this, Event(p));
            BackPosition();
        }
    }

    PointerEventData Event(Vector2 p) => new PointerEventData { position = p, pressPosition = m_press, pointerDrag = gameObject, dragging = isDragging };

    void Stop() { isDragging = false; if (s_dragging == this) s_dragging = null; }
    protected virtual void OnDisable() => Stop();

    public void BackPosition()
    {
        Stop();
        var t = Target;
        t.DOKill();
        if (!m_away) m_home = t.localPosition;
        t.DOLocalMove(m_home, 0.3f).OnComplete(() => { m_away = false; OnTweenOverAction?.Invoke(this); });
    }
}

// A world-space sprite drag: pressed on its Collider2D (or its renderer's bounds) under the main camera.
public class SpriteDrag : UGUIDrag
{
    internal override Vector2 TargetWorld => Target.position;
    internal override Vector3 PointerPos(Vector2 screen) => UIHit.ToWorld(screen);
    internal override bool Hit(Vector2 screen)
    {
        Vector2 w = UIHit.ToWorld(screen);
        var c = GetComponent<Collider2D>();
        if (c) return c.enabled && c.OverlapPoint(w);
        var r = GetComponent<Renderer>();
        return r && r.bounds.Contains(new Vector3(w.x, w.y, r.bounds.center.z));
    }
}

// A tool moved by the UGUIDrag/SpriteDrag on it: its hooks run as the drag starts, moves and ends.
public class BaseTool : MonoBehaviour
{
    public UGUIDrag drager;
    bool m_was;

    internal UGUIDrag Drag => drager ? drager : (drager = GetComponent<UGUIDrag>());

    protected virtual void Update()
    {
        var d = Drag;
        bool on = d && d.isDragging;
        if (on && !m_was)
        {
            m_was = true;
            OnToolStart();
        }
        if (on) OnToolMove(d.TargetWorld);
        else if (m_was) { m_was = false; StopSounds(); OnToolEnd(); }
    }

    internal virtual void OnToolStart() { }
    internal virtual void OnToolMove(Vector2 world) { }
    internal virtual void OnToolEnd() { }

    public void Unlock() { }
    public void StopSounds() { }
    public void SetDragEnable(bool enable) { var d = Drag; if (d) d.enabled = enable; }
    public void BackPosition() { var d = Drag; if (d) d.BackPosition(); }

    // 0: nothing new, 1: progress grew, 2: progress reached the rate (once, until the coverage drops below it again).
    internal static int Grow(float before, float after, float rate, ref bool done)
    {
        if (after < rate) done = false;
        if (after <= before) return 0;
        if (!done && after >= rate) { done = true; return 2; }
        return 1;
    }
}

internal static class ToolUtil
{
    internal static bool Live(Collider2D c) => c && c.enabled && c.gameObject.activeInHierarchy;

    internal static Collider2D[] Targets(Collider2D[] cs, Transform container)
    {
        if ((cs != null && cs.Length > 0) || !container) return cs ?? new Collider2D[0];
        var l = new List<Collider2D>();
        for (int i = 0; i < container.childCount; i++) { var c = container.GetChild(i).GetComponent<Collider2D>(); if (c) l.Add(c); }
        return l.ToArray();
    }

    internal static Collider2D Over(Collider2D[] cs, Vector2 w)
    {
        foreach (var c in cs) if (Live(c) && c.OverlapPoint(w)) return c;
        return null;
    }

    // Tip i belongs to target i of the first list; shown for targets still live.
    internal static void Tips(Transform[] tips, Collider2D[] all, bool show)
    {
        if (tips == null || all == null) return;
        for (int i = 0; i < tips.Length && i < all.Length; i++) if (tips[i]) tips[i].gameObject.SetActive(show && Live(all[i]));
    }

    internal static Transform Tip(Transform[] tips, Collider2D[] all, Collider2D c)
    {
        int i = all == null ? -1 : Array.IndexOf(all, c);
        return tips != null && i >= 0 && i < tips.Length ? tips[i] : null;
    }

    // The world rectangle a transform covers: its Collider2D, RectTransform (UI, through the camera), or Renderer.
    internal static Rect WorldRect(Transform t)
    {
        if (!t) return new Rect();
        var c = t.GetComponent<Collider2D>();
        if (c) { var b = c.bounds; return new Rect(b.min.x, b.min.y, b.size.x, b.size.y); }
        if (t is RectTransform rt)
        {
            var k = new Vector3[4]; rt.GetWorldCorners(k);
            Vector2 a = UIHit.ToWorld(k[0]), z = UIHit.ToWorld(k[2]);
            return Rect.MinMaxRect(Mathf.Min(a.x, z.x), Mathf.Min(a.y, z.y), Mathf.Max(a.x, z.x), Mathf.Max(a.y, z.y));
        }
        var r = t.GetComponent<Renderer>();
        if (r) { var b = r.bounds; return new Rect(b.min.x, b.min.y, b.size.x, b.size.y); }
        return new Rect(t.position.x - 0.5f, t.position.y - 0.5f, 1, 1);
    }
}

// Which cells of an n x n grid over an area the brush has passed; progress is the covered share.
internal class Coverage
{
    const int N = 16;
    readonly bool[] m_hit = new bool[N * N];
    int m_count;
    public float Progress => m_count / (float)(N * N);
    public void Clear() { Array.Clear(m_hit, 0, m_hit.Length); m_count = 0; }
    // radius is a share of the area's smaller side.
    public bool Mark(Rect area, Vector2 w, float radius)
    {
        if (area.width <= 0 || area.height <= 0) return false;
        float r = radius * Mathf.Min(area.width, area.height), r2 = r * r;
        bool grew = false;
        for (int j = 0; j < N; j++)
            for (int i = 0; i < N; i++)
            {
                var c = new Vector2(area.x + (i + 0.5f) * area.width / N, area.y + (j + 0.5f) * area.height / N);
                if (!m_hit[j * N + i] && (c - w).sqrMagnitude <= r2) { m_hit[j * N + i] = true; m_count++; grew = true; }
            }
        return grew;
    }
}

// Raises onStart as the drag starts (showing draggingTip and the tips of live targets), onHover every frame the drag
// target is over one of the colliders (currentCollider set), and onEnd on release.
public class CollisionTriggerTool : BaseTool
{
    [Serializable] public class ToolEvent : UnityEvent<CollisionTriggerTool> { }
    public Collider2D[] colliders = new Collider2D[0];
    public Transform collidersContainer;
    public Transform[] draggingTips = new Transform[0];
    public GameObject draggingTip;
    public Collider2D currentCollider;
    public Transform currentTip;
    public ToolEvent onStart = new ToolEvent(), onHover = new ToolEvent(), onEnd = new ToolEvent();
    Collider2D[] m_all;
    Collider2D m_over;

    internal override void OnToolStart()
    {
        colliders = ToolUtil.Targets(colliders, collidersContainer);
        if (m_all == null) m_all = colliders;
        ToolUtil.Tips(draggingTips, m_all, true);
        if (draggingTip) draggingTip.SetActive(true);
        onStart.Invoke(this);
    }

    internal override void OnToolMove(Vector2 world)
    {
        var c = ToolUtil.Over(colliders, world);
        m_over = c;
        if (!c) return;
        currentCollider = c;
        currentTip = ToolUtil.Tip(draggingTips, m_all, c);
        onHover.Invoke(this);
    }

    internal override void OnToolEnd()
    {
        m_over = null;
        ToolUtil.Tips(draggingTips, m_all, false);
        if (draggingTip) draggingTip.SetActive(false);
        onEnd.Invoke(this);
    }

    // After delay seconds shows the tips of the targets not yet done (still live).
    public void ShowUnFinishTip(float delay) => StartCoroutine(TipLater(delay));
    IEnumerator TipLater(float delay) { yield return new WaitForSeconds(delay); ToolUtil.Tips(draggingTips, m_all ?? colliders, true); }
}

public class SpriteCollisionTriggerTool : BaseTool
{
    [Serializable] public class ToolEvent : UnityEvent<SpriteCollisionTriggerTool> { }
    public Collider2D[] colliders = new Collider2D[0];
    public ToolEvent onStart = new ToolEvent(), onHover = new ToolEvent(), onEnd = new ToolEvent();
    Sprite m_default;
    Collider2D m_over;

    // The sprite this object shows again when a drag ends.
    public void SetDefaultSprite(Sprite sprite) => m_default = sprite;

    internal override void OnToolStart() { colliders = ToolUtil.Targets(colliders, null); onStart.Invoke(this); }

    internal override void OnToolMove(Vector2 world)
    {
        var c = ToolUtil.Over(colliders, world);
        if (c == m_over) return;
        m_over = c;
        if (!c) return;
        onHover.Invoke(this);
    }

    internal override void OnToolEnd()
    {
        m_over = null;
        var sr = GetComponent<SpriteRenderer>();
        if (m_default && sr) sr.sprite = m_default;
        onEnd.Invoke(this);
    }
}

// Foam (and its clean) marks area where the drag target passes; toolProgress is the covered share, complete at Rate.
public abstract class CoverTool<T> : BaseTool where T : CoverTool<T>
{
    [Serializable] public class ToolEvent : UnityEvent<T> { }
    public Transform area;
    public float toolProgress;
    public ToolEvent onStart = new ToolEvent(), onProgress = new ToolEvent(), onComplete = new ToolEvent(), onEnd = new ToolEvent();
    readonly Coverage m_cover = new Coverage();
    bool m_done;
    protected abstract float Rate { get; }

    internal override void OnToolStart() => onStart.Invoke((T)this);
    internal override void OnToolEnd() => onEnd.Invoke((T)this);
    internal override void OnToolMove(Vector2 world)
    {
        float before = toolProgress;
        if (!m_cover.Mark(ToolUtil.WorldRect(area), world, 0.2f)) return;
        toolProgress = m_cover.Progress;
        int g = Grow(before, toolProgress, Rate, ref m_done);
        if (g > 0) onProgress.Invoke((T)this);
        if (g == 2) onComplete.Invoke((T)this);
    }
}

public class FoamTool : CoverTool<FoamTool>
{
    public float addFoamCompleteRate = 0.8f;
    protected override float Rate => addFoamCompleteRate;
}

public class FoamCleanTool : CoverTool<FoamCleanTool>
{
    protected override float Rate => 0.8f;
}

// Scribbles onto (or erases) its checker's area (its painter when it has one; a scribble with a sourceTex paints that
// texture's pixels); complete when check.Progress reaches Rate.
public abstract class PaintTool<T> : BaseTool where T : PaintTool<T>
{
    [Serializable] public class ToolEvent : UnityEvent<T> { }
    public PaintCompleteChecker check;
    public ToolEvent onStart = new ToolEvent(), onProgress = new ToolEvent(), onComplete = new ToolEvent(), onEnd = new ToolEvent();
    bool m_done;
    protected abstract float Rate { get; }
    protected abstract bool Erase { get; }
    protected virtual Texture2D Source => null;

    internal override void OnToolStart() => onStart.Invoke((T)this);
    internal override void OnToolEnd() => onEnd.Invoke((T)this);
    internal override void OnToolMove(Vector2 world)
    {
        if (!check) return;
        float before = check.Progress;
        check.Mark(world, Erase, Source);
        int g = Grow(before, check.Progress, Rate, ref m_done);
        if (g > 0) onProgress.Invoke((T)this);
        if (g == 2) onComplete.Invoke((T)this);
    }
}

public class ScribbleTool : PaintTool<ScribbleTool>
{
    public Texture2D sourceTex;
    public float completeRate = 0.8f;
    protected override float Rate => completeRate;
    protected override bool Erase => false;
    protected override Texture2D Source => sourceTex;
}

public class ScribbleCleanTool : PaintTool<ScribbleCleanTool>
{
    protected override float Rate => 0.8f;
    protected override bool Erase => true;
}

// Measures how much of an area has been painted: its painter's coverage, or its own over itself.
public class PaintCompleteChecker : MonoBehaviour
{
    public RenderTexturePainter painter;
    readonly Coverage m_cover = new Coverage();

    public float Progress => painter ? painter.Cover.Progress : m_cover.Progress;
    public void Reset() { if (painter) painter.ClearCanvas(); else m_cover.Clear(); }

    internal void Mark(Vector2 world, bool erase, Texture2D source)
    {
        if (painter) painter.PaintWorld(world, erase, source);
        else m_cover.Mark(ToolUtil.WorldRect(transform), world, 0.2f);
    }
}

// Paints penColor (or a scribble's sourceTex, its pixel under the brush) or erases into renderTexture, a canvas the size
// of sourceTexture laid over this object's area; pixels where maskTexture is transparent stay unpainted.
public class RenderTexturePainter : MonoBehaviour
{
    public enum PaintType { DrawLine, Erase }
    public Texture2D sourceTexture;
    public Texture2D maskTexture;
    public RenderTexture renderTexture;
    public Material canvasMat;
    public Color penColor = Color.white;
    public float brushScale = 1f;
    public float brushSize = 0.1f;
    public bool isErase;
    public PaintType paintType;
    public bool isInited;
    internal readonly Coverage Cover = new Coverage();
    Vector2? m_last;

    public string sortingLayerName { get => R ? R.sortingLayerName : "Default"; set { if (R) R.sortingLayerName = value; } }
    public int sortingOrder { get => R ? R.sortingOrder : 0; set { if (R) R.sortingOrder = value; } }
    Renderer R => GetComponent<Renderer>();

    public void Init()
    {
        int w = sourceTexture ? sourceTexture.width : 256, h = sourceTexture ? sourceTexture.height : 256;
        renderTexture = new RenderTexture(w, h, 0);
        renderTexture.Create();
        canvasMat = new Material(Shader.Find("RenderTexturePainter/Canvas"));
        canvasMat.SetTexture("_SourceTex", sourceTexture);
        canvasMat.SetTexture("_RenderTex", renderTexture);
        if (R) R.material = canvasMat;
        isInited = true;
    }

    public void Drawing(Vector3 screenPos, Camera cam, bool end)
    {
        var c = cam ? cam : Camera.main;
        PaintWorld(c ? (Vector2)c.ScreenToWorldPoint(screenPos) : (Vector2)screenPos, isErase || paintType == PaintType.Erase);
        if (end) EndDraw();
    }

    public void EndDraw() => m_last = null;

    public void ClearCanvas()
    {
        if (renderTexture) renderTexture.Clear(new Color(0, 0, 0, 0));
        Cover.Clear();
        m_last = null;
    }

    // Stamps a line from the last point of this stroke to w.
    internal void PaintWorld(Vector2 w, bool erase, Texture2D brush = null)
    {
        if (!isInited) Init();
        var area = ToolUtil.WorldRect(transform);
        float r = brushSize * brushScale;
        Vector2 from = m_last ?? w;
        int steps = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(from, w) / Mathf.Max(1e-4f, r * Mathf.Min(area.width, area.height) * 0.5f)));
        for (int s = 1; s <= steps; s++)
        {
            var p = Vector2.Lerp(from, w, s / (float)steps);
            Cover.Mark(area, p, r);
            Stamp(area, p, r, erase, brush);
        }
        m_last = w;
    }

    void Stamp(Rect area, Vector2 p, float r, bool erase, Texture2D brush)
    {
        if (area.width <= 0 || area.height <= 0) return;
        int W = renderTexture.width, H = renderTexture.height;
        float u = (p.x - area.x) / area.width * W, v = (p.y - area.y) / area.height * H, rp = r * Mathf.Min(W, H);
        Color32 col = erase ? new Color32(0, 0, 0, 0) : (Color32)penColor;
        var pix = renderTexture.Pix;
        for (int y = Mathf.Max(0, (int)(v - rp)); y < Mathf.Min(H, (int)(v + rp) + 1); y++)
            for (int x = Mathf.Max(0, (int)(u - rp)); x < Mathf.Min(W, (int)(u + rp) + 1); x++)
            {
                if ((x - u) * (x - u) + (y - v) * (y - v) > rp * rp) continue;
                if (maskTexture && maskTexture.GetPixel(x * maskTexture.width / W, y * maskTexture.height / H).a <= 0) continue;
                pix[y * W + x] = brush ? (Color32)brush.GetPixel(x * brush.width / W, y * brush.height / H) : col;
            }
    }
}
