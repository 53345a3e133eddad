/*
 * Sets up level 7. Preloaded sprites are assigned to three backgrounds, then the view controller
 * is asked to initialise its own images. Finishing the level needs five ticks. The finish steps
 * sit in a public method the manager never calls itself.
 */
using UnityEngine;

public class Lv7Manager : BaseSalonManager
{
    public ParticleSystem m_starBlinkSmall;

    [Header("预加载额外定义的变量")]
    public SpriteRenderer m_bg1;
    public SpriteRenderer m_bg2;
    public SpriteRenderer m_bg3;

    protected override void LoadSceneImages()
    {
        // Each key must be present in loadedSprite, or the dictionary indexer throws.
        m_bg1.sprite = loadedSprite["Lv7/bg/1.png"];
        m_bg2.sprite = loadedSprite["Lv7/bg/2.png"];
        m_bg3.sprite = loadedSprite["Lv7/bg/3.png"];
        Debug.Log("####  loadSceneImage  ####");
        (viewController as Lv7ViewController).InitLocalImage();
    }

    protected override int LevelFinishNeedTickCount()
    {
        return 5;
    }

    /// <summary>
    /// Left empty, so reaching the tick count triggers nothing here. The base finish runs only when
    /// LevelFinishNeedTickCallBack2 is called.
    /// </summary>
    protected override void LevelFinishNeedTickCallBack()
    {

    }
    public void LevelFinishNeedTickCallBack2()
    {
        base.LevelFinishNeedTickCallBack();
        Debug.Log("####  Lv7 finish  ####");

        UnlockManager.instance.SetMapLevelUnlock(7);
        uiController.ShowMenuListFinish();
        // The star particle is moved onto the menu's finish button before it plays.
        m_starBlinkSmall.transform.position = uiController.m_menuList.GetComponent<MenuListController>().m_finishBtn.position;
        m_starBlinkSmall.Play();

        GameAudio.Instance.PlayToolComplete();
    }

    protected override bool IsAutoShowSceneLocking()
    {
        return false;
    }

    protected override string SceneLockingString()
    {
        var curModel = GameDataManager.Instance.modelIndex;
        // For example, modelIndex 2 gives "scene_lock_7_2".
        string path = StringKit.CombineString("scene_lock_7_", curModel.ToString());
        return path;
    }

    protected override string SceneName()
    {
        return GameConfig.GASceneName(GameConfig.SceneName.Lv7);
    }
    
}
