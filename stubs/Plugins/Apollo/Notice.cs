// Stands in for the Apollo notice service: the notices come from the JSON file the --notices option
// names (an array of objects with the ApolloNoticeData fields); none by default.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace Apollo
{
    public class ApolloNoticePicData
    {
        public string PicPath;
    }

    public class ApolloNoticeData
    {
        public APOLLO_NOTICE_CONTENTTYPE ContentType;
        public string MsgScene;
        public string StartTime;
        public string EndTime;
        public string MsgTitle;
        public string MsgContent;
        public string MsgUrl;
        public List<ApolloNoticePicData> PicDataList = new List<ApolloNoticePicData>();
    }

    public class ApolloNoticeInfo : ApolloBufferBase
    {
        public List<ApolloNoticeData> DataList = new List<ApolloNoticeData>();
    }

    public interface INotice : IApolloServiceBase
    {
        void GetNoticeData(APOLLO_NOTICETYPE type, string scene, ref ApolloNoticeInfo info);
    }

    public class NoticeService : INotice
    {
        public const int ServiceName = ApolloServiceType.Notice;

        public void GetNoticeData(APOLLO_NOTICETYPE type, string scene, ref ApolloNoticeInfo info)
        {
            info = new ApolloNoticeInfo();
            if (StandIn.NoticesFile != null)
            {
                JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
                options.Converters.Add(new JsonStringEnumConverter());
                info.DataList = JsonSerializer.Deserialize<List<ApolloNoticeData>>(File.ReadAllText(StandIn.NoticesFile), options);
            }
            Debug.Log("Apollo: GetNoticeData " + type + " scene " + scene + ": " + info.DataList.Count + " notice(s)");
        }
    }
}
