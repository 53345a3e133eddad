/*
 * Detects one drag. A press followed by a pointer move of more than minDistance screen pixels from
 * the press point raises OnSqueezeFinish once, and it cannot fire again until Reset clears finish.
 */
using System;
using UnityEngine;

public class AnceSqueeze : MonoBehaviour
{
	public bool finish;
	public event Action OnSqueezeFinish;

	public float minDistance = 10.0f;
	
	private float preX;
	private float preY;
	private Vector3 prePos;
	
	private bool m_isDown;
	private bool playSound;
	
	private void Update()
	{
		// Mouse input is read only while fewer than two touches are down.
		if (Input.touchCount < 2)
		{
			if (Input.GetMouseButtonDown(0))
			{
				OnTouchDown();
			}
			
			if (Input.GetMouseButton(0))
			{
				OnTouchMove();
			}

			if (Input.GetMouseButtonUp(0))
			{
				OnTouchUp();
			}
		}
	}

	private void OnTouchDown()
	{
		m_isDown = true;
		prePos = Input.mousePosition;
	}

	private void OnTouchMove()
	{
		// Distance is measured from the press point, not from the last frame. Pressing at
		// (100,100) and moving to (106,109) gives about 10.8, which is above the default of 10.
		if (m_isDown && Vector3.Distance(prePos, Input.mousePosition) > minDistance && !finish)
		{
			finish = true;
			
			// playSound is never cleared, so the cry plays only on the first trigger.
			if (!playSound)
			{
				AudioManager.Instance.PlaySoundEffect("vo/belle/16 - Ouch!",1,0);	
				playSound = true;
			}
			
			if (OnSqueezeFinish != null)
			{
				OnSqueezeFinish();
			}
		}
	}

	private void OnTouchUp()
	{
		m_isDown = false;
	}

	public void Reset()
	{
		finish = false;
	}
	
	public void SetFinishDelegete(Action callback)
	{
		this.OnSqueezeFinish = null;
		this.OnSqueezeFinish = callback;
	}
	
}
