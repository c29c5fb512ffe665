// Stands in for the Apollo report service (crash reporting): it logs what it is asked to enable.
using UnityEngine;

namespace Apollo
{
    public enum LogSeverity
    {
        LogException,
    }

    public interface IApolloReportService : IApolloServiceBase
    {
        void EnableExceptionHandler(LogSeverity level);
    }

    public class ApolloReportService : IApolloReportService
    {
        private static ApolloReportService instance;
        public static ApolloReportService Instance
        {
            get { return instance ?? (instance = new ApolloReportService()); }
        }

        internal static void Drop()
        {
            instance = null;
        }

        public void ApolloReportInit(bool catchCallstack, bool crashReport)
        {
            Debug.Log("Apollo: report init (callstack " + catchCallstack + ", crash report " + crashReport + ")");
        }

        public void EnableExceptionHandler(LogSeverity level)
        {
            Debug.Log("Apollo: exception handler at " + level);
        }
    }
}
