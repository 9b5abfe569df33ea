using UnityEngine;
using UnityEngine.UI;

/// <summary>The badge of a mail attachment: its icon and amount.</summary>
public class MailboxGift : MonoBehaviour
{
	[SerializeField]
	private Image m_icon;
	[SerializeField]
	private Text m_text;

	/// <summary>The icon of a gift type: its currency's icon, or the mailbox's default one.</summary>
	public static Sprite GetIcon(Gift a_gift)
	{
		GlobalRules rules = GlobalRules.Instance();
		switch (a_gift)
		{
			case Gift.SPACE_BUCKS: return rules.m_SoftCurrencyIcon;
			case Gift.SPACE_CRYSTALS: return rules.m_HardCurrencyIcon;
			case Gift.PAW_COINS: return rules.m_PawCoinsIcon;
			case Gift.SOCIAL_CURRENCY: return rules.m_SocialCurrencyIcon;
			case Gift.FUEL: return rules.m_FuelCurrencyIcon;
			case Gift.HEALTH_VIALS: return rules.m_HealthVialCurrencyIcon;
			case Gift.ROCKET_BOOTS: return rules.m_RocketBootsCurrencyIcon;
			default: return MailboxUI.Instance != null ? MailboxUI.Instance.m_defaultSprite : null;
		}
	}

	public void SetIcon(Sprite a_sprite)
	{
		if (m_icon != null)
		{
			m_icon.sprite = a_sprite;
		}
	}

	public void SetIcon(Gift a_gift)
	{
		SetIcon(GetIcon(a_gift));
	}

	public void SetText(string a_text)
	{
		if (m_text != null)
		{
			m_text.text = a_text;
		}
	}
}
