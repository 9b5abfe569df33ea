namespace CatsData
{
	/// <summary>Names one invasion and its owner.</summary>
	public class InvasionReferenceData
	{
		public long m_invasionID;
		public string m_ownerHandleID;
	}
}
