/*
 * Drives the main card table's presentation. It reacts to the play state in psd by drawing called
 * trump cards, playing the throw, kill and po effects, choosing voice clips for each play, and
 * handling buttons, sit-down results, game start, exit and settlement. Awake fetches psd before
 * OnEnable subscribes to its messages, and OnDisable removes the same handlers. Timed UI steps use
 * named Invoke calls (ClearLastTurn, ClearBeneath, ShowGameResult), and later actions cancel them
 * so a stale timer cannot close or reopen a newer view.
 */
using UnityEngine;
using Apollo;
using HuanLeGameSo;
using ValviDor.MaKaPai;
using ValviDor.MainGame;
using ValviDor.Common;
using ValviDor.Model;
using ValviDor.Model.LocalSeat;
using ValviDor.Rules.Analyze;
using ValviDor.Rules;
using Ver;
using TSDKMessage;
using System;

public partial class MainGameViewController : MonoBehaviour {

	/// <summary>
	/// Draws the called trump between dealing and the end of telling: large cards beside the caller
	/// while calling is open, then small cards beside a banker icon.
	/// </summary>
	private void ShowOrderCard() {
		if (psd.GameStatus >= HuanLeGameSo.GAME_STATUS.GS_DEAL && psd.GameStatus <= HuanLeGameSo.GAME_STATUS.GS_TELL_OVER) {
			int orderer = psd.whoIsOrderer;
			// Seats run 0 to 3 and 4 means nobody called; then the trump is drawn beside the banker,
			// but only once calling is over.
			if (orderer > 4 || (orderer == 4 && psd.GameStatus <= HuanLeGameSo.GAME_STATUS.GS_ORDER)) {
				return;
			}
			// Every drawn card reuses this one UpCard built from the called shape and value, with
			// m_Kind set to 1.
			int orderCardNum = psd.m_OrderCardNum;
			ValviDor.Model.UpCard upCard = new ValviDor.Model.UpCard();
			upCard.m_Shape = (byte)psd.m_OrderShape;
			upCard.m_Number = (byte)psd.m_OrderValue;
			upCard.m_Kind = 1;
			int offset = 0;
			int height = 0;
			bool bigCard = false;
			// While calling is open, the cards are large and placed relative to the caller's seat
			// center; seat 1 is also lifted 100 units.
			if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ORDER) {
				offset = (int)GetPlayerElementCenter(orderer).x;
				height = (int)GetPlayerElementCenter(orderer).y;
				bigCard = true;
				if (psd.whoIsOrderer == 1) {
					height += 100;
					for (int i = 0; i < orderCardNum; i++) {
						// Centres the row on the seat. With cardMargin 40 and two cards, the
						// offsets are -20 and +20. Because cardMargin / -2 is integer division, an
						// odd margin rounds toward zero.
						offset = this.cardMargin / -2 * (orderCardNum - 1) + this.cardMargin * i;
						offset += (int)GetPlayerElementCenter(orderer).x;
						this.DrawCard(bigCard, upCard, offset, height);
					}
				}
				else if (orderer == 0) {
					for (int j = 0; j < orderCardNum; j++) {
						// Fans the cards to the left of seat 0, clear of a card width plus 40.
						// With cardWidth 100 and margin 40, j=0 gives -100 and j=1 gives -140.
						offset = -1 * OutCardGameObject.cardWidth - this.cardMargin * (j - 1) - 40;
						offset += (int)GetPlayerElementCenter(orderer).x;
						this.DrawCard(bigCard, upCard, offset, height);
					}
				}
				else if (orderer == 2) {
					for (int k = 0; k < orderCardNum; k++) {
						// Mirror of seat 0: j=0 gives +100 and j=1 gives +140 with the same
						// numbers.
						offset = this.cardMargin * (k - 1) + OutCardGameObject.cardWidth + 40;
						offset += (int)GetPlayerElementCenter(orderer).x;
						this.DrawCard(bigCard, upCard, offset, height);
					}
				}
				else if (orderer == 3) {
					for (int l = 0; l < orderCardNum; l++) {
						offset = this.cardMargin / -2 * (orderCardNum - 1) + this.cardMargin * l;
						offset += (int)GetPlayerElementCenter(orderer).x;
						this.DrawCard(bigCard, upCard, offset, height);
					}
				}
			}
			else {
				// After calling, small cards sit next to the banker icon when nobody called, or
				// next to the caller's icon otherwise. Seat 3 is pulled 105 units left, and seat 1
				// is lowered 57 units instead of 83.
				bigCard = false;
				if (orderer == 4) {
					int whoIsBanker = psd.whoIsBanker;
					offset = (int)bankerIconObjs[whoIsBanker].transform.localPosition.x;
					if (whoIsBanker == 3) {
						offset = (int)bankerIconObjs[whoIsBanker].transform.localPosition.x - 105;
					}
					height = (int)bankerIconObjs[whoIsBanker].transform.localPosition.y - 83;
					if (whoIsBanker == 1) {
						height = (int)bankerIconObjs[whoIsBanker].transform.localPosition.y - 57;
					}
				}
				else if (orderer >= 0 && orderer <= 3) {
					offset = (int)bankerIconObjs[orderer].transform.localPosition.x;
					if (orderer == 3) {
						offset = (int)bankerIconObjs[orderer].transform.localPosition.x - 105;
					}
					height = (int)bankerIconObjs[orderer].transform.localPosition.y - 83;
					if (orderer == 1) {
						height = (int)bankerIconObjs[orderer].transform.localPosition.y - 57;
					}
				}
				int smallCardPadding = SmallCardGameObject.cardWidth / 2;
				if (orderCardNum > 0) {
					this.DrawCard(bigCard, upCard, offset, height);
				}
				// A second card is drawn half a small-card width to the right only when two cards
				// were called by a real seat; with no caller, at most one card is shown.
				if (orderCardNum == 2 && orderer != 4) {
					this.DrawCard(bigCard, upCard, offset + smallCardPadding, height);
				}
			}
		}
	}

	/// <summary>
	/// Takes a large card for this card from the pool, parents it under myCardObj, and renders it.
	/// </summary>
	private void DrawLCard(ValviDor.Model.UpCard card) {
		GameObject lCard = this.sjPoolManager.GetLCard(card);
		lCard.transform.parent = this.myCardObj.transform;
		UpCardGameObject component = lCard.GetComponent<UpCardGameObject>();
		component.DrawCard(card);
	}

	/// <summary>
	/// Writes the target position into the card and zeroes its offsets before handing it to a
	/// pooled out card (large) or small card. The shared UpCard is therefore overwritten on each
	/// call.
	/// </summary>
	private void DrawCard(bool bigCard, ValviDor.Model.UpCard card, int x, int y) {
		card.changeX = x;
		card.changeY = y;
		card.offsetV = 0;
		card.offsetX = 0;
		if (bigCard) {
			GameObject outCard = this.sjPoolManager.GetOutCard();
			OutCardGameObject outCardGameObject = outCard.GetComponent<OutCardGameObject>();
			outCardGameObject.Card = card;
			outCardGameObject.DrawCard(card);
		}
		else {
			GameObject smallCard = this.sjPoolManager.GetSmallCard();
			SmallCardGameObject smallCardGameObj = smallCard.GetComponent<SmallCardGameObject>();
			smallCardGameObj.Card = card;
			smallCardGameObj.DrawCard(card);
		}
	}

	/// <summary>
	/// Plays the call or no-call voice for the seat, then spawns the effect prefab named pf_name
	/// under the UI root beside that seat. Any other name plays no sound but still loads a prefab
	/// of that name.
	/// </summary>
	private void PlayChaoDiAnimation(int _antiChair, string pf_name) {
		TSoundKindType tskType = this.GetFilePathByGender(_antiChair);
		if (pf_name == "buchaodi") {
			GameTools.PlaySound(tskType, TSoundType.kGenderSound_BuChaodi);
		}
		if (pf_name == "chaodi") {
			GameTools.PlaySound(tskType, TSoundType.kGenderSound_Chaodi);
		}
		int posX = (int)GetPlayerElementCenter(_antiChair).x;
		int posY = (int)GetPlayerElementCenter(_antiChair).y;
		GameObject original = null;
		UIRoot uiroot = UnityEngine.Object.FindObjectOfType<UIRoot>();
		float distance;
		// With cardWidth 100, distance is 50 for "buchaodi" and 155 for "chaodi". Seat 0 shifts
		// left by it, seat 2 shifts right, and seat 1 moves up a third of a card height.
		if (pf_name == "buchaodi") {
			distance = OutCardGameObject.cardWidth * 0.5f;
		}
		else {
			distance = OutCardGameObject.cardWidth * 1.4f + 15f;
		}
		if (_antiChair == 1) {
			posY += OutCardGameObject.cardHeight / -3;
		}
		if (_antiChair == 0) {
			posX += (int)(-distance);
		}
		if (_antiChair == 2) {
			posX += (int)distance;
		}
		if (_antiChair == 3) {
			// Seat 3 uses its own offsets: +55 for "buchaodi" and -50 otherwise, again with
			// cardWidth 100.
			posX += (int)((pf_name == "buchaodi") ? (OutCardGameObject.cardWidth * 0.7f) - 15f : (OutCardGameObject.cardWidth * -0.35f) - 15f);
		}
		original = (Resources.Load("Prefabs/Prefabs_effects/" + pf_name) as GameObject);
		GameObject gameObject = NGUITools.AddChild(uiroot.transform.gameObject, original);
		gameObject.transform.localPosition = new Vector3(posX, posY, 0f);
		// Releases assets no longer referenced after the prefab load.
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// The effect and sound depend on whether the banker is on the local side: that side gets
	/// po_lose and PoSolved, the other gets po_win and PoBanker.
	/// </summary>
	private void DrawPoAnimation() {
		bool isOurSeatBanker = LocalSeatHelper.IsOurSide(psd.whoIsBanker);
		GameObject original = isOurSeatBanker ? Resources.Load<GameObject>("Prefabs/Prefabs_effects/po_lose") : Resources.Load<GameObject>("Prefabs/Prefabs_effects/po_win");
		GameTools.PlaySound(TSoundKindType.kSoundKind_Game, isOurSeatBanker ? TSoundType.kGameSound_PoSolved : TSoundType.kGameSound_PoBanker);
		GameObject gameObject = NGUITools.AddChild(base.gameObject, original);
		gameObject.transform.localPosition = new Vector3(0f, 70f, 0f);
	}

	/// <summary>
	/// Voices a single kill or a re-kill for the player who just played. The bile effect is placed
	/// at that seat plus its killOffsets entry, and the feibiao effect at the seat of lastBiggest.
	/// </summary>
	private void DrawKillAnimation(bool singleKill, int lastBiggest) {
		TSoundKindType tskType = this.GetFilePathByGender(psd.WhoIsGiveThisCards);
		GameTools.PlaySound(tskType, singleKill ? TSoundType.kGenderSound_SingleKill : TSoundType.kGenderSound_ReKill);
		GameObject bileObj = Resources.Load<GameObject>("Prefabs/Prefabs_effects/bile");
		GameObject feibiaoObj = Resources.Load<GameObject>("Prefabs/Prefabs_effects/feibiao");
		GameObject bileGameObject = NGUITools.AddChild(base.gameObject, bileObj);
		GameObject feibiaoGameObject = NGUITools.AddChild(base.gameObject, feibiaoObj);
		bileGameObject.transform.localPosition = GetPlayerElementCenter(psd.WhoIsGiveThisCards) + killOffsets[psd.WhoIsGiveThisCards];
		feibiaoGameObject.transform.localPosition = GetPlayerElementCenter(lastBiggest);
	}

	private void DrawShuaiPaiAnimation() {
		TSoundKindType tskType = this.GetFilePathByGender(psd.WhoIsGiveThisCards);
		GameObject original = Resources.Load<GameObject>("shuaipai/shuaipai");
		GameObject gameObject = NGUITools.AddChild(base.gameObject, original);
		// The effect stays inactive while its tween endpoints are set, so it first appears at the
		// start of a 100-unit slide from the left into its rest position.
		gameObject.SetActive(false);
		gameObject.transform.localPosition = GetPlayerElementCenter(psd.WhoIsGiveThisCards) + shuaiPaiOffsets[psd.WhoIsGiveThisCards];
		TweenPosition component = gameObject.GetComponent<TweenPosition>();
		component.from.x = gameObject.transform.localPosition.x - 100f;
		component.to.x = gameObject.transform.localPosition.x;
		component.from.y = gameObject.transform.localPosition.y;
		component.to.y = gameObject.transform.localPosition.y;
		component.ResetToBeginning();
		component.PlayForward();
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Chooses one effect per play, in priority order: nothing on the last turn, then a successful
	/// throw, a failed throw, po, a re-kill, a kill, and finally the plain play voice.
	/// </summary>
	private void DrawGiveCardAnimation() {
		if (psd.GetIsLastTurn()) {
			return;
		}
		TSoundKindType tskType = this.GetFilePathByGender(this.psd.WhoIsGiveThisCards);
		if (psd.GetIsShuaiPaiSuccess()) {
			this.DrawShuaiPaiAnimation();
			GameTools.PlaySound(tskType, TSoundType.kGenderSound_ShuaiPai);
			return;
		}
		if (psd.IsFailShuaiPai) {
			// The failed-throw sounds play only while playedThrowCardFailedAnimation is false; the
			// flag is set here, so repeats stay silent until something else clears it.
			if (!playedThrowCardFailedAnimation) {
				GameTools.PlaySound(tskType, TSoundType.kGenderSound_ShuaiPai);
				GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_ShuaiCardFail);
				playedThrowCardFailedAnimation = true;
			}
			return;
		}
		else {
			if (ShouldShowPoAnimation) {
				DrawPoAnimation();
				return;
			}
			try {
				// Analyses the trick with the called shape and trump number and reads the last
				// deal. The winning seat is found by stepping Surpassing seats from the leader. An
				// analysis exception is logged and no sound plays.
				DealsInfo dealsInfo = Facade.Table.Deals(PackRealOutCard(), (byte)psd.m_OrderShape, (byte)psd.bankerTrumpNumber);
				DealInfo dealInfo = dealsInfo.Deal[dealsInfo.Deal.Length - 1];
				int nextSeat = LocalSeatHelper.NextSeat(psd.whoIsFirst, dealInfo.Surpassing);
				if (dealInfo.IsReKill) {
					DrawKillAnimation(false, nextSeat);
				}
				else {
					if (dealInfo.IsKill) {
						DrawKillAnimation(true, nextSeat);
					}
					else {
						PlayOutCardsSound();
					}
				}
			} catch(Exception error) {
				Logger.Log(error.Message);
				return;
			}

		}
	}

	/// <summary>
	/// Rebuilds the real cards just played from their byte values and sorts them by level. If no
	/// card-specific voice applies, it falls back to one of two follow voices, picked at random
	/// about half the time each.
	/// </summary>
	private void PlayOutCardsSound() {
		bool bFinishThisLound = psd.IsFinishThisLound;
		int talkWho = psd.WhoIsGiveThisCards;
		ValviDor.Model.UpCard[] cards = new ValviDor.Model.UpCard[psd.RealGiveCardsNum];
		for (int i = 0; i < psd.RealGiveCardsNum; i++) {
			cards[i] = UpCardTools.ByteToCard((byte)psd.GetRealGiveCards()[i]);
		}
		cards = UpCardTools.SortCards(psd.Get_LVL(), cards);
		bool isPlayed = PlayPeopleSound(cards, talkWho, bFinishThisLound);
		if (!isPlayed) {
			TSoundKindType tskType = this.GetFilePathByGender(talkWho);
			if (UnityEngine.Random.value * 10f > 5f) {
				GameTools.PlaySound(tskType, TSoundType.kGenderSound_Wogen);
			}
			else {
				GameTools.PlaySound(tskType, TSoundType.kGenderSound_Genpai);
			}
		}
	}

	/// <summary>
	/// Returns true when it played a sound. Clips ordered before kGenderSound_Shuaipai count as
	/// card-specific. A leader opening with m_Kind 0 cards, when the play is not a tractor and the
	/// round is not finished, gets the DiaoOrder voice instead.
	/// </summary>
	private bool PlayPeopleSound(ValviDor.Model.UpCard[] temp, int talkWho, bool bFinishThisLound) {
		int whoIsFirst = psd.whoIsFirst;
		TSoundKindType tskType = this.GetFilePathByGender(talkWho);
		TSoundType soundClipIndex = this.GetSoundFileNameByCards(temp);
		if (soundClipIndex < TSoundType.kGenderSound_Shuaipai) {
			if (whoIsFirst == talkWho && temp[0].m_Kind == 0 && soundClipIndex != TSoundType.kGenderSound_Card2_More) {
				if (!bFinishThisLound) {
					GameTools.PlaySound(tskType, TSoundType.kGenderSound_DiaoOrder);
				}
				else {
					GameTools.PlaySound(tskType, soundClipIndex);
				}
			}
			else {
				GameTools.PlaySound(tskType, soundClipIndex);
			}
			return true;
		}
		// With no card-specific clip, only a leader in an unfinished round gets a voice here;
		// false tells the caller to play a follow voice.
		if (talkWho == whoIsFirst && !bFinishThisLound) {
			GameTools.PlaySound(tskType, TSoundType.kGenderSound_ShuaiPai);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The gender byte of that player picks the voice set: 77 gives male and 70 gives female, and
	/// any other value keeps the male default.
	/// </summary>
	public TSoundKindType GetFilePathByGender(int talkWho) {
		int userSeatId = psd.GetServerSeatFrom(talkWho);
		if (userSeatId < 0 || userSeatId >= 4) {
			userSeatId = 0;
		}
		TSoundKindType result = TSoundKindType.kSoundKind_Male;
		byte genderbyte = playerDataMgr.M_PlayerData[talkWho].genderbyte;
		if (genderbyte.Equals(77)) {
			result = TSoundKindType.kSoundKind_Male;
		}
		else if (genderbyte.Equals(70)) {
			result = TSoundKindType.kSoundKind_Female;
		}
		return result;
	}

	/// <summary>
	/// Maps the played cards to a voice clip. Empty plays and throw deals return kSound_Count. If
	/// the analysis throws, dealType stays Error and only the card counts and numbers decide.
	/// </summary>
	private TSoundType GetSoundFileNameByCards(ValviDor.Model.UpCard[] temp) {
		int shantangContainer_From = psd.whoIsFirst;
		int shantangContainer_Choose = psd.m_OrderShape;
		int talk_who = psd.WhoIsGiveThisCards;
		DealType dealType = DealType.Error;

		try {
			DealsInfo deals = Facade.Table.Deals(PackRealOutCard(), (byte)psd.m_OrderShape, (byte)psd.bankerTrumpNumber);
			dealType = deals.Deal[deals.Deal.Length - 1].Type;
		}catch(Exception error) {
			Logger.Log(error.Message);
		}

		if (temp.Length == 0) {
			return TSoundType.kSound_Count;
		}
		if (dealType == DealType.Deal_Shuairpai) {
			return TSoundType.kSound_Count;
		}
		TSoundType result = TSoundType.kGenderSound_CallOrder;
		int num = temp[0].m_Number;
		if (temp.Length == 1) {
			if (temp[0].m_Number == 14) {
				result = TSoundType.kGenderSound_Card_SJ;
			}
			else if (temp[0].m_Number == 15) {
				result = TSoundType.kGenderSound_Card_DJ;
			}
			else {
				// A single card uses its number minus one as the clip index, so a 3 maps to enum
				// value 2. Numbers 14 and 15 have their own clips.
				result = (TSoundType)(num - 1);
			}
		}
		else if (temp.Length == 2) {
			if (temp[0].m_Number == 14 && temp[1].m_Number == 14) {
				result = TSoundType.kGenderSound_Card2_SJ;
			}
			else if (temp[0].m_Number == 15 && temp[1].m_Number == 15) {
				result = TSoundType.kGenderSound_Card2_DJ;
			}
			else if (temp[0].m_Number == temp[1].m_Number && temp[0].m_Shape == temp[1].m_Shape) {
				// A true pair (same number and shape) uses number minus one plus 15, so a pair of
				// 3s maps to 17. Mismatched pairs keep the CallOrder default.
				result = (TSoundType)(num - 1 + 15);
			}
		}
		else if (temp.Length % 2 == 0) {
			if (dealType == DealType.Deal_TwoPairs) {
				result = TSoundType.kGenderSound_Card2_More;
				GameObject original = Resources.Load("Prefabs/Game/tuolaji") as GameObject;
				GameObject gameObject = NGUITools.AddChild(base.gameObject, original);
				gameObject.transform.localPosition = new Vector3(1003f, 0f, 0f);
				gameObject.transform.localScale = new Vector3(108f, 108f, 1f);
				gameObject.SetActive(true);
				GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_Tuolaji);
			}
		}
		return result;
	}

	/// <summary>
	/// Runs only when the garbage collector finalizes the managed object, which can be well after
	/// Unity destroys the component.
	/// </summary>
	~MainGameViewController() {
		Debug.Log("MainGameViewController Actually Destroied");
	}

	private void Awake() {
		//关闭锁屏
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// psd must be set here because Unity calls Awake before OnEnable, and OnEnable subscribes
		// to psd.
		this.psd = base.GetComponent<PlaySceneData>();
		this.InitScrollMenu();
		this.InitRemeberCard();
		this.InitOtherButtons();
		this.InitScoreBoard();
		this.InitNetworkStateDisplay();
		this.InitPersonalInfoDisplay();
		this.InitClock();
		this.InitTips();
		this.InitCardObject();
		this.InitHands();
		this.InitOtherElements();
	}

	// Use this for initialization
	void Start() {
		GameTools.PlaySound(TSoundKindType.kSoundKind_Background, TSoundType.kGameSound_GameBG);
		IApolloQuickLoginService quickLoginService = IApollo.Instance.GetService(7) as IApolloQuickLoginService;
		ApolloAccountInfo loginfo = LoginManager.GetAccountInfo();
		// loginfo is captured once at Start. A wake-up for a different OpenId only raises an
		// alert; the current session is left as is.
		quickLoginService.SetQuickLoginNotify((ApolloWakeupInfo x) => {
			if (x != null && loginfo != null && x.OpenId != loginfo.OpenId) {
				Alert.ShowAlert("账号与当前游戏登录账号不一致", () => {
					return;
				});
			}
		});
		this.InitGuide();
		this.InitTicketAndSceneInfo();
		// A pending quick game starts immediately, and its flag is cleared so it fires only once;
		// otherwise the scene tip is shown.
		if (LocalStorage.IsQuickGame && LocalStorage.CanShowQuickStatrtButton) {
			LocalStorage.IsQuickGame = false;
			this.StartOrContinue(false);
		}
		else {
			this.InitSceneTip();
		}
		ShowMatchTips();
	}

	void Update() {
		this.UpdateNetworkState();
		this.SetClockNumber();
		this.SetTipNumber();
		// Escape or Home opens the exit prompt. The A key toggles the interrupt state on the TSDK
		// wrapper and flips isInterrupt to match.
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home)) {
			Alert.ShowExitAlert();
		}
		if (Input.GetKeyDown(KeyCode.A)) {
			if (isInterrupt) {
				TSDKWrapper.Instance.LeaveInterrupt();
			}
			else {
				TSDKWrapper.Instance.EnterInterrupt();
			}
			isInterrupt = !isInterrupt;
		}
	}

	private void OnDestroy() {
		// Releases pooled card objects when the scene controller goes away.
		if (sjPoolManager != null) {
			sjPoolManager.Destory();
		}
	}


	private void OnDisable() {
		// Removes exactly the handlers OnEnable adds, so repeated enable/disable cycles do not
		// stack duplicate subscriptions.
		psd.OnDataLayerMessage -= OnDataLayerMessage;
		PlayerDataMgr.Instance.OnDataLayerMessage -= OnDataLayerMessage;
		LocalStorage.CoinChanged -= SetMyMoney;
		LocalStorage.LocalBrokeShopConfigChanged -= LocalBrokeShopConfigChanged;
	}

	private void OnEnable() {
		psd.OnDataLayerMessage += OnDataLayerMessage;
		PlayerDataMgr.Instance.OnDataLayerMessage += OnDataLayerMessage;
		LocalStorage.CoinChanged += SetMyMoney;
		LocalStorage.LocalBrokeShopConfigChanged += LocalBrokeShopConfigChanged;
		TSDKWrapper.Instance.RegisterMessageHandler<CRspQueryDate>(TSDKToUnity.OnNotifyRemeberCardConnect,false,OnReceiveTSDKConnect);
		TSDKWrapper.Instance.RegisterMessageHandler<CRspQueryDate>(TSDKToUnity.OnNotifyRemeberCardDisConnect,false,OnReceiveTSDKDisConnect);
	}

	public void OnSitDownResult() {
		// A match room first drops its pending match balance and the MakeAmatchRoot object,
		// whatever the result code.
		Logger.Log("坐下返回" + psd.SitDownResultCode);
		if (psd.isMatchRoom) {
			RemoveMatchBalance(false);
			GameObject match = GameObject.Find("MakeAmatchRoot");
			if (match != null) {
				GameObject.Destroy(match);
				match = null;
			}
		}
		DrawTips();
		// Any nonzero code means the seat was not taken: the start button comes back and the
		// remember-card button hides. Each code group gets its own prompt; 11112 shows none.
		if (psd.SitDownResultCode != 0) {
			startButton.gameObject.SetActive(true);
			remeberCardUIButton.gameObject.SetActive(false);
			if (psd.SitDownResultCode == 10810 || psd.SitDownResultCode == 10911) {
				Logger.Log("coin is not enough,to buy");
				LessBean();
			}
			else if (psd.SitDownResultCode == 10811 || psd.SitDownResultCode == 10912) {
				Logger.Log("coin is too many, go the high");
				TooMuchBean();
			}
			else if (psd.SitDownResultCode == 12805) {//创建一个友元欢乐豆场的房间
				Alert.ShowAlertCreateRoom("哎呀，这个房间已经满啦，\n开设自己的私人房邀请好友来玩吧！",() => {//确定
					CreatePrivateRoom.Enter(18243, 0);
				},() => {//取消
					Application.LoadLevel("XuanChang");
				});
			}
			else if (psd.SitDownResultCode == 11112) {
			}
			else {
				Alert.ShowAlert("撮合失败，请重新开始游戏。", () => {
					return;
				});
			}
		}
	}

	public void LessBean() {
		// The shop flags are compared as the strings "0" and "1". With both shops off, or only the
		// normal shop on, the store/request alert is shown. Whenever either shop is enabled, the
		// broke-shop config is requested first.
		IOSPrivateConfig iosConfig = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
		if(iosConfig.BrokeShopEnabled == "0" && iosConfig.NormalShopEnabled == "0") {
			GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_TooLess);
			Alert.ShowAlert("您的豆子太少啦，去商城买点吧", () => {
				StoreNew.ShowStore(0);
			}, () => {
				RequestBean.ShowRequestBean();
			});
		} else {
			TSDKWrapper.Instance.RequestBrokeShopConfig(true);
			if(iosConfig.BrokeShopEnabled == "0" && iosConfig.NormalShopEnabled == "1") {
				GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_TooLess);
				Alert.ShowAlert("您的豆子太少啦，去商城买点吧", () => {
					StoreNew.ShowStore(0);
				}, () => {
					RequestBean.ShowRequestBean();
				});
			}
		}
	}

	public void TooMuchBean() {
		GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_TooMuch);
		Alert.ShowAlert("您的豆子太多啦，高倍场适合您!", () => {
			return;
		});
	}

	public void OnGameStart() {
		// The coroutine is kept in InitMyCardsCoroutine and takes 16 in match rooms, 20 otherwise.
		InitMyCardsCoroutine = InitMyCards(psd.isMatchRoom ? 16 : 20);
		StartCoroutine(InitMyCardsCoroutine);
		GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_Start);
		DrawTips();
		DrawHands();
		DrawScrollMenu();
		DrawScoreBoard(false);
		DrawOtherButtons();
		if (ifRemeberCardVaild) {
			remeberCardUIButton.gameObject.SetActive(true);
		}
		CheckRemeberCardVaild();
		// A trump number of 14 is shown as 1, so the tip reads NumberToCard(1).
		int trump = (psd.bankerTrumpNumber == 14) ? 1 : psd.bankerTrumpNumber;
		string value = NumberToCard(trump);
		GameStartTips(string.Format("本局打{0}", new object[] {
			value
		}));
	}

	private void GameStartTips(string trump_tip) {
		// The tip is positioned while inactive and is shown only if the prefab loaded and carries
		// a RookieGuide.
		GameObject gameObject = RookieGuide.Instantiate("Prefabs/Game/Text_TrumpTip");
		if (gameObject != null) {
			gameObject.SetActive(false);
			RookieGuide component = gameObject.GetComponent<RookieGuide>();
			if (component != null) {
				gameObject.transform.localPosition = new Vector3(0f, 85f);
				gameObject.SetActive(true);
				component.ShowConstantTip(trump_tip);
			}
		}
	}

	public void HideSceneTip() {
		Transform transform = base.transform.Find("SceneTip");
		if (transform != null) {
			UnityEngine.Object.Destroy(transform.gameObject);
		}
	}

	private void StartOrContinue(bool forceChangeTable) {
		// Cancels a result popup still scheduled by OnBalance so it cannot appear over the next
		// game.
		if (base.IsInvoking("ShowGameResult")) {
			base.CancelInvoke("ShowGameResult");
		}
		HideSceneTip();
		// Match rooms always send ready; otherwise forceChangeTable picks a table change over a
		// plain continue.
		if (psd.isMatchRoom) {
			psd.MatchAndFriendRoomReady();
		}
		else if (forceChangeTable) {
			psd.ChangeTable();
		}
		else {
			psd.StartOrContinue();
		}
		ticketSection.gameObject.SetActive(false);
		startButton.gameObject.SetActive(false);
		DrawOtherButtons();
		DrawTips();
		InitRemeberCardStatus();
	}

	private void OnPlayerLeaveTable(bool forceShowStartButton = false) {
		// The start button is shown when forced, or when seat 1 or seat 3 has left; the forced
		// case also shows the restart tip.
		if (psd.isUserExit[3] || psd.isUserExit[1]) {
			ResetTips();
		}
		DrawBankerIcon();
		DrawHands();
		if (forceShowStartButton) {
			startButton.gameObject.SetActive(true);
			FriendNoExitReStartTip();
		}
		else if (!psd.isUserExit[3] && !psd.isUserExit[1]) {
			startButton.gameObject.SetActive(false);
		}
		else {
			startButton.gameObject.SetActive(true);
		}
		DrawScoreBoard(false);
		DrawPlayerInfo();
	}

	private void OnBackgroundClicked() {
		scrollMenu.value = false;
		// The bottom cards stay open during settlement; any other time a background click hides
		// them and the last-turn view.
		if (psd.GameStatus != HuanLeGameSo.GAME_STATUS.GS_SETTLE) {
			ClearBeneath();
		}
		ClearLastTurn();
	}

	private void OnConfirmOpppnentCards(int[] cards) {
		psd.GameExecuteSetBeneath(cards, PlayerDataMgr.Instance.PlayerMe.seatId);
	}

	private void OnDrawCardFinished() {
		psd.GameExecuteDealFinish();
		DrawClock(false);
	}

	private void OnGiveUpChaoDiClick() {
		psd.GameExecuteGiveUpBeneath();
	}

	private void OnLastTurnButtonClicked() {
		// The flag blocks a second open. The view closes itself after 2 seconds unless
		// ClearLastTurn runs first.
		if (isShowLastCards) {
			return;
		}
		isShowLastCards = true;
		ShowLastCards();
		DrawClock(true);
		ShowOutCardBar(true);
		base.Invoke("ClearLastTurn", 2f);
	}

	private void OnOutCardButtonClicked(int[] cardsByte, int remainCardNum) {
		psd.GameExecuteGiveCard(cardsByte, remainCardNum);
	}

	private void ClearLastTurn() {
		if (!isShowLastCards) {
			return;
		}
		// Cancelling the pending timer keeps an old 2-second close from shutting a view reopened
		// soon after.
		base.CancelInvoke("ClearLastTurn");
		isShowLastCards = false;
		ClearShowLastCards();
		DrawClock(false);
		ShowOutCardBar(false);
	}

	/// <summary>
	/// Same pattern as the last-turn view, but closed after the given number of seconds.
	/// </summary>
	private void OnOpponentButtonClicked(int seconds) {
		if (isShowBeneathCards) {
			return;
		}
		isShowBeneathCards = true;
		ShowBeneathCards();
		base.Invoke("ClearBeneath", (float)seconds);
	}

	private void ClearBeneath() {
		if (!isShowBeneathCards) {
			return;
		}
		base.CancelInvoke("ClearBeneath");
		isShowBeneathCards = false;
		ClearShowBeneathCards();
	}

	public void ExitGame() {
		if (psd.IsInGame()) {
			string message = InLianDaRoom() ? ("现在退出会由笨笨的机器人代打到本局结束，可能会输豆豆，并需扣除" + psd.ContinuousEventCoin + "豆子补偿其他玩家") : "现在退出会由笨笨的机器人代打哟，输了可不能怪它哦！";
			if (psd.isMatchRoom) {
				message = "现在退出会由笨笨机器人代打，本轮结束被淘汰，被淘汰前不允许进入其它房间哦!";
			}
			Alert.ShowAlert(message, () => {
				psd.ExitGame();
				Application.LoadLevel("XuanChang");
			}, () => {
			});
		}
		else if (psd.isFriendRoom) {
			psd.ExitGame();
			Application.LoadLevel("XuanChang");
		}
		else if (psd.isMatchRoom) {
			int _status_ = gameObject.GetComponent<CompetitionGameUI>().iPlayerStatus;
			// Player status 0 or 4 leaves at once; any other status asks for confirmation first.
			if (_status_ == 0 || _status_ == 4) {
				psd.ExitGame();
				Application.LoadLevel("XuanChang");
			}
			else {
				Alert.ShowAlert("您当前正在比赛中，若退出则视为弃权，您确定退出吗？", () => {
					psd.ExitGame();
					Application.LoadLevel("XuanChang");
				}, () => {
				});
			}
		}
		else {
			MissionModel mission = MissionSystemController.Instance.MissionList.Find(model => {
				return model.Type == 27;
			});
			if (mission != null) {
				// Remaining games equal total minus current progress. With a total of 10 and
				// current 9, 1 game remains, so an unfinished mission of type 27 prompts. At 0 or
				// above 2, the player leaves without a prompt.
				int totalProgress = mission.TotalProgress - mission.CurrentProgress;
				int rewardAmount = mission.RewardAmount;
				string message = string.Format("再玩{0}局就可以领取{1}欢乐豆哦！您确定要退出吗？", totalProgress, rewardAmount);
				if ((totalProgress <= 2) && (totalProgress > 0) && mission.Status == MissionStatus.UNFINISH) {
					Alert.ShowAlert(message, () => {
						psd.ExitGame();
						Application.LoadLevel("XuanChang");
					}, () => {
					});
				}
				else {
					psd.ExitGame();
					Application.LoadLevel("XuanChang");
				}
			}
			else {
				psd.ExitGame();
				Application.LoadLevel("XuanChang");
			}
		}
	}

	/// <summary>
	/// Trust mode hides the clock, play bar and popups, closes the background click catcher, and
	/// updates which cards can be chosen.
	/// </summary>
	private void OnGameTrust() {
		DrawClock(false);
		ShowOutCardBar(false);
		DrawOtherButtons();
		RemoveAllPopups();
		backgroundWidget.gameObject.SetActive(false);
		ToggleUnableToChooseByTrustStatus();
	}

	private void OnBalance() {
		// Popups are kept for a small balance. Settlement forces the bottom cards open and cancels
		// their pending close.
		displayingBalance = true;
		DrawScrollMenu();
		DrawBankerIcon();
		DrawClock(false);
		DrawOtherButtons();
		if (!IsSmallBalance()) {
			RemoveAllPopups();
		}
		ShowScoreChange(true, psd.TotalScore, psd.ResultTotal);
		if (psd.IsWinner(1)) {
			LocalStorage.RankingShouldFlush = true;
			LocalStorage.FriendScoreRankingShouldFlush = true;
		}
		base.CancelInvoke("ClearBeneath");
		isShowBeneathCards = true;
		ShowBeneathCards();
		PlayChaoDiSound();
		// The multiplier label appears only when both the multiplier and the bottom score are
		// positive.
		if (psd.ResultMultyOfBeneathScore > 0 && psd.BeneathScore > 0) {
			balanceMultipleSection.gameObject.SetActive(true);
			balanceMultipleLabel.text = psd.ResultMultyOfBeneathScore + "倍";
		}
		// Timeline: score animation and UI reset at 3 seconds, result at 6 seconds, and in match
		// rooms a status check every second from 10 seconds on.
		base.Invoke("ShowScoreAnimation", 3f);
		base.Invoke("InitGameUI", 3f);
		base.Invoke("ShowGameResult", 6f);
		if (psd.isMatchRoom) {
			base.InvokeRepeating("RemoveGameResultAndCheckMatchStatus", 10f, 1f);
		}
		// Both card pools are emptied once the hand is settled.
		sjPoolManager.ClearSCardPool();
		sjPoolManager.ClearLCardPool();
		InitRemeberCardStatus();
	}
}
