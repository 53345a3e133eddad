/*
 * Sets up the second salon level. Like the first, it builds image paths for the chosen model from
 * the model index for preloading. It then fills the background, hair, model and face renderers,
 * and initializes two paintable textures, dirt and mask, from their source textures. Five ticks
 * finish the level, which unlocks map level 2 and plays the star burst on the menu's finish
 * button. Unlike the first level, it supplies a scene lock key per model.
 */
using UnityEngine;

public class Lv2Manager : BaseSalonManager
{





    /// <summary>
    /// Star particle moved onto the finish button and played when the level completes.
    /// </summary>
    public ParticleSystem m_starBlinkSmall;

    #region 预加载额外定义的变量
    [Header("预加载额外定义的变量")]
    public SpriteRenderer m_bg;
    public SpriteRenderer m_hair0;
    public RenderTexturePainter m_dirty;
    public RenderTexturePainter m_mask;
    public UnityEngine.UI.Image m_plate;
    public SpriteRenderer m_model;
    public SpriteRenderer m_eyebrow;
    public SpriteRenderer m_eye;
    public SpriteRenderer m_closeEye1;
    public SpriteRenderer m_closeEye2;
    /// <summary>
    /// Filled in OnPreloadSceneImages and used as keys in LoadSceneImages, so preloading must come
    /// first.
    /// </summary>
    string m_modelStr;
    string m_eyebrowStr;
    string m_eyeStr;
    string m_closeEye2Str;
    string m_closeEye1Str;
    #endregion

    protected override void OnPreloadSceneImages()
    {
        int index = GameDataManager.Instance.modelIndex;
        string modelPath = StringKit.CombineString("Model/half/", index.ToString());
        m_modelStr = StringKit.CombineString(modelPath, "/model.png");
        m_eyebrowStr = StringKit.CombineString(modelPath, "/eyebroworiginal.png");
        m_eyeStr = StringKit.CombineString(modelPath, "/eye.png");
        m_closeEye2Str = StringKit.CombineString(modelPath, "/closedeye_2.png");
        m_closeEye1Str = StringKit.CombineString(modelPath, "/closedeye_1.png");
        InitPreloadSceneImage(m_modelStr);
        InitPreloadSceneImage(m_eyebrowStr);
        InitPreloadSceneImage(m_eyeStr);
        InitPreloadSceneImage(m_closeEye2Str);
        InitPreloadSceneImage(m_closeEye1Str);
    }

    protected override void LoadSceneImages()
    {
        // The background reuses the first level's image.
        m_bg.sprite = loadedSprite["Lv1/bg.png"];
        m_hair0.sprite = loadedSprite["Model/half/hair0.png"];
        // Each painter needs its source texture assigned before Init is called.
        m_dirty.sourceTexture = loadedTexture2D["Lv2/dirty.png"];
        m_dirty.Init();
        m_mask.sourceTexture = loadedTexture2D["Lv2/mask.png"];
        m_mask.Init();
        m_plate.sprite = loadedSprite["Lv2/ui_hand.png"];
        m_model.sprite = loadedSprite[m_modelStr];
        m_eyebrow.sprite = loadedSprite[m_eyebrowStr];
        m_eye.sprite = loadedSprite[m_eyeStr];
        m_closeEye1.sprite = loadedSprite[m_closeEye1Str];
        m_closeEye2.sprite = loadedSprite[m_closeEye2Str];


    }





    protected override int LevelFinishNeedTickCount()
    {
        return 5;
    }

    public void Test() {
        // Runs the finish callback directly, without waiting for ticks.
        LevelFinishNeedTickCallBack();
    }

    protected override void LevelFinishNeedTickCallBack()
    {
        base.LevelFinishNeedTickCallBack();
        Debug.Log("####  lv2 finish  ####");
        UnlockManager.instance.SetMapLevelUnlock(2);


        #region  菜单条完成
        uiController.ShowMenuListFinish();
        m_starBlinkSmall.transform.position = uiController.m_menuList.GetComponent<MenuListController>().m_finishBtn.position;
        m_starBlinkSmall.Play();
        GameAudio.Instance.PlayToolComplete();
        #endregion
    }
    protected override bool IsAutoShowSceneLocking()
    {
        // Returning false stops automatic lock display; Lv2UIController shows the lock itself two
        // seconds after start.
        return false;
    }

    protected override string SceneLockingString()
    {
        // The key is built per model: modelIndex 2 gives "scene_lock_2_2".
        int index = GameDataManager.Instance.modelIndex;
        string sss = StringKit.CombineString("scene_lock_2_", index.ToString());
        return sss;
    }

    protected override string SceneName()
    {
        return GameConfig.GASceneName(GameConfig.SceneName.Lv2);
    }
}
