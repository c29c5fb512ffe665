using UnityEngine;

/// <summary>
/// Base of a scene component reached through T.Instance. The instance is looked up when first
/// asked for, and again once it has been destroyed, so subclasses keep their own Awake.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}
