using UnityEngine;
/// <summary>
/// Called from animation events to destroy or hide the animated object.
/// </summary>
public class AnimationDestory : MonoBehaviour {

    void Awake() {

    }

    void Start() {
    }
	
	public void OnCompleted()
    {
        // Destroy only takes effect at the end of this frame, so the unload below may not reclaim
        // this object's own assets until a later unload.
        Destroy(gameObject);
        Resources.UnloadUnusedAssets();//按道理来说切换场景自带这个功能，为了解决动画播放完毕之后资源不被释放问题，加入这个功能
    }

    public void DestroyParent() {
        Destroy(transform.parent.gameObject);
        Resources.UnloadUnusedAssets();
    }

    public void OnCompleted_DailyMission() {

        // Removes the great-grandparent, so this object must sit exactly three levels below the
        // root it is meant to clear.
        Destroy(gameObject.transform.parent.parent.parent.gameObject);
        Resources.UnloadUnusedAssets();
    }

    public void OnCompleted_InActive() {
        gameObject.SetActive(false);
    }
}
