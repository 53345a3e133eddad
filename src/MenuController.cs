/*
 * Drives an in-game overlay menu. It slides a skip button, a camera/map pair and a switch button
 * on and off screen with DOTween, and it can also snap them into place instantly. Init records
 * each button's starting local position, and the instant hide paths write those positions back. If
 * Init has not run, the buttons go to the zero vector instead. Each Show/Hide call starts a
 * coroutine that waits the given delay before tweening. Click handlers raise public events, open
 * popups or load scenes, and revealing the finish button also hides the home button.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class MenuController : BaseView
{
    public RawImage btnCamera, btnMap, btnSwitch, btnFinish;
    public Transform btnSkip;
    /// <summary>
    /// Gates OnClickSkip: while false, clicks raise no event even if listeners exist.
    /// </summary>
    public bool skipValid = true;
    /// <summary>
    /// Rest positions captured by Init and restored when buttons are reset; they stay at zero until
    /// Init runs.
    /// </summary>
    private Vector3 skipPos, cameraPos, mapPos, switchPos;
    public event Action OnClickSkipAction;
    public event Action OnClickCameraAction;
    public event Action OnClickMapAction;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Init()
    {
        // Each button is optional here, but the other methods use them without null checks.
        if (btnSkip)
        {
            skipPos = btnSkip.transform.localPosition;
        }
        if (btnCamera)
        {
            cameraPos = btnCamera.transform.localPosition;
        }
        if (btnMap)
        {
            mapPos = btnMap.transform.localPosition;
        }
        if (btnSwitch)
        {
            switchPos = btnSwitch.transform.localPosition;
        }
    }

    public void ShowSkip(float delay = 0f)
    {
        StartCoroutine(ShowSkipAnim(delay));
    }

    /// <summary>
    /// After the delay, slides the skip button in to anchored X -97 with an overshoot ease and
    /// starts its image animation. The tween isn't awaited, so the coroutine ends right after
    /// starting it.
    /// </summary>
    IEnumerator ShowSkipAnim(float delay)
    {
        yield return new WaitForSeconds(delay);
        btnSkip.gameObject.SetActive(true);
        btnSkip.GetComponent<RectTransform>().DOAnchorPosX(-97, 0.3f).SetEase(Ease.OutBack);
        btnSkip.Find("Img").GetComponent<Animator>().enabled = true;
    }

    public void ChangeSkipImage()
    {
    }

    public void HideSkip(float delay = 0f)
    {
        StartCoroutine(HideSkipAnim(delay));
    }

    IEnumerator HideSkipAnim(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Stops tweens on the skip button so a running show slide can't fight the slide out to X
        // 521. The object is deactivated only once that slide completes.
        btnSkip.DOKill();
        btnSkip.Find("Img").GetComponent<Animator>().enabled = false;
        yield return btnSkip.GetComponent<RectTransform>().DOAnchorPosX(521, 0.3f).SetEase(Ease.OutBack).WaitForCompletion();
        btnSkip.gameObject.SetActive(false);
    }

    public void SetSkipActive(bool show)
    {
        if (show)
        {
            btnSkip.gameObject.SetActive(true);
            btnSkip.Find("Img").GetComponent<Animator>().enabled = true;
            // Shows instantly at local X 280 on the recorded Y, with Z fixed at 1, instead of
            // tweening.
            btnSkip.transform.localPosition = new Vector3(280, skipPos.y, 1);
        }
        else {
            btnSkip.DOKill();
            btnSkip.Find("Img").GetComponent<Animator>().enabled = false;
            btnSkip.gameObject.SetActive(false);
            // Restores the Init position, so a later ShowSkip starts its slide from there.
            btnSkip.transform.localPosition = skipPos;
        }
    }

    public void ShowNormalMenu(float delay = 0f)
    {
        StartCoroutine(ShowNormalMenuAnim(delay));
    }

    IEnumerator ShowNormalMenuAnim(float delay)
    {
        yield return new WaitForSeconds(delay);
        btnCamera.gameObject.SetActive(true);
        btnMap.gameObject.SetActive(true);
        // Both buttons slide to anchored Y -49, the map over 0.35 s instead of 0.3 s, so the two
        // arrive slightly staggered.
        btnCamera.GetComponent<RectTransform>().DOAnchorPosY(-49, 0.3f).SetEase(Ease.OutBack);
        btnMap.GetComponent<RectTransform>().DOAnchorPosY(-49, 0.35f).SetEase(Ease.OutBack);
        AudioManager.Instance.PlaySoundEffect("Sound/swish3", 1f, 0.2f);
        // Free mode keeps the map button and hides finish. Level mode turns the just-activated map
        // button off again and shows finish. Any other mode leaves both as they are.
        switch (GameState.Instance.GetMode())
        {
            case GameState.Mode.Free:
                btnMap.gameObject.SetActive(true);
                btnFinish.gameObject.SetActive(false);
                break;
            case GameState.Mode.Level:
                btnMap.gameObject.SetActive(false);
                btnFinish.gameObject.SetActive(true);
                break;
        }
    }

    public void HideNormalMenu(float delay = 0f)
    {
        StartCoroutine(HideNormalMenuAnim(delay));
    }

    IEnumerator HideNormalMenuAnim(float delay)
    {
        yield return new WaitForSeconds(delay);
        // This tween is not yielded on, so both buttons rise to Y 60 together. The wait lasts
        // until the map tween completes, about 0.3 s.
        btnCamera.GetComponent<RectTransform>().DOAnchorPosY(60, 0.3f).SetEase(Ease.OutBack).WaitForCompletion();
        yield return btnMap.GetComponent<RectTransform>().DOAnchorPosY(60, 0.3f).SetEase(Ease.OutBack).WaitForCompletion();
        btnCamera.gameObject.SetActive(false);
        btnMap.gameObject.SetActive(false);
        AudioManager.Instance.PlaySoundEffect("Sound/swish3", 1f, 0.2f);
    }

    public void SetNormalMenuActive(bool show)
    {
        if (show)
        {
            btnCamera.gameObject.SetActive(true);
            btnMap.gameObject.SetActive(true);
            // Uses the recorded X with the shown Y of -49. The Z of 1 is dropped when the Vector3
            // converts to the Vector2 anchoredPosition.
            btnCamera.GetComponent<RectTransform>().anchoredPosition = new Vector3(cameraPos.x, -49, 1);
            btnMap.GetComponent<RectTransform>().anchoredPosition = new Vector3(mapPos.x, -49, 1);
        }
        else {
            btnCamera.gameObject.SetActive(false);
            btnMap.gameObject.SetActive(false);
            // Hiding resets to the Init positions rather than leaving the buttons at the shown Y.
            btnCamera.transform.localPosition = cameraPos;
            btnMap.transform.localPosition = mapPos;
        }
    }

    public void SetSwitchMenuActive(bool show)
    {
        // Hides and resets the switch button, or shows it at the X of -50 the slide-in ends at.
        btnSwitch.gameObject.SetActive(show);
        btnSwitch.transform.localPosition = switchPos;
        if (show)
        {
            btnSwitch.GetComponent<RectTransform>().DOAnchorPosX(-50, 0);
        }
    }

    public void ShowSwitchMenu(float delay = 0f)
    {
        StartCoroutine(ShowSwitchMenuAnim(delay));
    }

    IEnumerator ShowSwitchMenuAnim(float delay)
    {
        yield return new WaitForSeconds(delay);
        btnSwitch.gameObject.SetActive(true);
        btnSwitch.GetComponent<RectTransform>().DOAnchorPosX(-50, 0.3f).SetEase(Ease.OutBack);
    }

    public void OnClickSkip()
    {
        // Both the flag and a subscriber are required; a click with no listener is ignored.
        if (skipValid && OnClickSkipAction != null)
        {
            OnClickSkipAction();
        }
    }

    public void OnClickCamera()
    {
        if(OnClickCameraAction != null)
        {
            OnClickCameraAction();
        }
        // The photo popup opens after the listeners run, with the camera button's transform passed
        // in.
        BasePopUp.Show<PhotoPopUp>("PhotoPopUp", btnCamera.transform);
    }

    public void OnClickFinish()
    {
        Loading.Create("Map", 1);
    }

    public void OnClickMap()
    {
        // In the TestEntry step the map button loads that scene directly. Otherwise the player
        // confirms through a leave popup whose left button loads Map.
        if(GameConfig.sceneStepTest == GameConfig.SceneStepTest.TestEntry)
        {
            SceneManager.LoadSceneAsync("TestEntry", LoadSceneMode.Single);
        }
        else
        {
            var popup = BasePopUp.Show<LeavePagePopupController>("LeavePagePopup", null);
            popup.SetLeftClickCallback(() => {
                Loading.Create("Map", 1);
            });
        }
    }

    public void OnClickToHome()
    {
        Loading.Create("SelectMode", 1);
    }

    public void OnClickToCityScene()
    {
    }

    public void ShowFinishButton()
    {
        // Finds the finish button by child name rather than through btnFinish. The reveal plays
        // only while it is inactive, so repeated calls don't replay the effect.
        var fbtn = TransformKit.findChild(transform, "Btn_finish");
        if (fbtn && !fbtn.gameObject.activeSelf)
        {
            fbtn.gameObject.SetActive(true);
            AudioManager.Instance.PlaySoundEffect("UI/key_unlock", 1f, 0f);
            // spawn effect
            var effect = Instantiate(Resources.Load<Transform>("IconParticle"));
            // The particle instance is parented to the button at unit scale and the origin, and
            // destroyed after 3 seconds.
            effect.SetParent(fbtn);
            effect.transform.localScale = Vector3.one;
            effect.transform.localPosition = Vector3.zero;
            Destroy(effect.gameObject, 3);
            // The jump target equals the current position, so the button bounces twice, 20 units
            // high, over 1 s and lands where it started.
            fbtn.DOLocalJump(fbtn.localPosition + new Vector3(0, 0, 0), 20f, 2, 1f).SetEase(Ease.Linear);
        }

        // hide home
        var homeBtn = TransformKit.findChild(transform, "Btn_home");
        // The home button is hidden on every call, even when the finish button was already
        // showing.
        if (homeBtn)
        {
            homeBtn.gameObject.SetActive(false);
        }
    }

    public void HideFinishButton()
    {
        var fbtn = TransformKit.findChild(transform, "Btn_finish");
        if (fbtn)
        {
            fbtn.gameObject.SetActive(false);
        }
    }

    public bool pauseDialog;
}
