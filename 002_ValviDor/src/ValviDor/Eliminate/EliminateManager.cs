/*
 * Shows the elimination popup. The constructor instantiates the EliminateUI prefab under "UI
 * Root", names it "EliminateRoot" and passes it the rank from the match info. Remove destroys the
 * popup by that name and empties the shared match-info queue.
 */
using UnityEngine;

namespace ValviDor.Eliminate
{
    public class EliminateManager
    {
        public EliminateUI eliminateUI;

        public EliminateManager(TSDKMessage.RspMatchInfo eli_VicMatchInfo)
        {
            // If "UI Root" is missing, Find returns null and this throws.
            GameObject uiRoot = GameObject.Find("UI Root").gameObject;

            GameObject prefab = Resources.Load("Prefabs/Match/EliminateUI") as GameObject;
            GameObject eliRoot = NGUITools.AddChild(uiRoot, prefab);
            eliRoot.name = "EliminateRoot";
            eliminateUI = eliRoot.GetComponent<EliminateUI>();
            eliminateUI.SetRank(eli_VicMatchInfo.iRank);
        }

        /// <summary>
        /// 移除淘汰界面
        /// </summary>
        public void Remove()
        {
            GameObject eliminateRoot = GameObject.Find("EliminateRoot");
            if (eliminateRoot != null)
            {
                GameObject.Destroy(eliminateRoot);
                eliminateRoot = null;
            }

            // The queue is cleared even when no popup is found, so any pending match messages are
            // dropped.
            LocalStorage.matchInfoQueue.Clear();
        }
    }
}
