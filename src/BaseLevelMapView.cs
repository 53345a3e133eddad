/*
 * Drives the level-selection map. Awake consumes a one-shot "UnlockedMap" value from shared page
 * data, then ReloadState greys out and disables every level node past the highest unlocked level.
 * Touching a level node records its index, blocks the screen and plays a squash bounce. LoadNextLv
 * then stores that level as current, zooms the container and pans the camera inside a fixed
 * rectangle for 3 seconds, and loads the matching "Lv" scene. StartAnim scrolls the ground in from
 * the right after arriving from Home, and scrolls it automatically otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;
using UnityEngine.Events;

public class BaseLevelMapView : BaseView {
    // 游戏场景控制
    public BaseLevelMapUI m_mapUI;
    public SpriteRenderer bg;
    public Transform container;
    public Transform[] m_levelNodes;            // 场景内level按钮
    /// <summary>
    /// Set by OnClick, then read by LoadNextLv both as the saved current level and as the scene
    /// index.
    /// </summary>
    int m_nextLevelIndex;

    public Sprite mapStatusGray;                // 本地化提示地图解锁
    public Sprite mapStatusUnPlayed;
    public Sprite mapStatusPlayed;

    public Transform sign;
    bool m_HaveUnlockMap;                       // 提示地图解锁等级
    int m_CurrentUnlockMap;
    int m_CurrentLv;
    int m_NextLv;
    List<Transform> m_PathNodes = new List<Transform>();
    bool roadHadConner = true;
    public Transform[] lvContainerPos;

    public Particle2DSystem activeParticle;
    bool m_signMoving;

    public GroundScroll m_groundScroll;
  
    public ParticleSystem m_tapParticle;

    public Transform[] m_stars;
    public Transform[] m_clicks;
    // 场景场景
    void Awake()
    {
        // The key is removed after it is read, so only this arrival sees the unlock flag.
        if (BasePageManager.sharedData.ContainsKey("UnlockedMap"))
        {
            m_CurrentUnlockMap =  (int)BasePageManager.sharedData["UnlockedMap"];
            BasePageManager.sharedData.Remove("UnlockedMap");
            m_HaveUnlockMap = true;
            Debug.Log("####  Map 解锁  ####" +  m_CurrentUnlockMap);
        }
        ReloadState();

	}

    public void Init()
    {
        InitDO();
    }

    IEnumerator LoadNextLv()
    {
        //更新已玩到的等级
        UnlockManager.instance.SetCurrentLevel(m_nextLevelIndex);
        //chose the next level
        float sacle_value = 1.3f;
        var child = m_levelNodes[m_nextLevelIndex];
        // The node's position is read while the container is at the final 1.3 scale, so targetPos
        // is where the node will sit once the zoom tween ends. The scale then drops back to 1 and
        // tweens to 1.3 over 3 seconds.
        container.localScale = Vector3.one*sacle_value;
        Vector3 targetPos = new Vector3(child.position.x, child.position.y, 0);
        container.localScale = Vector3.one;
        container.DOScale(sacle_value, 3);
        //the camera target position
        var cameraTrans= Camera.main.transform.position;
        // Keeps the camera's own z, so only x and y move.
        Vector3 camera_target = new Vector3(targetPos.x, targetPos.y, cameraTrans.z);
        // Clamp example: a node at (1.2, -2.0) gives a camera target of (0.85, -1.49).
        float minx = -0.85f;
        float maxx = 0.85f;
        float miny = -1.49f ;
        float maxy = 1.45f;
        //#### 确定移动的目标点
        //x轴方向z最大移动范围：[-0.85f,0.85f]
        //y轴方向z最大移动范围：[-1.49f,1.45f]
        if(camera_target.x < minx)
        {
            camera_target.x = minx;
        }
        if (camera_target.x > maxx)
        {
            camera_target.x = maxx;
        }
        if (camera_target.y < miny)
        {
            camera_target.y = miny;
        }
        if (camera_target.y > maxy)
        {
            camera_target.y = maxy;
        }
        Camera.main.transform.DOMove(camera_target,3);

        // This wait matches the 3-second tweens, so the scene load starts after the zoom and pan
        // finish.
        yield return new WaitForSeconds(3f);
        GotoNextScene(m_nextLevelIndex);
    }
	
    void GotoNextScene(int index){
        // Node index i loads scene "Lv" + (i+1). An index outside 0..6 logs and loads nothing.
        string[] sceneNames =  {"Lv1","Lv2","Lv3",
            "Lv4","Lv5","Lv6","Lv7"};
        if(index < 0 || index >= sceneNames.Length){
            Debug.Log("####  GotoNextScene <- Error  ####");
            return;
        }
        Loading.Create(sceneNames[index]);
    }

    public void ResetProgress()
    {
         
        m_CurrentUnlockMap = 1;
        ReloadState();
        StartCoroutine(AnimState());

        // AnimState is suspended at its first wait when this line runs, so its check of
        // m_HaveUnlockMap sees false.
        m_HaveUnlockMap = false;
    }

    /// <summary>
    /// 播放不同等级展开按钮语音
    /// </summary>
    /// <param name="index"></param>
    void PlayLevelNodeVoice(int index)
    {
        var vos = new int[] { 3,4,5,6, 7,8,9};
        if(index >= vos.Length)
        {
            return;
        }

    }
	private void OnClick(SpriteLayerInputManager.TouchEvent evt){
         
        //Find Target
        int target = -1;
		// Compares the touched object with each node's GameObject. A touch on anything else leaves
		// target at -1 and is ignored.
		for (var i = 0; i < m_levelNodes.Length; i++) {
			if (evt.pointerOnObject == m_levelNodes[i].gameObject) {
				target = i;
				break;
			}
		}
        if (target == -1)
        {
            return;
        }

        //播放不同等级按钮点击音效
        PlayLevelNodeVoice(target);

        m_nextLevelIndex = target;
        StartCoroutine(OnClickAnim(evt.pointerOnObject.transform));
        
    }

    IEnumerator OnClickAnim(Transform target)
    {
        //注册关卡跳转的点击隐藏
        BlockLayer.Show("BlockLayer2");
        yield return new WaitForSeconds(0.15f);
        GameAudio.Instance.PlayCommonButton();
        var sq = DOTween.Sequence();
        Vector3 fromScale = new Vector3(1,1,1);
        float deltaScale = 0.13f;
        float time = 0.5f;

        // Squash to 1.13×0.87, stretch to 0.87×1.13, then back to 1×1. The steps take 0.125, 0.125
        // and about 0.167 s, which fits inside the 1-second wait that follows.
        sq.Append(target.DOScale(new Vector3(fromScale.x + deltaScale, fromScale.y - deltaScale, 1), time / 4));
        sq.Append(target.DOScale(new Vector3(fromScale.x - deltaScale, fromScale.y + deltaScale, 1), time / 4));
        sq.Append(target.DOScale(new Vector3(fromScale.x, fromScale.y, 1), time / 3));
        sq.Play();
        
        yield return new WaitForSeconds(1);
        // Yielding on the nested coroutine resumes this one only after LoadNextLv's 3-second wait
        // and its scene-load call.
        yield return StartCoroutine(LoadNextLv());

        // The block is removed only when LoadNextLv has finished the zoom and started the load.
        BlockLayer.Remove(0);
    }

    void ReloadState()
    {
        
        // 解锁布局（根据当前已经解锁的最新地图确定）
        int hadPlayedLevel = UnlockManager.instance.GetUnlockMapLevel();
        // The unlock-all test step treats the last node as played, so the loop below hides
        // nothing.
        if (MapManager.Instance.m_testStep == MapManager.TestStep.LevelUnlockAll)
        {
            hadPlayedLevel = m_levelNodes.Length - 1;
        }
        // A negative saved level is clamped to 0, so the first node always stays active.
        if (hadPlayedLevel < 0)
        {
            hadPlayedLevel = 0;
        }
        Debug.Log("####  had played level = " + hadPlayedLevel + "  ####");
        Debug.Log("####  active level node to : " + (hadPlayedLevel + 1) + "  ####");
        // Example: 7 nodes with hadPlayedLevel 2 hide nodes 3 to 6. Nodes at or below
        // hadPlayedLevel are not re-enabled here.
        for (int i = hadPlayedLevel + 1; i < m_levelNodes.Length; i++)
        {
           InActiveLevelNode(m_levelNodes[i]);
        }
    }

    void InActiveLevelNode(Transform lvNode){
        // Hides the node's sprite, shows its "Gray" child in its place and disables its collider.
        lvNode.GetComponent<SpriteRenderer>().enabled = false;
        lvNode.Find("Gray").gameObject.SetActive(true);
        lvNode.GetComponent<Collider2D>().enabled = false;
    }

    /// <summary>
    /// 重置场景状态
    /// </summary>
    public void ResetMapState()
    {
        Debug.Log("####  Reset Map state  ####");
        // The saved level is cleared first, so ReloadState lays out from the reset value.
        UnlockManager.instance.ResetMapLevel();
        ReloadState();
    }

    // kid reset state: but you have played this game > 2 times
    IEnumerator AnimState()
    {
        // This first wait suspends the coroutine, so the calling method finishes before
        // m_HaveUnlockMap is read.
        yield return new WaitForSeconds(0);
        if (m_HaveUnlockMap)
        {
            yield return new WaitForSeconds(0.5f);
            
        }
        
    }

    void InitDO()
    {
        
    }

    bool IsFirstState()
    {
        return false;
        
    }

    public IEnumerator StartAnim()
    {
        // isHomeEnter is static and is cleared after use. Only the first StartAnim after coming
        // from Home scrolls in from the right.
        if(MapManager.isHomeEnter)
        {
            m_groundScroll.SetPostionToRight();
            
            // The scroll coroutine is started but not awaited, so StartAnim continues straight to
            // its own wait.
            StartCoroutine(m_groundScroll.ScrollToLeft(3f));

            MapManager.isHomeEnter = false;
        }
        else
        {
            int lvIndex = 1;
            // Other entries start the ground at level index 1 and let it scroll automatically.
            m_groundScroll.SetPostionToLv(lvIndex);
            StartCoroutine(m_groundScroll.ScrollAuto());
        }
       

        

        yield return new WaitForSeconds(0.5f);
        
        if (IsFirstState())
        {

        }

    }

    /// <summary>
    /// 打开可点击镜头
    /// </summary>
    public void UnlockLevels()
    {
        for (var i = 0; i < m_clicks.Length; i++)
        {
            // Entries in m_clicks without a MapTouchLock are skipped.
            var mapLock = m_clicks[i].GetComponent<MapTouchLock>();
            if (mapLock)
            {
                mapLock.Unlock();
            }
        }
    }

    void OnDisable(){
        
    }
}
