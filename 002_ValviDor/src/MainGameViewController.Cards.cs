/*
 * Manages the local player's cards in the main game view. It turns server card codes read from psd
 * into UpCard arrays for the hand (myCards), the cards on the table (currentOutCards), the current
 * round's lead (realGiveCards) and the bottom cards, and positions them on screen. It also runs
 * the touch selection and the five-trump crossing panel, with its per-seat animations,
 * auto-selection, submit and quit. In the play phase it auto-tips follows, dims cards that cannot
 * be played and enables the out-card button through Facade rule checks. Most paths that change the
 * hand end with UpdateMyCardUI and then CheckSelectLogic, so the layout and button states match
 * the new selection.
 */
using UnityEngine;
using System;
using System.Collections;
using ValviDor.Model;
using ValviDor.MainGame;
using System.Collections.Generic;
using HuanLeGameSo;
using Facade = ValviDor.Rules.Facade;
using ValviDor.Rules.Common;
using ValviDor.Rules.Interfaces;

public partial class MainGameViewController : MonoBehaviour
{ 
    #region 五主过河

    /// <summary>
    /// 初始化过河界面
    /// </summary>
    private void InitCrossUI()
    {
        // The panel is built only once. Later calls do nothing until fiveCrossObj is destroyed,
        // which UpdateCrossUIAndCards does when the game leaves GS_CROSS. The next call after that
        // builds a fresh panel and rebinds every button.
        if (fiveCrossObj == null)
        {
            var uiRoot = UnityEngine.Object.FindObjectOfType<UIRoot>();
			// The crossing prefab is parented under the scene's UIRoot, and every child below is
			// found by name inside it.
			fiveCrossObj = NGUITools.AddChild(uiRoot.gameObject, Resources.Load("Prefabs/Game/FiveCross") as GameObject);

            // The NoCross child holds the cross button and also works as the quit button. Hiding
            // it removes both controls together.
            noCrossObj = fiveCrossObj.transform.FindChild("NoCross").gameObject;
            btnCross   = noCrossObj.transform.FindChild("cross").GetComponent<UIButton>();
            crossTips  = fiveCrossObj.transform.FindChild("Label").GetComponent<UILabel>();

            reelectCrossObj   = fiveCrossObj.transform.FindChild("reelect").gameObject;
            // Each click on the reelect panel picks the next candidate group of five cards (see
            // ClickReelectCross).
            reelectCrossObj.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate()
            {
                ClickReelectCross();
            }));
            btnConfirmCross   = reelectCrossObj.transform.FindChild("confirm").GetComponent<UIButton>();
            // The confirm button inside the reelect panel submits through the same ClickCross path
            // as the main cross button. Both send whatever five cards are currently selected.
            btnConfirmCross.onClick.Add(new EventDelegate(delegate()
            {
                ClickCross();
            }));

            crossGuideObj = fiveCrossObj.transform.FindChild("CrossGuide").gameObject;
            // Each slot of crossGuideMaskerObj is filled from a child named masker plus its index.
            // The seat switch in UpdateCrossUIAndCards uses slots 0 to 3.
            for (var i = 0; i < crossGuideMaskerObj.Length; i++)
            {
                crossGuideMaskerObj[i] = crossGuideObj.transform.FindChild("masker"+i).gameObject;
            }

            btnCross.onClick.Add(new EventDelegate(delegate()
            {
                ClickCross();
            }));
            // Quitting first rebuilds and redraws the hand through NoSelectCards, which drops the
            // auto-selection that GiveCross made. Only then does it tell psd the player quits
            // crossing.
            noCrossObj.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate()
            {
                NoSelectCards();
                psd.GameExecuteQuitCross();

            }));

            // The tip label is freed horizontally and tied vertically to the hand object, from 80
            // to 110 units above its bottom. Updating the anchors every frame keeps the label
            // above the hand when UpdateMyCardUI moves myCardObj.
            crossTips.leftAnchor.target   = null;
            crossTips.rightAnchor.target  = null;
            crossTips.topAnchor.target    = crossTips.bottomAnchor.target = myCardObj.transform;
            crossTips.bottomAnchor.absolute = 80;
            crossTips.topAnchor.absolute    = 110;
            crossTips.updateAnchors = UIRect.AnchorUpdate.OnUpdate;

            // The calling bar, the give-up control and any guide bubble are removed, because the
            // crossing panel replaces them on screen.
            callOrderBar.SetActive(false);
            giveUpObj.SetActive(false);
            if (bubble_tip != null) GameObject.Destroy(bubble_tip);
        }
    }

    /// <summary>
    /// 重新选择
    /// </summary>
    private void ClickReelectCross()
    {
 		// The Rules2 adapter returns candidate groups of five cards from the hand for the current
 		// trump shape and number. Each call selects the group at ReelectCrossIndex and then
 		// advances the index.
 		var cards = Rules2.Adapter.FiveCrossReturn.UpCard(myCards, 
 		    5, 
            (byte)psd.m_OrderShape, 
            (byte)psd.bankerTrumpNumber);
 		// If there are no groups, nothing changes and the index is not advanced.
 		if (cards != null) 
		{
            // Any previous selection is cleared first, so only the chosen group is raised.
            for (int i = 0; i < myCards.Length; i++ )
            {
                if (myCards[i].bSelect)
                    myCards[i].bSelect = false;
            }
     		// The bound check covers a list that became shorter than the stored index. In that
     		// case nothing is selected on this click, and the wrap below resets the cycle.
     		if (ReelectCrossIndex < cards.Length) 
     		{
                for (int i = 0; i < cards[ReelectCrossIndex].Length; i++)
     		    {
                    cards[ReelectCrossIndex][i].bSelect = true;
                }
            }
     		UpdateMyCardUI();		
 			// The index wraps modulo the group count. With 3 groups, successive clicks select
 			// groups 0, 1, 2, 0 and so on.
 			CheckSelectLogic();
 		    //ReelectCrossIndex随着点击而更新
 		    ReelectCrossIndex = (ReelectCrossIndex + 1) % cards.Length;
		}
    }

    /// <summary>
    /// 五主过河
    /// </summary>
    private void ClickCross()
    {
        // A click that arrives after the panel has been destroyed is ignored.
        if (fiveCrossObj == null)
            return;
        var cards = UpCardTools.GetSelectingCard(myCards);
        // Only exactly five selected cards are submitted. Any other count returns without
        // feedback, and CheckSelectLogic keeps both buttons disabled in that case anyway.
        if (cards == null || cards.Length != 5) return;
        int[] cardsCode = new int[cards.Length];
        for (byte i = 0; i < cards.Length; i++)
        {
            // Each card is converted to its server byte code, the same encoding psd uses for every
            // card list.
            cardsCode[i] = UpCardTools.CardToByte(cards[i]);
        }
        // The panel is hidden before sending, so the same five cards cannot be submitted twice.
        // Later server stage updates for this seat drive what is shown next.
        noCrossObj.SetActive(false);
        psd.GameExecuteSetCross(cardsCode);

    }

    /// <summary>
    /// 五主过河中
    /// </summary>
    /// <param name="seatID"></param>
    private void UpdateCrossUIAndCards(int seatID, bool isReconnect = false)
    {
        // Called with a local seat index when that seat's crossing stage changes. Seat 1 is the
        // local player, whose panel and hand are updated. Seats 1 and 3 share
        // PartnerCrossAnimCoroutine, and seats 0 and 2 share EnemyCrossAnimCoroutine. Any call
        // outside GS_CROSS tears the panel down.
        if (psd.GameStatus == GAME_STATUS.GS_CROSS) //是否过河环节
        {
            var crossStatus = psd.CrossStage[seatID];

            // Starting an animation overwrites the seat pair's coroutine handle. Only the latest
            // animation of each pair can therefore be stopped in the teardown branch.
            switch (seatID)
            {
                case 0:
                case 2:
                    // When an opposing seat receives cards, its guide masker is shown at once,
                    // before the two-second animation starts.
                    if (crossStatus == SJ_CROSS_STAGE.STAGE_RECEIVE_CARDS)
                    {
                        crossGuideMaskerObj[seatID].SetActive(true);
                        EnemyCrossAnimCoroutine = CreateCrossAnim(seatID, isReconnect);
                        StartCoroutine(EnemyCrossAnimCoroutine);
                    }
                    else if (crossStatus == SJ_CROSS_STAGE.STAGE_CROSS_FINISH)
                    {
                        // When an opposing seat's crossing finishes, both opposing maskers are
                        // shown only after the animation. The callback first checks that the panel
                        // still exists.
                        EnemyCrossAnimCoroutine = CreateCrossAnim(seatID, isReconnect, delegate ()
                        {
                            if (fiveCrossObj != null)
                            {
                                crossGuideMaskerObj[0].SetActive(true);
                                crossGuideMaskerObj[2].SetActive(true);
                            }
                           
                        });
                        StartCoroutine(EnemyCrossAnimCoroutine);
                    }
                    break;
                case 1:
                    // In the give stage, the local player chooses whether to cross five trumps.
                    if (crossStatus == SJ_CROSS_STAGE.STAGE_GIVE_CARDS)
                    {
                        // On reconnect, a player who has already quit sees the guide view instead
                        // of the selection panel. Their hand is also redrawn without selections.
                        if (isReconnect && psd.SelfCrossStage == CROSS_PLAYER_STATUS.STATUS_QUITED)
                        {
                            noCrossObj.SetActive(false);
                            crossGuideObj.SetActive(true);
                            reelectCrossObj.SetActive(false);
                            crossTips.gameObject.SetActive(false);
                            //移除五角星标志
                            NoSelectCards();

                        }
                        else
                        {
                            // Otherwise the cross panel and tips are shown, the masker slots for
                            // this partnership are hidden, and GiveCross auto-selects the trumps a
                            // frame later.
                            noCrossObj.SetActive(true);
                            crossGuideObj.SetActive(false);
                            reelectCrossObj.SetActive(false);
                            crossTips.gameObject.SetActive(true);
                            crossGuideMaskerObj[1].SetActive(false);
                            crossGuideMaskerObj[3].SetActive(false);

                            StartCoroutine(GiveCross());
                        }

                    }
                    else if (crossStatus == SJ_CROSS_STAGE.STAGE_RECEIVE_CARDS)
                    {
                        // In the receive stage the local seat's own choices are removed: the
                        // panels are hidden and the hand is rebuilt before the animation plays.
                        noCrossObj.SetActive(false);
                        crossGuideObj.SetActive(true);
                        reelectCrossObj.SetActive(false);
                        crossTips.gameObject.SetActive(false);
                        //移除五角星标志
                        NoSelectCards();


                        PartnerCrossAnimCoroutine = CreateCrossAnim(1, isReconnect);
                        StartCoroutine(PartnerCrossAnimCoroutine);
                        crossGuideMaskerObj[1].SetActive(true);
                    }
                    else if (crossStatus == SJ_CROSS_STAGE.STAGE_CROSS_FINISH)
                    {
                        // When the local seat's crossing finishes, the own-seat view is cleared
                        // the same way. Both partnership maskers appear only once the animation
                        // ends.
                        noCrossObj.SetActive(false);
                        crossGuideObj.SetActive(true);
                        reelectCrossObj.SetActive(false);
                        crossTips.gameObject.SetActive(false);
                        //移除五角星标志
                        NoSelectCards();

                        PartnerCrossAnimCoroutine = CreateCrossAnim(1, isReconnect, delegate ()
                        {
                            if (fiveCrossObj != null)
                            {
                                crossGuideMaskerObj[1].SetActive(true);
                                crossGuideMaskerObj[3].SetActive(true);
                            }
                           
                        });
                        StartCoroutine(PartnerCrossAnimCoroutine);
                
                    }
                    else if (crossStatus == SJ_CROSS_STAGE.STAGE_CROSS_QUIT)
                    {
                        // On a quit, only the panels are hidden here. Clearing the selection is
                        // handled after the switch, together with the all-quit check.
                        noCrossObj.SetActive(false);
                        crossGuideObj.SetActive(true);
                        reelectCrossObj.SetActive(false);
                        crossTips.gameObject.SetActive(false);

                    }
                    break;
                case 3:
                    // When the partner's crossing reaches seat 3, the clock runs during the
                    // animation. The callback then opens the reelect panel, stops the clock,
                    // resets ReelectCrossIndex so the next click picks group 0, and shows the
                    // crossed cards face down.
                    if (crossStatus == SJ_CROSS_STAGE.STAGE_RECEIVE_CARDS)
                    {
                        noCrossObj.SetActive(false);
                        DrawClock(true);
                        crossTips.gameObject.SetActive(false);
                        crossGuideObj.SetActive(true);
                        PartnerCrossAnimCoroutine = CreateCrossAnim(3, isReconnect, delegate ()
                        {
                            if (fiveCrossObj != null)
                            {
                                crossGuideObj.SetActive(false);
                                reelectCrossObj.SetActive(true);
                                crossTips.gameObject.SetActive(true);
                                //进入给牌阶段 关闭给牌倒计时
                                DrawClock(false);
                                ReelectCrossIndex = 0;
                                NoSelectCards(true);
                            }
                        });
                        StartCoroutine(PartnerCrossAnimCoroutine);
                        crossGuideMaskerObj[3].SetActive(true);

                        //收牌需将选中的牌放下
                        for (var i = 0; i < myCards.Length; i++)
                        {
                            if (myCards[i].bSelect)
                                myCards[i].bSelect = false;
                        }
                        //更新选出牌后牌的位置
                        UpdateMyCardUI();
                        //重置牌置黑状态
                        for (var i = 0; i < myCards.Length; i++)
                        {
                            // GiveCross marked the auto-picked trumps as Disabled. Clearing that
                            // flag lets every card be chosen for the cards handed back.
                            if (myCards[i].Disabled)
                                myCards[i].Disabled = false;
                        }
                    }
                    else if (crossStatus == SJ_CROSS_STAGE.STAGE_CROSS_FINISH)
                    {
                        // When the partner seat finishes, the local panels close. After the
                        // animation, both partnership maskers show and the crossed cards are
                        // turned face down.
                        noCrossObj.SetActive(false);
                        crossGuideObj.SetActive(true);
                        reelectCrossObj.SetActive(false);
                        crossTips.gameObject.SetActive(false);
                        PartnerCrossAnimCoroutine = CreateCrossAnim(3, isReconnect, delegate ()
                        {
                            if (fiveCrossObj != null)
                            {
                                crossGuideMaskerObj[1].SetActive(true);
                                crossGuideMaskerObj[3].SetActive(true);
                                NoSelectCards(true);
                            }
                        });
                        StartCoroutine(PartnerCrossAnimCoroutine);
                    }
                    break;
                default:
                    break;
            }

            // A quit by any seat is checked here. Once QuitPlayerNum reaches MatchPlayerNum,
            // everyone has quit and the all-quit tip is shown. Otherwise only the local player's
            // own quit clears their selection.
            if (crossStatus == SJ_CROSS_STAGE.STAGE_CROSS_QUIT)
            {
                 if (psd.QuitPlayerNum >= psd.MatchPlayerNum)
                {
                    NoSelectCards();
                    ShowCrossTips(CROSS_SKIP_REASON.REASON_ALL_QUIT);
                }else if (seatID == 1)
                {
                    NoSelectCards();
                }
            }

        }
        else
        {
            // Outside GS_CROSS, any running animation is stopped. Its callback would then never
            // run, so the end state it would have set is applied here before the panel is
            // destroyed.
            if (fiveCrossObj != null)
            {
                if (PartnerCrossAnimCoroutine != null)
                {
                    StopCoroutine(PartnerCrossAnimCoroutine);
                    crossGuideMaskerObj[1].SetActive(true);
                    crossGuideMaskerObj[3].SetActive(true);
                    NoSelectCards(true);
                }

                if (EnemyCrossAnimCoroutine != null)
                {
                    StopCoroutine(EnemyCrossAnimCoroutine);
                    crossGuideMaskerObj[0].SetActive(true);
                    crossGuideMaskerObj[2].SetActive(true);
                }

                NoSelectCards();
                // Once Destroy takes effect, Unity's overloaded comparison makes fiveCrossObj
                // equal null. Pending callbacks then skip their panel work, and InitCrossUI
                // rebuilds the panel the next time it is called.
                Destroy(fiveCrossObj);
            }
            
        }
    }

    /// <summary>
    /// 给牌
    /// </summary>
    private IEnumerator GiveCross()
    {
        // The hand is reloaded and redrawn first. The wait lets one fixed update pass before the
        // trumps are selected.
        UpdateMyCardsData();
        UpdateMyCardUI();
        yield return new WaitForFixedUpdate();
        // The panel may have been destroyed during the wait. In that case the auto-selection is
        // skipped.
        if (fiveCrossObj != null)
        {
            // An order shape of 0 means there is no trump suit, so crossing is refused with a tip
            // and the cross button is disabled.
            if (psd.m_OrderShape == 0)
            {
                btnCross.isEnabled = false;
                crossTips.text = "您不满足过河条件";
            }
            else
            {
                // The adapter returns the hand's cards of the trump shape for this trump number.
                // More than five of them disqualifies crossing, matching the check in
                // CheckSelectLogic.
                var ucs = Rules2.Adapter.GetCardsByShape.UpCard(myCards, 
                    0, 
                    (byte)psd.m_OrderShape, 
                    (byte)psd.bankerTrumpNumber );

                if (ucs.Length > 5)
                {
                    btnCross.isEnabled = false;
                    crossTips.text = "您不满足过河条件";
                }
                else {

                    // Up to five found trumps are preselected. For example, with 3 trumps found,
                    // those 3 are raised, and the player picks 2 more to reach the five the cross
                    // button needs.
                    for (int i = 0; i < ucs.Length; i++)
                    {
                        ucs[i].bSelect = true;
                    }

                    //托管逻辑-超时自动扣牌
                    TimerOutAutoKouPai( 5, delegate()
                    {
                        
                    });
                    // The selected trumps are raised first and then marked Disabled. onPressCard
                    // ignores presses on Disabled cards, so a press on them does not start a new
                    // selection.
                    UpdateMyCardUI();
                    for (int i = 0; i < ucs.Length; i++)
                    {
                        ucs[i].Disabled = true;
                    }
                    CheckSelectLogic();
                }  
            }
        }
    }

    /// <summary>
    /// Rebuilds myCards from psd's hand codes and redraws it. When isShowBackCard is true, the
    /// cards listed in psd.CrossSetCards are also marked face down.
    /// </summary>
    private void NoSelectCards(bool isShowBackCard = false)
    {
        UpdateMyCardsData();
        if (isShowBackCard)
        {
            //从手牌中找到过河的牌并背扣
            int oldAssignFiveCardsID = -1;
            // Each crossed code marks the first hand card with the same number and shape. The
            // guard skips only the card marked by the previous code. For codes [X, X] with X at
            // hand indices 4 and 5, the first marks 4, and the second skips 4 and marks 5.
            for (var i = 0; i < psd.CrossSetCards.Length; i++)
            {
                var upCard = UpCardTools.ByteToCard((byte)psd.CrossSetCards[i]);
                for (var j = 0; j < myCards.Length; j++)
                {
                    if (myCards[j].m_Number == upCard.m_Number && myCards[j].m_Shape == upCard.m_Shape)
                    {
                        //避免同一张牌被重复扣起
                        if (oldAssignFiveCardsID == j)
                            continue;
                        else
                            oldAssignFiveCardsID = j;
                        myCards[j].isBackCard = true;
                        break;
                    }
                }
            }
        }

        // The redraw comes before CheckSelectLogic, so the button states are computed from the
        // rebuilt hand.
        UpdateMyCardUI(); //重绘手牌
        CheckSelectLogic();
    }

    /// <summary>
    /// On reconnect, the callback runs at once and nothing is shown. Otherwise the seat-specific
    /// CrossCardAnim prefab is added under the panel, and the callback runs after two seconds. If
    /// StopCoroutine ends this early, the callback never runs and the animation object stays until
    /// the panel is destroyed.
    /// </summary>
    private IEnumerator CreateCrossAnim(int localSeatId,bool isReconnect,Action callBack = null)
    {
        if (isReconnect) //重连不显示动画牌
        {
            if (callBack != null) callBack();
        }else
        {
            var CrossCardAnimObj = NGUITools.AddChild(fiveCrossObj, Resources.Load("Prefabs/Game/CrossCardAnim" + localSeatId) as GameObject );
            yield return new WaitForSeconds(2);
            if (callBack != null) callBack();
            Destroy(CrossCardAnimObj);
        }
      
    }
    
    /// <summary>
    /// 过河取消提示
    /// </summary>
    /// <param name="csr"></param>
    private void ShowCrossTips(CROSS_SKIP_REASON? csr = null)
    {
       // The skip reason comes from psd unless the caller passes one, as the all-quit path does.
       short reason = psd.CrossSkipReason;
       if(csr != null)
       {
           reason = (short)csr;
       }
       string msg = string.Empty;
       // Codes 101 and 102 show the same message. Any other code leaves msg as string.Empty when
       // it is passed on.
       switch (reason)
       {
           case 100:
               msg = "打无主，不能五主过河";
               break;
           case 101:
               msg = "无人选择五主过河";
               break;
           case 102:
               msg = "无人选择五主过河";
               break;
       }
       GameStartTips(msg);
    }

    #endregion

    /// <summary>
    /// Called when the play phase starts. It removes leftovers from the calling phase, sets the
    /// starting draw depth for cards on the table, and refreshes the out-card button.
    /// </summary>
    private void StartOutCard()
    {
        if (bubble_tip != null) GameObject.Destroy(bubble_tip);
        callOrderBar.SetActive(false);
        giveUpObj.SetActive(false);
        OutCardGameObject.startDepth = 500;
        CheckSelectLogic();
    }

  
    /// <summary>
    /// realGiveCards holds the current round's lead, sorted, for the follow checks. It is refreshed
    /// only when the latest cards came from the leader, or on reconnect, so later plays in the
    /// round keep the same lead.
    /// </summary>
    private void UpdateFirstCardsData(bool isReconnect)
    {
        if (psd.WhoIsGiveThisCards == psd.whoIsFirst ||
            isReconnect)
        {
           // A leader index of 4 or more does not name a seat, so there is no lead.
           if (psd.whoIsFirst >= 4 )
           {
               realGiveCards = null;
               return;
           }
            var rbc = psd.m_GetBigRealCards[psd.whoIsFirst];

            // A missing or empty lead leaves realGiveCards null. CheckSelectLogic and
            // IsOutCardTips then treat the local player as leading.
            if (rbc != null && rbc.Length > 0)
            {
                realGiveCards = new UpCard[rbc.Length];
                for (int i = 0; i < rbc.Length; i++)
                {
                    realGiveCards[i] = UpCardTools.ByteToCard((byte)rbc[i]);
                }
                realGiveCards = UpCardTools.SortCards( psd.Get_LVL(), realGiveCards); 
            }
            else
            {
                realGiveCards = null;
            }
        }
    }

    
     //出牌方法：1.处理我自己的牌 2.更新对局的牌 
    private void GiveCard( bool forceUpdate = false)
    {
        // The order of steps matters here. The lead data must be refreshed before DealMyCardsData,
        // IsOutCardTips and CheckSelectLogic read realGiveCards. The table must be updated before
        // UpdateWhoIsBigger places its marker over those cards.
        ShowOutCardBar(isShowLastCards); // 判断自己是否出牌
        DestroyTips(); 

        UpdateFirstCardsData(forceUpdate); //设置出牌数据
        // While the previous round is displayed, the table is not redrawn, so that history stays
        // on screen.
        if (!isShowLastCards)
        {
            UpdateOutCardUI(psd.GetCurrentOutCards());
        }

        DealMyCardsData(forceUpdate);

        UpdateWhoIsBigger();

        //跟牌时提示
        if (psd.GameStatus == GAME_STATUS.GS_GIVE && !psd.IsTrust() && !psd.IsFinishThisLound)
        {
            if (psd.whoisOnTurn == 1)
            {
                IsOutCardTips();
            }
        }

        ScoreTips(); // 显示出牌分数 

        CheckSelectLogic(); //检测哪副牌变灰

        DrawGiveCardAnimation();
    }
    
    //出牌按钮显示
    private void ShowOutCardBar(bool forceHide = false)
    {
        // The out-card button shows only when every condition holds: play phase, not in
        // trusteeship, round not finished, seat 1 on turn, and the turn is not an automatic last
        // play.
        outCardBtn.gameObject.SetActive(!forceHide && psd.GameStatus == GAME_STATUS.GS_GIVE && !psd.IsTrust()
                                       && !psd.IsFinishThisLound && psd.whoisOnTurn == 1 && !IsMyLastAutoOutCard());
    }

    private void SetOutCardBtnEnable(bool isEnabled)
    {
        outCardBtn.isEnabled = isEnabled;
    }

    /// <summary>
    /// 出牌按钮点击调用发送数据方法
    /// </summary>
    private void ClickOutCard()
    {
        // In trusteeship, clicks are ignored. With nothing selected, nothing is sent, but any tip
        // is still removed below.
        if (psd.IsTrust())
            return;
        var outCards = UpCardTools.GetSelectingCard(myCards);
        if (outCards != null )
        {
         
            // The selection is sorted with the level before encoding, the same order used for
            // cards on the table.
            outCards = UpCardTools.SortCards(psd.Get_LVL(), outCards);
            //获取当前出牌的总张数
            var count = outCards.Length;
            var upCardCode = new int[count];
     
            for (int i = 0; i < count; i++)
            {
                upCardCode[i] = UpCardTools.CardToByte(outCards[i]);
            }
            // The current hand size is sent along with the codes of the played cards.
            OnOutCardButtonClicked(upCardCode,myCards.Length); //本地发送打出的数据
            outCardBtn.gameObject.SetActive(false);
        }
        //在没有按出牌按键前，如果点了提示键，需要将提示消除
        //因为点出牌后立即发送消息，服务器判断提示过的牌，将本家的服务器牌设为0
        //导致本家在提示下出牌
        if (IsTips)
        {
            DestroyTips();
        }
    }

    /// <summary>
    /// 出牌数据重置，从服务器传来的数组
    /// </summary>
    /// <param name="getCurrentOutCards"></param>
    private bool[] UpdateOutCardData(int[][] getCurrentOutCards)
    {
        //默认进来的出牌数组重置
        bool[] dart = new bool[4];
        // Returns one flag per seat, marking the seats to redraw. A seat seen for the first time
        // is stored and flagged. A null entry is skipped and keeps its stored cards. A stored seat
        // whose cards are identical gets no flag. A seat whose cards changed clears the out-card
        // pool, flags all four seats and returns at once.
        for (var i = 0; i < getCurrentOutCards.Length; i++)
        {

            if (getCurrentOutCards[i] == null)
            {
                continue;
            }

            var len = getCurrentOutCards[i].Length;//获取出牌数组的个数 
            UpCard[] upCards = new UpCard[len];//实例化出牌数组
            for (int j = 0; j < len; j++)
            {
                upCards[j] = UpCardTools.ByteToCard((byte)getCurrentOutCards[i][j]);//转换数组在传给出牌数组
            }

            upCards = UpCardTools.SortCards(psd.Get_LVL(), upCards); // 将服务器传来的牌数组排序
            // For example, if only seat 2 has new cards this round, the result is [false, false,
            // true, false].
            if (!currentOutCards.ContainsKey(i))
            {
                currentOutCards.Add(i, upCards);
                dart[i] = true;
            }
            else //牌组不一致时所有牌组都重新设置
            {
                if (!UpCardTools.CompareUpCard(upCards, currentOutCards[i]))
                {
                    sjPoolManager.ClearOutCardPool();
                    currentOutCards[i] = upCards;
                    for (int j = 0; j < dart.Length; j++)
                    {
                        dart[j] = true;
                    }
                    return dart;
                }
            }
        }
        return dart;
    }

    /// <summary>
    /// 出牌 UI处理
    /// </summary>
    /// <param name="getCurrentOutCards"></param>
    private void UpdateOutCardUI(int[][] getCurrentOutCards)
    {

        // Each flagged seat is drawn relative to its element centre. Seat 1's cards are centred in
        // one row. Seat 0's cards fan toward negative x in reverse order, and seat 2's fan toward
        // positive x. Seat 3's cards are centred and may be split into two rows.
        bool[] dart = UpdateOutCardData(getCurrentOutCards);
        //更新视图
        for (int playerIndex = 0; playerIndex < dart.Length; playerIndex++)
        {
            //逻辑中为未出牌则跳过
            if (!currentOutCards.ContainsKey(playerIndex)) continue;
            if (dart[playerIndex])
            {
                //玩家出牌张数
                var outCardCount = currentOutCards[playerIndex].Length;
                if (playerIndex == 0)
                {
                    // Seat 0 switches to two rows above left_right_MaxCardNum - 5 cards. halfCount
                    // rounds up: 9 cards give halfCount 5, with positions 0 to 4 on the base row
                    // and positions 5 to 8 on a row raised by cardHeight/1.5.
                    int x = (int)GetPlayerElementCenter(playerIndex).x; ;
                    //出牌张数较多时分两行显示

                    var halfCount = outCardCount;
                    if (outCardCount > left_right_MaxCardNum - 5)
                    {
                        halfCount = (outCardCount % 2 == 0 ? (outCardCount / 2) : (outCardCount / 2 + 1));
                        for (int i = halfCount; i < outCardCount; i++)
                        {
                            // Offsetting i by halfCount starts the second row at the same x as the
                            // first. At position 0, the x is -cardWidth + cardMargin - 40.
                            x = -OutCardGameObject.cardWidth - cardMargin * (i - halfCount - 1) - 40;
                            DrawCard(true, currentOutCards[playerIndex][(outCardCount - 1) - i], x + (int)GetPlayerElementCenter(playerIndex).x, (int)GetPlayerElementCenter(playerIndex).y + (int)(OutCardGameObject.cardHeight / 1.5f));
                        }
                    }
                  
                    for (int i = 0; i < halfCount; i++)
                    {
                        x = -OutCardGameObject.cardWidth - cardMargin * (i - 1) - 40;
                        DrawCard(true, currentOutCards[playerIndex][(outCardCount - 1) - i], x + (int)GetPlayerElementCenter(playerIndex).x, (int)GetPlayerElementCenter(playerIndex).y);
                    }
                }
                else if (playerIndex == 1)
                {
                    var x = (int)GetPlayerElementCenter(playerIndex).x; ;
                    var y = (int)GetPlayerElementCenter(playerIndex).y; ;
                    for (int i = 0; i < outCardCount; i++)
                    {
                        // cardMargin/-2 uses integer division. With cardMargin 30 and 3 cards, the
                        // x values are -30, 0 and 30. With cardMargin 25, the step from the centre
                        // truncates to -12.
                        x = cardMargin / -2 * (outCardCount - 1) + cardMargin * i;
                        DrawCard(true, currentOutCards[playerIndex][i], x + (int)GetPlayerElementCenter(playerIndex).x, y);
                    }
                }
                else if (playerIndex == 2)
                {
                    
                        int x = (int)GetPlayerElementCenter(playerIndex).x; ;
                        var halfCount = outCardCount;
                        if (outCardCount > left_right_MaxCardNum - 5)
                        {
                            halfCount = (outCardCount % 2 == 0 ? (outCardCount / 2) : (outCardCount / 2 + 1));
                            for (int i = halfCount; i < outCardCount; i++)
                            {
                                // Seat 2 mirrors seat 0 on the positive side and keeps the cards
                                // in their sorted order, with the same split rule and the same row
                                // lift.
                                x = cardMargin * (i - halfCount - 1) + OutCardGameObject.cardWidth + 40;
                                DrawCard(true, currentOutCards[playerIndex][i], x + (int)GetPlayerElementCenter(playerIndex).x, (int)GetPlayerElementCenter(playerIndex).y + (int)(OutCardGameObject.cardHeight / 1.5f));
                            }
                        }
                        for (int i = 0; i < halfCount; i++)
                        {
                            x = cardMargin * (i - 1) + OutCardGameObject.cardWidth + 40;
                            DrawCard(true, currentOutCards[playerIndex][i], x + (int)GetPlayerElementCenter(playerIndex).x, (int)GetPlayerElementCenter(playerIndex).y);
                        }
                    
                }
                else if (playerIndex == 3)
                {
                    int x = (int)GetPlayerElementCenter(playerIndex).x;
                    const int MIDDLE_MARGIN = 6; //每行超过6张牌时整体偏移
                    // Seat 3 uses one centred row up to top_MaxCardNum cards.
                    if (outCardCount <= top_MaxCardNum)
                    {
                        for (int i = 0; i < outCardCount; i++)
                        {
                            x = cardMargin / -2 * (outCardCount - 1) + cardMargin * i;
                            DrawCard(true, currentOutCards[playerIndex][i], x + (int)GetPlayerElementCenter(playerIndex).x, (int)GetPlayerElementCenter(playerIndex).y);
                        }
                    }
                    else
                    {//牌数较多时分两行

                        var halfCount = outCardCount;
                        // Above left_right_MaxCardNum cards, seat 3 splits into two rows placed
                        // cardHeight/3 below and above the centre. Between the two limits, all
                        // cards stay in one row that uses the same extra shift.
                        if (outCardCount > left_right_MaxCardNum)
                        {
                            halfCount = (outCardCount % 2 == 0 ? (outCardCount / 2) : (outCardCount / 2 + 1));
                            for (int i = halfCount; i < outCardCount; i++)
                            {
                                x = cardMargin / -2 * (halfCount - 1) + cardMargin * (i - halfCount) + ((halfCount > MIDDLE_MARGIN) ? (halfCount - top_MaxCardNum) * cardMargin / (-2) : 0);
                                DrawCard(true, currentOutCards[playerIndex][i], x + (int)GetPlayerElementCenter(playerIndex).x, (int)GetPlayerElementCenter(playerIndex).y + (OutCardGameObject.cardHeight) / 3);
                            }
                        }
                        for (int i = 0; i < halfCount; i++)
                        {
                            // When a row holds more than MIDDLE_MARGIN cards, it also shifts by
                            // (halfCount - top_MaxCardNum) * cardMargin / -2.
                            x = cardMargin / -2 * (halfCount - 1) + cardMargin * i + ((halfCount > MIDDLE_MARGIN) ? (halfCount - top_MaxCardNum) * cardMargin / (-2) : 0);
                            DrawCard(true, currentOutCards[playerIndex][i], x + (int)GetPlayerElementCenter(playerIndex).x, (int)GetPlayerElementCenter(playerIndex).y - (outCardCount > left_right_MaxCardNum ? (OutCardGameObject.cardHeight) / 3 : 0));
                        }
                    }
                }
            }
        }
    }




    //清空出牌数据
    private void ClearOutCards()
    {
        // Each stored card on the table has m_Number set to 0 before the dictionary is cleared.
        // After that, UpdateOutCardData treats every seat as new on its next call.
        for (int i = 0; i < 4; i++)
        {
            if (currentOutCards.ContainsKey(i))
            {
                for (int j = 0; j < currentOutCards[i].Length; ++j)
                {
                    currentOutCards[i][j].m_Number = 0;
                }
            }
        }
        currentOutCards.Clear();
    }

    ///<summary>
    ///处理我自己的牌数据 出牌状态和不出牌状态，改变牌的位置
    /// </summary>
    private void DealMyCardsData(bool forceUpdate=false)
    {
        // The only-choice UI is hidden first. It is shown again below only if this turn is still
        // the player's only choice.
        OnlyChoiceUI _only = GameObject.FindObjectOfType<OnlyChoiceUI>();
        if (_only)
        {
            _only.Hide();
        }


        //如果是自己出牌，在打第一张的时候，将所有选中的
        //都置为false，准备收下一张牌
        if (psd.WhoIsGiveThisCards == 1 || forceUpdate)
        {
            // After the local player has played, or on a forced update, the kind-expansion range
            // is reset and the hand is reloaded, so the played cards leave the hand.
            clearSelectCardIndex();
            UpdateMyCardsData();
            UpdateMyCardUI();
        }

        // When following on their own turn, the player gets an automatic tip. If the hand holds
        // the lead's shape and card spacing is on, that kind is expanded first.
        // Facade.Deal.Tip.Force then selects the tipped cards.
        if (!psd.IsTrust() && psd.GameStatus == GAME_STATUS.GS_GIVE
             && psd.whoIsFirst != 1
             && psd.whoisOnTurn == 1
             && !psd.IsFinishThisLound
            )
        {
            //跟牌时自动将牌提示出来让用户出牌
            try
            {
               // Any exception from these rule calls is logged. Dimming and the final redraw below
               // still run.
               AShape type = Facade.Info.Shape(realGiveCards , 
                   (byte)psd.m_OrderShape, 
                   (byte)psd.bankerTrumpNumber);

               if (Facade.Info.Include(myCards, (byte)psd.m_OrderShape, (byte)psd.bankerTrumpNumber, type) && Setting.isCardMarginOpen) //跟牌
               {
                    onTouchedDownCard(realGiveCards[0].m_Kind);
               }

                int count = 0;
                if (psd.MyOnlyChoice )
                {
                    // In the only-choice case, the selection is cleared first, so the forced pick
                    // becomes the whole selection.
                    for (int i = 0; i < myCards.Length; i++)
                        myCards[i].bSelect = false;
                    Facade.Deal.Tip.Force(realGiveCards , myCards, (byte)psd.m_OrderShape, (byte)psd.bankerTrumpNumber, out count);
                }
                else
                    Facade.Deal.Tip.Force(realGiveCards , myCards , (byte)psd.m_OrderShape, (byte)psd.bankerTrumpNumber, out count);//先自动选牌，选完后才点亮出牌按钮
                
                if (psd.MyOnlyChoice)
                {
                    OnlyChoiceUI _onlys = GameObject.FindObjectOfType<OnlyChoiceUI>();
                    if (_onlys)
                        _onlys.Show();
                }
            }
            catch (Exception e)
            {
                Logger.Log(e.Message);
            }
        }
        if (!psd.IsTrust()) //只置黑玩家自己的不能出的牌
        {
            // In trusteeship, dimming is skipped here. ToggleUnableToChooseByTrustStatus removes
            // the dimming when trusteeship starts.
            ShowUnableToChoose();
        }
        UpdateMyCardUI();
    } 

    private void ToggleUnableToChooseByTrustStatus()
    {
        if (psd.IsTrust())
            this.HideUnableToChoose();
        else
            this.ShowUnableToChoose();
    }

    private void HideUnableToChoose()
    {
        this.ToggleCardsDisabled(false);
    }

    /// <summary>
    /// Every card is first undimmed. Each code in psd.UnableToChoose then dims the first
    /// not-yet-marked hand card with that code. For codes [A, A] with A at hand indices 2 and 7,
    /// both copies are dimmed. When the only-choice case applies on the player's own turn, nothing
    /// is dimmed.
    /// </summary>
    private void ShowUnableToChoose()
    {
        if (myCards == null || myCards.Length == 0)
        {
            return;
        }

        for (int i = 0; i < myCards.Length; i++)
        {
            if (myCards[i] == null)
            {
                continue;
            }

            myCards[i].Disabled = false;
        }
        var UnableToChooseIndexList = new bool[myCards.Length];
        if (!psd.MyOnlyChoice || psd.whoisOnTurn != 1)//独游时自己的不黑
        {
            for (int i = 0; psd.UnableToChoose != null && i < psd.UnableToChoose.Length; i++)
            {
                for (int j = 0; j < myCards.Length; j++)
                {
                    if (myCards[j] == null)
                    {
                        continue;
                    }

                    if (!UnableToChooseIndexList[j] 
                        && myCards[j].ToServerCardCode() == psd.UnableToChoose[i])
                    {
                        UnableToChooseIndexList[j] = true;
                        break;
                    }
                }
            }
        }
        this.ToggleCardsDisabled(UnableToChooseIndexList);
    }

    /// <summary>
    /// The should_disable array is read by hand index and must be at least as long as myCards. A
    /// card that gets dimmed is also deselected, so a dimmed card never stays in the selection that
    /// is sent.
    /// </summary>
    private void ToggleCardsDisabled(bool[] should_disable)
    {
        if (myCards == null || myCards.Length == 0)
        {
            return;
        }
        for (int i = 0; i < myCards.Length; i++)
        {
            if (myCards[i] == null)
            {
                continue;
            }
            if (should_disable[i])
            {
                myCards[i].Disabled = true;
                myCards[i].bSelect = false;
            }
            else
            {
                myCards[i].Disabled = false;
            }
        }
    }

    /// <summary>
    /// Same as the array overload, but applies one value to every card. It is used to undim the
    /// whole hand in trusteeship.
    /// </summary>
    private void ToggleCardsDisabled(bool every_card_should_disable)
    {
        if (myCards == null || myCards.Length == 0)
        {
            return;
        }
        for (int i = 0; i < myCards.Length; i++)
        {
            if (myCards[i] == null)
            {
                continue;
            }
            if (every_card_should_disable)
            {
                myCards[i].Disabled = true;
                myCards[i].bSelect = false;
            }
            else
            {
                myCards[i].Disabled = false;
            }
        }
    }

  

    //更新自己的牌数据
    private void UpdateMyCardsData()
    {
        // The old cards get m_Number 0 before the array is replaced. That is the value
        // UpdateMyCardUI checks before calling DrawLCard. If psd has no hand, myCards becomes null
        // and later layout calls return early.
        UpCard[] card = null;
        if (myCards != null && myCards.Length > 0)
        {
            for (int i = 0; i < myCards.Length; ++i)
            {
                myCards[i].m_Number = 0;
            }
        }

        if (psd.GetMySelfCards() != null)
        {
            var getMySelfCards = psd.GetMySelfCards();
            Logger.Log("getMySelfCards.Length =" + getMySelfCards.Length);
            for (int i = 0; i < getMySelfCards.Length; i++)
            {
                //进队列
                card = UpCardTools.AddNewInCards(UpCardTools.ByteToCard((byte)getMySelfCards[i]), card);
            }
            if (getMySelfCards.Length > 0)
            {
                Logger.Log("cardmy.Length =" + card.Length);
            } 
        }
        myCards = card;
    }


    ///<summary>
    ///更新自己的牌的UI
    /// </summary>
    public void UpdateMyCardUI() //手牌绘制函数
    {

        // The usable width is the hand area minus a fixed border. The default spacing is width/24,
        // or width/29 during crossing, and the single-row case below can replace it.
        var cardTotalWidth = myCardScreenL - 124;
  
        //没有牌就返回
        if (myCards == null || myCards.Length == 0)
        {
            return;
        }
        var cardTotalL = myCards.Length; //手里拥有牌的长度
        // Sorting happens before GetCardMargin, so cardXArray positions line up with the sorted
        // indices.
        myCards = UpCardTools.SortCards(psd.Get_LVL(), myCards);                 //将手牌重新排序
        if (psd.GameStatus == GAME_STATUS.GS_GIVE && Setting.isCardMarginOpen)
        {
            this.GetCardMargin();   
        }

        float margin = cardTotalWidth / 24;
        if (psd.GameStatus == GAME_STATUS.GS_CROSS)
        {
            margin = cardTotalWidth / 29;
        }
        var x = 0;
        var y = 0;

        for (int cardIndex = 0; cardIndex < cardTotalL; cardIndex++)
        {
            // index and id are reset to each card's sorted position. The touch handlers use
            // Card.index to index myCards directly.
            myCards[cardIndex].index = cardIndex;
            myCards[cardIndex].id = cardIndex;
            if (psd.GameStatus == GAME_STATUS.GS_ORDER)
            {
                if (cardTotalL <= 25)
                {
                    x = (int)(cardIndex * margin);
                }
            }
            else if ((int)psd.GameStatus >= 3)
            {//针对大于25张牌的修改
                //gamecross:满足条件的牌需要跳起 其余牌不重叠
                if (cardTotalL > 25 && psd.GameStatus != GAME_STATUS.GS_CROSS 
                    && psd.GameStatus != GAME_STATUS.GS_GIVE)
                {
                    // Outside crossing and play, more than 25 cards are laid out in two rows at
                    // maximum spacing. For 33 cards, indices 0 to 16 sit at y 170 and x = i *
                    // MAX_MARGIN_H, while indices 17 to 32 sit at y 0, starting again at x 0.
                    margin = UpCard.MAX_MARGIN_H;
                    x = (int)((cardIndex % 17) * margin);
                    y = cardIndex < 17 ? 170 : 0;
                 }
                else
                {
                    // The remaining phases fit one row into the width, with spacing capped at
                    // MAX_MARGIN_H. For example, a width of 1000 with 21 cards gives a spacing of
                    // 50 unless the cap is lower. A single card keeps the default spacing.
                    if(cardTotalL > 1)
                    margin = cardTotalWidth / (cardTotalL - 1);//自适应一行最大间距               
                    margin = Mathf.Min(margin, UpCard.MAX_MARGIN_H);
                    if (psd.GameStatus == GAME_STATUS.GS_GIVE && Setting.isCardMarginOpen)
                    {
                         // In play with card spacing on, the x positions come from GetCardMargin,
                         // which lets the pressed kind widen.
                         x = (int)cardXArray[cardIndex];
                    }
                    else
                    {
                        x = (int)(cardIndex * margin); 
                    } 
                }
            }

            myCards[cardIndex].changeX = x;
            myCards[cardIndex].changeY = y;

            // Cards with m_Number 0 keep their layout slot but are not drawn.
            if (myCards[cardIndex].m_Number != 0)
            {
                DrawLCard(myCards[cardIndex]);
            }
        }
        // The container moves left by half of the last card's x to centre the row. In the two-row
        // layout, the last x belongs to the lower row, which is not restarted at zero in the upper
        // one.
        myCardPos.x = -x / 2;
        myCardObj.transform.localPosition = myCardPos;

    }


    /// <summary>
    /// Only clears the flags. The caller must redraw and recheck the buttons.
    /// </summary>
    private void ClearSelectedCard()
    {
        if (myCards != null)
        {
            for (int i = 0; i < myCards.Length; i++)
            {
                myCards[i].bSelect = false;
            }
        }
        
    }


    //检查选牌：扣底时的张数，出牌时所选的牌是否合规，过河时是否选够五张
    public void CheckSelectLogic()
    {
        //check处理 抄底牌
        if ((psd.GameStatus == GAME_STATUS.GS_ORDER_GETBENEATH && psd.whoIsBanker == 1) ||
            (psd.GameStatus == GAME_STATUS.GS_ANTIBENEATH_GETBENEATH && psd.whoIsOrderer == 1))
        {
            // The count label and button follow the selection. The button can only be pressed at
            // exactly 8.
            kouDiSelectingNum.text = UpCardTools.GetSelectNum(myCards).ToString();
            kouDiBtn.isEnabled = UpCardTools.GetSelectNum(myCards) == 8;
        }
        else if (psd.GameStatus == GAME_STATUS.GS_GIVE && psd.whoisOnTurn == 1)
        {
            // A lead must be of one suit; a follow must have as many cards as the lead. The
            // server judges the rest.
            var selected = UpCardTools.GetSelectingCard(myCards);
            // The selection is what a timed-out turn plays (PlaySceneData.CounterTimerCallBack).
            psd.SetSelectedCards(selected == null ? null : System.Array.ConvertAll(selected, c => UpCardTools.CardToByte(c)));
            // When following, the two-argument Type judges the selection against the lead. When
            // leading, or when there is no lead, the selection is judged alone. Any result other
            // than Error enables the button.
            byte shape = (byte)psd.m_OrderShape, number = (byte)psd.bankerTrumpNumber;
            SetOutCardBtnEnable(selected != null && ValviDor.Rules.Analyze.DealType.Error != (psd.whoIsFirst == 1 || realGiveCards == null
                ? Facade.Deal.Type(selected, shape, number)
                : Facade.Deal.Type(realGiveCards, selected, shape, number)));
        }
        else if (psd.GameStatus == GAME_STATUS.GS_CROSS && fiveCrossObj != null)
        {
            // Five cards cross or are handed back; a hand with more than five trumps (or no trump
            // suit) cannot cross.
            bool five = UpCardTools.GetSelectNum(myCards) == 5;
            // Handing cards back (the confirm button) needs only five selected. Crossing also
            // repeats GiveCross's trump test. With 4 cards selected, both buttons are disabled.
            btnConfirmCross.isEnabled = five;
            btnCross.isEnabled = five && psd.m_OrderShape != 0 && Rules2.Adapter.GetCardsByShape.UpCard(myCards, 0,
                (byte)psd.m_OrderShape, (byte)psd.bankerTrumpNumber).Length <= 5;
        }
    }

    private void SetBigSpriteVisible(bool isVisible)
    {
        if (bigShowSprite != null)
        {
            bigShowSprite.SetActive(isVisible);
        }
    }

    //大牌标识update
    private void UpdateWhoIsBigger()
    {
        // Places the marker over the winning seat's cards using that seat's layout rules from
        // UpdateOutCardUI. An index of -1 hides the marker. When the latest cards are the lead,
        // the marker is left where it was.
        int whoisFirst = psd.whoIsFirst;
        int whoIsGiveThis = psd.WhoIsGiveThisCards;
        int bigLocalSeatId = psd.BigLocalSeatID;
        if (bigLocalSeatId == -1)
        {
            SetBigSpriteVisible(false);
            return;
        }
        if (psd.GameStatus == GAME_STATUS.GS_GIVE)
        {
            if (whoIsGiveThis == whoisFirst)
            {
                return;
            }
            if (null == bigShowSprite)
            {
                bigShowSprite = m_transform.FindChild("bigShowSprite").gameObject;
            }
            //大牌标识位置
            int offsetX = (int)GetPlayerElementCenter(bigLocalSeatId).x;
            int offsetY = (int)GetPlayerElementCenter(bigLocalSeatId).y;
            // The seat's current cards on the table set how far along its row the marker goes.
            int outCardCount = psd.GetCurrentOutCards()[bigLocalSeatId].Length;
            if (bigLocalSeatId == 1)
            {
                // The marker goes over the last card of the bottom seat's centred row, using the
                // same offset formula as the layout in UpdateOutCardUI.
                offsetX += (cardMargin / -2) * (outCardCount - 1) + cardMargin * (outCardCount - 1);
            }
            if (bigLocalSeatId == 0)
            {
                // Seat 0's marker sits at layout position 0, the card nearest the centre, with x
                // offset -cardWidth + cardMargin - 40.
                offsetX += -OutCardGameObject.cardWidth - cardMargin * -1 - 40;
            }
            if (bigLocalSeatId == 2)
            {
                if (outCardCount > left_right_MaxCardNum - 5)
                {
                    // For a two-row seat 2, the first-row count is used, so the marker lands on
                    // the last card of the base row at position halfCount - 1.
                    outCardCount = outCardCount % 2 == 0 ? outCardCount / 2 : (outCardCount / 2) + 1;
                }
                offsetX += cardMargin * (outCardCount - 2) + OutCardGameObject.cardWidth + 40;
            }
            if (bigLocalSeatId == 3)
            {
                if (outCardCount <= top_MaxCardNum)
                {
                    offsetX += (cardMargin / -2) * (outCardCount - 1) + cardMargin * (outCardCount - 1);
                }
                else
                {
                    if (outCardCount > left_right_MaxCardNum)
                    {
                        // When seat 3 is split into two rows, the marker follows the last card of
                        // the upper row, which is drawn cardHeight/3 lower on screen.
                        outCardCount = outCardCount % 2 == 0 ? outCardCount / 2 : (outCardCount / 2) + 1;
                        offsetY -= OutCardGameObject.cardHeight / 3;
                    }
                    offsetX += (cardMargin / -2) * (outCardCount - 1) + cardMargin * (outCardCount - 1)
                        + ((outCardCount > 6) ? (outCardCount - top_MaxCardNum) * cardMargin / -2 : 0);
                }
            }
            // The marker is placed at a fixed offset from the computed card position.
            Vector3 pos = new Vector3(offsetX + 7, offsetY - 19, 0);
            if (bigShowSprite != null)
            {
                bigShowSprite.transform.localPosition = pos;
                SetBigSpriteVisible(true);
            }
        }
    }

    //显示扣下的底牌
    private void ShowBeneathCards()
    {
        // The result shows the bottom cards again while the bottom view may still show them.
        ClearShowBeneathCards();
        // The previous bottom cards are zeroed first. The codes fill the first getBeneathCardsNum
        // slots of beneathCards, which must already be at least that long.
        int[] getBeneathCards = psd.GetBeneathCards();
        int getBeneathCardsNum = psd.GetBeneathCardsNum();
        for (int i = 0; i < getBeneathCardsNum; i++)
        {
            beneathCards[i] = UpCardTools.ByteToCard((byte)getBeneathCards[i]);
        }
        beneathCards = UpCardTools.SortCards(psd.Get_LVL(), beneathCards);
        for (int i = 0; i < getBeneathCardsNum; i++)
        {
            // The bottom cards are centred around the bottom seat's x, but drawn at the left
            // seat's height.
            int offset = (cardMargin / -2) * (getBeneathCardsNum - 1) + cardMargin * i;
            // For example, with 8 cards and cardMargin 30, the offsets run from -105 to 105 in
            // steps of 30, plus 22.
            DrawCard(true, beneathCards[i], offset + (int)GetPlayerElementCenter(1).x + 22, (int)GetPlayerElementCenter(0).y);
        }
    }

    //清空底牌显示
    private void ClearShowBeneathCards()
    {
        // Zeroing m_Number uses the same marker as the hand and the cards on the table. The array
        // itself is kept and refilled.
        if (beneathCards != null && beneathCards.Length > 0)
        {
            for (int i = 0; i < beneathCards.Length; i++)
            {
                if (beneathCards[i] != null)
                {
                    beneathCards[i].m_Number = 0;
                }
            }
        }
    }

    //显示上局出牌
    private void ShowLastCards()
    {
        // Clearing the dictionary makes UpdateOutCardData treat every seat as new, so the whole
        // previous round is drawn. The winner marker sprite is hidden while that history shows.
        ClearOutCards();
        UpdateOutCardUI(psd.GetLastOutCards());
        bigShowSprite.GetComponent<UISprite>().enabled = false;
    }

    //清空显示上局出牌
    private void ClearShowLastCards()
    {
        // The reverse of ShowLastCards: the current round is redrawn in full and the marker sprite
        // is enabled again.
        ClearOutCards();
        UpdateOutCardUI(psd.GetCurrentOutCards());
        bigShowSprite.GetComponent<UISprite>().enabled = true;
    }

    /// <summary>
    /// This fills cardXArray with per-card x positions for the play phase. It widens the touched
    /// card kind when the hand is crowded and keeps a uniform step otherwise.
    /// </summary>
    private void GetCardMargin()
    {
        // The layout uses a fixed width of 1056. averageCardH is an integer division cast to
        // float, so 27 cards give 1056/26 = 40.
        int mScWidth = 1056;
        int cardsNum = myCards.Length;
        int otherCount = cardsNum - selectKindCount;
        float kindCardMargin = 0;
        float otherCardMargin = 0;
        float addMargin = 0;
        float averageCardH = 0;
        if (cardsNum > 1)
        {
            averageCardH = mScWidth / (cardsNum - 1);
        }
        // 使用MAX_MARGIN_H居中计算方案
        if (averageCardH > UpCard.MAX_MARGIN_H)
        {
            // When even spacing would exceed MAX_MARGIN_H, every gap uses the cap.
            for (int i = 0; i < MarginArray.Length; i++)
            {
                MarginArray[i] = UpCard.MAX_MARGIN_H;
            }
        }
        // 使用所选牌居中计算方案：该种牌中的间隔为MAX_MARGIN_H，而其他种牌间隔为MIN_MARGIN_H。
        else if (selectKindStartIndex >= 0)
        {
            // With a kind pressed, the other cards get 0.85 of the average gap, but at least
            // MIN_MARGIN_H. The pressed kind shares the rest of the width. For 27 cards with 6 of
            // the kind, the others get 34 and the kind gets (1056 - 34*21)/6 = 57, unless that
            // exceeds the cap.
            otherCardMargin = averageCardH * 0.85f;
            if (otherCardMargin < UpCard.MIN_MARGIN_H)
            {
                otherCardMargin = UpCard.MIN_MARGIN_H;
            }
            kindCardMargin = (mScWidth - otherCardMargin * otherCount) / selectKindCount;
            if (kindCardMargin > UpCard.MAX_MARGIN_H)
            {
                kindCardMargin = UpCard.MAX_MARGIN_H;
                // If the kind's gap was capped, the other cards spread over the width that is
                // left.
                otherCardMargin = (mScWidth - kindCardMargin * selectKindCount) / otherCount;
            }
            for (int i = 0; i < MarginArray.Length; i++)
            {
                MarginArray[i] = otherCardMargin;
            }
            for (int i = selectKindStartIndex; i < selectKindEndIndex + 1; i++)
            {
                MarginArray[i] = kindCardMargin;
            }
        }
        //默认计算方案，平均每张牌的宽度
        else
        {
            for (int i = 0; i < MarginArray.Length; i++)
            {
                MarginArray[i] = averageCardH;
            }
        }
        // cardXArray[i] is the sum of MarginArray[0..i-1], so MarginArray[i] is the gap after card
        // i.
        for (int i = 0; i < MarginArray.Length; i++)
        {
            cardXArray[i] = addMargin;
            addMargin += MarginArray[i];
        }
    }

    //按压触控（UpCardGameObject 按名字绑定）
    private void onPressCard(GameObject go)
    {
        if (myCards == null || myCards.Length == 0)
        {
            return;
        }
        // The touch range is reset on every press. A press that is ignored therefore leaves no
        // range for OnReleaseCard to apply.
        index_touch_start = -1;
        index_touch_end = -1;
        // Touch selection works only in phases ordered after GS_SETTLE.
        if (psd.GameStatus > GAME_STATUS.GS_SETTLE)
        {
            UpCardGameObject upCardGameObject = go.GetComponent<UpCardGameObject>();
            if (upCardGameObject.Card.Disabled)
            {
                return;
            }
            upCardGameObject.Card.bHover = true;
            index_touch_start = upCardGameObject.Card.index;
            index_touch_end = index_touch_start;
            // Pressing an unselected card in play widens its kind's spacing. A selected card does
            // not trigger this.
            if (psd.GameStatus == GAME_STATUS.GS_GIVE && Setting.isCardMarginOpen && !upCardGameObject.Card.bSelect)
            {
                onTouchedDownCard(upCardGameObject.Card.m_Kind);
            }
        }
    }

    //移动触控
    private void OnDragOverCard(GameObject go)
    {
        // Dragging is ignored during the 0.1 s expansion window, so the widened layout settles
        // before the hover range tracks it.
        if (myCards == null || myCards.Length == 0 || isExpandAnimation)
        {
            return;
        }
        if (psd.GameStatus > GAME_STATUS.GS_SETTLE)
        {
            index_touch_end = go.GetComponent<UpCardGameObject>().Card.index;
            int cardsNum = myCards.Length;
            if (index_touch_start >= 0 && index_touch_start < cardsNum && index_touch_end < cardsNum)
            {
                int m_start = Mathf.Min(index_touch_start, index_touch_end);
                int m_end = Mathf.Max(index_touch_start, index_touch_end);
                for (int j = 0; j < cardsNum; j++)
                {
                    // Disabled cards keep bHover true, which is how they stay visibly dimmed.
                    myCards[j].bHover = myCards[j].Disabled;
                }
                // Every card between the press and the current card is highlighted, in either drag
                // direction.
                for (int j = m_start; j <= m_end; j++)
                {
                    myCards[j].bHover = true;
                }
            }
        }
    }

    //放开触控
    private void OnReleaseCard(GameObject go)
    {
        if (myCards == null || myCards.Length == 0)
        {
            return;
        }
        // The release applies only if the press recorded a start index.
        if (psd.GameStatus > GAME_STATUS.GS_SETTLE && index_touch_start >= 0)
        {
            int m_start = Mathf.Min(index_touch_start, index_touch_end);
            int m_end = Mathf.Max(index_touch_start, index_touch_end);
            // A range that was all selected is deselected; otherwise every enabled card in it is
            // selected.
            bool allSelected = true;
            // If every card in the range was already selected, the release deselects them all.
            // Otherwise every enabled card in the range is selected. For a range 3..5 where only
            // cards 3 and 4 are selected, all three end up selected.
            for (int j = m_start; j <= m_end; j++)
            {
                if (!myCards[j].bSelect)
                {
                    allSelected = false;
                }
            }
            for (int j = m_start; j <= m_end; j++)
            {
                myCards[j].bHover = myCards[j].Disabled;
                myCards[j].bSelect = (!allSelected && !myCards[j].Disabled);
            }
            index_touch_start = -1;
            index_touch_end = -1;
            // The button check runs before the redraw, and the indices are reset so a stray
            // release does nothing.
            CheckSelectLogic();
            UpdateMyCardUI();
            GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_Dian);
        }
    }

    private void onTouchedDownCard(byte selectKind)
    {
        if (!isExpandAnimation)
        {
            // A new expansion is refused while the previous 0.1 s window is still open.
            judgeSetCardAniType(selectKind);
        }
    }

    private void clearSelectCardIndex()
    {
        // endIndex is reset with startIndex, so a stale expansion range cannot apply to a new
        // hand.
        selectKindStartIndex = selectKindEndIndex = -1;
    }

    private void judgeSetCardAniType(byte selectKind)
    {
        int len = myCards != null ? myCards.Length : 0;
        // Kinds are counted in five buckets. Cards with a kind of 5 or more are not counted.
        byte[] kindCounts = new byte[5];
        for (int i = 0; i < len; i++)
        {
            if (myCards[i].m_Kind < kindCounts.Length)
            {
                kindCounts[myCards[i].m_Kind]++;
            }
        }
        selectKindCount = kindCounts[selectKind];
        int[] selectKindStartEndIndex = GetSelectKindStartEndIndex(len, selectKind);
        selectKindStartIndex = selectKindStartEndIndex[0];
        selectKindEndIndex = selectKindStartEndIndex[1];
        isExpandAnimation = true;
        // A press blocks new kind expansion and drag-hover for 0.1s.
        Invoke("delaySetisExpandAnimation", 0.1f);
    }

    private void delaySetisExpandAnimation()
    {
        isExpandAnimation = false;
    }

    /// <summary>
    /// The first contiguous run of selectKind in the sorted hand as inclusive [start, end]; [0, 0]
    /// when the kind is absent.
    /// </summary>
    private int[] GetSelectKindStartEndIndex(int size, byte selectKind)
    {
        // For the sorted kinds [0, 0, 1, 1, 1, 2], kind 1 gives [2, 4]. An absent kind gives [0,
        // 0]. Only the first run is found because a sorted hand keeps each kind together.
        int startIndex = -1, endIndex = 0;
        for (int i = 0; i < size; i++)
        {
            if (myCards[i].m_Kind == selectKind)
            {
                if (startIndex < 0)
                {
                    startIndex = i;
                }
                endIndex = i;
            }
            else if (startIndex >= 0)
            {
                break;
            }
        }
        return new int[] { Mathf.Max(startIndex, 0), endIndex };
    }

    #region 引导与提示

    //引导次数加一并保存；本局不再显示
    private void SetGuideTimes(int i)
    {
        // The count is saved per guide index in PlayerPrefs, so the three-time limit holds across
        // sessions. IsGuideTimes false stops the guide for the rest of the session.
        GuideTimes[i]++;
        IsGuideTimes[i] = false;
        PlayerPrefs.SetInt("GuideTimes" + i, GuideTimes[i]);
        PlayerPrefs.SetInt("GuideTimesBool" + i, 0);
    }

    //场次提示：普通场且配置中有该场次（与 InitSceneTip 的条件相同）
    private bool SceneIsTip()
    {
        // A tip shows only in normal rooms whose scene id has an entry in the config.
        return psd.isNormalRoom && ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().GetScene(LocalStorage.SceneId) != null;
    }

    //炒底引导气泡，前三次显示；点“不炒”时由 ClickGiveUpChaoDi 消掉
    private void PrepareFandiTip()
    {
        // Only one bubble exists at a time. Guide slot 10 stops after three showings or once it
        // has been used this session.
        if (bubble_tip != null || GuideTimes[10] >= 3 || !IsGuideTimes[10])
        {
            return;
        }
        SetGuideTimes(10);
        bubble_tip = NGUITools.AddChild(gameObject, Resources.Load("Prefabs/Game/Bubble_GuideLine") as GameObject);
        bubble_tip.name = "Bubble_GuideLine";
        bubble_tip.GetComponent<RookieGuide>().ShowConstantTipAllTimes("可以选择炒底，也可以点“不炒”");
    }

    private void DestroyTips()
    {
        // Both guide tips are removed and IsTips is cleared, so ClickOutCard does not remove them
        // a second time.
        if (o_gamingTips != null) Destroy(o_gamingTips);
        if (o_killTips != null) Destroy(o_killTips);
        IsTips = false;
    }

    //跟牌时提示：没有首家的花色时可以用主牌毙，前三次显示
    private void IsOutCardTips()
    {
        // Guide slot 1 applies only when following a known lead. It shows when the hand lacks the
        // lead's shape.
        if (psd.whoIsFirst == 1 || realGiveCards == null || GuideTimes[1] >= 3 || !IsGuideTimes[1])
        {
            return;
        }
        AShape shape = Facade.Info.Shape(realGiveCards, (byte)psd.m_OrderShape, (byte)psd.bankerTrumpNumber);
        if (!Facade.Info.Include(myCards, (byte)psd.m_OrderShape, (byte)psd.bankerTrumpNumber, shape))
        {
            SetGuideTimes(1);
            o_killTips = ShowGuideTip("没有首家出的花色，可以出主牌毙");
        }
    }

    //显示出牌分数：本轮桌上有分时提示，前三次显示
    private void ScoreTips()
    {
        int score = 0;
        // Points are summed over every seat's cards on the table, and seats that have not played
        // are skipped. Guide slot 2 stays silent on rounds with no points.
        foreach (var cards in psd.GetCurrentOutCards())
        {
            if (cards != null) score += psd.GetThisRoundScore(cards);
        }
        if (score == 0 || GuideTimes[2] >= 3 || !IsGuideTimes[2])
        {
            return;
        }
        SetGuideTimes(2);
        o_gamingTips = ShowGuideTip(string.Format("本轮桌上有{0}分", score));
    }

    private GameObject ShowGuideTip(string text)
    {
        // The tip object is returned so the caller can keep it for DestroyTips. IsTips is set so
        // that playing a card also removes it.
        GameObject tip = NGUITools.AddChild(gameObject, Resources.Load("Prefabs/Game/Text_TrumpTip") as GameObject);
        tip.GetComponent<RookieGuide>().ShowConstantTip(text);
        IsTips = true;
        return tip;
    }

    #endregion
}
