/*
 * Holds the authored data of one mission, serialized inline with its arc asset: localized texts,
 * goals and two result lists.
 */
using System;
using UnityEngine;

namespace Platform.MissionSystem
{
	/// <summary>
	/// One mission of an arc: its goals, and the results that claiming it runs.
	/// </summary>
	[Serializable]
	public class MissionTemplate
	{
		[SerializeField] private LocalizationText m_displayName = new LocalizationText();
		[SerializeField] private LocalizationText m_description = new LocalizationText();
		/// <summary>
		/// MissionProgress.Link pads its goal progress to this array's length, so progress matches
		/// goals by index; with no goals, a mission counts as complete at once.
		/// </summary>
		[SerializeField] private GoalTemplate[] m_goals = new GoalTemplate[0];
		[SerializeField] private ResultList m_completionResults = new ResultList();
		[SerializeField] private ResultList m_finishResults = new ResultList();

		public LocalizationText displayName { get { return m_displayName; } }
		public LocalizationText description { get { return m_description; } }
		public GoalTemplate[] goals { get { return m_goals; } }
		public ResultList CompletionResults { get { return m_completionResults; } }
		public ResultList FinishResults { get { return m_finishResults; } }
	}
}
