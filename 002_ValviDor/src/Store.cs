/*
 * Builds and runs a store popup from config. Awake fills the coin, diamond and tools grids with
 * copies of one item prefab, sets the diamond banner and shows the balances. Each buy button
 * either starts a diamond top-up through PayWrapper, or opens a confirm dialog that sends a CGI
 * request and stores the new balances from the JSON reply. OnEnable and OnDisable hook
 * LocalStorage events, so balances redraw and items are rebuilt when the broke-shop config
 * changes. ShowStore adds a single instance under UIRoot and picks a tab, and Close slides it away
 * and destroys it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Store : MonoBehaviour
{

	/// <summary>
	/// NORMAL_SHOP is 1 and BROKE_SHOP is implicitly 2. After a successful purchase,
	/// CheckExchangeItem requests the broke-shop config again only for BROKE_SHOP.
	/// </summary>
	public enum StoreType
	{
		NORMAL_SHOP = 1,
		BROKE_SHOP,
	}

	/// <summary>
	/// Of these values, only BuyTools is raised here, from a successful tools purchase.
	/// </summary>
	public enum StoreMessage
	{
		BuyTools,
		End
	}

	// event for store open client message
	public event System.Action<StoreMessage> OnStoreMessage = delegate {};

	/// <summary>
	/// These are the parent grids for the three tabs. SetItems picks one by the item's Type, and
	/// UISelectTab shows only the grid whose tab is on.
	/// </summary>
	public GameObject coinGrid;
	public GameObject diamondGrid;
	public GameObject toolsGrid;
	/// <summary>
	/// This prefab is cloned once per goods item, and its children are looked up by path (Icon,
	/// Name, Number, More Tag/Description, Buy Button/..., Special Tag), so renaming one breaks
	/// SetItems.
	/// </summary>
	public GameObject goodItemPrefeb;

	public UILabel coinLabel;
	public UILabel diamondLabel;

	public UIToggle coinTab;
	public UIToggle diamondTab;
	public UIToggle toolsTab;

	public UITexture diamondPicture;

	/// <summary>
	/// SetItems runs before the Reposition calls so the new children are laid out. A click on the
	/// banner calls GetDiamond(null), which passes no amount.
	/// </summary>
	void Awake ()
	{
		SetItems ();

		var diamondPictureUrl = ConfigProvider.Instance.GetConfig<StoreConfig>().Config.DiamondPicture;

		diamondPicture.gameObject.SetActive(true);
		diamondPicture.GetComponent <UIButton> ().onClick.Add (new EventDelegate (delegate {
			GetDiamond (null);
		}));
	
		// An empty configured URL falls back to the bundled local image.
		if (string.IsNullOrEmpty (diamondPictureUrl)) {
			ImageProvider.Instance.SetLocalImage(diamondPicture,"hlsj_shop.png");
		} else {
			ImageProvider.Instance.SetRemoteImage(diamondPicture, diamondPictureUrl);
		}

		coinGrid.GetComponent <UIGrid> ().Reposition ();
		diamondGrid.GetComponent <UIGrid> ().Reposition ();
		toolsGrid.GetComponent <UIGrid> ().Reposition ();

		FlushCoinAndDiamond ();
	}

	/// <summary>
	/// SetItems can run again from LocalBrokeShopConfigChanged. Children are named by GoodIndex and
	/// reused on later runs, so items are not duplicated, and the tags are switched off before
	/// being set.
	/// </summary>
	private void SetItems()
	{
		var storeConfig = ConfigProvider.Instance.GetConfig<StoreConfig> ().Config;
		var iosPrivateConfig = ConfigProvider.Instance.GetConfig<IOSPrivateConfig> ();

		Logger.Log ("Good items set begin");
		
		var activeItemSet = storeConfig.GetActiveItemSet("all");
		
		foreach (var goodsItem in activeItemSet) {
			// The item is copied into a local so each button's closure keeps its own item.
			var itemData = goodsItem;

			GameObject parent;
			switch (itemData.Type) {
			case "diamond":
				parent = diamondGrid;
				break;
			case "coin":
				parent = coinGrid;
				break;
			case "tools":
				parent = toolsGrid;
				break;
			default:
				// Any type outside diamond, coin and tools is skipped, and the items after it in
				// the set are still built.
				continue;
			}

			GameObject storeItem = null;
			if(parent.transform.FindChild(itemData.GoodIndex) == null){
				storeItem = NGUITools.AddChild(parent, goodItemPrefeb);
				storeItem.name = itemData.GoodIndex;
			}
			else{
				storeItem = parent.transform.FindChild(itemData.GoodIndex).gameObject;
			}

			//商品图片
			if(itemData.Image.StartsWith("http://")){
				ImageProvider.Instance.SetRemoteImage(storeItem.transform.Find("Icon").GetComponent<UITexture>(), itemData.Image);
			}else{
				ImageProvider.Instance.SetLocalImage(storeItem.transform.Find("Icon").GetComponent<UITexture>(), itemData.Image);
			}
			//超值优惠
			storeItem.transform.Find("More Tag").gameObject.SetActive(false);
			// For example, a Proportion of "20" shows "多送20%". An empty Proportion leaves the tag
			// hidden.
			if(itemData.Proportion != string.Empty){
				storeItem.transform.Find("More Tag").gameObject.SetActive(true);               
				storeItem.transform.FindChild ("More Tag/Description").GetComponent<UILabel>().text = "多送" + itemData.Proportion +"%";
			}
			//商品数量确认
			if (itemData.Type == "tools") {
				// Tools show their name label instead of a number.
				storeItem.transform.Find ("Name").gameObject.SetActive (true);
				storeItem.transform.Find ("Number").gameObject.SetActive (false);
				storeItem.transform.Find ("Name").GetComponent<UILabel> ().fontSize = 24;
			} else {
				// For example, a Number of "25000" is shown as "2.5万".
				storeItem.transform.Find ("Number").GetComponent<UILabel> ().text = NumberToString (itemData.Number);
			}
			//支付方式确认
			if(itemData.Type == "diamond"){
				// Diamond items are paid in RMB, while coin and tools items are paid in diamonds,
				// unless the tools item uses happydou (see below).
				storeItem.transform.Find ("Buy Button/RMB Tag").gameObject.SetActive (true);
			}
			else if(itemData.Type == "coin" || itemData.Type == "tools") {
				storeItem.transform.Find ("Buy Button/Diamond Tag").gameObject.SetActive (true);
			}
			if(itemData.Type == "tools" && itemData.PayType == "happydou"){
				storeItem.transform.Find ("Buy Button/Diamond Tag").gameObject.SetActive(false);
				storeItem.transform.Find ("Buy Button/HappyDou Tag").gameObject.SetActive(true);
			}
			//商品价格
			storeItem.transform.Find ("Buy Button/Price").GetComponent<UILabel> ().text = itemData.Price;

			Logger.Log ("Good item surface init end");

			var button = storeItem.transform.Find ("Buy Button");
			// The button's drag is pointed at the grid's scroll view, so dragging on a button
			// still scrolls the list.
			button.GetComponent<UIDragScrollView> ().scrollView = parent.GetComponent<UIScrollView> ();

			if (itemData.Type == "diamond") {
				// EventDelegate.Set replaces any earlier handler, so running SetItems again does
				// not stack clicks.
				EventDelegate.Set (button.GetComponent <UIButton> ().onClick, delegate {
					GetDiamond (itemData);
				});
			} else if(itemData.Type == "tools") {
				EventDelegate.Set(button.GetComponent <UIButton>().onClick, delegate {
					string uri;
					// Happydou tools go to the bean endpoint, and all other tools go to the
					// diamond endpoint.
					if(itemData.PayType == "happydou"){
						uri = "/cgi-bin/CommonMobileCGI" + "/MobilePay_BuyItemByBean";
					}else{
						uri = "/cgi-bin/CommonMobileCGI" + "/MobilePay_BuyItemByDiamond";
					}

					// Without account info, only the token-expired alert is shown and no request
					// is sent.
					var info = LoginManager.GetAccountInfo();
					if (info == null) {
						Alert.ShowLoginTokenExpiredAlert();
					} else {
						var sb = string.Format("openkey={0}&pfkey={1}&pf={2}&paytoken={3}&goodsindex={4}&buycount={5}",
						                       info.GetToken(Apollo.ApolloTokenType.Access).Value, info.PfKey, info.Pf,Helper.GetPayToken(info),
						                       itemData.GoodIndex, 1);
						// itemData.Number is passed as toolsName and appears in the confirmation
						// text.
						ExchangeItemTools (uri, sb, itemData.Price, itemData.Number, itemData.PayType);
					} 
				});
			}else{
				EventDelegate.Set(button.GetComponent <UIButton>().onClick, delegate {
					var info = LoginManager.GetAccountInfo();
					if (info == null) {
						Alert.ShowLoginTokenExpiredAlert();
					} else {
						var sb = string.Format("openkey={0}&pfkey={1}&pf={2}&paytoken={3}&goodsindex={4}&buycount={5}",
						                       info.GetToken(Apollo.ApolloTokenType.Access).Value, info.PfKey, info.Pf,Helper.GetPayToken(info),
						                       itemData.GoodIndex, 1);
						ExchangeItem (StoreType.NORMAL_SHOP, sb, itemData.Price, itemData.Number);
					}
				});
			}

			Logger.Log ("Good item button init end");
			// The special tag is reset and then shown only when a Flag is set, and the Flag is
			// used as the sprite name.
			storeItem.transform.Find ("Special Tag").gameObject.SetActive (false);
			if (!string.IsNullOrEmpty (itemData.Flag)) {
				var specialTag = storeItem.transform.Find ("Special Tag");
				specialTag.gameObject.SetActive (true);
				specialTag.GetComponent<UISprite> ().spriteName = itemData.Flag;
			}
			
			storeItem.SetActive (true);


			//破产礼包
			if (iosPrivateConfig.NormalShopEnabled == "1" && itemData.Type != "diamond" && LocalStorage.LocalBrokeShopConfig != null) {

				// This runs only when NormalShopEnabled is "1", the item is not a diamond item and
				// a broke-shop config exists. An entry matches when its productNum equals the
				// item's Number, and a match overwrites the tag, the price and the click handler.
				// If several entries match, the last one wins.
				var brokeShopSet = LocalStorage.LocalBrokeShopConfig.BrokeShopSet;

				for(int i=0; brokeShopSet != null && i < brokeShopSet.Length; i++ ){
					// The index is copied so each closure reads its own entry.
					var idx = i;

					if(brokeShopSet[idx].productNum == itemData.Number){
						storeItem.transform.Find ("More Tag").gameObject.SetActive(true);               
						storeItem.transform.FindChild ("More Tag/Description").GetComponent<UILabel>().text = brokeShopSet[idx].discount;
						storeItem.transform.Find ("Buy Button/Price").GetComponent<UILabel>().text = brokeShopSet[idx].price;

						EventDelegate.Set(button.GetComponent <UIButton>().onClick, delegate {
							var info = LoginManager.GetAccountInfo();
							if (info == null) {
								Alert.ShowLoginTokenExpiredAlert();
							} else {
								// This differs from the normal request: goodsindex is the entry's
								// productID, and the extra fields carry the entry's price and
								// productNum.
								var sb = string.Format("openkey={0}&pfkey={1}&pf={2}&paytoken={3}&goodsindex={4}&buycount={5}&precisemarketing=1&customizeconfigid=2&diamondnum={6}&goodsnum={7}",
								                       info.GetToken(Apollo.ApolloTokenType.Access).Value, info.PfKey, info.Pf,Helper.GetPayToken(info),
								                       brokeShopSet[idx].productID, 1, brokeShopSet[idx].price, brokeShopSet[idx].productNum);

								ExchangeItem (StoreType.BROKE_SHOP, sb, brokeShopSet[idx].price, brokeShopSet[idx].productNum);
							}
						});
					}

				}
			}
			Logger.Log("Good item broke shop function init end");

		}

		Logger.Log ("All good items ready");
	}
	
	/// <summary>
	/// Unsubscribing here stops LocalStorage events from reaching a disabled or destroyed store.
	/// </summary>
	private void OnDisable ()
	{		
		LocalStorage.DiamondChanged -= FlushCoinAndDiamond;
		LocalStorage.CoinChanged -= FlushCoinAndDiamond;
		LocalStorage.LocalBrokeShopConfigChanged -= SetItems;
	}
	
	private void OnEnable ()
	{		
		LocalStorage.DiamondChanged += FlushCoinAndDiamond;
		LocalStorage.CoinChanged += FlushCoinAndDiamond;
		LocalStorage.LocalBrokeShopConfigChanged += SetItems;
	}
	
	/// <summary>
	/// Returns early if a child named "Store" already exists, which keeps a single instance. If the
	/// prefab fails to load, nothing is shown.
	/// </summary>
	public static void ShowStore (int tabIndex)
	{
		var root = UIRoot.FindObjectOfType <UIRoot> ();
		if (root.transform.Find ("Store") != null)
				return;
		GameObject prefab = (GameObject)Resources.Load ("Prefabs/Store");
		if (prefab) {
			GameObject store = NGUITools.AddChild (root.transform.gameObject, prefab);
			store.name = "Store";
			store.GetComponent <Store> ().SelectTab (tabIndex);
		}
	}
	
	public void ShowMyBag ()
	{
		MyBag.MyBagPopup.Show (MyBag.MyBagPopup.TabType.GameTool);
	}
	
	/// <summary>
	/// The toggle argument is ignored, and all three grids are synced from the tab values. The
	/// banner shows only on the diamond tab.
	/// </summary>
	public void UISelectTab (UIToggle toggle)
	{
		coinGrid.SetActive (coinTab.value);
		diamondGrid.SetActive (diamondTab.value);
		toolsGrid.SetActive (toolsTab.value);
		diamondPicture.gameObject.SetActive (diamondTab.value);
	}
	
	/// <summary>
	/// 0 is coin, 1 is diamond and 2 is tools. Any other value turns all three tabs off.
	/// </summary>
	public void SelectTab (int value)
	{
		coinTab.value = value == 0;
		diamondTab.value = value == 1;
		toolsTab.value = value == 2;
	}
	
	public void FlushCoinAndDiamond ()
	{
		coinLabel.text = LocalStorage.CoinString;
		diamondLabel.text = LocalStorage.DiamondString;
	}
	
	/// <summary>
	/// The panel tweens from y 0 to 1400 and is destroyed when the tween finishes.
	/// </summary>
	public void Close ()
	{
		transform.Find ("Mask").GetComponent <Animator> ().enabled = true;
		var p = gameObject.GetComponent <TweenPosition> ();
		p.from.y = 0;
		p.to.y = 1400;
		p.ResetToBeginning ();
		EventDelegate.Add (p.onFinished, delegate {
			Destroy (gameObject);
		});
		p.PlayForward ();
	}


	/// <summary>
	/// int.Parse throws on non-numeric input. Values of 10000 or more are shown in 万 with at most
	/// one decimal: 15000 becomes "1.5万", 20000 becomes "2万", and 9999 stays "9999".
	/// </summary>
	public static string NumberToString (string val)
	{
		int num = int.Parse (val);
		return num >= 10000 ? (num / 10000.0).ToString ("#.#") + "万" : num.ToString ();
	}

	/// <summary>
	/// With no network, only an alert is shown. Otherwise the loading layer stays up until
	/// PayWrapper's callback refreshes the diamond count and hides it.
	/// </summary>
	public void GetDiamond (GoodsItem itemData)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			Alert.ShowAlert ("连接失败，请检查您的网络", delegate {
			}, null, AlertType.NORMAL);
			return;
		}

		SetLoadingLayerEnabled (true);
		PayWrapper.Instance.GetDiamond (itemData == null ? null : itemData.Number, () => {
			CGIManager.GetDiamondNumber (null);
			SetLoadingLayerEnabled (false);
		});
	}

	public void SetLoadingLayerEnabled (bool enabled)
	{
		transform.Find ("Loading Layer").gameObject.SetActive (enabled);
	}

    /// <summary>
    /// The confirm dialog offers price diamonds for number beans, and cancel does nothing. The
    /// actual check is done in CheckExchangeItem.
    /// </summary>
    public void ExchangeItem (StoreType storeType, string arguments, string price, string number)
    {        
        string content = "你想以[c35588]" + price + "[-]钻石兑换" + NumberToString (number) + "欢乐豆？";
		Alert.ShowAlert (content, delegate {			
			CheckExchangeItem (storeType, arguments, price);
		}, delegate {
		}, AlertType.NORMAL);
	}

	/// <summary>
	/// arguments1 is the CGI path and arguments2 is the query string. payType chooses whether the
	/// text names beans or diamonds.
	/// </summary>
	public void ExchangeItemTools(string arguments1, string arguments2, string price, string toolsName, string payType){
		string content;
		string payWay;
		if (payType == "happydou") {
			payWay = "欢乐豆";
		} else {
			payWay = "钻石";
		}
		content = "你想以[c35588]" + price + "[-]" + payWay + "购买" + toolsName + "?";
		Alert.ShowAlert(content, delegate { 
			CheckExchangeItemTools(arguments1, arguments2, price, payType); 
		}, delegate {
		}, AlertType.NORMAL);
	}

	/// <summary>
	/// The local balance check runs only when Diamond has a value. An unknown balance goes straight
	/// to the server, which can still answer 1004 or 501004.
	/// </summary>
	private void CheckExchangeItem (StoreType storeType, string arguments, string price)
	{
		if (LocalStorage.Diamond.HasValue) {
				if(LocalStorage.Diamond.Value < long.Parse (price)){
				Alert.ShowAlert ("钻石不足了，立即去补充一些？", delegate {
						SelectTab(1);	
				},delegate {
				}, AlertType.NORMAL);
				return;
			}
		}
        // The reply is JSON with a numeric "ret". On 0, both balances are stored from leftbean and
        // leftdiamond.
        CGIManager.RequestCgi(CGIType.Exchange, "/cgi-bin/CommonMobileCGI/MobilePay_BuyItemByDiamond", arguments, TSDKMessage.UnityToTSDK.ExchangeItem, TSDKMessage.TSDKToUnity.RspExchangeItem,
			x => {
				var dict = (Dictionary <string, object>)MiniJSON.Json .Deserialize(x);
				var ret = (long)dict["ret"];
				if (ret == 0) {
					Alert.ShowAlert ("购买成功", delegate {
					}, null, AlertType.NORMAL);
					LocalStorage.Coin = (long)dict["leftbean"];
					LocalStorage.Diamond = (long)dict["leftdiamond"];

					if(storeType == StoreType.BROKE_SHOP){
						TSDKWrapper.Instance.RequestBrokeShopConfig(true);
					}

		        } else if (ret == 501018 || ret == 1018) {
		                        // Codes 501018 and 1018 mean the login token expired. Codes 501004
		                        // and 1004 mean a low balance and lead to the diamond tab. Any
		                        // other code gets its text from GetExchangeItemErrorString.
		                        Alert.ShowLoginTokenExpiredAlert ();
		        } else if (ret == 501004 || ret == 1004) {
					Alert.ShowAlert ("余额不足，快去充值吧", delegate {
						SelectTab(1);
					}, delegate {
						}, AlertType.NORMAL);
		        } else {
					Alert.ShowAlert (GetExchangeItemErrorString (ret), delegate {
					}, null, AlertType.NORMAL);
		        }
		}, delegate {
				// The failure callback is treated as a timeout.
				Alert.ShowAlert ("连接超时，请检查您的网络。", delegate {
				}, null, AlertType.NORMAL);
			}
		);
	}

	/// <summary>
	/// This splits on payType. Happydou checks and updates Coin and sends the user to the coin tab
	/// (0) on shortage, while diamond pay does the same with Diamond and tab 1. The server's
	/// low-balance reply always opens tab 1.
	/// </summary>
	private void CheckExchangeItemTools(string arguments1, string arguments2, string price, string payType){
		if (payType == "happydou") {
			if (LocalStorage.Coin.HasValue) {
				if (LocalStorage.Coin.Value < long.Parse (price)) {
					Alert.ShowAlert ("欢乐豆不足了，立即去补充一些？", delegate {
						SelectTab (0);	
					}, delegate {
					}, AlertType.NORMAL);
					return;
				}
			}
			Logger.Log("beyond RequestCgi happydou arguments1:"+arguments1);
			CGIManager.RequestCgi (CGIType.Exchange, arguments1, arguments2, TSDKMessage.UnityToTSDK.ExchangeItem, TSDKMessage.TSDKToUnity.RspExchangeItem,
				x => {
					var dict = (Dictionary <string, object>)MiniJSON.Json .Deserialize(x);
					var ret = (long)dict["ret"];
					Logger.Log("beyond RspCgi ret:"+ret);
					if (ret == 0) {
						Alert.ShowAlert ("记牌器生效了，快去体验更清晰地升级吧", delegate {
						}, null, AlertType.NORMAL);
						LocalStorage.Coin = (long)dict["leftbean"];
						Logger.Log("beyond leftbean:" + (long)dict["leftbean"]);
						// OnStoreMessage is raised only when the loaded level is 3. Otherwise the
						// level is only logged.
						if(Application.loadedLevel == 3)
								OnStoreMessage(StoreMessage.BuyTools);
						else
								Logger.Log("Application.loadedLevel == " + Application.loadedLevel);
					} else if (ret == 501018 || ret == 1018) {
						Alert.ShowLoginTokenExpiredAlert ();
					} else if (ret == 501004 || ret == 1004) {
						Alert.ShowAlert ("余额不足，快去充值吧", delegate {
							SelectTab(1);
						}, delegate {
						}, AlertType.NORMAL);
					} else {
						Alert.ShowAlert (GetExchangeItemErrorString (ret), delegate {
						}, null, AlertType.NORMAL);
					}
				}, delegate {
					Alert.ShowAlert ("连接超时，请检查您的网络。", delegate {
					}, null, AlertType.NORMAL);
				}
			);			
		} else {
			// The diamond-paid tools path mirrors the happydou branch, but stores only
			// leftdiamond.
			if (LocalStorage.Diamond.HasValue) {
				if (LocalStorage.Diamond.Value < long.Parse (price)) {
					Alert.ShowAlert ("钻石不足了，立即去补充一些？", delegate {
						SelectTab (1);	
					}, delegate {
					}, AlertType.NORMAL);
					return;
				}
			}
			Logger.Log("beyond RequestCgi diamond arguments1:"+arguments1);
			CGIManager.RequestCgi (CGIType.Exchange, arguments1, arguments2, TSDKMessage.UnityToTSDK.ExchangeItem, TSDKMessage.TSDKToUnity.RspExchangeItem,
				x => {
					var dict = (Dictionary <string, object>)MiniJSON.Json .Deserialize(x);
					var ret = (long)dict["ret"];
					Logger.Log("beyond RspCgi ret:"+ret);
					if (ret == 0) {
						Alert.ShowAlert ("记牌器生效了，快去体验更清晰地升级吧", delegate {
						}, null, AlertType.NORMAL);
						LocalStorage.Diamond = (long)dict["leftdiamond"];
						Logger.Log("leftdiamond :" + (long)dict["leftdiamond"]);
						if(Application.loadedLevel == 3)
								OnStoreMessage(StoreMessage.BuyTools);
						else
								Logger.Log("Application.loadedLevel == " + Application.loadedLevel);
					} else if (ret == 501018 || ret == 1018) {
						Alert.ShowLoginTokenExpiredAlert ();
					} else if (ret == 501004 || ret == 1004) {
						Alert.ShowAlert ("余额不足，快去充值吧", delegate {
							SelectTab(1);
						}, delegate {
						}, AlertType.NORMAL);
					} else {
						Alert.ShowAlert (GetExchangeItemErrorString (ret), delegate {
						}, null, AlertType.NORMAL);
					}
				}, delegate {
					Alert.ShowAlert ("连接超时，请检查您的网络。", delegate {
					}, null, AlertType.NORMAL);
				}
				);			
		}
	}

	/// <summary>
	/// Maps server codes to text. Codes not listed fall to the generic busy message, and pairs such
	/// as 1004 and 501004 share one text.
	/// </summary>
	public string GetExchangeItemErrorString (long code)
	{
		switch (code) {
		case 0:
			return "购买成功";
		case 200:
			return "该商品不存在";
		case 204:
			return "已经够多啦，口袋撑满啦";
		case 205:
			return "无法获取VIP等级";
		case 208:
			return "本局需保留足够豆子用于结算，再买点豆子吧！";
		case 301:
			return "您还不能够买它哦";
		case 1004:
		case 501004:
			return "余额不足，快去充值吧";
		case 1018:
		case 501018:
			return "网络出了点小问题，请重新登录一下试试看";
		default:
			return "系统有些忙，请稍后再试";
		}
	}
}
