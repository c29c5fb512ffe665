/*
 * Holds five integer ids for a server, room, scene, series and game, plus a readable summary of
 * them.
 */
namespace TSDKMessage
{
    using System.Runtime.InteropServices;
    using UnityEngine;



    #region 消息结构
    /// <summary>
    /// Sequential layout with Pack 1 keeps the five ints in declaration order with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CTSvrInfo
    {
        public int iServerId;
        public int iRoomId;
        public int iSceneId;
        public int iSeriesId;
        public int iGameId;

        public override string ToString()
        {
            return string.Format("Series{0} Game{1} Svr{2} Room{3} Scene{4}", iSeriesId, iGameId, iServerId, iRoomId, iSceneId); ;
        }
    }
    #endregion
}
