/*
 * Renders one match entry in the lobby list, choosing the challenge or Olympic layout and filling
 * in icon, name, start time, player-count rule, info box and online count from a MatchItem.
 * SetMatchInfo must run first, because it stores the ID, type and item that every later refresh
 * reads. Challenge entries get their online count from SceneOnlineNum events that carry their own
 * ID. Olympic entries read Olympic.VolatileProvider whenever UpdateOlympicVolatileInfo is called,
 * and that call also restarts a coroutine that redraws the start time as a date or as a minute
 * countdown. The subscription made in Awake is removed, and coroutines stopped, in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using Config.Match;
using System.ComponentModel;

namespace Lobby.Match
{
	public class MatchItemObject : MonoBehaviour
	{
		/// 奥运赛易变时间信息自动刷新时间，单位秒
		const int OLYMPIC_STARTTIME_REFRESH_INTERVAL = 30;

		/// 奥运赛易变时间信息自动刷新失效时间，单位秒
		const int OLYMPIC_VOLATILE_OBSOLETE_TIME = 20;

		[Header("指定脚本所对应的 UI 元素")]
		public UIElements Elements;

		[HideInInspector]
		public System.Nullable<uint> ID { get; private set; }
		public MatchType type { get; private set; }
		public Config.Match.MatchItem item { get; private set; }

		/// <summary>
		/// Copied from SignupLimit only when it is present; otherwise both keep their earlier
		/// values, which start at 0.
		/// </summary>
		public int minBean { get; private set; }
		public int maxBean { get; private set; }


		/// 渲染赛事信息
		/// <remarks>
		/// 本方法中包括数据的渲染，也包括相关监听器的设置与初始化（如奥运赛的时间倒计时）。
		/// </remarks>
		/// <param name="item"></param>
		public void SetMatchInfo(Config.Match.MatchItem item)
		{
			ID = item.ID;
			type = item.Type;
			this.item = item;

			// The type and item fields must be stored before these calls, because SetInfoBox,
			// SetInitialOnlineNum and the Olympic branches of SetMatchTime and SetMinPlayerCount
			// read the fields rather than their parameters.
			SetStyle(item.Type);
			SetIcon(item.Icon);

			// 易变数据
			SetName(item.Name);
			// For Olympic items these look up VolatileProvider data by item.SeriesId, so SeriesId
			// must hold a value; with no volatile record yet, the labels stay empty until
			// UpdateOlympicVolatileInfo runs.
			SetMatchTime(item.Type);
			SetMinPlayerCount(item.Type);
			// Challenge items must carry BeanPerScore and SignupLimit, since SetInfoBox reads both
			// without checking them.
			SetInfoBox();

			if (item.SignupLimit != null)
			{
				minBean = item.SignupLimit.MinBean;
				maxBean = item.SignupLimit.MaxBean;
			}
			SetInitialOnlineNum();
		}


		/// 更新赛事的在线人数
		private void OnOnlineNumRefreshed(uint id, int value)
		{
			// Events for every match arrive here; only a challenge entry whose ID equals the
			// event's id updates its label.
			if (type == MatchType.Challenge && ID == id)
			{
				SetOnline(value);
			}
		}


		/// 更新奥运赛的易变信息
		public void UpdateOlympicVolatileInfo()
		{
			// Other match types ignore this call. It re-reads the volatile data, stops any running
			// countdown and starts a new one, so only one coroutine writes the start-time labels.
			if (type == MatchType.Olympic)
			{
				SetMatchTime(type);
				SetMinPlayerCount(type);
				SetInitialOnlineNum();

				if (OlympicStartTimeCountdown_Refresh != null)
				{
					StopCoroutine(OlympicStartTimeCountdown_Refresh);
				}
				OlympicStartTimeCountdown_Refresh = StartCoroutine(Coroutine_OlympicStartTimeCountdown_Refresh());
			}
		}

		Coroutine OlympicStartTimeCountdown_Refresh = null;
		IEnumerator Coroutine_OlympicStartTimeCountdown_Refresh()
		{
            // The start time is read once per run, so a new start time only shows after
            // UpdateOlympicVolatileInfo restarts the coroutine; with no volatile record the
            // coroutine ends at once.
            var v = Olympic.VolatileProvider.Get(item.SeriesId.Value);
            if (v == null)
			{
				yield break;
			}
			DateTime start = v.StartTime;

			while (true)
			{
				DateTime now = DateTime.Now;
				TimeSpan timespan = start - now;

				// 1 小时以上为一般显示
				if (timespan.TotalHours >= 1)
				{
					// One hour or more before the start, the date-style box shows HH:mm with 今天 on
					// the same calendar day or M月d日 otherwise. It is redrawn every 30 seconds, so
					// the switch to the countdown can come up to 30 seconds after the one-hour
					// mark.
					Elements.OlympicStyle.StartTimeNormal.Container.SetActive(true);
					Elements.OlympicStyle.StartTimeCountdown.Container.SetActive(false);

					Elements.OlympicStyle.StartTimeNormal.Time.text = start.ToString("HH:mm");
					if (now.Day == start.Day && now.Month == start.Month && now.Year == start.Year)
					{
						Elements.OlympicStyle.StartTimeNormal.Description.text = "今天";
					}
					else
					{
						Elements.OlympicStyle.StartTimeNormal.Description.text = start.ToString("M月d日");
					}

					yield return new WaitForSeconds(OLYMPIC_STARTTIME_REFRESH_INTERVAL);
				}
				else
				{
					// 1 小时内指定倒计时显示
					Elements.OlympicStyle.StartTimeNormal.Container.SetActive(false);
					// Under one hour, Minutes and Seconds cover the whole remaining time, so 5 min
					// 30 s left shows 05:30 and is redrawn every second; once the start has
					// passed, both read 00.
					Elements.OlympicStyle.StartTimeCountdown.Container.SetActive(true);

					bool started = timespan.TotalMilliseconds <= 0;
                    int min = started ? 0 : timespan.Minutes;
					int sec = started ? 0 : timespan.Seconds;

					Elements.OlympicStyle.StartTimeCountdown.Minute.text = min.ToString("D2");
					Elements.OlympicStyle.StartTimeCountdown.Second.text = sec.ToString("D2");


					// 倒数时间到后，要停止倒数。此时策略为轮询
					if (started)
					{
						// After the start, each one-second tick requests a fetch whenever the
						// provider's last update is 20 seconds old or more.
						TimeSpan last_update_passed = now - Olympic.VolatileProvider.LastUpdated;

						if (last_update_passed.TotalSeconds >= OLYMPIC_VOLATILE_OBSOLETE_TIME)
						{
							Olympic.VolatileProvider.FetchOlympicVolatile(() => { }, null);
						}
					}


					yield return new WaitForSeconds(1);
				}

			}// while
		}// Coroutine


		/// 设置总人数数字
		void SetInitialOnlineNum()
		{
			// Stays null unless a positive count is found; null compares false with > 0, so
			// missing data and a zero count both hide the online label and icon.
			int? onlineNum = null;
			if (type == MatchType.Challenge && ID != null)
			{
				onlineNum = SceneOnlineNum.GetOnlineNumber(ID.Value);
			}
			else if (type == MatchType.Olympic)
			{
				var o = Olympic.VolatileProvider.Get(item.SeriesId.Value);
				if (o != null && o.CurrentJoinedCount > 0)
				{
					onlineNum = o.CurrentJoinedCount;
				}
			}
			
			if (onlineNum > 0)
			{
				SetOnline(onlineNum.Value);
			}
			else
			{
				HideOnline();
			}
		}


		void Awake()
		{
			// Removed again in OnDestroy, so a destroyed entry receives no more count updates.
			SceneOnlineNum.OnOnlineNumberUpdate += OnOnlineNumRefreshed;
		}


		void OnDestroy()
		{
			SceneOnlineNum.OnOnlineNumberUpdate -= OnOnlineNumRefreshed;
			Olympic.VolatileProvider.OnUpdated -= UpdateOlympicVolatileInfo;
			StopAllCoroutines();
		}


		public void ShowDetails()
		{
			// Only valid after SetMatchInfo has set ID.
			if (ID == null)
			{
				throw new InvalidOperationException("id is null");
			}

			MatchDetailsPanel.ShowMatchDetails(ID.Value, this);
		}



		/// 设置赛制组件
		void SetStyle(MatchType type)
		{
			// Both layouts are hidden first, so an unknown type leaves neither visible.
			Elements.ChallengeStyle.Container.SetActive(false);
			Elements.OlympicStyle.Container.SetActive(false);

			switch (type)
			{
				case MatchType.Challenge:
					Elements.ChallengeStyle.Container.SetActive(true);
					break;
				case MatchType.Olympic:
					Elements.OlympicStyle.Container.SetActive(true);
					break;
				default:
					break;
			}
		}


		/// 设置图标
		void SetIcon(Config.Match.Icon icon)
		{
			// A null icon falls back to the built-in bean sprite.
			if (icon != null)
			{
				SetIcon(icon.Type, icon.Name);
			}
			else
			{
				SetIcon();
			}
		}

		/// 设置图标
		/// <remarks>
		/// 本方法是 <see cref="SetIcon(Config.Match.Icon)"/> 方法的具体实现之一
		/// </remarks>
		void SetIcon(string type, string value)
		{
			// Both icon widgets are hidden before one is re-enabled. The type is matched
			// case-insensitively, and an unknown type falls back to built-in bean, which matches
			// on the second pass, so the recursion ends.
			NGUITools.SetActive(Elements.IconBuiltin.gameObject, false);
			NGUITools.SetActive(Elements.IconCustom.gameObject, false);

			switch (type.ToLower())
			{
				case "built-in"://内建图标
					SetBuiltinIcon(value);
					break;
				case "url":
					SetUrlIcon(value);
					break;
				default:
					SetIcon();
					break;
			} // switch (type.ToLower())
		}

		/// 设置内建图标
		/// <remarks>
		/// 本方法是 <see cref="SetIcon(Config.Match.Icon)"/> 方法的具体实现之一
		/// </remarks>
		void SetBuiltinIcon(string spritename)
		{
			NGUITools.SetActive(Elements.IconBuiltin.gameObject, true);

			// Only bean and diamond are known; any other name falls back to the bean sprite.
			switch (spritename)
			{
				case "bean":
					Elements.IconBuiltin.spriteName = "list_icon_bean";
					break;
				case "diamond":
					Elements.IconBuiltin.spriteName = "list_icon_diamond";
					break;
				default:
					SetIcon();
					break;
			}
		}

		/// 设置URL图标（自定义图标）
		void SetUrlIcon(string url)
		{
			NGUITools.SetActive(Elements.IconCustom.gameObject, true);
			ImageProvider.Instance.SetRemoteImage (Elements.IconCustom, url);
		}

		/// 设置默认图标
		void SetIcon()
		{
			SetIcon("built-in", "bean");
		}


		/// 设置赛事名称
		void SetName(string name)
		{
			Elements.Name.text = name;
		}


        /// 设置赛事在线人数
        void SetOnline(int online)
        {
            ShowOnline();
            Elements.Online.text = online.ToString();
        }

		void ShowOnline()
		{
			NGUITools.SetActive(Elements.Online.gameObject, true);
			NGUITools.SetActive(Elements.OnlineIcon.gameObject, true);
		}

		void HideOnline()
		{
			NGUITools.SetActive(Elements.Online.gameObject, false);
			NGUITools.SetActive(Elements.OnlineIcon.gameObject, false);
		}


		/// 设置开赛时间
		void SetMatchTime(MatchType type)
		{
			if (type == MatchType.Challenge)
			{
				Elements.ChallengeStyle.MatchTime.text = "随时开赛";
			}
			else if (type == MatchType.Olympic)
			{
                var o = Olympic.VolatileProvider.Get(item.SeriesId.Value);
				// The is-test also fails for a missing record, leaving the label empty.
				Elements.OlympicStyle.InfoBox.Top.text = (o is Olympic.Volatile) ? o.StartTime_Accurate.ToString("M月d日 HH:mm") : "";
			}
		}


		/// 设置开赛人数条件
		void SetMinPlayerCount(MatchType type)
		{
			string playercount = string.Empty;

			if (type == MatchType.Challenge)
			{
				// Challenge text uses the static PlayerCount.Min from the item, while Olympic text
				// uses MinPlayer from the volatile record.
				playercount = String.Format("满 {0} 人开", item.PlayerCount.Min);
				Elements.ChallengeStyle.MinPlayerCount.text = playercount;
			}
			else if (type == MatchType.Olympic)
			{
                var o = Olympic.VolatileProvider.Get(item.SeriesId.Value);
				Elements.OlympicStyle.InfoBox.Bottom.text = (o is Olympic.Volatile) ? string.Format("满 {0} 人开", o.MinPlayer) : "";
			}
		}// void SetMinPlayerCount(MatchType type)


		/// 设置信息框
		/// <remarks>
		/// 挑战赛的信息框包裹底分信息和欢乐豆限制信息
		/// </remarks>
		void SetInfoBox()
		{
			if (type == MatchType.Challenge)
			{
                // infobox
				NGUITools.SetActive(Elements.ChallengeStyle.InfoBox, true);

                // difen
				SetDifen(item.BeanPerScore.Value);

                // beanlimit
				SetBeanLimit(item.SignupLimit.MinBean, item.SignupLimit.MaxBean);
			}
			else if (type == MatchType.Olympic)
			{
                var o = Olympic.VolatileProvider.Get(item.SeriesId.Value);
                // The Olympic info box is shown only while volatile data exists for the series.
                Elements.OlympicStyle.InfoBox.Container.SetActive(o is Olympic.Volatile);
			}
		}// void SetInfoBox()


		/// 设置底分
		/// <remarks>
		/// 只有挑战赛有底分
		/// </remarks>
		void SetDifen(int difen)
		{
			if (type == MatchType.Challenge)
			{
				Elements.ChallengeStyle.Difen.text = String.Format("底分 {0}", difen);
			}
		}// void SetDifen(int difen)


		/// 设置入场豆子数限制
		/// <param name="min">豆子数的最小值。如果该值小于等于 0，则解释为无下限</param>
		/// <param name="max">豆子数的最大值。如果该值小于等于 0，则解释为无上限</param>
		void SetBeanLimit(int min, int max)
		{
			if (type == MatchType.Challenge)
			{
				string limittext;

				// A non-positive bound means no limit. For example, min 0 and max 50000 give
				// 5万豆以下, min 1000 and max 100000 give 1千-10万豆, and both 0 give 欢乐豆不限制.
				if (min <= 0 && max > 0)
				{
					limittext = String.Format("{0}豆以下", NumberToText(max));
				}
				else if (min > 0 && max <= 0)
				{
					limittext = String.Format("{0}豆以上", NumberToText(min));
				}
				else if (min <= 0 && max <= 0)
				{
					limittext = "欢乐豆不限制";
				}
				else
				{
					// With both bounds positive, a min above max throws ArgumentException before
					// the label changes.
					if (min > max)
					{
						throw new ArgumentException("min is less than max");
					}

					limittext = String.Format("{0}-{1}豆", NumberToText(min), NumberToText(max));
				}

				Elements.ChallengeStyle.BeanLimit.text = limittext;
			}// if
		}// void SetBeanLimit(int min, int max)


		/// 将数字的大数转换成文本表示
		/// <remarks>
		/// 例如将 10000 转换成 1万，将 1500 转换成 1千5百
		/// </remarks>
		string NumberToText(int num)
		{
			// Values from 1e5 up are truncated to whole 万 or 亿, so 150000 and 155000 both give 15万
			// and 300000000 gives 3亿.
			if (num >= 1e8) { return string.Format("{0}亿", num / 100000000); }
			else if (num >= 1e5) { return string.Format("{0}万", num / 10000); }

			else if (num >= 1e4 && num % 1e3 == 0)
			{
				// From 1e4 below 1e5, exact thousands split into 万 and 千 digits: 10000 gives 1万
				// and 25000 gives 2万5千, while 12345 matches no branch and prints as digits.
				if ((num / 1e3) % 10 == 0)
				{
					return string.Format("{0}万", (int)(num / 1e4) % 10);
				}
				else
				{
					return string.Format("{0}万{1}千", (int)(num / 1e4) % 10, (int)(num / 1e3) % 10);
				}
			}
			else if (num >= 1e3 && num % 100 == 0)
			{
				// From 1e3, exact hundreds split into 千 and 百 digits: 1500 gives 1千5百 and 3000
				// gives 3千; anything else, negatives included, prints plain digits.
				if ((num / 1e2) % 10 == 0)
				{
					return string.Format("{0}千", (int)(num / 1e3) % 10);
				}
				else
				{
					return string.Format("{0}千{1}百", (int)(num / 1e3) % 10, (int)(num / 1e2) % 10);
				}
			}
			else
			{
				return num.ToString();
			}
		}// string NumberToText(int num)


		#region 子类

		/// <summary>
		/// Serializable, so Unity shows these nested reference groups in the inspector for wiring.
		/// </summary>
		[Serializable]
		public class UIElements
		{
			[Header("图标 - 内建图标")]
			public UISprite IconBuiltin;

			[Header("图标 - 自定义（URL下载）图标")]
			public UITexture IconCustom;

			[Header("赛事名称")]
			public UILabel Name;

			[Header("在线人数")]
			public UILabel Online;

			[Header("在线人数小图标")]
			public UISprite OnlineIcon;

			[Header("挑战赛的 UI 元素及容器")]
			public ElementsForChallengeStyle ChallengeStyle;

			[Header("挑战赛的 UI 元素及容器")]
			public ElementsForOlympicStyle OlympicStyle;


			[Serializable]
			public class ElementsForChallengeStyle
			{
				[Header("容器")]
				public GameObject Container;

				[Header("开赛时间")]
				public UILabel MatchTime;

				[Header("开赛人数")]
				public UILabel MinPlayerCount;

				[Header("右侧（包裹底分和欢乐豆限制）的信息框")]
				public GameObject InfoBox;

				[Header("底分")]
				public UILabel Difen;

				[Header("欢乐豆限制")]
				public UILabel BeanLimit;
			}


			[Serializable]
			public class ElementsForOlympicStyle
			{
				[Header("容器")]
				public GameObject Container;

				[Header("左侧（双排）文字框")]
				public ElementsForInfoBox InfoBox;

				[Header("一般（信息框式）的开赛时间")]
				public ElementsForStartTimeNormal StartTimeNormal;

				[Header("即将开赛（倒计时牌式）的开赛时间")]
				public ElementsForStartTimeCountdown StartTimeCountdown;

				[Serializable]
				public class ElementsForInfoBox
				{
					[Header("容器")]
					public GameObject Container;

					[Header("顶上文本")]
					public UILabel Top;

					[Header("底端文本")]
					public UILabel Bottom;
				}


				[Serializable]
				public class ElementsForStartTimeNormal
				{
					[Header("容器")]
					public GameObject Container;
					[Header("描述")]
					public UILabel Description;
					[Header("时间")]
					public UILabel Time;
				}


				[Serializable]
				public class ElementsForStartTimeCountdown
				{
					[Header("容器")]
					public GameObject Container;
					[Header("分钟数")]
					public UILabel Minute;
					[Header("秒数")]
					public UILabel Second;
				}

			} // class ElementsForOlympicStyle
		}// class UIElements
		#endregion
	}
}// namespace
