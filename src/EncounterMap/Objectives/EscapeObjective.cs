using UnityEngine;

namespace EncounterMap.Objectives
{
	/// <summary>
	/// Win by getting off the map before the time runs out. The clock stops in battles; when it
	/// runs out the map's time is up until a retry gives time back.
	/// </summary>
	public class EscapeObjective : Objective
	{
		[SerializeField]
		private float m_timeLimitSeconds = 300f;

		private double m_timeLeft;

		public bool TimePaused { get; set; }

		private void Awake()
		{
			m_timeLeft = m_timeLimitSeconds;
		}

		public void GiveTime(double a_seconds)
		{
			m_timeLeft += a_seconds;
		}

		private void Update()
		{
			TurnManager turnManager = TurnManager.sm_Instance;
			if (TimePaused || m_timeLeft <= 0 || (turnManager != null && turnManager.IsEncounterActive))
			{
				return;
			}
			m_timeLeft -= Time.deltaTime;
			if (m_timeLeft <= 0 && turnManager != null)
			{
				TimePaused = true;
				turnManager.MapTimeIsUp = true;
			}
		}
	}
}
