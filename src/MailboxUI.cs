/*
 * Builds the mailbox screen from the platform client's inbox. OpenMailbox instantiates the prefab
 * by template ID, Awake records it as Instance, and Start initializes the friends panel before
 * opening the messages tab, which builds the rows. UpdateDisplay matches rows to inbox messages by
 * key, and CreateItem fills each new row from its message. While a row is filled, the attachments
 * become gifts or SKU lists, and the sender's profile may be loaded for the icon.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Platform.Mailbox;
using UI.Confirmation;
using UnityEngine;

/// <summary>
/// The mailbox screen: the player's mail, one MailboxItem a message, and the friends tab
/// (SendMailUI) that sends hearts to friends.
/// </summary>
public class MailboxUI : MonoBehaviour
{
	private const int MAILBOX_TID = 1157413042;

	public SendMailUI m_sendMailUI;
	[SerializeField]
	private MailboxItem m_mailItemPrefab;
	[SerializeField]
	private Transform m_mailParent;
	[SerializeField]
	private GameObject m_messagesTab;
	[SerializeField]
	private GameObject m_friendsTab;
	[SerializeField]
	private GameObject m_noMailText;

	/// <summary>Seconds before a friend can be sent hearts again.</summary>
	public double m_friendCooldownTime = 86400;
	public int m_sendSocialAmount = 1;
	/// <summary>Hearts mail: the title starts with this keyword, then the sender's name.</summary>
	public string m_sendHeartsTitleKeyword = "#HEARTS#";
	/// <summary>Hearts mail: the body is this keyword.</summary>
	public string m_sendHeartsBodyKeyword = "#HEARTS_BODY#";
	public Sprite m_multipleGiftIcon;
	public Sprite m_defaultSprite;
	public LocalizationText m_cantDeleteMailMessage;
	public LocalizationText m_noInternetConnection;
	public LocalizationText m_tryingToSendMail;
	public LocalizationText m_notLoggedIn;
	public LocalizationText m_inviteFriendsMessage;
	public LocalizationText m_alphacatName;
	public LocalizationText m_failedToSendMail;

	private readonly List<MailboxItem> m_items = new List<MailboxItem>();

	public static MailboxUI Instance { get; private set; }

	/// <summary>Whether a message is open in its zoomed window.</summary>
	public bool MailOpen { get; set; }

	public LocalizationText SocialGiftFriendText
	{
		get { return m_sendMailUI.SocialGiftFriendText; }
	}

	public LocalizationText SocialGiftFriendTitleText
	{
		get { return m_sendMailUI.SocialGiftFriendTitleText; }
	}

	public static bool IsOpen()
	{
		return Instance != null;
	}

	/// <summary>
	/// Opens at most one mailbox; while Instance is set, the call does nothing.
	/// </summary>
	public static void OpenMailbox(Transform a_parent)
	{
		if (Instance == null)
		{
			MailboxUI mailbox = AssetCacher.Instance().InstantiateComponent<MailboxUI>(MAILBOX_TID);
			if (mailbox != null)
			{
				mailbox.transform.SetParent(a_parent, false);
			}
		}
	}

	/// <summary>
	/// Lets other code report errors without holding the window; nothing is shown when no mailbox
	/// is open.
	/// </summary>
	public static void CreateError(string a_text)
	{
		if (Instance != null)
		{
			Instance.CreateErrorMessage(a_text);
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		m_sendMailUI.Init();
		OnMessageTab();
	}

	/// <summary>
	/// Clears Instance only while it still points here, so a newer mailbox that replaced it in
	/// Awake keeps its reference.
	/// </summary>
	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void OnCloseButton()
	{
		Destroy(gameObject);
	}

	public void OnMessageTab()
	{
		UIUtils.SetActive(m_messagesTab, true);
		UIUtils.SetActive(m_friendsTab, false);
		m_sendMailUI.OnMessageTab();
		UpdateDisplay();
	}

	public void OnFriendTab()
	{
		UIUtils.SetActive(m_messagesTab, false);
		UIUtils.SetActive(m_friendsTab, true);
		m_sendMailUI.OnFriendTab();
	}

	public bool IsFriendTabOpen()
	{
		return m_friendsTab != null && m_friendsTab.activeSelf;
	}

	public void Refresh()
	{
		m_sendMailUI.Refresh();
	}

	/// <summary>Shows a row for each message of the inbox, dropping the rows of deleted ones.</summary>
	public void UpdateDisplay()
	{
		List<Message> inbox = Client.Instance().GetMessages();
		// Rows are gathered with FindAll before removal because m_items can't change while it is
		// being enumerated; null entries are rows whose objects were already destroyed.
		foreach (MailboxItem item in m_items.FindAll(i => i == null || !inbox.Exists(m => m.Key == i.m_key)))
		{
			if (item != null)
			{
				Destroy(item.gameObject);
			}
			m_items.Remove(item);
		}
		foreach (Message message in inbox)
		{
			// Keys make this idempotent: a message already shown keeps its row, and a repeated key
			// in the inbox adds only one row.
			if (!m_items.Exists(i => i.m_key == message.Key))
			{
				m_items.Add(CreateItem(message));
			}
		}
		UIUtils.SetActive(m_noMailText, m_items.Count == 0);
	}

	private MailboxItem CreateItem(Message a_message)
	{
		MailboxItem item = Instantiate(m_mailItemPrefab) as MailboxItem;
		item.transform.SetParent(m_mailParent, false);
		item.Initialize(this);
		item.SetMessage(a_message);
		item.SetKey(a_message.Key);
		item.SetMessage(a_message.Body ?? string.Empty);
		item.SetSender(a_message.Sender);
		item.SetHighPriority(a_message.HighPriority);
		item.m_unread = a_message.Unread;
		item.SetTime(a_message.DaysUntilExpiration);
		double createTime;
		// When CreateTime is missing or unparsable, TryParse leaves createTime at 0, and that
		// value becomes the start time.
		double.TryParse(a_message.CreateTime, out createTime);
		item.SetStartTime(createTime);
		item.CalculateAndSetDaysLeft();
		item.SetCategory(a_message.Category);
		foreach (Attachment attachment in a_message.Attachments)
		{
			AttachGift(item, attachment);
		}
		item.SetTitle(a_message.Subject);
		// When a sender is set and the active social client is a KIWrapSocial, the icon is set
		// later by the LoadUser callback. The user's data is used when one comes back, and the
		// plain icon otherwise.
		KIWrapSocial social = Social.Active as KIWrapSocial;
		if (!string.IsNullOrEmpty(a_message.Sender) && social != null)
		{
			FriendManager.Instance.LoadUser(a_message.Sender, null, a_user =>
			{
				if (a_user != null)
				{
					item.SetIcon(a_message.Icon, a_user);
				}
				else
				{
					item.SetIcon(a_message.Icon);
				}
			});
		}
		else
		{
			item.SetIcon(a_message.Icon);
		}
		return item;
	}

	/// <summary>
	/// An attachment whose action names a Gift gives that gift, the sum of its values; any other
	/// gives its SKUs, each {"sku": quantity}.
	/// </summary>
	private static void AttachGift(MailboxItem a_item, Attachment a_attachment)
	{
		Gift gift;
		List<ItemData> skus = new List<ItemData>();
		int amount = 0;
		// Each property's value is added to amount and to the SKU list. For example,
		// [{"a":2},{"b":3}] gives amount 5 and SKUs a×2 and b×3. The casts throw if a value can't
		// convert to int.
		foreach (JObject json in a_attachment.JSON)
		{
			foreach (JProperty property in json.Properties())
			{
				amount += (int)property.Value;
				skus.Add(new ItemData(property.Name, (int)property.Value));
			}
		}
		// The action is matched case-insensitively, so "fuel" gives Gift.FUEL. NONE and unknown
		// actions fall through to the SKU path, which still passes the summed amount.
		if (Enum.TryParse(a_attachment.Action, true, out gift) && gift != Gift.NONE)
		{
			a_item.AttachGift(gift, amount, null);
		}
		else
		{
			a_item.AttachGift(Gift.NONE, amount, skus);
		}
	}

	/// <summary>Shows a_text in a popup with one button.</summary>
	public void CreateErrorMessage(string a_text)
	{
		// No popup appears when GlobalRules has no confirmation prefab.
		ConfirmationUI prefab = GlobalRules.Instance().m_ConfirmUI;
		if (prefab != null)
		{
			ConfirmationUI popup = ((GameObject)Instantiate(prefab.gameObject)).GetComponent<ConfirmationUI>();
			ConfirmationUI.ConfirmOptions options = new ConfirmationUI.ConfirmOptions(string.Empty);
			options.Prompt = a_text;
			popup.Show(options, true, true, false);
		}
	}
}
