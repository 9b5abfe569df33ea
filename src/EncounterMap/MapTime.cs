/*
 * Accumulates elapsed seconds and keeps the latest step as the delta, which stays set until
 * ClearDelta zeroes it.
 */
using UnityEngine;

namespace EncounterMap
{
	public class MapTime
	{
		private float	m_totalElapsedSeconds;
		private float	m_deltaSeconds;

		#region Accessors
		public MapTime()
		{
		}

		public float		TotalElapsedSeconds		{get{return m_totalElapsedSeconds;}}
		public float		DeltaSeconds			{get{return m_deltaSeconds;}}
		#endregion

		public void			IncrementTime(float a_seconds)
		{
			m_totalElapsedSeconds	+= a_seconds;
			// Overwritten, not summed: steps of 0.1 and 0.2 before a clear leave a delta of 0.2.
			m_deltaSeconds			= a_seconds;
		}

		public void			ClearDelta()
		{
			m_deltaSeconds	= 0;
		}
	}
}
