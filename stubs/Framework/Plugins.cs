// Stands in for the studio's native plugin bridge and services: PluginManager (billing, ads, share, rating, more games), AdType, AudioManager, ModuleManager, Messenger.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum AdType { INTERSTITIAL = 0, InterstitialType = 0, FULLSCREEN_ADS = 0, BANNER = 1, VIDEO_AD = 2 }

// No store, ad network or device here: every request is logged and answered as DESIGN.md says
// (unpaid billing, no rewarded video, failed interstitials and banners, a device that grants permission).
public class PluginManager : MonoBehaviour
{
    static PluginManager s_instance;
    public static PluginManager Instance
    {
        get
        {
            if (!s_instance)
            {
                var go = new GameObject("[PluginManager]");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<PluginManager>();
            }
            return s_instance;
        }
    }
    internal static void ResetStatic() => s_instance = null;

    public bool billingPays; // stand-in: a test sets it so purchases succeed and restore returns storeOwned
    public bool rewardVideoReady; // stand-in: a test sets it so a rewarded video shows and rewards
    public List<string> storeOwned = new List<string>(); // stand-in: what the store account owns (paid purchases add to it)

    public event Action<AdType> OnAdsShowHandler, OnAdsRemoveHandler, OnAdsFailedHandler, OnAdsWillRemoveHandler;
    public event Action<string, int, bool> OnAdsRewardHandler;
    public event Action<string> OnPurchaseSuccessEvent;
    public event Action<string[]> OnRestoreQuerySuccessEvent;
    public event Action OnStartIapEvent, OnEndIapEvent;
    public event Action OnImageSaveFailed, OnImageSaveSuccessed, OnShareDidFailed, OnShareDidSuccessed;
    public Action<bool, string> OnPermissionAction;

    public int showBannerSceneIdx = 1;
    public bool isIap;
    public readonly InternalSDK internalSDk = new InternalSDK();
    public readonly SharePlugin sharePlugin;
    public readonly AdsPlugin adsPlugin;
    public readonly MoreGame moreGame = new MoreGame();

    public PluginManager() { sharePlugin = new SharePlugin(this); adsPlugin = new AdsPlugin(this); }

    public bool IsAdRemovedByIAP
    {
        get => PlayerPrefs.GetInt("IsAdRemovedByIAP", 0) == 1;
        set { PlayerPrefs.SetInt("IsAdRemovedByIAP", value ? 1 : 0); PlayerPrefs.Save(); }
    }

    readonly List<Action> m_next = new List<Action>();
    internal void NextFrame(Action a) => m_next.Add(a);
    void Update()
    {
        if (m_next.Count == 0) return;
        var run = m_next.ToArray();
        m_next.Clear();
        foreach (var a in run) a();
    }

    public void AddNetworkCheckCallBack(Action<string> callback)
    {
        Debug.Log("PluginManager: network check");
        NextFrame(() => callback?.Invoke("network check done"));
    }

    bool m_screenAdShowed; // a full-screen ad is up
    public bool CheckScreenAdIsShowed() => m_screenAdShowed;
    public void AdNetworkShows(AdType type) { if (type == AdType.FULLSCREEN_ADS) m_screenAdShowed = true; OnAdsShowHandler?.Invoke(type); } // stand-in: an ad of this type goes up, as an ad network would put it (none does here unless a test calls this)
    public void AdNetworkRemoves(AdType type) { if (type == AdType.FULLSCREEN_ADS) m_screenAdShowed = false; OnAdsWillRemoveHandler?.Invoke(type); OnAdsRemoveHandler?.Invoke(type); } // stand-in: that ad goes away

    public void RemoveAllAds() => Debug.Log("PluginManager: RemoveAllAds");

    public void PurchaseById(string id)
    {
        Debug.Log("PluginManager: PurchaseById " + id + (billingPays ? " (paid)" : " (not paid)"));
        OnStartIapEvent?.Invoke();
        NextFrame(() =>
        {
            if (billingPays)
            {
                if (!storeOwned.Contains(id)) storeOwned.Add(id);
                OnPurchaseSuccessEvent?.Invoke(id);
            }
            OnEndIapEvent?.Invoke();
        });
    }

    public void RestoreAllPurchases()
    {
        Debug.Log("PluginManager: RestoreAllPurchases");
        OnStartIapEvent?.Invoke();
        NextFrame(() =>
        {
            OnRestoreQuerySuccessEvent?.Invoke(billingPays ? storeOwned.ToArray() : new string[0]);
            OnEndIapEvent?.Invoke();
        });
    }

    public bool ShowRewardAdOrShowCrossIfRewardNotReady()
    {
        Debug.Log("PluginManager: rewarded video " + (rewardVideoReady ? "shows" : "not ready"));
        if (!rewardVideoReady) return false;
        OnAdsShowHandler?.Invoke(AdType.VIDEO_AD);
        NextFrame(() =>
        {
            OnAdsRewardHandler?.Invoke("reward", 1, false);
            OnAdsWillRemoveHandler?.Invoke(AdType.VIDEO_AD);
            OnAdsRemoveHandler?.Invoke(AdType.VIDEO_AD);
        });
        return true;
    }

    public bool permissionRefused; // stand-in: a test sets it so the device refuses a permission request
    public void RequestPermission()
    {
        bool granted = !permissionRefused;
        Debug.Log("PluginManager: RequestPermission (" + (granted ? "granted" : "refused") + ")");
        NextFrame(() => OnPermissionAction?.Invoke(granted, granted ? "granted" : "refused"));
    }

    public void QuitGame()
    {
        Debug.Log("PluginManager: QuitGame");
        Engine.Stop();
    }

    public class InternalSDK
    {
        public void rateUs() => Debug.Log("PluginManager: rateUs");
        public readonly List<string> alerts = new List<string>(); // stand-in: every alert shown, in order
        public void popAlertDialog(string message) { alerts.Add(message); Debug.Log("PluginManager: alert \"" + message + "\""); }
    }

    public class SharePlugin
    {
        readonly PluginManager m_pm;
        internal SharePlugin(PluginManager pm) => m_pm = pm;
        // Saves into <persistentDataPath>/<album>/ as the device's photo album.
        public void SaveImage(string album, byte[] bytes, int length)
        {
            string dir = Path.Combine(Application.persistentDataPath, album);
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "image_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".jpg");
            using (var f = File.Create(file)) f.Write(bytes, 0, Math.Min(length, bytes.Length));
            Debug.Log("PluginManager: SaveImage " + file);
            m_pm.NextFrame(() => m_pm.OnImageSaveSuccessed?.Invoke());
        }
    }

    public class AdsPlugin
    {
        readonly PluginManager m_pm;
        internal AdsPlugin(PluginManager pm) => m_pm = pm;
        // No ad network: the request fails on the next frame with the type asked for.
        public bool ShowAd(AdType type)
        {
            Debug.Log("PluginManager: ShowAd " + type + " (no ad network, fails)");
            m_pm.NextFrame(() => m_pm.OnAdsFailedHandler?.Invoke(type));
            return false;
        }
    }

    public class MoreGame
    {
        public void show(int type) => Debug.Log("PluginManager: more games " + type);
    }
}

// Logs what it plays; there is no audio output here.
public class AudioManager
{
    static AudioManager s_instance;
    public static AudioManager Instance => s_instance ?? (s_instance = new AudioManager());
    internal static void ResetStatic() => s_instance = null;

    public float bgMusicVolume = 1f;
    public readonly List<string> played = new List<string>(); // stand-in: every path played, in order
    readonly Dictionary<string, string> m_music = new Dictionary<string, string>();

    public void PlaySoundEffect(string path, float volume = 1f, float delay = 0f)
    {
        if (delay > 0) { PerformKit.performWithDelay(() => PlaySoundEffect(path, volume), delay); return; }
        played.Add(path);
        Debug.Log("AudioManager: sound " + path + " volume " + volume + " (listener " + AudioListener.volume + ")");
    }

    public string PlayMusic(string path, float volume = 1f, bool loop = true, bool fadeIn = false)
    {
        string id = Guid.NewGuid().ToString();
        m_music[id] = path;
        played.Add(path);
        Debug.Log("AudioManager: music " + path + " volume " + volume * bgMusicVolume + (loop ? " loop" : "") + " id " + id);
        return id;
    }

    public void StopMusicByGUID(string id)
    {
        if (id != null && m_music.TryGetValue(id, out var path)) { m_music.Remove(id); Debug.Log("AudioManager: stop " + path); }
    }
}

public class ModuleManager
{
    static ModuleManager s_instance;
    public static ModuleManager Instance => s_instance ?? (s_instance = new ModuleManager());
    internal static void ResetStatic() => s_instance = null;

    public string currentModule;

    // Ads are removed when PluginManager.IsAdRemovedByIAP is set (IapPopup sets it on a no-ads or full-version purchase).
    public void EnterModule(string name, bool showAd = true)
    {
        currentModule = name;
        Debug.Log("ModuleManager: enter " + name + (showAd ? "" : " (no ad)"));
        if (showAd && !PluginManager.Instance.IsAdRemovedByIAP) PluginManager.Instance.adsPlugin.ShowAd(AdType.INTERSTITIAL);
    }
}

public static class Messenger
{
    static readonly Dictionary<string, List<Action>> s_table = new Dictionary<string, List<Action>>();
    internal static void ResetStatic() => s_table.Clear();

    public static void AddListener(string eventType, Action handler)
    {
        if (!s_table.TryGetValue(eventType, out var list)) s_table[eventType] = list = new List<Action>();
        list.Add(handler);
    }

    public static void RemoveListener(string eventType, Action handler)
    {
        if (s_table.TryGetValue(eventType, out var list)) list.Remove(handler);
    }

    // Listeners removed while the event runs are skipped; a listener may remove itself.
    public static void DispatchEvent(string eventType)
    {
        if (!s_table.TryGetValue(eventType, out var list)) return;
        foreach (var h in list.ToArray()) if (list.Contains(h)) h();
    }
}
