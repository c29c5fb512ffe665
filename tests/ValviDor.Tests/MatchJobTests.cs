using TSDKNative;
using UnityEngine;
using Xunit;

public class MatchJobTests : LobbyJobTest
{
    const string Rows = "UI Root/MatchLobbyPanel/ListScrollContainer/MatchLobbyListScroll/Grid";

    [Fact]
    public void TheMatchLobbyListsTheOlympicSeriesThenTheChallengeMatches()
    {
        LobbyJobRun.Lobby();
        JobRun.Run("send \"UI Root/ModeSelectButtons\" EnterMatch", "wait 2");
        string rows = Host.Dump(Rows);
        Assert.Contains("Name label \"每日话费赛\"", rows);
        Assert.Contains("Name label \"会员周赛\"", rows);

        JobRun.Run("send \"UI Root/MatchLobbyPanel/MatchTypeTab\" Click_Challenge", "wait 1");
        rows = Host.Dump(Rows);
        Assert.DoesNotContain("每日话费赛", rows);
        Assert.Contains("Name label \"欢乐挑战赛\"", rows);
        Assert.Contains("BeanLimit label \"2千豆以上\"", rows);
        Assert.Contains("RequestOnlineNumber {cmdId: 34, shGameID: 20243}", Native.Received);
    }

    [Fact]
    public void AChallengeMatchsButtonEntersItsRoom()
    {
        LobbyJobRun.Lobby();
        JobRun.Run("send \"UI Root/ModeSelectButtons\" EnterMatch", "wait 2", "send \"UI Root/MatchLobbyPanel/MatchTypeTab\" Click_Challenge", "wait 1");
        Assert.Contains("MajorButton\n    ButtonBackground sprite \"list_signup\"", Host.Dump(Rows + "/MatchListItem"));

        JobRun.Run("tap \"" + Rows + "/MatchListItem/MajorButton\"", "wait 2");
        Assert.Contains("QuickEnterGame {cmdId: 9, sceneId: 20243, isQuery: False}", Native.Received);
        Assert.Equal(3, Application.loadedLevel);
        Assert.Equal(20243u, LocalStorage.SceneId);
        Assert.Contains(Native.Received, l => l.StartsWith("ReqMatchIntroduction"));
    }
}
