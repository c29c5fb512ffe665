/*
 * Shows a membership panel with a VIP board and an SVIP board, each with an open or a refill
 * button, and starts payments from them. ShowQQPrivilege either instantiates the prefab under the
 * UIRoot or updates a panel that already exists. A new panel gets init, which only stores the
 * membership flags and percent strings and leaves Start to apply them. An existing panel gets
 * flush, which applies new flags and labels at once. Start and flush use the same
 * button-visibility rules and percent substitution. A successful payment reports the result to the
 * server and may show a confirmation alert.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Apollo;
using TSDKMessage;
using GameMessage.Public;

public class QQPrivilege : MonoBehaviour {
    private GameObject VIPOpen;
    private GameObject VIPRefill;
    private GameObject SVIPOpen;
    private GameObject SVIPRefill;
    private UIToggle VIPTab;
    private UIToggle SVIPTab;
    /// <summary>
    /// Defaults used when the config cannot be read; they replace every percent token in the board
    /// labels.
    /// </summary>
    private string VipTip = "5%";
    private string SVipTip = "10%";
    private bool isQQVip = false;
    private bool isQQSVip = false;
    /// <summary>
    /// A value of 0 makes Start select the SVIP tab.
    /// </summary>
    private int tab = 0;

    void Start() {
        Logger.Log("QQVIP QQPrivilege start");
        VIPOpen = transform.Find("VIPBoard/OpenButton").gameObject;
        VIPRefill = transform.Find("VIPBoard/RefillButton").gameObject;
        SVIPOpen = transform.Find("SVIPBoard/ButtonOpen").gameObject;
        SVIPRefill = transform.Find("SVIPBoard/ButtonRefill").gameObject;

        VIPTab = transform.Find("QQVIPTab").gameObject.GetComponent<UIToggle>();
        SVIPTab = transform.Find("QQSVIPTab").gameObject.GetComponent<UIToggle>();

        // Matches a number or a dash followed by %, such as "3%" or "-%". Replace swaps every
        // match, so with the defaults "up to 3%" becomes "up to 10%" on the SVIP board.
        Regex per = new Regex(@"((\d+)|(-))%");
        var tip = transform.Find("SVIPBoard/PriviledgeContent").gameObject.GetComponent<UILabel>();
        tip.text = per.Replace(tip.text, SVipTip);

        tip = transform.Find("VIPBoard/PriviledgeContent").gameObject.GetComponent<UILabel>();
        tip.text = per.Replace(tip.text, VipTip);

        VIPTab.value = tab == 0 ? false:true;
        SVIPTab.value = tab == 0 ? true : false;

        bool vo = false;
        bool vr = false;
        bool so = false;
        bool sr = false;
        // SVIP members see VIP open and SVIP refill; VIP-only members see VIP refill and SVIP
        // open; everyone else sees both open buttons.
        if (isQQSVip) {
            vo = true;
            vr = false;
            so = false;
            sr = true;
        }
        else if (isQQVip) {
            vo = false;
            vr = true;
            so = true;
            sr = false;
        }
        else {
            vo = true;
            vr = false;
            so = true;
            sr = false;
        }

        VIPOpen.SetActive(vo);
        VIPRefill.SetActive(vr);
        SVIPOpen.SetActive(so);
        SVIPRefill.SetActive(sr);
    }

    /// <summary>
    /// Called right after instantiation, before Unity runs Start, so Start sees these flags and
    /// percents. If reading the config throws, the defaults stay and the percent logging is
    /// skipped.
    /// </summary>
    private void init(bool vip_status, bool svip_status, int tab) {
        Logger.Log("QQVIP QQP  init vip = " + vip_status.ToString() + ", svip = " + svip_status.ToString());
        isQQVip = vip_status;
        isQQSVip = svip_status;
        try {
            var config = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
            if (config.VipSetting != null) {
                SVipTip = config.VipSetting.QQSvipPercent;
                VipTip = config.VipSetting.QQVipPercent;
            }
        }
        catch {
            return;
        }
        Logger.Log("QQVIP SVIP percent = " + SVipTip);
        Logger.Log("QQVIP VIP percent = " + VipTip);
    }

    /// <summary>
    /// With isCertainty true a new panel is always built. With false, only a panel already named
    /// MembersPrivilege under the root is updated, and nothing happens if there is none.
    /// </summary>
    public static void ShowQQPrivilege(bool vip_status, bool svip_status, int tab, bool isCertainty = true) {

        UIRoot root = FindObjectOfType<UIRoot>();
        if (!isCertainty) {
             Transform trans = root.transform.Find("MembersPrivilege");
             Logger.Log("QQVIP Find the Instance");
            if (trans != null) {
                 trans.gameObject.GetComponent<QQPrivilege>().flush(vip_status, svip_status, tab);
            }
        }
        else
        {
        Logger.Log("QQVIP Create A New One");
        GameObject child = (GameObject)Resources.Load("Prefabs/MembersPrivilege");
        GameObject rel = NGUITools.AddChild(root.transform.gameObject, child);
        // The update path looks up this name later.
        rel.name = "MembersPrivilege";
        var sprite = rel.transform.Find("Mask").gameObject.GetComponent<UISprite>();
        // Zero offsets on all sides stretch the mask to the root's bounds.
        sprite.SetAnchor(root.gameObject, 0, 0, 0, 0);

        rel.GetComponent<QQPrivilege>().init(vip_status, svip_status, tab);
        }
        
    }

    /// <summary>
    /// Applies new flags at once on a live panel, using the objects Start looked up. If reading the
    /// config throws, the buttons are already updated but the labels keep their old text.
    /// </summary>
    private void flush(bool vip_status, bool svip_status, int tab) {
        Logger.Log("QQVIP QQP flush vip = " + vip_status.ToString() + ", svp = " + svip_status.ToString());
        isQQVip = vip_status;
        isQQSVip = svip_status;

        var vo = false;
        var vr = false;
        var so = false;
        var sr = false;
        if (isQQSVip) {
            vo = true;
            vr = false;
            so = false;
            sr = true;
        }
        else {
            if (isQQVip) {
                vo = false;
                vr = true;
                so = true;
                sr = false;
            }
            else {
                vo = true;
                vr = false;
                so = true;
                sr = false;
            }
        }

        VIPOpen.SetActive(vo);
        VIPRefill.SetActive(vr);
        SVIPOpen.SetActive(so);
        SVIPRefill.SetActive(sr);

        try {
            var config = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
            if (config.VipSetting != null) {
                SVipTip = config.VipSetting.QQSvipPercent;
                VipTip = config.VipSetting.QQVipPercent;
            }
        }
        catch {
            return;
        }

        // Works on text that Start already substituted, as long as the earlier value still matches
        // the pattern, as "10%" does.
        Regex per = new Regex(@"((\d+)|(-))%");
        var tip = transform.Find("SVIPBoard/PriviledgeContent").gameObject.GetComponent<UILabel>();
        tip.text = per.Replace(tip.text, SVipTip);

        tip = transform.Find("VIPBoard/PriviledgeContent").gameObject.GetComponent<UILabel>();
        tip.text = per.Replace(tip.text, VipTip);
    }

    public void Close(){
        Destroy(gameObject);
    }

    /// <summary>
    /// The integer argument selects the purchase: 0 VIP open, 1 VIP refill, 2 SVIP open, 3 SVIP
    /// refill. The VIP buttons pass false for the SVIP flag.
    /// </summary>
    public void OnSVIPOpenClick() {
        Logger.Log("Click SVIPOpen");
        PayWrapper.Instance.PayVIP(new QQPrivilege.NotifySucc(OnPaySuccess), OnPayFailure, 2, isQQVip, isQQSVip); 
    }

    public void OnSVIPRefillClick() {
        Logger.Log("Click SVIPRefill");
        PayWrapper.Instance.PayVIP(new QQPrivilege.NotifySucc(OnPaySuccess), OnPayFailure, 3, isQQVip, isQQSVip);
    }

    public void OnVIPOpenClick() {
        Logger.Log("Click VIPOpen");
        PayWrapper.Instance.PayVIP(new QQPrivilege.NotifySucc(OnPaySuccess), OnPayFailure, 0, isQQVip, false);
    }

    public void OnVIPRefillClick() {
        Logger.Log("Click VIPRefill");
        PayWrapper.Instance.PayVIP(new QQPrivilege.NotifySucc(OnPaySuccess), OnPayFailure, 1, isQQVip, false);
    }

    public delegate void NotifySucc(int clientType, int accountType, int status, int vipType, int openResult);
    /// <summary>
    /// Sends the payment outcome to the server as a form-encoded body holding the uin, openid,
    /// access token, a fixed game id and the five callback values. The alert appears only when
    /// status is 1.
    /// </summary>
    private void OnPaySuccess(int clientType, int accountType, int status, int vipType, int openResult) {
        Logger.Log("NotApollo OnPaySuccess start");
        var info = LoginManager.GetAccountInfo();
        string postdata = string.Format("uin={0}&openid={1}&accesstoken={2}&gameid={3}&clienttype={4}&accounttype={5}&status={6}&qqviptype={7}&qqvipresult={8}", LocalStorage.Uin.ToString(), info.OpenId, info.GetToken(ApolloTokenType.Access).Value, "243", clientType.ToString(), accountType.ToString(), status.ToString(), vipType.ToString(), openResult.ToString());
        CGIManager.ExecuteRequestCgi(CGIType.Normal, @"/cgi-bin/CommonMobileCGI/OpenVipGift?", postdata, UnityToTSDK.NotifySvrOpenVipGift);
        Logger.Log("NotApollo OnPaySuccess some anouncement to show");
        if (status == 1) {
            Alert.ShowAlert("开通成功。开通礼包和新手礼包24小时后到账。（本活动仅限在游戏内首次开通或续费的用户有效）", () => { }, null, AlertType.NORMAL);
        }
    }

    private void OnPayFailure() {
    }

}
