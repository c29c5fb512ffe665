namespace ReturnBonus
{
    /// <summary>
    /// Server requests of the return bonus. Each answers through a pair of callbacks that get the
    /// caller's context and the reply (null on timeout).
    /// </summary>
    public class Adapter
    {
        private const string LOGPREFIX = "Return Bonus, Adpt: ";

        /// <summary>
        /// Reads the task status; ok gets a Response.Status, fail gets it too when the server
        /// refuses, or null after timeout seconds.
        /// </summary>
        public void ReadStatus(Callback ok, Callback fail, object context, float timeout)
        {
            TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<Response.Status>(
                TSDKMessage.TSDKToUnity.OnNotifyReturnBonusReadTaskStatus,
                (int length, Response.Status status) =>
                {
                    if (status.result == 0)
                    {
                        ok(context, status);
                    }
                    else
                    {
                        Logger.Log(LOGPREFIX + "Read status refused. ({0})", status.result);
                        fail(context, status);
                    }
                },
                () => fail(context, null), UnityEngine.Mathf.CeilToInt(timeout));

            TSDKMessage.U2TMsgCommon request = new TSDKMessage.U2TMsgCommon();
            request.cmdId = (int)TSDKMessage.UnityToTSDK.ReqReturnBonusReadTaskStatus;
            TSDKWrapper.Instance.OnTSDKMessage(request);
        }
    }
}
