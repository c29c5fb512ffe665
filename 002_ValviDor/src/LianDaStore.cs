/*
 * Shows a timed purchase dialog, built from one prefab, that offers to exchange diamonds for the
 * first coin goods item meeting the current scene's minimum bean amount. Callers open it through
 * ShowLianDaStore or ShowMatchStore, which set the static mode, countdown and callback before the
 * prefab is instantiated so that Awake and Start see them. Awake picks the item, fills the label
 * and wires the confirm button to send the exchange request. Start begins a one-second countdown
 * that runs the callback and destroys the dialog when it expires. The static fields are shared by
 * every instance, so opening a second dialog overwrites the first one's mode, timer and callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class LianDaStore : MonoBehaviour {

	private enum STORE_TYPE
	{
		LIAN_DA,
		MATCH
	}

    private string tips;

    private string goodindex;



    /// <summary>
    /// Shared by the confirm handler, ResultAction and the countdown; in LIAN_DA mode it holds the
    /// cancel action, in MATCH mode the onCallback passed to ShowMatchStore.
    /// </summary>
    static private Action callback;

    /// <summary>
    /// Remaining countdown seconds, read by Awake for the first label text and decremented by
    /// SetTimer; static so the Show methods can set it before the prefab exists.
    /// </summary>
    private static uint sec = 10;

	private static STORE_TYPE StoreType;

	/// <summary>
	/// Set only by ShowMatchStore, so DestroyMatchStore can remove that dialog from outside.
	/// </summary>
	private static GameObject MatchStore;

    // Use this for initialization
    void Awake () {
        try
        {
			StorePlatformConfig config = ConfigProvider.Instance.GetConfig<StoreConfig>().Config;

			IEnumerable<GoodsItem> Items = config.GetActiveItemSet("coin");

			GoodsItem goods = null;

			IOSPrivateConfig iOSConfig = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
			int minCoin = 0;
			// If the stored scene id has no entry, the MinBean of scene 10243 is used instead; if
			// that lookup also returns null, the exception is caught and logged below.
			SceneDetailItem sceneDetail = iOSConfig.GetScene(LocalStorage.SceneId);
			if (sceneDetail == null)
			{
				minCoin = iOSConfig.GetScene(10243u).MinBean;
			}
			else
			{
				minCoin = sceneDetail.MinBean;
			}
            // Items are scanned in set order and the first whose Number is at least minCoin is
            // chosen. If none qualifies, or loading throws, tips and goodindex stay null and the
            // label shows only the countdown.
            foreach (GoodsItem item in Items)
            {
                goods = item;
                if (int.Parse(item.Number) >= minCoin)
                {

                    tips = "豆子不足，赶紧使用" + item.Price + "钻石兑换\n"
                        + NumberToString(item.Number) + "豆子继续挑战吧！";
					
					goodindex = goods.GoodIndex;
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Log("StoreConfig load fail! :{0}", ex.Message);
        }
        Logger.Log("LianDaStore itemData.GoodIndex = %d" + goodindex);


        this.gameObject.transform.Find("AlertBox/TitleAndInfo").GetComponent<UILabel>().text = tips+"[c35588]【" + sec + "秒】[-]";
        
        UIButton confirm = this.gameObject.transform.Find("AlertBox/ConfirmButton").gameObject.GetComponent<UIButton>();
        UIPlayAnimation ConfirmAnim = confirm.transform.GetComponent<UIPlayAnimation>();
        ConfirmAnim.onFinished.Add(
            new EventDelegate(
                delegate()
                {
                    Apollo.ApolloAccountInfo account =
                                            LoginManager.GetAccountInfo();

                   
                    // Without account info no request is sent and the dialog stays open.
                    if(null == account)
	                {
		                return;
	                }
                    
                    string data = string.Format("openkey={0}&pfkey={1}&pf={2}&paytoken={3}&goodsindex={4}&buycount={5}", 
                        
                        account.GetToken(Apollo.ApolloTokenType.Access).Value,
                            account.PfKey,
                            account.Pf, 
                            Helper.GetPayToken(account), 
                            goodindex, 
                            1);

                    // The request is asynchronous, so the lines after this call run at once: in
                    // MATCH mode the callback fires and the dialog is destroyed before any
                    // response or timeout handler runs.
                    CGIManager.RequestCgi(CGIType.Exchange, "/cgi-bin/CommonMobileCGI/MobilePay_BuyItemByDiamond", data,
                            TSDKMessage.UnityToTSDK.ExchangeItem,
                            TSDKMessage.TSDKToUnity.RspExchangeItem, 
                            (obj) => 
                            {
                                    Dictionary<string, object> dictionary =
                                        (Dictionary<string, object>)
                                            Json.Deserialize(obj);

                                    // Only a ret of zero updates the local coin and diamond
                                    // balances, from the leftbean and leftdiamond fields.
                                    long retCode = (long)dictionary["ret"];
                                    if(retCode == 0)
                                    {
                                            LocalStorage.Coin = (long)dictionary["leftbean"];
                                            LocalStorage.Diamond = (long)dictionary["leftdiamond"];
                                    }

                                    string message = GetExchangeItemErrorString(retCode);
                                    // These four codes share two messages in
                                    // GetExchangeItemErrorString; only their alert runs
                                    // ResultAction, while every other code closes the alert with
                                    // an empty action.
                                    if (retCode == 501004 || retCode == 501018 
                                        || retCode == 1004 || retCode == 1018 )
                                    {
                                    
                                        Alert.ShowAlert(message, ResultAction, null, AlertType.NORMAL);
                                    }
                                    else
                                    {
                                        Alert.ShowAlert(message, ()=>{}, null, AlertType.NORMAL);
                                    }
                                

                            }, delegate()
                            {
                                    Alert.ShowAlert("连接超时，请检查您的网络。", delegate()
                                    {                                    
                                        
                                    },null, AlertType.NORMAL);
                                    
                            });
					if (StoreType == STORE_TYPE.MATCH) {
						callback();
					}
                    Destroy(this.gameObject);
                })
            );
    }

    private void ResultAction()
    { 
        // In MATCH mode the callback already ran when the request was sent, so it is not called
        // again here.
        if(StoreType == STORE_TYPE.LIAN_DA)
        {    
            callback();    
        }
        
    }

    void Start () {
        // First tick after one second, then one each second until the object is destroyed.
        InvokeRepeating("SetTimer", 1, 1);
        
    }

	/// <summary>
	/// Mode and sec are set before AddChild because instantiating the prefab runs Awake, which
	/// reads them. The cancel handler calls onCancel and destroys only this dialog.
	/// </summary>
	public static void ShowLianDaStore(Action onCancel){
        StoreType = STORE_TYPE.LIAN_DA;
        sec=10;
        
        UIRoot uiRoot = GameObject.FindObjectOfType<UIRoot>();
        GameObject obj = UnityEngine.Resources.Load("Prefabs/Game/LianDaStore") as GameObject;
        GameObject LianDaStore = NGUITools.AddChild(uiRoot.transform.gameObject, obj);
        
        callback = onCancel;

        UIButton cancel = LianDaStore.transform.Find("AlertBox/CancelButton").gameObject.GetComponent<UIButton>();
        UIPlayAnimation CancelAnim = cancel.transform.GetComponent<UIPlayAnimation>();
        
        CancelAnim.onFinished.Add(
            new EventDelegate(
                delegate()
                {
                    onCancel();
                    Destroy(LianDaStore);
                    LianDaStore = null;
                })
            );

    }

	/// <summary>
	/// Cancelling calls onCallback, then onCancel, then destroys the dialog held in MatchStore.
	/// </summary>
	public static void ShowMatchStore(Action onCallback, Action onCancel, int iSecondsLimitToBuyBean){
        StoreType = STORE_TYPE.MATCH;
        sec = (uint)iSecondsLimitToBuyBean;
		callback = onCallback;
        UIRoot uiRoot = GameObject.FindObjectOfType<UIRoot>();
		GameObject obj = UnityEngine.Resources.Load("Prefabs/Game/LianDaStore") as GameObject;
		MatchStore = NGUITools.AddChild(uiRoot.gameObject, obj);

        UIButton cancel = MatchStore.transform.FindChild("AlertBox/CancelButton").gameObject.GetComponent<UIButton>();
        UIPlayAnimation CancelAnim = cancel.transform.GetComponent<UIPlayAnimation>();

        CancelAnim.onFinished.Add(
            new EventDelegate(
                delegate()
                {
                    onCallback();
					onCancel();
                    Destroy(MatchStore);
                })
            );
	}

	public static void DestroyMatchStore()
	{
		// Unity's overloaded null check also treats an already destroyed object as null, so a
		// repeated call does nothing.
		if (null != MatchStore) {
			Destroy (MatchStore);
		}
	}
	/// <summary>
	/// Codes 1004 and 501004 map to one message, as do 1018 and 501018; any unlisted code gets the
	/// default text.
	/// </summary>
	public string GetExchangeItemErrorString(long code)
	{
        switch(code)
        {
            case 0:
                return "购买成功";
            case 200:
                return "该商品不存在";
            case 204:
                return "已经够多啦，口袋撑满啦";
            case 205:
                return "无法获取VIP等级";
            case 1004:
            case 501004:
                return "余额不足，快去充值吧";
            case 1018:
            case 501018:
		        return "网络出了点小问题，请重新登录一下试试看";
            case 301:
                return "您还不能够买它哦";
            default:
                return "系统有些忙，请稍后再试";
        }
	}



    /// <summary>
    /// Values of 10000 or more are shown in units of ten thousand with at most one decimal: 25000
    /// gives 2.5, 10000 gives 1, 123456 gives 12.3, each followed by the suffix. Non-numeric input
    /// throws.
    /// </summary>
    private string NumberToString(string val)
    {
        int number = int.Parse(val);
        if (number >= 10000)
        {
            return (number / 10000.0).ToString("#.#") + "万";
        }
        else
        {
            return number.ToString();
        }

    }

	/// <summary>
	/// With sec at 10 the ticks show 9 down to 0 over ten seconds; the eleventh tick, finding sec
	/// already 0, runs the callback and destroys the dialog.
	/// </summary>
	private void SetTimer () {



        if(sec!=0)
			{
			    sec--;
			}
			else
			{
				callback();
            	Destroy(this.gameObject);
			}
		// Destroy takes effect at the end of the frame, so the object still exists when this runs
		// after expiry.
		this.gameObject.transform.Find("AlertBox/TitleAndInfo").GetComponent<UILabel>().text = tips+"[c35588]【" + sec + "秒】[-]";
	}
    public void Close()
    {
    }
}
