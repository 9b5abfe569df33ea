/*
 * Holds the localized texts shown for each outcome of invasion operations, grouped by Create, Get,
 * Join, Start Session, Send Session, Invite, Collect and Extend. Every field is private and marked
 * SerializeField, so its value is assigned in the Unity Inspector under the Header groups and
 * saved with the object that embeds this class. Each field is exposed through a getter-only
 * property with the same name, minus the m_ prefix and with a capital first letter, so runtime
 * code reads the texts but cannot replace them. No method here maps an InvasionOperationStatus to
 * a text; callers choose the property themselves.
 */
using System;
using System.Security;

using UnityEngine;

/// <summary>
/// Serializable lets Unity store and draw this plain class as a nested field of a MonoBehaviour or
/// ScriptableObject; without it the Inspector would not show these texts and their assigned values
/// would not be saved.
/// </summary>
[Serializable]
public class InvasionMessages
{
	// Components
	
	// - Data
	
	// Create Invasion messages
	[Header( "Messages - Create Invasion" )]
	[Tooltip( "Create Invasion failed due to default/unknown reason" )]
	[SerializeField]
	private LocalizationText m_createFailedDefaultText;
	/// <summary>
	/// Apart from the default text above, the Create group splits into reasons tied to the player's
	/// state (already owning one, being at the active limit) and failures while sending, saving or
	/// answering, each with its own text.
	/// </summary>
	[Tooltip( "Create Invasion failed because user already has an owned Invasion" )]
	[SerializeField]
	private LocalizationText m_createFailedHasOwnedText;
	/// <summary>
	/// Join has a max-active text of its own, so the same limit can be worded differently when
	/// creating and when joining.
	/// </summary>
	[Tooltip( "Create Invasion failed because at maximum active" )]
	[SerializeField]
	private LocalizationText m_createFailedMaxActiveText;
	/// <summary>
	/// This is the case where InvasionNetworkCalls.CreateInvasion returns false because
	/// KIServiceClient.Request could not send; CreateInvasion reports that case only through its
	/// return value, not through its callback.
	/// </summary>
	[Tooltip( "Create Invasion failed due to inability to communicate with server" )]
	[SerializeField]
	private LocalizationText m_createFailedCantSendToServer;
	/// <summary>
	/// Kept apart from the save failures that follow, which gives the owner step its own text.
	/// </summary>
	[Tooltip( "Create Invasion failed due to server not being able to add owner" )]
	[SerializeField]
	private LocalizationText m_createFailedCouldNotAddOwner;
	/// <summary>
	/// The three CouldNotSave texts separate a null id, a null response and an invalid status;
	/// Start Session has a matching trio of save texts.
	/// </summary>
	[Tooltip( "Create Invasion failed due to server not being able to save Invasion due to id being null" )]
	[SerializeField]
	private LocalizationText m_createFailedCouldNotSaveIdNull;
	[Tooltip( "Create Invasion failed due to server not being able to save Invasion due to response being null" )]
	[SerializeField]
	private LocalizationText m_createFailedCouldNotSaveResponseNull;
	[Tooltip( "Create Invasion failed due to server not being able to save Invasion due to status invalid" )]
	[SerializeField]
	private LocalizationText m_createFailedCouldNotSaveStatusInvalid;
	[Tooltip( "Create Invasion failed due to server returning no response data" )]
	[SerializeField]
	private LocalizationText m_createFailedNoResponseData;
	[Tooltip( "Create Invasion failed due to server returning response data that is empty" )]
	[SerializeField]
	private LocalizationText m_createFailedResponseDataEmpty;
	
	// Get Invasion messages
	[Header( "Messages - Get Invasion" )]
	[Tooltip( "Get Invasion failed due to default/unknown reason" )]
	[SerializeField]
	private LocalizationText m_getFailedDefaultText;
	/// <summary>
	/// Get and Join both pair a default text with an invalid text for an invasion that no longer
	/// exists; Join adds the complete, full and max-active cases.
	/// </summary>
	[Tooltip( "Get Invasion failed due to Invasion no longer existing" )]
	[SerializeField]
	private LocalizationText m_getFailedInvalidText;
	
	// Join Invasion messages
	[Header( "Messages - Join Invasion" )]
	[Tooltip( "Join Invasion failed due to default/unknown reason" )]
	[SerializeField]
	private LocalizationText m_joinFailedDefaultText;
	[Tooltip( "Join Invasion failed due to Invasion no longer existing" )]
	[SerializeField]
	private LocalizationText m_joinFailedInvalidText;
	/// <summary>
	/// Complete and full are separate states here and in Invite, which keeps the same pair, so one
	/// can be changed without touching the other.
	/// </summary>
	[Tooltip( "Join Invasion failed due to Invasion is already complete" )]
	[SerializeField]
	private LocalizationText m_joinFailedCompleteText;
	[Tooltip( "Join Invasion failed due to Invasion being full" )]
	[SerializeField]
	private LocalizationText m_joinFailedFullText;
	[Tooltip( "Join Invasion failed because at maximum active" )]
	[SerializeField]
	private LocalizationText m_joinFailedMaxActiveText;
	
	// Start Session messages
	[Header( "Messages - Start Session" )]
	[Tooltip( "Start Session failed because at maximum active" )]
	[SerializeField]
	private LocalizationText m_startSessionFailedDefaultText;
	/// <summary>
	/// Start Session and Send Session each keep their own complete and active-user texts, so the
	/// same condition can be worded per stage.
	/// </summary>
	[Tooltip( "Start Session failed due to Invasion is complete" )]
	[SerializeField]
	private LocalizationText m_startSessionFailedCompleteText;
	[Tooltip( "Start Session failed due to another user currently in the Session/Invasion" )]
	[SerializeField]
	private LocalizationText m_startSessionFailedActiveUserText;
	/// <summary>
	/// Energy and cooldown are the per-user limits in this group; the remaining fields concern the
	/// invasion itself or the server exchange.
	/// </summary>
	[Tooltip( "Start Session failed due to the user not having enough Energy to start" )]
	[SerializeField]
	private LocalizationText m_startSessionFailedEnergyText;
	[Tooltip( "Start Session failed due to the Cooldown of the user" )]
	[SerializeField]
	private LocalizationText m_startSessionFailedCooldownText;
	[Tooltip( "Start Session failed due to server returning invalid Invasion" )]
	[SerializeField]
	private LocalizationText m_startSessionFailedInvalidInvasion;
	[Tooltip( "Start Session failed due to server returning not a participant" )]
	[SerializeField]
	private LocalizationText m_startSessionFailedNotParticipant;
	/// <summary>
	/// InvasionNetworkCalls.HandleResponse sets the status IOS_NO_SERVER_DATA when the service
	/// hands back no response object at all.
	/// </summary>
	[Tooltip( "Start Session failed due to server returning no server data" )]
	[SerializeField]
	private LocalizationText m_startSessionFailedNoServerData;
	[Tooltip( "Start Session failed due to server returning save error id null" )]
	[SerializeField]
	private LocalizationText m_startSessionFailedSaveIdNull;
	[Tooltip( "Start Session failed due to server returning save response null" )]
	[SerializeField]
	private LocalizationText m_startSessionFailedSaveResponseNull;
	[Tooltip( "Start Session failed due to server returning save status invalid" )]
	[SerializeField]
	private LocalizationText m_startSessionFailedSaveStatusInvalid;
	/// <summary>
	/// HandleResponse sets IOS_SERVER_RESPONSE_NULL when ClientAPI.ValidateResponse cannot decode a
	/// response that did arrive.
	/// </summary>
	[Tooltip( "Start Session failed due to server response being null" )]
	[SerializeField]
	private LocalizationText m_startSessionFailedServerResponseNull;
	[Tooltip( "Start Session failed due to data in the server response being null" )]
	[SerializeField]
	private LocalizationText m_startSessionFailedServerResponseDataNull;
	/// <summary>
	/// This is the case where InvasionNetworkCalls.StartInvasionSession returns false because
	/// KIServiceClient.Request could not send.
	/// </summary>
	[Tooltip( "Start Session failed due to not being able to communicate to the server" )]
	[SerializeField]
	private LocalizationText m_startSessionFailedUnableToSendDataToServer;
	
	// Send Session messages
	[Header( "Messages - Send Session" )]
	[Tooltip( "Message to display when we failed to send a Session but can retry" )]
	[SerializeField]
	private LocalizationText m_sendSessionFailedRetryText;
	/// <summary>
	/// Retry versus invalid tells the player whether another attempt is worthwhile; both are plain
	/// texts and carry no retry logic themselves.
	/// </summary>
	[Tooltip( "Message to display when we failed to send a Session and cannot retry" )]
	[SerializeField]
	private LocalizationText m_sendSessionFailedInvalidText;
	[Tooltip( "Message to display when we failed to send a Session because the Invasion is complete" )]
	[SerializeField]
	private LocalizationText m_sendSessionFailedCompleteText;
	[Tooltip( "Message to display when we failed to send a Session because another user is already in the session before we sent ours" )]
	[SerializeField]
	private LocalizationText m_sendSessionFailedActiveUserText;
	
	// Invite messagess
	[Header( "Messages - Invite" )]
	[Tooltip( "Invite Invasion successfully sent" )]
	[SerializeField]
	private LocalizationText m_inviteSentText;
	/// <summary>
	/// Invite is the only group with a text described as a success; every other field in it is a
	/// failure reason.
	/// </summary>
	[Tooltip( "Invite Invasion failed due to default/unknown reason" )]
	[SerializeField]
	private LocalizationText m_inviteFailedDefaultText;
	[Tooltip( "Invite Invasion failed due to Invasion no longer existing" )]
	[SerializeField]
	private LocalizationText m_inviteFailedInvalidText;
	[Tooltip( "Invite Invasion failed due to Invasion is already complete" )]
	[SerializeField]
	private LocalizationText m_inviteFailedCompleteText;
	[Tooltip( "Invite Invasion failed due to Invasion being full" )]
	[SerializeField]
	private LocalizationText m_inviteFailedFullText;
	/// <summary>
	/// Covers only the case where every requested user was already invited; a list in which only
	/// some were invited has no text of its own here.
	/// </summary>
	[Tooltip( "Invite Invasion failed due to all requested users already are invited" )]
	[SerializeField]
	private LocalizationText m_inviteFailedAlreadyInvitedText;
	
	// Collect messages
	[Header( "Messages - Collect Rewards" )]
	[Tooltip( "Message to display when a Invasion is collected yet no awards given" )]
	[SerializeField]
	private LocalizationText m_collectNoAwardsText;
	/// <summary>
	/// Collect has no plain success text: the no-awards text above covers a collection that worked
	/// but gave nothing, and this one a failure that can be tried again.
	/// </summary>
	[Tooltip( "Message to display when a Invasion failed to collect the rewards" )]
	[SerializeField]
	private LocalizationText m_collectFailedRetryText;
	
	// Extend messages
	[Header( "Messages - Extend Invasion" )]
	[Tooltip( "Extend Invasion prompt for user to purchase" )]
	[SerializeField]
	private LocalizationText m_extendPurchaseText;
	/// <summary>
	/// The purchase prompt above is shown before extending, not on failure; the three texts from
	/// here repeat the default, invalid and complete reasons used by Get, Join and Invite.
	/// </summary>
	[Tooltip( "Extend Invasion failed due to default/unknown reason" )]
	[SerializeField]
	private LocalizationText m_extendFailedDefaultText;
	[Tooltip( "Extend Invasion failed due to Invasion no longer existing" )]
	[SerializeField]
	private LocalizationText m_extendFailedInvalidText;
	[Tooltip( "Extend Invasion failed due to Invasion is already complete" )]
	[SerializeField]
	private LocalizationText m_extendFailedCompleteText;
	
	// Accessors
	
	// - Create Invasion
	public LocalizationText CreateFailedDefaultText { get { return m_createFailedDefaultText; } }
	/// <summary>
	/// Each property returns its field exactly as stored, with no fallback to the default text, so
	/// a text left unassigned in the Inspector reaches callers unchanged.
	/// </summary>
	public LocalizationText CreateFailedHasOwnedText { get { return m_createFailedHasOwnedText; } }
	public LocalizationText CreateFailedMaxActiveText { get { return m_createFailedMaxActiveText; } }
	public LocalizationText CreateFailedCantSendToServer { get { return m_createFailedCantSendToServer; } }
	public LocalizationText CreateFailedCouldNotAddOwner { get { return m_createFailedCouldNotAddOwner; } }
	public LocalizationText CreateFailedCouldNotSaveIdNull { get { return m_createFailedCouldNotSaveIdNull; } }
	public LocalizationText CreateFailedCouldNotSaveResponseNull { get { return m_createFailedCouldNotSaveResponseNull; } }
	public LocalizationText CreateFailedCouldNotSaveStatusInvalid { get { return m_createFailedCouldNotSaveStatusInvalid; } }
	public LocalizationText CreateFailedNoResponseData { get { return m_createFailedNoResponseData; } }
	public LocalizationText CreateFailedResponseDataEmpty { get { return m_createFailedResponseDataEmpty; } }
	
	// - Get Invasion
	public LocalizationText GetFailedDefaultText { get { return m_getFailedDefaultText; } }
	/// <summary>
	/// Get offers only these two texts; a caller with any other Get failure has to fall back to the
	/// default one.
	/// </summary>
	public LocalizationText GetFailedInvalidText { get { return m_getFailedInvalidText; } }
	
	// - Join Invasion
	public LocalizationText JoinFailedDefaultText { get { return m_joinFailedDefaultText; } }
	public LocalizationText JoinFailedInvalidText { get { return m_joinFailedInvalidText; } }
	public LocalizationText JoinFailedCompleteText { get { return m_joinFailedCompleteText; } }
	public LocalizationText JoinFailedFullText { get { return m_joinFailedFullText; } }
	public LocalizationText JoinFailedMaxActiveText { get { return m_joinFailedMaxActiveText; } }
	
	// - Start Session
	public LocalizationText StartSessionFailedDefaultText { get { return m_startSessionFailedDefaultText; } }
	/// <summary>
	/// Start Session has fourteen properties, one per field in its group, the largest set in this
	/// class.
	/// </summary>
	public LocalizationText StartSessionFailedCompleteText { get { return m_startSessionFailedCompleteText; } }
	public LocalizationText StartSessionFailedActiveUserText { get { return m_startSessionFailedActiveUserText; } }
	public LocalizationText StartSessionFailedEnergyText { get { return m_startSessionFailedEnergyText; } }
	public LocalizationText StartSessionFailedCooldownText { get { return m_startSessionFailedCooldownText; } }
	public LocalizationText StartSessionFailedInvalidInvasion { get { return m_startSessionFailedInvalidInvasion; } }
	public LocalizationText StartSessionFailedNotParticipant { get { return m_startSessionFailedNotParticipant; } }
	public LocalizationText StartSessionFailedNoServerData { get { return m_startSessionFailedNoServerData; } }
	public LocalizationText StartSessionFailedSaveIdNull { get { return m_startSessionFailedSaveIdNull; } }
	public LocalizationText StartSessionFailedSaveResponseNull { get { return m_startSessionFailedSaveResponseNull; } }
	public LocalizationText StartSessionFailedSaveStatusInvalid { get { return m_startSessionFailedSaveStatusInvalid; } }
	public LocalizationText StartSessionFailedServerResponseNull { get { return m_startSessionFailedServerResponseNull; } }
	public LocalizationText StartSessionFailedServerResponseDataNull { get { return m_startSessionFailedServerResponseDataNull; } }
	public LocalizationText StartSessionFailedUnableToSendDataToServer { get { return m_startSessionFailedUnableToSendDataToServer; } }
	
	// - Send Session
	public LocalizationText SendSessionFailedRetryText { get { return m_sendSessionFailedRetryText; } }
	/// <summary>
	/// Send Session has no default text; the retry and invalid texts take that role for the general
	/// cases.
	/// </summary>
	public LocalizationText SendSessionFailedInvalidText { get { return m_sendSessionFailedInvalidText; } }
	public LocalizationText SendSessionFailedCompleteText { get { return m_sendSessionFailedCompleteText; } }
	public LocalizationText SendSessionFailedActiveUserText { get { return m_sendSessionFailedActiveUserText; } }
	
	// - Invite
	public LocalizationText InviteSentText { get { return m_inviteSentText; } }
	/// <summary>
	/// The invite failures mirror the join failures, except that max-active is missing and
	/// already-invited is added.
	/// </summary>
	public LocalizationText InviteFailedDefaultText { get { return m_inviteFailedDefaultText; } }
	public LocalizationText InviteFailedInvalidText { get { return m_inviteFailedInvalidText; } }
	public LocalizationText InviteFailedCompleteText { get { return m_inviteFailedCompleteText; } }
	public LocalizationText InviteFailedFullText { get { return m_inviteFailedFullText; } }
	public LocalizationText InviteFailedAlreadyInvitedText { get { return m_inviteFailedAlreadyInvitedText; } }
	
	// - Collect
	public LocalizationText CollectNoAwardsText { get { return m_collectNoAwardsText; } }
	/// <summary>
	/// Collect offers only the no-awards and retry texts.
	/// </summary>
	public LocalizationText CollectFailedRetryText { get { return m_collectFailedRetryText; } }
	
	// - Extend
	public LocalizationText ExtendPurchaseText { get { return m_extendPurchaseText; } }
	/// <summary>
	/// Extend ends the class; a new group would follow the same pattern of Header, fields, then a
	/// block of getters.
	/// </summary>
	public LocalizationText ExtendFailedDefaultText { get { return m_extendFailedDefaultText; } }
	public LocalizationText ExtendFailedInvalidText { get { return m_extendFailedInvalidText; } }
	public LocalizationText ExtendFailedCompleteText { get { return m_extendFailedCompleteText; } }
}
