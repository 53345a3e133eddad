/*
 * Prepares the story menu. Its skip action hides the skip button and clears the pause flag that
 * StoryViewController waits on.
 */
using UnityEngine;

public class StoryUIController : BaseView {

    public MenuController m_menu;

    #region Init
    public void Init() {
        InitMenu();
    }

    void InitMenu() {
        m_menu.OnPreloaded += delegate () {
            m_menu.Init();
        };
        m_menu.OnClickSkipAction += delegate () {
            m_menu.SetSkipActive(false);
            StoryManager.Instance.viewController.ResumeDialog();
        };
        m_menu.StartPreLoad();
    }
    #endregion
}
