/*
 * Counts down a tutorial clock in whole ticks using vp_Timer. StartTimer resets any running count,
 * marks the TutorialPlaySceneData clock active and schedules the first tick after the delay. Each
 * tick lowers TimerNum by one and reschedules itself after the interval until TimerNum reaches
 * zero, when the callback runs once. StopTimer and OnDestroy set the stop flag, so any tick still
 * pending does nothing.
 */
using UnityEngine;

namespace ValviDor.Model
{
    public class TutorialCounterTimer : MonoBehaviour
    {
	    public float TimerNum{ get; private set; }
        bool m_TimerStop;
        float m_TimerDelay;
        float m_TimerInterval;
        public GamingTimerType TimerNumType{ get; private set; }
		public vp_Timer.Callback CallBackFuntion;//回调函数
		vp_Timer.Handle TimerHandle = new vp_Timer.Handle();//计时器对象
        private static TutorialCounterTimer instance = null;
        public static TutorialCounterTimer Instance
        {
            get
            {
                return instance;
            }
        }
	
        // Use this for initialization
        void Awake()
        {
            // Only the first instance becomes Instance; OnDestroy clears it only while it still
            // points to this one.
            if (instance == null)
            {
                instance = this;
            }
        }

        void Start()
        {
            Logger.Log("++++++TutorialCounterTimer Start++++++");
        }

        public void OnDestroy()
        {
            Logger.Log("++++++TutorialCounterTimer  Destory++++++");

            m_TimerStop = true;
            if (instance == this) instance = null;
            vp_Timer.CancelAll();
            vp_Timer.DestroyAll();
        }

        ~TutorialCounterTimer()
        {
        }

        public void TimerCallBack()
        {
            if(m_TimerStop) return;

            // With TimerNum at zero or below, a tick does nothing, so a count started at 0 never
            // calls back. For example, timerNum 3 with delay 0.5 and interval 1 fires the callback
            // at about 2.5 seconds, after ticks that leave 2, 1 and 0.
            if (TimerNum > 0)
            {
                TimerNum -= 1;
                if (TimerNum <= 0)
                {
                    if(CallBackFuntion!=null)
                        CallBackFuntion();
                }
                else
                {
                    ContinueNextTimer();
                }
            }
        }

        void ContinueNextTimer()
        {
			// Cancels the handle first so it is never scheduled twice.
			if( TimerHandle.Active )
				TimerHandle.Cancel();

            if (!m_TimerStop)
	        {
				vp_Timer.In( m_TimerInterval, TimerCallBack, TimerHandle);
 	        }
        }

		public void StartTimer(float delay, float interval, float timerNum, 
		                       GamingTimerType timerType, vp_Timer.Callback callback, 
		                       bool noTick = false )
        {
            StopTimer();

            m_TimerDelay = delay;
            m_TimerInterval = interval;
            CallBackFuntion = callback;
            TimerNum = timerNum;
            TimerNumType = timerType;
            m_TimerStop = false;
            TutorialPlaySceneData mc = GetComponent<TutorialPlaySceneData>();
            mc.ClockActive = true;
            // With noTick, nothing is scheduled, and the count only moves if TimerCallBack is
            // called from elsewhere.
            if (!noTick)
            {
				vp_Timer.In( m_TimerDelay, TimerCallBack, TimerHandle);
            }
        }

        public void StopTimer()
        {
            m_TimerStop = true;
            TimerNum = 0;

            if( TimerHandle.Active )
                TimerHandle.Cancel();

            // Needs TutorialPlaySceneData on the same GameObject, as StartTimer does.
            TutorialPlaySceneData mc = GetComponent<TutorialPlaySceneData>();
            mc.ClockActive = false;
        }
    }
}
