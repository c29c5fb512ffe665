/*
 * Shows the promotion waiting screen during a match and polls for round results.
 * SetPromotionUiData passes the current step, the step count and the per-step messages to
 * RiseInRank, which activates the layout for that count and marks each step as passed, current or
 * upcoming. Start schedules MyUpdate on a timer, and MyUpdate consumes queued RspMatchInfo
 * messages from LocalStorage.matchInfoQueue. A message either refreshes the rank and table labels
 * or ends this screen, after optionally opening another view.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using CustomerData;
using PartyProtocol;
using Http;
using ValviDor;
namespace ValviDor.Promotion
{
    using ValviDor.Model;

    public class PromotionUI:MonoBehaviour
    {
        void Awake()
        {
        }


        /// <summary>
        /// The +1 makes the current step one-based, so a value of 2 highlights step 3.
        /// </summary>
        public void SetPromotionUiData(TSDKMessage.RspMatchRoundInf stRoundInfoExt)
        {
            //设置晋级对象   
            RiseInRank(stRoundInfoExt.nCurUpgradeWaitingMsgNum + 1, stRoundInfoExt.nUpgradeWaitingMsgNum, stRoundInfoExt.astUpgradeWaitingMsg);
        }


        /// <summary>
        /// Only 1 to 5 steps are supported. Layouts are named by the count minus one, so 3 steps
        /// use Promotion_bg2. Steps run from 1 to promotionNum and read proStrArr[i-1].
        /// </summary>
        void RiseInRank(int currentPromotionPro, int promotionNum, TSDKMessage.RspMatchEveryRoundInf[] proStrArr)
        {
            if(promotionNum<=0 || promotionNum>5)
            {
                return;
            }
            GameObject promotionGo = transform.Find("BackGround/Promotion_bg"+(promotionNum-1)).gameObject;
            if(promotionGo!=null)
            {
                promotionGo.SetActive(true);
                for (int i = 1; i < promotionNum+1; i++)
                {
                    GameObject promotionBg = promotionGo.transform.Find("Promotion_bg"+i).gameObject;
                    GameObject lightBg = promotionGo.transform.Find("Promotion_Lightbg"+i).gameObject;
                    GameObject highLightBg = promotionGo.transform.Find("Promotion_HighLightbg"+i).gameObject;
                    if (promotionBg != null && lightBg != null && highLightBg!=null && proStrArr != null)
                    {
                        Logger.Log("proStrArr[i].szUpgradeWaitingMsg " + proStrArr[i-1].szUpgradeWaitingMsg);
                        // Earlier steps show the lit background, the current step the highlighted
                        // one, and later steps the plain one, each writing its message into its
                        // own PromotionLevelLab. With promotionNum 4 and currentPromotionPro 2,
                        // step 1 is lit, step 2 highlighted, and steps 3 and 4 plain.
                        if (i < currentPromotionPro)
                        {
                            promotionBg.SetActive(false);
                            lightBg.SetActive(true);
                            highLightBg.SetActive(false);
                            UILabel lightBgLab = lightBg.transform.Find("PromotionLevelLab").GetComponent<UILabel>();
                            lightBgLab.text = TSDKWrapper.GetString(proStrArr[i-1].szUpgradeWaitingMsg,0);
                        }
                        else if (i == currentPromotionPro)
                        {
                            promotionBg.SetActive(false);
                            lightBg.SetActive(false);
                            highLightBg.SetActive(true);
                            UILabel highLightBgLab = highLightBg.transform.Find("PromotionLevelLab").GetComponent<UILabel>();
                            highLightBgLab.text = TSDKWrapper.GetString(proStrArr[i-1].szUpgradeWaitingMsg,0);

                        }
                        else if (i > currentPromotionPro)
                        {
                            promotionBg.SetActive(true);
                            lightBg.SetActive(false);
                            highLightBg.SetActive(false);
                            // The last step's plain background keeps its label unchanged.
                            if (i != promotionNum)
                            {
                                UILabel promotionBgLab = promotionBg.transform.Find("PromotionLevelLab").GetComponent<UILabel>();
                                promotionBgLab.text = TSDKWrapper.GetString(proStrArr[i-1].szUpgradeWaitingMsg,0);
                            }
                        }
                    }
                }
            }

        }

        public void SetCurrentRankID(int currentRankID)
        {
            GameObject surplusTableGo = transform.Find("BackGround/CurrentRankID").gameObject;
            UILabel surplusTableLab = surplusTableGo.GetComponent<UILabel>();
            surplusTableLab.text = "当前排名：" + currentRankID;
        }

        public void SetSurplusTable(int surplusTable)
        {
            GameObject surplusTableGo = transform.Find("BackGround/SurplusTableNum").gameObject;
            UILabel surplusTableLab = surplusTableGo.GetComponent<UILabel>();
            // The bracketed hex codes are NGUI colour tags: the count is drawn in one colour and
            // the text after it goes back to white.
            surplusTableLab.text = "剩余[FFEE5B] " + surplusTable + " [FFFFFF]桌";
        }

        public void SetPromotionWaitTips(string waitStr)
        {
            GameObject promotionDesGo = transform.Find("BackGround/WaitDescribe").gameObject;
            UILabel promotionDesLab = promotionDesGo.GetComponent<UILabel>();
            promotionDesLab.text = waitStr;
        }
        /// <summary>
        /// First poll after one second, then every half second until MyUpdate destroys the object.
        /// </summary>
        void Start()
        {
            InvokeRepeating("MyUpdate", 1, 0.5f);
        }

        /// <summary>
        /// Handles at most one queued message per tick. Statuses 4 and 11 play the promotion
        /// animation, 5 builds the elimination view and 7 the victory view. Any status other than 3
        /// stops the polling and destroys this screen, while 3 only refreshes the rank and the
        /// remaining table count.
        /// </summary>
        void MyUpdate()
        {
            if(LocalStorage.matchInfoQueue.Count > 0)
            {
                TSDKMessage.RspMatchInfo info = LocalStorage.matchInfoQueue.Dequeue();
                if(info.iPlayerRoundStatus == 4 || info.iPlayerRoundStatus == 11)
                {
                    ShowPromotionAni();
                }
                else if(info.iPlayerRoundStatus == 5)
                {
                    new Eliminate.EliminateManager(info);
                }
                else if(info.iPlayerRoundStatus == 7)
                {
                    new Victory.VictoryManager(info);
                }
                if(info.iPlayerRoundStatus != 3)
                {
                    if(IsInvoking("MyUpdate"))
                    {
                        CancelInvoke("MyUpdate");
                    }
                    Destroy(this.gameObject);
                }
                else
                {
                    SetCurrentRankID(info.iRank);
                    SetSurplusTable(info.iTableInPlayNum);
                }
            }
        }

        public void ShowPromotionAni()
        {
            // The animation goes under the UI root rather than under this object, so it outlives
            // this screen when MyUpdate destroys it.
            GameObject rootGo = GameObject.Find("UI Root").gameObject;
            GameObject promotionAni = Resources.Load("Prefabs/Match/PromotionAni") as GameObject;
            GameObject cgo = NGUITools.AddChild(rootGo,promotionAni);
        }

    }


}
