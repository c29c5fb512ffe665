// Stand-in for the game server's side of the game-message channel: packs the notices the rules
// file names into TDR bytes and reads back what the client sent, through the HuanLeGameSo classes.
using System;
using System.Text.Json;
using HuanLeGameSo;

namespace TSDKNative
{
    public static class GameMessageCodec
    {
        /// <summary>
        /// {"type": "CMD_NOTIFY_...", ...fields of stNOTIFY_...} to the bytes of a SoNotifyMsgTV,
        /// the body of a T2UMsgGameMsg.
        /// </summary>
        public static byte[] PackNotify(JsonElement msg)
        {
            JsonElement type = msg.GetProperty("type");
            SJ_MSG_NOTIFY_TYPE t = type.ValueKind == JsonValueKind.String
                ? (SJ_MSG_NOTIFY_TYPE)Enum.Parse(typeof(SJ_MSG_NOTIFY_TYPE), type.GetString())
                : (SJ_MSG_NOTIFY_TYPE)type.GetInt32();
            SoNotifyMsgTV notify = new SoNotifyMsgTV();
            notify.iType = (int)t;
            object body = notify.stValue.select(notify.iType);
            foreach (JsonProperty p in msg.EnumerateObject())
            {
                if (p.Name == "type") continue;
                if (body == null) throw new ArgumentException(t + " carries no fields");
                JsonFill.FillField(body, p.Name, p.Value);
            }
            byte[] buffer = new byte[32768];
            int used = 0;
            ApolloTdr.TdrError.ErrorType ret = notify.pack(ref buffer, buffer.Length, ref used, 0);
            if (ret != ApolloTdr.TdrError.ErrorType.TDR_NO_ERROR) throw new ArgumentException(t + ": " + ret);
            Array.Resize(ref buffer, used);
            return buffer;
        }

        /// <summary>The request type and its body's fields, from the bytes of a SoReqMsgTV.</summary>
        public static string DescribeRequest(byte[] body, int len)
        {
            SoReqMsgTV req = new SoReqMsgTV();
            int used = 0;
            ApolloTdr.TdrError.ErrorType ret = req.unpack(ref body, len, ref used, 0);
            string name = Enum.IsDefined(typeof(SJ_MSG_REQUEST_TYPE), req.iType) ? ((SJ_MSG_REQUEST_TYPE)req.iType).ToString() : req.iType.ToString();
            if (ret != ApolloTdr.TdrError.ErrorType.TDR_NO_ERROR) return name + " (" + ret + ")";
            object value = req.stValue.select(req.iType);
            return value == null ? name : name + " " + JsonFill.Describe(value);
        }
    }
}
