/*
 * Enters the lobby and drives its store, bag, missions and activities with scripted taps, sends
 * and waits. Each test then checks three things: the alert text, the text dump of part of the UI
 * tree, and the messages the native layer received. Order matters: the store opens from the top
 * bar's add-diamond button, then a tab is chosen, and only then is a goods item's buy button
 * reachable.
 */
using System.Linq;
using TSDKNative;
using UnityEngine;
using Xunit;

public class StoreJobTests : LobbyJobTest
{
    [Fact]
    public void BuyingBeansWithDiamondsAsksFirstThenShowsTheNewBalance()
    {
        LobbyJobRun.Lobby();
        JobRun.Run("tap \"UI Root/topBar/Add Diamond Button\"", "wait 1", "tap \"UI Root/Store/coinTab\"", "wait 1",
            "tap \"UI Root/Store/Scroll View/goodsGrid/101/BuyButton\"");
        // The price alert comes first, and until it is confirmed no exchange request has reached
        // the native layer.
        Assert.Equal("你想以[c35588]10[-]钻石兑换1万欢乐豆？", JobRun.AlertText());
        Assert.DoesNotContain(Native.Received, l => l.StartsWith("ExchangeItem"));

        JobRun.Run("tap \"UI Root/Alert/AlertBox/ConfirmButton\"", "wait 1");
        // The trailing & pins the goods index to 101, so a longer index such as 1010 would not
        // match.
        Assert.Contains(Native.Received, l => l.StartsWith("ExchangeItem") && l.Contains("MobilePay_BuyItemByDiamond") && l.Contains("goodsindex=101&"));
        Assert.Equal("购买成功", JobRun.AlertText());
        // After the refused buy further down, the diamond label still reads 30, so here the
        // 10-diamond price brings it to 20 alongside the new bean balance.
        Assert.Contains("coinLabel label \"62000\"", Host.Dump("UI Root/Store/coinLabel"));
        Assert.Contains("diamondLabel label \"20\"", Host.Dump("UI Root/diamondLabel"));
    }

    [Fact]
    public void ACardCounterTheServerRefusesShowsTheTextOfItsCode()
    {
        LobbyJobRun.Lobby();
        // Item 301 is bought and confirmed in one run; the server refuses it, so the alert shows
        // the refusal text and the diamond balance is left unchanged.
        JobRun.Run("tap \"UI Root/topBar/Add Diamond Button\"", "wait 1", "tap \"UI Root/Store/toolsTab\"", "wait 1",
            "tap \"UI Root/Store/Scroll View/goodsGrid/301/BuyButton\"", "tap \"UI Root/Alert/AlertBox/ConfirmButton\"", "wait 1");
        Assert.Contains(Native.Received, l => l.StartsWith("ExchangeItem") && l.Contains("goodsindex=301&"));
        Assert.Equal("您还不能够买它哦", JobRun.AlertText());
        Assert.Contains("diamondLabel label \"30\"", Host.Dump("UI Root/diamondLabel"));
    }

    [Fact]
    public void TheStoresBagButtonListsTheToolsAndThenTheEmptyTicketsTab()
    {
        LobbyJobRun.Lobby();
        JobRun.Run("tap \"UI Root/topBar/Add Diamond Button\"", "wait 1", "tap \"UI Root/Store/myBagButton\"", "wait 1");
        string bag = Host.Dump("UI Root/MyBagPopup");
        // Dumps indent children, so this match requires the name and the remaining-count labels to
        // sit next to each other in one bag item.
        Assert.Contains("Name label \"一次性记牌器\"\n          Time label \"剩余3个\"", bag);

        JobRun.Run("tap \"UI Root/MyBagPopup/TicketsTab\"", "wait 1");
        bag = Host.Dump("UI Root/MyBagPopup");
        // The tickets tab holds nothing, so no second bag item exists and the empty text shows
        // instead.
        Assert.DoesNotContain("MyBagItem2", bag);
        Assert.Contains("NoItemText label \"空空如也，快去玩游戏获取吧！\"", bag);
    }

    [Fact]
    public void ClaimingAFinishedMissionPlaysTheRewardAndClearsTheRedDot()
    {
        const string Cards = "UI Root/MissionSystemGUI/MissionListScrollView/Grid";
        LobbyJobRun.Lobby();
        // The newline and two-space indent mark the red dot as a direct child of the mission
        // button, so its absence later means the dot was cleared.
        Assert.Contains("\n  RedDot", Host.Dump("UI Root/bottomBar/Mission"));
        JobRun.Run("send \"UI Root\" ShowMissionSystemGUI", "wait 1");
        string cards = Host.Dump(Cards);
        Assert.Contains("missionTitleLable label \"每日对局\"", cards);
        Assert.Contains("ProgressLabel label \"2/5\"", cards);

        JobRun.Run("tap \"" + Cards + "/MissionItem/MissionCommonButtonGo\"", "wait 1");
        // The claim must name mission 1 of type 2 under command 206.
        Assert.Contains("ReqMissionAward {cmdId: 206, missionID: 1, missionType: 2}", Native.Received);
        Assert.Contains("Receive\n    Item_bean\n    Number Shadow\n      Number label \"X1000\"", Host.Dump("UI Root/MissionSystemGUI"));
        Assert.DoesNotContain("\n  RedDot", Host.Dump("UI Root/bottomBar/Mission"));
    }

    // The reward pop-up of a claim goes away by itself.
    [Fact]
    public void AMissionsRewardPopupGoesAway()
    {
        LobbyJobRun.Lobby();
        // Three seconds after the claim, the reward pop-up must already be gone from the tree, so
        // Find returns null.
        JobRun.Run("send \"UI Root\" ShowMissionSystemGUI", "wait 1", "tap \"UI Root/MissionSystemGUI/MissionListScrollView/Grid/MissionItem/MissionCommonButtonGo\"", "wait 3");
        Assert.Null(Host.Find("UI Root/MissionSystemGUI/Receive"));
    }

    // The claimed card's button stays disabled: five seconds on, a tap asks for no second award.
    [Fact]
    public void AClaimedMissionsButtonStaysDisabled()
    {
        const string Button = "UI Root/MissionSystemGUI/MissionListScrollView/Grid/MissionItem/MissionCommonButtonGo";
        LobbyJobRun.Lobby();
        // The second tap comes six seconds after the first, once the pop-up is gone, yet exactly
        // one award request may have been sent.
        JobRun.Run("send \"UI Root\" ShowMissionSystemGUI", "wait 1", "tap \"" + Button + "\"", "wait 6", "tap \"" + Button + "\"", "wait 1");
        Assert.Single(Native.Received, l => l.StartsWith("ReqMissionAward"));
    }

    // A mission whose status reply says accepted (1) still shows its card.
    [Fact]
    public void AnAcceptedMissionShowsItsCard()
    {
        // The status reply marks mission 1 with status 3 and mission 2 with 1 (accepted), then the
        // default lobby rules take over; the accepted mission's card must still be listed.
        LobbyJobRun.Lobby(JobRun.Rules("{ \"rules\": [ { \"on\": \"ReqMissionStatus\", \"match\": \"vecMissionID: [1, 2]\", \"reply\": [ { \"code\": \"OnNotifyMissionStatus\", \"type\": \"T2UMsgMissionStatusMgr\", \"fields\": { \"resultID\": 0, \"missionNum\": 2, \"missionStatus\": ["
            + " { \"missionID\": 1, \"missionStatus\": 3 }, { \"missionID\": 2, \"missionStatus\": 1 } ] } } ] } ], \"then\": \"lobby.json\" }"));
        JobRun.Run("send \"UI Root\" ShowMissionSystemGUI", "wait 1");
        Assert.Contains("missionTitleLable label \"每日胜利\"", Host.Dump("UI Root/MissionSystemGUI/MissionListScrollView/Grid"));
    }

    [Fact]
    public void TheFirstChargeIconOpensItsOfferWhosePaymentStaysUnpaid()
    {
        LobbyJobRun.Lobby();
        // Two activity buttons are listed in this order, and the second opens the first-charge
        // offer.
        Assert.Contains("ActBtn1\n    lunpan_icon\n      lunpan_02\n  ActBtn2", Host.Dump("UI Root/Activities"));
        JobRun.Run("tap \"UI Root/Activities/ActBtn2\"", "wait 1");
        Assert.Contains(Native.Received, l => l.StartsWith("GetFirstCharge") && l.Contains("source=200"));

        JobRun.Run("tap \"UI Root/RechargeActivity/ClickButton\"", "wait 1");
        // The offer starts a 60-diamond payment that stays unpaid, and the page must close without
        // a null reference appearing in the output.
        Assert.Contains("Midas: pay diamond 60 for standin-openid (pf standin-pf): unpaid", JobRun.Output.ToString());
        Assert.DoesNotContain("NullReferenceException", JobRun.Output.ToString());
        Assert.Null(Host.Find("UI Root/RechargeActivity"));
    }

    [Fact]
    public void ADiamondItemWhosePriceAtTheMidasRateIsAnOffersAmountShowsTheOffer()
    {
        LobbyJobRun.Lobby();
        // The added offer has amount 300 and send rate 20; only the item whose price converts to
        // 300 may carry the 20% extra tag.
        Midas.MidasPay.Offers.Add(new Midas.MidasPay.Offer { Num = 300, SendType = 1, SendRate = 20 });
        JobRun.Run("tap \"UI Root/topBar/Add Diamond Button\"", "wait 1", "tap \"UI Root/Store/diamondTab\"", "wait 1",
            "tap \"UI Root/Store/Scroll View/goodsGrid/201/BuyButton\"", "wait 1");
        Assert.Contains("Midas: pay diamond 60 for standin-openid (pf standin-pf): unpaid", JobRun.Output.ToString());
        string goods = Host.Dump("UI Root/Store/Scroll View/goodsGrid");
        Assert.Contains("Price label \"30\"\n    BuyButton\n    CountTimeLabel label \"\"\n    BlueTag\n      Description label \"多送20%\"", goods);
        // Splitting on BlueTag gives two parts exactly when the tag appears once, so only one item
        // is tagged.
        Assert.Equal(2, goods.Split("BlueTag").Length);
    }
}
