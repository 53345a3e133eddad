/*
 * Fades a Spine skeleton's alpha to zero once hide is called; it is used for the unchosen gift
 * boxes and then for the chosen one.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules;
public class PresentPopupBoxController : MonoBehaviour
{
    private SkeletonAnimation sk;
    float keepTime = 10;
    float birthTime;
    Color currentColor;
    float step;
    bool startHide;
    void Awake ()
    {
        sk = GetComponent<SkeletonAnimation> ();
    }
    void Start ()
    {
        currentColor = sk.skeleton.GetColor ();
        // Alpha drops by a tenth of its starting value each frame, so alpha 1 reaches 0 after ten
        // frames; updates stop once more than keepTime seconds have passed since hide.
        step = currentColor.a / keepTime;
    }
    void Update ()
    {
        if (Time.time - birthTime > keepTime) {
            return;
        }
        if (startHide) {
            currentColor.a -= step;
            if (currentColor.a < 0) {
                currentColor.a = 0;
            }
            sk.skeleton.SetColor (currentColor);
        }
    }
    public void hide ()
    {
        startHide = true;
        birthTime = Time.time;
    }
}
