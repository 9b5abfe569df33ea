using System;
using System.Collections.Generic;
using CatsData;

/// <summary>
/// The local player's invasions: the ones the invasion service lists for the player's handle, and
/// the one being played.
/// </summary>
public class InvasionManager
{
	private static readonly InvasionManager sm_instance = new InvasionManager();

	private readonly List<InvasionInstance> m_invasions = new List<InvasionInstance>();

	public static InvasionManager Instance
	{
		get { return sm_instance; }
	}

	public InvasionInstance ActiveInvasionInstance { get; set; }

	public List<InvasionInstance> Invasions
	{
		get { return m_invasions; }
	}

	/// <summary>The invasion the local player owns, or null.</summary>
	public InvasionInstance GetInvasionForLocalUser()
	{
		string handleID = InvasionInstance.LocalHandleID;
		return handleID == null ? null : m_invasions.Find(i => i.InvasionRef.m_ownerHandleID == handleID && !i.IsFinished && !i.IsExpired);
	}

	/// <summary>
	/// Asks the service for the local player's invasions; new ones are added, the known ones kept.
	/// False when the request could not be sent.
	/// </summary>
	public bool RefreshInvasions(Action<InvasionOperationStatus> a_callback)
	{
		GetInvasionForPlayerRequest request = new GetInvasionForPlayerRequest();
		request.m_userHandleID = InvasionInstance.LocalHandleID;
		return InvasionNetworkCalls.GetInvasionForPlayer(request, (a_request, a_response) =>
		{
			if (a_response.m_invasions != null)
			{
				foreach (InvasionReferenceData reference in a_response.m_invasions)
				{
					if (!m_invasions.Exists(i => i.InvasionRef.m_invasionID == reference.m_invasionID))
					{
						m_invasions.Add(new InvasionInstance(reference));
					}
				}
			}
			if (a_callback != null)
			{
				a_callback(a_response.m_status);
			}
		});
	}
}
