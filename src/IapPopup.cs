/*
 * In-app purchase store popup with two layouts. The full store is used for IapShopType.All; any
 * other type gets a mini store that keeps only that type's item buttons plus full version, back to
 * store and video. Purchase buttons go through PluginManager, or unlock at once in the editor.
 * Purchase and restore results come back as PluginManager events, subscribed in OnStart and
 * removed in OnDestroy. Each unlock saves through UnlockManager, broadcasts an event_unlock_*
 * message when newly unlocked, refreshes the buttons with InitBtns and may close the popup. A
 * rewarded video can instead run a caller's callback set by SetVideoUnlockCallback.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class IapPopup : BasePopUp
{

	/// <summary>
	/// Chooses both the layout and which mini buttons stay visible. All means the full store; any
	/// other value means the mini store.
	/// </summary>
	public enum IapShopType{
		All,
		Full_Level,
		Full_Decora,
		Full_Charater
};

    /// <summary>
    /// Refers to the last instance that ran Awake.
    /// </summary>
    public static IapPopup Instance;

    public IapPopup.IapShopType shopType;
    public GameObject mainShop;
    public GameObject miniShop;


    public Image mainBg;
    public Image miniBg;
    public Image mainTitleBg;
    public Image mainTitle;
    public Image miniTitleBg;
    public Image miniTitle;
    public Button btnFullVersion;
    public Button btnAllLevel;
    public Button btnAllDecora;
    public Button btnNoAds;
    public Button btnRestore;
    

    public Button btnMiniFullVersion;
    public Button btnMiniLevel;
    public Button btnMiniDecora;
    public Button btnMiniBackStore;
    public Button btnMiniVideo;
    public Button btnFullCharater;

    public Button btnMiniFullCharater;

    public Image videoImg;
    public Image other_main_renwu;

	public Image other_mini_renwu;
	public Image other_main_yun;
	public Image other_mini_yun;
    
    /// <summary>
    /// Set by SetVideoUnlockCallback. The video button acts only when the id is non-empty, and the
    /// callback runs once, when the popup closes after a video unlock.
    /// </summary>
    private string m_videoId;
    private System.Action callBack;

    /// <summary>
    /// Raised by this class's Close override before base.Close runs, so its listeners act at the
    /// start of closing.
    /// </summary>
    public UnityEvent onCloseImmediatelyEvent = new UnityEvent();
    
    void Awake()
	{
        Instance = this;
	}

    private void PrintIAPID()
    {
        Debug.Log("####  printIAP ID  ####");
        UnlockManager.instance.PrintIAPID();
    }

    protected override void OnStart()
    {
        // Set before anything else and cleared in OnDestroy, so it stays true while this popup
        // exists.
        GameDataManager.Instance.isIapBtnClick = true;
        base.OnStart();

        // Subscribed here and detached in OnDestroy, so purchases completed while the popup is
        // open are routed to the unlock methods below.
        AddIapListener();
        if (shopType == IapShopType.All)
        {
            mainShop.SetActive(true);
            miniShop.SetActive(false);
        }
        else
        {
            mainShop.SetActive(false);
            miniShop.SetActive(true);
        }
        //设置图片替换
        if (shopType == IapShopType.All)
        {
            mainBg.sprite = loadedSprite["UI/store/bg_s.png"]; ;
            btnFullVersion.GetComponent<Image>().sprite = loadedSprite["UI/store/btn_full.png"];
            btnAllLevel.GetComponent<Image>().sprite = loadedSprite["UI/store/btn_lv.png"];
            btnAllDecora.GetComponent<Image>().sprite = loadedSprite["UI/store/btn_item.png"];
            btnNoAds.GetComponent<Image>().sprite = loadedSprite["UI/store/btn_noads.png"];
            btnRestore.GetComponent<Image>().sprite = loadedSprite["UI/store/btn_restore.png"];

            btnFullCharater.GetComponent<Image>().sprite = loadedSprite["UI/store/btn_character.png"];

        }
        else if (shopType == IapShopType.Full_Level)
        {
            // The three mini layouts share the background, full version, back to store and video
            // sprites, and each adds the sprites for its own item buttons.
            miniBg.sprite = loadedSprite["UI/store/bg_ms.png"];
            btnMiniFullVersion.GetComponent<Image>().sprite = loadedSprite["UI/store/btn_full.png"];
            btnMiniLevel.GetComponent<Image>().sprite = loadedSprite["UI/store/btn_lv.png"];
            btnMiniBackStore.GetComponent<Image>().sprite = loadedSprite["UI/store/btn_backstore.png"];
            btnMiniVideo.GetComponent<Image>().sprite = loadedSprite["UI/store/btn_video.png"];
        }
        else if (shopType == IapShopType.Full_Decora)
        {
            miniBg.sprite = loadedSprite["UI/store/bg_ms.png"];
            btnMiniFullVersion.GetComponent<Image>().sprite = loadedSprite["UI/store/btn_full.png"];
            btnMiniDecora.GetComponent<Image>().sprite = loadedSprite["UI/store/btn_item.png"];
            btnMiniBackStore.GetComponent<Image>().sprite = loadedSprite["UI/store/btn_backstore.png"];
            btnMiniVideo.GetComponent<Image>().sprite =loadedSprite["UI/store/btn_video.png"];
            btnMiniFullCharater.GetComponent<Image>().sprite = loadedSprite["UI/store/btn_character.png"];
        }
        else if (shopType == IapShopType.Full_Charater)
        {
            miniBg.sprite = loadedSprite["UI/store/bg_ms.png"];
            btnMiniFullVersion.GetComponent<Image>().sprite = loadedSprite["UI/store/btn_full.png"];
            btnMiniBackStore.GetComponent<Image>().sprite = loadedSprite["UI/store/btn_backstore.png"];
            btnMiniVideo.GetComponent<Image>().sprite = loadedSprite["UI/store/btn_video.png"];
            btnMiniFullCharater.GetComponent<Image>().sprite = loadedSprite["UI/store/btn_character.png"];
        }

        //init the info of the btns
        InitBtns();
    }



    /// <summary>
    /// Called on start and again after every unlock, so the buttons match current ownership. It
    /// only disables buttons and never re-enables them.
    /// </summary>
    private void InitBtns()
    {
        if (shopType == IapShopType.All)
        {
            InitMainBtns();
        }
        else
        {
            InitMiniBtns();
        }
    }

    private void InitMainBtns()
    {
        bool isFullVersion = UnlockManager.instance.GetUnlockFullVersion();

        Debug.Log("####  isFullVersion  ####" + isFullVersion);
        if (isFullVersion)
        {
            // Disabling the Button component blocks clicks but leaves it visible. Gray marks it as
            // owned, and DOKill stops any tween on its transform.
            btnFullVersion.enabled = false;
            btnFullVersion.GetComponent<Image>().color = Color.gray;

            btnFullVersion.transform.DOKill();
        }

        // Owning the full version greys out every other purchase as well, because
        // UnlockedFullVersion also unlocks levels, content, characters and no-ads.
        if (isFullVersion || UnlockManager.instance.GetUnlockAllLevel())
        {
            btnAllLevel.enabled = false;
            btnAllLevel.GetComponent<Image>().color = Color.gray;
        }


        if (isFullVersion || UnlockManager.instance.GetUnlockAllContent())
        {
            btnAllDecora.enabled = false;
            btnAllDecora.GetComponent<Image>().color = Color.gray;
        }


        if (isFullVersion || PluginManager.Instance.IsAdRemovedByIAP)
        {
            btnNoAds.enabled = false;
            btnNoAds.GetComponent<Image>().color = Color.gray;
        }

        if (isFullVersion || UnlockManager.instance.GetUnlockAllCharater())
        {
            btnFullCharater.enabled = false;
            btnFullCharater.GetComponent<Image>().color = Color.gray;
        }

    }

    private void InitMiniBtns()
    {
        bool isFullVersion = UnlockManager.instance.GetUnlockFullVersion();

        if (isFullVersion)
        {
            btnMiniFullVersion.enabled = false;
            btnMiniFullVersion.GetComponent<Image>().color = Color.gray;

            btnMiniFullVersion.transform.DOKill();

            // In the mini store, the back to store button is greyed together with the full version
            // button once the full version is owned.
            btnMiniBackStore.enabled = false;
            btnMiniBackStore.GetComponent<Image>().color = Color.gray;

            btnMiniBackStore.transform.DOKill();
        }

        if (isFullVersion || PluginManager.Instance.IsAdRemovedByIAP)
        {
            btnMiniVideo.enabled = false;
            btnMiniVideo.GetComponent<Image>().color = Color.gray;
        }


        // Each mini type hides the item buttons of the other types, then greys out its own button
        // if that item or the full version is owned.
        if (shopType == IapShopType.Full_Decora)
        {
            btnMiniLevel.gameObject.SetActive(false);
            btnMiniFullCharater.gameObject.SetActive(false);
            if (isFullVersion || UnlockManager.instance.GetUnlockAllContent())
            {
                btnMiniDecora.enabled = false;
                btnMiniDecora.GetComponent<Image>().color = Color.gray;
            }
        }
        else if (shopType == IapShopType.Full_Level)
        {
            btnMiniDecora.gameObject.SetActive(false);
            btnMiniFullCharater.gameObject.SetActive(false);
            if (isFullVersion || UnlockManager.instance.GetUnlockAllLevel())
            {
                btnMiniLevel.enabled = false;
                btnMiniLevel.GetComponent<Image>().color = Color.gray;
            }
        }else if(shopType == IapShopType.Full_Charater)
        {
            btnMiniLevel.gameObject.SetActive(false);
            btnMiniDecora.gameObject.SetActive(false);
            if (isFullVersion || UnlockManager.instance.GetUnlockAllCharater())
            {
                btnMiniFullCharater.enabled = false;
                btnMiniFullCharater.GetComponent<Image>().color = Color.gray;
            }
        }

    }

    public void OnClickGetFullVersion()
    {
        // Checks the popup component's enabled flag, not the button's, so these handlers ignore
        // clicks while the popup script is disabled.
        if (this.enabled)
        {
            // In the editor the store is skipped and the unlock is applied directly, the same
            // method OnPurchaseSuccess calls on a device.
            if (Application.isEditor)
            {
                UnlockedFullVersion();
                return;
            }

            //ios, android
            PluginManager.Instance.PurchaseById(UnlockManager.full_version);
        }
    }


    public void OnClickGetAllContent()
    {
        if (this.enabled)
        {

            if (Application.isEditor)
            {

                UnlockAllContent();
                return;
            }

            //ios, android
            PluginManager.Instance.PurchaseById(UnlockManager.all_content);
        }
    }

    public void OnClickGetAllLevel()
    {
        if (this.enabled)
        {

            if (Application.isEditor)
            {
                UnlockAllLevel();
                return;
            }

            //ios, android
            PluginManager.Instance.PurchaseById(UnlockManager.all_level);

        }
    }

    public void OnClickGetNoAds()
    {
        if (this.enabled)
        {

            if (Application.isEditor)
            {
                UnlockNoAds();
                return;
            }

            //ios, android
            PluginManager.Instance.PurchaseById(UnlockManager.no_ads);

        }
    }
    public void OnClickGetCharater()
    {
        if (this.enabled)
        {
            if (Application.isEditor)
            {
                UnlockAllCharater();
                return;
            }
            //ios, android
            PluginManager.Instance.PurchaseById(UnlockManager.all_charater);
        }
    }

    /// <summary>
    /// Routes the mini store's item button by shop type. Only Full_Decora and Full_Level are
    /// handled here; other types do nothing.
    /// </summary>
    public void OnClickMiniItem()
    {
        if (shopType == IapShopType.Full_Decora)
        {
            OnClickGetAllContent();


        }
        else if (shopType == IapShopType.Full_Level)
        {
            OnClickGetAllLevel();
        }
    }

    public void OnClickRestore()
    {
        if (this.enabled)
        {

            // Restored product ids are handled by OnRestoreQuerySuccess when PluginManager raises
            // its restore event.
            PluginManager.Instance.RestoreAllPurchases();

        }
    }

   

    /// <summary>
    /// Must be called before the video button is used. Without an id, OnClickVideo does nothing.
    /// </summary>
    public void SetVideoUnlockCallback(string id,System.Action callBack)
    {
        this.callBack = callBack;
        m_videoId = id;

    }

    public void OnClickVideo()
    {
        if (this.enabled)
        {

            Debug.Log("####  OnClickVideo  ####" + m_videoId);
            if (!string.IsNullOrEmpty(m_videoId))
            {
                if (Application.isEditor)
                {
                    this.OnUnlocked();
                    Debug.Log("####  OnUnlocked  ####");
                    return;
                }
                // Reward listeners are attached only when this call returns true; otherwise
                // nothing is subscribed and this click unlocks nothing.
                bool isRewardAdReady = PluginManager.Instance.ShowRewardAdOrShowCrossIfRewardNotReady();
                if (isRewardAdReady)
                {
                    // Both handlers are detached when a reward arrives, when a video ad is
                    // removed, and again in OnDestroy.
                    PluginManager.Instance.OnAdsRewardHandler += OnAdsRewardHandler;
                    PluginManager.Instance.OnAdsRemoveHandler += OnAdsRemovedHandler;
                }
            }

        }


    }

   
    /// <summary>
    /// Detaches both video listeners before unlocking. The reward's arguments are not used.
    /// </summary>
    private void OnAdsRewardHandler(string itemName, int amount, bool isSkipped)
    {
        this.RemoveAllVideoListeners();
        this.OnUnlocked();

    }

    /// <summary>
    /// Only removal of a video ad detaches the listeners; other ad types leave them subscribed.
    /// </summary>
    private void OnAdsRemovedHandler(AdType adType)
    {
        if (adType == AdType.VIDEO_AD)
        {
            this.RemoveAllVideoListeners();
        }
    }


    private void RemoveAllVideoListeners()
    {
        PluginManager.Instance.OnAdsRewardHandler -= OnAdsRewardHandler;
        PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemovedHandler;
    }

    /// <summary>
    /// The callback listener goes on onCloseImmediatelyEvent, which Close raises first, so the
    /// caller's callback runs before base.Close and is then cleared. Destroying the popup object is
    /// attached to onCloseEvent.
    /// </summary>
    private void OnUnlocked()
    {

        onCloseEvent.AddListener(() => {
            Destroy(this.gameObject);
        });
        this.onCloseImmediatelyEvent.AddListener(() =>
        {
            if (callBack != null)
            {
                callBack();
            }

            callBack = null;
        });

        this.Close();
    }

    /// <summary>
    /// Replaces this popup with the full store: when it closes, this object is destroyed and a new
    /// popup is shown from the IapPopup resource.
    /// </summary>
    public void OnClickStore()
    {

        if (this.enabled)
        {
            this.onCloseEvent.AddListener(() =>
            {

                Destroy(this.gameObject);

                BasePopUp.Show<IapPopup>("IapPopup");


            });
            this.Close();
        }
    }


    private void AddIapListener()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
        PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess;
        PluginManager.Instance.OnStartIapEvent += OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent += OnProductRequestEnd;

    }

    private void RemoveIapListener()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent -= OnPurchaseSuccess;
        PluginManager.Instance.OnRestoreQuerySuccessEvent -= OnRestoreQuerySuccess;
        PluginManager.Instance.OnStartIapEvent -= OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent -= OnProductRequestEnd;


    }



    /// <summary>
    /// Each known product id maps to one unlock method; any other id is ignored.
    /// </summary>
    void OnPurchaseSuccess(string iapId)
    {
        if (iapId.Equals(UnlockManager.full_version))
        {
            UnlockedFullVersion();
        }
        else if (iapId.Equals(UnlockManager.all_content))
        {
            UnlockAllContent();

        }
        else if (iapId.Equals(UnlockManager.all_level))
        {
            UnlockAllLevel();

        }
        else if (iapId.Equals(UnlockManager.no_ads))
        {
            UnlockNoAds();
        }
        else if (iapId.Equals(UnlockManager.all_charater))
        {
            UnlockAllCharater();
        }
    }

    void OnRestoreQuerySuccess(string[] iapIds)
    {
        // A null or empty id list is ignored.
        if (iapIds != null && iapIds.Length > 0)
        {
            for (int i = 0; i < iapIds.Length; i++)
            {
                string iapId = iapIds[i];

                if (iapId.Equals(UnlockManager.full_version))
                {
                    this.UnlockedFullVersion();
                    break; //force out, fullversion unlock all functions
                }
                else if (iapId.Equals(UnlockManager.all_content))
                {
                    UnlockAllContent();

                }
                else if (iapId.Equals(UnlockManager.all_level))
                {
                    UnlockAllLevel();

                }
                else if (iapId.Equals(UnlockManager.no_ads))
                {
                    UnlockNoAds();

                }
                else if (iapId.Equals(UnlockManager.all_charater))
                {
                    UnlockAllCharater();
                }
            }
        }
    }

    /// <summary>
    /// Shows the BlockLayer prefab when a product request starts. The end handler pops the newest
    /// block layer with a 0.5 second delay.
    /// </summary>
    void OnProductRequestBegin()
    {
        BlockLayer.Show("BlockLayer");
    }

    void OnProductRequestEnd()
    {
        BlockLayer.Remove(0.5f);
    }

    /// <summary>
    /// The saves and messages happen only the first time. InitBtns and Close run on every call, so
    /// a repeat purchase or restore still refreshes the buttons and closes the store.
    /// </summary>
    void UnlockedFullVersion()
    {
        if (!UnlockManager.instance.GetUnlockFullVersion())
        {
            //save full version unlock 
            UnlockManager.instance.SaveUnlockFullVersion();
            //save no-ads unlock
            PluginManager.Instance.IsAdRemovedByIAP = true;
            //save all content unlock
            Messenger.DispatchEvent("event_unlock_content");
            //save all level unlock
            Messenger.DispatchEvent("event_unlock_level");
            //save all charater unlock
            Messenger.DispatchEvent("event_unlock_charater");

        }

        InitBtns();
        this.Close();
    }


    void UnlockAllContent()
    {
        // The unlock message is sent only when the flag was not saved yet, so listeners are not
        // triggered again on a repeat purchase. The full store stays open for more purchases,
        // while a mini store closes.
        if (!UnlockManager.instance.GetUnlockAllContent())
        {
            UnlockManager.instance.SaveUnlockAllContent();

            Messenger.DispatchEvent("event_unlock_content");

        }
        InitBtns();
        if (shopType != IapShopType.All)
        {
            this.Close();
        }
    }

    void UnlockAllLevel()
    {
        // Same pattern as UnlockAllContent: save and broadcast once, always refresh, and close
        // only the mini store.
        if (!UnlockManager.instance.GetUnlockAllLevel())
        {
            //unlock
            UnlockManager.instance.SaveUnlockAllLevel();

            Messenger.DispatchEvent("event_unlock_level");
        }
        InitBtns();
        if (shopType != IapShopType.All)
        {
            this.Close();
        }
    }

    /// <summary>
    /// Sets the ad-removal flag on every call, even when it is already saved, and never closes the
    /// store.
    /// </summary>
    void UnlockNoAds()
    {
        PluginManager.Instance.IsAdRemovedByIAP = true;

        if (!UnlockManager.instance.GetUnlockNoAds())
        {
            //unlock
            UnlockManager.instance.SaveUnlockNoAds();
        }
        InitBtns();
    }

    void UnlockAllCharater()
    {
        // Saves and broadcasts only on the first unlock. The mini store closes afterwards, but the
        // full store stays open.
        if (!UnlockManager.instance.GetUnlockAllCharater())
        {
            //unlock
            UnlockManager.instance.SaveUnlockAllCharater();
            Messenger.DispatchEvent("event_unlock_charater");
        }
        InitBtns();
        if (shopType != IapShopType.All)
        {
            this.Close();
        }
    }

    //when the store is going to close, call this method
    void OnCloseImmediately()
    {
        onCloseImmediatelyEvent.Invoke();
    }

    /// <summary>
    /// Raises onCloseImmediatelyEvent before the base close, so listeners such as the video
    /// callback run first.
    /// </summary>
    public override void Close()
    {
        OnCloseImmediately();
        base.Close();
    }

    /// <summary>
    /// Detaches the purchase and video handlers so PluginManager no longer holds delegates to this
    /// destroyed popup; removing a handler that was never added has no effect. Also clears the flag
    /// set in OnStart.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        RemoveIapListener();
        RemoveAllVideoListeners();
        GameDataManager.Instance.isIapBtnClick = false;
    }

}
