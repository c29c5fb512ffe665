/*
 * Runs a timed tip on an NGUI object. A Show method sets the label, turns off the TweenAlpha,
 * activates the object and starts a vp_Timer on guideTimer. When the timer fires, or when
 * DismissTip is called early, the alpha tween fades from 1 to 0 over fadeOut and then destroys the
 * object. Instantiate spawns a tip prefab under the UI root and names it after the last segment of
 * its resource path.
 */
using UnityEngine;

public class RookieGuide : MonoBehaviour
{  
    public UILabel label;

    /// <summary>
    /// Total display time. The fade time is taken out of it.
    /// </summary>
    public float duration = 0;
    public float fadeOut = 0;
        
    /// <summary>
    /// One handle shared by every timer path, so any of them can cancel the pending callback.
    /// </summary>
    vp_Timer.Handle guideTimer = new vp_Timer.Handle();

    void OnDisable()
    {
        // When the object is unchecked, cancel the timers.
        if (guideTimer.Active)
            guideTimer.Cancel();
    }

    void OnEnable()
    {
        // When the object is enabled, cancel the timers.
        if (guideTimer.Active)
            guideTimer.Cancel();
    }

    // utility methods with no callbacks
    public void ShowConstantTip(string words)
    {
        this.label.text = words;

        var tweenAlpha = GetComponent<TweenAlpha>();
        tweenAlpha.enabled = false;

        this.gameObject.SetActive(true);

        // Example: duration 3 with fadeOut 0.5 waits 2.5 seconds. If duration is not above
        // fadeOut, the wait falls back to 1.5 seconds.
        var validDuration = duration - fadeOut;
        validDuration = validDuration > 0.001f ? validDuration : 1.5f;
        vp_Timer.In(validDuration, TimeUpCallback, guideTimer);
    }

    public void ShowConstantTipAllTimes(string words)
    {
        // Waits a fixed 9 seconds whatever duration is. fadeOut ends at 0.5, so the later fade
        // lasts 0.5 seconds.
        float processStayDuratuion = 9.0f;
        this.label.text = words;

        var tweenAlpha = GetComponent<TweenAlpha>();
        tweenAlpha.enabled = false;

        this.gameObject.SetActive(true);

        fadeOut = 0.0f;
        vp_Timer.In(processStayDuratuion, TimeUpCallback, guideTimer);
        fadeOut = 0.5f;
    }

    void TimeUpCallback()
    {
        if (guideTimer.Active)
            guideTimer.Cancel();

        //only fadeOut
        var tweenAlpha = GetComponent<TweenAlpha>();
        tweenAlpha.enabled = true;
        tweenAlpha.ResetToBeginning();
        tweenAlpha.from = 1;
        tweenAlpha.to = 0;
        tweenAlpha.duration = fadeOut;
        // EventDelegate.Set replaces any earlier finish handler, so only one destroy is
        // registered.
        EventDelegate.Set(tweenAlpha.onFinished, ()=>{
            GetComponent<TweenAlpha>().ResetToBeginning();
            this.gameObject.SetActive(false);     
            Destroy(this.gameObject);
        });
        tweenAlpha.Play(true);
    }

    //allows calling before tiptime
    public void DismissTip()
    {
        if (guideTimer.Active)
            guideTimer.Cancel();

        //only fadeOut
        var tweenAlpha = GetComponent<TweenAlpha>();
        tweenAlpha.enabled = true;
        tweenAlpha.ResetToBeginning();
        tweenAlpha.from = 1;
        tweenAlpha.to = 0;
        tweenAlpha.duration = fadeOut;
        EventDelegate.Set(tweenAlpha.onFinished, ()=>{
            GetComponent<TweenAlpha>().ResetToBeginning();
            this.gameObject.SetActive(false);            
            Destroy(this.gameObject);
        });
        tweenAlpha.Play(true);
    }

    public static GameObject Instantiate(string pref)
    {
        // Example: Prefabs/UI/Tip gives Tip. A path with no slash keeps the whole string, since
        // LastIndexOf returns -1.
        var prefName = pref.Substring(pref.LastIndexOf("/")+1);

        // Throws a UnityException if any active GameObject already has that name, so only one tip
        // per name exists at a time.
        foreach(GameObject goIn in FindObjectsOfType(typeof(GameObject)) as GameObject[]) {
            if (goIn.name == prefName)
                throw new UnityException("NONOOONOOOOONNONOONONONON!!!!!");          
        }
        
        UIRoot uiRoot = GameObject.FindObjectOfType<UIRoot>();
        GameObject target = (GameObject)UnityEngine.Resources.Load(pref);
        // Returns null when the resource cannot be loaded.
        if (target != null)
        {
            GameObject obj = NGUITools.AddChild(uiRoot.transform.gameObject, target);
            obj.name = prefName;
            return obj;
        }
        return null;
    }

}
