/*
 * Shows the promotion screen. The constructor destroys any existing "PromotionRoot", instantiates
 * the RiseInRank prefab under "UI Root" with that name, and passes it the extended round info,
 * rank and remaining tables. Remove destroys the screen by name.
 */
using UnityEngine;
using TSDKMessage;

namespace ValviDor.Promotion
{
    public class PromotionManager
    {
        public PromotionUI promotionUI;

        public PromotionManager(TSDKMessage.RspMatchInfo matchInfo)
        {
            #region 当前已存在时 进行销毁
            // The old copy is only removed at the end of the frame, so both objects exist until
            // then.
            GameObject exist = GameObject.Find("PromotionRoot");
            if (exist != null)
            {
                GameObject.Destroy(exist);
                exist = null;
            }
            #endregion

            GameObject uiRoot = GameObject.Find("UI Root").gameObject;
            GameObject prefab = Resources.Load("Prefabs/Match/RiseInRank") as GameObject;
            GameObject promotionRoot = NGUITools.AddChild(uiRoot, prefab);
            promotionRoot.name = "PromotionRoot";
            promotionUI = promotionRoot.GetComponent<PromotionUI>();
            // Receives the nested stRoundInfoExt record, while rank and table count come from
            // top-level fields.
            promotionUI.SetPromotionUiData(matchInfo.stRoundInfoExt);
            promotionUI.SetCurrentRankID(matchInfo.iRank);
            promotionUI.SetSurplusTable(matchInfo.iTableInPlayNum);
        }

        public void Remove()
        {
            // Lookup by name; if no PromotionRoot exists, nothing happens.
            GameObject promotionRoot = GameObject.Find("PromotionRoot");
            if (promotionRoot != null)
            {
                GameObject.Destroy(promotionRoot);
                promotionRoot = null;
            }
        }
    }
}
