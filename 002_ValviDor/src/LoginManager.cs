/*
 * Runs the login screen: it picks a login platform, checks the network, and either reuses the
 * stored Apollo account record or starts a new Apollo login, loading the "Loading" scene on
 * success. Button handlers set the static CurrentPlatform before a login starts, and LoginEvent,
 * AutoLoginWithRecord and the mail code read it later. Each attempt sets isLockedLogin and a
 * ten-tick countdown in repeatTimes. LockPress counts it down once a second and clears the lock,
 * and presses made meanwhile only call showLimitTips. Start chooses between a compelled-update
 * screen, a pending platform switch for guests and an automatic login from the stored record.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Apollo;
using TSDKMessage;

public class LoginManager : MonoBehaviour
{
    /// <summary>
    /// Cached result of RequestGuestLoginWarningConfig; null means it has not been fetched yet.
    /// Being static, the value outlives this component.
    /// </summary>
    static private bool? s_GuestLoginWarning = null; 

    /// <summary>
    /// Static, so it keeps its value when this scene is loaded again, and Start reads it through
    /// IsGuest.
    /// </summary>
    public static ApolloPlatform CurrentPlatform = ApolloPlatform.None;
    private bool isLockedLogin = false;
    private bool isShowLoginNeedTimes = false;
    /// <summary>
    /// Ticks left in the lock countdown. Each login attempt sets it to 10, and showLimitTips treats
    /// the value 10 as meaning no tick has run yet.
    /// </summary>
    private int repeatTimes = 0;
    public GameObject textObj;
    public UILabel textTips;
    private GameObject ExitUI;

    /// <summary>
    /// Returns null unless GetRecord reports Ok, so callers can test for null instead of checking
    /// the result code.
    /// </summary>
    public static ApolloAccountInfo GetAccountInfo()
    {
        var info = new ApolloAccountInfo();
        var result = IApollo.Instance.GetAccountService().GetRecord(ref info);
        return (result == ApolloResult.Ok) ? info : null;
    }

    public static bool IsGuest
    {
        get
        {
            return CurrentPlatform == ApolloPlatform.Guest;
        }
    }

    private void Awake()
    {
        TSDKWrapper.Instance.registerWhitelistUpdate();
        TSDKWrapper.Instance.QueryWhitelistPath();
    }

    void Start()
    {
        Logger.Log("Login Manager started. this is a production build. ");
        initNotifyClientExe();

		// Launches flagged LoginFromWXGameCenter stop here, after the notify handler is
		// registered, so no auto-login or platform switch is tried.
		if (LocalStorage.LoginFromWXGameCenter)
		{
            return;
        }

        isQRWechatLogin = false;
        LocalStorage.isQRWechatLogin = false;

        // For a guest, the platform stored in LocalStorage.ChangeAccountType is logged into at
        // once, as if its button were pressed. It is then reset to None so a later Start does not
        // repeat it, and auto-login is skipped on this path.
        if (IsGuest)
        {
            switch (LocalStorage.ChangeAccountType)
            {
                case ApolloPlatform.QQ:
                    onQQButtonClick(null);
                    break;
                case ApolloPlatform.Wechat:
                    onWeChatButtonClick(null);
                    break;
                case ApolloPlatform.None:
                    break;
                default:
                    break;
            }
            LocalStorage.ChangeAccountType = ApolloPlatform.None;
            return;
        }
        
        GameObject updateObj;
        // When FilterAndShow reports a compelled update, no login is attempted, and
        // isCompelledUpdate also makes Update ignore Escape and Home.
        if (UpdateCritieria.FilterAndShow(UpdateCritieria.UpdateWay.Compelled, out updateObj))
        {
            isCompelledUpdate = true;
        }
        else
        {
            isCompelledUpdate = false;
            if (CheckNetwork())
            {
                AutoLoginWithRecord();
            }
        }
    }
    
    /// <summary>
    /// Registers a handler for T2UMsgNotifyClientExe that shows a LOCKED alert saying the account
    /// has logged in on another device; confirming the alert calls
    /// TSDKWrapper.Instance.Logout(false).
    /// </summary>
    private void initNotifyClientExe()
    {
        TSDKWrapper.Instance.RegisterMessageHandler<T2UMsgNotifyClientExe>(
            TSDKToUnity.OnNotifyClientExe,
            true,
            (errorType, message) =>
            {
                Alert.ShowAlert("您的帐号已在其他设备登录欢乐升级，您已离开游戏。", () =>
                {
                    TSDKWrapper.Instance.Logout(false);
                    return;
                }, null, AlertType.LOCKED);
                return;
            }
        );
    }

    /// <summary>
    /// Only the NotReachable state counts as offline. Callers skip their login step when this
    /// returns false, so the user must press again after the alert.
    /// </summary>
    private bool CheckNetwork()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Alert.ShowAlert("请检查网络后重试哦。", () => {
                return;
            }, null, AlertType.NORMAL);
            return false;
        }
        return true;
    }

    void Update()
    {
        if (isCompelledUpdate)
        {
            return;
        }
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home))
        {
            Alert.ShowExitAlert();
        }
    }

    /// <summary>
    /// Handler for the account service's LoginEvent, attached in LoginWithApolloService.
    /// NeedRealNameAuth unlocks the buttons but leaves the handler attached, so a later result
    /// still arrives here; any other result detaches it first. Ok loads Loading and copies
    /// isQRWechatLogin to LocalStorage. Failures show an alert whose callback sets
    /// isShowLoginNeedTimes. The exceptions are PlatformNotInstall, which sets nothing, and
    /// UserCancel on a platform other than Wechat or QQ, which shows nothing. After a failure the
    /// lock is left for LockPress to clear.
    /// </summary>
    void LoginEvent(ApolloResult loginResult, ApolloAccountInfo accountInfo)
    {
        var accountService = IApollo.Instance.GetAccountService();

        if (loginResult == ApolloResult.NeedRealNameAuth) {
            isLockedLogin = false;
            isShowLoginNeedTimes = false;
            return;
        }
        accountService.LoginEvent -= LoginEvent;
        Logger.Log("MSDK Login result is:" + loginResult);
        if (loginResult == ApolloResult.Ok)
        {
            Application.LoadLevel("Loading");
            if (isQRWechatLogin)
            {
                LocalStorage.isQRWechatLogin = true;
            }
            else 
            {
                LocalStorage.isQRWechatLogin = false;
            }
            isLockedLogin = false;
            isShowLoginNeedTimes = false;
        }
        else if (loginResult == ApolloResult.PlatformNotInstall)
        {
            if (CurrentPlatform == ApolloPlatform.Wechat)
            {
                Alert.ShowPlatformNotInstallAlert(ApolloPlatform.Wechat);
            }
        }
        else if (loginResult == ApolloResult.UserCancel)
        {
            if (CurrentPlatform == ApolloPlatform.Wechat)
            {
                Alert.ShowAlert("您取消了微信授权，要授权才可以登录", () => {
                    isShowLoginNeedTimes = true;
                }, null, AlertType.NORMAL);
            }
            else if (CurrentPlatform == ApolloPlatform.QQ)
            {
                Alert.ShowAlert("您取消了QQ授权，要授权才可以登录", () => {
                    isShowLoginNeedTimes = true;
                }, null, AlertType.NORMAL);
            }
        }
        else if (loginResult == ApolloResult.NetworkException || loginResult == ApolloResult.Unknown)
        {
            Alert.ShowAlert("请检查网络后重试哦。", () => {
             	isShowLoginNeedTimes = true;
            }, null, AlertType.NORMAL);
        }
        else
        {
            Logger.Log("MSDK Login Error !");
            Alert.ShowAlert("系统繁忙请稍后再试哦。", () => {
             	isShowLoginNeedTimes = true;
            }, null, AlertType.NORMAL);
        }
    }


    /// <summary>
    /// Attaches LoginEvent before calling Login, so the result is caught even if it comes during
    /// the call, then locks the buttons for a ten-tick countdown. Invoke finds LockPress by its
    /// name string, so renaming that method means changing this string too.
    /// </summary>
    void LoginWithApolloService()
    {
        Logger.Log("MSDK LoginWithApolloService platform is " + CurrentPlatform);
        var accountService = IApollo.Instance.GetAccountService();
        accountService.LoginEvent += LoginEvent;
        Logger.Log("beyond start:" + repeatTimes);
        isLockedLogin = true;   
        repeatTimes = 10;
        accountService.Login(CurrentPlatform);
        this.Invoke("LockPress", 1);
    }

    /// <summary>
    /// Logs in on the given platform and leaves CurrentPlatform as it is. The QR path passes
    /// QRWechat while CurrentPlatform is still Wechat, so LoginEvent's Wechat branches still apply.
    /// </summary>
    public void LoginWithApolloService(ApolloPlatform platform)
    {
        Logger.Log("MSDK LoginWithApolloService platform is:" + platform);
        var accountService = IApollo.Instance.GetAccountService();
        accountService.LoginEvent += LoginEvent;
        isLockedLogin = true;
        repeatTimes = 10;
        accountService.Login(platform);
        this.Invoke("LockPress", 1);
    }

    /// <summary>
    /// A press while repeatTimes is still 10, before the first tick, only sets it to 9 and shows
    /// nothing, which also makes that countdown one tick shorter. Later presses show textObj, whose
    /// label LockPress keeps up to date.
    /// </summary>
    void showLimitTips()
    {
        if(repeatTimes == 10)
        {
            repeatTimes = 9;
            return;
        }
        if (isLockedLogin && (textTips != null) && (textObj != null))
        {
            textObj.gameObject.SetActive(true);
            Logger.Log("beyond textTips.text:" + textTips.text);
        }
    }

    /// <summary>
    /// Example: a login sets repeatTimes to 10. Ticks take it to 9, 8 and so on, each one
    /// rescheduling itself and showing the seconds left, and the tick that reaches 0 clears the
    /// lock and hides the tip. If isLockedLogin is cleared elsewhere, the next tick ends the chain
    /// the same way.
    /// </summary>
    void LockPress()
    {
        repeatTimes--;
        Logger.Log("beyond repeatTimes:" + repeatTimes);
        if (repeatTimes <= 0 || !isLockedLogin)
        {
            isLockedLogin = false;
            isShowLoginNeedTimes = false;
            if ((textTips != null) && (textObj != null))
            {
                textTips.text = string.Empty;
                textObj.gameObject.SetActive(false);
                Logger.Log("beyond textTips.gameObject.SetActive(false)");
            }
        }
        else
        {
            this.Invoke("LockPress", 1);
            if (textTips != null)
            {
                textTips.text = string.Empty + repeatTimes + "s后重试登录";
                Logger.Log("beyond set textTips.text:" + repeatTimes  + "seconds retry");
            }
            
        }
    }

    //=== Quick Login Processes Begin ===
    void QuickLoginWithRecord()
    {
        // Called only after CheckToLoginMSDKByWeiXin or CheckToLoginMSDKByQQ saw an Ok record for
        // the chosen platform, so the GetRecord result is not checked again. It takes the record's
        // platform and loads Loading. The lock is cleared at the end, so the countdown stops on
        // its first tick.
        Logger.Log("QuickLoginWithRecord!");
        Logger.Log("Timeout check: " + repeatTimes );
        isLockedLogin = true;
        repeatTimes = 10;
        this.Invoke("LockPress", 1);
        Logger.Log("Apollo acq acnt svc");
        var accountService = IApollo.Instance.GetAccountService();
        ApolloAccountInfo account = new ApolloAccountInfo();
        Logger.Log("Apollo get rec");
        if (accountService != null)
        {
            Logger.Log("Apollo svc null");
            var result = accountService.GetRecord(ref account);
        }
        Logger.Log("Apollo login over");
        if (null == account)
        {
            Logger.Log("Apollo loginfo null");
            return;
        }
        CurrentPlatform = account.Platform;
        Application.LoadLevel("Loading");
        isLockedLogin = false;
    }

    /// <summary>
    /// True only when GetRecord returns Ok for a Wechat record. Any other platform or result, such
    /// as an invalid token, sends the button to a full login instead.
    /// </summary>
    private bool CheckToLoginMSDKByWeiXin()
    {
        var accountService = IApollo.Instance.GetAccountService();
        ApolloAccountInfo account = new ApolloAccountInfo();
        ApolloResult result = accountService.GetRecord(ref account);
        if ((ApolloPlatform.Wechat == account.Platform) && (ApolloResult.Ok == result))
        {
            Logger.Log("CheckToLoginMSDKByWeiXin::GetRecord Success");
            return true;
        }
        Logger.Log("CheckToLoginMSDKByWeiXin::GetRecord Failed Result is " + result);
        return false;
    }

    /// <summary>
    /// Same check as CheckToLoginMSDKByWeiXin, for a QQ record.
    /// </summary>
    private bool CheckToLoginMSDKByQQ()
    {
        var accountService = IApollo.Instance.GetAccountService();
        ApolloAccountInfo account = new ApolloAccountInfo();
        ApolloResult result = accountService.GetRecord(ref account);
        if ((ApolloPlatform.QQ == account.Platform) && (ApolloResult.Ok == result))
        {
            Logger.Log("CheckToLoginMSDKByQQ::GetRecord Success");
            return true;
        }
        Logger.Log("CheckToLoginMSDKByQQ::GetRecord Failed Result is " + result);
        return false;
    }

    /// <summary>
    /// Starts a full Wechat login without the lock check and without looking at the stored record.
    /// </summary>
    public void QuickLoginChangeId()
    {
        CurrentPlatform = ApolloPlatform.Wechat;
        if (CheckNetwork())
        {
            LoginWithApolloService();
        }
    }
    //=== Quick Login Processes End ===

    public void onWeChatButtonClick(GameObject button)
    {
        // Without the Wechat app, the QR login starts at once without the network check, and
        // isQRWechatLogin is set for LoginEvent to store on success. With the app, an Ok Wechat
        // record logs in from the record; otherwise a full login starts.
        Logger.Log("WeChatButtonClick");
        if (isLockedLogin)
        {
            showLimitTips();
            return;
        }
        CurrentPlatform = ApolloPlatform.Wechat;
        isQRWechatLogin = false;
        if (!LocalStorage.isWechatInstalled)
        {
            Logger.Log("!LocalStorage.isWechatInstalled");
            isQRWechatLogin = true;
            LoginWithApolloService(ApolloPlatform.QRWechat);
        }
        else if (CheckNetwork())
        {
            if (CheckToLoginMSDKByWeiXin())
            {
                QuickLoginWithRecord();
            }
            else
            {
                LoginWithApolloService();
            }
        }
    }

    /// <summary>
    /// Same flow as onWeChatButtonClick but without a QR branch. The button argument is not read,
    /// so Start can pass null.
    /// </summary>
    public void onQQButtonClick(GameObject button)
    {
        Logger.Log("QQButtonClick");
        if (isLockedLogin)
        {
            showLimitTips();
            return;
        }
        CurrentPlatform = ApolloPlatform.QQ;
        isQRWechatLogin = false;
        if (CheckNetwork())
        {
            if (CheckToLoginMSDKByQQ())
            {
                QuickLoginWithRecord();
            }
            else
            {
                LoginWithApolloService();
            }
        }
    }

    //the function of guest login is not open, before we could change a stable way
    public void onGuestButtonClick(GameObject obj)
    {
    }

    /// <summary>
    /// Sets CurrentPlatform to Guest only when no login is locked; it does not start a login.
    /// </summary>
    private void GuestLogin_Action()
    {
        Logger.Log("GuestButtonClick");
        if (isLockedLogin)
        {
            showLimitTips();
            return;
        }
        CurrentPlatform = ApolloPlatform.Guest;
    }

    /// <summary>
    /// Coroutine that requests the guest warning flag once and caches it. A body starting with "1"
    /// gives true. Any other body, an empty one (Substring throws and is caught) or a request error
    /// gives false. If another run cached a value while this one waited, this run counts as a
    /// duplicate and skips GuestLogin_Action, so overlapping runs call it once. If a value was
    /// already cached at entry, launchGuestLogin calls GuestLogin_Action straight away.
    /// </summary>
    private System.Collections.IEnumerator RequestGuestLoginWarningConfig(bool launchGuestLogin = false)
    {
        bool duplicateResponse = false;
        if (s_GuestLoginWarning.HasValue == false)
        {
            string url = "http://guestconfig.example/m/sj/app/guestwarn.html";
            WWW www = new WWW(url);
            yield return www;
            if (s_GuestLoginWarning.HasValue)
            {
                duplicateResponse = true;
            }
            if (s_GuestLoginWarning.HasValue == false)
            {
                if (www.error == null)
                {
                    try
                    {
                        s_GuestLoginWarning = www.text.Substring(0, 1) == "1" ? true : false;
                    }
                    catch (System.Exception)
                    {
                        s_GuestLoginWarning = false;
                    }
                }
                else
                {
                    s_GuestLoginWarning = false;
                }
            }
        }
        if (launchGuestLogin && duplicateResponse == false)
        {
            GuestLogin_Action();
        }
    }

    /// <summary>
    /// Same as GuestLogin_Action: sets CurrentPlatform to Guest unless a login is locked.
    /// </summary>
    public void onGuestContinueButtonClick(GameObject button)
    {
        Logger.Log("onGuestContinueButtonClick");
        if (isLockedLogin)
        {
            showLimitTips();
            return;
        }
    
        CurrentPlatform = ApolloPlatform.Guest;
    }

    /// <summary>
    /// Finds the inputs by child path under CtLoginBar, so renaming those objects makes Find return
    /// null and GetComponent throw. The id is trimmed but the password is not, and nothing is sent
    /// while either is empty.
    /// </summary>
    public void onPCLogin() {
        UILabel id = transform.Find("CtLoginBar/InputField(id)/Label").GetComponent<UILabel>();
        UIInput password = transform.Find("CtLoginBar/InputField(password)").GetComponent<UIInput>();

        string idtxt = id.text.Trim(), pwdtxt = password.value;
        if (idtxt.Length > 0 && pwdtxt.Length > 0) {
            ctLogin(idtxt, pwdtxt);
        }
    }

    bool isPressed;
    bool isCompelledUpdate;
    bool isQRWechatLogin;
    /// <summary>
    /// Packs id and password with GetBytes and a length of 20, resets LocalStorage, prepares the
    /// TSDK login handler and only then sends the message.
    /// </summary>
    private void ctLogin(string id, string password)
    {
        isPressed = true;
        Logger.Log("onCtLoginHanlder_Called");
        var msg = new U2TMsgCtLogin();
        msg.cmdId = (int)UnityToTSDK.CtLogin;
        msg.uin = TSDKWrapper.GetBytes(id, 20);
        msg.pwd = TSDKWrapper.GetBytes(password, 20);

        LocalStorage.Reset();
        TSDKWrapper.Instance.PrepareLoginHandler();
        TSDKWrapper.Instance.OnTSDKMessage(msg);
        this.Invoke("setPressedLoginFlagValue", 2);     // 间隔2秒，保证状态切换时能正常点击登录按钮
    }

    private void setPressedLoginFlagValue() {
        isPressed = false;
    }

    public void onLogoutButtonClick(GameObject button)
    {
        var accountService = IApollo.Instance.GetAccountService();
        accountService.Logout();
        Logger.Log("========Logout=====");
    }

    /// <summary>
    /// Logs in from the stored record without user action. CurrentPlatform takes the record's
    /// platform first, even when the method then returns false. A Wechat record with TokenInvalid
    /// requests a token refresh, and an Ok RefreshAtkEvent runs this method again. Otherwise
    /// Loading is loaded only for an Ok record that is not a guest, and only while LocalStorage.Uin
    /// is still 0.
    /// </summary>
    private bool AutoLoginWithRecord()
    {
        var accountService = IApollo.Instance.GetAccountService();
        ApolloAccountInfo account = new ApolloAccountInfo();
        ApolloResult result = accountService.GetRecord(ref account);
        if (null == account)
        {
            return false;
        }
        CurrentPlatform = account.Platform;
        if ((account.Platform == ApolloPlatform.Wechat) && result == ApolloResult.TokenInvalid)
        {
            Logger.Log("AutoLoginWithRecord::RefreshAccessToken");
            accountService.RefreshAccessToken();
            accountService.RefreshAtkEvent += (loginResult, tokenList) => 
            {
                Logger.Log("RefreshAtkEvent:" + loginResult);
                if (loginResult == ApolloResult.Ok)
                {
                    AutoLoginWithRecord();
                }
            };
            return false;
        }
        if ((ApolloResult.Ok == result) && (LocalStorage.Uin == 0) && (account.Platform != ApolloPlatform.Guest))
        {
            Logger.Log("AutoLoginWithRecord::GetRecord Success");
            Application.LoadLevel("Loading");
            return true;
        }
        Logger.Log("AutoLoginWithRecord::GetRecord Failed Result is " + result);
        return false;
    }

	public void showGuestGuide() {

	}
}
