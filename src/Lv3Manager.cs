/*
 * Prepares a third level by registering sprite paths for the chosen model and saved hair style.
 * After loading, it assigns those sprites and tints the hair with the saved colour index.
 * Finishing five ticks unlocks map level 3, plays a star burst at the finish button and saves the
 * makeup image.
 */
using DG.Tweening;
using UnityEngine;

public class Lv3Manager : BaseSalonManager {
	public ParticleSystem m_starBlinkSmall;

    [Header("预加载额外定义的变量")]
    public SpriteRenderer m_bg;
    public SpriteRenderer m_model;
    public SpriteRenderer m_eyebrow;
    public SpriteRenderer m_eye;
    public SpriteRenderer m_closeEye1;
    public SpriteRenderer m_closeEye2;
    public SpriteRenderer m_hair;

    string m_modelStr;
    string m_eyebrowStr;
    string m_eyeStr;
    string m_closeEye2Str;
    string m_closeEye1Str;
    string m_hairStr;

    /// <summary>
    /// Paths are kept in fields because `LoadSceneImages` looks them up by the same keys. For
    /// example, model 2 gives "Model/half/2/model.png", and the default hair index 1 gives
    /// "Lv1/hair/1.png".
    /// </summary>
    protected override void OnPreloadSceneImages()
    {
        var model = GameDataManager.Instance.modelIndex;
        var half = "Model/half/" + model;
        m_modelStr = half + "/model.png";
        m_eyebrowStr = half + "/eyebroworiginal.png";
        m_eyeStr = half + "/eye.png";
        m_closeEye2Str = half + "/closedeye_2.png";
        m_closeEye1Str = half + "/closedeye_1.png";

        var hairIndex = PlayerPrefs.GetInt("Hair_index", 1);
        m_hairStr = "Lv1/hair/" + hairIndex + ".png";

        InitPreloadSceneImage(m_modelStr);
        InitPreloadSceneImage(m_eyebrowStr);
        InitPreloadSceneImage(m_eyeStr);
        InitPreloadSceneImage(m_closeEye2Str);
        InitPreloadSceneImage(m_closeEye1Str);
        InitPreloadSceneImage(m_hairStr);
    }

    protected override void LoadSceneImages()
    {
        m_bg.sprite = BasePageManager.loadedSprite["Lv3/bg.png"];
        m_model.sprite = BasePageManager.loadedSprite[m_modelStr];
        m_eyebrow.sprite = BasePageManager.loadedSprite[m_eyebrowStr];
        m_eye.sprite = BasePageManager.loadedSprite[m_eyeStr];
        m_closeEye1.sprite = BasePageManager.loadedSprite[m_closeEye1Str];
        m_closeEye2.sprite = BasePageManager.loadedSprite[m_closeEye2Str];
        m_hair.sprite = BasePageManager.loadedSprite[m_hairStr];

        // A missing preference falls back to colour index 1.
        var colorIndex = PlayerPrefs.GetInt("Hair_color_index", 1);
        Color color = ConfigGameColor.Instance.GetHairColor(colorIndex);

        m_hair.color = color;
        
    }

    protected override int LevelFinishNeedTickCount()
    {
        return 5;
    }

    protected override void LevelFinishNeedTickCallBack()
    {
        base.LevelFinishNeedTickCallBack();
        Debug.Log("####  Lv3 finish  ####");
        UnlockManager.instance.SetMapLevelUnlock(3);
        uiController.ShowMenuListFinish();
        // Moves the particle onto the finish button before playing it.
        m_starBlinkSmall.transform.position = uiController.m_menuList.GetComponent<MenuListController>().m_finishBtn.position;
        m_starBlinkSmall.Play();
        GameAudio.Instance.PlayToolComplete();
        // Relies on the view controller being a `Lv3ViewController`.
        var lv3ViewController = viewController as Lv3ViewController;

        lv3ViewController.SaveMakeupImage();
    }

    protected override bool IsAutoShowSceneLocking()
    {
        return false;
    }

    protected override string SceneLockingString()
    {
        // Makes a lock key per model, for example model 2 gives "scene_lock_3_2".
        int idx = GameDataManager.Instance.modelIndex;
        var lockStr = "scene_lock_3_" + idx;
        return lockStr;
    }

    protected override string SceneName()
    {
        return GameConfig.GASceneName(GameConfig.SceneName.Lv3);
    }
}
