/*
 * Self-destroying animation. Awake starts a coroutine that waits 2.5 seconds, destroys its own
 * object and unloads unused assets. It then takes at most one pending match-info message and, when
 * that message has round status 0, opens the waiting screen through MakeAmatchManager.
 */
using UnityEngine;
using System.Collections;
using ValviDor;

public class PromotionAni : MonoBehaviour
{
    void Awake()
    {
        StartCoroutine(Animation_Receive_Destroy(gameObject));
    }

    public IEnumerator Animation_Receive_Destroy(GameObject go)
    {
        float seconds = 2.5f;
        yield return new WaitForSeconds(seconds);
        // Destroy is deferred to the end of the frame, so the rest of this step still runs even
        // though the coroutine lives on this object.
        GameObject.Destroy(go);
        go = null;
        Resources.UnloadUnusedAssets();

        // Only one queued message is taken here; any others stay in the queue.
        if (LocalStorage.matchInfoQueue.Count > 0)
        {
            TSDKMessage.RspMatchInfo matchInfo = LocalStorage.matchInfoQueue.Dequeue();
            if (matchInfo.iPlayerRoundStatus == 0)//等待失败
            {
                ValviDor.MakeAmatch.MakeAmatchManager makeAwait = new ValviDor.MakeAmatch.MakeAmatchManager(matchInfo);
            }
        }
    }
}
