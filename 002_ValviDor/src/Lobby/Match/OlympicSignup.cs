/*
 * Drives signing up for an Olympic match from a match config item. Invoke looks up the series'
 * volatile data, and ConfirmSignup checks privileges and the fee to pick a SignupUsing mode and
 * show a prompt. Only a confirmed prompt leads to DoSignup, which sends the join-game request. The
 * reply goes to onSuccess, which refetches volatile data, refreshes the balance that was spent and
 * shows the success alert. A failed reply goes to onFailure, which maps the result code to a
 * strategy and shows the matching alert, most of which end by destroying the OlympicSignup object
 * through DoDestroy.
 */
using System;
using MiniJSON;
using TSDKMessage;
using UnityEngine;

namespace Lobby.Match {
	public class OlympicSignup : MonoBehaviour 
	{
		/// <summary>
		/// Time limit passed to the join-game reply handler; when it lapses, onFailure gets
		/// Error.TIMEOUT.
		/// </summary>
		const int OLYMPIC_SIGNUP_TIMEOUT = 15;
		const string LOG_PREFIX = "Olympic, signup: ";

		/// <summary>
		/// The ordinal of each value is shown in the generic failure prompt, so TIMEOUT appears as
		/// (3); reordering the values changes the shown codes.
		/// </summary>
		public enum Error {
			NOT_SPECIFIED, RSP_FAILURE, NOT_FOUND, TIMEOUT, CONFIG_ROOT_MISSING
		}

		/// <summary>
		/// Chosen in ConfirmSignup and carried through DoSignup to onSuccess, where it decides
		/// which balance is refreshed and which fee text the success alert shows.
		/// </summary>
		public enum SignupUsing {
			NotSpecified, Free, Diamond, DiamondBuyTicket, Bean, BeanBuyTicket, Ticket
		}

		/// <summary>
		/// Does nothing when no volatile data exists for the item's series; otherwise the signup
		/// request is only sent from the confirm button of the prompt.
		/// </summary>
		public void Invoke(Config.Match.MatchItem item) {
			int seriesId = item.SeriesId.Value;
			Olympic.Volatile v = Olympic.VolatileProvider.Get(seriesId);
			if (v == null) {
				return;
			}
			ConfirmSignup(item, v, signupUsing => {
				DoSignup(item, v, signupUsing);
			});
		}

		/// <summary>
		/// Picks the signup mode from privileges, then the fee, then the ticket count in the bag,
		/// and builds exactly one prompt. Only prompts with askUser set get a confirm callback that
		/// passes the chosen mode to onSuccess; the others are plain notices.
		/// </summary>
		void ConfirmSignup(Config.Match.MatchItem item, Olympic.Volatile v, Action<SignupUsing> onSuccess) {
			SignupUsing signupUsing;
			string prompt;
			bool askUser;
			// Check privilege
			string promptOfPrivileged = string.Empty;
			bool passPrivilegeCheck = CheckPrivilege(item, ref promptOfPrivileged);
			if (!passPrivilegeCheck) {
				// Double braces survive string.Format as a literal {name} placeholder, which is
				// filled with the colored item name at the end.
				prompt = string.Format("您还不是{0}，暂时不能报名{{name}}！", promptOfPrivileged);
				askUser = false;
				signupUsing = SignupUsing.NotSpecified;
			}
			// Fee
			else if (v.Fee.TicketNum == 0 && v.Fee.BeanNum == 0 && v.Fee.DiamondNum == 0) {
				prompt = "确定免费报名{name}吗？";
				askUser = true;
				signupUsing = SignupUsing.Free;
			}
			else if (v.Fee.TicketNum == 0) {
				// No ticket is needed here: beans are preferred whenever BeanNum is positive, so a
				// fee that lists both beans and diamonds is charged in beans.
				if (v.Fee.BeanNum > 0) {
					prompt = string.Format("确定消耗{0}豆子报名{{name}}吗？", v.Fee.BeanNum);
					askUser = true;
					signupUsing = SignupUsing.Bean;
				}
				else {
					prompt = string.Format("确定消耗{0}钻石报名{{name}}吗？", v.Fee.DiamondNum);
					askUser = true;
					signupUsing = SignupUsing.Diamond;
				}
			}
			else {
				// Ticket-based fee: the bag count for TicketID is compared with TicketNum to
				// decide between spending tickets and buying them.
				int myTicketCount = MyBag.Data.Get(v.Fee.TicketID).Count;
				if (myTicketCount < v.Fee.TicketNum) {
					// Tickets are lacking and no currency price is set, so signup is impossible
					// and only a notice is shown, using the config's how-to text when it exists.
					if (v.Fee.BeanNum == 0 && v.Fee.DiamondNum == 0) {
						if (item.HowToGetIfTicketOnly != null) {
							prompt = string.Format("你没有{{name}}的门票，需要{0}才能获得门票哦！", item.HowToGetIfTicketOnly.Text);
						} else {
							prompt = "对不起，你没有{name}的门票。";
						}
						askUser = false;
						signupUsing = SignupUsing.NotSpecified;
					}
					else {
						Olympic.Purchase.PaymentMethod paymentMethod = v.Fee.BeanNum > 0 ?
							Olympic.Purchase.PaymentMethod.Bean : Olympic.Purchase.PaymentMethod.Diamond;
						int beanOrDiamondNum = paymentMethod == Olympic.Purchase.PaymentMethod.Bean ? v.Fee.BeanNum : v.Fee.DiamondNum;
						string unit = paymentMethod == Olympic.Purchase.PaymentMethod.Bean ? "豆" : "钻石";
						// The price is per ticket and is multiplied by the full TicketNum; for
						// example, BeanNum 100 with TicketNum 2 prompts for 200 beans.
						int beanOrDiamondTotalNum = beanOrDiamondNum * v.Fee.TicketNum;
						prompt = string.Format("您没有足够的门票，确定要消耗{0}{1}报名{{name}}吗？", beanOrDiamondTotalNum, unit);
						askUser = true;
						signupUsing = paymentMethod == Olympic.Purchase.PaymentMethod.Bean ?
							SignupUsing.BeanBuyTicket : SignupUsing.DiamondBuyTicket;
					}
				}
				else {
					prompt = string.Format("确定消耗{0}张门票报名{{name}}吗？（您有{1}张）", v.Fee.TicketNum, myTicketCount);
					askUser = true;
					signupUsing = SignupUsing.Ticket;
				}
			}
			// Wraps the name in an NGUI color tag; this runs after formatting so the name's own
			// text is never parsed as a format string.
			prompt = prompt.Replace("{name}", string.Format("[FF5904]{0}[-]", item.Name));
			if (askUser) {
				Alert.ShowAlert(prompt, () => {
					onSuccess.Invoke(signupUsing);
				}, () => {}, AlertType.NORMAL);
			} else {
				// Notice only: the OK action is empty, so the flow stops here.
				Alert.ShowAlert(prompt, () => {}, null, AlertType.NORMAL);
			}
		}

		/// <summary>
		/// Tags are checked in a fixed order, and the first unmet one returns false and writes the
		/// missing membership's display name into prompt. A null Privileges means no requirement.
		/// The first tag accepts either VIP flag, the second accepts only the super flag, and a
		/// missing VipStatus fails both.
		/// </summary>
		bool CheckPrivilege(Config.Match.MatchItem item, ref string prompt) {
			if (item.Privileges == null) {
				return true;
			}
			if (item.Privileges.Require("qqvip")) {
				if (!LocalStorage.VipStatus.HasValue || (!LocalStorage.VipStatus.Value.isQQVip && !LocalStorage.VipStatus.Value.isSuperVip)) {
					prompt = "QQ会员";
					return false;
				}
			}
			if (item.Privileges.Require("qqsvip")) {
				if (!LocalStorage.VipStatus.HasValue || (!LocalStorage.VipStatus.Value.isSuperVip)) {
					prompt = "QQ超级会员";
					return false;
				}
			}
			if (item.Privileges.Require("qqgamecenter") && !LocalStorage.SQMemberStatus) {
				prompt = "QQ游戏中心登录用户";
				return false;
			}
			if ((item.Privileges.Require("wcgamecenter") || item.Privileges.Require("wxgamecenter"))
				&& !LocalStorage.WXMemberStatus) {
				prompt = "微信游戏中心登录用户";
				return false;
			}
			return true;
		}

		// Cleaning

		void DoDestroy() {
			// Destroys the first OlympicSignup object found in the scene, which ends the signup
			// flow once a failure alert is dismissed.
			OlympicSignup instance = GameObject.FindObjectOfType<OlympicSignup>();
			if (instance != null) {
				Destroy(instance.gameObject);
			}
		}

		// Signup

		void DoSignup(Config.Match.MatchItem item, Olympic.Volatile v, SignupUsing signupUsing) {
			// The reply handler is registered before the request is sent. A zero nResultID means
			// success; any other value, or no reply within the time limit, goes to onFailure.
			TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.RspJoinGame>(
				TSDKMessage.TSDKToUnity.OnNotifyJoinGame,
				(ILen, message) => {
					if (message.nResultID == 0) {
						// Success
						onSuccess(item, v, signupUsing);
					}
					else {
						Logger.Log("Olympic, signup: Signup failed ({0})", message.nResultID);
						onFailure(Error.RSP_FAILURE, message, item);
					}
				},
				() => {
					onFailure(Error.TIMEOUT, null, item);
				},
				OLYMPIC_SIGNUP_TIMEOUT
			);
			var req = new TSDKMessage.ReqJoinGame();
			req.cmdId = (ushort)UnityToTSDK.ReqJoinGame;
			req.nSeriesId = v.seriesId;
			req.nGameId = v.GameID;
			req.nIsCheckJoinTime = 0;
			TSDKWrapper.Instance.OnTSDKMessage(req);
		}

		/// <summary>
		/// The volatile refetch is asynchronous and only updates the match list if the lobby panel
		/// is currently showing Olympic matches. The success alert is shown right away without
		/// waiting for the refetch.
		/// </summary>
		void onSuccess(Config.Match.MatchItem item, Olympic.Volatile v, SignupUsing signupUsing) {
            Olympic.VolatileProvider.FetchOlympicVolatile(() => {

                if (MatchLobbyPanel.Type == Lobby.Match.MatchType.Olympic)
                {
                    var curPanel = GameObject.FindObjectOfType<MatchLobbyPanel>();
                    if (curPanel != null)
                    {
                        var list = curPanel.GetComponentInChildren<MatchListZone>();
                        if (list != null)
                        {
                            list.UpdateAllVolatile();
                        }
                    }
                }
            });
			// Refreshes only the balance the chosen mode spent; Free and NotSpecified refresh
			// nothing.
			switch (signupUsing) {
				case SignupUsing.Bean:
				case SignupUsing.BeanBuyTicket:
					TSDKWrapper.Instance.QueryPlayerMoney(LocalStorage.Uin);
					break;
				case SignupUsing.Diamond:
				case SignupUsing.DiamondBuyTicket:
					CGIManager.GetDiamondNumber(null);
					break;
				case SignupUsing.Ticket:
					MyBag.Data.Refresh();
					break;
			}

			OlympicSignupSuccessAlert.Show(item, v, signupUsing);

		}

		/// <summary>
		/// Works in two stages: a strategy is chosen from the result code, then applied. Only
		/// RSP_FAILURE with a response yields a code; TIMEOUT and every other error fall to the
		/// generic alert.
		/// </summary>
		void onFailure(Error err, TSDKMessage.RspJoinGame? joinGameResponse = null, Config.Match.MatchItem item = null) {
			GameObject go = gameObject;
			StrategyOnError strategyOnError;
			int? errCode = null;
			// (0) Determine strategy
			if (err == Error.RSP_FAILURE && joinGameResponse != null) {
				errCode = joinGameResponse.Value.nResultID;
				switch (errCode.Value) {
					case 16661: // 两种报名方式都不可用
						strategyOnError = StrategyOnError.GUIDE_STORE_DIAMOND;
						break;
					case 16662: // 没有门票
						strategyOnError = StrategyOnError.SHOW_NO_TICKET;
						break;
					case 16663: // 没有足够的豆来买门票
						strategyOnError = StrategyOnError.GUIDE_STORE_BEAN;
						break;
					case 16618: // 用户需要重厂服进入游戏
						strategyOnError = StrategyOnError.GUIDE_REENTER;
						break;
					default:
						strategyOnError = StrategyOnError.SHOW_GENERIC_ERROR;
						break;
				}
			} else {
				strategyOnError = StrategyOnError.SHOW_GENERIC_ERROR;
			}
			// (1) Apply strategy
			switch (strategyOnError) {
				case StrategyOnError.SHOW_GENERIC_ERROR:
					string prompt = null;
					// Two result codes get their own wording; every other code falls back to the
					// generic alert showing its number.
					if (errCode != null) {
						switch (errCode.Value) {
							case 16606:
							prompt = "本场比赛的报名时间已经结束，请报名下一场吧！";
							break;
							case 16608:
							prompt = "由于人数太多，您没能参赛，继续报名下一场吧！";
							break;
						}
					}
					if (prompt == null) {
						int errType = (int)err;
						ShowGenericErrorAlertBox(errType, errCode, () => {
							DoDestroy();
						}, typeof(Error));
					} else {
						ShowCustomPromptAlertBox(prompt, () => {
							DoDestroy();
						});
					}
					break;
				// The balance is re-queried before the store prompt is shown. Accepting opens the
				// store and then calls DoDestroy, while dismissing only calls DoDestroy.
				case StrategyOnError.GUIDE_STORE_BEAN:
					TSDKWrapper.Instance.QueryPlayerMoney(LocalStorage.Uin);
					Alert.ShowAlert("没有足够豆子了，快去充值再来报名吧！", () => {
						StoreNew.ShowStore(0);
						DoDestroy();
					}, () => {
						DoDestroy();
					}, AlertType.NORMAL);
					break;
				case StrategyOnError.GUIDE_STORE_DIAMOND:
					CGIManager.GetDiamondNumber(null);
					Alert.ShowAlert("没有足够钻石了，快去充值再来报名吧！", () => {
						StoreNew.ShowStore(1);
						DoDestroy();
					}, () => {
						DoDestroy();
					}, AlertType.NORMAL);
					break;
				case StrategyOnError.SHOW_NO_TICKET:
					string prompt1;
					if (item != null && item.HowToGetIfTicketOnly != null) {
						prompt1 = string.Format("您的门票数量不足，需要{0}才能获得门票哦！", item.HowToGetIfTicketOnly.Text);
					} else {
						prompt1 = "您的门票数量不足。";
					}
					MyBag.Data.Refresh();
					Alert.ShowAlert(prompt1, () => {
						DoDestroy();
					}, null, AlertType.NORMAL);
					break;
				case StrategyOnError.GUIDE_REENTER:
					// Re-enters the game directly, with no alert and no DoDestroy.
					QuickEnterGame.Enter(-1);
					break;
				default:
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Appends the error ordinal and, when present, the result code; for example, RSP_FAILURE
		/// with code 16700 gives (1.16700) and a timeout gives (3). Code 1018 instead shows the
		/// login-token-expired alert and returns without calling onOK.
		/// </summary>
		void ShowGenericErrorAlertBox(int errType, int? errCode, Action onOK, Type enumType) {
			string prompt = "报名失败，请稍后再试。";
			try {
				if (errCode == null) {
					prompt += string.Format("({0})", errType);
				} else {
					if (errCode.Value == 1018) {
						Alert.ShowLoginTokenExpiredAlert();
						return;
					} else {
						prompt += string.Format("({0}.{1})", errType, errCode.Value);
					}
				}
			}
			catch (Exception) {/* No additional in parenthesis content */};
			Alert.ShowAlert(prompt, onOK, null, AlertType.NORMAL);
		}

		void ShowCustomPromptAlertBox(string prompt, Action onOK) {
			Alert.ShowAlert(prompt, onOK, null, AlertType.NORMAL);
		}

		/// <summary>
		/// Outcome of onFailure's first stage; each value maps to one kind of alert or action in
		/// the second stage.
		/// </summary>
		private enum StrategyOnError {
			SHOW_GENERIC_ERROR, GUIDE_STORE_BEAN, GUIDE_STORE_DIAMOND,
			SHOW_NO_TICKET, GUIDE_REENTER
		}
	}

}
