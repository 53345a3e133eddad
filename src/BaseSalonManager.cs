/*
 * Base manager for salon scenes. Awake publishes the instance, runs the preload hook and
 * increments the rate-us counter. Init resets the tick counter, loads scene images and preloads
 * the view and UI controllers, and each controller initializes itself when its own preload
 * finishes. Once the loading screen is removed, both controllers start, the scene enters its
 * module with an ad flag, and the unlock popup may appear. CheckLevelFinish compares ticks with
 * the required count and, after two seconds, shows rate-us every third visit or loads the map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BaseSalonManager : GamePageManager
{
    /// <summary>
    /// Set by each Awake, so the most recently awoken manager wins.
    /// </summary>
    public static BaseSalonManager Instance = null;

    public BaseSalonView viewController;
    public BaseSalonUI uiController;

    void Awake()
    {
        Instance = this;
        this.InitPreloadSceneImages();
        // Counted on every salon scene awake. This is read modulo 3 when a level finishes.
        GameDataManager.Instance.rateusCount++;
    }

    protected override void Init()
    {
        // reset tick count
        TickController.Instance.ResetCount();
        // load default scene resources
        this.LoadSceneImages();
        
        // The handler is attached before StartPreLoad so it is in place when that preload reports
        // completion.
        viewController.OnPreloaded += (System.Action)(() =>
        {
            viewController.Init();
        });
        viewController.StartPreLoad();

        uiController.OnPreloaded += (System.Action)(() =>
        {
            uiController.Init();
        });
        uiController.StartPreLoad();
    }

    protected override void OnLoadingRemoved()
    {
        OnStart();

        var sceneNameString = SceneName();
        var needEnterAd = EnterShowAd();
        // Removing ads through IAP and the UnlockAll test mode each force the entry ad off.
        if (PluginManager.Instance.IsAdRemovedByIAP)
        {
            needEnterAd = false;
        }
        if (GameConfig.test == GameConfig.Test.UnlockAll)
        {
            needEnterAd = false;
        }
        ModuleManager.Instance.EnterModule(sceneNameString, needEnterAd);

        // 自动弹出解锁界面
        if (IsAutoShowSceneLocking())
        {
            this.ShowSceneLocking();
        }
    }

    // start plugin
    protected virtual void OnStart()
    {
        // salonview start
        this.viewController.OnStart();

        // saloonui start
        uiController.OnStart();
    }

    /// <summary>
    /// 显示粒子
    /// </summary>
    /// <param name="pos">位置</param>
    public void ShowPartParticle(Vector3 pos, bool sound = true)
    {
        if (this.quanpingsmallParticle)
        {
            this.quanpingsmallParticle.transform.position = pos;
            this.quanpingsmallParticle.Play();
            if (sound)
            {
                GameAudio.Instance.PlayToolComplete();
            }
        }
    }

    public void ShowFullParticle(bool sound = true)
    {
        if (this.quanpingParticle)
        {
            this.quanpingParticle.Play();
            if (sound)
            {
                GameAudio.Instance.PlayToolComplete();
            }
        }
    }

    //空页面预加载
    void InitPreloadSceneImages()
    {
        OnPreloadSceneImages();
    }

    protected virtual void OnPreloadSceneImages()
    {
    }

    //控制器内图片加载
    protected virtual void LoadSceneImages()
    {
    }

    //预加载图片
    protected virtual void InitPreloadSceneImage(string path)
    {
        BasePageManager.Asset asset = new BasePageManager.Asset();
        asset.path = path;
        asset.folder = BasePageManager.AssetPath.StreamingAssets;

        List<BasePageManager.Asset> al = new List<BasePageManager.Asset>();
        al.AddRange(preLoadTextures);
        al.Add(asset);
        preLoadTextures = al.ToArray();
    }

    /// <summary>
    /// 是否自动弹出解锁界面
    /// </summary>
    /// <returns></returns>
    protected virtual bool IsAutoShowSceneLocking()
    {
        return true;
    }

    /// <summary>
    /// 解锁内容名称
    /// </summary>
    /// <returns></returns>
    protected virtual string SceneLockingString()
    {
        return string.Empty;
    }

    protected virtual void SceneLockSuccessCallBack()
    {
    }

    /// <summary>
    /// 显示场景解锁
    /// </summary>
    /// <returns></returns>
    public bool ShowSceneLocking()
    {
        // Returns false without showing anything in UnlockAll mode or when the item is already
        // unlocked. Otherwise it returns whatever ShowSceneLock reports.
        if (GameConfig.test == GameConfig.Test.UnlockAll)
        {
            return false;
        }
        string lockName = SceneLockingString();
        if (UnlockManager.instance.GetItemUnLockStatus_after24h_levelPackage_withId(lockName))
        {
            return false;
        }
        bool haveAd = this.ShowSceneLock(lockName, () => {
            this.SceneLockSuccessCallBack();
        });

        return haveAd;
    }

    /// <summary>
    /// 检测关卡关闭，如果符合条件，弹出解锁弹板
    /// </summary>
    /// <returns></returns>
    public bool CheckLevelFinish()
    {
        var currentTickCount = TickController.Instance.GetCount();
        // Exact equality, so with the default of 10 this fires only when the count, reset in Init,
        // is exactly 10.
        if (this.LevelFinishNeedTickCount() == currentTickCount)
        {
            this.LevelFinishNeedTickCallBack();
            return true;
        }
        return false;
    }

    /// <summary>
    /// 关卡完成需要的tick数
    /// </summary>
    /// <returns></returns>
    protected virtual int LevelFinishNeedTickCount()
    {
        return 10;
    }

    protected virtual void LevelFinishNeedTickCallBack()
    {
        this.StartCoroutine(LevelFinishNeedTickCallBackAnimBase());
    }

    IEnumerator LevelFinishNeedTickCallBackAnimBase()
    {
        yield return new WaitForSeconds(2f);
        // For example, counts 3, 6 and 9 show rate-us, while 4 or 5 go straight to the map.
        if (GameDataManager.Instance.rateusCount % 3 == 0)
        {
            this.ShowRateus();
        }
        else
        {
            Loading.Create("Map", 0f);
        }
    }

    /// <summary>
    /// Unlock notifications are forwarded to the UI controller.
    /// </summary>
    protected override void OnUnlockContents()
    {
        this.uiController.UnlockContents();
    }

    protected override void OnUnlockLevels()
    {
        this.uiController.UnlockLevels();
    }

    protected virtual void ShowRateus()
    {
        var rateus = BasePopUp.ShowGameCanvas<RateUsPopUp>("RateUsPopUp");
        // By default the close callback loads the map whether or not finish is true, so both
        // branches end at the map.
        rateus.SetCloseDelegate((bool finish) => {
            this.OnCloseRateusCallBack(finish);
        });
    }

    protected virtual void OnCloseRateusCallBack(bool finish)
    {
        Loading.Create("Map", 0f);
    }

    /// <summary>
    /// By default the scene name is empty and no entry ad is requested.
    /// </summary>
    protected virtual string SceneName()
    {
        return string.Empty;
    }

    protected virtual bool EnterShowAd()
    {
        return false;
    }
}
