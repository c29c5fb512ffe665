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
}
