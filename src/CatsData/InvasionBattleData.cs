using System.Collections.Generic;

namespace CatsData
{
	/// <summary>The invasion's map and the state of each of its enemies.</summary>
	public class InvasionBattleData
	{
		public int m_invasionTID;
		public List<InvasionMobBattleData> m_mobData = new List<InvasionMobBattleData>();
	}
}
