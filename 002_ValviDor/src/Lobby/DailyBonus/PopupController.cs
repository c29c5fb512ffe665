using UnityEngine;

namespace Lobby.DailyBonus
{
    /// <summary>
    /// The daily-bonus step of the lobby popups: fetches the lucky-wheel status once and, when a
    /// free spin is left today, opens the lucky wheel with it (LuckyWheel reads these fields and
    /// destroys this object when it closes). Otherwise, or on failure, it destroys itself at once.
    /// </summary>
    public class PopupController : MonoBehaviour
    {
        private const string LOGPREFIX = "Daily Bonus, Popup: ";

        public bool isRequestLuckyWheel;
        public bool isRequestBrokeShop;
        public int iSucLoginDay;
        public int iTodayCount;
        public int iFreeCount;
        public int luckyWheelConfigID;

        private void Start()
        {
            TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgLuckyWheelStatus>(
                TSDKMessage.TSDKToUnity.OnNotifyLuckyWheelStatus,
                (int length, TSDKMessage.T2UMsgLuckyWheelStatus status) =>
                {
                    if (this == null) return;
                    if (status.iRet != 0)
                    {
                        Logger.Log(LOGPREFIX + "Status failed. (iRet={0})", status.iRet);
                        Destroy(gameObject);
                        return;
                    }
                    iSucLoginDay = status.iSucLoginDay;
                    iTodayCount = status.iTodayCount;
                    iFreeCount = status.iFreeCount;
                    luckyWheelConfigID = status.iConfigID;
                    isRequestLuckyWheel = true;
                    isRequestBrokeShop = true;
                    if (iFreeCount > 0)
                    {
                        LuckyWheel.ShowLuckyWheel();
                    }
                    else
                    {
                        Logger.Log(LOGPREFIX + "No free spin left.");
                        Destroy(gameObject);
                    }
                },
                () =>
                {
                    Logger.Log(LOGPREFIX + "Status timeout.");
                    if (this != null) Destroy(gameObject);
                }, 10);

            TSDKMessage.U2TMsgCommon request = new TSDKMessage.U2TMsgCommon();
            request.cmdId = (int)TSDKMessage.UnityToTSDK.ReqLuckyWheelStatus;
            TSDKWrapper.Instance.OnTSDKMessage(request);
        }
    }
}
