/*
 * Sets up the first salon level. It builds image paths for the chosen model from the model index
 * and queues them for preloading. Once the images are loaded, it assigns those and the fixed level
 * images to the scene's renderers. The level finishes after five ticks; it then unlocks map level
 * 1, marks the menu bar finished and plays a star burst over the finish button. The path fields
 * are filled during preloading and read back in LoadSceneImages, so preloading must run first.
 */
using UnityEngine;


public class Lv1Manager : BaseSalonManager
{







    /// <summary>
    /// Star particle that is moved onto the menu list's finish button and played when the level
    /// completes.
    /// </summary>
    public ParticleSystem m_starBlinkSmall;


    #region 预加载额外定义的变量
    [Header("预加载额外定义的变量")] 
    public SpriteRenderer m_bg;
    public SpriteRenderer m_hair0;
    public SpriteRenderer m_hair2;
    public SpriteRenderer m_hair3;
    public RenderTexturePainter m_dirty;
    public SpriteRenderer m_water;
    public SpriteRenderer m_hairconditioner;
    public SpriteRenderer m_model;
    public SpriteRenderer m_eyebrow;
    public SpriteRenderer m_eye;
    public SpriteRenderer m_closeEye1;
    public SpriteRenderer m_closeEye2;
    /// <summary>
    /// Set in OnPreloadSceneImages and reused as dictionary keys in LoadSceneImages; they stay null
    /// until preloading has run.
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
        // For modelIndex 3 this gives "Model/half/3", so the model sprite key becomes
        // "Model/half/3/model.png".
        string modelPath = StringKit.CombineString ("Model/half/", index.ToString());
        m_modelStr = StringKit.CombineString (modelPath, "/model.png");
        m_eyebrowStr = StringKit.CombineString (modelPath, "/eyebroworiginal.png");
        m_eyeStr = StringKit.CombineString (modelPath, "/eye.png");
        m_closeEye2Str = StringKit.CombineString (modelPath, "/closedeye_2.png");
        m_closeEye1Str = StringKit.CombineString (modelPath, "/closedeye_1.png");
        InitPreloadSceneImage (m_modelStr);
        InitPreloadSceneImage (m_eyebrowStr);
        InitPreloadSceneImage (m_eyeStr);
        InitPreloadSceneImage (m_closeEye2Str);
        InitPreloadSceneImage (m_closeEye1Str);
    }

    protected override void LoadSceneImages() 
    {
        m_bg.sprite = loadedSprite["Lv1/bg.png"];
        // The dirt layer is a paintable texture, so it takes a Texture2D rather than a sprite, and
        // Init is called only after its source is set.
        m_dirty.sourceTexture = loadedTexture2D["Lv1/spa/dirty.png"];
        m_dirty.Init ();
        m_water.sprite = loadedSprite["Lv1/spa/water.png"];
        m_hairconditioner.sprite = loadedSprite["Lv1/spa/hairconditioner.png"];
        m_hair0.sprite = loadedSprite["Model/half/hair0.png"];
        m_hair2.sprite = loadedSprite["Lv1/spa/wethair1.png"];
        m_hair3.sprite = loadedSprite["Lv1/spa/wethair2.png"];
        m_model.sprite = loadedSprite[m_modelStr];
        m_eyebrow.sprite = loadedSprite[m_eyebrowStr];
        m_eye.sprite = loadedSprite[m_eyeStr];
        m_closeEye1.sprite = loadedSprite[m_closeEye1Str];
        m_closeEye2.sprite = loadedSprite[m_closeEye2Str];


    }





    /// <summary>
    /// Lv1ViewController ticks the foam clean, hufasu clean, dray, hair style and hair colour tools
    /// and calls CheckLevelFinish after each, which gives the five ticks returned here.
    /// </summary>
    protected override int LevelFinishNeedTickCount() {
        return 5;
    }

    protected override void LevelFinishNeedTickCallBack ()
	{
		base.LevelFinishNeedTickCallBack();
		Debug.Log ("####  Lv1 finish  ####");
        UnlockManager.instance.SetMapLevelUnlock (1);


        #region  菜单条完成
        uiController.ShowMenuListFinish ();
        // The particle is placed at the finish button's world position so the burst appears over
        // it.
        m_starBlinkSmall.transform.position = uiController.m_menuList.GetComponent<MenuListController> ().m_finishBtn.position;
        m_starBlinkSmall.Play ();
        GameAudio.Instance.PlayToolComplete ();
        #endregion
    }


    /// <summary>
    /// Returning false tells the base manager not to show the scene lock by itself.
    /// </summary>
    protected override bool IsAutoShowSceneLocking ()
	{
		return false;
	}

    protected override string SceneName()
    {
        return GameConfig.GASceneName(GameConfig.SceneName.Lv1);
    }
}
