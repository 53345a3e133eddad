/*
 * Drives a looping finger-hint animation on a UI element that starts hidden. MoveFinger shows the
 * element and tweens it without end between two positions. HideFinger stops the tween and hides it
 * after an optional delay, and Close destroys the object.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class FingerController : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        // Starts hidden, so the finger only appears once MoveFinger is called.
        this.gameObject.SetActive(false);
    }

    void Start () {
	}
	
	// Update is called once per frame
	void Update () {	
	}

    public virtual void Close()
    {
        StartCoroutine(_Close());
    }

    IEnumerator _Close()
    {
        // A zero-second wait still defers destruction to a later frame instead of destroying
        // during the current call.
        yield return new WaitForSeconds(0.0f);
        Object.Destroy(this.gameObject);
    }

    public void MoveFinger(Transform tf1, Transform tf2)
    {
        this.gameObject.SetActive(true);
        RectTransform rect = this.gameObject.GetComponent<RectTransform>();
        if (rect)
        {
            rect.gameObject.SetActive(true);
            // The local positions of tf1 and tf2 are used directly as anchored positions, so they
            // are only meaningful in the same parent space as this element.
            rect.anchoredPosition = tf1.localPosition;
            // The move takes 1.6 seconds and jumps back to tf1 on each repeat; -1 loops never end,
            // so only HideFingerAnim's DOKill stops it.
            rect.DOAnchorPos(tf2.localPosition, 1.6f).SetLoops(-1, LoopType.Restart);
        }
    }

    public void HideFinger(float delay = 0)
    {
        //隐藏不用再启一个协程
        if (!this.gameObject.activeSelf)
        {
            // Unity cannot start a coroutine on an inactive object, and an inactive finger has
            // nothing to hide.
            return;
        }
        StartCoroutine(HideFingerAnim(delay));
    }

    IEnumerator HideFingerAnim(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.gameObject.SetActive(false);
        RectTransform rect = this.gameObject.GetComponent<RectTransform>();
        if (rect)
        {
            rect.DOKill();
            rect.gameObject.SetActive(false);
        }
    }
}
