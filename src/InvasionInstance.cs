/*
 * Holds one invasion's reference and the latest InvasionInstanceData the service returned. Most
 * properties derive from that data and fall back to 0, false or null until the first answer
 * arrives. Every request goes through Send. Send stamps the invasion ID and the local handle and
 * counts the request as pending. When the answer comes, it takes any state the answer carries,
 * runs the success action (an event or analytics) and then calls the caller's callback.
 * CollectReward is the exception: it changes only a local flag.
 */
using System;
using CatsData;
using UnityEngine;

/// <summary>
/// One co-op invasion on the client: its reference, the last state the invasion service sent, and
/// the calls that read or change it. Each answer that carries the invasion's state replaces the one
/// kept here.
/// </summary>
public class InvasionInstance
{
	public event Action<InvasionInstance> OnInvasionJoin;
	public event Action<InvasionInstance, InvasionSessionBattleData> OnInvasionSession;
	public event Action<InvasionInstance> OnInvasionTeleporter;
	public event Action<InvasionInstance> OnInvasionUpdated;

	/// <summary>
	/// Goes up before a request is sent. It comes down in the answer handler, or right away when
	/// the call reports the request was not sent.
	/// </summary>
	private int m_pendingResponses;
	/// <summary>
	/// Set only locally by CollectReward; the service's state does not carry it.
	/// </summary>
	private bool m_rewardCollected;

	public InvasionInstance(InvasionReferenceData a_reference)
	{
		InvasionRef = a_reference;
	}

	public InvasionReferenceData InvasionRef { get; private set; }

	public InvasionInstanceData InstanceData { get; private set; }

	public bool HasInstanceData
	{
		get { return InstanceData != null; }
	}

	public bool IsPendingResponses
	{
		get { return m_pendingResponses > 0; }
	}

	/// <summary>The local player's handle, or null without one.</summary>
	public static string LocalHandleID
	{
		get
		{
			KIWrapLocalUser user = Social.localUser as KIWrapLocalUser;
			return user != null && user.playerHandle != null ? user.playerHandle.handleID : null;
		}
	}

	public bool IsOwner
	{
		// The null check keeps a missing handle from matching a null owner handle.
		get { return LocalHandleID != null && InvasionRef.m_ownerHandleID == LocalHandleID; }
	}

	public InvasionParticipantData MyParticipantData
	{
		get { return HasInstanceData && LocalHandleID != null ? InstanceData.m_participants.Find(p => p.m_userHandleID == LocalHandleID) : null; }
	}

	public bool LocalUserHasJoined
	{
		get { return MyParticipantData != null; }
	}

	public bool IsFinished
	{
		get { return HasInstanceData && InstanceData.m_complete; }
	}

	public DateTime EventExpireTime
	{
		// The expire time is in seconds since the Unix epoch. For example, 86400 gives one day
		// after the epoch. Without state the result is the epoch itself.
		get { return DateTime.UnixEpoch.AddSeconds(HasInstanceData ? InstanceData.m_eventExpireTime : 0); }
	}

	public bool IsExpired
	{
		// This is false without state, even though EventExpireTime would then be long past.
		get { return HasInstanceData && CGSServerTime.Instance.GetServerTime() >= EventExpireTime; }
	}

	public bool HasUncollectedReward
	{
		get { return IsFinished && LocalUserHasJoined && !m_rewardCollected; }
	}

	public int TotalEnemies
	{
		get { return HasInstanceData ? InstanceData.m_battleData.m_mobData.Count : 0; }
	}

	public int TotalEnemiesDefeated
	{
		// A mob counts as defeated once its health is at or below zero.
		get { return HasInstanceData ? InstanceData.m_battleData.m_mobData.FindAll(m => m.m_health <= 0.0f).Count : 0; }
	}

	public int TeleporterMax
	{
		get { return HasInstanceData ? InstanceData.m_teleporterMax : 0; }
	}

	public int TeleporterCount
	{
		get { return MyParticipantData != null ? MyParticipantData.m_teleporters : 0; }
	}

	/// <summary>Seconds until the local player's next teleporter comes back; 0 when none is due.</summary>
	public float TeleporterTimer
	{
		get
		{
			InvasionParticipantData me = MyParticipantData;
			// A next-teleporter time of 0 means no teleporter is due.
			if (me == null || me.m_nextTeleporterTime == 0)
			{
				return 0.0f;
			}
			// If the next teleporter is due 100 s after the server time, this gives 100. A time
			// already passed is clamped to 0.
			return Mathf.Max(0.0f, (float)(DateTime.UnixEpoch.AddSeconds(me.m_nextTeleporterTime) - CGSServerTime.Instance.GetServerTime()).TotalSeconds);
		}
	}

	/// <summary>Whether another participant's battle session is going on.</summary>
	private bool IsOtherSessionActive
	{
		// A null session handle means no session. A session held by the local player's own handle
		// doesn't block entry.
		get { return HasInstanceData && InstanceData.m_sessionHandleID != null && InstanceData.m_sessionHandleID != LocalHandleID; }
	}

	public bool CanEnterInvasion
	{
		get { return LocalUserHasJoined && !IsFinished && !IsExpired && TeleporterCount > 0 && !IsOtherSessionActive; }
	}

	/// <summary>Seconds the local player waits before a session: until a teleporter comes back.</summary>
	public float SessionWaitTime
	{
		// While a teleporter is left, the wait is 0. Otherwise it is the timer, which is also 0
		// when no teleporter is due.
		get { return TeleporterCount > 0 ? 0.0f : TeleporterTimer; }
	}

	public InvasionMobBattleData GetMobBattleDataForID(int a_uniqueId)
	{
		return HasInstanceData ? InstanceData.m_battleData.m_mobData.Find(m => m.m_uniqueId == a_uniqueId) : null;
	}

	/// <summary>Marks the finished invasion's reward as collected by the local player.</summary>
	public void CollectReward()
	{
		m_rewardCollected = true;
		Notify(OnInvasionUpdated);
	}

	public bool GetInvasion(Action<InvasionInstance, InvasionOperationStatus> a_callback)
	{
		return Send<GetInvasionRequest>(InvasionNetworkCalls.GetInvasion, new GetInvasionRequest(), a_callback, r => Notify(OnInvasionUpdated));
	}

	public bool JoinInvasion(Action<InvasionInstance, InvasionOperationStatus> a_callback)
	{
		return Send<JoinInvasionRequest>(InvasionNetworkCalls.JoinInvasion, new JoinInvasionRequest(), a_callback, r => Notify(OnInvasionJoin));
	}

	public bool InviteToInvasion(KIWrapUser a_user, InvasionInviteType a_type, Action<InvasionInstance, InvasionOperationStatus> a_callback)
	{
		InviteToInvasionRequest request = new InviteToInvasionRequest();
		request.m_toHandleID = a_user.playerHandle.handleID;
		request.m_inviteType = a_type;
		return Send<InviteToInvasionRequest>(InvasionNetworkCalls.InviteToInvasion, request, a_callback, r => SpaceCatsAnalytics.Instance.InvasionInviteSent(InvasionRef, a_user));
	}

	/// <summary>Spends a war cry on a teleporter for the local player.</summary>
	public bool ExtendInvasion(Action<InvasionInstance, InvasionOperationStatus> a_callback)
	{
		return Send<ExtendInvasionRequest>(InvasionNetworkCalls.ExtendInvasion, new ExtendInvasionRequest(), a_callback, r => Notify(OnInvasionTeleporter));
	}

	private bool Send<T>(Func<T, Action<T, InvasionOperationResponse>, bool> a_call, T a_request, Action<InvasionInstance, InvasionOperationStatus> a_callback, Action<InvasionOperationResponse> a_onSuccess) where T : InvasionRequest
	{
		a_request.m_invasionID = InvasionRef.m_invasionID;
		a_request.m_userHandleID = LocalHandleID;
		// Counting before the call keeps IsPendingResponses true even when the answer arrives
		// during the call itself.
		m_pendingResponses++;
		bool sent = a_call(a_request, (a_sent, a_response) =>
		{
			m_pendingResponses--;
			// An answer without data keeps the previous state, so a failed request doesn't clear
			// what the windows show.
			if (a_response.m_invasionData != null)
			{
				InstanceData = a_response.m_invasionData;
			}
			// The success action runs before the callback, so event listeners have already updated
			// when the caller sees the status.
			if (a_response.m_status == InvasionOperationStatus.IOS_SUCCESS && a_onSuccess != null)
			{
				a_onSuccess(a_response);
			}
			if (a_callback != null)
			{
				a_callback(this, a_response.m_status);
			}
		});
		if (!sent)
		{
			// Balances the increment for a request the call reports as not sent.
			m_pendingResponses--;
		}
		return sent;
	}

	private void Notify(Action<InvasionInstance> a_event)
	{
		// A null event means nobody is subscribed.
		if (a_event != null)
		{
			a_event(this);
		}
	}
}
