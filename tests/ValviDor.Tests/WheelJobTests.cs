using System.IO;
using System.Text.Json.Nodes;
using TSDKNative;
using UnityEngine;
using Xunit;

public class WheelJobTests : LobbyJobTest
{
    /// <summary>The lobby with the wheel's server answers (Player/rules/wheel.json) ahead of the default ones.</summary>
    static void Lobby()
    {
        LobbyJobRun.Lobby(JobRun.With(JsonNode.Parse(File.ReadAllText(LobbyJobRun.RulesFile("wheel.json")))["rules"].ToJsonString()));
    }

    [Fact]
    public void TheWheelShowsItsPrizesAndAFreeSpinShowsTheServersPrize()
    {
        Lobby();
        LobbyJobRun.Run("tap \"UI Root/Activities/ActBtn1\"", "wait 1");
        string wheel = Host.Dump("UI Root/LuckyWheel/LuckyWheel");
        Assert.Contains("ContinuousDay label \"2\"", wheel);
        Assert.Contains("Label label \"1000豆\"\n          Texture\n          Sprite\n            Label label \"2天\"", wheel);
        Assert.Contains("5\n        Label label \"2钻石\"", wheel);

        LobbyJobRun.Run("tap \"UI Root/LuckyWheel/LuckyWheel/wheel/go\"", "wait 10");
        Assert.Contains("ReqLLuckyWheelResult {cmdId: 233, iConfigID: 5, iDiamondCost: 2, iReserver: 0}", Native.Received);
        string prize = Host.Dump("UI Root/LuckyWheel/Receive/IconBg");
        Assert.Contains("LuckyReward\n    Label label \"钻石×2\"", prize);
        Assert.Contains("LoginReward\n    Label label \"欢乐豆×1000\"", prize);
    }
}
