/*
 * Renders one bag entry as either a tool row or a ticket row, and handles the ticket row's signup
 * button. Set hides both layouts, then fills the one that matches the item's type, using the
 * available-item table from Data. Ticket rows also subscribe to
 * Olympic.VolatileProvider.OnUpdated, so their button and description are rebuilt from the current
 * series data whenever it changes, and OnDestroy removes that handler. SetTicketSignupButtonStyle
 * stores the matching series ID in OlympicSeriesIDForTicket, and the click handler later reads it
 * to find the match config and open the signup view.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace MyBag
{
	public class MyBagItemObject : MonoBehaviour
	{
		/// <summary>
		/// Sprite shared by both layouts; SetToolStyle and SetTicketStyle each overwrite its
		/// spriteName.
		/// </summary>
		public UISprite IconBuiltin;
		/// <summary>
		/// Divider that MyBagItemZone hides on the first row it adds.
		/// </summary>
		public GameObject Separator;

		/// <summary>
		/// Inspector-assigned references for the tool layout; HideAllStyles and SetToolStyle toggle
		/// Whole as one unit.
		/// </summary>
		[Serializable]
		public class ToolStyle
		{
			public GameObject Whole;
			public UILabel Name;
			public UILabel Time;
		}
		public ToolStyle ToolStyleElem;

		/// <summary>
		/// Inspector-assigned references for the ticket layout; SetTicketSignupButtonStyle shows or
		/// hides SignupButton, and a failed signup click hides it after its alert.
		/// </summary>
		[Serializable]
		public class TicketStyle
		{
			public GameObject Whole;
			public UILabel Name;
			public UILabel Description;
			public UIButton SignupButton;
		}
		public TicketStyle TicketStyleElem;

		/// <summary>
		/// Last item passed to Set; the click handler and the volatile-update handler both read it,
		/// so Set has to run before either of them.
		/// </summary>
		private Item item;
		/// <summary>
		/// Stays null unless the last button pass found a series whose fee takes this ticket and
		/// whose ticket count the held count covers. With several matches, the scan stops on the
		/// first one that is unjoined and open; otherwise it keeps the last match.
		/// </summary>
		private int? OlympicSeriesIDForTicket = null; // A ticket item may has multiple able OlympicSeriesID

		public void Set(Item item)
		{
			var allTools = Data.AllAvailableItems(global::Item.Type.Tool);
			var allTickets = Data.AllAvailableItems(global::Item.Type.Ticket);

			this.item = item;

			// Both layouts are hidden first so a reused object never shows both; a type other than
			// Tool or Ticket leaves every layout hidden.
			this.HideAllStyles();
			switch (item.Type)
			{
				case global::Item.Type.Tool:
					SetToolStyle(item, allTools);
					break;
				case global::Item.Type.Ticket:
					SetTicketStyle(item, allTickets);
					// The handler re-reads this.item, so updates always apply to the item from the
					// latest Set.
					Olympic.VolatileProvider.OnUpdated += this.UpdateTicketVolatileElements;
					break;
			}
		}

		public void HideSeparator()
		{
			this.Separator.SetActive(false);
		}

		/// <summary>
		/// Rejects expired tickets. Otherwise it opens a signup view only when the stored series
		/// has a config entry and is unjoined and open; every other path ends in an alert.
		/// </summary>
		public void OnClick_TicketSignupButton()
		{
			// If ticket already expired, return
			if (!item.NeverExpires && item.ValidUntil < System.DateTime.Now)
			{
				// The expiry moment is formatted as month, day and 24-hour time.
				var t = string.Format("对不起，这张门票已经在 {0} 过期。", item.ValidUntil.ToString("M月d日 HH:mm"));
				// Dismissing the alert calls Data.Refresh so the bag data is reloaded.
				Alert.ShowAlert(t, () => {
					Data.Refresh(null, null);
				}, null, AlertType.NORMAL);
				return;
			}

			var switchToOlympic = false;
			// A null series ID means the button pass found no fee match, so control falls through
			// to the no-match alert.
			if (OlympicSeriesIDForTicket != null)
			{
				var matchConfigRoot = ConfigProvider.Instance.GetConfig<Config.Match.Root>();
				Config.Match.MatchItem matchItem = null;
				// Linear scan of the configured Olympic matches; entries without a SeriesId are
				// skipped, and the first entry whose ID matches wins.
				for (int i = 0; i < matchConfigRoot.OlympicMatch.Length; ++i)
				{
					if (matchConfigRoot.OlympicMatch[i].SeriesId != null &&
						matchConfigRoot.OlympicMatch[i].SeriesId.Value == OlympicSeriesIDForTicket.Value)
					{
						matchItem = matchConfigRoot.OlympicMatch[i];
						break;
					}
				}

				if (matchItem != null)
				{
					var volatile_ = Olympic.VolatileProvider.Get(OlympicSeriesIDForTicket.Value);
					// Joined and status are checked again against current provider data, since
					// they may have changed after the button was shown.
					if (volatile_ != null && volatile_.Joined == false)
					{
						if (volatile_.Status == Olympic.Status.OpenForSignup ||
							volatile_.Status == Olympic.Status.OpenForEnter)
						{
							switchToOlympic = true;
							// The signup view is added as a child of this row and handed the
							// matched config entry.
							var signupObj = NGUITools.AddChild<Lobby.Match.OlympicSignup>(this.gameObject);
							signupObj.Invoke(matchItem);
						}
					}
				}
			}

			// Reached when the config entry or the volatile data is missing, or when the series is
			// joined or closed; the button is hidden once the alert is dismissed.
			if (switchToOlympic == false)
			{
				Alert.ShowAlert("对不起，这张门票暂时没有比赛可以报名。", () => {
					TicketStyleElem.SignupButton.gameObject.SetActive(false);
				}, null, AlertType.NORMAL);
			}
		}

		/// <summary>
		/// Removing a handler that was never added is a no-op in C#, so this also runs for tool
		/// rows.
		/// </summary>
		void OnDestroy()
		{
			Olympic.VolatileProvider.OnUpdated -= this.UpdateTicketVolatileElements;
		}

		private void HideAllStyles()
		{
			this.ToolStyleElem.Whole.SetActive(false);
			this.TicketStyleElem.Whole.SetActive(false);
		}

		/// <summary>
		/// The name depends on whether the RememberCard type is "onetime". The time label shows the
		/// remaining count for "onetime" cards, the remaining time or an expired marker for
		/// "period" cards, and nothing for other types or unknown items.
		/// </summary>
		private void SetToolStyle(Item item, Dictionary<int, CfgAvailableItem> allTools)
		{
			this.ToolStyleElem.Whole.SetActive(true);


			// An item ID missing from the available-item table leaves tool null, which the null
			// checks below cover.
			CfgAvailableItem tool;
			allTools.TryGetValue(item.ID, out tool);
			{
				if (tool != null && tool.RememberCard != null)
				{
					if (tool.RememberCard.Type == "onetime")
					{
						this.ToolStyleElem.Name.text = "一次性记牌器";
					}
					else
					{
						this.ToolStyleElem.Name.text = "记牌器";
					}
				}
				else
				{
					this.ToolStyleElem.Name.text = "游戏道具";
				}
			}

			{
				if (tool != null && tool.RememberCard != null)
				{
					if (tool.RememberCard.Type == "onetime")
					{
						this.ToolStyleElem.Time.text = string.Format("剩余{0}个", item.Count);
					}
					else if (tool.RememberCard.Type == "period")
					{
						// Example: a ValidUntil 26 hours ahead reads as 1 day 2 hours through
						// TimeSpanToText; a past ValidUntil makes the span negative and selects
						// the expired text.
						var remainTimespan = item.ValidUntil - System.DateTime.Now;
						if (remainTimespan.TotalMilliseconds > 0)
							this.ToolStyleElem.Time.text = "剩余" + TimeSpanToText(remainTimespan);
						else
							this.ToolStyleElem.Time.text = "已过期";
					}
					else
					{
						this.ToolStyleElem.Time.text = string.Empty;
					}
				}
				else
				{

					this.ToolStyleElem.Time.text = string.Empty;
				}
			}


			// Every tool gets the same remember-card icon, whatever its config says.
			this.IconBuiltin.spriteName = "icon_remember_card";
		}

		/// <summary>
		/// Runs on every provider update and once from SetTicketStyle, so the button and
		/// description always reflect the current series data.
		/// </summary>
		private void UpdateTicketVolatileElements()
		{
			SetTicketSignupButtonStyle(this.item);
			SetTicketDescriptionLabelText(this.item);
		}

		/// <summary>
		/// An unknown ticket ID falls back to a name built from the ID; for example, ID 7 gives
		/// 门票#7.
		/// </summary>
		private void SetTicketStyle(Item item, Dictionary<int, CfgAvailableItem> allTickets)
		{
			this.TicketStyleElem.Whole.SetActive(true);

			CfgAvailableItem ticket;
			allTickets.TryGetValue(item.ID, out ticket);
			{
				if (ticket != null)
				{
					this.TicketStyleElem.Name.text = ticket.Name;
				}
				else
				{
					this.TicketStyleElem.Name.text = string.Format("门票#{0}", item.ID);
				}
			}

			// Runs once right away so the row is correct before any provider update arrives.
			UpdateTicketVolatileElements();

			var iconName = "icon_ticket_1";
			// Like the name above, this checks ticket for null. Unknown icon keys
			// keep the default sprite.
			if (ticket != null && ticket.Icon != null)
			{
				// Only the listed keys get a sprite, made by prefixing icon_; for example,
				// ticket_qbi becomes icon_ticket_qbi.
				switch (ticket.Icon)
				{
					case "ticket_1":
					case "ticket_2":
					case "ticket_3":
					case "ticket_4":
					case "ticket_qbi":
					case "ticket_huafei":
					case "ticket_shiwu":
					case "ticket_zuanshi":
						iconName = "icon_" + ticket.Icon;
						break;
				}
			}
			this.IconBuiltin.spriteName = iconName;
		}

		/// <summary>
		/// Resets the stored series and hides the button, then walks every series. A series matches
		/// when its fee needs at least one ticket of this ID and Count covers that fee; for
		/// example, Count 2 against a fee of 3 never matches. The button shows at the first match
		/// that is unjoined and open.
		/// </summary>
		private void SetTicketSignupButtonStyle(Item item)
		{
			OlympicSeriesIDForTicket = null;
			this.TicketStyleElem.SignupButton.gameObject.SetActive(false);

			var volatileDict = Olympic.VolatileProvider.Value;
			foreach (var kv in volatileDict)
			{
				var volatile_ = kv.Value;
				if (volatile_.Fee.TicketNum > 0 && // That series is matched a ticked item
					volatile_.Fee.TicketID == item.ID &&
					item.Count >= volatile_.Fee.TicketNum) // The ticket item has enough number
				{
					OlympicSeriesIDForTicket = kv.Key;
					if (volatile_.Joined == false) // The olympic series is not joined.
					{
						if (volatile_.Status == Olympic.Status.OpenForSignup ||
							volatile_.Status == Olympic.Status.OpenForEnter)
						{
							this.TicketStyleElem.SignupButton.gameObject.SetActive(true);
							break;
						}
					}
				}
			}
		}

		private void SetTicketDescriptionLabelText(Item item)
		{
			// [FE5900]…[-] is NGUI inline colour markup, so only the count is coloured.
			var descriptionPart1 = string.Format("[FE5900]{0}[-]张 ", item.Count);
			string descriptionPart2 = null;

			if (descriptionPart2 == null && !item.NeverExpires)
			{
				var remainTimespan = item.ValidUntil - System.DateTime.Now;
				if (remainTimespan.TotalMilliseconds < 0)
				{
					descriptionPart2 = "已过期";
				}
				else
				{
					descriptionPart2 = string.Format("{0}后过期", TimeSpanToText(remainTimespan));
				}
			}

			// Never-expiring tickets show the per-use cost instead. With several matching series,
			// the last one's fee wins; with none, only the count is shown.
			if (descriptionPart2 == null && item.NeverExpires)
			{
				var volatileDict = Olympic.VolatileProvider.Value;
				foreach (var kv in volatileDict)
				{
					var volatile_ = kv.Value;
					if (volatile_.Fee.TicketNum > 0 && // That series is matched a ticked item
						volatile_.Fee.TicketID == item.ID &&
						item.Count >= volatile_.Fee.TicketNum) // The ticket item has enough number
					{
						descriptionPart2 = string.Format("1次消耗{0}张", volatile_.Fee.TicketNum);
					}
				}
			}

			TicketStyleElem.Description.text = descriptionPart2 == null ? descriptionPart1 : descriptionPart1 + descriptionPart2;
		}

		/// <summary>
		/// Keeps at most two units: days plus whole hours at a day or more, otherwise only the
		/// largest whole unit. For example, 1 day 30 minutes gives 1天, 2 hours 50 minutes gives
		/// 2小时, and 45 seconds gives the less-than-a-minute text.
		/// </summary>
		private static string TimeSpanToText(TimeSpan ts)
		{
			// A negative span returns the time-up text before any unit is chosen.
			if (ts.TotalMilliseconds < 0)
			{
				return "时间已到";
			}

			if (ts.TotalDays >= 1)
			{
				string t = string.Format("{0}天", ts.Days);
				if (ts.Hours >= 1)
				{
					t += string.Format("{0}小时", ts.Hours);
				}
				return t;
			}
			else if (ts.TotalHours >= 1)
			{
				string t = string.Format("{0}小时", ts.Hours);
				return t;
			}
			else if (ts.TotalMinutes >= 1)
			{
				string t = string.Format("{0}分钟", ts.Minutes);
				return t;
			}
			else
			{
				return "少于一分钟";
			}
		}
	}
}
