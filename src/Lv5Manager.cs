/*
 * Sets up level five. It preloads a model image and a hand image chosen by
 * GameDataManager.Instance.modelIndex, and assigns all scene sprites before the view initialises
 * its local images. When the level finishes, it saves the view's image, unlocks map level 5 and
 * shows the finish menu with a star effect.
 */
using UnityEngine;

public class Lv5Manager : BaseSalonManager
{
    public ParticleSystem m_starBlinkSmall;

    [Header("预加载额外定义的变量")]
    //关卡图片
    public SpriteRenderer m_bg;
    public SpriteRenderer m_top;
    public SpriteRenderer m_bottom;
    public SpriteRenderer m_model;
    public SpriteRenderer m_shou;

    //画图图片链接
    private string m_modelStr;
    private string m_shouStr;
    /// <summary>
    /// 初始化预加载图片链接
    /// </summary>
    protected override void OnPreloadSceneImages()
    {
        int index = GameDataManager.Instance.modelIndex;
        // Index 2 gives Lv5/model/2/model.png and Lv5/model/2/shou.png; these stored paths are the
        // keys LoadSceneImages reads back.
        string typePath = "Lv5/model/" + index;

        m_modelStr = typePath + "/model.png";
        m_shouStr = typePath + "/shou.png";

        InitPreloadSceneImage(m_modelStr);
        InitPreloadSceneImage(m_shouStr);
    }

    /// <summary>
    /// 加载临时图片
    /// </summary>
    protected override void LoadSceneImages()
    {
        // Background, top and bottom use fixed keys that this class does not preload, so they must
        // already be in loadedSprite.
        m_bg.sprite = BasePageManager.loadedSprite["Lv5/bg.png"];
        m_top.sprite = BasePageManager.loadedSprite["Lv5/top/1.png"];
        m_bottom.sprite = BasePageManager.loadedSprite["Lv5/bottom/1.png"];
        m_model.sprite = BasePageManager.loadedSprite[m_modelStr];
        m_shou.sprite = BasePageManager.loadedSprite[m_shouStr];

        ((Lv5ViewController)viewController).InitLocalImage();     
    }

    protected override int LevelFinishNeedTickCount()
    {
        return 6;
    }

    protected override void LevelFinishNeedTickCallBack()
    {
        base.LevelFinishNeedTickCallBack();

         // Lv5 完成后需要保存一张图片
        ((Lv5ViewController)viewController).SaveImage();

         // Saving comes first, then the unlock, then the finish menu, whose finish button position
         // is where the star effect plays.
         Debug.Log("####  Lv5 finish  ####");

         // 设置解锁   
        UnlockManager.instance.SetMapLevelUnlock(5);


        // 显示 page
        // 打开一个常规的 2D页面，用来展示内容
        uiController.ShowMenuListFinish();

        // 播放星星位置星星渐变移动效果
        // 通过 menuList 里面传过来的 finishBtn按键transform 信息来设置播放位置
        m_starBlinkSmall.transform.position = uiController.m_menuList.GetComponent<MenuListController>().m_finishBtn.position; 

        // 启动效果
        m_starBlinkSmall.Play();

        // 播放声音
        GameAudio.Instance.PlayToolComplete();
    }
    
    /// <summary>
    /// Scene locking is not shown automatically here. SceneLockingString names its image per model,
    /// so index 3 gives scene_lock_5_3.
    /// </summary>
    protected override bool IsAutoShowSceneLocking()
    {
        return false;
    }

    protected override string  SceneLockingString()
    {
        int index = GameDataManager.Instance.modelIndex;
        string imageName = "scene_lock_5_" + index;

        return imageName;
    }
       protected override string SceneName()
    {
        return GameConfig.GASceneName(GameConfig.SceneName.Lv5);
    }
}
