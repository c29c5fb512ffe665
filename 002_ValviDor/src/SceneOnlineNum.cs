using System;
using System.Collections.Generic;

/// <summary>
/// Online player counts per scene, from the RspOnlineNumber replies to the requests the match
/// lobby sends (U2TMsgOnlineNumber). The reply handler is (re-)registered whenever a listener
/// subscribes, so it is in place before the lobby's request goes out.
/// </summary>
public static class SceneOnlineNum
{
    private static event Action<uint, int> onUpdate = (id, value) => { };

    private static readonly Dictionary<uint, int> Numbers = new Dictionary<uint, int>();

    public static event Action<uint, int> OnOnlineNumberUpdate
    {
        add
        {
            TSDKWrapper.Instance.RegisterMessageHandler<TSDKMessage.T2UMsgOnlineNumber>(TSDKMessage.TSDKToUnity.RspOnlineNumber, false, OnOnlineNumber);
            onUpdate += value;
        }
        remove
        {
            onUpdate -= value;
        }
    }

    /// <summary>
    /// Null until a reply for the scene has arrived.
    /// </summary>
    public static int? GetOnlineNumber(uint sceneId)
    {
        int value;
        return Numbers.TryGetValue(sceneId, out value) ? value : (int?)null;
    }

    private static void OnOnlineNumber(int length, TSDKMessage.T2UMsgOnlineNumber message)
    {
        uint sceneId = (uint)message.sceneID;
        Numbers[sceneId] = message.onlineNum;
        onUpdate(sceneId, message.onlineNum);
    }
}
