/*
 * Starts an endless pulse on a transform: scale up to 1.1, then back to 1.0, each step lasting
 * speed seconds, repeating forever.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Effect anim kit.  UI 特效动画播放器
/// </summary>
public class EffectAnimKit{
	
    public static void ScaleLoop(Transform tf, float speed = 1)
    {
        var sq = DOTween.Sequence();
        sq.SetAutoKill(true);
        sq.Append(tf.DOScale(1.1f, speed));
        sq.Append(tf.DOScale(1.0f, speed));
        sq.Play().SetLoops(-1);
    }
}
