/*
 * Fills a multi-reward panel from a list of RewardInfo. Each ID is looked up in
 * Data.AllAvailableItems(). Diamonds and beans turn on their own fixed icons with an amount label.
 * Every other known item takes the next free slot in IconOthers, sized by whether it is a tool.
 * Once all slots are used, further non-currency items are skipped, and the grid is shifted left
 * before NGUI repositions it.
 */
using System;
using System.Linq;

using System.Collections.Generic;
using UnityEngine;
using MyBag;

namespace ValviDor.Effect
{
	public class MultiReceive : MonoBehaviour
	{	
		public GameObject IconBean;
		public UILabel BeanNum;
		public GameObject IconDiamond;
		public UILabel DiamondNum;
		public List<GameObject> IconOthers = new List<GameObject>();
		public UIGrid IconParent;

		/// <summary>
		/// IDs missing from the item table show nothing but still count toward the grid offset.
		/// Icons are only activated here; nothing is deactivated.
		/// </summary>
		public void SerIcon(List<RewardInfo> infos)
		{
			var all = Data.AllAvailableItems();
			int index = 0;
			bool isSetComplete = false;
			
			for (int i = 0; i < infos.Count; i++)
			{
				var item = all.ContainsKey(infos[i].ID)
					? all[infos[i].ID]
					: null;

				if(item != null)
				{
					if(item.Type == Item.Type.Diamond)
					{
						IconDiamond.SetActive(true);
						SetPrompt(DiamondNum, string.Empty, infos[i].Num);
					}
					else if(item.Type == Item.Type.Bean)
					{
						IconBean.SetActive(true);
						SetPrompt(BeanNum, string.Empty, infos[i].Num);
					}
					else if(!isSetComplete)
					{
						if(item.Type == Item.Type.Tool)
						{
							IconOthers[index].SetActive(true);
							UISprite icon = IconOthers[index].GetComponent<UISprite>();
							icon.spriteName = "receive_remembercard";
							icon.width = 220;
							icon.height = 223;
							UILabel prompt = IconOthers[index].GetComponentInChildren<UILabel>();
							SetPrompt(prompt, item.Name, infos[i].Num);
							index++;
						}
						else
						{
							IconOthers[index].SetActive(true);
							UISprite icon = IconOthers[index].GetComponent<UISprite>();
							icon.spriteName = "receive_" + item.Icon;
							icon.width = 225;
							icon.height = 268;
							UILabel prompt = IconOthers[index].GetComponentInChildren<UILabel>();
							SetPrompt(prompt, item.Name, infos[i].Num);
							index++;
						}
					}
				}

				// Checked after every reward, so once index reaches IconOthers.Count (for example
				// 3 slots filled), later items are dropped while diamonds and beans still show.
				if(index == IconOthers.Count) isSetComplete = true;
			}

			// The offset uses infos.Count, not the number of icons shown: 3 rewards give x = -280,
			// and 1 reward gives 0.
			IconParent.transform.localPosition = new Vector3(-140 * (infos.Count - 1), 0, 0);
			IconParent.repositionNow = true;
		}

		private void SetPrompt(UILabel label, string name, int amount)
		{
			label.text = string.Format("{0}×{1}", name, amount);
		}
	}
}
