// Stands in for the studio framework's widgets: SpriteMask, Particle2DSystem, Particle2DUGUI, SpriteLayerInputManager, UITouchLock, UITouchScale, ToolIconButton, MoreGameButton, JumpingNumberTextController.
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

// Clips sprites drawn with maskMaterials to maskSize (a rect in the mask's 0..1 space), passed to them as _MaskX/_MaskY/_MaskW/_MaskH.
public class SpriteMask : MonoBehaviour
{
    public Material[] maskMaterials = new Material[0];
    public Rect maskSize = new Rect(0, 0, 1, 1);

    void LateUpdate()
    {
        foreach (var m in maskMaterials)
            if (m) { m.SetFloat("_MaskX", maskSize.x); m.SetFloat("_MaskY", maskSize.y); m.SetFloat("_MaskW", maskSize.width); m.SetFloat("_MaskH", maskSize.height); }
    }
}

// A burst: Play shows its object and plays the particle systems under it (no particles are drawn here).
public class Particle2DSystem : MonoBehaviour
{
    public void Play()
    {
        gameObject.SetActive(true);
        foreach (var ps in GetComponentsInChildren<ParticleSystem>()) ps.Play();
    }
}

public class Particle2DUGUI : Particle2DSystem { }

// On a press, raycasts its layers at the pointer and sends OnClick(TouchEvent) to its own GameObject
// with the topmost sprite object hit.
public class SpriteLayerInputManager : MonoBehaviour
{
    public class TouchEvent
    {
        public GameObject pointerOnObject;
    }

    public LayerMask layers = -1;

    void Update()
    {
        if (!Input.GetMouseButtonDown(0)) return;
        var w = UIHit.ToWorld(Input.mousePosition);
        GameObject best = null;
        int order = int.MinValue;
        foreach (var h in Physics2D.RaycastAll(w, Vector2.zero, 0f, layers))
        {
            var r = h.collider.GetComponent<Renderer>();
            int o = r ? r.sortingOrder : int.MinValue + 1;
            if (best == null || o > order) { best = h.collider.gameObject; order = o; }
        }
        if (best) SendMessage("OnClick", new TouchEvent { pointerOnObject = best }, SendMessageOptions.DontRequireReceiver);
    }
}

// A lock over a UI item, locking while enabled; Unlock lifts it.
public class UITouchLock : MonoBehaviour
{
    public void Unlock() => enabled = false;
}

// Shrinks its object while pressed and springs back on release. A press on it (when nothing above it takes the press)
// while it is enabled raises onTouchDown with it.
public class UITouchScale : MonoBehaviour
{
    [Serializable] public class TouchEvent : UnityEvent<UITouchScale> { }
    public TouchEvent onTouchDown = new TouchEvent();
    Vector3 m_base;
    bool m_down;

    void Update()
    {
        if (!m_down && Input.GetMouseButtonDown(0) && UIHit.Pressed(transform, Input.mousePosition))
        {
            m_down = true;
            m_base = transform.localScale;
            transform.DOScale(m_base * 0.9f, 0.1f);
            onTouchDown.Invoke(this);
        }
        else if (m_down && !Input.GetMouseButton(0)) Release();
    }

    void OnDisable() { if (m_down) Release(); }
    void Release() { m_down = false; transform.DOKill(); transform.DOScale(m_base, 0.1f); }
}

// A sidebar tool icon that may be locked (lockIcon shown); Unlock(anim) removes the lock, popping it when anim.
public class ToolIconButton : MonoBehaviour
{
    public GameObject lockIcon;

    public void Unlock(bool anim)
    {
        if (!lockIcon) return;
        if (!anim) { lockIcon.SetActive(false); return; }
        lockIcon.transform.DOScale(0f, 0.3f).OnComplete(() => lockIcon.SetActive(false));
    }
}

// A click (press and release on it: its Collider2D in the world, or its rect on the UI) asks PluginManager
// for the more-games page and raises OnMouseClick.
public class MoreGameButton : MonoBehaviour
{
    public UnityEvent OnMouseClick = new UnityEvent();
    bool m_down;

    bool Over()
    {
        Vector2 p = Input.mousePosition;
        var c = GetComponent<Collider2D>();
        if (c) return c.enabled && c.OverlapPoint(UIHit.ToWorld(p));
        return RectTransformUtility.RectangleContainsScreenPoint(transform as RectTransform, p, null);
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0)) m_down = Over();
        else if (m_down && Input.GetMouseButtonUp(0))
        {
            m_down = false;
            if (!Over()) return;
            PluginManager.Instance.moreGame.show(1);
            OnMouseClick.Invoke();
        }
    }
}

// Counts number up from 0 to 100 over a second.
public class JumpingNumberTextController : MonoBehaviour
{
    public int number;

    // Jumps from 0 to 100, as the photo's score does.
    public void TestChange()
    {
        number = 0;
        StopAllCoroutines();
        StartCoroutine(Jump());
    }

    IEnumerator Jump()
    {
        for (float t = 0; t < 1f; t += Time.deltaTime)
        {
            number = (int)Mathf.Lerp(0, 100, t);
            yield return null;
        }
        number = 100;
    }
}
