/*
 * Decides whether to show the tutorial's opening popup by asking the server for mission status,
 * then waits for GetMissionStatus to be called with the answer, which cancels a ten-second
 * timeout. If a stored preference marks the mission as Suspended, no query is sent. Instead a
 * finish request is posted to a CGI endpoint, and on an all-zero reply money is refreshed and the
 * preference is set to Done. Every path ends by destroying this controller's object, either at
 * once or when the shown popup raises its Destroy event.
 */
using System.Collections.Generic;

using MiniJSON;

using UnityEngine;

using WithEvents;

using LeadingTutorial = Tutorial.LeadingTutorial;

namespace Lobby.Tutorial {
  public sealed class EntryPopupController : MonoBehaviour {
    private const string LOGPREFIX = "Tutorial Entry, Popup: ";
    /// <summary>
    /// Seconds to wait for GetMissionStatus before OnQueryTimeout gives up and destroys the
    /// controller.
    /// </summary>
    private const float QUERY_MISSION_TIMEOUT = 10.0f;

    private void Start() {
      RequestMissionStatus();
    }

    private void RequestMissionStatus() {
      // Defaults to N/A when the key was never written, which takes the query branch.
      string missionSuspended = PlayerPrefs.GetString("AcceptTutorialAwardComplete", "N/A");
      if (missionSuspended.Equals("Suspended")) {
        Logger.Log(LOGPREFIX + "Config value 'AcceptTutorialAwardComplete' is 'Suspended' - Should NOT display.");
        SilentFail();
        OnEnd();
      } else {
        TSDKWrapper.Instance.QueryTutorialMissionStatus(1, new int[] { 81 });
        Logger.Log(LOGPREFIX + "Misson Status REQUEST has just sent.");
        Invoke("OnQueryTimeout", QUERY_MISSION_TIMEOUT);
      }
    }

    private void SilentFail() {
      // Platforms other than the three listed keep the none login type.
      ActivityCenter.LOGINTYPE logInType = ActivityCenter.LOGINTYPE.eLoingTypeNone;
      switch (LoginManager.CurrentPlatform) {
        case Apollo.ApolloPlatform.Wechat:
          logInType = ActivityCenter.LOGINTYPE.eLoginTypeWeixin;
          break;

        case Apollo.ApolloPlatform.QQ:
          logInType = ActivityCenter.LOGINTYPE.eLoginTypeQQ_OpenId;
          break;

        case Apollo.ApolloPlatform.Guest:
          logInType = ActivityCenter.LOGINTYPE.eLoginTypeWeixinGuest;
          break;
      }

      int clientType = ValviDorPublicDefine.CLIENTTYPE;

      string msg = string.Format("cmd={0}&uin={1}&accounttype={2}&clienttype={3}&gameid={4}&missionid={5}&sendgoods={6}",
          "finish",
          LocalStorage.Uin.ToString(),
          logInType.ToString(),
          clientType.ToString(),
          ValviDorPublicDefine.GAMEID.ToString(),
          "81",
          "1"
        );

      CGIManager.RequestCgi(CGIType.Normal, "/cgi-bin/CommonMobileCGI/Common_Mission?", msg,
        TSDKMessage.UnityToTSDK.ReportTutorialComplete,
        TSDKMessage.TSDKToUnity.NotifyTutorialCompleteReport,
        x => {
          try {
            Dictionary<string, object> dictionary = (Dictionary<string, object>)Json.Deserialize(x);
            int result = System.Convert.ToInt32(dictionary["result"]);
            int cgiRetCode = System.Convert.ToInt32(dictionary["CgiRet"]);
            int rpcRetCode = System.Convert.ToInt32(dictionary["RPCRet"]);
            int serviceRetCode = System.Convert.ToInt32(dictionary["ServiceRet"]);

            // A nonzero value in any of the four codes ends the handler without refreshing money
            // or marking the preference Done, so Suspended stays stored and the same path runs on
            // the next start.
            if (result != 0 || cgiRetCode != 0 || rpcRetCode != 0 || serviceRetCode != 0) return;

            TSDKWrapper.Instance.QueryPlayerMoney(LocalStorage.Uin);
            PlayerPrefs.SetString("AcceptTutorialAwardComplete", "Done");
          } catch (System.Exception) { }
        },
        () => { });
    }

    public void GetMissionStatus() {
      Logger.Log(LOGPREFIX + "Misson Status RESPONSE has just arrived.");
      // Stops the pending timeout so a late timer cannot destroy this object while a popup it is
      // waiting on is open.
      CancelInvoke("OnQueryTimeout");

      Logger.Log(LOGPREFIX + "IsStatSetBySvr " + LocalStorage.IsStatSetBySvr.ToString());
      Logger.Log(LOGPREFIX + "IsAmountSetBySvr " + LocalStorage.IsAmountSetBySvr.ToString());
      Logger.Log(LOGPREFIX + "GameAmount " + LocalStorage.GameAmount.ToString());
      Logger.Log(LOGPREFIX + "M81Stat " + LocalStorage.M81Stat.ToString());

      bool shouldShow = false;
      // Shows only when the server has set both values, the game amount is 0 and mission 81 has
      // status 2. For example, amount 0 with status 3 only logs and ends without a popup.
      if (LocalStorage.IsStatSetBySvr && LocalStorage.IsAmountSetBySvr) {
        if (LocalStorage.GameAmount == 0 && LocalStorage.M81Stat == 2) shouldShow = true;
        else if (LocalStorage.M81Stat == 3) Logger.Log(LOGPREFIX + "Unreachable: Mission 81 has a status of 3.");
      }

      if (shouldShow) {
        try {
          Logger.Log(LOGPREFIX + "Should show.");
          GameObject tut;
          LeadingTutorial.Head(out tut);

          Destroy destroy = tut.GetComponent<Destroy>();
          if (destroy == null) { Object.Destroy(tut); throw new System.InvalidOperationException("WithEvents.Destroy is absent!"); }

          Logger.Log(LOGPREFIX + "Popup OK.");
          destroy.Event += DestroyMyself;
        } catch (System.InvalidOperationException ex) {
          Logger.Log(LOGPREFIX + ex.Message);
          OnFailure();
        }
      } else {
        Logger.Log(LOGPREFIX + "Should NOT show.");
        OnEnd();
      }
    }

    private void OnQueryTimeout() {
      Logger.Log(LOGPREFIX + "Query timeout!");
      OnFailure();
    }

    private void OnFailure() { DestroyMyself(); }
    private void OnEnd() { DestroyMyself(); }

    private void DestroyMyself() { Object.Destroy(gameObject); }
  }
}
