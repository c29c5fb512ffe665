using System;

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
        /// Asks whether the player comes back after days away; ok gets a Response.Check.
        /// </summary>
        public void Check(Callback ok, Callback fail, object context, float timeout)
        {
            Request<Response.Check>(TSDKMessage.UnityToTSDK.ReqReturnBonusCheck, TSDKMessage.TSDKToUnity.OnNotifyReturnBonusCheck,
                                    r => r.result, ok, fail, context, timeout);
        }

        /// <summary>
        /// Reads the bonus amounts and the games a day the tasks require; ok gets a
        /// Response.ConfigValues.
        /// </summary>
        public void ReadConfigValues(Callback ok, Callback fail, object context, float timeout)
        {
            Request<Response.ConfigValues>(TSDKMessage.UnityToTSDK.ReqReturnBonusReadConfigValues, TSDKMessage.TSDKToUnity.OnNotifyReturnBonusReadConfigValues,
                                           r => r.result, ok, fail, context, timeout);
        }

        /// <summary>
        /// Reads the task status; ok gets a Response.Status, fail gets it too when the server
        /// refuses, or null after timeout seconds.
        /// </summary>
        public void ReadStatus(Callback ok, Callback fail, object context, float timeout)
        {
            Request<Response.Status>(TSDKMessage.UnityToTSDK.ReqReturnBonusReadTaskStatus, TSDKMessage.TSDKToUnity.OnNotifyReturnBonusReadTaskStatus,
                                     r => r.result, ok, fail, context, timeout);
        }

        private void Request<T>(TSDKMessage.UnityToTSDK cmd, TSDKMessage.TSDKToUnity reply, Func<T, int> result,
                                Callback ok, Callback fail, object context, float timeout)
        {
            TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<T>(reply,
                (int length, T response) =>
                {
                    if (result(response) == 0)
                    {
                        ok(context, response);
                    }
                    else
                    {
                        Logger.Log(LOGPREFIX + "{0} refused. ({1})", cmd, result(response));
                        fail(context, response);
                    }
                },
                () => fail(context, null), UnityEngine.Mathf.CeilToInt(timeout));

            TSDKMessage.U2TMsgCommon request = new TSDKMessage.U2TMsgCommon();
            request.cmdId = (int)cmd;
            TSDKWrapper.Instance.OnTSDKMessage(request);
        }
    }
}
