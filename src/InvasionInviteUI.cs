/*
 * Init asks for the local user's friends, and the rows are built only when that load calls back.
 * The send button stays interactable only while some row is both toggled on and invitable. Sending
 * starts one request for each such row and hides the window without waiting for answers. Each
 * answer then shows its own notification, so three invites give three messages.
 */
using System.Collections.Generic;
using System.Linq;
using CatsData;
using UI.Window;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets the player pick friends with a handle and invite them to an invasion: one
/// InvasionInvitePlayerEntry a friend; sending invites every picked friend not invited yet.
/// </summary>
public class InvasionInviteUI : BaseWindow
{
	[SerializeField]
	private InvasionInvitePlayerEntry m_entryPrefab;
	[SerializeField]
	private Transform m_entryParent;
	[SerializeField]
	private Button m_sendButton;

	/// <summary>
	/// Maps each row to its friend, so sending can address that friend's handle.
	/// </summary>
	private readonly Dictionary<InvasionInvitePlayerEntry, KIWrapUser> m_entries = new Dictionary<InvasionInvitePlayerEntry, KIWrapUser>();
	private InvasionInstance m_invasion;

	public void Show()
	{
		AnimateShow();
	}

	public void Init(InvasionInstance a_invasion)
	{
		m_invasion = a_invasion;
		KIWrapLocalUser localUser = Social.localUser as KIWrapLocalUser;
		if (localUser != null)
		{
			localUser.LoadFriends(OnFriendsLoaded);
		}
	}

	private void OnFriendsLoaded(bool a_success)
	{
		KIWrapLocalUser localUser = Social.localUser as KIWrapLocalUser;
		foreach (KIWrapUser friend in localUser.friends)
		{
			// Friends without a valid handle are skipped, because InviteToInvasion sends the
			// friend's handle ID.
			if (friend.playerHandle == null || !friend.playerHandle.isValidHandle)
			{
				continue;
			}
			InvasionInvitePlayerEntry entry = Instantiate(m_entryPrefab) as InvasionInvitePlayerEntry;
			entry.transform.SetParent(m_entryParent, false);
			entry.Init(friend, m_invasion);
			entry.OnToggleSelected = OnEntryToggled;
			m_entries[entry] = friend;
		}
		// One call with null after the rows are built sets the button's first state. With no rows,
		// Any is false and the button stays disabled.
		OnEntryToggled(null);
	}

	private void OnEntryToggled(InvasionInvitePlayerEntry a_entry)
	{
		if (m_sendButton != null)
		{
			// For example, two rows, one toggled on but unable to invite and the other toggled
			// off, leave the button disabled.
			m_sendButton.interactable = m_entries.Keys.Any(e => e.ToggleOn && e.CanInvite);
		}
	}

	public void OnSendButton()
	{
		foreach (KeyValuePair<InvasionInvitePlayerEntry, KIWrapUser> entry in m_entries)
		{
			// This is the same test the button uses, so only the rows that enabled it are sent.
			if (entry.Key.ToggleOn && entry.Key.CanInvite)
			{
				m_invasion.InviteToInvasion(entry.Value, InvasionInviteType.KIFriend, OnInviteAnswered);
			}
		}
		// The window hides at once; answers arrive later through OnInviteAnswered, which reads no
		// field of this window.
		AnimateHide();
	}

	private void OnInviteAnswered(InvasionInstance a_invasion, InvasionOperationStatus a_status)
	{
		InvasionMessages messages = GlobalRules.Instance().InvasionGlobalData.Messages;
		switch (a_status)
		{
			// Each answer shows one notification, chosen by its status.
			case InvasionOperationStatus.IOS_SUCCESS: UIUtils.CreateNotificationWindow(messages.InviteSentText); break;
			case InvasionOperationStatus.IOS_INVASION_DOES_NOT_EXIST: UIUtils.CreateNotificationWindow(messages.InviteFailedInvalidText); break;
			case InvasionOperationStatus.IOS_INVASION_HAS_COMPLETED: UIUtils.CreateNotificationWindow(messages.InviteFailedCompleteText); break;
			case InvasionOperationStatus.IOS_INVASION_FULL: UIUtils.CreateNotificationWindow(messages.InviteFailedFullText); break;
			case InvasionOperationStatus.IOS_ALREADY_INVITED: UIUtils.CreateNotificationWindow(messages.InviteFailedAlreadyInvitedText); break;
			default: UIUtils.CreateNotificationWindow(messages.InviteFailedDefaultText); break;
		}
	}

	public void OnCloseButton()
	{
		AnimateHide();
	}

	public override void OnHideComplete()
	{
		Destroy(gameObject);
	}
}
