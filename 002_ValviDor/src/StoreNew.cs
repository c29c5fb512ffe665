/*
 * Drives the store popup. Tab toggles pick a goods category. That category either fills a grid of
 * goods items, three per row, from the store config, or swaps in a separately loaded exchange
 * panel. Each item's buy button gets a delegate: diamonds go through the pay wrapper, while other
 * goods build a query string from the logged-in account and, after a confirmation alert and a
 * local balance check, post it to a CGI whose JSON reply updates the cached coin and diamond
 * balances. Labels and items stay current through LocalStorage events, which are subscribed in
 * OnEnable and removed in OnDisable. ShowStore instantiates the prefab and selects a tab, which
 * starts that chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using System.Collections;
using Apollo;
using UnityEngine;

using Ver;
using Rules;
using ValviDor.Exchange;
using ValviDorCommon;

public class StoreNew : MonoBehaviour
{
	/// <summary>
	/// Member order matters: UISelectTab casts a toggle's position in toggleList straight to this
	/// enum, so toggleList must hold the coin, diamond, tools and exchange tabs in this order.
	/// ToString() of the chosen member is also the category key passed to GetActiveItemSet.
	/// </summary>
	public enum GoodsType
	{
		coin,
		diamond,
		tools,
		exchange,
	}
    public GameObject goodsGrid;
	public GameObject lineGrid;
	public GameObject goodItemPrefeb;
	public GameObject goodLinePrefeb;
	public UILabel coinLabel;
	public UILabel diamondLabel;

	public UIToggle coinTab;
	public UIToggle diamondTab;
	public UIToggle toolsTab;
	public UIToggle exchangeTab;

	public UIButton myBagButton;

	public GameObject storeBottomBar;
	public GameObject loadingLayer;

	private GameObject exchangePanel;

	/// <summary>
	/// Category of the selected tab. It is set only in UISelectTab and read by SetItems, the buy
	/// wiring and ShowService.
	/// </summary>
	private GoodsType m_chooseType;

	public List<UIToggle> toggleList = new List<UIToggle>();
	/// <summary>
	/// Number of items filled during the current SetItems pass; once that pass ends it equals
	/// m_ItemsList.Count.
	/// </summary>
	private int m_goodsCount;
	/// <summary>
	/// Pool of item objects under goodsGrid, reused by position across rebuilds so SetItems only
	/// creates or destroys the difference.
	/// </summary>
	private List<GameObject> m_ItemsList = new List<GameObject>();
    /// <summary>
    /// Starts with a no-op handler so raising the event never needs a null check.
    /// </summary>
    public event Action<StoreMessage> OnStoreMessage = _ => { };

    public GameObject Service;
	void Awake()
	{
		FlushCoinAndDiamond();
		// When exchange is unavailable, the bag button moves to the exchange tab's vertical
		// position to take its slot before that tab is hidden.
		if(!ValviDor.Exchange.Available.Is())
		{
			myBagButton.transform.localPosition = new Vector3(myBagButton.transform.localPosition.x,exchangeTab.transform.localPosition.y);
			exchangeTab.gameObject.SetActive(false);
		}
        // The customer-service button is shown only when the store service is enabled in the
        // private config.
        IOSPrivateConfig _iosConfig = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
        if (_iosConfig.StoreService.Enabled)
        {
            Service.SetActive(true);
        }
        else
        {
            Service.SetActive(false);
        }
	}
	/// <summary>
	/// Re-applies promotion info to every pooled item without rebuilding the grid; this runs when
	/// MidasMpInfoChanged fires.
	/// </summary>
	public void RefreshItems()
	{
		for (int i = 0 ; i < m_ItemsList.Count ; i++)
		{
			GameObject go = m_ItemsList[i];
			ShopsItem script = go.GetComponent<ShopsItem>();
			SetItemMpType(script);
		}  
	}
	/// <summary>
	/// Matches a diamond item against cached promotion entries by comparing an entry's Num with
	/// price times ShopRate; for example, price 6 with ShopRate 10 matches an entry whose Num is
	/// 60. hasShopId ends as 0 for no match, 1 for the first-purchase entry and 2 for a list entry.
	/// Non-diamond items always get 0 with null info, and int.Parse throws if Price is not an
	/// integer string.
	/// </summary>
	void SetItemMpType(ShopsItem item)
	{
		StoreMPInfo goodMpInfo = null;
		int hasShopId = 0;
		if(item.Info.Type == GoodsType.diamond.ToString())
		{
			if(LocalStorage.FirstMpInfo != null)
			{
				if(LocalStorage.FirstMpInfo.Num == int.Parse(item.Info.Price) * LocalStorage.ShopRate)  //根据gd 折扣比例 如果一致
				{
					goodMpInfo = LocalStorage.FirstMpInfo;
					hasShopId = 1;
				}
			}else if(LocalStorage.UtpMpInfo != null && LocalStorage.UtpMpInfo.Count > 0)
			{
				// The list is consulted only when FirstMpInfo is null; if several entries match,
				// the loop keeps the last one.
				for (int i = 0; i < LocalStorage.UtpMpInfo.Count; i++) 
				{
					if(LocalStorage.UtpMpInfo[i].Num == int.Parse(item.Info.Price) * LocalStorage.ShopRate)
					{
						goodMpInfo = LocalStorage.UtpMpInfo[i];
						hasShopId = 2;
					}
				}
			}
		}
		item.SetMpInfo(hasShopId,goodMpInfo,LocalStorage.ShopRate);
	}
	/// <summary>
	/// Instantiates a fresh item prefab as a child of goodsGrid.
	/// </summary>
	GameObject CreateItem()
	{
		GameObject item = NGUITools.AddChild(goodsGrid,goodItemPrefeb);
		return item;
	}

	/// <summary>
	/// Rebuilds the goods grid for m_chooseType: reuses pooled items by position, creates any extra
	/// ones, destroys leftovers, then adjusts the background rows to one per three items, rounded
	/// up.
	/// </summary>
	void SetItems()
	{
        StoreConfig s_config = ConfigProvider.Instance.GetConfig<StoreConfig>();
        IOSPrivateConfig ios_config = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
        StorePlatformConfig config = s_config.Config;
        Logger.Log("Good items set begin");
		m_goodsCount = 0;

        // Row count before the rebuild, rounded up; 7 items give 7/3 = 2 with remainder 1, so 3
        // rows.
        int oldUsedLineNumber = m_ItemsList.Count % 3 == 0 ? m_ItemsList.Count / 3 : m_ItemsList.Count / 3 + 1; 
        IEnumerable<GoodsItem> goods =  config.GetActiveItemSet(m_chooseType.ToString());

		foreach(GoodsItem itemData in goods)
		{
			// Takes the pooled object at this position if one exists, otherwise instantiates a new
			// one and appends it to the pool.
			GameObject goodItem = m_ItemsList.Count > m_goodsCount? m_ItemsList[m_goodsCount]: CreateItem();
			if(goodItem != null)
			{
				if(m_ItemsList.Count > m_goodsCount)
				{
					m_ItemsList[m_goodsCount] = goodItem;
				}
				else
				{
					m_ItemsList.Add(goodItem);
				}
			}

			goodItem.name = itemData.GoodIndex;
			ShopsItem script = goodItem.GetComponent<ShopsItem>();
			script.SetInfo(itemData);
			m_goodsCount ++;

			// Lets a drag that starts on an item scroll the enclosing scroll view.
			script.GetComponent<UIDragScrollView>().scrollView = goodsGrid.GetComponentInParent<UIScrollView>();
			// Wiring follows the selected tab for diamonds and the item's own Type otherwise.
			// EventDelegate.Set replaces earlier handlers, so a reused item does not keep the
			// previous tab's action.
			if(m_chooseType == GoodsType.diamond)
			{
				EventDelegate.Set(script.BuyButton.onClick,() => GetDiamond(itemData));
			}
			else if(itemData.Type == "tools")
			{
				// Tools paid with happydou go to the bean purchase CGI, and any other pay type
				// goes to the diamond one. Both handlers stop with a token-expired alert when no
				// account info is cached.
				EventDelegate.Set(script.BuyButton.onClick,() => {
					string stringUrl = "";
					if (itemData.PayType == "happydou")
					{
						stringUrl = "MobilePay_BuyItemByBean";
					} 
					else
					{
						stringUrl = "MobilePay_BuyItemByDiamond";
					}
					string path = "/cgi-bin/CommonMobileCGI/" + stringUrl;
					Apollo.ApolloAccountInfo accountInfo = LoginManager.GetAccountInfo();
					if(accountInfo == null)
					{
						Alert.ShowLoginTokenExpiredAlert();
						return;
					}
					// buycount is fixed at 1; the token values are read at click time, not when
					// the grid is built.
					string params_str = String.Format ("openkey={0}&pfkey={1}&pf={2}&paytoken={3}&goodsindex={4}&buycount={5}",
						accountInfo.GetToken (Apollo.ApolloTokenType.Access).Value,
						accountInfo.PfKey,
						accountInfo.Pf,
						Helper.GetPayToken(accountInfo),
						itemData.GoodIndex,
						1);
					ExchangeItemTools(path,params_str,script.BuyPrice,string.Empty, itemData.PayType);
				});
			}
			else
			{
				EventDelegate.Set(script.BuyButton.onClick, () => 
				{
					Apollo.ApolloAccountInfo accountInfo = LoginManager.GetAccountInfo();
					if(accountInfo == null)
					{
						Alert.ShowLoginTokenExpiredAlert();
						return;
					}
					string params_str = String.Format ("openkey={0}&pfkey={1}&pf={2}&paytoken={3}&goodsindex={4}&buycount={5}",
						accountInfo.GetToken (Apollo.ApolloTokenType.Access).Value,
						accountInfo.PfKey,
						accountInfo.Pf,
						Helper.GetPayToken(accountInfo),
						itemData.GoodIndex,
						1);
					// Regular goods are exchanged through the normal shop at the item's BuyPrice,
					// with Number as the amount shown in the confirmation.
					ExchangeItem(StoreType.NORMAL_SHOP,params_str,script.BuyPrice,itemData.Number);
				});
			}
                
                // Applies when the normal shop flag is "1" and a broke-shop config is cached. A
                // non-diamond item whose Number equals an entry's productNum takes that entry's
                // display and gets a handler that buys the entry's productID at its price, with
                // the extra marketing parameters. That handler replaces the one set above.
                if (ios_config.NormalShopEnabled == "1"
                    && itemData.Type != "diamond" && LocalStorage.LocalBrokeShopConfig != null)
                {
                    BrokeShopItem[] brokeShopItems = LocalStorage.LocalBrokeShopConfig.BrokeShopSet;
                    if (brokeShopItems != null)
                    {
                        for (int i = 0; i < brokeShopItems.Length; i++)
                        {

                            // This copy is needed because every closure made in the loop shares
                            // the loop variable i. Without it, each handler would read i after the
                            // loop ends, when it equals brokeShopItems.Length.
                            int index = i;
                            if (brokeShopItems[index].productNum == itemData.Number)
                            {
                                script.SetBroken(brokeShopItems[index]);
                                EventDelegate.Set(script.BuyButton.onClick, () =>
                                {
                                    Apollo.ApolloAccountInfo accountInfo = LoginManager.GetAccountInfo();
                                    if (accountInfo == null)
                                    {
                                        Alert.ShowLoginTokenExpiredAlert();
                                        return;
                                    }
                                    string params_str = String.Format("openkey={0}&pfkey={1}&pf={2}&paytoken={3}&goodsindex={4}&buycount={5}&precisemarketing=1&customizeconfigid=2&diamondnum={6}&goodsnum={7}",
                                        accountInfo.GetToken(Apollo.ApolloTokenType.Access).Value,
                                        accountInfo.PfKey,
                                        accountInfo.Pf,
                                        Helper.GetPayToken(accountInfo),
                                        brokeShopItems[index].productID,
                                        1,
                                        brokeShopItems[index].price,
                                        brokeShopItems[index].productNum);
                                    ExchangeItem(StoreType.BROKE_SHOP, params_str, brokeShopItems[index].price, brokeShopItems[index].productNum);
                                });
                            }
                        }
                    }
                }

                // Runs for every item, new or reused, after its buy handler is set.
                SetItemMpType(script);
                Logger.Log("Good item broke shop function init end");
		}

		// Items past this pass's count are leftovers from a longer list; they are destroyed and
		// trimmed so the pool size equals m_goodsCount.
		if(m_ItemsList.Count > m_goodsCount)
		{
			for(int i = m_goodsCount; i < m_ItemsList.Count ; i++)
			{
				NGUITools.Destroy(m_ItemsList[i]);
			}
			m_ItemsList.RemoveRange(m_goodsCount,m_ItemsList.Count - m_goodsCount);
		}

		// Row count for the new list, with the same rounding. The difference from the old count
		// decides whether rows are added to, or removed from, the end of lineGrid.
		int newUsedLineNumber = m_goodsCount % 3 == 0 ? m_goodsCount / 3 : m_goodsCount / 3 + 1;
		if(oldUsedLineNumber < newUsedLineNumber)
		{
			for(int i = oldUsedLineNumber; i < newUsedLineNumber ; i++)
			{
				GameObject go = NGUITools.AddChild(lineGrid,goodLinePrefeb);
			}
		}
		else if(oldUsedLineNumber > newUsedLineNumber)
		{
			// Rows go from the last index down to newUsedLineNumber; going from 3 rows to 1
			// removes children 2 then 1.
			for(int i = oldUsedLineNumber - 1 ; i >= newUsedLineNumber ; i--)
			{
				GameObject  go = lineGrid.transform.GetChild(i).gameObject;			
				NGUITools.Destroy(go);
			}
		}

		// Both grids lay themselves out again, and the scroll view returns to its start.
		lineGrid.GetComponent<UIGrid>().repositionNow = true;
		goodsGrid.GetComponent<UIGrid>().repositionNow = true;
		goodsGrid.GetComponentInParent<UIScrollView>().ResetPosition();
		Logger.Log("All good items ready");
	}

	/// <summary>
	/// Removes the same four handlers added in OnEnable, so a disabled store gets no LocalStorage
	/// callbacks. A broke-shop config change rebuilds the grid, while a promotion change only
	/// refreshes items.
	/// </summary>
	void OnDisable()
	{
		LocalStorage.DiamondChanged -= FlushCoinAndDiamond;
		LocalStorage.CoinChanged -= FlushCoinAndDiamond;
		LocalStorage.LocalBrokeShopConfigChanged -= SetItems;
		LocalStorage.MidasMpInfoChanged -= RefreshItems;
	}

	void OnEnable()
	{
		LocalStorage.DiamondChanged += FlushCoinAndDiamond;
		LocalStorage.CoinChanged += FlushCoinAndDiamond;
		LocalStorage.LocalBrokeShopConfigChanged += SetItems;
		LocalStorage.MidasMpInfoChanged += RefreshItems;
	}

	/// <summary>
	/// Opens at most one store: if the UIRoot already has a child named "Store", the call returns.
	/// Otherwise the prefab is loaded, added under the root, named "Store" so the next call finds
	/// it, and the requested tab is turned on.
	/// </summary>
	static public void ShowStore(int tabIndex)
	{
		UIRoot root = GameObject.FindObjectOfType<UIRoot>();
		if( root.transform.Find("Store") != null)
		{
			return;
		}
        GameObject storeObj = (GameObject)Resources.Load("Prefabs/StoreNew");
		if(storeObj)
		{
			GameObject go = NGUITools.AddChild(root.transform.gameObject,storeObj);
			go.name = "Store";
			go.GetComponent<StoreNew>().SelectTab(tabIndex);
		}
	}

	public void ShowMyBag()
	{
		MyBag.MyBagPopup.Show(MyBag.MyBagPopup.TabType.GameTool);
	}

    /// <summary>
    /// Chooses the service URL by tab: the diamond URL, the bean URL for coin and tools, or the
    /// exchange URL. Nothing opens when the chosen string is empty.
    /// </summary>
    public void ShowService()
    {
        IOSPrivateConfig ios_config = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
        string stringUrl = "";
        if (m_chooseType == GoodsType.diamond)
        {
            stringUrl = ios_config.StoreService.DiamondUrl;
        }
        else if(m_chooseType == GoodsType.coin  ||  m_chooseType == GoodsType.tools)
        {
            stringUrl = ios_config.StoreService.BeanUrl;
        }
        else if (m_chooseType == GoodsType.exchange)
        {
            stringUrl = ios_config.StoreService.ExchangeUrl;
        }
        IApolloCommonService commmonService = IApollo.Instance.GetService(8) as IApolloCommonService;
        if (stringUrl != "")
        {
            commmonService.OpenUrl(stringUrl);
        }
       
    }

	/// <summary>
	/// Only the toggle that turns on acts, and its position in toggleList becomes the category; for
	/// example, the third toggle gives tools. Goods tabs tear down any exchange panel and rebuild
	/// the items at the end of the frame. The exchange tab hides the bottom bar, clears both grids
	/// and loads its panel at the end of the frame. A toggle missing from the list gives -1, which
	/// reaches the default case and throws.
	/// </summary>
	public void UISelectTab(UIToggle toggle)
	{
		if (toggle.value) {
			int tabIndex = toggleList.IndexOf (toggle);
			m_chooseType = (GoodsType)tabIndex;
			switch (m_chooseType) {
			case GoodsType.coin:
            case GoodsType.diamond:
                ExchangeTabDestroy();
                StartCoroutine(StoreTabsEnableDelayed());
                break;
			case GoodsType.tools:
                ExchangeTabDestroy();
                StartCoroutine(StoreTabsEnableDelayed());
				break;
			case GoodsType.exchange:
                StoreTabsDisable();
				StartCoroutine(ExchangeTabCreateDelayed());
				break;
			default:
				throw new InvalidOperationException ();
			}
			// The selected tab's sprite is made transparent and every other tab's sprite is made
			// opaque.
			for (int i = 0; i < toggleList.Count; i++) {
				if (i == tabIndex) {
					toggleList [i].GetComponent<UISprite> ().alpha = 0f;
				} else {
					toggleList [i].GetComponent<UISprite> ().alpha = 1f;
				}
			}
            ToggleLoadingLayer (false);
		}
	}

    private void ToggleLoadingLayer(bool active)
    {
        if (loadingLayer != null)
        {
            loadingLayer.SetActive(active);
        }
    }

    /// <summary>
    /// Waits for the end of the frame, then shows the bottom bar and fills the grid.
    /// </summary>
    private IEnumerator StoreTabsEnableDelayed()
    { 
        yield return new WaitForEndOfFrame();
        storeBottomBar.SetActive(true);
        SetItems();
    }

    private void StoreTabsDisable()
    {
        storeBottomBar.SetActive(false);
        ClearGrids();
    }

    /// <summary>
    /// Builds the exchange panel only if none exists, at the end of the frame. It is handed the
    /// store's grids, line prefab and loading layer to fill the same grid, and it is kept in
    /// exchangePanel so selecting the tab again adds nothing.
    /// </summary>
    private IEnumerator ExchangeTabCreateDelayed()
    {
        yield return new WaitForEndOfFrame();
        if (exchangePanel == null)
        {
            var prefab = Resources.Load("Prefabs/Lobby/Exchange/ExchangeInterfaceInStore") as GameObject;
            if (prefab)
            {
                var go = NGUITools.AddChild(gameObject, prefab);

                var script = go.GetComponent<ValviDor.Exchange.ExchangeInterfaceInStore>();

                script.storeGoodsGrid = goodsGrid;
                script.storeLine = goodLinePrefeb;
                script.storeLineGrid = lineGrid;
                script.loadingGameObject = loadingLayer;

                script.Initialize();

                exchangePanel = go;
            }
        }
    }

    /// <summary>
    /// Acts only when a panel exists: it clears the grids the panel filled, destroys the panel and
    /// forgets it, so the next exchange selection builds a new one.
    /// </summary>
    private void ExchangeTabDestroy()
    {
        if (exchangePanel != null)
        {
            ClearGrids();
            Destroy(exchangePanel);
            exchangePanel = null;
        }
    }

    /// <summary>
    /// Destroys only direct children of each grid, because GetComponentsInChildren also returns the
    /// grid itself and deeper descendants. The pool is emptied, so the next SetItems creates every
    /// item afresh.
    /// </summary>
    private void ClearGrids()
    {
        var transforms = goodsGrid.GetComponentsInChildren<Transform>();
        for (var i = 0;i < transforms.Length;i++)
        {
            if (transforms[i].parent == goodsGrid.transform)
            {
                Destroy(transforms[i].gameObject);
            }
        }
        transforms = lineGrid.GetComponentsInChildren<Transform>();
        for (var i = 0;i < transforms.Length;i++)
        {
            if (transforms[i].parent == lineGrid.transform)
            {
                Destroy(transforms[i].gameObject);
            }
        }
        m_ItemsList.Clear();
    }

	/// <summary>
	/// Turns on the toggle at value and every other toggle off; an index outside the list leaves
	/// all of them off.
	/// </summary>
	public void SelectTab(int value)
	{
		for (int i = 0; i < toggleList.Count; i++) {
			toggleList[i].value = value == i;
		}
	}

	/// <summary>
	/// Copies the cached balance strings into the labels; this is subscribed to both balance change
	/// events.
	/// </summary>
	public void FlushCoinAndDiamond()
	{
		coinLabel.text = LocalStorage.CoinString;
		diamondLabel.text = LocalStorage.DiamondString;
	}

	/// <summary>
	/// Enables the mask animator and tweens the panel from y 0 to y 1400; the store is destroyed
	/// only when the tween finishes.
	/// </summary>
	public void Close()
	{
		transform.Find("Mask").GetComponent<Animator>().enabled = true;
		var pos = gameObject.GetComponent<TweenPosition>();
		pos.from.y = 0;
		pos.to.y = 1400;
		pos.ResetToBeginning();
		EventDelegate.Add(pos.onFinished, () => {
			Destroy(gameObject);
		});
		pos.PlayForward();
	}

	/// <summary>
	/// Values of 10000 or more are divided by 10000 and shown with at most one decimal plus a unit
	/// suffix: "25000" gives "2.5", "30000" gives "3" and "12345" gives "1.2". Smaller values are
	/// printed as they are, and int.Parse throws on non-integer input.
	/// </summary>
	static public string NumberToString(string val)
	{
		int value = int.Parse(val);
		if(value >= 10000)
		{
			return (value / 10000.0).ToString("#.#")+"万";
		}
		else
		{
			return value.ToString();
		}
	}
		

	/// <summary>
	/// Stops at once with an alert when there is no network. Otherwise it starts payment for Number
	/// through PayWrapper, and the success callback refreshes the diamonds, player money, bag data
	/// and promotion info, then updates the activities icons if that UI exists.
	/// </summary>
	public void GetDiamond(GoodsItem itemData)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			Alert.ShowAlert("连接失败，请检查您的网络", () => {}, null, AlertType.NORMAL);
			return;
		}
        PayWrapper.Instance.GetDiamond(itemData.Number, () => {
            CGIManager.GetDiamondNumber(null);
            TSDKWrapper.Instance.QueryPlayerMoney(LocalStorage.Uin);
            MyBag.Data.Refresh();
            TSDKWrapper.Instance.RefreshMidasInfo();
            var activities = FindObjectOfType<ActivitiesUI>();
            if (activities != null)
            {
                activities.ShowFirstChargeIcon();
                activities.ShowWealthManagementCardIcon();
            }
        });
    }

	public void SetLoadingLayerEnabled(bool enabled)
	{
		// Looks up the child by name on each call.
		transform.Find("Loading Layer").gameObject.SetActive(enabled);
	}

    /// <summary>
    /// Only BROKE_SHOP changes behavior after a successful exchange, by requesting the broke-shop
    /// config again.
    /// </summary>
    public enum StoreType
    {
        NORMAL_SHOP = 1,
        BROKE_SHOP = 2
        
    }

	/// <summary>
	/// Shows a confirmation first; only the confirm callback goes on to CheckExchangeItem, and
	/// cancel does nothing.
	/// </summary>
	public void ExchangeItem(StoreType storeType, string arguments, string price,string number)
	{
		var alertString = "你想以[c35588]" + price + "[-]钻石兑换" + NumberToString(number) +"欢乐豆？";
		Alert.ShowAlert(alertString,
			() => {
				CheckExchangeItem(storeType, arguments,price);
			},
			() => {},
			AlertType.NORMAL);
	}

	/// <summary>
	/// arguments1 is the CGI path and arguments2 the query string. The confirm text names beans for
	/// happydou and diamonds for any other pay type.
	/// </summary>
	public void ExchangeItemTools(string arguments1, string arguments2,string price,string toolsName, string payType)
	{
        string alertString;
        string moneyType;
        if (payType == "happydou")
        {
            moneyType = "欢乐豆";
        }
        else
        {
            moneyType = "钻石";
        }
        alertString = "你想以[c35588]" + price + "[-]" + moneyType + "购买" + toolsName + "?";
		Alert.ShowAlert(alertString,
			() => {
				CheckExchangeItemTools(arguments1,arguments2,price, payType);
			},
			() => {},
			AlertType.NORMAL);
	}

    /// <summary>
    /// Skips the request when the cached diamond balance is known and below price, offering the
    /// diamond tab instead. An unknown balance lets the request go ahead, and long.Parse throws on
    /// a non-numeric price.
    /// </summary>
    private void CheckExchangeItem(StoreType storeType, string arguments, string price)
	{
		if(LocalStorage.Diamond.HasValue)
		{
			if(LocalStorage.Diamond.Value < long.Parse(price))
			{
				Alert.ShowAlert("钻石不足了，立即去补充一些？",() => {
					SelectTab(1);
				},() => {},AlertType.NORMAL);
				return;
			}
		}

        // Always posts to the diamond purchase CGI. On an OK ret, leftbean and leftdiamond from
        // the reply replace both cached balances.
        CGIManager.RequestCgi(CGIType.Exchange, "/cgi-bin/CommonMobileCGI/MobilePay_BuyItemByDiamond", arguments,
            TSDKMessage.UnityToTSDK.ExchangeItem, TSDKMessage.TSDKToUnity.RspExchangeItem,
            (string message) => {
                Dictionary<string, object> ret = (Dictionary<string, object>)Json.Deserialize(message);
                long temp_ret = (long)ret["ret"];
                if (temp_ret == (long)EXC_RET.EXC_RET_OK)
                {
                    Alert.ShowAlert("购买成功", () => { }, null, AlertType.NORMAL);
                    LocalStorage.Coin = (long)ret["leftbean"];
                    LocalStorage.Diamond = (long)ret["leftdiamond"];
                    if (storeType == StoreType.BROKE_SHOP)
                    {
                        TSDKWrapper.Instance.RequestBrokeShopConfig(true);
                        
                    }
                }
                else if (temp_ret == (long)EXC_RET.EXC_RET_INVALID_USER || temp_ret == (long)EXC_RET.EXC_RET_ACCOUNT_INNORMAL)
                {
                    Alert.ShowLoginTokenExpiredAlert();
                }
                else if (temp_ret == (long)EXC_RET.EXC_RET_BEAN_LIMIT || temp_ret == (long)EXC_RET.EXC_RET_DIAMOND_LIMIT)
                {
                    Alert.ShowAlert("余额不足，快去充值吧", () => { SelectTab(1); }, () => { }, AlertType.NORMAL);
                }
                else
                {
                    Alert.ShowAlert(GetExchangeItemErrorString(temp_ret), () => { }, null, AlertType.NORMAL);
                }
                
            }, () =>
            {
                // This second callback runs when the request gets no reply.
                Alert.ShowAlert("连接超时，请检查您的网络。", () => { }, null, AlertType.NORMAL);
            });
	}

    /// <summary>
    /// Follows the same flow as CheckExchangeItem, but payType picks the balance that is checked
    /// and updated: beans for happydou, diamonds otherwise. Declining the bean top-up opens the
    /// timed bean request instead. A successful buy raises OnStoreMessage with BuyTools only when
    /// the loaded level index is 3, and logs the level otherwise.
    /// </summary>
    private void CheckExchangeItemTools(string arguments1, string arguments2,string price, string payType)
	{
        if (payType == "happydou")
        {
            if (LocalStorage.Coin.HasValue)
            {
                if (LocalStorage.Coin.Value < long.Parse(price))
                {
                    Alert.ShowAlert("欢乐豆不足了，立即去补充一些？", () =>
                    {
                        SelectTab(0);
                    }, () => { RequestBean.ShowRequestBeanTimeLimit(); }, AlertType.NORMAL);
                    return;
                }
            }
            Logger.Log("beyond RequestCgi happydou arguments1:" + arguments1);
            CGIManager.RequestCgi(CGIType.Exchange, arguments1, arguments2, TSDKMessage.UnityToTSDK.ExchangeItem, TSDKMessage.TSDKToUnity.RspExchangeItem, (string message) =>
            {
                Dictionary<string, object> ret = (Dictionary<string, object>)Json.Deserialize(message);
                long temp_ret = (long)ret["ret"];
                Logger.Log("beyond RspCgi ret:" + temp_ret);
                if (temp_ret == (long)EXC_RET.EXC_RET_OK)
                {
                    Alert.ShowAlert("记牌器生效了，快去体验更清晰地升级吧", () => { }, null, AlertType.NORMAL);
                    // Only the bean balance is updated here; the diamond branch below updates only
                    // diamonds.
                    LocalStorage.Coin = (long)ret["leftbean"];
                    Logger.Log("beyond leftbean:" + (long)ret["leftbean"]);
                    if (UnityEngine.Application.loadedLevel == 3)
                    {
                        OnStoreMessage(StoreMessage.BuyTools);
                    }
                    else
                    {
                        Logger.Log("Application.loadedLevel == " + UnityEngine.Application.loadedLevel);
                    }
                }
                else if (temp_ret == (long)EXC_RET.EXC_RET_INVALID_USER || temp_ret == (long)EXC_RET.EXC_RET_ACCOUNT_INNORMAL)
                {
                    Alert.ShowLoginTokenExpiredAlert();
                }
                else if (temp_ret == (long)EXC_RET.EXC_RET_BEAN_LIMIT || temp_ret == (long)EXC_RET.EXC_RET_DIAMOND_LIMIT)
                {
                    Alert.ShowAlert("余额不足，快去充值吧", () => { SelectTab(1); }, () => { }, AlertType.NORMAL);
                }
                else
                {
                    Alert.ShowAlert(GetExchangeItemErrorString(temp_ret), () => { }, null, AlertType.NORMAL);
                }
            }, () => { Alert.ShowAlert("连接超时，请检查您的网络。", () => { }, null, AlertType.NORMAL); });
        }
        else
        {
            if (LocalStorage.Diamond.HasValue)
            {
                if (LocalStorage.Diamond.Value < long.Parse(price))
                {
                    Alert.ShowAlert("钻石不足了，立即去补充一些？", () => { SelectTab(1); }, () => { }, AlertType.NORMAL);
                    return;
                }
            }
            Logger.Log("beyond RequestCgi diamond arguments1:" + arguments1);
            CGIManager.RequestCgi(CGIType.Exchange, arguments1, arguments2, TSDKMessage.UnityToTSDK.ExchangeItem, TSDKMessage.TSDKToUnity.RspExchangeItem, (string message) =>
            {
                Dictionary<string, object> ret = (Dictionary<string, object>)Json.Deserialize(message);
                long temp_ret = (long)ret["ret"];
                Logger.Log("beyond RspCgi ret:" + temp_ret);
                if (temp_ret == (long)EXC_RET.EXC_RET_OK)
                {
                    Alert.ShowAlert("记牌器生效了，快去体验更清晰地升级吧", () => { }, null, AlertType.NORMAL);
                    LocalStorage.Diamond = (long)ret["leftdiamond"];
                    Logger.Log("leftdiamond :" + (long)ret["leftdiamond"]);
                    if (UnityEngine.Application.loadedLevel == 3)
                    {
                        OnStoreMessage(StoreMessage.BuyTools);

                    }
                    else
                    {
                        Logger.Log("Application.loadedLevel == " + UnityEngine.Application.loadedLevel);
                    }
                }
                else if (temp_ret == (long)EXC_RET.EXC_RET_INVALID_USER || temp_ret == (long)EXC_RET.EXC_RET_ACCOUNT_INNORMAL)
                {
                    Alert.ShowLoginTokenExpiredAlert();
                }
                else if (temp_ret == (long)EXC_RET.EXC_RET_BEAN_LIMIT || temp_ret == (long)EXC_RET.EXC_RET_DIAMOND_LIMIT)
                {
                    Alert.ShowAlert("余额不足，快去充值吧", () => { SelectTab(1); }, () => { }, AlertType.NORMAL);
                }
                else
                {
                    Alert.ShowAlert(GetExchangeItemErrorString(temp_ret), () => { }, null, AlertType.NORMAL);
                }
            }, () => { Alert.ShowAlert("连接超时，请检查您的网络。", () => { }, null, AlertType.NORMAL); });
           
	    }
    }

	/// <summary>
	/// Maps a server code to its user message. Invalid user shares the relogin text with abnormal
	/// account, both limits share the top-up text, and any unlisted code gets the generic busy
	/// message.
	/// </summary>
	public string GetExchangeItemErrorString(long code)
	{
		switch((EXC_RET)code)
		{
			case EXC_RET.EXC_RET_OK:
				return "购买成功";
			case EXC_RET.EXC_RET_INVALID_GOODS:
				return "该商品不存在";
			case EXC_RET.EXC_RET_MAX_LIMIT:
				return "已经够多啦，口袋撑满啦";
			case EXC_RET.EXC_RET_NOT_FIND:
				return "无法获取VIP等级";
			case EXC_RET.EXC_RET_BEAN_LIMIT:
			case EXC_RET.EXC_RET_DIAMOND_LIMIT:
				return "余额不足，快去充值吧";
			case EXC_RET.EXC_RET_INVALID_USER:
            
			case EXC_RET.EXC_RET_ACCOUNT_INNORMAL:
                return "网络出了点小问题，请重新登录一下试试看";
			case EXC_RET.EXC_RET_NOT_PERMIT:
				return "您还不能够买它哦";
			case EXC_RET.EXC_RET_BASE_BEAN:
				return "本局需保留足够豆子用于结算，再买点豆子吧！";
			default:
				return "系统有些忙，请稍后再试";
		}
	}

    /// <summary>
    /// BuyTools is the only value this class raises.
    /// </summary>
    public enum StoreMessage
    {
        BuyTools,
        End
    }
}
