using static JobRun;
using System;
using TSDKNative;
using UnityEngine;
using Xunit;

// The table's overlays (match, friend room) and side jobs, each reached as the program reaches it:
// the saved sign-in, the lobby, quick play into the table (Table.Enter), then the job's own taps
// and the server's pushed notices.
public class TableOverlayJobTests : IDisposable
{
    public void Dispose()
    {
        Host.Start("Splash");
        Host.Out = null;
    }


    // Quick play finds us locked in the challenge match (20243): the lobby takes us back into it,
    // where the match asks for its introduction and signs us up again.
    const string Challenge =
        "{ \"on\": \"QuickEnterGame\", \"match\": \"sceneId: 20243\", \"reply\": [ { \"code\": \"RspQuickGame\", \"type\": \"T2UResponseQuickgame\", \"fields\": { \"bIsLocked\": 1, \"dwSceneID\": 20243, \"nSvrID\": 1, \"nRoomID\": 1 } }," +
        " { \"code\": \"RspEnterRoomSuccess\", \"type\": \"T2UMsgEnterRoom\", \"fields\": { \"nRoomID\": 1, \"iPlayerID\": 101 } } ] }," +
        "{ \"on\": \"QuickEnterGame\", \"reply\": [ { \"code\": \"RspQuickGame\", \"type\": \"T2UResponseQuickgame\", \"fields\": { \"bIsLocked\": 1, \"dwSceneID\": 20243, \"nSvrID\": 1, \"nRoomID\": 1 } } ] }," +
        "{ \"on\": \"ReqMatchIntroduction\", \"reply\": [ { \"code\": \"OnNotifyMatchIntroduction\", \"type\": \"RspMatchIntroduction\", \"fields\": { \"iQueryMatchSessionInterval\": 30000, \"iSecondsLimitToBuyBean\": 25, \"nStartPoint\": 1000 } } ] }," +
        "{ \"on\": \"ReqMatchSignup\", \"reply\": [ { \"code\": \"OnNotifyMatchSignUp\", \"type\": \"RspSignUp\", \"fields\": { \"nResultID\": 0 } }," +
        " { \"code\": \"OnNotifyMatchSignUpInfo\", \"type\": \"RspSignUpInfo\", \"fields\": { \"iInt32CurPlayerNum\": 3, \"iInt32LeftPlayerNum\": 1 } } ] }," +
        "{ \"on\": \"ReqMatchQuit\", \"reply\": [ { \"code\": \"OnNotifyMatchQuit\", \"type\": \"RspSignUp\", \"fields\": { \"nResultID\": 0 } } ] }";

    [Fact]
    public void TheChallengeMatchShowsItsSignUpPageAndItsButtonQuitsTheMatch()
    {
        Table.Enter(Table.RulesWith("table.json", Challenge));
        Host.Wait(1);
        string page = Host.Dump("UI Root/competition");
        Assert.Contains("Label label \"欢乐挑战赛\"", page);
        Assert.Contains("award label \"20000欢乐豆\"", page);
        Assert.Contains("rankTips label \"已报名[c][ffee5b]3[-][/c]人，还需[c][ffee5b]1[-][/c]人即可开始\"", page);
        Assert.Contains("score label \"1000\"", page);
        Run("tap \"UI Root/competition/rank/exitBtn\"", "wait 1");
        Assert.Contains(Native.Received, l => l.StartsWith("ReqMatchQuit"));
        Assert.DoesNotContain("rankTips", Host.Dump("UI Root/competition"));
        Assert.Equal("enroll", Host.Find("UI Root/competition/rank/exitBtn").GetComponent<UIButton>().normalSprite);
    }

    // A challenge hand is dealt (the table's deal, pushed: no table change in a match) and settles;
    // the match then says we are out, ninth of twelve. The result gives way to the eliminated
    // screen, whose sign-up button enters the next match.
    [Fact]
    public void OutOfTheChallengeMatchAfterTheHandShowsTheRankAndSignsUpAgain()
    {
        Table.Enter(Table.RulesWith("table.json", Challenge));
        Table.Push(Table.Replies("table.json", "ReqChangeTable"));
        Run("wait 2", "push " + Table.Rules("table-settle.json"), "wait 1");
        Table.Push("[ { \"code\": \"OnNotifyMatchMatchInfo\", \"type\": \"RspMatchInfo\", \"fields\": { \"iMatchSessionID\": 1, \"iPlayerStatus\": 2," +
            " \"iPlayerRoundStatus\": 5, \"iGameIdx\": 1, \"iRank\": 9, \"iTotalPeople\": 12, \"iDieOutPoint\": 500 } } ]");
        Run("wait 8");
        Assert.Equal("no object: UI Root/EliminateRoot\n", Host.Dump("UI Root/EliminateRoot"));
        Run("wait 4");
        Assert.Contains("eliminateDescription label \"很遗憾，你在本局获得第[FFDC1D] 9 [FFFFFF]名，再接再厉吧！\"", Host.Dump("UI Root/EliminateRoot"));
        int signUps = Native.Received.FindAll(l => l.StartsWith("ReqMatchSignup")).Count;
        Run("tap \"UI Root/EliminateRoot/eliminatePanel/signUp_btn\"", "wait 1");
        Assert.Equal(signUps + 1, Native.Received.FindAll(l => l.StartsWith("ReqMatchSignup")).Count);
        Assert.Equal("no object: UI Root/EliminateRoot\n", Host.Dump("UI Root/EliminateRoot"));
    }

    // Signed up and waiting for the match (player status 1): leaving the table forfeits, so the
    // menu's exit asks first; confirming leaves the room for the lobby.
    [Fact]
    public void LeavingTheChallengeMatchWhileSignedUpAsksFirst()
    {
        Table.Enter(Table.RulesWith("table.json", Challenge));
        Table.Push("[ { \"code\": \"OnNotifyMatchMatchInfo\", \"type\": \"RspMatchInfo\", \"fields\": { \"iMatchSessionID\": -1, \"iPlayerStatus\": 1, \"iPlayerRoundStatus\": 6 } } ]");
        Run("wait 1", "tap \"UI Root/XiaLaButton\"", "tap \"UI Root/XiaLaButton/Panel/background1/exitBtn\"");
        Assert.Equal("您当前正在比赛中，若退出则视为弃权，您确定退出吗？", JobRun.AlertText());
        Assert.DoesNotContain(Native.Received, l => l.StartsWith("ReqLeaveRoom"));
        Run("tap \"UI Root/Alert/AlertBox/ConfirmButton\"", "wait 1");
        Assert.Contains(Native.Received, l => l.StartsWith("ReqLeaveRoom"));
        Assert.Equal(1, Application.loadedLevel);
    }

    // Quick play finds us in our friend room (18243, room R123456); nobody else has sat down yet.
    const string FriendRoom =
        "{ \"on\": \"QuickEnterGame\", \"match\": \"sceneId: 18243\", \"reply\": [ { \"code\": \"RspQuickGame\", \"type\": \"T2UResponseQuickgame\", \"fields\": { \"bIsLocked\": 1, \"dwSceneID\": 18243, \"nSvrID\": 1, \"nRoomID\": 1 } }," +
        " { \"code\": \"OnNotifyCreateFriendRoomInfo\", \"type\": \"T2UCreateRoomInfo\", \"fields\": { \"SceneId\": 18243, \"RoomId\": \"R123456\" } }," +
        " { \"code\": \"RspEnterRoomSuccess\", \"type\": \"T2UMsgEnterRoom\", \"fields\": { \"nRoomID\": 1, \"iPlayerID\": 101 } } ] }," +
        "{ \"on\": \"QuickEnterGame\", \"reply\": [ { \"code\": \"RspQuickGame\", \"type\": \"T2UResponseQuickgame\", \"fields\": { \"bIsLocked\": 1, \"dwSceneID\": 18243, \"nSvrID\": 1, \"nRoomID\": 1 } } ] }," +
        "{ \"on\": \"ReqChangeTable\", \"reply\": [ { \"code\": \"NotifyUserList\", \"type\": \"T2UMsgUserList\", \"fields\": { \"playerNum\": 1, \"userItem\": [" +
        " { \"playerId\": 101, \"playerUin\": 10001, \"playerStatus\": 2, \"tableId\": 7, \"seatId\": 1, \"Nick\": \"小明\", \"llMoney\": 52000, \"gender\": 1 } ] } } ] }," +
        "{ \"on\": \"ReqOnlineFriend\", \"reply\": [ { \"code\": \"OnNotifyOnlineFriend\", \"type\": \"COnlineFriendListRsp\", \"fields\": { \"friendNum\": 1, \"friendInfos\": [" +
        " { \"unUin\": 20002, \"iAccountType\": 2, \"onlineState\": 1, \"nickName\": \"小红\" } ] } } ] }";

    [Fact]
    public void TheFriendRoomShowsItsRoomInvitesAnOnlineFriendAndTellsWhenSheSits()
    {
        Table.Enter(Table.RulesWith("table.json", FriendRoom));
        Host.Wait(1);
        string room = Host.Dump("UI Root/Friend Function");
        Assert.Contains("Room Description label \"好友私人房不进行欢乐豆结算，本房间全[c][FFEE5B]免费[-][/c]哦！\"", room);
        Assert.Contains("RoomID label \"房间:123456\"", room);
        Run("tap \"UI Root/Friend Function/Invite Online Friend\"", "wait 1");
        Assert.Contains("NickName label \"小红\"", Host.Dump("UI Root/Friend Function/Invite Friend Dialog"));
        Run("tap \"UI Root/Friend Function/Invite Friend Dialog/Firend Scroll/Friend Row/btn\"");
        Assert.Contains(Native.Received, l => l.StartsWith("ReqFriendInvite") && l.Contains("dwDestUin: 20002, dwSceneID: 18243"));
        // She comes and sits down: the room says so, and her row shows her in the room.
        Table.Push("[ { \"code\": \"NotifyUserEnter\", \"type\": \"T2UMsgUserEnter\", \"fields\": { \"playerId\": 102, \"playerUin\": 20002, \"playerStatus\": 2," +
            " \"tableId\": 7, \"seatId\": 2, \"Nick\": \"小红\", \"llMoney\": 30000, \"gender\": 2 } } ]");
        Run("wait 1");
        room = Host.Dump("UI Root/Friend Function");
        Assert.Contains("GameObject label \"玩家[c][FFEE5B]小红[-][/c]在房间中坐下啦\"", room);
        Assert.Contains("NickName label \"小红\"\n        Label\n", room);
    }

    [Fact]
    public void TheFriendRoomsSessionInviteSharesTheRoomToAQQSession()
    {
        Table.Enter(Table.RulesWith("table.json", FriendRoom));
        Run("wait 1", "tap \"UI Root/Friend Function/Invite Session Friend\"", "tap \"UI Root/Alert/AlertBox/ConfirmButton\"");
        Assert.Contains("Apollo: SendToQQ QSession \"[邀请]好友房\"", Output.ToString());
    }

    // 张三丰, seated across the table, asks to be our friend: an envelope flies to our avatar for a
    // few seconds, and a tap on it opens the friend requests with his.
    [Fact]
    public void AFriendRequestFromTheTableShowsAnEnvelopeThatOpensTheRequests()
    {
        Table.Enter(Table.RulesWith("table.json", "{ \"on\": \"ReqFriendRequestReadList\", \"reply\": [ { \"code\": \"OnNotifyFriendRequestReadList\", \"type\": \"T2UFriendRequestList\"," +
            " \"fields\": { \"result\": 0, \"requestCount\": 1, \"requests\": [ { \"uin\": 10003, \"accountType\": 2, \"nickname\": \"张三丰\" } ] } } ] }"));
        Table.Push("[ { \"code\": \"OnNotifyFriendGenericNotify\", \"type\": \"T2UFriendGenericNotify\", \"fields\": { \"notifyType\": 1, \"uin\": 10003, \"accountType\": 2, \"nickname\": \"张三丰\" } } ]");
        Run("wait 1", "tap \"UI Root/FriendRequestEnvelopeIcon\"", "wait 1");
        Assert.Contains("张三丰", Host.Dump("UI Root/FriendRequests"));
        Run("wait 6");
        Assert.Equal("no object: UI Root/FriendRequestEnvelopeIcon\n", Host.Dump("UI Root/FriendRequestEnvelopeIcon"));
    }

    // The lobby fetched today's missions ("今日完成%d局游戏", 3 games); at the table the server
    // says it is done: the mission button lights up and tells so for 8 seconds.
    [Fact]
    public void AMissionDoneAtTheTableLightsTheMissionButtonAndTellsSoForAWhile()
    {
        Table.Enter(Table.RulesWith("table.json", "{ \"on\": \"ReqAllMissions\", \"reply\": [ { \"code\": \"OnNotifyAllMissions\", \"type\": \"T2UMissions\"," +
            " \"fields\": { \"result\": 0, \"uin\": 10001, \"gameID\": 243, \"missionNum\": 1, \"missionInfo\": [ { \"missionID\": 1, \"missionType\": 2, \"missionStat\": 1 } ] } } ] }"));
        GameObject button = Host.Find("UI Root/MissionButton");
        Table.Push("[ { \"code\": \"BroadcastMissionStatus\", \"type\": \"T2UMissionProgress\", \"fields\": { \"m_uiUin\": 10001, \"m_shGameID\": 243," +
            " \"m_shMissionID\": 1, \"m_shMissionStatus\": 3, \"m_i64ConditionValue\": 3 } } ]");
        Run("wait 1");
        Assert.Contains("Label label \"恭喜亲完成\"今日完成3局游戏\"任务哦！\"", Host.Dump("UI Root/MissionButton/Tips"));
        Assert.Equal("renwu3", button.GetComponent<UIButton>().normalSprite);
        Run("wait 8");
        Assert.Equal("no object: UI Root/MissionButton/Tips\n", Host.Dump("UI Root/MissionButton/Tips"));
    }

    // Chosen from the room list (not quick play), a normal room shows the rookie picture guide on
    // its first three visits only; the count is kept in the player's preferences.
    [Fact]
    public void TheRookiePictureGuideShowsOnTheFirstThreeVisitsToARoom()
    {
        Table.Lobby(Table.Rules("table.json"));
        for (int visit = 1; visit <= 4; visit++)
        {
            Run("send \"UI Root/ModeSelectButtons\" EnterClassic", "tap \"UI Root/zoneList/XuanChang/RoomScrollView/Grid/Room1\"", "wait 2");
            Assert.Equal(3, Application.loadedLevel);
            Assert.Equal(visit <= 3, Host.Find("UI Root/Pic_Guide") != null);
            Run("tap \"UI Root/XiaLaButton\"", "tap \"UI Root/XiaLaButton/Panel/background1/exitBtn\"");
            if (Host.Find("UI Root/Alert") != null)
                Run("tap \"UI Root/Alert/AlertBox/ConfirmButton\"");
            Run("wait 3");
            Assert.Equal(1, Application.loadedLevel);
        }
    }

    // The main server is lost at the dealt table (NotifyReconnectMainsvr status 0 reconnecting, 1 given up,
    // 3 back in the game); the game hall's retry succeeds in the game.
    const string Lost = "[ { \"code\": \"NotifyReconnectMainsvr\", \"type\": \"T2UReconnectMainsvr\", \"fields\": { \"iStatus\": {0} } } ]";
    static readonly string Retry = "{ \"on\": \"ReqReconnectMainsvr\", \"reply\": " + Lost.Replace("{0}", "3") + " }";

    // After 5 s of reconnecting the table says the network is unstable; when the hall gives up it
    // offers to retry, which asks again; back in the game, the table asks for the game info again.
    [Fact]
    public void ALostMainServerPromptsOffersARetryAndResyncsTheTable()
    {
        Table.Enter(Table.RulesWith("table.json", Retry));
        Push(Lost.Replace("{0}", "0"));
        Run("wait 4.5");
        Assert.DoesNotContain("网络不稳定，正在努力连接中...", Host.Dump());
        Run("wait 1");
        Assert.Contains("lblPromptText label \"网络不稳定，正在努力连接中...\"", Host.Dump());
        Push(Lost.Replace("{0}", "1"));
        Assert.Equal("网络连接不稳定，是否继续尝试重连？", JobRun.AlertText());
        int infos = Native.Received.FindAll(l => l.StartsWith("SendGameMessage CMD_REQUEST_BASE_INFO")).Count;
        Confirm();
        Assert.Contains(Native.Received, l => l.StartsWith("ReqReconnectMainsvr"));
        Assert.Equal(infos + 1, Native.Received.FindAll(l => l.StartsWith("SendGameMessage CMD_REQUEST_BASE_INFO")).Count);
        Assert.Contains("lblPromptText label \"重连成功，正在刷新...\"", Host.Dump());
    }

    // Leaving instead, in the middle of a hand, hands our cards to auto-play and leaves the room for the lobby.
    [Fact]
    public void LeavingALostMainServerMidHandTurnsAutoPlayOnAndGoesToTheLobby()
    {
        Table.Enter();
        Push(Lost.Replace("{0}", "1"));
        Run("tap \"UI Root/Alert/AlertBox/CancelButton\"", "wait 1");
        int leave = Native.Received.FindIndex(l => l.StartsWith("ReqLeaveRoom"));
        Assert.Equal("SendGameMessage CMD_REQUEST_TRUST {nTLVNum: 0, astTLVInfo: [], chBTrust: 1}", Native.Received[leave - 1]);
        Assert.Equal(1, Application.loadedLevel);
    }
}
