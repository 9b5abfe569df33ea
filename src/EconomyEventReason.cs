/// <summary>
/// Why an economy event happened, as the name analytics logs. Any other name, such as the template
/// ID of what caused it, can be made with the constructor.
/// </summary>
public class EconomyEventReason
{
	private string m_str;

	public EconomyEventReason(string a_str)
	{
		m_str = a_str;
	}

	public static readonly EconomyEventReason Unknown = new EconomyEventReason("Unknown");
	public static readonly EconomyEventReason Gift = new EconomyEventReason("Gift");
	public static readonly EconomyEventReason OpenContainer = new EconomyEventReason("OpenContainer");
	public static readonly EconomyEventReason StorePurchase = new EconomyEventReason("StorePurchase");

	public static explicit operator string(EconomyEventReason a_reason)
	{
		return a_reason.m_str;
	}
}
