using System;

namespace Platform.MissionSystem
{
	/// <summary>
	/// The player's progress on one mission arc. Mission events advance the goals of its missions
	/// while it is active; a mission whose goals are all met is complete, and claiming it
	/// (FinishMission) runs its results. The static events tell of each change.
	/// </summary>
	[Serializable]
	public class MissionArcProgress
	{
		public enum States
		{
			ACTIVE,
			FINISHED,
		}

		public delegate void GoalStateHandler(MissionArcProgress a_arc, MissionProgress a_mission, GoalProgress a_goal);
		public delegate void MissionStateHandler(MissionArcProgress a_arc, MissionProgress a_mission);
		public delegate void MissionArcStateHandler(MissionArcProgress a_arc, States a_state);

		public static event GoalStateHandler sm_OnGoalState;
		public static event MissionStateHandler sm_OnMissionState;
		public static event MissionArcStateHandler sm_OnMissionArcState;

		private const int SECONDS_PER_DAY = 24 * 60 * 60;

		private MissionArcTemplate m_arc;
		[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)] private int m_arcID;
		/// <summary>Epoch seconds of StartArc; 0 before.</summary>
		[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)] private double m_startTime;
		[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)] private MissionProgress[] m_missionProgress = new MissionProgress[0];

		public MissionArcProgress(MissionArcAsset a_asset)
		{
			if (a_asset != null && a_asset.GetAsset() != null)
			{
				Link(a_asset.GetAsset());
			}
		}

		/// <summary>The arc's template; a progress loaded from the save finds it again by its ID.</summary>
		public MissionArcTemplate MissionArc
		{
			get
			{
				if (m_arc == null && global::MissionManager.HasInstance)
				{
					MissionArcTemplate arc = global::MissionManager.Instance.FindMissionArc(m_arcID);
					if (arc != null)
					{
						Link(arc);
					}
				}
				return m_arc;
			}
		}

		public MissionProgress[] MissionProgress
		{
			get { return MissionArc != null ? m_missionProgress : new MissionProgress[0]; }
		}

		public bool Finished
		{
			get { return MissionProgress.Length > 0 && Array.TrueForAll(MissionProgress, a_mission => a_mission.IsFinished); }
		}

		public bool Active
		{
			get { return m_startTime > 0 && !Finished && GetSecondsRemaining() > 0; }
		}

		/// <summary>The seconds until a DAILY arc ends (0 once it has); int.MaxValue for an arc that never does.</summary>
		public int GetSecondsRemaining()
		{
			if (MissionArc == null || MissionArc.repeatType != RepeatType.DAILY)
			{
				return int.MaxValue;
			}
			return Math.Max(0, (int)(m_startTime + SECONDS_PER_DAY - TimeUtility.TimeUtils.EpochSeconds()));
		}

		public void StartArc(EventParticipant a_participant)
		{
			m_startTime = TimeUtility.TimeUtils.EpochSeconds();
			if (sm_OnMissionArcState != null)
			{
				sm_OnMissionArcState(this, States.ACTIVE);
			}
		}

		/// <summary>
		/// Counts a_event towards each unmet goal of the arc's incomplete missions that waits for an
		/// event of its name and whose requirements a_participant meets.
		/// </summary>
		public void ProcessEvent(IMissionEvent a_event, EventParticipant a_participant)
		{
			if (!Active)
			{
				return;
			}
			GoalProgressEventData goalData = a_participant.GetDataByType<GoalProgressEventData>();
			if (goalData == null)
			{
				goalData = new GoalProgressEventData();
				a_participant.AddData(goalData);
			}
			foreach (MissionProgress mission in m_missionProgress)
			{
				if (mission.IsComplete)
				{
					continue;
				}
				for (int i = 0; i < mission.goalProgress.Count; ++i)
				{
					GoalTemplate goal = mission.mission.goals[i];
					GoalProgress progress = mission.goalProgress[i];
					if (progress.completed || goal.eventName != a_event.GetEventName())
					{
						continue;
					}
					goalData.progress = progress;
					int counted = progress.eventCount;
					// A requirement may set the count itself (the quest items held).
					progress.eventCount = counted + 1;
					if (!goal.requirements.TestRequirement(a_participant))
					{
						progress.eventCount = counted;
						continue;
					}
					progress.completed = progress.eventCount >= goal.eventCount;
					if (sm_OnGoalState != null)
					{
						sm_OnGoalState(this, mission, progress);
					}
				}
				if (mission.IsComplete && sm_OnMissionState != null)
				{
					sm_OnMissionState(this, mission);
				}
			}
		}

		/// <summary>
		/// Claims a complete mission of the arc: runs its completion and finish results for
		/// a_participant, and the arc's results once every mission is finished. False when the
		/// mission is not complete or was claimed already.
		/// </summary>
		public bool FinishMission(MissionProgress a_mission, EventParticipant a_participant)
		{
			if (Array.IndexOf(MissionProgress, a_mission) < 0 || !a_mission.IsComplete || a_mission.IsFinished)
			{
				return false;
			}
			a_mission.Finish();
			a_mission.mission.CompletionResults.RunResults(a_participant);
			a_mission.mission.FinishResults.RunResults(a_participant);
			if (sm_OnMissionState != null)
			{
				sm_OnMissionState(this, a_mission);
			}
			if (Finished)
			{
				MissionArc.results.RunResults(a_participant);
				if (sm_OnMissionArcState != null)
				{
					sm_OnMissionArcState(this, States.FINISHED);
				}
			}
			return true;
		}

		private void Link(MissionArcTemplate a_arc)
		{
			m_arc = a_arc;
			m_arcID = a_arc.ArcID;
			if (m_missionProgress.Length != a_arc.missions.Length)
			{
				Array.Resize(ref m_missionProgress, a_arc.missions.Length);
			}
			for (int i = 0; i < m_missionProgress.Length; ++i)
			{
				if (m_missionProgress[i] == null)
				{
					m_missionProgress[i] = new MissionProgress();
				}
				m_missionProgress[i].Link(a_arc.missions[i]);
			}
		}
	}
}
