using System.Collections.Generic;

namespace CatsData
{
	/// <summary>The enemies a battle session fights.</summary>
	public class InvasionSessionBattleData
	{
		public List<InvasionMobBattleData> m_sessionMobData = new List<InvasionMobBattleData>();
	}
}
