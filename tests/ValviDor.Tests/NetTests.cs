using System;
using System.Linq;
using TSDKNative;
using UnityEngine;
using Xunit;

public class NetTests
{
    static void Start(string rules = null)
    {
        JobRun.Reset(rules);
    }

    /// <summary>
    /// Starts the Login scene and waits three virtual seconds, which is enough for the saved
    /// sign-in to reach level 1. Call it only after Start.
    /// </summary>
    static void SignIn()
    {
        Host.Start("Login");
        Host.Wait(3);
        Assert.Equal(1, Application.loadedLevel);
    }

    [Fact]
    public void ASavedSignInGoesThroughLoadingToTheLobbyWithTheServersPlayer()
    {
        Start();
        SignIn();

        Assert.Contains(Native.Received, l => l.StartsWith("SetLoginInfo") && l.Contains("standin-openid") && l.Contains("standin-access-token"));
        Assert.Contains(Native.Received, l => l.StartsWith("GameLoginBegin"));
        // Sign-in must issue exactly four config downloads; a repeated or skipped download changes
        // the count.
        Assert.Equal(4, Native.Received.Count(l => l.StartsWith("DownloadCfgIni")));
        // The uin and nick checked here come from the server's reply, which the lobby labels then
        // show.
        Assert.Equal(10001u, LocalStorage.Uin);
        Assert.Equal("小明", LocalStorage.NickString);
        string lobby = Host.Dump("UI Root");
        Assert.Contains("nickLabel label \"小明\"", lobby);
        Assert.Contains("coinLabel label \"52000\"", lobby);
        Assert.Contains("VIPMark sprite \"QQVIPIcon_avatar\"", lobby);
    }

    [Fact]
    public void ASignInOnTheLoginScreenIsTakenToTheLobbyWithoutAnAccountHandOff()
    {
        Start();
        Apollo.StandIn.SetAccount("none");
        Host.Start("Login");
        Host.Wait(1);
        // What LoginManager's PC login does with the typed id and password.
        LocalStorage.Reset();
        TSDKWrapper.Instance.PrepareLoginHandler();
        // GetBytes packs the id and password into fixed 20-byte fields, and the received log shows
        // them decoded back as strings.
        TSDKWrapper.Instance.OnTSDKMessage(new TSDKMessage.U2TMsgCtLogin { cmdId = (int)TSDKMessage.UnityToTSDK.CtLogin, uin = TSDKWrapper.GetBytes("10002", 20), pwd = TSDKWrapper.GetBytes("pw", 20) });
        Host.Wait(3);

        Assert.Equal(1, Application.loadedLevel);
        Assert.Contains("CtLogin {cmdId: 4, uin: \"10002\", pwd: \"pw\"}", Native.Received);
        // The absence of SetLoginInfo shows that the account hand-off step was skipped on this
        // path.
        Assert.DoesNotContain(Native.Received, l => l.StartsWith("SetLoginInfo"));
        Assert.Equal(10002u, LocalStorage.Uin);
        Assert.Equal("测试员", LocalStorage.NickString);
    }

    [Fact]
    public void APushedBalanceChangeRefreshesTheMoneyThroughTheSessionsMessageCenter()
    {
        Start();
        SignIn();
        // The money query rule is loaded after sign-in, so the query that follows the push is
        // answered with 60000.
        Native.LoadRules(JobRun.Rules("{ \"rules\": [ { \"on\": \"QueryPlayerMoney\", \"reply\": [ { \"code\": \"RspQueryMoney\", \"type\": \"T2UMsgQueryMoney\", \"fields\": { \"success\": true, \"money\": 60000 } } ] } ] }"));
        // The pushed change with messageType 1 makes the session query the money again, and the
        // reply updates LocalStorage.Coin.
        Host.Execute("push " + JobRun.Rules("[ { \"code\": \"RspMessageChange\", \"type\": \"T2UMsgMessageChange\", \"fields\": { \"messageType\": 1 } } ]"));
        Host.Wait(0.5f);
        Assert.Contains("QueryPlayerMoney {cmdId: 11, uin: 10001}", Native.Received);
        Assert.Equal(60000L, LocalStorage.Coin);
    }

    [Fact]
    public void LogoutResetsTheGameHallAndReturnsToLoginSignedOut()
    {
        Start();
        SignIn();
        // Logout(true) sends ReSet with needNotifyServer True, loads level 2, and clears both the
        // uin and the account info.
        TSDKWrapper.Instance.Logout(true);
        Host.Wait(0.5f);
        Assert.Contains("ReSet {cmdId: 3, needNotifyServer: True}", Native.Received);
        Assert.Equal(2, Application.loadedLevel);
        Assert.Equal(0u, LocalStorage.Uin);
        Assert.Null(LoginManager.GetAccountInfo());
    }

    [Fact]
    public void TheBrokeShopOfferComesFromTheCustomizeConfig()
    {
        Start();
        // The broke-shop offer is read from the customize config: the marquee text and one entry
        // priced "6".
        TSDKWrapper.Instance.RequestBrokeShopConfig(true);
        Host.Wait(0.5f);
        Assert.Equal("破产特惠，半价买豆", LocalStorage.LocalBrokeShopConfig.marqueeText);
        Assert.Equal("6", LocalStorage.LocalBrokeShopConfig.BrokeShopSet.Single().price);
    }

    [Fact]
    public void OneHandlerPerCodeAndAOnceHandlerRunsOnce()
    {
        Start();
        TSDKWrapper tsdk = TSDKWrapper.Instance;
        string first = null, second = null;
        // Both registrations use the same code with the once flag. The second replaces the first,
        // so first never runs. Second runs on the first push and is then removed.
        tsdk.RegisterMessageHandler<TSDKMessage.T2UMsgQueryMoney>(TSDKMessage.TSDKToUnity.RspQueryMoney, true, (len, m) => first += m.money + ";");
        tsdk.RegisterMessageHandler<TSDKMessage.T2UMsgQueryMoney>(TSDKMessage.TSDKToUnity.RspQueryMoney, true, (len, m) => second += m.money + ";");
        string file = JobRun.Rules("[{ \"code\": \"RspQueryMoney\", \"type\": \"T2UMsgQueryMoney\", \"fields\": { \"success\": true, \"money\": 5 } }]");
        Host.Execute("push " + file);
        Host.Execute("push " + file);
        // Two frames let both pushed messages be dispatched before the asserts.
        Host.Frame();
        Host.Frame();

        Assert.Null(first);
        Assert.Equal("5;", second);
        // The second message found no registered handler and fell to the wrapper's own.
        Assert.Equal(5L, LocalStorage.Coin);
    }

    [Fact]
    public void ATimedRequestWithNoReplyTimesOutOnTheVirtualClock()
    {
        // Empty rules mean the money query never gets a reply.
        Start(JobRun.Rules("{ \"rules\": [] }"));
        bool timedOut = false;
        // The limit is 5 virtual seconds: at 4.5 s the timeout has not fired, and at 5.5 s it has.
        TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgQueryMoney>(TSDKMessage.TSDKToUnity.RspQueryMoney, (len, m) => { }, () => timedOut = true, 5);
        TSDKWrapper.Instance.QueryPlayerMoney(1);
        Host.Wait(4.5f);
        Assert.False(timedOut);
        Host.Wait(1);
        Assert.True(timedOut);
        Assert.Contains("QueryPlayerMoney {cmdId: 11, uin: 1}", Native.Received);
    }

    [Fact]
    public void CgiRequestsAreAnsweredWithTheRulesJsonBody()
    {
        // The match on "Common_Mission" answers the CGI with the raw JSON under "cgi" instead of a
        // typed message.
        Start(JobRun.Rules("{ \"rules\": [ { \"on\": \"ReportTutorialComplete\", \"match\": \"Common_Mission\", \"reply\": [ { \"code\": \"NotifyTutorialCompleteReport\", \"cgi\": { \"result\": 0, \"leftbean\": 2000 } } ] } ] }"));
        foreach (ConfigProvider.Entry entry in ConfigProvider.Entries)
        {
            ConfigProvider.Instance.DownloadConfig(entry);
        }
        Host.Wait(0.5f);
        string body = null;
        CGIManager.RequestCgi(CGIType.Normal, "/cgi-bin/CommonMobileCGI/Common_Mission?", "cmd=finish",
            TSDKMessage.UnityToTSDK.ReportTutorialComplete, TSDKMessage.TSDKToUnity.NotifyTutorialCompleteReport,
            x => body = x, () => body = "failed");
        Host.Wait(0.5f);
        // The success callback receives the cgi object's text exactly; the failure callback would
        // have set "failed".
        Assert.Equal("{ \"result\": 0, \"leftbean\": 2000 }", body);
    }

    [Fact]
    public void GameRequestsArePackedForTheServer()
    {
        Start();
        // Only the trust member of the request value is set. There is no wait before the assert,
        // so the log line is written during SendGameMessage itself.
        var value = new HuanLeGameSo.USJReqMsgTVValue();
        value.stREQUEST_TRUST = new HuanLeGameSo.TCMD_REQUEST_TRUST();
        value.stREQUEST_TRUST.chBTrust = 1;
        TSDKWrapper.Instance.SendGameMessage((int)HuanLeGameSo.SJ_MSG_REQUEST_TYPE.CMD_REQUEST_TRUST, value);
        Assert.Contains(Native.Received, l => l.StartsWith("SendGameMessage CMD_REQUEST_TRUST") && l.Contains("chBTrust: 1"));
    }
}
