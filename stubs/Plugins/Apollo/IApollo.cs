// Stands in for the Apollo SDK's entry point: IApollo.Instance, ApolloInfo and the service table that
// GetService reads, under every alias the callers use. Nothing is rebuilt; see StandIn.cs.
using System.Collections.Generic;
using UnityEngine;

namespace Apollo
{
    public class ApolloInfo
    {
        public string QQAppId;
        public string WXAppId;

        public ApolloInfo(string qqAppId, string wxAppId, int maxMessageBufferSize, string pluginName)
        {
            QQAppId = qqAppId;
            WXAppId = wxAppId;
        }
    }

    public interface IApolloServiceBase
    {
    }

    /// <summary>
    /// Service numbers for GetService. 7 (quick login) and 8 (common) are the literals callers
    /// pass; the other numbers are chosen here. Every alias maps to the same number.
    /// </summary>
    public static class ApolloServiceType
    {
        public const int Sns = 2;
        public const int ReportService = 5;
        public const int QuickLoginService = 7;
        public const int Common = 8;
        public const int Notice = 9;
        public const int ApolloServiceType_Sns = Sns;
        public const int ApolloServiceType_Common = Common;
    }

    public static class ApolloServices
    {
        public const int CommonService = ApolloServiceType.Common;
        public const int QUICK_LOGIN = ApolloServiceType.QuickLoginService;
    }

    public static class ApolloService
    {
        public const int Sns = ApolloServiceType.Sns;
    }

    public class IApollo
    {
        private static IApollo instance;
        public static IApollo Instance
        {
            get { return instance ?? (instance = new IApollo()); }
        }

        private readonly ApolloAccountService account = new ApolloAccountService();
        private readonly Dictionary<int, IApolloServiceBase> services = new Dictionary<int, IApolloServiceBase>();

        private IApollo()
        {
            services[ApolloServiceType.Sns] = new ApolloSnsService();
            services[ApolloServiceType.ReportService] = ApolloReportService.Instance;
            services[ApolloServiceType.QuickLoginService] = new ApolloQuickLoginService();
            services[ApolloServiceType.Common] = new CommonService();
            services[ApolloServiceType.Notice] = new NoticeService();
        }

        /// <summary>Drops the instance, its services and their subscribers (StandIn.Reset).</summary>
        internal static void Drop()
        {
            instance = null;
            ApolloReportService.Drop();
        }

        public ApolloResult Initialize(ApolloInfo info)
        {
            Debug.Log("Apollo: Initialize qq app " + info.QQAppId + ", wechat app " + info.WXAppId);
            return ApolloResult.Ok;
        }

        public IApolloAccountService GetAccountService()
        {
            return account;
        }

        public IApolloServiceBase GetService(int type)
        {
            IApolloServiceBase service;
            services.TryGetValue(type, out service);
            return service;
        }
    }

    /// <summary>The SDK's own log helper.</summary>
    public static class ADebug
    {
        public static void LogError(string message)
        {
            Debug.LogError("Apollo: " + message);
        }
    }
}

namespace Apollo.Framework
{
    // Two scripts import this namespace and use nothing from it.
}
