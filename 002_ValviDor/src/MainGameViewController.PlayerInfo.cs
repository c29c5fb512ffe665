/*
 * Draws the game view's per-seat player panels, turn clock, status tips and end-of-hand balance
 * screens, reading table state from psd and player data from PlayerDataMgr. Local seat 1 is
 * treated as the local player throughout: its name, avatar and coins come from LocalStorage, and
 * the loops skip or special-case it. InitPersonalInfoDisplay, InitClock and InitTips look up child
 * transforms once and cache them in fields, so the Draw and Set methods must run after them. At
 * settlement InitGameUI clears the table, then ShowGameResult shows either a short win/lose effect
 * or the full balance panel. Dot animation and delayed tip resets use Unity Invoke by method name
 * string, so renaming SetTipDot or ResetTips would silently stop them.
 */
using ValviDor.Model;
using ValviDor.Model.LocalSeat;
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using TSDK;

public partial class MainGameViewController : MonoBehaviour {

    /// <summary>
    /// Rebuilds the network icon sprite name from a base name plus a numeric suffix, then records
    /// the APN and strength it was drawn from.
    /// </summary>
    void NetworkChangeNotify()
    {
        Logger.Log("NetworkChangeNotify:"+LocalStorage.CurrentApn);
        // APN 1 selects the wifi base name and any value other than 0 or 1 selects the mobile one;
        // APN 0 leaves networkSpriteName at whatever it already held.
        switch (LocalStorage.CurrentApn)
        {
              case 0:
                  break;
              case 1:
                   networkSpriteName="wifi";
                   break; 
              default:
                    networkSpriteName="mobileNetwork";
                    break;
       
        }
       StringBuilder sb=new StringBuilder();
        
        // With APN 0 the suffix is always 0, so the strength is ignored; otherwise the strength is
        // appended, e.g. wifi at strength 3 gives the sprite name "wifi3".
        if(LocalStorage.CurrentApn==0){
             sb.Append(networkSpriteName);
             sb.Append(0);  
            networkSign.normalSprite = sb.ToString();
        }else{
         sb.Append(networkSpriteName);
         sb.Append(LocalStorage.networkStrength);
        networkSign.normalSprite = sb.ToString();
    
        }
        lastApnState = LocalStorage.CurrentApn;
        lastNetworkStrength = LocalStorage.networkStrength;
    }
     

    /// <summary>
    /// Must run before any other player panel method, since it fills the nickNames, beans,
    /// avatarButtons and avatars arrays that they all index by local seat.
    /// </summary>
    private void  InitPersonalInfoDisplay()
    {
        // The order of these four Find calls fixes the local seat numbering: index 0 to 3 maps to
        // these children in turn, and index 1 is the local player's panel.
        personalInfoRoots = new Transform[] { transform.Find("youbian"), transform.Find("xiabian"), transform.Find("zuobian"), transform.Find("shangbian") };
        for (int index = 0; index != personalInfoRoots.Length; ++index)
        {
            nickNames[index] = personalInfoRoots[index].Find("Label(name)").GetComponent<UILabel>();
            beans[index] = personalInfoRoots[index].Find("Label(dou)").GetComponent<UILabel>();
            avatarButtons[index] = personalInfoRoots[index].Find("Sprite").GetComponent<UIButton>();
            avatars[index] = personalInfoRoots[index].Find("Sprite/Sprite(face)/Texture").GetComponent<UITexture>();
        }
        SetMyMoney();
        // Only the local player's avatar gets a click handler here; it opens that player's own
        // profile using the VIP flags read from LocalStorage at click time, not at init time.
        avatarButtons[1].onClick.Add(new EventDelegate(()=>{
         bool isQQVip=LocalStorage.VipStatus.Value.isQQVip;
         bool isSuperVip=LocalStorage.VipStatus.Value.isSuperVip;
         RankingPersonalInfoWrapper.Instantiate(LocalStorage.Uin, LocalStorage.NickString,LocalStorage.AvatarUrl, isQQVip, isSuperVip, LocalStorage.SQMemberStatus, PlayerType.Myself,Helper.ToTSDKPlatform(LoginManager.CurrentPlatform));
         })); 
        //头像 
        nickNames[1].text = LocalStorage.NickString;
        // Guests get the built-in guest texture instead of a remote avatar download.
        if (LoginManager.IsGuest)
        {
            avatars[1].mainTexture = guestTexture;
        }
        else
        { 
            ImageProvider.Instance.SetRemoteImage(avatars[1],LocalStorage.AvatarUrl);
        }
        // Clears the other three seats so no stale names or avatars show before the first table
        // update.
        ResetPlayerInfo();
    }

    /// <summary>
    /// Resets every seat except 1, so the local player's name, avatar and handler set up at init
    /// survive.
    /// </summary>
    private void ResetPlayerInfo()
    {
        for (int i = 0; i != personalInfoRoots.Length; ++i)
        {
            if (i != 1)
            {
                ResetPlayerInfoByID(i);
            }
        }
    }

    /// <summary>
    /// Out-of-range seat IDs are ignored rather than throwing. A reset seat has empty texts, no
    /// click handlers, the default texture, and a hidden avatar object until DrawPlayerInfo shows
    /// it again.
    /// </summary>
    public void ResetPlayerInfoByID(int localSeatID)
    { 
        if (localSeatID >= 0 && localSeatID < 4)
        {
            nickNames[localSeatID].text = string.Empty;
            beans[localSeatID].text = string.Empty; 
            avatarButtons[localSeatID].onClick.Clear();
            avatars[localSeatID].mainTexture = defaultTexture; 
            avatars[localSeatID].gameObject.SetActive (false);
        }
    }
   

    
    /// <summary>
    /// Does nothing in friend or match rooms. When not seated at a table it only clears seats, and
    /// when seated it redraws the other three seats from PlayerDataMgr.
    /// </summary>
    private void DrawPlayerInfo()
    {
        if (psd.isFriendRoom||psd.isMatchRoom)
            return;

        if (!psd.OnTable)
        {
            // If seat 1 or 3 has left, all three other seats are cleared; if only seat 0 or 2 has
            // left, just those two are cleared.
            if (psd.isUserExit[3] || psd.isUserExit[1])
            {
                ResetPlayerInfo();
            }
            else if (psd.isUserExit[2] || psd.isUserExit[0])
            {
				ResetPlayerInfoByID(0);
				ResetPlayerInfoByID(2);
            }
            return;
        }
        //玩家头像及昵称
        PlayerDataVO[] playerData = PlayerDataMgr.Instance.M_PlayerData;
      
		// The bean text is set for all four seats, including seat 1, while names, avatars and
		// click handlers are set only for the other three.
		for (int i = 0; i != 4; ++i)
		 {
			// Copies the loop index so each click lambda captures its own seat; the for-loop
			// variable itself is shared across iterations and would end at 4 when the clicks run.
			int j = i;
			if (j != 1)
			{
				nickNames[j].text = playerData[j].nickString;
                avatars[j].gameObject.SetActive(true);
				if (playerData[j].nAccountType != (uint)ENUM_ACCOUNT_TYPE.VISITOR)
				{
                   // An empty URL or the bare "/96" suffix counts as no avatar and falls back to
                   // the default texture instead of a download.
                   if (playerData[j].avatarUrl == string.Empty || playerData[j].avatarUrl == "/96")
                    {
                          avatars[j].mainTexture = defaultTexture;
                    }
                    else
                    { 
                           ImageProvider.Instance.SetRemoteImage(avatars[j],playerData[j].avatarUrl);
                      }

				}
				else
				{
				avatars[j].mainTexture = guestTexture;
				}

				// Handlers are cleared before adding so repeated redraws don't stack several
				// profile popups on one click.
				avatarButtons[j].onClick.Clear();
               avatarButtons[j].onClick.Add(new EventDelegate(() => { RankingPersonalInfoWrapper.InstantiateOtherPlayerInGame(playerData[j]); }));
			}
			beans[j].text = GetBeanString(playerData[j].money);
        }
    }
    
    /// <summary>
    /// Formats a coin count with one sign prefix and a 亿 or 万 unit. It truncates to two decimals
    /// using integer division, and a null value gives "-".
    /// </summary>
    public  string GetBeanString(long? bean)
    {
       if (!bean.HasValue)
           return "-"; 
        // A negative value is made positive and the sign is kept in pre, so both unit branches
        // work on magnitudes only.
        string pre=string.Empty; 
        if (bean.HasValue && (bean < 0))
        {
            pre="-";
          bean= -bean; 
         } 
        if (bean.Value >= 100000000)
        {
            // Integer division drops digits before the double division, e.g. 123456789 / 1000000 =
            // 123, then / 100d = 1.23, giving "1.23亿".
            double strs = bean.Value/1000000/100d;
            return pre+strs + "亿";
        }
        else if (bean.Value >= 10000)
        {
            // e.g. 56789 / 100 = 567, then / 100d = 5.67, giving "5.67万"; -56789 gives "-5.67万".
            // Values under 10000 are printed as they are.
            double strs = bean.Value/100/100d;
            return pre+strs + "万";
        }
        return pre+bean.Value+"";
     }
        
    
     
    //更新自己的豆
    private void SetMyMoney()
    {
        // In friend rooms the local bean label is left untouched.
        if(!psd.isFriendRoom)
        beans[1].text = GetBeanString(LocalStorage.Coin);
    }

    /// <summary>
    /// Caches the clock transforms and starts with the clock hidden and its shake and warning
    /// animation stopped.
    /// </summary>
    private void  InitClock()
    { 
        clockSection = transform.Find("Timer");

        clock = clockSection.Find("Timer"); 

        clockNumberLabel = clock.Find("Timer(Label)").GetComponent<UILabel>();
         
        ResetClock();
    }

    /// <summary>
    /// Rewinds the rotation tween before disabling it so the clock doesn't stay at a tilted angle.
    /// </summary>
    private void ResetClock()
    {
        clockSection.gameObject.SetActive(false);
        clock.GetComponent<TweenRotation>().ResetToBeginning();
        clock.GetComponent<TweenRotation>().enabled = false;
        clock.GetComponent<Animator>().SetBool("isTimeOver", false);
    }

    /// <summary>
    /// Runs only while the clock is visible. It drives the shake, the warning animator flag, the
    /// two-digit label and the countdown sounds from psd.TimerNum.
    /// </summary>
    private void SetClockNumber()
    {
          if (clockSection != null && clock != null && clockSection.gameObject.activeSelf)
           { 
            TweenRotation rotation = clock.GetComponent<TweenRotation>();

            // The shake runs at 5 seconds or less, including 0, while the animator warning flag at
            // the next step is only true from 1 to 5.
            if (psd.TimerNum <= 5)
            {
                rotation.enabled = true;
            }
            else
            {
                rotation.enabled = false;
                rotation.ResetToBeginning();
            }
             
            clock.GetComponent<Animator>().SetBool("isTimeOver", psd.TimerNum <= 5 && psd.TimerNum > 0);
            clockNumberLabel.text = psd.TimerNum.ToString("00");

          // Sounds fire only when the number changes, so repeated calls within the same second
          // play nothing.
          if (lastClockNumber != psd.TimerNum)
            {
                lastClockNumber = psd.TimerNum;
                // Only during the play phase on the local player's own turn: a clock sound at
                // exactly 5, then a reminder sound at each of 4, 3, 2 and 1.
                if (psd.TimerNum == 5)
                {
                     if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_GIVE && psd.whoisOnTurn == 1)
                      { 
                     GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_Clock); 
                      }
                }
                
                else  if (psd.TimerNum > 0 &&
                          psd.TimerNum < 5 &&  
                          psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_GIVE && psd.whoisOnTurn == 1)
                    {
                    GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_Remind); 
                   }
             }
        }
    }

    /// <summary>
    /// Shows the clock and places it for the active seat, or hides it. The hide checks run first,
    /// so the position logic only runs for a visible clock.
    /// </summary>
    private void DrawClock(bool forceHide = false)
    {
        // Hidden when forced, when psd reports no active clock, and during the table-search and
        // settlement statuses.
        if (forceHide || !psd.ClockActive ||psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_KONGWANG || psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_SETTLE)
        {
            clockSection.gameObject.SetActive(false);
            return;
        }
        //托管状态不显示
        if(psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_GIVE &&psd.IsTrust() &&ActiveLocalSeatId == 1)
        {
           clockSection.gameObject.SetActive(false);
           return;
        }
        // Also hidden on the local player's last automatic play and on the final turn of the hand.
        if (IsMyLastAutoOutCard()||psd.GetIsLastTurn())
        {
            clockSection.gameObject.SetActive(false);
            return;
        }    
        clockSection.gameObject.SetActive(true);
        // During the order phase, and during the local player's own beneath turn, the clock sits
        // at a fixed spot instead of beside a seat.
        if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ORDER ||
            (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH && ActiveLocalSeatId == 1))
        {
            clockSection.localPosition = new Vector3(-337, -72, 0);
        }
        else if ((psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ORDER_GETBENEATH ||
            psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH_GETBENEATH) && ActiveLocalSeatId == 1)
        {
            // When the local player is taking the beneath cards, in either phase, the clock moves
            // to a second fixed spot.
            clockSection.localPosition = new Vector3(94, 98, 0);
        }
        else if(psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_CROSS){
        //报牌时中心位置的时间有偏差，调整一个偏移量
         clockSection.localPosition = GetPlayerElementCenter(ActiveLocalSeatId) + clockOnDeskOffset[ActiveLocalSeatId]+new Vector3(0,7,0);   
        }else
        {
            // Otherwise it sits at the active seat's element center plus that seat's offset;
            // GS_CROSS adds a further 7 units upward on top of this.
            clockSection.localPosition = GetPlayerElementCenter(ActiveLocalSeatId) + clockOnDeskOffset[ActiveLocalSeatId];
        }
    } 

	/// <summary>
	/// Caches the tip labels, starts with no tip, and loads the persisted count of how many times
	/// the detail tips were auto-opened, defaulting to 0.
	/// </summary>
	void InitTips()
    {
        tipSection = transform.Find("Label(TextTip)");
        tipDotLabel = tipSection.Find("Label(dot)").GetComponent<UILabel>();
        tipTimerNumberLabel = tipSection.Find("Label(Countdown)").GetComponent<UILabel>();
        tipTimerUnitLabel = tipSection.Find("Label(CountdownLabel)");
        tipsType = TipsType.None;
        ResetTips();
        showDetailTipsNum = PlayerPrefs.GetInt("ShowDetailTipsNum",0);
    }

    /// <summary>
    /// Cancels both pending invokes as well as hiding the section, so a leftover dot timer or
    /// delayed reset can't act on a later tip.
    /// </summary>
    private void ResetTips()
    {
        tipsType = TipsType.None;
        tipSection.gameObject.SetActive(false);

        CancelInvoke("SetTipDot");
        CancelInvoke("ResetTips");
    }
    /// <summary>
    /// Chooses a tip type from the game status, then shows, hides or updates the tip. The waiting
    /// tips only show while another seat, not local seat 1, is acting.
    /// </summary>
    private void DrawTips()
    {
        if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_KONGWANG)
        {
            tipsType = psd.ClockActive ? TipsType.SearchTable : TipsType.None;
        }
        else if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ORDER_GETBENEATH)
        {
            tipsType = ActiveLocalSeatId == 1 ? TipsType.None : TipsType.SelectOpponentCard;
        }
        else if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH)
        {
            tipsType = ActiveLocalSeatId == 1 ? TipsType.None : TipsType.Beneath;
        }
        else if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_ANTIBENEATH_GETBENEATH)
        {
            tipsType = ActiveLocalSeatId == 1 ? TipsType.None : TipsType.PlayerSelectOpponentCard;
        }
        else if (psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_GIVE)
        {
            tipsType = psd.IsFailShuaiPai ? TipsType.ThrowCardFailed : TipsType.None;
        }
            else if(psd.GameStatus == HuanLeGameSo.GAME_STATUS.GS_CROSS)
        {
            tipsType = TipsType.None;
        }
        else
        {
            // Any other status keeps a ThrowCardFailed tip, so its 2-second display isn't cut
            // short, and clears every other type.
            if (tipsType != TipsType.ThrowCardFailed)
                tipsType = TipsType.None;
        }
        if (tipsType == TipsType.None)
        {
            ResetTips();
            return;
        }
        // Timers start only when the section first becomes visible; later calls only refresh the
        // text and position, and never restart the timers.
        if (!tipSection.gameObject.activeSelf)
        {
            tipSection.gameObject.SetActive(true);
            // A throw-failed tip draws the dots once and removes itself after 2 seconds, while
            // waiting tips animate their dots every 0.2 seconds until ResetTips cancels them.
            if (tipsType == TipsType.ThrowCardFailed)
            {
                Invoke("ResetTips", 2.0f);
                dots = 0;
                SetTipDot();
            }else{
            dots = 0;
            InvokeRepeating("SetTipDot", 0f, 0.2f);
           }
        }

       // Only the search-table tip shows the countdown number and unit; SetTipNumber fills that
       // number in.
       bool isTimerTip = tipsType == TipsType.SearchTable;
       tipTimerUnitLabel.gameObject.SetActive(isTimerTip);
       tipTimerNumberLabel.gameObject.SetActive(isTimerTip);

       UILabel label = tipSection.GetComponent<UILabel>();
       tipSection.localPosition = Vector3.zero;
       switch (tipsType)
       {
            case TipsType.SearchTable:
            label.text = "正在为您寻找玩伴";
             // The text switches when seats 1 and 3 have raised hands and are present while seats
             // 0 and 2 are both marked as exited.
             if (psd.isHandUp[1] && psd.isHandUp[3] && !psd.isUserExit[1] && !psd.isUserExit[3] && psd.isUserExit[0] && psd.isUserExit[2])
                {
                    label.text = "正在努力寻找对手";
                }
                tipSection.localPosition = new Vector3(-60, 0, 0);
                break;
                case TipsType.SelectOpponentCard:
                label.text = "正等待庄家扣底"; 
                break;
                case TipsType.Beneath:
                label.text = "正等待玩家炒底";
                break;
                case TipsType.PlayerSelectOpponentCard:
                label.text = "正等待玩家扣底";
                break;
                case TipsType.ThrowCardFailed:
                label.text = "甩牌失败，强制出小";
                tipSection.localPosition = new Vector3(0, 100, 0);
                break;
        }

    }

    /// <summary>
    /// Copies the timer into the countdown label in two-digit form, only while the search-table tip
    /// is active.
    /// </summary>
    private void SetTipNumber()
    {
        if (tipsType == TipsType.SearchTable)
        {
            tipTimerNumberLabel.text = psd.TimerNum.ToString("00");
        }
    }

    /// <summary>
    /// Draws the current dot count, then advances it modulo 4, so repeated calls cycle through "",
    /// ".", "..", "...".
    /// </summary>
    private void SetTipDot()
    {
        tipDotLabel.text = new String('.', dots);
        dots++;
        dots %= 4;
    }


    #region Balance
    public bool displayingBalance { get; private set; }

    /// <summary>
    /// Plays the beneath sound only when the beneath multiplier is positive. The voice comes from
    /// seat 1's gender via GetFilePathByGender(1).
    /// </summary>
    private void PlayChaoDiSound()
    {
        TSoundKindType eSoundKind;
        TSoundType eSoundType;
         
        eSoundKind = GetFilePathByGender(1);

        if (psd.ResultMultyOfBeneathScore > 0)
        {
            // The other side's banker picks the player sounds and our side's banker picks the
            // teammate sounds; a positive BeneathScore picks the first variant of each, and zero
            // or less picks the variant ending in 2.
            if (!LocalSeatHelper.IsOurSide(psd.whoPreviousBanker))
            {
                eSoundType = psd.BeneathScore > 0 ? TSoundType.kGameSound_PlayerChaoBeneath : TSoundType.kGameSound_PlayerChaoBeneath2;
            }
            else
            {
                eSoundType = psd.BeneathScore > 0 ? TSoundType.kGameSound_TeammateChaoBeneath : TSoundType.kGameSound_TeammateChaoBeneath2;
            }
            GameTools.PlaySound(eSoundKind, eSoundType);
        }
    }

    //0:游戏结算开始时初始化操作
    public void InitGameUI()
    { 
        // Popups are kept when the small balance will follow, so only the full balance screen
        // clears them.
        if (!IsSmallBalance())
        {
            RemoveAllPopups();
        }
        DrawPlayerInfo();
        SetBigSpriteVisible(false);
        ClearOutCards();
    }

    //显示结算分数增减的动画
    private void ShowScoreAnimation()
    {
        // Spawns one score popup per seat at that seat's center plus its balance offset, then one
        // result effect chosen from ResultTotal.
        GameObject addPrefab = Resources.Load<GameObject>("Prefabs/Prefabs_effects/AddMoney");
        GameObject deletePrefab = Resources.Load<GameObject>("Prefabs/Prefabs_effects/DeleteMoney");
        for (int i = 0; i < 4; ++i)
        {
            int score = psd.GetResultScoreOrMoneyByLocalSeatID(i);
            //比赛场只显示分数
            if (psd.isMatchRoom)
                score = psd.MatchScore[i];
            // Only a strictly positive score uses the add prefab; zero and negative scores both
            // use the delete prefab.
            GameObject scoreObject = NGUITools.AddChild(gameObject, score > 0 ? addPrefab : deletePrefab);
            UISprite scoreSprite = scoreObject.GetComponentInChildren<UISprite>();
            //修仙房
            if (InXiuXianRoom())
            {
                scoreSprite.enabled = false;
                scoreObject.GetComponentInChildren<UILabel>().text = score > 0 ? "+" + score + "积分" : score.ToString() + "积分";
            }
            else
            {
                scoreSprite.enabled = true;
                scoreObject.GetComponentInChildren<UILabel>().text = score > 0 ? "+" + score : score.ToString();
            }

            // Friend and match rooms swap the icon sprite and resize it to its native size.
            if (psd.isFriendRoom || psd.isMatchRoom)
            {
                scoreSprite.spriteName = psd.isFriendRoom ? "piaodou_zhanji" : "score_icon";
                scoreSprite.MakePixelPerfect();
            }
            scoreObject.transform.localPosition = GetPlayerElementCenter(i) + balanceScoreAnimationOffset[i];

            // A settle reason of 2 turns on the extra win-bean child, and for a losing seat also
            // the bankruptcy icon; each is turned on only if that child exists in the spawned
            // prefab.
            if (psd.SettleReason[i] == 2)
            {
                Transform wbeanTransform = scoreObject.transform.Find("AddMoney/WinBeanCount");
                if (wbeanTransform != null)
                {
                    wbeanTransform.gameObject.SetActive(true);
                }
            }
            bool win = psd.IsWinner(i);
            if (!win && psd.SettleReason[i] == 2)
            {
                Transform deleteLeftBeanIcon = scoreObject.transform.Find("DeleteMoney/bankruptcyIcon");
                if (deleteLeftBeanIcon != null)
                {
                    deleteLeftBeanIcon.gameObject.SetActive(true);
                }
            }   
        }
        
        Vector3 xiaoGuangOffset = new Vector3(0, -77, 0);
        // ResultTotal 0 picks the first effect, 1-39 the second, 40-79 the third and 80-119 the
        // fourth; 120 or more, or a negative total, spawns no effect.
        if (psd.ResultTotal == 0)
        {
            GameObject daguangObject = Resources.Load<GameObject>("eff_UI/6_xiaoguang/6_daguang");
            NGUITools.AddChild(gameObject, daguangObject).transform.localPosition = xiaoGuangOffset;
        }
        else if (psd.ResultTotal > 0 && psd.ResultTotal < 40)
        {
            GameObject xiaoguangObject = Resources.Load<GameObject>("eff_UI/6_xiaoguang/6_xiaoguang");
            NGUITools.AddChild(gameObject, xiaoguangObject).transform.localPosition = xiaoGuangOffset;
        }
        else if (psd.ResultTotal >= 40 && psd.ResultTotal < 80)
        {
            GameObject zhuangObject = Resources.Load<GameObject>("eff_UI/7_zhuangjiaxianjia/7_zhuangjia");
            NGUITools.AddChild(gameObject, zhuangObject).transform.localPosition = xiaoGuangOffset;
        }
        else if (psd.ResultTotal >= 80 && psd.ResultTotal < 120)
        {
            GameObject xianObject = Resources.Load<GameObject>("eff_UI/7_zhuangjiaxianjia/7_xianjiajia");
            NGUITools.AddChild(gameObject, xianObject).transform.localPosition = xiaoGuangOffset;
        }
    }

    /// <summary>
    /// A small balance happens only in a LianDa room while the level hasn't been reached and no
    /// other player escaped.
    /// </summary>
    private bool IsSmallBalance()
    {
        return InLianDaRoom() && !psd.IsReachLianDaLever&&!psd.OtherEscaped;
    }


    /// <summary>
    /// Hides the multiplier section and the shown beneath cards before picking the small or big
    /// balance display.
    /// </summary>
    private void ShowGameResult()
    {
        balanceMultipleSection.gameObject.SetActive(false);
        isShowBeneathCards = false;
        ClearShowBeneathCards(); 
        if (IsSmallBalance())
        {
            DisplaySmallBalance();
        }
        else
        {
            DisplayBigBalance();
        }

    }

    /// <summary>
    /// Builds the full balance panel. It picks the prefab, fills level gain, scores, names, banker
    /// icon and level cards, then wires the buttons. Match rooms with isNoBean return early, after
    /// cancelling any pending RemoveGameResultAndCheckMatchStatus, and build no panel.
    /// </summary>
    private void DisplayBigBalance()
    {
        Logger.Log("gamebalance begin");
        RemoveAllPopups();
        bool win = psd.IsWinner(1);
        GameObject balancePrefab = win ? Resources.Load<GameObject>("Prefabs/Prefabs_effects/GameWin") : Resources.Load<GameObject>("Prefabs/Prefabs_effects/GameLose");
        //比赛场结算
        if (psd.isMatchRoom||psd.isOlympicRoom)
        {
             // In match or Olympic rooms, isNoBean on CompetitionGameUI skips the whole panel.
             if (GetComponent<CompetitionGameUI>().isNoBean)
               {
                if (IsInvoking("RemoveGameResultAndCheckMatchStatus"))
                    CancelInvoke("RemoveGameResultAndCheckMatchStatus");
                return;
               }
            //这里为了不改变结算界面，文件名用胜败区分，实际页面上高亮是NO.2，NO.3
            balancePrefab = win ?  Resources.Load<GameObject>("Prefabs/Prefabs_effects/MatchGameWin") :   Resources.Load<GameObject>("Prefabs/Prefabs_effects/MatchGameLose");
        }
        if (balancePrefab != null)
        {
            gameBalancePanel = NGUITools.AddChild(transform.gameObject, balancePrefab);
            if (gameBalancePanel == null)
                return;
        }
        TSoundType gameSoundType = win ? TSoundType.kGameSound_Win : TSoundType.kGameSound_Lose;
        GameTools.PlaySound( TSoundKindType.kSoundKind_Game,gameSoundType);
        // Win-only elements: level-gain badge, clear effect sprite, exceed-percent section, and
        // share elements outside match rooms.
        if (win)
        {
            UILabel progressLabel = gameBalancePanel.transform.Find("shengji/shengjiLabel").GetComponent<UILabel>();
            progressLabel.gameObject.transform.parent.gameObject.SetActive(false);
            UISprite xiaoGuangSprite = gameBalancePanel.transform.Find("tiaofuSprite/xiaoGuang").GetComponent<UISprite>();
            // The clear sprite shows only when our side was banker and the other side scored under
            // 40: "daguang" for 0, "xiaoguang" for 1-39.
            if (LocalSeatHelper.IsOurSide(psd.whoPreviousBanker) && psd.ResultTotal < 40)
            {
                xiaoGuangSprite.spriteName = psd.ResultTotal == 0 ? "daguang" : "xiaoguang";
            }
            else
            {
                xiaoGuangSprite.gameObject.SetActive(false);
            }
            // Level gain: as banker side, 0 gives 3, 1-39 gives 2, and anything else gives 1.
            // Otherwise it is (total - 120) / 40 + 1 from 120 up, e.g. 200 gives 80/40 + 1 = 3,
            // and it stays 0 below 120.
            int level = 0;
            if (LocalSeatHelper.IsOurSide(psd.whoPreviousBanker))
            {
                if (psd.ResultTotal == 0) { level = 3; }
                else if (psd.ResultTotal > 0 && psd.ResultTotal < 40) { level = 2; }
                else { level = 1; }
            }
            else
            {
                if (psd.ResultTotal >= 120)
                {
                    level = (psd.ResultTotal - 120) / 40 + 1;
                }


            }
            // Level 0 hides the badge, overriding the earlier hide/show of the same parent object.
            progressLabel.transform.parent.gameObject.SetActive(level != 0);
            progressLabel.text = "升" + level + "级";

            // The exceed section appears from 50 percent; exactly 99 switches to the lit flag, and
            // a progress coroutine runs while the section is shown.
            if (psd.PlayerExceedPercent >= 50)
            {
                Transform exceedSection = gameBalancePanel.transform.Find("Exceed Section");
                exceedSection.gameObject.SetActive(true);
                if (psd.PlayerExceedPercent == 99)
                {
                    exceedSection.Find("Flag").GetComponent<UISprite>().spriteName = "flag_light";
                }
                exceedSection.Find("Description").GetComponent<UILabel>().text = "好棒，今日对局数超越" + psd.PlayerExceedPercent + "%玩家，继续加油！";
                StartCoroutine("ProgressAnimation");
            }

            if(!psd.isMatchRoom)
               {
                  ShowShareElements();
               }
        }   
         

        //显示底部信息
        UILabel dt = gameBalancePanel.transform.Find("tiaofuSprite/ScoreLabel").GetComponent<UILabel>();
        dt.text = psd.ResultTotal.ToString();

        Logger.Log("结算：倍数" + psd.ResultMultyOfBeneathScore + " 底分" + psd.BeneathScore + " 当前" + psd.TotalScore);
        //显示伐分信息
        bool xiuXian=InXiuXianRoom();
        gameBalancePanel.transform.Find("tiaofuSprite/piaofen").GetComponent<UISprite>().enabled = !xiuXian;
        UILabel moneyScoreObject = gameBalancePanel.transform.Find("tiaofuSprite/money_scoreLabel").GetComponent<UILabel>();
        int moneyOrScore = psd.GetResultScoreOrMoneyByLocalSeatID(1);
        // Non-negative amounts get "+ " and negative ones "- " with the absolute value, e.g. -300
        // gives "- 300".
        string moneyScoreString = moneyOrScore >= 0 ? "+ " + moneyOrScore :
            "- " + Math.Abs(moneyOrScore);
        //修仙
        if(xiuXian)moneyScoreString+="积分";
        // Friend rooms replace the coin icon with a different sprite at a fixed 54 by 68 size.
        if (psd.isFriendRoom)
        {
            gameBalancePanel.transform.FindChild("tiaofuSprite/piaofen").GetComponent<UISprite>().spriteName = "piaodou_zhanji";
            gameBalancePanel.transform.FindChild("tiaofuSprite/piaofen").GetComponent<UISprite>().SetDimensions(54, 68);
        }
        moneyScoreObject.text = moneyScoreString; 
       
        //比赛场
        if (psd.isMatchRoom)
        {
           UILabel resultRank=gameBalancePanel.transform.Find("tiaofuSprite/ScoreLabel").GetComponent<UILabel>();
           resultRank.text = "名次：" + GetComponent<CompetitionGameUI>().resultRank +"/"+GetComponent<CompetitionGameUI>().totalPeople;
		 UILabel matchMoneyScoreObject = gameBalancePanel.transform.Find("tiaofuSprite/matchScoreLabel").GetComponent<UILabel>();
		  matchMoneyScoreObject.text = psd.MatchScore[1] >= 0 ? "+ " + psd.MatchScore[1].ToString() : "- "+Math.Abs(psd.MatchScore[1]).ToString();
		  UILabel costBeanLabel = gameBalancePanel.transform.Find("costBean").GetComponent<UILabel>();
		  costBeanLabel.text = "本次消耗" + psd.MatchTicket + "豆";
	    }

		if (psd.isOlympicRoom)
		{
           	UILabel costBeanLabel = gameBalancePanel.transform.Find("costBean").GetComponent<UILabel>();
			costBeanLabel.gameObject.SetActive(false);
			gameBalancePanel.transform.Find("tiaofuSprite/matchScoreLabel").gameObject.SetActive(false);
			gameBalancePanel.transform.Find("tiaofuSprite/money_scoreLabel").gameObject.SetActive(false);
			gameBalancePanel.transform.Find("tiaofuSprite/scoreIcon").gameObject.SetActive(false);
			gameBalancePanel.transform.Find("tiaofuSprite/piaofen").gameObject.SetActive(false);
			gameBalancePanel.transform.Find("tiaofuSprite/OlypicmatchScoreLabel").gameObject.SetActive(true);
            gameBalancePanel.transform.Find("tiaofuSprite/OlypicscoreIcon").gameObject.SetActive(true);
		    UILabel resultRank=gameBalancePanel.transform.Find("tiaofuSprite/ScoreLabel").GetComponent<UILabel>();
            resultRank.text="名次："+ GetComponent<CompetitionGameUI>().resultRank +"/"+GetComponent<CompetitionGameUI>().totalPeople;
            UILabel OlypicmatchMoneyScoreObject =gameBalancePanel.transform.Find("tiaofuSprite/OlypicmatchScoreLabel").GetComponent<UILabel>();
			OlypicmatchMoneyScoreObject.text = psd.MatchScore[1] >= 0 ? "+ " + psd.MatchScore[1].ToString() : "- "+Math.Abs(psd.MatchScore[1]).ToString();
		 }
        //显示玩家头像及名字
        PlayerDataVO[] playerData = PlayerDataMgr.Instance.M_PlayerData;
          // Name labels are grouped in the prefab by side: seats 0 and 2 under one parent, seats 1
          // and 3 under the other.
          UILabel[] playerNickNames = new UILabel[]{  
            gameBalancePanel.transform.Find("wenzi0_2/LabelName0").GetComponent<UILabel>(),  
            gameBalancePanel.transform.Find("wenzi1_3/LabelName1").GetComponent<UILabel>(),
            gameBalancePanel.transform.Find("wenzi0_2/LabelName2").GetComponent<UILabel>(),
            gameBalancePanel.transform.Find("wenzi1_3/LabelName3").GetComponent<UILabel>()};
        for (int i = 0; i < 4; ++i)
        {
             playerNickNames[i].text = playerData[i].nickString;  
        }
        // The gradient highlights the banker side's names and level label, with seats 1 and 3
        // being our side.
        bool whoPreviousBankerOfOurSide = LocalSeatHelper.IsOurSide(psd.whoPreviousBanker);
        Transform zhuang = gameBalancePanel.transform.Find("Zhuang");
        playerNickNames[1].applyGradient = playerNickNames[3].applyGradient = whoPreviousBankerOfOurSide;
        playerNickNames[0].applyGradient = playerNickNames[2].applyGradient = !whoPreviousBankerOfOurSide;
        // A banker seat outside balanceBankerIconPosition throws; it is logged and the icon is
        // still shown at its current position.
        try
        {
            zhuang.localPosition = balanceBankerIconPosition[psd.whoPreviousBanker];
        }
        catch (Exception e)
        {
            Logger.Log("DisplayBigBalance Exception:" + e.Message);
        }
        zhuang.gameObject.SetActive(true);
        //级牌
        UILabel ourSideLevelLabel = gameBalancePanel.transform.Find("wenzi1_3/Level").GetComponent<UILabel>();
        UILabel otherSideLevelLabel = gameBalancePanel.transform.Find("wenzi0_2/Level").GetComponent<UILabel>();
        ourSideLevelLabel.text = NumberToCard(psd.OurLastLevel);
        ourSideLevelLabel.applyGradient = whoPreviousBankerOfOurSide;
        otherSideLevelLabel.text = NumberToCard(psd.OtherLastLevel);
        otherSideLevelLabel.applyGradient = !whoPreviousBankerOfOurSide;
        //4个特效
        Invoke("BalanceAnimation", 2f);
        // Wires continue and back, then the arrow button opens the result detail view.
        SetBalanceContinueButtonEvent();
        SetBalanceBackButtonEvent();
        gameBalancePanel.transform.Find("Arrow Section").GetComponent<UIButton>().onClick.Add(new EventDelegate(ShowResultDetail));
        if (InLianDaRoom() && psd.OtherEscaped)
        {
            psd.OtherEscaped = false;
            psd.EscapeAwardOtherCoin = 0;

            if (psd.EscapeAwardOtherCoin > 0)
            {
                PlayerDataVO playerVO = PlayerDataMgr.Instance.GetPlayerBySeadId(psd.WhoIsEscape);
                string palayerName =null;
                if (playerVO != null)
                {
                    palayerName = playerVO.nickString;
                }
                Logger.Log(palayerName + "palyer leav,give you " + psd.EscapeAwardOtherCoin + "coins");
                 ShowTopTips(palayerName+"玩家离开，补偿您" + psd.EscapeAwardOtherCoin + "欢乐豆");
            }
        }

        //针对新手，前3次结算里自动打开详细提示
        if (showDetailTipsNum < 3)
        {
            // The detail tips open automatically on only the first three big balances; the
            // incremented count is saved to PlayerPrefs so it persists across sessions.
            gameBalancePanel.transform.FindChild("resultDetailTips").gameObject.SetActive(true);
            PlayerPrefs.SetInt("ShowDetailTipsNum", ++showDetailTipsNum);
        }
    }

    /// <summary>
    /// For a LianDa hand without level-up, spawns a win or lose effect prefab and hands it to the
    /// Destroy_LianRes coroutine, without building the big panel.
    /// </summary>
    private void DisplaySmallBalance()
    {
        bool win = psd.IsWinner(1);
        if (win)
        {
            GameObject wingGo = (GameObject)Resources.Load("Prefabs/Game/shengli");
            GameObject go = NGUITools.AddChild(gameObject, wingGo); 
            StartCoroutine(Destroy_LianRes(go));
        }
        else
        {

            UIRoot m_UIRoot = UIRoot.FindObjectOfType<UIRoot>();
            GameObject lostPrefab = (GameObject)Resources.Load("Prefabs/Game/shibai");
            GameObject go = NGUITools.AddChild(gameObject, lostPrefab);
            StartCoroutine(Destroy_LianRes(go));

        }

        Logger.Log("isLianDaChang() clearTextTipInfo setLianDaResult");

    }

    #endregion
}
