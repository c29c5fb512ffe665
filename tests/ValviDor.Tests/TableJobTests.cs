using static JobRun;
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
        Host.Out = null;
        if (Directory.Exists(data))
            Directory.Delete(data, true);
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
    void ToTable(Func<string, string> rules = null, string mode = "EnterClassic")
    {
        string file = Repository(Path.Combine("Player", "rules", "table.json"));
        if (rules != null)
        {
            // The table's rules with this test's change.
            string changed = Path.Combine(data, "rules.json");
            Directory.CreateDirectory(data);
            File.WriteAllText(changed, rules(File.ReadAllText(file)));
            file = changed;
        }
        JobRun.Reset(file);
        Host.Out = output;
        Host.DataPath = data;
        // Login with the saved sign-in goes through Loading to the lobby.
        Host.Start("Login");
        Host.Wait(3);
        Assert.Equal(1, Application.loadedLevel);
        Run("send \"UI Root/ModeSelectButtons\" " + mode, "tap \"UI Root/zoneList/DepthPanel/QuickGameButton\"", "wait 14");
        Assert.Equal(3, Application.loadedLevel);
    }

    // We call diamonds, take the bottom as banker and bury the eight bottom cards again: our lead.
    void ToPlay(Func<string, string> rules = null, string mode = "EnterClassic")
    {
        ToTable(rules, mode);
        Run("tap \"UI Root/QiangZhuGroup/fangkuai\"", "wait 12");
        Tap(18, 19, 20, 25, 26, 31, 32, 33);
        Run("tap \"UI Root/KoudiBtn\"", "wait 2");
    }

    static MainGameViewController View => UnityEngine.Object.FindObjectOfType<MainGameViewController>();
    static ValviDor.Model.PlaySceneData Data => ValviDor.Model.PlaySceneData.Instance;

    [Fact]
    public void CallingTrumpSendsTheCallAndSetsTheTrumpSuit()
    {
        ToTable();
        Run("tap \"UI Root/QiangZhuGroup/fangkuai\"");
        Assert.Contains("SendGameMessage CMD_REQUEST_ORDER {nTLVNum: 0, astTLVInfo: [], iWhoeschair: 1, iCharcard: 66, iNum: 1}", Native.Received);
        Assert.Equal(4, Data.m_OrderShape);
    }

    // The right-hand opponent calls clubs with one 2: our single 2s can't outbid a single call.
    // Nobody calls: we are banker and take the bottom; the trump card shows beside our banker icon.
    [Fact]
    public void WithNoCallTheTrumpShowsBesideTheBanker()
    {
        ToTable(rules => rules.Replace("\"iWhoIsOrderer\": 1", "\"iWhoIsOrderer\": 4"));
        Run("wait 12");
        Assert.Contains("S_Card001 sprite", Host.Dump("S_CardPool"));
    }

    [Fact]
    public void AnOpponentsCallTakesAwayTheSingleCallsWeCouldMake()
    {
        ToTable();
        Assert.Contains("QiangZhuGroup\n  heitao\n  hongtao\n  fangkuai\n", Host.Dump("UI Root/QiangZhuGroup"));
        Table.Push("[" + Game("CMD_NOTIFY_ORDER", "\"iWhoeschair\": 0, \"iValue\": 2, \"iCharcard\": 50, \"iNum\": 1, \"iNAntiRatio\": 1") + "]");
        Run("wait 0.5");
        Assert.Equal(3, Data.m_OrderShape);
        string bar = Host.Dump("UI Root/QiangZhuGroup");
        Assert.DoesNotContain("heitao", bar);
        Assert.DoesNotContain("fangkuai", bar);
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
        Table.Push("[" + Game("CMD_NOTIFY_TRUST", "\"iSeatID\": 1, \"chBTrust\": 1") + "]");
        Host.Wait(0.5f);
        Assert.Contains("tuoguanPanel", Host.Dump("UI Root/tuoguanPanel"));
        Run("tap \"UI Root/tuoguanPanel/tuoguanBtn\"");
        Assert.Contains("SendGameMessage CMD_REQUEST_TRUST {nTLVNum: 0, astTLVInfo: [], chBTrust: 0}", Native.Received);
    }

    // The menu's settings panel; its music switch (bound in the panel) turns the music off.
    [Fact]
    public void TheInGameSettingsOpenFromTheMenuAndSwitchTheMusicOff()
    {
        ToPlay();
        Run("tap \"UI Root/XiaLaButton\"", "tap \"UI Root/XiaLaButton/Panel/background1/settingBtn\"", "wait 1");
        InGameSetting panel = Host.Find("UI Root/InGameSettingPanel").GetComponent<InGameSetting>();
        Assert.Equal("Switch_on", panel.musicSpriteName);
        Run("send \"UI Root/InGameSettingPanel\" MusicSwitch_Toggle");
        Assert.Equal("Switch_off", panel.musicSpriteName);
        Assert.Equal(0, PlayerPrefs.GetInt("mMusicVolume", 1));
    }

    // Our lead: the hint button on the play button selects the strongest play of spades (the ace-king
    // pair run), a second tap the next hint (the ace of hearts).
    [Fact]
    public void TheHintButtonSelectsTheHintedPlaysInTurn()
    {
        ToPlay();
        string Selected() => string.Join(" ", View.myCards.Where(c => c.bSelect).Select(c => c.ToServerCardCode()));
        Run("tap \"UI Root/PlayCardBtn/TipButton\"");
        Assert.Equal("17 17 29 29", Selected());
        Run("tap \"UI Root/PlayCardBtn/TipButton\"");
        Assert.Equal("33", Selected());
    }

    // Our ace of spades leads; the other three follow with spades and the trick is ours.
    void PlayOneTrick(Func<string, string> rules = null)
    {
        ToPlay(rules);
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
        Table.Push("[{\"code\": \"NotifyNetworkChange\", \"type\": \"T2UNetworkChange\", \"fields\": {\"currentApn\": 1}}," +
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
        Table.Push("[{\"code\": \"OnNotifyChat\", \"type\": \"T2UOnChat\", \"fields\": {\"tableId\": 7, \"playerId\": 103, \"type\": 3, \"talkId\": 3}}]");
        Host.Wait(0.5f);
        Assert.Contains("Word label \"快点吧，我等的花儿都要谢了\"", Host.Dump("UI Root/Bubble Right"));
    }

    void ToResult(Func<string, string> rules = null)
    {
        PlayOneTrick(rules);
        Run("push " + Repository(Path.Combine("Player", "rules", "table-settle.json")), "wait 7");
    }

    [Fact]
    public void ContinueAfterTheResultReadiesForTheNextHand()
    {
        ToResult();
        Run("tap \"UI Root/GameWin/jixuBtn\"", "wait 1");
        Assert.Contains("ReqReady {cmdId: 101}", Native.Received);
        Assert.DoesNotContain("GameWin", Host.Dump("UI Root"));
    }

    [Fact]
    public void TheGameRecordListsTheSettledHand()
    {
        ToResult();
        Run("send \"UI Root\" ShowGameRecord");
        string record = Host.Dump("UI Root/gameRecordPrefab/Game Record Scroll");
        Assert.Contains("Result 0 label \"胜\"", record);
        Assert.Contains("Nick label \"小明\"\n      Coin label \"+1200\"", record);
        Assert.Contains("Nick label \"陈小禾\"\n      Coin label \"-1200\"", record);
    }

    [Fact]
    public void TheResultsShareButtonSharesTheBigLightPicture()
    {
        ToResult();
        Run("tap \"UI Root/GameWin/xuanyaoBtn\"");
        string share = Host.Dump("UI Root/share");
        Assert.Contains("Word sprite \"specialshare_word_1_2\"", share);
        Assert.Contains("Bean Number label \"+ 1200\"", share);
        Run("tap \"UI Root/share/Share Session\"", "wait 1");
        // The signed-in platform's session gets the captured picture.
        Assert.Matches("Apollo: SendTo(QQWithPhoto QQ|WeixinWithPhoto WEIXIN_FRIEND) ", Output);
    }

    // The games mission (type 27, 5 games) has 3 done: leaving after the hand says 2 more earn its reward.
    [Fact]
    public void LeavingAfterTheHandWithAGamesMissionUnderWaySaysHowManyGamesAreLeft()
    {
        ToResult(rules => rules.Replace("\"rules\": [", "\"rules\": [{\"on\": \"ReqAllMissions\", \"reply\": [{\"code\": \"OnNotifyAllMissions\", \"type\": \"T2UMissions\", "
            + "\"fields\": {\"result\": 0, \"missionNum\": 1, \"missionInfo\": [{\"missionID\": 4, \"missionType\": 27, \"missionStat\": 1}]}}]}, "
            + "{\"on\": \"ReqMissionStatus\", \"match\": \"vecMissionID: [4]\", \"reply\": [{\"code\": \"OnNotifyMissionStatus\", \"type\": \"T2UMsgMissionStatusMgr\", "
            + "\"fields\": {\"resultID\": 0, \"missionNum\": 1, \"missionStatus\": [{\"missionID\": 4, \"missionStatus\": 2, \"countValueNum\": 1, \"countValue\": [3]}]}}]},"));
        Run("tap \"UI Root/XiaLaButton\"", "tap \"UI Root/XiaLaButton/Panel/background1/exitBtn\"");
        Assert.Equal("再玩2局就可以领取3000欢乐豆哦！您确定要退出吗？", AlertText());
    }

    [Fact]
    public void CounterBuryIsOfferedInTurnAndGivingUpTellsTheServer()
    {
        ToTable();
        // The right-hand opponent takes the bottom and buries; the partner and the left pass.
        Run("push " + Repository(Path.Combine("Player", "rules", "table-chaodi.json")), "wait 1");
        Assert.Contains("btnGiveUp", Host.Dump("UI Root/chaodi"));
        Run("tap \"UI Root/chaodi/btnGiveUp\"");
        Assert.Contains("SendGameMessage CMD_REQUEST_QUITEANTI {nTLVNum: 0, astTLVInfo: []}", Native.Received);
        Assert.DoesNotContain("btnGiveUp", Host.Dump("UI Root/chaodi"));
    }

    // The left opponent trumps our spade ace (the 10 of spades scores for them) and leads: LEAD.
    void TrumpedTrick()
    {
        ToPlay();
        Tap(14);
        Run("tap \"UI Root/PlayCardBtn\"", "wait 1", "push " + Repository(Path.Combine("Player", "rules", "table-follow.json")));
    }

    void FollowAfterATrumpedTrick(string lead)
    {
        TrumpedTrick();
        Table.Push("[" + Game("CMD_NOTIFY_GIVE_CARDS", "\"iCardnum\": " + lead.Split(',').Length + ", \"m_cards\": [" + lead + "], \"m_realcards\": [" + lead +
            "], \"iM_realcardsnum\": " + lead.Split(',').Length + ", \"iWhoisonturn\": 1, \"iWhogivethiscards\": 2") + "]");
        Run("wait 3");
    }

    // A heart pair led: we hold four single hearts, so any two of them may follow and the rest is greyed.
    [Fact]
    public void FollowingAPairGreysTheCardsThatMayNotFollowAndPlaysTheChosenPair()
    {
        FollowAfterATrumpedTrick("39, 39");
        ValviDor.Model.UpCard[] hand = View.myCards;
        Assert.All(hand, c => Assert.Equal(c.m_Shape != 2 || c.m_Number == 2, c.Disabled));
        Assert.DoesNotContain(hand, c => c.bSelect);
        Tap(17, 18);
        Run("tap \"UI Root/PlayCardBtn\"");
        Assert.Contains("SendGameMessage CMD_REQUEST_GIVE_CARDS {nTLVNum: 0, astTLVInfo: [], iCardnum: 2, iNRemainCardNum: 24, m_cards: [33, 44]}", Native.Received);
    }

    // A heart tractor led: our four hearts are the only legal follow.
    [Fact]
    public void FollowingATractorPreselectsTheOnlyLegalPlayAndPlaysItWhenTimeRunsOut()
    {
        FollowAfterATrumpedTrick("39, 39, 40, 40");
        Assert.Contains("OnlyChoiceUI\n  Container", Host.Dump("UI Root/OnlyChoiceUI"));
        Assert.Equal(new[] { 33, 44, 43, 41 }, View.myCards.Where(c => c.bSelect).Select(c => (int)c.ToServerCardCode()));
        Run("wait 6");
        Assert.Contains(Native.Received, l => l.StartsWith("SendGameMessage CMD_REQUEST_TRUST_ON_GIVE_CARDS") && l.Contains("iCardsNum: 4"));
    }

    [Fact]
    public void ATrumpKillShowsTheKillMarksAndTheTrickScoresForTheOpponents()
    {
        TrumpedTrick();
        Run("wait 0.5");
        string table = Host.Dump("UI Root");
        Assert.Contains("\n  bile\n  feibiao\n", table);
        Assert.Contains("[sound] bile", Output);
        Assert.Equal(2, Data.BigLocalSeatID);
        Run("wait 2");
        Assert.Contains("Label_this_score label \"10\"", Host.Dump("UI Root/DuiJuBox"));
    }

    // The left opponent throws the king and a pair of tens in hearts, and the throw stands.
    [Fact]
    public void ASuccessfulThrowPlaysTheThrowEffect()
    {
        FollowAfterATrumpedTrick("45, 42, 42");
        Assert.Contains("[sound] shuaipai", Output);
        Assert.Contains("\n  shuaipai\n", Host.Dump("UI Root"));
    }

    // The same throw fails: only the pair is played.
    [Fact]
    public void AFailedThrowShowsTheAttemptThenOnlyTheForcedCards()
    {
        TrumpedTrick();
        Table.Push("[" + Game("CMD_NOTIFY_GIVE_CARDS", "\"iCardnum\": 3, \"m_cards\": [45, 42, 42], \"m_realcards\": [42, 42], \"iM_realcardsnum\": 2," +
            " \"iWhoisonturn\": 1, \"iWhogivethiscards\": 2, \"chBfailshuaipai\": 1") + "]");
        Run("wait 0.2");
        Assert.Contains("[sound] shuaiPaiFailed", Output);
        Assert.DoesNotContain("\n  shuaipai\n", Host.Dump("UI Root"));
        Assert.Equal(3, Host.Dump("Out_CardPool").Split("Shape sprite \"红桃\"").Length - 1);
        Run("wait 1.5");
        string shown = Host.Dump("Out_CardPool");
        Assert.Equal(2, shown.Split("Number sprite \"10-\"").Length - 1);
        Assert.DoesNotContain("13-", shown);
    }

    // With the card counter in the bag, the table offers it; the cards played so far are dimmed.
    [Fact]
    public void TheCardCounterOwnedInTheBagShowsThePlayedCardsDimmed()
    {
        ToPlay(rules => rules.Replace("\"rules\": [", "\"rules\": [{\"on\": \"ReqGetItemInfo\", \"reply\": [{\"code\": \"RspGetItemInfo\", \"type\": \"T2UMsgResponseItemInfos\", "
            + "\"fields\": {\"result\": 0, \"uin\": 10001, \"count\": 1, \"infos\": [{\"seq\": 1, \"iD\": 3002, \"count\": 1}]}}]},"));
        Tap(14);
        Run("tap \"UI Root/PlayCardBtn\"", "wait 1", "push " + Repository(Path.Combine("Player", "rules", "table-trick.json")), "wait 3");
        Run("tap \"UI Root/RemeberCardSprite\"");
        Assert.Contains("ColorBackgroundSprite", Host.Dump("UI Root/RemeberCardSprite/BackgroundWidget"));
        var grid = Host.Find("UI Root/RemeberCardSprite/BackgroundWidget/ColorBackgroundSprite").GetComponentsInChildren<UISprite>()
            .Where(sprite => sprite.gameObject.name == "CardSprite" && sprite.alpha == 0.15f)
            .Select(sprite => sprite.transform.Find("NumLabel").GetComponent<UILabel>().text);
        Assert.Equal(new[] { "A", "Q", "10", "9" }, grid);
    }

    // A continuous-play (连打) room: the server says our beans ran out; after the hand the
    // diamond-for-beans offer counts down, and declining it quits the run.
    [Fact]
    public void ContinuousPlayOffersBeansWhenOursRunOutAndDecliningQuitsTheRun()
    {
        ToPlay(mode: "EnterLianda");
        Assert.Equal(11243u, LocalStorage.SceneId);
        Tap(14);
        Run("tap \"UI Root/PlayCardBtn\"", "wait 1", "push " + Repository(Path.Combine("Player", "rules", "table-trick.json")), "wait 3");
        Table.Push("[" + Game("CMD_NOTIFY_CONTINUOUS_EVENT", "\"nEventID\": 3, \"iChair\": 1, \"Value\": [0, 0, 0, 0]") + "]");
        Run("wait 0.5");
        Assert.Contains("Tips label \"您的豆子不足，游戏结束\"", Host.Dump("UI Root/UTips"));
        Run("push " + Repository(Path.Combine("Player", "rules", "table-settle.json")), "wait 9");
        Assert.Contains("TitleAndInfo label \"豆子不足，赶紧使用10钻石兑换\\n1万豆子继续挑战吧！", Host.Dump("UI Root/LianDaStore"));
        Run("tap \"UI Root/LianDaStore/AlertBox/CancelButton\"");
        Assert.Contains("SendGameMessage CMD_REQUEST_QUIT_CONTINUOUS {nTLVNum: 0, astTLVInfo: [], nSeatID: 1}", Native.Received);
    }

    // The server refuses the seat for too few beans: the broke shop (the default rules' offer)
    // sells beans at half price for diamonds.
    [Fact]
    public void TooFewBeansToSitOpensTheBrokeShopOffer()
    {
        ToTable();
        Table.Push("[{\"code\": \"NotifySitDownResult\", \"type\": \"T2UOnSitDownResult\", \"fields\": {\"dwResultID\": 10810}}]");
        Run("wait 1");
        string shop = Host.Dump("UI Root/brokeShop");
        Assert.Contains("Label label \"2万豆子\"", shop);
        Assert.Contains("Price label \"6\"", shop);
        Run("tap \"UI Root/brokeShop/douzi0/btnBuy\"");
        Assert.Contains("你想以[c35588]6[-]钻石兑换2万欢乐豆？", Host.Dump("UI Root/Alert"));
    }

    // A flower for the right-hand player from the profile opened on the avatar; the server's
    // notices (ours and a car from the left) queue: the flower and its charm change first, the
    // car three seconds later, once the flower's charm label has closed.
    [Fact]
    public void AGiftFromTheProfileIsSentAndItsNoticeShowsTheFlowerAndTheCharm()
    {
        ToTable();
        Run("tap \"UI Root/youbian/Sprite\"", "wait 1", "tap \"UI Root/PersonalInfoPanel/Box/propbg/other/Grid/flower\"");
        Assert.Contains("ReqGiveGiftOnTable {cmd: 228, targetUin: 10004, tableId: 7, itemId: 1, nickName: \"小明\"}", Native.Received);
        string Notice(int source, int item, int charm) => "{\"code\": \"OnNotifyGiveGiftOnTable\", \"type\": \"T2UMsgNotifyGiveGiftOnTable\", \"fields\": {\"sourceUin\": " + source +
            ", \"targetUin\": 10004, \"itemId\": " + item + ", \"sourceCharmDelta\": 0, \"sourceCharmResult\": 0, \"targetCharmDelta\": " + charm + ", \"targetCharmResult\": 0}}";
        Table.Push("[" + Notice(10001, 1, 1) + "," + Notice(10002, 3, 10) + "]");
        Run("wait 0.5");
        string table = Host.Dump("UI Root");
        Assert.Contains("giftAnimationPrefab sprite \"flower0001\"", table);
        Assert.Contains("Charm Delta label \"+1\"", table);
        Assert.DoesNotContain("car0001", table);
        Run("wait 3");
        table = Host.Dump("UI Root");
        Assert.Contains("giftAnimationPrefab sprite \"car0001\"", table);
        Assert.Contains("Charm Delta label \"+10\"", table);
        Assert.DoesNotContain("\"+1\"", table);
    }

    // The result closed, the menu's change-table asks for another table, and the server seats
    // and deals again.
    [Fact]
    public void ChangingTableAfterTheResultSeatsAndDealsAgain()
    {
        ToResult();
        Run("tap \"UI Root/GameWin/tuichuButton\"", "tap \"UI Root/XiaLaButton\"", "tap \"UI Root/XiaLaButton/Panel/background1/changTableBtn\"", "wait 14");
        Assert.Equal(2, Native.Received.Count(l => l.StartsWith("ReqChangeTable")));
        Assert.Equal(HuanLeGameSo.GAME_STATUS.GS_ORDER, Data.GameStatus);
        Assert.Equal(25, View.myCards.Length);
    }

    // A five-trump-cross table: after the bury the cross starts instead of the play. We hold far
    // more than five trumps, so the panel says we can't cross, and "no cross" tells the server.
    [Fact]
    public void TheFiveTrumpCrossTurnsAwayABigTrumpHandAndNoCrossQuitsIt()
    {
        ToPlay(rules => rules.Replace("{\"type\": \"CMD_NOTIFY_GIVE\"}",
            "{\"type\": \"CMD_NOTIFY_CROSS_START\", \"nSkipReason\": 0, \"nGiveCardSecond\": 15, \"nReceiveCardSecond\": 15}"));
        Assert.Equal(HuanLeGameSo.GAME_STATUS.GS_CROSS, Data.GameStatus);
        Assert.Contains("Label label \"您不满足过河条件\"", Host.Dump("UI Root/FiveCross"));
        Run("tap \"UI Root/FiveCross/NoCross\"");
        Assert.Contains("SendGameMessage CMD_REQUEST_QUIT_CROSS {nTLVNum: 0, astTLVInfo: []}", Native.Received);
    }

    // The banker chose only two cards when the bury time ran out: the last six of the hand make
    // up the eight.
    [Fact]
    public void WhenTheBuryTimeRunsOutTheChosenCardsAndTheHandsLastAreBuried()
    {
        ToTable();
        Run("tap \"UI Root/QiangZhuGroup/fangkuai\"", "wait 12");
        Tap(18, 19);
        Assert.DoesNotContain(Native.Received, l => l.StartsWith("SendGameMessage CMD_REQUEST_SET_BENEATH"));
        Run("wait 40");
        string bury = Assert.Single(Native.Received, l => l.StartsWith("SendGameMessage CMD_REQUEST_SET_BENEATH"));
        Assert.Contains("iCardnum: 8, m_beneath_cards: [22, 20, ", bury);
        Assert.EndsWith(", 54, 52, 51]}", bury);
    }

    // Back at the table mid-hand: the snapshot (CMD_NOTIFY_REPLAY_INFO) holds a whole trick led by the
    // left opponent and a big-joker trump (shape 0, sent as 36). The trick's winner is rebuilt once.
    [Fact]
    public void AReconnectWithAWholeTrickAndAJokerTrumpRebuildsTheWinnerAndTheTrump()
    {
        ToTable();
        string snapshot = "[" + Game("CMD_NOTIFY_REPLAY_INFO", "\"dwGame_status\": 7, \"iWhoisonturn\": 2, \"iWhoisbanker\": 2, \"iWhoisfirst\": 2, \"iTrumpNumber\": 2," +
            " \"iTrumpshape\": 0, \"iNOrderCardNum\": 2, \"iTrump\": 36, \"iNTimeLeft\": 20, \"iNOnturnStatus\": 2, \"m_playercards\": [17, 18, 19], \"iM_playercardslenth\": 3," +
            " \"astCurRoundCards\": [{\"nCardsLength\": 1, \"Cards\": [25]}, {\"nCardsLength\": 1, \"Cards\": [26]}, {\"nCardsLength\": 1, \"Cards\": [27]}, {\"nCardsLength\": 1, \"Cards\": [28]}]") + "]";
        Assert.True(System.Threading.Tasks.Task.Run(() => { Table.Push(snapshot); Run("wait 1"); }).Wait(TimeSpan.FromSeconds(20)), "the snapshot is still being handled");
        Assert.Equal(3, Data.BigLocalSeatID);
        Assert.Equal(15, Data.m_OrderValue);
    }

    // Back at the table with one card left, the left opponent leads one card: it is played for us, once.
    [Fact]
    public void FollowingWithTheWholeHandPlaysItForUsOnce()
    {
        ToTable();
        Table.Push("[" + Game("CMD_NOTIFY_REPLAY_INFO", "\"dwGame_status\": 7, \"iWhoisonturn\": 2, \"iWhoisbanker\": 2, \"iWhoisfirst\": 2, \"iTrumpNumber\": 2," +
            " \"iTrumpshape\": 3, \"iNOrderCardNum\": 1, \"iTrump\": 50, \"iNTimeLeft\": 20, \"iNOnturnStatus\": 2, \"m_playercards\": [17], \"iM_playercardslenth\": 1") + "," +
            Game("CMD_NOTIFY_GIVE_CARDS", "\"iCardnum\": 1, \"m_cards\": [25], \"m_realcards\": [25], \"iM_realcardsnum\": 1, \"iWhoisonturn\": 1, \"iWhogivethiscards\": 2") + "]");
        Run("wait 1");
        Assert.Single(Native.Received, l => l.StartsWith("SendGameMessage CMD_REQUEST_TRUST_ON_GIVE_CARDS"));
    }
}
