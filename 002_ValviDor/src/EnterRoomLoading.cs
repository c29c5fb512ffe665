using UnityEngine;

/// <summary>
/// The "entering the room" overlay (prefab Prefabs/Prefabs_effects/EnterRoomLoading); at most one
/// lies under the UI root.
/// </summary>
public class EnterRoomLoading : MonoBehaviour
{
    /// <summary>
    /// Shows the overlay, or keeps the one already shown. A null prompt keeps the prefab's text.
    /// </summary>
    public static void Show(string prompt)
    {
        var uiRoot = FindObjectOfType<UIRoot>();
        var loading = uiRoot.gameObject.GetComponentInChildren<EnterRoomLoading>();

        // An existing overlay is reused, so repeated calls do not stack loading screens.
        if (!loading)
        {
            var prefab = Resources.Load("Prefabs/Prefabs_effects/EnterRoomLoading") as GameObject;
            var obj = NGUITools.AddChild(uiRoot.gameObject, prefab);

            // Zero offsets on every side stretch the mask over the whole UIRoot.
            var mask = obj.transform.Find("Mask").gameObject.GetComponent<UISprite>();
            mask.SetAnchor(uiRoot.gameObject, 0, 0, 0, 0);

            if (prompt != null)
            {
                obj.transform.Find("Content/Text").gameObject.GetComponent<UILabel>().text = prompt;
            }
        }
    }

    public static void Kill()
    {
        var uiRoot = FindObjectOfType<UIRoot>();
        var loading = uiRoot.gameObject.GetComponentInChildren<EnterRoomLoading>();

        if (loading)
        {
            Destroy(loading.gameObject);
        }
    }
}
