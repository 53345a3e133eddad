/*
 * Side-bar UI for the first level. It starts with the four gated tools inactive, then shows the
 * tool bar after one second under a blocking layer. It forwards hair colour icon clicks to
 * Lv1ViewController. ActiveTools maps step numbers 2 to 5 onto the gated tools, and the view
 * enables them one at a time as each step ends.
 */
using UnityEngine;


public class Lv1UIController : BaseSpaUI {
    
	public RectTransform m_Lv1ColorIcons;
    public Transform[] m_inActiveTools;//非激活状态的道具
	/// <summary>
	/// Set on the first colour pick, so closing the colour bar ticks the colour tool only if a
	/// colour was actually chosen.
	/// </summary>
	bool m_hairColorIconsClicked;
	public override void OnInit() {

		base.OnInit ();
		ActiveTools (false);
	}

	public override void OnStart() {

        base.OnStart();
		BlockLayer.Show ("BlockLayer2");
        // 显示右侧道具菜单
        PerformKit.performWithDelay (() => {
			ShowToolSideBar (true);
			BlockLayer.Remove (0.0f);
		},1);
    }

	public void ShowHairIcons() {

	}

	public void ShowHairColorIcons() {
		ShowSideBar2nd (m_Lv1ColorIcons);
	}

	public void OnHairColorIconsClick(Transform icon) 
	{

		m_hairColorIconsClicked = true;
		int index = int.Parse (icon.name);
		Lv1ViewController vCtrl = m_spaView as Lv1ViewController;
		vCtrl.OnHairColorIconClick (index);
		
		GameAudio.Instance.PlayRandomSound ();
		ShowSideBar2ndCloseOK (true);
	}


	protected override void OnHideSideBar2ndCallBack(Transform bar)
	{
		if (bar == m_Lv1ColorIcons) {
			if (m_hairColorIconsClicked) {
				Lv1ViewController vCtrl = m_spaView as Lv1ViewController;
				vCtrl.OnHairColorIconClickCloseCallBack ();
			}
		}
	}





	public override void UnlockContents() {
		UnlockToolIcons (m_Lv1ColorIcons);
	}




	/// <summary>
	/// Index 2 or 3 enables a drag tool, 4 or 5 a touch tool; any other index does nothing.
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
				ActiveTouchTool (m_inActiveTools [2]);
				break;
			case 5:
				ActiveTouchTool (m_inActiveTools [3]);
				break;
			}

		} else {
			ActiveDragTool (m_inActiveTools [0], false);
            ActiveDragTool(m_inActiveTools [1], false);
            ActiveTouchTool(m_inActiveTools [2], false);
            ActiveTouchTool(m_inActiveTools [3], false);
        }
	}
}
