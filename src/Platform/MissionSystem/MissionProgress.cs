using System;
using System.Collections.Generic;

namespace Platform.MissionSystem
{
	/// <summary>
	/// The player's progress on one mission: complete when every goal is, finished once claimed.
	/// </summary>
	[Serializable]
	public class MissionProgress
	{
		private MissionTemplate m_mission;
		[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)] private List<GoalProgress> m_goalProgress = new List<GoalProgress>();
		[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)] private bool m_finished;

		public MissionTemplate mission { get { return m_mission; } }
		public List<GoalProgress> goalProgress { get { return m_goalProgress; } }
		public bool IsComplete { get { return m_goalProgress.TrueForAll(a_goal => a_goal.completed); } }
		public bool IsFinished { get { return m_finished; } }

		/// <summary>Joins the progress (new, or loaded from the save) to its mission.</summary>
		internal void Link(MissionTemplate a_mission)
		{
			m_mission = a_mission;
			while (m_goalProgress.Count < a_mission.goals.Length)
			{
				m_goalProgress.Add(new GoalProgress());
			}
		}

		internal void Finish()
		{
			m_finished = true;
		}
	}
}
