/*
 * Side-bar UI for the second level. It deactivates the four gated tools on init, then shows the
 * tool bar after one second and the scene lock after two, holding an input block until the lock
 * appears. ActiveTools enables the gated tools for steps 2 to 5.
 */
using UnityEngine;


public class Lv2UIController : BaseSpaUI {

    public Transform[] m_inActiveTools;//非激活状态的道具
    public RectTransform m_Lv2EyemaskIcons;
    public override void OnInit() {
		base.OnInit ();
		ActiveTools (false);
	}

	public override void OnStart() {
        base.OnStart();
        BlockLayer.Show("BlockLayer2");
        // 显示右侧道具菜单
        PerformKit.performWithDelay (() => {
			ShowToolSideBar (true);
		},1);

        PerformKit.performWithDelay (() => {
            BaseSalonManager.Instance.ShowSceneLocking ();
            BlockLayer.Remove(0.0f);
        },2);
	}

    public void ShowEyemaskIcons() {
		ShowSideBar2nd (m_Lv2EyemaskIcons);
	}

	

	public override void UnlockContents() {

	}
		

	/// <summary>
	/// Steps 2, 3 and 4 enable drag tools and step 5 a touch tool; any other index does nothing.
	/// </summary>
	public override void ActiveTools(bool active, int index = 0) {
		if (active) {
			switch (index) {
			case 2:
                ActiveDragTool (m_inActiveTools [0]);
				break;
			case 3:
                ActiveDragTool (m_inActiveTools [1]);
                    break;
			case 4:
                ActiveDragTool (m_inActiveTools [2]);
                    break;
			case 5:
                ActiveTouchTool (m_inActiveTools [3]);
				break;
			}
			
		} else {
            ActiveDragTool(m_inActiveTools[0], false);
            ActiveDragTool(m_inActiveTools[1], false);
            ActiveDragTool(m_inActiveTools[2], false);
            ActiveTouchTool(m_inActiveTools[3], false);
        }
	}
}
