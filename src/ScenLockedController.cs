/*
 * Covers a locked level with a dim mask, a lock button and a map button until unlockId is
 * unlocked. Start stretches the overlay over its parent, hides it and opens an IapPopup for the
 * id. When that popup closes and the id is still locked, the mask fades in and the lock starts
 * pulsing, and tapping the lock opens the popup again. Unlocking by video or by the
 * "event_unlock_level" message runs Remove, which fades everything out, calls removed and destroys
 * the object.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ScenLockedController : MonoBehaviour
{
    public static ScenLockedController Instance;
    
    Tween m_yoyoTween;
    public Image mask;
    public Transform lockBtn;
    public Transform mapBtn;
    [HideInInspector]
    public string unlockId;
    public Action removed;

    Vector3 m_LockSc = Vector3.zero;
    Vector3 m_MapSc = Vector3.zero;


    IEnumerator Start()
    {
        (transform as RectTransform).offsetMin = new Vector2(0f, 0f);
        (transform as RectTransform).offsetMax = new Vector2(0f, 0f);

        Instance = this;

		// The lock icon's scale is recorded before ShowVideoAlert runs, because the hide path
		// zeroes it and the show path tweens back to this value.
		m_LockSc = lockBtn.Find("Image").localScale;
        m_MapSc = mapBtn.localScale;
        ShowVideoAlert();
        Messenger.AddListener("event_unlock_level", Remove);
		yield return new WaitForSeconds(0f);
    }

    IEnumerator ShowSceneLockedImg(bool show)
    {
        if (show)
        {
            mask.color = new Color(0f, 0f, 0f, 0f);
            lockBtn.Find("Image").localScale = Vector3.zero;
            lockBtn.GetComponent<UITouchScale>().enabled = false;
			yield return mask.DOFade(0.5f, 0.25f).WaitForCompletion();

			// Not yielded, so the map button grows alongside the lock icon.
			mapBtn.DOScale(m_MapSc, 0.5f).SetEase(Ease.OutBack).WaitForCompletion();
			yield return lockBtn.Find("Image").DOScale(m_LockSc, 0.5f).SetEase(Ease.OutBack).WaitForCompletion();

            if (m_yoyoTween != null)
            {
                m_yoyoTween.Kill();
                m_yoyoTween = null;
            }
            // Endless 1.1x pulse; OnClickLock treats a non-null m_yoyoTween as the sign that the
            // lock is showing.
            m_yoyoTween = lockBtn.Find("Image").transform.DOScale(m_LockSc * 1.1f, 1f).SetLoops(-1, LoopType.Yoyo);

			yield return new WaitForSeconds(0.25f);

            // Taps come back only after the pop-in and a further 0.25 s.
            lockBtn.GetComponent<UITouchScale>().enabled = true;
            mapBtn.GetComponent<Button>().enabled = true;
        }
        else
        {
            mask.color = new Color(0f, 0f, 0f, 0.5f);
            // The pulse would scale the hidden lock back up; the show path starts a new one.
            if (m_yoyoTween != null)
            {
                m_yoyoTween.Kill();
                m_yoyoTween = null;
            }
            lockBtn.Find("Image").localScale = Vector3.zero;
            lockBtn.GetComponent<UITouchScale>().enabled = false;
            mapBtn.localScale = Vector3.zero;
            mapBtn.GetComponent<Button>().enabled = false;
			yield return mask.DOFade(0f, 0.25f).WaitForCompletion();
        }

		yield return new WaitForSeconds(0f);
    }

    void ShowVideoAlert()
    {
        StartCoroutine(ShowSceneLockedImg(false));

        string path = "IapPopup" ;
        // Loads the IapPopup prefab and places it under this overlay's parent.
        Transform Iap = (Instantiate(Resources.Load<Transform>(path)) as Transform);
        Iap.SetParent(this.transform.parent);
        Iap.localScale = Vector3.one ;
        Iap.localPosition = Vector3.zero ;

        IapPopup iapController = Iap.GetComponent<IapPopup>();
        iapController.shopType = IapPopup.IapShopType.Full_Level;
        iapController.SetVideoUnlockCallback(unlockId, OnUnlock);
        iapController.onCloseEvent.AddListener(() =>
        {
        });
        iapController.onCloseImmediatelyEvent.AddListener(() =>
        {
            if(UnlockManager.instance.GetItemUnLockStatus_after24h_levelPackage_withId(unlockId) == false)
            {
                StartCoroutine(ShowSceneLockedImg(true));
            }
        });
    }

    void OnUnlock()
    {
        UnlockManager.instance.SetItemUnLockStatus_after24h_withId(unlockId);

        StartCoroutine(OnUnlockAnim());
    }

    IEnumerator OnUnlockAnim()
    {
        // Waiting zero seconds still yields, so Remove runs on a later frame instead of inside the
        // unlock callback.
        yield return new WaitForSeconds(0f);
        Remove();
    }

    public void OnClickMap()
    {
        Loading.Create("Map", 0f);
    }

    public void OnClickLock()
    {
        if (!enabled) return;
        if (m_yoyoTween != null)
        {
            AudioManager.Instance.PlaySoundEffect("Sound/button", 1f, 0f);

            ShowVideoAlert();
        }
    }

    public void Remove()
    {
        AudioManager.Instance.PlaySoundEffect("UI/KeyUnlock", 1f, 0f);
        Messenger.RemoveListener("event_unlock_level", Remove);

        // Disabling the component makes OnClickLock return early while the removal animates.
        enabled = false ;
        m_yoyoTween.Kill();
        m_yoyoTween = null ;
        lockBtn.GetComponent<UITouchScale>().enabled = false;
        lockBtn.Find("Image").DOScale(0, 0.4f).SetEase(Ease.InBack);
        mask.DOFade(0, 0.25f).SetDelay(0.3f).OnComplete(() =>
        {
            if (removed != null)
            {
                removed();
            }
            Destroy(gameObject);
            Instance = null;
        });
    }
}
