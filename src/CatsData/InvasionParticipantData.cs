using System.Collections.Generic;
using System.Linq;

namespace CatsData
{
	/// <summary>One player in an invasion: the points of each session and the teleporters left.</summary>
	public class InvasionParticipantData
	{
		public string m_userHandleID;
		public List<int> m_sessionPoints = new List<int>();
		public int m_teleporters;
		/// <summary>When the next teleporter comes back, in epoch seconds; 0 when all are there.</summary>
		public long m_nextTeleporterTime;

		public int TotalPoints
		{
			get { return m_sessionPoints.Sum(); }
		}
	}
}
