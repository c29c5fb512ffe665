/*
 * Builds and dispatches challenge-match requests. Each static method creates one request object,
 * stamps its cmdId from the matching UnityToTSDK member, logs a marker line and hands the object
 * to the TSDKWrapper singleton. The methods share no state and need no call order among
 * themselves. None takes arguments, so each request carries only its command id.
 */
using TSDKMessage;

public class ChallengeMatchRequest {

    /// <summary>
    /// 比赛简介
    /// 412
    /// </summary>
    public static void ReqMatchIntroduction() {
        U2TChallengeMatchIntroductionReq data = new U2TChallengeMatchIntroductionReq();
        // The enum member is cast to int, so its numeric value is what travels with the request
        // and must match what the receiver expects for this request type.
        data.cmdId = (int)UnityToTSDK.ReqMatchIntroduction;
        Logger.Log("*****ReqMatchIntroduction*****");
        TSDKWrapper.Instance.OnTSDKMessage(data);
    }


    /// <summary>
    ///比赛个人详情
    /// </summary>
    public static void ReqMatchPlayerDeatil()
    {
        U2TChallengeMatchPlayerDeatilReq data = new U2TChallengeMatchPlayerDeatilReq();
        data.cmdId = (int)UnityToTSDK.ReqMatchPlayerDeatil;
        Logger.Log("*****ReqMatchRank*****");
        TSDKWrapper.Instance.OnTSDKMessage(data);
 
    }


    /// <summary>
    /// 请求参赛
    /// </summary>
    public static void ReqJoinGame() {
        U2TChallengeJoinReq data = new U2TChallengeJoinReq();
        // Joining uses the ReqMatchSignup id and cancelling uses ReqMatchQuit, so method names and
        // enum names differ here.
        data.cmdId = (int)UnityToTSDK.ReqMatchSignup;
        Logger.Log("*****ReqJoinGame*****");
        TSDKWrapper.Instance.OnTSDKMessage(data);
    }


    /// <summary>
    /// 取消报名
    /// </summary>
    public static void ReqCancelGame() {
        U2TChallengeUnJoinReq data = new U2TChallengeUnJoinReq();
        data.cmdId = (int)UnityToTSDK.ReqMatchQuit;
        Logger.Log("*****ReqCancelGame*****");
        TSDKWrapper.Instance.OnTSDKMessage(data);
    }


    /// <summary>
    ///请求比赛 排名信息
    /// </summary>
    public static void ReqMacthInfo() {
        U2TChallengeMatchInfoReq data = new U2TChallengeMatchInfoReq();
        // Every method repeats this same three-step pattern; a new request only needs its own
        // request type and enum member.
        data.cmdId = (int)UnityToTSDK.ReqMatchInfo;
        Logger.Log("****ReqMacthInfo*****");
        TSDKWrapper.Instance.OnTSDKMessage(data);
    }


    /// <summary>
    ///比赛玩家 排名信息
    /// </summary>
    public static void ReqMatchRank() {
        U2TChallengeMatchRankReq data = new U2TChallengeMatchRankReq();
        data.cmdId = (int)UnityToTSDK.ReqMatchRank;
        Logger.Log("*****ReqMatchRank*****");
        TSDKWrapper.Instance.OnTSDKMessage(data);
    }

}
