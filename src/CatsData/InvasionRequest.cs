namespace CatsData
{
	/// <summary>What every invasion request names: the invasion and the player asking.</summary>
	public class InvasionRequest
	{
		public long m_invasionID;
		public string m_userHandleID;

		public override string ToString()
		{
			return GetType().Name + " invasion " + m_invasionID + " user " + m_userHandleID;
		}
	}
}
