/*
 * Two-button confirmation popup. Callers store one action per button, and the click handler runs
 * the matching action, if one is set, then closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ConfirmPopUpController : BasePopUp {

    /// <summary>
    /// Awake sets this to the newest instance, so if two exist it refers to the later one.
    /// </summary>
    public static ConfirmPopUpController Instance;

    /// callback to choose left btn
    public Action leftClickCallBack;
    /// callback to choose right btn
    public Action rightClickCallBack;

    public Image bg;
    public Image btnRateus;
    public Image btnClose;


    void Awake()
    {
        Instance = this;
    }


    protected override void OnStart()
    {
        base.OnStart();

        bg.sprite = loadedSprite["UI/Rateus/bg.png"];
    }
    protected override void OnShow()
    {
        base.OnShow();
 
    }


    public void SetLeftClickCallback(Action callback)
    {
        leftClickCallBack = callback;
    }

    public void SetRightClickCallback(Action callback)
    {
        rightClickCallBack = callback;
    }

    public void OnItemClick(int index)
    {
        // Index 0 means the left button, and every other value, negatives included, goes to the
        // right callback. The popup closes even when no callback is set.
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
