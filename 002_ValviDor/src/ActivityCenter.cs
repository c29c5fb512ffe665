/*
 * Drives the activity entry in a menu and the web page behind it. On Awake it shows a bubble tip
 * above the entry: the tip is either fetched once through the bubble CGI or restored from text
 * cached in LocalStorage. OnEnable asks the SDK for the red-dot state and keeps the skey and
 * webskey it returns for later page URLs. ShowActivityCenter and ShowActivityCenterUrl build a
 * query string from the stored account record, load it into a UniWebView and set isRefresh; that
 * flag blocks a second open until OnLoadComplete, the 15-second ShowTimeOut or a close clears it.
 * HideWebView is the teardown used on failure, timeout and close.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class ActivityCenter : MonoBehaviour
{
    /// <summary>
    /// Sent as the accounttype query value. The launch methods set only values 1 to 3; any other
    /// platform keeps 0 and sends an empty appid.
    /// </summary>
    public enum LOGINTYPE
    {
        eLoingTypeNone = 0,
        eLoginTypeWeixin = 1, 
        eLoginTypeQQ_OpenId = 2, 
        eLoginTypeWeixinGuest = 3, 
        eLoginTypeQQ_PC = 4, 
    }
    
    public static string ActivitiesTipKey = "ActivitiesTipKey";
    /// <summary>
    /// Red-dot sprite on the activity entry; it is switched on when the SDK reports a dot and is
    /// never switched off in this class.
    /// </summary>
    private GameObject redDot;
    /// <summary>
    /// Filled by the red-dot reply in OnEnable and inserted into the page URL as skey and webskey;
    /// a page opened before that reply arrives gets empty values.
    /// </summary>
    string sKeyStr = string.Empty;
    string websKeyStr = string.Empty;
    UniWebView _webView = null;
    /// <summary>
    /// True from Load until the load finishes, times out or the view closes; while it is set, both
    /// launch methods return without doing anything.
    /// </summary>
    bool isRefresh = false;
    
    void Awake()
    {
        // Both lookups are relative to the parent, so this component must sit beside an
        // Entries/Activity hierarchy, otherwise FindChild returns null and .gameObject throws.
        redDot = transform.parent.FindChild("Entries/Activity/Sprite").gameObject;
        
        GameObject actBubbble = transform.parent.FindChild("Entries/Activity/actBubble_bg").gameObject;
        // The flag is set right after the request is sent, not when it answers, so a later Awake
        // with the flag set never requests again and only replays the cached text; empty cached
        // text leaves the bubble as the prefab has it.
        if (!LocalStorage.isHaveActivityBuble) 
        {
            /// 请求后台获取是否存在活动气泡相关信息
            this.ruquestActivityBuble(100);
            LocalStorage.isHaveActivityBuble = true;

        } else {
            if (LocalStorage.activityBubleLabStr != string.Empty) {
                actBubbble.SetActive(true);
                GameObject activLabel = actBubbble.transform.Find("Sprite/bubbleLab").gameObject;
                UILabel tipLab = activLabel.GetComponent<UILabel>();
                tipLab.text = LocalStorage.activityBubleLabStr;
            }   
        }
    }

    /// <summary>
    /// Asks the bubble-tip CGI for the current tip; Awake sends command 100 and ShowActivityCenter
    /// sends 200. needsettipid carries the last tipid stored from a reply. On result 0 with
    /// tipcontent, the text and tipid are cached and the bubble is shown; on result 0 without
    /// tipcontent, the bubble is hidden; on any other result or a failed request, nothing changes.
    /// </summary>
    private void ruquestActivityBuble(int comdID)
    {
        int clientTag = ValviDorPublicDefine.CLIENTTYPE;
        
        int pltform = (int)Helper.ToTSDKPlatform(LoginManager.CurrentPlatform);
        
        string arguments = string.Format("uin={0}&gameid={1}&accounttype={2}&clienttype={3}&cmd={4}&needsettipid={5}",
                                 LocalStorage.Uin, ValviDorPublicDefine.GAMEID, pltform, clientTag, comdID, LocalStorage.activityTipID);
        
        Logger.Log("==============arguments===========>>>>>>>>>>>>>" + arguments);
        
        CGIManager.RequestCgi(CGIType.Normal,
                              "/cgi-bin/CommonMobileCGI/Common_BubbleTips?",
                              arguments, TSDKMessage.UnityToTSDK.GetActivityBuble, TSDKMessage.TSDKToUnity.RspActivityBuble,
                              new System.Action<string>((response) =>
        {
            try
            {
                // A reply that is not a JSON object, or that lacks a result key, throws here and
                // is only logged by the catch below.
                Dictionary<string, object> dict = Json.Deserialize(response) as Dictionary<string, object>;
                int retcode = Convert.ToInt32(dict["result"]);
                if (retcode == 0)
                {
                    // Looked up again because this callback runs when the request completes,
                    // outside Awake.
                    GameObject actBubbble = transform.parent.FindChild("Entries/Activity/actBubble_bg").gameObject;

                    if (dict.ContainsKey("tipcontent"))
                    {
                        string tipStr = Convert.ToString(dict["tipcontent"]);
                        Logger.Log("==============tipStr===========>>>>>>>>>>>>>" + tipStr);

                        LocalStorage.activityBubleLabStr = tipStr; 

                        if(dict.ContainsKey("tipid")){
                            int tipid = Convert.ToInt32(dict["tipid"]);
                            LocalStorage.activityTipID = tipid;
                        }

                        actBubbble.SetActive(true);
                        
                        GameObject activLabel = actBubbble.transform.Find("Sprite/bubbleLab").gameObject;
                        
                        UILabel tipLab = activLabel.GetComponent<UILabel>();
                        tipLab.text = tipStr;
                        Logger.Log("class:ActivityCenter  method: Awake   function:ActivitiesTip" + tipStr);

                    }else{
                        Logger.Log("==============tipStr===========>>>>>>>>>actBubbble.SetActive(false)>>>>");

                        actBubbble.SetActive(false);
                    }
                }
                else
                {
                    Logger.Log("==============onFailure===========>>>>>>>>>>>>>");
                }
            }
            catch (Exception ex)
            {
                Logger.Log("==============onFailure===========>>>>>>>>>>>>>" + ex.Message);
            }
        }), new System.Action(() =>
        {
            Logger.Log("==============onFailure===========>>>>>>>>onFailure.Invoke(null)>>>>>");
        }));
    }
    
    /// <summary>
    /// The handler is registered before the request goes out so the reply finds it; OnDestroy
    /// removes it.
    /// </summary>
    void OnEnable()
    {
        //红点刷新
        TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UMsgRedDot>(
            TSDKMessage.TSDKToUnity.OnGetRedDot,
            true,
            delegate(int ret, TSDKMessage.T2UMsgRedDot redDotInfo)
            {
                // Strips the replacement character from the converted bytes before the keys are
                // stored.
                sKeyStr = TSDKWrapper.GetString(redDotInfo.sKey, 0).Replace("�", string.Empty);
                websKeyStr = TSDKWrapper.GetString(redDotInfo.websKey,0).Replace("�", string.Empty);
                Logger.Log("OnGetRedDot:" + redDotInfo.show_red_dot);
                // A zero flag leaves the dot as it is, so a dot switched on earlier stays on.
                if (redDotInfo.show_red_dot == 0)
                {
                } else {
                    redDot.SetActive(true);
                }
            }
            );
        
        TSDKMessage.U2TMsgCommon requestMessage =
            new TSDKMessage.U2TMsgCommon();
        requestMessage.cmdId =
            (int)TSDKMessage.UnityToTSDK.GetRedDot;
        TSDKWrapper.Instance.OnTSDKMessage(requestMessage);
    }

    /// <summary>
    /// Only checks the device's reachability flag; a reachable network with an unreachable server
    /// still returns true.
    /// </summary>
    private bool CheckNetwork()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }
        return true;
    }

    void OnDestroy()
    {
        if (TSDKWrapper.Instance != null)
        {
            TSDKWrapper.Instance.UnRegisterMessageHandler(
                TSDKMessage.TSDKToUnity.OnGetRedDot);
        }
    }

    public static uint IP2Int (string ipStr)
    {
        string[] tmp = ipStr.Split('.');
        uint ip = 0xffffff00 | ((uint.Parse(tmp[3])));
        ip = (ip & 0xffff00ff) | (((uint.Parse(tmp[2])) << 8));
        ip = (ip & 0xff00ffff) | (((uint.Parse(tmp[1])) << 16));
        ip = (ip & 0x00ffffff) | (((uint.Parse(tmp[0])) << 24));
        return ip;
    }
    
    /// <summary>
    /// Opens the default activity page. The bubble request with command 200 is sent before the
    /// network check and the in-flight check, so it goes out on every call.
    /// </summary>
    public void ShowActivityCenter()
    {
        this.ruquestActivityBuble(200);

        if (!CheckNetwork()) 
        {
            Alert.ShowAlert("网络错误，请稍后重试。", delegate { }, null, AlertType.NORMAL);
            return;
        }
        if (isRefresh) {
            return;
        }
        
        LOGINTYPE nLogin = LOGINTYPE.eLoingTypeNone;
        if (!isRefresh) {
            // clientip is sent as the packed integer from IP2Int, not as dotted text.
            uint clientIp = IP2Int (Network.player.ipAddress);
            Logger.Log ("ipAddress = " + Network.player.ipAddress);
            
            Apollo.ApolloAccountInfo accountInfo = new Apollo.ApolloAccountInfo();
            Apollo.IApollo.Instance.GetAccountService().GetRecord(ref accountInfo);
            
            string appID = string.Empty;
            // GetRecord fills accountInfo by ref, and the platform it reports picks both the
            // accounttype and the appid.
            switch (accountInfo.Platform)
            {
            case Apollo.ApolloPlatform.Wechat:
                {
                    nLogin = LOGINTYPE.eLoginTypeWeixin;
                    appID = "WECHAT_APP_ID";
                    break;
                }
            case Apollo.ApolloPlatform.QQ:
                {
                    nLogin = LOGINTYPE.eLoginTypeQQ_OpenId;
                    appID = "QQ_APP_ID";
                    break;
                }
            case Apollo.ApolloPlatform.Guest:
                {
                    nLogin = LOGINTYPE.eLoginTypeWeixinGuest;
                    appID = "GUEST_APP_ID";
                    break;
                }
            }

            string url = string.Format("https://activity.example/m/sj/app/hdcenter.html?openid={0}&accesstoken={1}&uin={2}&skey={3}&webskey={4}&accounttype={5}&pf={6}&pfkey={7}&paytoken={8}&clienttype={9}&clientip={10}&gameid={11}&appid={12}&channelid={13}&systemversion={14}", 
                                       accountInfo.OpenId,
                                       accountInfo.GetToken(Apollo.ApolloTokenType.Access).Value, 
                                       LocalStorage.Uin, 
                                       sKeyStr,
                                       websKeyStr, 
                                       (int)nLogin, 
                                       accountInfo.Pf, 
                                       accountInfo.PfKey, 
                                       Helper.GetPayToken(accountInfo), 
                                       ValviDorPublicDefine.CLIENTTYPE, 
                                       clientIp, 
                                       ValviDorPublicDefine.GAMEID, 
                                       appID, 
                                       1, 
                                       "2.9.23");
            // Only the part before '?' is logged, so the tokens and keys in the query stay out of
            // the log.
            Logger.Log("LotusMsgManager::" + url.Split('?')[0]);
            // An existing UniWebView component is reused as it is; the handlers and the
            // transparent background are set only on a component this call adds.
            _webView = GetComponent<UniWebView>();
            if (_webView == null) {
                _webView = gameObject.AddComponent<UniWebView>();
                _webView.OnReceivedMessage += OnReceivedMessage;
                _webView.OnLoadComplete += OnLoadComplete;
                _webView.OnWebViewShouldClose += OnWebViewShouldClose;
                _webView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
                _webView.SetTransparentBackground(true);
                _webView.InsetsForScreenOreitation += InsetsForScreenOreitation;
            }
            
            _webView.SetSpinnerLabelText("正在加载中...");
            _webView.SetShowSpinnerWhenLoading(true);
            _webView.Load(url);
            // isRefresh is set before Show, so a repeat call during loading returns early.
            isRefresh = true;
            _webView.Show();

            // ShowTimeOut fires after 15 seconds unless OnLoadComplete or a close cancels it
            // first.
            Invoke("ShowTimeOut", 15);
        }
    }

    /// <summary>
    /// 【活动中心页面展示】介绍页面URL
    /// Shows the activity center url.
    /// </summary>
    /// <param name="strUrl">String URL.</param>
    public void ShowActivityCenterUrl(string strUrl)
    {
       
        // Same launch as ShowActivityCenter, minus the bubble request. strUrl has the query
        // appended and serves as the format string, so any braces in it would be read by
        // string.Format as placeholders or rejected.
        if (!CheckNetwork()) 
        {
            Alert.ShowAlert("网络错误，请稍后重试。", delegate { }, null, AlertType.NORMAL);
            return;
        }
        if (isRefresh) {
            return;
        }
        
        LOGINTYPE nLogin = LOGINTYPE.eLoingTypeNone;
        if (!isRefresh) {
            uint clientIp = IP2Int (Network.player.ipAddress);
            Logger.Log ("ipAddress = " + Network.player.ipAddress);
            
            Apollo.ApolloAccountInfo accountInfo = new Apollo.ApolloAccountInfo();
            Apollo.IApollo.Instance.GetAccountService().GetRecord(ref accountInfo);
            
            string appID = string.Empty;
            switch (accountInfo.Platform)
            {
            case Apollo.ApolloPlatform.Wechat:
                {
                    nLogin = LOGINTYPE.eLoginTypeWeixin;
                    appID = "WECHAT_APP_ID";
                    break;
                }
            case Apollo.ApolloPlatform.QQ:
                {
                    nLogin = LOGINTYPE.eLoginTypeQQ_OpenId;
                    appID = "QQ_APP_ID";
                    break;
                }
            case Apollo.ApolloPlatform.Guest:
                {
                    nLogin = LOGINTYPE.eLoginTypeWeixinGuest;
                    appID = "GUEST_APP_ID";
                    break;
                }
            }

            string url = string.Format(strUrl + "?openid={0}&accesstoken={1}&uin={2}&skey={3}&webskey={4}&accounttype={5}&pf={6}&pfkey={7}&paytoken={8}&clienttype={9}&clientip={10}&gameid={11}&appid={12}&channelid={13}&systemversion={14}", 
                                       accountInfo.OpenId,
                                       accountInfo.GetToken(Apollo.ApolloTokenType.Access).Value, 
                                       LocalStorage.Uin, 
                                       sKeyStr,
                                       websKeyStr, 
                                       (int)nLogin, 
                                       accountInfo.Pf, 
                                       accountInfo.PfKey, 
                                       Helper.GetPayToken(accountInfo), 
                                       ValviDorPublicDefine.CLIENTTYPE, 
                                       clientIp, 
                                       ValviDorPublicDefine.GAMEID, 
                                       appID, 
                                       1, 
                                       "2.9.23");
            Logger.Log("LotusMsgManager::" + url.Split('?')[0]);
            _webView = GetComponent<UniWebView>();
            if (_webView == null) {
                _webView = gameObject.AddComponent<UniWebView>();
                _webView.OnReceivedMessage += OnReceivedMessage;
                _webView.OnLoadComplete += OnLoadComplete;
                _webView.OnWebViewShouldClose += OnWebViewShouldClose;
                _webView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
                _webView.SetTransparentBackground(true);
                _webView.InsetsForScreenOreitation += InsetsForScreenOreitation;
            }
            
            _webView.SetSpinnerLabelText("正在加载中...");
            _webView.SetShowSpinnerWhenLoading(true);
            _webView.Load(url);
            isRefresh = true;
            _webView.Show();
            
            Invoke("ShowTimeOut", 15);
        }
    }

    /// <summary>
    /// If the load is still in flight after 15 seconds, this tears down the view and shows the
    /// network-error alert; if OnLoadComplete already cleared isRefresh, it does nothing.
    /// </summary>
    void ShowTimeOut() 
    {
        CancelInvoke("ShowTimeOut");
        if (isRefresh) {
            isRefresh = false;
            _webView = GetComponent<UniWebView>();
            if(_webView)
            {
                HideWebView(_webView);
                _webView = null;
            }
            Alert.ShowAlert("网络错误，请稍后重试。", delegate { }, null, AlertType.NORMAL);
        }
    }
    
    private void OnLoadComplete(UniWebView webView, bool success, string errorMessage) 
    {
        Logger.Log("------OnLoadComplete----- :" + success);
        // Clears the in-flight flag and cancels the pending ShowTimeOut on both outcomes.
        CancelInvoke("ShowTimeOut");
        isRefresh = false;
        // The activity-center entry is reported only after a successful load.
        if (success)
        {
            ValviDor.Report.UserBehavior.EnterActivityCenter();
        }
        else 
        {
            HideWebView(webView);
            _webView = null;
            Alert.ShowAlert("网络错误，请稍后重试。", delegate { }, null, AlertType.NORMAL);
        }
    }
    
    /// <summary>
    /// Hides the view, destroys the component and unhooks the five handlers; Unity defers Destroy
    /// to the end of the frame, so the object is still usable for the unsubscriptions that follow.
    /// </summary>
    private void HideWebView(UniWebView webView)
    {
        webView.Hide();
        Destroy(webView);
        
        webView.OnReceivedMessage -= OnReceivedMessage;
        webView.OnLoadComplete -= OnLoadComplete;
        webView.OnWebViewShouldClose -= OnWebViewShouldClose;
        webView.OnEvalJavaScriptFinished -= OnEvalJavaScriptFinished;
        webView.InsetsForScreenOreitation -= InsetsForScreenOreitation;
    }
    
    /// <summary>
    /// The page closes itself by sending a message whose path is close; after teardown, the
    /// player's money is queried again for the stored Uin.
    /// </summary>
    private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message) {
        Logger.Log(message.rawMessage);
        if (message.path == "close")
        {
            HideWebView(webView);
            _webView = null;
            TSDKWrapper.Instance.QueryPlayerMoney(LocalStorage.Uin);
        }
    }
    
    /// <summary>
    /// Calls the page's sample function with time, and only when first is true; it needs a live
    /// view, because _webView is null after any teardown.
    /// </summary>
    public void ShowAlertInWebview(float time, bool first) 
    {
        if (first) 
        {
            _webView.EvaluatingJavaScript("sample(" + time + ")");
        }
    }
    
    private void OnEvalJavaScriptFinished(UniWebView webView, string result) 
    {
        Logger.Log("js result: " + result);
    }
    
    /// <summary>
    /// Answers the view's close request. It returns true only for the view this component is
    /// tracking, after cancelling the timeout, clearing isRefresh and tearing the view down; any
    /// other view gets false.
    /// </summary>
    private bool OnWebViewShouldClose(UniWebView webView) 
    {
        if (webView == _webView) 
        {
            CancelInvoke("ShowTimeOut");
            if (isRefresh) 
            {
                isRefresh = false;
            }
            if (_webView)
            {
                HideWebView(_webView);
            }
            _webView = null;
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Both branches return zero insets, so no orientation leaves a margin around the page.
    /// </summary>
    private UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation) {
        if (orientation == UniWebViewOrientation.Portrait) {
            return new UniWebViewEdgeInsets(0, 0, 0, 0);
        } else {
            return new UniWebViewEdgeInsets(0, 0, 0, 0);
        }
    }
    
}
