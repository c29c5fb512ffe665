using System;
using System.IO;
using TSDKNative;
using UnityEngine;
using Xunit;

// The practice game's jobs, reached as the program reaches it: the lobby's settings, the tutorial
// button, the scripted hand (Player/rules/table.json answers its mission queries).
public class TutorialJobTests
{
    static void ToTutorial()
    {
        string rules = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(rules, "Player", "rules", "table.json")))
            rules = Path.GetDirectoryName(rules);
        JobRun.Reset(Path.Combine(rules, "Player", "rules", "table.json"));
        ValviDor.MainGame.SJPoolManager.Instance.Destory();
        JobRun.Lobby();
        Host.Execute("tap \"UI Root/topBar/SettingButton\"");
        Host.Wait(1);
        Host.Execute("tap \"UI Root/SetingPanel/tutorial\"");
        Host.Wait(5);
        Assert.Equal(5, Application.loadedLevel);
    }

    [Fact]
    public void TheMenuButtonQuitsThePracticeGameAndReportsItGivenUp()
    {
        ToTutorial();
        Host.Execute("tap \"UI Root/XiaLaButton\"");
        Host.Wait(1);
        Assert.Contains(Native.Received, l => l.StartsWith("ReportTutorialHalfway"));
        Assert.Equal(1, Application.loadedLevel);
    }
}
