namespace CatsData
{
	/// <summary>Invites the player with handle m_toHandleID to the invasion.</summary>
	public class InviteToInvasionRequest : InvasionRequest
	{
		public string m_toHandleID;
		public InvasionInviteType m_inviteType;
	}
}
