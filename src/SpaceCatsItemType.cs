/// <summary>
/// Names purchase kinds as static readonly instances, each holding one fixed string, and the public
/// constructor also allows other names. An instance converts implicitly to its string wherever a
/// string is expected. GetAccountingItemType passes that same string to
/// Accounting.Ledger.ItemType.GetItemType, so the bookkeeping category of each kind follows from
/// its string alone.
/// </summary>
public class SpaceCatsItemType
{
	private string m_str;

	public SpaceCatsItemType(string a_str)
	{
		m_str = a_str;
	}

	public static readonly SpaceCatsItemType Unknown = new SpaceCatsItemType("Unknown");
	public static readonly SpaceCatsItemType CompanionEvolve = new SpaceCatsItemType("CompanionEvolve");
	public static readonly SpaceCatsItemType UpgradeSkill = new SpaceCatsItemType("UpgradeSkill");
	public static readonly SpaceCatsItemType LaunchLevel = new SpaceCatsItemType("LaunchLevel");
	public static readonly SpaceCatsItemType RetryLevel = new SpaceCatsItemType("RetryLevel");
	public static readonly SpaceCatsItemType FuelAutoRecharge = new SpaceCatsItemType("FuelAutoRecharge");
	public static readonly SpaceCatsItemType MakeStardust = new SpaceCatsItemType("MakeStardust");
	public static readonly SpaceCatsItemType SpinWheel = new SpaceCatsItemType("SpinWheel");
	public static readonly SpaceCatsItemType Gem = new SpaceCatsItemType("Gem");

	public Accounting.Ledger.ItemType GetAccountingItemType()
	{
		return Accounting.Ledger.ItemType.GetItemType(m_str);
	}

	public static implicit operator string(SpaceCatsItemType rhs)
	{
		return rhs.m_str;
	}
}
