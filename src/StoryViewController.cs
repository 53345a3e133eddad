using UnityEngine;
using System.Collections;

public class StoryViewController : BaseView {

    #region Init
    public void Init() {
    }

    public void StartGame() {
        StartCoroutine(StartAnim());
    }

    IEnumerator StartAnim() {
        yield return new WaitForSeconds(0.15f);
     
        GameAudio.Instance.PlayVO(2);
        yield return new WaitForSeconds(7);
        ShowSkip();
        PauseDialog();

        while(DialogWaiting()) {
            yield return 0;
        }

        // This is set before the map loads, so MapViewController.OnStart takes the home branch and
        // shows the select view.
        MapManager.isHomeEnter = true;
        Loading.Create("Map", 0);
    }

    public bool DialogWaiting() {
        return StoryManager.Instance.uiController.m_menu.pauseDialog;
    }

    public void PauseDialog() {
        StoryManager.Instance.uiController.m_menu.pauseDialog = true;
    }

    public void ResumeDialog() {
        StoryManager.Instance.uiController.m_menu.pauseDialog = false;
    }

    public void ShowSkip() {
        StoryManager.Instance.uiController.m_menu.ShowSkip(0);
    }
    #endregion
}
