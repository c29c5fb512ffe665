using static JobRun;
using System;
using System.IO;
using TSDKNative;
using UnityEngine;
using Xunit;

// The tutorial's jobs, reached as the program reaches them: the saved sign-in, the lobby's settings,
// the tutorial button, then the scripted hand (StreamingAssets/Tutorial/tutorial.min.json).
// SceneTests plays the hand through to the award; these tests take the other ways out of it.
public class TutorialJobTests : IDisposable
{
    public void Dispose()
    {
        Host.Start("Splash");
        Host.Out = null;
    }


    static void ToTutorial(string rules = null)
    {
        Table.Lobby(rules ?? Table.Rules("table.json"));
        Run("tap \"UI Root/topBar/SettingButton\"", "wait 1", "tap \"UI Root/SetingPanel/tutorial\"", "wait 5");
        Assert.Equal(5, Application.loadedLevel);
    }

    [Fact]
    public void TheMenuButtonQuitsTheTutorialForTheLobbyAndReportsIt()
    {
        ToTutorial();
        Run("tap \"UI Root/XiaLaButton\"", "wait 1");
        Assert.Contains(Native.Received, l => l.StartsWith("ReportTutorialHalfway"));
        Assert.Equal(1, Application.loadedLevel);
    }

    // Round one's scripted play is the spade pair run; a card outside it can't be chosen or played.
    [Fact]
    public void TheTutorialPlaysOnlyTheScriptedCards()
    {
        ToTutorial();
        Run("tap \"UI Root/zany/click5\"", "wait 10", "tap \"UI Root/zany/mask\"", "tap \"UI Root/MainGameController/MyCard/L_Card018\"",
            "tap \"UI Root/zany/click90\"", "wait 2", "send \"UI Root\" OnTutorialTipBoxClicked0");
        Run("tap \"UI Root/MainGameController/MyCard/L_Card001\"", "tap \"UI Root/PlayCardBtn\"", "wait 3");
        Assert.Equal(25, Host.Dump("UI Root/MainGameController/MyCard").Split("  L_Card0").Length - 1);
        Assert.Equal("Out_CardPool\n", Host.Dump("Out_CardPool"));
        Run("tap \"UI Root/MainGameController/MyCard/L_Card014\"", "tap \"UI Root/PlayCardBtn\"", "wait 1");
        Assert.Equal(21, Host.Dump("UI Root/MainGameController/MyCard").Split("  L_Card0").Length - 1);
    }

    // The award's CGI answers a failure: the alert says so, and its second button goes to the lobby.
    [Fact]
    public void AFailedAwardClaimSaysSoAndLeavesForTheLobby()
    {
        ToTutorial(Table.RulesWith("table.json", "{ \"on\": \"ReportTutorialComplete\", \"reply\": [ { \"code\": \"NotifyTutorialCompleteReport\", \"cgi\": { \"result\": 1, \"CgiRet\": 0, \"RPCRet\": 0, \"ServiceRet\": 0 } } ] }"));
        Run("tap \"UI Root/zany/click5\"", "wait 10", "tap \"UI Root/zany/mask\"", "tap \"UI Root/MainGameController/MyCard/L_Card018\"",
            "tap \"UI Root/zany/click90\"", "wait 2", "send \"UI Root\" OnTutorialTipBoxClicked0",
            "tap \"UI Root/MainGameController/MyCard/L_Card014\"", "tap \"UI Root/PlayCardBtn\"", "wait 18",
            "tap \"UI Root/TutorialGameWin/jixuBtn\"", "wait 1", "tap \"UI Root/TutorialAcceptAward/Receive/AcceptAward\"", "wait 1");
        Assert.Equal("领取失败，请稍后重试", JobRun.AlertText());
        Assert.Equal(5, Application.loadedLevel);
        Run("tap \"UI Root/Alert/AlertBox/CancelButton\"", "wait 1");
        Assert.Equal(1, Application.loadedLevel);
    }
}
