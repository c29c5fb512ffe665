// Stands in for the TSS anti-cheat SDK's Unity manager: Initialize only logs.
using UnityEngine;

public class TssUnityManager
{
    private static TssUnityManager instance;
    public static TssUnityManager Instance
    {
        get { return instance ?? (instance = new TssUnityManager()); }
    }

    public void Initialize()
    {
        Debug.Log("TSS: Initialize");
    }
}
