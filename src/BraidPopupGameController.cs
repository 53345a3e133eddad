/*
 * A popup mini-game for styling braids. A click on a numbered item swaps the select panel for the
 * slide panel and loads that number's three state images. Dragging the tool counts strokes, where
 * a stroke is a hover over collider 1 followed by collider 2. Every six strokes finish one round.
 * The first round shows state 2. The second round shows state 3, locks the tool, plays the
 * completion effects and, 2 s later, calls Complete(true). The hover flag and both counters hold
 * the progress between tool events.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BraidPopupGameController : BasePopupGame
{

    public Transform m_selectContent;
    public Transform m_slideContent;
    public Transform m_slide1;
    public Transform m_slide2;
    public Transform m_slide3;
    public Transform m_tool;
    private bool m_toolPickup;
    private bool m_isPlaySlideAnim;
    public int m_selectIndex;

    public FingerMoveTipController m_dragToolTip;
    public BoxCollider2D m_collider1;
    public BoxCollider2D m_collider2;
    public Transform m_closeImage;
    public Transform m_closeOK;

    public ParticleSystem m_starBlinkSmall;


    private bool m_isCollider1;
    private bool m_isCollider2;

    /// <summary>
    /// Counts strokes within the current round and is reset to 0 on the sixth one;
    /// m_toolSlideAllCount counts finished rounds and is never reset in this class.
    /// </summary>
    private int m_toolSlideCount;
    private int m_toolSlideAllCount;
    protected override void StartGame()
    {
       
    }

    void Update()
    {

        // The flag is set once, on the first frame the tool is held, and releasing the tool does
        // not clear it.
        if (!m_isPlaySlideAnim && m_toolPickup)
        {
            m_isPlaySlideAnim = true;
        }
    }
    public void OnSelectClick(Transform item)
    {
        m_selectContent.gameObject.SetActive(false);
        m_slideContent.gameObject.SetActive(true);
        // The item's name must be an integer or int.Parse throws; an item named "3" loads
        // "Lv2/braid_popup/slide/3/state1_3.png" and the state2 and state3 files alike.
        int index = int.Parse(item.name);
        m_selectIndex = index;
        string slideImage = StringKit.CombineString("Lv2/braid_popup/slide/", index.ToString() , "/state1_", index.ToString(), ".png");
        string slideImage2 = StringKit.CombineString("Lv2/braid_popup/slide/", index.ToString(), "/state2_", index.ToString(), ".png");
        string slideImage3 = StringKit.CombineString("Lv2/braid_popup/slide/", index.ToString(), "/state3_", index.ToString(), ".png");
        // The three loads run as separate coroutines, so they may finish in any order; their
        // callbacks do nothing.
        StartCoroutine(LoadSpriteAndReplace(slideImage, m_slide1.GetComponent<Image>(), (tex) =>
        {
        }));
        StartCoroutine(LoadSpriteAndReplace(slideImage2, m_slide2.GetComponent<Image>(), (tex) =>
        {
            
        }));
        StartCoroutine(LoadSpriteAndReplace(slideImage3, m_slide3.GetComponent<Image>(), (tex) =>
        {
            
        }));
        m_dragToolTip.gameObject.SetActive(true);
        m_dragToolTip.Show(3);
    }


    public void OnToolStart()
    {
        m_toolPickup = true;
    }

    public void OnToolEnd()
    {
        m_toolPickup = false;
    }

    /// <summary>
    /// Shows the three states one second apart, then locks and returns the tool and finishes after
    /// one more second, about 4 s in all.
    /// </summary>
    IEnumerator SlideAnim()
    {
        yield return new WaitForSeconds(1);
        m_slide1.gameObject.SetActive(true);
        m_slide2.gameObject.SetActive(false);
        m_slide3.gameObject.SetActive(false);
        yield return new WaitForSeconds(1);

        m_slide1.gameObject.SetActive(false);
        m_slide2.gameObject.SetActive(true);
        m_slide3.gameObject.SetActive(false);

        yield return new WaitForSeconds(1);
        m_slide1.gameObject.SetActive(false);
        m_slide2.gameObject.SetActive(false);
        m_slide3.gameObject.SetActive(true);
        m_tool.GetComponent<CollisionTriggerTool>().SetDragEnable(false);
        m_tool.GetComponent<CollisionTriggerTool>().drager.BackPosition();
        yield return new WaitForSeconds(1);
        OnSlideFinish();

    }

    void OnSlideFinish()
    {
        StartCoroutine(Complete(true));
    }

    /// <summary>
    /// A stroke needs collider 1 then collider 2, and the flag is cleared once a stroke counts. So
    /// the hover order 1,2,1,2 gives two strokes, 2,2 gives none and 1,1,2 gives one.
    /// </summary>
    public void OnToolHover(CollisionTriggerTool tool)
    {
        if (tool.currentCollider == m_collider1)
        {
            m_isCollider1 = true;
        }
        if (tool.currentCollider  == m_collider2 && m_isCollider1)
        {
            m_isCollider1 = false;
            m_toolSlideCount++;

            // Twelve counted strokes in total reach the final state.
            if (m_toolSlideCount == 6)
            {
                SlideFinishOnce();
                m_toolSlideCount = 0;
            }
        }
    }

    void SlideFinishOnce()
    {
        Debug.Log("####  finish once  ####");
        m_toolSlideAllCount++;
        // Only round counts 1 and 2 change anything; any later round does nothing here.
        if (m_toolSlideAllCount == 1)
        {
            m_slide1.gameObject.SetActive(false);
            m_slide2.gameObject.SetActive(true);
            m_slide3.gameObject.SetActive(false);
        }
        if (m_toolSlideAllCount == 2)
        {
            m_slide1.gameObject.SetActive(false);
            m_slide2.gameObject.SetActive(false);
            m_slide3.gameObject.SetActive(true);
            // Drag is turned off and the tool is sent back before the finishing coroutine starts,
            // so no more strokes are counted during the 2 s wait.
            m_tool.GetComponent<CollisionTriggerTool>().SetDragEnable(false);
            m_tool.GetComponent<CollisionTriggerTool>().drager.BackPosition();
            m_tool.GetComponent<CollisionTriggerTool>().StopSounds();
            StartCoroutine(SLideFinishAllCallBack());
        }
    }

    /// <summary>
    /// Swaps the close image for the OK mark, plays the stars and the completion sound, then waits
    /// 2 s before ending the game.
    /// </summary>
    IEnumerator SLideFinishAllCallBack()
    {
        m_closeImage.gameObject.SetActive(false);
        m_closeOK.gameObject.SetActive(true);
        m_starBlinkSmall.Play();

        GameAudio.Instance.PlayToolComplete();
        yield return new WaitForSeconds(2);
        OnSlideFinish();
    }
}
