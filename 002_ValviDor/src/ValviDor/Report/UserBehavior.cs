/*
 * Sends user-behaviour reports for invites, shares, bean gifts and activity-centre visits, one CGI
 * request per action. Each public method maps its action to an snstype and snssubtype and calls
 * CGIReport, which builds the query from the stored uin, the account and client types, the game ID
 * and a count of 1. AccountType and GenericSnsSubType come from LoginManager.CurrentPlatform on
 * first use and are then cached. An unsupported platform or share type throws
 * InvalidOperationException, which every public method catches and logs.
 */
using System;
using System.Text;
using UnityEngine;

namespace ValviDor.Report
{
    public static class UserBehavior
    {
        public enum ShareType
        {
            Qzone = 0,
            QQpointtopoint = 1,
            WCtimeline = 2,
            WCpointtopoint = 3
        }

        /// <summary>
        /// Null until first read; nothing here resets them, so a later platform change keeps the
        /// first cached value.
        /// </summary>
        private static int? _accountType;
        private static int? _clientType;
        private static int? _genericSnsSubType;

        private static int AccountType
        {
            get
            {
                if (_accountType != null)
                {
                    return _accountType.Value;
                }

                // Wechat maps to 1, QQ to 2 and Guest to 3; any other platform throws before
                // anything is cached, so the next read tries again.
                switch (LoginManager.CurrentPlatform)
                {
                    case Apollo.ApolloPlatform.Wechat:
                        _accountType = 1;
                        break;
                    case Apollo.ApolloPlatform.QQ:
                        _accountType = 2;
                        break;
                    case Apollo.ApolloPlatform.Guest:
                        _accountType = 3;
                        break;
                    default:
                        throw new InvalidOperationException();
                }

                return _accountType.Value;
            }
        }

        private static int ClientType
        {
            get
            {
                if (_clientType != null)
                {
                    return _clientType.Value;
                }
                // A fixed client value, cached the same way as the others.
                _clientType = 0x40;
                return _clientType.Value;
            }
        }

        private static int GenericSnsSubType
        {
            get
            {
                if (_genericSnsSubType != null)
                {
                    return _genericSnsSubType.Value;
                }
                // Guest has no mapping here, so for a guest, Invite, GiveBean and
                // EnterActivityCenter end in the catch and only log.
                switch (LoginManager.CurrentPlatform)
                {
                    case Apollo.ApolloPlatform.QQ:
                        _genericSnsSubType = 0;
                        break;
                    case Apollo.ApolloPlatform.Wechat:
                        _genericSnsSubType = 1;
                        break;
                    default:
                        throw new InvalidOperationException();
                }
                return _genericSnsSubType.Value;
            }
        }

        public static void Invite()
        {
            try
            {
                CGIReport(0, GenericSnsSubType);
            }
            catch (InvalidOperationException)
            {
                Logger.Log("UserBehavior: CGI Report failed.");
            }
        }

        public static void Share(ShareType type)
        {
            try
            {
                int snsType;
                // The local value becomes the snssubtype, not the snstype. Its numbers differ from
                // the enum's: Qzone is 0 in the enum but reports 1, and QQpointtopoint reports 0.
                switch (type)
                {
                    case ShareType.QQpointtopoint:
                        snsType = 0;
                        break;
                    case ShareType.Qzone:
                        snsType = 1;
                        break;
                    case ShareType.WCpointtopoint:
                        snsType = 2;
                        break;
                    case ShareType.WCtimeline:
                        snsType = 3;
                        break;
                    default:
                        throw new InvalidOperationException();
                }

                // Every share reports snstype 1, while invites use 0 and bean gifts 2.
                CGIReport(1, snsType);
            }
            catch (InvalidOperationException)
            {
                Logger.Log("UserBehavior: CGI Report failed.");
            }
        }

        public static void GiveBean()
        {
            try
            {
                CGIReport(2, GenericSnsSubType);
            }
            catch (InvalidOperationException)
            {
                Logger.Log("UserBehavior: CGI Report failed.");
            }
        }

        public static void EnterActivityCenter()
        {
            try
            {
                // Activity-centre visits report snstype 32.
                CGIReport(32, GenericSnsSubType);
            }
            catch (InvalidOperationException)
            {
                Logger.Log("UserBehavior: CGI Report failed.");
            }
        }

        /// <summary>
        /// Example: a QQ user sharing to Qzone yields accounttype=2, clienttype=64, count=1,
        /// snstype=1 and snssubtype=1 in the query.
        /// </summary>
        private static void CGIReport(int snsType, int snsSubType)
        {
            try
            {
                var query = new StringBuilder(capacity: 1024);
                query.Append("/cgi-bin/CommonMobileCGI/Common_UserBehaviorReport");
                query.Append("?");
                query.AppendFormat("uin={0}", LocalStorage.Uin);
                query.Append("&");
                query.AppendFormat("accounttype={0}", AccountType);
                query.Append("&");
                query.AppendFormat("clienttype={0}", ClientType);
                query.Append("&");
                query.AppendFormat("gameid={0}", ValviDorPublicDefine.GAMEID);
                query.Append("&");
                query.AppendFormat("count={0}", 1);
                query.Append("&");
                query.AppendFormat("snstype={0}", snsType);
                query.Append("&");
                query.AppendFormat("snssubtype={0}", snsSubType);

                // The response callback only logs the snstype; nothing else reads the response.
                CGIManager.RequestCgi(
                    CGIType.Normal, 
                    query.ToString(), 
                    string.Empty, 
                    TSDKMessage.UnityToTSDK.UserBehaviorReport, 
                    TSDKMessage.TSDKToUnity.RspUserBehaviorReport,
                    x => 
                    {
                        Logger.Log("UserBehavior: reported snstype " + snsType);
                    }, 
                    null);
            }
            catch (InvalidOperationException)
            {
                // AccountType throws this for an unsupported platform, which ends the report
                // before any request is sent.
                Logger.Log("UserBehavior: CGI Report failed.");
            }
        }
    }
}
