/*
 * Counts down in steps with vp_Timer. StartTimer stores the settings and schedules the first tick
 * after the delay. Each tick lowers TimerNum and schedules the next tick one interval later, until
 * the count reaches zero and the callback runs once. StopTimer and OnDestroy set the stop flag, so
 * any tick still pending returns early. The first instance to wake is exposed as a static
 * singleton.
 */
using UnityEngine;
namespace ValviDor.Model 
{
    public class CounterTimer : MonoBehaviour
    {
        static CounterTimer instance = null;
        public float TimerNum{get;private set;}
        public PlaySceneData.GamingTimerType TimerNumType{get;private set;}
        public static CounterTimer Instance
        {
            get
            {
                return instance;
            }

        }
        void Awake()
        {
         // Only the first instance becomes the singleton; later ones are not registered.
         if (instance == null)
            {
                instance = this;
            }
        }

        void Start()
        {
            Logger.Log("++++++CounterTimer Start++++++");
        }

        public void OnDestroy()
        {
            Logger.Log("++++++CounterTimer  Destory++++++");
            m_TimerStop = true;
            if (instance == this) instance = null;
            
        }

        ~CounterTimer()
        {
        }

        vp_Timer.Handle TimerHandle = new vp_Timer.Handle();
        
        bool m_TimerStop;
        float m_TimerDelay;
        float m_TimerInterval;
        public vp_Timer.Callback CallBackFuntion;

        public void TimerCallBack()
        {
            if (m_TimerStop) return;

            // With TimerNum at 3, the first two ticks lower it to 2 and 1 and reschedule. The
            // third reaches 0 and calls the callback without scheduling again.
            if (TimerNum > 0)
            {
                TimerNum--;
                if (TimerNum <= 0)
                {
                    if (CallBackFuntion != null) CallBackFuntion();
                    return;
                }
                ContinueNextTimer();
            }
        }
        
        void ContinueNextTimer()
        {
            // Cancelling first leaves at most one pending tick on the shared handle.
            if (TimerHandle.Active) TimerHandle.Cancel();
            if(!m_TimerStop)vp_Timer.In(m_TimerInterval, TimerCallBack, TimerHandle);
        }

        public void StartTimer(float delay, float interval, float timerNum, PlaySceneData.GamingTimerType timerType, vp_Timer.Callback callback)
        {
            // Stopping first cancels any earlier countdown, so its ticks cannot change the new
            // state.
            StopTimer();
            m_TimerDelay = delay;
            m_TimerInterval = interval;
            CallBackFuntion = callback;
            TimerNum = timerNum;
            TimerNumType = timerType;
            m_TimerStop = false;
            PlaySceneData.Instance.ClockActive = true;
            vp_Timer.In(m_TimerDelay, TimerCallBack, TimerHandle);
        }

        public void StopTimer()
        {
            m_TimerStop = true;
            TimerNum = 0;
            if (TimerHandle.Active) TimerHandle.Cancel();
            PlaySceneData.Instance.ClockActive = false;
        }
    }
}
