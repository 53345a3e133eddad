/*
 * Level 6 dressing UI that opens a second bench panel for each category, plays each category's
 * voice line once, and switches its four extra tools on or off. On start, input is blocked for two
 * seconds, then the scene lock is shown and the block removed. Unlocking opens every icon group,
 * including all four rope groups.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using MedicalTool;

public class Lv6UIController : BaseDressupUI
{

		//=======================================================
		//public variable

		public RectTransform m_zhubaoshiIcons;
		public RectTransform m_fubaoshiIcons;
		public RectTransform m_shengziIcons1;
		public RectTransform m_shengziIcons2;
		public RectTransform m_shengziIcons3;
		public RectTransform m_shengziIcons4;
		public Transform[] m_inActiveTools;
		/// <summary>
		/// These flags stay set for the object's lifetime, so each voice line plays only on the
		/// first click of its category.
		/// </summary>
		bool m_zhubaoshiHadPlayedVoice = false;
		bool m_fubaoshiHadPlayedVoice = false;
		bool m_shengziHadPlayedVoice = false;


		//=============================================
		//public methods

		public override void OnInit ()
		{
				base.OnInit ();
				ActiveTools (false);
		}

		public override void OnStart ()
		{
				base.OnStart ();
				BlockLayer.Show ("BlockLayer2");
				PerformKit.performWithDelay (() => {
						BaseSalonManager.Instance.ShowSceneLocking ();
						BlockLayer.Remove ();
				}, 2f);
		}

		public void OnBenchItemClick (int index)
		{
				switch (index) {
				case 3:
						ShowBench2nd (m_zhubaoshiIcons);
					if(!m_zhubaoshiHadPlayedVoice){
						m_zhubaoshiHadPlayedVoice = true;
						GameAudio.Instance.PlayVO (42);
					}
						break;
				case 4:
						ShowBench2nd (m_fubaoshiIcons);
					if(!m_fubaoshiHadPlayedVoice){
						m_fubaoshiHadPlayedVoice = true;
						GameAudio.Instance.PlayVO (43);
					}
						break;
				case 5:
						// Index 5 opens only the first rope group; indices other than 3, 4 and 5
						// do nothing.
						ShowBench2nd (m_shengziIcons1);
					if(!m_shengziHadPlayedVoice){
						m_shengziHadPlayedVoice = true;
					}
						break;
				default:
						break;
				}
		}

		public override void UnlockContents ()
		{
				//零件
				UnlockToolIcons (m_zhubaoshiIcons);
				UnlockToolIcons (m_fubaoshiIcons);
				UnlockToolIcons (m_shengziIcons1);
				UnlockToolIcons (m_shengziIcons2);
				UnlockToolIcons (m_shengziIcons3);
				UnlockToolIcons (m_shengziIcons4);
		}

		/// <summary>
		/// Activation maps index 2 to the drag tool in slot 0, and indices 3, 4 and 5 to the touch
		/// tools in slots 1 to 3; any other index activates nothing. Deactivation turns all four
		/// off, so m_inActiveTools needs at least four entries.
		/// </summary>
		public override void ActiveTools (bool active, int index = 0)
		{
				if (active) {
						switch (index) {
						case 2:
							ActiveDragTool (m_inActiveTools [0], true);
								break;
						case 3:
							ActiveTouchTool (m_inActiveTools [1], true);
								break;
						case 4:
							ActiveTouchTool (m_inActiveTools [2], true);
								break;
						case 5:
							ActiveTouchTool (m_inActiveTools [3], true);
								break;
						}                
				} else {
						ActiveDragTool (m_inActiveTools [0], false);
						ActiveTouchTool (m_inActiveTools [1], false);
						ActiveTouchTool (m_inActiveTools [2], false);
						ActiveTouchTool (m_inActiveTools [3], false);
				}
		}
}
