using System;
using System.IO;
using System.Linq;
using TSDKNative;
using UnityEngine;
using Xunit;

// The table's jobs, each reached as the program reaches it: the saved sign-in, the lobby, quick play
// into a dealt table (Player/rules/table.json), then the job's own taps and the server's pushed notices.
public class TableJobTests : IDisposable
{
    const string Hand = "UI Root/MainGameController/MyCard/L_Card0";

    readonly StringWriter output = new StringWriter();
    readonly string data = Path.Combine(Path.GetTempPath(), "ValviDor.Tests." + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Environment.GetEnvironmentVariable("TABLE_TEST_LOG") is string log)
            File.AppendAllText(log, output.ToString() + Host.Dump());
        Host.Out = null;
        if (Directory.Exists(data))
            Directory.Delete(data, true);
    }

    static string Repository(string relative)
    {
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (File.Exists(Path.Combine(dir.FullName, relative)))
                return Path.Combine(dir.FullName, relative);
        throw new FileNotFoundException(relative);
    }

    static void Run(params string[] commands)
    {
        foreach (string command in commands)
            Host.Execute(command);
    }

    // The server pushes these messages now (the "push" command's JSON array).
    static void Push(string json)
    {
        string file = Path.Combine(Path.GetTempPath(), "ValviDor.Tests.push." + Guid.NewGuid().ToString("N") + ".json");
        File.WriteAllText(file, json);
        Host.Execute("push " + file);
        File.Delete(file);
    }

    static string Game(string type, string fields = "")
    {
        return "{\"code\": \"NotifyGameMessage\", \"game\": {\"type\": \"" + type + "\"" + (fields == "" ? "" : ", " + fields) + "}}";
    }

    static void Tap(params int[] cards)
    {
        foreach (int card in cards)
            Host.Execute("tap \"" + Hand + card.ToString("00") + "\"");
    }

    string Output => output.ToString();

    // Quick play from the lobby: seated at a dealt table, the call bar up.
    void ToTable(bool savedSignIn = true)
    {
        Host.Reset();
        Host.Out = output;
        Host.DataPath = data;
        Host.Platform = RuntimePlatform.Android;
        Apollo.StandIn.Reset();
        Apollo.StandIn.SavedSignIn = savedSignIn;
        LocalStorage.Reset();
        ValviDor.Model.OtherMsgCenter.Instance.Destory();
        ValviDor.Model.GameMsgCenter.Instance.Destory();
        ValviDor.MainGame.SJPoolManager.Instance.Destory();
        Program.RulesFile = Repository(Path.Combine("Player", "rules", "table.json"));
        Program.Register();
        Program.RulesFile = null;
        Host.Start("Loading");
        Host.Wait(3);
        Assert.Equal(1, Application.loadedLevel);
        Run("send \"UI Root/ModeSelectButtons\" EnterClassic", "tap \"UI Root/zoneList/DepthPanel/QuickGameButton\"", "wait 14");
        Assert.Equal(3, Application.loadedLevel);
    }

    // We call diamonds, take the bottom as banker and bury the eight bottom cards again: our lead.
    void ToPlay()
    {
        ToTable();
        Run("tap \"UI Root/QiangZhuGroup/fangkuai\"", "wait 12");
        Tap(18, 19, 20, 25, 26, 31, 32, 33);
        Run("tap \"UI Root/KoudiBtn\"", "wait 2");
    }

    static MainGameViewController View => UnityEngine.Object.FindObjectOfType<MainGameViewController>();
    static ValviDor.Model.PlaySceneData Data => ValviDor.Model.PlaySceneData.Instance;

    [Fact]
    public void CallingTrumpSendsTheCallAndShowsTheCalledTwo()
    {
        ToTable();
        Run("tap \"UI Root/QiangZhuGroup/fangkuai\"");
        Assert.Contains("SendGameMessage CMD_REQUEST_ORDER {nTLVNum: 0, astTLVInfo: [], iWhoeschair: 1, iCharcard: 66, iNum: 1}", Native.Received);
        Assert.Equal(4, Data.m_OrderShape);
    }

    [Fact]
    public void BuryingSendsTheEightChosenCards()
    {
        ToPlay();
        Assert.Contains("SendGameMessage CMD_REQUEST_SET_BENEATH {nTLVNum: 0, astTLVInfo: [], iNChair: 1, iCardnum: 8, m_beneath_cards: [22, 20, 19, 36, 35, 54, 52, 51]}", Native.Received);
        Assert.Equal(HuanLeGameSo.GAME_STATUS.GS_GIVE, Data.GameStatus);
        Assert.Equal(25, View.myCards.Length);
    }

    [Fact]
    public void AutoPlayFromTheMenuAsksTheServerAndItsPanelCancelsIt()
    {
        ToPlay();
        Run("tap \"UI Root/XiaLaButton\"", "tap \"UI Root/XiaLaButton/Panel/background1/tuoguanBtn\"");
        Assert.Contains("SendGameMessage CMD_REQUEST_TRUST {nTLVNum: 0, astTLVInfo: [], chBTrust: 1}", Native.Received);
        Push("[" + Game("CMD_NOTIFY_TRUST", "\"iSeatID\": 1, \"chBTrust\": 1") + "]");
        Host.Wait(0.5f);
        Assert.Contains("tuoguanPanel", Host.Dump("UI Root/tuoguanPanel"));
        Run("tap \"UI Root/tuoguanPanel/tuoguanBtn\"");
        Assert.Contains("SendGameMessage CMD_REQUEST_TRUST {nTLVNum: 0, astTLVInfo: [], chBTrust: 0}", Native.Received);
    }

    [Fact]
    public void TheInGameSettingsOpenFromTheMenu()
    {
        ToPlay();
        Run("tap \"UI Root/XiaLaButton\"", "tap \"UI Root/XiaLaButton/Panel/background1/settingBtn\"", "wait 1");
        Assert.Contains("InGameSettingPanel", Host.Dump());
    }

    // Our ace of spades leads; the other three follow with spades and the trick is ours.
    void PlayOneTrick()
    {
        ToPlay();
        Tap(14);
        Run("tap \"UI Root/PlayCardBtn\"", "wait 1", "push " + Repository(Path.Combine("Player", "rules", "table-trick.json")), "wait 3");
    }

    [Fact]
    public void TheLastTrickButtonShowsTheFinishedTrickForAWhile()
    {
        PlayOneTrick();
        Assert.Equal("Out_CardPool\n", Host.Dump("Out_CardPool"));
        Run("tap \"UI Root/ShangLunButton\"");
        string shown = Host.Dump("Out_CardPool");
        Assert.Equal(4, shown.Split("Shape sprite \"黑桃\"").Length - 1);
        Assert.Contains("Number sprite \"1\"", shown);
        Run("wait 3");
        Assert.Equal("Out_CardPool\n", Host.Dump("Out_CardPool"));
    }

    // The bottom cards asked for just before the settlement: the result shows them once, and
    // none stay on the table after it.
    [Fact]
    public void TheBottomCardsViewShowsTheBuriedCardsAndLeavesNoneBehindAtTheResult()
    {
        PlayOneTrick();
        Run("tap \"UI Root/KanDiPaiButton\"");
        Assert.Equal(8, Host.Dump("Out_CardPool").Split("  Out_Card").Length - 1);
        Run("push " + Repository(Path.Combine("Player", "rules", "table-settle.json")), "wait 1");
        Assert.Equal(8, Host.Dump("Out_CardPool").Split("  Out_Card").Length - 1);
        Run("wait 6");
        Assert.Contains("GameWin", Host.Dump("UI Root"));
        Assert.Equal("Out_CardPool\n", Host.Dump("Out_CardPool"));
    }

    [Fact]
    public void TheSettlementShowsTheWinTheLevelsAndTheBeans()
    {
        PlayOneTrick();
        Run("push " + Repository(Path.Combine("Player", "rules", "table-settle.json")), "wait 7");
        string result = Host.Dump("UI Root/GameWin");
        // The banker's side kept the opponents at 0 points: up three levels, a "big light".
        Assert.Contains("shengjiLabel label \"升3级\"", result);
        Assert.Contains("xiaoGuang sprite \"daguang\"", result);
        Assert.Contains("money_scoreLabel label \"+ 1200\"", result);
        Assert.Contains("AddMoney sprite \"\" label \"+1200\"", Host.Dump("UI Root"));
    }

    [Fact]
    public void TheNetworkIndicatorShowsTheConnectionAndThePing()
    {
        ToTable();
        Push("[{\"code\": \"NotifyNetworkChange\", \"type\": \"T2UNetworkChange\", \"fields\": {\"currentApn\": 1}}," +
            " {\"code\": \"NotifyNetworkPingTime\", \"type\": \"T2UNetworkPingTime\", \"fields\": {\"status\": 0, \"time\": 250}}]");
        Host.Wait(0.5f);
        string shown = Host.Dump("UI Root/NetworkTime");
        Assert.Contains("name label \"WIFI网络\"", shown);
        Assert.Contains("time label \"250ms\"", shown);
    }

    [Fact]
    public void TableChatSendsAPhraseAndShowsTheOthersBubbles()
    {
        ToTable();
        Run("send \"UI Root\" SwitchChatSection", "tap \"UI Root/chatPrefab/Background/Word Content/commonLanguagePrefab\"");
        Assert.Contains(Native.Received, l => l.StartsWith("ReqChat") && l.Contains("playerId: 101") && l.Contains("type: 3, talkId: 0"));
        // The partner (player 103, across the table) sends the fourth phrase.
        Push("[{\"code\": \"OnNotifyChat\", \"type\": \"T2UOnChat\", \"fields\": {\"tableId\": 7, \"playerId\": 103, \"type\": 3, \"talkId\": 3}}]");
        Host.Wait(0.5f);
        Assert.Contains("Word label \"快点吧，我等的花儿都要谢了\"", Host.Dump("UI Root/Bubble Right"));
    }
}
