/*
 * Runs the mailbox friend tab and queues social-currency gifts to friends. Friends are loaded from
 * the active social user: saved PlayerInfo entries whose ids are no longer live are removed, new
 * live ids are added, and one grid item is built for each entry. Each entry also carries a send
 * cooldown. CreateMessageForSend builds a message and queues it, and Update sends one queued item
 * at a time through the IDLE, READY_TO_SEND and SENDING states. OnSentMessage updates the
 * cooldowns, calls the currency creator and returns to IDLE. When the list is empty, the tab shows
 * a hint text and pulses either the Facebook button or the invite button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Platform.Logging;
using UI.Confirmation;
using Platform;
using Platform.Time;
using Platform.Mailbox;
using Platform.Configuration;
using System.Linq;
using Newtonsoft.Json.Linq;
using Store;
using Accounting;

public class SendMailUI : MonoBehaviour
{
	/// <summary>
	/// 86400 = 24 hours × 60 minutes × 60 seconds.
	/// </summary>
	public const int SECONDS_PER_DAY = 86400;

	[SerializeField]
	private GameObject m_friendItemPrefab;
	[SerializeField]
	private GridLayoutGroup m_grid;
	[SerializeField]
	private Text m_noFriendsText;
	[SerializeField]
	private LocalizationText m_notLoggedInNoFriends;
	[SerializeField]
	private LocalizationText m_socialGiftFriendText;
	[SerializeField]
	private LocalizationText m_socialGiftFriendTitleText;
	[SerializeField]
	private LocalizationText m_loggedInNoFriends;
	[SerializeField]
	private Button m_facebookButton;
	[SerializeField]
	private Button m_inviteFriendsButton;
	[SerializeField]
	private Sprite m_unpressedSprite;

	/// <summary>
	/// Gates the send queue. Update dequeues only in IDLE, only one mail is in flight at a time,
	/// and TryToSendMail refuses to queue while the state is not IDLE.
	/// </summary>
	private SendMailUI.STATE m_state;
	/// <summary>
	/// Item currently in flight. OnSentMessage reads its recipients, type and amount, so it must
	/// stay set until that callback runs and clears it.
	/// </summary>
	private SendMailUI.MailSendItem m_mailSendItem;
	[SerializeField]
	private Queue<SendMailUI.MailSendItem> m_mailsToSend = new Queue<SendMailUI.MailSendItem>();
	/// <summary>
	/// Checked by CreateMessageForSend. When false, no message is built or queued and an error is
	/// shown instead.
	/// </summary>
	private bool m_canSendMail = true;

	/// <summary>
	/// Cooldown state for each friend, matched by id. Edits to it in this class are followed by
	/// SaveMailboxFriendCooldowns calls.
	/// </summary>
	private List<SendMailUI.PlayerInfo> m_friends = new List<SendMailUI.PlayerInfo>();
	/// <summary>
	/// One grid item per friend, destroyed together in DestroyFriendObjects.
	/// </summary>
	private List<GameObject> m_mailBoxGridObjects = new List<GameObject>();

	private Vector2 m_gridPosition = new Vector2(0.0f, 315f);

	/// <summary>
	/// This flag and the next drive the loops of the two animation coroutines. UpdateFriendText
	/// sets at most one of them true.
	/// </summary>
	private bool m_facebookAnimate;
	private bool m_inviteFriendsAnimate;
	private Coroutine m_facebookAnimateCR;
	private Coroutine m_inviteFriendsAnimateCR;

	/// <summary>
	/// Keeps a second failure notification from opening while one is already shown. FailClicked
	/// resets it.
	/// </summary>
	private bool m_showingErrorMessage;

	public LocalizationText SocialGiftFriendText
	{
		get
		{
			return m_socialGiftFriendText;
		}
	}

	public LocalizationText SocialGiftFriendTitleText
	{
		get
		{
			return m_socialGiftFriendTitleText;
		}
	}

	public KIWrapSocial SocialData
	{
		get
		{
			// Direct casts: they throw InvalidCastException if the active platform or local user
			// is a different type.
			return (KIWrapSocial)Social.Active;
		}
	}

	public KIWrapLocalUser LocalUser
	{
		get
		{
			return (KIWrapLocalUser)Social.localUser;
		}
	}

	public List<SendMailUI.PlayerInfo> Friends
	{
		get
		{
			return m_friends;
		}
		set
		{
			m_friends = value;
		}
	}

	/// <summary>
	/// Friends load only when logged in. Otherwise the list is built later by CheckForFriends once
	/// login completes.
	/// </summary>
	public void Init()
	{
		if (IsLoggedIn())
		{
			LocalUser.LoadFriends(new Action<bool>(FriendsLoaded));
		}

		m_facebookButton.onClick.AddListener(new UnityEngine.Events.UnityAction(HudController.instance.LoginWindow.OnLoginButton));
		// Added after the login handler, so a click runs the login first and then disables the
		// button.
		m_facebookButton.onClick.AddListener(new UnityEngine.Events.UnityAction(DisableButton));

		m_grid.transform.localPosition = m_gridPosition;

		Logger.LogStatus("SendMailUI", "Initializing friend screen");
	}

	private void DisableButton()
	{
		StartCoroutine(DisableButtonCR());
	}

	/// <summary>
	/// Waits one frame and then disables the button for one second. ReEnableButton is called by its
	/// string name through Invoke, so renaming that method silently breaks the re-enable.
	/// </summary>
	private IEnumerator DisableButtonCR()
	{
		yield return null;
		m_facebookButton.interactable = false;
		Invoke("ReEnableButton", 1f);
	}

	private void ReEnableButton()
	{
		m_facebookButton.interactable = true;
	}

	/// <summary>
	/// Starts the one-second friend poll, scrolls to the top and updates the empty-list hint.
	/// </summary>
	public void OnFriendTab()
	{
		StartCoroutine(CheckForFriends());
		ForceScrollRectToTop();
		UpdateFriendText();
	}

	private void ForceScrollRectToTop()
	{
		ScrollRect sr = GameObjectTools.GetComponentInChildren<ScrollRect>(gameObject);
		if (sr != null)
		{
			sr.verticalNormalizedPosition = 1;
		}
	}

	public void OnMessageTab()
	{
		StopAnimatingButtons();
	}

	/// <summary>
	/// A failed load is ignored; the poll in CheckForFriends retries when the counts differ.
	/// </summary>
	public void FriendsLoaded(bool a_success)
	{
		if (a_success)
		{
			LoadFriends();
		}
	}

	public void LoadFriends()
	{
		Logger.LogStatus("SendMailUI", "Trying to load friends...");
		// All three conditions are required, otherwise nothing happens. The
		// unsubscribe-then-subscribe pair below keeps repeated loads from attaching the logout
		// handler more than once.
		if (IsLoggedIn() && LocalUser != null && LocalUser.areFriendsLoaded)
		{
			Logger.LogStatus("SendMailUI", "Loading friends...");
			LoginWindow.sm_OnLogout -= OnFacebookLogout;
			LoginWindow.sm_OnLogout += OnFacebookLogout;
			PersistManager.Instance().LoadMailboxFriendCooldowns();
			// Reconciliation runs before the grid items are created, so each item matches the
			// current list. Refresh then recomputes cooldowns and the hint text.
			RemoveDeletedFriends();
			AddNewFriends();
			Logger.LogStatus("SendMailUI", "Creating " + m_friends.Count + " friends");
			CreateFriendObjects();
			Refresh();
		}
	}

	/// <summary>
	/// A successful logout removes the grid, empties the friend list and drops any unsent mail.
	/// </summary>
	public void OnFacebookLogout(bool a_success)
	{
		if (a_success)
		{
			LoginWindow.sm_OnLogout -= OnFacebookLogout;
			DestroyFriendObjects();
		}
	}

	public void OnDestroy()
	{
		if (IsLoggedIn())
		{
			LoginWindow.sm_OnLogout -= OnFacebookLogout;
		}
		m_facebookButton.onClick.RemoveAllListeners();

		m_mailsToSend.Clear();
	}

	/// <summary>
	/// Nothing is sent here. The message is queued, and Update sends it on a later frame; the
	/// single recipient is wrapped in a one-element array. Returns null without queuing when
	/// sending is disabled.
	/// </summary>
	public Message CreateMessageForSend(string a_to, string a_title, string a_body, string a_icon, string a_category, int a_amount, string sku, Gift a_type, string a_action, string a_id = "")
	{
		if (!CanSendMail())
		{
			MailboxUI.CreateError(MailboxUI.Instance.m_noInternetConnection.Text);
			return null;
		}

		string key = string.Empty;
		// The key is filled through ref by CreateMailMessage, and the sender is the local user's
		// id.
		Message messageToSend = CreateMailMessage(ref key, SocialData.localUser.id, a_title, a_body, a_icon, a_category, a_amount, sku, a_type, a_action, a_id);

		string[] to = new string[] { a_to };
		m_mailsToSend.Enqueue(new SendMailUI.MailSendItem(messageToSend, key, to, a_type, a_amount));

		return messageToSend;
	}

	public void Refresh()
	{
		UpdateFriendInfo();
		UpdateFriendText();
	}

	/// <summary>
	/// Acts only while the friend tab is open. With no friends it picks the logged-out text with
	/// the Facebook pulse, or the logged-in text with the invite pulse. The flag checks mean the
	/// polling in CheckForFriends starts each coroutine once instead of every second. Switching
	/// sides clears the other flag, so the old loop ends after its next wait.
	/// </summary>
	private void UpdateFriendText()
	{
		if (MailboxUI.Instance.IsFriendTabOpen())
		{
			if (m_friends.Count == 0)
			{
				if (!IsLoggedIn())
				{
					if (!m_facebookAnimate)
					{
						m_noFriendsText.text = m_notLoggedInNoFriends.Text;
						m_facebookAnimate = true;
						m_inviteFriendsAnimate = false;
						m_facebookAnimateCR = StartCoroutine(AnimateFacebookButton());
					}
				}
				else if (!m_inviteFriendsAnimate)
				{
					m_noFriendsText.text = m_loggedInNoFriends.Text;
					m_facebookAnimate = false;
					m_inviteFriendsAnimate = true;
					m_inviteFriendsAnimateCR = StartCoroutine(AnimateInviteFriendsButton());
				}
				m_noFriendsText.enabled = true;
			}
			else
			{
				StopAnimatingButtons();
			}
		}
	}

	/// <summary>
	/// Swaps between the unpressed sprite and the button's pressed sprite every 0.8 s. The flag is
	/// checked only after each wait, so ending the loop this way can lag up to 0.8 s before the
	/// unpressed sprite is restored.
	/// </summary>
	private IEnumerator AnimateFacebookButton()
	{
		SpriteState state = m_facebookButton.spriteState;
		Sprite normal = m_unpressedSprite;
		Sprite pressed = state.pressedSprite;
		Sprite current = normal;
		while (m_facebookAnimate)
		{
			m_facebookButton.image.sprite = current;
			yield return new WaitForSeconds(0.8f);
			current = (current == normal ? pressed : normal);
		}

		m_facebookButton.image.sprite = normal;
		m_facebookAnimateCR = null;
	}

	/// <summary>
	/// Same pulse as the Facebook button, applied to the invite button.
	/// </summary>
	private IEnumerator AnimateInviteFriendsButton()
	{
		SpriteState state = m_inviteFriendsButton.spriteState;
		Sprite normal = m_unpressedSprite;
		Sprite pressed = state.pressedSprite;
		Sprite current = normal;
		while (m_inviteFriendsAnimate)
		{
			m_inviteFriendsButton.image.sprite = current;
			yield return new WaitForSeconds(0.8f);
			current = (current == normal ? pressed : normal);
		}

		m_inviteFriendsButton.image.sprite = normal;
		m_inviteFriendsAnimateCR = null;
	}

	/// <summary>
	/// Stopping a coroutine skips its cleanup code after the loop. That is why the sprites are
	/// reset and the handles cleared here directly.
	/// </summary>
	private void StopAnimatingButtons()
	{
		m_facebookAnimate = false;
		m_inviteFriendsAnimate = false;
		m_noFriendsText.enabled = false;
		m_inviteFriendsButton.image.sprite = m_unpressedSprite;
		m_facebookButton.image.sprite = m_unpressedSprite;

		if (m_facebookAnimateCR != null)
		{
			StopCoroutine(m_facebookAnimateCR);
			m_facebookAnimateCR = null;
		}

		if (m_inviteFriendsAnimateCR != null)
		{
			StopCoroutine(m_inviteFriendsAnimateCR);
			m_inviteFriendsAnimateCR = null;
		}
	}

	/// <summary>
	/// State machine: a queued item is taken only in IDLE, and the state moves to SENDING before
	/// the send call, so the next frame cannot send it again. It stays SENDING until OnSentMessage
	/// sets IDLE, so three queued gifts go out one after another, each waiting for the previous
	/// callback.
	/// </summary>
	public void Update()
	{
		if (m_state == SendMailUI.STATE.IDLE && m_mailsToSend.Count > 0)
		{
			SetState(SendMailUI.STATE.READY_TO_SEND);
			m_mailSendItem = m_mailsToSend.Dequeue();
		}

		if (m_state == SendMailUI.STATE.READY_TO_SEND)
		{
			if (m_mailSendItem != null && m_mailSendItem.m_messageToSend != null)
			{
				SetState(SendMailUI.STATE.SENDING);
				// Resolves to this class's static SendMessage wrapper by its argument types, not
				// to Component.SendMessage.
				SendMessage(m_mailSendItem.m_messageToSend, m_mailSendItem.m_to, OnSentMessage);

				for (int i = 0; i < m_mailSendItem.m_to.Length; i++)
				{
					Logger.LogStatus("SendMailUI", "Trying to send message with key: " + m_mailSendItem.m_key + " to user " + m_mailSendItem.m_to[i]);
				}
			}
		}
	}

	/// <summary>
	/// Polls every second for as long as the coroutine runs. Example: saved 5 and live 4 — the
	/// first tick destroys the grid and clears m_friends to 0, then the next tick sees 0 &lt; 4 and
	/// rebuilds through FriendsLoaded.
	/// </summary>
	private IEnumerator CheckForFriends()
	{
		while (true)
		{
			if (IsLoggedIn() && LocalUser != null)
			{
				if (m_friends.Count < LocalUser.friends.Length)
				{
					DestroyFriendObjects();
					FriendsLoaded(true);
				}
				else if (m_friends.Count > LocalUser.friends.Length)
				{
					DestroyFriendObjects();
				}
			}

			UpdateFriendText();

			yield return new WaitForSeconds(1f);
		}
	}

	private void FailClicked()
	{
		m_showingErrorMessage = false;
	}

	/// <summary>
	/// On failure, at most one notification is open at a time. On success, each recipient gets the
	/// current epoch seconds as its start time and is blocked from sending. Both paths return to
	/// IDLE and clear the item, so a failed mail is not retried.
	/// </summary>
	public void OnSentMessage(bool a_success, List<string> a_unresolvedRecipients)
	{
		if (!a_success)
		{
			if (!m_showingErrorMessage)
			{
				m_showingErrorMessage = true;
				UIUtils.CreateNotificationWindow(MailboxUI.Instance.m_failedToSendMail, FailClicked, null, true, true, false);
			}
		}
		else
		{
			for (int i = 0; i < m_mailSendItem.m_to.Length; i++)
			{
				Logger.LogStatus("SendMailUI", "Successfully sent message with key: " + m_mailSendItem.m_key + " to user " + m_mailSendItem.m_to[i]);
				foreach (var info in m_friends)
				{
					if (info.m_friendId == m_mailSendItem.m_to[i])
					{
						info.m_startTime = TimeUtility.EpochSeconds();
						info.m_canSend = false;
					}
				}
				// Inside the recipient loop, so the cooldowns are saved once per recipient.
				PersistManager.Instance().SaveMailboxFriendCooldowns();
			}

			if (m_mailSendItem.m_type == Gift.SOCIAL_CURRENCY)
			{
				Creator c = Manager.ItemFactory.GetCreator<Creator>(SpaceCatsCurrency.BasicSocial);
				Currency cur = Exchange.GetCurrency(SpaceCatsCurrency.BasicSocial);
				if (c != null && cur != null)
				{
					// The amount is multiplied by the recipient count, e.g. 5 per friend to 1
					// recipient passes 5, with ledger reason CSR.
					c.Create(m_mailSendItem.m_amount * m_mailSendItem.m_to.Length, new object[] { string.Empty, Accounting.Ledger.Reason.CSR, "Sent Social to Friend" });
				}
			}
		}

		SetState(SendMailUI.STATE.IDLE);
		m_mailSendItem = null;
	}

	/// <summary>
	/// Only turns m_canSend from false to true; it never resets it here. Example: start 1000,
	/// cooldown 86400, now 87400 gives 1000 + 86400 − 87400 = 0, which is ≤ 0, so the friend can
	/// send again.
	/// </summary>
	private void UpdateFriendInfo()
	{
		foreach (var info in m_friends)
		{
			if (!info.m_canSend)
			{
				info.m_canSend = info.m_startTime + MailboxUI.Instance.m_friendCooldownTime - TimeUtility.EpochSeconds() <= 0;
			}
		}

		PersistManager.Instance().SaveMailboxFriendCooldowns();
	}

	public void RemoveDeletedFriends()
	{
		// Iterates a copy because removing from a List inside its own foreach throws
		// InvalidOperationException.
		List<SendMailUI.PlayerInfo> friendCopy = new List<SendMailUI.PlayerInfo>(m_friends);
		foreach (var currentFriend in friendCopy)
		{
			bool removeFriend = true;
			foreach (var liveFriend in SocialData.localUser.friends)
			{
				if (currentFriend.m_friendId == liveFriend.id)
				{
					removeFriend = false;
				}
			}
			if (removeFriend)
			{
				m_friends.Remove(currentFriend);
			}
		}
	}

	/// <summary>
	/// A new friend starts with start time 0 and m_canSend true, so it is eligible at once.
	/// Existing entries keep their saved cooldowns.
	/// </summary>
	public void AddNewFriends()
	{
		if (SocialData == null || SocialData.localUser == null || SocialData.localUser.friends == null)
		{
			Logger.LogError("SendMailUI", "Social data is null");
			return;
		}

		foreach (var liveFriend in SocialData.localUser.friends)
		{
			bool newFriend = true;
			foreach (var savedFriend in m_friends)
			{
				if (savedFriend.m_friendId == liveFriend.id)
				{
					newFriend = false;
				}
			}
			if (newFriend)
			{
				SendMailUI.PlayerInfo info = new SendMailUI.PlayerInfo(liveFriend.id, 0, true);
				m_friends.Add(info);
			}
		}

		PersistManager.Instance().SaveMailboxFriendCooldowns();
	}

	/// <summary>
	/// Also clears the friend list and the pending queue, and shows the no-friends text, so a later
	/// load rebuilds everything from scratch.
	/// </summary>
	private void DestroyFriendObjects()
	{
		foreach (GameObject obj in m_mailBoxGridObjects)
		{
			Destroy(obj);
		}
		m_mailBoxGridObjects.Clear();
		m_friends.Clear();
		m_mailsToSend.Clear();

		if (m_noFriendsText != null)
		{
			m_noFriendsText.enabled = true;
		}
	}

	private void CreateFriendObjects()
	{
		foreach (var friend in m_friends)
		{
			CreateSingleFriendObject(friend);
		}
		ForceScrollRectToTop();
	}

	/// <summary>
	/// The prefab must carry a MailboxFriend component. Passing false to SetParent leaves placement
	/// to the grid layout instead of keeping world position.
	/// </summary>
	private void CreateSingleFriendObject(SendMailUI.PlayerInfo a_player)
	{
		GameObject obj = Instantiate(m_friendItemPrefab) as GameObject;
		obj.transform.SetParent(m_grid.transform, false);

		MailboxFriend mf = obj.GetComponent<MailboxFriend>();
		mf.Init(a_player);

		m_mailBoxGridObjects.Add(obj);
	}

	/// <summary>
	/// Linear search through the live friends. An empty or null id returns null without logging; an
	/// unmatched id logs an error and returns null.
	/// </summary>
	public KIWrapUser GetProfileFromId(string a_id)
	{
		if (!string.IsNullOrEmpty(a_id))
		{
			foreach (var profile in SocialData.localUser.friends)
			{
				var user = (KIWrapUser)profile;
				if (user.id == a_id)
				{
					return user;
				}
			}
			Logger.LogError("SendMailUI", "Could not find id: " + a_id + " in friends list");
		}

		return null;
	}

	public void OnAddFriendsButton()
	{
		// The invite runs only after a successful server ping and only when logged in. A failed
		// ping does nothing visible.
		GameUtils.PingServer(OnPingAddFriends, true);
	}

	private void OnPingAddFriends(bool a_success)
	{
		if (a_success)
		{
			if (IsLoggedIn())
			{
				SocialData.InviteFriends(MailboxUI.Instance.m_inviteFriendsMessage.Text, MailboxUI.Instance.m_alphacatName.Text, InviteFilter.NonUsers, null);
			}
			else
			{
				MailboxUI.CreateError(MailboxUI.Instance.m_notLoggedIn.Text);
			}
		}
	}

	/// <summary>
	/// Collects the eligible ids first, then queues one message per friend. It stops at the first
	/// null; any messages queued before that stay queued, and when sending is disabled the first
	/// call returns null and nothing is queued.
	/// </summary>
	public void OnSendAllSocialButton()
	{
		List<string> friends = new List<string>();
		foreach (var friend in m_friends)
		{
			if (friend.m_canSend)
			{
				friends.Add(friend.m_friendId);
			}
		}
		if (friends.Count > 0)
		{
			// Batch send messages to 1 friend at a time
			foreach (var friend in friends)
			{
				Message mess = SendSocialCurrencyGiftToFriend(friend, MailboxUI.Instance.m_sendSocialAmount);
				if (mess == null)
				{
					return;
				}
			}
		}
	}

	public Message SendSocialCurrencyGiftToFriend(string a_to, int a_amount)
	{
		// The title is the title keyword followed directly by the local user's name.
		return CreateMessageForSend(a_to, MailboxUI.Instance.m_sendHeartsTitleKeyword + LocalUser.userName, MailboxUI.Instance.m_sendHeartsBodyKeyword,
			string.Empty, string.Empty, a_amount, SpaceCatsCurrency.BasicSocial, Gift.SOCIAL_CURRENCY, "currency");
	}

	/// <summary>
	/// Only the state is checked here; CreateMessageForSend checks whether sending is allowed.
	/// </summary>
	public void TryToSendMail(string a_to, int a_amount)
	{
		// We don't need to check whether the mail is valid until we're about to send the message.
		if (m_state == SendMailUI.STATE.IDLE)
		{
			SendSocialCurrencyGiftToFriend(a_to, a_amount);
		}
		else
		{
			MailboxUI.CreateError(MailboxUI.Instance.m_tryingToSendMail.Text);
		}
	}

	public void SetCanSendMail(bool a_canSend)
	{
		m_canSendMail = a_canSend;
	}

	public bool CanSendMail()
	{
		return m_canSendMail;
	}

	public void SetState(SendMailUI.STATE a_state)
	{
		m_state = a_state;
	}

	public static void SendMessage(Message a_message, string[] a_to, Client.SendMessageCallback a_callback = null)
	{
		Platform.Mailbox.Client.Instance().SendMessage(a_message, a_to, a_callback);
	}

	public static bool IsLoggedIn()
	{
		// All three are required: Facebook login, an active social platform and an authenticated
		// local user.
		return FB.IsLoggedIn && Social.Active != null && Social.localUser.authenticated;
	}

	public static string CreateMessageKey()
	{
		return System.Guid.NewGuid().ToString();
	}

	public static Message CreateMailMessage(ref string a_key, string a_sender, string a_title, string a_body, string a_icon, string a_category, int a_amount, string sku,
		Gift a_type, string a_action, string a_id)
	{
		// The key is generated before the sku check, so the caller's key is set even when null is
		// returned.
		a_key = CreateMessageKey();

		Message messageToSend = new Message();
		messageToSend.Body = a_body;
		messageToSend.Category = a_category;
		// Truncated to whole seconds and stored as a string. The message is high priority, unread
		// and expires 7 days after creation.
		messageToSend.CreateTime = ((int)TimeUtility.EpochSeconds()).ToString();
		messageToSend.ExpirationTime = 0;
		messageToSend.DaysUntilExpiration = 7;
		messageToSend.HighPriority = true;
		messageToSend.Icon = a_icon;
		messageToSend.Key = a_key;
		messageToSend.Sender = a_sender;
		messageToSend.Subject = a_title;
		messageToSend.Unread = true;

		messageToSend.Attachments = new List<Attachment>();

		Attachment attachment = new Attachment();
		attachment.JSON = new List<JObject>();
		attachment.Action = a_action;
		attachment.Consumed = false;

		if (string.IsNullOrEmpty(sku))
		{
			Logger.LogError("SendMailUI", "Trying to send message but the sku is empty! Aborting...");
			return null;
		}

		JObject json = new JObject();
		// The single attachment holds one JSON object mapping the sku to the amount, e.g. an
		// amount of 5 gives {"<sku>": 5}.
		json.Add(new JProperty(sku, a_amount));
		attachment.JSON.Add(json);

		messageToSend.Attachments.Add(attachment);
		return messageToSend;
	}

	/// <summary>
	/// Bundles a queued message with its key, recipients, gift type and amount, so OnSentMessage
	/// can log, apply cooldowns and call the currency creator after the send.
	/// </summary>
	public class MailSendItem
	{
		public Message m_messageToSend;
		public string m_key;
		public string[] m_to;
		public Gift m_type;
		public int m_amount;

		public MailSendItem(Message a_message, string a_key, string[] a_to, Gift a_type, int a_amount)
		{
			m_messageToSend = a_message;
			m_key = a_key;
			m_to = a_to;
			m_type = a_type;
			m_amount = a_amount;
		}
	}

	/// <summary>
	/// Per-friend cooldown record. The flagged fields are the ones marked for saving; m_startTime
	/// is the epoch seconds of the last successful send, and 0 for a friend who has never received
	/// one.
	/// </summary>
	public class PlayerInfo
	{
		[PropertyFlags(PropertyFlags.PF_SAVE)]
		public string m_friendId;
		[PropertyFlags(PropertyFlags.PF_SAVE)]
		public double m_startTime;
		[PropertyFlags(PropertyFlags.PF_SAVE)]
		public bool m_canSend;

		public PlayerInfo()
		{
		}

		public PlayerInfo(string a_friendId, double a_startTime, bool a_canSend)
		{
			m_friendId = a_friendId;
			m_startTime = (double)a_startTime;
			m_canSend = a_canSend;
		}
	}

	/// <summary>
	/// Cycle: IDLE → READY_TO_SEND when Update dequeues, → SENDING when the send starts, → IDLE in
	/// OnSentMessage.
	/// </summary>
	public enum STATE
	{
		IDLE,
		READY_TO_SEND,
		SENDING,
	}
}
