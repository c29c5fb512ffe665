/*
 * Fills the three offer slots of a purchase panel from the locally stored config, and lets the
 * player trade diamonds for beans through each slot. Awake caches the slot transforms. Start
 * either fills the slots or destroys the panel when no config is stored. OnEnable subscribes Start
 * to the config-changed event, so the slots are refilled whenever the config is replaced. A buy
 * click asks for confirmation, checks the local diamond count, then sends a CGI request. Its JSON
 * reply updates the stored beans and diamonds and requests a fresh config.
 */
using System.Collections.Generic;
using UnityEngine;

public class BrokeShop : MonoBehaviour
{
    Transform m_transform;

    /// <summary>
    /// Slots are found by child name "douzi0" to "douzi2", and config items are mapped to them by
    /// array position.
    /// </summary>
    Transform[] brokeShopItem = new Transform[3];

    void Awake()
    {
        m_transform = transform;
        for (int i = 0; i < brokeShopItem.Length; i++)
        {
            brokeShopItem[i] = m_transform.FindChild("douzi" + i);
        }
    }

    void Start()
    {
        // When the config or its item set is missing, the panel removes itself instead of showing
        // empty slots.
        if (LocalStorage.LocalBrokeShopConfig != null
            && LocalStorage.LocalBrokeShopConfig.BrokeShopSet != null)
        {
            BrokeShopDataToUI();
        }
        else
        {
            DestroyBrokeShop();
        }
    }

    private void BrokeShopDataToUI()
    {
        BrokeShopItem[] brokeShopSet = LocalStorage.LocalBrokeShopConfig.BrokeShopSet;
        for (int i = 0; brokeShopSet != null && i < brokeShopSet.Length; i++)
        {
            // A per-iteration copy of i, so each click delegate captures its own item and not the
            // loop variable's final value.
            int index = i;
            brokeShopItem[i].FindChild("Label").GetComponent<UILabel>().text = Store.NumberToString(brokeShopSet[index].productNum) + "豆子";
            brokeShopItem[i].FindChild("yuanJia").GetComponent<UILabel>().text = string.Format("[s]原价：{0}[/s]", brokeShopSet[index].originalPrice);
            brokeShopItem[i].FindChild("btnBuy/Price").GetComponent<UILabel>().text = brokeShopSet[index].price;
            // EventDelegate.Set replaces any earlier handler, so refilling after a config change
            // does not stack several purchase calls on one button.
            EventDelegate.Set(brokeShopItem[i].FindChild("btnBuy").GetComponent<UIButton>().onClick, delegate
            {
                ExchangeItem(brokeShopSet[index]);
            });
        }
    }

    /// <summary>
    /// 提示用户确认兑换
    /// </summary>
    /// <param name="itemData"></param>
    private void ExchangeItem(BrokeShopItem itemData)
    {
        string numTips = "你想以[c35588]" + itemData.price + "[-]钻石兑换" + Store.NumberToString(itemData.productNum) + "欢乐豆？";

        Alert.ShowAlert(numTips, delegate
        {
            CheckExchangeItem(itemData);
             
        }, delegate
        {

        }, AlertType.NORMAL);
    }

    private void CheckExchangeItem(BrokeShopItem itemData)
    {
        // A null diamond count skips the local check and leaves the decision to the server. The
        // price string is parsed as a long for the comparison, so "30" against 20 diamonds opens
        // the recharge prompt.
        if (LocalStorage.Diamond != null && (long)LocalStorage.Diamond < long.Parse(itemData.price))
        {
            Alert.ShowAlert("钻石不足了，立即去补充一些？", delegate
            {
                StoreNew.ShowStore(1);
                DestroyBrokeShop();
            }, delegate
            {

            }, AlertType.NORMAL);
            return;
        }
        Apollo.ApolloAccountInfo accInfo = LoginManager.GetAccountInfo();
        // Builds the query string from the account's access token, pf key, pf and pay token. The
        // buy count and two other fields are fixed at 1, 1 and 2, and the item's price and product
        // count are sent as diamondnum and goodsnum.
        string args = string.Format(
               "openkey={0}&pfkey={1}&pf={2}&paytoken={3}&goodsindex={4}&buycount={5}&precisemarketing={6}&customizeconfigid={7}&diamondnum={8}&goodsnum={9}",
               accInfo.GetToken(Apollo.ApolloTokenType.Access).Value,
               accInfo.PfKey,
               accInfo.Pf,
               Helper.GetPayToken(accInfo),
               itemData.productID, 1, 1, 2, itemData.price, itemData.productNum);

        CGIManager.RequestCgi(
            CGIType.Exchange,
            "/cgi-bin/CommonMobileCGI/MobilePay_BuyItemByDiamond",
            args,
            TSDKMessage.UnityToTSDK.ExchangeItem,
            TSDKMessage.TSDKToUnity.RspExchangeItem,
            delegate(string jsonString)
            {
                Dictionary<string, object> data = (Dictionary<string, object>)MiniJSON.Json.Deserialize(jsonString);
                // MiniJSON returns integers as long, which is why "ret", "leftbean" and
                // "leftdiamond" are cast to long.
                long errorCode = (long)data["ret"];
                if (errorCode == 0)
                {
                    Alert.ShowAlert("购买成功", delegate
                       {
                           //成功后啥也不做
                       }, null, AlertType.NORMAL);
                    // Balances are taken from the server reply rather than computed locally.
                    // Re-requesting the config then fires the changed event, which reruns Start to
                    // rebuild the slots.
                    LocalStorage.Coin = (long)data["leftbean"];
                    LocalStorage.Diamond = (long)data["leftdiamond"];
                    TSDKWrapper.Instance.RequestBrokeShopConfig(true);
                }
                else if (errorCode == 501018 || errorCode == 1018)
                {
                    Alert.ShowLoginTokenExpiredAlert();
                }else if(errorCode == 501004 || errorCode == 1004)
                {
                   
                    Alert.ShowAlert("余额不足，快去充值吧", delegate
                       {
                           StoreNew.ShowStore(1);
                           DestroyBrokeShop();
                       }, delegate
                       {

                       }, AlertType.NORMAL);
                }
                else
                {
                    Alert.ShowAlert(GetExchangeItemErrorString(errorCode), delegate
                    {
                    }, null, AlertType.NORMAL);
                }
            },
            delegate
            {
                // The second delegate runs when the request fails or times out, and shows a
                // network message only.
                Alert.ShowAlert("连接超时，请检查您的网络。", delegate
                {
                }, null, AlertType.NORMAL);
            });
    }

   /// <summary>
   /// Returns early when the device has no network. Otherwise it starts a payment for the item's
   /// Number and refreshes the diamond count in the payment callback.
   /// </summary>
   public void GetDiamond(GoodsItem itemData)
   {
       if (Application.internetReachability == NetworkReachability.NotReachable)
       {
           Alert.ShowAlert("连接失败，请检查您的网络", delegate
           {
               return;
           }, null, AlertType.NORMAL);
           return;
       }

       PayWrapper.Instance.GetDiamond(itemData.Number, delegate
       {
           //充值后的回调
           CGIManager.GetDiamondNumber(null);
       });
   }

   void OnDisable()
   {
       // Matches the subscription in OnEnable, so a disabled or destroyed panel is not refilled by
       // later config changes.
       LocalStorage.LocalBrokeShopConfigChanged -= Start;
   }

   void OnEnable()
   {
       LocalStorage.LocalBrokeShopConfigChanged += Start;
   }

    public void DestroyBrokeShop() {
        Destroy(this.gameObject);        
    }

    /// <summary>
    /// Codes 201 to 203 break out of the switch, and like any unlisted code they return the generic
    /// busy message.
    /// </summary>
    public string GetExchangeItemErrorString(long code)
    {
        switch (code)
        {
            case 200:
                return "该商品不存在";
            case 201:
            case 202:
            case 203:
                break;
            case 204:
                return "已经够多啦，口袋撑满啦";
            case 205:
                return "无法获取VIP等级";
            case 0:
                return "购买成功";
            case 1004:
                return "余额不足，快去充值吧";
            case 1018:
                return "网络出了点小问题，请重新登录一下试试看";
            case 301:
                return "您还不能够买它哦";
            case 501004:
                return "余额不足，快去充值吧";
            case 501018:
                return "网络出了点小问题，请重新登录一下试试看";
        }
        return "系统有些忙，请稍后再试";
    }

}
