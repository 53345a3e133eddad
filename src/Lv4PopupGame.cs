/*
 * Runs a popup mini-game made of drag steps and a timed bake. Three ingredient tools are dropped
 * on a bowl in a fixed order, a stirring tool then slides in, the bowl is dragged into a box, and
 * an on/off button drives a progress bar until the player switches off and the success sequence
 * plays. Each drop handler starts a coroutine that raises BlockLayer, tweens the dragged object
 * onto an anchor, plays frames or particles, then unlocks the next tool or hint and removes the
 * layer. m_toolFinishCount links the ingredient steps to the stirring step. m_canBaking gates both
 * buttons, and m_baking and m_bakingSoundId hold the bake state shared by Update, the button
 * handlers and OnDestroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Lv4PopupGame : BasePopupGame
{
	public Transform m_shatangAnim;
	public Transform m_fengmiAnim;
	public Transform m_ningmengAnim;
	public Transform m_jiaobanAnim;
	public Transform m_bowl;
	public Transform m_bowlInit;
	public Transform m_bowlFinish1;
	public Transform m_bowlFinish2;
	public Transform m_bowlFinish3;
	public Transform m_bowlDrop1;
	public Transform m_bowlDrop2;
	public Transform m_bowlDrop3;
	public Transform m_boxAnim;
	public Transform m_boxBowlAnim;
	public Transform m_boxBowlAnimFinishPosition;
	public Transform m_onBtn;
	public Transform m_offBtn;
	public ProgressBar m_progress;
	public Transform m_jiaobanTool;
	public ParticleSystem m_shatangParticle;
	public Particle2DSystem m_magicParticle;
	/// <summary>
	/// Counts finished ingredient drops; the stirring tool appears when it reaches 3.
	/// </summary>
	int m_toolFinishCount;
	/// <summary>
	/// Home position recorded in InitGame so the stirring tool can slide back to it from x 500.
	/// </summary>
	Vector3 m_jiaobanToolPos;
	/// <summary>
	/// While true, Update advances the progress bar each frame.
	/// </summary>
	bool m_baking;
	bool m_isSmokePlayed;
	public Transform m_closeBtn;
	public Transform m_closeBtnImage;
	public Transform m_closeBtnOK;

	public FingerMoveTipController m_fengmiDragTip;
	public FingerMoveTipController m_ningDragTip;
	public FingerMoveTipController m_tangDragTip;
	public FingerMoveTipController m_driverDragTip;
	public FingerMoveTipController m_bowlDragTip;
	public Transform m_btnTip;
	public Transform m_fengmiTool;
	public Transform m_ningTool;
	public Transform m_tangTool;
	public Image m_bg;
	public Image m_box;
	public Image m_cover;
	public Image m_inner;
	public Image m_jiaoban1;
	public Image m_jiaoban2;
	public Image m_jiaoban3;
	public Image m_weibolu1;
	public Image m_weibolu2;
	public Image m_weibolu3;
	public Image m_weibolu4;

	/// <summary>
	/// Set only once the bowl is in the box; until then both button handlers return at once.
	/// </summary>
	bool m_canBaking;
	/// <summary>
	/// Id of the looping bake sound; null or empty means no sound needs stopping.
	/// </summary>
	protected string m_bakingSoundId;

	protected override void InitGame()
	{
		// Read before the tool is hidden and later moved, so the original position is kept.
		m_jiaobanToolPos = m_jiaobanTool.localPosition;
		m_jiaobanTool.gameObject.SetActive(false);
		m_bg.sprite = loadedSprite["Lv4/popup_game/bg.png"];
		m_box.sprite = loadedSprite["Lv4/popup_game/box.png"];
		m_cover.sprite = loadedSprite["Lv4/popup_game/cover.png"];
		m_inner.sprite = loadedSprite["Lv4/popup_game/inner.png"];
		// The stirring tool's Target image shows the same first frame as m_jiaoban1.
		m_jiaobanTool.Find("Target").GetComponent<Image>().sprite = loadedSprite["Lv4/popup_game/donghua/jiaoban/jbj_01.png"];
		m_jiaoban1.sprite = loadedSprite["Lv4/popup_game/donghua/jiaoban/jbj_01.png"];
		m_jiaoban2.sprite = loadedSprite["Lv4/popup_game/donghua/jiaoban/jbj_02.png"];
		m_jiaoban3.sprite = loadedSprite["Lv4/popup_game/donghua/jiaoban/jbj_03.png"];
		m_weibolu1.sprite = loadedSprite["Lv4/popup_game/donghua/weibolu/1.png"];
		m_weibolu2.sprite = loadedSprite["Lv4/popup_game/donghua/weibolu/2.png"];
		m_weibolu3.sprite = loadedSprite["Lv4/popup_game/donghua/weibolu/3.png"];
		m_weibolu4.sprite = loadedSprite["Lv4/popup_game/donghua/weibolu/4.png"];
	}

	protected override void StartGame()
	{
		GameAudio.Instance.PlayVO(29);
		m_fengmiDragTip.gameObject.SetActive(true);
		m_fengmiDragTip.Show(1);
		// Lemon and sugar start undraggable, so honey must come first; each later step unlocks the
		// next tool.
		m_ningTool.GetComponent<UGUIDrag>().enabled = false;
		m_tangTool.GetComponent<UGUIDrag>().enabled = false;
	}

	//糖
	public void OnShatangToolHover(CollisionTriggerTool tool)
	{
		StartCoroutine(OnShatangToolHoverAnim(tool));
	}
	IEnumerator OnShatangToolHoverAnim(CollisionTriggerTool tool)
	{
		BlockLayer.Show("BlockLayer2");
		tool.SetDragEnable(false);
		Transform std = m_shatangAnim.Find("Image");
		// The tool is tweened onto the animation anchor and only then swapped for the pouring
		// animation, so the swap lines up on screen.
		yield return tool.drager.dragTarget.DOMove(std.position, 0.5f).WaitForCompletion();
		m_shatangAnim.gameObject.SetActive(true);
		tool.drager.dragTarget.gameObject.SetActive(false);
		m_shatangParticle.Play();
		yield return new WaitForSeconds(3f);
		m_shatangAnim.gameObject.SetActive(false);
		tool.drager.dragTarget.gameObject.SetActive(true);
		tool.BackPosition();
		m_magicParticle.Play();
		GameAudio.Instance.PlayToolComplete();
		// Sugar shows the third drop layer; the 3 s wait above lets the particle pour play out.
		ChangeBowlState(3);
		BlockLayer.Remove();
		m_toolFinishCount++;
		CheckBaseToolFinish();
	}

	public void OnFengmiToolHover(CollisionTriggerTool tool)
	{
		StartCoroutine(OnFengmiToolHoverAnim(tool));
	}
	IEnumerator OnFengmiToolHoverAnim(CollisionTriggerTool tool)
	{
		BlockLayer.Show("BlockLayer2");
		tool.SetDragEnable(false);
		Transform std = m_fengmiAnim.Find("Image");
		yield return tool.drager.dragTarget.DOMove(std.position, 0.5f).WaitForCompletion();
		m_fengmiAnim.gameObject.SetActive(true);
		tool.drager.dragTarget.gameObject.SetActive(false);
		// Moves the animation's Image child up 50 local units as the pour motion.
		yield return std.DOLocalMoveY(50f, 0.5f).WaitForCompletion();
		tool.BackPosition();
		m_magicParticle.Play();
		GameAudio.Instance.PlayToolComplete();
		yield return new WaitForSeconds(1f);
		m_fengmiAnim.gameObject.SetActive(false);
		tool.drager.dragTarget.gameObject.SetActive(true);
		ChangeBowlState(2);
		BlockLayer.Remove();
		m_toolFinishCount++;
		CheckBaseToolFinish();
		// Finishing honey reveals the lemon hint and enables the lemon drag.
		m_ningDragTip.gameObject.SetActive(true);
		m_ningDragTip.Show(1);
		m_ningTool.GetComponent<UGUIDrag>().enabled = true;
	}

	//宁檬
	public void OnNingmengToolHover(CollisionTriggerTool tool)
	{
		StartCoroutine(OnNingmengToolHoverAnim(tool));
	}
	IEnumerator OnNingmengToolHoverAnim(CollisionTriggerTool tool)
	{
		BlockLayer.Show("BlockLayer2");
		tool.SetDragEnable(false);
		Transform std = m_ningmengAnim.Find("Image");
		yield return tool.drager.dragTarget.DOMove(std.position, 0.5f).WaitForCompletion();
		m_ningmengAnim.gameObject.SetActive(true);
		tool.drager.dragTarget.gameObject.SetActive(false);
		yield return std.DOLocalMoveY(50f, 0.5f).WaitForCompletion();
		tool.BackPosition();
		m_magicParticle.Play();
		GameAudio.Instance.PlayToolComplete();
		yield return new WaitForSeconds(1f);
		m_ningmengAnim.gameObject.SetActive(false);
		// The lemon tool object is left inactive here, so it stays hidden after returning.
		tool.drager.dragTarget.gameObject.SetActive(false);
		ChangeBowlState(1);
		BlockLayer.Remove();
		m_toolFinishCount++;
		CheckBaseToolFinish();
		// Finishing lemon unlocks the sugar drag, completing the fixed order honey, lemon, sugar.
		m_tangDragTip.gameObject.SetActive(true);
		m_tangDragTip.Show(1);
		m_tangTool.GetComponent<UGUIDrag>().enabled = true;
	}

	/// <summary>
	/// Maps a step number to a drop layer: honey uses 2, lemon 1, sugar 3. Any other value does
	/// nothing, and layers are only ever switched on.
	/// </summary>
	void ChangeBowlState(int state)
	{
		switch (state)
		{
		case 1:
			m_bowlDrop1.gameObject.SetActive(true);
			break;
		case 2:
			m_bowlDrop2.gameObject.SetActive(true);
			break;
		case 3:
			m_bowlDrop3.gameObject.SetActive(true);
			break;
		}
	}

	public void CheckBaseToolFinish()
	{
		// Exact match, so only the third completion triggers it: honey makes 1, lemon 2, sugar 3.
		if (m_toolFinishCount == 3)
		{
			// Jumps the tool to x 500 and tweens it back to the recorded x over 1 s; the hint
			// appears after the same 1 s, when the slide ends.
			m_jiaobanTool.SetLocalPosX(500f);
			m_jiaobanTool.gameObject.SetActive(true);
			m_jiaobanTool.DOLocalMoveX(m_jiaobanToolPos.x, 1f);
			PerformKit.performWithDelay(() => {
				m_driverDragTip.gameObject.SetActive(true);
				m_driverDragTip.Show(1);
			}, 1f);
		}
	}

	public void OnJiaobanToolHover(CollisionTriggerTool tool)
	{
		StartCoroutine(OnJiaobanToolHoverAnim(tool));
	}
	IEnumerator OnJiaobanToolHoverAnim(CollisionTriggerTool tool)
	{
		BlockLayer.Show("BlockLayer2");
		tool.SetDragEnable(false);
		Transform std = m_jiaobanAnim.Find("1");
		yield return tool.drager.dragTarget.DOMove(std.position, 0.5f).WaitForCompletion();
		m_jiaobanAnim.gameObject.SetActive(true);
		tool.drager.dragTarget.gameObject.SetActive(false);
		// Each call plays three frames of 0.25 s (0.75 s). With 1 s waits, the last frame holds
		// for 0.25 s before the next cycle.
		StartJiaobanToolAnim(m_jiaobanAnim);
		yield return new WaitForSeconds(1f);
		StartJiaobanToolAnim(m_jiaobanAnim);
		yield return new WaitForSeconds(1f);
		StartJiaobanToolAnim(m_jiaobanAnim);
		yield return new WaitForSeconds(1f);
		tool.BackPosition();
		m_jiaobanAnim.gameObject.SetActive(false);
		tool.drager.dragTarget.gameObject.SetActive(true);
		// The box opening runs alongside, not awaited, while the bowl drag is unlocked for the
		// next step.
		StartCoroutine(BoxOpenAnim(true));
		m_bowlDragTip.gameObject.SetActive(true);
		m_bowlDragTip.Show(1);
		m_bowl.GetComponent<UGUIDrag>().enabled = true;
		BlockLayer.Remove();
		// Slides the tool back out to x 500 and deactivates it after 1 s, once that tween ends.
		m_jiaobanTool.DOLocalMoveX(500f, 1f);
		PerformKit.performWithDelay(()=> { m_jiaobanTool.gameObject.SetActive(false); }, 1f);
		m_magicParticle.Play();
		GameAudio.Instance.PlayToolComplete();
	}

	/// <summary>
	/// Builds a DOTween sequence that shows child 1, then 2, then 3 for 0.25 s each, keeping one
	/// visible at a time. It returns at once, and frame 3 stays shown after it ends.
	/// </summary>
	void StartJiaobanToolAnim(Transform tf)
	{
		Transform anim1 = tf.Find("1");
		Transform anim2 = tf.Find("2");
		Transform anim3 = tf.Find("3");
		Sequence seq = DOTween.Sequence();
		seq.AppendCallback(()=> {
			anim1.gameObject.SetActive(true);
			anim2.gameObject.SetActive(false);
			anim3.gameObject.SetActive(false);
		});
		seq.AppendInterval(0.25f);
		seq.AppendCallback(() => {
			anim1.gameObject.SetActive(false);
			anim2.gameObject.SetActive(true);
			anim3.gameObject.SetActive(false);
		});
		seq.AppendInterval(0.25f);
		seq.AppendCallback(() => {
			anim1.gameObject.SetActive(false);
			anim2.gameObject.SetActive(false);
			anim3.gameObject.SetActive(true);
		});
		seq.AppendInterval(0.25f);
	}

	/// <summary>
	/// Opening steps frames 1 to 4 with waits of 0.35, 0.35 and 0.25 s (0.95 s in all); closing
	/// runs the same frames and times in reverse. Only the end frame stays active.
	/// </summary>
	IEnumerator BoxOpenAnim(bool open)
	{
		Transform box1 = m_boxAnim.Find("1");
		Transform box2 = m_boxAnim.Find("2");
		Transform box3 = m_boxAnim.Find("3");
		Transform box4 = m_boxAnim.Find("4");
		if (open)
		{
			box1.gameObject.SetActive(true);
			box2.gameObject.SetActive(false);
			box3.gameObject.SetActive(false);
			box4.gameObject.SetActive(false);
			yield return new WaitForSeconds(0.35f);
			box1.gameObject.SetActive(false);
			box2.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.35f);
			box2.gameObject.SetActive(false);
			box3.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.25f);
			box3.gameObject.SetActive(false);
			box4.gameObject.SetActive(true);
		}
		else
		{
			box1.gameObject.SetActive(false);
			box2.gameObject.SetActive(false);
			box3.gameObject.SetActive(false);
			box4.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.25f);
			box4.gameObject.SetActive(false);
			box3.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.35f);
			box3.gameObject.SetActive(false);
			box2.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.35f);
			box2.gameObject.SetActive(false);
			box1.gameObject.SetActive(true);
		}
	}

	public void OnBowlToolHoverBox(CollisionTriggerTool tool)
	{
		StartCoroutine(OnBowlToolHoverBoxAnim(tool));
	}
	IEnumerator OnBowlToolHoverBoxAnim(CollisionTriggerTool tool)
	{
		BlockLayer.Show("BlockLayer2");
		tool.SetDragEnable(false);
		// The dragged bowl is hidden and replaced by the box-bowl animation object.
		tool.drager.dragTarget.gameObject.SetActive(false);
		m_boxBowlAnim.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		// The closing is not awaited; the 1 s wait below covers its 0.95 s.
		StartCoroutine(BoxOpenAnim(false));
		yield return new WaitForSeconds(1f);
		m_onBtn.gameObject.SetActive(true);
		m_offBtn.gameObject.SetActive(false);
		m_btnTip.gameObject.SetActive(true);
		BlockLayer.Remove();
		m_canBaking = true;
		PerformKit.performWithDelay(()=> { m_btnTip.gameObject.SetActive(false); }, 2f);
	}

	public void onButtonOnClick(Transform btn)
	{
		if (!m_canBaking)
		{
			return;
		}
		StartBake();
		m_offBtn.gameObject.SetActive(true);
		m_onBtn.gameObject.SetActive(false);
		// The off button's touch-scale effect stays off during the bake; BakingFinish turns it
		// back on.
		m_offBtn.GetComponent<UITouchScale>().enabled = false;
	}

	public void onButtonOffClick(Transform btn)
	{
		if (!m_canBaking)
		{
			return;
		}
		// Clearing m_baking stops Update. Progress is only logged, not compared, so the finish
		// sequence runs at whatever progress was reached.
		m_baking = false;
		if (!string.IsNullOrEmpty(m_bakingSoundId))
		{
			AudioManager.Instance.StopMusicByGUID(m_bakingSoundId);
			m_bakingSoundId = null;
		}
		Debug.Log("####  m_progress.progress  ####" + m_progress.progress);
		StartCoroutine(onButtonOffClickAnim(btn));
	}

	IEnumerator onButtonOffClickAnim(Transform btn)
	{
		BlockLayer.Show("BlockLayer2");
		yield return new WaitForSeconds(0.5f);
		// Waits for the box to open fully before the bowl leaves it.
		yield return StartCoroutine(BoxOpenAnim(true));
		// Reparents the bowl animation under container, so it is no longer a child of the box,
		// before tweening it out.
		m_boxBowlAnim.SetParent(container.transform);
		// Scale and move both last 1.5 s and run together; the yield waits on the move only.
		m_boxBowlAnim.DOScale(1.6f, 1.5f);
		yield return m_boxBowlAnim.DOMove(m_boxBowlAnimFinishPosition.position, 1.5f).WaitForCompletion();
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(BoxOpenAnim(false));
		m_closeBtnImage.gameObject.SetActive(false);
		m_closeBtnOK.gameObject.SetActive(true);
		BlockLayer.Remove();
		ShowSuccess();
	}

	void StartBake()
	{
		m_baking = true;
		m_bakingSoundId = AudioManager.Instance.PlayMusic("Project/microwave", 1.0f, true);
		m_progress.gameObject.SetActive(true);
	}

	void Update()
	{
		if (m_baking)
		{
			// Adds a fixed 0.001 per frame with no deltaTime. From 0 it takes about 1000 frames:
			// roughly 16.7 s at 60 fps or 33 s at 30 fps.
			m_progress.progress += 0.001f;
			if (m_progress.progress >= 1f)
			{
				// Clamps to 1 and clears m_baking before BakingFinish, so the finish runs only
				// once per bake.
				m_progress.progress = 1f;
				m_baking = false;
				BakingFinish();
			}
		}
	}

	/// <summary>
	/// Stops the loop, plays a ding and re-enables the off button's scale effect. It does not end
	/// the game; the player must still press off.
	/// </summary>
	void BakingFinish()
	{
		Debug.Log("####  BakingFinish  ####");
		if (!string.IsNullOrEmpty(m_bakingSoundId))
		{
			AudioManager.Instance.StopMusicByGUID(m_bakingSoundId);
			m_bakingSoundId = null;
		}

		GameAudio.Instance.PlaySound("Project/ding", 1f, 0f);
		m_onBtn.gameObject.SetActive(false);
		m_offBtn.gameObject.SetActive(true);
		m_offBtn.GetComponent<UITouchScale>().enabled = true;
		m_btnTip.gameObject.SetActive(true);
		PerformKit.performWithDelay(() => {
			m_btnTip.gameObject.SetActive(false);
		}, 2f);
	}

	void PlaySmokeEffect()
	{
		// The flag makes the log happen at most once per instance.
		if (m_isSmokePlayed)
		{
			return;
		}
		Debug.Log("####  smoke effect  ####");
		m_isSmokePlayed = true;
	}

	void ShowFail()
	{
	}

	void ShowSuccess()
	{
		StartCoroutine(ShowSuccessAnim());
	}
	IEnumerator ShowSuccessAnim()
	{
		BlockLayer.Show("BlockLayer2");
		BaseSalonManager.Instance.ShowFullParticle(true);
		yield return new WaitForSeconds(1f);
		// Complete is started without being awaited, so the block layer comes off right after the
		// 1 s particle wait.
		StartCoroutine(Complete(true));
		BlockLayer.Remove();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Stops the looping bake sound if the popup is destroyed mid-bake.
		if (!string.IsNullOrEmpty(m_bakingSoundId))
		{
			AudioManager.Instance.StopMusicByGUID(m_bakingSoundId);
			m_bakingSoundId = null;
		}
	}
}
