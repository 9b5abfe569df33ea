using System.Collections.Generic;

namespace CatsData
{
	/// <summary>Creates an invasion of map m_invasionTID, owned by the player, with these enemies.</summary>
	public class CreateInvasionRequest : InvasionRequest
	{
		public int m_invasionTID;
		public List<InvasionMobBattleData> m_mobData = new List<InvasionMobBattleData>();
	}
}
