/*
 * Holds the FriendsToPlayManager given at construction and passes friend-ranking callbacks on to
 * it.
 */
using ValviDor.Model;

namespace ValviDor.FriendsToPlay
{
    public class Adapter
    {
        // Fields
        private FriendsToPlayManager friendManger;

        #region Constructors

        public Adapter(FriendsToPlayManager friendManger)
        {
            this.friendManger = friendManger;
        }

        #endregion Constructors

        /// <summary>
        /// 处理收到的好友排名数据
        /// </summary>
        private void OnReceiveFriendRankingData(int ILen, TSDKMessage.T2UMsgRankingListExtended message)
        {
            
        }

        /// <summary>
        /// Forwards with no arguments; the manager passed to the constructor must be non-null when
        /// this runs.
        /// </summary>
        private void OnReceiveFriendRankingDataFailed()
        {
            friendManger.OnReceiveFriendRankingDataFailed();
        }
    }
}
