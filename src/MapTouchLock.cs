/*
 * Gates clicks on a map object behind a lock that UnlockManager saves per id. Start and
 * ReloadLockState read the saved status, and when the object is locked, SetLocked adds a "lockImg"
 * sprite child. OnClick returns false while that child exists and opens the IapPopup prefab under
 * the "Canvas"-tagged object. A video unlock hands OnUnlock to the popup, which saves the id,
 * removes the lock child and plays a particle and a pulse.
 */
using UnityEngine;
using DG.Tweening;

[DisallowMultipleComponent]
public class MapTouchLock : MonoBehaviour {
    public enum LockType
    {
        None = 0,
        Iap,
        Video
    }

    Transform target;

    public string id;
    protected SpriteRenderer m_lockImg;
    public SpriteRenderer lockImg
    {
        get
        {
            return m_lockImg;
        }
        set
        {
            m_lockImg = value;
        }
    }
    public LockType lockType = LockType.None;

    [Header("Unlock Settting")]
    public IapPopup.IapShopType iapShopType = IapPopup.IapShopType.Full_Level;
    public Sprite iapUnlockSprite;
    public Sprite adUnlockSprite;
    public Material unlockMat;
    public Vector2 lockImgPos;
    public float lockImgScale = 1f;

    bool m_touchEnable = true;

    void Start() {
        if (string.IsNullOrEmpty(id))
        {
            // An empty id falls back to the GameObject name, so an object named "Boat" uses
            // "tool_Boat". Objects with the same name share one saved status.
            id = "tool_" + gameObject.name;
        }

        if (target == null)
        {
            target = transform;
        }

        if (lockType != LockType.None && !UnlockManager.instance.GetMapSceneUnlockStatus(this.id))
        {
            SetLocked();
        }
    }

    public void ReloadLockState()
    {
        // Clearing the lock first lets the check below rebuild it from the saved status. An id
        // unlocked since Start then stays unlocked.
        SetUnlocked();
        if (lockType != LockType.None && !UnlockManager.instance.GetMapSceneUnlockStatus(this.id))
        {
            SetLocked();
        }
    }
    
    public bool OnClick() {

        // Only the lock image child decides whether a click is blocked. The sprite checks below
        // just pick which popup opens, and false is returned either way.
        if (m_lockImg != null && lockType != LockType.None)
        {
            AudioManager.Instance.PlaySoundEffect("sound/button");
            if (lockType == LockType.Video && m_lockImg.sprite == adUnlockSprite)
            {
                ShowVideoAlert();
            }
            else if (lockType == LockType.Iap && m_lockImg.sprite == iapUnlockSprite)
            {
                ShowIapPopup();
            }

            return false;
        }

        return true;
    }

    public bool IsAdsUnlockType() {

        if (m_lockImg && adUnlockSprite != null) {
            return true;
        }

        return false;
    }

    void ShowVideoAlert()
    {
        Transform dialog = Instantiate<Transform>(Resources.Load<Transform>("IapPopup"));
        dialog.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        dialog.localScale = Vector3.one;
        dialog.localPosition = Vector3.zero;

        IapPopup scr = dialog.GetComponent<IapPopup>();
        scr.shopType = this.iapShopType;
        // OnUnlock is passed with the id, so the popup can unlock this object after a video.
        scr.SetVideoUnlockCallback(id, OnUnlock);
    }

    void ShowIapPopup()
    {
        Transform dialog = Instantiate<Transform>(Resources.Load<Transform>("IapPopup"));
        dialog.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        dialog.localScale = Vector3.one;
        dialog.localPosition = Vector3.zero;

        dialog.GetComponent<IapPopup>().shopType = this.iapShopType;
    }

    void OnUnlock()
    {
        Unlock();
        AudioManager.Instance.PlaySoundEffect("UI/KeyUnlock");

        Transform particle = Instantiate<Transform>(Resources.Load<Transform>("IconParticle"));
        particle.transform.SetParent(transform);
        particle.transform.localScale = Vector3.one;
        particle.transform.localPosition = Vector3.zero;
        Destroy(particle.gameObject, 3f);

        Sequence seq = DOTween.Sequence();
        // Both target scales are read when the sequence is built. With x = 1 the object grows
        // uniformly to 1.2 over 0.2 s and then returns to 1.
        seq.Append(transform.DOScale(transform.localScale.x + 0.2f, 0.2f));
        seq.Append(transform.DOScale(transform.localScale.x, 0.2f));
        seq.Play();
    }

    public void Unlock()
    {
        // The status is saved before the visuals change, so later Start or ReloadLockState calls
        // see the object as unlocked.
        UnlockManager.instance.SaveMapSceneUnlocked(id);
        SetUnlocked();
    }

    public void SetUnlocked()
    {
        if (adUnlockSprite != null && m_lockImg)
        {
            Destroy(m_lockImg.gameObject);
            m_lockImg = null;
        }

        m_touchEnable = true;
    }

    public void SetLocked()
    {
        // No lock child is made without adUnlockSprite, and an existing child is kept, so repeated
        // calls add at most one. The offset is scaled too: lockImgPos (0.5, 1) with lockImgScale 2
        // gives local position (1, 2) and scale 2.
        if (adUnlockSprite != null && !m_lockImg)
        {
            GameObject _object = new GameObject("lockImg");
            m_lockImg = _object.AddComponent<SpriteRenderer>();
            m_lockImg.sprite = adUnlockSprite;
            m_lockImg.sortingOrder = 120;
            m_lockImg.transform.SetParent(transform);
            m_lockImg.transform.localPosition = this.lockImgPos * this.lockImgScale;
            m_lockImg.transform.localScale = Vector3.one * this.lockImgScale;
        }

        m_touchEnable = false;
    }
}
