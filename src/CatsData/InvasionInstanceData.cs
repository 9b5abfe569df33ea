using System;
using System.Collections.Generic;

namespace CatsData
{
	/// <summary>The state of one invasion as the service keeps it. Times are epoch seconds.</summary>
	public class InvasionInstanceData
	{
		public InvasionReferenceData m_invasionRef;
		public long m_eventStartTime;
		public long m_eventExpireTime;
		public bool m_complete;
		public InvasionBattleData m_battleData = new InvasionBattleData();
		public InvasionInviteData m_inviteData = new InvasionInviteData();
		public List<InvasionParticipantData> m_participants = new List<InvasionParticipantData>();
		public InvasionRewardData m_rewardData = new InvasionRewardData();
		public int m_warcryUsageCount;
		/// <summary>The participant in a battle session now, or null.</summary>
		public string m_sessionHandleID;
		public int m_teleporterMax;

		public DateTime EventStartTime
		{
			get { return DateTime.UnixEpoch.AddSeconds(m_eventStartTime); }
		}
	}
}
