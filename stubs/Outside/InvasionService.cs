// Stand-in for the game server's co-op invasion service ("InvasionAPI/<Operation>"): keeps the
// invasions in memory and answers each operation from them, as the JSON the game decodes into its
// CatsData types. Its rules: an invasion lasts three days and takes eight players; a player owns
// one and takes part in five at most; a participant has three teleporters, one comes back each
// hour, a session costs one and a war cry buys one; the last enemy down completes the invasion.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

internal static class InvasionService
{
	private const long INVASION_SECONDS = 3 * 24 * 3600;
	private const int MAX_PARTICIPANTS = 8;
	private const int MAX_ACTIVE_INVASIONS = 5;
	private const int TELEPORTER_MAX = 3;
	private const long TELEPORTER_SECONDS = 3600;

	private class Mob
	{
		public int m_uniqueId;
		public float m_health = 1f;
		public float m_shield;
		public string m_killedByHandleId;
	}

	private class Reference
	{
		public long m_invasionID;
		public string m_ownerHandleID;
	}

	private class Participant
	{
		public string m_userHandleID;
		public List<int> m_sessionPoints = new List<int>();
		public int m_teleporters = TELEPORTER_MAX;
		public long m_nextTeleporterTime;
	}

	private class Battle
	{
		public int m_invasionTID;
		public List<Mob> m_mobData = new List<Mob>();
	}

	private class Invites
	{
		public List<string> m_kiFriendsInvited = new List<string>();
		public List<string> m_facebookFriendsInvited = new List<string>();
		public List<string> m_recFriendsInvited = new List<string>();
	}

	private class Rewards
	{
		public string m_handleIDHighestTotalScore;
		public string m_handleIDFinalHit;
		public string m_handleIDBestSingleScore;
	}

	private class Invasion
	{
		public Reference m_invasionRef;
		public long m_eventStartTime;
		public long m_eventExpireTime;
		public bool m_complete;
		public Battle m_battleData = new Battle();
		public Invites m_inviteData = new Invites();
		public List<Participant> m_participants = new List<Participant>();
		public Rewards m_rewardData = new Rewards();
		public int m_warcryUsageCount;
		public string m_sessionHandleID;
		public int m_teleporterMax = TELEPORTER_MAX;
	}

	private class Session
	{
		public List<Mob> m_sessionMobData;
	}

	/// <summary>Every operation's fields; each uses the ones it needs.</summary>
	private class Request
	{
		public long m_invasionID;
		public string m_userHandleID;
		public int m_invasionTID;
		public List<Mob> m_mobData;
		public string m_toHandleID;
		public string m_inviteType;
		public int m_points;
	}

	private class Response
	{
		public string m_status = "IOS_SUCCESS";
		public Invasion m_invasionData;
		public Session m_sessionData;
		public List<Reference> m_invasions;
	}

	private static readonly Dictionary<long, Invasion> s_invasions = new Dictionary<long, Invasion>();
	private static long s_lastInvasionID;

	private static long Now
	{
		get { return (long)(CGSServerTime.Instance.GetServerTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds; }
	}

	/// <summary>Answers a_operation for the request a_json; null for an unknown operation.</summary>
	public static string Handle(string a_operation, string a_json)
	{
		Request request = JsonSerializer.Deserialize<Request>(a_json, KIServiceClient.s_json) ?? new Request();
		Response response = new Response();
		Invasion invasion;
		s_invasions.TryGetValue(request.m_invasionID, out invasion);
		Participant me = invasion == null ? null : invasion.m_participants.FirstOrDefault(p => p.m_userHandleID == request.m_userHandleID);
		switch (a_operation)
		{
			case "CreateInvasion":
				response.m_status = Create(request, out invasion);
				break;
			case "GetInvasionForPlayer":
				response.m_invasions = s_invasions.Values.Where(i => IsInvolved(i, request.m_userHandleID)).Select(i => i.m_invasionRef).ToList();
				break;
			case "GetInvasion":
			case "JoinInvasion":
			case "InviteToInvasion":
			case "StartInvasionSession":
			case "EndInvasionSession":
			case "ExtendInvasion":
			case "CSRResetInvasionSession":
			case "CSRInvasionComplete":
				if (invasion == null)
				{
					response.m_status = "IOS_INVASION_DOES_NOT_EXIST";
				}
				else if (IsOver(invasion) && a_operation != "GetInvasion" && !a_operation.StartsWith("CSR"))
				{
					response.m_status = "IOS_INVASION_HAS_COMPLETED";
				}
				else
				{
					response.m_status = Apply(a_operation, request, invasion, me, response);
				}
				break;
			default:
				return null;
		}
		if (invasion != null)
		{
			invasion.m_participants.ForEach(p => RegainTeleporters(p));
			response.m_invasionData = invasion;
		}
		return JsonSerializer.Serialize(response, KIServiceClient.s_json);
	}

	private static string Create(Request a_request, out Invasion a_invasion)
	{
		a_invasion = null;
		if (s_invasions.Values.Any(i => i.m_invasionRef.m_ownerHandleID == a_request.m_userHandleID && !IsOver(i)))
		{
			return "IOS_ALREADY_OWNS_INVASION";
		}
		if (ActiveCount(a_request.m_userHandleID) >= MAX_ACTIVE_INVASIONS)
		{
			return "IOS_MAX_ACTIVE_INVASIONS";
		}
		a_invasion = new Invasion();
		a_invasion.m_invasionRef = new Reference { m_invasionID = ++s_lastInvasionID, m_ownerHandleID = a_request.m_userHandleID };
		a_invasion.m_eventStartTime = Now;
		a_invasion.m_eventExpireTime = Now + INVASION_SECONDS;
		a_invasion.m_battleData.m_invasionTID = a_request.m_invasionTID;
		a_invasion.m_battleData.m_mobData = a_request.m_mobData ?? new List<Mob>();
		a_invasion.m_participants.Add(new Participant { m_userHandleID = a_request.m_userHandleID });
		s_invasions[a_invasion.m_invasionRef.m_invasionID] = a_invasion;
		return "IOS_SUCCESS";
	}

	private static string Apply(string a_operation, Request a_request, Invasion a_invasion, Participant a_me, Response a_response)
	{
		switch (a_operation)
		{
			case "JoinInvasion":
				if (a_me != null)
				{
					return "IOS_SUCCESS";
				}
				if (a_invasion.m_participants.Count >= MAX_PARTICIPANTS)
				{
					return "IOS_INVASION_FULL";
				}
				if (ActiveCount(a_request.m_userHandleID) >= MAX_ACTIVE_INVASIONS)
				{
					return "IOS_MAX_ACTIVE_INVASIONS";
				}
				a_invasion.m_participants.Add(new Participant { m_userHandleID = a_request.m_userHandleID });
				return "IOS_SUCCESS";
			case "InviteToInvasion":
				Invites invites = a_invasion.m_inviteData;
				if (invites.m_kiFriendsInvited.Concat(invites.m_facebookFriendsInvited).Concat(invites.m_recFriendsInvited).Contains(a_request.m_toHandleID))
				{
					return "IOS_ALREADY_INVITED";
				}
				if (a_invasion.m_participants.Count >= MAX_PARTICIPANTS)
				{
					return "IOS_INVASION_FULL";
				}
				(a_request.m_inviteType == "FacebookFriend" ? invites.m_facebookFriendsInvited : a_request.m_inviteType == "RecommendedFriend" ? invites.m_recFriendsInvited : invites.m_kiFriendsInvited).Add(a_request.m_toHandleID);
				return "IOS_SUCCESS";
			case "StartInvasionSession":
				if (a_me == null)
				{
					return "IOS_NOT_PARTICIPANT";
				}
				if (a_invasion.m_sessionHandleID != null && a_invasion.m_sessionHandleID != a_me.m_userHandleID)
				{
					return "IOS_SESSION_IN_PROGRESS";
				}
				RegainTeleporters(a_me);
				if (a_me.m_teleporters <= 0)
				{
					return "IOS_NO_TELEPORTERS";
				}
				if (a_me.m_teleporters-- == TELEPORTER_MAX)
				{
					a_me.m_nextTeleporterTime = Now + TELEPORTER_SECONDS;
				}
				a_invasion.m_sessionHandleID = a_me.m_userHandleID;
				a_response.m_sessionData = new Session { m_sessionMobData = a_invasion.m_battleData.m_mobData.Where(m => m.m_health > 0f).ToList() };
				return "IOS_SUCCESS";
			case "EndInvasionSession":
				if (a_me == null || a_invasion.m_sessionHandleID != a_me.m_userHandleID)
				{
					return "IOS_NOT_PARTICIPANT";
				}
				foreach (Mob fought in a_request.m_mobData ?? new List<Mob>())
				{
					Mob mob = a_invasion.m_battleData.m_mobData.FirstOrDefault(m => m.m_uniqueId == fought.m_uniqueId);
					if (mob != null && mob.m_health > 0f)
					{
						mob.m_health = Math.Min(mob.m_health, fought.m_health);
						mob.m_shield = Math.Min(mob.m_shield, fought.m_shield);
						if (mob.m_health <= 0f)
						{
							mob.m_killedByHandleId = a_me.m_userHandleID;
							a_invasion.m_rewardData.m_handleIDFinalHit = a_me.m_userHandleID;
						}
					}
				}
				a_me.m_sessionPoints.Add(a_request.m_points);
				a_invasion.m_sessionHandleID = null;
				if (a_invasion.m_battleData.m_mobData.All(m => m.m_health <= 0f))
				{
					Complete(a_invasion);
				}
				return "IOS_SUCCESS";
			case "ExtendInvasion":
				if (a_me == null)
				{
					return "IOS_NOT_PARTICIPANT";
				}
				a_me.m_teleporters++;
				a_invasion.m_warcryUsageCount++;
				return "IOS_SUCCESS";
			case "CSRResetInvasionSession":
				a_invasion.m_sessionHandleID = null;
				return "IOS_SUCCESS";
			case "CSRInvasionComplete":
				Complete(a_invasion);
				return "IOS_SUCCESS";
			default:
				return "IOS_SUCCESS";
		}
	}

	private static void Complete(Invasion a_invasion)
	{
		a_invasion.m_complete = true;
		a_invasion.m_sessionHandleID = null;
		List<Participant> scored = a_invasion.m_participants.Where(p => p.m_sessionPoints.Count > 0).ToList();
		if (scored.Count > 0)
		{
			a_invasion.m_rewardData.m_handleIDHighestTotalScore = scored.OrderByDescending(p => p.m_sessionPoints.Sum()).First().m_userHandleID;
			a_invasion.m_rewardData.m_handleIDBestSingleScore = scored.OrderByDescending(p => p.m_sessionPoints.Max()).First().m_userHandleID;
		}
	}

	private static void RegainTeleporters(Participant a_participant)
	{
		while (a_participant.m_teleporters < TELEPORTER_MAX && a_participant.m_nextTeleporterTime != 0 && Now >= a_participant.m_nextTeleporterTime)
		{
			a_participant.m_teleporters++;
			a_participant.m_nextTeleporterTime = a_participant.m_teleporters < TELEPORTER_MAX ? a_participant.m_nextTeleporterTime + TELEPORTER_SECONDS : 0;
		}
	}

	private static bool IsOver(Invasion a_invasion)
	{
		return a_invasion.m_complete || Now >= a_invasion.m_eventExpireTime;
	}

	private static bool IsInvolved(Invasion a_invasion, string a_handleID)
	{
		Invites invites = a_invasion.m_inviteData;
		return a_invasion.m_participants.Any(p => p.m_userHandleID == a_handleID) || invites.m_kiFriendsInvited.Concat(invites.m_facebookFriendsInvited).Concat(invites.m_recFriendsInvited).Contains(a_handleID);
	}

	private static int ActiveCount(string a_handleID)
	{
		return s_invasions.Values.Count(i => !IsOver(i) && i.m_participants.Any(p => p.m_userHandleID == a_handleID));
	}
}
