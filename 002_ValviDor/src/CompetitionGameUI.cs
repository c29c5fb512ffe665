/*
 * Drives the match-room layer of a card-table scene: the enrolment panel with its prize list, the
 * in-game rank and round banners, the versus splash, an Olympic wait countdown, and the queue of
 * server round-status messages that start the between-round sequences. Events come from two sides:
 * the scene's data layer (game start, balance, reconnect, stand-up) through OnDataLayerMessage,
 * and network replies registered with TSDKWrapper. After the match introduction reply,
 * RequestMatchSession is polled on a repeating timer. Each session reply either acts at once, when
 * LocalStorage.IsReconMatch is set, or queues its message in LocalStorage.matchInfoQueue for
 * CheckMatchStatus to consume. matchStatus, set from session replies, decides whether pausing the
 * app starts an interrupt or a fresh query, and seat index 1 is handled apart from the other seats
 * throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ValviDor.MakeAmatch;
using ValviDor.Model;
using ValviDor.Promotion;
using Olympic;
using TSDKMessage;
using TSDKUI;
using UnityEngine;

public class CompetitionGameUI : MonoBehaviour
{
	#region 字段
    /// <summary>
    /// Local match phase: session replies move it between SIGN_UP and IN_MATCH, and it gates
    /// ReqMatchSeries and the pause handling.
    /// </summary>
    private enum MATCH_STATUS
    {
        SIGN_UP, IN_MATCH, AFTER_MATCH
    }
	private PlaySceneData psd;
	private MainGameViewController mgc;
    private PlayerDataMgr playerDataMgr;
	private Transform competitionTran;
	private GameObject rank;
	private GameObject rankScroll;
    private GameObject vs;
    private GameObject awardsItemPrefab;
	private UILabel rankTipsLabel;
	private UILabel topTipsLabel;
	private UILabel bannerLabel;
    private UILabel scoreLabel;
    private UILabel matchNameLabel;
    private UIButton exitBtn;
    /// <summary>
    /// Starts at SIGN_UP; in this class only RequestEnrollMatch and OnMatchSessionSuccess change
    /// it.
    /// </summary>
    private MATCH_STATUS matchStatus = MATCH_STATUS.SIGN_UP;
    /// <summary>
    /// Four slots filled by StartPlayerInfoAnim from the versus prefab, one per seat; the seat
    /// loops that index this array expect no more than four players.
    /// </summary>
    private UITexture[] avatars = new UITexture[4];
    private UILabel[] playerNames = new UILabel[4];
    /// <summary>
    /// Seconds the server allows for buying beans: 25 until OnMatchPlayerInfoSuccess replaces it,
    /// and it sizes the store time limit in JudgeNoBean.
    /// </summary>
    private int iSecondsLimitToBuyBean = 25;

    #region 奥赛

    private GameObject olympicWaitObj;
	/// <summary>
	/// Seconds left before the Olympic series starts; ShowOlympicWaitCountDown lowers it once per
	/// tick, and ShowOlympicWaitUI removes the panel when it is zero or below.
	/// </summary>
	private int waitTime = 0;

	/// <summary>
	/// Exhausted main-server reconnects in Olympic rooms: the first three show a retry prompt and
	/// the fourth shows the exit-only alert; DelayCancelReconnectTimes zeroes it.
	/// </summary>
	private int ReconnectTimes;

    #endregion
	
	#endregion

	/// <summary>
	/// Caches the scene components and the named children of the "competition" node. Awake runs
	/// before OnEnable, which needs psd to subscribe.
	/// </summary>
	private void Awake()
	{
		this.psd = this.GetComponent<PlaySceneData>();
		this.mgc = this.GetComponent<MainGameViewController>();
	    this.playerDataMgr = PlayerDataMgr.Instance;
		this.competitionTran = this.transform.FindChild("competition");
		this.rank = this.competitionTran.FindChild("rank").gameObject;
		this.rankScroll = this.rank.transform.FindChild("rankScroll").gameObject;
        this.exitBtn = this.rank.transform.FindChild("exitBtn").GetComponent<UIButton>();
		this.rankTipsLabel = this.rank.transform.FindChild("rankTips").GetComponent<UILabel>();
	    this.matchNameLabel = this.rank.transform.FindChild("Label").GetComponent<UILabel>();
		this.topTipsLabel = this.competitionTran.FindChild("topTips").GetComponent<UILabel>();
		this.bannerLabel = this.competitionTran.FindChild("banner/Label").GetComponent<UILabel>();
		this.scoreLabel = this.competitionTran.FindChild("score").GetComponent<UILabel>();
	}

    private void Start()
	{
		// Non-match rooms leave all of this UI untouched and never send the introduction request.
		if (!psd.isMatchRoom)
			return;
		// The introduction is requested as a reconnect query, so OnMatchPlayerInfoSuccess takes
		// its reconnect branch and uses the player status to decide between re-enrolling, marking
		// a reconnect or fetching the Olympic series.
		LocalStorage.isNoNeedReConnect = false;
		this.InitUI();
		this.RequestMatchPlayerInfo(true, false);
	}

	#region UI

    /// <summary>
    /// Builds the match layout once: hides seat info until play, fills the prize grid from the
    /// match config for LocalStorage.SceneId, disables the table-switch and quick-game controls,
    /// and shifts several seat labels.
    /// </summary>
    private void InitUI()
    {
	    UpdatePersonalInfoRoots(false);

        this.competitionTran.gameObject.SetActive(true);
        this.awardsItemPrefab = Resources.Load<GameObject>("Prefabs/Match/rankAwardRow");

	    try
	    {
	        // A missing config or match entry throws inside this block; the error is logged, and
	        // the grid is still repositioned below with whatever rows were added.
	        Config.Match.Root configRoot = ConfigProvider.Instance.GetConfig<Config.Match.Root>();
	        Config.Match.MatchItem matchItem = configRoot.GetMatch(LocalStorage.SceneId);
	        // The fourth entry serves every award past the third: Mathf.Clamp(i, i, 3) returns i
	        // for i up to 3 and 3 beyond that, so i = 5 gets the empty sprite name.
	        string[] cupNames = { "cup_gold", "cup_silver", "cup_copper" ,string.Empty};
	        for (int i = 0; i < matchItem.Awards.Length; i++)
	        {
	            Transform itemTran = NGUITools.AddChild(this.rankScroll, this.awardsItemPrefab).transform;
	            itemTran.FindChild("cup").GetComponent<UISprite>().spriteName = cupNames[Mathf.Clamp(i, i, 3)];
	            itemTran.FindChild("rank").GetComponent<UILabel>().text = matchItem.Awards[i].Label;
	            itemTran.FindChild("award").GetComponent<UILabel>().text = matchItem.Awards[i].Name;
	        }
	        // Pads the grid to three rows with transparent copies: with two awards, 3 - 2 = 1
	        // invisible row is added, and with three or more none is added.
	        for (int i = 0; i < 3 - matchItem.Awards.Length; i++)
	        {
	            Transform itemTran = NGUITools.AddChild(this.rankScroll, this.awardsItemPrefab).transform;
                itemTran.GetComponent<UIWidget>().alpha = 0;
	        }
            this.matchNameLabel.text = matchItem.Name;
	    }
	    catch (Exception ex)
	    {
	        Logger.Log("InitUI read matchConfig fail>>>" + ex.Message);
	    }
        
	    // The reposition and scroll update must follow the AddChild calls so that the new rows are
	    // laid out.
	    this.rankScroll.GetComponent<UIGrid>().repositionNow = true;
	    this.rankScroll.GetComponent<UIScrollView>().UpdatePosition();

		// 比赛场禁用换桌按钮
        this.transform.FindChild("XiaLaButton/Panel/background1/changTableBtn").GetComponent<UIButton>().isEnabled = false;

        // 比赛场隐藏快速游戏按钮
        this.transform.FindChild("QuickGameButton").GetComponent<UISprite>().enabled = false;

        // 比赛场隐藏右上角两个东西
        this.transform.FindChild("Sprite(Ticket)").GetComponent<UISprite>().alpha = 0f;
        this.transform.FindChild("MissionIcon").GetComponent<UISprite>().alpha = 0f;

	    // The seat 3 bean label gets a fixed 106×32 size; these edits change only local x, keeping
	    // y and z from the prefab.
	    this.mgc.beans[3].SetDimensions(106, 32);
        Vector3 vec = this.mgc.beans[3].transform.localPosition;
        vec.x = 116;
        this.mgc.beans[3].transform.localPosition = vec;

	    vec = this.mgc.nickNames[3].transform.localPosition;
        vec.x = 80;
        this.mgc.nickNames[3].transform.localPosition = vec;

	    vec = this.mgc.beans[0].transform.localPosition;
        vec.x = 1;
        this.mgc.beans[0].transform.localPosition = vec;
        vec = this.mgc.beans[2].transform.localPosition;
        vec.x = 40;
        this.mgc.beans[2].transform.localPosition = vec;

		// 如果是奥赛
	    if (this.psd.isOlympicRoom)
	    {
	        // 隐藏右侧头像下面的豆子
	        this.mgc.beans[1].gameObject.SetActive(false);
            // 隐藏右侧头像下面的豆子图标
			this.mgc.personalInfoRoots[1].FindChild("douzi").gameObject.SetActive(false);
            // 右侧头像下面显示比赛场的图标
			this.mgc.personalInfoRoots[1].FindChild("Label(match)").gameObject.SetActive(true);
	    }

		
    }
	/// <summary>
	/// Shows or hides per-seat info. Seat 1 keeps its panel and score visibility as they are, but
	/// its banker icon still follows the rule below. Assumes beans and bankerIconObjs have at least
	/// as many entries as personalInfoRoots.
	/// </summary>
	public void UpdatePersonalInfoRoots(bool isShow)
	{

		if (this.mgc.personalInfoRoots != null)
		{
			for (int i = 0; i < this.mgc.personalInfoRoots.Length; i++)
			{
				// 第二个人头像位置留给奥赛正计时
				if (i != 1)
				{
					this.mgc.personalInfoRoots[i].GetComponent<UIWidget>().alpha = isShow? 1 : 0;
					this.mgc.beans[i].transform.FindChild("score").gameObject.SetActive(isShow);
				}
				
				// The banker marker appears only when showing, when the player is seated
				// (psd.OnTable) and when the seat equals psd.whoIsBanker; hiding always clears it.
				this.mgc.bankerIconObjs[i].transform.FindChild("zhuangjia").gameObject.SetActive(isShow && psd.OnTable && i == psd.whoIsBanker);
			}
		}
	}

    /// <summary>
	/// 显示报名页
	/// </summary>
    public void UpdateRankUI(bool isEnrolled)
    {
        // Leftover between-round sequences are destroyed first so they do not cover the enrolment
        // panel.
        GameObject prom = GameObject.Find("PromotionRoot");
	    if (prom != null)
	    {
	        Destroy(prom);
            prom = null;
	    }
        GameObject maa = GameObject.Find("MakeAmatchRoot");
	    if (maa != null)
	    {
	        Destroy(maa);
            maa = null;
	    }

		UpdatePersonalInfoRoots(false);
	    this.topTipsLabel.gameObject.SetActive(false);
		// 题头
		this.bannerLabel.transform.parent.gameObject.SetActive(false);

        // Only challenge rooms show the rank panel; for other match rooms this method only hides
        // the in-game banners.
        if (this.psd.isChallengeRoom)
        {
            this.rank.SetActive(true);
            this.exitBtn.gameObject.SetActive(true);
            this.rankTipsLabel.gameObject.SetActive(isEnrolled);
            // One button serves both actions. Enrolled shows the exit art at y -280 below the
            // visible tip; unenrolled shows the enroll art at y -240 with the tip hidden.
            this.exitBtn.transform.localPosition = new Vector3(0, isEnrolled ? -280 : -240, 0);
            this.exitBtn.normalSprite = isEnrolled ? "exit" : "enroll";
            this.exitBtn.pressedSprite = isEnrolled ? "exit_press" : "enroll_press";

            if (!isEnrolled)
                this.scoreLabel.gameObject.SetActive(false);

            // EventDelegate.Set replaces any earlier handler, so each call rebinds the button to
            // the action that matches isEnrolled. Hiding the button on click blocks a second
            // request, and the reply or timeout handler calls UpdateRankUI again, which shows it.
            EventDelegate.Set(this.exitBtn.onClick, () =>
            {
                this.exitBtn.gameObject.SetActive(false);
                if (isEnrolled)// 已报名
                    RequestMatchQuit();
                else
                    RequestEnrollMatch();
            });
        }
        
    }
    /// <summary>
    /// Switches from the enrolment panel to the table view: seat info visible, rank panel and scene
    /// tip hidden, ticket section off.
    /// </summary>
    private void UpdateInGameUI()
    {
		UpdatePersonalInfoRoots(true);
        this.rank.SetActive(false);
        this.mgc.HideSceneTip();
        this.mgc.ticketSection.gameObject.SetActive(false);
    }
	/// <summary>
	/// Refreshes every seat except seat 1 from PlayerDataMgr. Afterwards, OnPlayerStatusSuccess
	/// writes the cached match totals back onto the bean labels.
	/// </summary>
	private void UpdatePlayerInfo()
	{
	    PlayerDataVO[] playerDatas = playerDataMgr.M_PlayerData;
	    for (int playerIdx = 0; playerIdx < playerDatas.Length; playerIdx++)
	    {
	        // Copying the loop index gives each click closure its own seat number. The closure
	        // reads playerDatas[i] when the avatar is clicked, not now.
	        int i = playerIdx;
	        // 奥赛右侧正计时
	        if (i == 1)
	            continue;
	        mgc.ResetPlayerInfoByID(i);
            mgc.beans[i].transform.FindChild("score").gameObject.SetActive(true);
            mgc.nickNames[i].text = playerDatas[i].nickString;// 名字
            mgc.avatars[i].gameObject.SetActive(true);

	        // Account type 3 gets the guest texture. Other accounts load their URL, or the default
	        // texture when the URL is empty or exactly "/96".
	        if (playerDatas[i].nAccountType != 3)
	        {
	            if (playerDatas[i].avatarUrl == string.Empty || playerDatas[i].avatarUrl == "/96")
	                this.mgc.avatars[i].mainTexture = this.mgc.defaultTexture;
	            else
	            {
	                ImageProvider.Instance.SetRemoteImage(this.mgc.avatars[i], playerDatas[i].avatarUrl);
	            }
	        }
            else
                this.mgc.avatars[i].mainTexture = this.mgc.guestTexture;

	        // Clearing first keeps a single profile handler per avatar when player info changes
	        // again.
	        this.mgc.avatarButtons[i].onClick.Clear();
	        this.mgc.avatarButtons[i].onClick.Add(new EventDelegate(() =>
            {
                RankingPersonalInfoWrapper.InstantiateOtherPlayerInGame(playerDatas[i]);
            }));
	    }
        this.OnPlayerStatusSuccess();
	}
	/// <summary>
	/// Instantiates a new versus prefab on each game start and fills one avatar and one name per
	/// seat. Even seats sit under yellowBg and odd seats under blueBg, so seat 3 resolves to
	/// "blueBg/avatar3". The splash stays hidden until ShowVS runs one second later.
	/// </summary>
	private void StartPlayerInfoAnim()
	{
        // 初始化对战
        this.vs = NGUITools.AddChild(this.competitionTran.gameObject, Resources.Load("Prefabs/Match/vs") as GameObject);
		for (int i = 0; i < avatars.Length; i++)
		{
			string pre = i % 2 == 0 ? "yellowBg" : "blueBg";
			this.avatars[i] = this.vs.transform.FindChild(pre + "/avatar" + i).GetComponent<UITexture>();
			this.playerNames[i] = this.avatars[i].transform.FindChild("name").GetComponent<UILabel>();
		}
        this.vs.SetActive(false);

	    PlayerDataVO[] playerDatas = playerDataMgr.M_PlayerData;

	    // 初始化人物DATA
		for (int i = 0; i < playerDatas.Length; i++)
		{
			// Seat 1 copies whatever name and texture the main table view already shows, instead
			// of reading PlayerDataMgr.
			if (i == 1)// 奥赛右侧正计时
			{
				this.playerNames[i].text = this.mgc.nickNames[i].text;// 名字
	            this.avatars[i].mainTexture = this.mgc.avatars[i].mainTexture;// 头像
			    continue;
			}
            this.playerNames[i].text = playerDatas[i].nickString;// 名字
           
            if (playerDatas[i].nAccountType != 3)
            {
                if (playerDatas[i].avatarUrl == string.Empty || playerDatas[i].avatarUrl == "/96")
                    this.avatars[i].mainTexture = this.mgc.defaultTexture;
                else
                {
                    ImageProvider.Instance.SetRemoteImage(this.avatars[i], playerDatas[i].avatarUrl);
                }
            }
			else
                this.avatars[i].mainTexture = this.mgc.guestTexture;
		}
        Invoke("ShowVS", 1);
	}
    /// <summary>
    /// 显示VS对战
    /// </summary>
	private void ShowVS()
	{
        this.vs.SetActive(true);
	}

    private void ShowHandUp()
    {
        // Always walks four seats, so psd.isHandUp and mgc.hands need at least four entries.
        for (int i = 0; i < 0 + 4; i++)
        {
            this.mgc.hands[i].SetActive(psd.isHandUp[i]);
        }
    }
	
    /// <summary>
    /// Does nothing while the balance screen is shown. Otherwise exited seats are cleared before
    /// the hand-up and banker icons are redrawn.
    /// </summary>
    private void StandUp()
	{
		if(!this.mgc.displayingBalance)
		{
			this.ResetPlayerInfo();
			this.ShowHandUp();
            this.mgc.DrawBankerIcon();
		}
    }
    /// <summary>
    /// Only seats flagged in psd.isUserExit are cleared, in both the player data and the view; seat
    /// 1 is excluded.
    /// </summary>
    private void ResetPlayerInfo()
    {
        for (int i = 0; i < psd.isUserExit.Length; i++)
        {
            if(i != 1 && psd.isUserExit[i])
            {
                this.playerDataMgr.ResetPlayerDataByID(i);
                this.mgc.ResetPlayerInfoByID(i);
                if (i != 1)
                    this.mgc.beans[i].transform.FindChild("score").gameObject.SetActive(false);// 正计时
            }
        }
    }
    #region 奥赛

    /// <summary>
    /// 等待正计时UI
    /// </summary>
	private void ShowOlympicWaitUI()
	{
        // Creates the panel on first use. After a Destroy, Unity's null check reports the object
        // as null, so a later call builds a fresh one.
        if (this.olympicWaitObj == null)
            this.olympicWaitObj = NGUITools.AddChild(this.competitionTran.gameObject, Resources.Load("Prefabs/Match/OlympicWaitUI") as GameObject);
        // 等待倒计时
        if (IsInvoking("ShowOlympicWaitCountDown"))
            CancelInvoke("ShowOlympicWaitCountDown");
        // Cancelling before InvokeRepeating keeps a single one-second countdown running, however
        // often this method is called.
        InvokeRepeating("ShowOlympicWaitCountDown", 0, 1);

	    // With no time left, or with a game already running, the timer and panel are removed
	    // straight away. Callers set waitTime to 0 to use this path as a dismissal.
	    if (this.waitTime <= 0 || psd.IsInGame())
	    {
            CancelInvoke("ShowOlympicWaitCountDown");
            Destroy(this.olympicWaitObj);
	    }
	}

    /// <summary>
    /// 根据倒计时时间和剩余时间更新状态
    /// </summary>
    private void ShowOlympicWaitCountDown()
    {
		// Splits the seconds into two-digit minutes and seconds: 125 shows "02" and "05".
		UILabel fen = this.olympicWaitObj.transform.FindChild("Texture/fen").GetComponent<UILabel>();
		int f = waitTime / 60;
		fen.text = f.ToString("D2");

		UILabel miao = this.olympicWaitObj.transform.FindChild("Texture/miao").GetComponent<UILabel>();
		int m = waitTime % 60;
		miao.text = m.ToString("D2");

		// The test uses the value before the decrement, so 0 is shown as 00:00 once before the
		// timer stops, leaving waitTime at -1.
		if (waitTime-- <= 0)
		{
            CancelInvoke("ShowOlympicWaitCountDown");
		}
	}

    #endregion

    #endregion

	#region 牌局
	/// <summary>
	/// Each subscription here is undone in OnDisable. Olympic rooms get a standing sign-up handler;
	/// challenge rooms instead register a time-limited one on each RequestEnrollMatch.
	/// </summary>
	void OnEnable()
	{
		this.psd.OnDataLayerMessage += this.OnDataLayerMessage;
		LocalStorage.MatchPlayerDataChanged += OnPlayerStatusSuccess;

        TSDKWrapper tsdk = TSDKWrapper.Instance;
        if (tsdk != null)
        {
            tsdk.RegisterMessageHandler<RspSignUpInfo>(TSDKToUnity.OnNotifyMatchSignUpInfo, false, this.OnSignUpInfoSuccess);
            tsdk.RegisterMessageHandler<RspMatchInfo>(TSDKToUnity.OnNotifyMatchMatchInfo, false, this.OnMatchSessionSuccess);
            if (psd.isOlympicRoom)
				tsdk.RegisterMessageHandler<RspSignUp>(TSDKToUnity.OnNotifyMatchSignUp, false, this.OnEnrollMatchSuccess);
        }
	}
	void OnDisable()
	{
		this.psd.OnDataLayerMessage -= this.OnDataLayerMessage;
		LocalStorage.MatchPlayerDataChanged -= OnPlayerStatusSuccess;
	    // Drops the cached rank data, so OnPlayerStatusSuccess finds nothing until new data
	    // arrives.
	    LocalStorage.MatchPlayerData = null;

	    TSDKWrapper tsdk = TSDKWrapper.Instance;
	    if (tsdk != null)
	    {
            tsdk.UnRegisterMessageHandler(TSDKToUnity.OnNotifyMatchSignUpInfo);
            tsdk.UnRegisterMessageHandler(TSDKToUnity.OnNotifyMatchMatchInfo);
	        if (psd.isOlympicRoom)
                tsdk.UnRegisterMessageHandler(TSDKToUnity.OnNotifyMatchSignUp);
	    }
	}

	/// <summary>
	/// 查询报名详细信息
	/// </summary>
	private void OnSignUpInfoSuccess(int ILen, RspSignUpInfo message)
	{
	    Logger.Log("OnSignUpInfoSuccess.nResultID = {0}", message.nResultID);
		// A nonzero result leaves the previous counts in place.
		if (message.nResultID == 0)
		{
            // NGUI colour tags wrap only the two numbers, so only they are highlighted.
            this.rankTipsLabel.text = string.Format("已报名[c][ffee5b]{0}[-][/c]人，还需[c][ffee5b]{1}[-][/c]人即可开始", message.iInt32CurPlayerNum, message.iInt32LeftPlayerNum);
		}
	}

    /// <summary>
    /// Rank of the rank-data entry matched to seat 1; written only by OnPlayerStatusSuccess.
    /// </summary>
    public int resultRank { get; private set; }
    /// <summary>
	/// 查询自己的比赛状态
	/// </summary>
    private void OnPlayerStatusSuccess()
    {
        RspMatchRankData? data = LocalStorage.MatchPlayerData;
        if (data.HasValue)
        {
            if (data.Value.nResultID == 0)
            {
				PlayerDataVO[] playerDatas = this.playerDataMgr.M_PlayerData;
				for (int i = 0; i < playerDatas.Length; i++)
				{
					for (int k = 0; k < data.Value.iPlayerNum; k++)
					{
						if (data.Value.playerData[k].uUin == playerDatas[i].playerId)
						{
							if (i == 1)
							{
								resultRank = data.Value.playerData[k].iRank;
								this.scoreLabel.text = mgc.GetBeanString(data.Value.playerData[k].iTotalScore);
							}
							else
								this.mgc.beans[i].text = mgc.GetBeanString(data.Value.playerData[k].iTotalScore);
						}
					}
				}
                Logger.Log("OnPlayerStatusSuccess.nResultID = {0}, iPlayerNum = {1}", data.Value.nResultID, data.Value.iPlayerNum);
            }
        }
    }

	#endregion

    #region MatchRequest
    /// <summary>
    /// 报名参赛
    /// </summary>
    public void RequestEnrollMatch()
    {
		// Resets the local phase, then registers a one-shot handler with a 5-second limit before
		// the request goes out.
		matchStatus = MATCH_STATUS.SIGN_UP;
        TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<RspSignUp>(TSDKToUnity.OnNotifyMatchSignUp, this.OnEnrollMatchSuccess, this.OnEnrollMatchFail, 5);
        ChallengeMatchRequest.ReqJoinGame();
    }
    private void OnEnrollMatchSuccess(int ILen, RspSignUp message)
    {
        Logger.Log("OnEnrollMatchSuccess.nResultID = {0}", message.nResultID);

	    // Olympic rooms react only to result 11819, with an alert that leaves for the "XuanChang"
	    // scene; every other result is ignored here.
	    if (psd.isOlympicRoom)
	    {
	        if (message.nResultID == 11819)
	        {
	            Alert.ShowAlert(string.Format("报名失败，请退出重试。（{0}）", message.nResultID), () =>
	            {
	                psd.ExitGame();
	                Application.LoadLevel("XuanChang");
	            });
	        }
	        return;
	    }

        // 报名成功
        if (message.nResultID == 0 || message.nResultID == 11805)// 11805已报名
	    {
            // Both result codes count as enrolled, and the introduction request (not a reconnect
            // query) also starts session polling.
            this.UpdateRankUI(true);
            this.RequestMatchPlayerInfo(false);
	    }
		else
		{
            // Any other result brings back the enroll button; the bean checks below can add their
            // own message on top.
            this.UpdateRankUI(false);
		}

        if (message.nResultID == 10810 || message.nResultID == 11836)// 豆子不足
        {
            this.mgc.LessBean();
        }
        else if (message.nResultID == 10811 || message.nResultID == 11839)// 豆子太多
        {
            this.mgc.TooMuchBean();
        }
    }
    
    private void OnEnrollMatchFail()
    {
		StartCoroutine(EnrollMatchFail());
    }
    /// <summary>
    /// The timeout path defers the panel reset to the end of the frame instead of running it inside
    /// the timeout callback.
    /// </summary>
    private IEnumerator EnrollMatchFail()
    {
		yield return new WaitForEndOfFrame();
		
		// 报名失败
		// 拉取失败
		this.UpdateRankUI(false);
    }

    /// <summary>
    /// 退出比赛
    /// </summary>
    private void RequestMatchQuit()
    {
        // The quit reply reuses the RspSignUp type. On timeout the panel returns to the enrolled
        // state.
        TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<RspSignUp>(TSDKToUnity.OnNotifyMatchQuit, this.OnMatchQuitSuccess, this.OnMatchQuitFail, 5);
        ChallengeMatchRequest.ReqCancelGame();
    }
    private void OnMatchQuitSuccess(int ILen, RspSignUp message)
    {
        Logger.Log("OnMatchQuitSuccess.nResultID = {0}", message.nResultID);
        if(message.nResultID == 0)
        {
            // A confirmed quit also clears the cached player status; any other result keeps the
            // exit button.
            this.iPlayerStatus = 0;
            // 退赛成功
            this.UpdateRankUI(false);
        }else
        {
            // 退赛失败
            this.UpdateRankUI(true);
        }
    }
    private void OnMatchQuitFail()
    {
		StartCoroutine(MatchQuitFail());
    }
	IEnumerator MatchQuitFail()
	{
		yield return new WaitForEndOfFrame();
		this.UpdateRankUI(true);
	}

    /// <summary>
	/// 查询比赛详细信息（包括奖励清单，查询次数等等）
	/// </summary>
    private void RequestMatchPlayerInfo(bool isReconnectRequest, bool isForOlympicCountDown = false)
    {
        // Each call registers a fresh 5-second handler and captures its two flags for
        // OnMatchPlayerInfoSuccess. On timeout, only a reconnect query in a challenge room that is
        // not for the Olympic countdown resets the panel to unenrolled.
        TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<RspMatchIntroduction>(TSDKToUnity.OnNotifyMatchIntroduction, (x, y) => { this.OnMatchPlayerInfoSuccess(y, isReconnectRequest, isForOlympicCountDown); }, () =>
        {
            if (isReconnectRequest && psd.isChallengeRoom && !isForOlympicCountDown)
                StartCoroutine(this.EnrollMatchFail());
        }, 5);
        ChallengeMatchRequest.ReqMatchIntroduction();
    }
    
    /// <summary>
    /// Player status from the latest introduction or session reply; zeroed after a successful quit.
    /// </summary>
    public int iPlayerStatus { get; private set; }
    /// <summary>
    /// A nonzero result changes nothing. A countdown-only query may fetch the series and then
    /// stops. A reconnect query chooses between a series fetch, the reconnect view and
    /// re-enrolment. Every success that is not countdown-only then restarts polling and sets up the
    /// score label.
    /// </summary>
    private void OnMatchPlayerInfoSuccess(RspMatchIntroduction message, bool isReconnectRequest, bool isForOlympicCountDown)
    {
		Logger.Log("OnMatchPlayerInfoSuccess.nResultID = {0},iQueryMatchSessionInterval = {1}, iPlayerStatus = {2}, isReconnectRequest = {3}, isForOlympicCountDown = {4}", message.nResultID, message.iQueryMatchSessionInterval, message.iPlayerStatus, isReconnectRequest, isForOlympicCountDown);
        if (message.nResultID == 0)
        {
            this.iPlayerStatus = message.iPlayerStatus;
            
            if (isForOlympicCountDown)// 只为奥赛查询倒计时时
            {
                // 不是获胜者
                if (message.iPlayerStatus != 3)
                    this.ReqMatchSeries();
                return;
            }

            if (isReconnectRequest)
            {
                // Outside a game, any status but 3 fetches the Olympic series; ReqMatchSeries
                // itself acts only for an Olympic room still in SIGN_UP.
                if (!LocalStorage.IsInGame)// 退赛后没有请求不能更新倒计时
                {
                    // 不是获胜者
                    if (message.iPlayerStatus != 3)
                        this.ReqMatchSeries();
                }

                // 获胜者界面
                if (message.iPlayerStatus == 3 || (psd.isOlympicRoom && message.iPlayerStatus == 1))// 进重连界面
                {
                    // Status 3, or status 1 in an Olympic room, sets IsReconMatch, so the next
                    // session reply plays its sequence at once instead of queueing it. In
                    // challenge rooms, other statuses enroll again.
                    LocalStorage.IsReconMatch = true;
                }
                else if(psd.isChallengeRoom)
                    this.RequestEnrollMatch();
            }

            // 请求比赛数据接口
            if (IsInvoking("RequestMatchSession"))
                CancelInvoke("RequestMatchSession");
            // The interval arrives in milliseconds, and integer division turns it into whole
            // seconds: 3000 and 3500 both poll every 3 s. Cancelling first keeps a single poll
            // loop.
            InvokeRepeating("RequestMatchSession", 0, message.iQueryMatchSessionInterval/1000);// 开局请求比赛信息

            // 大赛豆子数显示
            this.iSecondsLimitToBuyBean = Mathf.Clamp(message.iSecondsLimitToBuyBean, 10, message.iSecondsLimitToBuyBean);
            this.scoreLabel.gameObject.SetActive(true);
            // A fresh enrolment shows the starting points and a reconnect keeps the current text.
            // Olympic rooms always reset the text and then reapply any cached total.
            if (!isReconnectRequest)
                this.scoreLabel.text = mgc.GetBeanString(message.nStartPoint);

            if (psd.isOlympicRoom)
            {
                this.scoreLabel.text = mgc.GetBeanString(message.nStartPoint);
                this.OnPlayerStatusSuccess();
            }
        }
    }

    /// <summary>
	/// 轮询比赛的当前对局信息
	/// </summary>
    private void RequestMatchSession()
    {
        // The reply arrives in OnMatchSessionSuccess through the handler registered in OnEnable.
        ChallengeMatchRequest.ReqMacthInfo();
    }
    /// <summary>
    /// Player count from the last reply with a valid session; it is the denominator of the rank
    /// banner.
    /// </summary>
    public int totalPeople { get; private set; }
    /// <summary>
    /// Set by round status 8, cleared on game start and on reconnect; JudgeNoBean opens the store
    /// only while it is true.
    /// </summary>
    public bool isNoBean { get; private set; }
    /// <summary>
    /// A valid session id marks the match as running and refreshes the round tips and the rank.
    /// iPlayerRoundStatus then decides whether the message acts now, waits in the queue for
    /// CheckMatchStatus, or only sets a flag. IsReconMatch is cleared at the end in every case, so
    /// it affects just one reply.
    /// </summary>
    private void OnMatchSessionSuccess(int ILen, RspMatchInfo message)
    {
        Logger.Log("OnMatchSessionSuccess.nResultID = {0}, iMatchSessionID = {1}, iPlayerRoundStatus = {2} , iPlayerStatus = {3}", message.nResultID, message.iMatchSessionID, message.iPlayerRoundStatus, message.iPlayerStatus);
		if (message.nResultID == 0)
		{
		    int iMatchSessionID = message.iMatchSessionID;
		    iPlayerStatus = message.iPlayerStatus;
			// A negative id with player status 0 or 1 returns the phase to SIGN_UP; other statuses
			// keep the current phase.
			if (iMatchSessionID < 0)// 正常情况下不会返回小于0的值，当报名人数不够时会出现此情况
			{
				if(message.iPlayerStatus == 0 || message.iPlayerStatus == 1)
					matchStatus = MATCH_STATUS.SIGN_UP;
			}
			else
			{
                totalPeople = message.iTotalPeople;

				matchStatus = MATCH_STATUS.IN_MATCH;
                
                string roundTips = string.Empty;
			    // Round types 0 and 2 share the preliminary text with game index and elimination
			    // score; type 1 shows the final's round and game; any other type blanks the tips.
			    if (message.iRoundType == 0 || message.iRoundType == 2)
                    roundTips = string.Format("预赛第[c][f8ea5b]{0}[-][/c]局  淘汰分为[c][f8ea5b]{1}[-][/c]", message.iGameIdx, message.iDieOutPoint);
			    else if (message.iRoundType == 1)
			    {
                    roundTips = string.Format("决赛第[c][f8ea5b]{0}[-][/c]轮 第[c][f8ea5b]{1}[-][/c]局", message.iRoundIdx, message.iGameIdx);
			    }

			    this.topTipsLabel.text = roundTips;
			    // Example: rank 12 of 48 reads "排名12/48".
			    this.bannerLabel.text = string.Format("排名{0}/{1}", message.iRank, totalPeople);

			    // Set by OnApplicationPause when the app resumes during sign-up. The first reply
			    // with a valid session calls LeaveInterrupt once and clears it.
			    if (isNeedReconnect)
			    {
			        TSDKWrapper.Instance.LeaveInterrupt();
			        isNeedReconnect = false;
			    }
			}

			// Tips and banner follow psd.IsInGame on every successful reply, including those with
			// a negative session id.
			this.topTipsLabel.gameObject.SetActive(psd.IsInGame());
			this.bannerLabel.transform.parent.gameObject.SetActive(psd.IsInGame());

			int status = message.iPlayerRoundStatus;
			switch (status)
			{
				case 0:// 新局开始-豆子不够
                    // Ignored while still signing up. After a reconnect the make-a-match sequence
                    // starts now, once the balance view is removed; otherwise the message waits in
                    // the queue.
                    if (this.matchStatus != MATCH_STATUS.SIGN_UP)
                    {
                        if (LocalStorage.IsReconMatch)
                        {
                            mgc.RemoveMatchBalance(false);
                            var mam = new MakeAmatchManager(message);
                        }
                        else
                            LocalStorage.matchInfoQueue.Enqueue(message);
                    }
					break;
				case 2:// 牌局中
                    // Player status 3 during play clears the balance view and any promotion or
                    // make-a-match view.
                    if (message.iPlayerStatus == 3)// 进重连界面，清正计时
                    {
                        mgc.RemoveMatchBalance(false);
                        GameObject promGo = GameObject.Find("PromotionRoot");
                        if (promGo != null)
                        {
                            Destroy(promGo);
                            promGo = null;
                        }
                        GameObject makeAmatchGo = GameObject.Find("MakeAmatchRoot");
                        if (makeAmatchGo != null)
                        {
                            Destroy(makeAmatchGo);
                            makeAmatchGo = null;
                        }
                    }
					break;

				case 3:// 奥赛加时赛-封洞
                    // Zeroing waitTime makes ShowOlympicWaitUI remove the wait panel.
                    if (this.psd.isOlympicRoom)
                    {
                        this.waitTime = 0;
                        this.ShowOlympicWaitUI();
                    }
                    // After a reconnect the promotion sequence starts now and replaces any
                    // existing promotion root; otherwise it is queued.
                    if (LocalStorage.IsReconMatch)
                    {
                        GameObject promGo = GameObject.Find("PromotionRoot");
                        if (promGo != null)
                        {
                            Destroy(promGo);
                            promGo = null;
                        }
                        mgc.RemoveMatchBalance(false);
                        var pm = new PromotionManager(message);
                    }
                    else
                        LocalStorage.matchInfoQueue.Enqueue(message);
					break;

				case 4:// 等待最后的同学
					// 推倒牌局慢慢播
					LocalStorage.matchInfoQueue.Enqueue(message);
					break;
				case 5:// 淘汰
					LocalStorage.matchInfoQueue.Enqueue(message);
					break;
				// Status 6 is accepted without any action.
				case 6:
					
					break;
                case 7:// 胜出
					LocalStorage.matchInfoQueue.Enqueue(message);
					break;
                case 8:// 豆子不足
				    // Only raises the flag; the store opens in JudgeNoBean after the next Balance
				    // event.
				    this.isNoBean = true;
					break;
                case 9:// 已完赛（被淘汰掉）
					LocalStorage.matchInfoQueue.Enqueue(message);
					break;

                case 11:// 比赛终止
					LocalStorage.matchInfoQueue.Enqueue(message);
					break;
				default:
					break;
			}
		}
		// 比赛场取消导致无法进入房间，此时取消报名按钮并显示正确排名
        else if(message.nResultID == 11815)// 报名取消通知
        {
            // Restores the enroll button, cancels any pending store check, closes the match store
            // and removes both between-round sequences.
            this.UpdateRankUI(false);// 退出比赛恢复UI显示

            if (IsInvoking("JudgeNoBean"))
                CancelInvoke("JudgeNoBean");
            LianDaStore.DestroyMatchStore();
            // 取消比赛动画
            GameObject maa = GameObject.Find("MakeAmatchRoot");
            if (maa != null)
            {
                Destroy(maa);
                maa = null;
            }
            GameObject prom = GameObject.Find("PromotionRoot");
            if (prom != null)
            {
                Destroy(prom);
                prom = null;
            }
        }
        LocalStorage.IsReconMatch = false;
    }

    /// <summary>
    /// 豆子不足时显示比赛商店
    /// </summary>
    private void JudgeNoBean()
    {
        // Runs 6 seconds after a Balance event. The store's limit is iSecondsLimitToBuyBean minus
        // 6 minus 3: with the default 25 that is 16, and at the floor of 10 it is 1. The 6 equals
        // the delay before this method runs.
        if (this.isNoBean)
        {
            LianDaStore.ShowMatchStore(() =>
            {
                // The first callback starts a once-per-second CheckMatchStatus loop to play queued
                // round messages; the second callback does nothing.
                InvokeRepeating("CheckMatchStatus", 0, 1);
            },
            ()=>
            {
            }
            ,(this.iSecondsLimitToBuyBean - 6 - 3));

            // Seat info stays hidden while the store is open.
            this.UpdatePersonalInfoRoots(false);
        }
    }
    private void CheckMatchStatus()
    {
        // An empty queue leaves the loop running for the next tick. If the first message has
        // status 9, it only shows a waiting prompt and polling continues, taking the following
        // message if there is one. Any other first status stops the loop.
        if (LocalStorage.matchInfoQueue.Count > 0)
        {
            TSDKMessage.RspMatchInfo matchMsg = LocalStorage.matchInfoQueue.Dequeue();

            if (matchMsg.iPlayerRoundStatus == 9)
            {
                Prompt.Show("小伙伴豆子不足，耐心等会儿哦！");
                if (LocalStorage.matchInfoQueue.Count == 0)
                    return;
                matchMsg = LocalStorage.matchInfoQueue.Dequeue();
            }
            else if (IsInvoking("CheckMatchStatus"))
                CancelInvoke("CheckMatchStatus");

            // Statuses 0, 3, 5 and 7 each build their sequence manager; any other status is
            // consumed without action.
            if (matchMsg.iPlayerRoundStatus == 0)
            {
                var mam = new MakeAmatchManager(matchMsg);
            }
            else if (matchMsg.iPlayerRoundStatus == 3)
            {
                var pm = new PromotionManager(matchMsg);
            }
            else if (matchMsg.iPlayerRoundStatus == 5)
            {
                // 淘汰
                var em = new ValviDor.Eliminate.EliminateManager(matchMsg);
            }
            else if (matchMsg.iPlayerRoundStatus == 7)
            {
                var vm = new ValviDor.Victory.VictoryManager(matchMsg);
            }
        }

    }

	/// <summary>
	/// 重连(需要重画玩家昵称，头像，米豆，游戏结束后的时间？)
	/// </summary>
	private void Reconnect()
	{
		// In game, this shows the table view, reapplies the scores and clears the bean flag, and
		// in Olympic rooms it dismisses the wait panel by zeroing waitTime. Otherwise it only
		// hides seat info.
		if(psd.IsInGame())
		{
			this.UpdateInGameUI();
			this.OnPlayerStatusSuccess();
            this.isNoBean = false;
			if(psd.isOlympicRoom)
			{
				this.waitTime = 0;
				this.ShowOlympicWaitUI();
			}
		}
		else
		{
			this.UpdatePersonalInfoRoots(false);
		}
	}
	/// <summary>
	/// 请求奥塞系列赛数据
	/// </summary>
	private void ReqMatchSeries()
	{
		// 只有奥赛
        if (this.psd.isOlympicRoom && this.matchStatus == MATCH_STATUS.SIGN_UP)
        {
            // The log below runs whether or not this fetch is made.
            VolatileProvider.FetchOlympicVolatile(() =>
			{
				// 等待还有多久
                DateTime now = Olympic.VolatileProvider.Get(LocalStorage.SeriesID).StartTime;
                // Seconds until the series StartTime, truncated toward zero: 90.7 s gives 90. A
                // start time already past gives zero or less, and the wait panel is then removed.
                TimeSpan tempSpan = now - System.DateTime.Now;
                waitTime = (int)tempSpan.TotalSeconds;
				Logger.Log("CompetitionGameUI.ReqMatchSeries.waitTime:" + waitTime);
				this.ShowOlympicWaitUI();
            });
        }
        
		Logger.Log("CompetitionGameUI.ReqMatchSeries.psd.isOlympicRoom:{0}, matchStatus:{1}", psd.isOlympicRoom, matchStatus);
	}

    /// <summary>
    /// 显示异常退出的原因
    /// </summary>
    private void ShowLogoutReason()
    {
        // Only reason 11 is handled, with an alert whose confirm leaves for the XuanChang scene;
        // other reasons show nothing.
        if (this.psd.LogoutReasonID == 11)
        {
            string text = string.Format("您报名的[ff9900]{0}[-]，由于人数太少比赛取消了，报名费退回到邮件，继续报名下一场吧！", SceneInfo.GetSceneName());
            Alert.ShowAlert(text, () =>
                    {
                        psd.ExitGame();
                        Application.LoadLevel("XuanChang");
                    }
                , null);
        }
    }
    #endregion

    #region 游戏过程
    /// <summary>
    /// 重连重置次数
    /// </summary>
	private void DelayCancelReconnectTimes()
	{
		// Runs 10 seconds after the latest exhausted reconnect, allowing three more retry prompts.
		ReconnectTimes = 0;
	}
	/// <summary>
	/// 主要是EventListener
	/// </summary>
	/// <param name="message"></param>
	private void OnDataLayerMessage(DataLayerMessage message)
	{
		switch (message)
		{
			case DataLayerMessage.PlayerInfoChanged:
				this.UpdatePlayerInfo();
                break;
			// A new game clears the bean flag, asks for one session reply at once instead of
			// waiting for the poll, and discards queued round messages from before. Cancelling
			// JudgeNoBean keeps the store from opening after play has resumed.
			case DataLayerMessage.GameStart:
			    isNoBean = false;
				UpdateInGameUI();
				RequestMatchSession();	
				StartPlayerInfoAnim();	
				if (psd.isOlympicRoom)
					ShowOlympicWaitUI();
				// 清队列
				if (LocalStorage.matchInfoQueue.Count > 0)
					LocalStorage.matchInfoQueue.Clear();
                // 防止一直不开始
                if (IsInvoking("JudgeNoBean"))
                    CancelInvoke("JudgeNoBean");
				break;
			case DataLayerMessage.FriendAndMatchRoomHandUp:
				this.ShowHandUp();
				break;
			case DataLayerMessage.FriendAndMatchRoomStandUp:
                StandUp();
					break;
			case DataLayerMessage.Balance:
                // Schedules the store check 6 seconds later; GameStart cancels it if play starts
                // first.
                this.Invoke("JudgeNoBean", 6);
				break;
			case DataLayerMessage.Reconnect:// 前置重连成功
				this.Reconnect();
				break;
			case DataLayerMessage.ReconnectMainServer:// 后置服务器重连
                // 重连
				if (this.psd.MainsvrStatus == ReconnectMainsvrStatus.eReconSuccess)
				{
					// Redraws, polls once and sends a countdown-only introduction query, then sets
					// IsReconMatch so the next session reply plays its sequence at once.
					this.Reconnect();
					this.RequestMatchSession();
					this.RequestMatchPlayerInfo(true, true);
					LocalStorage.IsReconMatch = true;// 进入重连界面
				}
				else if(this.psd.MainsvrStatus == ReconnectMainsvrStatus.inteEndRecon)// 后置重连次数耗尽
				{
				    Logger.Log("CompetitionGameUI.OnDataLayerMessage.ReconnectMainServer.LocalStorage.RoomType:{0}, LocalStorage.isNoNeedReConnect:{1}", LocalStorage.RoomType, LocalStorage.isNoNeedReConnect);
					
					if (this.psd.isOlympicRoom)
					{
						// Both branches schedule the reset 10 seconds out. Cancelling first
						// restarts that window, so the fourth failure reaches the exit alert only
						// if each failure comes within 10 s of the one before.
						if(this.IsInvoking("DelayCancelReconnectTimes"))
						{
							this.CancelInvoke("DelayCancelReconnectTimes");
							this.Invoke("DelayCancelReconnectTimes", 10);
						}
						else
							this.Invoke("DelayCancelReconnectTimes", 10);
                        // Skipped entirely when reconnect handling is suppressed; non-Olympic
                        // rooms get no alert here.
                        if (!LocalStorage.isNoNeedReConnect)
                        {
                            if (ReconnectTimes++ >= 3)
                            {
                                Alert.ShowAlert("您已退赛或游戏已结束，请退出重新报名", () =>
                                {
                                    psd.ExitGame();
                                    Application.LoadLevel("XuanChang");
                                });
                            }
                            else
                            {
                                Alert.ShowAlert("网络连接不稳定，是否继续尝试重连？", () =>
                                {
                                    psd.GameExecuteReconnectMainsvr();
                                }, () =>
                                {
                                    psd.ExitGame();
                                    Application.LoadLevel("XuanChang");
                                });
                            }
                        }
					}
                    
				}
				// For every ReconnectMainServer status, the promotion and make-a-match views and
				// the message queue are cleared.
				GameObject promGo = GameObject.Find("PromotionRoot");
                if (promGo != null)
                {
                    Destroy(promGo);
                    promGo = null;
                }
				LocalStorage.matchInfoQueue.Clear();
				GameObject makeAmatchGo = GameObject.Find("MakeAmatchRoot");
                if (makeAmatchGo != null)
                {
                    Destroy(makeAmatchGo);
                    makeAmatchGo = null;
                }
				break;
			case DataLayerMessage.LogoutReason:
				this.ShowLogoutReason();
				break;
			default:
                break;
		}
	}
    #endregion

    #region 前后台切换处理

    /// <summary>
    /// Set when the app resumes during sign-up; consumed by OnMatchSessionSuccess.
    /// </summary>
    private bool isNeedReconnect;
    /// <summary>
    /// Only match rooms act. During a running match with reconnects allowed, pausing enters
    /// interrupt mode and tears down the sequences, and resuming leaves it. Resuming during sign-up
    /// instead sets isNeedReconnect and sends a session poll plus a countdown-only introduction
    /// query.
    /// </summary>
    private void OnApplicationPause(bool isPause)
    {
        Logger.Log("CompetitionGameUI.OnApplicationPause.isPause:{0}, LocalStorage.isNoNeedReConnect:{1}, matchStatus:{2}", isPause, LocalStorage.isNoNeedReConnect, matchStatus);

        // 需要主动处理的情况
        if (psd.isMatchRoom && matchStatus != MATCH_STATUS.SIGN_UP && !LocalStorage.isNoNeedReConnect)
        {
            if (isPause)
            {
                TSDKWrapper.Instance.EnterInterrupt();

                // 清掉动画，回复豆子等
                if (mgc.IsInvoking("ShowScoreAnimation"))
                    mgc.CancelInvoke("ShowScoreAnimation");
                // A pending InitGameUI is cancelled and run immediately, not dropped.
                if (mgc.IsInvoking("InitGameUI"))
                {
                    mgc.CancelInvoke("InitGameUI");
                    mgc.InitGameUI();// 防止出现界面开局数据消失，导致显示上一局数据的bug
                }
				// 分数动画，
				DeleteScoreAni[] aniDesGos = FindObjectsOfType<DeleteScoreAni>();
				// FindObjectsOfType returns each active DeleteScoreAni, and the whole GameObject
				// of each one is destroyed.
				if (aniDesGos.Length > 0)
				{
				    for (int i = 0; i < aniDesGos.Length; i++)
				    {
				        Destroy(aniDesGos[i].gameObject);
				    }
				}
                // 造A
                GameObject maa = GameObject.Find("MakeAmatchRoot");
                if (maa != null)
                {
                    Destroy(maa);
                    maa = null;
                }
                // 奥赛淘汰
                GameObject elim = GameObject.Find("EliminateRoot");
                if (elim != null)
                {
                    Destroy(elim);
                    elim = null;
                }
                // 奥赛胜出
                GameObject vict = GameObject.Find("VictoryRoot");
                if (vict != null)
                {
                    Destroy(vict);
                    vict = null;
                }
                // 分享关闭
                MatchShare.Remove();
            }
            else
            {
                TSDKWrapper.Instance.LeaveInterrupt();
            }
            
        }
        else if (psd.isMatchRoom && matchStatus == MATCH_STATUS.SIGN_UP && !isPause)
        {
            isNeedReconnect = true;
            RequestMatchSession();
            RequestMatchPlayerInfo(true, true);
        }
    }

    #endregion
}
