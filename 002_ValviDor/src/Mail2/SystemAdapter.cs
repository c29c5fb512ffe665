/*
 * Loads and redeems system mail. Fetch registers a 15-second handler for the mail-info reply and
 * then sends an open-mailbox request. The reply is turned into Mail objects, with rows whose
 * reward cannot be resolved through the bag dropped, and the list is sorted newest first. Receive
 * fills placeholders in the mail's own CGI URL with the account's pf, pay token and pfkey, then
 * reads the integer "result" field from the JSON reply.
 */
#define ANDROID
#define IOS
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using MiniJSON;
using Apollo;

namespace Mail2 {

    /// <summary>
    /// Handles communication with the "system mail" API - there's an old API within TSDK, also a new CGI based.
    /// </summary>
    public static class SystemAdapter {

        #region Private constants

        const string LOG_PREFIX              = "Mail2 Adpt(S): ";
        const int TSDK_SYSTEM_MAIL_CODE      = 24302;
        const string SYSTEM_MAIL_DATE_FORMAT = "yyyy-M-d-H:m:s";
        // Note:
        // "groupMsgId" == Mail.ID

        /// The number of seconds to wait for a response before returning failure.
        const int TIMEOUT = 15;

        #endregion

        /// <summary>
        /// Fetch the current list of available system mails.
        /// </summary>
        /// <param name="onSuccess">Invoked when a list is downloaded, may be empty</param>
        /// <param name="onFailure">Invoked when a failure happens</param>
        public static void Fetch(Action<List<Mail>> onSuccess, Action<int?> onFailure) {
            TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgMailInfo>(
                TSDKMessage.TSDKToUnity.RspMailInfo,
                (_, message) => {
                    // A nonzero result is passed to onFailure as the error number; a timeout
                    // passes null instead.
                    if (message.result == 0) {
                        Logger.Log(LOG_PREFIX + "Fetch OK. ({0} mails)", message.msgNum);
                        var mails = T2UMessage_To_MailList(message);
                        onSuccess(mails);
                    } else {
                        Logger.Log(LOG_PREFIX + "Fetch failed. ({0})", message.result);
                        onFailure(message.result);
                    }
                },
                () => {
                    Logger.Log(LOG_PREFIX + "Fetch failed.");
                    onFailure(null);
                },
                TIMEOUT);
            
            Logger.Log(LOG_PREFIX + "Fetching system mail.");
            var request          = new TSDKMessage.U2TMsgMailType();
            request.cmdId        = (int)TSDKMessage.CmdId.OPEN_MAIL_BOX;
            request.mailType     = TSDK_SYSTEM_MAIL_CODE;
            TSDKWrapper.Instance.OnTSDKMessage(request);
        }

        /// <summary>
        /// Result 0 hands the same mail to onSuccess, and any other code goes to onFailure. Result
        /// 501018 only shows the token-expired alert and calls neither callback. A missing key or
        /// unparsable reply throws, which is caught and reported as onFailure(null).
        /// </summary>
        public static void Receive(Mail mail, Action<Mail> onSuccess, Action<int?> onFailure) {
            var acctInfo = new ApolloAccountInfo();
            IApollo.Instance.GetAccountService().GetRecord(ref acctInfo);

            var url = mail.SystemMailDetails.CgiUrl;
            url     = url.Replace("$GroupMsgID$", mail.ID.ToString());
            url     = url.Replace("$pf$", acctInfo.Pf);
            url     = url.Replace("$paytoken$", Helper.GetPayToken(acctInfo));
            url     = url.Replace("$pfkey$", acctInfo.PfKey);
            CGIManager.RequestCgi(CGIType.NONE,
                url,
                string.Empty,
                TSDKMessage.UnityToTSDK.SendSMailReaded,
                TSDKMessage.TSDKToUnity.RspSMailReaded,
                response => {
                    try {
                        var responseDict = Json.Deserialize(response) as Dictionary<string, object>;
                        var result       = Convert.ToInt32(responseDict["result"]);
                        if (result == 0) {
                            onSuccess(mail);
                        } else if (result == 501018) {
                            Alert.ShowLoginTokenExpiredAlert();
                        } else {
                            onFailure(result);
                        }
                    } catch (Exception e) {
                        Logger.Log(LOG_PREFIX + "Receive parsing error ({0})", e.Message);
                        onFailure(null);
                    }
                 },
                () => onFailure(null));
        }

        static List<Mail> T2UMessage_To_MailList(TSDKMessage.T2UMsgMailInfo message)
        {
            // Each message is converted on its own. An exception, such as a time that does not
            // match the format, is logged, and only that mail is skipped.
            var list = new List<Mail>(message.msgNum);
            for (var i = 0; i < message.msgNum; i++) {
                try {
                    Logger.Log(LOG_PREFIX + "#{0} @ {1}, {2}: {3}. ({4})", i, 
                        TSDKWrapper.GetString(message.msg[i].time, 0),
                        TSDKWrapper.GetString(message.msg[i].nickName, 0),
                        TSDKWrapper.GetString(message.msg[i].msgContext, 0),
                        TSDKWrapper.GetString(message.msg[i].rewardInfo, 0));
                    var mail               = new Mail();
                    mail.Type              = Type.SystemMail;
                    mail.ID                = message.msg[i].msgID;
                    // ParseExact with the M/d/H/m/s pattern accepts one- or two-digit fields, and
                    // the null provider means the current culture is used.
                    mail.SendAt            = DateTime.ParseExact(
                        TSDKWrapper.GetString(message.msg[i].time, 0),
                        SYSTEM_MAIL_DATE_FORMAT,
                        null);

                    var details            = new Mail.SystemMail();
                    details.NickName       = TSDKWrapper.GetString(message.msg[i].nickName, 0);
                    details.Text           = TSDKWrapper.GetString(message.msg[i].msgContext, 0);
                    details.CgiUrl         = TSDKWrapper.GetString(message.msg[i].btnCgiURL, 0);
                    var infostr            = TSDKWrapper.GetString(message.msg[i].rewardInfo, 0);
                    // Malformed reward info yields NotSpecified, and such mails are left out of
                    // the list below.
                    Helpers.ParseRewardInfoString(infostr, out details.Reward, out details.RewardItemID, out details.RewardAmount);

                    mail.SystemMailDetails = details;

                    if (mail.SystemMailDetails.Reward != Item.Type.NotSpecified)
                    {
                        list.Add(mail);
                    }
                } catch(Exception e) {
                    Logger.Log(LOG_PREFIX + e.Message);
                }
            }
            list.Sort(Helpers.Comparer);
            return list;
        }

        static class Helpers {

            /// <summary>
            /// The regex reads a leading "item_id,amount" pair of optionally negative integers and
            /// ignores any text after it. For example, "1001,50" takes its type from the bag entry
            /// for 1001 if one exists. "0,200" maps to the first diamond item in the bag with
            /// amount 200. No match, an unknown ID, or 0 with no diamond gives NotSpecified, 0, 0.
            /// An int.Parse overflow is not an InvalidOperationException, so it propagates to the
            /// caller's catch.
            /// </summary>
            public static void ParseRewardInfoString(string infostr, out Item.Type type, out int item_id, out int amount) {
                try { 
                    const string rewardPattern = @"^((?:\-|)\d+),((?:\-|)\d+)"; // (item_id, amount)
                    var match = Regex.Match(infostr, rewardPattern);
                    if (match.Success) {
                        var key_item_id = int.Parse(match.Groups[1].Value);
                        var key_amt     = int.Parse(match.Groups[2].Value);
                        var itemMap     = MyBag.Data.AllAvailableItems();
                        if (itemMap.ContainsKey(key_item_id)) {
                            type    = itemMap[key_item_id].Type;
                            item_id = key_item_id;
                            amount  = key_amt;
                        } else if (key_item_id == 0) {
                            var diamonds = MyBag.Data.AllAvailableItems(Item.Type.Diamond);
                            if (diamonds.Count >= 1) {
                                type    = Item.Type.Diamond;
                                item_id = diamonds.Keys.First();
                                amount  = key_amt;
                            } else {
                                throw new InvalidOperationException();
                            }
                        } else {
                            throw new InvalidOperationException();
                        }
                    } else {
                        throw new InvalidOperationException();
                    }
                } catch(InvalidOperationException) {
                    type    = Item.Type.NotSpecified;
                    item_id = 0;
                    amount  = 0;
                }
            }

            /// <summary>
            /// A null SendAt counts as DateTime.MinValue, so such mails sort last. Equal times fall
            /// back to comparing IDs. The result is negated, giving descending order: if x is
            /// newer, Compare gives 1, and -1 puts x first.
            /// </summary>
            public static int Comparer(Mail x, Mail y) { 
                // compare by time, desc.
                var a = x.SendAt != null ? x.SendAt.Value : default(DateTime);
                var b = y.SendAt != null ? y.SendAt.Value : default(DateTime);
                var c = DateTime.Compare(a, b);
            
                // compare by id, desc.
                if (c == 0) {
                    c = x.ID.CompareTo(y.ID);
                }
                
                return -c;
            }
        }

    }
}
