using System.Collections;
using Apollo;
using UnityEngine;

/// <summary>
/// Invites the player's QQ or WeChat friends into the current friend room. The invitation carries
/// the room as FriendRoomInfoT text, which the friend's client reads on wake-up ("gamedata" on QQ,
/// the message ext on WeChat) to enter the room.
/// </summary>
public class QGInviteFriends : MonoBehaviour
{
    private const string Title = "[邀请]好友房";

    public void Invite(string sceneName)
    {
        FriendRoomInfoT room = LocalStorage.FriendRoomInfo;
        if (room == null)
        {
            Logger.Log("QGInviteFriends: no friend room to invite to.");
            return;
        }
        string roomData = room.ToString();
        string description = string.Format("我在{0}开了房间，快来一起玩吧！", sceneName);
        IApolloSnsService sns = IApollo.Instance.GetService(ApolloServiceType.ApolloServiceType_Sns) as IApolloSnsService;
        ApolloAccountInfo account = new ApolloAccountInfo();
        IApollo.Instance.GetAccountService().GetRecord(ref account);
        string icon = DirectoryTool.LocalPathToStreamingAssetsPath("icon.png");

        if (account.Platform == ApolloPlatform.QQ)
        {
            string url = string.Format("http://gamecenter.qq.com/gcjump?appid={0}&pf=invite&from=androidqq&plat=qq&originuin={1}&ADTAG=gameobj.msg_invite&gamedata={2}",
                ValviDorPublicDefine.QQAPPID, account.OpenId, System.Uri.EscapeDataString(roomData));
            sns.SendToQQ(ApolloShareScene.QSession, Title, description, url, icon);
        }
        else if (account.Platform == ApolloPlatform.Wechat)
        {
            StartCoroutine(SendToWeixin(sns, description, icon, roomData));
        }
    }

    /// <summary>
    /// WeChat takes the icon as bytes; when it cannot be read the invitation goes without it.
    /// </summary>
    private IEnumerator SendToWeixin(IApolloSnsService sns, string description, string icon, string roomData)
    {
        WWW request = new WWW(icon);
        yield return request;

        byte[] thumb = string.IsNullOrEmpty(request.error) && request.bytes != null ? request.bytes : new byte[0];
        sns.SendToWeixin(Title, description, "MSG_INVITE", thumb, thumb.Length, roomData);
    }
}
