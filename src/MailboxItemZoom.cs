/*
 * Displays one mailbox message in a zoomed window and, on accept, removes it from the server and
 * turns what it grants into a loot window. Initialize must run first: it stores the message and
 * the mailbox screen, fills in the text or promo link, pushes a navigation entry and builds the
 * gift icon. OnAcceptButton either closes at once for a keyless message or starts a server delete
 * whose callback, OnDeletedMessage, collects the items. While collecting, result objects and
 * currency balance increases are gathered into two lists that feed the loot window, and
 * RewardWindowDestroyed runs when that window closes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.UI;
using Platform.Utility;

/// <summary>
/// Mailbox item zoom. Shows the contents of a single mailbox message.
/// </summary>
public class MailboxItemZoom : MonoBehaviour
{
	/// <summary>
	/// The amount x.
	/// </summary>
	public const string AMOUNT_X = "x";
		
	/// <summary>
	/// The url link button.
	/// </summary>
	public Button m_urlLinkButton;
	
	/// <summary>
	/// The url link text.
	/// </summary>
	public Text m_urlLinkText;
	
	/// <summary>
	/// The message body.
	/// </summary>
	public Text m_messageBody;
	
	/// <summary>
	/// The collect button text.
	/// </summary>
	public LocalizedText m_collectButtonText;
	
	/// <summary>
	/// The delete button text.
	/// </summary>
	public LocalizedText m_deleteButtonText;
	
	/// <summary>
	/// The mailbox gift prefab.
	/// </summary>
	public MailboxGift m_mailboxGiftPrefab;
	
	/// <summary>
	/// The m_mailbox gift.
	/// </summary>
	private MailboxGift m_mailboxGift;
	
	/// <summary>
	/// The m_item.
	/// </summary>
	private MailboxItem m_item;
	
	/// <summary>
	/// The reward results.
	/// </summary>
	private List<IRewardResult> m_results = new List<IRewardResult>();
	
	/// <summary>
	/// The loot rewards.
	/// </summary>
	private List<LootReward> m_rewards = new List<LootReward>();
	
	/// <summary>
	/// The m_ reward window open.
	/// </summary>
	private bool m_RewardWindowOpen;
	
	/// <summary>
	/// The m_mailbox user interface.
	/// </summary>
	private MailboxUI m_mailboxUI;
	
	/// <summary>
	/// The m_deleting message.
	/// </summary>
	private bool m_deletingMessage;

	/// <summary>
	/// Gets a value indicating whether this <see cref="MailboxItemZoom"/> reward window open.
	/// </summary>
	public bool RewardWindowOpen
	{
		// True from the moment a loot window is created in OnDeletedMessage until
		// RewardWindowDestroyed runs.
		get { return m_RewardWindowOpen; }
	}

	/// <summary>
	/// Initialize the specified a_sender and a_mailboxUI.
	/// </summary>
	public void Initialize(MailboxItem a_sender, MailboxUI a_mailboxUI)
	{
		m_mailboxUI = a_mailboxUI;
		
		// With either argument missing the window destroys itself and returns, so m_item stays
		// null and no navigation entry is pushed.
		if(m_mailboxUI == null)
		{
			Destroy(gameObject);
			return;
		}
		
		if(a_sender == null)
		{
			Destroy(gameObject);
			return;
		}
		
		m_item = a_sender;
		// Passing false keeps the local layout values instead of preserving world position.
		transform.SetParent(m_mailboxUI.transform, false);
		
		string messageText = m_item.m_message;
		// Messages whose body equals the hearts keyword show the screen's generated friend-gift
		// text instead of the stored body.
		if (messageText == m_mailboxUI.m_sendHeartsBodyKeyword)
		{
			messageText = m_mailboxUI.SocialGiftFriendText.Text;
		}
		
		// A promo message shows only its link text and an empty body; other messages show the body
		// and an empty link.
		m_messageBody.text = (m_item.m_isPromoCode) ? string.Empty : messageText;
		m_urlLinkButton.enabled = m_item.m_isPromoCode;
		m_urlLinkText.text = (!m_item.m_isPromoCode) ? string.Empty : m_item.m_urlData.m_message;
		
		// Exactly one of the two button labels is enabled: collect when the message has an
		// attachment, delete otherwise.
		m_collectButtonText.enabled = m_item.HasAttachment();
		m_deleteButtonText.enabled = !m_item.HasAttachment();
		
		// RemoveWindow pops this navigation entry, so every path that closes the window goes
		// through it.
		HudController.instance.PushNavigationFlow(this, OnBackButton, OnReturned, OnCanUseBack);
		
		InitAttachments();
	}
	
	/// <summary>
	/// Raises the locale changed event.
	/// </summary>
	/// <param name='a_cultureInfo'>
	/// The a_culture info.
	/// </param>
	/// <param name='a_isoCode'>
	/// The a_iso code.
	/// </param>
	public void OnLocaleChanged(CultureInfo a_cultureInfo, string a_isoCode)
	{
		// The null checks make this a no-op if the window was destroyed during Initialize before
		// m_item was set.
		if (m_item != null && m_messageBody != null)
		{
			string messageText = m_item.m_message;
			
			// The friend-gift text is regenerated rather than reused so it matches the new
			// language.
			if (messageText == m_mailboxUI.m_sendHeartsBodyKeyword)
			{
				//re-generate SocialGiftFriendText so it will match the displayed language
				m_mailboxUI.SocialGiftFriendText.GenerateText();
				Platform.Logging.Logger.LogStatus("MailboxItemZoom", "Generating new SocialGiftFriendText: "+m_mailboxUI.SocialGiftFriendText.Text);
				messageText = m_mailboxUI.SocialGiftFriendText.Text;
			}
			//update displayed message
			m_messageBody.text = (m_item.m_isPromoCode) ? string.Empty : messageText;
		}
	}
	
	/// <summary>
	/// Raises the back button event.
	/// </summary>
	public void OnBackButton()
	{
		OnCloseButton();
	}
	
	/// <summary>
	/// Raises the returned event.
	/// </summary>
	/// <param name='a_returnedFrom'>
	/// Returned from.
	/// </param>
	public void OnReturned(object a_returnedFrom)
	{
	}
	
	/// <summary>
	/// Raises the can use back event.
	/// </summary>
	/// <returns>
	/// The can use back.
	/// </returns>
	public bool OnCanUseBack()
	{
		// Back is never blocked, so the back button always closes the window.
		return true;
	}
	
	/// <summary>
	/// Inits the attachments.
	/// </summary>
	public void InitAttachments()
	{
		// Nothing is created when the message carries no gift.
		bool headerNeeded = (m_item.m_mailboxGift != null);
		if(headerNeeded)
		{
			m_mailboxGift = Instantiate(m_mailboxGiftPrefab) as MailboxGift;
			m_mailboxGift.transform.SetParent(transform, false);
			
			// With at least one SKU the message's own gift icon is used; with none the icon comes
			// from the gift type.
			if (m_item.m_mailboxGift.m_skus.Count > 0) 
			{
				m_mailboxGift.SetIcon(m_item.m_giftIcon);
			}
			else 
			{
				m_mailboxGift.SetIcon(m_item.m_mailboxGift.m_giftType);
			}
			
			int quanity = m_item.m_mailboxGift.m_skus.Count;
			// One SKU shows that SKU's quantity, for example a quantity of 3 gives "x3"; three
			// SKUs show the SKU count, also "x3"; zero SKUs leave the text unset.
			if(quanity == 1)
			{
				m_mailboxGift.SetText(AMOUNT_X + m_item.m_mailboxGift.m_skus[0].m_quanity);
			}
			else if( quanity > 1)
			{
				m_mailboxGift.SetText(AMOUNT_X + quanity);
			}
		}
	}
	
	/// <summary>
	/// Raises the accept button event.
	/// </summary>
	public void OnAcceptButton()//Method is fired by the accept button click event
	{
		// Ignores further clicks while a delete request is pending, so the server is asked only
		// once.
		if(m_deletingMessage)
			return;
		
		// A message without a key is never sent to the server; it is only marked read and closed.
		if (!string.IsNullOrEmpty(m_item.m_key))
		{
			m_deletingMessage = true;
			
			Platform.Mailbox.Client.Instance().DeleteMessage(
				m_item.m_key, OnDeletedMessage);
		}
		else
		{
			m_item.MarkRead();
			RemoveWindow();
			if(m_mailboxUI != null)
				m_mailboxUI.UpdateDisplay();
		}
	}

	/// <summary>
	/// Passed to the loot window as its close callback; the message is marked read only after the
	/// rewards have been shown.
	/// </summary>
	private void RewardWindowDestroyed()
	{
		m_RewardWindowOpen = false;
		
		if(m_mailboxUI != null)
			m_mailboxUI.UpdateDisplay();
		
		m_item.MarkRead();
		
		if(CurrencyDisplayUI.Instance() != null)
			CurrencyDisplayUI.Instance().ReleaseAllDeltas();
	}
	
	/// <summary>
	/// Keeps only result objects that carry at least one reward.
	/// </summary>
	void OnResultObject(ResultObject a_resultObject)
	{
		if(a_resultObject.Rewards.m_rewards.Count > 0)
		{
			m_results.AddRange(a_resultObject.Rewards.GetRewardList());
		}
	}
	
	public void OnCurrencyChanged(string a_id, decimal a_amount)
	{
		// Only balance increases become loot cards; spends and zero changes are ignored.
		if(a_amount > 0)
		{
			KnownLootReward knownLootReward = KnownLootReward.CreateKnownLootReward();
			if(knownLootReward != null)
			{
				CurrencyData currencyData = null;
				
				if(CatsCurrencyHelper.IsIDSpaceBucks(a_id))
				{
					currencyData = new CurrencyData((int)a_amount, GlobalRules.Instance().m_SoftCurrencyIcon, Wallet.Instance().SpaceBucks);
				}
				else if(CatsCurrencyHelper.IsIDGems(a_id))
				{
					// Gems are divided by the player's gem boost modifier and rounded up, for
					// example 7 gems with a modifier of 2 gives 3.5, shown as 4.
					float boost = GlobalRules.Instance().m_salvageSettings.GetPlayerGemBoostUpgrade().UpgradeModifier;
					int gemBoostAmount = Mathf.CeilToInt((float)a_amount / boost);
					currencyData = new CurrencyData(gemBoostAmount, GlobalRules.Instance().m_HardCurrencyIcon, Wallet.Instance().SpaceGems);
				}
				else if(CatsCurrencyHelper.IsIDPawCoins(a_id))
				{
					currencyData = new CurrencyData((int)a_amount, GlobalRules.Instance().m_PawCoinsIcon, Wallet.Instance().PawCoins);
				}
				else if(CatsCurrencyHelper.IsIDWarCry(a_id))
				{
					currencyData = new CurrencyData((int)a_amount, GlobalRules.Instance().m_WarCryIcon, Wallet.Instance().WarCry);
				}
				else if(CatsCurrencyHelper.IsIDFuel(a_id))
				{
					currencyData = new CurrencyData((int)a_amount, GlobalRules.Instance().m_FuelCurrencyIcon, Wallet.Instance().Fuel);
				}
				else if(CatsCurrencyHelper.IsIDHealthVial(a_id))
				{
					currencyData = new CurrencyData((int)a_amount, GlobalRules.Instance().m_HealthVialCurrencyIcon, Wallet.Instance().HealthVials);
				}
				else if(CatsCurrencyHelper.IsIDRocketBoots(a_id))
				{
					currencyData = new CurrencyData((int)a_amount, GlobalRules.Instance().m_RocketBootsCurrencyIcon, Wallet.Instance().RocketBoots);
				}
				else if(CatsCurrencyHelper.IsIDSocial(a_id))
				{
					currencyData = new CurrencyData((int)a_amount, GlobalRules.Instance().m_SocialCurrencyIcon, Wallet.Instance().Social);
				}
				
				// The card is initialised with whatever currencyData holds after the chain of ID
				// checks.
				knownLootReward.Init(currencyData, LootReward.CARD_TYPE.CURRENCY, false);
				m_rewards.Add(knownLootReward);
			}
		}
	}
	
	/// <summary>
	/// Raises the deleted message event.
	/// </summary>
	/// <param name='a_success'>
	/// If set to <c>true</c> a_success.
	/// </param>
	/// <param name='a_messageKey'>
	/// A_message key.
	/// </param>
	void OnDeletedMessage(bool a_success, string a_messageKey)
	{
		// Cleared on failure too, so the player can press accept again after an error.
		m_deletingMessage = false;
		
		if(a_success)
		{
			// Also removes the message from the auto scanner's record, passing no callback.
			MailboxAutoScanner.Instance.DeleteMessage(m_item.m_key, null);
			
			
			// Both handlers are attached only around CollectItems, so only rewards and balance
			// changes raised during that call are gathered.
			ResultObjectCreator.sm_OnResultObject += OnResultObject;
			Accounting.Currency.BalanceChanged += OnCurrencyChanged;
			{
				// Both lists are emptied first so entries from any earlier collection are not
				// shown again.
				m_results.Clear();
				m_rewards.Clear();
				
				m_item.CollectItems();
			}
			Accounting.Currency.BalanceChanged -= OnCurrencyChanged;
			ResultObjectCreator.sm_OnResultObject -= OnResultObject;
			
			// The loot window opens only when something was gathered; otherwise the message is
			// simply closed.
			if(m_results.Count > 0 || m_rewards.Count > 0)
			{
				m_RewardWindowOpen = true;
				// The loot window is parented to the HUD's parent, not to this window, so it
				// outlives the Destroy in RemoveWindow.
				LootWindowUI.CreateLootWindow(
					RewardWindowDestroyed,
					m_results,
					m_rewards,
					GlobalRules.Instance().m_mailboxTitle.Text,
					HudController.instance.transform.parent,
					false, Accounting.Ledger.Reason.Gift);
			}
			
			// The window may have been closed while the request was pending.
			if(this != null)
				RemoveWindow();
		}
		else
		{
			// On failure the window stays open and an error message is shown by the mailbox
			// screen.
			m_mailboxUI.CreateErrorMessage(m_mailboxUI.m_cantDeleteMailMessage.Text);
		}
	}
	
	/// <summary>
	/// Raises the close button event.
	/// </summary>
	public void OnCloseButton()
	{
		RemoveWindow();
	}
	
	/// <summary>
	/// Removes the window.
	/// </summary>
	public void RemoveWindow()
	{
		// Pops the navigation entry pushed in Initialize before the object is destroyed.
		HudController.instance.RemoveNavigationFlow(this, true);
		
		m_mailboxUI.MailOpen = false;
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Raises the link click event.
	/// </summary>
	public void OnLinkClick()
	{
		// The link opens only for promo messages, whose link data was shown in Initialize.
		if(m_item.m_isPromoCode)
			Application.OpenURL(m_item.m_urlData.m_link);
	}
}
