/// <summary>
/// Names purchase kinds as static readonly instances, each holding one fixed string, and the public
/// constructor also allows other names. An instance converts implicitly to its string wherever a
/// string is expected. GetAccountingItemType passes that same string to
/// Accounting.Ledger.ItemType.GetItemType, so the bookkeeping category of each kind follows from
/// its string alone.
/// </summary>
public class CatsItemType
{
	private string m_str;

	public CatsItemType(string a_str)
	{
		m_str = a_str;
	}

	public static readonly CatsItemType Unknown = new CatsItemType("Unknown");
	public static readonly CatsItemType CompanionEvolve = new CatsItemType("CompanionEvolve");
	public static readonly CatsItemType UpgradeSkill = new CatsItemType("UpgradeSkill");
	public static readonly CatsItemType LaunchLevel = new CatsItemType("LaunchLevel");
	public static readonly CatsItemType RetryLevel = new CatsItemType("RetryLevel");
	public static readonly CatsItemType FuelAutoRecharge = new CatsItemType("FuelAutoRecharge");
	public static readonly CatsItemType MakeStardust = new CatsItemType("MakeStardust");
	public static readonly CatsItemType SpinWheel = new CatsItemType("SpinWheel");
	public static readonly CatsItemType Gem = new CatsItemType("Gem");

	public Accounting.Ledger.ItemType GetAccountingItemType()
	{
		return Accounting.Ledger.ItemType.GetItemType(m_str);
	}

	public static implicit operator string(CatsItemType rhs)
	{
		return rhs.m_str;
	}
}
