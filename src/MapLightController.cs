/*
 * Twinkles child lights. Every 3 seconds one randomly chosen child SpriteRenderer fades out, fades
 * back in, holds for 10 seconds, then fades out again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using OpenResty.Games.UI;

public class MapLightController : MonoBehaviour
{
    private List<SpriteRenderer> m_lightSprite = new List<SpriteRenderer>();
    private float animateSpeed = 0.75f;

    private void Awake()
    {
        for (int i = 0; i < transform.childCount;i++)
        {
            SpriteRenderer sp = transform.GetChild(i).GetComponent<SpriteRenderer>();
            m_lightSprite.Add(sp);
        }
    }

    private void Start()
    {
        StartCoroutine(UpdateLightTrigger(3f));
    }

    private void Update()
    {
        
    }

    IEnumerator UpdateLightTrigger(float delay = 0f)
    {
        // Lights fire at once on start and then every 3 seconds; each round starts a fresh
        // coroutine instead of looping.
        UpdateLight();
        yield return new WaitForSeconds(delay);
        StartCoroutine(UpdateLightTrigger(3f));
    }

    void UpdateLight()
    {
        ShowLightAnim();
    }

    void ShowLightAnim()
    {
        //指定隨機數量
        int count = 1;

        // One index per round, drawn from 0 to the last light.
        var aList = NumberKit.GetNRandomFromZone(count, 0, m_lightSprite.Count - 1);

        RunLight(aList);

    }

    void StopLightAnim()
    {

    }

    void RunLight(List<int> lights)
    {
        for (int i = 0; i < lights.Count; i++)
        {
            SpriteRenderer sp = m_lightSprite[lights[i]];

            RunOneLight(sp);
        }
    }

    void RunOneLight(SpriteRenderer sprite)
    {
        Sequence seq = DOTween.Sequence();
        seq.Append(sprite.DOFade(0, animateSpeed));
        seq.Append(sprite.DOFade(1, animateSpeed));
        // One sequence lasts 12.25 s at the 0.75 s fade speed, so four or five run at once and a
        // light can be picked again while still animating.
        seq.AppendInterval(10);
        seq.Append(sprite.DOFade(0, animateSpeed));
        seq.AppendCallback(() =>
        {
            seq.Kill(true);
        });
        seq.Play();
    }
}
