using System.Collections.Generic;

namespace CatsData
{
	/// <summary>Ends the player's session with the points won and the enemies' state after it.</summary>
	public class EndInvasionSessionRequest : InvasionRequest
	{
		public int m_points;
		public List<InvasionMobBattleData> m_mobData = new List<InvasionMobBattleData>();
	}
}
