/*
 * Drives the card tracker (记牌器) and several table widgets of the main game view. Played cards
 * arrive as packed ints from three sources: live plays, the per-seat arrays replayed in
 * UpdateRemeberInfo, and a reconnect record replayed in ReconnectRemeberCard.
 * UpdateRemeberCardBaseStatus decodes each card, fills the next slot of the giver's seat row and
 * dims one of that card's two tracker sprites. Trump setup writes a separate status array,
 * remberCardBase, which GetLineString and GetJokerString turn into NGUI color-tagged text. The
 * tracker button's visibility depends on an item query, a store purchase message and the
 * GS_MING_START_HAND..GS_QIANG_BANKER status range. The remaining methods set up and redraw the
 * scene tip, buttons, score board, raised hands, banker icons, clock and network signal from the
 * shared play data psd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ValviDor.Model;
using ValviDor.Presenter;
using System.Text;
using TSDKMessage;
using System;

public partial class MainGameViewController : MonoBehaviour
{
    /// <summary>
    /// Decodes each packed card of one play and shows it in two places: the giver's seat row and
    /// the central tracker. whoGiveCards picks the seat row through GetIndexFromWhoGiveCards.
    /// GIVE_ERROR_CHECK skips the seat row but still dims the tracker. A null array does nothing.
    /// </summary>
    public void UpdateRemeberCardBaseStatus(int[] giveCards, int whoGiveCards)
    {
        Logger.Log("beyond UpdateRemeberCardBaseStatus");
        if (giveCards == null)
        {
            return;
        }

        // giveCardFaild alternates calls while psd.IsFailShuaiPai holds: a call that finds it true
        // clears it and drops the play, and the next call sets it again and is processed. Every
        // call outside a failed throw leaves the flag true, so the first notice once
        // IsFailShuaiPai holds is the dropped one.
        if (psd.IsFailShuaiPai && giveCardFaild)
        {
            //甩牌失败要特殊处理，通知为4次甩牌失败，需要两次有效处理
            giveCardFaild = false;
            return;
        }
        else
        {
            giveCardFaild = true;
        }

        int whosCardsIndex = GetIndexFromWhoGiveCards(whoGiveCards);
        string shapeString = string.Empty;

        Logger.Log("beyond giveCards.Length:" + giveCards.Length);
        for (int i = 0; i < giveCards.Length; i++)
        {
            int cardvalue = giveCards[i];
            // The high nibble is the suit and the low nibble the rank; e.g. 0x2D gives shape 2 and
            // num 13.
            byte shape = (byte)((0XF0 & cardvalue) >> 4);
            byte num = (byte)(0X0F & cardvalue);
            Logger.Log("beyond :" + i + " shape:" + shape + " num:" + num);

            int cardIndex = 0;

            // The suit sets the base of a 26-slot block in colorCardObject, two slots per rank:
            // shape 1 → 0, 3 → 26, 2 → 52, 4 → 78. An unknown shape leaves base 0 and keeps
            // shapeString from the previous card.
            switch (shape)
            {
                case 0X1:
                    cardIndex = 0;
                    shapeString = "黑桃";
                    break;
                case 0X2:
                    cardIndex = 52;
                    shapeString = "红桃";
                    break;
                case 0X3:
                    cardIndex = 26;
                    shapeString = "梅花";
                    break;
                case 0X4:
                    cardIndex = 78;
                    shapeString = "方块";
                    break;
                default:
                    break;
            }

            // num 0xe and 0xf ignore the suit base and go to 104 and 106. Other ranks put num 1
            // first and then descend with offset (14 − num) × 2, so num 13 gives +2 and num 2
            // gives +24; e.g. shape 3, num 12 → 26 + 4 = 30.
            if (num == 0xe)
            {
                cardIndex = 104;
            }
            else if (num == 0xf)
            {
                cardIndex = 106;
            }
            else
            {
                cardIndex += num == 1 ? 0 : (15 - num - 1) * 2;
            }

            //甩牌时遍历所有4个玩家，区分是自己出的牌还是其他人出的牌有助于时序讨论，尤其是在各种非流程性甩牌的时候
            Logger.Log("beyond seatCard start whoGiveCards:" + whoGiveCards + "i:" + i);
            // seatCardCompareBase[seat] is the next free slot in that seat's row. It advances once
            // for each card placed.
            if (whoGiveCards != (int)HuanLeGameSo.TGiveErrorCode.GIVE_ERROR_CHECK)
            {
                // A value of 25 means the row is full. break leaves the whole loop, so this card
                // and every later card in the array also miss the tracker update.
                if (seatCardCompareBase[whosCardsIndex] >= 25)
                {
                    //无效值跳出
                    break;
                }
                //剩余牌发放
                UISprite seatcardImageSprite = seatCardObject[whosCardsIndex][seatCardCompareBase[whosCardsIndex]].transform.GetComponent<UISprite>();
                // For SUB_S_GIVE_SMALL_KING and SUB_S_GIVE_BIG_KING, the numbered card object is
                // destroyed and replaced by a JokerCardSprite prefab under seatBackgroundSprite at
                // the same local position. The row array therefore keeps pointing at a live
                // object.
                if (num == (byte)HuanLeGameSo.ECARD.SUB_S_GIVE_SMALL_KING || num == (byte)HuanLeGameSo.ECARD.SUB_S_GIVE_BIG_KING)
                {
                    Vector3 cardPos = seatCardObject[whosCardsIndex][seatCardCompareBase[whosCardsIndex]].transform.localPosition;
                    //花色数字卡牌
                    GameObject.Destroy(seatCardObject[whosCardsIndex][seatCardCompareBase[whosCardsIndex]]);

                    seatCardObject[whosCardsIndex][seatCardCompareBase[whosCardsIndex]] = NGUITools.AddChild(seatBackgroundSprite.gameObject, Resources.Load("Prefabs/JokerCardSprite") as GameObject);
                    seatCardObject[whosCardsIndex][seatCardCompareBase[whosCardsIndex]].transform.localPosition = cardPos;

                    UISprite seatcardNumSprite = seatCardObject[whosCardsIndex][seatCardCompareBase[whosCardsIndex]].transform.Find("ImageSprite").GetComponent<UISprite>();
                    // The replacement's ImageSprite child gets the small or big joker sprite to
                    // match the rank.
                    if (num == (byte)HuanLeGameSo.ECARD.SUB_S_GIVE_SMALL_KING)
                    {
                        seatcardNumSprite.spriteName = "GiveCardSmallJoker";
                    }
                    else if (num == (byte)HuanLeGameSo.ECARD.SUB_S_GIVE_BIG_KING)
                    {
                        seatcardNumSprite.spriteName = "GiveCardBigJoker";
                    }
                }
                else
                {   //文字图片卡牌
                    // Other cards keep their object. The rank text comes from
                    // GetSeatBackgroundCardNumString, hearts and diamonds get a dark red label,
                    // and the suit sprite is named by the Chinese suit string itself.
                    UILabel seatcardNumLabel = seatCardObject[whosCardsIndex][seatCardCompareBase[whosCardsIndex]].transform.Find("NumLabel").GetComponent<UILabel>();
                    seatcardNumLabel.text = GetSeatBackgroundCardNumString(num);
                    if (shapeString == "红桃" || shapeString == "方块")
                    {
                        seatcardNumLabel.color = new Color(0.7019608f, 0.11372549f, 0.27450982f);
                    }
                    UISprite seatcardShapeSprite = seatCardObject[whosCardsIndex][seatCardCompareBase[whosCardsIndex]].transform.Find("ShapeSprite").GetComponent<UISprite>();
                    seatcardShapeSprite.spriteName = shapeString;
                    //文字图片激活
                    seatcardImageSprite.gameObject.SetActive(true);
                }
                seatCardCompareBase[whosCardsIndex]++;
            }

            //中间记牌器的修改，普通修改2个，王修改4个
            if (cardIndex < 104)
            {
                // Each card has two tracker slots, index and index + 1. The first play dims the
                // first slot to alpha 0.15; a later play finds that exact alpha and dims the
                // neighbour. The 104 bound only splits suit cards from the 104/105 and 106/107
                // pairs; both branches run the same steps.
                UISprite remeberCardSprite = colorCardObject[cardIndex].transform.GetComponent<UISprite>();
                if (remeberCardSprite.alpha == 0.15f)
                {
                    remeberCardSprite = colorCardObject[cardIndex + 1].transform.GetComponent<UISprite>();
                }
                remeberCardSprite.alpha = 0.15f;
            }
            else if (cardIndex < 108)
            {
                UISprite remeberCardSprite = colorCardObject[cardIndex].transform.GetComponent<UISprite>();
                if (remeberCardSprite.alpha == 0.15f)
                {
                    remeberCardSprite = colorCardObject[cardIndex + 1].transform.GetComponent<UISprite>();
                }
                remeberCardSprite.alpha = 0.15f;
            }
        }
    }

    /// <summary>
    /// 获得通知的方位定义和南北家Seat不一致需要转换
    /// </summary>
    /// <param name="whoGiveCards"></param>
    /// <returns></returns>
    private int GetIndexFromWhoGiveCards(int whoGiveCards)
    {
        // Maps the server's seat number to the row index used by seatCardObject and
        // seatCardCompareBase: 0→1, 1→3, 2→0, 3→2. Any other value falls to 0, so an unexpected
        // giver writes into row 0.
        switch (whoGiveCards)
        {
            //other
            case 0:
                return 1;
            //self
            case 1:
                return 3;
            //other
            case 2:
                return 0;
            //self
            case 3:
                return 2;
            default:
                return 0;
        }
    }
    /// <summary>
    /// 1～4指主牌为（1-3）花色/（4）拖拉机 时为主牌为主花色的情况下，记牌器的初始牌状态
    /// 保证大王可以被所有记牌器状态覆盖，主牌的初始记牌状态不会覆盖当前次的记牌状态
    /// </summary>
    /// <param name="trumpShape">1-4 定义上和服务器保持一致</param>
    /// <param name="trumpNum">1-13</param>
    private void SetRemeberCardTrumpStatus(int trumpShape, int trumpNum)
    {
        // The tracker is reset before the arguments are checked, so out-of-range input still
        // leaves it cleared with no trump marked.
        int numStartIndex = 0;
        InitRemeberCardStatus();

        if (trumpShape < 0 || trumpShape > 4)
        {
            return;
        }

        if (trumpNum < 0 || trumpNum > 15)
        {
            return;
        }
        // trumpShape 0 selects the four entries from 104 up. Values 1–4 select a 26-entry suit
        // block, using the same base order as the played-card decoder (1→0, 3→26, 2→52, 4→78).
        // Marked entries are set to 1, which GetLineString draws red.
        switch (trumpShape)
        {
            case 0:
                numStartIndex = 104;
                break;
            case 1:
                numStartIndex = 0;
                break;
            case 2:
                numStartIndex = 52;
                break;
            case 3:
                numStartIndex = 26;
                break;
            case 4:
                numStartIndex = 78;
                break;
            default:
                break;
        }

        if (trumpShape == 0)
        {
            //拖拉机王只有大小王两张牌
            for (int i = numStartIndex; i < numStartIndex + 4; i++)
            {
                remberCardBase[i] = 1;
            }
        }
        else
        {
            // A suit trump marks its whole 26-entry block; e.g. trumpShape 2 marks 52–77.
            for (int i = numStartIndex; i < 26 + numStartIndex; i++)
            {
                remberCardBase[i] = 1;
            }
        }

        //在对对应花色下设置级别数字为需要的状态，一定存在
        SetRemeberCardAlwaysTrumpStatus(trumpNum);
    }

    /// <summary>
    /// 1～4指主牌为（1-3）花色/（4）拖拉机 时为主牌为主花色的情况下，记牌器的初始牌状态
    /// 保证大王可以被所有记牌器状态覆盖，主牌的初始记牌状态不会覆盖当前次的记牌状态
    /// </summary>
    /// <param name="trumpNum">1-13</param>
    private void SetRemeberCardAlwaysTrumpStatus(int trumpNum)
    {
        // trumpNum outside 1–13 marks nothing here, so the 0, 14 and 15 accepted by the caller
        // only get the suit block.
        if (trumpNum < 1 || trumpNum > 13)
        {
            return;
        }

        // Rank n sits at entries 2n − 2 and 2n − 1 of each 26-entry block. E.g. trumpNum 10 marks
        // 18, 19, 44, 45, 70, 71, 96 and 97, which covers both copies in every suit.
        for (int i = 0; i < 4; i++)
        {
            remberCardBase[2 * trumpNum - 2 + 26 * i] = 1;
            remberCardBase[2 * trumpNum - 1 + 26 * i] = 1;
        }
    }

    /// <summary>
    /// 根据花色获得记牌器字符串
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private string GetLineString(int index)
    {
        // Uses the suit numbering 1–4 and returns null for any other index.
        int startIndex = 0;
        switch (index)
        {
            case 1:
                startIndex = 0;
                break;
            case 2:
                startIndex = 52;
                break;
            case 3:
                startIndex = 26;
                break;
            case 4:
                startIndex = 78;
                break;
            default:
                return null;
        }
        string outString = string.Empty;
        // Walks one suit block two entries at a time. i / 2 + 1 is the rank, shown as A, 2–10, J,
        // Q or K, and a space follows each pair, e.g. A A 2 2 with a color tag around each symbol.
        for (int i = 0; i < 26; i++)
        {
            string inString = string.Empty;
            Logger.Log("beyond : i/2 + 1:" + (i / 2 + 1) + " i:" + i);
            switch (i / 2 + 1)
            {
                case 1:
                    inString = "A";
                    break;
                case 11:
                    inString = "J";
                    break;
                case 12:
                    inString = "Q";
                    break;
                case 13:
                    inString = "K";
                    break;
                default:
                    inString = ((i / 2) + 1) + string.Empty;
                    break;
            }

            string colorString = string.Empty;
            // Status 0 is drawn black, 1 (trump) red and 2 gray. Any other value gets no color
            // prefix but still ends with the NGUI closing tag [-].
            switch (remberCardBase[i + startIndex])
            {
                case 0:
                    colorString = "[000000]";
                    break;
                case 2:
                    colorString = "[DCDCDC]";
                    break;
                case 1:
                    colorString = "[FF0000]";
                    break;
                default:
                    break;
            }

            outString = outString + colorString + inString + "[-]";
            if (i % 2 == 1)
            {
                outString += " ";
            }
        }
        return outString;
    }

    /// <summary>
    /// 得到大小王记牌器字符串
    /// </summary>
    /// <returns></returns>
    private string GetJokerString()
    {
        string outString = string.Empty;

        int startIndex = 104;

        // Entries 104 and 105 default to red and 106 and 107 to black. Each turns gray when its
        // status is 2, giving four JOKER words.
        for (int i = startIndex; i < startIndex + 2; i++)
        {
            string colorString;
            if (remberCardBase[i] == 2)
            {
                colorString = "[DCDCDC]JOKER [-]";
            }
            else
            {
                colorString = "[FF0000]JOKER [-]";
            }
            outString += colorString;
        }
        for (int i = startIndex + 2; i < startIndex + 4; i++)
        {
            string colorString;
            if (remberCardBase[i] == 2)
            {
                colorString = "[DCDCDC]JOKER [-]";
            }
            else
            {
                colorString = "[000000]JOKER [-]";
            }
            outString += colorString;
        }

        return outString;
    }


    /// <summary>
    /// 断线重连接，重连接信息根据服务器信息恢复记牌状态
    /// </summary>
    /// <param name="info">结构体</param>
    public void ReconnectRemeberCard(HuanLeGameSo.TCMD_NOTIFY_REPLAY_INFO info)
    {
        // Only the first TLV of type TLV_INFO_GET_CARDS_REQ_REC_EX is used; the loop breaks after
        // handling it.
        if (info == null)
        {
            Logger.Log("ReconnectRemeberCard return null info beyond");
            return;
        }
        Logger.Log("ReconnectRemeberCard start beyond info.nTLVNum" + info.nTLVNum);

        for (int i = 0; i < info.nTLVNum; i++)
        {
            Logger.Log("ReconnectRemeberCard beyond : " + info.nTLVNum + " info.astTLVInfo[i].nType:" + info.astTLVInfo[i].nType);
            if (info.astTLVInfo[i].nType == (int)HuanLeGameSo.TTLVType.TLV_INFO_GET_CARDS_REQ_REC_EX)
            {
                Logger.Log("success ------------- beyond ");
                // Exactly four seat records are required. Otherwise the method returns before
                // InitRemeberCardStatus, so the current tracker stays as it is.
                if (info.astTLVInfo[i].stValue.stCardsRecords.astRecords.Length != 4)
                {
                    return;
                }
                InitRemeberCardStatus();

                HuanLeGameSo.TCardsRecord[] records = new HuanLeGameSo.TCardsRecord[4];
                records = info.astTLVInfo[i].stValue.stCardsRecords.astRecords;
                // Record j holds iGiveCount plays. Each play's first iCardsNum cards are copied
                // into a new array and replayed with the seat from GetLocalSeatFrom(j), rebuilding
                // seat rows and tracker in play order, seat by seat.
                for (int j = 0; j < records.Length; j++)
                {
                    int count = records[j].iGiveCount;
                    HuanLeGameSo.TGiveCards[] givecards = records[j].astGiveCards;
                    Logger.Log("give " + count + " times card");
                    for (int k = 0; k < count; k++)
                    {
                        int cardNum = givecards[k].iCardsNum;
                        int[] cards = new int[cardNum];
                        for (int l = 0; l < cardNum; l++)
                        {
                            cards[l] = givecards[k].Cards[l];
                        }
                        UpdateRemeberCardBaseStatus(cards, PlaySceneData.Instance.GetLocalSeatFrom(j));
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// 记牌器
    /// </summary>
    private void CheckRemeberCardVaild()
    {
        // The handler is registered before the request goes out, with OnGetRemeberCardInfoFaild as
        // the failure callback and a limit of 5. The request carries the local uin.
        TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<T2UMsgResponseItemInfos>(TSDKToUnity.RspGetItemInfo, OnGetRemeberCardInfoSuccess, OnGetRemeberCardInfoFaild, 5);
        U2TMsgRequestItemInfo msgRequstInfo = new U2TMsgRequestItemInfo();
        msgRequstInfo.cmdId = (int)TSDKMessage.UnityToTSDK.ReqGetItemInfo;
        msgRequstInfo.uin = LocalStorage.Uin;
        Logger.Log("IfRemeberCardVaild OnTSDKMessage beyond ID:" + TSDKMessage.UnityToTSDK.ReqGetItemInfo);
        TSDKWrapper.Instance.OnTSDKMessage(msgRequstInfo);
    }

    /// <summary>
    /// 伴侣系统获得所有工具成功回调
    /// </summary>
    /// <param name="len"></param>
    /// <param name="itemInfo"></param>
    void OnGetRemeberCardInfoSuccess(int len, T2UMsgResponseItemInfos itemInfo)
    {
        Logger.Log("OnGetRemeberCardInfoSuccess beyond itemInfo.count:" + itemInfo.count + "psd.GameStatus:" + psd.GameStatus);
        // Keeps only returned items whose iD is among the bag's available tools. One match is
        // enough to mark the tracker usable.
        Dictionary<int, CfgAvailableItem> AvailableItems = MyBag.Data.AllAvailableItems(Item.Type.Tool);
        List<T2UMsgResponseItemInfo> availabelItemInfo = new List<T2UMsgResponseItemInfo>();
        for (int i = 0; i < itemInfo.count; i++)
        {
            if (AvailableItems.ContainsKey(itemInfo.infos[i].iD))
            {
                availabelItemInfo.Add(itemInfo.infos[i]);
            }
        }
        if (availabelItemInfo.Count > 0)
        {
            ifRemeberCardVaild = true;
            // The button is shown only while the status lies in
            // GS_MING_START_HAND..GS_QIANG_BANKER. A false result clears ifRemeberCardVaild but
            // leaves the button unchanged.
            if (psd.GameStatus >= HuanLeGameSo.GAME_STATUS.GS_MING_START_HAND && psd.GameStatus <= HuanLeGameSo.GAME_STATUS.GS_QIANG_BANKER)
            {
                remeberCardUIButton.gameObject.SetActive(true);
                Logger.Log("OnGetRemeberCardInfoSuccess beyond psd.GameStatus:" + psd.GameStatus);
            }
        }
        else
        {
            ifRemeberCardVaild = false;
        }
    }

    /// <summary>
    /// Only logs; ifRemeberCardVaild and the button keep their earlier state.
    /// </summary>
    void OnGetRemeberCardInfoFaild()
    {
        Logger.Log("OnGetRemeberCardInfoFaild beyond");
    }

    void OnStoreMessage(StoreNew.StoreMessage msg)
    {
        //购买记牌器成功后主动隐藏商城，服务器会发送记牌器状态通知（重连接但逻辑上同样适用）
        Logger.Log("OnStoreMessage beyond psd.GameStatus:" + psd.GameStatus);
        // Only BuyTools is handled, and only while the tracker button is hidden and the status is
        // in the same range used by OnGetRemeberCardInfoSuccess.
        switch (msg)
        {
            case StoreNew.StoreMessage.BuyTools:
                if (!remeberCardUIButton.gameObject.activeInHierarchy && psd.GameStatus >= HuanLeGameSo.GAME_STATUS.GS_MING_START_HAND && psd.GameStatus <= HuanLeGameSo.GAME_STATUS.GS_QIANG_BANKER)
                {
                    //彻底解决记牌器可用下，没有打开界面的问题
                    HuanLeGameSo.SJ_MSG_REQUEST_TYPE nReqType = HuanLeGameSo.SJ_MSG_REQUEST_TYPE.CMD_REQUEST_CARDS_RECORD;
                    // The request sends an empty body (nTLVNum 0) in the CMD_REQUEST_CARDS_RECORD
                    // slot of the request value.
                    HuanLeGameSo.USJReqMsgTVValue stReqTVValue = new HuanLeGameSo.USJReqMsgTVValue();
                    HuanLeGameSo.TCMD_CMD_REQUEST_CARDS_RECORD msgKingBomb = new HuanLeGameSo.TCMD_CMD_REQUEST_CARDS_RECORD();
                    msgKingBomb.nTLVNum = 0;
                    stReqTVValue.stREQUEST_CARDS_RECORD = msgKingBomb;
                    Logger.Log("send CMD_REQUEST_CARDS_RECORD beyond");
                    TSDKWrapper.Instance.SendGameMessage((int)nReqType, stReqTVValue);
                }
                break;
            default:
                break;
        }
    }

    void UpdateRemeberInfo()
    {
        Logger.Log("UpdateRemeberInfo beyond");
        // Clears the tracker, then replays the four stored arrays with whoGiveCards 0–3, which map
        // to seat rows 1, 3, 0 and 2. A null array is skipped, and the failed-throw toggle in
        // UpdateRemeberCardBaseStatus still applies to each call.
        InitRemeberCardStatus();
        //right
        UpdateRemeberCardBaseStatus(psd.m_RightRemeberCards, 0);
        UpdateRemeberCardBaseStatus(psd.m_MyselfRemeberCards, 1);
        UpdateRemeberCardBaseStatus(psd.m_LeftRemeberCards, 2);
        UpdateRemeberCardBaseStatus(psd.m_PartnerRemeberCards, 3);
    }
    void OnReceiveTSDKConnect(int ILen, CRspQueryDate message)
    {
        Logger.Log("OnReceiveTSDKConnect beyond remeberCardUIButton.gameObject.activeInHierarchy:" + remeberCardUIButton.gameObject.activeInHierarchy);
        // Rebuilds from psd.m_RelayInfo only while the tracker button is hidden.
        if (!remeberCardUIButton.gameObject.activeInHierarchy)
        {
            ReconnectRemeberCard(psd.m_RelayInfo);
        }
    }

    void OnReceiveTSDKDisConnect(int ILen, CRspQueryDate message)
    {
        // Only logs; no tracker or button state changes on disconnect.
        Logger.Log("OnReceiveTSDKDisConnect beyond");
    }

    /// <summary>
    /// 初始化场景提示框
    /// </summary>
    private void InitSceneTip()
    {
        // The tip shows only when the SceneTip node exists, the player is not in a game and the
        // room is normal. Otherwise the method returns without touching it.
        Transform sceneTipTransform = transform.Find("SceneTip");
        if (sceneTipTransform != null && !psd.IsInGame() && psd.isNormalRoom)
        {
            sceneTipTransform.gameObject.SetActive(true);
        }
        else
        {
            return;
        }

        IOSPrivateConfig iosConfig = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
        IEnumerator enumerator = null;
        // Looks for the first scene entry whose SceneID matches LocalStorage.SceneId. With no
        // match or a null list, the tip stays visible with its existing text.
        if (iosConfig.SceneDetailList != null)
        {
            enumerator = iosConfig.SceneDetailList.GetEnumerator();
            while (enumerator.MoveNext())
            {
                SceneDetailItem sceneInfo = (SceneDetailItem)enumerator.Current;
                if (sceneInfo.SceneID == LocalStorage.SceneId)
                {
                    UISprite tipFrame = transform.Find("SceneTip/Background").gameObject.GetComponent<UISprite>();
                    UILabel tipText = transform.Find("SceneTip/Background/Label").gameObject.GetComponent<UILabel>();
                    tipText.useFloatSpacing = true;
                    string theText = string.Empty;
                    // FieldType picks the text and frame height. Types 0 and 1 use 134, and type 2
                    // uses 90 with float spacing off. Type 3 uses 134 unless its LevelType is not
                    // TWO, FIVE, EIGHT or J, in which case the tip is hidden. Any other FieldType
                    // writes an empty string.
                    switch (sceneInfo.FieldType)
                    {
                        //穿主场次
                        case 0:
                            if (sceneInfo.IsFiveCross)
                            {
                                theText = "主牌从2打到A，本场不炒底，庄家扣底后大家可五主过河；\n我方牌型大，可出分牌（5、10、K）跑分，对手牌型大，尽量不出分牌";
                                tipFrame.height = 134;
                            }
                            else
                            {
                                theText = "主牌从2打到A，本场不炒底；我方牌型大，\n可出分牌（5、10、K）跑分，对手牌型大，尽量不出分牌";
                                tipFrame.height = 134;
                            }
                            break;
                        case 1:
                            // theText starts as a newline and becomes the five-trump phrase when
                            // IsFiveCross; either one is spliced into the middle of the sentence.
                            // A non-zero LevelType adds the single-card item to the order list.
                            theText = "\n";
                            if (sceneInfo.IsFiveCross)
                            {
                                theText = "炒底结束后，大家可以五主过\n河；";
                            }
                            if (sceneInfo.LevelType != 0)
                            {
                                theText = @"起始主牌随机，逐步向上打，庄家扣底后大家可炒底，" + theText +
                                    @"主牌炒底顺序 对大王 > 对小王 > 对黑桃 > 对红桃 > 对梅花 > 对方块 > 单张";
                            }
                            else
                            {
                                theText = @"主牌从2打到A，逐步向上打，庄家扣底后大家可炒底，" + theText +
                                    @"主牌炒底顺序 对大王 > 对小王 > 对黑桃 > 对红桃 > 对梅花 > 对方块";
                            }
                            tipFrame.height = 134;
                            break;
                        case 2:
                            if (sceneInfo.IsFiveCross)
                            {
                                theText = "，炒底之后可以五主过河";
                            }
                            // This short one-line tip turns off float spacing that was switched on
                            // above for the other types.
                            tipFrame.height = 90;
                            tipText.useFloatSpacing = false;
                            if (!sceneInfo.IsChaodiEnabled)
                            {
                                theText = @"在本场次对局中，主牌只打5、10、K，本场不炒底" + theText;
                            }
                            else
                            {
                                theText = @"在本场次对局中，主牌只打5、10、K，本场可炒底" + theText;
                            }
                            break;
                        case 3:
                            if (sceneInfo.LevelType == (uint)LevelType.TWO)
                            {
                                theText = @"主牌从2打起，任意一方打过5才能中断游戏";
                            }
                            else if (sceneInfo.LevelType == (uint)LevelType.FIVE)
                            {
                                theText = @"主牌从5打起，任意一方打过8才能中断游戏";
                            }
                            else if (sceneInfo.LevelType == (uint)LevelType.EIGHT)
                            {
                                theText = @"主牌从8打起，任意一方打过J才能中断游戏";
                            }
                            else if (sceneInfo.LevelType == (uint)LevelType.J)
                            {
                                theText = @"主牌从J打起，任意一方打过A才能中断游戏";
                            }
                            else
                            {
                                transform.Find("SceneTip").gameObject.SetActive(false);
                                return;
                            }
                            tipFrame.height = 134;
                            // appendWhat ends the sentence with either a full stop and newline or
                            // the five-trump phrase, ahead of the shared penalty sentence.
                            string appendWhat = "。\n";
                            if (sceneInfo.IsFiveCross)
                            {
                                appendWhat = "，炒底之后可五主过\n河。";
                            }
                            if (!sceneInfo.IsChaodiEnabled)
                            {
                                theText += @"，本场不炒底" + appendWhat + @"欢乐豆不足导致的游戏结束没有惩罚，在此前退出会被罚豆补偿其他玩家";
                            }
                            else
                            {
                                theText += @"，本场可炒底" + appendWhat + @"欢乐豆不足导致的游戏结束没有惩罚，在此前退出会被罚豆补偿其他玩家";
                            }
                            break;
                        default:
                            break;
                    }
                    tipText.text = theText;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 初始化其他按钮
    /// </summary>
    private void InitOtherButtons()
    {
        // Start calls StartOrContinue(false). The round buttons below start disabled until
        // DrawOtherButtons enables them.
        startButton = transform.Find("QuickGameButton").GetComponent<UIButton>();
        startButton.onClick.Add(new EventDelegate(delegate()
        {
            StartOrContinue(false);
        }));

        // The trust panel starts hidden; its button turns trust off, and DrawOtherButtons shows
        // the panel during GS_GIVE while trust is on.
        cancelTrustSection = transform.Find("tuoguanPanel");
        cancelTrustSection.Find("tuoguanBtn").GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate()
        {
            psd.GameExecuteTrust(TrustState.TRUST_OFF);
        }));
        cancelTrustSection.gameObject.SetActive(false);

        //增加欢乐豆的按钮
        transform.Find("xiabian/Button(AddDou)").gameObject.GetComponent<UIButton>().onClick.Add(new EventDelegate(ShowStoreFromAddDou));

        opponentCardButton = transform.Find("KanDiPaiButton").GetComponent<UIButton>();
        // Always passes 3 to OnOpponentButtonClicked.
        opponentCardButton.onClick.Add(new EventDelegate(delegate()
        {
            OnOpponentButtonClicked(3);
        }));
        opponentCardButton.isEnabled = false;

        lastTurnButton = transform.Find("ShangLunButton").GetComponent<UIButton>();
        lastTurnButton.onClick.Add(new EventDelegate(OnLastTurnButtonClicked));
        lastTurnButton.isEnabled = false;
    }

    private void ShowStoreFromAddDou()
    {
        Logger.Log("ShowStoreFromAddDou beyond");
        // The store is opened first so FindObjectOfType can find its instance. Then OnStoreMessage
        // is subscribed so BuyTools reaches this view.
        StoreNew.ShowStore(0);
        store = FindObjectOfType<StoreNew>();
        store.OnStoreMessage += OnStoreMessage;
    }

    private void DrawOtherButtons()
    {
        // The start button is only hidden here, once the status leaves GS_WAIT_SETGAME; nothing
        // here shows it again.
        if (psd.GameStatus != HuanLeGameSo.GAME_STATUS.GS_WAIT_SETGAME)
        {
            startButton.gameObject.SetActive(false);
        }

        cancelTrustSection.gameObject.SetActive(psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_GIVE && psd.IsTrust());

        // The opponent-card button needs GS_GIVE and a non-zero first beneath card, so
        // GetBeneathCards must return at least one element. The last-turn button needs GS_GIVE and
        // one finished turn.
        opponentCardButton.isEnabled = psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_GIVE && psd.GetBeneathCards()[0] != 0;
        lastTurnButton.isEnabled = psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_GIVE && psd.HasPastOneTurn;
    }

    #region 记分牌逻辑

    /// <summary>
    /// 初始化记分牌
    /// </summary>
    private void InitScoreBoard()
    {
        multipleSection = transform.Find("chaodi/beishu/Label");
        scoreBoard = transform.Find("DuiJuBox");
        // In each two-element array, index 0 is the side DrawScoreBoard treats as ours and index 1
        // the other side.
        sidesLabel = new UILabel[] { scoreBoard.Find("Label_w").GetComponent<UILabel>(), scoreBoard.Find("Label_d").GetComponent<UILabel>() };
        sidesLevelLabel = new UILabel[] { scoreBoard.Find("Label_wofang").GetComponent<UILabel>(), scoreBoard.Find("Label_duifang").GetComponent<UILabel>() };
        sidesMainSuitPattern = new UISprite[] { scoreBoard.Find("Sprite_wofang").GetComponent<UISprite>(), scoreBoard.Find("Sprite_duifang").GetComponent<UISprite>() };
        scoreSection = scoreBoard.Find("Label_this_score");
    }

    private void ResetScoreBoard()
    {
        // Besides hiding the board, caches the current score and multiple so the next animated
        // draw compares against them.
        scoreBoard.gameObject.SetActive(false);
        multipleSection.GetComponent<UILabel>().text = psd.MultipleNow.ToString();
        lastScore = psd.TotalScore;
        lastMultiple = psd.MultipleNow;
    }

    /// <summary>
    /// 绘制记分牌
    /// </summary>
    private void DrawScoreBoard(bool shouldPlayScoreAndMultipleAnimation = false)
    {
        //刚刚开始对局时参数不正确导致首次绘制崩溃，加入开始对局之前隐藏
        if (!psd.OnTable)
        {
            ResetScoreBoard();
            return;
        }
        else
        {
            scoreBoard.gameObject.SetActive(true);
        }

        bool isOurSeatBanker = LocalSeat.LocalSeatHelper.IsOurSide(psd.whoIsBanker);
        // The gradient marks the banker's side: element 0 when the banker is on our side, element
        // 1 otherwise, and neither when whoIsBanker is END.
        bool[] shouldApplyGradient = new bool[] { psd.whoIsBanker != (int)HuanLeGameSo.SeatPosition.END && isOurSeatBanker, psd.whoIsBanker != (int)HuanLeGameSo.SeatPosition.END && !isOurSeatBanker };

        //遍历双方横竖屏设置渐变色
        for (int i = 0; i < 2; i++)
        {
            sidesLabel[i].applyGradient = shouldApplyGradient[i];
            sidesLevelLabel[i].applyGradient = shouldApplyGradient[i];
        }

        // In animated mode, a change label flies to the target and the text updates after it
        // lands. Otherwise both labels are set directly.
        if (shouldPlayScoreAndMultipleAnimation)
        {
            if (lastScore != psd.TotalScore)
            {
                ShowScoreChange(false, lastScore, psd.TotalScore);
            }
            // lastMultiple 0 is skipped, which also avoids dividing by zero. The label shows the
            // integer ratio; e.g. going from 2 to 8 shows ×4.
            if (lastMultiple != 0 && lastMultiple != psd.MultipleNow)
            {
                Vector3 scoreAndMultiplePosOffset = new Vector3(0, 121f, 0);
                // During GS_CROSS the effect starts at y −54 instead of 121.
                if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_CROSS)
                {
                    scoreAndMultiplePosOffset = new Vector3(0, -54f, 0);
                }
                ShowScoreOrMultipleChange(multipleSection, ("×" + psd.MultipleNow / lastMultiple), psd.MultipleNow, scoreAndMultiplePosOffset);
            }
        }
        else
        {
            scoreSection.GetComponent<UILabel>().text = psd.TotalScore.ToString();
            multipleSection.GetComponent<UILabel>().text = psd.MultipleNow.ToString();
        }
        // Cached after either path, so the next call compares against these values.
        lastScore = psd.TotalScore;
        lastMultiple = psd.MultipleNow;

        //注意赋值数字为级别值属性值，非1～13绘制级别数字（A 2 3 4 ...）
        sidesLevelLabel[0].text = NumberToCard(psd.OurLevel);
        sidesLevelLabel[1].text = NumberToCard(psd.OtherLevel);

        sidesMainSuitPattern[0].gameObject.SetActive(false);
        sidesMainSuitPattern[1].gameObject.SetActive(false);
        // m_OrderValue −1 leaves both suit sprites hidden. Otherwise m_OrderShape 0–4 picks the
        // sprite name, JSQKA overrides it with NT_rights, and the sprite shows on the banker's
        // side.
        if (psd.m_OrderValue != -1)
        {
            string[] patternSpriteNames = new string[] { "NT_right", "heitao_right", "hongtao_right", "meihua_right", "fangkuai_right" };
            string patternSpriteName = psd.m_OrderValue == (int)HuanLeGameSo.ECARD.JSQKA ? "NT_rights" : patternSpriteNames[psd.m_OrderShape];
            int index = isOurSeatBanker ? 0 : 1;
            sidesMainSuitPattern[index].gameObject.SetActive(true);
            sidesMainSuitPattern[index].spriteName = patternSpriteName;
        }
    }

    private void ShowScoreChange(bool isResultScore, int from, int to)
    {
        // E.g. going from 40 to 55 shows +15分, and a zero change shows nothing. Result scores
        // start the effect higher, at y 163.
        int plusScore = to - from;
        Vector3 scoreAndMultiplePosOffset = isResultScore ? new Vector3(0, 163f, 0) : new Vector3(0, 121f, 0);

        if (plusScore != 0)
        {
            ShowScoreOrMultipleChange(scoreSection, ("+" + plusScore + "分"), to, scoreAndMultiplePosOffset);
            //本手结束时不播放加分音效
            if (!isResultScore && !psd.GetIsLastTurn() && !this.ShouldShowPoAnimation)
            {
                GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_Score);
            }
        }
    }

    /// <summary>
    /// Show score or multiple change.
    /// </summary>
    /// <param name="pos">animationEnd relative position to his parent node,subparent gameobject not considered</param>
    private void ShowScoreOrMultipleChange(Transform label, string str, int number, Vector3 pos)
    {
        // Spawns the effect as a child of this view and aims its TweenTransform at the target
        // label. When the tween finishes, the target's douzi_jia child is shown, the delayed text
        // update starts and the effect is destroyed.
        var obj = NGUITools.AddChild(this.gameObject, Resources.Load<GameObject>("Prefabs/Prefabs_effects/jiafen_Label"));

        obj.transform.localPosition = pos;
        obj.transform.localScale = Vector3.one;
        obj.GetComponent<TweenTransform>().to = label;
        obj.transform.FindChild("GameObject/jiafen_Label").GetComponent<UILabel>().text = str;

        var tw = obj.GetComponent<TweenTransform>();

        EventDelegate.Set(tw.onFinished, () =>
        {
            label.Find("douzi_jia").gameObject.SetActive(true);
            StartCoroutine(ChangeScoreOrMultiple(label, number));
            Destroy(obj);
            obj = null;
        });
    }

    IEnumerator ChangeScoreOrMultiple(Transform label, int number)
    {
        // The final number appears 0.5 s after the effect lands.
        yield return new WaitForSeconds(0.5f);
        label.GetComponent<UILabel>().text = number.ToString();
    }
    #endregion

    #region 举手逻辑

    private void InitHands()
    {
        GameObject handPrefab = Resources.Load("Prefabs/Continue") as GameObject;
        // Creates one raised-hand object per seat at that player's element center, with seat 1
        // lowered by 180 units. All start hidden.
        hands = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            hands[i] = NGUITools.AddChild(this.gameObject, handPrefab);
            Vector3 offset = i == 1 ? new Vector3(0, -180, 0) : new Vector3(0, 0, 0);
            hands[i].transform.localPosition = offset + GetPlayerElementCenter(i);
        }

        ResetHands();
    }

    private void ResetHands()
    {
        for (int i = 0; i < 4; i++)
        {
            hands[i].SetActive(false);
        }
    }

    private void DrawHands()
    {
        // In a match room, a raised hand at seat 1 removes the match balance and destroys any
        // MakeAmatchRoot object.
        if (psd.isHandUp[1] && psd.isMatchRoom)
        {
            this.RemoveMatchBalance(true);
            GameObject makeAmatchRoot = GameObject.Find("MakeAmatchRoot");
            if (makeAmatchRoot != null)
            {
                GameObject.Destroy(makeAmatchRoot);
                makeAmatchRoot = null;
            }
        }

        // Hands show only during GS_SETTLE or GS_WAIT_SETGAME. In a LianDa room at the table they
        // stay hidden until IsReachLianDaLever.
        if (psd.GameStatus != HuanLeGameSo.GAME_STATUS.GS_SETTLE && psd.GameStatus != HuanLeGameSo.GAME_STATUS.GS_WAIT_SETGAME)
        {
            ResetHands();
            return;
        }
        //联大逻辑
        if (InLianDaRoom() && psd.OnTable && !psd.IsReachLianDaLever)
        {
            ResetHands();
            return;
        }
        //判断举手图片绘制
        for (int i = 0; i < 4; i++)
        {
            // A hand shows for a seat that is present and raised, but only while seats 1 and 3 are
            // both present; an exit at either of those seats hides every hand.
            hands[i].SetActive(!psd.isUserExit[i] && psd.isHandUp[i] && !psd.isUserExit[1] && !psd.isUserExit[3]);
        }

        //满足双人举手并且另一侧座位瘦身处退出
        if (psd.isHandUp[1] && psd.isHandUp[3] && !psd.isUserExit[1] && !psd.isUserExit[3] && psd.isUserExit[0] && psd.isUserExit[2])
        {
            DrawTips();
        }
    }
    #endregion

    #region 其他UI元素初始化以及逻辑绘制代码

    /// <summary>
    /// 初始化其他元素
    /// </summary>
    private void InitOtherElements()
    {
        bankerIconObjs = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            // Icons are found as Zhuang0..Zhuang3, so index i lines up with whoIsBanker in
            // DrawBankerIcon.
            bankerIconObjs[i] = transform.Find("Zhuang" + i).gameObject;
        }
        fullScreenMask = transform.Find("FullScreenMasker").gameObject;
        ticketSection = transform.Find("Sprite(Ticket)");
        timeLabel = transform.Find("Time/TimeLabel").GetComponent<UILabel>();
        // Refreshes the clock immediately and then every second, calling UpdateTimeDisplay by
        // name.
        InvokeRepeating("UpdateTimeDisplay", 0f, 1f);
        balanceMultipleSection = transform.Find("BeishuSprite");
        balanceMultipleLabel = balanceMultipleSection.Find("BeishuLabel").GetComponent<UILabel>();
        transform.Find("Background").GetComponent<UIButton>().onClick.Add(new EventDelegate(OnBackgroundClicked));
    }

    /// <summary>
    /// 初始化对局门票，场次号
    /// </summary>
    private void InitTicketAndSceneInfo()
    {
        transform.Find("Time/SceneLabel").GetComponent<UILabel>().text = SceneInfo.GetSceneName();
        // The ticket panel appears only in a normal room with a scene ID other than 0 and 9243. If
        // GetScene returns null, the panel shows with its labels unchanged.
        if (LocalStorage.SceneId != 0 && LocalStorage.SceneId != 9243u && psd.isNormalRoom)
        {
            ticketSection.gameObject.SetActive(true);
            SceneDetailItem currentScene = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().GetScene(LocalStorage.SceneId);
            if (currentScene != null)
            {
                ticketSection.Find("Label(Ticket)").GetComponent<UILabel>().text = ("对局门票：" + currentScene.Ticket + "豆");
                ticketSection.Find("Label(Max)").GetComponent<UILabel>().text = ("输赢封顶：" + GetBeanString(currentScene.ResultMaxBean) + "豆");
            }
        }
    }

    void DrawFullScreenMask()
    {
        // The mask shows only during the two get-beneath phases while the active seat is BOTTOM.
        fullScreenMask.gameObject.SetActive((psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH_GETBENEATH || psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ORDER_GETBENEATH) && this.ActiveLocalSeatId == (int)HuanLeGameSo.SeatPosition.BOTTOM);
    }

    private void DrawTicket()
    {
        // Hidden once play moves past GS_WAIT_SETGAME; nothing here shows it again.
        if (psd.GameStatus != HuanLeGameSo.GAME_STATUS.GS_WAIT_SETGAME)
        {
            ticketSection.gameObject.SetActive(false);
        }
    }

    public void DrawBankerIcon()
    {
        for (int i = 0; i < 4; i++)
        {
            // Seat i shows the banker mark only while on the table and only when i equals
            // whoIsBanker.
            bankerIconObjs[i].transform.Find("zhuangjia").gameObject.SetActive(psd.OnTable && i == psd.whoIsBanker);
        }
    }

    private void UpdateTimeDisplay()
    {
        // 24-hour local time, e.g. 21:05.
        timeLabel.text = DateTime.Now.ToString("HH:mm");
    }
    #endregion

    #region 网络信号绘制代码

    /// <summary>
    /// 初始化网络状态显示组建
    /// </summary>
    private void InitNetworkStateDisplay()
    {
        networkSign = transform.Find("Time/NetworkChange").GetComponent<UIButton>();
        // Draws the initial network state once.
        NetworkChangeNotify();
    }

    /// <summary>
    /// 更新网络状态，当APN切换或者从延时变化时更新网络状态
    /// </summary>
    private void UpdateNetworkState()
    {
        // APN or strength changes go to NetworkChangeNotify. Delay changes are handled below, and
        // only when the delay differs from the last one seen.
        if (lastApnState != LocalStorage.CurrentApn || lastNetworkStrength != LocalStorage.networkStrength)
        {
            NetworkChangeNotify();
        }

        if (lastnetworkDelayTime != LocalStorage.networkDelayTime)
        {
            //当前延时
            lastnetworkDelayTime = LocalStorage.networkDelayTime;
            //当前网络强度
            int currentNetworkState = 1;
            // Delay buckets are ≤100 → 4, ≤200 → 3, ≤350 → 2, and anything higher → 1, so the ≤500
            // branch just keeps the default. E.g. a delay of 150 gives the sprite
            // networkSpriteName followed by 3.
            if (lastnetworkDelayTime <= 100)
            {
                currentNetworkState = 4;
            }
            else if (lastnetworkDelayTime <= 200)
            {
                currentNetworkState = 3;
            }
            else if (lastnetworkDelayTime <= 350)
            {
                currentNetworkState = 2;
            }
            else if (lastnetworkDelayTime <= 500)
            {
                currentNetworkState = 1;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(networkSpriteName);
            sb.Append(currentNetworkState);
            networkSign.normalSprite = sb.ToString();
        }
    }
    #endregion
}
