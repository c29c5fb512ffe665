/*
 * Keeps a static, in-memory cache of the player's inventory and refreshes it by request and
 * response through TSDKWrapper. Refresh registers a time-limited response handler, optionally
 * queues the caller's success and failure callbacks, then sends the request. On a successful
 * response the handler rebuilds Items, skips expired entries and tags each item with its type from
 * the store config, then raises onRefresh and settles the queue. Get, GetArray and Has read only
 * what the last successful refresh stored, and each Item constructor takes its Order from the same
 * store-config lookup.
 */
using System;
using System.Collections.Generic;
using MyBag;
using TSDKMessage;
using UnityEngine;

namespace MyBag
{
    /// <summary>
    /// 我的背包 - 数据类
    /// </summary>
    public static class Data
    {
        private const string LOG_PREFIX = "MyBag, Data: ";
        /// <summary>
        /// Seconds of unscaled time a queued success callback may wait; one queued longer than this
        /// when a successful response arrives is dropped, and neither of its callbacks runs.
        /// </summary>
        private const float FETCH_TIMEOUT = 8;

        private struct TimeCallbackPair
        {
            public int UniqueId;
            public float Time;
            public Action Callback;
            public Action OnFailure;
        }
        /// <summary>
        /// Shared by every Refresh call: whichever response or timeout comes next settles and
        /// clears all entries, including those queued by earlier calls.
        /// </summary>
        private static List<TimeCallbackPair> Callbacks = new List<TimeCallbackPair>(32);
        /// <summary>
        /// Keyed by item ID; holds only items that were unexpired when the last successful response
        /// was processed.
        /// </summary>
        private static Dictionary<int, Item> Items = new Dictionary<int, Item>();
        public static event Action onRefresh = () => { };
        public static void Refresh(Action onSuccess = null, Action onFailure = null) {
            // The trailing argument 8 is the handler's time limit; the first lambda handles a
            // response and the second runs when none arrives in time.
            TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<T2UMsgResponseItemInfos>(TSDKToUnity.RspGetItemInfo, (int ILen, T2UMsgResponseItemInfos message) => {
                if (message.result == 0) {
                    Logger.Log("MyBag, Data: inventory refreshed. ({0} items)", message.count);
                    Dictionary<int, CfgAvailableItem> allAvailableItems = AllAvailableItems();
                    // Cleared only on a successful result, so a failed or timed-out refresh leaves
                    // the previous contents in place.
                    Items.Clear();
                    for (int index = 0; index < message.count; index++) {
                        Item item = new Item(ref message.infos[index]);
                        Logger.Log("MyBag, Data: Item #{0}: {1} (x{2}), buy at {3}, valid until {4}", index, item.ID, item.Count, item.BuyAt.ToString(), item.ValidUntil.ToString());
                        if (item.ValidUntil < System.DateTime.Now) {
                            continue;
                        }
                        if (allAvailableItems.ContainsKey(item.ID)) {
                            CfgAvailableItem cfgAvailableItem = allAvailableItems[item.ID];
                            item.Type = cfgAvailableItem.Type;
                        }
                        else {
                            item.Type = global::Item.Type.NotSpecified;
                        }
                        // Dictionary.Add throws if the response lists the same ID twice, which
                        // would stop the loop before onRefresh and the callbacks run.
                        Items.Add(message.infos[index].iD, item);
                    }
                    onRefresh();
                    float unscaledTime = UnityEngine.Time.unscaledTime;
                    for (int index = 0; index < Callbacks.Count; index++) {
                        // Example: a caller queued at 100.0 s is called back if the response lands
                        // at 107.5 s (7.5 ≤ 8), but is silently dropped if it lands at 109.0 s.
                        if (unscaledTime - Callbacks[index].Time <= FETCH_TIMEOUT) {
                            Callbacks[index].Callback();
                        }
                    }
                    Callbacks.Clear();
                }
                else {
                    Logger.Log("MyBag, Data: inventory refresh FAILED. ({0})", message.result);
                    // A failed result calls every queued OnFailure, whatever its age.
                    for (int index = 0; index < Callbacks.Count; index++) {
                        Callbacks[index].OnFailure();
                    }
                    Callbacks.Clear();
                }
            }, () => {
                Logger.Log("MyBag, Data: inventory refresh FAILED.");
                for (int index = 0; index < Callbacks.Count; index++) {
                    Callbacks[index].OnFailure();
                }
                Callbacks.Clear();
            }, 8);
            // Callbacks are queued only when both are given; with either one missing, the request
            // is still sent but this caller gets no notification.
            if (onSuccess != null && onFailure != null) {
                TimeCallbackPair item = new TimeCallbackPair();
                item.UniqueId = TSDKWrapper.NextUniqueID;
                item.Time = UnityEngine.Time.unscaledTime;
                item.Callback = onSuccess;
                item.OnFailure = onFailure;
                Callbacks.Add(item);
            }
            TSDKMessage.U2TMsgRequestItemInfo message;
            message = new TSDKMessage.U2TMsgRequestItemInfo();
            message.cmdId = (int)TSDKMessage.UnityToTSDK.ReqGetItemInfo;
            message.uin = LocalStorage.Uin;
            TSDKWrapper.Instance.OnTSDKMessage(message);
        }
        public static void Clear() {
            Items.Clear();
        }

        /// <summary>
        /// Never returns null: an unknown ID yields a fresh Item with Count 0 and the default Type,
        /// which is not added to the cache.
        /// </summary>
        public static Item Get(int id) {
            Item item = null;
            return Items.TryGetValue(id, out item) ? item : new Item(id);
        }

        /// <summary>
        /// Returns a new array, so resizing it or replacing its entries does not change the cache;
        /// order follows the dictionary's enumeration.
        /// </summary>
        public static Item[] GetArray() {
            Item[] array = new Item[Items.Values.Count];
            Items.Values.CopyTo(array, 0);
            return array;
        }
        public static bool Has(global::Item.Type type) {
            foreach (KeyValuePair<int, Item> pair in Items) {
                if (pair.Value.Type == type) {
                    return true;
                }
            }
            return false;
        }
        public static Dictionary<int, CfgAvailableItem> AllAvailableItems() {
            return _AllAvailableItems(null);
        }

        public static Dictionary<int, CfgAvailableItem> AllAvailableItems(global::Item.Type type) {
            return _AllAvailableItems(type);
        }
        /// <summary>
        /// A null type means no filter. A missing config or item list gives an empty dictionary,
        /// and every call builds a new dictionary.
        /// </summary>
        private static Dictionary<int, CfgAvailableItem> _AllAvailableItems(global::Item.Type? type) {
            StoreConfig config = ConfigProvider.Instance.GetConfig<StoreConfig>();
            if (config == null || config.AvailableItems == null) {
                return new Dictionary<int, CfgAvailableItem>();
            }
            CfgAvailableItem[] availableItems = config.AvailableItems;
            Dictionary<int, CfgAvailableItem> dictionary = new Dictionary<int, CfgAvailableItem>(availableItems.Length);
            for (int index = 0; index < availableItems.Length; index++) {
                CfgAvailableItem cfgAvailableItem = availableItems[index];
                if (!type.HasValue || type.HasValue && cfgAvailableItem.Type == type.Value) {
                    dictionary.Add(cfgAvailableItem.ID, cfgAvailableItem);
                }
            }
            return dictionary;
        }
    }
    /// <summary>
    /// 我的背包 - 道具类
    /// </summary>
    public class Item
    {
        public global::Item.Type Type;
        public int ID;
        public int Count;
        public int Order;
        public System.DateTime BuyAt;
        public System.DateTime AvailibleFrom;
        public System.DateTime ValidUntil;
        public bool NeverExpires;
        public Item(int id) {
            ID = id;
            Count = 0;
        }
        public Item(ref T2UMsgResponseItemInfo item) {
            ID = item.iD;
            Count = item.count;
            BuyAt = Helper.TimestampToDateTime(item.buyTime);
            AvailibleFrom = Helper.TimestampToDateTime(item.startTime);
            // A validTime of 0 marks a never-expiring item; it is stored as DateTime.MaxValue, so
            // the expiry check in Data.Refresh keeps it.
            ValidUntil = item.validTime == 0 ? System.DateTime.MaxValue : Helper.TimestampToDateTime(item.validTime);
            NeverExpires = item.validTime == 0;
            Dictionary<int, CfgAvailableItem> allAvailableItems = Data.AllAvailableItems();
            // IDs missing from the store config get int.MaxValue; each call rebuilds the config
            // dictionary, once per item during a refresh.
            Order = allAvailableItems.ContainsKey(ID) ? allAvailableItems[ID].Order : int.MaxValue;
        }
    }
}
