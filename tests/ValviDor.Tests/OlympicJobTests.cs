/*
 * Tests the Olympic series flow in the match lobby: signup, entering a started game, the details
 * and ranking tabs, the start reminder, and a ticket shortfall. Each test builds its server rules
 * from the Server or Started JSON, often changed with string Replace or Insert. Those edits must
 * match the constants exactly, whitespace and newlines included, or the rules stay unchanged.
 * EnterMatch opens the match list, whose single row is the one series the rules return.
 */
using TSDKNative;
using UnityEngine;
using Xunit;

public class OlympicJobTests : LobbyJobTest
{
    /// <summary>
    /// The grid that holds the match list; its one MatchListItem row is the series the rules
    /// return.
    /// </summary>
    const string Rows = "UI Root/MatchLobbyPanel/ListScrollContainer/MatchLobbyListScroll/Grid";

    // The daily series (1001) open for signup at 500 beans, its game 77; the join succeeds.
    const string Server = @"[
    { ""on"": ""ReqMatchSeries"", ""reply"": [
      { ""code"": ""OnNotifyMatchSeries"", ""type"": ""RspFetchSeriesList"", ""fields"": { ""nResultID"": 0, ""nSeriesListLen"": 1, ""astSeriesList"": [
        { ""iId"": 1001, ""iMinPlayer"": 8, ""iJoinCountdownTime"": 300, ""iStartCountdownTime"": 60, ""iServerTimeStamp"": 1797192000, ""nTicketLen"": 1, ""astTicket"": [ { ""iType"": 2, ""iId"": 0, ""iNum"": 500 } ],
          ""stCurGame"": { ""iId"": 77, ""iStatus"": 2, ""iStartTime"": 1797199200, ""iIsAlreadyJoin"": 0, ""iPlayerNum"": 3 } } ] } }
    ] },
    { ""on"": ""ReqJoinGame"", ""reply"": [
      { ""code"": ""OnNotifyJoinGame"", ""type"": ""RspJoinGame"", ""fields"": { ""nResultID"": 0 } }
    ] } ]";

    [Fact]
    public void AnOlympicItemsMajorButtonSignsUpAfterTheConfirm()
    {
        LobbyJobRun.Lobby(JobRun.With(Server));
        JobRun.Run("send \"UI Root/ModeSelectButtons\" EnterMatch", "wait 2");
        // The only ticket entry is 500 beans (iType 2), so the major button asks to confirm
        // spending 500 beans on the series.
        JobRun.Run("tap \"" + Rows + "/MatchListItem/MajorButton\"", "wait 1");
        Assert.Equal("确定消耗500豆子报名[FF5904]每日话费赛[-]吗？", JobRun.AlertText());
        JobRun.Confirm();
        JobRun.Run("wait 1");
        // Confirming sends the join for series 1001, game 77, with nIsCheckJoinTime 0. The success
        // box then shows name, start time and fee, and the money is queried again.
        Assert.Contains("ReqJoinGame {cmdId: 426, nSeriesId: 1001, nGameId: 77, nIsCheckJoinTime: 0}", Native.Received);
        string box = Host.Dump("UI Root/OlympicSignupSuccessAlert");
        Assert.Contains("LabelName label \"每日话费赛\"", box);
        // The start time appears in the machine's local zone as month, day, hour and minute, so
        // the expected text is computed the same way rather than fixed.
        Assert.Contains("LabelStartTime label \"" + System.DateTimeOffset.FromUnixTimeSeconds(1797199200).LocalDateTime.ToString("M月d日 HH:mm") + "\"", box);
        Assert.Contains("LabelFee label \"500欢乐豆\"", box);
        Assert.Contains("QueryPlayerMoney {cmdId: 11, uin: 10001}", Native.Received);
    }

    // The daily series' game 77 open for entering, the player signed up, a reminder a minute before
    // its start (100 s after the server's time); the start gives the room.
    const string Started = @"[
    { ""on"": ""ReqMatchSeries"", ""reply"": [
      { ""code"": ""OnNotifyMatchSeries"", ""type"": ""RspFetchSeriesList"", ""fields"": { ""nResultID"": 0, ""nSeriesListLen"": 1, ""astSeriesList"": [
        { ""iId"": 1001, ""iMinPlayer"": 8, ""iJoinCountdownTime"": 300, ""iStartCountdownTime"": 60, ""iServerTimeStamp"": 1797192000, ""nTicketLen"": 0,
          ""stCurGame"": { ""iId"": 77, ""iStatus"": 3, ""iStartTime"": 1797192100, ""iIsAlreadyJoin"": 1, ""iPlayerNum"": 8 } } ],
        ""nAlertConfigListLen"": 1, ""astAlertConfigList"": [ { ""iSeries_id"": 1001, ""szAlertConfigStr"": ""60"" } ] } }
    ] },
    { ""on"": ""ReqStartMatchGame"", ""reply"": [
      { ""code"": ""OnNotifyStartMatchGame"", ""type"": ""RspStartGame"", ""fields"": { ""nResultID"": 0,
        ""stSvrInfo"": { ""iServerId"": 9, ""iRoomId"": 4, ""iSceneId"": 24311, ""iSeriesId"": 1001, ""iGameId"": 77 }, ""nTicketKeyLen"": 3, ""szTicketKey"": ""KEY"" } }
    ] },
    { ""on"": ""EnterRoom"", ""reply"": [
      { ""code"": ""RspEnterRoomSuccess"", ""type"": ""T2UMsgEnterRoom"", ""fields"": { ""dwResultID"": 0, ""nRoomID"": 4, ""iPlayerID"": 1, ""isInGame"": 0 } }
    ] } ]";

    [Fact]
    public void AnOlympicItemsEnterButtonStartsTheGameAndEntersItsRoom()
    {
        LobbyJobRun.Lobby(JobRun.With(Started));
        JobRun.Run("send \"UI Root/ModeSelectButtons\" EnterMatch", "wait 2");
        // With iStatus 3 and iIsAlreadyJoin 1, the row's button shows the enter sprite instead of
        // signup.
        Assert.Contains("ButtonBackground sprite \"list_enter\"", Host.Dump(Rows + "/MatchListItem/MajorButton"));
        JobRun.Run("tap \"" + Rows + "/MatchListItem/MajorButton\"", "wait 2");
        Assert.Contains("ReqStartMatchGame {cmdId: 428, nSeriesId: 1001, nGameId: 77}", Native.Received);
        // The start reply's server 9, room 4 and scene 24311 are passed on to EnterRoom. Level 3
        // then loads, and the stored scene id maps to OLYMPIC_MATCH.
        Assert.Contains(Native.Received, l => l.StartsWith("EnterRoom {cmdId: 36, shSvrID: 9, shRoomID: 4, unSceneID: 24311, shLifeStyle: 3"));
        Assert.Equal(3, Application.loadedLevel);
        Assert.Equal(ROOM_TYPE.OLYMPIC_MATCH, QuickEnterGame.TypeFromSceneID(LocalStorage.SceneId));
    }

    [Fact]
    public void AnOlympicItemsDetailsShowItsRulesAndSignUp()
    {
        LobbyJobRun.Lobby(JobRun.With(Server));
        JobRun.Run("send \"UI Root/ModeSelectButtons\" EnterMatch", "wait 2");
        JobRun.Run("send \"" + Rows + "/MatchListItem\" ShowDetails", "wait 1");
        string details = Host.Dump("UI Root/MatchDetails");
        Assert.Contains("Label1 label \"每天20:00开赛，满8人开赛\"", details);
        Assert.Contains("RewardLabel label \"10元话费\"", details);
        Assert.Contains("Label label \"报 名\"", details);

        // SignUpMatch closes the details and raises the same confirm alert as the list row's major
        // button.
        JobRun.Run("send \"UI Root/MatchDetails\" SignUpMatch", "wait 1");
        Assert.Null(Host.Find("UI Root/MatchDetails"));
        Assert.Equal("确定消耗500豆子报名[FF5904]每日话费赛[-]吗？", JobRun.AlertText());
    }

    [Fact]
    public void TheDetailsTabsSwitchAndTheDetailsSendNothingOfTheTable()
    {
        const string Tabs = "UI Root/MatchDetails/MatchDetailsSprite";
        LobbyJobRun.Lobby(JobRun.With(Server));
        JobRun.Run("send \"UI Root/ModeSelectButtons\" EnterMatch", "wait 2", "send \"" + Rows + "/MatchListItem\" ShowDetails", "wait 1");
        // Tapping Tab2Button turns its toggle on, and the ranking page's toggle button turns it
        // off again.
        JobRun.Run("tap \"" + Tabs + "/Tab2Button\"");
        Assert.True(Host.Find(Tabs + "/Tab2Button").GetComponent<UIToggle>().value);
        JobRun.Run("tap \"" + Tabs + "/OlympicRankingPage/ToggleTabButton\"");
        Assert.False(Host.Find(Tabs + "/Tab2Button").GetComponent<UIToggle>().value);

        // Closing the details must log no exception and send no game message or room leave,
        // because the details are not tied to a table.
        JobRun.Run("tap \"UI Root/MatchDetails/CloseSprite\"", "wait 1");
        Assert.DoesNotContain("Exception: ", JobRun.Output.ToString());
        Assert.DoesNotContain(Native.Received, l => l.StartsWith("SendGameMessage") || l.StartsWith("ReqLeaveRoom"));
    }

    [Fact]
    public void TheReminderOfAJoinedSeriesAsksToEnterThenEntersBeforeTheStart()
    {
        // The start 64 s away: the reminder's minute comes within its next check.
        LobbyJobRun.Lobby(JobRun.With(Started.Replace("\"iStartTime\": 1797192100", "\"iStartTime\": 1797192064")));
        // The start is 64 s after the server time and the reminder is at 60 s, so its minute
        // arrives 4 s in; the 6 s wait covers the check that shows the alert.
        JobRun.Run("wait 6");
        Assert.Equal("您报名的[FF5904]每日话费赛[-]即将在[FF5904]1分钟[-]后开赛哦！是否立刻进入比赛房间？", JobRun.AlertText());
        Assert.DoesNotContain(Native.Received, l => l.StartsWith("ReqStartMatchGame"));

        // After 41 s in total, still before the 64 s start, the unanswered alert has gone, the
        // start request has been sent and level 3 is loaded.
        JobRun.Run("wait 35");
        Assert.Null(JobRun.AlertText());
        Assert.Contains("ReqStartMatchGame {cmdId: 428, nSeriesId: 1001, nGameId: 77}", Native.Received);
        Assert.Equal(3, Application.loadedLevel);
    }

    [Fact]
    public void WithoutTheTicketsTheSignupBuysThemWithBeansAndGuidesToTheStoreWhenShort()
    {
        // Two tickets (3001) or 1000 beans for them; the player holds no ticket, the server finds
        // the beans short.
        LobbyJobRun.Lobby(JobRun.With(Server
            .Replace("\"nTicketLen\": 1, \"astTicket\": [ { \"iType\": 2, \"iId\": 0, \"iNum\": 500 } ]",
                "\"nTicketLen\": 2, \"astTicket\": [ { \"iType\": 1, \"iId\": 3001, \"iNum\": 2 }, { \"iType\": 2, \"iId\": 0, \"iNum\": 1000 } ]")
            .Replace("\"nResultID\": 0 } }\n    ] } ]", "\"nResultID\": 16663 } }\n    ] } ]")));
        // The second Replace targets the text that ends the join reply, the last rule in Server,
        // so only that reply's result changes.
        JobRun.Run("send \"UI Root/ModeSelectButtons\" EnterMatch", "wait 2");
        JobRun.Run("tap \"" + Rows + "/MatchListItem/MajorButton\"", "wait 1");
        // The player holds none of ticket 3001, so the alert offers the 1000-bean option instead.
        Assert.Equal("您没有足够的门票，确定要消耗1000豆报名[FF5904]每日话费赛[-]吗？", JobRun.AlertText());

        JobRun.Confirm();
        JobRun.Run("wait 1");
        // The join's non-zero result gives the recharge alert, and the success box never opens.
        Assert.Equal("没有足够豆子了，快去充值再来报名吧！", JobRun.AlertText());
        Assert.Null(Host.Find("UI Root/OlympicSignupSuccessAlert"));
    }

    // The server ranks two players.
    const string Ranks = @"
    { ""on"": ""ReqGameRank"", ""reply"": [
      { ""code"": ""OnNotifyGameRank"", ""type"": ""RspGameRank"", ""fields"": { ""nResultID"": 0, ""nRankListLen"": 2, ""astRankList"": [
        { ""nRank"": 1, ""szNick"": ""阿福"", ""nScore"": 120 }, { ""nRank"": 2, ""szNick"": ""小美"", ""nScore"": 90 } ] } }
    ] },";

    [Fact]
    public void TheRankingTabOfARunningOlympicMatchShowsTheServersRanking()
    {
        // Insert(1, Ranks) places the rank rule right after Started's opening bracket, and the
        // trailing comma in Ranks keeps the array valid. iStatus 4 marks the game as running.
        LobbyJobRun.Lobby(JobRun.With(Started.Replace("\"iStatus\": 3", "\"iStatus\": 4").Insert(1, Ranks)));
        JobRun.Run("send \"UI Root/ModeSelectButtons\" EnterMatch", "wait 2");
        JobRun.Run("send \"" + Rows + "/MatchListItem\" ShowDetails", "wait 1");
        JobRun.Run("tap \"UI Root/MatchDetails/MatchDetailsSprite/OlympicRankingPage/ToggleTabButton\"", "wait 1");
        // The tab asks for up to 30 ranks starting at 0 for this series and game.
        Assert.Contains("ReqGameRank {cmdId: 424, nSeriesId: 1001, nGameId: 77, nStart: 0, nCount: 30}", Native.Received);
        string page = Host.Dump("UI Root/MatchDetails/MatchDetailsSprite/OlympicRankingPage");
        // The trailing newline makes sure the label is exactly rank 1 and not a longer number that
        // starts with 1.
        Assert.Contains("Rank label \"第1名\"\n", page);
        Assert.Contains("Name label \"小美\"", page);
        Assert.Contains("Score label \"90\"", page);
        // The prompt is empty when the server's ranking is shown.
        Assert.Contains("PromptLabel label \"\"", page);
    }

    [Fact]
    public void TheRankingTabOfAMatchWithoutServerStatusSaysItCannotShowTheRanking()
    {
        // Only the series id matches "\"iId\": 1001,", so the series becomes 1009 while game 77
        // stays the same.
        LobbyJobRun.Lobby(JobRun.With(Server.Replace("\"iId\": 1001,", "\"iId\": 1009,")));
        JobRun.Run("send \"UI Root/ModeSelectButtons\" EnterMatch", "wait 2");
        JobRun.Run("send \"" + Rows + "/MatchListItem\" ShowDetails", "wait 1");
        JobRun.Run("tap \"UI Root/MatchDetails/MatchDetailsSprite/OlympicRankingPage/ToggleTabButton\"", "wait 1");
        Assert.Contains("PromptLabel label \"暂时不能显示排行榜\"", Host.Dump("UI Root/MatchDetails/MatchDetailsSprite/OlympicRankingPage"));
    }
}
