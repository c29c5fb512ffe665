/*
 * Drives one player's card-table view: it finds and wires the dealing, calling, KouDi and ChaoDi
 * controls, deals the hand card by card, reacts to order calls and shows the beneath cards.
 * InitCardObject must run first, because it caches the transforms, pools, singletons and buttons
 * that every later method uses, and it chains into InitCardEvent and then InitCardData. Most
 * methods read game state from the shared psd object, change the shared myCards array and then
 * redraw through UpdateMyCardUI. Coroutine handles are kept in fields so that ReconnectCard can
 * stop them before it rebuilds the table from psd's status.
 */
using ValviDor.Model;
using ValviDor.Ai;
using System;
using System.Collections;
using System.Collections.Generic;

using ValviDor.MainGame;

using Rook;
using Ver;
using Same;
using Rules;
using ValviDor.NetWork;
using UnityEngine;
using Rules2;


public partial class MainGameViewController : MonoBehaviour {

    /// <summary>
    /// LINENUMBER is also the step between the five index constants below: 0, 26, 52, 78 and 104.
    /// </summary>
    private const byte LINENUMBER = 26;
    private const byte ROWNUMBER = 13;

    private const byte HEITAOINDEX = 0;//黑桃
    private const byte HEIHUAINDEX = 26;//梅花
    private const byte HONGTAOINDEX = 52;//红桃
    private const byte FANGPIANINDEX = 78;//方片
    private const byte JOKERINDEX = 104;//大小王

    public UpCard[] myCards;

    private Transform m_transform;

    private UpCard[] beneathCards = new UpCard[8];

    private GameObject myCardObj;
    
    private GameObject callOrderBar;

    private GameObject giveUpObj;
    private GameObject liangZhuObj;
    private GameObject chaoDiObj;

    //出牌 扣底 按钮
    private UIButton outCardBtn;
    private UIButton kouDiBtn;

    private UIButton[] callOrderBtn;

    //扣底上侧提示 已经选择N张
    private UILabel kouDiSelectingNum;

    //布局显示扑克牌的数据结构
    private int cardMargin = 33;

    private PlayerDataMgr playerDataMgr;

    private bool isGuide;
    private int lastFrameCount;
    private bool hasShowReconnectPrompt;
    /// <summary>
    /// Seconds between animated dealt cards. InitMyCards lowers it to 0.24 in match rooms, which
    /// also changes how many of the remaining cards it animates.
    /// </summary>
    private float delayDealCardTime = 0.4f;
    /// <summary>
    /// Kept so that DelayShowBeneathCard and ReconnectCard can stop dealing partway through.
    /// </summary>
    private IEnumerator InitMyCardsCoroutine;
    /// <summary>
    /// Seat whose KouDi controls DelayShowBeneathCard shows. It stays 4 when neither beneath status
    /// applies, and 4 matches none of the seats 0 to 3.
    /// </summary>
    private int Id;
    private IEnumerator DelayShowBeneathCardCoroutine;
    private UIButton btnCross;
    private UIButton btnConfirmCross;
    private GameObject fiveCrossObj;
    private GameObject noCrossObj;
    private GameObject reelectCrossObj;
    private GameObject crossGuideObj;
    private GameObject[] crossGuideMaskerObj = new GameObject[4];
    private UILabel crossTips;
    private int ReelectCrossIndex;
    private IEnumerator PartnerCrossAnimCoroutine;
    private IEnumerator EnemyCrossAnimCoroutine;
    private UpCard[] realGiveCards;
    /// <summary>
    /// Cleared in ReconnectCard together with the out-card and S-card pools.
    /// </summary>
    private Dictionary<int, UpCard[]> currentOutCards = new Dictionary<int, UpCard[]>();
    private int left_right_MaxCardNum = 12;
    private int top_MaxCardNum = 6;
    /// <summary>
    /// Hand anchor; InitCardObject lowers its y in proportion to how far the screen ratio is from
    /// 16:9.
    /// </summary>
    private Vector3 myCardPos;
    private float[] cardXArray = new float[25];
    private float[] MarginArray = new float[25];
    private int myCardScreenL = 1180;
    private GameObject bigShowSprite;
    private bool IsTips;
    /// <summary>
    /// Twelve guide slots saved in PlayerPrefs under "GuideTimesBool" and "GuideTimes" plus the
    /// slot index. InitGuide reads the counts of slots 9 and 11.
    /// </summary>
    private bool[] IsGuideTimes = new bool[12];
    private int[] GuideTimes = new int[12];
    private int BackgroundW;
    private GameObject o_gamingTips;
    private GameObject o_killTips;
    private GameObject bubble_tip;
    private int selectKindStartIndex = -1;
    private int selectKindEndIndex = -1;
    private int selectKindCount;
    private int index_touch_start;
    private int index_touch_end;
    private bool isExpandAnimation;
    private SJPoolManager sjPoolManager;
    /// <summary>
    /// One offset per seat index 0 to 3. Only entries 1 and 3 shift sideways, by one card width
    /// plus 22 and minus one card width minus 11.
    /// </summary>
    private readonly Vector3[] killOffsets = new Vector3[] {
        new Vector3(0f, -20f, 0f),
        new Vector3(OutCardGameObject.cardWidth + 22, -20f, 0f),
        new Vector3(0f, -20f, 0f),
        new Vector3(-OutCardGameObject.cardWidth - 11, -20f, 0f)
    };
    private readonly Vector3[] shuaiPaiOffsets = new Vector3[] {
        new Vector3(0f, -20f, 0f),
        new Vector3(OutCardGameObject.cardWidth + 22, -20f, 0f),
        new Vector3(0f, -20f, 0f),
        new Vector3(-OutCardGameObject.cardWidth - 11, -20f, 0f)
    };
    private PlaySceneData psd;
    private bool isShowBeneathCards;
    private bool isShowLastCards;
    private bool playedThrowCardFailedAnimation;
    private bool isInterrupt;
    private UIToggle scrollMenu;
    private Transform scrollMenuGroup;
    private UIButton trustButton;
    private UIButton changeTableButton;
    private UIButton remeberCardUIButton;
    private UIWidget backgroundWidget;
    private UIButton colorButton;
    private UISprite colorButtonSpriteSeclet;
    private UISprite colorButtonSpriteNotSeclet;
    private UIButton seatButton;
    private UISprite seatButtonSpriteSeclet;
    private UISprite seatButtonSpriteNotSeclet;
    private UISprite colorBackgroundSprite;
    private UISprite seatBackgroundSprite;
    private UIButton closeButton;
    private byte[] remberCardBase;
    private byte[][] giveCardBase;
    private GameObject[] colorCardObject;
    private GameObject[][] seatCardObject;
    private byte[] seatCardCompareBase;
    private byte[][] seatCardFlag;
    private bool ifRemeberCardVaild;
    private StoreNew store;
    private bool giveCardFaild = true;
    private Transform cancelTrustSection;
    private UIButton opponentCardButton;
    private UIButton lastTurnButton;
    private UIButton startButton;
    private Transform scoreBoard;
    private UILabel[] sidesLabel;
    private UILabel[] sidesLevelLabel;
    private UISprite[] sidesMainSuitPattern;
    private Transform scoreSection;
    private Transform multipleSection;
    private int lastMultiple;
    private int lastScore;
    public GameObject[] hands;
    public GameObject[] bankerIconObjs;
    private GameObject fullScreenMask;
    public Transform ticketSection;
    private UILabel timeLabel;
    private Transform balanceMultipleSection;
    private UILabel balanceMultipleLabel;
    private int lastApnState;
    private int lastNetworkStrength;
    private UIButton networkSign;
    private uint lastnetworkDelayTime = 1u;
    private string networkSpriteName = "wifi";
    public Texture2D guestTexture;
    public Texture2D defaultTexture;
    public Transform[] personalInfoRoots;
    public UILabel[] nickNames = new UILabel[4];
    public UILabel[] beans = new UILabel[4];
    public UIButton[] avatarButtons = new UIButton[4];
    public UITexture[] avatars = new UITexture[4];
    private Transform clockSection;
    private Transform clock;
    private UILabel clockNumberLabel;
    private float lastClockNumber;
    /// <summary>
    /// Per-seat offsets, indexed 0 to 3 like the other seat arrays.
    /// </summary>
    private readonly Vector3[] clockOnDeskOffset = new Vector3[] {
        new Vector3(-25f, -60f, 0f),
        new Vector3(0f, -60f, 0f),
        new Vector3(25f, -60f, 0f),
        new Vector3(65f, -60f, 0f)
    };
    private Transform tipSection;
    private UILabel tipDotLabel;
    private UILabel tipTimerNumberLabel;
    private Transform tipTimerUnitLabel;
    private int dots;
    private TipsType tipsType;
    private int showDetailTipsNum;
    public bool hasShowShareOnce;
    private GameObject gameBalancePanel;
    private readonly Vector3[] balanceBankerIconPosition = new Vector3[] {
        new Vector3(432f, -33f, 0f),
        new Vector3(-4f, -33f, 0f),
        new Vector3(432f, -74f, 0f),
        new Vector3(-4f, -74f, 0f)
    };
    private readonly Vector3[] balanceScoreAnimationOffset = new Vector3[] {
        new Vector3(-160f, 0f, 0f),
        new Vector3(-54f, -180f, 0f),
        new Vector3(14f, 0f, 0f),
        new Vector3(-54f, 0f, 0f)
    };
    private GameObject UTips;

    void InitCardObject() {
        m_transform = transform;
        myCardObj = m_transform.FindChild("MainGameController/MyCard").gameObject;
        myCardPos = myCardObj.transform.localPosition;

        // Singletons cached here; the later methods use these fields without checking them.
        sjPoolManager = SJPoolManager.Instance;
        playerDataMgr = PlayerDataMgr.Instance;

        kouDiSelectingNum = m_transform.FindChild("Label(KOUDIPAITEXT)").GetComponent<UILabel>();
        outCardBtn = m_transform.FindChild("PlayCardBtn").GetComponent<UIButton>();
        kouDiBtn = m_transform.FindChild("KoudiBtn").GetComponent<UIButton>();

        callOrderBar = m_transform.FindChild("QiangZhuGroup").gameObject;
        callOrderBtn = callOrderBar.GetComponentsInChildren<UIButton>();
        liangZhuObj = m_transform.FindChild("QiangZhuGroup/liangzhu").gameObject;
        chaoDiObj = m_transform.FindChild("QiangZhuGroup/chaodi").gameObject;

        giveUpObj = m_transform.FindChild("chaodi/btnGiveUp").gameObject;
        bigShowSprite = m_transform.FindChild("bigShowSprite").gameObject;

        float ratio = (float)Screen.width / (float)Screen.height;
        // Any ratio other than 16:9 lowers the hand. Example: 4:3 gives 1.333, so |1.333 - 1.778|
        // * 200 ≈ 89 units lower; 2:1 gives about 44 units lower, because the absolute value also
        // lowers wide screens.
        myCardPos.y -= Mathf.Abs(ratio - 16 / 9f) * 200;
        // InitCardEvent ends with InitCardData, so every control starts hidden once it is wired.
        InitCardEvent();
    }

    void InitCardEvent() {
        outCardBtn.onClick.Add(new EventDelegate(() =>
        {
            ClickOutCard();
        }));

        kouDiBtn.onClick.Add(new EventDelegate(() =>
        {
            ClickKouDi();
        }));

        for (int i = 0; i < callOrderBtn.Length; i++) {
            // Copies the loop index so that each lambda captures its own value rather than the
            // single shared loop variable.
            int indexCall = i;
            callOrderBtn[i].onClick.Add(new EventDelegate(() =>
            {
				// The button's index is sent as the call type for PlayerMe's seat. SetCallTpyeUI
				// uses the same index into GetCanCall, so button order must match call order.
				psd.GameExecuteOrder(indexCall, PlayerDataMgr.Instance.PlayerMe.seatId);
            }));
        }

        giveUpObj.GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
        {
            ClickGiveUpChaoDi();
        }));

        InitCardData();
    }

    void InitCardData() {
        outCardBtn.gameObject.SetActive(false);
        kouDiBtn.gameObject.SetActive(false);
        kouDiSelectingNum.gameObject.SetActive(false);
        callOrderBar.SetActive(false);
        giveUpObj.SetActive(false);

        for (int i = 0; i < callOrderBtn.Length; i++) {
            callOrderBtn[i].gameObject.SetActive(false);
        }
    }

    void InitGuide()
    {
        BackgroundW = m_transform.FindChild("Background").GetComponent<UITexture>().width;
        for (int i = 0; i < GuideTimes.Length; i++)
        {
            // A missing key gives a count of 0 and a flag of true.
            GuideTimes[i] = PlayerPrefs.GetInt("GuideTimes" + i, 0);
            IsGuideTimes[i] = PlayerPrefs.GetInt("GuideTimesBool" + i, 1) == 0 ? false : true;
        }
        //玩家喜好引导
        isGuide = PlayerPrefs.GetInt(LocalStorage.Uin + "isGuide", 1) == 1 ? true : false;
        // Guides load only outside resumed games and quick games.
        if (!LocalStorage.IsInGame && !LocalStorage.IsQuickGame)
        {
			string guidePath = string.Empty;
			
            // The cross guide wins over the picture guide, because the picture guide only fills an
            // empty path. SetGuideTimes(9) still runs when both apply.
            if (GuideTimes[11] < 3)
            {
                var sd = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().GetScene(LocalStorage.SceneId);
				if(sd!=null&&sd.IsFiveCross){
					SetGuideTimes(11);
					guidePath="Prefabs/Game/Cross_Guide";
				}
            }
            // One scene id is excluded from the picture guide.
            if (GuideTimes[9] < 3 && SceneIsTip()&&LocalStorage.SceneId != 10243u)
            {
                SetGuideTimes(9);
				if(guidePath==string.Empty)
					guidePath="Prefabs/Game/Pic_Guide";
            }
			if(guidePath!=string.Empty){
				// At most one guide prefab is added under this object.
				var guide=NGUITools.AddChild(this.gameObject,Resources.Load(guidePath) as GameObject);
			}
        }
    }

    void ReconnectCard() {
        // A pending OnGameStart invoke is cancelled so that it cannot fire after the table has
        // been restored.
        if (IsInvoking("OnGameStart")) {
            CancelInvoke("OnGameStart");
        }
        // Controls, played cards and both pools are reset before anything is rebuilt from psd.
        InitCardData();
        currentOutCards.Clear();
        sjPoolManager.ClearOutCardPool();
        sjPoolManager.ClearSCardPool();

        if (psd.m_RelayInfo != null) {
            ReconnectRemeberCard(psd.m_RelayInfo);
        }
        
		// Each running coroutine is stopped so that none keeps changing myCards or the UI while
		// the state is rebuilt.
		if(DelayShowBeneathCardCoroutine!=null){
			StopCoroutine(DelayShowBeneathCardCoroutine);
		}
        if (PartnerCrossAnimCoroutine != null) {
            StopCoroutine(PartnerCrossAnimCoroutine);
        }
        if (EnemyCrossAnimCoroutine != null) {
            StopCoroutine(EnemyCrossAnimCoroutine);
        }

		if(InitMyCardsCoroutine!=null){
			StopCoroutine(InitMyCardsCoroutine);
		}
        if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_CROSS) {
            // When the cross round has a skip reason, only the tips are shown and nothing else is
            // rebuilt.
            if (psd.CrossSkipReason != (short)HuanLeGameSo.CROSS_SKIP_REASON.NONE) {
                ShowCrossTips(null);
                return;
            }
            InitCrossUI();
            DrawClock(false);
            DrawTips();
            DrawScoreBoard(true);
            // -1 means no crossing seat. Otherwise that seat and the next one are refreshed, with
            // the next seat wrapping through %4, so seat 3 is followed by seat 0.
            if (psd.WhoIsCross != -1) {
                UpdateCrossUIAndCards(psd.WhoIsCross, true);
                UpdateCrossUIAndCards((psd.WhoIsCross + 1) % 4, true);
            }
            return;
        }
        UpdateCrossUIAndCards(1, false);
        

        // In both beneath statuses the beneath cards are shown at once, with zero delay, instead
        // of the order card.
        if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ORDER_GETBENEATH || psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH_GETBENEATH) {
            DelayShowBeneathCardCoroutine = DelayShowBeneathCard(0);
            StartCoroutine(DelayShowBeneathCardCoroutine);
        }
        else{
			ShowOrderCard();
		}

        // The ChaoDi bar is restored only when the status is GS_ANTIBENEATH and ActiveLocalSeatId
        // is 1.
        if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH && ActiveLocalSeatId == 1) {
            callOrderBar.SetActive(true);
            SetCallTpyeUI();
            giveUpObj.SetActive(true);
            PrepareFandiTip();
        }

        ShowOutCardBar(false);

        // While ordering, dealing restarts with psd's remaining time, so cards already dealt
        // appear at once and only the rest animate. Any other status draws the hand through
        // GiveCard(true).
        if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ORDER) {
            callOrderBar.SetActive(true);
            InitMyCardsCoroutine = InitMyCards(psd.reconnectTimeLeft);
            StartCoroutine(InitMyCardsCoroutine);
        } else {
            GiveCard(true);
        }
    }

    void ReconnectMainServer() {
        Logger.Log("Gaming reconnect " + psd.MainsvrStatus);
        // eStartRecon only schedules the prompt 5 seconds ahead. If eReconSuccessInGame arrives
        // first, the invoke is cancelled and the prompt never shows.
        switch (psd.MainsvrStatus) {
            case ReconnectMainsvrStatus.eStartRecon:
                Invoke("ShowReconnectPrompt", 5f);
                break;

            case ReconnectMainsvrStatus.inteEndRecon:
                // Olympic rooms get no dialog here. In other rooms the player chooses between
                // retrying and leaving for the XuanChang scene.
                if (!psd.isOlympicRoom) {
                    Alert.ShowAlert("网络连接不稳定，是否继续尝试重连？", () =>
                    {
                        psd.GameExecuteReconnectMainsvr();
                    }
                        , () =>
                        {
                            psd.ExitGame();
                            Application.LoadLevel("XuanChang");
                        },
                    AlertType.NORMAL);
                }
                break;

            case ReconnectMainsvrStatus.eReconSuccess:
                OnDataLayerMessage(DataLayerMessage.Reconnect);

                break;

            case ReconnectMainsvrStatus.eReconSuccessInGame:
                CancelInvoke("ShowReconnectPrompt");
                // The success prompt appears only if the unstable-network prompt was actually
                // shown. The flag is then reset so that the next reconnect starts fresh.
                if (psd.IsInGame() && hasShowReconnectPrompt) {
                    Prompt.Show("重连成功，正在刷新...", Prompt.PromptPosition.CENTER, false);
                    hasShowReconnectPrompt = false;
                }
                break;

            // Any unknown status sends the player back to XuanChang once the alert is confirmed.
            default:
                Logger.Log("reconnect return exception");
                Alert.ShowAlert("系统繁忙请稍后再试.", () =>
                {
                    Application.LoadLevel("XuanChang");
                }
                , null, AlertType.NORMAL);
                break;
        }
    }

    void ShowReconnectPrompt() {
        hasShowReconnectPrompt = true;
        Prompt.Show("网络不稳定，正在努力连接中...", Prompt.PromptPosition.CENTER, false);
        Logger.Log("network is not stable,try to reconnect...");
    }

    //发牌
    IEnumerator InitMyCards(float _leftTime) {

        // Every guide flag is set back to true and saved before dealing starts.
        for (int i = 0; i < IsGuideTimes.Length; i++)
        {
            IsGuideTimes[i] = true;
            PlayerPrefs.SetInt("GuideTimesBool" + i, 1);
        }

		if(psd.isMatchRoom){
			delayDealCardTime=0.24f;
		}
		
        List<byte> ListFirstSendCards = psd.GetListFirstSendCards();

        // leftTime is the dealing window, the remaining time minus 10 seconds. Example: a fresh
        // normal deal has _leftTime 20, so the window is 10 and 10 / 0.4 = 25 cards animate; a
        // match room gives 16 - 10 = 6, and 6 / 0.24 = 25 as well.
        float leftTime = _leftTime - 9 - 1;
        if (psd.isMatchRoom) {
            // The 0.6 s pause happens only on a full timer, 16 in match rooms and 20 otherwise; a
            // resumed deal starts at once.
            yield return new WaitForSeconds(_leftTime == 16 ? 0.6f : 0);
        } else {
            yield return new WaitForSeconds(_leftTime == 20 ? 0.6f : 0);
        }
        callOrderBar.SetActive(true);
        // Cards before this index are added without animation. Example: a normal deal resumed at
        // 14 seconds gives 4 / 0.4 = 10, so all but the last 10 cards appear at once. A negative
        // window pushes the index past the end, so no card animates; a large window makes it
        // negative, so every card animates.
        int leftCardsIndex = ListFirstSendCards.Count - Mathf.RoundToInt(leftTime / delayDealCardTime);
        myCards = null;
        // Master counts are rebuilt from zero, because every card, animated or not, passes through
        // UpdateMasterNumAndJudgeCall.
        psd.ClearMasterNum();
        for (int i = 0; i < ListFirstSendCards.Count; i++) {
            if (i >= leftCardsIndex) {
                UpCard upCard = UpCardTools.ByteToCard(ListFirstSendCards[i]);
                myCards = UpCardTools.AddNewInCards(upCard, myCards);
                psd.UpdateMasterNumAndJudgeCall(ListFirstSendCards[i]);
                // The hand and the call buttons are redrawn after each animated card, so the calls
                // offered can change while dealing goes on.
                UpdateMyCardUI();
                SetCallTpyeUI();

                //发牌音效
                GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_SendCard);
				
                yield return new WaitForSeconds(delayDealCardTime);

                yield return new WaitForEndOfFrame();
            } else {
                //老牌
                UpCard upCard = UpCardTools.ByteToCard(ListFirstSendCards[i]);
                myCards = UpCardTools.AddNewInCards(upCard, myCards);

                psd.UpdateMasterNumAndJudgeCall(ListFirstSendCards[i]);
            }
        }
        // This final refresh also covers the case where no card was animated.
        SetCallTpyeUI();

        if (myCards != null) {
            Logger.Log(string.Format("sum:{0},finish give card", myCards.Length));
        }

        UpdateMyCardsData();
        UpdateMyCardUI();
        OnDrawCardFinished();
    }

    void SetCallTpyeUI() {
        // Requires callOrderBtn and GetCanCall to have at least five entries each.
        for (int i = 0; i < 5; i++) {
            if (psd.GetCanCall()[i]) {
                callOrderBtn[i].gameObject.SetActive(true);
            } else {
                callOrderBtn[i].gameObject.SetActive(false);
            }
        }
        // Any other status leaves both labels as they were.
        if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ORDER) {
            liangZhuObj.SetActive(true);
            chaoDiObj.SetActive(false);
        } else if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH) {
            liangZhuObj.SetActive(false);
            chaoDiObj.SetActive(true);
        }
    }

    void CallOrder() {

        int orderer = psd.whoIsOrderer;
        int orderShape = psd.m_OrderShape;
        int lastOrdererShape = psd.m_LastOrderShape;
        int orderNum = psd.m_LastOrderCardNum;
        int lastOrderer = psd.whoIsLastOrderer;

        // The effect is placed at the caller's element center and then shifted per seat: seat 1
        // moves up 180, and seats 0, 2 and 3 move sideways by -2.8, 2.8 and -2 card widths.
        int cardX = (int)GetPlayerElementCenter(orderer).x;
        int cardY = (int)GetPlayerElementCenter(orderer).y;

        GameObject audioObj = null;
        if (orderer == 1) {
            cardY += 180;
        }
        //横屏的时候不调整位置有些怪，手动调一下 
        if (orderer == 0) {
            cardX += (int)(-2.8f * OutCardGameObject.cardWidth);
        }
        if (orderer == 2) {
            cardX += (int)(2.8f * OutCardGameObject.cardWidth);
        }
        if (orderer == 3) {
            cardX += (int)(-2f * OutCardGameObject.cardWidth);
        }

		TSoundKindType soundKind = GetFilePathByGender(orderer);
        // Choice of effect: orderNum 0 with a shape gives liangzhu. orderNum 1 by the same seat as
        // the last caller gives zibao, and by another seat gives fanzhu. Shape 0 gives wuzhu. Any
        // other orderNum with a nonzero shape plays no sound and adds no effect.
        if (orderNum == 0 && orderShape != 0) {
            GameTools.PlaySound(soundKind, TSoundType.kGenderSound_CallOrder);
            audioObj = Resources.Load("Prefabs/Prefabs_effects/liangzhu") as GameObject;
        } else if (orderNum == 1 && lastOrderer == orderer && orderShape != 0) {
            GameTools.PlaySound(soundKind, TSoundType.kGenderSound_BaoOrder);
            audioObj = Resources.Load("Prefabs/Prefabs_effects/zibao") as GameObject;
        } else if (orderNum == 1 && lastOrderer != orderer && orderShape != 0) {
            GameTools.PlaySound(soundKind, TSoundType.kGenderSound_ChangeOrder);
            audioObj = Resources.Load("Prefabs/Prefabs_effects/fanzhu") as GameObject;
        } else if (orderShape == 0) {
            GameTools.PlaySound(soundKind, TSoundType.kGenderSound_NoOrder);
            audioObj = Resources.Load("Prefabs/Prefabs_effects/wuzhu") as GameObject;
        }
        if (audioObj != null) {
            GameObject itemGo = NGUITools.AddChild(gameObject, audioObj);
            itemGo.transform.localPosition = new Vector3(cardX, cardY, 0);
        }

        SetCallTpyeUI();

        // Played cards are cleared before ShowOrderCard draws the new call.
        sjPoolManager.ClearOutCardPool();
        ShowOrderCard();
        UpdateMyCardUI();
    }

    IEnumerator DelayShowBeneathCard(int delay) {
        // Calling controls are hidden and the order card is redrawn before the wait, so this
        // happens even when delay is 0.
        callOrderBar.SetActive(false);
        giveUpObj.SetActive(false);

        sjPoolManager.ClearSCardPool();
		ShowOrderCard();
		
        yield return new WaitForSeconds(delay);
        Id = 4;
        // Dealing is stopped here so that it no longer adds cards to myCards once this status is
        // reached.
        if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ORDER_GETBENEATH) {
            Id = psd.whoIsBanker;
            if (InitMyCardsCoroutine != null) {
                StopCoroutine(InitMyCardsCoroutine);
            }
        } else if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH_GETBENEATH) {
            Id = psd.whoIsOrderer;
        }
        // Only seat 1 gets the KouDi button and counter, and its selection is cleared first.
        if (Id == 1) {
            RemoveAllPopups();

            kouDiBtn.gameObject.SetActive(true);
            kouDiSelectingNum.gameObject.SetActive(true);
			ClearSelectedCard();
		}
        sjPoolManager.ClearOutCardPool();
		// 特殊显示底牌逻辑检测,枪猪后客户端接受到重发底牌协议后会设置按钮为显示状态，故把下面代码放到最后执行
		CheckSelectLogic();
		// Exceptions from the update are logged and swallowed, so the coroutine still ends
		// normally.
		try{
			UpdateBeneathCards(psd.GetBeneathCards(), psd.GetBeneathCardsNum());
		}catch(Exception e){
			Logger.Log("UpdateBeneathCards Exception:"+e.Message);
		}
    }

    //底牌发牌界面

    void UpdateBeneathCards(int[] beneathCards, int beneathCardsNum) {
		
        // Each beneath byte marks the first hand card with the same number and shape that is not
        // yet isBackCard. Two equal bytes therefore mark two separate copies, and a byte with no
        // match marks nothing.
        UpdateMyCardsData();
        UpCard upCard = null;
        for (int j = 0; j < beneathCardsNum; j++) {
            Logger.Log("UpdateMyCardsDataInShowBeneath beneathCards =" + beneathCards[j]);
            upCard = UpCardTools.ByteToCard((byte)beneathCards[j]);
            for (int i = 0; i < myCards.Length; i++) {
                if (myCards[i].m_Number == upCard.m_Number && myCards[i].m_Shape == upCard.m_Shape && !myCards[i].isBackCard) {
                    Logger.Log("UpdateMyCardsDataInShowBeneath myCard[i] =" + UpCardTools.CardToByte(myCards[i]));
                    // Marked cards get the vertical offset cardOffsetH.
                    myCards[i].offsetV = UpCardGameObject.cardOffsetH;

                    myCards[i].isBackCard = true;
                    break;
                }
            }
        }
        UpdateMyCardUI();
    }

    void ClickKouDi() {
        UpCard[] discards = UpCardTools.GetSelectingCard(myCards);
        // Nothing happens unless exactly eight cards are selected; the button and the counter stay
        // visible.
        if (discards == null || discards.Length != 8) {
            return;
        }
        int[] outCardBytes = new int[discards.Length];
        for (byte i = 0; i < discards.Length; ++i) {
            outCardBytes[i] = UpCardTools.CardToByte(discards[i]);
        }
        GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_KoudiCard);

        kouDiSelectingNum.gameObject.SetActive(false);
        kouDiBtn.gameObject.SetActive(false);
        OnConfirmOpppnentCards(outCardBytes);
    }

    void TimerOutAutoKouPai(int cardNum, Action callBack) {
        if (myCards == null) {
            return;
        }

        UpCard[] discards = UpCardTools.GetSelectingCard(myCards);
        int selectingNum = 0; //选中牌数
        if (discards != null) {
            selectingNum = discards.Length;
        }
        // Extra selections are cleared from the lowest index upward, one card per pass. Example:
        // cardNum 8 with 10 selected clears the first two selected cards.
        if (selectingNum > cardNum) {
            for (int j = 0; j < selectingNum - cardNum; j++) {
                for (int i = 0; i < myCards.Length; i++) {
                    if (myCards[i].bSelect) {
                        myCards[i].bSelect = false;
                        break;
                    }
                }
            }
        } else if (selectingNum < cardNum && myCards != null) {
            for (int j = 0; j < cardNum - selectingNum; j++) {
                for (int i = myCards.Length - 1; i >= 0; i--) {
                    if (!myCards[i].bSelect) {
                        myCards[i].bSelect = true;
                        break;
                    }
                }
            }
        }
        discards = null;
        // The callback runs once the selection is adjusted; this method does not redraw the hand
        // itself.
        if (callBack != null) {
            callBack();
        }
    }

    void ConfirmBeneath() {
        if (psd.whoIsAntiBeneath == 1) {
            ClearSelectedCard();
            kouDiSelectingNum.gameObject.SetActive(false);
            kouDiBtn.gameObject.SetActive(false);
        }
        // QuiteAnti(false) always shows the ChaoDi bar and its give-up button for seat 1.
        if (ActiveLocalSeatId == 1) {
            QuiteAnti(false);
        }

        UpdateMyCardsData();
        UpdateMyCardUI();
    }

    void AntiBeneath() {
        PlayChaoDiAnimation(psd.CurrentAntichair, "chaodi");
    }

    void QuiteAnti(bool isQuiteAnti) {
        // && binds tighter than ||, so with isQuiteAnti false the bar is always shown. With true,
        // it shows only when QuiteAntiChair is 2 and is not the seat after LastAntibeneath.
        // Example: LastAntibeneath 0 gives (0+1)%4 = 1, so chair 2 shows the bar; LastAntibeneath
        // 1 gives 2, so the bar is hidden.
        if (psd.QuiteAntiChair != (psd.LastAntibeneath + 1) % 4 && psd.QuiteAntiChair == 2 || !isQuiteAnti) {
            callOrderBar.SetActive(true);
            SetCallTpyeUI();
            giveUpObj.SetActive(true);
            PrepareFandiTip();
        } else {
            callOrderBar.SetActive(false);
            giveUpObj.SetActive(false);
        }

        if (isQuiteAnti) {
            PlayChaoDiAnimation(psd.QuiteAntiChair, "buchaodi");
        }
    }

    void ClickGiveUpChaoDi() {
        callOrderBar.SetActive(false);
        giveUpObj.SetActive(false);
        OnGiveUpChaoDiClick();
        //操作消息发送后消掉前台光圈
        Transform rookieguide = m_transform.FindChild("Bubble_GuideLine");
		// The guide bubble is optional, and both the child object and its RookieGuide component
		// may be absent.
		if(rookieguide!=null){
			RookieGuide rk=rookieguide.gameObject.GetComponent<RookieGuide>();
			if(rk!=null)
				rk.DismissTip();
		}
    }

}
