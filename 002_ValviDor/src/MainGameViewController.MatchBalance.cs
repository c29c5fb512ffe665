/*
 * Drives the end-of-hand result panel held in gameBalancePanel: it animates level scores, places
 * the banker marker, fills a per-seat detail view, and wires the continue, exit and share buttons.
 * ContinueButtonEvent and the exit delegate share the same teardown: clear displayingBalance,
 * cancel BalanceAnimation, stop ProgressAnimation, destroy the panel and null the field, so later
 * code must test gameBalancePanel for null. RemoveMatchBalance cancels pending invokes before
 * tearing down, so a scheduled result display or status check cannot fire after the panel is gone.
 * The file also shows broke-shop prompts, friend-room tips, and a repeating announcer for
 * registered matches in psd.matchTipsList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ValviDor.Model;
using ValviDor.Model.LocalSeat;
using ValviDor;

//主界面UI逻辑处理
public partial class MainGameViewController : MonoBehaviour {

  //---------------------------------------private-----------------------------
  private enum TipsType
  {
    None = 0,
    SearchTable,
    SelectOpponentCard,
    Beneath,
    PlayerSelectOpponentCard,
    ThrowCardFailed
  }

  private enum CardStatus{    
    NORMAL = 0,
    TRUMP = 1,
    DEALED = 2    
  }

  //清除对战结算页面and结构处理
  public void RemoveMatchBalance(bool isHideAvatars = true) {
    // Invoke and CancelInvoke work on method names as strings, so renaming any of these methods
    // silently breaks the cancel.
    if (IsInvoking("ShowGameResult")) {
      CancelInvoke("ShowGameResult");
    }
    if (IsInvoking("RemoveGameResultAndCheckMatchStatus")) {
      CancelInvoke("RemoveGameResultAndCheckMatchStatus");
    }
    if (IsInvoking("CheckMatchStatus")) {
      CancelInvoke("CheckMatchStatus");
    }
    // The continue path runs only when a panel exists; it also restarts or continues the game, so
    // with no panel this method only cancels timers and optionally hides avatars.
    if (gameBalancePanel != null) {
      ContinueButtonEvent();
    }
    if (isHideAvatars) {
      GetComponent<CompetitionGameUI>().UpdatePersonalInfoRoots(false);
    }
  }
  
  //2秒后销毁GameBalancePanel及时清理到结算界面时不到两秒选择继续选择的操作
  public IEnumerator Destroy_LianRes(GameObject go)
  {
    // After two seconds the panel is destroyed; if beans ran short during continue selection, the
    // store opens and its callback quits continuous buying for the local seat.
    yield return new WaitForSeconds(2f);
    displayingBalance = false;
    Destroy(go);
    if (psd.ContinueSelCionBeansLack)
    {
      LianDaStore.ShowLianDaStore(delegate
      {
        psd.GameExecuteQuitContinousBuy(PlayerDataMgr.Instance.PlayerMe.seatId);
      });
    }
    // Cleared whether or not it was set, so the store is offered at most once per call.
    psd.ContinueSelCionBeansLack = false;
  }
  /// <summary>
  ///动态增加赢取分数的值，用于显示结算动画
  /// </summary>
  IEnumerator ProgressAnimation()
  {
    Transform exceedSection = gameBalancePanel.transform.Find("Exceed Section");
    // The bound is inclusive: a PlayerExceedPercent of 50 draws 51 steps (0 to 50), about 1.02
    // seconds at 0.02 s each, with the bar going from 0.0 to 0.5.
    for (int i = 0; i <= psd.PlayerExceedPercent; i++)
    {
      exceedSection.Find("Progress Bar").GetComponent<UIProgressBar>().value = i / 100.0f;
      exceedSection.Find("Progress Bar/Thumb/Progress").GetComponent<UILabel>().text = (i.ToString());
      yield return new WaitForSeconds(0.02f);// 等待0.02s
    }
  }

  //结算本盘积分升级动画
  private void BalanceAnimation() {

    bool youWin = psd.IsWinner(1); //结算界面动画播放时经常在LevelScoreTips取不到buwei1队分值

    if (null == gameBalancePanel || null == psd){
      return;
    }

    Transform score_tens = gameBalancePanel.transform.Find("wenzi1_3/Level");
    Transform score_units = gameBalancePanel.transform.Find("wenzi0_2/Level");

    // Our side's last-to-current level tweens on the wenzi1_3 label and the other side's on the
    // wenzi0_2 label.
    score_tens.GetComponent<TweenNumber>().fromToValue(psd.OurLastLevel, psd.OurLevel,1f);
    score_units.GetComponent<TweenNumber>().fromToValue(psd.OtherLastLevel, psd.OtherLevel,1f);

    // IsWinner(1) picks which side glows: when true the wenzi1_3 level and names 1 and 3 get the
    // gradient, otherwise the wenzi0_2 ones.
    score_tens.GetComponent<UILabel>().applyGradient = youWin;
    score_units.GetComponent<UILabel>().applyGradient = !youWin;

    // whoIsBanker indexes balanceBankerIconPosition and builds the "Player N" node name; values of
    // 4 or more skip this block, and the try logs lookup failures so the name gradients below
    // still get set.
    if (psd.whoIsBanker < 4) {  //该判断避免播放到一半改变了psd的值, 崩在数据访问越界
      try {
        //通关时缩回大丑，加上检查空对象避免无法继续
        Transform bankerIcon = gameBalancePanel.transform.FindChild("Result Detail(Clone)");
        if (bankerIcon != null) {
          // The banker marker sits 70 units left of that seat's row, the same offset
          // ShowResultDetail uses.
          bankerIcon.FindChild("Banker").localPosition = bankerIcon.FindChild("Player " + psd.whoIsBanker).localPosition 
                                                       + new Vector3(-70, 0);
        }
        gameBalancePanel.transform.Find("Zhuang").localPosition = balanceBankerIconPosition[psd.whoIsBanker];
      }
      catch (Exception e) {
        Logger.Log("BalanceAnimation Exception:" + e.Message);
      }
    }

    // Seats 0 and 2 are under wenzi0_2 and seats 1 and 3 under wenzi1_3, so seats of equal parity
    // share a side.
    UILabel[] nickLabels = new UILabel[] {gameBalancePanel.transform.Find("wenzi0_2/LabelName0").GetComponent<UILabel>(),
                                          gameBalancePanel.transform.Find("wenzi1_3/LabelName1").GetComponent<UILabel>(),
                                          gameBalancePanel.transform.Find("wenzi0_2/LabelName2").GetComponent<UILabel>(),
                                          gameBalancePanel.transform.Find("wenzi1_3/LabelName3").GetComponent<UILabel>()};
    nickLabels[0].applyGradient = nickLabels[2].applyGradient = !youWin;
    nickLabels[1].applyGradient = nickLabels[3].applyGradient = youWin;
  }

  private void SetBalanceContinueButtonEvent() {
    // onClick.Add appends, so each call adds another ContinueButtonEvent handler to the button.
    gameBalancePanel.transform.Find("jixuBtn").GetComponent<UIButton>().onClick.Add(new EventDelegate(ContinueButtonEvent));
  }

  //处理继续按钮点击事件
  private void ContinueButtonEvent() {
    displayingBalance = false;
    CancelInvoke("BalanceAnimation");
    // StopCoroutine with a string only stops a coroutine that was started by that same name
    // string.
    StopCoroutine("ProgressAnimation");
    Destroy(gameBalancePanel);
    gameBalancePanel = null;
    Resources.UnloadUnusedAssets();

    //PC临时友谊约局处理
    if (psd.OnTable) {
      StartOrContinue(false);
      DrawScoreBoard(false);
    }
    else {
      string str = null;
      // Each listed scene id has its own restart message; any other id gets the generic "searching
      // for partners" text.
      switch (LocalStorage.SceneId) {
        case 10243: {
          str = "有玩家离开，重新从2开始打";
          break;
        }
        case 11243: {
          str = "有玩家离开，重新从5开始打";
          break;
        }
        case 12243: {
          str = "有玩家离开，重新从8开始打";
          break;
        }
        case 13243: {
          str = "有玩家离开，重新从J开始打";
          break;
        }
        default: {
          str = "有人离开游戏了，重新开始为您寻找玩伴！";
          break;
        }
      }

      // Match rooms skip the prompt but still run the leave handling.
      if (!psd.isMatchRoom) {
        Prompt.Show(str, Prompt.PromptPosition.UP, false);
      }
      OnPlayerLeaveTable(false);

      //自动开始/ 或者发送继续请求
      if (psd.isFriendRoom) {
        GetComponent<FriendGameUI>().FriendRoomCloseBalance();
      }
      else if (!psd.isUserExit[Seat.McLeft] && !psd.isUserExit[Seat.MyRight]) {
        StartOrContinue(false);  //没有人离开，开启发送开始请求按钮，监听准备返回继续请求
      }
      else {
        StartOrContinue(true);  //有玩家离开 自动转入广播监听等待中
      }
    }
  }

  private void SetBalanceBackButtonEvent() {
    // Same teardown as ContinueButtonEvent, but then the menu and buttons are redrawn instead of
    // starting the next game; a seated player only gets the start button back.
    gameBalancePanel.transform.Find("tuichuButton").GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate {
      displayingBalance = false;
      CancelInvoke("BalanceAnimation");
      StopCoroutine("ProgressAnimation");
      Destroy(gameBalancePanel);
      gameBalancePanel = null;
      Resources.UnloadUnusedAssets();
      DrawScrollMenu();
      DrawOtherButtons();
      if (psd.OnTable) {
        startButton.gameObject.SetActive(true);
      }
      else {
        OnPlayerLeaveTable(true);
      }
      if (psd.isFriendRoom) {
        GetComponent<FriendGameUI>().FriendRoomCloseBalance();
      }
    }));
  }

  // 绘制小结算面板
  private void ShowResultDetail() {
    // The main arrow is hidden while the detail view is open; the detail's own arrow destroys it
    // and shows the main arrow again, so the two toggle.
    gameBalancePanel.transform.Find("Arrow Section").gameObject.SetActive(false);
    GameObject resultDetailUi = Resources.Load<GameObject>("Prefabs/Game/Result Detail");
    Transform resultDetail = NGUITools.AddChild(gameBalancePanel, resultDetailUi).transform;
    resultDetail.localPosition = new Vector3(212, -111);
    resultDetail.Find("Arrow Section").GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate {
      Destroy(resultDetail.gameObject);
      gameBalancePanel.transform.Find("Arrow Section").gameObject.SetActive(true);
    }));
    resultDetail.Find("Score").GetComponent<UILabel>().text = psd.ResultTotal.ToString();
    resultDetail.Find("Level Score Range").GetComponent<UILabel>().text = psd.ScoreRangeStart + "-" + psd.ScoreRangeEnd;
    // Both base labels show the same GameBaseNumber.
    resultDetail.Find("Score Base 1").GetComponent<UILabel>().text = resultDetail.Find("Score Base 2").GetComponent<UILabel>().text = psd.GameBaseNumber.ToString();
    resultDetail.Find("Bottom Score").GetComponent<UILabel>().text = psd.ScoreBaseNumber.ToString();
    resultDetail.Find("Multiple").GetComponent<UILabel>().text = lastMultiple.ToString();
    // While BalanceAnimation is still pending, the marker uses whoPreviousBanker, because
    // whoIsBanker may already hold the next hand's banker.
    int beforeBanker = IsInvoking("BalanceAnimation") ? psd.whoPreviousBanker : psd.whoIsBanker;
    // Local seats 0 to 3, with nicknames read from M_PlayerData by the same index.
    for (int i = 0; i != 4; ++i) {
      Transform current = resultDetail.Find("Player " + i);
      UILabel nick = current.Find("Nick").GetComponent<UILabel>();
      UILabel result = current.Find("Result").GetComponent<UILabel>();
      UILabel reason = current.Find("Reason").GetComponent<UILabel>();

      bool isWin = psd.IsWinner(i);
      nick.applyGradient = result.applyGradient = reason.applyGradient = isWin;
      // Losing rows lose the gradient and turn flat grey (126,126,126).
      if (!isWin)
        nick.color = result.color = reason.color = new Color32(126, 126, 126, 255);
      nick.text = PlayerDataMgr.Instance.M_PlayerData[i].nickString;
      if (beforeBanker == i) {
        resultDetail.Find("Banker").localPosition = current.localPosition + new Vector3(-70, 0);
      }
      result.text = Helper.GetDeltaString(psd.GetResultScoreOrMoneyByLocalSeatID(i));

      string reasonText = string.Empty;
      Debug.Log("atr >> settle reasons = " + psd.SettleReason[0] + ", " + psd.SettleReason[1] + ", " + psd.SettleReason[2] + ", " + psd.SettleReason[3]);
      // Reason 2 reads differently for winner and loser, reason 3 is the cap text, and any other
      // value leaves the label empty.
      if (psd.SettleReason[i] == 2) { 
        reasonText = psd.IsWinner(i) ? "赢取超过携带" : "豆子不足"; 
      }
      else if (psd.SettleReason[i] == 3) { reasonText = "封顶"; }
      reason.text = reasonText;
    }
    gameBalancePanel.transform.FindChild("resultDetailTips").gameObject.SetActive(false); ;
  }
  
  private void ShowShareElements() {
    // Reset per panel; passed to each share view and set true once one has been shown.
    hasShowShareOnce = false;
    UIButton shareButton = gameBalancePanel.transform.Find("xuanyaoBtn").GetComponent<UIButton>();
    Transform continueButton = gameBalancePanel.transform.Find("jixuBtn");

    // With sharing disabled or a guest login, the share button is hidden and continue moves to a
    // fixed position.
    if (!IOSFunctionConfig.Enabled("share") || LoginManager.IsGuest) { //审核不允许分享或登录方式为游客
      NGUITools.SetActive(shareButton.gameObject, false);
      continueButton.localPosition = new Vector3(209, -201, 0);
      return;
    }
    
    // 分享段子截图
    shareButton.onClick.Add(new EventDelegate(delegate {
      GameObject shareObj = null;

      // Checked in order: our-side banker with ResultTotal under 40 gives Daguang at exactly 0 and
      // Xiaoguang otherwise (35 gives Xiaoguang); then the other-side banker with positive beneath
      // multiple and score gives Chaodi; then exceed of 50 or more. Anything else falls through to
      // a screenshot.
      if (LocalSeatHelper.IsOurSide(psd.whoPreviousBanker) && psd.ResultTotal < 40) { 
        if (psd.ResultTotal == 0) {
          shareObj = SpecialShare.Show(SpecialShareType.Daguang, hasShowShareOnce);
        }
        else {
          shareObj = SpecialShare.Show(SpecialShareType.Xiaoguang, hasShowShareOnce);
        }
      }
      else if(psd.ResultMultyOfBeneathScore > 0 && !LocalSeatHelper.IsOurSide(psd.whoPreviousBanker) && psd.BeneathScore>0)
      {
        shareObj = SpecialShare.Show(SpecialShareType.Chaodi, hasShowShareOnce);
      }
      else if (psd.PlayerExceedPercent >= 50) {
        shareObj = SpecialShare.Show(SpecialShareType.Exceed, hasShowShareOnce);
      }

      if (shareObj != null) { //预置图片分享
        //为预置段子分享页面增加关闭按钮
        UIButton exitButton = shareObj.transform.Find("tuichuButton").GetComponent<UIButton>();
        // The close button is placed where the panel's own exit button sits.
        exitButton.transform.localPosition = gameBalancePanel.transform.Find("tuichuButton").localPosition; 
        exitButton.onClick.Add(new EventDelegate(delegate {
          DestroyImmediate(shareObj);
          Resources.UnloadUnusedAssets();
        }));
        hasShowShareOnce = true;
      }
      else { //截图分享
        // Continue and share are hidden so they are not in the screenshot; ScreenCaptureCompleted
        // shows them again when its view closes.
        continueButton.gameObject.SetActive(false);
        shareButton.gameObject.SetActive(false);
        // The handler is subscribed before CaptureOnce and removes itself when it runs, so each
        // click gets one callback.
        ScreenCapture.Instance.CapturedEvent += new ScreenCapture.onCaptured(ScreenCaptureCompleted);
        ScreenCapture.Instance.CaptureOnce();
      }
    }));
  }
  
  //截屏完成事件
  private void ScreenCaptureCompleted(Texture2D tex)
  {
    ScreenCapture.Instance.CapturedEvent -= ScreenCaptureCompleted;
    GameObject shareObj = NormalShare.Show(tex,hasShowShareOnce);
    hasShowShareOnce = true;

    //为分享页面增加关闭按钮
    UIButton exitButton = shareObj.transform.Find("tuichuButton").GetComponent<UIButton>();
    exitButton.transform.localPosition = gameBalancePanel.transform.Find("tuichuButton").localPosition;
    exitButton.onClick.Add(new EventDelegate(delegate
    {
      DestroyImmediate(shareObj);
      // The captured texture is freed together with its share view.
      Destroy(tex);
      Resources.UnloadUnusedAssets();
      gameBalancePanel.transform.Find("xuanyaoBtn").gameObject.SetActive(true);
      gameBalancePanel.transform.Find("jixuBtn").gameObject.SetActive(true);
    }));
  }

  void LocalBrokeShopConfigChanged() {
    // Acts only when the config string is "1", and returns if a Store or BrokeShop child already
    // exists so a second one is not opened.
    if (ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().BrokeShopEnabled == "1") {
      if (GetComponentInChildren<Store>() != null ||
          GetComponentInChildren<BrokeShop>() != null) {
        return;
      }

      //LastBrokeShopConfig最后保存状态,可以在tempConfig配置中动态控制
      if ((LocalStorage.LocalBrokeShopConfig != null) && (LocalStorage.LocalBrokeShopConfig.BrokeShopSet != null)) {
        GameObject brokeShop = NGUITools.AddChild(gameObject, (GameObject)Resources.Load("Prefabs/Game/brokeShop"));
      }
      else { 
        GameTools.PlaySound(TSoundKindType.kSoundKind_Game, TSoundType.kGameSound_TooLess);
        Alert.ShowAlert("您的豆子太少啦，去商城买点吧", delegate {
          StoreNew.ShowStore(0);
        }, delegate {
          RequestBean.ShowRequestBean();
        }, AlertType.NORMAL);
      }
    }
  }
	
  //友谊约局结束后提示
  IEnumerator FriendNoExitTip() {
    // Runs only when FriendNoExitSeatID is 1; the voice line plays one second after the top
    // prompt, using seat 1's gender path.
    if (psd.FriendNoExitSeatID == 1) {//必须是自己显示这个tips
      ValviDor.Prompt.Top.Show("又和老搭档一起合作啦！太棒了~");
      yield return new WaitForSeconds(1f);
      GameTools.PlaySound(GetFilePathByGender(1), TSoundType.kGenderSound_FriendNoExitTip);
    }
  }

  //友谊约局重新开始的提示
  void FriendNoExitReStartTip() {
    if (psd.isFriendRoom || psd.isMatchRoom) { //赛场除外 
      return;
    }
    // The hint shows only when McLeft and MyRight remain while McSelf and Opposite have exited; in
    // any other case an existing UTips object is destroyed.
    if (!psd.isUserExit[Seat.McLeft] && !psd.isUserExit[Seat.MyRight] && psd.isUserExit[Seat.McSelf] && psd.isUserExit[Seat.Opposite]) {
      ValviDor.Prompt.Top.Show("重新【开始游戏】可继续和对家一起同玩");  
    }
    else if (UTips != null) {
      Destroy(UTips);
    }
  }
  
  //赛场待开赛信息提示, 不能考虑积分赛和日常赛事分开，都配置在JsonConfig
  void ShowMatchTips() {
    if (psd.matchTipsList.Count > 0) {
      // ShowOlympicTips first runs after 1 second, then every 5 seconds.
      InvokeRepeating("ShowOlympicTips", 1, 5);
    }
  }

  //用于应答报名提示
  void ShowOlympicTips() {
    // Only the last entry is checked each tick, so an entry that is not yet due holds back earlier
    // ones until its time passes.
    int index = psd.matchTipsList.Count;
    if (psd.matchTipsList.Count > 0) {
      PlaySceneData.MatchTipsInfo data = psd.matchTipsList[index-1];
      if ((data.StartTipsTime - DateTime.Now).TotalSeconds <= 0) {
        // Time runs from the tip time to the match start: 150 seconds shows 2 minutes by integer
        // division, and 60 or less shows seconds.
        int time = (int)((data.V.StartTime - data.StartTipsTime).TotalSeconds);
        var str = new System.Text.StringBuilder();
        str.Append("您报名的【");
        str.Append(data.MatchName);
        str.Append("】将在[c][FF8B58]");
        if (time > 60) {
          str.Append(time / 60);
          str.Append("分钟");
        }
        else {
          str.Append(time);
          str.Append("秒");
        }
        str.Append("[-][/c]后开赛！");
        ValviDor.Prompt.Top.Show(str.ToString());
        psd.matchTipsList.RemoveAt(index-1);
      }
    }
    else {
      // An empty list stops the repeating invoke.
      CancelInvoke("ShowOlympicTips");
    }
  }
}
