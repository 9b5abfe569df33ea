/*
 * Drives a notification banner and an alert icon from the mission-state queue held by
 * MissionNotificationManager. When the manager raises OnStatusQueued, the work waits for persisted
 * player data, refreshes the completed-mission counter and schedules Dequeue 1.5 seconds later.
 * Dequeue pops states until one is listed in m_statesToShow, sets the banner text and plays the
 * show animation. Show schedules HideAndDequeue after 3 seconds, which plays the exit animation
 * and a second later calls SetHidden, which dequeues the next entry, so queued states appear one
 * at a time. m_hidden and m_waitingToDequeue are the shared flags that stop a second Dequeue while
 * one is pending or the banner is visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Platform.MissionSystem;
using Platform.Logging;
using UI.UIAnimations;
using System.Collections;
using EncounterMap;
using EncounterMap.Popups;
using UI.InfoPopups;

public class MissionNotificationUI : MonoBehaviour
{
	[SerializeField] private GameObject m_notificationCounterObject;
	[SerializeField] private GameObject m_alertImageObject;
	[SerializeField] private List<MissionState> m_statesToShow = new List<MissionState>();
	[SerializeField] private List<MissionState> m_statesToNotify = new List<MissionState>();
	public static int ALERT_HOURS = 2;
	public static int SECONDS_PER_HOUR = 3600;
	/// <summary>
	/// Static initializers run in textual order, so this is 2 * 3600 = 7200 seconds; it is computed
	/// once, and changing ALERT_HOURS later does not update it.
	/// </summary>
	public static int SHOW_TIMER_ALERT_TIME = ALERT_HOURS * SECONDS_PER_HOUR;
	
	/// <summary>
	/// Only the first instance to wake claims this reference.
	/// </summary>
	public static MissionNotificationUI Instance;
	
	private Animator m_notificationAnimator;
	private LocalizedText m_localText;
	
	/// <summary>
	/// Starts true so the first Dequeue is allowed to show a banner.
	/// </summary>
	private bool m_hidden = true;
	
	/// <summary>
	/// True from the moment a Dequeue is scheduled until it runs, so repeated queue events do not
	/// stack several Invoke calls.
	/// </summary>
	private bool m_waitingToDequeue = false;

	#region Initialize

	private void Awake()
	{
		if(Instance == null)
		{
			Instance = this;
		}
		
		// The hurry check needs player data, so it runs once persistence reports ready.
		PersistManager.Instance().AddOnPersistReadyDelegate( OnPersistReadyCheckTime );

		MissionNotificationManager notificationMgr = MissionNotificationManager.Instance();
		notificationMgr.OnStatusQueued += OnStatusQueued;
	}

	private void OnDestroy()
	{
		MissionNotificationManager notificationMgr = MissionNotificationManager.Instance();
		// Unsubscribing mirrors Awake so the manager does not call back into a destroyed
		// component.
		notificationMgr.OnStatusQueued -= OnStatusQueued;
		if ( PersistManager.Instance() != null )
		{
			PersistManager.Instance().RemoveOnPersistReadyDelegate( OnPersistReadyCheckTime );
		}
		Instance = null;
	}

	public void OnStatusQueued()
	{
		UpdateNotifications();
	}
	
	public void OnPersistReadyCheckTime()
	{
		if( PersistManager.Instance().GetPlayerData().GetDailyMissionArcs() != null )
		{
			int remainingTime = MissionManager.Instance.GetSecondsRemainingForDailyMissions();
			// Example: 5000 seconds left is under 7200 and, if the manager's flag is not yet set,
			// a hurry state is queued and the flag is set so later checks skip it.
			if( remainingTime < SHOW_TIMER_ALERT_TIME && !MissionNotificationManager.Instance().m_hurryNotificationSent )
			{
				Platform.Logging.Logger.LogStatus( "MissionNotificationUI", "Seconds remaining on bonus mission: " + remainingTime + ". Seconds for timer alert: " + SHOW_TIMER_ALERT_TIME );
				MissionNotificationManager.Instance().MissionHurry();
				MissionNotificationManager.Instance().SetHurryNotification();
			}
		}
	}
	/// <summary>
	/// Returns true if any queued state is in m_statesToNotify; it only reads the queue, and an
	/// empty queue gives false.
	/// </summary>
	private bool ShouldShowNotificationMark()
	{
		Queue<MissionState> queue = MissionNotificationManager.Instance().StateQueue;
		foreach( MissionState item in queue)
		{
			if( m_statesToNotify.Contains( item ))
			{
				return true;
			}
		}
		return false;
	}
	// Use this for initialization
	private void Start ()
	{
		m_notificationAnimator = GetComponent<Animator>();
	
		m_localText = gameObject.GetComponentInChildren<LocalizedText>();

		EnableAlert( ShouldShowNotificationMark() );
	}
	#endregion
	
	public void UpdateNotifications()
	{
        // Defers the refresh until persisted player data is ready.
        PersistManager.Instance().AddOnPersistReadyDelegate( OnPersistReadyUpdateNotifications );
	}
	
	public void OnPersistReadyUpdateNotifications()
	{
		if( PersistManager.Instance().GetPlayerData().GetDailyMissionArcs() != null )
		{
			RefreshMissionCompleteText();
			
			// If a Dequeue is already pending, only the counter and alert are refreshed.
			if (!m_waitingToDequeue)
			{
				Invoke("Dequeue", 1.5f);
				m_waitingToDequeue = true;
			}

		}
		
	}
	
	/// <summary>
	/// Hide discards every queued notification in the manager, then recomputes the alert from the
	/// now-cleared queue.
	/// </summary>
	public void Hide()
	{
		if(!m_hidden)
		{
			m_notificationAnimator.Play("NotificationBannerExit");
			m_hidden = true;
		}

		MissionNotificationManager.Instance().ClearAllNotifications();

		EnableAlert( ShouldShowNotificationMark() );
	}
	
	/// <summary>
	/// Does nothing while the banner is hidden; the one-second delay lets the exit animation play
	/// before SetHidden allows the next banner.
	/// </summary>
	public void HideAndDequeue()
	{
		if(!m_hidden)
		{
			m_notificationAnimator.Play("NotificationBannerExit");
			Invoke("SetHidden", 1.0f);
		}
	}
	
	public void SetHidden()
	{
		m_hidden = true;
		
		// The flag is set before calling Dequeue, which clears it again at its start.
		if( !m_waitingToDequeue )
		{
			m_waitingToDequeue = true;
			Dequeue();
		}
	}
	
	private void Show()
	{
		m_notificationAnimator.Play("NotificationBanner");
		// The banner hides itself about three seconds after showing.
		Invoke("HideAndDequeue", 3f);
		m_hidden = false;
	}

	public void RefreshMissionCompleteText()
	{
		List<MissionArcProgress> missionList = PersistManager.Instance().GetPlayerData().GetDailyMissionArcs();
		if( missionList != null )
		{
			// Counts missions across all daily arcs whose IsComplete is true and IsFinished is
			// false; for example, arcs holding 1 and 2 such missions show "3", and a count of zero
			// hides the counter.
			int missionCompleteCount = 0;
			foreach( MissionArcProgress progress in missionList )
			{
				foreach( MissionProgress missionProgress in progress.MissionProgress )
				{
					if( missionProgress.IsComplete && !missionProgress.IsFinished )
					{
						missionCompleteCount++;
					}
				}			
			}
			if( m_notificationCounterObject != null )
			{
				m_notificationCounterObject.SetActive( missionCompleteCount > 0 );
				if( missionCompleteCount > 0 )
				{
					Text notificationCounterText = GameObjectTools.GetComponentInChildren<Text>(m_notificationCounterObject);
					if( notificationCounterText != null )
					{
						notificationCounterText.text = missionCompleteCount.ToString();
					}
				}
			}
		}
		// Runs even when the mission list is null, so the alert still updates.
		EnableAlert( ShouldShowNotificationMark() );
	}
	
	public void Dequeue()
	{
		m_waitingToDequeue = false;
		
		// While the banner is visible nothing is dequeued; the next attempt comes from SetHidden.
		if(m_hidden && MissionNotificationManager.Instance().HasNotifications())
		{
			MissionState goodState = MissionState.NONE;
			
			// States not in m_statesToShow are dequeued and dropped. Example: queue
			// [MISSION_UPDATED, MISSION_NEW] with only MISSION_NEW listed discards the first and
			// shows the second; if none match, the queue ends empty and nothing shows.
			while(goodState == MissionState.NONE && MissionNotificationManager.Instance().HasNotifications())
			{
				MissionState state = MissionNotificationManager.Instance().DequeueMissionState();
				
				if(m_statesToShow.Contains(state))
				{
					goodState = state;
				}
			}
			
			if( goodState != MissionState.NONE)
			{
				SetText(m_localText, goodState);
				
				Platform.Logging.Logger.LogStatus("MissionNotificationUI", "Dequeueing, showing notification " + goodState);
				
				Show();
			}
		}
	}
	
	/// <summary>
	/// States outside the switch leave the key as string.Empty; the section is always "MissionArc",
	/// and a null text object is returned unchanged.
	/// </summary>
	public LocalizedText SetText(LocalizedText a_text, MissionState a_state )
	{
		
		string key = string.Empty;
		switch ( a_state )
		{
		case MissionState.MISSION_COMPLETED:
			key = "MissionComplete";
			break;
		case MissionState.MISSION_HURRY:
			key = "MissionsHurry";
			break;
		case MissionState.MISSION_NEW:
			key = "MissionsNew";
			break;
		case MissionState.MISSION_UPDATED:
			key = "MissionsUpdated";
			break;
		case MissionState.MISSION_NEW_REWARDS:
			key = "MissionsNewRewards";
			break;
		}
		
		if( a_text != null )
		{
			a_text.m_text.m_localizationSection = "MissionArc";
			a_text.m_text.m_localizationKey = key;
			a_text.RefreshText();
		}
		
		return a_text;
	}

	/// <summary>
	/// Show or hide the alert icon based on a flag supplied by other sources
	/// </summary>
	private void EnableAlert( bool a_val )
	{
		bool isTutorialComplete = false;
		PersistManager.PlayerData player = null;
		if( PersistManager.Instance() != null )
		{
			player = PersistManager.Instance().GetPlayerData();
		}
		if( player != null )
		{
			isTutorialComplete = player.m_markAllTutorialsSeen;
		}
		// The alert is forced off until the tutorial-complete checkpoint is reached or the player
		// has all tutorials marked seen; a missing persist manager or player counts as not seen.
		if(!TutorialCheckpoints.IsCheckpointComplete( TUTORIAL_CHECKPOINT.TUTORIAL_COMPLETE ) 
			&& !isTutorialComplete )
		{
			a_val = false;
		}
		if( m_alertImageObject != null )
		{
			m_alertImageObject.SetActive( a_val );
		}
	}
}
