/*
 * Hosts the scrolling match list and its pull-to-refresh gesture. Awake hooks the scroll view's
 * drag events and the Olympic volatile provider. Update fades in the reload tip as the list is
 * pulled down, and it clamps the pull. Releasing past the threshold locks the list and calls
 * Panel.ReloadConfig. Render, given the reloaded matches, clears the tip, rebuilds every entry
 * from a prefab, refreshes volatile data and re-enables scrolling after a short delay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Config.Match;

namespace Lobby.Match
{
    public class MatchListZone : MonoBehaviour
    {
		/// 一个刷新提示完全出现的拖动距离
		const float RELOADTIP_DRAG_LBOUND = -5f;
		/// 一个刷新提示已经拖动超出的距离
		const float RELOADTIP_DRAG_UBOUND = -30f;


        public MatchLobbyPanel Panel;

        public UILabel ReloadTipText;



		System.Nullable<int> ID = null;
        UIGrid Grid;
        UIScrollView Scroll;
		bool Dragging = false;
		bool Reloading = false;


        void Awake()
        {
            if (Panel == null)
            {
                Panel = GetComponentInParent<MatchLobbyPanel>();
            }

            Grid = GetComponentInChildren<UIGrid>();
            Scroll = GetComponent<UIScrollView>();

			// Dragging stays true until the view stops moving, not merely when the drag ends, so
			// the tip keeps fading while the list springs back.
			Scroll.onDragStarted += () => { Dragging = true; };
			Scroll.onStoppedMoving += () => { Dragging = false; };
			Scroll.onDragFinished += DragRelease;

			Olympic.VolatileProvider.OnUpdated += UpdateAllVolatile;
        }


		void Start()
		{
			if (ReloadTipText == null)
			{
				ReloadTipText = Panel.ReloadTipLabel;
			}
			ReloadTipText.alpha = 0f;
		}


		void OnDestroy()
		{
			Olympic.VolatileProvider.OnUpdated -= UpdateAllVolatile;
		}


        void Update()
        {
			// y is negative when the list is pulled down. While reloading, the view is pinned at
			// -30 every frame; for example, y = -40 moves it up by 10.
			float y = Scroll.transform.localPosition.y;

			if (Reloading)
			{
				Vector3 moveOffset = new Vector3(0f, RELOADTIP_DRAG_UBOUND - y);
				Scroll.MoveRelative(moveOffset);
			}
			else if (Dragging)
			{
				if (y <= RELOADTIP_DRAG_UBOUND)
				{
					ReloadTipText.alpha = 1;

					Vector3 moveOffset = new Vector3(0f, RELOADTIP_DRAG_UBOUND - y);
					Scroll.MoveRelative(moveOffset);
				}
				else if (RELOADTIP_DRAG_UBOUND < y && y < RELOADTIP_DRAG_LBOUND)
				{
					// Alpha ramps linearly between -30 and -5; at y = -17.5 it is 1 - 12.5/25 =
					// 0.5.
					ReloadTipText.alpha = 1 - (y - RELOADTIP_DRAG_UBOUND) / (RELOADTIP_DRAG_LBOUND - RELOADTIP_DRAG_UBOUND);
				}
				else
				{
					ReloadTipText.alpha = 0;
				}
			}
        }// void Update() 


        public void RemoveAllItems()
        {
            var items = Grid.GetComponentsInChildren<MatchItemObject>();
            foreach (var item in items)
            {
				// DestroyImmediate removes the entries at once, so the GetComponentsInChildren
				// calls later in Render see only the new ones.
				DestroyImmediate(item.gameObject);
            }
        } // void RemoveAllItems()


        public void Render(IEnumerable<Config.Match.MatchItem> matches)
        {
			// 关闭正在刷新的提示
			ClearReloadingTip();

			// 移除所有赛事条目
            RemoveAllItems();

			// 滚动容器"弹回"
			Scroll.DisableSpring();
			// Moves the view back to its origin, with the spring disabled before and after so no
			// spring motion acts against the reset.
			Scroll.MoveRelative(-Scroll.transform.localPosition);
			Scroll.DisableSpring();

			// 滚动容器内的容器"弹回"
            Grid.transform.localPosition = new Vector3(0, 0);


			// 添加新的赛事条目
            foreach (var match in matches)
            {
                AddNew(match);
            }

			// 在添加新的赛事条目后，更新奥运赛的易变数据（例如在添加新的奥运赛条目后，其显示的人数是旧数据，这就需要进行一次更新）
			UpdateAllVolatile();

			// 重排赛事条目容器
            Grid.repositionNow = true;

			// 发生了赛事条目容器的重排后，滚动容器的滚动范围需要重新计算，因而要等上一阵子才能重新设置滚动中心
			Invoke("EnableScrollView", 0.1f);
        }// void Render()

		public void UpdateAllVolatile()
		{
			UpdateAllMajorButtons();
			UpdateAllOlympicVolatileText();
		}


		void UpdateAllMajorButtons()
		{
			var buttons = GetComponentsInChildren<MatchItemMajorButton>();
			for (int i = 0; i < buttons.Length; ++i)
			{
				buttons[i].Refresh();
			}
		}

		void UpdateAllOlympicVolatileText()
		{
			// Olympic text is refreshed only while the lobby shows Olympic matches; the major
			// buttons are refreshed regardless.
			if (MatchLobbyPanel.Type == MatchType.Olympic)
			{
				var items = GetComponentsInChildren<MatchItemObject>();
				for (int i = 0; i < items.Length; ++i)
				{
					items[i].UpdateOlympicVolatileInfo();
				}
			}
		}

		/// <summary>
		/// Invoked by name from Render 0.1 s after the grid is repositioned, so the name must match
		/// that string; it undoes the disable set in DragRelease.
		/// </summary>
		void EnableScrollView()
		{
			Scroll.enabled = true;
		}

        void AddNew(Config.Match.MatchItem match)
        {
            // Each entry is a new instance of the MatchListItem prefab from Resources, parented
            // under the grid.
            GameObject prefab = Resources.Load("Prefabs/Lobby/Match/MatchListItem") as GameObject;
            var item = NGUITools.AddChild(Grid.gameObject, prefab);
            var script = item.GetComponent<MatchItemObject>();
            script.SetMatchInfo(match);
        }


		void DragRelease()
		{
			float y = Scroll.transform.localPosition.y;

			// A release at or above the origin does nothing, and a pull shallower than 30 units is
			// left to spring back.
			if (y >= 0f)
			{
				return;
			}

			if (y <= RELOADTIP_DRAG_UBOUND)
			{
				// 取消回弹效果，否则Reloading 时刷新提示会有飙动...
				Scroll.DisableSpring();
				// Disabling the view blocks further drags until Render re-enables it, while Update
				// keeps the view pinned as long as Reloading is set.
				Scroll.enabled = false;

				// 启用刷新提示字符串
				SetReloadingTip();

				// 加载配置
				Panel.ReloadConfig();
			}
		}

		void SetReloadingTip()
		{
			Reloading = true;
			ReloadTipText.alpha = 1f;
			ReloadTipText.text = "正在加载中，请稍候…";
		}

		void ClearReloadingTip()
		{
			Reloading = false;
			ReloadTipText.alpha = 0f;
			ReloadTipText.text = "下拉刷新";
		}
    }
}
