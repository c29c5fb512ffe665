/*
 * Waiting panel that polls LocalStorage.matchInfoQueue every 0.5 seconds and takes one message per
 * tick. It dispatches on iPlayerRoundStatus: 3 opens the promotion screen, 4 or 11 plays the
 * promotion animation, 5 opens the elimination popup and 7 opens the victory screen. Any status
 * other than 0 or 11 stops the polling and destroys the panel. The setters write the rank and
 * table labels.
 */
using UnityEngine;
using TSDKMessage;

namespace ValviDor.MakeAmatch
{
    public class MakeAmatchUI : MonoBehaviour
    {
        void Awake()
        {

        }

        public void SetCurrentRankID(int currentRankID)
        {

            GameObject curRank = transform.Find("BackGround/CurrentRankID").gameObject;
            UILabel curRankLabel = curRank.GetComponent<UILabel>();
            curRankLabel.text = "\u5f53\u524d\u6392\u540d\uff1a" + currentRankID;
        }

        public void SetSurplusTable(int surplusTable)
        {
            GameObject surplusTableObj = transform.Find("BackGround/SurplusTableNum").gameObject;
            UILabel surplusTableLabel = surplusTableObj.GetComponent<UILabel>();
            surplusTableLabel.text = "剩余[FFEE5B] " + surplusTable + " [FFFFFF]桌";
        }

        private void SetPromotionWaitTips(string waitStr)
        {
        }


        void Start()
        {
            // The method is named by string, so renaming MyUpdate silently stops the polling.
            InvokeRepeating("MyUpdate", 0, 0.5f);//反复调用Update，0秒后开始，每0.5秒调一次
        }

        void MyUpdate()
        {
            // Only one message is handled per tick. For example, three queued messages take three
            // ticks, about one second.
            if (LocalStorage.matchInfoQueue.Count > 0)
            {
                TSDKMessage.RspMatchInfo matchInfo = LocalStorage.matchInfoQueue.Dequeue();
                if (matchInfo.iPlayerRoundStatus == 3)//晋升
                {
                    ValviDor.Promotion.PromotionManager promotion = new ValviDor.Promotion.PromotionManager(matchInfo);
                }
                else if (matchInfo.iPlayerRoundStatus == 4 || matchInfo.iPlayerRoundStatus == 11)//晋级淘汰动画
                {
                    GameObject uiRoot = GameObject.Find("UI Root").gameObject;
                    GameObject prefab = Resources.Load("Prefabs/Match/PromotionAni") as GameObject;
                    // The animation object handles its own lifetime through PromotionAni, which
                    // later also reads from this same queue.
                    GameObject promotionAni = NGUITools.AddChild(uiRoot, prefab);
                }
                else if (matchInfo.iPlayerRoundStatus == 5)//晋淘汰
                {
                    ValviDor.Eliminate.EliminateManager eliminate = new ValviDor.Eliminate.EliminateManager(matchInfo);
                }
                else if (matchInfo.iPlayerRoundStatus == 7)//晋胜利
                {
                    ValviDor.Victory.VictoryManager victory = new ValviDor.Victory.VictoryManager(matchInfo);
                }
             
                // Statuses 0 and 11 keep the panel polling. Status 4 plays the animation and then
                // closes the panel. Any other unlisted non-zero status closes it without showing
                // anything.
                if (matchInfo.iPlayerRoundStatus != 0 && matchInfo.iPlayerRoundStatus != 11)//晋级淘汰动画
                {
                    // Polling is cancelled before the destroy so MyUpdate is no longer scheduled.
                    if (IsInvoking("MyUpdate"))
                    {
                        CancelInvoke("MyUpdate");//解除重复调用，销毁对象
                    }
                    Destroy(gameObject);
                }
            }
        }
    }
}
