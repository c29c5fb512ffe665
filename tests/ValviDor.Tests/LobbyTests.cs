using System;
using System.IO;
using System.Linq;
using TSDKNative;
using UnityEngine;
using Xunit;

public class LobbyTests
{
    // Signs in through Loading with the default rules (plus any extra rules first) and waits in the lobby.
    static StringWriter EnterLobby(string extraRules = null)
    {
        StringWriter output = new StringWriter();
        Host.Reset();
        Host.Out = output;
        Host.DataPath = Path.Combine(Path.GetTempPath(), "ValviDor.Tests." + Guid.NewGuid().ToString("N"));
        Apollo.StandIn.Reset();
        LocalStorage.Reset();
        ValviDor.Model.OtherMsgCenter.Instance.Destory();
        Program.RulesFile = extraRules == null ? null : Rules(extraRules);
        Program.Register();
        Program.RulesFile = null;
        Host.Start("Loading");
        Host.Wait(3);
        Assert.Equal(1, Application.loadedLevel);
        return output;
    }

    // The repository's default rules with these rules in front (the first rule for a code wins).
    static string Rules(string rulesJson)
    {
        string defaults = File.ReadAllText(Path.Combine(Repository(), "Player", "rules", "default.json"));
        int start = defaults.IndexOf('[') + 1;
        string file = Path.Combine(Path.GetTempPath(), "ValviDor.Tests.rules." + Guid.NewGuid().ToString("N") + ".json");
        File.WriteAllText(file, defaults.Substring(0, start) + rulesJson + "," + defaults.Substring(start));
        return file;
    }

    static string Repository()
    {
        DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(dir.FullName, "Player", "rules"))) dir = dir.Parent;
        return dir.FullName;
    }

    [Fact]
    public void TheLobbyPlaysItsWelcomeMusicInALoop()
    {
        StringWriter output = EnterLobby();
        string text = output.ToString();
        Assert.Contains("[sound] MusicEx_Welcome (loop)", text.Substring(text.IndexOf("[scene] XuanChang", StringComparison.Ordinal)));
    }

    [Fact]
    public void EnteringTheCasualRoomShowsTheLoadingOverlayUntilTheTableLoads()
    {
        EnterLobby();
        Host.Execute("send \"UI Root/ModeSelectButtons\" EnterXiuxian");

        Assert.Contains("EnterRoomLoading", Host.Dump("UI Root"));
        Assert.Contains(Native.Received, l => l.StartsWith("QuickEnterGame") && l.Contains("sceneId: 9243"));
        string reply = Path.Combine(Path.GetTempPath(), "ValviDor.Tests.push." + Guid.NewGuid().ToString("N") + ".json");
        File.WriteAllText(reply, "[ { \"code\": \"RspEnterRoomSuccess\", \"type\": \"T2UMsgEnterRoom\", \"fields\": { \"iPlayerID\": 7, \"nRoomID\": 3 } } ]");
        Host.Execute("push " + reply);
        Host.Wait(1);
        Assert.Equal(3, Application.loadedLevel);
        Assert.Equal(9243u, LocalStorage.SceneId);
    }

    [Fact]
    public void ReceiveAllTakesEachFriendMailInTurnThenFetchesTheMailAgain()
    {
        string mail = "{ \"uin\": \"20002\", \"nickName\": \"小红\", \"rewardInfo\": \"0,20\", \"btnCgiURL\": \"http://cgi.game.example/cgi-bin/CommonMobileCGI/Common_ReceiveFriendGift?uin=$UIN$\", \"msgID\": ";
        EnterLobby("{ \"on\": \"GetFMailInfo\", \"reply\": [ { \"code\": \"RspFMailInfo\", \"type\": \"T2UMsgMailInfo\", \"fields\": { \"result\": 0, \"uin\": 10001, \"LeftNum\": 3, \"msgNum\": 2, \"msg\": [ " + mail + "1 }, " + mail + "2 } ] } } ] },"
            + "{ \"on\": \"SendFMailReaded\", \"reply\": [ { \"code\": \"RspFMailReaded\", \"cgi\": { \"result\": 0 } } ] }");
        Host.Execute("send \"UI Root\" ShowMail");
        Host.Wait(0.5f);
        int before = Native.Received.Count;

        Host.Execute("send \"UI Root/MailPanel\" OnClick_FriendReceiveAllButton");
        Host.Wait(1);

        string[] sent = Native.Received.Skip(before).Select(l => l.Substring(0, l.IndexOf(' '))).Where(n => n != "QueryPlayerMoney").ToArray();
        Assert.Equal(new[] { "SendFMailReaded", "SendFMailReaded", "GetFMailInfo" }, sent);
    }
}
