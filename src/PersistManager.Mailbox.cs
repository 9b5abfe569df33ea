using System.Collections.Generic;

public partial class PersistManager
{
	public partial class PlayerData
	{
		/// <summary>The mailbox's friends and when each was last sent hearts.</summary>
		[PropertyFlags(PropertyFlags.PF_SAVE)]
		public List<SendMailUI.PlayerInfo> m_mailboxFriendCooldowns = new List<SendMailUI.PlayerInfo>();
	}

	/// <summary>Gives the open mailbox's friend list the saved send cooldowns.</summary>
	public void LoadMailboxFriendCooldowns()
	{
		if (MailboxUI.Instance != null && m_playerData != null)
		{
			MailboxUI.Instance.m_sendMailUI.Friends = new List<SendMailUI.PlayerInfo>(m_playerData.m_mailboxFriendCooldowns);
		}
	}

	/// <summary>Saves the open mailbox's friend list with the send cooldowns.</summary>
	public void SaveMailboxFriendCooldowns()
	{
		if (MailboxUI.Instance != null && m_playerData != null)
		{
			m_playerData.m_mailboxFriendCooldowns = new List<SendMailUI.PlayerInfo>(MailboxUI.Instance.m_sendMailUI.Friends);
			SavePlayerData(false);
		}
	}
}
