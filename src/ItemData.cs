/// <summary>One SKU of a mail attachment and how many of it.</summary>
public class ItemData
{
	public string m_sku;
	public int m_quanity;

	public ItemData(string a_sku, int a_quantity)
	{
		m_sku = a_sku;
		m_quanity = a_quantity;
	}
}
