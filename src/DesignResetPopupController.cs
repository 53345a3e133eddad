/*
 * Two-button popup for confirming a design reset. Each button's action is stored by a setter, and
 * OnItemClick runs the chosen action, if present, then always closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DesignResetPopupController : BasePopUp {

    /// <summary>
    /// Refers to whichever instance ran Awake most recently.
    /// </summary>
    public static DesignResetPopupController Instance;
    
    /// callback to choose left btn
    public Action leftClickCallBack;
    /// callback to choose right btn
    public Action rightClickCallBack;

    public Image m_text;


    void Awake()
    {
        Instance = this;
    }
    
    
    protected override void OnStart()
    {
        base.OnStart();

        m_text.sprite = loadedSprite["UI/Clear/clear_text.png"];
    }
	protected override void OnShow()
	{
		base.OnShow();
 
	}


    public void SetLeftClickCallback(Action callback)
    {
        leftClickCallBack = callback;
    }

    /// <summary>
    /// 点击"确认重置"按钮回调
    /// </summary>
    public void SetRightClickCallback(Action callback)
    {
        rightClickCallBack = callback;
    }

    public void OnItemClick(int index)
    {
        // Any index other than 0 selects the right callback. A missing callback is skipped, but
        // Close still runs.
        if (index == 0)
        {
            if (leftClickCallBack != null)
            {
                leftClickCallBack();
            }
        }
        else
        {
            if (rightClickCallBack != null)
            {
                rightClickCallBack();
            }
        }
        this.Close();

    }
}
