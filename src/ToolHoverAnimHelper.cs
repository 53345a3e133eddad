/*
 * Locks input while an effect plays on a target the tool touched, then returns the tool and
 * unlocks. AnimGameObject shows a block layer, disables dragging, drops the target's collider from
 * the tool's list so it can't trigger again, and runs the action. FinishAnim must follow; when the
 * tool's return tween ends, the handler restores the tool, releases the block layer through
 * BlockLayer.Remove(0) and destroys this helper's GameObject.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ToolHoverAnimHelper : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void AnimGameObject(CollisionTriggerTool tool, GameObject target, Action action, bool removeCollider = true)
    {


        BlockLayer.Show("BlockLayer2");
        Transform colliderTF = target.transform;
        tool.drager.enabled = false;

        if (removeCollider)
        {
            Collider2D collider = target.GetComponent<Collider2D>();
            List<Collider2D> list = new List<Collider2D>();
            // Keeps every collider except the target's, removing all copies of it from the tool's
            // array.
            for (int i = 0; i < tool.colliders.Length; i++)
            {
                if (collider != tool.colliders[i])
                {
                    list.Add(tool.colliders[i]);
                }
            }
            tool.colliders = list.ToArray();
        }
        if (action != null)
        {
            action();
        }
    }


    public void FinishAnim(CollisionTriggerTool tool)
    {
        tool.BackPosition();

        tool.drager.OnTweenOverAction += OnToolTweenBack;
    }

    private void OnToolTweenBack(UGUIDrag drager)
    {
        // Unsubscribes first so this handler runs once per finish, even though the dragger
        // outlives the helper.
        drager.OnTweenOverAction -= OnToolTweenBack;
        drager.GetComponent<Image>().raycastTarget = true;
        drager.enabled = true;
        BlockLayer.Remove(0);
        Destroy(gameObject);
    }
}
