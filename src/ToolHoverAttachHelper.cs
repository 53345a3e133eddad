/*
 * Snaps the tool's drag target onto a target over 0.6 s, shows the target's SpriteRenderer, hides
 * the tool's image and sends the tool back, then restores the tool when its return tween ends.
 * With imagePath set, bseView first loads that sprite into the renderer, and replaceCallback fires
 * after the load; the finish callback fires once the tool is back. Both callbacks are read only at
 * those moments, so set them before the sequence completes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ToolHoverAttachHelper : MonoBehaviour
{
    Action callback;
    Action replaceCallback;

    public void AttachGameObject(CollisionTriggerTool tool, GameObject target, bool removeCollider = true, string imagePath = null, BaseView bseView = null)
    {
        Transform colliderTF = target.transform;
        tool.drager.enabled = false;

        // Move and rotate are joined so they run together over the same 0.6 s; the callback
        // appended after them runs only when both end.
        Sequence s = DOTween.Sequence();
        s.SetAutoKill(true);
        s.Append(tool.drager.dragTarget.transform.DOMove(colliderTF.position, .6f).SetEase(Ease.OutBounce));
        s.Join(tool.drager.dragTarget.transform.DORotate(colliderTF.rotation.eulerAngles, .6f));
        s.AppendCallback(() =>{
            // A non-null imagePath needs a non-null bseView, because the loading coroutine is
            // started and run on bseView.
            if (imagePath != null)
            {
                string spriteName = imagePath;
                SpriteRenderer sr = colliderTF.GetComponent<SpriteRenderer>();
                bseView.StartCoroutine(bseView.LoadSpriteAndReplace(spriteName, sr, (obj) =>
                {
                    sr.enabled = true;
                    tool.drager.dragTarget.GetComponent<Image>().enabled = false;
                    // In this branch the tool returns only after the sprite has loaded and the
                    // renderer has been shown.
                    tool.BackPosition();

                    if (replaceCallback != null)
                    {
                        replaceCallback();
                    }
                }));
            }
            else
            {
                colliderTF.GetComponent<SpriteRenderer>().enabled = true;
                tool.drager.dragTarget.GetComponent<Image>().enabled = false;
                tool.BackPosition();
            }

            tool.drager.OnTweenOverAction += OnToolTweenBack;
        });
        s.Play();
        // Runs right after Play rather than after the tween, so the target stops counting as a hit
        // as soon as the attach starts.
        if (removeCollider)
        {
            Collider2D collider = target.GetComponent<Collider2D>();
            List<Collider2D> list = new List<Collider2D>();
            for (int i = 0; i < tool.colliders.Length; i++)
            {
                if (collider != tool.colliders[i])
                {
                    list.Add(tool.colliders[i]);
                }
            }
            tool.colliders = list.ToArray();
        }
    }

    private void OnToolTweenBack(UGUIDrag drager)
    {
        drager.OnTweenOverAction -= OnToolTweenBack;
        // Shows the tool image again, which the sequence callback hid.
        drager.dragTarget.GetComponent<Image>().enabled = true;
        drager.GetComponent<Image>().raycastTarget = true;
        drager.enabled = true;
        if (callback != null)
        {
            callback();
        }
        Destroy(gameObject);
    }

    public void SetFinishCallBack(Action aCallback)
    {
        callback = aCallback;
    }

    public void SetReplaceCallBack(Action aCallback)
    {
        replaceCallback = aCallback;
    }
}
