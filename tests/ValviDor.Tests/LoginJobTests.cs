/*
 * Exercises the Login scene (level 2) and the way out of it to the lobby (level 1). Each test
 * starts from JobRun.Reset, then sets up sign-in through StandIn (saved sign-in, installed apps,
 * login result, wakeup) or through the host's platform and reachability before JobRun.Login starts
 * the scene. Results are read from the printed log, Native.Received, the alert label and the
 * loaded level. Dispose calls JobRun.End so that the writer and the signed-in platform don't carry
 * into the next test.
 */
using System;
using System.IO;
using System.Linq;
using Apollo;
using TSDKNative;
using UnityEngine;
using Xunit;

public class LoginJobTests : IDisposable
{
    public void Dispose()
    {
        JobRun.End();
    }

    /// <summary>
    /// Buttons of the Android login bar, the bar shown because JobRun.Reset sets the platform to
    /// Android.
    /// </summary>
    const string QQ = "UI Root/Panel/LoginBariAndroid/QQButton";
    const string WeChat = "UI Root/Panel/LoginBariAndroid/WeChatButton";

    [Fact]
    public void SdkBootInitialisesTheSdksAndShowsTheAndroidLoginBar()
    {
        JobRun.Reset();
        // With no saved sign-in, the scene stops on the login bar instead of signing in by itself.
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
    public void OnPcTheIdAndPasswordSignInThroughCtLoginAndAnEmptyIdSendsNothing()
    {
        JobRun.Reset();
        // On Windows the id-and-password bar replaces the Android one.
        Host.Platform = RuntimePlatform.WindowsPlayer;
        StandIn.SavedSignIn = false;
        JobRun.Login();
        const string Bar = "UI Root/Panel/CtLoginBar/";
        // The id field is still empty here, so tapping login must send no CtLogin.
        JobRun.Run("type \"" + Bar + "InputField(password)\" secret", "tap \"" + Bar + "LoginButton\"");
        Assert.DoesNotContain(Native.Received, l => l.StartsWith("CtLogin"));

        JobRun.Run("type \"" + Bar + "InputField(id)\" 10002", "tap \"" + Bar + "LoginButton\"", "wait 3");
        Assert.Contains("CtLogin {cmdId: 4, uin: \"10002\", pwd: \"secret\"}", Native.Received);
        Assert.Equal(1, Application.loadedLevel);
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
        // One second into the ten-second lock the countdown reads 9s (10 less the 1 waited), and
        // the tap makes no second login attempt.
        Host.Execute("tap \"" + QQ + "\"");
        Assert.Contains("textTips label \"9s后重试登录\"", Host.Dump("UI Root/Panel"));
        Assert.Single(JobRun.Output.ToString().Split('\n'), l => l.StartsWith("Apollo: Login QQ"));

        // 1 + 9.5 = 10.5 seconds is past the lock, so the countdown is gone and the next tap logs
        // in again.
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
        // Ten seconds clear the lock left by the failed login before the next case is tried.
        Host.Wait(10);
        StandIn.LoginResult = ApolloResult.TokenInvalid;
        Host.Execute("tap \"" + QQ + "\"");
        Host.Frame();
        Assert.Equal("系统繁忙请稍后再试哦。", JobRun.AlertText());

        Host.Wait(10);
        // No Host.Frame follows this tap: the network alert is already up when the tap returns.
        Host.Reachability = NetworkReachability.NotReachable;
        Host.Execute("tap \"" + QQ + "\"");
        Assert.Equal("请检查网络后重试哦。", JobRun.AlertText());
        Assert.Equal(2, Application.loadedLevel);
    }

    [Fact]
    public void AGameCenterWakeUpWithAnotherAccountAsksAndSwitchesToWeChat()
    {
        JobRun.Reset();
        StandIn.SetWakeup("other-openid:Wechat:WX_GameCenter");
        JobRun.Login();
        Assert.Equal("账号与当前游戏登录账号不一致，是否切换账号？", JobRun.AlertText());
        Assert.Equal(2, Application.loadedLevel);

        JobRun.Confirm();
        Host.Wait(3);
        Assert.Contains("Apollo: Login Wechat", JobRun.Output.ToString());
        Assert.Contains(Native.Received, l => l.StartsWith("SetLoginInfo") && l.Contains("loginType: 1") && l.Contains("fromGameCenter: True"));
        Assert.Equal(1, Application.loadedLevel);
    }

    [Fact]
    public void AGuestWhoComesBackToLoginSignsInOnTheChosenPlatform()
    {
        JobRun.Reset();
        StandIn.SavedSignIn = false;
        JobRun.Login();
        // The guest button's handler is called directly with a null sender; it leaves the player a
        // guest without any login call.
        Host.Find("UI Root/Panel").GetComponent<LoginManager>().onGuestContinueButtonClick(null);
        Assert.True(LoginManager.IsGuest);
        Assert.DoesNotContain("Apollo: Login", JobRun.Output.ToString());

        // Returning to Login with a chosen account type makes the scene sign in on that platform,
        // and the choice is cleared to None once it is used.
        LocalStorage.ChangeAccountType = ApolloPlatform.Wechat;
        Application.LoadLevel("Login");
        Host.Wait(3);
        Assert.Contains("Apollo: Login Wechat", JobRun.Output.ToString());
        Assert.Equal(ApolloPlatform.None, LocalStorage.ChangeAccountType);
        Assert.Equal(1, Application.loadedLevel);
    }

    [Fact]
    public void AForcedUpdateFromTheWhitelistConfigBlocksSignInAndTheBackKey()
    {
        JobRun.Reset();
        StandIn.SavedSignIn = false;
        JobRun.Login();
        // A config asking for a newer version is written under <data>/Update and announced by a
        // whitelist-update push that carries its path and the path's length. The game keeps that
        // path in the LogConfigPath pref.
        string config = Path.Combine(Host.DataPath, "Update", "LogConfig.xml");
        Directory.CreateDirectory(Path.GetDirectoryName(config));
        string shipped = File.ReadAllText(Path.Combine(Host.DataPath, "Log243", "LogConfig.xml"));
        File.WriteAllText(config, shipped.Replace("MiniVersion=\"2.9.0\"", "MiniVersion=\"3.0.0\"").Replace("CurrVersion=\"2.9.23\"", "CurrVersion=\"3.0.1\""));
        JobRun.Push("[ { \"code\": \"OnNotifyWhiteListUpdate\", \"type\": \"T2UMsgWhiteListUpdate\", \"fields\": { \"Length\": " + config.Length + ", \"LocalAddr\": \"" + config + "\" } } ]");
        Assert.Equal(config, PlayerPrefs.GetString("LogConfigPath"));

        // Even with a saved sign-in, the forced-update popup holds the scene on Login.
        StandIn.SavedSignIn = true;
        Application.LoadLevel("Login");
        Host.Wait(3);
        Assert.Equal(2, Application.loadedLevel);
        string popup = Host.Dump("UI Root/Update_Compelled");
        Assert.Contains("当前版本过低，请更新后继续游戏。", popup);
        // The back key, which otherwise asks to quit, shows no alert while the forced update is
        // up.
        Host.Execute("key Escape");
        Assert.Null(JobRun.AlertText());
    }

    [Fact]
    public void SigningInOnAnotherDeviceLocksAnAlertThatLogsOut()
    {
        JobRun.Reset();
        JobRun.Lobby();
        JobRun.Push("[ { \"code\": \"OnNotifyClientExe\", \"type\": \"T2UMsgNotifyClientExe\", \"fields\": { \"result\": 0 } } ]");
        string locked = JobRun.AlertText();
        Assert.StartsWith("您的帐号已在其他设备登录", locked);
        Alert.ShowExitAlert();
        Assert.Equal(locked, JobRun.AlertText());

        JobRun.Confirm();
        Host.Wait(1);
        // Confirming resets the session without notifying the server, returns to Login and clears
        // the uin to 0.
        Assert.Contains("ReSet {cmdId: 3, needNotifyServer: False}", Native.Received);
        Assert.Equal(2, Application.loadedLevel);
        Assert.Equal(0u, LocalStorage.Uin);
    }

    [Fact]
    public void APunishedPlayerEnteringARoomIsBannedAndLoggedOut()
    {
        JobRun.Reset(JobRun.With("[ { \"on\": \"QuickEnterGame\", \"reply\": [ { \"code\": \"RspPunish\", \"type\": \"T2UMsgPunishInfo\", \"fields\": { \"expiredTime\": 1900000000 } } ] } ]"));
        JobRun.Lobby();
        // The room is entered straight through QuickEnterGame.Enter, and the scripted rule answers
        // it with the punish reply.
        QuickEnterGame.Enter(1243);
        Host.Wait(0.5f);
        Assert.Equal("由于违规操作，账号被封停。请规范游戏行为。", JobRun.AlertText());

        JobRun.Confirm();
        Host.Wait(1);
        Assert.Equal(2, Application.loadedLevel);
        Assert.Contains("ReSet {cmdId: 3, needNotifyServer: False}", Native.Received);
    }

    [Fact]
    public void TheBackKeyAsksAndQuitsTheApp()
    {
        JobRun.Reset();
        StandIn.SavedSignIn = false;
        JobRun.Login();
        Host.Execute("key Escape");
        Assert.Equal("确定要退出游戏？", JobRun.AlertText());
        // The confirm quits the app, so Host.Run never reaches the dump line and its echo is
        // missing from the output.
        Host.Run(new StringReader("tap \"UI Root/Alert/AlertBox/ConfirmButton\"\ndump\n"));
        Assert.DoesNotContain("> dump", JobRun.Output.ToString());
    }
}
