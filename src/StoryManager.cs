/*
 * Sets up the story scene. Init assigns the preloaded background and text sprites, then preloads
 * the view and UI controllers, and each one initialises itself when OnPreloaded fires. Once
 * loading is removed, it enters the story module and starts the story.
 */
using UnityEngine;
using DG.Tweening;

public class StoryManager : GamePageManager {
    public static StoryManager Instance;

    public StoryViewController viewController;
    public StoryUIController uiController;

    [Header("预加载额外定义的变量")]
    public SpriteRenderer m_bg;
    public SpriteRenderer m_t;

    #region Awake
    void Awake() {
        Instance = this;
    }
    #endregion


    protected override void Init() {
        LoadSceneImages();

        // The handler is attached before StartPreLoad, so it is in place even if preloading
        // finishes during that call.
        viewController.OnPreloaded += delegate () {
            viewController.Init();
        };
        viewController.StartPreLoad();

        uiController.OnPreloaded += delegate () {
            uiController.Init();
        };
        uiController.StartPreLoad();
    }

    protected override void OnLoadingRemoved() {
        ModuleManager.Instance.EnterModule(GameConfig.GASceneName(GameConfig.SceneName.Story));

        viewController.StartGame();
    }

    void LoadSceneImages() {
        m_bg.sprite = loadedSprite["Story/bg.png"];
        m_t.sprite = loadedSprite["Story/text.png"];
    }
}
