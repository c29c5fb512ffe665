/*
 * Runs the login screen. Awake finds the four platform login bars under Panel and hides them.
 * Start sets up the Apollo SDK, crash and exception reporting, and then picks which bar to show. A
 * Windows player or editor shows the PC bar. The mobile bar is shown unless a WeChat Game Center
 * wakeup has already been seen, in which case the screen waits for the account service's login
 * result. The wakeup callback compares the waking OpenId with the stored account and can offer an
 * account switch through the shared LoginManager. OnEnable plays a splash movie once, tracked in
 * LocalStorage.
 */
using UnityEngine;
using System;
using Apollo;
public class Login: MonoBehaviour {
    #region private members

    /// <summary>
    /// The four bar objects are looked up in Awake. Start and showMobileLoginObject dereference
    /// them, so they depend on Awake having run first.
    /// </summary>
    private GameObject pcLoginObject;
    private GameObject AndroidLoginObject;
    private GameObject iOSLoginHasWeChatObject;
    private GameObject iOSLoginNoWeChatObject;
    /// <summary>
    /// The LoginManager on Panel performs every login action. LoginChangeId and WeChatButtonClick
    /// check it for null before use.
    /// </summary>
    private LoginManager activeLoginManager;

    #endregion

    #region public mothod

    void Awake() {
        pcLoginObject = transform.Find("Panel/CtLoginBar").gameObject;
        AndroidLoginObject = transform.Find("Panel/LoginBariAndroid").gameObject;
        iOSLoginHasWeChatObject = transform.Find("Panel/LoginBariOSHasWeChat").gameObject;
        iOSLoginNoWeChatObject = transform.Find("Panel/LoginBariOSNoWeChat").gameObject;
        activeLoginManager = transform.Find("Panel").GetComponent<LoginManager>();
    
        // Every bar starts hidden, so only the bars that Start or the login callbacks activate
        // become visible.
        pcLoginObject.SetActive(false);
        AndroidLoginObject.SetActive(false);
        iOSLoginHasWeChatObject.SetActive(false);
        iOSLoginNoWeChatObject.SetActive(false);

        // Applies the stored audio and card margin settings before anything else on the screen
        // runs.
        Setting.SyncAudioSetting();
        Setting.SyncCardMarginSetting();
    }

    void OnEnable()
    {
        // OnEnable runs on each enable, so the persisted HasPlaySplash flag limits the movie to
        // the first time.
        if (!LocalStorage.HasPlaySplash)
        {
            Logger.Log("sam play Splash");
            Handheld.PlayFullScreenMovie("Splash/logo.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
            LocalStorage.HasPlaySplash = true;
        }
    }

	void Start () {

        // initApollo must come first, because the GetService and GetAccountService calls below go
        // through IApollo.Instance.
        initApollo();
        Logger.Log("NAXX registerMSDKCrashReport start");
        registerMSDKCrashReport();
        Logger.Log("NAXX registerMSDKCrashReport end");

        // Checks for a saved update before the report service and login flow are set up.
        UpdateCritieria.CheckSaveUpdate();

        Apollo.IApolloReportService reportService = Apollo.IApollo.Instance.GetService((int)ApolloServiceType.ReportService) as Apollo.IApolloReportService;
        reportService.EnableExceptionHandler(LogSeverity.LogException);

        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            pcLoginObject.SetActive(true);
        }
            
        Apollo.IApolloQuickLoginService quickLoginService = Apollo.IApollo.Instance.GetService((int)ApolloServiceType.QuickLoginService) as Apollo.IApolloQuickLoginService;
        // A pending WXSwitchUser request logs in with WeChat at once. The flag is cleared so this
        // happens only once.
        if (LocalStorage.WXSwitchUser)
        {
            activeLoginManager.LoginWithApolloService(Apollo.ApolloPlatform.Wechat);
            LocalStorage.WXSwitchUser = false;
        }
        // The stored account is read once here. The wakeup callback compares against this snapshot
        // rather than re-reading it.
        ApolloAccountInfo loginfo = LoginManager.GetAccountInfo();

        // The flag is reset before the notify is registered, and only the callback sets it back to
        // true.
        LocalStorage.LoginFromWXGameCenter = false;
        quickLoginService.SetQuickLoginNotify((wakeupInfo) => {
            LocalStorage.WakeupInfo = wakeupInfo;
            // Every wakeup is stored. Only a Game Center wakeup goes on to the login decision.
            if (wakeupInfo.MessageExt == "WX_GameCenter")
            {
                LocalStorage.LoginFromWXGameCenter = true;

                // When the OpenId differs from the stored account, the user is asked whether to
                // switch. Declining on a QQ account shows the mobile bar, while declining on a
                // WeChat account proceeds with WeChat login. With no stored account, or with the
                // same OpenId, WeChat login starts directly.
                if (loginfo != null && wakeupInfo.OpenId != loginfo.OpenId)
                {
                    if (loginfo.Platform == ApolloPlatform.QQ)
                    {
                        Alert.ShowAlert("账号与当前游戏登录账号不一致，是否切换账号？", () =>
                        {
                            LoginChangeId();
                        }, () =>
                        {
                            showMobileLoginObject();
                        }, AlertType.NORMAL);
                    }
                    else if (loginfo.Platform == ApolloPlatform.Wechat)
                    {
                        Alert.ShowAlert("账号与当前游戏登录账号不一致，是否切换账号？", () =>
                        {
                            LoginChangeId();
                        }, () =>
                        {
                            WeChatButtonClick();
                        }, AlertType.NORMAL);
                    }
                }
                else
                {
                    WeChatButtonClick();
                }
            }

        });
            

        // This reads true only if the notify callback ran before this check. In that case the bar
        // stays hidden and LoginEventCallback waits for the login result.
        if (!LocalStorage.LoginFromWXGameCenter)
        {
            showMobileLoginObject();
        }
        else
        { 
            Apollo.IApolloAccountService accountService = Apollo.IApollo.Instance.GetAccountService();
            accountService.LoginEvent += LoginEventCallback;
        }

        TssUnityManager.Instance.Initialize();


        FriendManager.Instance.Initialize();

		// A stored punishment expiry time is shown as an alert before the welcome music starts.
		if (LocalStorage.PunishExpiredTime != null) {
			Alert.ShowPunishAlert((DateTime)LocalStorage.PunishExpiredTime);
		}

        PlayWelcomeMusic();
	}


    private void LoginChangeId()
    {
        if (activeLoginManager != null)
        {
            activeLoginManager.QuickLoginChangeId();
        }
    }

    private void WeChatButtonClick()
    {
        if (activeLoginManager != null)
        {
            activeLoginManager.onWeChatButtonClick(null);
        }
    }
    /// <summary>
    /// Unsubscribes itself at once, so it handles only the first login event after a Game Center
    /// wakeup. A UserCancel result brings back the mobile bar so the user can choose again.
    /// </summary>
    private void LoginEventCallback(ApolloResult loginResult, ApolloAccountInfo accountInfo) {
        Apollo.IApolloAccountService accountService = Apollo.IApollo.Instance.GetAccountService();
        accountService.LoginEvent -= LoginEventCallback;

        if(loginResult == Apollo.ApolloResult.UserCancel)
        {
            showMobileLoginObject();
        }
    }
        
    private void showMobileLoginObject()
    {
        // Every platform other than Android is treated as iOS. WeChat availability, recorded in
        // initApollo, chooses between the two iOS bars.
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidLoginObject.SetActive(true);
        }
        else
        {
            if (LocalStorage.isWechatInstalled)
            {
                iOSLoginHasWeChatObject.SetActive(true);
            }
            else
            {
                iOSLoginNoWeChatObject.SetActive(true);
            }
        }
    }

    private void initApollo()
    {
        // Builds the SDK settings from the QQ and WeChat app ids, a numeric setting and an empty
        // string, then initializes Apollo with them.
        ApolloInfo info = new ApolloInfo("YOUR_QQ_APP_ID", "YOUR_WECHAT_APP_ID", 102400, string.Empty);
        Apollo.IApollo.Instance.Initialize(info);
        ApolloReportService.Instance.ApolloReportInit(true, true);
        Apollo.IApolloAccountService accountService = Apollo.IApollo.Instance.GetAccountService();
        // The install checks are stored in LocalStorage for later bar selection. Success is logged
        // only when both QQ and WeChat are reported installed.
        LocalStorage.isQQInstalled = accountService.IsPlatformInstalled(ApolloPlatform.QQ);
        LocalStorage.isWechatInstalled = accountService.IsPlatformInstalled(ApolloPlatform.Wechat);
        if(LocalStorage.isQQInstalled && LocalStorage.isWechatInstalled)
        {
            Logger.Log("Apollo Login module installed success!");
        }
        else
        {
            Logger.Log("Apollo Login module installed failed!");
        }
    }

    private void registerMSDKCrashReport()
    {
        try
        {
            // Uses the Java bridge to fetch the current Unity activity and call its
            // RegisterCrashListener. A UnityException is caught and logged so that Start keeps
            // going.
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {

                    Logger.Log("NAXX ready to register!");
                    currentActivity.Call("RegisterCrashListener");

                }
            }
        }
        catch (UnityException e)
        {
            Logger.Log("NAXX UnityException"+e.ToString());
        }
    }

	#endregion

	#region private method
    private void PlayWelcomeMusic()
    {
        GameTools.PlaySound(TSoundKindType.kSoundKind_Background, TSoundType.kGameSound_Welcome);   
    }

	#endregion
    
}
