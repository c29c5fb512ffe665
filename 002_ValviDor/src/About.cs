/*
 * Spawns the about panel under the scene's UI root and fills its version label. Closing destroys
 * the panel at once and reopens settings without the slide-in.
 */
using UnityEngine;

public class About : MonoBehaviour
{
    public UILabel banbenhao;

    void Awake()
    {
        banbenhao.text = "版本号：V2.9.23";
    }

    void OnDisable()
    {
    }

    void OnEnable()
    {
    }

    public static void ShowAbout()
    {
        UIRoot root = GameObject.FindObjectOfType<UIRoot>();

        GameObject prefab = (GameObject)Resources.Load("Prefabs/guanyuPanel");
        NGUITools.AddChild(root.transform.gameObject, prefab);
    }

    public void Close()
    {
        DestroyImmediate(this.gameObject);
        Setting.ShowSetting(false);
    }
}
