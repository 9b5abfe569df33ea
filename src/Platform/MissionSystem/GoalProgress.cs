using System;

namespace Platform.MissionSystem
{
	/// <summary>
	/// The player's count towards one goal of a mission.
	/// </summary>
	[Serializable]
	public class GoalProgress
	{
		[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)] private int m_eventCount;
		[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)] private bool m_completed;

		public int eventCount
		{
			get { return m_eventCount; }
			set { m_eventCount = value; }
		}

		public bool completed
		{
			get { return m_completed; }
			internal set { m_completed = value; }
		}
	}
}
