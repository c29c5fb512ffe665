using TSDKNative;
using UnityEngine;
using Xunit;

public class MailJobTests
{
    [Fact]
    public void ReceivingASystemMailPlaysTheRewardAndClearsTheRedDot()
    {
        LobbyJobRun.Lobby();
        Assert.Contains("RedDot\n  NumberLabel label \"1\"", Host.Dump("UI Root/bottomBar/Mail"));
        LobbyJobRun.Run("send \"UI Root\" ShowMail", "wait 1", "send \"UI Root/MailPanel\" OnClick_SystemMailTab", "wait 1");
        Assert.Contains("Description label \"周赛奖励\"", Host.Dump("UI Root/MailPanel/MailListGrid"));

        LobbyJobRun.Run("send \"UI Root/MailPanel/MailListGrid/MailItem\" OnClick_ReceiveButton", "wait 1");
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
        LobbyJobRun.Run("send \"UI Root\" ShowMail", "wait 1", "send \"UI Root/MailPanel\" ShowPresentBeanUI", "wait 1");
        Assert.Null(Host.Find("UI Root/MailPanel"));
        Assert.Contains("FriendCount label \"索豆好友：1个\"\n  BeanCount label \"索豆数量：500\"\n  GiveGrid\n    FriendPrefab\n      NameLabel label \"小红\"",
            Host.Dump("UI Root/GiveBeanPrefab"));

        LobbyJobRun.Run("send \"UI Root/GiveBeanPrefab/GiveGrid/FriendPrefab\" Give", "wait 1");
        Assert.Contains(Native.Received, l => l.StartsWith("OnUnity_GiveDonerForAsk") && l.Contains("PresentFriendList: [20002]"));
        Assert.Equal("成功赠送好友[小红]500欢乐豆。", JobRun.AlertText());
        Assert.Contains("FriendCount label \"索豆好友：0个\"", Host.Dump("UI Root/GiveBeanPrefab"));
        Assert.Null(Host.Find("UI Root/GiveBeanPrefab/GiveGrid/FriendPrefab"));
    }
}
