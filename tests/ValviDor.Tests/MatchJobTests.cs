/*
 * Opens the match lobby from the lobby and checks its list, its ticker and entry into a challenge
 * room. Each test starts with LobbyJobRun.Lobby, which selects the Olympic tab; Click_Challenge
 * switches the list, and LobbyJobTest's Dispose ends the scene afterwards.
 */
using TSDKNative;
using UnityEngine;
using Xunit;

public class MatchJobTests : LobbyJobTest
{
    /// <summary>
    /// The grid that holds the match rows; dumps under it show each row's labels.
    /// </summary>
    const string Rows = "UI Root/MatchLobbyPanel/ListScrollContainer/MatchLobbyListScroll/Grid";

    [Fact]
    public void TheMatchLobbyListsTheOlympicSeriesThenTheChallengeMatches()
    {
        LobbyJobRun.Lobby();
        JobRun.Run("send \"UI Root/ModeSelectButtons\" EnterMatch", "wait 2");
        string rows = Host.Dump(Rows);
        Assert.Contains("Name label \"每日话费赛\"", rows);
        Assert.Contains("Name label \"会员周赛\"", rows);

        // The challenge tab replaces the Olympic rows, and its row also asks for the online count
        // of match 20243.
        JobRun.Run("send \"UI Root/MatchLobbyPanel/MatchTypeTab\" Click_Challenge", "wait 1");
        rows = Host.Dump(Rows);
        Assert.DoesNotContain("每日话费赛", rows);
        Assert.Contains("Name label \"欢乐挑战赛\"", rows);
        Assert.Contains("BeanLimit label \"2千豆以上\"", rows);
        Assert.Contains("RequestOnlineNumber {cmdId: 34, shGameID: 20243}", Native.Received);
    }

    // The ticker's text for the challenge matches (20243).
    const string Ticker = @"[ { ""on"": ""RollTextInfoReq"", ""match"": ""nMatchId: 20243"", ""reply"": [
      { ""code"": ""OnNotifyRollTextInfo"", ""type"": ""T2UResRollText"", ""fields"": { ""nMarqueeListLen"": 1, ""astMarqueeList"": [ { ""nTextLen"": 15, ""szText"": ""挑战赛开赛"" } ] } } ] } ]";

    [Fact]
    public void TheLobbyAsksOnceAndTheChallengeTabShowsItsTicker()
    {
        // The ticker rule answers only a RollTextInfoReq for match 20243 and sits ahead of the
        // lobby rules.
        LobbyJobRun.Lobby(JobRun.With(Ticker));
        JobRun.Run("send \"UI Root/ModeSelectButtons\" EnterMatch", "wait 2");
        // Cleared after the list has loaded, so the asserts count only what the drag and the tab
        // switch send.
        Native.Received.Clear();
        JobRun.Run("drag \"UI Root/MatchLobbyPanel/ListScrollContainer/MatchLobbyListScroll\" 0 -200", "wait 2");
        Assert.Single(Native.Received, l => l.StartsWith("ReqMatchSeries"));
        Assert.Single(Native.Received, l => l == "RequestOnlineNumber {cmdId: 34, shGameID: 20243}");

        JobRun.Run("send \"UI Root/MatchLobbyPanel/MatchTypeTab\" Click_Challenge", "wait 1");
        Assert.Single(Native.Received, l => l.StartsWith("RollTextInfoReq"));
        Assert.Contains("RollText label \"挑战赛开赛\"", Host.Dump("UI Root/MatchLobbyPanel/Roll"));
    }

    [Fact]
    public void AChallengeMatchsButtonEntersItsRoom()
    {
        LobbyJobRun.Lobby();
        JobRun.Run("send \"UI Root/ModeSelectButtons\" EnterMatch", "wait 2", "send \"UI Root/MatchLobbyPanel/MatchTypeTab\" Click_Challenge", "wait 1");
        // The row's main button shows the sign-up sprite before it is tapped.
        Assert.Contains("MajorButton\n    ButtonBackground sprite \"list_signup\"", Host.Dump(Rows + "/MatchListItem"));

        JobRun.Run("tap \"" + Rows + "/MatchListItem/MajorButton\"", "wait 2");
        // The tap enters room 20243 directly (isQuery False), and the table, level 3, loads.
        Assert.Contains("QuickEnterGame {cmdId: 9, sceneId: 20243, isQuery: False}", Native.Received);
        Assert.Equal(3, Application.loadedLevel);
        Assert.Equal(20243u, LocalStorage.SceneId);
        Assert.Contains(Native.Received, l => l.StartsWith("ReqMatchIntroduction"));
    }
}
