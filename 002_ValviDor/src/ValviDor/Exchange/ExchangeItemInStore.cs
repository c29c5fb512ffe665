/*
 * Drives one row of the exchange store. SetInfo fills the row's labels and icon and keeps the
 * config entry and the player's voucher item. ExchangeButton_OnClick later reads both to decide
 * what a tap does. With too few vouchers, the row shows the parent's loading layer, may fetch
 * match status to offer a way to earn more, and ends in an alert. With enough vouchers, it fetches
 * the player's registered info and opens a confirmation popup chosen by the entry's type. Every
 * path that turns the loading layer on turns it off again in a callback before it shows its alert
 * or popup.
 */
using System;
using System.Linq;

using MyBag;
using Olympic;

namespace ValviDor.Exchange
{
    /// <summary>
    /// 每一栏兑换栏
    /// </summary>
    public class ExchangeItemInStore : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// 名字Label
        /// </summary>
        public UILabel Name;
        /// <summary>
        /// 简介Label
        /// </summary>
        public UILabel InfoLabel;
        /// <summary>
        /// ExchangeInterfaceInStore
        /// </summary>
        [UnityEngine.HideInInspector]
        public ExchangeInterfaceInStore parent;
        /// <summary>
        /// 图片
        /// </summary>
        public UITexture Icon;

        /// <summary>
        /// Both fields stay null until SetInfo runs, and ExchangeButton_OnClick dereferences them,
        /// so SetInfo must be called before the button can be pressed; parent is hidden from the
        /// Inspector and likewise has to be assigned by code.
        /// </summary>
        private Config.Exchange.Entry configEntry;
        private MyBag.Item myUseItem;

        /// <summary>
        /// 设置配置信息
        /// </summary>
        /// <param name="configEntry">配置信息</param>
        /// <param name="myUseItem">其所需消耗物品的信息</param>
        public void SetInfo(Config.Exchange.Entry configEntry, MyBag.Item myUseItem)
        {
            this.configEntry = configEntry;
            this.myUseItem = myUseItem;

            Name.text = configEntry.GetItemName;
            // Shows the voucher cost next to the count held when this call runs; e.g. UseItemCount
            // 5 and Count 2 read 券×5 您有2张. Only SetInfo writes this label.
            InfoLabel.text = string.Format("券×{0} 您有{1}张", configEntry.UseItemCount, myUseItem.Count);

            // Icon加载资源
            if (configEntry.GetItemIcon.StartsWith("http://"))
            {
                // 外网图片 http://
                ImageProvider.Instance.SetRemoteImage(this.Icon, configEntry.GetItemIcon);
            }
            else
            {
                // 只适配本地assetbundle
                ImageProvider.Instance.SetLocalImage(this.Icon, configEntry.GetItemIcon);
            }
        }

        /// <summary>
        /// 【兑换】按钮按下
        /// </summary>
        public void ExchangeButton_OnClick()
        {
            // Uses the Count of the item object passed to SetInfo: a cost of 5 with 4 held takes
            // the shortage branch, while holding exactly 5 is enough.
            if (this.myUseItem.Count < this.configEntry.UseItemCount)
            {
                // 兑换券不足
                this.parent.ToggleLoadingLayer(true);
                // The loading layer stays up while ShowError_NoUseItem_Start may wait on a network
                // fetch; each of its paths ends in ShowError_NoUseItem_Action, which hides it.
                this.ShowError_NoUseItem_Start();
            }
            else
            {
                // 兑换券足够，转到确认界面
                this.parent.ToggleLoadingLayer(true);
                // The success callback receives isSet and info, and the failure callback takes no
                // arguments; both hide the loading layer before doing anything else.
                Adapter.RegisterInfoGet(
                    // 成功回调
                    (isSet, info) =>
                    {
                        this.parent.ToggleLoadingLayer(false);
                        // The entry's Type is cast to the enum to pick a popup. Values outside the
                        // three handled cases throw InvalidOperationException after the loading
                        // layer is already hidden.
                        switch ((Type)this.configEntry.Type)
                        {
                            // 确认话费或 Q币
                            case Type.MobilePhoneBalance:
                            case Type.QB:
                                {
                                    // The popup prefab is loaded from Resources and parented under
                                    // the UIRoot found in the scene at this moment, so this row
                                    // holds no reference to it.
                                    var uiRoot = UnityEngine.Object.FindObjectOfType<UIRoot>();
                                    var prefab = (UnityEngine.GameObject)UnityEngine.Resources.Load("Prefabs/Lobby/Exchange/ExchangeConfirmPhoneQQPopup");
                                    var prefabChild = NGUITools.AddChild(uiRoot.gameObject, prefab);
                                    var confirmPopup = prefabChild.GetComponent<ConfirmPhoneQQPopup>();
                                    // When isSet is false, Initialize receives null instead of
                                    // whatever info the callback carried.
                                    if (isSet) confirmPopup.Initialize(this.configEntry, info);
                                    else confirmPopup.Initialize(this.configEntry, null);
                                }
                                break;

                            // 实物寄送
                            case Type.Parcel:
                                {
                                    // Physical delivery opens the personal info popup only when
                                    // isSet is true; otherwise an alert offers to jump to the
                                    // parent's personal info screen, and cancelling does nothing.
                                    if (isSet == true)
                                    {
                                        // 已设置过个人信息
                                        var uiRoot = UnityEngine.Object.FindObjectOfType<UIRoot>();
                                        var prefab = (UnityEngine.GameObject)UnityEngine.Resources.Load("Prefabs/Lobby/Exchange/ExchangePersonalInfoPopup");
                                        var prefabChild = NGUITools.AddChild(uiRoot.gameObject, prefab);
                                        var confirmPopup = prefabChild.GetComponent<PersonalInfoPopup>();
                                        confirmPopup.Initialize(this.configEntry, info);
                                    }
                                    else
                                    {
                                        // 没设置过个人信息
                                        Alert.ShowAlert(
                                            "要填写个人信息才能兑换实物哦，快去填写个人信息再来兑换吧！",
                                            () => this.parent.PersonalInfo_OnClick(),
                                            () => { /* Nothing needed to do here */ },
                                            AlertType.NORMAL
                                        );
                                    }
                                }
                                break;

                            default:
                                throw new InvalidOperationException();
                        }
                    },
                    // 失败回调
                    () =>
                    {
                        this.parent.ToggleLoadingLayer(false);
                        // ShowError_NetworkError appends this description in full-width brackets
                        // after the base message.
                        this.ShowError_NetworkError("个人信息读取失败");
                    }
                );
            }
        }

        private void ShowError_NoUseItem_Start()
        {
            // A nonzero MatchSeriesID links the entry to a match series, so that series' live
            // status is fetched to decide whether the alert can name a match to join; zero skips
            // the fetch.
            if (this.configEntry.MatchSeriesID != 0)
            {
                // 带有【去参加】：有匹配系列赛的情况下，须请求配置文件
                Olympic.VolatileProvider.FetchOlympicVolatile(
                    () =>
                    {
                        try
                        {
                            // Any exception in this chain lands in the catch and falls back to the
                            // plain alert, which still hides the loading layer; for instance, if
                            // GetMatch returned null, reading info.Name would throw.
                            var olympicVolatile = VolatileProvider.Get(this.configEntry.MatchSeriesID);
                            if (olympicVolatile != null)
                            {
                                var status = olympicVolatile.Status;
                                // Only a series open for signup or for entry is offered; a missing
                                // record or any other status falls through to the plain alert
                                // below.
                                if (status == Status.OpenForSignup || status == Status.OpenForEnter)
                                {
                                    // 报名中 或 进行中
                                    var rootConfig = ConfigProvider.Instance.GetConfig<Config.Match.Root>();
                                    var info = rootConfig.GetMatch((uint)this.configEntry.MatchSeriesID);
                                    var matchName = info.Name;
                                    this.ShowError_NoUseItem_Action(matchName);
                                    return;
                                }
                            }
                            this.ShowError_NoUseItem_Action(null);
                        }
                        catch (Exception) { this.ShowError_NoUseItem_Action(null); }
                    },
                    () => { this.ShowError_NoUseItem_Action(null); }
                );
            }
            else
            {
                // 不带有【去参加】
                this.ShowError_NoUseItem_Action(null);
            }
        }
        /// <summary>
        /// Every shortage path ends here. It hides the loading layer, then shows either the plain
        /// alert when matchName is null, or an alert naming the match with a way to go and join it.
        /// </summary>
        private void ShowError_NoUseItem_Action(string matchName = null)
        {
            // 数据请求成功，或者兑奖无关联赛事
            this.parent.ToggleLoadingLayer(false);
            if (matchName == null)
            {
                // 不带有【去参加】
                Alert.ShowAlert(
                    "您没有足够的兑换券啦！",
                    () => { /* 点确定后没有什么需要做的 */ },
                    null,
                    AlertType.NORMAL
                );
            }
            else
            {
                // 带有【去参加】
                var uiEventManager = UnityEngine.Object.FindObjectOfType<UIEventManager>();
                // Both objects are looked up in the scene when this runs. The join action is
                // offered only when both exist; otherwise the same message appears with an OK that
                // does nothing.
                var storeNew = UnityEngine.Object.FindObjectOfType<StoreNew>();
                var msg = string.Format("您没有足够的兑换券啦，快去参加{0}获取兑换券吧！", matchName);

                if (uiEventManager != null && storeNew != null)
                {
                    // 带有AlertForWhenExchange弹窗的情况
                    Action onConfirm = () =>
                    {
                        // The store is closed before navigating. If a MatchTypeTab is in the
                        // scene, its Olympic tab is clicked; otherwise the static
                        // MatchLobbyPanel.Type is set to Olympic before XuanChangToMatch is
                        // called.
                        storeNew.Close();

                        var matchTypeTab = UnityEngine.Object.FindObjectOfType<Lobby.Match.MatchTypeTab>();
                        if (matchTypeTab != null) matchTypeTab.Click_Olympic();
                        else
                        {
                            Lobby.Match.MatchLobbyPanel.Type = Lobby.Match.MatchType.Olympic;
                            uiEventManager.XuanChangToMatch();
                        }
                    };
                    Alert.ShowAlert(msg, onConfirm, () => { /* 点取消后没有什么需要做的 */ }, AlertType.NORMAL);
                    // The same onConfirm delegate backs both the alert's confirm action and the
                    // extra join button.
                    Alert.ShowJoinButtonForExchange(onConfirm);
                }
                else
                {
                    // 不带有AlertForWhenExchange弹窗的情况的话，退化到之前的弹窗处理
                    Alert.ShowAlert(msg, () => { /* 点确定后没有什么需要做的 */ }, null, AlertType.NORMAL);
                }
            }
        }
        private void ShowError_NetworkError(string description = null)
        {
            var errmsg = "网络故障，请稍后再试。";
            // Example: description 个人信息读取失败 gives 网络故障，请稍后再试。（个人信息读取失败）, while null leaves the
            // base text alone.
            if (description != null) errmsg += string.Format("（{0}）", description);

            Alert.ShowAlert(
                errmsg,
                () => { /* 点确定后没有什么需要做的 */ },
                null,
                AlertType.NORMAL
            );
        }
    }
}
