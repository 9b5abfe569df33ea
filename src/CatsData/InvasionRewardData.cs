namespace CatsData
{
	/// <summary>The handles of an invasion's three winners.</summary>
	public class InvasionRewardData
	{
		public string m_handleIDHighestTotalScore;
		public string m_handleIDFinalHit;
		public string m_handleIDBestSingleScore;
	}
}
