/*
 * Exercises the lobby scenes end to end, through a scripted host, with xUnit. Each test resets the
 * job run, sometimes with JSON rules that answer a named outgoing request with reply messages, and
 * puts any update, notice or rules setup between that reset and entering the lobby. It then drives
 * the UI with send, tap, type and drag commands and simulated waits. It checks widget dumps, the
 * log of requests in Native.Received, the text in JobRun.Output, the alert text and LocalStorage.
 * The classes with a Dispose call JobRun.End, which xUnit runs after every test on a fresh
 * instance.
 */
using System;
using System.IO;
using System.Linq;
using TSDKNative;
using UnityEngine;
using Xunit;

public class LobbyJobTests : IDisposable
{
    /// <summary>
    /// Path prefix of the room grid, joined with a child name such as "Room2" to dump or tap one
    /// room entry.
    /// </summary>
    const string Rooms = "UI Root/zoneList/XuanChang/RoomScrollView/Grid/";

    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so every test's run is
    /// ended even when an assertion fails.
    /// </summary>
    public void Dispose()
    {
        JobRun.End();
    }

    /// <summary>
    /// Counts the request lines whose text starts with the given prefix; zero proves a request was
    /// never sent, whatever its fields.
    /// </summary>
    static int Sent(string prefix)
    {
        return Native.Received.Count(l => l.StartsWith(prefix));
    }

    [Fact]
    public void ComingBackFromARoomReopensItsRoomListUnderTheTopBar()
    {
        JobRun.Reset();
        JobRun.Lobby();
        // A stored scene id is set before the lobby scene is loaded again, as if returning from a
        // game. The test expects the room list to open directly, so partitionContent must be
        // absent.
        LocalStorage.SceneId = 3243;
        Application.LoadLevel("XuanChang");
        // One simulated second lets the reloaded scene build its UI before it is dumped.
        Host.Wait(1);

        string screen = Host.Dump("UI Root");
        Assert.Contains("coinLabel label \"52000\"", screen);
        Assert.Contains("VIPMark sprite \"QQVIPIcon_avatar\"", screen);
        Assert.Contains("XuanChangTitle sprite \"Top-Title-0\"", screen);
        Assert.Contains("difen label \"底分200\"", Host.Dump(Rooms + "Room2"));
        Assert.Null(Host.Find("UI Root/partitionContent"));
    }

    [Fact]
    public void TheRoomListChecksTheBeansBeforeEnteringARoom()
    {
        JobRun.Reset();
        JobRun.Lobby();
        Host.Execute("send \"UI Root/ModeSelectButtons\" EnterClassic");
        Assert.Contains("Info label \"5千-10万豆\"", Host.Dump(Rooms + "Room1"));
        Assert.Contains("tuijianchangci", Host.Dump(Rooms + "Room1"));

        // Room3's bean range does not fit the player's beans, so the tap only shows the
        // out-of-range marker and sends no QuickEnterGame.
        Host.Execute("tap \"" + Rooms + "Room3\"");
        Assert.Contains("BeanNotInRangeIconPanel", Host.Dump(Rooms + "Room3"));
        Assert.Equal(0, Sent("QuickEnterGame"));
        // After 2.5 simulated seconds the marker must be hidden again, so it is a timed hint and
        // not a lasting state.
        Host.Wait(2.5f);
        Assert.DoesNotContain("BeanNotInRangeIconPanel", Host.Dump(Rooms + "Room3"));

        // Room1 is the recommended room for the same beans, so its tap goes straight to the server
        // with scene 2243.
        Host.Execute("tap \"" + Rooms + "Room1\"");
        Assert.Contains("QuickEnterGame {cmdId: 9, sceneId: 2243, isQuery: False}", Native.Received);
    }

    [Fact]
    public void AnUnfinishedGameElsewhereIsOfferedAndReEntered()
    {
        // The first rule answers only a request whose text contains sceneId 2243, with a locked
        // result pointing at scene 3243. The second rule has no match text and answers with an
        // in-game room entry. Re-entry then requests 3243, which only the unmatched rule fits.
        JobRun.Reset(JobRun.With("[ { \"on\": \"QuickEnterGame\", \"match\": \"sceneId: 2243\", \"reply\": [ { \"code\": \"RspQuickGame\", \"type\": \"T2UResponseQuickgame\", \"fields\": { \"bIsLocked\": 1, \"iResultID\": 0, \"dwSceneID\": 3243 } } ] },"
            + " { \"on\": \"QuickEnterGame\", \"reply\": [ { \"code\": \"RspEnterRoomSuccess\", \"type\": \"T2UMsgEnterRoom\", \"fields\": { \"iPlayerID\": 101, \"nRoomID\": 1, \"isInGame\": 1 } } ] } ]"));
        JobRun.Lobby();
        Host.Execute("send \"UI Root/ModeSelectButtons\" EnterClassic");
        Host.Execute("tap \"" + Rooms + "Room1\"");
        // One frame lets the scripted reply be handled, so the offer alert exists before its text
        // is read.
        Host.Frame();
        Assert.Equal("您在[ff9900]经典-中级[-]有未完成的游戏，是否重回？", JobRun.AlertText());

        JobRun.Confirm();
        Host.Wait(1);
        // Confirming re-sends QuickEnterGame for the scene named in the locked reply, not the
        // tapped room's scene. It then loads level 3 and records that scene and the in-game flag.
        Assert.Contains("QuickEnterGame {cmdId: 9, sceneId: 3243, isQuery: False}", Native.Received);
        Assert.Equal(3, Application.loadedLevel);
        Assert.Equal(3243u, LocalStorage.SceneId);
        Assert.True(LocalStorage.IsInGame);
    }

    [Fact]
    public void BackGoesFromTheRoomListToTheModesAndThenAsksToSignOut()
    {
        JobRun.Reset();
        JobRun.Lobby();
        Host.Execute("send \"UI Root/ModeSelectButtons\" EnterClassic");
        // The first back only leaves the room list for the mode partition and asks nothing.
        Host.Execute("tap \"UI Root/BackButton\"");
        Assert.NotNull(Host.Find("UI Root/partitionContent"));
        Assert.Null(JobRun.AlertText());

        // The second back, from the modes, asks before signing out. Confirming sends ReSet with a
        // server notice, loads level 2 and clears the stored scene id to 0.
        Host.Execute("tap \"UI Root/BackButton\"");
        Assert.Equal("您确定要退出到登录选择界面么？", JobRun.AlertText());
        JobRun.Confirm();
        Host.Wait(1);
        Assert.Contains("ReSet {cmdId: 3, needNotifyServer: True}", Native.Received);
        Assert.Equal(2, Application.loadedLevel);
        Assert.Equal(0u, LocalStorage.SceneId);
    }
}

public class LobbyPopupJobTests : IDisposable
{
    public void Dispose()
    {
        JobRun.End();
    }

    [Fact]
    public void AnOptionalUpdateIsTheFirstLobbyPopupAndClosingItMovesOn()
    {
        JobRun.Reset();
        // Two differing versions are set between Reset and Lobby, so the lobby offers an optional
        // update.
        JobRun.UpdateConfig("2.9.0", "3.0.1");
        JobRun.Lobby();
        Host.Wait(1);
        Assert.Contains("发现新版本，是否更新？", Host.Dump("UI Root/Update_Alternative"));
        Assert.NotNull(Host.Find("UI Root/DummyMask"));
        // While the update board is open, popup #1 must not be logged, so the update is shown
        // ahead of the numbered popups.
        Assert.DoesNotContain("Popups, Controller: Displaying popup #1.", JobRun.Output.ToString());

        Host.Execute("send \"UI Root/Update_Alternative\" CloseBoard");
        Host.Wait(1);
        Assert.Null(Host.Find("UI Root/Update_Alternative"));
        // Closing the board removes it and lets the controller go on with the next popup in its
        // sequence.
        Assert.Contains("Popups, Controller: Displaying popup #2.", JobRun.Output.ToString());
    }

    [Fact]
    public void AWhitelistUpdateOfferingANewerVersionShowsItsTitleAndText()
    {
        // The rules file path is passed as the reply's LocalAddr, and Length is set to the length
        // of that same string.
        string config = JobRun.Repository(Path.Combine("Player", "rules", "update.xml"));
        JobRun.Reset(JobRun.With("[ { \"on\": \"WhiteListPathQuery\", \"reply\": [ { \"code\": \"OnNotifyWhiteListUpdate\", \"type\": \"T2UMsgWhiteListUpdate\", \"fields\": { \"Length\": " + config.Length + ", \"LocalAddr\": \"" + config + "\" } } ] } ]"));
        JobRun.Lobby();
        Host.Wait(1);
        string popup = Host.Dump("UI Root/Update_Alternative");
        Assert.Contains("ContentLabel label \"发现新版本，是否更新？\"", popup);
        Assert.Contains("TitleLabel label \"版本更新\"", popup);
        // The reply is handled without a null reference being logged, and the board shows the
        // title and content from the file.
        Assert.DoesNotContain("NullReferenceException", JobRun.Output.ToString());
    }

    [Fact]
    public void ATextNoticeInItsTimeShowsOnceAndEnteringARoomEndsThePopups()
    {
        JobRun.Reset(JobRun.With("[ { \"on\": \"GameLoginBegin\", \"reply\": [ { \"code\": \"NotifyLoginUin\", \"type\": \"T2UMsgSetLoginUin\", \"fields\": { \"loginUin\": 20001 } }, { \"code\": \"RspGameLoginEnd\" } ] } ]"));
        // Notices are set after Reset and before Lobby. The first runs to a far end time. The
        // second has StartTime 0 and EndTime 1, and the test expects it never to show.
        Apollo.StandIn.NoticesFile = JobRun.Rules("[ { \"ContentType\": \"APO_CONTENTTYPE_TEXT\", \"MsgScene\": \"2\", \"StartTime\": \"0\", \"EndTime\": \"4102444800\", \"MsgTitle\": \"维护公告\", \"MsgContent\": \"今晚两点停机维护。\", \"MsgUrl\": \"\" },"
            + " { \"ContentType\": \"APO_CONTENTTYPE_TEXT\", \"MsgScene\": \"2\", \"StartTime\": \"0\", \"EndTime\": \"1\", \"MsgTitle\": \"过期公告\", \"MsgContent\": \"旧\", \"MsgUrl\": \"\" } ]");
        JobRun.Lobby();
        Host.Wait(1);
        string board = Host.Dump("UI Root/Notice_Board");
        Assert.Contains("TitleLabel label \"维护公告\"", board);
        Assert.Contains("ContentLabel label \"今晚两点停机维护。\"", board);

        // Choosing a mode ends the popups: the notice board and its mask are both removed.
        Host.Execute("send \"UI Root/ModeSelectButtons\" EnterXiuxian");
        Host.Wait(1);
        Assert.Null(Host.Find("UI Root/Notice_Board"));
        Assert.Null(Host.Find("UI Root/DummyMask"));
        Assert.DoesNotContain("过期公告", JobRun.Output.ToString());
    }

    // A notice whose last line is indented with a tab shows that line whole.
    [Fact]
    public void ATextNoticesTabIndentedLastLineShowsWhole()
    {
        JobRun.Reset(JobRun.With("[ { \"on\": \"GameLoginBegin\", \"reply\": [ { \"code\": \"NotifyLoginUin\", \"type\": \"T2UMsgSetLoginUin\", \"fields\": { \"loginUin\": 20001 } }, { \"code\": \"RspGameLoginEnd\" } ] } ]"));
        // The C# escapes yield JSON \r\n\t, so the content holds a CR LF and a tab before the last
        // line.
        Apollo.StandIn.NoticesFile = JobRun.Rules("[ { \"ContentType\": \"APO_CONTENTTYPE_TEXT\", \"MsgScene\": \"2\", \"StartTime\": \"0\", \"EndTime\": \"4102444800\", \"MsgTitle\": \"维护公告\", \"MsgContent\": \"今晚两点停机维护。\\r\\n\\t运营团队\", \"MsgUrl\": \"\" } ]");
        JobRun.Lobby();
        Host.Wait(1);
        // Only the end of the label text is checked, so the line break and tab may be changed on
        // display but the last line's text must survive.
        Assert.EndsWith("运营团队", Host.Find("UI Root/Notice_Board").GetComponent<NoticeBoard>().ContentLabel.text);
    }

    [Fact]
    public void ANoticesQuickPlayLinkEntersTheRecommendedRoomOfItsMode()
    {
        // The login script also pushes 52000 beans and a diamond count, so the player has a bean
        // total when the link picks a room.
        JobRun.Reset(JobRun.With("[ { \"on\": \"GameLoginBegin\", \"reply\": [ { \"code\": \"NotifyLoginUin\", \"type\": \"T2UMsgSetLoginUin\", \"fields\": { \"loginUin\": 20002 } },"
            + " { \"code\": \"OnGetBeanAndDiamond\", \"type\": \"T2UMsgNotifyBeanDiamond\", \"fields\": { \"beanNumber\": 52000, \"diamondNumber\": 30 } }, { \"code\": \"RspGameLoginEnd\" } ] } ]"));
        // The link's query asks for a quick game with detail type 0. The test expects this to give
        // the same scene 2243 that Room1 enters in the room-list test.
        Apollo.StandIn.NoticesFile = JobRun.Rules("[ { \"ContentType\": \"APO_CONTENTTYPE_TEXT\", \"MsgScene\": \"2\", \"StartTime\": \"0\", \"EndTime\": \"4102444800\", \"MsgTitle\": \"经典场开张\", \"MsgContent\": \"快来玩\","
            + " \"MsgUrl\": \"http://notice.example/goto/scenetype=eQuickGame&detailtype=0\" } ]");
        JobRun.Lobby();
        Host.Wait(1);
        // A notice with a link shows a SkipButton on its board.
        Assert.Contains("SkipButton", Host.Dump("UI Root/Notice_Board"));

        Host.Execute("send \"UI Root/Notice_Board\" GotoCertainUrl");
        Host.Wait(0.5f);
        Assert.Contains("QuickEnterGame {cmdId: 9, sceneId: 2243, isQuery: False}", Native.Received);
        Assert.Null(Host.Find("UI Root/Notice_Board"));
        Assert.Null(Host.Find("UI Root/DummyMask"));
    }

    [Fact]
    public void ANewPlayerIsOfferedTheTutorialAndItsStartButtonOpensIt()
    {
        // The reply fires only for a ReqMissionStatus whose text contains nTransparent: 1. It
        // reports mission 81 of game 243 with status 2, which the lobby treats as a player to be
        // offered the tutorial.
        JobRun.Reset(JobRun.With("[ { \"on\": \"ReqMissionStatus\", \"match\": \"nTransparent: 1\", \"reply\": [ { \"code\": \"OnNotifyTutorialMissionStatus\", \"type\": \"T2UMsgMissionStatusMgr\", \"fields\": { \"resultID\": 0, \"uin\": 10001, \"transparent\": 1, \"gameID\": 243, \"missionNum\": 1,"
            + " \"missionStatus\": [ { \"gameID\": 243, \"missionID\": 81, \"missionStatus\": 2, \"countValueNum\": 1, \"countValue\": [0] } ] } } ] } ]"));
        JobRun.Lobby();
        Host.Wait(1);
        Assert.NotNull(Host.Find("UI Root/LeadingTutorialHead"));

        // The Start button of the tutorial offer loads level 5.
        Host.Execute("tap \"UI Root/LeadingTutorialHead/Start\"");
        Host.Wait(1);
        Assert.Equal(5, Application.loadedLevel);
    }

    [Fact]
    public void BackFromTheTutorialTheCompletionPopupShowsOnce()
    {
        JobRun.Reset();
        JobRun.Lobby();
        // The tutorial's end leaves the flag and loads the lobby.
        LocalStorage.IsShowTutorialEnd = true;
        // Reloading the lobby with the flag set shows the completion popup.
        Application.LoadLevel("XuanChang");
        Host.Wait(2);
        Assert.NotNull(Host.Find("UI Root/LeadingTutorialTail"));
        // The lobby clears the flag as it shows the popup, so a later lobby load will not show it
        // again.
        Assert.False(LocalStorage.IsShowTutorialEnd);
        Host.Execute("tap \"UI Root/LeadingTutorialTail/Close\"");
        Host.Wait(1);
        Assert.Null(Host.Find("UI Root/LeadingTutorialTail"));
        // Closing the completion popup lets the controller log popup #4 as the next one.
        Assert.Contains("Popups, Controller: Displaying popup #4.", JobRun.Output.ToString());
    }
}

public class LobbyMenuJobTests : IDisposable
{
    public void Dispose()
    {
        JobRun.End();
    }

    [Fact]
    public void SettingsSwitchTheMusicOffAndSignOutAfterAConfirm()
    {
        JobRun.Reset();
        JobRun.Lobby();
        Host.Execute("tap \"UI Root/topBar/SettingButton\"");
        // The settings panel shows the signed-in uin 10001.
        Assert.Contains("uin label \"10001\"", Host.Dump("UI Root/SetingPanel"));
        Host.Execute("tap \"UI Root/SetingPanel/yinyueswitch\"");
        // GetInt defaults to 1, so this passes only if the switch wrote 0 to mMusicVolume, not if
        // the key is missing.
        Assert.Equal(0, PlayerPrefs.GetInt("mMusicVolume", 1));
        Assert.Contains("yinyueswitch sprite \"UI_Screen06_shezhi_off_01\"", Host.Dump("UI Root/SetingPanel"));

        // Logout asks first. Only after Confirm does it send ReSet with a server notice and load
        // level 2.
        Host.Execute("send \"UI Root/SetingPanel\" Logout");
        Assert.Equal("确定要注销吗？", JobRun.AlertText());
        JobRun.Confirm();
        Host.Wait(1);
        Assert.Equal(2, Application.loadedLevel);
        Assert.Contains("ReSet {cmdId: 3, needNotifyServer: True}", Native.Received);
    }

    [Fact]
    public void FeedbackIsSentWithTheDeviceAndTheLogFollowsOnSuccess()
    {
        // The reply's szContent is the JSON text {"ret": 0}, and code 0, which the client treats
        // as success.
        JobRun.Reset(JobRun.With("[ { \"on\": \"SendFeedback\", \"reply\": [ { \"code\": \"RspFeedbackResult\", \"type\": \"T2UMsgFeedbackResult\", \"fields\": { \"code\": 0, \"szContent\": \"{\\\"ret\\\": 0}\" } } ] } ]"));
        JobRun.Lobby();
        Host.Execute("tap \"UI Root/topBar/SettingButton\"");
        Host.Execute("tap \"UI Root/SetingPanel/fankui\"");
        // The typed text holds < and > to check how the feedback content is escaped.
        Host.Execute("type \"UI Root/fankuiPanel/content\" 牌<太>难打");
        Host.Execute("send \"UI Root/fankuiPanel\" Send_Click");
        Host.Wait(1);

        // The brackets become HTML entities &#60; and &#62;, which are then percent-encoded (& as
        // %26, ; as %3b). A line starting "Network:" follows, with the colon as %3a. The device
        // info names the console player.
        Assert.Contains(Native.Received, l => l.StartsWith("SendFeedback {cmdId: 12, content: \"牌%26#60%3b太%26#62%3b难打\nNetwork%3a ") && l.Contains("deviceInfo: \"ValviDor console player"));
        // The log upload is sent only after the successful feedback reply.
        Assert.Contains(Native.Received, l => l.StartsWith("UploadLog"));
        Assert.Contains("发送成功", Host.Dump("UI Root"));
        // After success the feedback input's label is emptied.
        Assert.Contains("content\n    label label \"\"", Host.Dump("UI Root/fankuiPanel"));
    }

    [Fact]
    public void FeedbackShowsTheQQGroupFallbackTextWhenItsPageDoesNotLoad()
    {
        JobRun.Reset();
        JobRun.Lobby();
        Host.Execute("tap \"UI Root/topBar/SettingButton\"");
        Host.Execute("tap \"UI Root/SetingPanel/fankui\"");
        // No reply is scripted for the feedback page, so after ten simulated seconds the panel
        // falls back to its fixed label text.
        Host.Wait(10);
        Assert.Contains("Label label \"123456789\"", Host.Dump("UI Root/fankuiPanel"));
    }

    [Fact]
    public void TheMoreMenuLaysOutTheEnabledEntriesAndOpensTheTribeAndService()
    {
        JobRun.Reset();
        JobRun.Lobby();
        Host.Execute("send \"UI Root\" ShowMoreOption");
        // Laying out the more menu places the tribe entry at x 135 among the enabled entries.
        Assert.Equal(135f, Host.Find("UI Root/bottomBar/BuluoContainer").transform.localPosition.x);
        Host.Execute("send \"UI Root/bottomBar/BuluoContainer\" ShowBuluo");
        Host.Execute("send \"UI Root/bottomBar/ServiceContainer\" ShowService");
        string output = JobRun.Output.ToString();
        Assert.Contains("Apollo: OpenUrl http://xiaoqu.qq.com/cgi-bin/bar/qqgame/handle_ticket?", output);
        Assert.Contains("Apollo: OpenUrl http://service.game.example/help", output);
    }

    [Fact]
    public void MemberPrivilegesPayThroughMidasAndClaimTheGiftOnlyWhenPaid()
    {
        JobRun.Reset();
        JobRun.Lobby();
        Host.Execute("tap \"UI Root/Container/MemberEntry\"");
        Assert.NotNull(Host.Find("UI Root/MembersPrivilege"));

        // The first order is unpaid, so no gift notice may reach the server.
        Host.Execute("send \"UI Root/MembersPrivilege\" OnSVIPOpenClick");
        Assert.Contains("Midas: pay svip APO_SERVICETYPE_UPGRADE for standin-openid (pf standin-pf): unpaid", JobRun.Output.ToString());
        Assert.DoesNotContain(Native.Received, l => l.StartsWith("NotifySvrOpenVipGift"));

        // The next payment order is marked as paid, so the second click claims the gift with
        // viptype 2 in its query and shows the success alert.
        Midas.MidasPay.PayNextOrderForTest();
        Host.Execute("send \"UI Root/MembersPrivilege\" OnSVIPOpenClick");
        Assert.Contains(Native.Received, l => l.StartsWith("NotifySvrOpenVipGift") && l.Contains("OpenVipGift") && l.Contains("qqviptype=2&"));
        Assert.StartsWith("开通成功。", JobRun.AlertText());
    }

    [Fact]
    public void MemberPrivilegesShowTheConfiguredPercentages()
    {
        JobRun.Reset();
        JobRun.Lobby();
        Host.Execute("tap \"UI Root/Container/MemberEntry\"");
        Host.Wait(1);
        string boards = Host.Dump("UI Root/MembersPrivilege");
        // The dump lists each board with its content label indented beneath it, so the percentage
        // is tied to its board.
        Assert.Contains("SVIPBoard\n    PriviledgeContent label \"10%\"", boards);
        Assert.Contains("VIPBoard\n    PriviledgeContent label \"5%\"", boards);
    }
}

public class LobbyBackgroundJobTests : IDisposable
{
    public void Dispose()
    {
        JobRun.End();
    }

    [Fact]
    public void LeavingAndResumingTheAppTellsTheServer()
    {
        JobRun.Reset();
        JobRun.Lobby();
        // Pausing and resuming must send the enter notice first and the leave notice after it.
        Host.Pause(true);
        Host.Pause(false);
        // FindIndex gives positions in the request log, so the order of the two requests is
        // checked, not just their presence.
        int enter = Native.Received.FindIndex(l => l.StartsWith("ReqEnterInterrupt"));
        Assert.True(enter >= 0);
        Assert.True(Native.Received.FindIndex(l => l.StartsWith("ReqLeaveInterrupt")) > enter);
    }

    [Fact]
    public void ReliefBeansShowTheServersTipAtTheTop()
    {
        JobRun.Reset();
        JobRun.Lobby();
        // A pushed relief message has its ResultStr text shown as the top tip.
        JobRun.Push("[ { \"code\": \"NotifySysReliefBean\", \"type\": \"T2UMsgRelief\", \"fields\": { \"ResultStr\": \"系统赠送您2000欢乐豆\", \"msgType\": 1 } } ]");
        Host.Wait(0.5f);
        Assert.Contains("系统赠送您2000欢乐豆", Host.Dump("UI Root/UTips"));
    }

    [Fact]
    public void AnInviteIsReportedAsTheUsersBehaviour()
    {
        JobRun.Reset();
        JobRun.Lobby();
        Host.Execute("send \"UI Root\" CheckInvite");
        // CheckInvite raises a prompt, and confirming it shares the invite and reports the action
        // as user behaviour.
        JobRun.Confirm();
        Host.Wait(0.5f);
        Assert.Contains("Apollo: SendToQQ QSession", JobRun.Output.ToString());
        Assert.Contains(Native.Received, l => l.StartsWith("UserBehaviorReport") && l.Contains("Common_UserBehaviorReport"));
    }

    [Fact]
    public void APunishmentLogoutReasonShowsTheBanAndSignsOut()
    {
        JobRun.Reset();
        JobRun.Lobby();
        // A logout reason pushed with reason 8 shows the ban alert at once. Confirming it loads
        // level 2.
        JobRun.Push("[ { \"code\": \"NotifyLogoutReason\", \"type\": \"T2UNotifyLogoutReason\", \"fields\": { \"nResultID\": 0, \"nReason\": 8 } } ]");
        Assert.Equal("由于违规操作，账号被封停。请规范游戏行为。", JobRun.AlertText());
        JobRun.Confirm();
        Host.Wait(1);
        Assert.Equal(2, Application.loadedLevel);
    }

    [Fact]
    public void ANewSystemMailPushFetchesTheSystemMailAgain()
    {
        JobRun.Reset();
        JobRun.Lobby();
        // Counting before the push makes the check independent of how many mail requests the lobby
        // made on entry.
        int before = Native.Received.Count(l => l.StartsWith("GetMailInfo"));
        // A message change of type 3 triggers exactly one more GetMailInfo request.
        JobRun.Push("[ { \"code\": \"RspMessageChange\", \"type\": \"T2UMsgMessageChange\", \"fields\": { \"messageType\": 3 } } ]");
        Host.Wait(0.5f);
        Assert.Equal(before + 1, Native.Received.Count(l => l.StartsWith("GetMailInfo")));
    }
}

public class PullToRefreshJobTests : LobbyJobTest
{
    [Fact]
    public void PullingTheRankingDownRequestsItAgainAndRedrawsIt()
    {
        const string Scroll = "UI Root/ranking/Ranking Normal/Ranking Scroll";
        LobbyJobRun.Lobby();
        // The scroll object is kept so the test can check that the refresh replaced it.
        GameObject old = Host.Find(Scroll);
        // Dragging down by 200 pulls past the top of the ranking and triggers a refresh from rank
        // 1 for 30 items.
        JobRun.Run("drag \"" + Scroll + "\" 0 -200");
        Assert.Contains("ReqRankList {cmdId: 200, rankId: 24300, startIndex: 1, itemNumber: 30}", Native.Received);
        // Unity's overloaded == makes a destroyed object equal null, while Assert.Null checks for
        // a real null reference, so == is used here.
        Assert.True(old == null);
        Assert.Contains("NickName label \"小红\"", Host.Dump(Scroll));
    }

    [Fact]
    public void PullingTheMatchListDownDownloadsTheMatchConfigAgain()
    {
        LobbyJobRun.Lobby();
        // The match lobby is entered and given two seconds to load before the baseline count is
        // taken.
        JobRun.Run("send \"UI Root/ModeSelectButtons\" EnterMatch", "wait 2");
        int before = Native.Received.Count(l => l.StartsWith("DownloadCfgIni") && l.Contains("MatchConfig.xml"));
        // Pulling the match list down requests MatchConfig.xml once more.
        JobRun.Run("drag \"UI Root/MatchLobbyPanel/ListScrollContainer/MatchLobbyListScroll\" 0 -200");
        Assert.Equal(before + 1, Native.Received.Count(l => l.StartsWith("DownloadCfgIni") && l.Contains("MatchConfig.xml")));
    }
}

public class FriendScoreRankingJobTests : LobbyJobTest
{
    [Fact]
    public void TheFriendsToPlayPanelRanksFriendsByScoreAndAFaceOpensTheProfile()
    {
        const string Rows = "UI Root/FriendToPlayRoot/FriendScoreRanking/Ranking Scroll/ViewUIGrid";
        LobbyJobRun.Lobby();
        // The first activity button opens the friends panel, which asks for ranking 24301 from
        // start index -1, 30 items.
        JobRun.Run("tap \"UI Root/Activities/ActBtn0\"", "wait 2");
        Assert.Contains("RankCompetitionInfoReq {cmdId: 405, rankId: 24301, startIndex: -1, itemNumber: 30}", Native.Received);
        // The dump shows each row's rank, nickname, face and score in order, nested under the row.
        Assert.Contains("NO. label \"1\"\n      NickName label \"小红\"\n      Face\n      Money label \"1250\"", Host.Dump(Rows));

        // Tapping a row's face asks for that friend's profile (uin 20002) and fills the personal
        // info box.
        JobRun.Run("tap \"" + Rows + "/FriendToRankingRow/Background/Face\"", "wait 1");
        Assert.Contains("ReqPersonalInfo {cmdId: 202, uin: 20002, accountType: 2, clientType: 64}", Native.Received);
        Assert.Contains("NicknameField label \"小红\"", Host.Dump("UI Root/PersonalInfoPanel/Box"));
    }

    [Fact]
    public void WithTheOwnRankLastTheRankingScrollsToItAndShowsTheRowsInView()
    {
        // Six players, the own rank (10001) last: five rows fit, so the list scrolls past the first.
        string items = string.Join(", ", Enumerable.Range(1, 6).Select(r => "{ \"uin\": " + (r < 6 ? 20000 + r : 10001) + ", \"rank\": " + r + " }"));
        // The rules object carries this one reply and names lobby.json under "then", and is passed
        // to Lobby in place of the default setup.
        LobbyJobRun.Lobby(JobRun.Rules("{ \"rules\": [ { \"on\": \"RankCompetitionInfoReq\", \"reply\": [ { \"code\": \"OnNotifyRankCompetitionInfo\", \"type\": \"T2UMsgScoreRankingListExtended\", \"fields\": "
            + "{ \"result\": 0, \"nNodeNum\": 6, \"nMyRank\": 6, \"nRankingStart\": 1, \"nRankingEnd\": 6, \"items\": [" + items + "] } } ] } ], \"then\": \"lobby.json\" }"));
        JobRun.Run("tap \"UI Root/Activities/ActBtn0\"", "wait 2");
        string rows = Host.Dump("UI Root/FriendToPlayRoot/FriendScoreRanking/Ranking Scroll/ViewUIGrid");
        // With the list scrolled to the own rank, the row for rank 1 is out of view and ranks 2 to
        // 6 are dumped.
        Assert.DoesNotContain("NO. label \"1\"", rows);
        for (int rank = 2; rank <= 6; rank++)
            Assert.Contains("NO. label \"" + rank + "\"", rows);
    }
}
