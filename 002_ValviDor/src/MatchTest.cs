/*
 * Manual test hooks for match messages. Each Test method registers a handler for one response type
 * on TSDKWrapper and then sends the matching ChallengeMatchRequest. Registration comes first, so a
 * handler is in place before the reply can arrive. Every handler only writes the received fields
 * to the log and changes no state.
 */
using UnityEngine;

using TSDKMessage;

public class MatchTest : MonoBehaviour
{
    #region 测试代码
    public void TestMatchIntroduction()
    {
        // Pairs the match-introduction notify id with an RspMatchIntroduction handler, then
        // requests the introduction.
        TSDKWrapper.Instance.RegisterMessageHandler<RspMatchIntroduction>(TSDKToUnity.OnNotifyMatchIntroduction, false,
                 new TSDKWrapper.TSDKHandler<RspMatchIntroduction>(OnReceiveMatchIntroduction));

        ChallengeMatchRequest.ReqMatchIntroduction();
    }

    public void TestPersonalRecord()
    {
        // Pairs the personal-record notify id with an RspMatchPersonalRecord handler, then
        // requests the player detail.
        TSDKWrapper.Instance.RegisterMessageHandler<RspMatchPersonalRecord>(TSDKToUnity.OnNotifyPersonalRecord, false,
                 new TSDKWrapper.TSDKHandler<RspMatchPersonalRecord>(OnReceivePersonalRecord));

        ChallengeMatchRequest.ReqMatchPlayerDeatil();
    }

    public void TestMatchSignUp()
    {
        // Sign-up replies are decoded as RspSignUp and handled by OnReceiveMatchSignUp.
        TSDKWrapper.Instance.RegisterMessageHandler<RspSignUp>(TSDKToUnity.OnNotifyMatchSignUp, false,
                 new TSDKWrapper.TSDKHandler<RspSignUp>(OnReceiveMatchSignUp));

        ChallengeMatchRequest.ReqJoinGame();
    }


    public void TestMatchQuit()
    {
        // Quit reuses the RspSignUp message type but registers under the quit notify id with its
        // own handler.
        TSDKWrapper.Instance.RegisterMessageHandler<RspSignUp>(TSDKToUnity.OnNotifyMatchQuit, false,
                 new TSDKWrapper.TSDKHandler<RspSignUp>(OnReceiveMatchQuit));

        ChallengeMatchRequest.ReqCancelGame();
    }

    public void TestMatchPlayerStatus()
    {
        // Registers no handler; it enters the game directly through QuickEnterGame and only logs a
        // marker line.
        QuickEnterGame.Enter(20243);
        Logger.Log("*****TestMatchPlayerStatus*****");
    }

    public void TestMatchMatchInfo()
    {
        // Match-info replies are decoded as RspMatchInfo, the same type the match screens read
        // from LocalStorage.matchInfoQueue.
        TSDKWrapper.Instance.RegisterMessageHandler<RspMatchInfo>(TSDKToUnity.OnNotifyMatchMatchInfo, false,
                 new TSDKWrapper.TSDKHandler<RspMatchInfo>(OnReceiveMatchInfo));

        ChallengeMatchRequest.ReqMacthInfo();
    }

    // 接收比赛介绍
    private void OnReceiveMatchIntroduction(int ILen, RspMatchIntroduction message)
    {
        // The length argument ILen is not read by any handler here; only message fields are
        // logged.
        Logger.Log("MATCH TEST :::RspMatchIntroduction:::====nResultID=>{0}", message.nResultID);
        // Byte-array fields such as szConfig go through TSDKWrapper.GetString so they log as text.
        Logger.Log("MATCH TEST :::RspMatchIntroduction:::====szConfig=>{0}", TSDKWrapper.GetString(message.szConfig));
        Logger.Log("MATCH TEST :::RspMatchIntroduction:::====iQueryMatchSessionInterval=>{0}", message.iQueryMatchSessionInterval);
        Logger.Log("MATCH TEST :::RspMatchIntroduction:::====iSecondsLimitToBuyBean=>{0}", message.iSecondsLimitToBuyBean);
        /* 在线比赛玩家状态定义 */
        Logger.Log("MATCH TEST :::RspMatchIntroduction:::====iPlayerStatus=>{0}", message.iPlayerStatus);
        // The name length is logged on its own, next to the converted name string, so the two can
        // be compared.
        Logger.Log("MATCH TEST :::RspMatchIntroduction:::====nMatchNameStrLen=>{0}", message.nMatchNameStrLen);
        Logger.Log("MATCH TEST :::RspMatchIntroduction:::====szMatchNameStr=>{0}", TSDKWrapper.GetString(message.szMatchNameStr));
    }

    // 获取个人赛绩详情
    private void OnReceivePersonalRecord(int ILen, RspMatchPersonalRecord message)
    {
        // Logs the record counters one per line so each value can be told apart in the log.
        Logger.Log("MATCH TEST :::RspMatchPersonalRecord:::====iChampionTimes=>{0}", message.iChampionTimes);
        Logger.Log("MATCH TEST :::RspMatchPersonalRecord:::====iMatchTimes=>{0}", message.iMatchTimes);
        Logger.Log("MATCH TEST :::RspMatchPersonalRecord:::====iWinTimes=>{0}", message.iWinTimes);
        Logger.Log("MATCH TEST :::RspMatchPersonalRecord:::====iFinalTimes=>{0}", message.iFinalTimes);
        Logger.Log("MATCH TEST :::RspMatchPersonalRecord:::====iOutOfOpponentsTimes=>{0}", message.iOutOfOpponentsTimes);
        // uUin is logged last, after the counters.
        Logger.Log("MATCH TEST :::RspMatchPersonalRecord:::====uUin=>{0}", message.uUin);
    }

    // 请求进入/退出排队
    private void OnReceiveMatchSignUp(int ILen, RspSignUp message)
    {
        // Only the result id is logged for a sign-up reply.
        Logger.Log("MATCH TEST :::RspSignUpInfo:::====nResultID=>{0}", message.nResultID);
    }

    private void OnReceiveMatchSignUpInfo(int ILen, RspSignUpInfo message)
    {
        // Logs the result id together with the two player counts carried by this message.
        Logger.Log("MATCH TEST :::RspSignUpInfo:::====nResultID=>{0}", message.nResultID);
        Logger.Log("MATCH TEST :::RspSignUpInfo:::====iInt32CurPlayerNum=>{0}", message.iInt32CurPlayerNum);
        Logger.Log("MATCH TEST :::RspSignUpInfo:::====iInt32LeftPlayerNum=>{0}", message.iInt32LeftPlayerNum);
    }

    private void OnReceiveMatchQuit(int ILen, RspSignUp message)
    {
        // The quit reply carries the same result field as sign-up and is logged the same way.
        Logger.Log("MATCH TEST :::RspSignUpInfo:::====nResultID=>{0}", message.nResultID);
    }

    private void OnReceiveMatchInfo(int ILen, RspMatchInfo message)
    {
        // Logs the result and session id first, then the player and round states.
        Logger.Log("MATCH TEST :::RspMatchInfo:::====nResultID=>{0}", message.nResultID);
        Logger.Log("MATCH TEST :::RspMatchInfo:::====iMatchSessionID=>{0}", message.iMatchSessionID);
        /* 在线比赛玩家状态定义 */
        Logger.Log("MATCH TEST :::RspMatchInfo:::====iPlayerStatus=>{0}", message.iPlayerStatus);

        /*
		 * 在线比赛中准备开始游戏后,服务器会根据游戏状态实时下发消息给客户端,表示游戏触发的相应事件,
		 * 客户端可以拼这两项来清晰地知道玩家当前所在的游戏节点,从而实现不同的界面操作.
		 * 需要注意有些状态表示对局已结束,此时玩家如要退出对局场景，需要调用ReqMacthInfo获取对局详细信息后，决定是否需要弹界面等操作。
		 */
        Logger.Log("MATCH TEST :::RspMatchInfo:::====iPlayerRoundStatus=>{0}", message.iPlayerRoundStatus);

        /*
		* 大局开始时的标记参数===默认会根据人数自动匹配赛制
		* 1 ：定轮赛
		* 2 : 定局赛
		* 3 : 积分赛   
		*/
        Logger.Log("MATCH TEST :::RspMatchInfo:::====iRoundIdx=>{0}", message.iRoundIdx);
        // The phase and game index are logged after the round index.
        Logger.Log("MATCH TEST :::RspMatchInfo:::====iRoundPhase=>{0}", message.iRoundPhase);
        Logger.Log("MATCH TEST :::RspMatchInfo:::====iGameIdx=>{0}", message.iGameIdx);
        Logger.Log("MATCH TEST :::RspMatchInfo:::====iFixRoundNum=>{0}", message.iFixRoundNum);
        Logger.Log("MATCH TEST :::RspMatchInfo:::====iRank=>{0}", message.iRank);                     //当前玩家排名 通关前为-1
        Logger.Log("MATCH TEST :::RspMatchInfo:::====iTotalPeople=>{0}", message.iTotalPeople);         //当前比赛剩余人数
        Logger.Log("MATCH TEST :::RspMatchInfo:::====iDieOutPoint=>{0}", message.iDieOutPoint);         //淘汰 定轮赛和定局赛时 会返回淘汰积分线

        /*---取值为-1时 表示当前是定轮赛和定局赛  取值为0时 表示当前是积分赛  如果大于0 表示当前是定轮赛和定局赛---
        ** 积分赛时 iPromotionRank 和 iFinalRank 都为0--*/

        Logger.Log("MATCH TEST :::RspMatchInfo:::====iPromotionRank=>{0}", message.iPromotionRank);
        // The flag is logged as its raw value.
        Logger.Log("MATCH TEST :::RspMatchInfo:::====bIsNoNeedOutGame=>{0}", message.bIsNoNeedOutGame);
        Logger.Log("MATCH TEST :::RspMatchInfo:::====iTableInPlayNum=>{0}", message.iTableInPlayNum);          //剩余桌数
        Logger.Log("MATCH TEST :::RspMatchInfo:::====shPlayerRankInTable=>{0}", message.shPlayerRankInTable);      //桌内排名
        Logger.Log("MATCH TEST :::RspMatchInfo:::====iDieOutPlayerTisTable=>{0}", message.iDieOutPlayerTisTable);    //桌内淘汰玩家（现在积分赛用不到这个字段标记）
        /* 信息控制 */
        Logger.Log("MATCH TEST :::RspMatchInfo:::====iInfoCtrlFlag=>{0}", message.iInfoCtrlFlag);
        Logger.Log("MATCH TEST :::RspMatchInfo:::====szConfig=>{0}", TSDKWrapper.GetString(message.szDesc));
        // Point radix and fixed-round index close the dump.
        Logger.Log("MATCH TEST :::RspMatchInfo:::====iPointRadix=>{0}", message.iPointRadix);
        Logger.Log("MATCH TEST :::RspMatchInfo:::====iFixRoundIndex=>{0}", message.iFixRoundIndex);
    }

    private void OnReceiveMatchPlayerStatus(int ILen, RspMatchRankData message)
    {
        Logger.Log("MATCH TEST :::RspSignUpInfo:::====nResultID=>{0}", message.nResultID);
    }

    #endregion
}
