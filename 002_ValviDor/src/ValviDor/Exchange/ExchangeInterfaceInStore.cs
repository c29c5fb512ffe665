/*
 * Builds the exchange section of the store. RebuildEntriesList clears both grids, shows a loading
 * layer and refreshes bag data. It then adds one item prefab per configured exchange entry plus
 * one background line per three entries, and repositions the grids. Initialize also opens the
 * notice popup when ExchangeNoticePopup.ShowOnFirstLaunch allows it for LocalStorage.Uin, then
 * touches that flag. The other click handlers add popups under the scene's UIRoot; the personal
 * info popup waits for Adapter.RegisterInfoGet. The four hidden fields are never assigned here and
 * must be set before Initialize.
 */
using System;
using MyBag;

using UnityEngine;

namespace ValviDor.Exchange
{
    public class ExchangeInterfaceInStore : MonoBehaviour
    {
        private const string LOG_PREFIX = "Exchange Interface: ";

        [HideInInspector]
        public GameObject storeGoodsGrid;
        [HideInInspector]
        public GameObject storeLineGrid;
        [HideInInspector]
        public GameObject storeLine;
        [HideInInspector]
        public GameObject loadingGameObject;
        /// <summary>
        /// Loaded from Resources on each successful rebuild and reused for every entry in that
        /// pass.
        /// </summary>
        GameObject itemPrefab;

        // Use this for initialization
        public void Initialize()
        {
            this.RebuildEntriesList();
            if (ExchangeNoticePopup.ShowOnFirstLaunch.Is(LocalStorage.Uin))
            {
                this.Notice_OnClick();
                ExchangeNoticePopup.ShowOnFirstLaunch.Touch(LocalStorage.Uin);
            }
        }

        /// <summary>
        /// 重新载入兑换条目。
        /// </summary>
        public void RebuildEntriesList()
        {
            // Old children are destroyed before the refresh starts, so the grids are empty while
            // loading and repeated calls do not pile up entries.
            this.ClearGrids();
            this.ToggleLoadingLayer(true);
            MyBag.Data.Refresh(
                onSuccess: () =>
                {
                    // The refresh can complete after this component was destroyed; Unity's null
                    // comparison stops the callback there.
                    if (this == null || this.gameObject == null)
                    {
                        return;
                    }
                    
                    this.ToggleLoadingLayer(false);

                    // Any exception while building, such as a missing prefab or config, is logged
                    // and passed to OnInitializeFailure, which can leave the grid partly filled.
                    try
                    {
                        this.itemPrefab = (GameObject)Resources.Load("Prefabs/Lobby/Exchange/ExchangeItemInStore");
                        var entries = ConfigProvider.Instance.GetConfig<StoreConfig>().Exchange.Entries;
                        for (int i = 0; i < entries.Length; i++)
                        {
                            var itemObj = NGUITools.AddChild(
                                parent: this.storeGoodsGrid.gameObject,
                                prefab: this.itemPrefab);
                            var script = itemObj.GetComponent<ExchangeItemInStore>();
                            // Each entry is paired with the bag item it consumes, looked up by
                            // UseItemID, so SetInfo can show the owned amount.
                            var item = MyBag.Data.Get(entries[i].UseItemID);
                            script.parent = this;
                            script.SetInfo(entries[i], item);
                        }
                        // Ceiling of entries divided by 3: 7 entries give 2 + 1 = 3 lines, and 6
                        // entries give exactly 2.
                        var lineCount = (entries.Length / 3) + ((entries.Length % 3) > 0 ? 1 : 0);
                        for (int i = 0; i < lineCount; i++)
                        {
                            NGUITools.AddChild(this.storeLineGrid, this.storeLine);
                        }
			
			    	    // repositionNow makes each UIGrid lay out its new children again; the
			    	    // scroll view is then reset to its start.
			    	    this.storeLineGrid.GetComponent<UIGrid>().repositionNow = true;
			    	    this.storeGoodsGrid.GetComponent<UIGrid>().repositionNow = true;
			    	    this.storeGoodsGrid.GetComponentInParent<UIScrollView>().ResetPosition();
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(LOG_PREFIX + "Initialize: " + ex.Message);
                        this.OnInitializeFailure();
                    }
                },
                onFailure: () =>
                {
                    if (this == null || this.gameObject == null)
                    {
                        return;
                    }

                    this.ToggleLoadingLayer(false);
    				this.OnInitializeFailure();
                });
        }

        public void ToggleLoadingLayer(bool active)
        {
            if (this.loadingGameObject != null)
            {
                this.loadingGameObject.SetActive(active);
            }
        }

        public void PersonalInfo_OnClick()
        {
            // The loading layer covers the wait for the CGI reply, and both callbacks hide it
            // again.
            this.ToggleLoadingLayer(true);
            Adapter.RegisterInfoGet(
                onSuccess: (isSet, info) =>
                {
                    this.ToggleLoadingLayer(false);
                    var popup = GameObject.FindObjectOfType<UIRoot>();
                    var prefab = (GameObject)Resources.Load("Prefabs/Lobby/Exchange/ExchangePersonalInfoPopup");
                    var popupObj = NGUITools.AddChild(popup.gameObject, prefab);
                    var popupScript = popupObj.GetComponent<PersonalInfoPopup>();
                    // isSet chooses between opening the popup with stored info and opening an
                    // empty form.
                    if (isSet) {
                        popupScript.Initialize(info);
                    }
                    else
                    {
                        popupScript.Initialize();
                    }
                },
                onFailure: () =>
                {
                    this.ToggleLoadingLayer(false);
                    this.ShowError_NetworkError("个人信息读取失败");
                });
        }

        public void ExchangeRecord_OnClick()
        {
            var popup = GameObject.FindObjectOfType<UIRoot>();
            var prefab = (GameObject)Resources.Load("Prefabs/Lobby/Exchange/ExchangeRecordPopup");
            var popupObj = NGUITools.AddChild(popup.gameObject, prefab);
        }

        public void Notice_OnClick()
        {
            var popup = GameObject.FindObjectOfType<UIRoot>();
            var prefab = (GameObject)Resources.Load("Prefabs/Lobby/Exchange/ExchangeNoticePopup");
            var popupObj = NGUITools.AddChild(popup.gameObject, prefab);
        }

        private void OnInitializeFailure()
        {
        }

        private void ClearGrids()
        {
            // GetComponentsInChildren also returns the grid's own transform and deeper
            // descendants. Filtering on parent destroys only direct children, and their
            // descendants go with them.
            var ts = this.storeGoodsGrid.GetComponentsInChildren<Transform>();
            for (var i = 0; i < ts.Length; i++)
            {
                if (ts[i].parent == this.storeGoodsGrid.transform)
                {
                    UnityEngine.Object.Destroy(ts[i].gameObject);
                }
            }
            ts = this.storeLineGrid.GetComponentsInChildren<Transform>();
            for (var i = 0; i < ts.Length; i++)
            {
                if (ts[i].parent == this.storeLineGrid.transform)
                {
                    UnityEngine.Object.Destroy(ts[i].gameObject);
                }
            }
        }

        private void ShowError_NetworkError(string description = null)
        {
            // A description, when given, is appended inside full-width parentheses after the base
            // message.
            var message = "网络故障，请稍后再试。";
            if (description != null)
            {
                message += string.Format("（{0}）", description);
            }
            Alert.ShowAlert(message, onConfirm: () => {});
        }
    }
}
