/*
 * Buys the tickets an Olympic match needs, using beans or diamonds. Invoke rejects fees that need
 * no purchase or offer no price, then asks for the player's item infos. The reply handler checks
 * the current ticket count and the local balance before sending an exchange request through
 * CGIManager, built by UrlPath and UrlBody. Every outcome ends in one of the two callbacks, except
 * a token-expired response, which only shows an alert.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using TSDKMessage;
using UnityEngine;

namespace Olympic {
	public static class Purchase {
		const string LOG_PREFIX = "Olympic, Purchase: ";

		public enum PaymentMethod {
			Bean, Diamond
		}
		
		/// <summary>
		/// These values are handed to onFailure, together with a result code where one is known.
		/// </summary>
		public enum Error {
			Unspecified,
			PuchaseNoNeed,
			PurchaseUnavailable,
			InvalidArgument, MiscException, MyBalanceNotEnough,
			ResponseException, ResponseMyBalanceNotEnough, ResponseOtherError,
			RequestFailed
			// NOTE: Update lua if more items added.
		}

		public static void Invoke(Volatile v, Action onSuccess, Action<Error, int?> onFailure) {
			if (v.Fee.TicketNum == 0) {
				onFailure(Error.PuchaseNoNeed, null);
				return;
			}
			if (v.Fee.BeanNum == 0 && v.Fee.DiamondNum == 0) { // both are invalid
				onFailure(Error.PurchaseUnavailable, null);
				return;
			}
			// Payment method
			PaymentMethod paymentMethod = v.Fee.BeanNum > 0 ? PaymentMethod.Bean : PaymentMethod.Diamond;
			// Item and count
			int itemId = v.Fee.TicketID;
			// Beans are chosen whenever BeanNum is positive; the price is held as a long so the
			// total below is computed in 64 bits.
			long price = paymentMethod == PaymentMethod.Bean ? v.Fee.BeanNum : v.Fee.DiamondNum;
			// Read my bag
			TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgResponseItemInfos>(
				TSDKMessage.TSDKToUnity.RspGetItemInfo,
				(ILen, message) => {
						if (message.result != 0) {
							onFailure(Error.ResponseOtherError, message.result);
							return;
						}
						int itemCount = 0; // My ticket count. Yes, this naming sucks.
						// Only the first count entries are searched; a ticket that is not listed
						// counts as zero.
						for (int i = 0; i < message.count; ++i) {
							if (message.infos[i].iD == itemId) {
								itemCount = message.infos[i].count;
								break;
							}
						}
						if (v.Fee.TicketNum <= itemCount) {
							onFailure(Error.PuchaseNoNeed, null);
							return;
						}
						int ticketNum = v.Fee.TicketNum;
						// The whole TicketNum is bought, not just the shortfall: owning 1 of 3
						// tickets at 50 beans each still totals 150.
						long total = price * ticketNum;
						// Compare against my balance
						try {
							// A NullReferenceException raised while reading the stored balance is
							// reported as MiscException.
							long balance;
							switch (paymentMethod) {
								case PaymentMethod.Bean:
									balance = LocalStorage.Coin.Value;
									break;
								case PaymentMethod.Diamond:
									balance = LocalStorage.Diamond.Value;
									break;
								default:
									throw new InvalidOperationException();
							}
							if (balance < total) {
								onFailure(Error.MyBalanceNotEnough, null);
								return;
							}
						} catch (NullReferenceException) { // A bit harsh...
							onFailure(Error.MiscException, null);
							return;
						}
						// Request CGI
						CGIManager.RequestCgi (CGIType.Exchange,
					                       UrlPath(paymentMethod), UrlBody(itemId, ticketNum),
					                       TSDKMessage.UnityToTSDK.ExchangeItem,
					                       TSDKMessage.TSDKToUnity.RspExchangeItem,
					                       responseBody => { // On success
												try {
														var jsonObj = MiniJSON.Json.Deserialize(responseBody) as Dictionary<string, object>;
														// MiniJSON returns integers as long, which these
														// casts rely on; a missing key or another type
														// throws and is reported as ResponseException by the
														// catch below.
														long ret = (long)jsonObj["ret"];
														switch (ret) {
														// On success, the local balance is replaced with the
														// remaining amount from the response before
														// onSuccess runs.
														case 0:
															// Replace balance
															switch (paymentMethod) {
															case PaymentMethod.Bean:
																LocalStorage.Coin = (long)jsonObj["leftbean"];
																break;
															case PaymentMethod.Diamond:
																LocalStorage.Diamond = (long)jsonObj["leftdiamond"];
																break;
															default:
																break;
															}
															onSuccess();
															break;
														// Token-expired codes only show the login alert;
														// neither callback is called, so the caller gets no
														// reply.
														case 501018:
														case   1018:
															Alert.ShowLoginTokenExpiredAlert();
															break;
														// Balance codes come in a short form and a prefixed
														// form, and both map to ResponseMyBalanceNotEnough.
														case 501004:
														case   1004:
															onFailure(Error.ResponseMyBalanceNotEnough, (int)ret);
															break;
														default: // Unfortunately we can't interpret `ret` further for now.
															onFailure(Error.ResponseOtherError, (int)ret);
															break;
														}
												} catch (Exception e) {
														Logger.Log("Olympic, Purchase: Response exception: {0}", e.ToString());
														onFailure(Error.ResponseException, null);
												}
											},
					                       () => { // On failure
												onFailure(Error.RequestFailed, null);
											});
				},
				() => { // On timeout
					onFailure(Error.RequestFailed, null);
				},
				5
			);
			var msg = new TSDKMessage.U2TMsgRequestItemInfo();
			msg.cmdId = (ushort)UnityToTSDK.ReqGetItemInfo;
			msg.uin = LocalStorage.Uin;
			TSDKWrapper.Instance.OnTSDKMessage(msg);
		}

		static string UrlPath(PaymentMethod method) {
			switch (method) {
				case PaymentMethod.Bean:
					return "/cgi-bin/CommonMobileCGI/MobilePay_BuyItemByBean";
				case PaymentMethod.Diamond:
					return "/cgi-bin/CommonMobileCGI/MobilePay_BuyItemByDiamond";
				default:
					throw new InvalidOperationException();
			}
		}
		
		/// <summary>
		/// Builds the form body of the exchange request from the current account's access token, pf
		/// key, pf and pay token, plus the item id and the count.
		/// </summary>
		static string UrlBody(int itemID, int count) {
			var accountInfo = LoginManager.GetAccountInfo();
			return string.Format("openkey={0}&pfkey={1}&pf={2}&paytoken={3}&goodsindex={4}&buycount={5}",
                accountInfo.GetToken(Apollo.ApolloTokenType.Access).Value, accountInfo.PfKey, accountInfo.Pf, Helper.GetPayToken(accountInfo),
			    itemID, count);
		}
	}

}
