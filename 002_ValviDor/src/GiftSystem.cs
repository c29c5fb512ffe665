/*
 * Sends the local player's table gifts and plays incoming gift notifications one at a time.
 * SendGift stamps the target in a static record map, registers a one-shot response handler and
 * then sends the request. ReceiveGift queues each notification and starts a repeating 3-second
 * ShowGiftAnimation tick if none is running. Each tick dequeues one message, resolves the gift
 * config and both players' seats, shows charm-limit prompts, plays the flight animation or
 * nothing, and shows charm-change popups. The tick cancels itself on an empty queue, and a Balance
 * data-layer message stops playback and clears both the queue and the records.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using TSDKMessage;
using ValviDor.Model;

public class GiftSystem : MonoBehaviour
{
    /// <summary>
    /// Prevents a second InvokeRepeating from starting. ReceiveGift sets it; an empty-queue tick or
    /// a Balance message clears it.
    /// </summary>
    private bool playingGiftAnimation = false;
    private Queue<T2UMsgNotifyGiveGiftOnTable> giftMessageQueue = new Queue<T2UMsgNotifyGiveGiftOnTable>();
    /// <summary>
    /// Static, so it is shared by every GiftSystem and outlives this component. It maps a target
    /// uin to the local time of the last SendGift to that target, and only a Balance message
    /// empties it.
    /// </summary>
    private static Dictionary<uint, DateTime> giftRecords = new Dictionary<uint, DateTime>();
    /// <summary>
    /// Indexed by localSeatId. ShowGiftAnimation accepts only seats 0 to 3, so this array needs at
    /// least four entries.
    /// </summary>
    public Transform[] playerFaces;
    public GameObject giftAnimationPrefab;
    public GameObject charmAnimationPrefab;

    public static Dictionary<uint, DateTime> GiftRecords
    {
        get { return giftRecords; }
    }

    public void OnEnable()
    {
        // Paired with the unregister in OnDisable, so notifications reach ReceiveGift only while
        // this component is enabled.
        TSDKWrapper.Instance.RegisterMessageHandler<T2UMsgNotifyGiveGiftOnTable>(TSDKToUnity.OnNotifyGiveGiftOnTable, false, ReceiveGift);
        GetComponent<PlaySceneData>().OnDataLayerMessage += OnDataLayerMessage;
    }

    public void OnDisable()
    {
        // The Unity bool check skips unregistering when the wrapper instance is missing or
        // destroyed.
        if (TSDKWrapper.Instance)
        {
            TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKToUnity.OnNotifyGiveGiftOnTable);
        }
        GetComponent<PlaySceneData>().OnDataLayerMessage -= OnDataLayerMessage;
    }

    public void SendGift(int itemId, short sourceTableId, string sourceNick, uint targetUin)
    {
        // Written before the request goes out, so the entry exists even when the server later
        // rejects the gift.
        GiftRecords[targetUin] = DateTime.Now;
        U2TMsgRequestGiveGiftOnTable u2tMsgGiveGiftRequest = new U2TMsgRequestGiveGiftOnTable();
        u2tMsgGiveGiftRequest.cmd = (short)TSDKUnityToTSDKCmd.OnRequestGiveGiftOnTable;
        u2tMsgGiveGiftRequest.targetUin = targetUin;
        u2tMsgGiveGiftRequest.tableId = sourceTableId;
        u2tMsgGiveGiftRequest.itemId = itemId;
        u2tMsgGiveGiftRequest.nickName = TSDKWrapper.GetBytes(sourceNick, 256);
        // The reply handler is registered before the request is sent. Result 12917 opens a dialog
        // whose two callbacks open store page 1 or the timed bean request. Any other nonzero
        // result shows a generic failure prompt, and zero shows nothing.
        TSDKWrapper.Instance.RegisterMessageHandler<T2UMsgResponseGiveGiftOnTable>(TSDKToUnity.OnGiveGiftOnTable, true, (iLen, message) =>
        {
            if(message.result == 12917)
            {
                Alert.ShowAlert("本局需保留足够豆子用于结算，再买点豆子吧！", () =>
                {
                    StoreNew.ShowStore(1);
                }, () =>
                {
                    RequestBean.ShowRequestBeanTimeLimit();
                });
            }
            else if (message.result != 0)
            {
                Prompt.Show("礼物赠送失败", Prompt.PromptPosition.CENTER, false);
            }
        });
        TSDKWrapper.Instance.OnTSDKMessage(u2tMsgGiveGiftRequest);
    }

    public void ReceiveGift(int iLen, T2UMsgNotifyGiveGiftOnTable message)
    {
        if (!playingGiftAnimation)
        {
            // The first tick runs with no delay and later ticks come every 3 seconds. For example,
            // three notifications arriving together play at t=0, 3 and 6, and the empty-queue tick
            // at t=9 stops the repetition.
            InvokeRepeating("ShowGiftAnimation", 0, 3.0f);
            playingGiftAnimation = true;
        }
        giftMessageQueue.Enqueue(message);
    }

    public void ShowGiftAnimation()
    {
        // Playback stops on the tick after the last message, not right after that message plays.
        if (giftMessageQueue.Count == 0)
        {
            CancelInvoke("ShowGiftAnimation");
            playingGiftAnimation = false;
            return;
        }
        T2UMsgNotifyGiveGiftOnTable message = giftMessageQueue.Dequeue();
        GiftConfigT giftConfig = ConfigProvider.Instance.GetConfig<StoreConfig>().GiftConfig;
        GiftItem gift = null;
        // Linear search of the configured gifts by itemId; the first match wins.
        foreach (GiftItem item in giftConfig.ItemSet)
        {
            if (item.id == message.itemId)
            {
                gift = item;
                break;
            }
        }
        // A bad message is dropped without stopping the repetition, so the next queued gift waits
        // for the next 3-second tick.
        if (gift == null)
        {
            Logger.Log("Error : Invalid itemId");
            return;
        }
        PlayerDataVO sourcePlayer = PlayerDataMgr.Instance.GetPlayerByUin(message.sourceUin);
        PlayerDataVO targetPlayer = PlayerDataMgr.Instance.GetPlayerByUin(message.targetUin);
        if (sourcePlayer == null || targetPlayer == null)
        {
            Logger.Log("Error : Player doesn't exist");
            return;
        }
        // Seats outside 0 to 3 would index past playerFaces, so such a message is logged and
        // skipped.
        if (sourcePlayer.localSeatId < 0 || sourcePlayer.localSeatId >= 4 || targetPlayer.localSeatId < 0 || targetPlayer.localSeatId >= 4)
        {
            Logger.Log("Error : Player sourcePlayer.localSeatId={0},targetPlayer.localSeatId={1}", sourcePlayer.localSeatId, targetPlayer.localSeatId);
            return;
        }
        // Both positions are converted into this object's local space because the animation
        // objects are added as its children.
        Vector3 sourcePosition = transform.InverseTransformPoint(playerFaces[sourcePlayer.localSeatId].position);
        Vector3 targetPosition = transform.InverseTransformPoint(playerFaces[targetPlayer.localSeatId].position);

        string prompt = string.Empty;
        // When both sides hit a limit, the target's result overrides the source's. For example, a
        // source at the upper limit and a target at the lower limit yield the lower-limit wording
        // for both names.
        bool charmLimitReached = true;
        if (message.sourceCharmResult != (int)CharmLimitResult.LimitNormal)
        {
            charmLimitReached = message.sourceCharmResult == (int)CharmLimitResult.LimitUpReached;
            prompt += sourcePlayer.nickString + " ";
        }
        if (message.targetCharmResult != (int)CharmLimitResult.LimitNormal)
        {
            charmLimitReached = message.targetCharmResult == (int)CharmLimitResult.LimitUpReached;
            if (message.sourceCharmResult != (int)CharmLimitResult.LimitNormal)
            {
                prompt += "和 ";
            }
            prompt += targetPlayer.nickString + " ";
        }
        if (prompt != string.Empty)
        {
            prompt += "的今日魅力值已经达到";
            prompt += charmLimitReached ? "上限" : "下限";
            Prompt.Show(prompt, Prompt.PromptPosition.CENTER, false);
        }

        Ver0 content = new Ver0(gift.version);
        // When the gift's version is newer than Ver0.Current, no animation is created. Otherwise a
        // GiftAnimation child flies the gift's animation from the source face to the target face.
        if (Ver0.Current < content)
        {
            if (prompt != string.Empty)
            {
                string giftPrompt = sourcePlayer.nickString + " 送给 " + targetPlayer.nickString + " 一个" + gift.name;
                Prompt.Show(giftPrompt, Prompt.PromptPosition.CENTER, false);
            }
        }
        else
        {
            GameObject giftAnimationObject = NGUITools.AddChild(gameObject, giftAnimationPrefab);
            GiftAnimation giftAnimation = giftAnimationObject.GetComponent<GiftAnimation>();
            giftAnimation.Initialize(sourcePosition, targetPosition, gift.animation);
        }

        // Charm popups run for both players whichever branch was taken above; ShowCharmAnimation
        // skips a zero delta.
        ShowCharmAnimation(sourcePlayer.localSeatId, sourcePosition, message.sourceCharmDelta);
        ShowCharmAnimation(targetPlayer.localSeatId, targetPosition, message.targetCharmDelta);
    }

    private void ShowCharmAnimation(int localSeatId, Vector3 position, int charmDelta)
    {
        if (charmDelta != 0)
        {
            GameObject charmAnimationObject = NGUITools.AddChild(gameObject, charmAnimationPrefab);
            // Seat 3's popup is placed 90 units below its face and every other seat's 90 units
            // above. For example, a face at (0, 200) on seat 3 gives (0, 110).
            Vector3 charmPosition = localSeatId == 3 ? position - new Vector3(0, 90) : position + new Vector3(0, 90);
            charmAnimationObject.GetComponent<CharmChangeAnimation>().Initialize(ValviDor.Model.LocalSeat.LocalSeatHelper.IsMe(localSeatId), charmPosition, charmDelta);
        }
    }

    private void OnDataLayerMessage(DataLayerMessage message)
    {
        // Settlement resets everything: the tick stops, pending gifts are dropped and the static
        // send records start fresh.
        if (message == DataLayerMessage.Balance)
        {
            CancelInvoke("ShowGiftAnimation");
            playingGiftAnimation = false;
            giftMessageQueue.Clear();
            GiftRecords.Clear();
        }
    }
}
