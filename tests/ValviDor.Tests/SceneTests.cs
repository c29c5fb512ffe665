/*
 * Drives the program through its scenes, checking the loaded level index and dumps of the UI tree
 * after each step. Start resets the static job runner (with a server rules file from the
 * repository, or null), points host output at this test's writer and data at a fresh temporary
 * folder, sets whether a sign-in is saved, then starts a named scene. ToLobby, ToTable and
 * ToTutorial build on one another, so every table and tutorial test begins from the same lobby
 * reached through Loading with table.json rules.
 */
using static JobRun;
using System;
using System.IO;
using TSDKNative;
using UnityEngine;
using Xunit;

// Each scene change the program makes, through the start program's scene table.
public class SceneTests : IDisposable
{
    /// <summary>
    /// The level indexes Application.loadedLevel reports; the tests compare against these numbers,
    /// not scene names.
    /// </summary>
    const int XuanChang = 1, Login = 2, NewMainGame = 3, Loading = 4, Tutorial = 5;

    readonly StringWriter output = new StringWriter();
    /// <summary>
    /// A new folder name per instance, and xUnit makes a new instance for each test, so saved data
    /// never carries from one test to the next.
    /// </summary>
    readonly string data = Path.Combine(Path.GetTempPath(), "ValviDor.Tests." + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Order matters: the runner is reset first so statics and rules are fresh, and output and data
    /// path are set before Host.Start so the scene's startup writes go to this test's writer and
    /// folder.
    /// </summary>
    void Start(string scene, string rules = null, bool savedSignIn = true)
    {
        JobRun.Reset(rules == null ? null : Repository(Path.Combine("Player", "rules", rules)));
        Host.Out = output;
        Host.DataPath = data;
        Apollo.StandIn.SavedSignIn = savedSignIn;
        Host.Start(scene);
    }

    // The scene ends as on a scene change (its objects' OnDestroy releases the card pools the next
    // test's table would reuse).
    public void Dispose()
    {
        Host.Start("Splash");
        Host.Out = null;
        if (Directory.Exists(data))
            Directory.Delete(data, true);
    }



    // The lobby after the saved sign-in, with the table's server rules.
    void ToLobby()
    {
        // Loading with the default saved sign-in needs about three seconds of simulated time to
        // hand over to the lobby.
        Start("Loading", "table.json");
        Host.Wait(3);
        Assert.Equal(XuanChang, Application.loadedLevel);
    }

    void ToTable()
    {
        ToLobby();
        // The mode message goes to the mode buttons before the quick game tap, so quick play seats
        // at a classic table.
        Run("send \"UI Root/ModeSelectButtons\" EnterClassic", "tap \"UI Root/zoneList/DepthPanel/QuickGameButton\"", "wait 2");
        Assert.Equal(NewMainGame, Application.loadedLevel);
    }

    void ToTutorial()
    {
        ToLobby();
        // Each one-second wait lets the settings panel, then the tutorial scene, open before the
        // next step.
        Run("tap \"UI Root/topBar/SettingButton\"", "wait 1", "tap \"UI Root/SetingPanel/tutorial\"", "wait 1");
        Assert.Equal(Tutorial, Application.loadedLevel);
    }

    [Fact]
    public void SplashPlaysTheMovieAndOpensTheLoginBarOfTheDevice()
    {
        // Without a saved sign-in the splash ends at Login instead of the lobby.
        Start("Splash", savedSignIn: false);
        Host.Wait(1);
        Assert.Equal(Login, Application.loadedLevel);
        string screen = Host.Dump("UI Root/Panel");
        Assert.Contains("LoginBariAndroid\n    QQButton\n    WeChatButton", screen);
        Assert.DoesNotContain("LoginBariOSHasWeChat", screen);
    }

    [Fact]
    public void TheQQButtonSignsInAndLoadingHandsTheAccountToTheGameHall()
    {
        Start("Login", savedSignIn: false);
        Host.Wait(0.5f);
        Run("tap \"UI Root/Panel/LoginBariAndroid/QQButton\"");
        Assert.Equal(Loading, Application.loadedLevel);
        Host.Frame();
        // One more frame runs after the scene change before native calls are checked for the
        // sign-in's open id.
        Assert.Contains(Native.Received, l => l.StartsWith("SetLoginInfo") && l.Contains("openId: \"standin-openid\""));
    }

    [Fact]
    public void LoadingEndsInTheLobbyShowingThePlayer()
    {
        Start("Loading");
        Host.Wait(3);
        Assert.Equal(XuanChang, Application.loadedLevel);
        Assert.Contains("nickLabel label \"小明\"", Host.Dump("UI Root/nickLabel"));
        Assert.Contains("coinLabel label \"52000\"", Host.Dump("UI Root/coinLabel"));
    }

    [Fact]
    public void TheLobbyOpensItsStoreOnceHowEverOftenItIsAskedFor()
    {
        ToLobby();
        Run("tap \"UI Root/topBar/Add Diamond Button\"", "wait 1", "tap \"UI Root/topBar/Add Diamond Button\"", "wait 1");
        string screen = Host.Dump("UI Root");
        // The first and last positions of the Store line are equal only when UI Root holds a
        // single Store, so the second tap must not open another.
        Assert.Equal(screen.IndexOf("\n  Store\n", StringComparison.Ordinal), screen.LastIndexOf("\n  Store\n", StringComparison.Ordinal));
        Assert.Contains("myBagButton", Host.Dump("UI Root/Store"));
    }

    [Fact]
    public void QuickPlaySeatsThePlayerAtADealtTableAndOffersTheCalls()
    {
        ToTable();
        Host.Wait(12);
        string screen = Host.Dump();
        Assert.Contains("Label(name) label \"陈小禾\"", screen);
        Assert.Contains("MyCard\n" + "      L_Card001", screen);
        Assert.Contains("L_Card025", screen);
        // The 2s of spades, hearts and diamonds are in the hand: those three calls are offered.
        Assert.Contains("QiangZhuGroup\n    heitao\n    hongtao\n    fangkuai\n", screen);
    }

    [Fact]
    public void AfterOneTrickTheMenusExitLeavesTheTableForTheLobby()
    {
        ToTable();
        Run("wait 12", "tap \"UI Root/QiangZhuGroup/fangkuai\"", "wait 12");
        // The eight hand cards to bury; the bury button then sends them and card 14 is played as
        // the lead.
        foreach (int card in new[] { 18, 19, 20, 25, 26, 31, 32, 33 })
            Run("tap \"UI Root/MainGameController/MyCard/L_Card0" + card + "\"");
        Run("tap \"UI Root/KoudiBtn\"", "wait 2", "tap \"UI Root/MainGameController/MyCard/L_Card014\"", "tap \"UI Root/PlayCardBtn\"",
            "wait 1", "push " + Repository(Path.Combine("Player", "rules", "table-trick.json")), "wait 3");
        Assert.Contains("SendGameMessage CMD_REQUEST_GIVE_CARDS {nTLVNum: 0, astTLVInfo: [], iCardnum: 1, iNRemainCardNum: 25, m_cards: [17]}", Native.Received);
        Assert.Contains("PlaySceneData.cs NewGiveRoundInit", output.ToString());

        Run("tap \"UI Root/XiaLaButton\"", "tap \"UI Root/XiaLaButton/Panel/background1/exitBtn\"");
        // Leaving mid-hand first shows a confirmation alert; only its confirm button returns to
        // the lobby and sends the leave-room request.
        Assert.Contains("现在退出会由笨笨的机器人代打哟", Host.Dump("UI Root/Alert"));
        Run("tap \"UI Root/Alert/AlertBox/ConfirmButton\"", "wait 1");
        Assert.Equal(XuanChang, Application.loadedLevel);
        Assert.Contains(Native.Received, l => l.StartsWith("ReqLeaveRoom"));
    }

    [Fact]
    public void TheSettingsTutorialButtonOpensThePracticeGame()
    {
        ToTutorial();
        Host.Wait(5);
        Assert.Contains("xiabian\n    Label(name) label \"小明\"", Host.Dump());
        Assert.Contains("zany\n  click5\n", Host.Dump("UI Root/zany"));
    }

    [Fact]
    public void TheScriptedHandPlaysThroughToTheAwardAndBackToTheLobby()
    {
        ToTutorial();
        // The tutorial's guide steps are tapped in order, with waits long enough for each scripted
        // deal and play to finish.
        Run("wait 5", "tap \"UI Root/zany/click5\"", "wait 10", "tap \"UI Root/zany/mask\"",
            "tap \"UI Root/MainGameController/MyCard/L_Card018\"", "tap \"UI Root/zany/click90\"", "wait 2",
            "tap \"UI Root/Tip Box 01\"", "tap \"UI Root/MainGameController/MyCard/L_Card014\"", "tap \"UI Root/PlayCardBtn\"",
            "wait 18");
        Assert.Contains("shengjiLabel label \"升1级\"", Host.Dump("UI Root/TutorialGameWin"));
        Run("tap \"UI Root/TutorialGameWin/jixuBtn\"", "wait 1");
        Assert.Contains("Number label \"2000\"", Host.Dump("UI Root/TutorialAcceptAward"));
        Run("tap \"UI Root/TutorialAcceptAward/Receive/AcceptAward\"", "wait 3");
        Assert.Equal(XuanChang, Application.loadedLevel);
        // The lobby showed 52000 coins after Loading; the 2000 award brings it to 54000.
        Assert.Contains("coinLabel label \"54000\"", Host.Dump("UI Root/coinLabel"));
    }
}
