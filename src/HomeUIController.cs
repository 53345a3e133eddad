/*
 * Drives the home screen's buttons and entry animation. Init hides the play button (scale zero,
 * turned 180°, Button disabled), shrinks logos 2 and 3 to zero, records logo 1's resting spot and
 * lifts it 400 units. ShowUI runs ShowLogo and then ShowPlay, which bring each element back and
 * start their looping pulses. The audio toggle stores "audio" in PlayerPrefs, where 1 means sound
 * on. ShowBottomBtn places the bottom buttons by whether ads were removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;
using UnityEngine.Networking;
using UnityEngine.UI;
using Bone2D;
using DG.Tweening;

public class HomeUIController : BaseView
{
    // 角色一左边人
    public Transform leftPeople;

    // 角色一右边人
    public Transform rightPeople;

    // Logo 1
    public RectTransform logo1;
    // 按钮
    public RectTransform btnPlay;

    // Logo 2
    public RectTransform logo2;

    // Logo 3
    public RectTransform logo3;

    // FB
    public RectTransform btn_fb;

    // 隐私
    public RectTransform btn_privacy;

    // 音频
    public RectTransform btnAudio;
    public RawImage btnAudioSelect;

    // 评分
    public RectTransform btn_rateus;

    // 商店
    public RectTransform btn_shop;

    public RectTransform btn_mg;
    public Transform _btnMoreGame;
    // 记录动画结束位置
    private Vector2 m_logo1Pos;
    private Vector2 m_logo2Pos;
    private float m_yMoreGame;

    public Armature m_modelSk;

    [Header("Particle")]
    public ParticleSystem logoParticle;
    public ParticleSystem playAppearParticle;
    public ParticleSystem m_sprayParticle;

    public void Init()
    {
        // 隐藏按钮，按钮的动画比较特殊
        btnPlay.transform.localScale = Vector3.zero;
        btnPlay.transform.localRotation = Quaternion.Euler(0, 0, 180);
        btnPlay.GetComponent<Button>().enabled = false;

        btnPlay.localScale = Vector3.zero;
        logo2.localScale = Vector3.zero;
        logo3.localScale = Vector3.zero;

        // The resting position is captured before the lift so ShowLogo can tween back to it; Init
        // must therefore run before ShowLogo.
        m_logo1Pos = new Vector2(logo1.anchoredPosition.x, logo1.anchoredPosition.y);
        logo1.localPosition = new Vector3(logo1.localPosition.x, logo1.localPosition.y + 400, 0);

        // With ads removed, the more-games button starts at y 56, the same value ShowBottomBtn
        // uses in that case.
        if (PluginManager.Instance.IsAdRemovedByIAP)
        {
            float y = 56;
            btn_mg.anchoredPosition = new Vector2(btn_mg.anchoredPosition.x, y);
        }
        _btnMoreGame.GetComponent<MoreGameButton>().OnMouseClick.AddListener(() =>
        {
            GameDataManager.Instance.isMoreGameBtnClick = true;
        });
        Debug.Log("dev_log HomeUIController Init");

    }
    /// <summary>
    /// After a 0.02 s wait, records the more-games button's y and lays out the bottom buttons.
    /// </summary>
    IEnumerator UpdateMoreGamePos()
    {
        yield return new WaitForSeconds(0.02f);
        _btnMoreGame.localPosition += new Vector3(0, 0, 0);
        m_yMoreGame = _btnMoreGame.localPosition.y;
        ShowBottomBtn();
    }

    private void Start()
    {
        Debug.Log("dev_log HomeUIController Init");
        // 检查音量状态
        int isTipsClose = PlayerPrefs.GetInt("audio", 1);
        // A stored 0 means muted, so the toggle shows on when sound is off; the default 1 leaves
        // it off with sound on.
        btnAudio.GetComponent<Toggle>().isOn = (isTipsClose == 0) ? true : false;
        btnAudio.GetComponent<Toggle>().onValueChanged.AddListener(OnAudioChange);

        if (UnlockManager.instance.GetUnlockFullVersion())
        {
            btn_shop.gameObject.SetActive(false);
        }
    }

    // 显示场景
    public void ShowUI()
    {
        StartCoroutine(showAnimation());

    }
    IEnumerator showAnimation()
    {
        // Waiting on each coroutine makes the play button start only after the logo sequence,
        // about 3 s (1 s drop plus 2 s scale).
        yield return StartCoroutine(ShowLogo());
        yield return StartCoroutine(ShowPlay());

    }


    public IEnumerator ShowPeople()
    {
        yield return new WaitForSeconds(0);
    }

    public IEnumerator ShowLogo()
    {
        // Logo 位移，NameGoop
        logo1.DOAnchorPosY(m_logo1Pos.y, 1.0f).SetEase(Ease.InOutBack).OnComplete(() =>
        {
        });
        GameAudio.Instance.PlayVO(1);
        yield return new WaitForSeconds(1f);

        // logo 闪光
        logoParticle.Play();

        // Logo 缩放，Sub/IAP
        logo3.transform.DOScale(Vector3.one, 2f).SetEase(Ease.OutBack).SetDelay(1f);
        // The coroutine waits only for logo 2's 2 s scale; logo 3, delayed 1 s, is still mid-tween
        // at that point.
        yield return logo2.transform.DOScale(Vector3.one, 2f).SetEase(Ease.OutBack).WaitForCompletion();

        EffectAnimKit.ScaleLoop(logo2, 2f);
        // logo3's entry tween would run on to 3 s beside the loop, so the loop takes over from it.
        logo3.DOKill();
        EffectAnimKit.ScaleLoop(logo3, 2f);
    }

    public IEnumerator ShowPlay()
    {
        yield return new WaitForSeconds(0);
        // 按钮旋转
        btnPlay.transform.DOLocalRotate(Vector3.zero, 0.4f).SetEase(Ease.OutBack);

        AudioManager.Instance.PlaySoundEffect("Sound/play2");

        // 按钮缩放
        yield return btnPlay.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).WaitForCompletion();

        // 放烟花特效
        playAppearParticle.transform.position = btnPlay.position;
        playAppearParticle.Play();

        // The Button is turned on only after the scale-in finishes, so taps during the entry do
        // nothing.
        btnPlay.GetComponent<Button>().enabled = true;

        // 开始游戏按钮循环动画
        EffectAnimKit.ScaleLoop(btnPlay, 1f);
    }

    public IEnumerator ShowMenu()
    {
        yield return new WaitForSeconds(0);
        btn_fb.DOAnchorPosY(-40, 0.5f).SetEase(Ease.InOutBack);
        btn_privacy.DOAnchorPosY(-27, 0.5f).SetEase(Ease.InOutBack);
        btnAudio.DOAnchorPosY(-45, 0.5f).SetEase(Ease.InOutBack);
        ShowBottomBtn();
    }
    public void ShowBottomBtn()
    {
        // By default the rate and shop buttons go to y 170 and more-games to y 160; with ads
        // removed they go to 66 and 56 and the test banner is hidden.
        float rateY = 170;
        float mgY = 160;
        if (PluginManager.Instance.IsAdRemovedByIAP)
        {
            rateY = 66;
            mgY = 56;
            BannetTestController.Instance.hide();
        }
        if (UnlockManager.instance.GetUnlockFullVersion())
        {
            // The shop is hidden when the full version is unlocked but is still tweened with the
            // rate button.
            btn_shop.gameObject.SetActive(false);
        }
        btn_rateus.DOAnchorPosY(rateY, 0.5f).SetEase(Ease.InOutBack);
        btn_shop.DOAnchorPosY(rateY, 0.5f).SetEase(Ease.InOutBack);
        btn_mg.DOAnchorPosY(mgY, 0.5f).SetEase(Ease.InOutBack);
    }

    public void OnAudioButtonClick()
    {
        GameAudio.Instance.PlayCommonButton();
    }

    private void OnAudioChange(bool flag)
    {
        // Setting the same value again does not fire onValueChanged, so this does not recurse.
        // Toggle on stores 0 and sets the volume to 0.
        btnAudio.GetComponent<Toggle>().isOn = flag;
        PlayerPrefs.SetInt("audio", flag ? 0 : 1);
        AudioListener.volume = flag ? 0 : 1;
        PlayerPrefs.Save();
    }

    public void OnPlayButton()
    {
        StartCoroutine(PlayAnim());
    }
    /// <summary>
    /// The Story loading starts 2.5 s after the tap (0.25 s + 2.25 s), after the button sound and
    /// particles.
    /// </summary>
    IEnumerator PlayAnim()
    {
        AudioManager.Instance.PlaySoundEffect("Sound/button_play");
        yield return new WaitForSeconds(0.25f);
        btnPlay.GetComponentInChildren<Particle2DUGUI>().Play();
        yield return new WaitForSeconds(2.25f);
        Loading.Create("Story", 0);
    }

    public void OnFacebookClick()
    {
        GameAudio.Instance.PlayCommonButton();
        StartCoroutine(OpenURL(GameConfig.FBLink));
    }

    public void OnPrivacyClick()
    {
        GameAudio.Instance.PlayCommonButton();
        StartCoroutine(OpenURL(GameConfig.PrivacyLink));
    }

    /// <summary>
    /// The link opens 0.25 s after the click sound starts.
    /// </summary>
    IEnumerator OpenURL(string url)
    {
        yield return new WaitForSeconds(0.25f);
        Application.OpenURL(url);
    }

    public void OnClickRateus()
    {
        GameAudio.Instance.PlayCommonButton();
        BasePopUp.Show<RateUsPopUp>("RateUsPopUp", btn_rateus.transform);
    }


    public void OnTestClick()
    {
    }

    public void OnClickShop()
    {
        GameAudio.Instance.PlayCommonButton();
        // Closing the shop runs ShowBottomBtn again, so a purchase that removes ads or unlocks the
        // full version updates the layout.
        BasePopUp.Show<IapPopup>("IapPopup", btn_shop.transform).onCloseEvent.AddListener(delegate ()
        {
            ShowBottomBtn();
        });
    }
}
