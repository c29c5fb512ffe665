/*
 * Shows the waiting or in-game panel. The constructor first destroys any existing
 * "MakeAmatchRoot", then instantiates the MakeAmatchUI prefab under "UI Root" with that name. It
 * fills in the rank and the remaining table count from the match info. Remove destroys the panel
 * by name.
 */
using UnityEngine;
using TSDKMessage;

namespace ValviDor.MakeAmatch
{
    /// <summary>
    /// 等待对局/在对局中管理器
    /// 进入比赛时显示 ，当收到推送时移除
    /// </summary>
    public class MakeAmatchManager
    {
        public MakeAmatchUI makeAmatchUI;

        public MakeAmatchManager(TSDKMessage.RspMatchInfo stRoundInfoExt)
        {
            #region 当前已存在时 进行销毁
            GameObject exist = GameObject.Find("MakeAmatchRoot");
            if (exist != null)
            {
                // Destroy takes effect at the end of the frame. Until then two objects named
                // MakeAmatchRoot can coexist, and a Find by that name may return either one.
                GameObject.Destroy(exist);
                exist = null;
            }
            #endregion

            GameObject uiRoot = GameObject.Find("UI Root").gameObject;
            GameObject prefab = Resources.Load("Prefabs/Match/MakeAmatchUI") as GameObject;
            GameObject compeRoot = NGUITools.AddChild(uiRoot, prefab);
            compeRoot.name = "MakeAmatchRoot";
            // The component is kept public so callers can reach the panel's setters.
            makeAmatchUI = compeRoot.GetComponent<MakeAmatchUI>();
            makeAmatchUI.SetCurrentRankID(stRoundInfoExt.iRank);
            makeAmatchUI.SetSurplusTable(stRoundInfoExt.iTableInPlayNum);
        }

        /// <summary>
        /// 删除等待对局/对局中界面，使用晋升/淘汰界面代替
        /// </summary>
        public void Remove()
        {
            // Lookup by name, so only an object called exactly MakeAmatchRoot is removed.
            GameObject makeAmatchRoot = GameObject.Find("MakeAmatchRoot");
            if (makeAmatchRoot != null)
            {
                GameObject.Destroy(makeAmatchRoot);
                makeAmatchRoot = null;
            }
        }
    }
}
