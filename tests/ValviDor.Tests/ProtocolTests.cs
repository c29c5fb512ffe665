/*
 * Tests the game-message path at byte level. A notice pushed by the scripted server reaches
 * GameMsgCenter and shows its alert. GameMessageCodec.PackNotify turns a JSON notice into bytes
 * that SoNotifyMsgTV.unpack reads back, and SoReqMsgTV.pack writes only the union member its iType
 * selects.
 */
using System;
using System.IO;
using System.Text.Json;
using HuanLeGameSo;
using TSDKNative;
using UnityEngine;
using Xunit;

public class ProtocolTests
{
    [Fact]
    public void AGameNoticeFromTheServerReachesGameMsgCenter()
    {
        JobRun.Reset();
        // Instance is taken before the push, so the center is in place when the notice arrives.
        ValviDor.Model.GameMsgCenter center = ValviDor.Model.GameMsgCenter.Instance;
        // The alert that the notice raises is built under this UI Root, which the dump then reads.
        new GameObject("UI Root").AddComponent<UIRoot>();

        string file = Path.Combine(Path.GetTempPath(), "ValviDor.Tests.push." + Guid.NewGuid().ToString("N") + ".json");
        File.WriteAllText(file, "[{ \"code\": \"NotifyGameMessage\", \"game\": { \"type\": \"CMD_NOTIFY_SCENE_INFO\", \"iNID\": 1 } }]");
        Host.Execute("push " + file);
        Host.Frame();
        File.Delete(file);

        // iNID 1 is "too few beans": the alert offers the store.
        Assert.Contains("您的豆子太少啦，去商城买点吧", Host.Dump("UI Root"));
    }

    [Fact]
    public void NoticeFromRulesJsonUnpacksWithItsFields()
    {
        JsonElement msg = JsonDocument.Parse(@"{""type"": ""CMD_NOTIFY_GIVE_CARDS"", ""iCardnum"": 2, ""m_realcards"": [18, 18],
            ""iM_realcardsnum"": 2, ""iWhogivethiscards"": 3, ""chBFinishThisLound"": 1, ""nTLVNum"": 1,
            ""astTLVInfo"": [{""nType"": 10, ""stValue"": {""stTrustInfo"": {""Trust"": [0, 0, 1, 0]}}}]}").RootElement;
        byte[] body = GameMessageCodec.PackNotify(msg);

        SoNotifyMsgTV notify = new SoNotifyMsgTV();
        int pos = 0;
        Assert.Equal(ApolloTdr.TdrError.ErrorType.TDR_NO_ERROR, notify.unpack(ref body, body.Length, ref pos, 0));
        // pos ending at body.Length shows that unpack consumed every packed byte.
        Assert.Equal(body.Length, pos);

        Assert.Equal(SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_GIVE_CARDS, (SJ_MSG_NOTIFY_TYPE)notify.iType);
        TCMD_NOTIFY_GIVE_CARDS give = notify.stValue.stNOTIFY_GIVE_CARDS;
        Assert.Equal(new[] { 18, 18 }, give.m_realcards[..2]);
        // m_realcards is a fixed 26-slot array; the two given cards fill its first slots.
        Assert.Equal(26, give.m_realcards.Length);
        Assert.Equal(3, give.iWhogivethiscards);
        Assert.Equal(1, give.chBFinishThisLound);
        Assert.Equal((int)pub_cmd_down_list.eM_DOWN_TLV_TRUST, give.astTLVInfo[0].nType);
        Assert.Equal(1, give.astTLVInfo[0].stValue.stTrustInfo.Trust[2]);
        // Only the member named by the type is unpacked, and the others stay null.
        Assert.Null(notify.stValue.stNOTIFY_ORDER);
    }

    [Fact]
    public void RequestUnionPacksOnlyTheSelectedMember()
    {
        USJReqMsgTVValue value = new USJReqMsgTVValue();
        TCMD_REQUEST_ORDER order = new TCMD_REQUEST_ORDER();
        order.iWhoeschair = 2;
        order.iCharcard = 0x12;
        order.iNum = 2;
        value.stREQUEST_ORDER = order;
        TCMD_REQUEST_TRUST trust = new TCMD_REQUEST_TRUST();
        trust.chBTrust = 1;
        value.stREQUEST_TRUST = trust;

        SoReqMsgTV req = new SoReqMsgTV();
        // iType selects the order member, so the trust member set above is left out of the bytes.
        req.iType = (int)SJ_MSG_REQUEST_TYPE.CMD_REQUEST_ORDER;
        req.stValue = value;
        byte[] body = new byte[1024];
        int used = 0;
        Assert.Equal(ApolloTdr.TdrError.ErrorType.TDR_NO_ERROR, req.pack(ref body, body.Length, ref used, 0));

        // 4 (iType) + 2 (nTLVNum) + 8 unused TLV entries of 4 bytes + 3 ints: the trust member is not there.
        Assert.Equal(4 + 2 + 8 * 4 + 12, used);
        SoReqMsgTV back = new SoReqMsgTV();
        int pos = 0;
        // Unpacking only the used bytes restores the order member and leaves trust null.
        back.unpack(ref body, used, ref pos, 0);
        Assert.Null(back.stValue.stREQUEST_TRUST);
        Assert.Equal(0x12, back.stValue.stREQUEST_ORDER.iCharcard);
        // The description prints iCharcard 0x12 as decimal 18, and nTLVNum 0 with an empty TLV
        // list.
        Assert.Equal("CMD_REQUEST_ORDER {nTLVNum: 0, astTLVInfo: [], iWhoeschair: 2, iCharcard: 18, iNum: 2}",
            GameMessageCodec.DescribeRequest(body, used));
    }
}
