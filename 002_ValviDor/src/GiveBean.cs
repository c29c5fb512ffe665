/*
 * Drives a panel listing friends who asked for beans, and lets the player give to or ignore one
 * request or all of them. Each action first checks reachability, and for giving also checks the
 * remaining daily quota in LocalStorage.DonnerInfo. It then sets Loading, registers a time-limited
 * TSDK reply handler and sends the TSDK message, while SendBean also posts one CGI request per
 * recipient and lowers the local quota. A successful reply either runs the row callback stored in
 * overEvent or calls RefreshList, which fetches the relation chain and then the bean list,
 * rebuilds LocalStorage.GiveBeanInfoList and the grid, and clears Loading.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using ValviDor.Report;
using System.Linq;

public class GiveBean : MonoBehaviour
{
	public UILabel FriendCount;
	public UILabel BeanCount;
	public UIGrid GiveGrid;
	public UIScrollView GiveSCroll;
	public GameObject FriendPrefab;
	public GameObject LoadingAnimationObject;
	/// <summary>
	/// Collects each row built by SetInfo; this class only appends to it.
	/// </summary>
	private List<GiveBeanItem> friendList = new List<GiveBeanItem>();
		
	/// <summary>
	/// Number of friends chosen by the last GiveAll; RefreshList reads it for its result alert.
	/// </summary>
	private int sendCount;

	private bool _Loading;
	/// <summary>
	/// Setting Loading also shows or hides the loading animation, so each request path has to clear
	/// it on reply, error or timeout.
	/// </summary>
	[HideInInspector]
	public bool Loading
	{
		get
		{
			return _Loading;
		}
		set
		{
			_Loading = value;
			NGUITools.SetActive(LoadingAnimationObject, _Loading);
		}
	}

	/// <summary>
	/// Callback type passed in by a row; OnGive and OnIgnore store it in overEvent and run it after
	/// a successful reply.
	/// </summary>
	public delegate void RequestOver ();
	public event RequestOver overEvent;

	/// <summary>
	/// Recomputes the counters from LocalStorage, where the bean total is friends times
	/// PresentDonerCount (5 friends at 200 each shows 1000), then re-lays out the grid, snaps the
	/// scroll view back and turns scrolling off below 4 rows.
	/// </summary>
	public void SetLabel()
	{
		FriendCount.text = string.Format("索豆好友：{0}个", LocalStorage.GiveBeanInfoList.Count);
		BeanCount.text = string.Format("索豆数量：{0}", LocalStorage.GiveBeanInfoList.Count * LocalStorage.PresentDonerCount);

		GiveGrid.repositionNow = true;
		GiveSCroll.ResetPosition();
		
		if(LocalStorage.GiveBeanInfoList.Count < 4)
		{
			GiveSCroll.enabled = false;
		}
		else
		{
			GiveSCroll.enabled = true;
		}
	}

	/// <summary>
	/// Adds one row per list entry without clearing existing rows, which is why RefreshList
	/// destroys the old children before calling it.
	/// </summary>
	public void SetInfo()
	{
		for (int i = 0; i < LocalStorage.GiveBeanInfoList.Count; i++)
		{
			GameObject Item = NGUITools.AddChild(GiveGrid.gameObject, FriendPrefab);
			GiveBeanItem FocusFriendItem = Item.GetComponent<GiveBeanItem>();
			FocusFriendItem.SetInfo(LocalStorage.GiveBeanInfoList[i]);
			friendList.Add(FocusFriendItem);

			// Only the last row hides its separator line.
			if (i == LocalStorage.GiveBeanInfoList.Count - 1)
			{
				Item.transform.Find("line").gameObject.SetActive(false);
			}
		}

		SetLabel();
	}

	/// <summary>
	/// Gives beans to one friend; the quota check rejects only when leftNum is exactly 0.
	/// </summary>
	public void OnGive(GiveBeanInfo item, RequestOver func)
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Alert.ShowAlert("连接失败，请检查您的网络", () => {}, null, AlertType.NORMAL);
			return;
		}

		if(LocalStorage.DonnerInfo.Value.leftNum == 0)
		{
			Alert.ShowAlert("今天已经送过很多豆子了，明天再来吧", () => {}, null, AlertType.NORMAL);
			return;
		}

		Loading = true;

		uint[] friendArray = new uint[30];
		friendArray[0] = item.uin;

		// SendBean runs before any reply arrives, so the local quota and canGive flag are already
		// changed even if the TSDK reply later fails or times out.
		SendBean(item.uin, item.openID);

		// Only the latest callback is kept; a callback from an earlier pending row is replaced.
		overEvent = null;
		overEvent = func;

		// The handler is registered before the request is sent, so a prompt reply still finds it;
		// 5 is the time limit handed to the wrapper.
		TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgPresentBean>(
			TSDKMessage.TSDKToUnity.OnNotifyGiveDonerForAsk,
			(x, y) =>
			{
				Logger.Log("rowan OnGive:" + y.result);
				if (y.result == 0)
				{
					Alert.ShowAlert(string.Format("成功赠送好友[{0}]{1}欢乐豆。", item.name, LocalStorage.PresentDonerCount), () =>{}, null, AlertType.NORMAL);

					// With a row callback, the row removes itself and Loading is cleared here;
					// without one, RefreshList rebuilds the list and clears Loading when it
					// finishes.
					if (overEvent != null)
					{
						overEvent();
						Loading = false;
					}
					else
					{
						RefreshList();
					}
				}
				else
				{
					Loading = false;
				}
			},
			() =>
			{
				Alert.ShowAlert("连接超时，请检查您的网络。", () => {Loading = false;}, null, AlertType.NORMAL);
			},
			5
		);

		var request = new TSDKMessage.U2TMsgPresentDoner();
		request.cmdId = (ushort)TSDKMessage.UnityToTSDK.OnUnity_GiveDonerForAsk;
		request.Sequence = 0;
		request.PresentFriendList = friendArray;
		request.PresentNumber = 1;

		TSDKWrapper.Instance.OnTSDKMessage(request);
    }

	/// <summary>
	/// Follows the OnGive flow for declining a request, but without the quota check, SendBean or a
	/// success alert.
	/// </summary>
	public void OnIgnore(GiveBeanInfo item, RequestOver func)
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Alert.ShowAlert("连接失败，请检查您的网络", () => {}, null, AlertType.NORMAL);
			return;
		}
		
		Loading = true;

		uint[] friendArray = new uint[30];
		friendArray[0] = item.uin;

		overEvent = null;
		overEvent = func;

		TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgIgnoreBean>(
			TSDKMessage.TSDKToUnity.OnNotifyIgnoreDoner,
			(x, y) =>
			{
				Logger.Log("rowan OnIgnore:" + y.result);
				if (y.result == 0)
				{
					if (overEvent != null)
					{
						overEvent();
						Loading = false;
					}
					else
					{
						RefreshList();
					}
				}
				else
				{
					Loading = false;
				}
			},
			() =>
			{
				Alert.ShowAlert("连接超时，请检查您的网络。", () => {Loading = false;}, null, AlertType.NORMAL);
			},
			5
		);
		
		var request = new TSDKMessage.U2TMsgIgnoreDoner();
		request.cmdId = (ushort)TSDKMessage.UnityToTSDK.OnUnity_IgnoreDoner;
		request.Sequence = 0;
		request.IgnoreFriendList = friendArray;
		request.IgnoreNumber = 1;
		
		TSDKWrapper.Instance.OnTSDKMessage(request);
    }
    
	/// <summary>
	/// Gives to as many friends as the quota allows, taking them from the front of the list.
	/// </summary>
	public void GiveAll()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Alert.ShowAlert("连接失败，请检查您的网络", () => {}, null, AlertType.NORMAL);
			return;
		}

		if(LocalStorage.DonnerInfo.Value.leftNum == 0)
		{
			Alert.ShowAlert("今天已经送过很多豆子了，明天再来吧", () => {}, null, AlertType.NORMAL);
			return;
		}

		Loading = true;

		sendCount = 0;
		// sendCount is the smaller of leftNum and the list size; with leftNum 3 and 5 friends, the
		// first 3 get beans.
		if (LocalStorage.DonnerInfo.Value.leftNum >= LocalStorage.GiveBeanInfoList.Count)
		{
			sendCount = LocalStorage.GiveBeanInfoList.Count;
		}
		else
		{
			sendCount = LocalStorage.DonnerInfo.Value.leftNum;
		}

		uint[] friendArray = new uint[30];
		for (int i = 0; i < sendCount; i++)
		{
			friendArray[i] = LocalStorage.GiveBeanInfoList[i].uin;
			SendBean(LocalStorage.GiveBeanInfoList[i].uin, LocalStorage.GiveBeanInfoList[i].openID);
		}

		var request = new TSDKMessage.U2TMsgPresentDoner();
		request.cmdId = (ushort)TSDKMessage.UnityToTSDK.OnUnity_GiveDonerForAsk;
		request.Sequence = 0;
		request.PresentFriendList = friendArray;
		request.PresentNumber = (short)sendCount;
		
		// On success, RefreshList rebuilds the list and shows the result alert based on sendCount,
		// and Loading stays on until that finishes.
		TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgPresentBean>(
			TSDKMessage.TSDKToUnity.OnNotifyGiveDonerForAsk,
			(x, y) =>
			{
				Logger.Log("rowan GiveAll:" + y.result);
				if (y.result == 0)
				{
					RefreshList();
				}
				else
				{
					Loading = false;
				}
			},
			() =>
			{
				Alert.ShowAlert("连接超时，请检查您的网络。", () => {Loading = false;}, null, AlertType.NORMAL);
			},
			5
		);

		TSDKWrapper.Instance.OnTSDKMessage(request);
    }

	/// <summary>
	/// Declines every request at once without setting Loading; on success the list is emptied and
	/// the panel is destroyed, and on failure nothing changes.
	/// </summary>
	public void IgnoreAll()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Alert.ShowAlert("连接失败，请检查您的网络", () => {}, null, AlertType.NORMAL);
			return;
		}

		uint[] friendArray = new uint[30];
		for (int i = 0; i < LocalStorage.GiveBeanInfoList.Count; i ++)
		{
			friendArray[i] = LocalStorage.GiveBeanInfoList[i].uin;
		}

		TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgIgnoreBean>(
			TSDKMessage.TSDKToUnity.OnNotifyIgnoreDoner,
			(x, y) =>
			{
				Logger.Log("rowan IgnoreAll:" + y.result);
				if (y.result == 0)
				{
					LocalStorage.GiveBeanInfoList.Clear();
					CloseButton();
				}
				else
				{
				}
			},
			() =>
			{
				Alert.ShowAlert("连接超时，请检查您的网络。", () => {}, null, AlertType.NORMAL);
			},
			5
		);


		var request = new TSDKMessage.U2TMsgIgnoreDoner();
		request.cmdId = (ushort)TSDKMessage.UnityToTSDK.OnUnity_IgnoreDoner;
		request.Sequence = 0;
		request.IgnoreFriendList = friendArray;
		request.IgnoreNumber = (short)LocalStorage.GiveBeanInfoList.Count;

		TSDKWrapper.Instance.OnTSDKMessage(request);
    }
    
	public void CloseButton()
	{
		Destroy(this.gameObject);
    }
    
	/// <summary>
	/// Posts the give request for one friend through the TSDK CGI bridge, then updates the cached
	/// DonnerInfo: the quota drops by one and the matching friend's canGive flag is set to 0.
	/// </summary>
	private void SendBean(uint targetUin, string targetOpenId)
	{
		//发送给服务器
		var request = new TSDKMessage.U2TRequestCgiGiveDonner();
		string domain = CGIManager.GetCgiDomain(CGIType.Normal);
		request.cmdId = (ushort)TSDKMessage.UnityToTSDK.OnUnity_RequestCgi_GivenDonner;
		request.url = TSDKWrapper.GetBytes(domain + "/cgi-bin/CommonMobileCGI/Common_GivenDonner", 256);
		request.Uin = TSDKWrapper.GetBytes(LocalStorage.Uin.ToString(), 256);
		request.RevUin = TSDKWrapper.GetBytes(targetUin.ToString(), 256);
		request.NickName = TSDKWrapper.GetBytes(LocalStorage.NickString, 512);
		
		request.Sketch = TSDKWrapper.GetBytes(
			GetAvatarUrlWithBase64Nickname(),
			512,
			Encoding.ASCII
		);
		
		TSDKWrapper.Instance.OnTSDKMessage(request);
		
		// info is edited and then assigned back to LocalStorage.DonnerInfo, so the stored value
		// carries the change.
		TSDKMessage.T2UIsGivenDonner info = LocalStorage.DonnerInfo.Value;
		--info.leftNum;
		// Only the first nodeNum entries are searched, and only the first matching uin is updated.
		for (int i = 0; i < info.nodeNum; ++i)
		{
			if (info.donnerInfo[i].uin == targetUin)
			{
				info.donnerInfo[i].canGive = 0;
				break;
			}
		}
		LocalStorage.DonnerInfo = info;
	}
	
	/// <summary>
	/// Builds the Sketch value, which is the avatar URL with the UTF-8 nickname carried as Base64
	/// in its fragment.
	/// </summary>
	private string GetAvatarUrlWithBase64Nickname()
	{
		string nickBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(LocalStorage.NickString));
		// Swaps '+' and '/' for '-' and '_' but keeps '=' padding, so "ab" is sent as "YWI=".
		nickBase64 = nickBase64.Replace('+', '-');
		nickBase64 = nickBase64.Replace('/', '_');
		
		UriBuilder avatarUrl;
		try
		{
			avatarUrl = new UriBuilder(LocalStorage.AvatarUrl);
		}
		catch (Exception)
		{
			// An avatar URL that UriBuilder cannot parse falls back to a placeholder host, so a
			// fragment can still be attached.
			avatarUrl = new UriBuilder("http://avatar.invalid/");
		}
		avatarUrl.Fragment = "B6U8NK:" + nickBase64 + ";";
		// Port -1 leaves the port out of the built string.
		avatarUrl.Port = -1;
		return avatarUrl.ToString();
	}

	/// <summary>
	/// First step of a two-step refresh; OnGetFetchRelationChainSuccess then queries the bean list.
	/// </summary>
	public void RefreshList()
	{
		var fetchRequest = new TSDKMessage.U2TMsgCommon();
		fetchRequest.cmdId = (ushort)TSDKMessage.UnityToTSDK.OnUnity_FetchRelationChain;
		TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgResponseFetchRelationChain>(TSDKMessage.TSDKToUnity.OnNotifyFetchRelationChain, OnGetFetchRelationChainSuccess, OnGetFetchRelationChainFaild, 5);
		TSDKWrapper.Instance.OnTSDKMessage(fetchRequest);
		Logger.Log("GiveBean Request FetchRelationChain");
	}
	/// <summary>
	/// Failure or timeout callback of the relation-chain fetch; it only clears Loading.
	/// </summary>
	public void OnGetFetchRelationChainFaild()
	{
		Logger.Log("GiveBean OnGetFetchRelationChainFaild");
		Loading = false;
	}
	/// <summary>
	/// Keeps only uins that appear in both the bean list and the relation chain, in bean-list
	/// order.
	/// </summary>
	private void OnGetFetchRelationChainSuccess(int iLen, TSDKMessage.T2UMsgResponseFetchRelationChain info)
	{
		Logger.Log("GiveBean OnGetFetchRelationChainSuccess info.count:" + info.count);
		// With no relation chain, the bean list is not queried, and Loading is cleared.
		if(info.count == 0)
		{Loading = false; return;}

		TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgQueryBeanList>(
			TSDKMessage.TSDKToUnity.OnNotifyQuertBeanList,
			(x, y) =>
			{
				Logger.Log("rowan givebean Refresh result:" + y.result);
				Logger.Log("rowan givebean FriendNumber:" + y.FriendNumber);
				if (y.result == 0)
				{
					// Size of the list before rebuilding, used by the quota-exhausted alert.
					int PreSendCounr = LocalStorage.GiveBeanInfoList.Count;

					LocalStorage.GiveBeanInfoList.Clear();
					for(int i = 0; i < y.FriendNumber; i++)
					{
						uint friendUin = y.FriendList[i];
						// Each bean-list uin is compared with every relation-chain item, so a uin
						// listed twice in the chain yields two entries.
						for(int k = 0; k < info.count; k++)
						{
							if(info.items[k].uin == friendUin)
							{
								GiveBeanInfo item = new GiveBeanInfo();
								{
									item.uin = info.items[k].uin;
									string urlString = TSDKWrapper.GetString(info.items[k].avatarUrl, 0);
									if (!urlString.EndsWith("/"))
									{
										urlString += '/';
									}
									// Appends a size segment by account type: type 2 gets "100",
									// type 1 gets "96", and other types keep only the trailing
									// slash, so ".../abc" with type 1 becomes ".../abc/96".
									if (info.items[k].accountType == 2)
									{
										urlString += "100";
									}
									else if (info.items[k].accountType == 1)
									{
										urlString += "96";
									}
									item.avarturl = urlString;
									item.name = TSDKWrapper.GetString(info.items[k].nickname, 0);
									item.openID = TSDKWrapper.GetString(info.items[k].openId, 0);
								}
								LocalStorage.GiveBeanInfoList.Add(item);
							}
						}
					}

					// Set before SetInfo, because the rows and labels read PresentDonerCount.
					LocalStorage.PresentDonerCount = y.PresentDonerCount;
															
					// Old rows are destroyed before new ones are added, so the grid shows only the
					// rebuilt list.
					List<Transform> children = GiveGrid.GetChildList();
					for (int i = 0; i < children.Count; i++)
					{
						Destroy(children[i].gameObject);
					}

					if(LocalStorage.GiveBeanInfoList.Count > 0)
					{
						SetInfo();
					}
					else
					{
						FriendCount.text = string.Format("索豆好友：0个");
						BeanCount.text = string.Format("索豆数量：0");
					}

					Loading = false;
					// If quota remains, the alert reports PresentDonerCount times sendCount beans
					// given to sendCount friends; otherwise it says only the first sendCount of
					// PreSendCounr requests were served, such as 3 of 5.
					if(LocalStorage.DonnerInfo.Value.leftNum > 0)
					{
						Alert.ShowAlert("成功将" + (LocalStorage.PresentDonerCount * sendCount) +"欢乐豆赠送给" + sendCount + "位好友", () => {}, null, AlertType.NORMAL);
					}
					else
					{
						Alert.ShowAlert("您今天只剩" + sendCount + "次送豆机会，系统将在" + PreSendCounr + "个好友请求中按顺序给前" + sendCount + "个好友送豆。", () => {}, null, AlertType.NORMAL);
					}

					ResetBean();
				}
				else
				{
					Loading = false;
				}
			},
			() =>
			{
				Loading = false;
			},
			5
		);
		
		var friendList = new TSDKMessage.U2TMsgQueryPresentList();
		friendList.cmdId = (ushort)(TSDKMessage.UnityToTSDK.OnUnity_QueryPresentList);
		friendList.Sequence = 0;
		
		TSDKWrapper.Instance.OnTSDKMessage(friendList);
	}

    /// <summary>
    /// Only when a Ranking object exists does this refresh its bean button and report the give
    /// event.
    /// </summary>
    public void ResetBean()
    {
        Ranking ranking = GameObject.FindObjectOfType<Ranking>();
        if (ranking != null)
        {
            ranking.ResetBeanButton();
            UserBehavior.GiveBean();
        }
    }
}
