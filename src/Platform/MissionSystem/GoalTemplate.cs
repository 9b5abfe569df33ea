using System;
using UnityEngine;

namespace Platform.MissionSystem
{
	/// <summary>
	/// One goal of a mission: m_eventCount mission events named m_eventName whose participant meets
	/// the requirements.
	/// </summary>
	[Serializable]
	public class GoalTemplate
	{
		[SerializeField] private LocalizationText m_goalDesc = new LocalizationText();
		[SerializeField] private string m_eventName;
		[SerializeField] private int m_eventCount = 1;
		[SerializeField] private RequirementList m_requirements = new RequirementList();

		public LocalizationText goalDesc { get { return m_goalDesc; } }
		public string eventName { get { return m_eventName; } }
		public int eventCount { get { return m_eventCount; } }
		public RequirementList requirements { get { return m_requirements; } }
	}
}
