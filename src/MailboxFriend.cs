/*
 * One friend row in the mailbox send list. Init stores the friend's info, looks up the social
 * profile by friend id through the mailbox's send-mail UI, starts a 100x100 image load and shows
 * the profile name. Every frame, Update shows either a cooldown countdown or the send button,
 * depending on the friend's can-send flag. Pressing the button sends the mailbox's social amount
 * to this friend.
 */
using System;
using Platform.Logging;
using Platform.Time;
using UnityEngine;
using UnityEngine.UI;
using Logger = Platform.Logging.Logger;

public class MailboxFriend : MonoBehaviour
{
	[SerializeField]
	private Image m_friendImage;

	[SerializeField]
	private Text m_friendName;

	[SerializeField]
	private GameObject m_countdown;

	[SerializeField]
	private GameObject m_socialButton;

	private SendMailUI.PlayerInfo m_friend;

	private KIWrapUser m_fbUser;

	public void Init(SendMailUI.PlayerInfo a_profile)
	{
		if (a_profile == null)
		{
			Logger.LogError("MailboxFriend", "profile is null!");
		}
		if (MailboxUI.Instance.m_sendMailUI == null)
		{
			Logger.LogError("MailboxFriend", "Send Mail UI is null!");
		}
		this.m_friend = a_profile;
		this.m_fbUser = MailboxUI.Instance.m_sendMailUI.GetProfileFromId(this.m_friend.m_friendId);
		if (this.m_fbUser != null)
		{
			// The image arrives later through OnImageLoaded, which reads m_fbUser, so this field
			// is set before the load starts.
			this.m_fbUser.LoadImage(100, 100, new Action<bool>(this.OnImageLoaded));
		}
		if (this.m_fbUser != null)
		{
			if (this.m_friendName != null)
			{
				if (this.m_fbUser.userName != null)
				{
					string name = this.m_fbUser.userName;
					string suffix = string.Empty;
					this.m_friendName.text = name + suffix;
				}
				else
				{
					Logger.LogError("MailboxFriend", "User profile name is null!");
				}
			}
		}
		else
		{
			Logger.LogError("MailboxFriend", "User profile is null from friend id: " + this.m_friend.m_friendId);
			// When no profile matches the id, a fixed placeholder name is shown instead.
			this.m_friendName.text = "Name not found";
		}
	}

	public void OnImageLoaded(bool a_success)
	{
		if (a_success && this.m_friendImage != null)
		{
			if (this.m_fbUser.image != null)
			{
				// The sprite covers the whole texture, with its pivot at the bottom-left corner.
				this.m_friendImage.sprite = Sprite.Create(this.m_fbUser.image, new Rect(0f, 0f, (float)this.m_fbUser.image.width, (float)this.m_fbUser.image.height), new Vector2(0f, 0f));
			}
			else
			{
				Logger.LogError("MailboxFriend", "User profile image is null!");
			}
		}
	}

	public void Update()
	{
		if (!this.m_friend.m_canSend)
		{
			this.m_countdown.SetActive(true);
			Text componentInChildren = this.m_countdown.GetComponentInChildren<Text>();
			if (componentInChildren != null)
			{
				// Remaining time is the start time plus the cooldown minus now. For example, a
				// start of 1000, a cooldown of 3600 and a current time of 4000 leave 600 seconds.
				double remaining = this.m_friend.m_startTime + MailboxUI.Instance.m_friendCooldownTime - TimeUtility.EpochSeconds();
				componentInChildren.text = UIUtils.FormatTime((float)remaining, true);
				// At zero or below, a mailbox refresh is requested every frame until this row's
				// can-send flag changes.
				if (remaining <= 0.0)
				{
					MailboxUI.Instance.Refresh();
				}
			}
		}
		// Visibility is set every frame, so the countdown and the send button are never shown
		// together.
		this.m_countdown.SetActive(!this.m_friend.m_canSend);
		this.m_socialButton.SetActive(this.m_friend.m_canSend);
	}

	public void OnSocialButtonPressed()
	{
		MailboxUI.Instance.m_sendMailUI.TryToSendMail(this.m_friend.m_friendId, MailboxUI.Instance.m_sendSocialAmount);
	}
}
