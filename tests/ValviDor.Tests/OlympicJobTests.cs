using TSDKNative;
using UnityEngine;
using Xunit;

public class OlympicJobTests : LobbyJobTest
{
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
        LobbyJobRun.Run("send \"UI Root/ModeSelectButtons\" EnterMatch", "wait 2");
        LobbyJobRun.Run("tap \"" + Rows + "/MatchListItem/MajorButton\"", "wait 1");
        Assert.Equal("确定消耗500豆子报名[FF5904]每日话费赛[-]吗？", JobRun.AlertText());
        JobRun.Confirm();
        LobbyJobRun.Run("wait 1");
        Assert.Contains("ReqJoinGame {cmdId: 426, nSeriesId: 1001, nGameId: 77, nIsCheckJoinTime: 0}", Native.Received);
        Assert.NotNull(Host.Find("UI Root/OlympicSignupSuccessAlert"));
        Assert.Contains("QueryPlayerMoney {cmdId: 11, uin: 10001}", Native.Received);
    }

    // The daily series' game 77 open for entering, the player signed up; the start gives the room.
    const string Started = @"[
    { ""on"": ""ReqMatchSeries"", ""reply"": [
      { ""code"": ""OnNotifyMatchSeries"", ""type"": ""RspFetchSeriesList"", ""fields"": { ""nResultID"": 0, ""nSeriesListLen"": 1, ""astSeriesList"": [
        { ""iId"": 1001, ""iMinPlayer"": 8, ""iJoinCountdownTime"": 300, ""iStartCountdownTime"": 60, ""iServerTimeStamp"": 1797192000, ""nTicketLen"": 0,
          ""stCurGame"": { ""iId"": 77, ""iStatus"": 3, ""iStartTime"": 1797192100, ""iIsAlreadyJoin"": 1, ""iPlayerNum"": 8 } } ] } }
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
        LobbyJobRun.Run("send \"UI Root/ModeSelectButtons\" EnterMatch", "wait 2");
        Assert.Contains("ButtonBackground sprite \"list_enter\"", Host.Dump(Rows + "/MatchListItem/MajorButton"));
        LobbyJobRun.Run("tap \"" + Rows + "/MatchListItem/MajorButton\"", "wait 2");
        Assert.Contains("ReqStartMatchGame {cmdId: 428, nSeriesId: 1001, nGameId: 77}", Native.Received);
        Assert.Contains(Native.Received, l => l.StartsWith("EnterRoom {cmdId: 36, shSvrID: 9, shRoomID: 4, unSceneID: 24311, shLifeStyle: 3"));
        Assert.Equal(3, Application.loadedLevel);
        Assert.Equal(ROOM_TYPE.OLYMPIC_MATCH, QuickEnterGame.TypeFromSceneID(LocalStorage.SceneId));
    }
}
