/*
 * Sends a game invite through the player's QQ or WeChat account. CheckInvite routes guests to the
 * account-change prompt and asks everyone else to confirm. Invite then checks that the platform
 * app is installed and starts a coroutine that loads the bundled icon and calls the Apollo SNS
 * share for that platform. Each share path reports the invite through UserBehavior.Invite.
 */
using UnityEngine;
using Apollo;
using System.IO;
using Logic;
using Rules;
using Rules.UI;
using System.Collections.Generic;
using ValviDor.Report;
using System.Collections;

public class AddQQorWXFriend : MonoBehaviour {

	public void CheckInvite()
	{
        if (LoginManager.IsGuest)
        {
            UIEventManager _object = FindObjectOfType<UIEventManager>();
            _object.showGuestChangeAccount(false);
        }
        else
        {
            // Confirming runs Invite; the cancel callback does nothing.
            Alert.ShowAlert("邀请好友一起玩，独乐乐不如众乐乐！", Invite, () => {});
        }
	}

    public void Invite()
    {
        IApolloSnsService SnsService = IApollo.Instance.GetService(ApolloServiceType.ApolloServiceType_Sns) as IApolloSnsService;
        string iconURL = DirectoryTool.LocalPathToStreamingAssetsPath("icon.png");
        string from = "androidqq";
        IApolloAccountService AccountService = IApollo.Instance.GetAccountService();
        ApolloAccountInfo Info = new ApolloAccountInfo();
        // Platform and OpenId come from the stored login record that GetRecord fills in.
        IApollo.Instance.GetAccountService().GetRecord(ref Info);
        if (!AccountService.IsPlatformInstalled(Info.Platform))
        {
            Alert.ShowPlatformNotInstallAlert(Info.Platform);
            return;
        }
        // Built before the platform branch but used only by the QQ share; it carries the player's
        // OpenId as originuin.
        string url = string.Format("http://gamecenter.qq.com/gcjump?appid={0}&pf=invite&from={1}&plat=qq&originuin={2}&ADTAG=gameobj.msg_invite", "YOUR_QQ_APP_ID", from, Info.OpenId);

        // Platforms other than QQ and Wechat send nothing.
        if (Info.Platform == ApolloPlatform.QQ)
        {
            StartCoroutine(SendToQQ(SnsService, "icon.png", iconURL, url));
        }
        else if (Info.Platform == ApolloPlatform.Wechat)
        {
            StartCoroutine(SendToWeixin(SnsService, iconURL));
        }
    }

    private IEnumerator SendToQQ(IApolloSnsService service, string iconName, string localIcon, string url)
    {
        // The QQ share takes a file path, so the icon is copied to persistent storage once and
        // reused by later invites.
        string path = Application.persistentDataPath + "/" + iconName;
        if (!System.IO.File.Exists(path))
        {
            WWW request = new WWW(localIcon);
            yield return request;

            System.IO.File.WriteAllBytes(path, request.bytes);
        }

        service.SendToQQ(ApolloShareScene.QSession, "[邀请]欢乐升级", "Hi，我在玩欢乐升级，快来一起玩吧！", url, path);
		ValviDor.Report.UserBehavior.Invite ();
        yield return null;
    }

    private IEnumerator SendToWeixin(IApolloSnsService service, string icon)
    {
        // WeChat takes raw image bytes and their length, so the icon is loaded on every invite and
        // nothing is written to disk.
        WWW request = new WWW(icon);
        yield return request;

        service.SendToWeixin("[邀请]欢乐升级", "Hi，我在玩欢乐升级，快来一起玩吧！", "MSG_INVITE", request.bytes, request.bytes.Length, string.Empty);
		ValviDor.Report.UserBehavior.Invite ();
        yield return null;
    }
}
