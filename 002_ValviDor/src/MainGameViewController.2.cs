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
        if (fiveCrossObj == null)
        {
            var uiRoot = UnityEngine.Object.FindObjectOfType<UIRoot>();
			fiveCrossObj = NGUITools.AddChild(uiRoot.gameObject, Resources.Load("Prefabs/Game/FiveCross") as GameObject);

            noCrossObj = fiveCrossObj.transform.FindChild("NoCross").gameObject;
            btnCross   = noCrossObj.transform.FindChild("cross").GetComponent<UIButton>();
            crossTips  = fiveCrossObj.transform.FindChild("Label").GetComponent<UILabel>();

            reelectCrossObj   = fiveCrossObj.transform.FindChild("reelect").gameObject;
            reelectCrossObj.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate()
            {
                ClickReelectCross();
            }));
            btnConfirmCross   = reelectCrossObj.transform.FindChild("confirm").GetComponent<UIButton>();
            btnConfirmCross.onClick.Add(new EventDelegate(delegate()
            {
                ClickCross();
            }));

            crossGuideObj = fiveCrossObj.transform.FindChild("CrossGuide").gameObject;
            for (var i = 0; i < crossGuideMaskerObj.Length; i++)
            {
                crossGuideMaskerObj[i] = crossGuideObj.transform.FindChild("masker"+i).gameObject;
            }

            btnCross.onClick.Add(new EventDelegate(delegate()
            {
                ClickCross();
            }));
            noCrossObj.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate()
            {
                NoSelectCards();
                psd.GameExecuteQuitCross();

            }));

            crossTips.leftAnchor.target   = null;
            crossTips.rightAnchor.target  = null;
            crossTips.topAnchor.target    = crossTips.bottomAnchor.target = myCardObj.transform;
            crossTips.bottomAnchor.absolute = 80;
            crossTips.topAnchor.absolute    = 110;
            crossTips.updateAnchors = UIRect.AnchorUpdate.OnUpdate;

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
 		var cards = Rules2.Adapter.FiveCrossReturn.UpCard(myCards, 
 		    5, 
            (byte)psd.m_OrderShape, 
            (byte)psd.bankerTrumpNumber);
 		if (cards != null) 
		{
            for (int i = 0; i < myCards.Length; i++ )
            {
                if (myCards[i].bSelect)
                    myCards[i].bSelect = false;
            }
     		if (ReelectCrossIndex < cards.Length) 
     		{
                for (int i = 0; i < cards[ReelectCrossIndex].Length; i++)
     		    {
                    cards[ReelectCrossIndex][i].bSelect = true;
                }
            }
     		UpdateMyCardUI();		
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
        if (fiveCrossObj == null)
            return;
        var cards = UpCardTools.GetSelectingCard(myCards);
        if (cards == null || cards.Length != 5) return;
        int[] cardsCode = new int[cards.Length];
        for (byte i = 0; i < cards.Length; i++)
        {
            cardsCode[i] = UpCardTools.CardToByte(cards[i]);
        }
        noCrossObj.SetActive(false);
        psd.GameExecuteSetCross(cardsCode);

    }

    /// <summary>
    /// 五主过河中
    /// </summary>
    /// <param name="seatID"></param>
    private void UpdateCrossUIAndCards(int seatID, bool isReconnect = false)
    {
        if (psd.GameStatus == GAME_STATUS.GS_CROSS) //是否过河环节
        {
            var crossStatus = psd.CrossStage[seatID];

            switch (seatID)
            {
                case 0:
                case 2:
                    if (crossStatus == SJ_CROSS_STAGE.STAGE_RECEIVE_CARDS)
                    {
                        crossGuideMaskerObj[seatID].SetActive(true);
                        EnemyCrossAnimCoroutine = CreateCrossAnim(seatID, isReconnect);
                        StartCoroutine(EnemyCrossAnimCoroutine);
                    }
                    else if (crossStatus == SJ_CROSS_STAGE.STAGE_CROSS_FINISH)
                    {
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
                    if (crossStatus == SJ_CROSS_STAGE.STAGE_GIVE_CARDS)
                    {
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
                        noCrossObj.SetActive(false);
                        crossGuideObj.SetActive(true);
                        reelectCrossObj.SetActive(false);
                        crossTips.gameObject.SetActive(false);

                    }
                    break;
                case 3:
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
                            if (myCards[i].Disabled)
                                myCards[i].Disabled = false;
                        }
                    }
                    else if (crossStatus == SJ_CROSS_STAGE.STAGE_CROSS_FINISH)
                    {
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
                Destroy(fiveCrossObj);
            }
            
        }
    }

    /// <summary>
    /// 给牌
    /// </summary>
    private IEnumerator GiveCross()
    {
        UpdateMyCardsData();
        UpdateMyCardUI();
        yield return new WaitForFixedUpdate();
        if (fiveCrossObj != null)
        {
            if (psd.m_OrderShape == 0)
            {
                btnCross.isEnabled = false;
                crossTips.text = "您不满足过河条件";
            }
            else
            {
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

                    for (int i = 0; i < ucs.Length; i++)
                    {
                        ucs[i].bSelect = true;
                    }

                    //托管逻辑-超时自动扣牌
                    TimerOutAutoKouPai( 5, delegate()
                    {
                        
                    });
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

    private void NoSelectCards(bool isShowBackCard = false)
    {
        UpdateMyCardsData();
        if (isShowBackCard)
        {
            //从手牌中找到过河的牌并背扣
            int oldAssignFiveCardsID = -1;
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

        UpdateMyCardUI(); //重绘手牌
        CheckSelectLogic();
    }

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
       short reason = psd.CrossSkipReason;
       if(csr != null)
       {
           reason = (short)csr;
       }
       string msg = string.Empty;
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

    private void StartOutCard()
    {
        if (bubble_tip != null) GameObject.Destroy(bubble_tip);
        callOrderBar.SetActive(false);
        giveUpObj.SetActive(false);
        OutCardGameObject.startDepth = 500;
        CheckSelectLogic();
    }

  
    private void UpdateFirstCardsData(bool isReconnect)
    {
        if (psd.WhoIsGiveThisCards == psd.whoIsFirst ||
            isReconnect)
        {
           if (psd.whoIsFirst >= 4 )
           {
               realGiveCards = null;
               return;
           }
            var rbc = psd.m_GetBigRealCards[psd.whoIsFirst];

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
        ShowOutCardBar(isShowLastCards); // 判断自己是否出牌
        DestroyTips(); 

        UpdateFirstCardsData(forceUpdate); //设置出牌数据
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
        if (psd.IsTrust())
            return;
        var outCards = UpCardTools.GetSelectingCard(myCards);
        if (outCards != null )
        {
         
            outCards = UpCardTools.SortCards(psd.Get_LVL(), outCards);
            //获取当前出牌的总张数
            var count = outCards.Length;
            var upCardCode = new int[count];
     
            for (int i = 0; i < count; i++)
            {
                upCardCode[i] = UpCardTools.CardToByte(outCards[i]);
            }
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
                    int x = (int)GetPlayerElementCenter(playerIndex).x; ;
                    //出牌张数较多时分两行显示

                    var halfCount = outCardCount;
                    if (outCardCount > left_right_MaxCardNum - 5)
                    {
                        halfCount = (outCardCount % 2 == 0 ? (outCardCount / 2) : (outCardCount / 2 + 1));
                        for (int i = halfCount; i < outCardCount; i++)
                        {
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
        OnlyChoiceUI _only = GameObject.FindObjectOfType<OnlyChoiceUI>();
        if (_only)
        {
            _only.Hide();
        }


        //如果是自己出牌，在打第一张的时候，将所有选中的
        //都置为false，准备收下一张牌
        if (psd.WhoIsGiveThisCards == 1 || forceUpdate)
        {
            clearSelectCardIndex();
            UpdateMyCardsData();
            UpdateMyCardUI();
        }

        if (!psd.IsTrust() && psd.GameStatus == GAME_STATUS.GS_GIVE
             && psd.whoIsFirst != 1
             && psd.whoisOnTurn == 1
             && !psd.IsFinishThisLound
            )
        {
            //跟牌时自动将牌提示出来让用户出牌
            try
            {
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

        var cardTotalWidth = myCardScreenL - 124;
  
        //没有牌就返回
        if (myCards == null || myCards.Length == 0)
        {
            return;
        }
        var cardTotalL = myCards.Length; //手里拥有牌的长度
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
                    margin = UpCard.MAX_MARGIN_H;
                    x = (int)((cardIndex % 17) * margin);
                    y = cardIndex < 17 ? 170 : 0;
                 }
                else
                {
                    if(cardTotalL > 1)
                    margin = cardTotalWidth / (cardTotalL - 1);//自适应一行最大间距               
                    margin = Mathf.Min(margin, UpCard.MAX_MARGIN_H);
                    if (psd.GameStatus == GAME_STATUS.GS_GIVE && Setting.isCardMarginOpen)
                    {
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

            if (myCards[cardIndex].m_Number != 0)
            {
                DrawLCard(myCards[cardIndex]);
            }
        }
        myCardPos.x = -x / 2;
        myCardObj.transform.localPosition = myCardPos;

    }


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

}
