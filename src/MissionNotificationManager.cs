using System;
using System.Collections.Generic;
using Platform.MissionSystem;

/// <summary>
/// The mission notifications waiting for the star map's banner and alert mark; OnStatusQueued
/// tells the banner of each one queued.
/// </summary>
public class MissionNotificationManager : Singleton<MissionNotificationManager>
{
	/// <summary>Whether the day's "missions end soon" notification went out.</summary>
	public bool m_hurryNotificationSent;

	private Queue<MissionState> m_stateQueue = new Queue<MissionState>();

	public event Action OnStatusQueued;

	public Queue<MissionState> StateQueue
	{
		get { return m_stateQueue; }
	}

	public void Enqueue(MissionState a_state)
	{
		m_stateQueue.Enqueue(a_state);
		if (OnStatusQueued != null)
		{
			OnStatusQueued();
		}
	}

	public MissionState DequeueMissionState()
	{
		return m_stateQueue.Dequeue();
	}

	public bool HasNotifications()
	{
		return m_stateQueue.Count > 0;
	}

	public void ClearAllNotifications()
	{
		m_stateQueue.Clear();
	}

	public void MissionHurry()
	{
		Enqueue(MissionState.MISSION_HURRY);
	}

	public void SetHurryNotification()
	{
		m_hurryNotificationSent = true;
	}
}
