/*
 * Sends CGI requests through the TSDK message channel and routes the replies back to callbacks.
 * Each request first registers a handler for its response command on TSDKWrapper.
 * ExecuteRequestCgi then builds a U2TRequestCgi carrying the command id, the domain chosen by
 * GetCgiDomain joined to the path, and the body. RequestCgi decodes a T2UResponseCgi, records the
 * offset between server and local clock in LocalStorage, and hands the data string to the caller,
 * while RequestMailCgi passes the mail info struct straight through. GetDiamondNumber is one such
 * request: it parses a JSON reply and stores the diamond count.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MiniJSON;

/// <summary>
/// CgiのURLパスとTSDKMessageのコマンドの紐付けを行う
/// </summary>
public static class CGIManager
{
    public static void GetDiamondNumber(Action onSuccess = null)
    {
        // Without account info no request is made, and the token-expired alert is shown instead.
        var accountInfo = LoginManager.GetAccountInfo();
        if (accountInfo == null)
        {
            Alert.ShowLoginTokenExpiredAlert();
            return;
        }

        var url = "/cgi-bin/CommonMobileCGI/MobilePay_QueryDiamond";
        // The form-encoded body is built from the current account's access token, pf key, pf and
        // pay token.
        var body = string.Format("openkey={0}&pfkey={1}&pf={2}&paytoken={3}",
            accountInfo.GetToken(Apollo.ApolloTokenType.Access).Value, accountInfo.PfKey, accountInfo.Pf, Helper.GetPayToken(accountInfo));

        Logger.Log("atr >> Get Diamond Number Begin");

        // Diamond queries go to the Exchange domain.
        RequestCgi(CGIType.Exchange, url, body, TSDKMessage.UnityToTSDK.GetDiamondNumber, TSDKMessage.TSDKToUnity.RspDiamondNumber, (data) =>
        {
            var result = (Dictionary<string, object>)Json.Deserialize(data);

            // MiniJSON returns integers as long, so this unboxing cast matches; the reply must
            // contain "ret".
            long ret = (long)result["ret"];
            Logger.Log("atr >> Get Diamond Number End with ret = " + ret);

            if (ret == 0)
            {
                // The diamond count is stored before onSuccess runs, so the callback can read the
                // new value.
                LocalStorage.Diamond = (long)result["diamond"];
                if (onSuccess != null)
                {
                    onSuccess();
                }
            }
            else
            {
                // Any other nonzero code ends with only the log line above.
                if (ret == 501018) //501018: QQ会員令牌已過期
                {
                    Alert.ShowLoginTokenExpiredAlert();
                }
            }
        });
    }

    /// <summary>
    /// CGIリクエストを行うメソッド
    /// </summary>
    /// <param name="type"> リクエスト先のドメインの種類 </param>
    /// <param name="url"> リクエスト先のURLのパス </param>
    /// <param name="body"> リクエストのボディの中身 </param>
    /// <param name="requestCmd"> リクエストに対応するコマンドの種類 </param>
    /// <param name="responseCmd"> responseで受け取るコマンドの種類 </param>
    /// <param name="onSuccess"> リクエストに成功した場合の処理 </param>
    /// <param name="onFail"> オプションで、失敗した場合の処理 </param>
    public static void RequestCgi(CGIType type, string url, string body, TSDKMessage.UnityToTSDK requestCmd, TSDKMessage.TSDKToUnity responseCmd, Action<string> onSuccess, Action onFail = null)
    {
        // The handler is registered before the request is handed to TSDK, so a reply on
        // responseCmd finds it waiting; onFail and 5 also go to the registration.
        TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UResponseCgi>(responseCmd,
            (x, y) =>
            {
                if (y.result == 200) //返却値が200の場合、リクエストに成功
                {
                    // Only the first serverTimeLength bytes are decoded as UTF-8.
                    string serverTimeStr = Encoding.UTF8.GetString(y.serverTime, 0, y.serverTimeLength);
                    try
                    {
                        var serverTime = DateTime.Parse(serverTimeStr);
                        // Stores server time minus local time, so server 10:00:05 against local
                        // 10:00:00 gives +5 seconds; a string that DateTime.Parse rejects leaves
                        // the previous value and is only logged.
                        LocalStorage.ServerTimeSpan = serverTime - DateTime.Now;
                    }
                    catch
                    {
                        Logger.Log("Bad serverTimeStr:" + serverTimeStr);
                    }

                    if (onSuccess != null)
                    {
                        onSuccess(TSDKWrapper.GetString(y.data, 0));
                    }
                }
                else //返却値が200以外なら、何かしらのエラーが発生
                {
                    // onFail is optional here, so with none given a non-200 result is dropped
                    // without notice.
                    if (onFail != null)
                    {
                        onFail();
                    }
                }
            },
            onFail, 5);

        ExecuteRequestCgi(type, url, body, requestCmd);
    }

    public static void RequestMailCgi(string url, string body, TSDKMessage.UnityToTSDK requestCmd, TSDKMessage.TSDKToUnity responseCmd, Action<TSDKMessage.T2UMsgMailInfo> onSuccess, Action onFail = null)
    {
        TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgMailInfo>(responseCmd, (x, y) => { onSuccess(y); }, onFail, 5);

        var config = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
        ExecuteRequestCgi(CGIType.Normal, url, body, requestCmd);
    }

    /// <summary>
    /// リクエスト先のドメインを取得する
    /// </summary>
    public static string GetCgiDomain(CGIType type)
    {
        var cgiDomain = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>().CgiDomain;
        var askServiceDomain = string.Empty;
        // NONE or a missing CgiDomain gives an empty domain, so the path is sent alone; every type
        // other than Normal uses ExchangeDomain.
        if (type != CGIType.NONE && cgiDomain != null)
        {
            askServiceDomain = type == CGIType.Normal
                ? cgiDomain.NormalDomain
                : cgiDomain.ExchangeDomain;
        }

        return askServiceDomain;
    }

    /// <summary>
    /// CGIリクエストの送信をTSDK側に依頼する
    /// </summary>
    public static void ExecuteRequestCgi(CGIType type, string url, string body, TSDKMessage.UnityToTSDK requestCmd)
    {
        string askServiceDomain = GetCgiDomain(type);
        var sendMsg = new TSDKMessage.U2TRequestCgi();
        sendMsg.cmdId = (int)requestCmd;
        // The full URL is the domain prefixed to the path, converted with a 1024 limit, and the
        // body uses 2048.
        sendMsg.url = TSDKWrapper.GetBytes(askServiceDomain + url, 1024);
        sendMsg.body = TSDKWrapper.GetBytes(body, 2048);
        // bodyLength counts every byte of the body array except the last.
        sendMsg.bodyLength = sendMsg.body.Length - 1;

        TSDKWrapper.Instance.OnTSDKMessage(sendMsg);
    }
}
