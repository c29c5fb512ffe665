/*
 * Shows the tribe entry only for QQ logins with the "buluo" switch on, hiding it in Start
 * otherwise, and opens the community page through the Apollo common service.
 */
using UnityEngine;
using Logic;
using Apollo;
using Rules;

public class Buluo : MonoBehaviour
{

    void Start()
    {
        if (!Buluo.ShouldDisplay())
        {
            NGUITools.SetActive(this.gameObject, false);
        }
    }

    /// <summary>
    /// Static, so BottomNavigationBar applies the same rule when laying out its menu.
    /// </summary>
    public static bool ShouldDisplay()
    {
        return LoginManager.CurrentPlatform == ApolloPlatform.QQ && IOSFunctionConfig.Enabled("buluo");
    }

    public void ShowBuluo()
    {
        var service = IApollo.Instance.GetService(ApolloServiceType.ApolloServiceType_Common) as IApolloCommonService;
        service.OpenUrl("http://xiaoqu.qq.com/cgi-bin/bar/qqgame/handle_ticket?redirect_url=http%3a%2f%2fxiaoqu.qq.com%2fmobile%2fbarindex.html%3f_bid%3d128%26_wv%3d1027%23bid%3d215916%26type%3d%26source%3dindex%26scene%3drecent%26from%3dqqgame_hlsj"); //部落
    }
}
