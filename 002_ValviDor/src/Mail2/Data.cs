/*
 * Holds the client's friend and system mail lists and the friend-mail chance count, loads them
 * through two adapters and claims mail rewards. Fetch replaces a list only in an adapter's success
 * callback, then raises OnFetched, the matching type event and OnAnyChange, in that order; a
 * failed fetch changes nothing. Receive claims through the mail's adapter. On success it refreshes
 * the rewarded balance, removes the mail from its list and raises OnRemoveOne and OnAnyChange
 * before the caller's callbacks. FriendAdapter turns the server's mail message into sorted Mail
 * objects and prepares each mail's claim request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using TSDKMessage;

namespace Mail2
{
	/// <summary>
	/// All state is static and shared by every caller. Fetch assigns new list objects, so a list
	/// reference kept from before a fetch no longer tracks Data.
	/// </summary>
	public static class Data
	{
	    // Responsible for:
	    // - "Master" mail data
	    // - Firing data change events

	    private const string LOG_PREFIX = "Mail2 Data: ";

	    /// <summary>
	    /// Each event starts with an empty handler, so it can be raised without a null check even
	    /// when nothing has subscribed.
	    /// </summary>
	    public static event Action OnAnyChange = () =>
	    {
	    };

	    public static event Action<Mail> OnRemoveOne = (Mail x) =>
	    {
	    };

	    public static event Action OnFetched = () =>
	    {
	    };
	    public static event Action OnFriendFetched = () =>
	    {
	    };
	    public static event Action OnSystemFetched = () =>
	    {
	    };

	    public static List<Mail> FriendMails = new List<Mail>();
	    public static List<Mail> SystemMails = new List<Mail>();

	    public static int FriendMailRemainingChances = 0;

	    public static int Count
	    {
	        get
	        {
	            return FriendMails.Count + SystemMails.Count;
	        }
	    }

	    /// <summary>
	    /// Starts both fetches. Each list's events fire on that list's own success, in whatever
	    /// order the adapters complete.
	    /// </summary>
	    public static void Fetch()
	    {
	        Data.Fetch(Type.FriendMail);
	        Data.Fetch(Type.SystemMail);
	    }

	    public static void Fetch(Type type)
	    {
	        switch (type)
	        {
	            case Mail2.Type.FriendMail:
	                FriendAdapter.Fetch(
	                    (remaining, mails) =>
	                    {
	                        FriendMailRemainingChances = remaining;
	                        FriendMails = mails;
	                        OnFetched();
	                        OnFriendFetched();
	                        OnAnyChange();
	                    },
	                    err =>
	                    {
	                        //no matter what it is, just fail silently.
	                    });
	                break;

	            case Mail2.Type.SystemMail:
	                SystemAdapter.Fetch(
	                    (mails) =>
	                    {
	                        SystemMails = mails;
	                        OnFetched();
	                        OnSystemFetched();
	                        OnAnyChange();
	                    },
	                    err =>
	                    {
	                        //no matter what it is, just fail silently.
	                    });
	                break;
	        }
	    }

	    /// <summary>
	    /// When onFinally is given, it runs last on either path. A mail whose Type is neither
	    /// FriendMail nor SystemMail calls none of the callbacks.
	    /// </summary>
	    public static void Receive(Mail mail, Action<Mail> onSuccess, Action<int?> onFailure, Action onFinally = null)
	    {
	        if (mail.Type == Mail2.Type.FriendMail)
	        {
	            FriendAdapter.Receive(
	                mail,
	                deleted =>
	                {
	                    if (deleted.FriendMailDetails.Reward == Mail.FriendMail.Type.Bean)
	                    {
	                        TSDKWrapper.Instance.QueryPlayerMoney(LocalStorage.Uin);
	                    }
	                    // Mail does not override Equals, so Remove matches by reference. It
	                    // removes this object only while it is still in the current list.
	                    FriendMails.Remove(deleted);
	                    OnRemoveOne(deleted);
	                    OnAnyChange();

	                    onSuccess(deleted);
	                    if (onFinally != null)
	                    {
	                        onFinally();
	                    }
	                },
	                errNo =>
	                {
	                    onFailure(errNo);
	                    if (onFinally != null)
	                    {
	                        onFinally();
	                    }
	                });
	        }
	        else if (mail.Type == Mail2.Type.SystemMail)
	        {
	            SystemAdapter.Receive(
	                mail,
	                deleted =>
	                {
	                    // Bean and Diamond rewards refresh the matching balance; any other reward
	                    // type refreshes MyBag.Data.
	                    switch (deleted.SystemMailDetails.Reward)
	                    {
	                        case Item.Type.Bean:
	                            TSDKWrapper.Instance.QueryPlayerMoney(LocalStorage.Uin);
	                            break;

	                        case Item.Type.Diamond:
	                            CGIManager.GetDiamondNumber();
	                            break;

	                        default:
	                            MyBag.Data.Refresh();
	                            break;
	                    }
	                    SystemMails.Remove(deleted);
	                    OnRemoveOne(deleted);
	                    OnAnyChange();

	                    onSuccess(deleted);
	                    if (onFinally != null)
	                    {
	                        onFinally();
	                    }
	                },
	                errNo =>
	                {
	                    onFailure(errNo);
	                    if (onFinally != null)
	                    {
	                        onFinally();
	                    }
	                });
	        }
	    }

	    /// <summary>
	    /// Receives the friend mails one after another. The first failure stops the run and goes
	    /// to onFailure; onFinally runs after onSuccess or onFailure. Either way the friend mails
	    /// are fetched again, so the list shows what is left.
	    /// </summary>
	    public static void FriendReceiveAll(Action onSuccess, Action<int?> onFailure, Action onFinally)
	    {
	        // The queue copies FriendMails because each successful Receive removes its mail from
	        // that list. Example: with mails A, B and C, A succeeds and is removed, B fails, C is
	        // never tried, and the re-fetch shows what the server still holds. With no friend
	        // mails, success is reported at once. All three callbacks are called without a null
	        // check.
	        var pending = new Queue<Mail>(FriendMails);
	        // next is declared first so the lambda can call itself. Each success callback starts
	        // the next Receive, so only one request is in flight at a time.
	        Action next = null;
	        next = () =>
	        {
	            if (pending.Count == 0)
	            {
	                Fetch(Type.FriendMail);
	                onSuccess();
	                onFinally();
	                return;
	            }
	            Receive(pending.Dequeue(), received => next(), errNo =>
	            {
	                Fetch(Type.FriendMail);
	                onFailure(errNo);
	                onFinally();
	            });
	        };
	        next();
	    }

	    /// <summary>
	    /// Empties the lists in place and raises no event, so subscribers are not told.
	    /// </summary>
	    public static void Clear()
	    {
	        FriendMails.Clear();
	        SystemMails.Clear();
	        FriendMailRemainingChances = 0;
	    }
	}

	/// <summary>
	/// For friend mails, FriendAdapter fills only FriendMailDetails. SendAt is null when the time
	/// text is not an integer.
	/// </summary>
	public class Mail
	{
	    public int ID;
	    public Type Type;
	    public DateTime? SendAt;

	    public FriendMail FriendMailDetails;
	    public SystemMail SystemMailDetails;

	    public class FriendMail
	    {
	        public string Uin;
	        public string NickName;
	        public string AvatarUrl;
	        public string AdditionalText;

	        public string CgiUrl;
	        public string CgiPostData;

	        public Type Reward;
	        public int RewardAmount;

	        /// <summary>
	        /// These enum values are not the server's codes: ParseRewardInfoString maps code 0 to
	        /// Bean and code 2 to Charm. Mails left at Notspecified are dropped from the list.
	        /// </summary>
	        public enum Type
	        {
	            Notspecified = 0,
	            Bean = 1,
	            Charm = 2,
	        }
	    }

	    public class SystemMail
	    {
	        public string NickName;
	        public string Text;
	        public string CgiUrl;

	        public Item.Type Reward; // Item.Type 对应 TSDKWrapper.RewardCgi 的定义
	        public int RewardItemID;
	        public int RewardAmount;
	    }
	}

	public static class FriendAdapter
	{
        private const string LOG_PREFIX = "Mail2 Adpt(F): ";
	    /// <summary>
	    /// RevUin is a fixed number, and Sketch carries the avatar URL. Result 0 yields LeftNum and
	    /// the sorted mails. A non-zero result is passed to onFailure, and the last callback
	    /// reports null instead of a code.
	    /// </summary>
	    public static void Fetch(Action<int, List<Mail>> onSuccess, Action<int?> onFailure)
	    {
	        string cgiPostData = String.Format(
	            "Uin={0}&RevUin={1}&NickName={2}&Sketch={3}&clientversion={4}",
	            LocalStorage.Uin,
	            321660098,
	            LocalStorage.NickString,
	            LocalStorage.AvatarUrl,
	            Ver0.Current.VersionCode);

	        Logger.Log(LOG_PREFIX + "Fetching friend mail.");

	        CGIManager.RequestMailCgi("/cgi-bin/CommonMobileCGI/Common_GetMsgBox", cgiPostData,
	            UnityToTSDK.GetFMailInfo, TSDKToUnity.RspFMailInfo,
	            message =>
	            {
	                if (message.result == 0)
	                {
	                    Logger.Log(LOG_PREFIX + "Fetch OK. ({0} mails)", message.msgNum);

	                    var remaining = T2UMessage_To_RemainingChances(message);
	                    var mails = T2UMessage_To_MailList(message);
	                    onSuccess(remaining, mails);
	                }
	                else
	                {
	                    Logger.Log(LOG_PREFIX + "Fetch failed. ({0})", message.result);
	                    onFailure(message.result);
	                }
	            },
	            () =>
	            {
	                Logger.Log(LOG_PREFIX + "Fetch failed.");
	                onFailure(null);
	            });
	    }

	    /// <summary>
	    /// Posts the CgiUrl and CgiPostData built by ManipulateCgiURL and reads a JSON reply.
	    /// Result 0 hands back this same Mail object, which Data.Receive then removes by reference.
	    /// A null or key-less dictionary, or a result that cannot be converted, throws and becomes
	    /// onFailure(null).
	    /// </summary>
	    public static void Receive(Mail mail, Action<Mail> onSuccess, Action<int?> onFailure)
	    {
	        CGIManager.RequestCgi(CGIType.Normal, mail.FriendMailDetails.CgiUrl, mail.FriendMailDetails.CgiPostData,
	            UnityToTSDK.SendFMailReaded, TSDKToUnity.RspFMailReaded,
	            response =>
	            {
	                try
	                {
	                    var dict = MiniJSON.Json.Deserialize(response) as Dictionary<string, object>;
	                    int result = System.Convert.ToInt32(dict["result"]);
	                    if (result == 0)
	                    {
	                        onSuccess(mail);
	                    }
	                    else
	                    {
	                        onFailure(result);
	                    }
	                }
	                catch (Exception ex)
	                {
	                    Logger.Log(LOG_PREFIX + "Receive parsing error ({0})", ex.Message);
	                    onFailure(null);
	                }
	            },
	            () =>
	            {
	                onFailure(null);
	            });
	    }

	    /// <summary>
	    /// Reads the first msgNum entries. Mails whose reward string gives Notspecified are left
	    /// out, so the list can be shorter than msgNum, and the result is sorted newest first.
	    /// </summary>
	    private static List<Mail> T2UMessage_To_MailList(T2UMsgMailInfo message)
	    {
	        var mails = new List<Mail>(message.msgNum);
	        for (int i = 0; i < message.msgNum; i++)
	        {
	            var item = message.msg[i];
	            int msgId = item.msgID;

	            var mail = new Mail();
	            mail.Type = Type.FriendMail;
	            mail.ID = msgId;
	            mail.SendAt = Helpers.ParseTimestampText(TSDKWrapper.GetString(item.time, 0));

	            var details = new Mail.FriendMail();
	            Mail.FriendMail.Type rewardType;
	            int rewardAmount;
	            string rewardInfo = TSDKWrapper.GetString(item.rewardInfo, 0);
	            Helpers.ParseRewardInfoString(rewardInfo, out rewardType, out rewardAmount);
	            details.Reward = rewardType;
	            details.RewardAmount = rewardAmount;
	            details.Uin = TSDKWrapper.GetString(item.uin, 0);
	            details.NickName = TSDKWrapper.GetString(item.nickName, 0);
	            details.AvatarUrl = TSDKWrapper.GetString(item.sketch, 0);

	            try
	            {
	                // The avatar URL fragment may carry the nickname, base64url-encoded.
	                Uri avatarUri = new Uri(details.AvatarUrl);
	                // The marked segment must start the fragment or follow a semicolon, and it
	                // must end with a semicolon. '-' and '_' are mapped back to '+' and '/' before
	                // decoding as UTF-8. FromBase64String needs a length that is a multiple of
	                // four, so unpadded values throw. Like a relative or empty avatar URL, that
	                // leaves the nickname as sent.
	                if (avatarUri.Fragment != String.Empty)
	                {
	                    var pattern = new Regex(@"(?:^#|;)B6U8NK:([A-Za-z0-9\-_=]+)\;");
	                    var match = pattern.Match(avatarUri.Fragment);
	                    if (match.Success)
	                    {
	                        string encoded = match.Groups[1].Value;
	                        encoded = encoded.Replace('-', '+');
	                        encoded = encoded.Replace('_', '/');
	                        details.NickName = Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
	                    }
	                }
	            }
	            catch (Exception)
	            {
	                // keep the nickname as sent
	            }

	            string buttonCgiUrl = TSDKWrapper.GetString(item.btnCgiURL, 0);
	            Helpers.ManipulateCgiURL(buttonCgiUrl, rewardType, msgId, out details.CgiUrl, out details.CgiPostData);
	            details.AdditionalText = TSDKWrapper.GetString(item.msgContext, 0);
	            mail.FriendMailDetails = details;

	            if (mail.FriendMailDetails.Reward != Mail.FriendMail.Type.Notspecified)
	            {
	                mails.Add(mail);
	            }
	        }
	        mails.Sort(Helpers.Comparer);
	        return mails;
	    }

	    private static int T2UMessage_To_RemainingChances(T2UMsgMailInfo message)
	    {
	        return message.LeftNum;
	    }

	    private static class Helpers
	    {
	        /// <summary>
	        /// Only the leading type,amount pair is read, separated by a comma or semicolon, and
	        /// either part may be negative; anything after it is ignored. Examples: "0,20" and
	        /// "0,20 ~ 20,22" give Bean 20, and "2;5" gives Charm 5. "1,20", or a string without
	        /// that pair, gives Notspecified and 0 through the caught InvalidOperationException. A
	        /// number too large for int makes int.Parse throw OverflowException, which leaves this
	        /// method.
	        /// </summary>
	        public static void ParseRewardInfoString(string infostr, out Mail.FriendMail.Type type, out int amount)
	        {
	            try
	            {
	                // Input samples:
	                // "0,20"
	                // "0,20 ~ 20,22"

	                var captures = Regex.Match(infostr, @"^((?:-|)\d+)[,;]((?:-|)\d+)");
	                const int PartType = 1;
	                const int PartAmount = 2;

	                if (captures.Success)
	                {
	                    int part1 = int.Parse(captures.Groups[PartType].Value);
	                    int part2 = int.Parse(captures.Groups[PartAmount].Value);
	                    switch (part1)
	                    {
	                        case 0:
	                            type = Mail.FriendMail.Type.Bean;
	                            break;
	                        case 2:
	                            type = Mail.FriendMail.Type.Charm;
	                            break;
	                        default:
	                            throw new InvalidOperationException();
	                    }
	                    amount = part2;
	                }
	                else
	                {
	                    throw new InvalidOperationException();
	                }
	            }
	            catch (InvalidOperationException)
	            {
	                type = Mail.FriendMail.Type.Notspecified;
	                amount = 0;
	            }
	        }

	        /// <summary>
	        /// Non-integer text, including an empty string, gives null, which Comparer orders as
	        /// oldest.
	        /// </summary>
	        public static DateTime? ParseTimestampText(string tspText)
	        {
	            int timestamp;
	            bool success = int.TryParse(tspText, out timestamp);
	            if (success)
	            {
	                return Helper.TimestampToDateTime(timestamp);
	            }
	            else
	            {
	                return null;
	            }
	        }

	        /// <summary>
	        /// Sorts newest first by negating the ascending result. A missing SendAt counts as
	        /// DateTime(0) and goes last, and equal times put the higher ID first. Example: IDs 5
	        /// and 7 sent at the same second come out as 7, then 5.
	        /// </summary>
	        public static int Comparer(Mail x, Mail y)
	        {
	            DateTime xt = x.SendAt.HasValue ? x.SendAt.Value : new DateTime(0);
	            DateTime yt = y.SendAt.HasValue ? y.SendAt.Value : new DateTime(0);

	            int r = DateTime.Compare(xt, yt);
	            if (r == 0)
	            {
	                r = x.ID.CompareTo(y.ID);
	            }
	            return -r;
	        }

	        public static void ManipulateCgiURL(string original, Mail.FriendMail.Type type, int msgId,
	                out string cgiUrl, out string cgiPostData)
	        {
	            try
	            {
	                // Complete probable incomplete URL
	                string httpProtocolHead = "";
	                if (!original.StartsWith("http://") && !original.StartsWith("https://"))
	                {
	                    httpProtocolHead = "http://";
	                }
	                Uri u = new Uri(httpProtocolHead + original);

	                // Then process query string
	                string q;
	                if (u.Query.StartsWith("?"))
	                {
	                    q = u.Query.Substring(1);
	                }
	                else
	                {
	                    q = u.Query;
	                }

	                if (type == Mail.FriendMail.Type.Charm)
	                {
	                    if (q.Length > 0)
	                    {
	                        q += "&";
	                    }
	                    q += "msgid=$MSGID$";
	                }

	                Apollo.ApolloAccountInfo account = new Apollo.ApolloAccountInfo();
	                var result = Apollo.IApollo.Instance.GetAccountService().GetRecord(ref account);

	                q = q.Replace("$UIN$", LocalStorage.Uin.ToString());
	                q = q.Replace("$ACCOUNTTYPE$", AccountType().ToString());
	                q = q.Replace("$CLIENTTYPE$", ValviDorPublicDefine.CLIENTTYPE.ToString());
	                q = q.Replace("$CLINETTYPE$", ValviDorPublicDefine.CLIENTTYPE.ToString()); // 有bug2用clinettype
	                q = q.Replace("$MSGID$", msgId.ToString());

	                cgiUrl = u.AbsolutePath;
	                cgiPostData = q;
	            }
	            catch (Exception)
	            {
	                cgiUrl = String.Empty;
	                cgiPostData = String.Empty;
	            }
	        }

	        /// <summary>
	        /// Wechat, QQ and Guest map to 1, 2 and 5. Any other platform, such as None, throws,
	        /// and ManipulateCgiURL then returns empty strings.
	        /// </summary>
	        private static int AccountType()
	        {
	            switch (LoginManager.CurrentPlatform)
	            {
	                case Apollo.ApolloPlatform.Wechat:
	                    return 1;
	                case Apollo.ApolloPlatform.QQ:
	                    return 2;
	                case Apollo.ApolloPlatform.Guest:
	                    return 5;
	                default:
	                    throw new InvalidOperationException();
	            }
	        }
	    }
	}
}
