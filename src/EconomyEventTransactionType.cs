/// <summary>
/// The kind of an economy event's transaction, as the name analytics logs.
/// </summary>
public class EconomyEventTransactionType
{
	private string m_str;

	public EconomyEventTransactionType(string a_str)
	{
		m_str = a_str;
	}

	public static readonly EconomyEventTransactionType Loot = new EconomyEventTransactionType("Loot");
	public static readonly EconomyEventTransactionType Purchase = new EconomyEventTransactionType("Purchase");
	public static readonly EconomyEventTransactionType Delete = new EconomyEventTransactionType("Delete");

	public static explicit operator string(EconomyEventTransactionType a_type)
	{
		return a_type.m_str;
	}
}
