using System.Collections.Generic;

namespace CatsData
{
	/// <summary>The handles invited to an invasion, by how they were found.</summary>
	public class InvasionInviteData
	{
		public List<string> m_kiFriendsInvited = new List<string>();
		public List<string> m_facebookFriendsInvited = new List<string>();
		public List<string> m_recFriendsInvited = new List<string>();

		public bool HasInvitedUser(string a_handleID)
		{
			return m_kiFriendsInvited.Contains(a_handleID) || m_facebookFriendsInvited.Contains(a_handleID) || m_recFriendsInvited.Contains(a_handleID);
		}
	}
}
