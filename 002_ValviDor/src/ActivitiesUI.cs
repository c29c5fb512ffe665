/*
 * Builds the row of activity buttons and handles the two recharge offers. Awake creates one button
 * per SelectUiAct config entry from a shared prefab. It then asks the exchange CGI whether the
 * first-charge and wealth-management-card offers apply, adding a button for each one that does.
 * Every request builds its query through GetArguments and is skipped quietly when there is no
 * account info. Successful icon responses fill m_firstChargeInfo and m_ManagementCardInfo, which
 * the popup and reward-claim methods later read, so those methods expect the matching icon request
 * to have succeeded first.
 */
using UnityEngine;
using Apollo;
using System.Collections;
using Logic;
using System.Collections.Generic;
using MiniJSON;
using Lobby;
using UnityEngine.SocialPlatforms;
using TSDKTypeDef;
using ValviDor.Effect;
using ValviDor.Exchange;
using System;

public class ActivitiesUI : MonoBehaviour
{
    /// <summary>
    /// Prefix for every button this component creates; a running index from m_btnIndex is appended
    /// to it.
    /// </summary>
    private const string m_btnName = "ActBtn";
    /// <summary>
    /// Awake increments this once per configured entry. After two entries the value is 2, so the
    /// first-charge icon is named "ActBtn2" and the card icon "ActBtn3", because the card adds one
    /// to it.
    /// </summary>
    private int  m_btnIndex = 0;
    /// <summary>
    /// Set only by a successful ShowFirstChargeIcon response; ShowTheFirstCharge and
    /// GetFirstChargeReward read it without a null check.
    /// </summary>
    private FirstChargeInfo m_firstChargeInfo;
    /// <summary>
    /// Set only by a successful ShowWealthManagementCardIcon response; the card popup and the
    /// reward claim read RewardID, RewardNum and BackgroundUrl from it.
    /// </summary>
    private WealthManagementCardInfo m_ManagementCardInfo;
    /// <summary>
    /// Created on the first successful response and reused afterwards, so repeated queries update
    /// one button instead of adding more.
    /// </summary>
    private GameObject m_firstChargeIcon;
    private GameObject m_wealthManagementCardIcon;
    int m_animationIndex;
    
    void Awake()
    {
        // The loop condition also tests for null, so a config with no SelectUiAct array yields no
        // buttons and Awake goes straight on to the offer requests.
        SelectUIActivities[] selectUIActivities =  ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().SelectUiAct;
        
        for (int i = 0; selectUIActivities != null && i < selectUIActivities.Length; ++i)
        {
            
            Logger.Log("SelectUIActivities.=================>>" + selectUIActivities[i].imageName);
            
            GameObject prefab = Resources.Load("Prefabs/ActUI/ActivitiesBtn") as GameObject;
            
            // AddChild parents the instance under this object, which carries the UIGrid that the
            // offer methods later ask to reposition.
            GameObject _obj = NGUITools.AddChild(gameObject, prefab);
            _obj.name = m_btnName + m_btnIndex;
            ++m_btnIndex;
            UIButton button = _obj.GetComponent<UIButton>();
            // btnType 0 uses a local image, hides icon_effect and calls ShowHaoYouTongWan. Type 1
            // reveals the lunpan_icon child, puts the same local image on it and opens the lucky
            // wheel. Any other value loads a remote image and opens the entry's activitiesUrl.
            if(selectUIActivities[i].btnType == 0)
            {
                ImageProvider.Instance.SetLocalImage(_obj.GetComponent<UITexture>(), selectUIActivities[i].imageName);

                EventDelegate.Add(button.onClick, () =>
                {
                    Singleton<UIEventManager>.Instance.ShowHaoYouTongWan();
                });
                _obj.transform.FindChild("icon_effect").gameObject.SetActive(false);
            }
            else if (selectUIActivities[i].btnType == 1)
            {
                _obj.transform.FindChild("icon_effect").gameObject.SetActive(false);
                Transform tran = _obj.transform.FindChild("lunpan_icon");
                tran.gameObject.SetActive(true);
                ImageProvider.Instance.SetLocalImage(_obj.GetComponent<UITexture>(), selectUIActivities[i].imageName);
                ImageProvider.Instance.SetLocalImage(tran.FindChild("lunpan_02").GetComponent<UITexture>(), selectUIActivities[i].imageName);

                EventDelegate.Add(button.onClick, () =>
                {
                    ShowLuckyWheel();
                });
            }
            else
            {
                ImageProvider.Instance.SetRemoteImage(_obj.GetComponent<UITexture>(), selectUIActivities[i].imageName);
                // Declared inside the loop body, so each click closure captures its own entry's
                // URL and not a later one.
                string strUrl = selectUIActivities[i].activitiesUrl;
                EventDelegate.Add(button.onClick, () =>
                {
                    ShowUiWebView(strUrl);
                });
            }
                _obj.GetComponent<UITexture>().MakePixelPerfect();
        }
        // Both only send requests; their buttons are added later in the response callbacks, so
        // they land after the configured buttons in the grid.
        ShowFirstChargeIcon();
        ShowWealthManagementCardIcon();
    }

   
    private void ShowUiWebView(string  strUrl)
    {
        // Looks up objects by name; if "UI Root" or its "ActivityCenter" child is missing, reading
        // .gameObject on the null result throws a NullReferenceException.
        GameObject root = GameObject.Find("UI Root").gameObject;

        GameObject obj = root.transform.Find("ActivityCenter").gameObject;
        ActivityCenter activity = obj.transform.GetComponent<ActivityCenter>();

        Logger.Log("==============strUrl===========>>>>>>>>>>>>>" + strUrl);
        activity.ShowActivityCenterUrl(strUrl);
    }

    private void ShowLuckyWheel()
    {
        Logger.Log("SelectUIActivities.=========ShowLuckyWheel========>>");
        LuckyWheel.ShowLuckyWheel();
    }

    /// <summary>
    /// Returns string.Empty when LoginManager has no account info, and every caller compares
    /// against it to skip its request. Otherwise it formats a query with uin, game id, TSDK
    /// platform number, client type, cmd, OpenId, the access token as openkey, pf, pfkey, pay token
    /// and source. For example, cmd 200 and source 100 give
    /// "...&amp;cmd=200&amp;...&amp;source=100". Values are inserted without URL escaping.
    /// </summary>
    string GetArguments(int cmd, int source)
    {
        var Info = LoginManager.GetAccountInfo();
        if (Info == null)
        {
            return string.Empty;
        }
        int TsdkPlatform = (int)Helper.ToTSDKPlatform(LoginManager.CurrentPlatform);
        
        int nClientType = ValviDorPublicDefine.CLIENTTYPE;
        
        string strToken = string.Format(
            "uin={0}&gameid={1}&accounttype={2}&clienttype={3}&cmd={4}&openid={5}&openkey={6}&pf={7}&pfkey={8}&paytoken={9}&source={10}",
            LocalStorage.Uin,
            ValviDorPublicDefine.GAMEID,
            TsdkPlatform,
            nClientType,
            cmd,
            Info.OpenId,
            Info.GetToken(ApolloTokenType.Access).Value, 
            Info.Pf,
            Info.PfKey,
            Helper.GetPayToken(Info),
            source);

        return strToken;
    }

    public void ShowFirstChargeIcon()
    {
        //如果开关关闭
        if (!IOSFunctionConfig.Enabled("activities")) 
        {
            return;
        }
        
        // cmd 100 with source 100 is the query sent for both icon checks; claims use cmd 200, and
        // the popups use source 200.
        string strArguments  = GetArguments(100, 100);
        if (strArguments == string.Empty)
        {
            return;
        }
        CGIManager.RequestCgi(CGIType.Exchange, "/cgi-bin/CommonMobileCGI/HLSJ_FirstBuyDiamond",
                              strArguments, TSDKMessage.UnityToTSDK.GetFirstCharge, TSDKMessage.TSDKToUnity.RspFirstCharge,
                              (X) => {
            Dictionary<string,object> Arguments = (Dictionary<string, object>)Json.Deserialize(X);
            // Unboxing with (long) needs these JSON values to be parsed as whole numbers; a
            // missing key throws from the dictionary indexer.
            long Status = (long)Arguments["Status"];
            long nResult = (long)Arguments["result"];
            // The button appears only when result is 0 and Status is not 3; any other response
            // leaves an existing button as it was.
            if(nResult == 0 && Status != 3)
            {
                m_firstChargeInfo = new FirstChargeInfo();
                m_firstChargeInfo.Status = Convert.ToInt32(Status);
                m_firstChargeInfo.MoneyNum = Convert.ToInt32(Arguments["MoneyNum"]);
                m_firstChargeInfo.BackgroundUrl = (string)Arguments["BackgroundUrl"];
                
                // Each Goods element must be an object with Count and ID, copied into Num and ID
                // of a RewardInfo.
                List<object> Goods = Arguments["Goods"] as List<object>;
                m_firstChargeInfo.Rewards = new List<RewardInfo>();
                for(int i = 0; i < Goods.Count; ++i)
                {
                    Dictionary<string,object> info = Goods[i] as Dictionary<string,object>;
                    RewardInfo rewardInfo = new RewardInfo();
                    rewardInfo.Num = Convert.ToInt32(info["Count"]);
                    rewardInfo.ID = Convert.ToInt32(info["ID"]);
                    m_firstChargeInfo.Rewards.Add(rewardInfo);
                }

                if (m_firstChargeIcon == null)
                {
                    GameObject prefab = Resources.Load("Prefabs/ActUI/ActivitiesBtn") as GameObject;
                    m_firstChargeIcon = NGUITools.AddChild(gameObject, prefab);
                    // Tells the UIGrid to lay out its children again so the new button takes a
                    // slot in the row.
                    gameObject.GetComponent<UIGrid>().repositionNow = true;
                    m_firstChargeIcon.name = m_btnName + m_btnIndex;
                    UIButton button = m_firstChargeIcon.GetComponent<UIButton>();
                    EventDelegate.Add(button.onClick, () =>
                                      {
                        ShowTheFirstCharge();
                    });
                }
                // Runs on every successful response, so a changed IconUrl also updates a button
                // that already exists.
                ImageProvider.Instance.SetRemoteImage(m_firstChargeIcon.GetComponent<UITexture>(), (string)Arguments["IconUrl"]);
                m_firstChargeIcon.GetComponent<UITexture>().MakePixelPerfect();
            }
        });
    }

    /// <summary>
    /// Same flow as the first-charge icon against the card endpoint, but it uses Convert.ToInt32
    /// and hides the offer when Status is 4.
    /// </summary>
    public void ShowWealthManagementCardIcon()
    {
        //如果开关关闭
        if (!IOSFunctionConfig.Enabled("activities")) 
        {
            return;
        }
        
        string strArguments  = GetArguments(100, 100);
        if (strArguments == string.Empty)
        {
            return;
        }
        CGIManager.RequestCgi(CGIType.Exchange, "/cgi-bin/CommonMobileCGI/HLSJ_BuyDiamondActivity",
                              strArguments, TSDKMessage.UnityToTSDK.GetWealthManagementCard, TSDKMessage.TSDKToUnity.RspWealthManagementCard,
                              (X) => {
            Dictionary<string,object> Arguments = (Dictionary<string, object>)Json.Deserialize(X);
            int Status = Convert.ToInt32(Arguments["Status"]);
            int nResult = Convert.ToInt32(Arguments["result"]);
            if(nResult == 0 && Status != 4)
            {
                m_ManagementCardInfo = new WealthManagementCardInfo();
                // Status is read from the response again here, giving the same value as the local
                // check above.
                m_ManagementCardInfo.Status = Convert.ToInt32(Arguments["Status"]);
                m_ManagementCardInfo.RewardNum = Convert.ToInt32(Arguments["RewardNum"]);
                m_ManagementCardInfo.MoneyNum = Convert.ToInt32(Arguments["MoneyNum"]);
                m_ManagementCardInfo.RewardID = Convert.ToInt32(Arguments["RewardID"]);
                m_ManagementCardInfo.BackgroundUrl = (string)Arguments["BackgroundUrl"];
                if (m_wealthManagementCardIcon == null)
                {
                    GameObject prefab = Resources.Load("Prefabs/ActUI/ActivitiesBtn") as GameObject;
                    m_wealthManagementCardIcon = NGUITools.AddChild(gameObject, prefab);
                    gameObject.GetComponent<UIGrid>().repositionNow = true;
                    m_wealthManagementCardIcon.name = m_btnName + (m_btnIndex + 1);
                    UIButton button = m_wealthManagementCardIcon.GetComponent<UIButton>();
                    EventDelegate.Add(button.onClick, () =>
                                      {
                        ShowWealthManagementCard();
                    });
                }
                ImageProvider.Instance.SetRemoteImage(m_wealthManagementCardIcon.GetComponent<UITexture>(), (string)Arguments["IconUrl"]);
                m_wealthManagementCardIcon.GetComponent<UITexture>().MakePixelPerfect();
            }
        });
    }

    /// <summary>
    /// Claims the first-charge reward with cmd 200. On result 0 it removes the button, shows the
    /// MultiReceive overlay for 2.5 seconds, and refreshes whatever each reward's item type
    /// affects. A failed request shows a timeout alert whose confirm action does nothing.
    /// </summary>
    public void GetFirstChargeReward()
    {
        string strArguments  = GetArguments(200, 100);
        if (strArguments == string.Empty)
        {
            return;
        }
        CGIManager.RequestCgi(CGIType.Exchange, "/cgi-bin/CommonMobileCGI/HLSJ_FirstBuyDiamond",
                              strArguments, TSDKMessage.UnityToTSDK.GetFirstCharge, TSDKMessage.TSDKToUnity.RspFirstCharge,
                              (X) =>
        {
            Dictionary<string,object> Arguments = (Dictionary<string, object>)Json.Deserialize(X);
            long nResult = (long)Arguments["result"];
            if(nResult == 0)
            {
                // 隐藏按钮
                if (m_firstChargeIcon != null)
                {
                    // The field is not cleared, but Unity's overloaded == treats a destroyed
                    // object as null, so a later ShowFirstChargeIcon response would create a new
                    // button.
                    NGUITools.Destroy(m_firstChargeIcon);
                    gameObject.GetComponent<UIGrid>().repositionNow = true;
                }
                
                GameObject prefab = Resources.Load("Prefabs/MultiReceive") as GameObject;
                UIRoot root = FindObjectOfType<UIRoot>();
                GameObject obj = NGUITools.AddChild(root.gameObject, prefab);
                MultiReceive Receive = obj.GetComponent<MultiReceive>();
                // Reads the rewards cached by the icon response rather than the claim response.
                Receive.SerIcon(m_firstChargeInfo.Rewards);
                StartCoroutine(Animation_Receive_Destroy(obj,2.5f));

                // The Items[info.ID] lookup throws KeyNotFoundException for a reward ID missing
                // from the bag's item table, which stops the remaining refreshes.
                Dictionary<int, CfgAvailableItem> Items = MyBag.Data.AllAvailableItems();
                // Runs one refresh per reward, so two diamond rewards call GetDiamondNumber twice.
                for (int i = 0; i < m_firstChargeInfo.Rewards.Count ; ++i)
                {
                    RewardInfo info = m_firstChargeInfo.Rewards[i];
                    CfgAvailableItem cfgItem = Items[info.ID];
                    switch (cfgItem.Type)
                    {
                    case Item.Type.Bean:
                        TSDKWrapper.Instance.QueryPlayerMoney(LocalStorage.Uin);
                        break;
                    case Item.Type.Diamond:
                        CGIManager.GetDiamondNumber();
                        break;
                    default:
                        MyBag.Data.Refresh();
                        break;
                    }
                }
            }
        }, () =>
                              {
            Alert.ShowAlert("连接超时，请检查您的网络。", () =>
            {
            }, null);
        });
    }

    /// <summary>
    /// Claims the card reward with cmd 200. On result 0 it shows a single Receive effect for the
    /// cached RewardID and RewardNum, stores the new Status and refreshes the matching balance.
    /// Unlike the first-charge claim it leaves the button in place and never destroys the overlay.
    /// </summary>
    public void GetWealthManagementCardReward()
    {
        string strArguments  = GetArguments(200, 100);
        if (strArguments == string.Empty)
        {
            return;
        }
        CGIManager.RequestCgi(CGIType.Exchange, "/cgi-bin/CommonMobileCGI/HLSJ_BuyDiamondActivity",
                              strArguments, TSDKMessage.UnityToTSDK.GetWealthManagementCard, TSDKMessage.TSDKToUnity.RspWealthManagementCard,
                              (X) =>
        {
            Dictionary<string,object> Arguments = (Dictionary<string, object>)Json.Deserialize(X);
            int Status = Convert.ToInt32(Arguments["Status"]);
            int nResult = Convert.ToInt32(Arguments["result"]);
            if(nResult == 0)
            {
                Dictionary<int, CfgAvailableItem> Items = MyBag.Data.AllAvailableItems();
                // RewardID comes from the earlier icon response, so m_ManagementCardInfo must
                // already be filled.
                CfgAvailableItem cfgItem = Items[m_ManagementCardInfo.RewardID];
                // Bean and Diamond get their own icon and no text. A Tool with a RememberCard gets
                // that icon and its name; other tools get the default icon and a fixed label. Any
                // other type shows its name and switches to a ticket icon only for the four listed
                // Icon values.
                ValviDor.Effect.Receive.IconType iconType = ValviDor.Effect.Receive.IconType.Bean;
                string tipsText = string.Empty;
                switch (cfgItem.Type)
                {
                case Item.Type.Bean:
                    iconType = ValviDor.Effect.Receive.IconType.Bean;
                    tipsText = string.Empty;
                    break;
                case Item.Type.Diamond:
                    iconType = ValviDor.Effect.Receive.IconType.Diamond;
                    tipsText = string.Empty;
                    break;
                case Item.Type.Tool:
                    if (cfgItem.RememberCard != null)
                    {
                        iconType = ValviDor.Effect.Receive.IconType.Tool_RememberCard;
                        tipsText = cfgItem.Name;
                    }
                    else
                    {
                        iconType = ValviDor.Effect.Receive.IconType.Default;
                        tipsText = "游戏道具";
                    }
                    break;
                default:
                    iconType = ValviDor.Effect.Receive.IconType.Default;
                    tipsText = cfgItem.Name;
                    if (cfgItem.Icon != null)
                    {
                        switch (cfgItem.Icon)
                        {
                        case "ticket_qbi":
                            iconType = ValviDor.Effect.Receive.IconType.Ticket_QBi;
                            break;
                        case "ticket_huafei":
                            iconType = ValviDor.Effect.Receive.IconType.Ticket_Huafei;
                            break;
                        case "ticket_shiwu":
                            iconType = ValviDor.Effect.Receive.IconType.Ticket_Shiwu;
                            break;
                        case "ticket_zuanshi":
                            iconType = ValviDor.Effect.Receive.IconType.Ticket_Zuanshi;
                            break;
                        }
                    }
                    break;
                }
                GameObject prefab = Resources.Load("Prefabs/Receive") as GameObject;
                UIRoot root = FindObjectOfType<UIRoot>();
                GameObject obj = NGUITools.AddChild(root.gameObject, prefab);
                ValviDor.Effect.Receive receive = obj.GetComponent<ValviDor.Effect.Receive>();
                receive.SetIcon(iconType);
                receive.SetPrompt(tipsText, m_ManagementCardInfo.RewardNum);
                
                // Updates the cached status so a later ShowWealthManagementCard passes the claim's
                // new Status to the popup.
                m_ManagementCardInfo.Status = Convert.ToInt32(Arguments["Status"]);
                
                // Unlike the first-charge claim, this refreshes once per claim, based on the
                // single reward item.
                switch(cfgItem.Type)
                {
                case Item.Type.Bean:
                    TSDKWrapper.Instance.QueryPlayerMoney(LocalStorage.Uin);
                    break;
                case Item.Type.Diamond:
                    CGIManager.GetDiamondNumber();
                    break;
                default:
                    MyBag.Data.Refresh();
                    break;
                }
            }
        }, () =>
                              {
            Alert.ShowAlert("连接超时，请检查您的网络。", () =>
            {
            }, null);
        });
    }

    /// <summary>
    /// Stores the background URL and opens the RechargeActivity popup with the cached info before
    /// sending a source 200 request with no callbacks. When there is no account info, only the
    /// request is skipped and the popup still shows.
    /// </summary>
    private void ShowTheFirstCharge()
    {
        LocalStorage.ReActivityBgURL = m_firstChargeInfo.BackgroundUrl;
        UIRoot root = FindObjectOfType<UIRoot>();
        
        GameObject _obj = NGUITools.AddChild(root.gameObject, Resources.Load("Prefabs/Popup/RechargeActivity") as GameObject);
        
        _obj.GetComponent<RechargeActivity>().SetInfo(m_firstChargeInfo); 

        string strArguments  = GetArguments(100, 200);
        if (strArguments == string.Empty)
        {
            return;
        }
        CGIManager.RequestCgi(CGIType.Exchange, "/cgi-bin/CommonMobileCGI/HLSJ_FirstBuyDiamond",
                              strArguments, TSDKMessage.UnityToTSDK.GetFirstCharge, TSDKMessage.TSDKToUnity.RspFirstCharge,null,null);
    }

    /// <summary>
    /// Same steps as ShowTheFirstCharge for the card: it sends to the card endpoint, passing the
    /// same message pair the first-charge calls use.
    /// </summary>
    private void ShowWealthManagementCard()
    {
        LocalStorage.ReActivityBgURL = m_ManagementCardInfo.BackgroundUrl;
        UIRoot root = FindObjectOfType<UIRoot>();
        
        GameObject _obj = NGUITools.AddChild(root.gameObject, Resources.Load("Prefabs/Popup/RechargeActivity") as GameObject);
        
        _obj.GetComponent<RechargeActivity>().SetInfo(m_ManagementCardInfo); 
        
        string strArguments  = GetArguments(100, 200);
        if (strArguments == string.Empty)
        {
            return;
        }
        CGIManager.RequestCgi(CGIType.Exchange, "/cgi-bin/CommonMobileCGI/HLSJ_BuyDiamondActivity",
                              strArguments, TSDKMessage.UnityToTSDK.GetFirstCharge, TSDKMessage.TSDKToUnity.RspFirstCharge,null,null);
    }

    /// <summary>
    /// Waits the given seconds, destroys the object and then unloads unused assets. Setting go to
    /// null only clears the coroutine's own copy of the reference.
    /// </summary>
    public IEnumerator Animation_Receive_Destroy(GameObject go, float seconds = 2.0f)
    {
        yield return new WaitForSeconds(seconds);
        Destroy(go);
        go = null;
        Resources.UnloadUnusedAssets();
    }
}

/// <summary>
/// Only Status, MoneyNum, RewardID, RewardNum and BackgroundUrl are filled here, all from the card
/// icon response.
/// </summary>
public class WealthManagementCardInfo
{
    public int Status;                              // 1 购买 2可做任务 3领取 4结束
    
    public int MoneyNum;                            // 花费钻石
    
    public int RewardID;                            // 商品奖励ID
    
    public int RewardNum;                            // 获得的商品数量
    
    public int RewardDays;                          // 连续天数
    
    public string Title;                      // 领取钻石弹出框的标题
    
    public int CurDayIndex;                         // 已经领取天数
    
    public string BackgroundUrl;                    // 活动背景图
}

/// <summary>
/// Filled only when result is 0 and Status is not 3, so a cached instance never holds 3.
/// </summary>
public class FirstChargeInfo
{
    public int Status;              // 是否存在活动  3 不存在 1 存在
    
    public int MoneyNum;            // 钻石数量
    
    public string ThemeSubTitle;    // 没用
    
    public string EntryTitle;       // 没用
    
    public string ThemeTitle;        // 没用
    
    public List<RewardInfo> Rewards;    // 物品列表
    
    public string BackgroundUrl;        // 领取弹框背景
}

/// <summary>
/// One element of the first-charge Goods list; ID is looked up in MyBag's item table when the
/// reward is claimed.
/// </summary>
public class RewardInfo
{
    public int ID;      // 物品ID
    
    public int Num;     // 物品数量
}
