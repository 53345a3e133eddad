using UnityEngine;

/// <summary>
/// The level's menu list; the managers read the finish button's position for the star effect.
/// </summary>
public class MenuListController : MonoBehaviour
{
    public Transform m_finishBtn;

    public void ShowFinishBtn(bool show)
    {
        m_finishBtn.gameObject.SetActive(show);
    }
}
