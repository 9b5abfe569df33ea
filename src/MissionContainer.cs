/*
 * Holds a player's story and daily mission arc progress plus a completed-quest count, and routes
 * incoming mission events to those arcs. Game code passes events to ProcessEvent, which forwards
 * them to one or both arcs by type. The arcs raise static MissionArcProgress events that this
 * container listens to, counting finished missions. The story arc is rebuilt on demand from the
 * first arc of the MissionManager story list whenever it is missing or empty, while the daily arc
 * is only set through SetBonusMission.
 */
using System;
using UnityEngine;
using Platform.MissionSystem;

[PropertyFlags(PropertyFlags.PF_SAVE)]
public class MissionContainer
{
    [PropertyFlags(PropertyFlags.PF_SAVE)]
    public class MissionContainerData
    {
        /// <summary>
        /// Both arcs and the counter live in Data so one object carries all of the container's
        /// state; either arc is null until it is assigned.
        /// </summary>
        public MissionArcProgress StoryMissionArc;
        public MissionArcProgress DailyMissionArc;
        public int TotalCompletedQuests;
    };

    /// <summary>
    /// Selects which arc ProcessEvent forwards to; ALL sends the event to both, the daily arc
    /// first.
    /// </summary>
    public enum MissionEventType
    {
		DAILY,
        STORY,
        ALL,
    };

    
    public MissionContainerData Data { get; private set; }
    public MissionContainer()
    {
        Data = new MissionContainerData();
	}
    /// <summary>
    /// Adopts the given data as is, even null, and subscribes to the static arc events so that
    /// goal, mission and arc changes reach this instance.
    /// </summary>
    public MissionContainer(MissionContainerData a_data)
    {
        Data = a_data;
        RegisterHandlers();
    }

    /// <summary>
    /// Runs at finalization and removes the same three handlers that RegisterHandlers added.
    /// </summary>
    ~MissionContainer()
    {
        UnregisterHandlers();
    }

    /// <summary>
    /// Ensures Data exists, for example after the data constructor was given null; the arcs inside
    /// are left untouched and may still be null.
    /// </summary>
    public void Init()
    {
        if( Data == null )
        {
            Data = new MissionContainerData();
        }
    }

    void RegisterHandlers()
    {
        LogStatus("Registering Handlers");
        MissionArcProgress.sm_OnGoalState += OnGoalChange;
        MissionArcProgress.sm_OnMissionState += OnMissionChange;
        MissionArcProgress.sm_OnMissionArcState += OnMissionArcChange;           
    }
    void UnregisterHandlers()
    {
        LogStatus("Unregistering Handlers");
        MissionArcProgress.sm_OnGoalState -= OnGoalChange;
        MissionArcProgress.sm_OnMissionState -= OnMissionChange;
        MissionArcProgress.sm_OnMissionArcState -= OnMissionArcChange;
    }
    void OnGoalChange(MissionArcProgress a_instance, MissionProgress a_mission, GoalProgress a_progress)
    {
        LogStatus("OnGoalChange event");
    }
    /// <summary>
    /// Adds one to the saved total whenever a change arrives for a finished mission; because the
    /// events are static, changes from any arc count.
    /// </summary>
    void OnMissionChange(MissionArcProgress a_instance, MissionProgress a_mission)
    {
        LogStatus("OnMissionChange event");
        if (a_mission.IsFinished)
        {
            Data.TotalCompletedQuests++;
        }
    }
    void OnMissionArcChange(MissionArcProgress a_instance, MissionArcProgress.States a_state)
    {
        LogStatus("OnMissionArcChange event: " + a_state);
	}
	
    /// <summary>
    /// The arcs chosen by a_type must already be set: a DAILY or ALL event sent before
    /// SetBonusMission reaches a null daily arc.
    /// </summary>
    public bool ProcessEvent(IMissionEvent a_pEvent, EventParticipant a_participant, MissionEventType a_type)
    {
        LogStatus("ProcessEvent " + a_pEvent.GetType().ToString());
		bool result = false;
		if (a_type == MissionEventType.DAILY || a_type == MissionEventType.ALL)
		{
            Data.DailyMissionArc.ProcessEvent(a_pEvent, a_participant);
		}
		if (a_type == MissionEventType.STORY || a_type == MissionEventType.ALL)
		{
            Data.StoryMissionArc.ProcessEvent(a_pEvent, a_participant);
        }
        
		return result;
	}
    /// <summary>
    /// Re-entry guard for ResetStoryArc: it is true only while a reset runs, so a nested call
    /// returns early once a story arc object exists.
    /// </summary>
    bool m_ResetStoryOnceOnly = false;
    void ResetStoryArc()
    {
		// Not sure how this is happening, but there are a few players that are getting a null object reference at the same part of this.
		// Trying to just avoid it altogether for now.
		if (m_ResetStoryOnceOnly == true && Data.StoryMissionArc != null)
		{
			return;
		}
        Platform.Logging.Logger.LogStatus("PlayerData", "ResetStoryArc() invoked.");
        m_ResetStoryOnceOnly = true;
        MissionArcAsset assetInstance = null;
        // Only the first arc in the story list asset is used, and GetAsset is called before
        // m_pAsset is checked.
        if (MissionManager.Instance.m_storyMissionArcList != null)
        {
            MissionManager.Instance.m_storyMissionArcList.GetAsset();
            if (MissionManager.Instance.m_storyMissionArcList.m_pAsset != null &&
                MissionManager.Instance.m_storyMissionArcList.m_pAsset.missionArcs != null)
            {
                // Just take the one mission arc here
                assetInstance = MissionManager.Instance.m_storyMissionArcList.m_pAsset.missionArcs[0];
            }
        }

        if (assetInstance != null)
        {
			// The new arc is stored before StartArc, so nested calls see a non-null arc and stop
			// at the guard; a failed start is logged and leaves the unstarted arc in place.
			Data.StoryMissionArc = new MissionArcProgress(assetInstance);
			EventParticipant participant = MissionManager.Instance.GetEventParticipant();
			try
			{
				Data.StoryMissionArc.StartArc(participant);
			}
			catch(System.Exception e)
			{
				Platform.Logging.Logger.LogCritical("PersistManager", "unable to start story line mission arc " + e.ToString());
			}
        }
        else
        {
            // With no asset found the previous story arc value stays, possibly null, and
            // GetStoryMission returns it.
            Platform.Logging.Logger.LogCritical("PersistManager", "story mission not found");
        }
        Platform.Logging.Logger.LogStatus("PlayerData", "ResetStoryArc() complete.");
        m_ResetStoryOnceOnly = false;
        
    }
    
    /// <summary>
    /// Replaces the daily arc with fresh progress for the given asset; unlike the story arc, it is
    /// not started here.
    /// </summary>
    public void SetBonusMission(MissionArcAsset a_missionInstance)
    {
        Data.DailyMissionArc = new MissionArcProgress(a_missionInstance);
    }
    
    public MissionArcProgress GetDailyMissionArc()
    {
        return Data.DailyMissionArc;
    }
    /// <summary>
    /// Rebuilds the story arc when it is missing or has no missions, so callers normally get a
    /// started arc; it can still be null if no story asset was found.
    /// </summary>
    public MissionArcProgress GetStoryMission()
    {
		if (Data.StoryMissionArc == null || Data.StoryMissionArc.MissionProgress.Length == 0)
		{
			ResetStoryArc();
		}

        return Data.StoryMissionArc;
    }

    // Allow for enumeration of missions
    public MissionArcProgress[] GetMissions()
    {
        // Index 0 always holds the story arc and index 1 the daily arc, which may be null.
        MissionArcProgress[] missions = new MissionArcProgress[2];
        missions[0] = GetStoryMission();
        missions[1] = GetDailyMissionArc();
        return missions;
    }
    
    void OnMissionStateChanged(MissionArcProgress a_pInstance, MissionProgress a_pMission)
    {
        // Ignore the bonus mission
        if (a_pInstance != null && a_pInstance == GetStoryMission() && 
			a_pMission.IsFinished == false && a_pMission.IsComplete)
        {
            if (MissionManager.Instance != null)
            {
                // Finish the mission
                MissionManager.Instance.FinishMission(a_pInstance, a_pMission);
            }
        }
    }

    /// <summary>
    /// Central logging helper for this class, tagging every message with the MissionContainer
    /// category.
    /// </summary>
    void LogStatus(string a_str)
    {
        Platform.Logging.Logger.LogError("MissionContainer", a_str);
    }
};
