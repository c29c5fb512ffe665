// The Apollo stand-in's settings, which the start options fill (--account, --installed, --notices,
// --wakeup, --login-result), and the runner that delivers its callbacks a frame later on the virtual clock.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Apollo
{
    public static class StandIn
    {
        /// <summary>The account that signs in.</summary>
        public static string OpenId;
        public static ApolloPlatform Platform;
        public static string Pf;
        public static string PfKey;
        public static string AccessToken;
        public static string PayToken;
        /// <summary>Whether the SDK holds a saved sign-in of that account when the game starts.</summary>
        public static bool SavedSignIn;
        public static bool QQInstalled;
        public static bool WechatInstalled;
        /// <summary>JSON file with the notices (an array of ApolloNoticeData fields); none when null.</summary>
        public static string NoticesFile;
        /// <summary>A platform wake-up handed to the first quick-login notify that is set.</summary>
        public static ApolloWakeupInfo Wakeup;
        /// <summary>What the platform answers a login when the app is there (--login-result sets cancel, network or busy).</summary>
        public static ApolloResult LoginResult;

        static StandIn()
        {
            Reset();
        }

        /// <summary>Back to the defaults; drops the SDK's state and subscribers.</summary>
        public static void Reset()
        {
            OpenId = "standin-openid";
            Platform = ApolloPlatform.QQ;
            Pf = "standin-pf";
            PfKey = "standin-pfkey";
            AccessToken = "standin-access-token";
            PayToken = "standin-pay-token";
            SavedSignIn = true;
            QQInstalled = true;
            WechatInstalled = true;
            NoticesFile = null;
            Wakeup = null;
            LoginResult = ApolloResult.Ok;
            IApollo.Drop();
        }

        /// <summary>"OPENID[:PLATFORM[:PF[:PFKEY[:ACCESSTOKEN[:PAYTOKEN]]]]]", or "none" for no saved sign-in.</summary>
        public static void SetAccount(string value)
        {
            if (value == "none")
            {
                SavedSignIn = false;
                return;
            }
            string[] parts = value.Split(':');
            OpenId = parts[0];
            if (parts.Length > 1) Platform = ParsePlatform(parts[1]);
            if (parts.Length > 2) Pf = parts[2];
            if (parts.Length > 3) PfKey = parts[3];
            if (parts.Length > 4) AccessToken = parts[4];
            if (parts.Length > 5) PayToken = parts[5];
            SavedSignIn = true;
        }

        /// <summary>"qq,wechat", "qq", "wechat" or "none".</summary>
        public static void SetInstalled(string value)
        {
            List<string> apps = new List<string>(value.ToLowerInvariant().Split(','));
            QQInstalled = apps.Contains("qq");
            WechatInstalled = apps.Contains("wechat");
        }

        /// <summary>"OPENID[:PLATFORM[:MESSAGEEXT[:KEY=VALUE,...]]]"; the platform defaults to the account's.</summary>
        public static void SetWakeup(string value)
        {
            string[] parts = value.Split(new[] { ':' }, 4);
            Wakeup = new ApolloWakeupInfo();
            Wakeup.OpenId = parts[0];
            Wakeup.Platform = parts.Length > 1 ? ParsePlatform(parts[1]) : Platform;
            Wakeup.MessageExt = parts.Length > 2 ? parts[2] : string.Empty;
            if (parts.Length > 3)
            {
                foreach (string pair in parts[3].Split(','))
                {
                    int eq = pair.IndexOf('=');
                    Wakeup.ExtensionInfo.Add(new ApolloKVPair(pair.Substring(0, eq), pair.Substring(eq + 1)));
                }
            }
        }

        private static ApolloPlatform ParsePlatform(string name)
        {
            return (ApolloPlatform)Enum.Parse(typeof(ApolloPlatform), name, true);
        }

        internal static ApolloAccountInfo Account(ApolloPlatform platform)
        {
            ApolloAccountInfo info = new ApolloAccountInfo();
            info.Platform = platform;
            info.OpenId = OpenId;
            info.Pf = Pf;
            info.PfKey = PfKey;
            info.TokenList.Add(new ApolloToken { Type = ApolloTokenType.Access, Value = AccessToken });
            info.TokenList.Add(new ApolloToken { Type = ApolloTokenType.Pay, Value = PayToken });
            return info;
        }

        private static Callbacks runner;

        /// <summary>Runs the callback on the next frame, as the SDK answers from its own thread.</summary>
        internal static void Later(Action callback)
        {
            if (!runner)
            {
                GameObject go = new GameObject("Apollo");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Callbacks>();
            }
            runner.StartCoroutine(NextFrame(callback));
        }

        private static IEnumerator NextFrame(Action callback)
        {
            yield return null;
            callback();
        }

        internal class Callbacks : MonoBehaviour
        {
        }
    }
}
