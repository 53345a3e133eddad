/*
 * Runs the level-four nail scene. Each tool's callbacks animate its result, hand the finished tool
 * to TickController, ask BaseSalonManager to check level completion, and most of them enable the
 * next tool through m_nailUI.ActiveTools. The lazhi chain (popup, drop, cut animation) ends by
 * enabling tool 2, the dirty-nail back call enables 3, the posun back call enables 4, and closing
 * the zhijiajian icon bar enables 5. The icon chosen in that bar sets m_zhijianjianStyle, which
 * the hand-nail popup and the per-nail refresh use to pick sprites, mask materials and mask sizes.
 * Single-nail refreshes are counted in m_markZhijiaFinish, so the nail tool is ticked only once
 * all five slots are marked.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Lv4ViewController : BaseNailView
{        
    public SpriteRenderer m_zhijiajian;

    /// <summary>
    /// Nails refreshed after the popup closes. Each nail's name is parsed as a 1-based number that
    /// picks its material and mask size, and its position in this array picks its slot in
    /// m_markZhijiaFinish.
    /// </summary>
    public Transform [] m_zhijias;

    /**
    * 当前选择的贴花样式
    * 
    */
    private int m_zhijianjianStyle = 1;
 
    /**
    * 手貼畫效果
    * 
    */
    public Transform m_handModel;

    /**
    * 蓋子效果
    * 
    */
    public SpriteRenderer m_cover;

    /**
    * 蓋子效果  材质球 1
    * 
    */
    public Material[] m_styleMat_1;

    /**
    * 蓋子效果  材质球 2
    * 
    */
    public Material[] m_styleMat_2;

    /**
    * 蓋子效果  材质球 3
    * 
    */
    public Material[] m_styleMat_3;

    /**
    * 蓋子效果  材质球 4
    * 
    */
    public Material[] m_styleMat_4;

    /**
    * 蓋子效果  材质球 5
    * 
    */
    public Material[] m_styleMat_5;
    

    /**
    * 脱毛罩模型
    * 
    */
    public Transform m_mao;


    /// <summary>
    /// Shown with Show(1) one second after the lazhi tool lands, at the same moment the sprite
    /// under it becomes draggable.
    /// </summary>
    public FingerMoveTipController m_tuomaoTip;

    /**
    * 完成所有指甲的贴花后 回归原位
    * 
    */ 
    public Transform m_toolEndPlatePos;


    /**
    * 拖到指头前的 臘繪哨子 
    * 
    */ 
    private Transform m_lazhiTool2;

    /**
    * 提示过了
    * 
    */     
    private bool m_lazhiSpriteHovered = false;

    /**
    * 贴花工具
    * 
    */     
    private Transform m_zhijiajianTool;

    /**
    * 是否已经检测完成
    * 
    */
    private bool m_zhijiajinaHadCheckFinish = false;

    /**
    * 用来表示  哪些装饰已经完成了
    * 
    */
    private bool[] m_markZhijiaFinish = new bool[5]{false,false,false,false,false};


    /// <summary>
    /// Opens Lv4PopupGame. Only when it closes with finish true is this tool hidden and its sibling
    /// Tool_lazi2 shown and stored in m_lazhiTool2. The cut animation later ticks m_lazhiTool2, so
    /// it relies on this path having run first.
    /// </summary>
    public void OnTuomaolaToolTouch(Transform  tool)
    {
        // 可以弹出一个奖励界面也可以是其它的自定义界面，这里有个好处是传递回去一个 bool 值用来标记是否有进行了交互，如果没有则不算是完成事件； 
        Lv4PopupGame ctrl = BasePopUp.Show<Lv4PopupGame>("Lv4PopupGame");
        ctrl.SetCloseDelegate((finish)=>{


            Debug.Log("####  close  ####");

            if(finish)
            {
                
                Debug.Log("####  finish  ####");

                tool.gameObject.SetActive(false);

                // 添加 蠟繪哨子2
                m_lazhiTool2 = tool.parent.Find("Tool_lazi2");
                // Find returns null when the tool's parent has no child named Tool_lazi2, so the
                // scene must provide one.
                m_lazhiTool2.gameObject.SetActive(true);                
            }


        });
    }

    /**
    * 拖拽臘繪哨子成功
    * 
    */
    public void OnLazhiToolHover(CollisionTriggerTool tool)
    {       

        GameAudio.Instance.PlaySound("Project/drop");        
        // The helper attaches the dropped tool to the object it collided with; the rest of the
        // sequence runs in a coroutine so this handler returns at once.
        ToolHoverAttachHelper attachHelper =  new ToolHoverAttachHelper();

        // 标记为完成         
         attachHelper.AttachGameObject(tool,tool.currentCollider.gameObject);                         


        StartCoroutine(OnLazhiToolHoverAnim(tool));       
    }

    /// <summary>
    /// Waits 0.5 s and shows the plate, waits another 0.5 s, then shows the tip and turns on
    /// SpriteDrag and SpriteCollisionTriggerTool on the sprite the tool landed on. That sprite can
    /// therefore only be dragged about one second after the drop.
    /// </summary>
    IEnumerator OnLazhiToolHoverAnim(CollisionTriggerTool tool)
    {

        Transform m_lazhiSprite = null; 

        yield return new WaitForSeconds(0.5f);

        m_nailUI.ShowPlate();        
        

        yield return new WaitForSeconds(0.5f);      
        
        m_tuomaoTip.gameObject.SetActive(true);
        m_tuomaoTip.Show(1);

        // 获取 拖拽工具的sprite 对象
        m_lazhiSprite = tool.currentCollider.transform;

        m_lazhiSprite.GetComponent<SpriteDrag>().enabled = true;
        m_lazhiSprite.GetComponent<SpriteCollisionTriggerTool>().enabled = true;    
    }        

    /// <summary>
    /// Hides m_mao at once and plays the cut sound, leaving the frame animation and cleanup to a
    /// coroutine.
    /// </summary>
    public void OnLazhiSpriteToolStart(Transform  tool)
    {
        m_mao.gameObject.SetActive(false);

        // 播放声音
        GameAudio.Instance.PlaySound("Project/cutting_papers1");

        // 这里需要播放一个裁剪动画，然后再把 tool.GetComponent<SpriteRenderer>().enabled = false 处理； 
        StartCoroutine(OnLazhiSpriteToolStartAnim(tool)); 


    }    

    /// <summary>
    /// Swaps the sprite for child frames 2, 3 and 4 at 0.03 s steps, about 0.09 s in all, and
    /// leaves frame 4 visible.
    /// </summary>
    IEnumerator OnLazhiSpriteToolStartAnim(Transform tool)
    {        

        yield return new WaitForSeconds(0.03f);
        tool.GetComponent<SpriteRenderer>().enabled = false;
        tool.Find("2").gameObject.SetActive(true);

        yield return new WaitForSeconds(0.03f);
        tool.Find("2").gameObject.SetActive(false);
        tool.Find("3").gameObject.SetActive(true);

        yield return new WaitForSeconds(0.03f);
        tool.Find("3").gameObject.SetActive(false);
        tool.Find("4").gameObject.SetActive(true);

        // 先把 精灵 Collider 处理完成
        tool.GetComponent<SpriteCollisionTriggerTool>().enabled = false;
        // Drag and trigger are turned off before the move, so the sprite cannot be grabbed or fire
        // again while it travels to the end plate.
        tool.GetComponent<SpriteDrag>().enabled = false;   

        // 拖拽也处理完成
        tool.transform.SetParent(m_toolEndPlatePos);          
        // After reparenting, moving to local zero lands the sprite on m_toolEndPlatePos over 0.5
        // s; WaitForCompletion holds the coroutine until the tween ends, then the fade starts.
        yield return    tool.transform.DOLocalMove(Vector3.zero,0.5f).WaitForCompletion();

        // 然后再 执行 fadeOut 动画，然后再加入的 tick 列表中
        TransformKit.SpriteFadeOut(tool.transform);
        
        // Starts the closing sequence as a separate coroutine, so it runs alongside the fade
        // instead of after it.
        StartCoroutine(OnLazhiSpriteDragToolCompleteAnim(tool));
        
        
    }


    public void OnLazhiSpriteToolEnd(Transform tool)
    {

      
  
    }

    public void OnLazhiSpriteToolHover(SpriteCollisionTriggerTool tool)
    {            

    }

    /// <summary>
    /// Closing sequence of the lazhi chain, about 1.5 s. It hides the plate, plays the full-screen
    /// particle, then removes the block layer, ticks m_lazhiTool2, checks completion and enables
    /// tool 2.
    /// </summary>
    IEnumerator OnLazhiSpriteDragToolCompleteAnim(Transform tool)
    {

        yield return new WaitForSeconds(0.5f);

        // 先隐藏盖子'         
        m_nailUI.HidePlate();        


        yield return new WaitForSeconds(0.5f);    

         // 手貼畫效果
        BaseSalonManager.Instance.ShowFullParticle(true);
        
        
        yield return new WaitForSeconds(0.5f);  

        //图层移走如消息屏蔽蒙板
        BlockLayer.Remove();      
         // 标记 贴花工具不可用
        TickController.Instance.AddTo(m_lazhiTool2);                  
   
        // 如果 此时 执行此项则表示游戏已经完成         
        BaseSalonManager.Instance.CheckLevelFinish();     

        GameAudio.Instance.PlayRandomSound();

        // 启动下个工具
        m_nailUI.ActiveTools(true,2); 


    }       

    /// <summary>
    /// Plays voice clip 30 in the dirty-nail tool's start hook.
    /// </summary>
    protected override void OnDirtyZhijiaToolStartDoOnce(Transform tool)
    {
        GameAudio.Instance.PlayVO(30);
    }
    /// <summary>
    /// Moves Lv4Manager's small star effect to the collider the tool is touching and plays it; the
    /// cast requires BaseSalonManager.Instance to be a Lv4Manager.
    /// </summary>
    protected override void OnDirtyZhijiaToolCompleteOnce(Transform tool) 
    {
        ((Lv4Manager)BaseSalonManager.Instance).m_starBlinkSmall.transform.position = tool.GetComponent<CollisionTriggerTool>().currentCollider.transform.position;

        ((Lv4Manager)BaseSalonManager.Instance).m_starBlinkSmall.Play();

        GameAudio.Instance.PlayToolComplete();
    }    
    protected override void OnDirtyZhijiaToolComplete(Transform tool) 
    {

        BaseSalonManager.Instance.ShowFullParticle(true);  
    }    
    /// <summary>
    /// When the dirty-nail tool returns, its drag is turned off so it cannot be reused. It is then
    /// ticked, completion is checked, and tool 3 is enabled.
    /// </summary>
    protected override void OnDirtyZhijiaToolBackCall(UGUIDrag drager) 
    {

        drager.enabled = false;

        TickController.Instance.AddTo(drager.transform);

        BaseSalonManager.Instance.CheckLevelFinish();  

        m_nailUI.ActiveTools(true,3);
    }    


    protected override void OnZhouwenToolStartDoOnce()
    {

    }

    protected override void OnZhouwenToolComplete(Transform tool) 
    {
        BaseSalonManager.Instance.ShowFullParticle(true);  
    }

    /// <summary>
    /// Works like the other back calls but enables no next tool.
    /// </summary>
    protected override void OnZhouwenToolBackCall(UGUIDrag drager) 
    {

        drager.enabled = false;

        TickController.Instance.AddTo(drager.transform);

        BaseSalonManager.Instance.CheckLevelFinish();  
    }

    protected override void OnPosunZhijiaToolStartDoOnce(Transform tool)
    {
        GameAudio.Instance.PlayVO(31);
    }
    protected override void OnPosunZhijiaToolCompleteOnce(Transform tool) 
    {
        ((Lv4Manager)BaseSalonManager.Instance).m_starBlinkSmall.transform.position = tool.GetComponent<CollisionTriggerTool>().currentCollider.transform.position;

        ((Lv4Manager)BaseSalonManager.Instance).m_starBlinkSmall.Play();

        GameAudio.Instance.PlayToolComplete();
    }      
    protected override void OnPosunZhijiaToolComplete(Transform tool) 
    {

        BaseSalonManager.Instance.ShowFullParticle(true);          
    }   
    /// <summary>
    /// Enables tool 4, which ActiveTools turns on as a touch tool rather than a drag tool.
    /// </summary>
    protected override void OnPosunZhijiaToolBackCall(UGUIDrag drager) 
    {

        drager.enabled = false;

        TickController.Instance.AddTo(drager.transform);

        BaseSalonManager.Instance.CheckLevelFinish();  

        m_nailUI.ActiveTools(true,4);


    }

    /// <summary>
    /// Forwards the touch to Lv4UIController to open the icon bar. Only the first touched tool is
    /// kept in m_zhijiajianTool, and the close callback later ticks and disables that stored tool.
    /// </summary>
    public void OnZhijiajianToolTouch(Transform tool)
    {
        m_nailUI.GetComponent<Lv4UIController>().OnZhijiajianToolTouch();   

        if(null == m_zhijiajianTool)
        {
            m_zhijiajianTool = tool;
        }
    }


    public void OnZhijiajianToolIconClick(Transform icon)
    {
        // Icon names must be integers or Parse throws; for example, an icon named 3 gives style 3.
        int style = int.Parse(icon.name);    

        // 关闭贴花
        if(style < 1)
        {
            // A style below 1 only hides the zhijiajian sprite, leaving the stored style, the side
            // bar, the cover and the UI flag unchanged.
            m_zhijiajian.enabled = false;

            return;
        }

        // 保存样式
        m_zhijianjianStyle = style;

        // 关闭侧边栏第二阶段   
        //侧边栏延迟閉合   
        m_nailUI.ShowSideBar2ndCloseOK(true);   

        Lv4UIController ctrl =  (Lv4UIController)m_nailUI;

        // Tells the UI an icon was picked, which lets the bar's close callback finish the tool.
        ctrl.OnZhijiajianToolIconClick(icon);

        // 随机播放一个 点击效果音
        GameAudio.Instance.PlayRandomSound();

        // 贴花      
        string url = StringKit.CombineString("Lv4/zhijiajian/fingernail_",style.ToString(),".png");        

        // The sprite is re-enabled only in the load callback, once the new image is in place.
        // Style 3 loads Lv4/zhijiajian/fingernail_3.png here and Lv4/cover/3.png for the cover
        // below.
        StartCoroutine(LoadSpriteAndReplace(url,m_zhijiajian,(tex)=>{
             m_zhijiajian.enabled = true;
        })); 

        // 标记 color 完成，不可用
        if(!m_zhijiajinaHadCheckFinish)
        {       
            m_zhijiajinaHadCheckFinish = true;
        }   
        
        //改变遮罩
        string url3 = StringKit.CombineString("Lv4/cover/",style.ToString(),".png");        

        StartCoroutine(LoadSpriteAndReplace(url3,m_cover,(tex)=>{                         
        })); 
    }

    /**
    * 贴花工具使用完成
    * 
    */
    public void OnZhijiajianIconClickCloseCallBack()
    {
        // Called by Lv4UIController when the icon bar closes after a pick; m_zhijiajianTool must
        // have been set by a touch before this runs.
        TickController.Instance.AddTo(m_zhijiajianTool);                
        BaseSalonManager.Instance.CheckLevelFinish();     
        
        // 关闭可触发动作
        m_zhijiajianTool.GetComponent<UITouchScale>().enabled = false;


        // With UITouchScale off the tool no longer reacts to touches, and the next tool, index 5,
        // is enabled.
        m_nailUI.ActiveTools(true,5);
    }           

    /// <summary>
    /// Drag and trigger are turned off while the popup is set up. The tool is then sent back to its
    /// start and both are turned back on before this method returns, while the popup may still be
    /// open.
    /// </summary>
    public void OnZhijiayouToolHover(CollisionTriggerTool tool)
    {     
        // 关闭 拖拽
        tool.SetDragEnable(false);   
        // 关闭 触发
        tool.enabled = false;

        // 隐藏 盘子药水
        tool.GetComponent<UGUIDrag>().dragTarget.gameObject.SetActive(false);

        // 弹出 指甲弹窗
        SpriteRenderer aMask = tool.currentCollider.GetComponent<SpriteRenderer>();
    
        // The popup is anchored to the nail sprite under the tool and receives the current style,
        // so the style must be chosen before painting.
        Lv4HandNailPopupController aCtrl =  BasePopUp.ShowPopupCanvas<Lv4HandNailPopupController>("Lv4HandNailPopup",aMask.transform);            

        // 設置模具式样
        aCtrl.m_style = m_zhijianjianStyle;

        // The handler ignores finish and refreshes on every close. It reads tool.currentCollider
        // when the popup closes, not when it opened.
        aCtrl.SetCloseDelegate((finish)=>{
            OnZhijiayouRefresh(aCtrl,tool.currentCollider.transform,tool,aCtrl.m_applyAll);                
        });

        // 强制拖回原位         
        tool.drager.BackPosition();
        tool.SetDragEnable(true);
        tool.enabled = true;
    }       
  

    /// <summary>
    /// With applyAll, every nail is refreshed without the star effect and the tool is ticked at
    /// once. Otherwise only the target nail is refreshed, with the effect, and its slot is marked;
    /// the tool is ticked once all five slots are marked. For example, painting nails 1, 2, 2, 3, 4
    /// marks four slots, and painting 5 then ticks the tool.
    /// </summary>
    private void OnZhijiayouRefresh(Lv4HandNailPopupController ctrl, Transform zhijia,CollisionTriggerTool tool,bool applyAll = false)
    {            
        if(applyAll)
        {
            for(int i=0; i < m_zhijias.Length; ++i)
            {
                // 刷新场景中的指甲油贴花
                OnZhijiayouRefreshOne(ctrl,m_zhijias[i],tool);                            
            }    

            TickController.Instance.AddTo(tool.transform);                           

            // 如果 此时 执行此项则表示游戏已经完成         
            BaseSalonManager.Instance.CheckLevelFinish(); 

        }else{            
            // 刷新场景中的指甲油贴花
            OnZhijiayouRefreshOne(ctrl,zhijia,tool,true);          

            for(int i=0; i < m_zhijias.Length; ++i)
            {
                // 标记此次指甲油完成了
                if(zhijia == m_zhijias[i])
                {
                    // A nail not found in m_zhijias marks nothing.
                    m_markZhijiaFinish[i] = true;
                }
            }

            // 檢測  paint color is finish 
            int finishCount = 0;
                
            for(int  j = 0; j < m_markZhijiaFinish.Length; j++)
            {
                    if(m_markZhijiaFinish[j] == true)
                    {
                        finishCount++;
                    }
            }

            if(finishCount == m_markZhijiaFinish.Length)
            {
                    TickController.Instance.AddTo(tool.transform);           
                    // 如果 此时 执行此项则表示游戏已经完成         
                    BaseSalonManager.Instance.CheckLevelFinish();     
            }
        }    
    }

    /**
    * 刷新 指甲贴花
    * @param ctrl  弹出来对话框控制器
    * @param zhijia 目标贴花
    * @param showEffect 是否显示特效
    */
    private void OnZhijiayouRefreshOne(Lv4HandNailPopupController ctrl,Transform zhijia,CollisionTriggerTool tool,bool showEffect = false)
    {
        //删除 没有使用过的提示箭头
        GameObjectBindingTip tip = zhijia.GetComponent<GameObjectBindingTip>();

        // Unity's bool conversion skips the arrow when the tip component or its target is missing
        // or destroyed.
        if(tip && tip.m_tip)
        {
             tip.m_tip.GetComponent<ArrowController>().finish = true;
        }


        // 显示 盘子药水
        tool.GetComponent<UGUIDrag>().dragTarget.gameObject.SetActive(true);

        // 更新设计图
        // 恢复设计图数据        
        Transform mask = zhijia.Find("design").Find("mask");

        // 更新模型图
        Transform model_pop = ctrl.m_model;

        // The popup's final painted texture becomes the nail's PaintFinal sprite, covering the
        // whole texture with a centred pivot.
        Texture2D aTex =   ctrl.m_paintFinalTex;

        SpriteRenderer sp_paintFinal =  mask.Find("PaintFinal").GetComponent<SpriteRenderer>();
        sp_paintFinal.sprite = Sprite.Create(aTex,new Rect(Vector2.zero,new Vector2(aTex.width,aTex.height)),Vector2.one * 0.5f);

        SpriteRenderer sp_yingzhang =  mask.Find("Yingzhang").GetComponent<SpriteRenderer>();
        SpriteRenderer sp_zhuangshi =  mask.Find("Zhuangshi").GetComponent<SpriteRenderer>();                          

        // 更新指甲装饰图
        sp_yingzhang.enabled = false;
        // Both overlays start hidden and are shown only when the popup had that sprite, so a nail
        // repainted without one drops its old overlay.
        sp_zhuangshi.enabled = false;

        if(ctrl.m_yingzhangHadSprite)
        {
            sp_yingzhang.enabled = true;
            sp_yingzhang.sprite = ctrl.m_yingzhang.sprite;
        }

        if(ctrl.m_zhaungshiHadSprite)
        {
            sp_zhuangshi.enabled = true;
            sp_zhuangshi.sprite = ctrl.m_zhuangshi.sprite;
        }
        // 设置游戏完成特效       
        if(showEffect)
        {      
            ((Lv4Manager)BaseSalonManager.Instance).m_starBlinkSmall.transform.position = zhijia.position;

            // 启动效果
            ((Lv4Manager)BaseSalonManager.Instance).m_starBlinkSmall.Play();

            // 播放声音
            GameAudio.Instance.PlayToolComplete();
        }


        // The style picks the material set and the table row; the nail's name picks the material
        // and the column. Style 2 on nail 3 gives m_styleMat_2[2] and mask size
        // Rect(0,0,0.45,0.88). Both values must be 1 to 5, and any other style leaves styleMats
        // null.
        int style = m_zhijianjianStyle;
        int index = int.Parse(zhijia.transform.name); 

        Material [] styleMats = null;

        if(style == 1 )
        {
            styleMats = m_styleMat_1;
        }

         if(style == 2 )
        {
            styleMats = m_styleMat_2;
        }

         if(style == 3 )
        {
            styleMats = m_styleMat_3;
        }

         if(style == 4 )
        {
            styleMats = m_styleMat_4;
        }

        if(style == 5 )
        {
            styleMats = m_styleMat_5;
        }         

        Material aStyleMat = styleMats[index - 1];

       
        // Rows are styles 1 to 5 and columns are the five nail covers; only width and height
        // differ between entries.
        Rect[,] aStyleMaskSize = new Rect[,]{
            // 样式 1
            {
                // 盖子 1
                new Rect(0,0,0.38f,0.76f),

                // 盖子 2
                new Rect(0,0,0.4f,0.84f),

                // 盖子 3
                new Rect(0,0,0.45f,0.9f),

                // 盖子 4
                new Rect(0,0,0.39f,0.86f),                

                // 盖子 5
                new Rect(0,0,0.57f,0.87f)      

            },
            //   样式 2
            {
                // 盖子 1
                new Rect(0,0,0.38f,0.67f),

                // 盖子 2
                new Rect(0,0,0.4f,0.84f),

                // 盖子 3
                new Rect(0,0,0.45f,0.88f),

                // 盖子 4
                new Rect(0,0,0.39f,0.86f),                

                // 盖子 5
                new Rect(0,0,0.57f,0.86f)     
            },
            // 样式 3
            {
                // 盖子 1
                new Rect(0,0,0.38f,0.76f),

                // 盖子 2
                new Rect(0,0,0.4f,0.88f),

                // 盖子 3
                new Rect(0,0,0.45f,0.95f),

                // 盖子 4
                new Rect(0,0,0.39f,0.89f),                

                // 盖子 5
                new Rect(0,0,0.56f,0.94f)     
            },
            //  样式 4
            {
                // 盖子 1
                new Rect(0,0,0.39f,0.75f),

                // 盖子 2
                new Rect(0,0,0.4f,0.87f),

                // 盖子 3
                new Rect(0,0,0.45f,0.94f),

                // 盖子 4
                new Rect(0,0,0.39f,0.86f),                

                // 盖子 5
                new Rect(0,0,0.58f,0.86f)       
            },
            //  样式 5
            {
                // 盖子 1
                new Rect(0,0,0.38f,0.75f),

                // 盖子 2
                new Rect(0,0,0.4f,0.84f),

                // 盖子 3
                new Rect(0,0,0.45f,0.88f),

                // 盖子 4
                new Rect(0,0,0.39f,0.86f),                

                // 盖子 5
                new Rect(0,0,0.57f,0.92f)     
            }
        };      

         //  更换遮罩材质
        SpriteMask aMaskMat = mask.GetComponent<SpriteMask>();
        // The same material goes to the mask and to all three sprite layers.
        aMaskMat.maskMaterials[0] = aStyleMat;
        aMaskMat.maskSize = aStyleMaskSize[style-1,index-1];

        sp_paintFinal.material = aStyleMat;
        sp_yingzhang.material = aStyleMat;
        sp_zhuangshi.material = aStyleMat;
    }       
}
