/*
 * Scroll-map counterpart of the level map UI, with the same Home, reset and shop buttons. Here the
 * audio toggle is inverted: on means muted. The stored "audio" value keeps the shared meaning of 1
 * = sound on, 0 = muted.
 */
using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;

#pragma warning disable  0108 
public class BaseScrollMapUI : BaseView
{
    // 游戏场景UI控制
    public BaseScrollMapView m_mapView;
    public RectTransform m_btnAudio;

    public void Init()
    {

    }

    void Start()
    {
        int audioState = PlayerPrefs.GetInt("audio", 1);
        // The toggle shows on only when the stored value is 0, which is muted.
        m_btnAudio.GetComponent<Toggle>().isOn = audioState == 0;
        m_btnAudio.GetComponent<Toggle>().onValueChanged.AddListener(OnAudioButtonChange);
    }

    // 回到Home场景
    public void OnHomeClick()
    {
        Loading.Create("Home");
    }

    // 重置小游戏流程
    public void OnResetClick(Transform btn)
    {
        var pop = BasePopUp.Show<ResetPopupController>("ResetPopup",btn);
        // ResetMapState is reached through a cast to MapViewController, so m_mapView must be that
        // type when the reset is confirmed.
        pop.OnClickRightEvent.AddListener(() => {
            //reset scene
            ((MapViewController)m_mapView).ResetMapState();
        });
    }

    // 打开充值界面
    public void OnShopClick(Transform btn)
    {
        var pop = BasePopUp.Show<IapPopup>("IapPopup", btn);
    }

    //  背景音游控制按钮
    public void OnAudioButtonChange(bool flag)
    {
        GameAudio.Instance.PlayCommonButton();
        m_btnAudio.GetComponent<Toggle>().isOn = flag;
        // Toggle on stores 0 and silences the listener. Toggle off stores 1 and sets full volume.
        PlayerPrefs.SetInt("audio", flag ? 0 : 1);
        AudioListener.volume = flag ? 0 : 1;
        PlayerPrefs.Save();
    }

}
