/**
 * 用于更多游戏界面的按钮动画
 **/
using DG.Tweening;
using UnityEngine;

public class MoreGameAnim : MonoBehaviour
{
    /// <summary>
    /// Captured from the x scale on the first click and then reused, so repeated clicks cannot
    /// compound the enlargement; zero means it has not been captured yet.
    /// </summary>
    private float _baseScale;
    public float changeScale = 0.07f; //变化幅度相对于原始大小的比例
    public float during = 0.4f;
    
	// Update is called once per frame
	void Update () {
	
		//点击后产生变化动画
        if (Input.touchCount < 2 && Input.GetMouseButtonDown(0) && !InputUtil.CheckMouseOnUI() && IsInputHitMoregame())
	    {
           AudioManager.Instance.PlaySoundEffect("sound/button", 1f, 0f);
           if (_baseScale == 0)
           {
               _baseScale = transform.localScale.x;
           }
           // Killing running tweens first lets a new click restart the pulse: with base 1,
           // changeScale 0.07 and during 0.4, the object grows to 1.07 over 0.2 seconds, then
           // returns to 1 over 0.2 seconds.
           transform.DOKill();
            Sequence s = DOTween.Sequence();
           s.Append(transform.DOScale(_baseScale * (1 + changeScale), during/2));
           s.Append(transform.DOScale(new Vector3(_baseScale, _baseScale, 1), during/2));
           s.Play();
	    }
	}
    
    private bool IsInputHitMoregame()
    {
        
        RaycastHit2D[] results;
        //发射一条射线，Everything层
        results = (Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 0f,
            LayerMask.NameToLayer("Everything")));
        // The zero direction and distance make the cast a point test at the cursor; any hit on
        // this GameObject's own collider counts.
        foreach (var result in results)
        {
            if (result && result.collider.gameObject == this.gameObject)
            {
                return true;
            }
           
        }
        return false;

    }
}
