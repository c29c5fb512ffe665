/*
 * Shows one modal NGUI alert at a time, built from a prefab under the scene's UIRoot and held in
 * the static instance. CreateInstance replaces the open alert unless that alert was opened as
 * LOCKED; in that case the new request is dropped until the locked one is dismissed. Each button
 * runs its callback only after its click animation finishes, and the alert is destroyed just
 * before the callback, so a callback may open another alert.
 */
using System;
using UnityEngine;

using ValviDor.Report;

public static class Alert
{
    private static GameObject instance;
    private static AlertType currentType;

    private static string displayLayer = "UI";
    
    /// <summary>
    /// Returns false and creates nothing while a LOCKED alert is open, and callers then return
    /// without binding buttons. It needs a UIRoot in the scene.
    /// </summary>
    private static bool CreateInstance(string prefabPath, AlertType type)
    {
        if (instance != null)
        {
            if (currentType == AlertType.LOCKED)
            {
                return false;
            }
            DestroyInstance();
        }
        
        GameObject prefab = Resources.Load<GameObject>(prefabPath);

        GameObject uiRoot = GameObject.FindObjectOfType<UIRoot>().gameObject;
        instance = NGUITools.AddChild(uiRoot, prefab);
        
        currentType = type;
        return true;
    }
    
    public static void DestroyInstance()
    {
        if (instance != null)
        {
            GameObject.Destroy(instance);
            instance = null;
        }
    }
    
    /// <summary>
    /// The callback is queued on the button's UIPlayAnimation finish event, so the button must
    /// carry that component. instance is cleared before action runs, which lets action call
    /// ShowAlert again.
    /// </summary>
    private static void BindButtonEvent(Transform button, System.Action action)
    {
        UIPlayAnimation playAnimation = button.GetComponent<UIPlayAnimation>();
        playAnimation.onFinished.Add(new EventDelegate(delegate() {
            instance.transform.Find("AlertMask").GetComponent<Animator>().enabled=true;
            GameObject.Destroy(instance);
            instance = null;
            action.Invoke();
        }));
        return;
    }
    
    /// <summary>
    /// Wrapped in try, so a missing prefab or child is only logged. With onCancel null, the cancel
    /// button is hidden and confirm moves to x = 0 to sit alone in the middle.
    /// </summary>
    public static void ShowAlert(string description, System.Action onConfirm, System.Action onCancel = null, AlertType type = AlertType.NORMAL)
    {       
        try
        {
            if (!CreateInstance("Prefabs/Alert", type))
            {
                return;
            }
            
            UILabel info = instance.transform.Find("AlertBox/TitleAndInfo").gameObject.GetComponent<UILabel>();
            if (info != null) { info.text = description; }
            
            Transform buttonConfirm = instance.transform.Find("AlertBox/ConfirmButton");
            
            BindButtonEvent(buttonConfirm, onConfirm);
            
            Transform buttonCancel = instance.transform.Find("AlertBox/CancelButton");
            if (onCancel != null)
            {
                BindButtonEvent(buttonCancel, onCancel);
            }
            else
            {
                buttonCancel.gameObject.SetActive(false);
                Vector3 pos = buttonConfirm.localPosition;
                pos.x = 0;
                buttonConfirm.localPosition = pos;
            }
        }
        catch (System.Exception e)
        {
            Logger.Log("Alert error: " + e.Message);
        }
    }
    
    /// <summary>
    /// Acts on the alert that is already open: it swaps the confirm button for the join button and
    /// binds onJoin to it. It returns quietly when no alert is open or either button is missing.
    /// </summary>
    public static void ShowJoinButtonForExchange(System.Action onJoin)
    {
        if (!instance) { return; }
        
        Transform buttonConfirm = instance.transform.Find("AlertBox/ConfirmButton");
        Transform buttonJoin = instance.transform.Find("AlertBox/JoinButton");
        if (!buttonConfirm || !buttonJoin) { return; }

        buttonConfirm.gameObject.SetActive(false);
        buttonJoin.gameObject.SetActive(true);
        
        BindButtonEvent(buttonJoin, onJoin);
    }
    
    /// <summary>
    /// Same layout steps as ShowAlert from a different prefab, but without the try, so a missing
    /// child throws to the caller.
    /// </summary>
    public static void ShowAlertCreateRoom(string description, System.Action onConfirm, System.Action onCancel = null, AlertType type = AlertType.NORMAL)
    {
        if (!CreateInstance("Prefabs/Alert CreateRoom", type))
        {
            return;
        }
        
        UILabel info = instance.transform.Find("AlertBox/TitleAndInfo").gameObject.GetComponent<UILabel>();
        if (info != null) { info.text = description; }
        
        Transform buttonConfirm = instance.transform.Find("AlertBox/ConfirmButton");
        BindButtonEvent(buttonConfirm, onConfirm);
        
        Transform buttonCancel = instance.transform.Find("AlertBox/CancelButton");
        if (onCancel != null)
        {
            BindButtonEvent(buttonCancel, onCancel);
        }
        else
        {
            buttonCancel.gameObject.SetActive(false);
            Vector3 pos = buttonConfirm.localPosition;
            pos.x = 0;
            buttonConfirm.localPosition = pos;
        }
    }
    
    /// <summary>
    /// On the Wechat platform the icon is changed and confirm opens a second plain alert whose
    /// confirm runs onConfirm; on other platforms confirm runs onConfirm directly. Cancel only
    /// closes.
    /// </summary>
    public static void ShowGiveDonnerAlert(System.Action onConfirm)
    {
        if (!CreateInstance("Prefabs/Alert Sns", AlertType.NORMAL))
        {
            return;
        }
        
        if (LoginManager.CurrentPlatform == Apollo.ApolloPlatform.Wechat)
        {
            instance.transform.Find("AlertBox/Icon").GetComponent<UISprite>().spriteName = "weixinicon";
            string description = "将通过微信发送信息给好友  \n点击【确定】继续。";
            BindButtonEvent(instance.transform.Find("AlertBox/ConfirmButton"), ()=>{ ShowAlert(description, onConfirm, delegate { });});
        }
        else
        {
            BindButtonEvent(instance.transform.Find("AlertBox/ConfirmButton"), onConfirm);
        }
        
        BindButtonEvent(instance.transform.Find("AlertBox/CancelButton"), delegate { });
    }
        
    public static void ShowNetworkFailedAlert(System.Action action)
    {
        ShowAlert("连接失败，请检查您的网络。", action);
    }

    public static void ShowPlatformNotInstallAlert(Apollo.ApolloPlatform platform)
    {
        string name = (platform == Apollo.ApolloPlatform.QQ) ? "QQ" : "微信";
        ShowAlert("您还没有安装" + name + "哦！", delegate { });
    }

    public static void ShowExitAlert()
    {
        ShowAlert("确定要退出游戏？", () =>
        {
            GameTools.Quit();
        }, () =>
        {
        }, AlertType.NORMAL);
    }
    
    /// <summary>
    /// LOCKED, so no other alert can replace it before the player confirms and is logged out.
    /// </summary>
    public static void ShowLoginTokenExpiredAlert()
    {
        ShowAlert("登录态过期，请重新登录。", () =>
        {
            TSDKWrapper.Instance.Logout(true);
        }, null, AlertType.LOCKED);
    }
    
    public static void ShowPunishAlert()
    {
        ShowAlert("由于违规操作，账号被封停。请规范游戏行为。", () =>
        {
            TSDKWrapper.Instance.Logout(false);
        }, null, AlertType.LOCKED);
    }
    
    /// <summary>
    /// Unlike the overload above, this one is NORMAL and its confirm does nothing, so it shows the
    /// unban time without logging out.
    /// </summary>
    public static void ShowPunishAlert(DateTime expired)
    {
        string content = "解封时间：" + expired.ToString ("yyyy年M月d日HH点mm分，") ;
        
        ShowAlert("由于违规操作，账号被封停。" + content + "请规范游戏行为。", delegate(){}, null, AlertType.NORMAL);
    }
    
}
