/*
 * Shows a prize-wheel popup with a five-day login-reward strip and a twelve-sector wheel. It loads
 * its status, decides whether spins are free or cost diamonds, then loads two XML configs before
 * InitWheelUI fills the UI. A spin asks for the result and turns the pointer on a repeating timer
 * until the result index arrives, the minimum spin time has passed and the pointer sits on the
 * winning sector. An end animation then runs, the result panel appears, and ReceiveReward either
 * reloads the status or counts down the remaining free spins.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Lobby.DailyBonus;

public class LuckyWheel : MonoBehaviour
{
    /// <summary>
    /// Holds the widgets and reward text for one slot: a login-reward day in dailyMissionDatas or a
    /// wheel sector in wheelDatas.
    /// </summary>
    class LuckyWheelData
    {
        public UILabel ItemNameLabel;
        public UITexture ItemTexture;
        public UILabel CurrentDayLabel;
        public string ReceiveRewardItemName;
        public int ReceiveRewardItemNum;
        public int ItemID;
    }

    /// <summary>
    /// Five login-reward days; Awake fills the slots from children "bg/daily/0" to "bg/daily/4", so
    /// the prefab must have those children.
    /// </summary>
    LuckyWheelData[] dailyMissionDatas = new LuckyWheelData[5];
    /// <summary>
    /// Twelve wheel sectors, each 30 degrees wide (12 × 30 = 360), which is why the reward index is
    /// multiplied by 30 wherever angles are worked out.
    /// </summary>
    LuckyWheelData[] wheelDatas = new LuckyWheelData[12];

    enum USER_PRIVILEGE_TYPE
    {
        NORMAL,
        SQ_MEMBER,
        WX_MEMBER,
    }

    enum LUCKY_WHEEL_TYPE
    {
        FREE,
        PAY,
    }

    /// <summary>
    /// Only InitWheelUI raises this to a member type, and it never sets it back to NORMAL;
    /// RequestLuckyWheelResult reads it to set the member flag in the spin request.
    /// </summary>
    USER_PRIVILEGE_TYPE userPrivilegeType = USER_PRIVILEGE_TYPE.NORMAL;
    LUCKY_WHEEL_TYPE luckyWheelType = LUCKY_WHEEL_TYPE.FREE;
    /// <summary>
    /// Null until the first InitWheelUI, so the change animation plays only when a later reload
    /// switches between free and pay.
    /// </summary>
    LUCKY_WHEEL_TYPE? lastLuckyWheelType = null;

    UILabel ContinuousDay;
    int iSucLoginDay = 0;
    int iTodayCount = 0;
    int iFreeCount = 0;
    int luckyWheelConfigID = 0;
    int iDiamondCost = 0;

    Transform rotatePointer;
    Transform receiveTran;
    Transform luckyWheelTran;
    UIButton BtnGo;
    GameObject loadingObj;

    PopupController popupController = null;

    LuckyWheelConfig luckyWheelConfig = null;
    LoginRewardsConfig loginRewardsConfig = null;

    /// <summary>
    /// Result fields filled by the spin reply; iLoginRewardIndex starts at -1, and the result and
    /// receive code treat any value outside 0..4 as "no login reward".
    /// </summary>
    int iLuckyRewardIndex = 0;
    int iLoginRewardIndex = -1;
    int iExRewardReason = 0;
    int iExRewardNum = 0;
    int iExLoginRewardNum = 0;

    /// <summary>
    /// Timing state for the pointer: -2 in endRotateTime and rewardIndex is a marker for "not set
    /// yet", placed by StartLuckyWheel.
    /// </summary>
    float startRotateTime = 0;
    float endRotateTime = 0;
    float deltaTime = 0;
    float targetAngle = 0;
    float minRotateTime = 0;
    float rewardIndex = 0;
    float smoothTime = 0;
    int rotateSpeed = 0;
    bool isEndRotate = false;

    GameObject readyAni;
    GameObject lightAni;
    GameObject loopAni;
    GameObject focusLightAni;
    GameObject endAni;
    GameObject changeAni;
    /// <summary>
    /// Sector the pointer was in on the previous tick; 11 is the value the tick code gives for
    /// angles under 15, which is the pointer's rest position at zero.
    /// </summary>
    int tempRotateAngles = 11;

    /// <summary>
    /// Adds the popup prefab under the first UIRoot found; the new object's Awake starts the whole
    /// load chain.
    /// </summary>
    public static void ShowLuckyWheel()
    {
        var mainUI = GameObject.FindObjectOfType<UIRoot>();
        NGUITools.AddChild(mainUI.gameObject, Resources.Load("Prefabs/Popup/LuckyWheel") as GameObject);
    }

    /// <summary>
    /// Gets login days and free-spin count, then requests the configs. If the PopupController
    /// already fetched them, they are reused without a network call.
    /// </summary>
    void RequestLuckyWheelStatus()
    {
        // The cached path clears isRequestLuckyWheel below, so every later reload (for example
        // after the last free spin) goes to the network.
        if (popupController != null && popupController.isRequestLuckyWheel)
        {
            iSucLoginDay = popupController.iSucLoginDay;
            ContinuousDay.text = iSucLoginDay.ToString();

            iTodayCount = popupController.iTodayCount;
            iFreeCount = popupController.iFreeCount;
            // Any free spin left makes this a free spin; at zero the wheel switches to the pay
            // look and price.
            luckyWheelType = iFreeCount > 0 ? LUCKY_WHEEL_TYPE.FREE : LUCKY_WHEEL_TYPE.PAY;
            luckyWheelConfigID = popupController.luckyWheelConfigID;

            const int loginRewardsConfigID = 100;
            const int brokeShopConfigID = 2;
            // This path asks for a third config ID besides the wheel and login-reward IDs; the
            // reply handler only matches the first two, so that one is logged and nothing more.
            int[] iConfigIDs = new int[3] { luckyWheelConfigID, loginRewardsConfigID, brokeShopConfigID };
            if (popupController.isRequestBrokeShop)
            {
                TSDKWrapper.Instance.RequestBrokeShopConfig(false);
            }
            RequestCustomizeConfig(iConfigIDs);

            popupController.isRequestLuckyWheel = false;

            return;
        }

        // The handler is registered before the request is sent so the reply can't arrive
        // unhandled; LoadLuckyWheelFail is also passed as the fallback callback with a limit of
        // 10.
        TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgLuckyWheelStatus>(
            TSDKMessage.TSDKToUnity.OnNotifyLuckyWheelStatus,
            (int x, TSDKMessage.T2UMsgLuckyWheelStatus y) =>
            {
                if (y.iRet == 0)
                {
                    iSucLoginDay = y.iSucLoginDay;
                    ContinuousDay.text = iSucLoginDay.ToString();

                    iTodayCount = y.iTodayCount;
                    iFreeCount = y.iFreeCount;
                    luckyWheelType = iFreeCount > 0 ? LUCKY_WHEEL_TYPE.FREE : LUCKY_WHEEL_TYPE.PAY;
                    luckyWheelConfigID = y.iConfigID;

                    const int loginRewardsConfigID = 100;
                    int[] iConfigIDs = new int[2] { luckyWheelConfigID, loginRewardsConfigID };
                    RequestCustomizeConfig(iConfigIDs);
                }
                else
                {
                    LoadLuckyWheelFail();
                    Logger.Log("ShowLuckyWheel Fail ! iRet={0}", y.iRet);
                }
            },
            LoadLuckyWheelFail, 10);

        TSDKMessage.U2TMsgCommon info = new TSDKMessage.U2TMsgCommon();
        info.cmdId = (int)TSDKMessage.UnityToTSDK.ReqLuckyWheelStatus;
        TSDKWrapper.Instance.OnTSDKMessage(info);
        Logger.Log("******RequestLuckyWheelStatus!******");
    }

    /// <summary>
    /// Requests configs by ID and, on reply, parses the wheel config (iConfigIDs[0]) and the
    /// login-reward config (iConfigIDs[1]) as XML, then builds the UI.
    /// </summary>
    void RequestCustomizeConfig(int[] iConfigIDs)
    {
        TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UCustomizeConfig>(
            TSDKMessage.TSDKToUnity.OnNotifyCustomizeConfig,
            (int x, TSDKMessage.T2UCustomizeConfig y) =>
            {
                // A parse error is caught and logged, and InitWheelUI still runs; a config that
                // failed or was absent stays null and its UI section is skipped.
                if (y.result == 0)
                {
                    try
                    {
                        for (int i = 0; i < y.configNum; i++)
                        {
                            // Entries are matched by ID, not by position, so the reply may list
                            // them in any order; an entry with configLen 0 leaves the field null.
                            if (y.customizeConfigContents[i].iID == iConfigIDs[0])
                            {
                                if (y.customizeConfigContents[i].configLen > 0)
                                {
                                    XmlSerializer deserializer = new XmlSerializer(typeof(LuckyWheelConfig));
									TextReader reader = new StreamReader(new MemoryStream(y.customizeConfigContents[i].configContent, 0, y.customizeConfigContents[i].configLen));
                                    // XmlResolver is null, so the reader does not fetch external
                                    // resources named in the XML.
                                    luckyWheelConfig = (LuckyWheelConfig)deserializer.Deserialize(XmlReader.Create(reader, new XmlReaderSettings { XmlResolver = null }));
                                }
                            }
                            else if (y.customizeConfigContents[i].iID == iConfigIDs[1])
                            {
                                if (y.customizeConfigContents[i].configLen > 0)
                                {
                                    XmlSerializer deserializer = new XmlSerializer(typeof(LoginRewardsConfig));
									TextReader reader = new StreamReader(new MemoryStream(y.customizeConfigContents[i].configContent, 0, y.customizeConfigContents[i].configLen));
                                    loginRewardsConfig = (LoginRewardsConfig)deserializer.Deserialize(XmlReader.Create(reader, new XmlReaderSettings { XmlResolver = null }));
                                }
                            }
                            Logger.Log("RequestCustomizeConfig.customizeConfigContents[{0}].iID={1},configLen={2}", i, y.customizeConfigContents[i].iID, y.customizeConfigContents[i].configLen);
                        }
                    }
                    catch (System.Exception e)
                    {
                        Logger.Log("CustomizeConfig Deserialize fail ! Exception:{0}", e.Message);
                    }
                    InitWheelUI();

                    Logger.Log("RequestCustomizeConfig.configNum={0}", y.configNum);
                }
                else
                {
                    LoadLuckyWheelFail();
                    Logger.Log("RequestCustomizeConfig fail, result:{0}", y.result);
                }
            },
            LoadLuckyWheelFail, 10);

        // Both configs are cleared before the request so stale data from an earlier load cannot
        // fill the UI if the reply lacks an entry.
        luckyWheelConfig = null;
        loginRewardsConfig = null;
        TSDKMessage.U2TMsgCustomizeConfig info = new TSDKMessage.U2TMsgCustomizeConfig();
        info.cmdId = (int)TSDKMessage.UnityToTSDK.ReqCustomizeConfig;
        info.iConfigNum = iConfigIDs.Length;
        // The message carries a fixed ten-slot ID array; CopyTo throws if more than ten IDs are
        // passed.
        info.iConfigIDs = new int[10];
        iConfigIDs.CopyTo(info.iConfigIDs, 0);
        TSDKWrapper.Instance.OnTSDKMessage(info);
        Logger.Log("******RequestCustomizeConfig!******");
    }

    /// <summary>
    /// Sends the spin request and stores the reward indices. The pointer is already turning, and it
    /// only starts to stop once rewardIndex moves off -2.
    /// </summary>
    void RequestLuckyWheelResult()
    {
        TSDKWrapper.Instance.RegisterMessageHandlerWithTimeLimit<TSDKMessage.T2UMsgLuckyWheelResult>(
            TSDKMessage.TSDKToUnity.OnNotifyLuckyWheelResult,
            (int x, TSDKMessage.T2UMsgLuckyWheelResult y) =>
            {
                if (y.iRet == 0)
                {
                    iLuckyRewardIndex = y.iLuckyRewardIndex;
                    iLoginRewardIndex = y.iLoginRewardIndex;
                    iExRewardReason = y.iExRewardReason;
                    iExRewardNum = y.iExRewardNum;
                    iExLoginRewardNum = y.iExLoginRewardNum;
                    // A lucky index of -1 leaves rewardIndex at -2, so the pointer keeps spinning.
                    if (iLuckyRewardIndex != -1)
                    {
                        rewardIndex = iLuckyRewardIndex;
                    }
                    Logger.Log("RequestLuckyWheelResult.iLuckyRewardIndex={0},iLoginRewardIndex={1},iExRewardReason={2},iExRewardNum={3},iExLoginRewardNum={4}"
                        , iLuckyRewardIndex, iLoginRewardIndex, iExRewardReason, iExRewardNum, iExLoginRewardNum);
                }
                else
                {
                    // Code 101 shows the token-expired alert instead of the connection-failure
                    // alert, which would destroy the popup.
                    if (y.iRet == 101)
                    {
                        Alert.ShowLoginTokenExpiredAlert();
                    }
                    else
                    {
                        LoadLuckyWheelFail();
                    }
                    Logger.Log("RequestLuckyWheelResult Fail ! iRet={0}", y.iRet);
                }
            },
            LoadLuckyWheelFail, 5);

        TSDKMessage.U2TMsgLuckyWheelResult info = new TSDKMessage.U2TMsgLuckyWheelResult();
        info.cmdId = (int)TSDKMessage.UnityToTSDK.ReqLLuckyWheelResult;
        info.iConfigID = luckyWheelConfigID;
        info.iDiamondCost = iDiamondCost;
        // Members of either platform program send 1 in iReserver; everyone else sends 0.
        if (userPrivilegeType == USER_PRIVILEGE_TYPE.SQ_MEMBER || userPrivilegeType == USER_PRIVILEGE_TYPE.WX_MEMBER)
        {
            info.iReserver = 1;
        }
        else
        {
            info.iReserver = 0;
        }
        TSDKWrapper.Instance.OnTSDKMessage(info);
        Logger.Log("******RequestLuckyWheelResult!******");
    }

    /// <summary>
    /// Starts a spin: resets the pointer state, sends the result request and starts the 20 ms tick.
    /// </summary>
    void StartLuckyWheel()
    {
        // The balance check runs only on the pay wheel and when a diamond balance is cached.
        // iDiamondCost is the configured pay price and is the same value sent with the spin request.
        if (luckyWheelType == LUCKY_WHEEL_TYPE.PAY && LocalStorage.Diamond != null)
        {
            if (LocalStorage.Diamond.Value < iDiamondCost)
            {
                Alert.ShowAlert("钻石不足了，立即去补充一些？",
                    () =>
                    {
                        StoreNew.ShowStore(1);
                    }, () => { }, AlertType.NORMAL);
                return;
            }
        }
        // isEndRotate lets RotateWheelPointer work out its target angle only once per spin;
        // rewardIndex -2 blocks any stop until the reply arrives.
        isEndRotate = true;
        deltaTime = 0.02f;
        startRotateTime = Time.time + deltaTime;
        endRotateTime = -2f;
        rewardIndex = -2f;
        // Random.Range with ints excludes the upper bound, so rotateSpeed is 7, 8 or 9 while the
        // float ranges include both ends.
        minRotateTime = Random.Range(2f, 4f);
        rotateSpeed = Random.Range(7, 10);
        smoothTime = Random.Range(1f, 3f);
        rotatePointer.localEulerAngles = Vector3.zero;
        RequestLuckyWheelResult();
        // The button stays disabled until ShowLuckyWheelResultUI turns it back on, which stops a
        // second spin while one is running.
        BtnGo.isEnabled = false;

        InvokeRepeating("RotateWheelPointer1", deltaTime, deltaTime);
        StartRotateAnimation();
    }

    /// <summary>
    /// The tick in use: turns the pointer 5 degrees clockwise at a fixed rate and stops it once the
    /// minimum time has passed, a result has arrived and the angle matches the winning sector.
    /// </summary>
    void RotateWheelPointer1()
    {
        if (Time.time - startRotateTime >= minRotateTime && rewardIndex != -2)
        {
            // localEulerAngles.z lies in [0, 360), so sector 0's target of 360 can never match the
            // general test below; it is caught instead near zero. For other sectors with
            // targetAngle 0, rewardIndex 3 stops at z = 270, which the 5-degree steps reach
            // exactly.
            if (rewardIndex == 0 && (rotatePointer.localEulerAngles.z > -1) && (rotatePointer.localEulerAngles.z < 1))
            {
                CancelInvoke("RotateWheelPointer1");
                StartCoroutine(StartRewardAnimation());
                return;
            }
            else if ((int)rotatePointer.localEulerAngles.z - targetAngle == (360f - rewardIndex * 30f))
            {
                // CancelInvoke must run before the coroutine starts, or the next tick would keep
                // turning the pointer under the end animation.
                CancelInvoke("RotateWheelPointer1");
                StartCoroutine(StartRewardAnimation());
                return;
            }
        }

        rotatePointer.Rotate(Vector3.forward, -5f);
        UnityEngine.Debug.LogError(rotatePointer.localEulerAngles.z);

        // Maps the angle to a 30-degree sector index: z = 100 gives (100 - 15) / 30 = 2, and
        // anything under 15 gives 11.
        var pointAngle = rotatePointer.localEulerAngles.z;
        var rotateAngles = pointAngle < 15 ? 11 : (int)(pointAngle - 15) / 30;

        // The loop highlight only moves when the sector changes; 30 × (int)(100 / 30) = 90 snaps
        // it to the sector start.
        if (rotateAngles != tempRotateAngles)
        {
            if (!loopAni.activeInHierarchy)
            {
                loopAni.SetActive(true);
            }
            loopAni.transform.localEulerAngles = new Vector3(0, 0, 30 * (int)(pointAngle / 30));
        }

        tempRotateAngles = rotateAngles;
    }

    /// <summary>
    /// Smoothed pointer: the speed rises from 0 to rotateSpeed over smoothTime seconds, then falls
    /// back to 0 once near a target chosen so the coast ends on the winning sector.
    /// </summary>
    void RotateWheelPointer()
    {
        float lerpValue = Mathf.Lerp(0, rotateSpeed, (Time.time - startRotateTime) * (1 / smoothTime));
        if (Time.time - startRotateTime >= minRotateTime && rewardIndex != -2)
        {
            if (isEndRotate == true)
            {
                // The target is the sector angle plus the distance the pointer will cover while
                // slowing down, so braking starts that far before the sector. For example
                // rewardIndex 2 with a 404-degree coast gives (300 + 404) % 360 = 344.
                targetAngle = (360f - rewardIndex * 30f + CalculateAnimRotateAngle()) % 360f;
                isEndRotate = false;
            }
            float seconSpeed = lerpValue;
            // The window of rotateSpeed + 1 degrees is wider than one step, so a pass over the
            // target can't skip it; the -2 check keeps the first braking time.
            if (Mathf.Abs(rotatePointer.localEulerAngles.z - targetAngle) <= rotateSpeed + 1 && endRotateTime == -2f)
            {
                endRotateTime = Time.time;
            }
            if (endRotateTime != -2f)
            {
                // Speed falls linearly from rotateSpeed to 0 over smoothTime seconds after braking
                // begins; at 0 the spin ends and the reward animation starts.
                seconSpeed = Mathf.Lerp(rotateSpeed, 0, (Time.time - endRotateTime) * (1 / smoothTime));
                if (seconSpeed <= 0)
                {
                    CancelInvoke("RotateWheelPointer");
                    StartCoroutine(StartRewardAnimation());
                    return;
                }
            }
            rotatePointer.Rotate(Vector3.forward, -seconSpeed);
        }
        else
        {
            rotatePointer.Rotate(Vector3.forward, -lerpValue);
        }

        var pointAngle = rotatePointer.localEulerAngles.z;
        var rotateAngles = pointAngle < 15 ? 11 : (int)(pointAngle - 15) / 30;
        if (rotateAngles != tempRotateAngles)
        {
            if (!loopAni.activeInHierarchy)
            {
                loopAni.SetActive(true);
            }
            loopAni.transform.localEulerAngles = new Vector3(0, 0, 30 * (int)(pointAngle / 30));
        }

        tempRotateAngles = rotateAngles;
    }

    /// <summary>
    /// Adds up the per-tick braking speeds to estimate how far the pointer moves while slowing.
    /// With deltaTime 0.02, smoothTime 2 and rotateSpeed 8 there are 100 steps totalling about 8 ×
    /// 50.5 = 404 degrees; deltaTime must be nonzero, so this only makes sense after
    /// StartLuckyWheel set it.
    /// </summary>
    float CalculateAnimRotateAngle()
    {
        float angle = 0;
        for (float i = 1f / deltaTime * smoothTime, k = 0; k < i; k++)
        {
            angle += Mathf.Lerp(rotateSpeed, 0, k / i);
        }
        return angle;
    }

    /// <summary>
    /// Fills the result panel with the wheel prize and, when the reply gave one, the login prize,
    /// adding the extra amounts from the reply to each configured count.
    /// </summary>
    void ShowLuckyWheelResultUI()
    {
        BtnGo.isEnabled = true;
        receiveTran.gameObject.SetActive(true);
        var luckyReward = receiveTran.FindChild("IconBg/LuckyReward");
        // With a login prize the wheel prize moves left to x = -88 to make room; without one it is
        // centred and the login slot is hidden and cleared.
        if (iLoginRewardIndex >= 0 && iLoginRewardIndex != -1 && iLoginRewardIndex < dailyMissionDatas.Length)
        {
            luckyReward.localPosition = new Vector3(-88f, 24f, 0);
            var loginReward = receiveTran.FindChild("IconBg/LoginReward");
            loginReward.gameObject.SetActive(true);
            loginReward.GetComponent<UITexture>().mainTexture = dailyMissionDatas[iLoginRewardIndex].ItemTexture.mainTexture;
            loginReward.FindChild("Label").GetComponent<UILabel>().text = dailyMissionDatas[iLoginRewardIndex].ReceiveRewardItemName + (dailyMissionDatas[iLoginRewardIndex].ReceiveRewardItemNum + iExLoginRewardNum);
        }
        else
        {
            luckyReward.localPosition = new Vector3(0f, 24f, 0);
            var loginReward = receiveTran.FindChild("IconBg/LoginReward");
            loginReward.gameObject.SetActive(false);
            loginReward.GetComponent<UITexture>().mainTexture = null;
            loginReward.FindChild("Label").GetComponent<UILabel>().text = string.Empty;
        }

        // The label is the name ending in "×" plus the total count, so a configured 100 with
        // iExRewardNum 20 reads name×120.
        luckyReward.GetComponent<UITexture>().mainTexture = wheelDatas[iLuckyRewardIndex].ItemTexture.mainTexture;
        luckyReward.FindChild("Label").GetComponent<UILabel>().text = wheelDatas[iLuckyRewardIndex].ReceiveRewardItemName + (wheelDatas[iLuckyRewardIndex].ReceiveRewardItemNum + iExRewardNum);
    }

    /// <summary>
    /// Confirms the result: marks the claimed login day, refreshes currency, resets the pointer and
    /// effects, then updates the free-spin count.
    /// </summary>
    void ReceiveReward()
    {
        if (iLoginRewardIndex >= 0 && iLoginRewardIndex != -1 && iLoginRewardIndex < dailyMissionDatas.Length)
        {
            dailyMissionDatas[iLoginRewardIndex].ItemNameLabel.transform.parent.GetComponent<UISprite>().alpha = 0.5f;
            dailyMissionDatas[iLoginRewardIndex].ItemNameLabel.transform.parent.parent.FindChild("getted").gameObject.SetActive(true);
        }
        // Diamond and money balances are queried again so the next pay-spin balance check uses
        // current values.
        CGIManager.GetDiamondNumber(null);
        TSDKWrapper.Instance.QueryPlayerMoney(LocalStorage.Uin);
        receiveTran.gameObject.SetActive(false);
        rotatePointer.localEulerAngles = Vector3.zero;
        InitAnimationGameObject();
        // At one free spin, the one just used was the last, so the status is reloaded and the
        // wheel may switch to pay; above one the count only drops locally, and at zero (pay)
        // nothing changes.
        if (iFreeCount == 1)
        {
            loadingObj.SetActive(true);
            luckyWheelTran.gameObject.SetActive(false);
            RequestLuckyWheelStatus();
        }
        else if (iFreeCount > 1)
        {
            iFreeCount--;
        }
    }

    /// <summary>
    /// Any load or request failure ends here: confirming the alert destroys the popup.
    /// </summary>
    void LoadLuckyWheelFail()
    {
        Alert.ShowAlert("连接失败，请检查您的网络。", () =>
        {
            Destroy(gameObject);
        }, null, AlertType.NORMAL);
    }

    /// <summary>
    /// Caches the widgets by child path, wires up the close, go and confirm buttons, then starts
    /// the status request; every path looked up here must exist in the prefab.
    /// </summary>
    void Awake()
    {
        // The PopupController, if one exists, supplies cached status data and is destroyed
        // together with this popup in OnDestroy.
        popupController = FindObjectOfType<PopupController>();

        luckyWheelTran = transform.FindChild("LuckyWheel");

        for (int i = 0; i < dailyMissionDatas.Length; i++)
        {
            LuckyWheelData dailyMissionData = new LuckyWheelData();
            var transformRef = luckyWheelTran.FindChild("bg/daily");
            dailyMissionData.ItemNameLabel = transformRef.FindChild(i + "/icon/Label").GetComponent<UILabel>();
            dailyMissionData.ItemTexture = transformRef.FindChild(i + "/icon/Texture").GetComponent<UITexture>();
            dailyMissionData.CurrentDayLabel = transformRef.FindChild(i + "/icon/Sprite/Label").GetComponent<UILabel>();

            dailyMissionDatas[i] = dailyMissionData;
        }

        ContinuousDay = luckyWheelTran.FindChild("bg/ContinuousDay").GetComponent<UILabel>();
        for (int i = 0; i < wheelDatas.Length; i++)
        {
            LuckyWheelData wheelData = new LuckyWheelData();
            var transformRef = luckyWheelTran.FindChild("wheel/wheel");
            wheelData.ItemNameLabel = transformRef.FindChild(i + "/Label").GetComponent<UILabel>();
            wheelData.ItemTexture = transformRef.FindChild(i + "/Texture").GetComponent<UITexture>();

            wheelDatas[i] = wheelData;
        }

        luckyWheelTran.FindChild("bg/close").GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
        {
            Destroy(gameObject);
        }));

        BtnGo = luckyWheelTran.FindChild("wheel/go").GetComponent<UIButton>();
        BtnGo.onClick.Add(new EventDelegate(() =>
        {
            StartLuckyWheel();
        }));
        rotatePointer = BtnGo.transform.FindChild("pointer");

        receiveTran = transform.FindChild("Receive");
        receiveTran.FindChild("Confirm").GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
        {
            ReceiveReward();
        }));

        loadingObj = transform.FindChild("loading").gameObject;

        var effect = luckyWheelTran.FindChild("wheel/Effect");

        readyAni = effect.FindChild("Ready").gameObject;
        lightAni = effect.FindChild("Light").gameObject;
        loopAni = effect.FindChild("Loop").gameObject;
        focusLightAni = effect.FindChild("FocusLight").gameObject;
        changeAni = effect.FindChild("Change").gameObject;

        // Runs last so the reply handlers can use every field cached above.
        RequestLuckyWheelStatus();
    }

    /// <summary>
    /// Hides the loading view, styles the wheel as free or pay, shows any member bonus text, and
    /// fills sectors and login days from whichever configs were parsed.
    /// </summary>
    void InitWheelUI()
    {
        loadingObj.SetActive(false);
        luckyWheelTran.gameObject.SetActive(true);

        var scaleCircle1Texs = readyAni.transform.FindChild("ready_g1").GetComponentsInChildren<UITexture>();
        var scaleCircle2Texs = readyAni.transform.FindChild("ready_g2").GetComponentsInChildren<UITexture>();

        var greenTex = Resources.Load("Textures/LuckyWheel/GreenRay") as Texture;
        var yellowTex = Resources.Load("Textures/LuckyWheel/YellowRay") as Texture;

        // Compared before lastLuckyWheelType is updated, so the change effect marks a switch
        // between two loads.
        if (lastLuckyWheelType != null && lastLuckyWheelType.Value != luckyWheelType)
        {
            changeAni.SetActive(true);
        }
        lastLuckyWheelType = luckyWheelType;

        if (luckyWheelType == LUCKY_WHEEL_TYPE.PAY)
        {
            transform.FindChild("LuckyWheel/wheel/wheelTop").GetComponent<UISprite>().spriteName = "WheelTop2";
            transform.FindChild("LuckyWheel/wheel/wheel").GetComponent<UITexture>().mainTexture = Resources.Load("Textures/LuckyWheel/Wheel2") as Texture;
            transform.FindChild("LuckyWheel/wheel/go/go").localPosition = new Vector3(0f, 16f, 0f);
            transform.FindChild("LuckyWheel/wheel/go/Label").gameObject.SetActive(true);
            for (int i = 0; i < scaleCircle1Texs.Length; i++)
            {
                scaleCircle1Texs[i].mainTexture = yellowTex;
            }
            for (int i = 0; i < scaleCircle2Texs.Length; i++)
            {
                scaleCircle2Texs[i].mainTexture = yellowTex;
            }
        }
        else
        {
            transform.FindChild("LuckyWheel/wheel/wheelTop").GetComponent<UISprite>().spriteName = "WheelTop1";
            transform.FindChild("LuckyWheel/wheel/wheel").GetComponent<UITexture>().mainTexture = Resources.Load("Textures/LuckyWheel/Wheel1") as Texture;
            transform.FindChild("LuckyWheel/wheel/go/go").localPosition = Vector3.zero;
            transform.FindChild("LuckyWheel/wheel/go/Label").gameObject.SetActive(false);
            for (int i = 0; i < scaleCircle1Texs.Length; i++)
            {
                scaleCircle1Texs[i].mainTexture = greenTex;
            }
            for (int i = 0; i < scaleCircle2Texs.Length; i++)
            {
                scaleCircle2Texs[i].mainTexture = greenTex;
            }
        }

        // Member status is read only for the current platform; the bonus panel appears only when
        // the VIP setting is enabled.
        var privilegeSetting = ConfigProvider.Instance.GetConfig<IOSPrivateConfig>();
        if (LoginManager.CurrentPlatform == Apollo.ApolloPlatform.QQ)
        {
            if (LocalStorage.SQMemberStatus)
            {
                userPrivilegeType = USER_PRIVILEGE_TYPE.SQ_MEMBER;
            }
        }
        else if (LoginManager.CurrentPlatform == Apollo.ApolloPlatform.Wechat)
        {
            if (LocalStorage.WXMemberStatus)
            {
                userPrivilegeType = USER_PRIVILEGE_TYPE.WX_MEMBER;
            }
        }

        if (privilegeSetting.VipSetting.Enabled)
        {
            var privilege = transform.FindChild("LuckyWheel/privilege");
            if (LoginManager.CurrentPlatform == Apollo.ApolloPlatform.QQ)
            {
                privilege.gameObject.SetActive(true);
                if (LocalStorage.VipStatus.Value.isSuperVip)
                {
                    var qqvip = privilege.FindChild("Vip");
                    qqvip.FindChild("IconVip").gameObject.SetActive(false);
                    qqvip.FindChild("IconSvip").gameObject.SetActive(true);
                    qqvip.GetComponent<UILabel>().text = "超级会员免费轮盘奖励";
                    qqvip.FindChild("Label").GetComponent<UILabel>().text = "+" + privilegeSetting.VipSetting.QQSvipPercent;
                }
                else
                {
                    var qqvip = privilege.FindChild("Vip");
                    qqvip.FindChild("IconVip").gameObject.SetActive(true);
                    qqvip.FindChild("IconSvip").gameObject.SetActive(false);
                    qqvip.GetComponent<UILabel>().text = "QQ会员免费轮盘奖励";
                    qqvip.FindChild("Label").GetComponent<UILabel>().text = "+" + privilegeSetting.VipSetting.QQVipPercent;
                }
                var gamecenter = privilege.FindChild("GameCenter");
                gamecenter.gameObject.SetActive(true);
                gamecenter.GetComponent<UILabel>().text = "QQ游戏中心启动连续登录奖励";
                gamecenter.FindChild("icon").GetComponent<UISprite>().spriteName = "IconQQ";
                gamecenter.FindChild("Label").GetComponent<UILabel>().text = "+" + privilegeSetting.VipSetting.SQGameCenterPercent;
            }
            else if (LoginManager.CurrentPlatform == Apollo.ApolloPlatform.Wechat)
            {
                privilege.gameObject.SetActive(true);
                privilege.FindChild("Vip").gameObject.SetActive(false);
                var gamecenter = privilege.FindChild("GameCenter");
                gamecenter.gameObject.SetActive(true);
                gamecenter.GetComponent<UILabel>().text = "微信游戏中心启动连续登录奖励";
                gamecenter.FindChild("icon").GetComponent<UISprite>().spriteName = "IconWeChat";
                gamecenter.FindChild("Label").GetComponent<UILabel>().text = "+" + privilegeSetting.VipSetting.WXGameCenterPercent;
            }
        }

        // The price label is always set from the config, but it is only shown on the pay wheel.
        if (luckyWheelConfig != null)
        {
            iDiamondCost = luckyWheelConfig.DiamondPrice;
            transform.FindChild("LuckyWheel/wheel/go/Label").GetComponent<UILabel>().text = iDiamondCost.ToString();
            // Indexes the twelve-slot wheelDatas, so MaxRouletteItem above 12 would throw; a
            // sector shows its "BigPrize" label only when it has extra text.
            for (int i = 0; i < luckyWheelConfig.MaxRouletteItem; i++)
            {
                var probTran = wheelDatas[i].ItemNameLabel.transform.parent.FindChild("BigPrize");
                if (luckyWheelConfig.RouletteItems[i].strExtraDesc != string.Empty)
                {
                    probTran.gameObject.SetActive(true);
                    probTran.GetComponent<UILabel>().text = luckyWheelConfig.RouletteItems[i].strExtraDesc;
                }
                else
                {
                    probTran.gameObject.SetActive(false);
                }
                wheelDatas[i].ItemID = luckyWheelConfig.RouletteItems[i].strItemID;
                wheelDatas[i].ReceiveRewardItemName = luckyWheelConfig.RouletteItems[i].strItemName + "×";
                wheelDatas[i].ReceiveRewardItemNum = luckyWheelConfig.RouletteItems[i].nItemNum;
                wheelDatas[i].ItemNameLabel.text = luckyWheelConfig.RouletteItems[i].strItemNameOnWheel;
                wheelDatas[i].ItemTexture.mainTexture = null;
                ImageProvider.Instance.SetRemoteImage(wheelDatas[i].ItemTexture, luckyWheelConfig.RouletteItems[i].strIconURL);
            }
        }

        // Loops over all five day slots, so LoginRewardsItems needs at least five entries.
        if (loginRewardsConfig != null)
        {
            for (int i = 0; i < dailyMissionDatas.Length; i++)
            {
                // A day is greyed as collected if it is already past, or if it is today and no
                // free spins remain; with iSucLoginDay 3, day 3 is greyed only when iFreeCount is
                // 0.
                if (iSucLoginDay > loginRewardsConfig.LoginRewardsItems[i].strDayIndex || (iSucLoginDay == loginRewardsConfig.LoginRewardsItems[i].strDayIndex && iFreeCount <= 0))
                {
                    dailyMissionDatas[i].ItemNameLabel.transform.parent.GetComponent<UISprite>().alpha = 0.5f;
                    dailyMissionDatas[i].ItemNameLabel.transform.parent.parent.FindChild("getted").gameObject.SetActive(true);
                }
                dailyMissionDatas[i].ItemID = loginRewardsConfig.LoginRewardsItems[i].strItemID;
                dailyMissionDatas[i].ReceiveRewardItemName = loginRewardsConfig.LoginRewardsItems[i].strItemName + "×";
                dailyMissionDatas[i].ReceiveRewardItemNum = loginRewardsConfig.LoginRewardsItems[i].nItemNum;
                dailyMissionDatas[i].ItemNameLabel.text = loginRewardsConfig.LoginRewardsItems[i].strItemNameOnWheel;
                dailyMissionDatas[i].CurrentDayLabel.text = loginRewardsConfig.LoginRewardsItems[i].strDayIndex + "天";
                dailyMissionDatas[i].ItemTexture.mainTexture = null;
                ImageProvider.Instance.SetRemoteImage(dailyMissionDatas[i].ItemTexture, loginRewardsConfig.LoginRewardsItems[i].strIconURL);
            }
        }
    }

    void StartRotateAnimation()
    {
        readyAni.SetActive(false);
    }

    /// <summary>
    /// Plays the end effect turned to the winning sector, then shows the result panel about 2.2
    /// seconds later.
    /// </summary>
    IEnumerator StartRewardAnimation()
    {
        loopAni.SetActive(false);
        endAni = NGUITools.AddChild(focusLightAni.transform.parent.gameObject, Resources.Load("Prefabs/Prefabs_effects/LuckyWheelEndEffect") as GameObject);
        // -30 degrees per index points both effects at the same sector the pointer stopped on.
        var rotemp = new Vector3(0, 0, -30 * rewardIndex);
        endAni.transform.localEulerAngles = rotemp;
        focusLightAni.transform.localEulerAngles = rotemp;
        yield return new WaitForSeconds(0.2f);
        endAni.GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(1f);
        lightAni.SetActive(true);
        focusLightAni.SetActive(true);
        yield return new WaitForSeconds(1f);
        ShowLuckyWheelResultUI();
    }


    /// <summary>
    /// Puts the effects back to the pre-spin state after a result is received; resetting
    /// tempRotateAngles to 11 matches the pointer being reset to zero.
    /// </summary>
    void InitAnimationGameObject()
    {
        tempRotateAngles = 11;
        readyAni.SetActive(true);
        lightAni.SetActive(false);
        loopAni.SetActive(false);
        focusLightAni.SetActive(false);
        Destroy(endAni);
    }

    /// <summary>
    /// Removes all three reply handlers so a late reply does not run against this popup after it is
    /// gone.
    /// </summary>
    void OnDisable()
    {
        if (TSDKWrapper.Instance != null)
        {
            TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.OnNotifyLuckyWheelStatus);
            TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.OnNotifyCustomizeConfig);
            TSDKWrapper.Instance.UnRegisterMessageHandler(TSDKMessage.TSDKToUnity.OnNotifyLuckyWheelResult);
        }
    }

    /// <summary>
    /// Closing the wheel also destroys the PopupController object found in Awake.
    /// </summary>
    void OnDestroy()
    {
        if (popupController != null)
        {
            Destroy(popupController.gameObject);
        }
    }
}
