/*
 * Runs the on-screen buttons of the level map scene. Start restores the audio toggle from the
 * "audio" preference, where 1 means sound on. Button handlers load the Home scene or open the
 * reset or shop popup. Confirming the reset popup calls ResetMapState on m_mapView.
 */
using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;
using UnityEngine.Events;

public class BaseLevelMapUI : BaseView {
    // 游戏场景UI控制
    public BaseLevelMapView m_mapView;
    public RectTransform m_btnAudio;

    public void Init()
    {
         
    }

    void Start()
    {
        int audioState = PlayerPrefs.GetInt("audio", 1);
        // The toggle is set before the listener is added, so restoring the saved state does not
        // run OnAudioButtonChange. A missing key reads as 1, which means sound on.
        m_btnAudio.GetComponent<Toggle>().isOn = audioState == 1;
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
        // The right-hand popup button confirms the reset.
        pop.OnClickRightEvent.AddListener(() =>{
            //reset scene
            m_mapView.ResetMapState();
        });
    }

    // 打开充值界面
    public void OnShopClick(Transform btn)
    {
        var pop = BasePopUp.Show<IapPopup>("IapPopup",btn);
    }

    //  背景音游控制按钮
    public void OnAudioButtonChange(bool flag)
    {
        GameAudio.Instance.PlayCommonButton();
        m_btnAudio.GetComponent<Toggle>().isOn = flag;
        // The same 1 = on, 0 = off encoding that Start reads. Save writes it to disk right away.
        PlayerPrefs.SetInt("audio", flag? 1:0);
        AudioListener.volume = flag? 1:0;
        PlayerPrefs.Save();
    }
}
