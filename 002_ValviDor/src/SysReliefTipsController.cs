/*
 * Keeps one persistent instance that, while enabled, listens for LocalStorage's relief-beans
 * notice and shows the cached relief message as a top prompt one frame later.
 */
using System;
using System.Collections;
using UnityEngine;
using Ver;
using Show = ValviDor.Prompt.Top;

public class SysReliefTipsController : MonoBehaviour
{
    static private SysReliefTipsController instance;

    /// <summary>
    /// Finds an existing instance, or creates a host object when none is found, and marks it to
    /// survive scene loads on every access.
    /// </summary>
    public static SysReliefTipsController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(SysReliefTipsController)) as SysReliefTipsController;
            }
            if (instance == null)
            {
                var go = new GameObject("SysReliefTipsController");
                instance = go.AddComponent(typeof(SysReliefTipsController)) as SysReliefTipsController;
                Logger.Log("SysReliefTips was Generated Automaticly");
            }
            DontDestroyOnLoad(instance.gameObject);
            return instance;
        }

    }

    void OnEnable()
    {
        LocalStorage.SysReliefBeansNotify += showReliefBeansTips;
    }

    void OnDisable()
    {
        LocalStorage.SysReliefBeansNotify -= showReliefBeansTips;
    }

    public void PrepareRegisterReliefBeans()
    {
        TSDKWrapper.Instance.registerSysReliefBeans();
    }

    public void showReliefBeansTips()
    {
        Logger.Log("showReliefBeansTips");
        StartCoroutine(PlayAnimation());
    }


    /// <summary>
    /// Yields one frame, then shows SysReliefMsg if it is set, with every occurrence of one
    /// character removed.
    /// </summary>
    private IEnumerator PlayAnimation()
    {
        yield return null;
        if (LocalStorage.SysReliefMsg != null)
        {
            Logger.Log("SysReliefTips: Displaying prompt.");
            var tipStr = LocalStorage.SysReliefMsg.Replace("�", string.Empty);
            Show.Show(tipStr);
        }
    }
}
