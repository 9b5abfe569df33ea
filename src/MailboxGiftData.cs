using System.Collections.Generic;

/// <summary>A mail attachment: its SKUs, or when it has none, a gift type and amount.</summary>
public class MailboxGiftData
{
	public List<ItemData> m_skus = new List<ItemData>();
	public Gift m_giftType = Gift.NONE;
	public int m_amount;

	public void SetSku(List<ItemData> a_skus)
	{
		m_skus = a_skus != null ? new List<ItemData>(a_skus) : new List<ItemData>();
	}
}
