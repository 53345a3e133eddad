/*
 * Drives the level-four UI panel. It starts with every tool hidden, then reveals the tool side bar
 * and the scene locking on a timed sequence. After that it turns on one tool at a time, by index,
 * as the view controller reports each finished step. It also records whether an icon was picked in
 * the zhijiajian icon bar. When that bar closes after a pick, it calls back into Lv4ViewController
 * so the tool can be closed out.
 */
using UnityEngine;
using UnityEngine.UI;

/**
 * Lv4 界面功能控件在这里； 
 */
public class Lv4UIController : BaseNailUI
{
    public RectTransform m_Lv4NailIcons;

    public RectTransform m_nextBtn;

    public Transform [] m_inActiveTools;

    private bool m_zhijiajianToolCallOnce = false;

    private bool m_zhijiajianIconsClicked = false;  

    public override void OnInit()
    {
        base.OnInit();      
        // Starting hidden means a tool appears only when Lv4ViewController enables it by index.
        ActiveTools(false); // 关闭所有工具
    }



    public override void OnStart()
    {
        base.OnStart();             

        // Input stays blocked until the second delayed step has shown the scene locking and
        // removed this block layer.
        BlockLayer.Show("BlockLayer2");  

        m_nextBtn.gameObject.SetActive(false);
        // 启动贴画贴纸工具
        PerformKit.performWithDelay(()=>{
            ShowToolSideBar(true);
        },1);

        PerformKit.performWithDelay(()=>{
            BaseSalonManager.Instance.ShowSceneLocking();

            BlockLayer.Remove();
        },2);
    }

    /**
    * 指甲贴侧边栏按键识别
    * 
    * @param active 是否被激活
    * @param index lv4 工具的索引
    */
    public override void ActiveTools(bool active,int index = 0)
    {
        if(active)
        {            
            // Indexes 2 to 5 map to m_inActiveTools 0 to 3. Index 4 turns on a touch tool and the
            // others turn on drag tools. Any other index does nothing, including the default 0,
            // and the array needs at least four entries.
            switch(index)
            {
                case 2:
                    ActiveDragTool(m_inActiveTools[0],true);   
                    break;
                case 3:
                    ActiveDragTool(m_inActiveTools[1],true);   
                    break;
                case 4:
                    ActiveTouchTool(m_inActiveTools[2],true);   
                    break;
                case 5:
                     ActiveDragTool(m_inActiveTools[3],true);   
                    break;
            }
        }else
        {
            ActiveDragTool(m_inActiveTools[0],false);
            ActiveDragTool(m_inActiveTools[1],false);
            ActiveTouchTool(m_inActiveTools[2],false);
            ActiveDragTool(m_inActiveTools[3], false); 
        }                
    }

    public void OnZhijiajianToolTouch()
    {
        ShowSideBar2nd(m_Lv4NailIcons);

         // The voice clip plays on the first touch only; later touches just reopen the icon bar.
         if(!m_zhijiajianToolCallOnce)
        {
            m_zhijiajianToolCallOnce = true;

            GameAudio.Instance.PlayVO(32);
        }
    }

    public void OnZhijiajianToolIconClick(Transform icon)
    {
        m_zhijiajianIconsClicked = true;
    }

    public void ShowNextBtn()
    {
        m_nextBtn.gameObject.SetActive(true);
    }

    public void OnNextBntClick()
    {
    }

    public override void UnlockContents()
    {
        UnlockToolIcons(m_Lv4NailIcons);        
    }

    protected override void OnHideSideBar2ndCallBack(Transform bar)
    {
    
        // Only the close of m_Lv4NailIcons counts, and only after an icon was picked, so closing
        // the bar without a choice leaves the tool in play.
        if(bar == m_Lv4NailIcons && m_zhijiajianIconsClicked)
        {
            Lv4ViewController ctrl = (Lv4ViewController)m_nailView;

            ctrl.OnZhijiajianIconClickCloseCallBack();
        }
    }

}
