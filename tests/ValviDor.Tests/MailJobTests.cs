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
}
