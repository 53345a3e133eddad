/*
 * Two-button popup for confirming that the player leaves a page. Setters store one action per
 * button, and OnItemClick runs the chosen one, if present, before closing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LeavePagePopupController : BasePopUp {

	/// <summary>
	/// Awake sets this, so it refers to the most recently awakened instance.
	/// </summary>
	public static LeavePagePopupController Instance;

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

		m_text.sprite = loadedSprite["UI/Leave/leave_text.png"];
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
	/// 点击"确认离开"按钮回调
	/// </summary>
	public void SetRightClickCallback(Action callback)
	{
		rightClickCallBack = callback;
	}
	
	public void OnItemClick(int index)
	{
		// Only index 0 reaches the left callback, and any other index goes to the right. Close
		// runs whether or not a callback was set.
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
