/*
 * Entry from home scrolls the map to the right and opens the select view. Otherwise it scrolls to
 * level m_levelDone + 1 (level 4 after 3 are done) and starts the map animation.
 */
using UnityEngine;
using DG.Tweening;

public class MapViewController : BaseScrollMapView {

    public override void OnStart() {
        if (MapManager.isHomeEnter) {
            m_groundScroll.SetPostionToRight();
            (m_mapUI as MapUIController).ShowSelectView();
        } else {
            m_groundScroll.SetPostionToLv(m_levelDone + 1);
            StartMapAnim();
        }
    }

    public void StartMapAnim() {
        StartCoroutine(StartAnim());
    }
}
