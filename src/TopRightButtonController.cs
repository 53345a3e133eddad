/*
 * Drives a top-right drop-down menu: a list toggle that fans out rate, camera, home, reset, shop
 * and more-game buttons, plus an audio toggle. Awake publishes the static Instance and lifts
 * btnList by its height plus 10. Start records the collapsed spot, parks the menu buttons there,
 * and StartAnim drops the list and audio buttons into view. OnClickButton routes clicks by name,
 * ShowButtons and HideButtons tween the menu open and closed, and m_clickEnable blocks clicks for
 * 0.35 s after each. When UnlockManager reports the full version, the shop button is hidden and
 * the whole panel moves to y -512.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class TopRightButtonController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; a later instance overwrites it.
    /// </summary>
    public static TopRightButtonController Instance;
    public Image btnRateus;
    public Image btnHome;
    public Image btnReset;
    public Image btnShop;
    public Image btnMoregame;
    public Image btnCamera;
    public Sprite btnCloseSprite;
    public Sprite btnOpenSprite;
    public RectTransform btnList;
    public RectTransform btnAudio;
    /// <summary>
    /// Spot the menu buttons are parked at and return to; Start sets it to m_listPos.
    /// </summary>
    Vector2 btnListPos;

    /// <summary>
    /// Cleared by ShowButtons and HideButtons and set again 0.35 s later by SetEnableClick, just
    /// after their 0.3 s tweens end.
    /// </summary>
    private bool m_clickEnable = true;
    private bool m_listOpened = false;

    private Vector2 m_listPos;
    private Vector2 m_audioPos;
     

    void Awake()
    {
        Instance = this;
        Vector2 offPos = btnList.anchoredPosition;
        // Example: a list at y -40 with height 100 moves to y 70, which is 110 higher.
        offPos = new Vector2(offPos.x, btnList.anchoredPosition.y + btnList.rect.height + 10);
        btnList.anchoredPosition = offPos;


        btnRateus.gameObject.SetActive(false);
        btnHome.gameObject.SetActive(false);
        btnReset.gameObject.SetActive(false);
        btnShop.gameObject.SetActive(false);
    }

    void Start()
    {
        btnListPos = btnList.anchoredPosition;
        // From the example, 70 - 100 gives -30, so after StartAnim the list rests 10 above its
        // placed y.
        m_listPos = new Vector2(btnList.anchoredPosition.x, btnList.anchoredPosition.y - btnList.rect.height);
        // The audio button is not raised in Awake, so its target is a full height below where it
        // was placed.
        m_audioPos = new Vector2(btnAudio.anchoredPosition.x, btnAudio.anchoredPosition.y - btnAudio.rect.height);
        // Replaces the value read two lines up, so the collapsed spot is the list's dropped
        // position.
        btnListPos = m_listPos;


        //audio on off
        int soundSetting = PlayerPrefs.GetInt("audio", 1);
        // A stored 1 (the default) means sound on, and the toggle is on when sound is off;
        // OnAudioChange keeps the same inverse mapping.
        btnAudio.GetComponent<Toggle>().isOn = (soundSetting == 0);
        // The listener is added after isOn is set, so the initial assignment does not call
        // OnAudioChange.
        btnAudio.GetComponent<Toggle>().onValueChanged.AddListener(OnAudioChange);


        // Must run after btnListPos is set, so the buttons are parked at the final collapsed spot.
        SetButtonHide();
        

        if(UnlockManager.instance.GetUnlockFullVersion())
        {
            // With the full version unlocked, the panel jumps to y -512 at once because the
            // duration is 0.
            btnShop.gameObject.SetActive(false);
            (this.transform as RectTransform).DOAnchorPosY(-512, 0).SetEase(Ease.OutCubic);
        }
        
        StartCoroutine(StartAnim());

    }

    IEnumerator StartAnim()
    {
        yield return new WaitForSeconds(0.25f);
        btnList.DOAnchorPosY(m_listPos.y, 0.5f).SetEase(Ease.InOutBack).OnComplete(delegate () { });
        yield return new WaitForSeconds(0.15f);
        // The audio button starts 0.15 s after the list, which staggers the two drops.
        btnAudio.DOAnchorPosY(m_audioPos.y, 0.5f).SetEase(Ease.InOutBack).OnComplete(delegate () { });
    }


    public void ShowButtons()
    {
        m_clickEnable = false;
        // Invoke calls the method by its name string, so renaming SetEnableClick requires changing
        // this string too.
        Invoke("SetEnableClick", 0.35f);

        btnRateus.gameObject.SetActive(true);
        btnReset.gameObject.SetActive(true);
        if(btnCamera)
        {
            btnCamera.gameObject.SetActive(true);
        }
        btnHome.gameObject.SetActive(true);
        if (!UnlockManager.instance.GetUnlockFullVersion())
        {
            btnShop.gameObject.SetActive(true);
        }

        // The target values are fixed layout positions; home and shop slide along x instead of y.
        btnRateus.rectTransform.DOAnchorPosY(343, 0.3f).SetEase(Ease.OutBack);
        if(btnCamera)
        {
            btnCamera.rectTransform.DOAnchorPosY(224, 0.3f).SetEase(Ease.OutBack);
        }
        // btnMoregame is never activated or deactivated here; it only moves between y 350 and 115.
        btnMoregame.rectTransform.DOAnchorPosY(115, 0.3f).SetEase(Ease.OutBack);
        btnReset.rectTransform.DOAnchorPosY(228, 0.3f).SetEase(Ease.OutBack);
        btnHome.rectTransform.DOAnchorPosX(-216, 0.3f).SetEase(Ease.OutBack);
        if (btnShop)
        {
            btnShop.rectTransform.DOAnchorPosX(-102, 0.3f).SetEase(Ease.OutBack);
        }

        btnList.GetComponent<Image>().sprite = btnCloseSprite;
        m_listOpened = true;
    }

    public void HideButtons()
    {
        m_clickEnable = false;
        Invoke("SetEnableClick", 0.35f);
        // Each button tweens back to btnListPos and is deactivated when its tween completes.
        btnRateus.rectTransform.DOAnchorPos(btnListPos, 0.3f).SetEase(Ease.InBack).OnComplete(delegate () { btnRateus.gameObject.SetActive(false); });
        if(btnCamera)
        {
            btnCamera.rectTransform.DOAnchorPos(btnListPos, 0.3f).SetEase(Ease.InBack).OnComplete(delegate () { btnCamera.gameObject.SetActive(false); });
        }
        btnHome.rectTransform.DOAnchorPos(btnListPos, 0.3f).SetEase(Ease.InBack).OnComplete(delegate () { btnHome.gameObject.SetActive(false); });
        btnReset.rectTransform.DOAnchorPos(btnListPos, 0.3f).SetEase(Ease.InBack).OnComplete(delegate () { btnReset.gameObject.SetActive(false); });
        if (btnShop)
        {
            // The shop button returns to btnListPos but stays active.
            btnShop.rectTransform.DOAnchorPos(btnListPos, 0.3f).SetEase(Ease.InBack);
        }

        btnList.GetComponent<Image>().sprite = btnOpenSprite;
        m_listOpened = false;

        btnMoregame.rectTransform.DOAnchorPosY(350, 0.3f).SetEase(Ease.InBack);
    }

    void SetButtonHide()
    {
        // Instant form of HideButtons, with no tweens and no click lock, used from Start.
        btnRateus.rectTransform.anchoredPosition = btnListPos;
        btnRateus.gameObject.SetActive(false);
        if (btnCamera)
        {
            btnCamera.rectTransform.anchoredPosition = btnListPos;
            btnCamera.gameObject.SetActive(false);
        }
        btnHome.rectTransform.anchoredPosition = btnListPos;
        btnHome.gameObject.SetActive(false);
        btnReset.rectTransform.anchoredPosition = btnListPos;
        btnReset.gameObject.SetActive(false);
        if (btnShop)
        {
            btnShop.rectTransform.anchoredPosition = btnListPos;
        }

        btnList.GetComponent<Image>().sprite = btnOpenSprite;
        m_listOpened = false;
        btnMoregame.rectTransform.anchoredPosition = new Vector2(btnMoregame.rectTransform.anchoredPosition.x, 350);
    }

    void SetEnableClick()
    {
        m_clickEnable = true;
    }

    public void OnClickButton(string btnName)
    {
        // Clicks are ignored while a menu toggle is in progress or while this component is
        // disabled.
        if(m_clickEnable == false)
        {
            return;
        }

        if(this.enabled == false)
        {
            return;
        }

        // Names not matched by any case do nothing.
        switch (btnName)
        {
            case "ButtonList":
                if(m_listOpened)
                {
                    HideButtons();
                }
                else
                {
                    ShowButtons();
                }
                break;
            case "ButtonRateus":
                RateUsPopUp popup = BasePopUp.Show<RateUsPopUp>("RateUsPopUp", btnRateus.transform);
                break;
            case "ButtonHome":
                Loading.Create("Home", 1.0f);
                break;
            case "ButtonReset":
                ResetGame();
                break;
            case "ButtonCamera":
                // Loads the PhotoPopUp prefab from Resources and places it under the Canvas at
                // local origin with unit scale.
                Transform tf = UnityEngine.Object.Instantiate<Transform>(Resources.Load<Transform>("Prefabs/PhotoPopUp"));
                tf.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
                tf.transform.localPosition = Vector3.zero;
                tf.transform.localScale = Vector3.one;
                break;
            case "ButtonMoreGame":
                PluginManager.Instance.moreGame.show(2);
                break;
            case "ButtonIAP":
                IapPopup iapPopup = BasePopUp.Show<IapPopup>("IapPopup", btnShop.transform);
                // OnShopCloseCallBack runs when the shop popup closes and checks the unlock again.
                iapPopup.onCloseEvent.AddListener(delegate () { OnShopCloseCallBack(); });
                break;
        }
    }

    private void OnShopCloseCallBack()
    {
        // If the full version is now unlocked, the shop button is hidden, the panel slides to y
        // -512 over 0.6 s, the banner is hidden and ads are removed.
        if (UnlockManager.instance.GetUnlockFullVersion())
        {
            btnShop.gameObject.SetActive(false);
            (this.transform as RectTransform).DOAnchorPosY(-512, 0.6f).SetEase(Ease.OutCubic);
            BannetTestController.Instance.hide();

            PluginManager.Instance.RemoveAllAds();
        }

        StartCoroutine(delegateShopCallback());
    }


    IEnumerator delegateShopCallback()
    {
        yield return new WaitForSeconds(0.25f);
        
    }


    void ResetGame()
    {
        // The popup's right-button event closes the menu, resets the map level in UnlockManager,
        // and resets the map view's progress.
        ResetPopupController popup = BasePopUp.Show<ResetPopupController>("ResetPopup", btnReset.transform);
        popup.onCloseEvent.AddListener(delegate () { });
        popup.OnClickRightEvent.AddListener(delegate () {
            HideButtons();
            UnlockManager.instance.ResetMapLevel();
            MapManager.Instance.viewController.ResetProgress(); });

    }

    //change音效
    void OnAudioChange(bool flag)
    {
        AudioManager.Instance.PlaySoundEffect("sound/button", 1.0f);
        // Assigning the value the toggle already holds does not raise onValueChanged again, so
        // this line does not recurse.
        btnAudio.GetComponent<Toggle>().isOn = flag;

        // A flag of true (toggle on) stores 0 and sets the volume to 0; false stores 1 and sets
        // the volume to 1.
        PlayerPrefs.SetInt("audio", flag ? 0 : 1);
        AudioListener.volume = flag ? 0 : 1;
        // Writes the preference to disk now instead of waiting for the application to quit.
        PlayerPrefs.Save();
    }
}
