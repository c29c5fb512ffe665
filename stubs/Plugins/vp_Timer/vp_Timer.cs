// Stand-in for the vp_Timer plug-in: callbacks scheduled some seconds ahead on the virtual clock,
// run by a "Timers" object that survives scene loads; a handle tracks and cancels one of them.
using System.Collections.Generic;
using UnityEngine;

public class vp_Timer : MonoBehaviour
{
	public delegate void Callback();

	internal class Event
	{
		public int Id;
		public float DueTime;
		public Callback Function;
	}

	/// <summary>Active from scheduling until its callback has returned or it is cancelled.</summary>
	public class Handle
	{
		int m_Id;
		Event m_Event;

		internal void Attach(Event e)
		{
			m_Event = e;
			m_Id = e.Id;
		}

		public bool Active
		{
			get { return m_Event != null && m_Id != 0 && m_Event.Id == m_Id; }
		}

		public void Cancel()
		{
			if (Active) m_Event.Id = 0;
		}
	}

	static vp_Timer m_Instance;
	static int m_NextId = 1;

	readonly List<Event> m_Active = new List<Event>();

	static vp_Timer Instance
	{
		get
		{
			if (m_Instance == null)
			{
				GameObject go = new GameObject("Timers");
				m_Instance = go.AddComponent<vp_Timer>();
				DontDestroyOnLoad(go);
			}
			return m_Instance;
		}
	}

	/// <summary>A handle already in use is cancelled first: it tracks one timer at a time.</summary>
	public static void In(float delay, Callback callback, Handle timerHandle = null)
	{
		if (callback == null) return;
		Event e = new Event { Id = m_NextId++, DueTime = Time.time + Mathf.Max(0f, delay), Function = callback };
		if (timerHandle != null)
		{
			timerHandle.Cancel();
			timerHandle.Attach(e);
		}
		Instance.m_Active.Add(e);
	}

	public static void CancelAll()
	{
		if (m_Instance == null) return;
		foreach (Event e in m_Instance.m_Active) e.Id = 0;
	}

	public static void DestroyAll()
	{
		CancelAll();
		if (m_Instance != null) m_Instance.m_Active.Clear();
	}

	void Update()
	{
		float now = Time.time;
		List<Event> due = m_Active.FindAll(e => e.Id != 0 && e.DueTime <= now);
		due.Sort((a, b) => a.DueTime != b.DueTime ? a.DueTime.CompareTo(b.DueTime) : a.Id.CompareTo(b.Id));
		m_Active.RemoveAll(e => e.Id == 0);
		foreach (Event e in due)
		{
			if (e.Id == 0) continue;
			int id = e.Id;
			try { e.Function(); }
			finally
			{
				if (e.Id == id) e.Id = 0;
				m_Active.Remove(e);
			}
		}
	}
}
