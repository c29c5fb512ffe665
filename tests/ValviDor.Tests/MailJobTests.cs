/*
 * Drives the lobby's mail, bean-gifting and bean-request screens through scripted commands, then
 * checks the rendered UI tree and the calls the native layer received. Each test starts from the
 * lobby that LobbyJobRun.Lobby prepares, sometimes with its own server rules. JobRun.Run then
 * sends messages or taps to objects by path and waits in virtual seconds so that replies can
 * arrive. Host.Dump returns indented text of node name, component kind and quoted value, and
 * Native.Received logs each outgoing call as one line.
 */
using TSDKNative;
using UnityEngine;
using Xunit;

public class MailJobTests : LobbyJobTest
{
    [Fact]
    public void ReceivingASystemMailPlaysTheRewardAndClearsTheRedDot()
    {
        LobbyJobRun.Lobby();
        // The mail button starts with a red dot counting one unread mail, and NumberLabel is
        // nested two spaces under RedDot in the dump.
        Assert.Contains("RedDot\n  NumberLabel label \"1\"", Host.Dump("UI Root/bottomBar/Mail"));
        JobRun.Run("send \"UI Root\" ShowMail", "wait 1", "send \"UI Root/MailPanel\" OnClick_SystemMailTab", "wait 1");
        Assert.Contains("Description label \"周赛奖励\"", Host.Dump("UI Root/MailPanel/MailListGrid"));

        // Receiving has several effects, asserted below: the read notice goes out for group
        // message 31 with the platform id, the reward prompt appears, the item leaves the list,
        // the red dot clears and the diamond label is updated.
        JobRun.Run("send \"UI Root/MailPanel/MailListGrid/MailItem\" OnClick_ReceiveButton", "wait 1");
        Assert.Contains(Native.Received, l => l.StartsWith("SendSMailReaded") && l.Contains("Common_GetSysMsg?groupmsgid=31&pf=standin-pf"));
        Assert.Contains("Receive\n    IconDiamond\n    Prompt label \"×5\"", Host.Dump("UI Root/MailPanel"));
        Assert.DoesNotContain("MailItem", Host.Dump("UI Root/MailPanel/MailListGrid"));
        Assert.DoesNotContain("RedDot", Host.Dump("UI Root/bottomBar/Mail"));
        Assert.Contains("diamondLabel label \"35\"", Host.Dump("UI Root/diamondLabel"));
    }

    [Fact]
    public void TheMailPanelListsFriendsAskingForBeansAndGivesToOne()
    {
        LobbyJobRun.Lobby();
        // Opening the bean-gifting UI closes the mail panel and opens GiveBeanPrefab, which lists
        // the one friend asking for beans and the 500-bean amount.
        JobRun.Run("send \"UI Root\" ShowMail", "wait 1", "send \"UI Root/MailPanel\" ShowPresentBeanUI", "wait 1");
        Assert.Null(Host.Find("UI Root/MailPanel"));
        Assert.Contains("FriendCount label \"索豆好友：1个\"\n  BeanCount label \"索豆数量：500\"\n  GiveGrid\n    FriendPrefab\n      NameLabel label \"小红\"",
            Host.Dump("UI Root/GiveBeanPrefab"));

        // Giving sends the friend's id 20002 in PresentFriendList; the count label then reads zero
        // and the friend row is removed.
        JobRun.Run("send \"UI Root/GiveBeanPrefab/GiveGrid/FriendPrefab\" Give", "wait 1");
        Assert.Contains(Native.Received, l => l.StartsWith("OnUnity_GiveDonerForAsk") && l.Contains("PresentFriendList: [20002]"));
        Assert.Equal("成功赠送好友[小红]500欢乐豆。", JobRun.AlertText());
        Assert.Contains("FriendCount label \"索豆好友：0个\"", Host.Dump("UI Root/GiveBeanPrefab"));
        Assert.Null(Host.Find("UI Root/GiveBeanPrefab/GiveGrid/FriendPrefab"));
    }

    [Fact]
    public void AnEmptyFriendChainForTheBeanScreenLeavesTheMailsReceivable()
    {
        // These rules answer the relation-chain fetch with a count of 0, and "then" chains to
        // lobby.json for the rest of the session.
        LobbyJobRun.Lobby(JobRun.Rules(@"{ ""rules"": [ { ""on"": ""ReqFetchRelationChain"", ""reply"": [
          { ""code"": ""OnNotifyFetchRelationChain"", ""type"": ""T2UMsgResponseFetchRelationChain"", ""fields"": { ""result"": 0, ""count"": 0 } } ] } ], ""then"": ""lobby.json"" }"));
        // Opening the bean screen with an empty friend chain must still leave the mail panel
        // usable: the system tab and receive still produce SendSMailReaded.
        JobRun.Run("send \"UI Root\" ShowMail", "wait 1", "send \"UI Root/MailPanel\" ShowPresentBeanUI", "wait 1");
        JobRun.Run("send \"UI Root/MailPanel\" OnClick_SystemMailTab", "wait 1", "send \"UI Root/MailPanel/MailListGrid/MailItem\" OnClick_ReceiveButton", "wait 1");
        Assert.Contains(Native.Received, l => l.StartsWith("SendSMailReaded"));
    }

    [Fact]
    public void TooFewBeansForAGiftLeadsToAskingFriendsForBeans()
    {
        LobbyJobRun.Lobby();
        // Tapping a ranking row's face opens the personal info panel, and tapping the car gift
        // there raises the too-few-beans alert.
        JobRun.Run("tap \"UI Root/ranking/Ranking Normal/Ranking Scroll/ViewUIGrid/Ranking Row/Background/Face\"", "wait 1",
            "tap \"UI Root/PersonalInfoPanel/Box/propbg/other/Grid/car\"", "wait 1");
        Assert.Equal("您的豆子太少啦，去商城买点吧", JobRun.AlertText());

        // Cancelling the alert, instead of going to the store, opens the request-bean screen,
        // which lists both friends.
        JobRun.Run("tap \"UI Root/Alert/AlertBox/CancelButton\"", "wait 1");
        string friends = Host.Dump("UI Root/RequestBeanSprite/RequestBeanSprite/FriendListSprite/FriendListGrid");
        Assert.Contains("NameLabel label \"小红\"", friends);
        Assert.Contains("NameLabel label \"小刚\"", friends);

        JobRun.Run("tap \"UI Root/RequestBeanSprite/RequestBeanSprite/SendSprite\"", "wait 1");
        // A single request asks both friends (FriendNumber 2), and the output also shows a QQ game
        // friend message through Apollo for OPENID-20003.
        Assert.Contains("ReqAskForBean {cmdId: 234, Sequence: 0, FriendNumber: 2, FriendList: [20002, 20003]}", Native.Received);
        Assert.Contains("Apollo: SendToQQGameFriend OPENID-20003 \"请求送豆\"", JobRun.Output.ToString());
        Assert.Null(Host.Find("UI Root/RequestBeanSprite"));
    }
}
