/*
 * Shows the tutorial reward layer and claims the reward from a server endpoint when its button is
 * pressed. A click sends one request through CGIManager. If all four return codes in the reply are
 * zero, it refreshes the player's money, loads the XuanChang scene and sets IsShowTutorialEnd. Any
 * other reply, a parse error or the parameterless callback goes through FailedAlert instead, which
 * lets the button be pressed again.
 */
using UnityEngine;
using Apollo.Framework;
using System;
using System.Collections.Generic;

public class TutorialAcceptAward : MonoBehaviour {
    private bool isAct;

	// Use this for initialization
	void Start () {
        GameObject itemObj = transform.Find("Receive/Item_diamond").gameObject;
        itemObj.SetActive(false);

        UILabel awardLabel = transform.Find("Receive/Number Shadow/Number").gameObject.GetComponent<UILabel>();
		awardLabel.text = "2000";

		UIButton btn_AcceptAward = transform.Find("Receive/AcceptAward").gameObject.GetComponent<UIButton>();
		btn_AcceptAward.onClick.Add(new EventDelegate(delegate() {
            // isAct blocks repeat clicks while a request is pending; only FailedAlert clears it,
            // so after a success the button stays locked.
            if (isAct)
            {
                return;
            }
            isAct = true;

            int clienttype = ValviDorPublicDefine.CLIENTTYPE;

            // Builds the request as a URL query string; uin and account type come from local
            // storage and the current login platform, and the other values are fixed.
            string args = string.Format ("cmd={0}&uin={1}&accounttype={2}&clienttype={3}&gameid={4}&missionid={5}&sendgoods={6}",
                "finish",
                LocalStorage.Uin.ToString(),
                ((int)Helper.ToTSDKPlatform(LoginManager.CurrentPlatform)).ToString(),
                clienttype.ToString(),
                "243",
                "81",
                "1");
			
			
			CGIManager.RequestCgi (CGIType.Normal, 
                "/cgi-bin/CommonMobileCGI/Common_Mission?", 
                               args, 
                               TSDKMessage.UnityToTSDK.ReportTutorialComplete, 
                               TSDKMessage.TSDKToUnity.NotifyTutorialCompleteReport, 
                               x => 
			{
                try
                {
                    Dictionary<string, object> jsonData = MiniJSON.Json.Deserialize(x) as Dictionary<string, object>;

                    int result = Convert.ToInt32(jsonData["result"]);
                    int cgiRet = Convert.ToInt32(jsonData["CgiRet"]);
                    int rpcRet = Convert.ToInt32(jsonData["RPCRet"]);
                    int serviceRet = Convert.ToInt32(jsonData["ServiceRet"]);
                    // Any nonzero code counts as failure; a missing key or a reply that is not a
                    // JSON object throws and lands in the catch below.
                    if (result != 0 ||
                        cgiRet != 0 ||
                        rpcRet != 0 ||
                        serviceRet != 0)
                    {
                        FailedAlert();
                    }
                    else
                    {
                        TSDKWrapper.Instance.QueryPlayerMoney(LocalStorage.Uin);

                        UnityEngine.Application.LoadLevel("XuanChang");
                        LocalStorage.IsShowTutorialEnd = true;
                    }
                }
                catch (Exception ex)
                {
                    FailedAlert("发生未知错误。");
                }
            }, 
                               () => 
			{ 
                // NADA is the default returned when the key was never written; the first failure
                // stores Suspended, and later failures skip the write.
                string serializedValue = PlayerPrefs.GetString("AcceptTutorialAwardComplete", "NADA");
                if (serializedValue.Equals("NADA"))
                {
                    try
                    {
                       PlayerPrefs.SetString("AcceptTutorialAwardComplete", "Suspended");
                    }
                    catch (PlayerPrefsException e)
                    {
						// If writing the key throws, this alert sends the player to XuanChang and
						// FailedAlert is not shown.
						Alert.ShowAlert("序列化错误！", ()=>{
                        	UnityEngine.Application.LoadLevel("XuanChang");
                        }, null, AlertType.NORMAL);
                        return;
                    }
                }

                FailedAlert();
			});
		}));
	}

    void FailedAlert(string tip = null)
    {
        // Clearing isAct lets the click handler run again for a retry. Both branches give the
        // alert the same two callbacks: one does nothing, and the other loads XuanChang.
        isAct = false;
        if (string.IsNullOrEmpty(tip))
        {
            Alert.ShowAlert("领取失败，请稍后重试",
                delegate
                {
                },
                delegate {
                    UnityEngine.Application.LoadLevel("XuanChang");
                },
                AlertType.NORMAL
            );
        }
        else
        {
            Alert.ShowAlert(tip,
                delegate
                {
                },
                delegate {
                    UnityEngine.Application.LoadLevel("XuanChang");
                },
                AlertType.NORMAL
            );
        }
    }

    /// <summary>
    /// Instantiates the reward layer prefab as a child of the scene's UIRoot; its Start then sets
    /// up the contents.
    /// </summary>
    public static void ShowAcceptLayer() {
        UIRoot uiroot = UnityEngine.Object.FindObjectOfType<UIRoot>();
        GameObject prefab = (GameObject)UnityEngine.Resources.Load("Prefabs/TutorialAcceptAward");
        GameObject layerObj = NGUITools.AddChild(((Component)uiroot.transform).gameObject, prefab);
    }

}
