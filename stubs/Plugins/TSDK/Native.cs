// Stands in for the native TSDK library and the game server behind it: takes (cmd, struct bytes)
// from TSDKWrapper, prints each request and answers from a JSON rules file; replies come up on the
// next frame. Config downloads are served from the shipped 002_ValviDor/Config files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using TSDKMessage;
using UnityEngine;

namespace TSDKNative
{
    public static class Native
    {
        class Pending
        {
            public int frame;
            public int cmd;
            public byte[] data;
        }

        static readonly Queue<Pending> pending = new Queue<Pending>();
        static JsonElement[] rules = new JsonElement[0];

        /// <summary>Every request received since Install, as printed: "Name {fields}".</summary>
        public static readonly List<string> Received = new List<string>();

        // The layout of each request code. Codes sent with several layouts (the CGI codes) are
        // recognised by size.
        static readonly Dictionary<UnityToTSDK, Type> requests = new Dictionary<UnityToTSDK, Type>
        {
            { UnityToTSDK.Initialize, typeof(U2TMsgInitialize) },
            { UnityToTSDK.ReSet, typeof(U2TMsgReset) },
            { UnityToTSDK.CtLogin, typeof(U2TMsgCtLogin) },
            { UnityToTSDK.SetLoginInfo, typeof(U2TMsgSetLoginInfo) },
            { UnityToTSDK.SetAppInfo, typeof(U2TMsgSetAppInfo) },
            { UnityToTSDK.QuickEnterGame, typeof(U2TMsgQuickEnterGame) },
            { UnityToTSDK.SendEnterPrivateGame, typeof(U2TMsgQuickEnterGame) },
            { UnityToTSDK.DownloadCfgIni, typeof(U2TMsgDownloadConfig) },
            { UnityToTSDK.QueryPlayerMoney, typeof(U2TMsgQueryPlayerMoney) },
            { UnityToTSDK.SendFeedback, typeof(U2TMsgSendFeedback) },
            { UnityToTSDK.GetMailInfo, typeof(U2TMsgMailType) },
            { UnityToTSDK.RequestOnlineNumber, typeof(U2TMsgOnlineNumber) },
            { UnityToTSDK.EnterRoom, typeof(U2TMsgEnterRoom) },
            { UnityToTSDK.ReqUserSitDown, typeof(U2TMsgUserSitDown) },
            { UnityToTSDK.ReqGetItemInfo, typeof(U2TMsgRequestItemInfo) },
            { UnityToTSDK.ReqRankList, typeof(U2TMsgRequestRankList) },
            { UnityToTSDK.ReqPersonalInfo, typeof(U2TMsgRequestPersonalInfo) },
            { UnityToTSDK.ReqIsGivenDonner, typeof(U2TIsGivenDonner) },
            { UnityToTSDK.ReqChat, typeof(U2TMsgChat) },
            { UnityToTSDK.ReqMissionAward, typeof(U2TMsgRequestMissionAward) },
            { UnityToTSDK.ReqAllMissions, typeof(U2TMsgRequestMissionInfo) },
            { UnityToTSDK.ReqMissionStatus, typeof(U2TMsgRequestMissionStatus) },
            { UnityToTSDK.ReqFriendAction, typeof(U2TMsgFriendAction) },
            { UnityToTSDK.ReqCustomizeConfig, typeof(U2TMsgCustomizeConfig) },
            { UnityToTSDK.ReqFriendPreferenceSetReceiveRequest, typeof(U2TMsgFriendPreferenceSetReceiveRequest) },
            { UnityToTSDK.ReqGiveGiftOnTable, typeof(U2TMsgRequestGiveGiftOnTable) },
            { UnityToTSDK.ReqGiveGiftOnRank, typeof(U2TMsgRequestGiveGiftOnRank) },
            { UnityToTSDK.ReqLLuckyWheelResult, typeof(U2TMsgLuckyWheelResult) },
            { UnityToTSDK.ReqAskForBean, typeof(U2TMsgAskForBean) },
            { UnityToTSDK.ReqItemExchangeExecute, typeof(ValviDor.Exchange.Adapter.U2TItemExchange) },
            { UnityToTSDK.ReqItemExchangeGetRecord, typeof(ValviDor.Exchange.Adapter.U2TFetchExchangeRecord) },
            { UnityToTSDK.ReqQueryBeanList, typeof(U2TMsgQueryPresentList) },
            { UnityToTSDK.ReqIgnoreDoner, typeof(U2TMsgIgnoreDoner) },
            { UnityToTSDK.ReqPresentDonerForAsk, typeof(U2TMsgPresentDoner) },
            { UnityToTSDK.SendGameMessage, typeof(U2TMsgGameMessage) },
            { UnityToTSDK.ReqOnlineFriend, typeof(U2TMsgRequestList) },
            { UnityToTSDK.ReqFriendTogetherList, typeof(U2TMsgRequestList) },
            { UnityToTSDK.ReqQueryDateInfo, typeof(ReqQueryDateInfo) },
            { UnityToTSDK.ReqFriendInvite, typeof(U2TMsgFriendInvite) },
            { UnityToTSDK.RankCompetitionInfoReq, typeof(RankCompetitionInfoReq) },
            { UnityToTSDK.ReqRollText, typeof(U2TReqRollText) },
            { UnityToTSDK.ReqMatchSeries, typeof(ReqFetchSeriesList) },
            { UnityToTSDK.ReqGameRank, typeof(ReqGameRank) },
            { UnityToTSDK.ReqJoinGame, typeof(ReqJoinGame) },
            { UnityToTSDK.ReqStartMatchGame, typeof(ReqStartGame) },
            { UnityToTSDK.LogMessage, typeof(U2TMsgLog) },
        };

        /// <summary>
        /// Starts a session: nothing pending, nothing received, the rules of this file (null: the
        /// repository's Player/rules/default.json), and the player's "push FILE" command.
        /// </summary>
        public static void Install(string rulesFile)
        {
            pending.Clear();
            Received.Clear();
            LoadRules(rulesFile ?? FindInRepository(Path.Combine("Player", "rules", "default.json")));
            Host.AddCommand("push", file => Push(file.Trim().Trim('"')));
        }

        public static void LoadRules(string rulesFile)
        {
            rules = ReadRules(rulesFile);
        }

        // A file's rules, followed by those of the Player/rules file its "then" names.
        static JsonElement[] ReadRules(string rulesFile)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(rulesFile)))
            {
                JsonElement[] own = doc.RootElement.GetProperty("rules").EnumerateArray().Select(r => r.Clone()).ToArray();
                if (!doc.RootElement.TryGetProperty("then", out JsonElement then))
                    return own;
                return own.Concat(ReadRules(FindInRepository(Path.Combine("Player", "rules", then.GetString())))).ToArray();
            }
        }

        /// <summary>Sends the replies listed in FILE (a JSON array, as in a rule's "reply").</summary>
        public static void Push(string file)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                foreach (JsonElement reply in doc.RootElement.EnumerateArray()) Reply(reply);
            }
        }

        /// <summary>What the wrapper calls to hand a message down.</summary>
        public static void Send(int cmd, byte[] data)
        {
            UnityToTSDK code = (UnityToTSDK)cmd;
            string name = Enum.IsDefined(typeof(UnityToTSDK), code) ? code.ToString() : cmd.ToString();
            object request = Unpack(code, data);
            string fields;
            if (request is U2TMsgGameMessage game)
                fields = GameMessageCodec.DescribeRequest(game.messageBody, game.msgBodyLen);
            else
                fields = request != null ? JsonFill.Describe(request) : "(" + data.Length + " bytes)";
            string line = name + " " + fields;
            Received.Add(line);
            Debug.Log("[server] <- " + line);

            if (code == UnityToTSDK.DownloadCfgIni)
                ServeConfig((U2TMsgDownloadConfig)request);
            else if (code == UnityToTSDK.WhiteListPathQuery)
                ServeLogConfig();

            foreach (JsonElement rule in rules)
            {
                // By value, so either name of a code with two names matches.
                if ((UnityToTSDK)Enum.Parse(typeof(UnityToTSDK), rule.GetProperty("on").GetString()) != code) continue;
                JsonElement match;
                if (rule.TryGetProperty("match", out match) && !line.Contains(match.GetString())) continue;
                JsonElement replies;
                if (rule.TryGetProperty("reply", out replies))
                    foreach (JsonElement reply in replies.EnumerateArray()) Reply(reply);
                break;
            }
        }

        /// <summary>What the wrapper calls each frame: the next message sent before this frame.</summary>
        public static bool Receive(out int cmd, out byte[] data)
        {
            cmd = 0;
            data = null;
            if (pending.Count == 0 || pending.Peek().frame >= Time.frameCount) return false;
            Pending next = pending.Dequeue();
            cmd = next.cmd;
            data = next.data;
            return true;
        }

        static void Enqueue(TSDKToUnity code, object msg, string description)
        {
            byte[] data = msg == null ? new byte[0] : TSDKWrapper.ToBytes(msg);
            pending.Enqueue(new Pending { frame = Time.frameCount, cmd = (int)code, data = data });
            Debug.Log("[server] -> " + code + (description == null ? "" : " " + description));
        }

        static void Enqueue(TSDKToUnity code, object msg)
        {
            Enqueue(code, msg, JsonFill.Describe(msg));
        }

        /// <summary>
        /// {"code": TSDKToUnity name, "type": TSDKMessage struct, "fields": {...}}; "cgi": a JSON
        /// body for a T2UResponseCgi; "game": a game notice for a T2UMsgGameMsg.
        /// </summary>
        static void Reply(JsonElement reply)
        {
            TSDKToUnity code = (TSDKToUnity)Enum.Parse(typeof(TSDKToUnity), reply.GetProperty("code").GetString());
            JsonElement part;
            object msg = null;
            if (reply.TryGetProperty("type", out part))
                msg = JsonFill.Create(MessageType(part.GetString()), EmptyObject);
            else if (reply.TryGetProperty("cgi", out part))
                msg = JsonFill.Create(typeof(T2UResponseCgi), EmptyObject);
            if (reply.TryGetProperty("cgi", out part))
            {
                // A CGI reply: result 200, the server's clock, and the JSON body as text.
                string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                JsonFill.Fill(msg, JsonSerializer.SerializeToElement(new Dictionary<string, object>
                {
                    { "result", 200 }, { "serverTime", now }, { "serverTimeLength", now.Length }, { "data", part.GetRawText() }
                }));
            }
            if (reply.TryGetProperty("game", out part))
            {
                byte[] body = GameMessageCodec.PackNotify(part);
                byte[] buffer = new byte[32768];
                Array.Copy(body, buffer, body.Length);
                Enqueue(code, new T2UMsgGameMsg { nMessageLen = body.Length, byMessageBody = buffer }, part.GetRawText());
                return;
            }
            if (reply.TryGetProperty("fields", out part))
                JsonFill.Fill(msg, part);
            Enqueue(code, msg, msg == null ? null : JsonFill.Describe(msg));
        }

        static readonly JsonElement EmptyObject = JsonDocument.Parse("{}").RootElement.Clone();

        static Type MessageType(string name)
        {
            Type t = typeof(T2UMsgSelfInfo).Assembly.GetType("TSDKMessage." + name) ?? typeof(T2UMsgSelfInfo).Assembly.GetType(name); // or a full name, for a project class's own reply type
            if (t == null) throw new ArgumentException("no message type TSDKMessage." + name);
            return t;
        }

        // The game hall downloads a config into the data folder's Config/ and reports it done.
        static void ServeConfig(U2TMsgDownloadConfig req)
        {
            string name = TSDKWrapper.GetString(req.szFileName);
            string source = Path.Combine(ShippedConfig(), name);
            if (!File.Exists(source))
            {
                Debug.Log("[server] no config " + name);
                return;
            }
            string folder = Path.Combine(Application.persistentDataPath, "Config");
            Directory.CreateDirectory(folder);
            File.Copy(source, Path.Combine(folder, name), true);
            Enqueue(TSDKToUnity.RspDownloadCfgEnd, new T2UMsgDownloadConfig { shStuffID = req.shStuffID, szFileName = TSDKWrapper.GetBytes(name, 128) });
        }

        // The log/update config goes to <data>/Log243/LogConfig.xml; the reply names the folder.
        static void ServeLogConfig()
        {
            string folder = Application.persistentDataPath + "/";
            string target = Path.Combine(folder, "Log243", "LogConfig.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(Path.Combine(ShippedConfig(), "Log243", "LogConfig.xml"), target, true);
            Enqueue(TSDKToUnity.NotifyWhiteListPath, new T2UMsgWhiteListPath { Length = folder.Length, Path = TSDKWrapper.GetBytes(folder, 1024) });
        }

        static string ShippedConfig()
        {
            return FindInRepository(Path.Combine("002_ValviDor", "Config"));
        }

        // A path of the repository the program runs from (searched upwards from the executable).
        static string FindInRepository(string relative)
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, relative);
                if (File.Exists(candidate) || Directory.Exists(candidate)) return candidate;
            }
            throw new FileNotFoundException("not found above " + AppContext.BaseDirectory + ": " + relative);
        }

        static object Unpack(UnityToTSDK code, byte[] data)
        {
            Type t;
            if (!requests.TryGetValue(code, out t) || Marshal.SizeOf(t) != data.Length)
            {
                // A layout of this size, when only one request layout has it.
                Type[] bySize = typeof(U2TMsgCommon).Assembly.GetTypes()
                    .Where(x => x.IsValueType && x.Namespace == "TSDKMessage" && x.Name.StartsWith("U2T") && x.IsLayoutSequential && SizeOf(x) == data.Length)
                    .ToArray();
                t = bySize.Length == 1 ? bySize[0] : data.Length == 4 ? typeof(U2TMsgCommon) : null;
            }
            return t == null ? null : TSDKWrapper.FromBytes(t, data);
        }

        static int SizeOf(Type t)
        {
            try { return Marshal.SizeOf(t); }
            catch (ArgumentException) { return -1; }
        }
    }
}
