/*
 * Extension that cancels a transform's tweens and plays a two-hop jump in place.
 */
using UnityEngine;
using DG.Tweening;

public static class ToolKit
{

    public static void Jump(this Transform tool)
    {
        tool.DOKill();
        tool.DOLocalJump(tool.localPosition, 20.0f, 2, 1).SetEase(Ease.Linear);
    }
}
