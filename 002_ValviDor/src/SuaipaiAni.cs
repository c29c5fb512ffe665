/*
 * Removes its own GameObject one second after each enable, then asks Unity to unload assets that
 * are no longer referenced.
 */
using UnityEngine;
using System.Collections;
using Apollo.Framework;

public class SuaipaiAni : MonoBehaviour {
	public SuaipaiAni()
	{}
	
	void OnEnable()
	{
        StartCoroutine(Animation_Receive_Destroy(this.gameObject));
		
	}

    public IEnumerator Animation_Receive_Destroy(GameObject go)
    {
        float seconds = 1.0f;
        yield return new WaitForSeconds(seconds);
        Destroy(go);
        go = null;
		Resources.UnloadUnusedAssets();
    }
}
