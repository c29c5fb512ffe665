/*
 * Runs the lobby through scripted jobs and checks its social features: the friend ranking and its
 * bean gift, profiles opened from a ranking face or the own avatar, friend requests, friends'
 * private rooms and a QQ invite. Each test first builds the lobby with LobbyJobRun.Lobby,
 * sometimes passing a rules document that gives one request an inline reply and names lobby.json
 * to follow. It then runs tap, send, push and wait steps through JobRun.Run. Outcomes are read
 * from Host.Dump text of the scene tree, the request lines in Native.Received and JobRun.Output.
 */
using TSDKNative;
using UnityEngine;
using Xunit;

public class SocialJobTests : LobbyJobTest
{
    /// <summary>
    /// Grid that holds the ranking rows; tests extend this path with child names such as Ranking
    /// Row and Add Row.
    /// </summary>
    const string Rows = "UI Root/ranking/Ranking Normal/Ranking Scroll/ViewUIGrid";

    [Fact]
    public void TheLobbyRankingListsFriendsAndGivesBeansToOne()
    {
        LobbyJobRun.Lobby();
        string ranking = Host.Dump(Rows);
        // The dump indents children by depth, so the expected text carries newlines and spaces,
        // six here because the dump starts at the grid.
        Assert.Contains("NickName label \"小红\"\n      Face\n      Money label \"80000\"", ranking);
        Assert.Contains("GiveButton sprite \"yisongButton\"\n      NO. label \"3\"", ranking);

        JobRun.Run("tap \"" + Rows + "/Ranking Row/Background/GiveButton\"", "wait 1");
        // One tap yields two requests to the native side, both for uin 20002; each predicate only
        // needs some received line to match.
        Assert.Contains(Native.Received, l => l.StartsWith("OnUnity_RequestCgi_GivenDonner") && l.Contains("Common_GivenDonner") && l.Contains("RevUin: \"20002\""));
        Assert.Contains(Native.Received, l => l.StartsWith("OnUnity_GiveDonerForAsk") && l.Contains("PresentFriendList: [20002]"));
        // Dumped from the row's Background, the same nodes sit two spaces deep, and NO. now reads
        // 1 where it read 3 before the tap.
        Assert.Contains("GiveButton sprite \"yisongButton\"\n  NO. label \"1\"", Host.Dump(Rows + "/Ranking Row/Background"));
        Assert.NotNull(Host.Find("UI Root/Alert Sns/AlertBox/ConfirmButton"));
    }

    // With one gift left for the day, the gift still goes out.
    [Fact]
    public void TheLastGiftOfTheDayIsSent()
    {
        // The reply to ReqIsGivenDonner is replaced with leftNum 1 and friend 20002 marked
        // canGive, so the tap meets the last allowed gift.
        LobbyJobRun.Lobby(JobRun.Rules("{ \"rules\": [ { \"on\": \"ReqIsGivenDonner\", \"reply\": [ { \"code\": \"OnNotifyIsGivenDonner\", \"type\": \"T2UIsGivenDonner\", \"fields\": { \"result\": 0, \"leftNum\": 1, \"nodeNum\": 1, \"donnerInfo\": [ { \"uin\": 20002, \"canGive\": 1 } ] } } ] } ], \"then\": \"lobby.json\" }"));
        JobRun.Run("tap \"" + Rows + "/Ranking Row/Background/GiveButton\"", "wait 1");
        Assert.Contains(Native.Received, l => l.StartsWith("OnUnity_GiveDonerForAsk") && l.Contains("PresentFriendList: [20002]"));
    }

    // A game friend sent twice keeps one row.
    [Fact]
    public void AGameFriendListedTwiceKeepsOneRankingRow()
    {
        // The same entry is placed twice in one ranking reply.
        const string Friend = "{ \"uin\": 20003, \"accountType\": 2, \"isGameFriend\": 1, \"rank\": 1, \"rankValue\": 0, \"nickname\": \"小刚\", \"nicknameLen\": 6, \"openId\": \"OPENID-20003\" }";
        LobbyJobRun.Lobby(JobRun.Rules("{ \"rules\": [ { \"on\": \"ReqRankList\", \"reply\": [ { \"code\": \"OnNotifyRankingExtended\", \"type\": \"T2UMsgRankingListExtended\", \"fields\": { \"result\": 0, \"count\": 2, \"nNodeNum\": 2, \"nMyRank\": 0, \"nRankingStart\": 1, \"nRankingEnd\": 2, \"items\": [ "
            + Friend + ", " + Friend + " ] } } ] } ], \"then\": \"lobby.json\" }"));
        // Exactly one match proves the repeated uin produced a single row.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(Host.Dump(Rows), "NickName label \"小刚\""));
    }

    [Fact]
    public void ARankingFaceOpensTheFriendsProfileWhereAGiftIsSent()
    {
        LobbyJobRun.Lobby();
        JobRun.Run("tap \"" + Rows + "/Ranking Row/Background/Face\"", "wait 1");
        // The whole request line is compared, so every field of the profile request must match.
        Assert.Contains("ReqPersonalInfo {cmdId: 202, uin: 20002, accountType: 2, clientType: 64}", Native.Received);
        string profile = Host.Dump("UI Root/PersonalInfoPanel/Box");
        Assert.Contains("NicknameField label \"小红\"", profile);
        Assert.Contains("WinRateField label \"62.50%\"", profile);
        Assert.Contains("car\n          icon sprite \"car\"\n          beanCost label \"800\"\n          chamCount label \"+10\"\n          pop\n            Label label \"8折\"", profile);

        // The short wait gives the gift request and its prompt time to appear.
        JobRun.Run("tap \"UI Root/PersonalInfoPanel/Box/propbg/other/Grid/flower\"", "wait 0.2");
        Assert.Contains(Native.Received, l => l.StartsWith("GiveGiftOnRank") && l.Contains("itemId: 1, targetUin: 20002"));
        Assert.Contains("lblPromptText label \"礼物赠送成功，魅力值+1\"", Host.Dump("UI Root"));
        // After the gift the profile panel is gone from the tree.
        Assert.Null(Host.Find("UI Root/PersonalInfoPanel"));
    }

    [Fact]
    public void AcceptingAFriendRequestFromTheOwnProfileEmptiesTheRequestList()
    {
        LobbyJobRun.Lobby();
        JobRun.Run("tap \"UI Root/avatarFrame\"", "wait 1");
        Assert.Contains("MyRequestsButton\n    Dot", Host.Dump("UI Root/PersonalInfoPanel/Box/ContentBackground/Friend"));
        // send calls a named method on the panel instead of tapping a button.
        JobRun.Run("send \"UI Root/PersonalInfoPanel\" OpenFriendRequestsPopup", "wait 1");
        Assert.Contains("Nickname label \"小李\"", Host.Dump("UI Root/FriendRequests/RequestGrid"));

        JobRun.Run("send \"UI Root/FriendRequests/RequestGrid/FriendRequestItem\" AcceptAction", "wait 1");
        Assert.Contains(Native.Received, l => l.StartsWith("ReqFriendAction {cmdId: 216, action: 2, uin: 20004"));
        string requests = Host.Dump("UI Root/FriendRequests");
        // The accepted request's nickname must be absent from the whole popup, and the empty-list
        // prompt shown instead.
        Assert.DoesNotContain("小李", requests);
        Assert.Contains("NoItemPromptText label \"您还没有好友申请哦", requests);
    }

    [Fact]
    public void FriendsToPlayListsAFriendsPrivateRoomAndEntersIt()
    {
        const string Row = "UI Root/FriendToPlayRoot/FriendPrivateRoom/Ranking Scroll/ViewUIGrid/FriendToPlayRoomRow/Background";
        LobbyJobRun.Lobby();
        // push delivers the messages in friend-room-up.json; the short wait lets them land before
        // the activity button is tapped.
        JobRun.Run("push " + LobbyJobRun.RulesFile("friend-room-up.json"), "wait 0.1", "tap \"UI Root/Activities/ActBtn0\"", "wait 2");
        // The row shows 123456 while entering sends 9123456 as the room ID, so both forms are
        // checked.
        Assert.Contains("NO. label \"123456\"\n  NickName label \"总2人/好友1\"", Host.Dump(Row));

        JobRun.Run("tap \"" + Row + "/EnterBtn\"", "wait 2");
        Assert.Contains(Native.Received, l => l.StartsWith("ReqQueryDateInfo") && l.Contains("szDateID: \"9123456\"") && l.Contains("szDateKey: \"KEY\""));
        // Entering switches to level 3 and stores the room's scene ID, the 2243 also given in the
        // reply below.
        Assert.Equal(3, Application.loadedLevel);
        Assert.Equal(2243u, LocalStorage.SceneId);
    }

    // The server holds 40 rooms and sends the first one in this reply: the list shows it.
    [Fact]
    public void FriendsToPlayListsTheRoomsOfAReplyThatHoldsPartOfTheList()
    {
        // The reply reports 40 rooms in total but carries only one, so the list must draw the
        // rooms it has instead of waiting for the rest.
        LobbyJobRun.Lobby(JobRun.Rules("{ \"rules\": [ { \"on\": \"ReqFriendTogetherList\", \"reply\": [ { \"code\": \"OnNotifyFriendTogetherList\", \"type\": \"CRspFetchDateList\", \"fields\": { \"shResultID\": 0, \"nDateListTotal\": 40, \"nDateNumThisTime\": 1, \"DateInfoEx\": ["
            + " { \"dwSceneID\": 2243, \"roomNumLen\": 7, \"szRoomNumber\": \"9123456\", \"privateKeyLen\": 3, \"szPrivateKey\": \"KEY\", \"nPlayerNum\": 2, \"nFriendNum\": 1 } ] } } ] } ], \"then\": \"lobby.json\" }"));
        JobRun.Run("push " + LobbyJobRun.RulesFile("friend-room-up.json"), "wait 0.1", "tap \"UI Root/Activities/ActBtn0\"", "wait 2");
        Assert.Contains("NO. label \"123456\"", Host.Dump("UI Root/FriendToPlayRoot/FriendPrivateRoom/Ranking Scroll/ViewUIGrid"));
    }

    [Fact]
    public void AFriendsRoomInvitationOpensTheInviteBoxWhoseYesEntersTheRoom()
    {
        LobbyJobRun.Lobby();
        // The invitation arrives through a push; tapping its background opens the invite box.
        JobRun.Run("push " + LobbyJobRun.RulesFile("friend-invite.json"), "wait 1", "tap \"UI Root/friendToPlayInvite/bg\"", "wait 0.5");
        Assert.Contains("NickName label \"小红\"", Host.Dump("UI Root/FriendToPlayInviteBox"));

        JobRun.Run("tap \"UI Root/FriendToPlayInviteBox/YesBtn\"", "wait 2");
        Assert.Contains(Native.Received, l => l.StartsWith("ReqQueryDateInfo") && l.Contains("szDateID: \"9123456\"") && l.Contains("szDateKey: \"KEY\""));
        Assert.Equal(3, Application.loadedLevel);
        Assert.Equal(2243u, LocalStorage.SceneId);
    }

    [Fact]
    public void TheRankingsInviteRowSharesAnInviteToAQQSessionAfterAConfirm()
    {
        LobbyJobRun.Lobby();
        JobRun.Run("tap \"" + Rows + "/Add Row\"", "wait 1");
        Assert.Equal("邀请好友一起玩，独乐乐不如众乐乐！", JobRun.AlertText());
        // Before the confirm no QQ share has been written to the output.
        Assert.DoesNotContain("Apollo: SendToQQ ", JobRun.Output.ToString());

        JobRun.Run("tap \"UI Root/Alert/AlertBox/ConfirmButton\"", "wait 1");
        // Only after the confirm does the output show the share to a QQ session, with a behaviour
        // report whose snstype is 0.
        Assert.Contains("Apollo: SendToQQ QSession \"[邀请]", JobRun.Output.ToString());
        Assert.Contains(Native.Received, l => l.StartsWith("UserBehaviorReport") && l.Contains("snstype=0&"));
    }
}
