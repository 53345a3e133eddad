using UnityEngine;

/// <summary>
/// Session data shared between scenes: the chosen model, the level-entry count for the rating
/// prompt and the page flags. Lives in memory only; nothing here is saved.
/// </summary>
public class GameDataManager
{
    private static GameDataManager m_instance;

    public static GameDataManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameDataManager();
            }
            return m_instance;
        }
    }

    // Model picked on the map; models are numbered from 1.
    public int modelIndex = 1;
    // Level entries since the last rating prompt; every third finish shows it.
    public int rateusCount = 0;
    public bool isHomeToMap = false;
    public bool isMoreGameBtnClick = false;
    public bool isIapBtnClick = false;
    // Layer shown under a full-screen ad when the app resumes; made once from the "BlockLayerAds"
    // prefab the first time it is asked for, and kept across scenes.
    private BlockLayerAds m_blockLayerAds;
    public BlockLayerAds blockLayerAds
    {
        get
        {
            if (m_blockLayerAds == null)
            {
                m_blockLayerAds = BlockLayerAds.Init("BlockLayerAds");
                Object.DontDestroyOnLoad(m_blockLayerAds.gameObject);
            }
            return m_blockLayerAds;
        }
    }
}
