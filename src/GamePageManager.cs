/*
 * Base for game pages that ties page start-up to ad events, the loading screen and unlock
 * messages. Start subscribes to ad show and remove events, records itself as the static page
 * instance and starts preloading. When preloading completes, unlock listeners are registered, the
 * test banner and entry button are shown, the subclass Init runs and the loading screen is
 * dismissed, after which OnLoadingRemoved is called. OnDestroy undoes the listener and ad
 * subscriptions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;


public abstract class GamePageManager : BasePageManager
{
	[Header ("Particles")]
	public ParticleSystem levelfinishParticle;
	public ParticleSystem togetherParticle;
	public ParticleSystem quanpingParticle, quanpingsmallParticle;

    [HideInInspector]
	public bool STEP_1, STEP_2, STEP_3, STEP_4, STEP_5;

	public static GamePageManager gamePageInstance;

	protected abstract void Init ();
	protected abstract void OnLoadingRemoved  ();
    
	protected virtual void Start ()
    {
        PluginManager.Instance.OnAdsShowHandler += OnAdsShowHandler;
        PluginManager.Instance.OnAdsRemoveHandler += OnAdsRemoveHandler;

        gamePageInstance = this;

		StartPreLoad ();
	}

    /// <summary>
    /// A fullscreen ad freezes game time and audio until OnAdsRemoveHandler restores them; banner
    /// events only reach the overridable hooks.
    /// </summary>
    private void OnAdsShowHandler(AdType at)
    {
        if (at == AdType.FULLSCREEN_ADS)
        {
            Time.timeScale = 0;
            AudioListener.pause = true;
        }
        else if (at == AdType.BANNER)
        {
            OnBannerShow();
        }
    }

    private void OnAdsRemoveHandler(AdType at)
    {
        if (at == AdType.FULLSCREEN_ADS)
        {
            Time.timeScale = 1;
            AudioListener.pause = false;
        }
        else if (at == AdType.BANNER)
        {
            OnBannerHide();
        }
    }

    protected virtual void OnBannerShow()
    {

    }
    protected virtual void OnBannerHide()
    {

    }

    protected override void PreLoadComplete ()
    {
        base.PreLoadComplete ();

        Messenger.AddListener ("event_unlock_content", OnUnlockContents);
        Messenger.AddListener("event_unlock_level", OnUnlockLevels);
        Messenger.AddListener("event_unlock_charater", OnUnlockCharater);
       
        BannetTestController.Instance.show(0); //线上正式使用banner修改广告的可点击区域，因此这个banner只用来设置高度，测试没有，需要打开
        TestEntryButton.Instance.show(); //替代的测试代码
        
        
        // Init runs before RemoveLoading, so subclass setup is finished before OnLoadingRemoved
        // can be called.
        Init ();
        
		RemoveLoading ();
	}

	protected void RemoveLoading ()
    {
		// With no loading screen, OnLoadingRemoved runs immediately; otherwise it waits for the
		// screen's OnRemoved event, and the screen is removed now if its progress has ended, or
		// later when OnLoadEnd fires.
		if (Loading.current) {
			if (Loading.current.loadingProgressIsEnd) {
				Loading.current.Remove ();
			} else {
				Loading.current.OnLoadEnd += (Loading loading) => {
					Loading.current.Remove ();
				};
			}

			Loading.current.OnRemoved += (Loading loading) => {
				OnLoadingRemoved ();
			};
		} else {
			OnLoadingRemoved ();
		}
	}

   
	protected virtual void OnUnlockContents ()
	{
        
    }

    protected virtual void OnUnlockLevels ()
	{
        
    }

    protected virtual void OnUnlockCharater ()
	{
        
	}

    //加载关卡锁图标
    /// <returns><c>true</c>, if scene lock was shown, <c>false</c> otherwise.</returns>
    public bool ShowSceneLock (string sceneId, System.Action onLockRemoved)
	{
        // A locked scene gets a lock prefab loaded from Resources, placed last under the object
        // tagged Canvas at its origin with unit scale, and the callback is handed to the lock
        // controller; an unlocked scene runs the callback at once.
        if (!UnlockManager.instance.GetMapSceneUnlockStatus(sceneId))
        {
            Transform tIcon = Resources.Load<Transform>("SceneLocked");
            Transform tBtn = Instantiate<Transform>(tIcon);
            ScenLockedController scc = tBtn.GetComponent<ScenLockedController>();
            scc.unlockId = sceneId;
            scc.removed = onLockRemoved;
            Transform trans_content = GameObject.FindWithTag("Canvas").transform;
            tBtn.SetParent(trans_content);
            tBtn.SetAsLastSibling();
            tBtn.localScale = Vector3.one;
            tBtn.localPosition = Vector3.zero;
            return true;
        }
        else
        {
			if (onLockRemoved != null) {
				onLockRemoved ();
			}
            return false;
        }
    }

    protected void AppendLoadSprite(string path) {
        // Rebuilds preLoadTextures as a new array with one streaming-assets entry appended: three
        // existing entries become four, with the new path last.
        Asset spriteAsset = new Asset();
        spriteAsset.path = path;
        spriteAsset.folder = AssetPath.StreamingAssets;


        List<Asset> ass = new List<Asset>();
        ass.AddRange(preLoadTextures);
        ass.Add(spriteAsset);

        preLoadTextures = ass.ToArray();
    }

	protected override void OnDestroy ()
	{
		// Removes the same three messenger listeners and two ad handlers that PreLoadComplete and
		// Start subscribed, then runs the base cleanup.
		Messenger.RemoveListener ("event_unlock_content", OnUnlockContents);
        Messenger.RemoveListener("event_unlock_level", OnUnlockLevels);
        Messenger.RemoveListener("event_unlock_charater", OnUnlockCharater);

        PluginManager.Instance.OnAdsShowHandler -= OnAdsShowHandler;
        PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemoveHandler;

        base.OnDestroy ();
	}

}
