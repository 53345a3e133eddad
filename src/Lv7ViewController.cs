/*
 * Runs the photo level. A popup picks the background, then the dressed model slides in and the
 * camera button appears, and a photo popup follows. The photo popup's result either leads to an
 * SMS popup that finishes the level or goes back to background selection. InitLocalImage must run
 * before ShowModel, because it records the resting position that ShowModel tweens the model sprite
 * back to.
 */
using DG.Tweening;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 拍照
/// </summary>
public class Lv7ViewController : BaseDressupView
{
    public SpriteRenderer[] m_bg;
    public Transform m_dressModel;//被拍照的model

    //上中下衣服装饰
    public SpriteRenderer m_top;
    public SpriteRenderer m_bottom;
    public SpriteRenderer m_dress;
    public SpriteRenderer m_shoe;

    public Transform m_bagContainer;
    public Transform m_photoPopupSavePicZone;
    public Transform m_photoPopupSaveImageContainer;

    public SpriteRenderer m_localDressupSprite;
    private Vector3 m_localDressupSpritePos;
    private Sprite m_modelIconSprite;

    //发型相关
    public SpriteRenderer m_hair_front;
    public SpriteRenderer m_hair_back;

    //帽子
    public SpriteRenderer m_headwear;

    //品牌
    public SpriteRenderer m_brand;

    public override void OnInit()
    {
    }

    //初始化本地图片
    public void InitLocalImage()
    {
        m_localDressupSpritePos = m_localDressupSprite.transform.localPosition;
        m_localDressupSprite.enabled = false;
        // Park the hidden model sprite at local x -5 so ShowModel can slide it back in.
        TransformKit.SetLocalPosX(m_localDressupSprite.transform, - 5f);
        StartCoroutine(PerformKit.LoadLocalImage("lv5_dressup", (t) =>
        {
            if (t != null)
            {
                //icon
                m_localDressupSprite.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);
                // Second sprite from the same texture: a 200 by 200 pixel region whose lower-left
                // corner is at (141, 700), later passed to the photo popup as the model icon. If
                // loading fails, both sprites stay unset.
                m_modelIconSprite = Sprite.Create(t, new Rect(141, 700, 200, 200), Vector2.one * 0.5f, 100, 0, SpriteMeshType.FullRect);
            }
        }));
    }

    public override void OnStart()
    {
        ShowSelectBg();
    }

    public void ShowSelectBg()
    {
        int bgIndex = 1;
        var aCtrl = BasePopUp.ShowPopupCanvas<Lv7SelectBgPopup>("Lv7SelectBgPopup");
        aCtrl.SetCloseDelegate((finish) =>
        {
            bgIndex = aCtrl.m_selectIndex;

            for(var i = 0; i < m_bg.Length; i++)
            {
                m_bg[i].gameObject.SetActive(false);
            }
            // The popup's index is treated as 1-based: selection 1 shows m_bg[0], and every other
            // background is hidden.
            m_bg[bgIndex - 1].gameObject.SetActive(true);
            ShowModel();
        });
    }

    //展示model
    private void ShowModel()
    {
        m_localDressupSprite.enabled = true;
        m_localDressupSprite.transform.DOLocalMoveX(m_localDressupSpritePos.x, 1f).SetEase(Ease.OutBack);

        (m_dressupUI as Lv7UIController).ShowCameraBtn();
    }

    //开始手机拍照
    public void StartMobilePhotoStep()
    {
        var aCtrl = BasePopUp.Show<Lv7PhotoPopUp>("Lv7PhotoPopUp");
        aCtrl.m_savePicZone = m_photoPopupSavePicZone;
        aCtrl.m_saveImageContainer = m_photoPopupSaveImageContainer;
        aCtrl.m_modelIconSprite = m_modelIconSprite;

        aCtrl.SetCloseDelegate((finish) =>
        {
            // Button 2 moves on to the SMS step; any other close result returns to background
            // selection.
            if(aCtrl.m_btnIndex == 2)
            {
                StartSMSStep();
            }
            else
            {
                ShowSelectBg();
            }
        });
    }

    //开始短信阶段
    public void StartSMSStep()
    {
        var aCtrl = BasePopUp.Show<Lv7SMSPopup>("Lv7SMSPopup");
        aCtrl.SetCloseDelegate((finish) =>
        {
            //通关
            ((Lv7Manager)Lv7Manager.Instance).LevelFinishNeedTickCallBack2();
        });
    }
}
