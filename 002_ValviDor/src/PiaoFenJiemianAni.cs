/*
 * Schedules its own removal when enabled: after a fixed 2.5-second wait the coroutine destroys the
 * GameObject, then unloads assets nothing references.
 */
using UnityEngine;
using System.Collections;
using ValviDor.Model;
public class PiaoFenJiemianAni : MonoBehaviour 
{
    void OnEnable()
    {
        StartCoroutine(Animation_Receive_Destroy(gameObject));
    }

    public IEnumerator Animation_Receive_Destroy(GameObject go)
    {
        float ySeconds = 2.5f;
        yield return new WaitForSeconds(ySeconds);
        
        Destroy(go);
        go = null;
        Resources.UnloadUnusedAssets();
    }
}
