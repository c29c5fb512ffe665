/*
 * Covers the lucky wheel, the return bonus and the exchange store, all against the answers in
 * wheel.json. WheelJobTests.Lobby loads those answers, and the other two classes call it too.
 * Tests tap or send into the UI, then check request lines in Native.Received and text from
 * Host.Dump or JobRun.AlertText. The return bonus only appears once the wheel closes, so its test
 * must close the wheel first.
 */
using TSDKNative;
using UnityEngine;
using Xunit;

public class WheelJobTests : LobbyJobTest
{
    /// <summary>The lobby with the wheel's, the return bonus's and the exchange's server answers (Player/rules/wheel.json).</summary>
    public static void Lobby()
    {
        LobbyJobRun.Lobby(LobbyJobRun.RulesFile("wheel.json"));
    }

    [Fact]
    public void TheWheelShowsItsPrizesAndAFreeSpinShowsTheServersPrize()
    {
        Lobby();
        JobRun.Run("tap \"UI Root/Activities/ActBtn1\"", "wait 1");
        string wheel = Host.Dump("UI Root/LuckyWheel/LuckyWheel");
        Assert.Contains("ContinuousDay label \"2\"", wheel);
        // A prize slot shows its amount with a two-day badge underneath.
        Assert.Contains("Label label \"1000豆\"\n          Texture\n          Sprite\n            Label label \"2天\"", wheel);
        Assert.Contains("5\n        Label label \"2钻石\"", wheel);

        // wait 10 lets the spin animation finish before the prize popup is read.
        JobRun.Run("tap \"UI Root/LuckyWheel/LuckyWheel/wheel/go\"", "wait 10");
        // iConfigID 5 and iDiamondCost 2 match slot 5, the two-diamond prize.
        Assert.Contains("ReqLLuckyWheelResult {cmdId: 233, iConfigID: 5, iDiamondCost: 2, iReserver: 0}", Native.Received);
        string prize = Host.Dump("UI Root/LuckyWheel/Receive/IconBg");
        Assert.Contains("LuckyReward\n    Label label \"钻石×2\"", prize);
        // The popup pairs the spin's prize with the login reward.
        Assert.Contains("LoginReward\n    Label label \"欢乐豆×1000\"", prize);
    }

    [Fact]
    public void AFreeSpinNeedsNoDiamonds()
    {
        Lobby();
        // Dropping the balance to one diamond before spinning shows that the free spin raises no
        // alert and still sends its request.
        JobRun.Push(@"[ { ""code"": ""OnGetBeanAndDiamond"", ""type"": ""T2UMsgNotifyBeanDiamond"", ""fields"": { ""beanNumber"": 52000, ""diamondNumber"": 1 } } ]");
        JobRun.Run("tap \"UI Root/Activities/ActBtn1\"", "wait 1", "tap \"UI Root/LuckyWheel/LuckyWheel/wheel/go\"", "wait 10");
        Assert.Null(JobRun.AlertText());
        Assert.Contains(Native.Received, l => l.StartsWith("ReqLLuckyWheelResult"));
    }
}

public class ReturnBonusJobTests : LobbyJobTest
{
    [Fact]
    public void AfterTheWheelAReturningPlayerSeesTheReturnBonusAndClosingItEndsThePopups()
    {
        WheelJobTests.Lobby();
        // The return bonus panel appears only after the wheel is closed.
        JobRun.Run("wait 2", "tap \"UI Root/LuckyWheel/LuckyWheel/bg/close\"", "wait 2");
        const string Panel = "\"UI Root/ReturnBonus.Lifetime/ReturnBonus\"";
        string shown = Host.Dump("UI Root/ReturnBonus.Lifetime/ReturnBonus");
        // Every label comes from the return-bonus answer in wheel.json.
        foreach (string label in new[] { "TopPrompt label \"小明 15\"", "LoginBonus label \"3000\"", "RequiredGamesPerDay label \"3\"", "FirstDayBonus label \"2000\"", "ThirdDayBonus label \"5000\"" })
            Assert.Contains(label, shown);

        // RefreshStatus sends the status read with cmdId 225; Close removes the Lifetime holder
        // and ends the popup chain.
        JobRun.Run("send " + Panel + " RefreshStatus", "wait 1", "send " + Panel + " Close", "wait 1");
        Assert.Contains("ReqReturnBonusReadTaskStatus {cmdId: 225}", Native.Received);
        Assert.Null(Host.Find("UI Root/ReturnBonus.Lifetime"));
        Assert.Contains("Popups, Controller: End displaying popups.", JobRun.Output.ToString());
    }
}

public class ExchangeJobTests : LobbyJobTest
{
    [Fact]
    public void ExchangingPhoneCreditAfterConfirmingTheNumberSendsTheExchangeAndShowsTheSuccess()
    {
        const string Item = "\"UI Root/Store/Scroll View/goodsGrid/ExchangeItemInStore\"";
        WheelJobTests.Lobby();
        JobRun.Run("tap \"UI Root/topBar/Add Diamond Button\"", "wait 1", "tap \"UI Root/Store/exchangeTab\"", "wait 1");
        // The item costs 10 tickets and the player holds 12, so the exchange is allowed.
        Assert.Contains("Name label \"10元话费\"\n  InfoLabel label \"券×10 您有12张\"", Host.Dump("UI Root/Store/Scroll View/goodsGrid/ExchangeItemInStore"));

        // Exchanging first asks for the registered info with cmd=101 and opens the confirm popup.
        JobRun.Run("send " + Item + " ExchangeButton_OnClick", "wait 1");
        Assert.Contains(Native.Received, l => l.StartsWith("ItemExchangeRegisterInfoGet") && l.Contains("body: \"cmd=101\""));
        Assert.Contains("InfoLabel label \"兑换10元话费，兑换前请确认您的手机号码。\"", Host.Dump("UI Root/ExchangeConfirmPhoneQQPopup"));

        // The typed number goes to the popup's input box before DoExchange runs.
        JobRun.Run("type \"UI Root/ExchangeConfirmPhoneQQPopup/InputBox\" 13800138000", "send \"UI Root/ExchangeConfirmPhoneQQPopup\" DoExchange_OnClick", "wait 1");
        // iSourceItemNum 10 matches the ticket cost shown in the info label.
        Assert.Contains(Native.Received, l => l.StartsWith("ReqItemExchangeExecute {cmdId: 230, iExchangeID: 1, iSourceItemNum: 10, iSourceItemID: 5001") && l.Contains("szPhoneNum: \"13800138000\""));
        Assert.Equal("兑换成功啦！话费在24小时内充值到账，请注意查收哦。", JobRun.AlertText());
    }

    [Fact]
    public void TheExchangeRecordsListThePrizesTakenAndAPullOnTheFirstPageSaysSo()
    {
        const string Popup = "UI Root/ExchangeRecordPopup";
        WheelJobTests.Lobby();
        JobRun.Run("tap \"UI Root/topBar/Add Diamond Button\"", "wait 1", "tap \"UI Root/Store/exchangeTab\"", "wait 1",
            "send \"UI Root/Store/ExchangeInterfaceInStore\" ExchangeRecord_OnClick", "wait 1");
        // The first page asks for entries 0 to 30.
        Assert.Contains("ItemExchangeGetRecord {cmdId: 231, iFrom: 0, iTo: 30}", Native.Received);
        Assert.Contains("GetItemNameLabel label \"纪念扑克\"\n        RecipientNameLabel label \"小明\"\n        DateLabel label \"2025/11/28\"", Host.Dump(Popup));

        // Dragging down by 60 at the top of the first page triggers the top reload tip.
        JobRun.Run("drag \"" + Popup + "/EntriesZoneContainer\" 0 -60");
        Assert.Contains("TopReloadTipLabel label \"已经是第一页啦\"", Host.Dump(Popup));
        // The pull sends no second page request.
        Assert.Single(Native.Received, l => l.StartsWith("ItemExchangeGetRecord"));
    }
}
