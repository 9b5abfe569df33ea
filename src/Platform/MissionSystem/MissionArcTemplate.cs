using UnityEngine;

namespace Platform.MissionSystem
{
	/// <summary>
	/// A chain of missions (the story, or one daily quest), an asset of its own; a DAILY arc runs for
	/// a day from its start.
	/// </summary>
	public class MissionArcTemplate : ScriptableObject
	{
		[SerializeField] private int m_arcID;
		[SerializeField] private LocalizationText m_displayName = new LocalizationText();
		[SerializeField] private RepeatType m_repeatType = RepeatType.NEVER;
		[SerializeField] private MissionTemplate[] m_missions = new MissionTemplate[0];
		[SerializeField] private ResultList m_results = new ResultList();

		public int ArcID { get { return m_arcID; } }
		public LocalizationText displayName { get { return m_displayName; } }
		public RepeatType repeatType { get { return m_repeatType; } }
		public MissionTemplate[] missions { get { return m_missions; } }
		/// <summary>The results that finishing every mission of the arc runs.</summary>
		public ResultList results { get { return m_results; } }
	}
}
