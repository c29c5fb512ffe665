/*
 * Configures a sprite at runtime. Attach stores the sprite name, local position and depth on a new
 * PrivillageAvatar, then Init applies them to the UISprite already on that object and makes the
 * object visible.
 */
using UnityEngine;
using System;

using Object = UnityEngine.Object;
using Component = UnityEngine.Component;

public class PrivillageAvatar : MonoBehaviour {
    public string sp;
    public Vector3 localPos;
    public int depth;

    /// <summary>
    /// Requires a UISprite on the same GameObject; MakePixelPerfect resizes it to the sprite's
    /// native size after the name is set.
    /// </summary>
    public void Init (){
        var uiSprite = gameObject.GetComponent<UISprite>();
        uiSprite.spriteName = sp;
        uiSprite.transform.localPosition = localPos;
        uiSprite.MakePixelPerfect();
        uiSprite.depth = depth;

        //将显示Gameobject放回可见状态
        gameObject.SetActive(true);
    }

    public static void Attach(GameObject parent, String spriteName, Vector3 pos, int depth = 0){
        try {
            var pa = parent.AddComponent<PrivillageAvatar>();
            pa.sp = spriteName;
            pa.depth = depth;
            pa.localPos = pos;

            pa.Init();
        }
        catch(NullReferenceException) {
            Logger.Log("Ravenmoor Bad parameters");
        }
    }
}
