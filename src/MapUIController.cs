/*
 * Handles the model select view. Clicking an item records its index, plays a matching voice line
 * and refreshes the map. One second later the view hides and the map animation starts.
 */
using UnityEngine;
using DG.Tweening;

public class MapUIController : BaseScrollMapUI {

    public Transform m_selectView;
    public MoreGameButton m_moreGame;

    public int m_selectIndex = 1;

    public void Init() {
        m_moreGame.OnMouseClick.AddListener(delegate () {
            GameDataManager.Instance.isMoreGameBtnClick = true;
        });
    }

    public void OnItemClick(Transform tf) {
        m_selectIndex = int.Parse(tf.name);
        GameDataManager.Instance.modelIndex = m_selectIndex;
        GameAudio.Instance.PlayVO(3 + m_selectIndex);
        (m_mapView as MapViewController).ReloadState();

        PerformKit.performWithDelay(() => {
            HideSelectView();
        }, 1);

    }
    
    
    public void ShowSelectView() {
        m_selectView.gameObject.SetActive(true);

        GameAudio.Instance.PlayVO(3);
    }

    private void HideSelectView() {
        m_selectView.gameObject.SetActive(false);
        (m_mapView as MapViewController).StartMapAnim();
    }
}
