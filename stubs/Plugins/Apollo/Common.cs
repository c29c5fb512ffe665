// Stands in for the Apollo common service: OpenUrl logs the page the SDK's browser would open.
using UnityEngine;

namespace Apollo
{
    public interface IApolloCommonService : IApolloServiceBase
    {
        void OpenUrl(string url);
    }

    public class CommonService : IApolloCommonService
    {
        public const int ServiceName = ApolloServiceType.Common;

        public void OpenUrl(string url)
        {
            Debug.Log("Apollo: OpenUrl " + url);
        }
    }
}
