/*
 * Manages the push notification client and three local notifications: a play reminder, a
 * fuel-filled alert and a quest timer warning. Start cancels anything pending and waits for
 * persistence. OnPersistReady then reads the player's preference and tutorial progress and
 * registers the KIClientPN client, whose token is forwarded to LoginClient. Losing focus or
 * pausing schedules every enabled notification, and regaining focus or resuming cancels them;
 * m_notificationState blocks a second schedule without a cancel in between. Each scheduler cancels
 * its own ID first and returns early if player data is not loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Platform;
using Platform.Utility;
using Platform.Logging;
using Platform.IO;

public class PushNotificationManager : MonoSingleton<PushNotificationManager>
{
	#region local data structures and enums

	public enum NotificationStates
	{
		None,
		Scheduled,
		NotScheduled,
	}

	[ Serializable]
	public class NotificationDisplayData
	{
		public LocalizationText m_title;
		public LocalizationText m_body;
	}

	#endregion local data structures and enums

	#region public constants

	// local notification time constants
	public const float SECONDS_PER_DAY = 24 * 3600;
	/// <summary>
	/// SECONDS_PER_DAY is 86400 and this is 3600. Together they convert the day and hour settings
	/// below into the int seconds the client takes.
	/// </summary>
	public const float SECONDS_PER_HOUR = 3600;
	// local notification timer IDs
	public const int PLAY_GAME_REMINDER_ID = 100;
	/// <summary>
	/// Each notification type has a fixed ID, so each can be cancelled on its own.
	/// </summary>
	public const int FUEL_FILLED_ID = 110;
	public const int QUEST_TIMER_EXPIRATION_ID = 120;

	#endregion public constants

	#region protected member data

	[ SerializeField ]
	protected bool m_pushNotificationsEnabled = false;

	// Game Play Reminder support
	[ SerializeField ]
	protected bool m_enableGamePlayReminderNotification = true;
	/// <summary>
	/// 4 days becomes 4 * 86400 = 345600 seconds before the reminder fires.
	/// </summary>
	[ SerializeField ]
	protected float m_playGameReminderDelayDays = 4.0f; 
	/// <summary>
	/// One entry is picked at random each time the reminder is scheduled. An empty list stops the
	/// reminder from being scheduled.
	/// </summary>
	[ SerializeField ]
	protected List< NotificationDisplayData > m_playGameReminderDisplayData = new List< NotificationDisplayData >( ); 

	// Fuel Is Filled support
	[ SerializeField ]
	protected bool m_enableFuelFilledNotification = true;
	[ SerializeField ]
	protected NotificationDisplayData m_fuelFilledDisplayData = new NotificationDisplayData( ); 

	// Quest timer expiration support
	[ SerializeField ]
	protected bool m_enableQuestTimerExpirationNotification = true;
	/// <summary>
	/// Hours before the daily missions' remaining time runs out at which the quest warning fires.
	/// </summary>
	[ SerializeField ]
	protected float m_warnHoursAheadOfExpiration = 3;
	[ SerializeField ]
	protected NotificationDisplayData m_questTimerDisplayData = new NotificationDisplayData( ); 

	// General Implementation support

	protected KIClientPN m_pnInst;
	private bool m_testMode = false;
	
	/// <summary>
	/// Stays None until the first cancel. ScheduleAllNotifications proceeds only from NotScheduled,
	/// which CancelAllNotifications sets.
	/// </summary>
	private NotificationStates m_notificationState = NotificationStates.None;

	protected override bool DestroyGameObjectOnQuit
	{
		get { return true; }
	}

	#endregion protected member data

	#region public properties and serialized fields

	public bool PushNotificationsEnabled { 
		get 
		{ 
			return m_pushNotificationsEnabled; 
		} 
		set 
		{ 
			m_pushNotificationsEnabled = value;
		} 
	}

	// for debugging
	public void TestLocalNotification( int a_seconds )
	{
		// Once set, CancelorSchedule returns immediately, so focus and pause changes stop
		// cancelling or scheduling for the rest of this instance's life. The test notifications
		// ignore the enable flags but still need loaded player data.
		m_testMode = true;
		SchedulePlayGameReminderNotification( true, a_seconds );
		ScheduleFuelFilledNotification( true, a_seconds );
		ScheduleQuestTimerExpirationNotification( true, a_seconds );
	}

	#endregion public properties and serialized fields

	#region PersistReady / lifetime methods

	public void Start()
	{
		// If m_pnInst is not created yet, the cancels do nothing. The state still becomes
		// NotScheduled, so a later pause can schedule.
		CancelAllNotifications( );
		PersistManager.Instance().AddOnPersistReadyDelegate(OnPersistReady);
	}
	
	public void OnPersistReady()
	{
		CheckPlayerPreferences( );
		try
		{
			// An exception while creating the client is logged and does not stop the rest of
			// startup.
			CreatePushNotificationGameObject();
		}
		catch( Exception e )
		{
			Logger.LogError("PushNotif", "Failed to start KIClientPN: " + e.ToString());
		}
	}

	#endregion PersistReady / lifetime methods

	public void CreatePushNotificationGameObject()
	{
		bool genericCheck = true;

		// Guarding on m_pnInst keeps the event handlers from being added twice if this runs again.
		if (m_pnInst == null)
		{
			if (genericCheck)
			{
				m_pnInst = KIClientPN.Instance();
				m_pnInst.name = "KIClientPN";
				m_pnInst.OnRegistered += RegisterHandler;
				m_pnInst.OnUnRegistered += OnUnRegistered;
				m_pnInst.OnHandleNotification += OnHandleNotification;
				m_pnInst.Register();
				Logger.LogStatus("PushNotif", "Started KIClientPN");
			}
		}
	}

	public void CheckPlayerPreferences()
	{
		PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
		bool tutorialComplete = TutorialCheckpoints.IsCheckpointComplete(  TUTORIAL_CHECKPOINT.TUTORIAL_COMPLETE );

		// Notifications stay off until the tutorial is complete, even if the player has enabled
		// them.
		PushNotificationsEnabled = playerData.m_pushNotificationsEnabled && tutorialComplete;

		if( !PushNotificationsEnabled )
		{
			CancelAllNotifications( );
		}
	}

	public void OnApplicationFocus( bool a_focusStatus )
	{
		// Losing focus (false) schedules; regaining it cancels.
		CancelorSchedule( !a_focusStatus );
	}

	public void OnApplicationPause( bool a_pauseState )
	{
		// Pausing (true) schedules; resuming cancels.
		CancelorSchedule( a_pauseState );
	}

	private void CancelorSchedule( bool a_schedule )
	{
		if (m_testMode)
		{
			return;
		}

		// Any other combination, including notifications being disabled, cancels all three.
		if ( PushNotificationsEnabled && PersistManager.Instance() != null && a_schedule )
		{
			ScheduleAllNotifications();
		}
		else
		{
			CancelAllNotifications();
		}
	}

	private void CancelAllNotifications()
	{
		CancelLocalNotification(PLAY_GAME_REMINDER_ID);
		CancelLocalNotification(FUEL_FILLED_ID);
		CancelLocalNotification(QUEST_TIMER_EXPIRATION_ID);
		m_notificationState = NotificationStates.NotScheduled;
	}

	private void ScheduleAllNotifications( )
	{
		if ( m_notificationState != NotificationStates.NotScheduled )
		{
			LogStatus( "Attempting to schedule notifications in the wrong state! state: " + m_notificationState );
			return;
		}
		LogStatus( "Schedule all scheduled notifications" );
		SchedulePlayGameReminderNotification( );
		ScheduleQuestTimerExpirationNotification( );
		ScheduleFuelFilledNotification( );
		// Set even if an individual scheduler returned early, so the next schedule needs a cancel
		// first.
		m_notificationState = NotificationStates.Scheduled;
	}

	#region KIClientPN events
	void RegisterHandler(object a_sender, System.EventArgs a_args)
	{
		// Forwards the client's token to LoginClient once the device registers.
		LoginClient.Instance().RegisterPushToken(KIClientPN.Instance().Token, false);
		Logger.LogStatus("PushNotif", " Registered: My Token:  " + KIClientPN.Instance().Token);
	}

	void OnUnRegistered(object a_sender, System.EventArgs a_args)
	{
		LoginClient.Instance().RegisterPushToken(string.Empty, false);
	}
	
	void OnHandleNotification(object a_sender, System.EventArgs a_args)
	{
		PushNotificationArgs notifArgs = a_args as PushNotificationArgs;
		Logger.LogStatus("PushNotif", "Got notification: " + notifArgs.ToString());
	}
	#endregion KIClientPN events

	#region Local Notifications

	private void ScheduleLocalNotification(int a_secondsToNotification, int a_timerID, string a_title, string a_data )
	{
		// Without a client instance the request is dropped silently.
		if(m_pnInst != null)
		{
			LogStatus(string.Empty);
			m_pnInst.CreateLocalNotification( a_title, a_data, a_secondsToNotification, a_timerID, false);
		}
	}

	private void CancelLocalNotification(int a_timerID)
	{
		if (m_pnInst != null)
		{
			m_pnInst.CancelLocalNotification(a_timerID);
		}
	}

	#endregion Local Notifications

	#region Individual Local Notifications

	private void SchedulePlayGameReminderNotification(bool a_test = false, int a_testSeconds = 0)
	{   
		// first cancel just to be safe
		CancelLocalNotification( PLAY_GAME_REMINDER_ID );

		if (PersistManager.Instance() == null || !PersistManager.Instance().PlayerLoaded)
		{
			LogError("Attempting to schedule notification, but persist manager is not ready!");
			return;
		}

		if ( ( PushNotificationsEnabled && m_enableGamePlayReminderNotification ) || a_test )
		{
			LogStatus( "SchedulePlayGameReminderNotification" );
			// Computed before the test override, so the log line shows both the configured delay
			// and the test time.
			int secondsToNotification = (int)( m_playGameReminderDelayDays * SECONDS_PER_DAY );
		
			if( m_playGameReminderDisplayData.Count == 0 )
			{
				LogError("Attempting to set play game reminder notification, but no title / text strings have been provided. failing");
				return;
			}

			// select random display data 
			NotificationDisplayData displayData = m_playGameReminderDisplayData[ UnityEngine.Random.Range( 0, m_playGameReminderDisplayData.Count ) ];
			string title = displayData.m_title.Text;
			string message = displayData.m_body.Text;

			LogStatus( "Game Play Reminder, test: " + a_test + ", testTime: " + a_testSeconds + ", Delay: " + secondsToNotification + ", title: " + title + ", msg: " + message);

			// The test delay replaces the real one only after the checks above, so a test still
			// needs display data.
			if( a_test )
			{
				secondsToNotification = a_testSeconds;
			}
			ScheduleLocalNotification(secondsToNotification, PLAY_GAME_REMINDER_ID, title, message);
		}
	}
	
	private void ScheduleFuelFilledNotification(bool a_test = false, int a_testSeconds = 0)
	{
		// first cancel just to be safe
		CancelLocalNotification( FUEL_FILLED_ID ); 

		if (PersistManager.Instance() == null || !PersistManager.Instance().PlayerLoaded)
		{
			LogError("Attempting to schedule notification, but persist manager is not ready!");
			return;
		}
		
		if ( ( PushNotificationsEnabled && m_enableFuelFilledNotification ) || a_test )
		{
			LogStatus( "ScheduleFuelFilledNotification" );
			NotificationDisplayData displayData = m_fuelFilledDisplayData;
			string title = displayData.m_title.Text;
			string message = displayData.m_body.Text;

			if ( FuelManager.HasInstance )
			{
				// A remaining time of 0 skips the notification even in test mode, because this
				// check comes before the test override.
				int secondsToNotification = (int)FuelManager.Instance( ).GetRemainingTimeUntilFilled( );
				if ( secondsToNotification == 0 )
				{
					LogStatus( "Fuel Filled, skipping notification due to fuel remaining time being set to 0 (this means fuel is filled, or an unknown error occurred)" );
					return;
				}

				LogStatus( "Fuel Filled , test: " + a_test + ", testTime: " + a_testSeconds + ", Delay: " + secondsToNotification + ", title: " + title + ", msg: " + message);

				if( a_test )
				{
					secondsToNotification = a_testSeconds;
				}
				ScheduleLocalNotification(secondsToNotification, FUEL_FILLED_ID, title, message);
			}
			else
			{
				LogError( "ScheduleFuelFilledNotification: failed to locate fuel manager singleton, can't schedule fuel filled notification" );
			}
		}
	}

	private void ScheduleQuestTimerExpirationNotification(bool a_test = false, int a_testSeconds = 0)
	{
		// first cancel just to be safe
		CancelLocalNotification( QUEST_TIMER_EXPIRATION_ID ); 
		
		if (PersistManager.Instance() == null || !PersistManager.Instance().PlayerLoaded)
		{
			LogError("Attempting to schedule notification, but persist manager is not ready!");
			return;
		}
		
		if ( ( PushNotificationsEnabled && m_enableQuestTimerExpirationNotification ) || a_test )
		{
			LogStatus( "ScheduleQuestTimerExpirationNotification" );

				// time to expiration = remaining mission time - warning hours
			NotificationDisplayData displayData = m_questTimerDisplayData;
			string title = displayData.m_title.Text;
			string message = displayData.m_body.Text;

			// Example: 10 hours remaining is 36000 seconds, minus 3 * 3600 = 10800, gives 25200.
			// Inside the warning window the result is 0 or less and nothing is scheduled, test or
			// not.
			int secondsToNotification = MissionManager.Instance.GetSecondsRemainingForDailyMissions( ) - (int)( m_warnHoursAheadOfExpiration * SECONDS_PER_HOUR );
			if ( secondsToNotification > 0 )
			{
				LogStatus( "Bonus Mission Timeout, test: " + a_test + ", testTime: " + a_testSeconds + ", Delay: " + secondsToNotification + ", title: " + title + ", msg: " + message);
				
				if( a_test )
				{
					secondsToNotification = a_testSeconds;
				}
				ScheduleLocalNotification(secondsToNotification, QUEST_TIMER_EXPIRATION_ID, title, message);
			}
			else
			{
				LogError( "ScheduleFuelFilledNotification: failed to locate a bonusMission in the player persist data, unable to set bonus mission time out notification" );
			}
		}
	}

#endregion Individual Local Notifications

	#region general logging

	private void LogStatus( string a_message )
	{
		// Both log helpers use the same channel, which is separate from the "PushNotif" channel
		// used elsewhere in this class.
		Platform.Logging.Logger.LogStatus( "GJPushNotif", a_message);
	}

	private void LogError(string a_message)
	{
		Platform.Logging.Logger.LogError("GJPushNotif", a_message);
	}

	#endregion general logging
}
