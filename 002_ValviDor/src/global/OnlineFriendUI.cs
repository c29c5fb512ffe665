using UnityEngine;

namespace global
{
    /// <summary>
    /// The friends-to-play panel (prefab Prefabs/FriendToPlayRoot).
    /// </summary>
    public class OnlineFriendUI : MonoBehaviour
    {
        /// <summary>
        /// The friend ranking could not be fetched: the player is told so.
        /// </summary>
        public void OnReceiveFriendRankingDataFailed()
        {
            ValviDor.Prompt.Top.Show("获取好友数据失败，请稍后再试。");
        }
    }
}
