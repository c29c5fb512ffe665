using TSDKNative;
using UnityEngine;
using Xunit;

public class SocialJobTests
{
    const string Rows = "UI Root/ranking/Ranking Normal/Ranking Scroll/ViewUIGrid";

    [Fact]
    public void TheLobbyRankingListsFriendsAndGivesBeansToOne()
    {
        LobbyJobRun.Lobby();
        string ranking = Host.Dump(Rows);
        Assert.Contains("NickName label \"小红\"\n      Face\n      Money label \"80000\"", ranking);
        Assert.Contains("GiveButton sprite \"yisongButton\"\n      NO. label \"3\"", ranking);

        LobbyJobRun.Run("tap \"" + Rows + "/Ranking Row/Background/GiveButton\"", "wait 1");
        Assert.Contains(Native.Received, l => l.StartsWith("OnUnity_RequestCgi_GivenDonner") && l.Contains("Common_GivenDonner") && l.Contains("RevUin: \"20002\""));
        Assert.Contains(Native.Received, l => l.StartsWith("OnUnity_GiveDonerForAsk") && l.Contains("PresentFriendList: [20002]"));
        Assert.Contains("GiveButton sprite \"yisongButton\"\n  NO. label \"1\"", Host.Dump(Rows + "/Ranking Row/Background"));
        Assert.NotNull(Host.Find("UI Root/Alert Sns/AlertBox/ConfirmButton"));
    }
}
