/*
 * Level 6 popup in which the player picks one of four types; the choice is stored in m_typeIndex
 * and the popup then completes.
 */
using UnityEngine;
using DG.Tweening;
using MedicalTool;

public class Lv6PopupGameController : BasePopupGame {
    //=====================================================================================
    //public varible

	public Transform m_seletedNecklace;

    public int m_typeIndex = 1;

    //=====================================================================================
    //private method
    //--------------base method
    protected override void InitGame() {
        
    }
    protected override void StartGame() {
        GameAudio.Instance.PlayVO(39);      
    }

    private void ShowSelectPop() {

    }





    //=====================================================================================
    //public method
    public void SelectType(int index) {
        // Only 1 to 4 change m_typeIndex; any other index keeps the previous value (1 by default),
        // yet Complete(true) still runs.
        if (index == 1) {
            m_typeIndex = 1;
        }
        if (index == 2) {
            m_typeIndex = 2;
        }
        if (index == 3) {
            m_typeIndex = 3;
        }
        if (index == 4) {
            m_typeIndex = 4;
        }
        StartCoroutine(Complete(true));
    }
}
