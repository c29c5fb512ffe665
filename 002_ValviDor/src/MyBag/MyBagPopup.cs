/*
 * Bag popup with two tabs that rebuilds its item list when the tab toggles change and when Data
 * raises onRefresh. Show creates at most one instance under the UIRoot and sets the toggles. Awake
 * subscribes to onRefresh before calling Data.Refresh, and OnDestroy unsubscribes. Each reload
 * destroys the previous MyBagItemZone and creates a fresh one wired to the shared scroll bar.
 */
using System;
using UnityEngine;

namespace MyBag
{
	public class MyBagPopup : MonoBehaviour
	{
		public UIToggle[] TabsToggle;
		public GameObject MyBagItemZoneContainer;

		public UIScrollBar ScrollBar;

		public enum TabType
		{
			Unspecified,
			GameTool,
			Ticket
		}

		/// <summary>
		/// The first toggle is the tool tab and the second the ticket tab; with neither on, nothing
		/// is reloaded.
		/// </summary>
		public void TabsToggle_OnValueChanged()
		{
            TabType tabType;
			if (TabsToggle[0].value)
			{
				tabType = TabType.GameTool;
			}
			else if (TabsToggle[1].value)
			{
				tabType = TabType.Ticket;
			}
			else
			{
				return;
			}

			this.ReloadItemZone(tabType);
		}

		public void CloseButton_OnClick()
		{
			UnityEngine.Object.Destroy(this.gameObject);
		}

		/// <summary>
		/// Returns without changes if a popup already exists, so a second call cannot switch the
		/// tab of an open popup.
		/// </summary>
		public static void Show(MyBagPopup.TabType type = MyBagPopup.TabType.Unspecified)
		{
			var existingMyBagPopup = UnityEngine.Object.FindObjectOfType<MyBagPopup>();
			if (existingMyBagPopup != null)
			{
				return;
			}

			var root = UnityEngine.Object.FindObjectOfType<UIRoot>();
			var go = Resources.Load("Prefabs/MyBagPopup") as GameObject;
			var newlyGameObject = NGUITools.AddChild(root.gameObject, go);
			var newlyMyBagPopup = newlyGameObject.GetComponent<MyBagPopup>();
			switch (type)
			{
				// Unspecified opens on the tool tab.
				case TabType.Unspecified:
				case TabType.GameTool:
					newlyMyBagPopup.TabsToggle[0].value = true;
					newlyMyBagPopup.TabsToggle[1].value = false;
					break;
				case TabType.Ticket:
					newlyMyBagPopup.TabsToggle[0].value = false;
					newlyMyBagPopup.TabsToggle[1].value = true;
					break;
			}
		}

		void Awake()
		{
			Data.onRefresh += TabsToggle_OnValueChanged;
			Data.Refresh(null, null);
		}

		void OnDestroy()
		{
			Data.onRefresh -= TabsToggle_OnValueChanged;
		}

		private void ReloadItemZone(TabType type)
		{
			this.DestroyExistingItemZone();
			var itemZone = this.CreateItemZone();

			var itemZoneScrollView = itemZone.gameObject.GetComponent<UIScrollView>();
			itemZoneScrollView.verticalScrollBar = this.ScrollBar;

			itemZone.Render(type);
		}

		private MyBagItemZone CreateItemZone()
		{
			var prefab = Resources.Load("Prefabs/MyBagItemZone") as GameObject;
			var newlyGameObject = NGUITools.AddChild(this.MyBagItemZoneContainer.gameObject, prefab);
			var myBagItemZone = newlyGameObject.GetComponent<MyBagItemZone>();
			return myBagItemZone;
		}

		private void DestroyExistingItemZone()
		{
			var components = this.MyBagItemZoneContainer.GetComponentsInChildren<MyBagItemZone>(true);
			for (int i = 0; i < components.Length; ++i)
			{
				// Deactivating hides the old zone at once, since Destroy only takes effect at the
				// end of the frame, while the new zone is added in this same frame.
				components[i].gameObject.SetActive(false);
				Destroy(components[i].gameObject);
			}
		}
	}
}
