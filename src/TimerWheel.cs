using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Timers that call back after a delay, once or repeating. The first wheel made is the shared one
/// (sm_Instance). A wheel started with a_selfUpdate ticks itself every frame; otherwise its owner
/// calls Update each frame.
/// </summary>
public class TimerWheel
{
	public delegate void TimerCallback(Timer a_timer);

	public class Timer
	{
		public float			Delay			{ get; internal set; }
		public bool				Repeat			{ get; internal set; }
		public bool				UseScaledTime	{ get; internal set; }
		public object			UserData		{ get; internal set; }
		public float			Remaining		{ get; internal set; }

		internal TimerCallback	m_callback;
	}

	public static TimerWheel sm_Instance;

	private List<Timer>	m_timers	= new List<Timer>();
	private bool		m_bRunning;

	public TimerWheel()
	{
		if (sm_Instance == null)
		{
			sm_Instance = this;
		}
	}

	/// <summary>
	/// Starts the wheel. With a_selfUpdate it ticks itself once a frame through Runnable.
	/// </summary>
	public void Start(bool a_selfUpdate = true)
	{
		if (m_bRunning)
		{
			return;
		}
		m_bRunning = true;
		if (a_selfUpdate)
		{
			Runnable.Run(SelfUpdateCR(), "TimerWheel");
		}
	}

	/// <summary>
	/// Calls a_callback a_delay seconds from now, and every a_delay seconds after that when a_repeat.
	/// </summary>
	public Timer AddTimer(float a_delay, bool a_repeat, bool a_useScaledTime, TimerCallback a_callback, object a_userData)
	{
		Timer timer = new Timer();
		timer.Delay			= a_delay;
		timer.Repeat		= a_repeat;
		timer.UseScaledTime	= a_useScaledTime;
		timer.UserData		= a_userData;
		timer.Remaining		= a_delay;
		timer.m_callback	= a_callback;
		m_timers.Add(timer);
		return timer;
	}

	/// <summary>
	/// Advances every timer by the frame's time and calls back the ones that are due.
	/// </summary>
	public void Update()
	{
		if (!m_bRunning)
		{
			return;
		}
		foreach (Timer timer in m_timers.ToArray())
		{
			timer.Remaining -= timer.UseScaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
			if (timer.Remaining > 0.0f)
			{
				continue;
			}
			if (timer.Repeat && timer.Delay > 0.0f)
			{
				timer.Remaining += timer.Delay;
			}
			else
			{
				m_timers.Remove(timer);
			}
			if (timer.m_callback != null)
			{
				timer.m_callback(timer);
			}
		}
	}

	private IEnumerator SelfUpdateCR()
	{
		while (m_bRunning)
		{
			yield return null;
			Update();
		}
	}
}
