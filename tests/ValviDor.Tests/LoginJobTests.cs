using System;
using System.Linq;
using Apollo;
using TSDKNative;
using UnityEngine;
using Xunit;

public class LoginJobTests
{
    const string QQ = "UI Root/Panel/LoginBariAndroid/QQButton";
    const string WeChat = "UI Root/Panel/LoginBariAndroid/WeChatButton";

    [Fact]
    public void SdkBootInitialisesTheSdksAndShowsTheAndroidLoginBar()
    {
        JobRun.Reset();
        StandIn.SavedSignIn = false;
        StandIn.SetInstalled("qq");
        JobRun.Login();

        string output = JobRun.Output.ToString();
        Assert.Contains("Apollo: Initialize qq app", output);
        Assert.Contains("Apollo Login module installed failed!", output);
        Assert.Contains("[android] com.unity3d.player.UnityPlayer.currentActivity.RegisterCrashListener()", output);
        Assert.Contains("TSS: Initialize", output);
        Assert.NotNull(Host.Find("UI Root/Panel/LoginBariAndroid/QQButton"));
        Assert.Null(Host.Find("UI Root/Panel/LoginBariOSNoWeChat"));
        Assert.Null(Host.Find("UI Root/Panel/CtLoginBar"));
        Assert.Equal(2, Application.loadedLevel);
    }

    [Fact]
    public void TheQQButtonSignsInOnThePlatformAndGoesThroughLoadingToTheLobby()
    {
        JobRun.Reset();
        StandIn.SavedSignIn = false;
        JobRun.Login();
        Host.Execute("tap \"" + QQ + "\"");
        Host.Wait(3);

        Assert.Contains("Apollo: Login QQ", JobRun.Output.ToString());
        Assert.Contains(Native.Received, l => l.StartsWith("SetLoginInfo") && l.Contains("openId: \"standin-openid\""));
        Assert.Equal(1, Application.loadedLevel);
        Assert.Equal(ApolloPlatform.QQ, LoginManager.CurrentPlatform);
    }

    [Fact]
    public void AFailedLoginLocksTheButtonsForTenSecondsWithACountdown()
    {
        JobRun.Reset();
        StandIn.SavedSignIn = false;
        StandIn.SetInstalled("wechat");
        JobRun.Login();
        Host.Execute("tap \"" + QQ + "\"");
        Host.Wait(1);
        Host.Execute("tap \"" + QQ + "\"");
        Assert.Contains("textTips label \"9s后重试登录\"", Host.Dump("UI Root/Panel"));
        Assert.Single(JobRun.Output.ToString().Split('\n'), l => l.StartsWith("Apollo: Login QQ"));

        Host.Wait(9.5f);
        Assert.DoesNotContain("textObj", Host.Dump("UI Root/Panel"));
        Host.Execute("tap \"" + QQ + "\"");
        Assert.Equal(2, JobRun.Output.ToString().Split('\n').Count(l => l.StartsWith("Apollo: Login QQ")));
    }

    [Fact]
    public void CancelNetworkAndBusyLoginsEachShowTheirAlert()
    {
        JobRun.Reset();
        StandIn.SavedSignIn = false;
        StandIn.LoginResult = ApolloResult.UserCancel;
        JobRun.Login();
        Host.Execute("tap \"" + WeChat + "\"");
        Host.Frame();
        Assert.Equal("您取消了微信授权，要授权才可以登录", JobRun.AlertText());

        Host.Execute("tap \"UI Root/Alert/AlertBox/ConfirmButton\"");
        Host.Wait(10);
        StandIn.LoginResult = ApolloResult.TokenInvalid;
        Host.Execute("tap \"" + QQ + "\"");
        Host.Frame();
        Assert.Equal("系统繁忙请稍后再试哦。", JobRun.AlertText());

        Host.Wait(10);
        Host.Reachability = NetworkReachability.NotReachable;
        Host.Execute("tap \"" + QQ + "\"");
        Assert.Equal("请检查网络后重试哦。", JobRun.AlertText());
        Assert.Equal(2, Application.loadedLevel);
    }
}
