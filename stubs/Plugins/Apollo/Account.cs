// Stands in for the Apollo account service (platform sign-in through MSDK): it signs in with the
// account the start options give (StandIn) and raises its events a frame later, as the SDK does.
using System.Collections.Generic;
using UnityEngine;

namespace Apollo
{
    /// <summary>Ok and Success are one value: callers test login results against Ok and share
    /// results against Success. NeedLogin is what GetRecord answers when no sign-in is held.</summary>
    public enum ApolloResult
    {
        Ok = 0,
        Success = Ok,
        UserCancel,
        TokenInvalid,
        PlatformNotInstall,
        NetworkException,
        NeedRealNameAuth,
        NeedLogin,
        Unknown,
    }

    public enum ApolloPlatform
    {
        None,
        QQ,
        Wechat,
        QRWechat,
        Guest,
    }

    public enum ApolloTokenType
    {
        Access,
        Pay,
    }

    public class ApolloBufferBase
    {
    }

    public class ApolloActionBufferBase : ApolloBufferBase
    {
    }

    public class ApolloToken
    {
        public ApolloTokenType Type;
        public string Value;
    }

    public class ApolloAccountInfo : ApolloBufferBase
    {
        public ApolloPlatform Platform;
        public string OpenId;
        public string Pf;
        public string PfKey;
        public List<ApolloToken> TokenList = new List<ApolloToken>();

        /// <summary>An absent token reads as an empty value, never null.</summary>
        public ApolloToken GetToken(ApolloTokenType type)
        {
            foreach (ApolloToken token in TokenList)
            {
                if (token.Type == type)
                {
                    return token;
                }
            }
            return new ApolloToken { Type = type, Value = string.Empty };
        }
    }

    public delegate void AccountRefreshAtkHandle(ApolloResult result, List<ApolloToken> tokenList);

    public interface IApolloAccountService : IApolloServiceBase
    {
        event AccountLoginHandle LoginEvent;
        event AccountRefreshAtkHandle RefreshAtkEvent;
        void Login(ApolloPlatform platform);
        void Logout();
        ApolloResult GetRecord(ref ApolloAccountInfo accountInfo);
        bool IsPlatformInstalled(ApolloPlatform platform);
        void RefreshAccessToken();
    }

    internal class ApolloAccountService : IApolloAccountService
    {
        public event AccountLoginHandle LoginEvent;
        public event AccountRefreshAtkHandle RefreshAtkEvent;

        /// <summary>The platform of the last Login that answered Ok; until then the saved sign-in of the options
        /// counts, unless Logout dropped it.</summary>
        private ApolloPlatform? signedIn;
        private bool signedOut;

        private ApolloAccountInfo Record()
        {
            if (signedIn.HasValue)
            {
                return StandIn.Account(signedIn.Value);
            }
            return StandIn.SavedSignIn && !signedOut ? StandIn.Account(StandIn.Platform) : null;
        }

        public void Login(ApolloPlatform platform)
        {
            Debug.Log("Apollo: Login " + platform);
            // The QR-code flow signs in to WeChat without the app; the apps must be installed.
            ApolloResult result = StandIn.LoginResult;
            if (platform == ApolloPlatform.QRWechat)
            {
                platform = ApolloPlatform.Wechat;
            }
            else if (platform != ApolloPlatform.Guest && !IsPlatformInstalled(platform))
            {
                result = ApolloResult.PlatformNotInstall;
            }
            ApolloAccountInfo info = result == ApolloResult.Ok ? StandIn.Account(platform) : null;
            StandIn.Later(() => {
                // The sign-in is saved when the login answers, not before.
                if (info != null)
                {
                    signedIn = platform;
                }
                Debug.Log("Apollo: LoginEvent " + result + (info == null ? string.Empty : " " + info.OpenId));
                if (LoginEvent != null)
                {
                    LoginEvent(result, info);
                }
            });
        }

        public void Logout()
        {
            Debug.Log("Apollo: Logout");
            signedIn = null;
            signedOut = true;
        }

        public ApolloResult GetRecord(ref ApolloAccountInfo accountInfo)
        {
            ApolloAccountInfo record = Record();
            if (record == null)
            {
                return ApolloResult.NeedLogin;
            }
            accountInfo = record;
            return ApolloResult.Ok;
        }

        public bool IsPlatformInstalled(ApolloPlatform platform)
        {
            switch (platform)
            {
                case ApolloPlatform.QQ:
                    return StandIn.QQInstalled;
                case ApolloPlatform.Wechat:
                    return StandIn.WechatInstalled;
                default:
                    return false;
            }
        }

        public void RefreshAccessToken()
        {
            Debug.Log("Apollo: RefreshAccessToken");
            ApolloAccountInfo record = Record();
            StandIn.Later(() => {
                if (RefreshAtkEvent != null)
                {
                    RefreshAtkEvent(record == null ? ApolloResult.NeedLogin : ApolloResult.Ok,
                        record == null ? new List<ApolloToken>() : record.TokenList);
                }
            });
        }
    }
}
