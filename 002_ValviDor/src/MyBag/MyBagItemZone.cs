/*
 * Fills one grid with a row for each bag item on the selected tab, sorted by Order, or shows a
 * placeholder message when nothing matches. Each row is a MyBagItem2 prefab instance set up
 * through MyBagItemObject.Set, and the first row added has its separator hidden.
 */
using System;
using UnityEngine;

namespace MyBag
{
	public class MyBagItemZone : MonoBehaviour
	{
		public UIGrid Grid;
		public GameObject NoItemObject;
		public UILabel NoItemText;

		public void Render(MyBagPopup.TabType type)
		{
			var storeConfig = ConfigProvider.Instance.GetConfig<StoreConfig>();
			var items = Data.GetArray();
			// Sorts in place by Order; Array.Sort is not stable, so items with equal Order values
			// may land in any order.
			Array.Sort(items, (x, y) => x.Order.CompareTo(y.Order));

			bool items_some = false;
			for (int i = 0; i < items.Length; ++i)
			{
				var item = items[i];
				if (type == MyBagPopup.TabType.GameTool && item.Type == global::Item.Type.Tool ||
					type == MyBagPopup.TabType.Ticket && item.Type == global::Item.Type.Ticket)
				{
					var itemObj = AddNew(item);
					if (!items_some)
					{
						itemObj.HideSeparator();
					}
					items_some = true;
				}
			}

			if (!items_some)
			{
				NoItemObject.SetActive(true);
				// The placeholder text differs by tab: the tool tab points to the store, the
				// ticket tab to playing games.
				if (type == MyBagPopup.TabType.GameTool)
				{
					NoItemText.text = "空空如也，快去商城看看吧！";
				}
				else
				{
					NoItemText.text = "空空如也，快去玩游戏获取吧！";
				}
			}
			else
			{
				NoItemObject.SetActive(false);
			}
			// Asks the NGUI grid to lay out the new children on its next update.
			Grid.repositionNow = true;
		}

		private MyBagItemObject AddNew(Item item)
		{
			var prefab = Resources.Load("Prefabs/MyBagItem2") as GameObject;
			var newlyGameObject = NGUITools.AddChild(Grid.gameObject, prefab);
			var myBagItemObject = newlyGameObject.GetComponent<MyBagItemObject>();
			myBagItemObject.Set(item);
			return myBagItemObject;
		}
	}
}
