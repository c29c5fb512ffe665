// Stands in for the Apollo quick-login service: the platform wake-up that launched the game (from
// the --wakeup option) goes to the first notify that is set.
using System.Collections.Generic;
using UnityEngine;

namespace Apollo
{
    public class ApolloKVPair
    {
        public string Key;
        public string Value;

        public ApolloKVPair(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }

    public class ApolloWakeupInfo : ApolloBufferBase
    {
        public ApolloPlatform Platform;
        public string OpenId;
        public string MessageExt = string.Empty;
        public List<ApolloKVPair> ExtensionInfo = new List<ApolloKVPair>();
    }

    public interface IApolloQuickLoginService : IApolloServiceBase
    {
        void SetQuickLoginNotify(ApolloQuickLoginNotify notify);
    }

    internal class ApolloQuickLoginService : IApolloQuickLoginService
    {
        /// <summary>A wake-up held by the SDK is handed over at once, like one that arrived before
        /// the game listened.</summary>
        public void SetQuickLoginNotify(ApolloQuickLoginNotify notify)
        {
            ApolloWakeupInfo wakeup = StandIn.Wakeup;
            if (wakeup != null && notify != null)
            {
                StandIn.Wakeup = null;
                Debug.Log("Apollo: wake-up " + wakeup.Platform + " " + wakeup.OpenId + " " + wakeup.MessageExt);
                notify(wakeup);
            }
        }
    }
}
