/*
 * Bridges the card-game UI and the TSDKWrapper message channel in both directions through one
 * lazily created shared center. Each request method returns silently when TSDKWrapper.Instance is
 * missing. Otherwise it fills one command struct, stores it in its field of a USJReqMsgTVValue and
 * sends it under a numeric request type. Inbound, a single handler registered by the constructor
 * unpacks each notify body and forwards the payload to the matching PlaySceneData method, ignoring
 * many types. That handler is registered only if TSDKWrapper.Instance exists when the center is
 * built; Destory unregisters it and clears the shared instance.
 */
using System;
using System.Text;
using UnityEngine;
using HuanLeGameSo;
using ValviDor.View;
namespace ValviDor.Model
{
	/// <summary>
	/// Keeps no game state of its own beyond the replay throttle; decoded payloads are passed on to
	/// PlaySceneData rather than stored here.
	/// </summary>
	public class GameMsgCenter
	{
		/// <summary>
		/// Frame number of the last replay-info message passed on; it starts at 0 and is written
		/// only in the CMD_NOTIFY_REPLAY_INFO branch.
		/// </summary>
		private int lastFrameCount;
		/// <summary>
		/// Shared center, built on the first read of Instance and set back to null by Destory, so
		/// the next read builds a fresh one.
		/// </summary>
		private  static GameMsgCenter instance = null;
		public static GameMsgCenter Instance{
			get{
					if(instance==null){
						instance = new GameMsgCenter();
					}
					return instance;
			}
		}
		/// <summary>
		/// Registering the handler here means that creating the center is what starts notify
		/// delivery; each construction that finds TSDKWrapper.Instance registers another handler.
		/// </summary>
		public GameMsgCenter(){
			Logger.Log("++++++Init GameMsgCenter++++++");
			OnGameMessage();
		}
		/// <summary>
		/// Unregisters by message id alone, passing no delegate; clearing instance afterwards makes
		/// the next Instance read build a new center and register again. Without this call the old
		/// handler, which captures this center, stays registered.
		/// </summary>
		public void Destory(){
			if(TSDKWrapper.Instance != null){
				TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.NotifyGameMessage);
			}
			instance = null;
		}
		/// <summary>
		/// Carries no fields besides a zero TLV count, so the request type alone says what is
		/// asked.
		/// </summary>
		public void requestGetGameInfo()
		{
			if (TSDKWrapper.Instance)
			{
				SJ_MSG_REQUEST_TYPE nRequestType = SJ_MSG_REQUEST_TYPE.CMD_REQUEST_BASE_INFO;
				USJReqMsgTVValue stMsgTVValue = new USJReqMsgTVValue();
				TCMD_REQUEST_BASE_INFO BaseInfo = new TCMD_REQUEST_BASE_INFO();
				BaseInfo.nTLVNum = 0;
				stMsgTVValue.stREQUEST_BASE_INFO = BaseInfo;
				
				TSDKWrapper.Instance.SendGameMessage((int)nRequestType, stMsgTVValue);
			}
		}

        // 客户端需要标记终端信息，传给服务器 打赏小把戏时需要。
        public void reportClientInfo()
        {
            if (TSDKWrapper.Instance)
            {
                SJ_MSG_REQUEST_TYPE nRequestType = SJ_MSG_REQUEST_TYPE.CMD_REQUEST_REPORT_CLINET_INFO;
                USJReqMsgTVValue reqValue = new USJReqMsgTVValue();

                TCMD_REQUEST_REPORT_CLINET_INFO info = new TCMD_REQUEST_REPORT_CLINET_INFO();

                // A single TLV entry is sent; astTLVInfo[0] must be filled completely because
                // nTLVNum tells the receiver how many entries to read.
                info.nTLVNum = 1;
                info.astTLVInfo[0].nType = (int)HuanLeGameSo.ClientTVType.CLIENT_CAPABILITY;
                info.astTLVInfo[0].nLen = 8;
                // Starts the capability mask at zero and ORs in flags, so the result here holds
                // only SHOW_SHOUSHOUBA; further capabilities would be ORed into the same field.
                info.astTLVInfo[0].stValue.iClientCapablility = 0;
                info.astTLVInfo[0].stValue.iClientCapablility |= (int)HuanLeGameSo.ClientCapability.SHOW_SHOUSHOUBA;
                reqValue.stREQUEST_REPORT_CLINET_INFO = info;

                TSDKWrapper.Instance.SendGameMessage((int)nRequestType, reqValue);
            }
        }
        
        //请求更改场次
        public void requestGetSceneTableID(){
			if (TSDKWrapper.Instance)
			{
				SJ_MSG_REQUEST_TYPE nRequestType = SJ_MSG_REQUEST_TYPE.CMD_REQUEST_SCENE_TABLE;
				USJReqMsgTVValue stMsgTVValue = new USJReqMsgTVValue();
				TCMD_REQUEST_SCENE_TABLE SceneTable = new TCMD_REQUEST_SCENE_TABLE();
                SceneTable.nTLVNum = 0;
				stMsgTVValue.stREQUEST_SCENE_TABLE = SceneTable;
				
				TSDKWrapper.Instance.SendGameMessage((int)nRequestType, stMsgTVValue);
			}
        }
		
		/// <summary>
		/// Passes the card, count and chair straight into the order command without checking them,
		/// then logs the three values after sending.
		/// </summary>
		public  void requestOrder(int card, int num, int chair)
		{
			
			if (TSDKWrapper.Instance)
			{
				SJ_MSG_REQUEST_TYPE nRequestType = SJ_MSG_REQUEST_TYPE.CMD_REQUEST_ORDER;
				USJReqMsgTVValue stMsgTVValue = new USJReqMsgTVValue();
				TCMD_REQUEST_ORDER Order = new TCMD_REQUEST_ORDER();
				Order.iWhoeschair = chair;
				Order.iCharcard = card;
				Order.iNum = num;
				Order.nTLVNum = 0;
				stMsgTVValue.stREQUEST_ORDER = Order;
				
				TSDKWrapper.Instance.SendGameMessage((int)nRequestType, stMsgTVValue);

                Logger.Log("CS_ORDER chair: " + chair +  "  card: " + card + "  num: " + num);
			}
		}

		public void requestSetBeneath( int[] dCards, int chair )
		{
			if (TSDKWrapper.Instance)
			{
				SJ_MSG_REQUEST_TYPE nRequestType = SJ_MSG_REQUEST_TYPE.CMD_REQUEST_SET_BENEATH;
				USJReqMsgTVValue stMsgTVValue = new USJReqMsgTVValue();
				TCMD_REQUEST_SET_BENEATH Anti_Beneath = new TCMD_REQUEST_SET_BENEATH();
				Anti_Beneath.iNChair = chair;
				Anti_Beneath.iCardnum = 8;
				Anti_Beneath.m_beneath_cards = dCards;
				// Builds the log text as values each followed by a comma, e.g. cards 5 and 12 give
				// "5,12,".
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				for(int i=0;i<Anti_Beneath.m_beneath_cards.Length;i++){
					sb.Append(Anti_Beneath.m_beneath_cards[i]+",");
				}
				Logger.Log("client give dipai to so :CS_SET_BENEATH "+sb);
				Anti_Beneath.nTLVNum = 0;
				stMsgTVValue.stREQUEST_SET_BENEATH = Anti_Beneath;
				
				TSDKWrapper.Instance.SendGameMessage((int)nRequestType, stMsgTVValue);
			}
		}
		/// <summary>
		/// Signals that dealing has finished; carries nothing but the request type and a zero TLV
		/// count.
		/// </summary>
		public void requestDealFinish()
		{

			if (TSDKWrapper.Instance)
			{
				SJ_MSG_REQUEST_TYPE nRequestType = SJ_MSG_REQUEST_TYPE.CMD_REQUEST_DEAL_FINISH;
				USJReqMsgTVValue stMsgTVValue = new USJReqMsgTVValue();
				TCMD_REQUEST_DEAL_FINISH DealFinish = new TCMD_REQUEST_DEAL_FINISH();
				DealFinish.nTLVNum = 0;
				stMsgTVValue.stREQUEST_DEAL_DIPAI = DealFinish;
				
				TSDKWrapper.Instance.SendGameMessage((int)nRequestType, stMsgTVValue);
			}
		}
		/// <summary>
		/// 请求 自动游戏 自动出牌。
		/// </summary>
		/// <param name="mySelectCards">此参数无需带入，根据tsdk客户端 已处理。</param>
		public void requestAutoPlay(int[] mySelectCards = null)
		{
			if (TSDKWrapper.Instance)
			{
				// Auto play uses the trust-on-give-cards request, distinct from the plain trust
				// toggle sent by requestTrust.
				SJ_MSG_REQUEST_TYPE nRequestType = SJ_MSG_REQUEST_TYPE.CMD_REQUEST_TRUST_ON_GIVE_CARDS;
				USJReqMsgTVValue stMsgTVValue = new USJReqMsgTVValue();
				TCMD_REQUEST_TRUST_ON_GIVE_CARDS AutoPlay = new TCMD_REQUEST_TRUST_ON_GIVE_CARDS();
                
                // 如果 mySelectCards 不为空，则此时选择了牌或不出牌，请求服务器需给参数。
                // 直接点击切换自动游戏时，则不需要客户端给参数。
                if(mySelectCards != null)
                {
                    // Declaring one TLV entry makes the receiver read astTLVInfo[0], whose type
                    // and length fields are filled before the card list.
                    AutoPlay.nTLVNum = 1;
                    AutoPlay.astTLVInfo[0].nType = 3;
                    AutoPlay.astTLVInfo[0].nLen = 108;
                    // Selects the CHOOSE_CARDS member of the entry's value union and copies
                    // mySelectCards into Cards in order. cardsIndex always equals i, so iCardsNum
                    // ends as mySelectCards.Length, e.g. three chosen cards give 3. An empty array
                    // still sends the entry with iCardsNum 0, which differs from passing null.
                    TChooseCards selectCards = (TChooseCards)AutoPlay.astTLVInfo[0].stValue.select((long)ClientTVType.CHOOSE_CARDS);
                    int cardsIndex = 0;
                    for(int i = 0; i < mySelectCards.Length; ++i)
                    {
                        selectCards.Cards[cardsIndex++] = mySelectCards[i];
                    }
                    selectCards.iCardsNum = cardsIndex;


                }
                else
                {
                    AutoPlay.nTLVNum = 0;
                }
                
				stMsgTVValue.stREQUEST_TRUST_ON_GIVE_CARDS = AutoPlay;
				
				TSDKWrapper.Instance.SendGameMessage((int)nRequestType, stMsgTVValue);
			}
		}
		/// <summary>
		/// iCardnum is taken from dCards.Length, so a null dCards throws before sending;
		/// remainCardNum is passed through unchecked.
		/// </summary>
		public void requestGiveCard(int[] dCards,int remainCardNum)
		{
			if (TSDKWrapper.Instance)
			{
				SJ_MSG_REQUEST_TYPE nRequestType = SJ_MSG_REQUEST_TYPE.CMD_REQUEST_GIVE_CARDS;
				USJReqMsgTVValue stMsgTVValue = new USJReqMsgTVValue();
				TCMD_REQUEST_GIVE_CARDS GiveCard = new TCMD_REQUEST_GIVE_CARDS();
				GiveCard.iCardnum = dCards.Length;
				GiveCard.iNRemainCardNum = remainCardNum;
				GiveCard.m_cards = dCards;
				GiveCard.nTLVNum = 0;
				stMsgTVValue.stREQUEST_GIVE_CARDS = GiveCard;
				
				TSDKWrapper.Instance.SendGameMessage((int)nRequestType, stMsgTVValue);
			}
			
		}
        public void requestTrust(TrustState trustState)
        {
            if(TSDKWrapper.Instance)
            {
                SJ_MSG_REQUEST_TYPE nRequesetType = SJ_MSG_REQUEST_TYPE.CMD_REQUEST_TRUST;
                USJReqMsgTVValue stMsgTVValue = new USJReqMsgTVValue();
                TCMD_REQUEST_TRUST Trust = new TCMD_REQUEST_TRUST();
                // The TrustState value is narrowed to sbyte, so only enum values within -128 to
                // 127 arrive unchanged.
                Trust.chBTrust = (sbyte)trustState;
                Trust.nTLVNum = 0;
                stMsgTVValue.stREQUEST_TRUST = Trust;
                TSDKWrapper.Instance.SendGameMessage((int)nRequesetType, stMsgTVValue);
            }
        }
		/// <summary>
		/// Unlike the other requests, builds no game message and instead calls GameReady on the
		/// wrapper to continue play.
		/// </summary>
		public void requestContinusPlay()
		{
			if (TSDKWrapper.Instance)
			{
                TSDKWrapper.Instance.GameReady();
			}
			
		}
		
		// 退出反底牌 CS_QUITEANTI
		public void requestGiveUpBeneath()
		{
			
			if (TSDKWrapper.Instance)
			{
				SJ_MSG_REQUEST_TYPE nRequestType = SJ_MSG_REQUEST_TYPE.CMD_REQUEST_QUITEANTI;
				USJReqMsgTVValue stMsgTVValue = new USJReqMsgTVValue();
				TCMD_REQUEST_QUITEANTI QUITEANTI = new TCMD_REQUEST_QUITEANTI();
				QUITEANTI.nTLVNum = 0;
				stMsgTVValue.stREQUEST_QUITEANTI = QUITEANTI;
				
				TSDKWrapper.Instance.SendGameMessage((int)nRequestType, stMsgTVValue);
			}
		}
		//退出 连续游戏
		public void requestQuitContinous(int chair)
        {
            if (TSDKWrapper.Instance)
			{
				SJ_MSG_REQUEST_TYPE nRequestType = SJ_MSG_REQUEST_TYPE.CMD_REQUEST_QUIT_CONTINUOUS;
				USJReqMsgTVValue stMsgTVValue = new USJReqMsgTVValue();
				TCMD_REQUEST_QUIT_CONTINUOUS QUIT_CONTINUOUS = new TCMD_REQUEST_QUIT_CONTINUOUS();
                // chair is narrowed to short for nSeatID; seat values beyond the short range would
                // wrap.
                QUIT_CONTINUOUS.nSeatID = (short)chair;
                QUIT_CONTINUOUS.nTLVNum = 0;
				stMsgTVValue.stREQUEST_QUIT_CONTINUOUS = QUIT_CONTINUOUS;
				
				TSDKWrapper.Instance.SendGameMessage((int)nRequestType, stMsgTVValue);
			}
        }
		/// <summary>
		/// Wraps all notify decoding in one lambda registered once per center. The lambda captures
		/// this, so it reads and updates lastFrameCount of the center that registered it.
		/// </summary>
		private void OnGameMessage()
		{
			if (TSDKWrapper.Instance)
            {
                TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UMsgGameMsg>(TSDKMessage.TSDKToUnity.NotifyGameMessage, false, (x, gameMsg) =>
				{
					// pos starts at the body's first byte and is passed by reference so unpack can
					// advance it as it reads.
					int pos = 0;
					SoNotifyMsgTV NOTIFY_MSG = new SoNotifyMsgTV();
					NOTIFY_MSG.unpack(ref gameMsg.byMessageBody, gameMsg.nMessageLen, ref pos, 0);

					// iType picks which member of stValue holds the payload; each case below reads
					// only the member named for its type.
					SJ_MSG_NOTIFY_TYPE type = (SJ_MSG_NOTIFY_TYPE)NOTIFY_MSG.iType;

                    DateTime now = DateTime.Now;
                    // Each received type is logged with a sortable timestamp prefix, including
                    // types the switch ignores.
                    string sTime = String.Format("{0:u}",now) + " | ";
					Logger.Log(sTime + "OnGameMessage: " + type);
					switch (type)
					{
					// Cases that only break, like this one, accept the message without acting on
					// it beyond the log line above.
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_DEFAULT:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_BASE_INFO:
						{
							TCMD_NOTIFY_BASE_INFO info = NOTIFY_MSG.stValue.stNOTIFY_BASE_INFO;
						
							// This and most cases below forward only when PlaySceneData.Instance
							// exists, so a message arriving with no play scene is dropped.
							if(PlaySceneData.Instance != null)
							{
								PlaySceneData.Instance.NotifyBaseInfo(info);
							}

							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_REPLAY_INFO:
						{
							Logger.Log("SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_REPLAY_INFO");
                            

                            TCMD_NOTIFY_REPLAY_INFO replayinfo = NOTIFY_MSG.stValue.stNOTIFY_REPLAY_INFO;
							if(PlaySceneData.Instance != null)
							{
							    Logger.Log("Time.FrameCount:"+Time.frameCount);
                                // Drops a replay message arriving within 10 frames of the last one
                                // forwarded. With lastFrameCount 100, frame 108 gives 8 and
                                // returns, while frame 111 gives 11 and is forwarded. Returning
                                // leaves the whole handler, and dropped messages don't update
                                // lastFrameCount, so forwarded replays are at least 11 frames
                                // apart. With the initial 0, any replay in the first 10 frames is
                                // dropped.
                                if(Time.frameCount - lastFrameCount <= 10)
                                {
                                    return;
                                }
                                lastFrameCount = Time.frameCount;
                                Logger.Log("lastFrameCount:" + lastFrameCount);
								PlaySceneData.Instance.NotifyReplayInfo(replayinfo);
							}
							
							break;
						}
					case  SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_WATCHER_INFO:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_USER_READY:
						{
							Logger.Log("CMD_NOTIFY_USER_READY");
                            

							TCMD_NOTIFY_USER_READY user_ready = (TCMD_NOTIFY_USER_READY)NOTIFY_MSG.stValue.stNOTIFY_USER_READY;
						
							if(PlaySceneData.Instance != null)
							{
								PlaySceneData.Instance.NotifyUserReady(user_ready);
							}
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_LOCKMONEY:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_GAMESTART:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_GAMEFINISH:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_FIRSTSENDCARDS:
						{
							//首发牌开始
							TCMD_NOTIFY_FIRSTSENDCARDS firstCard = NOTIFY_MSG.stValue.stNOTIFY_FIRSTSENDCARDS;
							if(PlaySceneData.Instance != null)
							{
							PlaySceneData.Instance.NotifyFirstSendCards(firstCard);
								// 点击开始游戏后才告诉so终端类型
                    			PlaySceneData.Instance.ReportClientInfo();

							}
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_FORCEQUIT:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_SHOW_BENEATH://亮底牌
						{
							TCMD_NOTIFY_SHOW_BENEATH show_beneath = (TCMD_NOTIFY_SHOW_BENEATH)NOTIFY_MSG.stValue.stNOTIFY_SHOW_BENEATH;
							if(PlaySceneData.Instance != null)
							{
								PlaySceneData.Instance.NotifyShowBeneath(show_beneath);
							}
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_SET_BENEATH_CONFIRM: //亮底牌确认
						{
							TCMD_NOTIFY_SET_BENEATH_CONFIRM set_beneath_confirm = (TCMD_NOTIFY_SET_BENEATH_CONFIRM)NOTIFY_MSG.stValue.stNOTIFY_SET_BENEATH_CONFIRM;

							if(PlaySceneData.Instance != null)
							{
								PlaySceneData.Instance.NotifyBeneathConfirm(set_beneath_confirm);
							}
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_GIVE_CARDS:
						{
							TCMD_NOTIFY_GIVE_CARDS give_cards = (TCMD_NOTIFY_GIVE_CARDS)NOTIFY_MSG.stValue.stNOTIFY_GIVE_CARDS;

							if(PlaySceneData.Instance != null)
							{
								PlaySceneData.Instance.NotifyGiveCards(give_cards);
							}
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_MONEY_SCORE:
						{
							TCMD_NOTIFY_MONEY_SCORE money_score = NOTIFY_MSG.stValue.stNOTIFY_MONEY_SCORE;
							if(PlaySceneData.Instance != null)
							{
								PlaySceneData.Instance.NotifyMoneyScore(money_score);
							}
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_NEW_ROUND:
						{
							Logger.Log("SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_NEW_ROUND");

							TCMD_NOTIFY_NEW_ROUND new_round = (TCMD_NOTIFY_NEW_ROUND)NOTIFY_MSG.stValue.stNOTIFY_NEW_ROUND;
							if(PlaySceneData.Instance != null)
							{
								PlaySceneData.Instance.NotifyNewRound(new_round);
							}
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_SETTING_LIMITE:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_ORDER:
						{
							TCMD_NOTIFY_ORDER get_order = NOTIFY_MSG.stValue.stNOTIFY_ORDER;
							
							if(PlaySceneData.Instance != null)
							{
								PlaySceneData.Instance.NotifyOrder(get_order);
							}
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_SHOW_LASTROUND:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_SHOW_CURROUND:
						{
							break;
						}
					case  SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_SHOW_MESSAGE:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_EXIT:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_EXIT_ANSWER:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_AUTOSTARTGAME:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_ESCAPLE:
						{
							//强退的人
							Logger.Log("SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_ESCAPLE");
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_SERVER_GAME_END:
						{
							break;
						}
						//道具
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_ITEMINFO://道具信息
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_BUYITEM:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_PLAYERITEM:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_OK_FOR_READY:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_SET_SHUAI_FAILE:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_EXIT_SAVE:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_TRUST:
						{
							TCMD_NOTIFY_TRUST Trust = (TCMD_NOTIFY_TRUST)NOTIFY_MSG.stValue.stNOTIFY_TRUST;
							if(PlaySceneData.Instance != null)
							{
								PlaySceneData.Instance.NotifyTrust(Trust);
							}
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_ANTI_BENEATH:
						{
							TCMD_NOTIFY_ANTI_BENEATH info = (TCMD_NOTIFY_ANTI_BENEATH)NOTIFY_MSG.stValue.stNOTIFY_ANTI_BENEATH; 
							if(PlaySceneData.Instance)
							{
								PlaySceneData.Instance.NotifyAntiBeneath(info);
							}
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_GIVE:
						{
							if(PlaySceneData.Instance)
							{
								PlaySceneData.Instance.NotifyGive();
							}
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_QUITE_ANTI:
						{
							TCMD_NOTIFY_QUITE_ANTI cmd = (TCMD_NOTIFY_QUITE_ANTI)NOTIFY_MSG.stValue.stNOTIFY_QUITE_ANTI;
							if(PlaySceneData.Instance)
							{
								PlaySceneData.Instance.NotifyQuiteAnti(cmd);
							}
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_REFRESH_BASE_INFO:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_CURRENT_CARDINFO:
						{
							//in fact,this is sync member's card info,in lounge if you click "jixu"
							Logger.Log("so send to client，sync current card info");
							
							TCMD_NOTIFY_CURRENT_CARDINFO current_cardinfo = (TCMD_NOTIFY_CURRENT_CARDINFO)NOTIFY_MSG.stValue.stNOTIFY_CURRENT_CARDINFO;
							
							if(PlaySceneData.Instance)
							{
								PlaySceneData.Instance.NotifyCurrentCardInfo(current_cardinfo);
							}
							break;
						}
					case  SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_STARTNUM_ERROR:
						{
							break;
						}
						
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_SCENE_INFO:
						{
							TCMD_NOTIFY_SCENE_INFO scene_info = NOTIFY_MSG.stValue.stNOTIFY_SCENE_INFO;
							if(PlaySceneData.Instance != null)
							{
								PlaySceneData.Instance.NotifySceneInfo(scene_info);
							}
							Logger.Log("can't sit down scene_info.iNID:" + scene_info.iNID);
							// iNID 1 shows the too-few-beans alert, whose confirm calls
							// StoreNew.ShowStore(0) and whose cancel is an empty action. Any other
							// iNID, 0 included, shows the too-many-beans alert, whose confirm
							// loads the XuanChang scene and whose cancel is null. Either alert is
							// shown even when PlaySceneData.Instance is null.
							if (scene_info.iNID == 1) {
								Alert.ShowAlert("您的豆子太少啦，去商城买点吧", () => {
									StoreNew.ShowStore(0);
								},
								() => { }, AlertType.NORMAL);
							}
							else 
							{
								Alert.ShowAlert("您的豆子太多啦，高倍场适合您", () => {
									Application.LoadLevel("XuanChang");
								}, null, AlertType.NORMAL);
							}
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_RCMDCONDITION:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_CURRCMDURL:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_CHAT:
						{
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_SCENE_TABLE:
						{
							
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_ALL_JULE_JIFEN:
						{
							
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_ANTIBENEATH_START:
						{
							TCMD_NOTIFY_ANTIBENEATH_START mposanti_start = NOTIFY_MSG.stValue.stNOTIFY_ANTIBENEATH_START;
							if(PlaySceneData.Instance != null)
							{
								PlaySceneData.Instance.NotifyAntiBeneathStart(mposanti_start);
							}
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_CONTINUOUS_EVENT:
						{
							TCMD_NOTIFY_CONTINUOUS_EVENT continuous_event = NOTIFY_MSG.stValue.stNOTIFY_CONTINUOUS_EVENT;
							if(PlaySceneData.Instance != null)
							{
								PlaySceneData.Instance.NotifyContinousEvent(continuous_event);
							}
							break;
						}
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_CLIENT_MSG:
						{
							TCMD_NOTIFY_CLIENT_MSG ccmClientMsg = NOTIFY_MSG.stValue.stNOTIFY_CLIENT_MSG;
							// Unlike the guarded cases above, this case and every case below it
							// call PlaySceneData.Instance directly, so they need it to exist when
							// these messages arrive.
							PlaySceneData.Instance.NotifyFriendNoExit(ccmClientMsg);
                            break;
                        }
						//支持记牌器
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_CARDS_RECORD:
						{
							Logger.Log("receive CMD_NOTIFY_CARDS_RECORD beyond");
							TCMD_NOTIFY_CARDS_RECORD ccmClientMsg = NOTIFY_MSG.stValue.stNOTIFY_CARDS_RECORD;
							PlaySceneData.Instance.NotifyRemeberCardInfo(ccmClientMsg);
							break;
						}
						//10场活动
					case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_CROSS_START:
						{
							// Cross-stage start, quit and set notices each pass their own payload
							// member to a matching PlaySceneData method and log after forwarding.
							TCMD_NOTIFY_CROSS_START ccmClientMsg = NOTIFY_MSG.stValue.stNOTIFY_CROSS_START;
							PlaySceneData.Instance.NotifyCrossStart(ccmClientMsg);
							Logger.Log("receive CMD_NOTIFY_CROSS_START");
							break;
						}

                    case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_QUIT_CROSS:
                        {
                            TCMD_NOTIFY_QUIT_CROSS ccmClientMsg = NOTIFY_MSG.stValue.stNOTIFY_QUIT_CROSS;
                            PlaySceneData.Instance.NotifyQuitCross(ccmClientMsg);
                            Logger.Log("receive CMD_NOTIFY_QUIT_CROSS");
                            break;
                        }

                    case SJ_MSG_NOTIFY_TYPE.CMD_NOTIFY_SET_CROSS:
						{
							
							TCMD_NOTIFY_SET_CROSS ccmClientMsg = NOTIFY_MSG.stValue.stNOTIFY_SET_CROSS;
							PlaySceneData.Instance.NotifySetCross(ccmClientMsg);

							Logger.Log("receive CMD_NOTIFY_SET_CROSS");
							break;
						}

					// Types not listed fall here and, like the empty cases, produce only the log
					// line.
					default:
						break;
					}
				});
			}
		}
		
		/// <summary>
		/// cards.Length sets iCardsNum and the same array is logged after sending, so a null cards
		/// throws. The request type is passed as the literal 128 rather than an SJ_MSG_REQUEST_TYPE
		/// member.
		/// </summary>
		public void requestSetCross( int crossStage, int[] cards)
		{
			if (TSDKWrapper.Instance)
			{
				USJReqMsgTVValue reqMsgTVValue = new USJReqMsgTVValue();
				TCMD_REQUEST_SET_CROSS cmd = new TCMD_REQUEST_SET_CROSS();
				
				
				cmd.iCrossStage = crossStage;
				cmd.iCardsNum = cards.Length;
				cmd.Cards = cards; 
                cmd.nTLVNum = 0;
				reqMsgTVValue.stREQUEST_SET_CROSS = cmd;
				
				TSDKWrapper.Instance.SendGameMessage(128, reqMsgTVValue);


				// The log text lists the cards, each followed by a comma, e.g. {3,7} gives "3,7,",
				// together with the stage and count.
				StringBuilder sb = new StringBuilder ();
				for(int i = 0; i < cards.Length; i ++)
				{
                    sb.Append(cards[i] + ",");
				}
				Logger.Log(string.Format("GameMsgCenter.requestSetCross cmd.iCrossStage:{0}, iCardsNum:{1}, cards:{2}", crossStage, cmd.iCardsNum, sb));
			}

		}

        /// <summary>
        /// Sends an empty quit command under the literal type 127 and logs afterwards; nothing is
        /// sent when TSDKWrapper.Instance is missing.
        /// </summary>
        public void requestQuitCross()
        {
            if (TSDKWrapper.Instance)
            {
                USJReqMsgTVValue reqMsgTVValue = new USJReqMsgTVValue();
                TCMD_REQUEST_QUIT_CROSS cmd = new TCMD_REQUEST_QUIT_CROSS();

                cmd.nTLVNum = 0;
                reqMsgTVValue.stREQUEST_QUIT_CROSS = cmd;

                TSDKWrapper.Instance.SendGameMessage(127, reqMsgTVValue);

                Logger.Log("***************requestQuitCross************" );
            }
        }
	}
}
