using System.Collections.Generic;

namespace CatsData
{
	/// <summary>The invasion service's answer: its status and the data the operation returns.</summary>
	public class InvasionOperationResponse
	{
		public InvasionOperationStatus m_status;
		public InvasionInstanceData m_invasionData;
		public InvasionSessionBattleData m_sessionData;
		public List<InvasionReferenceData> m_invasions;
	}
}
