/*
 * The panel behind the mail window has two tabs, friend mail and system mail, and rebuilds its row
 * list from the static Data lists whenever the tab changes or Data reports a fetch. Rows call back
 * into it through the Loading lock, the reward animation and the before/after-destroy hooks. It
 * also drives the give-bean feature over TSDK messages. Each request registers a time-limited
 * response handler and then sends the query, and the replies are cached in
 * LocalStorage.GiveBeanInfoList. When that cache has entries, the GiveBean UI opens under the
 * UIRoot and this panel destroys itself.
 */
#define ANDROID
#define IOS
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Apollo;
using ValviDor.Effect;


namespace Mail2
{
    using Receive = ValviDor.Effect.Receive;
    public class MailPanel : MonoBehaviour
    {
        public UIGrid            MailListGrid;
        public GameObject        MailBoxEmptyIconObject;
        public UIScrollView      MailListScrollView;
        public UILabel           FriendMailChancesLeftLabel;
        public GameObject        LoadingAnimationObject;

        public GameObject GiveBeanPrefab;
        public GameObject GiveBeanIcon;

        bool _Loading;
        [HideInInspector]
        public bool Loading {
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

        Type _currentTab;
        /// <summary>
        /// Every assignment, even of the same tab, refreshes the top bar and rebuilds the list.
        /// </summary>
        Type currentTab {
            get
            {
                return _currentTab;
            }
            set
            {
                _currentTab = value;
                RefreshTopBar();
                RefreshList();
            }
        }

        /// <summary>
        /// Assigning currentTab here runs the first RefreshTopBar and RefreshList.
        /// </summary>
        void Awake()
        {
            Loading    = false;
            currentTab = Auxiliary.TabOnLoad();
            UpdateFriendMailChancesLeft();
            Data.OnAnyChange += UpdateFriendMailChancesLeft;
            // These subscriptions are on static events, so OnDestroy must remove them; otherwise a
            // destroyed panel would still receive refreshes.
            Data.OnFetched   += RefreshList;
        }

        void OnDestroy()
        {
            Data.OnAnyChange -= UpdateFriendMailChancesLeft;
            Data.OnFetched   -= RefreshList;
        }

        public void ToggleTab(Type type)
        {
            currentTab = type;
        }

        public void OnClick_FriendMailTab()
        {
            currentTab = Type.FriendMail;
        }

        public void OnClick_SystemMailTab()
        {
            currentTab = Type.SystemMail;
        }

        public void OnClick_FriendReceiveAllButton()
        {
            Loading = true;
            // Only the completion callback does anything here: it clears Loading.
            Data.FriendReceiveAll(
                () =>
                {
                },
                (errno) =>
                {
                },
                () =>
                {
                    Loading = false;
                });
        }

        /// <summary>
        /// Slides the inner panel from y 0 to 1400 and destroys the whole panel only when the tween
        /// finishes. The delegate is added as one-shot.
        /// </summary>
        public void OnClick_CloseButton()
        {
            gameObject.transform.Find ("AlertMask").GetComponent<Animator> ().enabled = true;
            TweenPosition tween = transform.Find ("Panel").gameObject.GetComponent<TweenPosition> ();
            tween.from.y = 0;
            tween.to.y = 1400;
            tween.ResetToBeginning ();
            EventDelegate.Callback callback = () => {
                Destroy (gameObject);
            };
            EventDelegate.Add (tween.onFinished, callback, true);
            tween.PlayForward ();
        }

        public void UpdateFriendMailChancesLeft()
        {
            FriendMailChancesLeftLabel.text = string.Format("今天还可以领取{0}次好友赠送的欢乐豆！", Data.FriendMailRemainingChances);
        }

        /// <summary>
        /// Runs after the receiving row sets JustRemoved but before its deferred destroy. The top
        /// row never shows a separator (RefreshList hides it), so when leading rows are being
        /// removed, the first remaining row must hide its own separator. Example: rows [A flagged,
        /// B, C]: B hides its separator, then the loop reaches B, which is not flagged, and stops.
        /// </summary>
        public void BeforeDestroyingReceivedMail()
        {
            var childs = MailListGrid.GetComponentsInChildren<MailItemObject>(true);
            // Inactive rows are included. The null check skips entries Unity already reports as
            // destroyed.
            for (var i = 0; childs.Length > 0 && i < childs.Length; i++)
            {
                if (childs[i] != null)
                {
                    if (childs[i].JustRemoved)
                    {
                        for (var j = i + 1; j < childs.Length; j++)
                        {
                            if (childs[j] != null && !childs[j].JustRemoved)
                            {
                                childs[j].HideSeparator();
                                break; // stop searching
                            }
                        }
                    }
                    else
                    {
                        // we should stop as soon as there are no 'JustRemoved' ones
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the empty icon if the last row went away and asks the grid to relayout the rows
        /// that remain.
        /// </summary>
        public void AfterDestroyingReceivedMail()
        {
            ShowOrHideEmptyTip();
            MailListGrid.repositionNow = true;
        }

        /// <summary>
        /// Chooses an icon and prompt text from the reward type, then either shows an alert or
        /// spawns the Prefabs/Receive effect under this panel with that icon, prompt and amount.
        /// </summary>
        public void Animation_Receive(Mail mail)
        {
            GameObject receiveObject;
            Receive.IconType iconType;
            string prompt;
            int amount;

            if (mail.Type == Type.FriendMail)
            {
                switch (mail.FriendMailDetails.Reward)
                {
                    case Mail.FriendMail.Type.Bean:
                        iconType = Receive.IconType.Bean; prompt = "";
                        break;

                    case Mail.FriendMail.Type.Charm:
                        iconType = Receive.IconType.Charm; prompt = "魅力值";
                        break;
                    default:
                        iconType = Receive.IconType.Default; prompt = "游戏物品";
                        break;
                }
                amount = mail.FriendMailDetails.RewardAmount;
            }
            else if (mail.Type == Type.SystemMail)
            {
                amount = mail.SystemMailDetails.RewardAmount;
                switch (mail.SystemMailDetails.Reward)
                {
                    case Item.Type.Bean:
                        iconType = Receive.IconType.Bean;
                        prompt   = string.Empty;
                        break;
                    case Item.Type.Diamond:
                        iconType = Receive.IconType.Diamond;
                        prompt   = string.Empty;
                        break;
                    case Item.Type.Tool:
                        {
                            var itemID            = mail.SystemMailDetails.RewardItemID;
                            var toolMap           = MyBag.Data.AllAvailableItems(Item.Type.Tool);
                            // A tool gets the remember-card icon only if the bag lists it with a
                            // RememberCard; an unknown tool ID falls back to the default icon and
                            // a generic name.
                            if (toolMap.ContainsKey(itemID) && toolMap[itemID].RememberCard != null)
                            {
                                iconType = Receive.IconType.Tool_RememberCard;
                            }
                            else
                            {
                                iconType = Receive.IconType.Default;
                            }
                            if (toolMap.ContainsKey(itemID))
                            {
                                prompt = toolMap[itemID].Name;
                            }
                            else
                            {
                                prompt = "游戏道具";
                            }
                            break;
                        }
                    default:
                        {
                            iconType      = Receive.IconType.Default;
                            var itemID    = mail.SystemMailDetails.RewardItemID;
                            var itemMap   = MyBag.Data.AllAvailableItems();

                            if (itemMap.ContainsKey(itemID))
                            {
                                var item  = itemMap[itemID];
                                prompt    = item.Name;
                                // Only the four listed icon names map to ticket icons; any other
                                // icon name keeps the default.
                                if (item.Icon != null)
                                {
                                    switch (item.Icon)
                                    {
                                        case "ticket_qbi":
                                            iconType = Receive.IconType.Ticket_QBi;
                                            break;
                                        case "ticket_huafei":
                                            iconType = Receive.IconType.Ticket_Huafei;
                                            break;
                                        case "ticket_shiwu":
                                            iconType = Receive.IconType.Ticket_Shiwu;
                                            break;
                                        case "ticket_zuanshi":
                                            iconType = Receive.IconType.Ticket_Zuanshi;
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                prompt = "游戏物品";
                            }
                        }
                        break;
                }
            }
            else
            {
                // Mail of an unknown type is shown as one generic game item.
                iconType = Receive.IconType.Default;
                prompt = "游戏物品";
                amount = 1;
            }

            // A charm reward that is zero or negative gets a text alert instead of the animation.
            // For example, amount -5 appends " -5", and 0 appends the "no change" wording.
            if (iconType == Receive.IconType.Charm && amount <= 0) {
                //Charm
                string msg = "礼物领取成功，您的魅力值";
                if (amount == 0) {
                    msg += "没有变化";
                } else if (amount < 0) {
                    msg += string.Format(" {0}", amount);
                }
                Alert.ShowAlert (msg, () => {}, null, AlertType.NORMAL);
            }
            else{
                receiveObject = Resources.Load("Prefabs/Receive") as GameObject;
                GameObject go = NGUITools.AddChild(gameObject, receiveObject);
                Receive r = go.GetComponent<Receive>();
            
                r.SetIcon(iconType);
                r.SetPrompt(prompt, amount);
            }
        }

        /// <summary>
        /// Coroutine that destroys the given object 1.5 seconds after it starts and then unloads
        /// unused assets.
        /// </summary>
        public IEnumerator Animation_Receive_Destroy(GameObject go)
        {
            float seconds = 1.5f;
            yield return new WaitForSeconds(seconds);
            Destroy(go);
            go = null;
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Old rows are cleared first, so the list is rebuilt from scratch on every call.
        /// </summary>
        void RefreshList()
        {
            ClearList();
            ShowOrHideEmptyTip();

            if (!NoMailForCurrentType())
            {
                var mailItemPrefab    = Resources.Load("Prefabs/Lobby/Mail/MailItem") as GameObject;

                var mails             = MailsForCurrentType();
                for (var i = 0; i < mails.Count; i++)
                {
                    var mail          = mails[i];
                    var mailItem      = NGUITools.AddChild(MailListGrid.gameObject, mailItemPrefab);
                    
                    var mailItemObject = mailItem.GetComponent<MailItemObject>();
                    mailItemObject.SetPanel(this);
                    mailItemObject.Set(mail);

                    // The top row hides its separator; BeforeDestroyingReceivedMail keeps this
                    // rule when top rows are removed.
                    if (i == 0)
                    {
                        mailItemObject.HideSeparator();
                    }

                    // Row i is placed one cellHeight lower per index, so for example with
                    // cellHeight 100, row 3 sits at y -300.
                    mailItem.transform.localPosition = new Vector3(0, -MailListGrid.cellHeight * i, 0);
            	}
            }

            // Requested even when the list is empty, so the grid relayouts after the clear.
            MailListGrid.repositionNow = true;
        }

        void RefreshTopBar()
        {
            var topBarObject   = transform.Find("Panel/TopBar").gameObject;
            var guestObject    = transform.Find("Panel/Controls_Guest").gameObject;
            var friendMailObject = transform.Find("Panel/FriendMailControls").gameObject;
            var systemMailObject = transform.Find("Panel/SystemMailControls").gameObject;

            // Guest accounts see only the guest controls; the top bar and both tabs' controls are
            // hidden.
            var isGuest = LoginManager.CurrentPlatform == Apollo.ApolloPlatform.Guest;
            if (!isGuest)
            {
                NGUITools.SetActive(topBarObject, true);
                NGUITools.SetActive(guestObject, false);

                switch (currentTab) {
                    case Type.FriendMail: {
                        NGUITools.SetActive(friendMailObject, true);
                        NGUITools.SetActive(systemMailObject, false);
                        break;
                    }
                    case Type.SystemMail: {
                        NGUITools.SetActive(systemMailObject, true);
                        NGUITools.SetActive(friendMailObject, false);
                        break;
                    }
                }
            }
            else
            {
                NGUITools.SetActive(topBarObject, false);
                NGUITools.SetActive(guestObject, true);
                NGUITools.SetActive(friendMailObject, false);
                NGUITools.SetActive(systemMailObject, false);
            }

            // The give-bean icon is hidden on the system tab and re-queried each time the friend
            // tab is chosen.
            if (currentTab == Type.FriendMail) {
                ShowGiveBean();
            } else {
                GiveBeanIcon.SetActive (false);
            }
        }

        void ClearList()
        {
            var childs = MailListGrid.GetComponentsInChildren<MailItemObject>();
            for (var i = 0; i < childs.Length; i++)
            {
                // Destroy is deferred to the end of the frame. Deactivating hides the row at once
                // and keeps it out of later GetComponentsInChildren calls that skip inactive
                // objects.
                childs[i].gameObject.SetActive(false);
                Destroy(childs[i].gameObject);
            }
        }

        void ShowOrHideEmptyTip()
        {
            var noMail = NoMailForCurrentType();
            MailBoxEmptyIconObject.SetActive(noMail ? true : false);
            MailListScrollView.gameObject.SetActive(noMail ? false : true);
        }

        bool NoMailForCurrentType()
        {
            // Count() is taken on the list returned for the current tab; an unknown tab gives a
            // new empty list, which counts as no mail.
            return MailsForCurrentType().Count() == 0;
        }

        List<Mail> MailsForCurrentType()
        {
            switch(currentTab)
            {
                case Type.FriendMail:
                    return Data.FriendMails;
                case Type.SystemMail:
                    return Data.SystemMails;
                default:
                    return new List<Mail>();
            }
        }

        static class Auxiliary
        {
            /// <summary>
            /// Guests always open on the system tab. For others, an empty friend list opens the
            /// system tab, an empty system list with friend mail opens the friend tab, and when
            /// both have mail the first entries' SendAt decide.
            /// </summary>
            public static Type TabOnLoad()
            {
            	var isRemote = (LoginManager.CurrentPlatform != ApolloPlatform.Guest);
				if (isRemote)
				{
					if(Data.FriendMails.Count == 0 && 
						Data.SystemMails.Count == 0)
						return Type.SystemMail;
					
					if( (Data.FriendMails.Count == 0 )&& 
						(Data.SystemMails.Count > 0) )
						return Type.SystemMail;
					
					if( (Data.FriendMails.Count > 0) && 
						(Data.SystemMails.Count == 0) )
						return Type.FriendMail;
					
					var system = Data.SystemMails.First();
					var friend = Data.FriendMails.First();
					// Friend mail wins only when its time is strictly later; a tie or a null
					// SendAt (the lifted comparison gives false) selects the system tab.
					return (friend.SendAt > system.SendAt) ? Type.FriendMail : Type.SystemMail;
				}
				else
				{
					return Type.SystemMail;
				}
            }
        }
        
        /// <summary>
        /// The handler must be registered before the query is sent so the reply is not missed; it
        /// expires after 5 seconds with an empty timeout action.
        /// </summary>
        void ShowGiveBean()
        {
			TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgQueryBeanList>(
				TSDKMessage.TSDKToUnity.OnNotifyQuertBeanList,
				new TSDKWrapper.TSDKHandler<TSDKMessage.T2UMsgQueryBeanList>(
					(_, result) => 
					{
							// A nonzero result changes nothing, so the icon keeps its earlier
							// state.
							if (result.result == 0) {
								// With no friends to give to, the icon is hidden and the cached
								// give list is emptied.
								if (result.FriendNumber == 0) {
									GiveBeanIcon.SetActive (false);
									if (LocalStorage.GiveBeanInfoList != null && LocalStorage.GiveBeanInfoList.Count > 0) {
										LocalStorage.GiveBeanInfoList.Clear();
									}
								} else {
									if (LocalStorage.GiveBeanInfoList != null) {
										GiveBeanIcon.SetActive (true);
										// When the server reports more friends than the cache
										// holds, the cache is cleared. ShowPresentBeanUI then sees
										// an empty list and refetches.
										if(result.FriendNumber > LocalStorage.GiveBeanInfoList.Count){
											LocalStorage.GiveBeanInfoList.Clear();
										}
									} else {
										GiveBeanIcon.SetActive (false);
										Logger.Log ("Bug!!!!!GiveBeanInfoList Is Null");
									}
								}
							}
							
							return;
					}
					), 
					() => {}, 
					5);
			
			TSDKMessage.U2TMsgQueryPresentList msg = new TSDKMessage.U2TMsgQueryPresentList();
			msg.cmdId = (int)TSDKMessage.CmdId.QUERY_PRESENT_LIST; 
			msg.Sequence = 0;
			TSDKWrapper.Instance.OnTSDKMessage (msg);
        }

        /// <summary>
        /// A non-empty cache opens the GiveBean UI at once. Otherwise it fetches the relation
        /// chain, and OnGetFetchRelationChainSuccess queries the bean list and opens the UI itself.
        /// </summary>
        public void ShowPresentBeanUI()
        {
            if (LocalStorage.GiveBeanInfoList.Count > 0)
            {
                UIRoot root = FindObjectOfType<UIRoot>();     
                GameObject obj = NGUITools.AddChild(root.gameObject, GiveBeanPrefab);
                GiveBean bean = obj.GetComponent<GiveBean>();
                bean.SetInfo();
                // The mail panel is destroyed because the GiveBean UI replaces it.
                Destroy(gameObject);
            }
            else
            {
				Loading = true;
				TSDKMessage.U2TMsgCommon msg;
				// Loading is also reset on the failure and timeout paths, so the lock clears if
				// the fetch fails.
				msg.cmdId = (int)TSDKMessage.CmdId.FETCH_RELATION_CHAIN;
				TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgResponseFetchRelationChain>(
					TSDKMessage.TSDKToUnity.OnNotifyFetchRelationChain,
					OnGetFetchRelationChainSuccess,OnGetFetchRelationChainFaild,5);
				TSDKWrapper.Instance.OnTSDKMessage(msg);
				Logger.Log("ShowPresentBeanUI Request FetchRelationChain");
            }
        }

        /// <summary>
        /// Timeout or failure handler for the relation-chain fetch; it clears the lock.
        /// </summary>
        public void OnGetFetchRelationChainFaild()
        {
			Logger.Log("ShowPresentBeanUI OnGetFetchRelationChainFaild");
			Loading = false;
        }

        /// <summary>
        /// An empty relation chain ends the flow. Otherwise, friends from the bean list are matched
        /// by uin against the chain entries, and each match is appended to the cache.
        /// </summary>
        private void OnGetFetchRelationChainSuccess(int iLen, TSDKMessage.T2UMsgResponseFetchRelationChain info)
        {
            Logger.Log("ShowPresentBeanUI OnGetFetchRelationChainSuccess info.count:" + info.count);
            if (info.count == 0) { Loading = false; return; }
            
			TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgQueryBeanList>(
				TSDKMessage.TSDKToUnity.OnNotifyQuertBeanList,
				new TSDKWrapper.TSDKHandler<TSDKMessage.T2UMsgQueryBeanList>(
					  (_, result) => 
					{
						Logger.Log("mailpanel givebean:" + result.result);
						Loading = false;
						if (result.result == 0) {
							// For every friend uin in the bean list, every chain entry is scanned,
							// so a uin that appears twice in the chain is added twice.
							for (int i = 0; i < result.FriendNumber; i++) {
								var uin = result.FriendList [i];
								for (int j = 0; j < info.count; j++) {
									if (info.items [j].uin == uin) {
										GiveBeanInfo grInfo = new GiveBeanInfo ();
										grInfo.uin = info.items [j].uin;
										string url = TSDKWrapper.GetString (info.items [j].avatarUrl, 0);
										// The avatar path is given a trailing slash, then a size
										// suffix by account type: 2 appends 100, 1 appends 96, and
										// any other type adds none. For example, a path ending
										// "abc" with type 1 becomes "abc/96".
										if (!url.EndsWith ("/")) {
											url += "/";
										}
										if (info.items [j].accountType == 2) {
											url += "100";
										} else if (info.items [j].accountType == 1) {
											url += "96";
										}
										grInfo.avarturl = url;
										grInfo.name = TSDKWrapper.GetString (info.items [j].nickname, 0);
										grInfo.openID = TSDKWrapper.GetString (info.items [j].openId, 0);
										LocalStorage.GiveBeanInfoList.Add (grInfo);
									}
								}
							}
							
							LocalStorage.PresentDonerCount = result.PresentDonerCount;
							// The UI opens only if at least one bean-list friend matched a chain
							// entry; otherwise only a log line is written and the panel stays
							// open.
							if (LocalStorage.GiveBeanInfoList.Count > 0) {
								UIRoot root = FindObjectOfType<UIRoot> ();     
								GameObject obj = NGUITools.AddChild (root.gameObject, GiveBeanPrefab);
								GiveBean bean = obj.GetComponent<GiveBean> ();
								bean.SetInfo ();
								Destroy (gameObject);
							} else {
								Logger.Log ("Bug!!!!!GiveBeanInfoList Is Not Match");
							}
							
						}
						
					}), 
					() => { Loading = false; }, 
					5);
			
			// The bean-list query is sent only after its handler above is registered.
			TSDKMessage.U2TMsgQueryPresentList msg = new TSDKMessage.U2TMsgQueryPresentList();
			msg.cmdId = (int)TSDKMessage.CmdId.QUERY_PRESENT_LIST; 
			msg.Sequence = 0;
			TSDKWrapper.Instance.OnTSDKMessage (msg);
		}
    }
}
