/*
 * Keeps a per-series snapshot of match state: fees, status, start time, player counts and alert
 * times. FetchOlympicVolatile refreshes it by sending a series-list request for the configured
 * overall match id and handling the reply in a time-limited message handler. Each fetch queues its
 * callbacks in a shared list. A successful reply rebuilds Value from the series that also appear
 * in the match config, raises OnUpdated, then runs the queued success callbacks. A failed result
 * or a timeout runs the queued failure callbacks instead, and each of these three paths then
 * empties the queue.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Config.Match;
using Config.Sequence;
using Apollo;

namespace Olympic
{
	public static class VolatileProvider
	{
		/// <summary>
		/// Starts with an empty handler so the success path can raise it without a null check even
		/// when nobody has subscribed.
		/// </summary>
		public static event Action OnUpdated = () => { };
		/// <summary>
		/// Cleared on every reply that finds the config, then refilled only when the result id is
		/// 0. Only series that match an entry in the config's OlympicMatch are added, keyed by
		/// series id.
		/// </summary>
		public static Dictionary<int, Volatile> Value = new Dictionary<int, Volatile>();
		/// <summary>
		/// One entry per FetchOlympicVolatile call, shared across overlapping fetches; the next
		/// reply or timeout settles and clears every entry queued so far.
		/// </summary>
		private static List<TimeCallbackPair> Callbacks = new List<TimeCallbackPair>(32);
		/// <summary>
		/// Set at the start of every reply, including failed results, before the config is checked.
		/// </summary>
		public static DateTime LastUpdated { get; private set; }

		/// <summary>
		/// Returns null when the last successful reply held no entry for the series.
		/// </summary>
		public static Volatile Get(int seriesId)
		{
			return Value.ContainsKey(seriesId) ? Value[seriesId] : null;
		}
		#region Constant

		const string LOG_PREFIX = "Olympic volatile provider: ";
		/// <summary>
		/// Seconds; used both as the handler time limit (cast to 5) and as the maximum age of a
		/// queued success callback.
		/// </summary>
		private const float FETCH_TIMEOUT = 5f;

		/// <summary>
		/// Time holds UnityEngine.Time.unscaledTime at enqueue and is compared against the reply
		/// time to drop stale success callbacks.
		/// </summary>
		struct TimeCallbackPair
		{
			public int UniqueId;
			public float Time;
			public Action Callback;
			public Action OnFail;
		}
		#endregion

		#region Fetch Volatile
		/// <summary>
		/// When the config root or the overall match id is missing, neither callback is invoked;
		/// the call only logs and returns. Any exception while reading the nested id aborts the
		/// fetch the same way.
		/// </summary>
		public static void FetchOlympicVolatile(Action onSuccess, Action onFailure = null)
		{
			var matchConfig = ConfigProvider.Instance.GetConfig<Root>();
			if (matchConfig == null)
			{
				Logger.Log(LOG_PREFIX + "Match config root NOT FOUND.");
				return;
			}

			int overallMatchId;
			try
			{
				overallMatchId = matchConfig.OlympicSettings.OverallMatchId.Value;
			}
			catch (Exception exc)
			{
				Logger.Log(LOG_PREFIX + "Improper or missing overall match id ({0}).", exc.Message);
				return;
			}

			// The handler and the callback entry are both set up before the request goes out
			// below.
			TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.RspFetchSeriesList>(TSDKMessage.TSDKToUnity.OnNotifyMatchSeries,
				(int ILen, TSDKMessage.RspFetchSeriesList message) =>
			{
				LastUpdated = DateTime.Now;
				var matchConfigRoot = ConfigProvider.Instance.GetConfig<Root>();
				if (matchConfigRoot == null) return;
				// Cleared before the result id is checked, so a failed reply leaves Value empty.
				Value.Clear();
				if (message.nResultID == 0)
				{
					for (int index = 0; index < message.nSeriesListLen; index++)
					{
						var series = message.astSeriesList[index];
						var game = series.stCurGame;

						MatchItem matchConfigMatchItem = null;
						int seriesId = -1;
						// Linear search of the config for this series; series absent from the
						// config are skipped entirely.
						for (int matchConfigIndex = 0; matchConfigIndex < matchConfigRoot.OlympicMatch.Length; matchConfigIndex++)
						{
							if (matchConfigRoot.OlympicMatch[matchConfigIndex].SeriesId.Value == series.iId)
							{
								matchConfigMatchItem = matchConfigRoot.OlympicMatch[matchConfigIndex];
								seriesId = series.iId;
								break;
							}
						}

						if (matchConfigMatchItem == null)
						{
							continue;
						}

						var volatileItem = new Volatile
						{
							seriesId = seriesId
						};
						for (int tIndex = 0; tIndex < series.nTicketLen; tIndex++)
						{
							var ticket = series.astTicket[tIndex];
							// Type 0 sets the diamond cost, 1 the ticket count and id, and 2 the
							// bean cost. Other types are ignored, and a later ticket of the same
							// type overwrites an earlier one.
							switch (ticket.iType)
							{
								case 0:
									volatileItem.Fee.DiamondNum = ticket.iNum;
									break;
								case 1:
									volatileItem.Fee.TicketNum = ticket.iNum;
									volatileItem.Fee.TicketID = ticket.iId;
									break;
								case 2:
									volatileItem.Fee.BeanNum = ticket.iNum;
									break;
							}
						}

						// When tickets are present, totals become per-ticket amounts by integer
						// division: BeanNum 100 with TicketNum 3 gives 33.
						if (volatileItem.Fee.TicketNum > 0)
						{
							if (volatileItem.Fee.BeanNum > 0) volatileItem.Fee.BeanNum /= volatileItem.Fee.TicketNum;
							if (volatileItem.Fee.DiamondNum > 0) volatileItem.Fee.DiamondNum /= volatileItem.Fee.TicketNum;
						}

						volatileItem.Joined = game.iIsAlreadyJoin == 1;
						volatileItem.Status = (Status)game.iStatus;
						volatileItem.SetStartTime(game.iStartTime, series.iServerTimeStamp);
						volatileItem.GameID = game.iId;
						volatileItem.MinPlayer = series.iMinPlayer;
						volatileItem.EnterCountdown = series.iJoinCountdownTime;
						volatileItem.StartSoonCountdown = series.iStartCountdownTime;
						volatileItem.CurrentJoinedCount = game.iPlayerNum;

						// The alert list is shared by all series in the reply and searched per
						// series id.
						volatileItem.StartSoonAlerts = GetAlertsFromAlertConfigList(message.astAlertConfigList, message.nAlertConfigListLen, seriesId);
						Value.Add(seriesId, volatileItem);
					}

					OnUpdated();

					// Unscaled time keeps the age check independent of Time.timeScale.
					var time = UnityEngine.Time.unscaledTime;

					for (int i = 0; i < Callbacks.Count; i++)
					{
						// Entries older than FETCH_TIMEOUT get no call. One queued at 10.0 and
						// answered at 15.8 is 5.8 old, which is over 5, so it is skipped. It is
						// still cleared below and never gets OnFail either.
						if (time - Callbacks[i].Time <= FETCH_TIMEOUT)
						{
							Callbacks[i].Callback();
						}
					}
					Callbacks.Clear();
				}
				else
				{
					Logger.Log(LOG_PREFIX + "Series List Failure ({0})", message.nResultID);
					// Failure callbacks are optional; null ones are skipped.
					for (int i = 0; i < Callbacks.Count; i++)
					{
						if (Callbacks[i].OnFail != null)
						{
							Callbacks[i].OnFail();
						}
					}
					Callbacks.Clear();
				}

			}, () =>
			{
				// The timeout path runs the same failure callbacks as a non-zero result id.
				Logger.Log(LOG_PREFIX + "fetch series list failed.");
				for (int i = 0; i < Callbacks.Count; i++)
				{
					if (Callbacks[i].OnFail != null)
					{
						Callbacks[i].OnFail();
					}
				}
				Callbacks.Clear();
			}, (int)FETCH_TIMEOUT);

			Callbacks.Add(new TimeCallbackPair()
			{
				UniqueId = TSDKWrapper.NextUniqueID,
				Time = UnityEngine.Time.unscaledTime,
				Callback = onSuccess,
				OnFail = onFailure
			});

			var req = new TSDKMessage.ReqFetchSeriesList
			{
				cmdId = (int)TSDKMessage.UnityToTSDK.ReqFetchMatchSeriesConfig,
				iSeriesId = 0,
				nMatchId = overallMatchId
			};

			TSDKWrapper.Instance.OnTSDKMessage(req);
		}

		/// <summary>
		/// Takes the first entry for the series, keeps the comma-separated parts that parse as
		/// integers, and sorts them largest first: "60,300,x" gives [300, 60]. With no matching
		/// entry it returns an empty array.
		/// </summary>
		private static int[] GetAlertsFromAlertConfigList(TSDKMessage.CTAlertConfigInfo[] alertConfigList, int listLength, int seriesId)
		{
			for (int i = 0; i < listLength; i++)
			{
				var item = alertConfigList[i];
				if (item.iSeries_id == seriesId)
				{
					var alertTimeString = TSDKWrapper.GetString(item.szAlertConfigStr, 0);
					var splittedTimeStrings = alertTimeString.Split(',');
					var resultList = new List<int>();
					for (int tIndex = 0; tIndex < splittedTimeStrings.Length; tIndex++)
					{
						int value;
						var success = Int32.TryParse(splittedTimeStrings[tIndex], out value);
						if (success)
						{
							resultList.Add(value);
						}
					}

					var result = resultList.ToArray();
					Array.Sort(result, (x, y) =>
					{
						return -x.CompareTo(y);//From big to small
					});

					return result;
				}
			}
			return new int[0];
		}
		#endregion
	}
}
