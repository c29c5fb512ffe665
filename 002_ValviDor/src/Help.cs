/*
 * Spawns the help panel under the scene's UI root and returns it, throwing
 * InvalidOperationException if no instance comes back. Close destroys the panel at once.
 */
using UnityEngine;

public class Help : MonoBehaviour
{
    void Awake()
    {
    }

    void OnDisable()
    {
    }

    void OnEnable()
    {
    }

    public static GameObject ShowHelp()
    {
        UIRoot root = GameObject.FindObjectOfType<UIRoot>();

        GameObject prefab = (GameObject)Resources.Load("Prefabs/bangzhuPanel");
        GameObject go = NGUITools.AddChild(root.transform.gameObject, prefab);

        if (go == null){
            /** LOAD_FAILED_ERROR */
            throw new System.InvalidOperationException();
        }
        return go;
    }

    public void Close()
    {
        DestroyImmediate(this.gameObject);
    }
}
