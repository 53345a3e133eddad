/*
 * Sets up level 4 of the salon. It assigns preloaded sprites to the scene renderers and starts the
 * view and UI controllers. On level finish it unlocks map level 4, shows the finished menu and
 * plays star particles at the finish button. m_popupHadPlayVoice is the flag the nail popup sets
 * after its first start.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Lv4Manager : BaseSalonManager
{
	public ParticleSystem m_starBlinkSmall;

	public bool m_popupHadPlayVoice = false;

	[Header("预加载额外定义的变量")]
	public SpriteRenderer m_bg;

	public Image m_plate;
	
	public SpriteRenderer m_tiezhi1;
	public SpriteRenderer m_tiezhi2;
	public SpriteRenderer m_tiezhi3;
	public SpriteRenderer m_tiezhi4;
	public SpriteRenderer m_hand;
	public SpriteRenderer m_handWhite;
	public SpriteRenderer m_handcover;

	protected override void LoadSceneImages()
	{
		m_bg.sprite = loadedSprite["Lv4/bg.png"];
		
		m_tiezhi1.sprite = loadedSprite["Lv4/tiezhi/mackintosh_1.png"];
		m_tiezhi2.sprite = loadedSprite["Lv4/tiezhi/mackintosh_2.png"];
		m_tiezhi3.sprite = loadedSprite["Lv4/tiezhi/mackintosh_3.png"];
		m_tiezhi4.sprite = loadedSprite["Lv4/tiezhi/mackintosh_4.png"];
		m_hand.sprite = loadedSprite["Lv4/hand.png"];
		m_handWhite.sprite = loadedSprite["Lv4/handwhite.png"];
		
		m_handcover.sprite = loadedSprite["Lv4/cover/1.png"];
		
		// The plate reuses an image from the Lv2 folder.
		m_plate.sprite = loadedSprite["Lv2/ui_hand.png"];
		
	}

	protected override void Init()
	{
		base.Init();
	}

	protected override void OnStart()
	{
		//调整背景和模型位置
		viewController.OnStart();
		//菜单按钮top位置
		uiController.OnStart();
	}

	//工具关卡，5步成就
	protected override int LevelFinishNeedTickCount()
	{
		// This is the tick count the level needs to finish: five.
		return 5;
	}

	protected override void LevelFinishNeedTickCallBack()
	{
		base.LevelFinishNeedTickCallBack();
		UnlockManager.instance.SetMapLevelUnlock(4);
		uiController.ShowMenuListFinish();
		// The particles are moved to the finish button's world position before they play.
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
		int index = GameDataManager.Instance.modelIndex;
		// For example, modelIndex 2 gives "scene_lock_4_2".
		var k = "scene_lock_4_" + index;
		return k;
	}
	
	protected override void OnUnlockContents()
	{
		// The UI unlock runs only while the UI controller's object is active.
		if (uiController.gameObject.activeSelf)
		{
			uiController.UnlockContents();
		}
	}
	
	protected override string SceneName()
	{
		return GameConfig.GASceneName(GameConfig.SceneName.Lv4);
	}

}
