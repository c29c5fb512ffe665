// Stands in for the Apollo share service (QQ / WeChat): it logs each share and reports success a
// frame later through onShareEvent.
using UnityEngine;

namespace Apollo
{
    public enum ApolloShareScene
    {
        QQ,
        QZone,
        QSession,
        WEIXIN_FRIEND,
        WEIXIN_TIMELINE,
    }

    public class ApolloShareResult : ApolloBufferBase
    {
        public ApolloResult result;
    }

    public delegate void ApolloShareHandle(ApolloShareResult shareResponseInfo);

    public interface IApolloSnsService : IApolloServiceBase
    {
        event ApolloShareHandle onShareEvent;
        void SendToQQ(ApolloShareScene scene, string title, string desc, string url, string imgPath);
        void SendToWeixin(string title, string desc, string mediaTagName, byte[] thumbImgData, int thumbDataLen, string extInfo);
        void SendToQQWithPhoto(ApolloShareScene scene, string imgFilePath);
        void SendToWeixinWithPhoto(ApolloShareScene scene, string mediaTagName, byte[] imgData, int dataLen, string messageExt, string messageAction);
        void SendToQQGameFriend(int act, string fopenid, string title, string summary, string targetUrl, string imgUrl, string previewText, string gameTag, string extMsdkinfo);
        void SendToWXGameFriend(string fOpenId, string title, string description, string mediaId, string messageExt, string mediaTagName, string msdkExtInfo);
    }

    internal class ApolloSnsService : IApolloSnsService
    {
        public event ApolloShareHandle onShareEvent;

        private void Shared(string what)
        {
            Debug.Log("Apollo: " + what);
            StandIn.Later(() => {
                if (onShareEvent != null)
                {
                    onShareEvent(new ApolloShareResult { result = ApolloResult.Success });
                }
            });
        }

        public void SendToQQ(ApolloShareScene scene, string title, string desc, string url, string imgPath)
        {
            Shared("SendToQQ " + scene + " \"" + title + "\" \"" + desc + "\" " + url + " " + imgPath);
        }

        public void SendToWeixin(string title, string desc, string mediaTagName, byte[] thumbImgData, int thumbDataLen, string extInfo)
        {
            Shared("SendToWeixin \"" + title + "\" \"" + desc + "\" " + mediaTagName + " (" + thumbDataLen + " bytes)");
        }

        public void SendToQQWithPhoto(ApolloShareScene scene, string imgFilePath)
        {
            Shared("SendToQQWithPhoto " + scene + " " + imgFilePath);
        }

        public void SendToWeixinWithPhoto(ApolloShareScene scene, string mediaTagName, byte[] imgData, int dataLen, string messageExt, string messageAction)
        {
            Shared("SendToWeixinWithPhoto " + scene + " " + mediaTagName + " (" + dataLen + " bytes) " + messageAction);
        }

        public void SendToQQGameFriend(int act, string fopenid, string title, string summary, string targetUrl, string imgUrl, string previewText, string gameTag, string extMsdkinfo)
        {
            Shared("SendToQQGameFriend " + fopenid + " \"" + title + "\" \"" + summary + "\" " + targetUrl + " " + gameTag);
        }

        public void SendToWXGameFriend(string fOpenId, string title, string description, string mediaId, string messageExt, string mediaTagName, string msdkExtInfo)
        {
            Shared("SendToWXGameFriend " + fOpenId + " \"" + title + "\" \"" + description + "\" " + mediaTagName);
        }
    }
}
