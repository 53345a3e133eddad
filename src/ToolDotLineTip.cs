/*
 * Blinking dotted-line tip built on a sprite's alpha. OnInit builds a paused looping sequence that
 * fades in, waits, fades out and waits, so it must run before any other method here. StartAnim
 * replays that sequence from the start. StopAnim pauses it and runs a separate 0.5 s fade-out that
 * deactivates the object, StopAnimAndHide also destroys it, and HideTip hides it at once.
 */
using UnityEngine;
using DG.Tweening;

public class ToolDotLineTip : BaseTip{
    Sequence m_animSeq;
    
	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {	
	}

    public override void OnInit()
    {
        //创建动画
        m_animSeq = DOTween.Sequence();
        SpriteRenderer sr = this.GetComponent<SpriteRenderer>();
        // mycolor is a copy with the sprite's original RGB; the callback below reuses it to force
        // alpha back to 0 at the start of every loop.
        Color mycolor = sr.color;
        float alpha = mycolor.a;
        mycolor.a = 0;
        sr.color = mycolor;

        m_animSeq.AppendCallback(  delegate()
        {
            mycolor.a = 0;
            sr.color = mycolor;
        });
        // Each fade lasts 1 / m_speed seconds; with m_speed 2 and m_intervalTime 0.5 one loop
        // takes 0.5 + 0.5 + 0.5 + 0.5 = 2 s.
        m_animSeq.Append(sr.DOFade(1, 1 / m_speed).SetEase(Ease.Linear));
        m_animSeq.AppendInterval(m_intervalTime);
        m_animSeq.Append(sr.DOFade(0, 1 / m_speed).SetEase(Ease.Linear));
        m_animSeq.AppendInterval(m_intervalTime);
        // m_times is the loop count, and the default of -1 blinks until stopped.
        m_animSeq.SetLoops(m_times);

        m_animSeq.Pause();
    }

    public override void StartAnim()
    {
        m_animSeq.Play();
        // Restart rewinds to the first step, so the blink always begins from alpha 0.
        m_animSeq.Restart(true);
    }

    public override void StopAnim()
    {
        m_animSeq.Pause();
        SpriteRenderer sr = this.GetComponent<SpriteRenderer>();
        Sequence sq = DOTween.Sequence();
        sq.SetAutoKill(true);
        sq.Append(sr.DOFade(0f, 0.5f).SetEase(Ease.Linear));
        sq.AppendCallback(delegate()
        {
            sr.gameObject.SetActive(false);
        });
        sq.Play();
    }

    public override void StopAnimAndHide()
    {
        StopAnim();
        // The 0.5 s destroy delay matches the fade-out in StopAnim, so the fade can finish first.
        UnityEngine.Object.Destroy(this.gameObject,0.5f);
    }

    public override void HideTip()
    {
        m_animSeq.Pause();
        SpriteRenderer sr = this.GetComponent<SpriteRenderer>();
        sr.gameObject.SetActive(false);
    }
}
