/*
 * Shows a panel for asking friends for beans. ShowRequestBeanTimeLimit throttles ShowRequestBean
 * using a stored next-allowed time. ShowRequestBean asks the TSDK layer for the relation chain and
 * registers success and failure handlers. The success handler builds one avatar item per friend,
 * skipping the local user, and keeps the items, open ids and uins in static arrays at the response
 * index. Avatar clicks toggle check marks. Send messages every checked friend through the SNS
 * service, passes their uins to TSDK, reports the action by CGI and destroys the panel.
 */
using System;
using TSDKMessage;
using UnityEngine;
using Ver;

public static class RequestBean
{
    /// <summary>
    /// Root of the instantiated panel. It is set by the success handler and destroyed by send,
    /// cancel or DestroyRequestBeanPanel.
    /// </summary>
    private static GameObject requestBeanPrefab = null;    
    /// <summary>
    /// Indexed like the response items. The slot for the local user stays null, so every loop over
    /// this array skips null entries.
    /// </summary>
    private static GameObject[] friends;
    private static string[] friendsOpenId;
    /// <summary>
    /// Fixed at 30 entries to match U2TMsgAskForBean.FriendList. It is filled at the same index as
    /// friends.
    /// </summary>
    private static uint[] friendsUin;
    private static UISprite sendSprite;
    private static UISprite canNotSendSprite;
    /// <summary>
    /// Only ever set to true in this class. It decides whether the item at index 10 keeps its check
    /// mark.
    /// </summary>
    private static bool isInTop10 = false;
    

    public static void ShowRequestBean()
    {
        U2TMsgCommon info = new U2TMsgCommon();
        info.cmdId = (int)UnityToTSDK.ReqFetchRelationChain;
        // The handler pair listens for OnNotifyFetchRelationChain with a limit of 5. It is
        // registered before the request is sent so the reply has a handler waiting.
        TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<T2UMsgResponseFetchRelationChain>(TSDKToUnity.OnNotifyFetchRelationChain, new TSDKWrapper.TSDKHandler<T2UMsgResponseFetchRelationChain>(OnGetFetchRelationChainSuccess), new System.Action(OnGetFetchRelationChainFaild),5);
        TSDKWrapper.Instance.OnTSDKMessage(info);
        Logger.Log("ShowRequestBean Request FetchRelationChain");       
    }

    public static void ShowRequestBeanTimeLimit()
    {
        // An interval of -1 turns the request off. Any other value is a number of minutes added to
        // the current server time.
        int interval = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().RequestBeanIntervals;
        if (interval == -1)
        {
            return;
        }
        bool isReqeustBean = false;
        DateTime congfigTime = LocalStorage.ToServerTime(DateTime.Now);

        // The RequestBeanControl key holds the next time a request is allowed. Example with
        // interval 60: a first call at 10:00 sends and stores 11:00. A call at 10:30 is skipped. A
        // call after 11:00 sends and stores the current time plus 60 minutes.
        if (PlayerPrefs.HasKey("RequestBeanControl"))
        {
            DateTime oldFocusKeyWithCPID = Convert.ToDateTime(PlayerPrefs.GetString("RequestBeanControl"));
            if (oldFocusKeyWithCPID < congfigTime)
            {
                isReqeustBean = true;
                DateTime congfigTime4 = congfigTime.AddMinutes(interval);
                PlayerPrefs.SetString("RequestBeanControl", congfigTime4.ToString("yyyy-MM-dd HH:mm:ss"));
            }
        }
        else
        {
            isReqeustBean = true;
            DateTime congfigTime4 = congfigTime.AddMinutes(interval);
            PlayerPrefs.SetString("RequestBeanControl", congfigTime4.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        if (isReqeustBean)
        {
            ShowRequestBean();
        }
    }

    /// <summary>
    /// The panel is hidden first because Destroy only takes effect at the end of the frame.
    /// </summary>
    public static void DestroyRequestBeanPanel()
    {
        if (requestBeanPrefab != null)
        {
            requestBeanPrefab.gameObject.SetActive(false);
        }
        GameObject.Destroy(requestBeanPrefab);
    }

    private static void OnGetFetchRelationChainSuccess(int iLen, T2UMsgResponseFetchRelationChain info)
    {
        Logger.Log("OnGetFetchRelationChainSuccess info.count:" + info.count);
        // An empty chain builds no panel and leaves the static references from any earlier panel
        // untouched.
        if (info.count == 0)
        {
            return;
        }
        UIRoot uiRoot = GameObject.FindObjectOfType<UIRoot>();
        requestBeanPrefab = NGUITools.AddChild(uiRoot.gameObject, (GameObject)UnityEngine.Resources.Load("Prefabs/RequestBeanSprite"));
        GameObject RequestBeanFriendListTable = requestBeanPrefab.transform.Find("RequestBeanSprite/FriendListSprite/FriendListGrid").gameObject;
        sendSprite = requestBeanPrefab.transform.Find("RequestBeanSprite/SendSprite").GetComponent<UISprite>();
        canNotSendSprite = requestBeanPrefab.transform.Find("RequestBeanSprite/CanNotSendSprite").GetComponent<UISprite>();
        UISprite cancelSprite = requestBeanPrefab.transform.Find("RequestBeanSprite/CancelSprite").GetComponent<UISprite>();
        sendSprite.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => OnClickSend()));
        cancelSprite.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => OnClickCancel()));

        friends = new GameObject[info.count];
        friendsOpenId = new string[info.count];
        friendsUin = new uint[30];
        for (uint i = 0; i < info.count; i++)
        {

            // The local user's slot gets no item. Items below index 10 keep their check mark as
            // the prefab sets it. If the local user is among those first 10, index 10 stays
            // checked below, so ten friends start checked.
            if (info.items[i].uin == LocalStorage.Uin)
            {
                if (i < 10)
                {
                    isInTop10 = true;

                }
                friends[i] = null;
                continue;
            }
            friends[i] = NGUITools.AddChild(RequestBeanFriendListTable, (GameObject)UnityEngine.Resources.Load("Prefabs/FriendIconItem"));
            string info_avatarName = TSDKWrapper.GetString(info.items[i].nickname, 0);
            friends[i].transform.Find("touxiangSprite/NameLabel").GetComponent<UILabel>().text = info_avatarName;
            GameObject clickTograyWhich = friends[i].transform.FindChild("touxiangSprite/RightSprite").gameObject;
            // The closure captures this item's own check-mark object rather than the loop index,
            // so each button toggles only its own item.
            friends[i].transform.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => OnClickAvatar(clickTograyWhich)));
            
            string info_avatarURL = TSDKWrapper.GetString(info.items[i].avatarUrl, 0);
            // The avatar URL gets a size suffix based on account type: type 2 adds 100, type 1
            // adds 96, and any other type ends at the slash. Example: a type 2 URL ending in abc
            // becomes abc/100.
            if (!info_avatarURL.EndsWith("/"))
            {
                info_avatarURL += '/';
            }
            if (info.items[i].accountType == 2)
            {
                info_avatarURL += "100";
            }
            else if (info.items[i].accountType == 1)
            {
                info_avatarURL += "96";
            }
            ImageProvider.Instance.SetRemoteImage(friends[i].transform.Find("touxiangSprite/IconTexture").GetComponent<UITexture>(), info_avatarURL);
            friendsOpenId[i] = TSDKWrapper.GetString(info.items[i].openId, 0);
            friendsUin[i] = info.items[i].uin;
            Logger.Log("OnGetFetchRelationChainSuccess nickName:" + info_avatarName + " avatarURL:" + info_avatarURL 
                + " openId:" + TSDKWrapper.GetString(info.items[i].openId, 0) + " UIN:" + info.items[i].uin + " accountType:"+info.items[i].accountType);

            // Friends from index 10 on start unchecked.
            if (i >= 10)
            {
                friends[i].transform.Find("touxiangSprite/RightSprite").gameObject.SetActive(false);
            }
            if (i == 10 && isInTop10)
            {
                friends[i].transform.Find("touxiangSprite/RightSprite").gameObject.SetActive(true);
            }
        }
    }

    public static void OnGetFetchRelationChainFaild()
    {
        Logger.Log("OnGetFetchRelationChainFaild");
    }

    /// <summary>
    /// Sends the request to every checked friend. It then forwards the request to TSDK, reports the
    /// action and closes the panel. With no network it shows an alert and leaves the panel open.
    /// </summary>
    private static void OnClickSend()
    {
        // 检查网络连接
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Alert.ShowAlert("连接失败，请检查您的网络", ()=>{}, null, AlertType.NORMAL);
            return;
        }
        Logger.Log("OnClickSend");
        string fromString = "androidqq";
        string title = "请求送豆";
        // URL section.
        Apollo.IApolloSnsService snsService = (Apollo.IApollo.Instance.GetService(Apollo.ApolloServiceType.Sns) as Apollo.IApolloSnsService);
        Apollo.ApolloAccountInfo loginInfo = LoginManager.GetAccountInfo();
        string invitationURL = string.Format("http://gamecenter.qq.com/gcjump?appid={0}&pf=invite&from={1}&plat=qq&originuin={2}&ADTAG=gameobj.msg_heart", 
            "YOUR_QQ_APP_ID", fromString, loginInfo.OpenId);

        U2TMsgAskForBean info;
        info = new U2TMsgAskForBean();
        info.cmdId = (int)UnityToTSDK.ReqAskForBean;
        info.Sequence = 0;
        info.FriendNumber = 0;
        info.FriendList = new uint[30];

        // A friend counts as checked when its RightSprite reports isVisible. For each one, a
        // message goes out on the login platform's SNS service (QQ or otherwise WeChat). Its uin
        // is appended to FriendList, with FriendNumber used as the write position.
        for (int i = 0; i < friends.Length; i++)
        {
            if (friends[i] == null)
            {
                continue;
            }
            if (friends[i].transform.Find("touxiangSprite/RightSprite").GetComponent<UISprite>().isVisible)
            {
                if (loginInfo.Platform == Apollo.ApolloPlatform.QQ)
                {
                    snsService.SendToQQGameFriend(0, friendsOpenId[i], title, "豆子不足啦，送我一些豆子吧，在线等你哈！", invitationURL,
                        "http://assets.example/m/image/texture/hlsj/huanleshengjiyaoqing.png", string.Empty, "MSG_HEART_SEND", string.Empty);
                }
                else
                {
                    snsService.SendToWXGameFriend(friendsOpenId[i], title, "豆子不足啦，送我一些豆子吧，在线等你哈！",
                        "YOUR_WECHAT_MEDIA_ID", string.Empty, "MSG_heart_send", string.Empty);
                }
                info.FriendList[info.FriendNumber] = friendsUin[i];
                info.FriendNumber++;
            }
        }

        for (int i = 0; i < info.FriendNumber; i++)
        {
            Logger.Log("robin FriendUin:" + info.FriendList[i]);
        }
        // Only the first FriendNumber of the 30 FriendList slots are filled.
        TSDKWrapper.Instance.OnTSDKMessage(info);
        // Reports one behaviour event (count=1) with the user's uin, the account type of the
        // current platform, and the fixed client and game ids.
        string param = "uin=" + LocalStorage.Uin
            + "&accounttype=" + (int)(Helper.ToTSDKPlatform(LoginManager.CurrentPlatform))
            + "&clienttype=" + ValviDorPublicDefine.CLIENTTYPE
            + "&gameid=" + ValviDorPublicDefine.GAMEID
            + "&count=1&snstype=27&snssubtype=0";

        CGIManager.ExecuteRequestCgi(CGIType.Normal, "/cgi-bin/CommonMobileCGI/Common_UserBehaviorReport?", 
            param, TSDKMessage.UnityToTSDK.UserBehaviorReport);
        requestBeanPrefab.gameObject.SetActive(false);
        GameObject.Destroy(requestBeanPrefab);
    }

    private static void OnClickCancel()
    {
        if (requestBeanPrefab != null)
        {
            requestBeanPrefab.gameObject.SetActive(false);
        }
        GameObject.Destroy(requestBeanPrefab);
    }
    
    /// <summary>
    /// Toggles the clicked item's check mark, then scans all friend items. If none has an active
    /// and enabled check mark, the send sprite is replaced by the can't-send sprite, so an empty
    /// selection cannot be sent.
    /// </summary>
    private static void OnClickAvatar(GameObject obj)
    {
        bool unCheckAll = true;
        obj.SetActive(!obj.activeInHierarchy);


        for (int i = 0; i < friends.Length; i++)
        {
            if (friends[i] != null)
            {
                bool activeAndEnable = friends[i].transform.FindChild("touxiangSprite/RightSprite").GetComponent<UISprite>().isActiveAndEnabled;
                unCheckAll = unCheckAll && (!activeAndEnable);
            }
        }

        if (unCheckAll)
        {
            sendSprite.gameObject.SetActive(false);
            canNotSendSprite.gameObject.SetActive(true);
        }
        else
        {
            sendSprite.gameObject.SetActive(true);
            canNotSendSprite.gameObject.SetActive(false);
        }
    }
}
