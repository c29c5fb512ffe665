/*
 * Drives the lobby scene through typed host commands (tap, send, push, wait) and checks the
 * printed log, screen dumps and the requests recorded in Native.Received. Each test calls
 * EnterLobby, which resets the program, may put extra server rules ahead of default.json, and
 * waits until level 1 is loaded. A rule with "on" and no reply holds its request until the test
 * pushes a reply file. Dispose switches to the Splash scene, detaches the writer and deletes the
 * test's data folder.
 */
using System;
using System.IO;
using System.Linq;
using TSDKNative;
using UnityEngine;
using Xunit;

public class LobbyTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own writer and its own
    /// temporary data folder.
    /// </summary>
    readonly StringWriter output = new StringWriter();
    readonly string data = Path.Combine(Path.GetTempPath(), "ValviDor.Tests." + Guid.NewGuid().ToString("N"));

    // Signs in from Login with the saved account and the default rules (plus any extra rules
    // first), and waits in the lobby.
    void EnterLobby(string extraRules = null)
    {
        JobRun.Reset(extraRules == null ? null : Table.RulesWith("default.json", extraRules));
        // Set after JobRun.Reset, which installs its own writer and data path; if these were set
        // earlier, both would be overwritten.
        Host.Out = output;
        Host.DataPath = data;
        Host.Start("Login");
        Host.Wait(4);
        Assert.Equal(1, Application.loadedLevel);
    }

    public void Dispose()
    {
        Host.Start("Splash");
        Host.Out = null;
        if (Directory.Exists(data))
            Directory.Delete(data, true);
    }

    [Fact]
    public void TheLobbyPlaysItsWelcomeMusicInALoop()
    {
        EnterLobby();
        string text = output.ToString();
        // Only the log after the lobby's scene marker is searched, so sounds played at Login don't
        // count. A missing marker makes Substring(-1) throw and fails the test.
        Assert.Contains("[sound] MusicEx_Welcome (loop)", text.Substring(text.IndexOf("[scene] XuanChang", StringComparison.Ordinal)));
    }

    [Fact]
    public void MusicSwitchedOffInTheSettingsKeepsTheTableSilent()
    {
        EnterLobby();
        Host.Execute("tap \"UI Root/topBar/SettingButton\"");
        Host.Wait(0.5f);
        Host.Execute("tap \"UI Root/SetingPanel/yinyueswitch\"");
        Assert.Contains("yinyueswitch sprite \"UI_Screen06_shezhi_off_01\"", Host.Dump("UI Root/SetingPanel"));

        Host.Execute("send \"UI Root/ModeSelectButtons\" EnterXiuxian");
        Host.Wait(2);
        Assert.Equal(3, Application.loadedLevel);
        string text = output.ToString();
        // Level 3 is the table, and the search starts at its scene marker, so only music played
        // there is checked.
        Assert.DoesNotContain("[sound] MusicEx_Normal", text.Substring(text.IndexOf("[scene] NewMainGame", StringComparison.Ordinal)));
    }

    [Fact]
    public void EnteringTheCasualRoomShowsTheLoadingOverlayUntilTheTableLoads()
    {
        // The server holds its answer until the test pushes it.
        EnterLobby("{ \"on\": \"QuickEnterGame\" }");
        Host.Execute("send \"UI Root/ModeSelectButtons\" EnterXiuxian");

        // Checked before any wait: the overlay appears as soon as the entry is sent, while the
        // held request waits for the push.
        Assert.Contains("EnterRoomLoading", Host.Dump("UI Root"));
        Assert.Contains(Native.Received, l => l.StartsWith("QuickEnterGame") && l.Contains("sceneId: 9243"));
        string reply = Path.Combine(data, "push.json");
        File.WriteAllText(reply, "[ { \"code\": \"RspEnterRoomSuccess\", \"type\": \"T2UMsgEnterRoom\", \"fields\": { \"iPlayerID\": 7, \"nRoomID\": 3 } } ]");
        Host.Execute("push " + reply);
        Host.Wait(1);
        Assert.Equal(3, Application.loadedLevel);
        Assert.Equal(9243u, LocalStorage.SceneId);
    }

    [Fact]
    public void ARoomThatRefusesTheEntryTakesTheOverlayAwayForTheFailureAlert()
    {
        EnterLobby("{ \"on\": \"QuickEnterGame\", \"reply\": [ { \"code\": \"RspEnterRoomFailed\" } ] }");
        Host.Execute("send \"UI Root/ModeSelectButtons\" EnterXiuxian");
        Host.Wait(0.5f);

        string dump = Host.Dump("UI Root");
        Assert.DoesNotContain("EnterRoomLoading", dump);
        Assert.Contains("进入房间失败，请稍后再试。", dump);
        Assert.Equal(1, Application.loadedLevel);
    }

    [Fact]
    public void AFreeSpinLeftTodayOpensTheLuckyWheelAmongTheEntryPopups()
    {
        EnterLobby("{ \"on\": \"ReqLuckyWheelStatus\", \"reply\": [ { \"code\": \"OnNotifyLuckyWheelStatus\", \"type\": \"T2UMsgLuckyWheelStatus\", "
            + "\"fields\": { \"iRet\": 0, \"iSucLoginDay\": 3, \"iConfigID\": 5, \"iFreeCount\": 1 } } ] }");
        Host.Wait(3);

        Assert.NotNull(Host.Find("UI Root/LuckyWheel"));
        // The wheel takes the status the popup fetched, with the broke-shop config besides.
        Assert.Single(Native.Received, l => l.StartsWith("ReqLuckyWheelStatus"));
        // The request carries the status's iConfigID 5 first, then 100 and 2, with iConfigNum 3
        // matching the three ids.
        Assert.Contains("ReqCustomizeConfig {cmdId: 217, iConfigNum: 3, iConfigIDs: [5, 100, 2]}", Native.Received);
    }

    // Opens the mail panel with these friend mails (charm mails: "2,N" rewards, claimed with their
    // msgid), claims them all, and returns the requests sent from then on, balance queries left out.
    string[] ReceiveAll(string extraRules, params int[] charmMailIds)
    {
        // Builds one JSON mail per id, joined with ", ". Ids 1 and 2 give two mails, each
        // rewarding "2,5".
        string mails = string.Join(", ", charmMailIds.Select(id => "{ \"msgID\": " + id + ", \"uin\": \"20002\", \"nickName\": \"小红\", \"rewardInfo\": \"2,5\", "
            + "\"btnCgiURL\": \"http://cgi.game.example/cgi-bin/CommonMobileCGI/Common_ReceiveFriendGift?uin=$UIN$\" }"));
        // extraRules sits between the mail-info rule and the catch-all SendFMailReaded rule, so a
        // caller's rule must end with ", " and comes ahead of the catch-all. msgNum is the number
        // of ids.
        EnterLobby("{ \"on\": \"GetFMailInfo\", \"reply\": [ { \"code\": \"RspFMailInfo\", \"type\": \"T2UMsgMailInfo\", \"fields\": { \"result\": 0, \"uin\": 10001, \"LeftNum\": 3, \"msgNum\": "
            + charmMailIds.Length + ", \"msg\": [ " + mails + " ] } } ] }, " + extraRules
            + "{ \"on\": \"SendFMailReaded\", \"reply\": [ { \"code\": \"RspFMailReaded\", \"cgi\": { \"result\": 0 } } ] }");
        Host.Execute("send \"UI Root\" ShowMail");
        Host.Wait(0.5f);
        // Requests are counted before the claim, so Skip keeps only those sent from the claim on.
        int before = Native.Received.Count;
        Host.Execute("send \"UI Root/MailPanel\" OnClick_FriendReceiveAllButton");
        Host.Wait(1);
        return Native.Received.Skip(before).Where(l => !l.StartsWith("QueryPlayerMoney")).ToArray();
    }

    [Fact]
    public void ReceiveAllTakesEachFriendMailInTurnThenFetchesTheMailAgain()
    {
        string[] sent = ReceiveAll("", 1, 2);
        // Two mails give two claims plus one mail refetch.
        Assert.Equal(3, sent.Length);
        // Newest first: at the same time, the higher id.
        Assert.Contains("msgid=2", sent[0]);
        Assert.Contains("msgid=1", sent[1]);
        Assert.StartsWith("GetFMailInfo", sent[2]);
    }

    [Fact]
    public void ReceiveAllStopsAtTheFirstRefusedMail()
    {
        string[] sent = ReceiveAll("{ \"on\": \"SendFMailReaded\", \"match\": \"msgid=2\", \"reply\": [ { \"code\": \"RspFMailReaded\", \"cgi\": { \"result\": 7 } } ] }, ", 1, 2, 3);
        // Ids 1, 2 and 3 are claimed newest first. Mail 3 succeeds and mail 2 gets result 7, so
        // claiming stops there: the list is 3, 2, then GetFMailInfo, and mail 1 is never sent.
        Assert.Equal(3, sent.Length);
        Assert.Contains("msgid=2", sent[1]);
        Assert.StartsWith("GetFMailInfo", sent[2]);
    }
}
