using System;
using UnityEngine;

/// <summary>
/// The game's unlock store: purchases, map progress, permanent unlocks and 24-hour video unlocks,
/// all kept in PlayerPrefs. Owning the full version counts as owning every other purchase.
/// </summary>
public class UnlockManager
{
    private static UnlockManager m_instance;

    public static UnlockManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new UnlockManager();
            }
            return m_instance;
        }
    }

    // Product ids: the Google Play set on Android, the iOS set elsewhere (see GameConfig).
    static bool isAndroid { get { return Application.platform == RuntimePlatform.Android; } }
    public static string full_version { get { return isAndroid ? GameConfig.gp_full_version : GameConfig.ios_full_version; } }
    public static string all_content { get { return isAndroid ? GameConfig.gp_all_content : GameConfig.ios_all_content; } }
    public static string all_level { get { return isAndroid ? GameConfig.gp_all_level : GameConfig.ios_all_level; } }
    public static string no_ads { get { return isAndroid ? GameConfig.gp_no_ads : GameConfig.ios_no_ads; } }
    public static string all_charater { get { return isAndroid ? GameConfig.gp_all_charater : GameConfig.ios_all_charater; } }

    const string KEY_IAP = "unlock_iap_";            // + full_version / all_content / ...
    const string KEY_MAP_LEVEL = "unlock_map_level";
    const string KEY_SCENE = "unlock_scene_";        // + map item or level package id
    const string KEY_VIDEO = "unlock_video_";        // + id, value: UTC ticks of the video unlock
    const string KEY_RATE_USED = "unlock_rate_used";
    static readonly TimeSpan VIDEO_UNLOCK_TIME = TimeSpan.FromHours(24);

    // Level being played, set when a map node is chosen; kept in memory only.
    private int m_currentLevel = 0;

    /// <summary>
    /// Logs the saved state; called once at launch.
    /// </summary>
    public void Init()
    {
        Debug.Log("####  UnlockManager Init: full=" + GetUnlockFullVersion() + " content=" + GetUnlockAllContent()
            + " level=" + GetUnlockAllLevel() + " noads=" + GetUnlockNoAds() + " charater=" + GetUnlockAllCharater()
            + " mapLevel=" + GetUnlockMapLevel() + " currentLevel=" + m_currentLevel + "  ####");
    }

    //----purchases----
    bool GetIap(string name) { return PlayerPrefs.GetInt(KEY_IAP + name, 0) == 1; }
    void SaveIap(string name) { SetAndSave(KEY_IAP + name, 1); }

    public bool GetUnlockFullVersion() { return GetIap("full_version"); }
    public bool GetUnlockAllContent() { return GetUnlockFullVersion() || GetIap("all_content"); }
    public bool GetUnlockAllLevel() { return GetUnlockFullVersion() || GetIap("all_level"); }
    public bool GetUnlockNoAds() { return GetUnlockFullVersion() || GetIap("no_ads"); }
    public bool GetUnlockAllCharater() { return GetUnlockFullVersion() || GetIap("all_charater"); }

    public void SaveUnlockFullVersion() { SaveIap("full_version"); }
    public void SaveUnlockAllContent() { SaveIap("all_content"); }
    public void SaveUnlockAllLevel() { SaveIap("all_level"); }
    public void SaveUnlockNoAds() { SaveIap("no_ads"); }
    public void SaveUnlockAllCharater() { SaveIap("all_charater"); }

    /// <summary>
    /// Saves a gift item's id as a permanent unlock of that item alone; it is never a purchase.
    /// </summary>
    public void SaveById(string id)
    {
        SaveMapSceneUnlocked(id);
    }

    public void PrintIAPID()
    {
        Debug.Log("####  IAP ids (" + Application.platform + "): " + full_version + ", " + all_content + ", "
            + all_level + ", " + no_ads + ", " + all_charater + "  ####");
    }

    //----map progress----
    /// <summary>
    /// Keeps the highest level finished: finishing 2 after 4 leaves 4.
    /// </summary>
    public void SetMapLevelUnlock(int level)
    {
        if (level > GetUnlockMapLevel())
        {
            SetAndSave(KEY_MAP_LEVEL, level);
        }
    }

    public int GetUnlockMapLevel() { return PlayerPrefs.GetInt(KEY_MAP_LEVEL, 0); }

    public void ResetMapLevel()
    {
        PlayerPrefs.DeleteKey(KEY_MAP_LEVEL);
        PlayerPrefs.Save();
    }

    public void SetCurrentLevel(int level)
    {
        m_currentLevel = level;
    }

    //----permanent unlocks of map items and level packages----
    public void SaveMapSceneUnlocked(string id) { SetAndSave(KEY_SCENE + id, 1); }

    public bool GetMapSceneUnlockStatus(string id)
    {
        return GetUnlockAllLevel() || PlayerPrefs.GetInt(KEY_SCENE + id, 0) == 1;
    }

    //----video unlocks, valid for 24 hours----
    public void SetItemUnLockStatus_after24h_withId(string id)
    {
        PlayerPrefs.SetString(KEY_VIDEO + id, DateTime.UtcNow.Ticks.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// True while the video unlock of id is under 24 hours old, or when all levels (or the full
    /// version) are owned. A time stamp in the future (clock turned back) counts as expired.
    /// </summary>
    public bool GetItemUnLockStatus_after24h_levelPackage_withId(string id)
    {
        if (GetUnlockAllLevel()) return true;
        long ticks;
        if (!long.TryParse(PlayerPrefs.GetString(KEY_VIDEO + id, ""), out ticks)) return false;
        TimeSpan age = DateTime.UtcNow - new DateTime(ticks, DateTimeKind.Utc);
        return age >= TimeSpan.Zero && age < VIDEO_UNLOCK_TIME;
    }

    //----rating----
    public void SaveRateused() { SetAndSave(KEY_RATE_USED, 1); }

    /// <summary>
    /// Restarts the count of level entries that brings up the rating prompt every third finish.
    /// </summary>
    public void ResetLvCompleteCount()
    {
        GameDataManager.Instance.rateusCount = 0;
    }

    static void SetAndSave(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }
}
