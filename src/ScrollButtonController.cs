/*
 * Turns a button into a step control for a ScrollRect: each click tweens the horizontal or
 * vertical normalized position by 0.1 over 0.4 seconds, lowering it for Left and Top and raising
 * it for Right and Down.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class ScrollButtonController : MonoBehaviour {
    public ScrollRect scrollRect;
    public Direction direction;

    public enum Direction
    {
        LeftBtn,
        RightBtn,
        TopBtn,
        DownBtn,
    }

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClickBtn);
    }

    void OnClickBtn()
    {
        // Clicks do nothing while the scroll view is missing or disabled, and a step is skipped
        // once the position already sits at or past its end.
        if (scrollRect && scrollRect.enabled)
        { 
            if (direction == Direction.LeftBtn)
            {
                if (scrollRect.horizontalNormalizedPosition > 0)
                {
                    // The 0.1 step is applied as is, so starting from 0.05 the target is -0.05.
                    scrollRect.DOHorizontalNormalizedPos(scrollRect.horizontalNormalizedPosition - 0.1f, 0.4f);
                }
            }
            else if (direction == Direction.RightBtn)
            {
                if(scrollRect.horizontalNormalizedPosition < 1)
                {
                    scrollRect.DOHorizontalNormalizedPos(scrollRect.horizontalNormalizedPosition + 0.1f, 0.4f);
                }
            }
            else if (direction == Direction.TopBtn)
            {
                if (scrollRect.verticalNormalizedPosition > 0)
                {
                    scrollRect.DOVerticalNormalizedPos(scrollRect.verticalNormalizedPosition - 0.1f, 0.4f);
                }
            }
            else if (direction == Direction.DownBtn)
            {
                if (scrollRect.verticalNormalizedPosition < 1)
                {
                    scrollRect.DOVerticalNormalizedPos(scrollRect.verticalNormalizedPosition + 0.1f, 0.4f);
                }
            }
        }
    } 
}
