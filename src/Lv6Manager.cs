/*
 * Level 6 scene manager that supplies the base salon flow with this level's background, finish
 * handling and scene lock key. On finish it unlocks map level 6, shows the finish menu with a star
 * burst on the finish button, and may ask for a rating two seconds later. The scene lock is not
 * shown automatically here; the level's UI controller shows it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Lv6Manager : BaseSalonManager {
	public ParticleSystem m_starBlinkSmall;

	[Header("预加载额外定义的变量")]
    public SpriteRenderer m_bg;

    protected override void LoadSceneImages() {
        m_bg.sprite = BasePageManager.loadedSprite ["Lv6/bg.png"];
    }

    protected override int LevelFinishNeedTickCount() {
        return 5;
    }

    protected override void LevelFinishNeedTickCallBack() {
        StartCoroutine(LevelFinishNeedTickCallBackAnimBase2());
        Debug.Log("####  Lv6 finish  ####");
        UnlockManager.instance.SetMapLevelUnlock(6);
		uiController.ShowMenuListFinish();
		// Moves the particle onto the finish button before playing it, so the sparkle appears on
		// the button the menu just showed.
		m_starBlinkSmall.transform.position = uiController.m_menuList.GetComponent<MenuListController>().m_finishBtn.position;
		m_starBlinkSmall.Play ();

		GameAudio.Instance.PlayToolComplete ();
    }

	IEnumerator LevelFinishNeedTickCallBackAnimBase2() {
		yield return new WaitForSeconds (2f);
		// Prompts only when the count is a multiple of three, e.g. 0, 3 or 6; a count of 4 leaves
		// remainder 1 and skips the prompt.
		if (GameDataManager.Instance.rateusCount % 3 == 0) {
			ShowRateus ();
		}
	}

	protected override bool IsAutoShowSceneLocking() {
		return false;
	}

	protected override string SceneLockingString() {
		int mI = GameDataManager.Instance.modelIndex;
		string lockStr = StringKit.CombineString (new string[] {
			"scene_lock_6_" ,
			mI.ToString ()
		});
		return lockStr;
	}

	protected override string SceneName() {
		return GameConfig.GASceneName (GameConfig.SceneName.Lv6);
	}

}
